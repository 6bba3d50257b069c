/*
 * Keeps a catalogue of cutscene groups and their cutscenes, decides which group plays in which
 * chapter, and holds a queue of cutscenes waiting to play. Each group's progress lives in the
 * NonSerialized GroupInfo fields: the selected chapter, the identifiers already played, and a
 * finished flag. That progress round-trips through the "CutsceneInfo" user string: ParseSaveData
 * reads it, GetSaveData and Save write it, and MergeSaveData reconciles the local and server
 * copies. Load and Import bring a catalogue in through Merge, which saves before adding entries
 * and re-parses afterwards, so groups replaced by a newer version keep their progress.
 * EnqueueLevelCutscene gives flexible groups a chapter when the player reaches it and pushes the
 * matching cutscene to the front of the queue; CutscenePlaying pops it, records it as played, and
 * marks the group finished once all of its cutscenes have played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//this res will store a list of cutscenes for each level
public class LevelCutscenes : SimpleRes<LevelCutscenes>, SimpleRes<LevelCutscenes>.LoadSave, CDNImportable
{
    /// <summary>
    /// JSON keys for each group's entry inside the saved "CutsceneInfo" object. Parsing, saving and
    /// merging all use these same keys.
    /// </summary>
    private const string PLAYED_KEY = "played";
    private const string CHAPTER_KEY = "chapter";
    private const string FINISHED_KEY = "finished";
    /// <summary>
    /// Upper bound for the chapter stored under "CutsceneInfoChaptersBeforeData" on the first
    /// EnqueueLevelCutscene call. Groups whose default chapter is at or below the stored value get
    /// their default chapter and are marked finished.
    /// </summary>
    private const int LAST_CUTSCENE_CHAPTER_BEFORE_DATA = 4;

    /// <summary>
    /// A group of cutscenes placed in one chapter. The serialized fields come from the catalogue;
    /// the NonSerialized fields hold player progress restored from save data.
    /// </summary>
    [Serializable]
    public class GroupInfo
    {
        public string m_Identifier;
        public int m_VersionNumber;
        /// <summary>
        /// Used when the group isn't flexible, when TestSetup forces default positions, or when it
        /// is at or below the stored data chapter. It also sets the order in which flexible groups
        /// are placed.
        /// </summary>
        public int m_DefaultChapter;
        /// <summary>
        /// Flexible groups get a chapter only once play reaches one, and are reset to -1 if the
        /// player moves past that chapter without finishing them.
        /// </summary>
        public bool m_Flexible;
        public CharacterType m_UnlockedCharacter;

        /// <summary>
        /// Identifiers of the cutscenes already played. This stays null until something is played
        /// or a saved list is loaded.
        /// </summary>
        [NonSerialized] public ArrayList m_PlayedCutscenes;
        [NonSerialized] public bool m_Finished;
        /// <summary>
        /// -1 means no chapter assigned yet; the code tests for this value throughout.
        /// </summary>
        [NonSerialized] public int m_SelectedChapter = -1;
    }

    /// <summary>
    /// One cutscene, tied to a GroupInfo through m_GroupIdentifier and played at
    /// m_LevelNumberWithinChapter as either an Intro or an Outro.
    /// </summary>
    [Serializable]
    public class LevelCutscene
    {
        public string             m_Identifier;
        public string             m_GroupIdentifier;
        public int                m_VersionNumber;

        public eLevelCutsceneType m_Type                     = eLevelCutsceneType.Outro;
        /// <summary>
        /// EnqueueLevelCutscene compares this with its level argument after adding one to it.
        /// </summary>
        public int                m_LevelNumberWithinChapter;
        /// <summary>
        /// A leading '@' marks an asset bundle reference, which FetchBundles strips off and
        /// requests.
        /// </summary>
        public string             m_ResourceName             = string.Empty;

        public CharacterType      m_UnlockedCharacter;
        public List<CharacterType>m_RequiredCharacters;

        public List<string>       m_ExtraAssetBundlesRequired;

        public string             m_StringPath;
        /// <summary>
        /// Set after a successful merge, so BuildStringsFromFile does its work at most once per
        /// instance.
        /// </summary>
        private bool              m_StringsBult;

        public SocialShareText    m_SocialTextShare          = new SocialShareText();

        /// <summary>
        /// Returns true only when the resource, every extra bundle and every required character are
        /// available. AllCutscenesAvailable and EnqueueLevelCutscene use this to hold back groups
        /// that aren't ready.
        /// </summary>
        public bool IsAvailable()
        {
            if (!AreAssetBundlesAvailable())
            {
                return false;
            }

            if (!AreRequiredCharactersAvailable())
            {
                return false;
            }

            return true;
        }

        private bool AreAssetBundlesAvailable()
        {
            // Starts from the main resource and ANDs in each extra bundle, so a single unfetched
            // bundle makes the result false. A null extras list leaves only the main resource to
            // decide.
            bool availableToLoad = Prefabber.IsAssetAvailable(m_ResourceName, false);

            if (m_ExtraAssetBundlesRequired != null)
            {
                foreach (string name in m_ExtraAssetBundlesRequired)
                {
                    availableToLoad &= ZAssetBundleSystem.IsFetched(name);
                }
            }

            return availableToLoad;
        }

        private bool AreRequiredCharactersAvailable()
        {
            // A null list means the cutscene has no character requirements.
            if (m_RequiredCharacters == null)
            {
                return true;
            }

            foreach (CharacterType type in m_RequiredCharacters)
            {
                if (!CharacterRes.Get.IsAvailable(type))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks for the cutscene's bundles to be fetched. AddCutscene calls this on every cutscene
        /// it accepts, so IsAvailable can become true later on.
        /// </summary>
        public void FetchBundles()
        {
            // Only '@'-prefixed names are bundle references. Substring(1) drops the prefix, so
            // "@intro" requests the bundle "intro".
            if (!string.IsNullOrEmpty(m_ResourceName) && m_ResourceName[0] == '@')
            {
                ZAssetBundleSystem.SetFetch(m_ResourceName.Substring(1), true);
            }

            if (m_ExtraAssetBundlesRequired != null)
            {
                foreach (string name in m_ExtraAssetBundlesRequired)
                {
                    ZAssetBundleSystem.SetFetch(name, true);
                }
            }
        }

        //this function chcecks to see if a localization file is required then builds it.
        public void BuildStringsFromFile()
        {
            // Does nothing if the strings were already built or there is no string file.
            if(m_StringsBult || string.IsNullOrEmpty(m_StringPath))
                return;

            TextAsset file = Prefabber.LoadTextFile(m_StringPath);
            if (file == null)
                return;

            var fileData = file.text;

            //convert to a dictionary of key value pairs
            var localizationDict = (Hashtable)ZMiniJSON.Decode(fileData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);   
            // When decoding yields nothing, m_StringsBult stays false, so a later call tries
            // again.
            if (localizationDict == null)
            {    
                return;
            }

            //send the localization to the localization res
            DynamicStringSystem.instance.TryAddString(localizationDict);
            // Adds this file's entries first, then merges the whole dynamic string table into
            // Localization.
            Localization.MergeDynamicDictionary(DynamicStringSystem.instance.m_oDynamicStrings);
            m_StringsBult = true;
        }
    }

    public List<GroupInfo>      m_Groups                = new List<GroupInfo>();
    public List<LevelCutscene>  m_LevelCutscene         = new List<LevelCutscene>();
    /// <summary>
    /// Set by CutscenePlaying to the cutscene it has just taken from the queue.
    /// </summary>
    public LevelCutscene        m_ActiveCutscene            { get; set; }
    /// <summary>
    /// The front entry plays next. SetNextCutscene pushes to the front and EnqueueCutscene appends
    /// to the back.
    /// </summary>
    public LinkedList<LevelCutscene> m_CutsceneQueue = new LinkedList<LevelCutscene>();
    /// <summary>
    /// The state to move to after the queued cutscenes. Every enqueue overwrites it, so the last
    /// caller's state wins.
    /// </summary>
    public Game.eStates         m_NextState                 { get; set; }
    /// <summary>
    /// Maps chapter to group and is rebuilt by BuildForcast. Each chapter holds at most one group;
    /// clashes are logged and resolved there.
    /// </summary>
    private Dictionary<int, GroupInfo> m_Forcast = new Dictionary<int, GroupInfo>();

    /// <summary>
    /// Copies saved progress into matching groups. Groups with no saved entry keep their current
    /// values, and saved entries for unknown identifiers are ignored.
    /// </summary>
    public void ParseSaveData()
    {
        string data = zCurrentUser.instance.getString("CutsceneInfo", string.Empty, UserDataStore.LocalAndServer);

        Hashtable parsed = ZMiniJSON.Decode(data, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable;
        if (parsed != null)
        {
            for (int x = 0; x < m_Groups.Count; x++)
            {
                GroupInfo group = m_Groups[x];

                Hashtable groupdata = null;
                JSONHelper.TryGetHashtable(parsed, group.m_Identifier, ref groupdata);
                if (groupdata != null)
                {
                    JSONHelper.TryGetInt(groupdata, CHAPTER_KEY, ref group.m_SelectedChapter);
                    JSONHelper.TryGetArray(groupdata, PLAYED_KEY, ref group.m_PlayedCutscenes);
                    JSONHelper.TryGetBool(groupdata, FINISHED_KEY, ref group.m_Finished);
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the stored string and overwrites only the entries for groups in m_Groups, so saved
    /// entries for groups not currently loaded are kept.
    /// </summary>
    private string GetSaveData()
    {
        string data = zCurrentUser.instance.getString("CutsceneInfo", string.Empty, UserDataStore.LocalAndServer);

        Hashtable parsed = ZMiniJSON.Decode(data, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable;
        if (parsed == null)
        {
            parsed = new Hashtable();
        }

        foreach (GroupInfo group in m_Groups)
        {
            Hashtable groupdata = new Hashtable();
            groupdata.Add(CHAPTER_KEY, group.m_SelectedChapter);
            // This may be null when nothing in the group has been played yet.
            groupdata.Add(PLAYED_KEY, group.m_PlayedCutscenes);
            groupdata.Add(FINISHED_KEY, group.m_Finished);

            if (parsed.ContainsKey(group.m_Identifier))
            {
                parsed[group.m_Identifier] = groupdata;
            }
            else
            {
                parsed.Add(group.m_Identifier, groupdata);
            }
        }

        return ZMiniJSON.Encode(parsed, false);
    }

    /// <summary>
    /// Combines the local and server "CutsceneInfo" objects for each group. Entries found only on
    /// the server are copied whole, and entries found only locally stay as they are. For entries in
    /// both, the chapter takes the higher value, finished is ORed, and played lists are united. For
    /// example, local chapter 3 with played [a] and server chapter 5 with played [a, b] and
    /// finished true give chapter 5, played [a, b], finished true.
    /// </summary>
    public static void MergeSaveData(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData)
    {
        string localdata = oLocalData.getString("CutsceneInfo", string.Empty);
        Hashtable localparsed = ZMiniJSON.Decode(localdata, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable;
        if(localparsed == null)
            localparsed = new Hashtable();

        string serverdata   = oServerData.getString("CutsceneInfo", string.Empty);
        Hashtable serverParsed = ZMiniJSON.Decode(serverdata, ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable;
        if (serverParsed == null)
            serverParsed = new Hashtable();

        foreach (object key in serverParsed.Keys)
        {
            if (!localparsed.ContainsKey(key))
            {
                localparsed.Add(key, serverParsed[key]);
                continue;
            }

            Hashtable serverUser = null;
            JSONHelper.TryGetHashtable(serverParsed, (string)key, ref serverUser);

            int   serverChapter = 0;
            ArrayList serverPlayed = null;
            bool  serverFinished = false;
            JSONHelper.TryGetInt(serverUser, CHAPTER_KEY, ref serverChapter);
            JSONHelper.TryGetArray(serverUser, PLAYED_KEY, ref serverPlayed);
            JSONHelper.TryGetBool(serverUser, FINISHED_KEY, ref serverFinished);

            Hashtable localuser = null;
            JSONHelper.TryGetHashtable(localparsed, (string)key, ref localuser);

            int localChapter = 0;
            ArrayList localPlayed = null;
            bool localFinished = false;
            JSONHelper.TryGetInt(localuser, CHAPTER_KEY, ref localChapter);
            JSONHelper.TryGetArray(localuser, PLAYED_KEY, ref localPlayed);
            JSONHelper.TryGetBool(localuser, FINISHED_KEY, ref localFinished);

            localuser[CHAPTER_KEY] = Mathf.Max(serverChapter, localChapter);
            localuser[FINISHED_KEY] = localFinished || serverFinished;
            // With no local list, the server's list is taken as it is, even if that is null.
            if (localPlayed == null)
            {
                localuser[PLAYED_KEY] = serverPlayed;
            }
            else if(serverPlayed != null)
            {
                // Server-only items are appended after the local items, which keep their order.
                foreach (var item in serverPlayed)
                {
                    if (!localPlayed.Contains(item))
                        localPlayed.Add(item);
                }
            }
        }

        oUserData.Add("CutsceneInfo", ZMiniJSON.Encode(localparsed, false));
    }

    /// <summary>
    /// Loads the shared instance named "LevelCutscenes" on first access and returns the same
    /// instance after that.
    /// </summary>
    public static LevelCutscenes Get
    {
        get
        {
            if (instance == null)
            {
                LoadInstance("LevelCutscenes", true);
            }

            return instance;
        }
    }

    /// <summary>
    /// Parses saved progress into the serialized groups first. It then merges the catalogue from
    /// the bundle named by config "CutsceneAssetBundle" (default "cutscene"); if that load returns
    /// null, nothing is merged.
    /// </summary>
    public void Load()
    {
        ParseSaveData();

        LevelCutscenes levelCutScenes = Prefabber.Load<LevelCutscenes>("@" + Config.getValue("CutsceneAssetBundle", "cutscene") + "/LevelCutscenes");

        if (levelCutScenes != null )
        {
            Merge(levelCutScenes);
        }
    }

    public void Save()
    {
        string data = GetSaveData();
        zCurrentUser.instance.setString("CutsceneInfo", data, UserDataStore.LocalAndServer);
    }
    
    public void Merge(LevelCutscenes cdn)
    {
        //first save the data for any current groups so merging the new ones doesnt blow it away.
        Save();

        foreach (LevelCutscene cutscene in cdn.m_LevelCutscene)
        {
            AddCutscene(cutscene);
        }
        
        foreach (GroupInfo grouping in cdn.m_Groups)
        {
            AddGroup(grouping);
        } 

        // Re-parses so groups added here for the first time pick up progress saved under their
        // identifiers.
        ParseSaveData();

        // Writes out the merged state, now including the new groups.
        Save();
    }

    /// <summary>
    /// Delays the merge until PreviewLabs.PlayerPrefs has finished loading, so Merge's save and
    /// parse steps work against loaded data.
    /// </summary>
    public void Import()
    {
        PreviewLabs.PlayerPrefs.ExecuteAfterLoad(RealImport);
    }

    private void RealImport()
    {
        // Merges this imported catalogue into the shared instance from Get, not into itself.
        Get.Merge(this);
    }

    /// <summary>
    /// Replaces any entries with the same identifier unless an existing one has a higher version;
    /// equal versions do replace. With an existing v2, an incoming v1 is dropped, while an incoming
    /// v2 or v3 removes the old entry, is appended, and has its bundles fetched.
    /// </summary>
    public void AddCutscene(LevelCutscene cutscene)
    {
        bool wouldreplace = true;
        for (int x = 0; x < m_LevelCutscene.Count; x++)
        {
            if (m_LevelCutscene[x].m_Identifier == cutscene.m_Identifier)
            {
                if (m_LevelCutscene[x].m_VersionNumber > cutscene.m_VersionNumber)
                {
                    wouldreplace = false;
                    break;
                }

                m_LevelCutscene.RemoveAt(x);
                // Steps back after RemoveAt so the element that moved into index x is still
                // checked.
                x--;
            }
        }

        if (wouldreplace)
        {
            cutscene.FetchBundles();
            m_LevelCutscene.Add(cutscene);
        }
    }
    
    /// <summary>
    /// Follows the same version rule as AddCutscene, except that the replaced group's progress
    /// carries over into the incoming info.
    /// </summary>
    public void AddGroup(GroupInfo info)
    {
        bool wouldreplace = true;
        for (int x = 0; x < m_Groups.Count; x++)
        {
            if (m_Groups[x].m_Identifier == info.m_Identifier)
            {
                if (m_Groups[x].m_VersionNumber > info.m_VersionNumber)
                {
                    wouldreplace = false;
                    break;
                }
                
                // Without these copies, a catalogue update would reset the player's chapter,
                // finished flag and played list for this group.
                info.m_SelectedChapter   = m_Groups[x].m_SelectedChapter;
                info.m_Finished          = m_Groups[x].m_Finished;
                info.m_PlayedCutscenes   = m_Groups[x].m_PlayedCutscenes;

                m_Groups.RemoveAt(x);
                x--;
            }
        }

        if (wouldreplace)
        {
            m_Groups.Add(info);
        }
    }

    /// <summary>
    /// Also returns true for a group that has no cutscenes.
    /// </summary>
    private bool AllCutscenesAvailable(GroupInfo group)
    {
        foreach (LevelCutscene cutscene in m_LevelCutscene)
        {
            if (cutscene.m_GroupIdentifier == group.m_Identifier)
            {
                //if we dont have anything ready to unlock wait until it is available

                if (!cutscene.IsAvailable())
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the lowest level number among the group's cutscenes and sets pre to whether that
    /// cutscene is an Intro. Because of the strict comparison, the first cutscene found wins a tie.
    /// A group with no cutscenes gives int.MaxValue and leaves pre unchanged.
    /// </summary>
    private int GetMinLevel(GroupInfo group, ref bool pre)
    {
        int min = int.MaxValue;

        foreach (LevelCutscene cutscene in m_LevelCutscene)
        {
            if (cutscene.m_GroupIdentifier == group.m_Identifier)
            {
                if (min > cutscene.m_LevelNumberWithinChapter)
                {
                    min = cutscene.m_LevelNumberWithinChapter;
                    pre = cutscene.m_Type == eLevelCutsceneType.Intro;
                }
            }
        }

        return min;
    }

    /// <summary>
    /// Returns the first group with this identifier, or null.
    /// </summary>
    private GroupInfo GetGroup(string groupidentifier)
    {
        foreach (GroupInfo info in m_Groups)
        {
            if (info.m_Identifier == groupidentifier)
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// Pops the front of the queue into m_ActiveCutscene and adds it to its group's played list. It
    /// saves whenever the group is found, and marks the group finished only when every cutscene in
    /// it has been played. If the queue is empty, or the group isn't found, it just returns
    /// m_NextState.
    /// </summary>
    public Game.eStates CutscenePlaying()
    {
        if (m_CutsceneQueue != null && m_CutsceneQueue.Count > 0)
        {
            m_ActiveCutscene = m_CutsceneQueue.First.Value;
            m_CutsceneQueue.RemoveFirst();

            GroupInfo cur = GetGroup(m_ActiveCutscene.m_GroupIdentifier);
            if (cur != null)
            {
                if (cur.m_PlayedCutscenes == null)
                {
                    cur.m_PlayedCutscenes = new ArrayList();
                }

                if (!cur.m_PlayedCutscenes.Contains(m_ActiveCutscene.m_Identifier))
                {
                    cur.m_PlayedCutscenes.Add(m_ActiveCutscene.m_Identifier);
                }

                // Returns at the first unplayed cutscene of the group, so the group stays
                // unfinished.
                foreach(LevelCutscene cutscene in m_LevelCutscene)
                {
                    if (cutscene.m_GroupIdentifier == cur.m_Identifier)
                    {
                        if (!cur.m_PlayedCutscenes.Contains(cutscene.m_Identifier))
                        {
                            Save();
                            return m_NextState;
                        }
                    }
                }

                cur.m_Finished = true;
                Save();
            }
        }

        return m_NextState;
    }

    /// <summary>
    /// Builds the chapter-to-group prediction in three passes. First, groups that already have a
    /// selected chapter go there, and non-flexible or forced groups go to their default chapter.
    /// Second, selected groups that clashed move up to the next free chapter, and the change is
    /// saved. Third, flexible groups without a chapter whose cutscenes are all available are placed
    /// in default-chapter order, starting from the player's furthest chapter.
    /// </summary>
    public void BuildForcast()
    {
        m_Forcast.Clear();

        List<GroupInfo> repair = null;

        foreach (GroupInfo group in m_Groups)
        {
            if (group.m_SelectedChapter != -1)
            {
                try
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key; the catch
                    // handler uses that to detect a chapter clash.
                    m_Forcast.Add(group.m_SelectedChapter, group);
                }
                catch (ArgumentException ae)
                {
                    if (m_Forcast.ContainsKey(group.m_SelectedChapter))
                    {
                        Debug.LogWarningFormat("Attempting to add the selected group \"{0}\" to chapter {1}, however group \"{2}\" already exists there.", group.m_Identifier, group.m_SelectedChapter, m_Forcast[group.m_SelectedChapter] == null ? null : m_Forcast[group.m_SelectedChapter].m_Identifier);
                        if (repair == null)
                        {
                            repair = new List<GroupInfo>(1);
                        }

                        // Only clashing selected groups are queued for repair. A non-flexible
                        // group that clashes below is logged and left out of the forecast.
                        repair.Add(group);
                    }
                    else
                    {
                        Debug.LogException(ae);
                    }
                }
            }
            else if (!group.m_Flexible || TestSetup.get.m_CutscenesAlwaysInDefaultPositions)
            {
                try
                {
                    m_Forcast.Add(group.m_DefaultChapter, group);
                }
                catch (ArgumentException ae)
                {
                    if(m_Forcast.ContainsKey(group.m_DefaultChapter))
                    {
                        Debug.LogWarningFormat("Attempting to add the non-flexible group \"{0}\" to chapter {1}, however group \"{2}\" already exists there.", group.m_Identifier, group.m_DefaultChapter, m_Forcast[group.m_DefaultChapter] == null ? null : m_Forcast[group.m_DefaultChapter].m_Identifier);
                    }
                    else
                    {
                        Debug.LogException(ae);
                    }
                }
            }
        }

        if (repair != null)
        {
            foreach(GroupInfo group in repair)
            {
                do
                {
                    // Moves the selection to the first free chapter above it; for example, a
                    // selection of 3 with chapters 3 and 4 taken becomes 5. This changes saved
                    // progress, which is why Save runs afterwards.
                    group.m_SelectedChapter++;
                }
                while (m_Forcast.ContainsKey(group.m_SelectedChapter));

                try
                {
                    m_Forcast.Add(group.m_SelectedChapter, group);
                }
                catch (ArgumentException ae)
                {
                    if (m_Forcast.ContainsKey(group.m_SelectedChapter))
                    {
                        Debug.LogErrorFormat("Attempting to add the repaired selected group \"{0}\" to chapter {1}, however group \"{2}\" already exists there.", group.m_Identifier, group.m_SelectedChapter, m_Forcast[group.m_SelectedChapter] == null ? null : m_Forcast[group.m_SelectedChapter].m_Identifier);
                    }
                    else
                    {
                        Debug.LogException(ae);
                    }
                }
            }

            repair = null;

            Save();
        }

        //find the next available chapter that isnt already selected.
        int selectedChapter = Game.Get.progressTracking.maxLevel.levelInfo.levelSetIndex;

        // Only unplaced flexible groups whose cutscenes are all available are placed, with the
        // lowest default chapter first.
        List<GroupInfo> orders = new List<GroupInfo>(m_Groups.Where(g => g.m_SelectedChapter == -1 && g.m_Flexible && AllCutscenesAvailable(g)).OrderBy(g => g.m_DefaultChapter));

		bool pregame = false;
        // If the player's furthest level in the current chapter has already reached the first
        // group's earliest cutscene level, placement starts at the next chapter. For example,
        // furthest level 6 against an earliest level of 4 starts one chapter later.
        if (orders.Count > 0 && GetMinLevel(orders[0], ref pregame) <= Game.Get.progressTracking.maxLevel.levelInfo.levelIndexWithinSet)
        {
            //if we are already in the next chapter then lets jump to the chapter after it
            selectedChapter++;
        }

        for (int i = 0; i < orders.Count; ++i)
        {
            // Pushes selectedChapter forward until selectedChapter + i is free, and the shift
            // carries over to later groups. For example, a start of 5 with chapter 5 taken puts
            // group 0 at 6, and group 1 then tries 7.
            for(; m_Forcast.ContainsKey(selectedChapter + i); selectedChapter++){}

            try
            {
                m_Forcast.Add(selectedChapter + i, orders[i]);
            }
            catch (ArgumentException ae)
            {
                if (m_Forcast.ContainsKey(selectedChapter + i))
                {
                    Debug.LogErrorFormat("Attempting to add the ordered group \"{0}\" to chapter {1}, however group \"{2}\" already exists there.", orders[i].m_Identifier, selectedChapter + i, m_Forcast[selectedChapter + i] == null ? null : m_Forcast[selectedChapter + i].m_Identifier);
                }
                else
                {
                    Debug.LogException(ae);
                }
            }
        }
    }

    /// <summary>
    /// Checks if the forcast contains a cutscene at the passed in chapter.
    /// 
    /// This doesn't check availability, just that the cutscene is already assigned to that chapter.
    /// </summary>
    /// <param name="chapter">The chapter.</param>
    /// <param name="levelwithinset">The levelwithinset.</param>
    /// <returns></returns>
    public bool ForcastHasCutscene(int chapter, int levelwithinset)
    {
        if (!m_Forcast.ContainsKey(chapter))
        {
            return false;
        }

        // This reads the map built by BuildForcast, so it answers false for every chapter until
        // that has run.
        GroupInfo group = m_Forcast[chapter];

        foreach (LevelCutscene item in m_LevelCutscene)
        {
            if (group.m_Identifier == item.m_GroupIdentifier && item.m_LevelNumberWithinChapter == levelwithinset)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This checks the character lock requirement of each cutscene in the forcast and returns true if the character has not been unlocked yet.
    /// </summary>
    /// <param name="chapter">The chapter to check.</param>
    /// <param name="levelwithinset">The level within the level set.</param>
    /// <returns>True if a character will be unlocked by the cutscene at the chapter and level within the level set.</returns>
    public bool ForcastHasCharacter(int chapter, int levelwithinset)
    {
        // Also requires the cutscene to name a character other than None that CharacterRes doesn't
        // yet report as unlocked.
        if (!m_Forcast.ContainsKey(chapter))
        {
            return false;
        }

        GroupInfo group = m_Forcast[chapter];

        foreach (LevelCutscene item in m_LevelCutscene)
        {
            if (group.m_Identifier == item.m_GroupIdentifier
                && item.m_LevelNumberWithinChapter == levelwithinset
                && item.m_UnlockedCharacter != CharacterType.None
                && !CharacterRes.IsCharacterUnlocked(item.m_UnlockedCharacter))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the group's character without checking whether it is already unlocked.
    /// </summary>
    public CharacterType GetCharacterUnlockForChapter(int chapter)
    {
        if (!m_Forcast.ContainsKey(chapter))
        {
            return CharacterType.None;
        }

        return m_Forcast[chapter].m_UnlockedCharacter;
    }

    /// <summary>
    /// True when any finished group lists this character.
    /// </summary>
    public bool ShouldUnlock(CharacterType type)
    {
        foreach (GroupInfo group in m_Groups)
        {
            if (group.m_UnlockedCharacter == type
                && group.m_Finished)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the cutscene for this chapter, level and type, assigns chapters to groups along the
    /// way, and queues the result at the front. It returns the queued cutscene, or null when none
    /// applies.
    /// </summary>
    public LevelCutscene EnqueueLevelCutscene(int chapter, int levelNumber, eLevelCutsceneType eType)
    {
        // The argument is raised by one before any comparison, so an argument of 0 matches
        // cutscenes at level 1.
        levelNumber++;

        GroupInfo selected = null;
        bool aUpdate = false;

        // On the first call, unless TestSetup disables it, stores the lower of the player's
        // furthest chapter and LAST_CUTSCENE_CHAPTER_BEFORE_DATA. For example, a player at chapter
        // 7 stores 4, and one at chapter 2 stores 2.
        if (!TestSetup.get.m_DisableChaptersBeforeData && !zCurrentUser.instance.hasKey("CutsceneInfoChaptersBeforeData", UserDataStore.LocalAndServer))
        {
            int lowerlvl = Mathf.Min(Game.Get.progressTracking.maxLevel.levelInfo.levelSetIndex, LAST_CUTSCENE_CHAPTER_BEFORE_DATA);
            zCurrentUser.instance.setInt("CutsceneInfoChaptersBeforeData", lowerlvl, UserDataStore.LocalAndServer);

            aUpdate = true;
        }

        // This is -1 when the key was never written.
        int dataChapter = zCurrentUser.instance.getInt("CutsceneInfoChaptersBeforeData", -1, UserDataStore.LocalAndServer);

        foreach (GroupInfo group in m_Groups)
        {
            if (group.m_SelectedChapter == -1)
            {
                //if we aren't flexible or are in our default position already then we go at whatever chapter we have listed
                //if we are before our datadrop position then we set to our default position automatically
                if (!group.m_Flexible || group.m_DefaultChapter <= dataChapter || TestSetup.get.m_CutscenesAlwaysInDefaultPositions)
                {
                    group.m_SelectedChapter = group.m_DefaultChapter;

                    // Groups at or before the stored data chapter are marked finished straight
                    // away, so they don't play and ShouldUnlock treats them as done.
                    if (group.m_DefaultChapter <= dataChapter)
                    {
                        group.m_Finished = true;
                    }

                    aUpdate = true;
                }
            }

            // The loop stops at the first group for this chapter, so groups after it are neither
            // defaulted nor reset on this call.
            if (group.m_SelectedChapter == chapter)
            {
                selected = group;
                break;
            }

            //if the group we just checked isnt in the forcast and it isnt in the next chapter then we need to remove it because we already passed its location.
            if (!group.m_Finished && group.m_Flexible && chapter > group.m_SelectedChapter && group.m_SelectedChapter != -1)
            {
                // Makes the group available again to the search below or on a later chapter.
                group.m_SelectedChapter = -1;
                aUpdate = true;
            }
        }

        LevelInfo maxLevel = Game.Get.progressTracking.maxLevel.levelInfo;
        // A new group is assigned only when nothing matched, the player is in their furthest
        // chapter, and the given level is not behind their furthest level there.
        if (selected == null && maxLevel.levelSetIndex == chapter && maxLevel.levelIndexWithinSet <= levelNumber)
        {
            int first = int.MaxValue;

            foreach (GroupInfo group in m_Groups)
            {
                //already selected the chapter are finished or not ready yet.
                if (group.m_SelectedChapter != -1)
                {
                    continue;
                }

                if (!AllCutscenesAvailable(group))
                {
                    continue;
                }

                // The strict comparison keeps the earlier group in m_Groups when default chapters
                // tie.
                if (group.m_DefaultChapter < first)
                {
                    selected = group;
                    first = group.m_DefaultChapter;
                }
            }

            if (selected != null)
            {
				bool pregame = false;
				// The chosen group is kept only if its earliest cutscene is at exactly this level
				// and of this type. For example, an Intro at level 3 matches an argument of 2 with
				// type Intro. Otherwise the method returns null before the save below runs.
				if(GetMinLevel(selected, ref pregame) != levelNumber || pregame != (eType == eLevelCutsceneType.Intro))
				{
					return null;
				}

                selected.m_SelectedChapter = chapter;
                aUpdate = true;
            }
        }

        if (aUpdate)
        {
            // Writes the group state, then commits the user store both locally and to the server.
            Save();
            zCurrentUser.instance.save(UserDataStore.LocalAndServer);
        }

        if (selected == null)
        {
            return null;
        }

        foreach (LevelCutscene cutscene in m_LevelCutscene)
        {
            if (selected.m_Identifier == cutscene.m_GroupIdentifier)
            {
                if (cutscene.m_LevelNumberWithinChapter == levelNumber && cutscene.m_Type == eType)
                {
                    if (!cutscene.IsAvailable())
                    {
                        // An unavailable cutscene clears the group's chapter so it can be
                        // reselected later; this reset is not saved here.
                        selected.m_SelectedChapter = -1;
                        return null;
                    }
                    else
                    {
                        // Puts the cutscene at the front of the queue and sets the next state to
                        // the intro or outro cutscene state.
                        SetNextCutscene(cutscene, (eType == eLevelCutsceneType.Intro) ? Game.eStates.intro_cutscene : Game.eStates.outro_cutscene);
                        return cutscene;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the front resource without removing it; returns null when the queue is empty.
    /// </summary>
    public string GetQueuedCutsceneResource()
    {
        if (m_CutsceneQueue != null && m_CutsceneQueue.Count > 0)
        {
            string res = m_CutsceneQueue.First.Value.m_ResourceName;
            return res;
        }

        return null;
    }

    /// <summary>
    /// Appends the cutscene, then requests the queued_cutscene state, passing m_NextState as the
    /// state to follow.
    /// </summary>
    public void LaunchCutscene(LevelCutscene pLevelCutscene, Game.eStates nextState)
    {
        EnqueueCutscene(pLevelCutscene, nextState);
        LaunchQueuedCutscene();
    }

    public void LaunchCutscene(string path, Game.eStates nextState)
    {
        EnqueueCutscene(path, nextState);
        LaunchQueuedCutscene();
    }

    /// <summary>
    /// Raises the request only when something is queued.
    /// </summary>
    public void LaunchQueuedCutscene()
    {
        if (m_CutsceneQueue != null && m_CutsceneQueue.Count > 0)
        {
            ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.queued_cutscene, m_NextState));
        }
    }
    
     /// <summary>
     /// Wraps a bare resource path in a cutscene with no group identifier, so CutscenePlaying finds
     /// no group and records no progress for it.
     /// </summary>
     public void EnqueueCutscene(string path, Game.eStates nextState)
    {
        LevelCutscenes.LevelCutscene pLevelCutscene = new LevelCutscenes.LevelCutscene();
        pLevelCutscene.m_ResourceName = path;
        EnqueueCutscene(pLevelCutscene, nextState);
    }
    
    public void EnqueueCutscene(LevelCutscene pLevelCutscene, Game.eStates nextState)
    {
        // Plays after anything already queued, whereas SetNextCutscene jumps the queue.
        m_CutsceneQueue.AddLast(pLevelCutscene);
        m_NextState = nextState;
    }
    
    public void SetNextCutscene(LevelCutscene pLevelCutscene, Game.eStates nextState)
    {
        m_CutsceneQueue.AddFirst(pLevelCutscene);
        m_NextState = nextState;
    }
    
    /// <summary>
    /// Returns if this level has cutscene queued
    /// </summary>
    /// <returns>True if the queue is anything but empty</returns>
    public bool HasQueuedCutscene()
    {
        return m_CutsceneQueue != null && m_CutsceneQueue.Count > 0;
    }
}
