// Stands in for the NGUI plug-in: UISprite names a sprite of an atlas and draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] protected UIAtlas mAtlas;
	[SerializeField] protected string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			string s = value ?? "";
			if (mSpriteName != s)
			{
				mSpriteName = s;
				MarkAsChanged();
			}
		}
	}
}
