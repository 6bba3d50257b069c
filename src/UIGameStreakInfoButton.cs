/*
 * Adds no members, so its behaviour comes entirely from UIHideForPopupCancelable.
 */
using UnityEngine;

public class UIGameStreakInfoButton : UIHideForPopupCancelable
{
}
