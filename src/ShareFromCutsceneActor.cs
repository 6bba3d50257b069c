/*
 * Runs once in Start and replaces this cutscene actor's placeholder look with the head, and
 * optionally the outfit body, that the current cutscene's actor info lists for m_CutsceneActorID.
 * If a body prefab is given, or comes from the user's equipped outfit variation, it is built under
 * this object. Its "rig" is posed to match this object's own rig, its animator is disabled, and
 * the original "geo" and rig are hidden. A head is then built from the user or from a head prefab
 * and anchored to m_HeadAnchor, then given an accessory or the outfit hat, and can be set to an
 * open-mouth pose.
 */
using UnityEngine;

public class ShareFromCutsceneActor : MonoBehaviour
{
    public int m_CutsceneActorIndex;
    /// <summary>
    /// Key passed to GetActorInfo to find this actor's entry in the current cutscene info.
    /// </summary>
    public string m_CutsceneActorID;
    /// <summary>
    /// Transform the built head is attached to; a HeadBuilder on it supplies the scale and mouth
    /// state, and is then disabled.
    /// </summary>
    public Transform m_HeadAnchor;

    private void Start()
    {
        if (m_HeadAnchor != null && Game.Get != null && Game.Get.m_pCurrentCutsceneAnimInfo != null)
        {
            CutsceneAnimInfo.ActorInfo info = Game.Get.m_pCurrentCutsceneAnimInfo.GetActorInfo(m_CutsceneActorID);
            
            GameObject chefObj = null;
            GameObject headObj = null;

            // Without a head user or head prefab in the actor info, neither a body nor a head is
            // built.
            if (info != null && info.m_pHeadUserOrPrefab != null)
            {
                // Set only when the built outfit carries a Chef component; that outfit's own head
                // is then removed before the separate head is built.
                Body bodyAfterBuild = null;

                // Stays null unless the body came from the user's equipped variation; it is used
                // later to pick the hat when no explicit accessory is set.
                ChefShopManager.ChefOutfit.Variation variation = null;

                // A body prefab given in the actor info takes precedence over the user's equipped
                // outfit.
                GameObject bodyPiecesPF = info.m_pBodyPrefab;

                // should we attempt to set body pieces based on outfit variation?
                if (bodyPiecesPF == null && info.m_pHeadUserOrPrefab is zUser)
                {
                    variation = ChefShopManager.Get.GetEquippedOutfitVariation(info.m_pHeadUserOrPrefab as zUser);
                    if(variation != null)
                    {
                        // Loaded by name from Resources; a missing resource gives null, and then
                        // no body is built.
                        bodyPiecesPF = (GameObject)Resources.Load(variation.m_ChefOutfitPrefabName);
                    }
                }

                if (bodyPiecesPF != null)
                {
                    // This object's own rig is the pose reference, so without it no outfit is
                    // built.
                    Transform headContainer = AIUtils.FindChildRecursive(gameObject.transform, "rig");
                    if (headContainer != null)
                    {
                        chefObj = Prefabber.Build(bodyPiecesPF, gameObject.transform, true, false);
                        if (chefObj != null)
                        {
                            // The outfit needs its own rig to be posed; if it has none, the outfit
                            // is destroyed.
                            Transform headContainerFromOutfit = AIUtils.FindChildRecursive(chefObj.transform, "rig");

                            if (headContainerFromOutfit != null)
                            {
                                headContainerFromOutfit.position = headContainer.position;
                                headContainerFromOutfit.rotation = headContainer.rotation;
                                // scale is not copied from parent to child, so we override the child bone with the parent scale
                                Vector3 scale = new Vector3();
                                // Example: a reference rig with world scale 2 under an outfit
                                // parent with world scale 0.5 gets local scale 4, since 0.5 × 4 =
                                // 2.
                                scale.x = headContainer.lossyScale.x / headContainerFromOutfit.parent.lossyScale.x;
                                scale.y = headContainer.lossyScale.y / headContainerFromOutfit.parent.lossyScale.y;
                                scale.z = headContainer.lossyScale.z / headContainerFromOutfit.parent.lossyScale.z;
                                headContainerFromOutfit.localScale = scale;

                                // Once the rig roots are aligned, each bone below takes the local
                                // pose of its matching bone, so the outfit skeleton copies the
                                // rig's pose at Start.
                                CopyLocalTransformsRecursive(headContainer, headContainerFromOutfit);

                                // Puts the outfit on the same layer as the actor it stands in for.
                                AIUtils.SetLayerRecursive(chefObj, gameObject.layer);

                                Animator animator = chefObj.GetComponent<Animator>();
                                if (animator != null)
                                {
                                    // Disabled so that animation does not overwrite the pose just
                                    // copied.
                                    animator.enabled = false;
                                }

                                Transform geo = AIUtils.FindChildRecursive(gameObject.transform, "geo");
                                // The placeholder mesh and rig are hidden because the outfit now
                                // shows in their place.
                                geo.gameObject.SetActive(false);
                                headContainer.gameObject.SetActive(false);
                            }
                            else
                            {
                                ZDestroy.Destroy(chefObj, 0f, true);
                            }
                            

                            Chef chef = chefObj.GetComponent<Chef>();
                            if (chef != null)
                            {
                                bodyAfterBuild = chef;
                            }
                        }
                    }
                }
                
                // Defaults that apply when the anchor has no HeadBuilder: scale 1 and mouth
                // closed.
                float scale2 = 1.0f;
                HeadBuilder headBuilder = m_HeadAnchor.gameObject.GetComponent<HeadBuilder>();
                bool mouthOpen = false;
                if (headBuilder != null)
                {
                    scale2 = headBuilder.m_Scale;
                    mouthOpen = headBuilder.m_MouthOpen;
                    // Its values are read first, then it is disabled so it takes no further part.
                    headBuilder.enabled = false;
                }
                
                if (bodyAfterBuild != null)
                {
                    bodyAfterBuild.RemoveHead();
                }

                HeadBase head = null;

                // A user head is built from the shared base head prefab and set up from that user.
                // A GameObject is built directly as the head prefab.
                if (info.m_pHeadUserOrPrefab is zUser)
                {
                    headObj = Prefabber.Build(Game.Get.m_PFBaseHead, base.transform, true, false);
                    UserHead userHead = headObj.GetComponentInChildren<UserHead>();
                    userHead.setup(info.m_pHeadUserOrPrefab as zUser);
                    head = userHead.m_HeadBase;
                    head.m_User = info.m_pHeadUserOrPrefab as zUser;
                }
                else if (info.m_pHeadUserOrPrefab is GameObject)
                {
                    headObj = Prefabber.Build(info.m_pHeadUserOrPrefab as GameObject, base.transform, true, false);
                    head = headObj.GetComponent<HeadBase>();

                    // color match head to bodypieces
                    if (chefObj != null)
                    {
                        Body chefBody = chefObj.GetComponent<Body>();
                        if (chefBody != null)
                        {
                            chefBody.UpdateSkinColor(head);
                        }
                    }
                }

                if (head != null)
                {
                    // Attaches the head to the anchor at the HeadBuilder scale, or at 1.
                    head.Anchor(m_HeadAnchor, scale2);

                    // An explicit accessory name in the actor info wins. The outfit hat is used
                    // only when no name is set and the body came from an equipped variation.
                    if (!string.IsNullOrEmpty(info.m_sHeadAccessory))
                    {
                        head.AddAccessary(info.m_sHeadAccessory);
                    }
                    else if (variation != null)
                    {
                        GameObject hatForOutfit = (GameObject)Resources.Load(variation.m_HatPrefabName);
                        if (hatForOutfit != null)
                        {
                            // Existing accessories are cleared first, so the outfit hat is the
                            // only one shown.
                            head.RemoveAllAccessaries();
                            head.AddAccessary(hatForOutfit);
                        }
                    }

                    if (mouthOpen)
                    {
                        HeadTalkListener talkHandler = head.gameObject.GetComponentInChildren<HeadTalkListener>();
                        if (talkHandler != null)
                        {
                            // The talk animator is turned off so it cannot move the mouth away
                            // from the fixed open pose set below.
                            talkHandler.m_Animator.enabled = false;

                            Transform MouthAnchor = null;
                            // The object name in the prefab may differ, so there is a fallback node. Parent-child structure:
                            // headObj
                            // |--- head_meshMarker
                            //    |--- pf_head_mesh(Clone)
                            //       |--- geo
                            Transform headMesh = head.gameObject.transform.Find("head_meshMarker/pf_head_mesh(Clone)");
                            if (headMesh != null)
                            {
                                MouthAnchor = headMesh.Find("geo/mouth");
                            }
                            else
                            {
                                MouthAnchor = head.gameObject.transform.Find("geo/mouth");
                            }
                            

                            if (MouthAnchor != null)
                            {
                                // open the mouth to match the face
                                Transform jaw = MouthAnchor.Find("jaw_geo");
                                // Each mouth part is optional; a part that is missing is left as
                                // it is.
                                if (jaw != null)
                                {
                                    jaw.localPosition = new Vector3(0, -0.2098726f, 0);
                                }

                                Transform mouthInner = MouthAnchor.Find("mouth_black");
                                if (mouthInner != null)
                                {
                                    mouthInner.localPosition = new Vector3(0, 0, 0.01f);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the source hierarchy depth-first. For each child it looks up a transform with the same
    /// name anywhere under the target subtree and copies its local position, rotation and scale. It
    /// only recurses below matched children, so an unmatched bone skips its whole subtree. With
    /// duplicate names, whichever match FindChildRecursive returns is used.
    /// </summary>
    private void CopyLocalTransformsRecursive(Transform pRootFrom, Transform pRootTo)
    {
        for (int i = 0; i < pRootFrom.childCount; i++)
        {
            Transform fromChild = pRootFrom.GetChild(i);

            Transform foundChild = AIUtils.FindChildRecursive(pRootTo, fromChild.name);
            if (foundChild != null)
            {
                foundChild.localPosition = fromChild.localPosition;
                foundChild.localRotation = fromChild.localRotation;
                foundChild.localScale = fromChild.localScale;

                CopyLocalTransformsRecursive(fromChild, foundChild);
            }
        }
    }
}
