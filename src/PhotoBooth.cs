using UnityEngine;

/// <summary>
/// The head chooser a cutscene opens for a character: a photo (camera or album) becomes the face,
/// a ready-made head or a Facebook friend is asked for through PhotoboothChoseDefaultHeadEvent.
/// Button commands: photo, album, premade, facebook.
/// </summary>
public class PhotoBooth : MonoBehaviour
{
	public enum PhotoChoice
	{
		none,
		premade,
		photo,
		album,
		facebook
	}

	public GameObject m_Instructions;

	public zUser m_User { get; set; }
	public PhotoChoice choice { get; private set; }

	void OnEnable()
	{
		ZEventSystem.AddListener<UIMessageEvent>(OnUIMessageEvent);
	}

	void OnDisable()
	{
		ZEventSystem.RemoveListener<UIMessageEvent>(OnUIMessageEvent);
	}

	void OnUIMessageEvent(UIMessageEvent e)
	{
		switch (e.buttonZ.m_ClickCommand)
		{
			case "photo":
				TakePhoto(PhotoChoice.photo);
				break;
			case "album":
				TakePhoto(PhotoChoice.album);
				break;
			case "premade":
				choice = PhotoChoice.premade;
				ZEventSystem.Raise(new PhotoboothChoseDefaultHeadEvent(false));
				break;
			case "facebook":
				choice = PhotoChoice.facebook;
				ZEventSystem.Raise(new PhotoboothChoseDefaultHeadEvent(true));
				break;
		}
	}

	// The picture itself is art (a blank face here); the user keeps that its face is a photo.
	void TakePhoto(PhotoChoice ePhotoChoice)
	{
		choice = ePhotoChoice;
		if (m_User != null)
		{
			m_User.setBool("HeadTexutreIsCameraPhoto", ePhotoChoice == PhotoChoice.photo, UserDataStore.LocalAndServer);
			m_User.setString("HeadTextureCoordinates", "0,0,1,1", UserDataStore.LocalAndServer);
			m_User.setString("GuestHeadName", string.Empty, UserDataStore.LocalAndServer);
		}
		ZEventSystem.Raise(new PhotoboothDoneEvent());
	}
}
