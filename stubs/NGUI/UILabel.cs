// Stands in for the NGUI plug-in: UILabel holds its text and colours and draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	[SerializeField] protected Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		set
		{
			string s = value ?? "";
			if (mText != s)
			{
				mText = s;
				MarkAsChanged();
			}
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			if (mEffectColor != value)
			{
				mEffectColor = value;
				MarkAsChanged();
			}
		}
	}
}
