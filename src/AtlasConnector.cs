using UnityEngine;

/// <summary>
/// Names the sprite and atlas a UISprite is meant to show, for sprites whose name is filled in later
/// (UISwapImages reads m_Sprite when the sprite has none).
/// </summary>
public class AtlasConnector : MonoBehaviour
{
	public string m_Sprite;
	public string m_Atlas;

	void Awake()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && string.IsNullOrEmpty(sprite.spriteName) && !string.IsNullOrEmpty(m_Sprite))
		{
			if (sprite.atlas == null && !string.IsNullOrEmpty(m_Atlas))
			{
				GameObject atlas = Prefabber.LoadGameObject(m_Atlas);
				if (atlas != null)
				{
					sprite.atlas = atlas.GetComponent<UIAtlas>();
				}
			}
			sprite.spriteName = m_Sprite;
		}
	}
}
