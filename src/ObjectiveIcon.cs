/*
 * On Start, looks up the ObjectiveInfo for the game's active collectible type in GameRes and
 * builds its prefab under this object's transform.
 */
using UnityEngine;

public class ObjectiveIcon : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
        SetLevelObjectiveView();
	}

    void SetLevelObjectiveView()
    {
        Game game = Game.Get;

        GameRes gameRes = game.GetComponent<GameRes>();
        ObjectiveInfo o = gameRes.GetObjectiveInfo(Game.Get.GetActiveCollectibleType());

        GameObject prefab = Prefabber.Build(o.m_Prefab, gameObject.transform, true, false);
        
    }
}
