/*
 * On enable, replaces the sprites under this object with event-specific ones, taking the mapping
 * from the active event or otherwise the available event. One table applies everywhere; a second
 * applies only while playing that event or when m_AlwaysSwap is set. The event's atlas is loaded
 * once and kept on the event data for later swaps.
 */
using UnityEngine;

public class UISwapImages : MonoBehaviour
{
	public bool m_AlwaysSwap;
	void OnEnable() 
	{
		// Passing true includes inactive children.
		UISprite[] sprites = GetComponentsInChildren<UISprite>(true);

		GameEvent eventData = GameEventManager.get.activeEvent;
		if(eventData == null)
		{
			eventData = GameEventManager.get.availableEvent;
		}
		if(eventData == null)
		{
			return;
		}

		GameEventData.EventLifeImages images = eventData.m_Data.m_EventLifeImages;
		if(images == null || images.m_SwapItems == null || images.m_SwapInEventPlayItems == null)
		{
			return;
		}

		if(string.IsNullOrEmpty(images.m_AtlasString) == false && images.m_Atlas == null)
		{
			images.m_Atlas = Prefabber.LoadGameObject(images.m_AtlasString).GetComponent<UIAtlas>();
		}

		bool isInEventScene = m_AlwaysSwap || (Game.Get.puzzleContext != null && Game.Get.puzzleContext.activeEvent == eventData) || Game.Get.gameState == Game.eStates.gameevent;
		for(int i = 0; i < sprites.Length; i++)
		{
			UISprite currSprite = sprites[i];
			bool changedImage = false;

			AtlasConnector connector = currSprite.gameObject.GetComponent<AtlasConnector>();
			string spriteName = currSprite.spriteName;
			// A sprite with no name is matched by its AtlasConnector's sprite name instead.
			if(string.IsNullOrEmpty(spriteName) && connector != null)
			{
				spriteName = connector.m_Sprite;
			}

			if(isInEventScene && images.m_SwapInEventPlayItems.Contains(spriteName))
			{
				UpdateImage(currSprite, images.m_Atlas, (string)images.m_SwapInEventPlayItems[spriteName]);
				changedImage = true;
			}

			// The general table is applied after the event-play table, so its entry wins when both
			// name the same sprite.
			if(images.m_SwapItems.Contains(spriteName))
			{
				UpdateImage(currSprite, images.m_Atlas, (string)images.m_SwapItems[spriteName]);
				changedImage = true;
			}

			if(changedImage && connector)
			{
				connector.m_Atlas = string.Empty;
			}
		}
	}

	private void UpdateImage(UISprite spriteToUpdate, UIAtlas newAtlas, string spriteName)
	{
		if(newAtlas != null)
		{
			spriteToUpdate.atlas = newAtlas;
		}
		spriteToUpdate.spriteName = spriteName;
	}
}
