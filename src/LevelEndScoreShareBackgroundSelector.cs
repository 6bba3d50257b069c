using UnityEngine;

///<summary>
///Loads a background from your level's puzzle level set
///</summary>
public class LevelEndScoreShareBackgroundSelector : MonoBehaviour
{
    //Phase 9 art replacement, can't edit LevelSets!
    private const string m_BackupBackground = "Shares/pf_share_background_paris";

    /// <summary>
    /// When assigned, this prefab is built as is and none of the level set, puzzle context or
    /// backup lookups run.
    /// </summary>
    public GameObject m_BackgroundOverride = null;

    void Start()
    {
        GameObject objectToLoad = m_BackgroundOverride;

        if (objectToLoad == null) // No manual background set
        {
            if (Game.Get.puzzleContext != null)
            {
                var context = Game.Get.puzzleContext;

                // With a puzzle context the level set background is never tried; a missing
                // override asset falls through to the backup.
                if (Prefabber.IsAssetAvailable(context.shareBackgroundOverride, false))
                {
                    objectToLoad = Prefabber.LoadGameObject(context.shareBackgroundOverride);
                }
            }
            else
            {
                // Normal case - loads the background from the level set
                objectToLoad = (GameObject)Resources.Load(Game.Get.selected.puzzleLevelSet.m_PostGameShareBackground);
            }

            // Covers both a missing context override and a level set path that loads nothing, so
            // the build step always gets a backup attempt.
            if (objectToLoad == null)
            {
                // Phase 9 art replacement, can't edit LevelSets!
                objectToLoad = (GameObject)Resources.Load(m_BackupBackground);
            }
        }

        Prefabber.Build(objectToLoad, transform, true, false);
    }
}
