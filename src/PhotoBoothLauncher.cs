using UnityEngine;

/// <summary>
/// Opens the photo booth (m_PhotoBoothPrefab) for a user and closes it again; the choice made in
/// the last booth stays readable after it closed.
/// </summary>
public class PhotoBoothLauncher : MonoBehaviour
{
	public GameObject m_PhotoBoothPrefab;

	PhotoBooth m_Booth;
	PhotoBooth.PhotoChoice m_LastChoice = PhotoBooth.PhotoChoice.none;

	public PhotoBooth CreateBooth(zUser user)
	{
		DestroyBooth();
		m_LastChoice = PhotoBooth.PhotoChoice.none;
		GameObject go = UIPrefabber.Build(m_PhotoBoothPrefab);
		m_Booth = go.GetComponent<PhotoBooth>();
		m_Booth.m_User = user;
		return m_Booth;
	}

	public void DestroyBooth()
	{
		if (m_Booth != null)
		{
			m_LastChoice = m_Booth.choice;
			ZDestroy.Destroy(m_Booth.gameObject, 0f, true);
		}
		m_Booth = null;
	}

	public PhotoBooth.PhotoChoice GetPhotoChoice()
	{
		return m_Booth != null ? m_Booth.choice : m_LastChoice;
	}
}
