using UnityEngine;

/// <summary>
/// The to-go box piece: it shows the pieces it carries under m_DisplayPuzzlePieceMarker, which a
/// piece bomb built from it takes over (PieceBomb.SetupPieceBomb).
/// </summary>
public class ToGoBox : MonoBehaviour
{
	public Transform m_DisplayPuzzlePieceMarker;
}
