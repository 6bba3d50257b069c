using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mailbox
{
	/// <summary>
	/// The mailbox the map's HUD opens: it fetches the requests friends sent and lists each as a
	/// UIFriendGift row, m_RowSpacing apart under m_Rows. "mailbox accept" takes a row's gift or life
	/// (a life only while there is room for it) and removes its request; "mailbox play" plays the level
	/// a friend asked help with.
	/// </summary>
	public class UIMailbox : MonoBehaviour
	{
		public UIFriendGift m_RowPrefab;
		public Transform m_Rows;
		public float m_RowSpacing = 100f;

		private List<UIFriendGift> m_GiftRows = new List<UIFriendGift>();
		private ZEventBank m_EventBank;

		IEnumerator Start()
		{
			// Run by the social rules' object, so closing the mailbox doesn't cut the sync short.
			yield return zFriendFlixUser.instance.StartCoroutine(Sync.SyncCoroutine(null, true, false));
			foreach (AppRequest request in zFriendFlixUser.appRequests)
			{
				AddRow(request);
			}
		}

		void OnEnable()
		{
			m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent));
		}

		void OnDisable()
		{
			m_EventBank.RemoveAll();
		}

		void AddRow(AppRequest request)
		{
			GameObject go = NGUITools.AddChild(m_Rows.gameObject, m_RowPrefab.gameObject);
			go.name = request.m_FromName;
			go.transform.localPosition = new Vector3(0f, -m_RowSpacing * m_GiftRows.Count, 0f);
			UIFriendGift row = go.GetComponent<UIFriendGift>();
			row.Setup(request.m_From, request, request.m_FromName, request.m_Message);
			bool bHelp = IsHelpRequest(request);
			row.SetFulfilled(false);
			row.SetInventoryFull(GiftType(request) == zFriendFlixUser.GiftTypes.Heart && Game.Get.progressTracking.life.lives >= Game.Get.progressTracking.life.maxLives);
			UIGlobal.setActiveSafe(row.playPuzzleGroup, bHelp);
			UIGlobal.setActiveSafe(row.unfulfilledGroup, !bHelp);
			m_GiftRows.Add(row);
		}

		void OnUIMessageEvent(UIMessageEvent e)
		{
			UIFriendGift row = e.buttonZ != null ? NGUITools.FindInParents<UIFriendGift>(e.buttonZ.gameObject) : null;
			if (row == null || !m_GiftRows.Contains(row))
			{
				return;
			}
			AppRequest request = row.appRequest;
			switch (e.buttonZ.m_ClickCommand)
			{
				case "mailbox accept":
					if (!request.m_IsRequest)
					{
						zFriendFlixUser.acceptGift(GiftType(request), request.m_Quantity, false, "Mailbox");
					}
					zFriendFlixUser.removeAppRequests(new List<AppRequest> { request });
					row.SetFulfilled(true);
					break;
				case "mailbox play":
					Map.Get.destroyPopup(false);
					ZEventSystem.Raise(new PuzzleSharingLaunchPuzzleEvent(request));
					break;
			}
		}

		static bool IsHelpRequest(AppRequest request)
		{
			return request.m_IsRequest && GiftType(request) == zFriendFlixUser.GiftTypes.BeatPuzzle;
		}

		// The gift type whose key the request's data carries.
		static zFriendFlixUser.GiftTypes GiftType(AppRequest request)
		{
			foreach (zFriendFlixUser.GiftTypes eType in Enum.GetValues(typeof(zFriendFlixUser.GiftTypes)))
			{
				if (zFriendFlixUser.getKeyForGiftType(eType) == request.m_GiftKey)
				{
					return eType;
				}
			}
			return zFriendFlixUser.GiftTypes.invalid;
		}
	}
}
