/*
 * Callback that takes a single bool telling whether Unity is shown.
 */
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
