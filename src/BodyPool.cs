/*
 * Keeps a list of object pools of character body prefabs and hands out bodies with heads attached.
 * Build takes a level, adds general body pools for newly unlocked body assets, adds pools tagged
 * with a character type, and skips any prefab that is already pooled. The GetBody overloads find a
 * body by character type, prefab or asset name, and fall back to the gender overload. That
 * overload picks a head from Game.Get.headPool first, then a body pool suited to that head through
 * GetBodyPool. Bodies are built directly with Prefabber, outside the pools, when a name has no
 * pool, a friend outfit applies or a specific head is supplied.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BodyPool
{
    /// <summary>
    /// Lowest unlock level not yet scanned. Build raises it to nLevel + 1, so a later call starts
    /// its range after the levels already covered.
    /// </summary>
    private int nUnlocked;
    private int m_LastPick;

    /// <summary>
    /// Only Build adds to this list, and it checks m_prefab first, so each prefab has at most one
    /// pool, whether general or tagged with a character type.
    /// </summary>
    public List<ZPool> pools { get; private set; }

    public BodyPool()
    {
        pools = new List<ZPool>();
    }

    public void Build(int nLevel)
    {
        var availBodies = new List<BodyAsset>(Game.Get.m_BodyAssets.Length);
        for (int i = 0; i < Game.Get.m_BodyAssets.Length; i++)
        {
            var body = Game.Get.m_BodyAssets[i];
            // AIUtils.InRange decides whether this body's unlock level falls between the first
            // unscanned level and nLevel.
            if (AIUtils.InRange(body.m_UnlockLevel, nUnlocked, nLevel))
            {
                availBodies.Add(body);
            }
        }
        nUnlocked = Mathf.Max(nUnlocked, nLevel + 1);

        foreach (var bodyAssetData in availBodies)
        {
            var prefab = Resources.Load<GameObject>("CharBodies/" + bodyAssetData.m_AssetName);
            if (prefab != null)
            {
                var existing = false;
                // A body asset whose prefab is already pooled, for example from an earlier Build
                // call, gets no second pool.
                foreach (var existingPool in pools)
                {
                    if (existingPool.m_prefab == prefab)
                    {
                        existing = true;
                        break;
                    }
                }

                if (existing) continue;

                // Tagging the pool with CharacterType.None marks it as a general pool, the only
                // kind GetBodyPool considers first.
                var pool = new BodyBase.Pool(prefab, Game.Get.tBodiesAndHeads, 1, CharacterType.None);
                pools.Add(pool);
            }
        }

        foreach (var charType in CharacterRes.Get.CharacterTypes)
        {
            var character = CharacterRes.Get.GetCharacter(charType);
            // Chef characters get no body pool here.
            if (character == null || character.m_Type == CharacterType.Chef)
            {
                continue;
            }

            // A resource starting with "@" is checked against ZAssetBundleSystem. Until its bundle
            // is fetched the character gets no pool, and a later Build call can add it.
            if (character.m_BodyResource.StartsWith("@") && !ZAssetBundleSystem.IsFetched(character.m_BodyResource))
            {
                // defer this to later
                continue;
            }

            var prefab = Prefabber.Load<GameObject>(character.m_BodyResource);
            if (prefab != null)
            {
                var existing = false;
                foreach (var existingPool in pools)
                {
                    if (existingPool.m_prefab == prefab)
                    {
                        existing = true;
                        break;
                    }
                }

                if (existing) continue;

                var pool = new BodyBase.Pool(prefab, Game.Get.tBodiesAndHeads, 1, character.m_Type);
                pools.Add(pool);
            }
        }
        
        // Shuffling varies the pool order, so lookups that stop at the first matching pool are not
        // tied to asset order.
        AIUtils.Shuffle(pools);
    }

    public Actor GetBody(Transform tAnchor, CharacterType characterType, HeadUse intendedUse = HeadUse.defaultUse)
    {
        // A head dedicated to this character type wins. Only when there is none is the type's
        // default guest head prefab loaded, and it may stay null if no resource is named.
        var head = Game.Get.headPool.GetCharacterHead(characterType);
        GameObject defaultHeadPrefab = null;
        if (head == null)
        {
            var defaultHeadResource = ChefGuestHeads.Get.GetGuestHeadResource(CharacterRes.GetCharacterDefaultHead(characterType));
            if (!string.IsNullOrEmpty(defaultHeadResource))
            {
                defaultHeadPrefab = Prefabber.Load<GameObject>(defaultHeadResource);
            }
        }
        // The body is then chosen by the character's body resource name, and the string overload
        // attaches whichever head was found.
        return GetBody(tAnchor, ChefGuestHeads.Get.GetCharacterBodyResource(characterType), intendedUse, defaultHeadPrefab, head);
    }
    
    /// <summary>
    /// Takes the body only from the pool whose prefab is exactly pfSpecific. If no pool holds it,
    /// the result is a random body from the gender overload.
    /// </summary>
    public Actor GetBody(Transform tAnchor, GameObject pfSpecific, HeadUse intendedUse = HeadUse.defaultUse)
    {
        foreach (var pool in pools)
        {
            if (pool.m_prefab == pfSpecific)
            {
                var bodyBase = (BodyBase) pool.Get();
                bodyBase.Anchor(tAnchor);
                var actor = bodyBase.GetComponent<Actor>();
                // The head is drawn from the head pool by the body's gender type, not by the
                // prefab.
                actor.AttachHead(Game.Get.headPool.GetHead(bodyBase.m_Type, null, intendedUse, false), true);
                return actor;
            }
        }
        return GetBody(tAnchor);
    }

    public Actor GetBody(Transform tAnchor, string assetName, HeadUse intendedUse = HeadUse.defaultUse, GameObject pfSpecificHead = null, HeadBase headBase = null)
    {
        BodyBase body = null;
        foreach (var pool in pools)
        {
            // Matches the prefab name against the whole assetName, or against the segment after
            // the first '/': "x/bodyA" matches a pool prefab named "bodyA", and "a/b/c" compares
            // "b". A null assetName matches nothing.
            if (assetName != null && (pool.m_prefab.name == assetName || assetName.Contains('/') && pool.m_prefab.name == assetName.Split('/')[1]))
            {
                body = (BodyBase) pool.Get();
                break;
            }
        }

        // With no pool match, the body is loaded from Resources under CharBodies/, then through
        // Prefabber. It is built as a fresh instance that no pool hands out.
        if (body == null && assetName != null)
        {
            var prefab = (GameObject) Resources.Load("CharBodies/" + assetName);
            if (prefab == null)
            {
                // assume we're fetching from the CDN and load using Prefabber
                prefab = Prefabber.LoadGameObject(assetName);
            }
            if (prefab != null)
            {
                var go = Prefabber.Build(prefab, tAnchor, false, false);
                if (go != null)
                {
                    body = go.GetComponent<BodyBase>();
                }
            }
        }

        if (body != null)
        {
            body.Anchor(tAnchor);
            var actor = body.GetComponent<Actor>();
            // A supplied headBase is used as is. Otherwise pfSpecificHead is built onto the neck
            // joint at the actor's head scale. Failing both, a pooled head matching the body's
            // gender is used.
            if (headBase == null)
            {
                if (pfSpecificHead != null)
                {
                    var newHead = actor.Attach(pfSpecificHead, Body.Attachment.joints.neck_joint, actor.m_HeadScale, false);
                    headBase = newHead.GetComponent<HeadBase>();
                }
                else
                {
                    headBase = Game.Get.headPool.GetHead(body.m_Type, null, intendedUse, false);
                }
            }
            actor.AttachHead(headBase, true);
            return actor;
        }
        else
        {
            // A null name, or one that resolves to no prefab or body, ends in the gender overload.
            return GetBody(tAnchor);
        }
    }

    /// <summary>
    /// The head is chosen first, and the body follows the head's gender, so callers steer the body
    /// only through type, sForceLocalID, intendedUse and noPhotoHeads.
    /// </summary>
    public Actor GetBody(Transform tAnchor, HeadUse intendedUse = HeadUse.defaultUse, eGender type = eGender.nuetral, string sForceLocalID = null, HeadBase pForSpecificHead = null, bool noPhotoHeads = false)
    {
        HeadBase pickedHead = null;
        if (pForSpecificHead != null)
        {
            pickedHead = pForSpecificHead;
        }
        else
        {
            pickedHead = Game.Get.headPool.GetHead(type, sForceLocalID, intendedUse, noPhotoHeads);
        }

        // A head belonging to a user with an equipped outfit that names a friend outfit prefab
        // gets that outfit as its body, built outside the pools.
        if (pickedHead.m_User != null) 
        {
            var outfit = ChefShopManager.Get.GetEquippedOutfitVariation(pickedHead.m_User);
            if (outfit != null && outfit.m_FriendOutfitPrefabName != null)
            {
                var prefabToUse = (GameObject) Resources.Load(outfit.m_FriendOutfitPrefabName);
                if (prefabToUse != null)
                {
                    var go = Prefabber.Build(prefabToUse, tAnchor, false, false);
                    var body = go.GetComponent<BodyBase>();
                    body.Anchor(tAnchor);
                    var actor = go.GetComponent<Actor>();
                    actor.AttachHead(pickedHead, true);

                    // handle hat
                    if (outfit.m_HatPrefabName != null)
                    {
                        var hatPrefab = (GameObject) Resources.Load(outfit.m_HatPrefabName);
                        if (hatPrefab != null) 
                        {
                            // The outfit hat replaces every accessory already on the head.
                            pickedHead.RemoveAllAccessaries();
                            pickedHead.AddAccessary(hatPrefab);
                        }
                    }

                    return actor;
                }
            }    
        }

        // Reached when there is no user, no outfit prefab, or the prefab fails to load.
        var pool = GetBodyPool(pickedHead.m_Type);

        BodyBase pickedBody = null;
        // For a caller-supplied head, the body is a new build of the object that pool.Peek
        // returns, instead of one taken with pool.Get.
        if (pForSpecificHead != null)
        {
            var prefab = (BodyBase) pool.Peek();
            var go = Prefabber.Build(prefab.gameObject, tAnchor, false, false);
            pickedBody = go.GetComponent<BodyBase>();
            var actor = pickedBody.GetComponent<Actor>();
        }
        else
        {
            pickedBody = (BodyBase) pool.Get();
        }

        pickedBody.Anchor(tAnchor);
        Actor newActor = pickedBody.GetComponent<Actor>();
        newActor.AttachHead(pickedHead, true);
        return newActor;
    }

    private ZPool GetBodyPool(eGender type)
    {
        // Collects every pool tied for the best score, so the choice among equally used pools is
        // random.
        var maxScore = int.MinValue;
        var maxIndices = new List<int>();

        for (int i = 0; i < pools.Count; i++)
        {
            var pool = pools[i];
            // Pools tagged with a character type never enter the scored set.
            if ((pool as BodyBase.Pool).m_CharacterType != CharacterType.None)
            {
                // prefer general body pools first
                continue;
            }
            // The pool's first body stands for the pool. Only neutral bodies or bodies of the
            // requested gender qualify.
            var tBody = (BodyBase) pool.First();
            if (tBody.m_Type != eGender.nuetral && tBody.m_Type != type)
                continue;

            var score = 0;
            // Less use scores higher. With eligible pools at inuse 0, 2 and 0, the scores are 0,
            // -2000 and 0, and only the two zero-score pools remain candidates.
            score -= pool.inuse*1000;

            if (score > maxScore)
            {
                maxScore = score;
                maxIndices.Clear();
            }

            // After a new best score clears the list, this check also adds the pool that set it.
            if (score == maxScore)
            {
                maxIndices.Add(i);
            }
        }

        if (maxIndices.Count > 0)
        {
            AIUtils.Shuffle(maxIndices);
            return pools[maxIndices[0]];
        }

        // With no eligible general pool, any pool may be returned, including character-specific
        // ones.
        return pools[Random.Range(0, pools.Count)];
    }

    /// <summary>
    /// Uses the same least-used, gender-matched selection as GetBody, but returns only the prefab
    /// and takes nothing from the pool.
    /// </summary>
    public GameObject GetPrefabToMatchHead(HeadBase pSpecificHead)
    {
        var pool = GetBodyPool(pSpecificHead.m_Type);
        return pool.m_prefab;
    }

    public Actor buildAndAttachHead(Transform tAnchor, GameObject headPrefab, out GameObject newHead, string sFriendID = null, string specificBodyAsset = null)
    {
        Actor tActor = null;

        // This calls the string overload, which already falls back to a random body when the name
        // fails. The null check below covers callers that pass no asset.
        if (specificBodyAsset != null)
        {
            tActor = GetBody(tAnchor, specificBodyAsset);
        }
        if (tActor == null)
        {
            tActor = GetBody(tAnchor);
        }
        
        // The body's own head is hidden, and the given prefab is attached at the neck joint at
        // scale 1.
        tActor.hideHead();
        newHead = tActor.Attach(headPrefab, Body.Attachment.joints.neck_joint, 1.0f, false);
        var mfDriver = newHead.GetComponentInChildren<MouthFlapDriverFinder>();
        var mfd = tActor.GetComponent<MouthFlapDriver>();
        // The jaw is wired only when both the new head has a MouthFlapDriverFinder and the body
        // has a MouthFlapDriver.
        if (mfd != null && mfDriver != null)
        {
            mfd.SetJaw(mfDriver.transform);
        }

        // Skin colour is matched to the new head; the friend's hat is handled afterwards.
        tActor.UpdateSkinColor(newHead.GetComponent<HeadBase>());

        // When a friend ID resolves to a user, the equipped outfit's hat, if it loads, replaces
        // all accessories on the new head.
        if (sFriendID != null)
        {
            var user = zUserManager.instance.getUser(sFriendID);
            if (user != null)
            {
                // Update with hat if user has one
                var outfit = ChefShopManager.Get.GetEquippedOutfitVariation(user);
                if (outfit != null && outfit.m_HatPrefabName != null)
                {
                    var hatPrefab = (GameObject) Resources.Load(outfit.m_HatPrefabName);
                    if (hatPrefab != null)
                    {
                        var hb = newHead.GetComponent<HeadBase>();
                        if (hb != null)
                        {
                            hb.RemoveAllAccessaries();
                            hb.AddAccessary(hatPrefab);
                        }
                    }
                }
            }
        }
        
        return tActor;
    }
}
