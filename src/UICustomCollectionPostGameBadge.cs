using UnityEngine;

// This is the visible element that is built in assembleReels (when the CC is active) to show how many CustomCollectibles were collected/are available to be collected
public class UICustomCollectionPostGameBadge : MonoBehaviour 
{
	public Transform badgeRootMarker;
	public UILabel countLabel;

	private string initialLabelText = string.Empty;

	// Use this for initialization
	void Awake() 
	{
		// The label text from the prefab is kept as the format key, so later calls format from the
		// key rather than from earlier results.
		initialLabelText = countLabel.text;
	}

	public void SetupPreGameBadge(GameObject badgePrefab)
	{
		CreateBadge( badgePrefab );
		// The pre-game badge always starts at a count of 0.
		SetCountLabel( 0 );
	}

	public void SetupPostGameBadge(GameObject badgePrefab, int totalValueCollected)
	{
		CreateBadge( badgePrefab );
		SetCountLabel( totalValueCollected );
	}

	void CreateBadge(GameObject badgePrefab)
	{
		Prefabber.Build( badgePrefab, badgeRootMarker );
	}

	void SetCountLabel(int count)
	{
		countLabel.text = UIGlobal.Localize( initialLabelText, count );
	}
}
