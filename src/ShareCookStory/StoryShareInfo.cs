using System;

namespace ShareCookStory
{
	/// <summary>
	/// What a chapter's story share posts: its localisation keys and the picture shown with it.
	/// </summary>
	[Serializable]
	public class StoryShareInfo
	{
		public string m_Title;
		public string m_Message;
		public string m_Image;

		public StoryShareInfo()
		{
		}

		// A copy of nothing is an empty share.
		public StoryShareInfo(StoryShareInfo other)
		{
			if (other == null)
			{
				return;
			}
			m_Title = other.m_Title;
			m_Message = other.m_Message;
			m_Image = other.m_Image;
		}
	}
}
