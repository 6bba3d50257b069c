using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class InGameSurveySystem : MonoBehaviour
{
    static private List<Survey> ms_Surveys = new List<Survey>();

    static public InGameSurveySystem instance { get; private set; }
    static public List<Survey> Surveys { get { return ms_Surveys; } }
    static public Survey ActiveSurvey { get; private set; }

    private ZEventBank m_EventBank;

    [Conditional("DEBUG")]
    static private void OnError(string sMessage)
    {
    }

    private void Awake()
    {
        instance = this;

        m_EventBank = new ZEventBank(
            ZEventBank.Listener<ContentPlacementEvent>(OnContentPlacementEvent),
            ZEventBank.Listener<ApplicationLaunchedEvent>(OnApplicationLaunchedEvent)
            );

        GameConfig.ExecuteAfterLoad(SetupDebugMenu);
    }

    private void OnDestroy()
    {
        m_EventBank.RemoveAll();
    }

    /// <summary>
    /// Clears the active survey, stamps the completion time and records the ID for the player in
    /// both local and server storage, then saves.
    /// </summary>
    static public void SurveyFinished(Survey oSurvey)
    {
        ActiveSurvey = null;

        // Stored even when the ID was already recorded, so any completion restarts the spacing
        // window checked in BuildSurveys.
        string sLastCompletedSurveyDate = NetworkTime.DateTimeToString(NetworkTime.nowFallbackPV);
        zCurrentUser.instance.setString("LastCompletedSurveyDate", sLastCompletedSurveyDate, UserDataStore.LocalAndServer);

        List<string> oSurveys = zCurrentUser.instance.getListString("CompletedSurveys", UserDataStore.LocalAndServer);
        if (oSurveys == null) {
            oSurveys = new List<string>();
        }
        // Guards against duplicate IDs when the same survey is finished more than once, such as
        // through the debug option that includes completed surveys.
        if (!oSurveys.Contains(oSurvey.SurveyID)) {
            oSurveys.Add(oSurvey.SurveyID);
            zCurrentUser.instance.setListString("CompletedSurveys", oSurveys, UserDataStore.LocalAndServer);
        }
        zCurrentUser.instance.save(UserDataStore.LocalAndServer);

        // Remove any surveys which we've just completed.
        ms_Surveys.RemoveAll(delegate (Survey s) { return s.SurveyID == oSurvey.SurveyID; });
    }

    private void OnContentPlacementEvent(ContentPlacementEvent e)
    {
        // Only content requests are matched; the first survey whose UpsightEvent equals the
        // placement wins, and an existing ActiveSurvey is replaced.
        if (e.action == ContentPlacementEvent.eActions.content) {
            // Match with our known survey UpSight Placements to see if we should decide to show an in-game survey instead.
            for (int i = 0; i < ms_Surveys.Count; i++) {
                if (ms_Surveys[i].UpsightEvent == e.placement) {
                    ActiveSurvey = ms_Surveys[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Surveys are rebuilt only at launch, on debug toggles, or from the debug queue action when
    /// the list is empty.
    /// </summary>
    private void OnApplicationLaunchedEvent(ApplicationLaunchedEvent e)
    {
        // When the app launches, build our list of surveys.
        BuildSurveys();
    }

    private void SetupDebugMenu()
    {
        DebugMenu.AddAction("Surveys/Queue Survey", OnDebugQueueSurvey);

        DebugMenu.AddBool("Surveys/Include Already Completed", false, OnDebugIncludeAlreadyCompletedChanged);

        DebugMenu.AddBool("Surveys/Ignore Max Survey Frequency", false, OnDebugIgnoreMaxSurveyFrequencyChanged);
    }

    static private void OnDebugQueueSurvey(int dummy)
    {
        // Does nothing while a survey is already active, so queuing never replaces the current
        // one.
        if (ActiveSurvey == null) {
            if (ms_Surveys.Count < 1) {
                // Build our survey list before attempting to show (probably empty) survey.
                BuildSurveys();
            }
            if (ms_Surveys.Count > 0) {
                ActiveSurvey = ms_Surveys[0];
            }
        }
    }

    static private void OnDebugIncludeAlreadyCompletedChanged(bool bValue) { BuildSurveys(); }
    static private void OnDebugIgnoreMaxSurveyFrequencyChanged(bool bValue) { BuildSurveys(); }

    static public void BuildSurveys()
    {
        // Clearing first means every early return below leaves no surveys available, such as for
        // non-English players or within the spacing window.
        ClearAll();

        // Our surveys will only be in English at the moment.
        if (zApplication.instance.languageCode != "en") {
            return;
        }

        if (!DebugMenu.GetBool("Surveys/Ignore Max Survey Frequency", false)) {
            // Ensure enough time has passed since the last survey.
            string sLastCompletedSurveyDate = zCurrentUser.instance.getString("LastCompletedSurveyDate", string.Empty, UserDataStore.LocalAndServer);
            // A missing or unparsable date falls back to DateTime.MinValue, so a player who never
            // finished a survey always passes the spacing check.
            DateTime oLastSurveyTime = NetworkTime.ParseDateTime(sLastCompletedSurveyDate, DateTime.MinValue);
            // The config value is a minimum gap, despite its name: with a default of 48, a survey
            // completed at noon blocks rebuilding until noon two days later.
            int iMaxHoursBetweenSurveys = Config.getValue<int>("InGameSurveyMaxFrequencyHours", 48);
            if (oLastSurveyTime.AddHours(iMaxHoursBetweenSurveys) > NetworkTime.nowFallbackPV) {
                return;
            }
        }

        // Determine which surveys we've already completed.
        List<string> oCompletedSurveys = zCurrentUser.instance.getListString("CompletedSurveys", UserDataStore.LocalAndServer);

        // Build a list of valid in-game surveys the user hasn't already completed within the surveys prefix.
        foreach (KeyValuePair<string, string> oPair in GameConfig.GetPrefixSet("InGameSurveys")) {

            // Any malformed entry clears the whole list and stops, so one bad config entry
            // disables every survey rather than just itself.
            string sKeyName = oPair.Value;
            if (sKeyName == null) {
                ClearAll();
                break;
            }

            Hashtable oSurveyTable = ZMiniJSON.Decode(sKeyName, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
            if (oSurveyTable == null) {
                ClearAll();
                break;
            }

            string sSurveyID;
            if (!oSurveyTable.TryExtractValue("SurveyID", out sSurveyID)) {
                ClearAll();
                break;
            }

            // Completed surveys are skipped silently and do not clear the list, unlike malformed
            // entries.
            if (!DebugMenu.GetBool("Surveys/Include Already Completed", false) && oCompletedSurveys != null) {
                if (oCompletedSurveys.Contains(sSurveyID)) {
                    continue;
                }
            }

            Survey oSurvey = Survey.Build(sSurveyID, oSurveyTable);
            if (oSurvey == null) {
                ClearAll();
                break;
            }

            ms_Surveys.Add(oSurvey);
        }
    }

    static private void ClearAll()
    {
        ms_Surveys.Clear();
    }

    public enum EQuestionType
    {
        Invalid,
        MultipleChoice, // The user may only select one answer.
        Boolean,        // The user may select any combination of answers.
        Ranking         // A scaling range, such as unlikely to likely.
    }

    public class SurveyQuestion
    {
        private SurveyQuestion() { }

        public string SurveyDescription { get; private set; } // Only used for Boolean questions.
        public EQuestionType QuestionType { get; private set; }
        public List<string> Labels { get; private set; }
        public string LowValue { get; private set; } // Only used for Ranking questions.
        public string HighValue { get; private set; } // Only used for Ranking questions.

        static public SurveyQuestion Build(Hashtable oHashtable)
        {
            string sSurveyDescription = null;
            string sQuestionType = null;
            List<string> oAnswerLabels = null;
            string sLowValue = null;
            string sHighValue = null;

            // SurveyDescription.
            if (!oHashtable.TryExtractValue("QuestionDescription", out sSurveyDescription)) {
                return null;
            }

            // QuestionType
            if (!oHashtable.TryExtractValue("QuestionType", out sQuestionType)) {
                return null;
            }
            EQuestionType eQuestionType = EQuestionType.Invalid;
            // Enum.Parse throws on unknown names and on null, and both are treated as Invalid.
            // Numeric strings parse too, and "0" maps to Invalid and is rejected.
            try
            {
                eQuestionType = (EQuestionType)Enum.Parse(typeof(EQuestionType), sQuestionType);
            }
            catch
            {
                // It's okay if this exception is hit.
                // If we can't parse the string we just use invalid.
            }
            if (eQuestionType == EQuestionType.Invalid) {
                return null;
            }

            // AnswerLabels
            ArrayList oLabels = null;
            if (!oHashtable.TryExtractValue("Labels", out oLabels)) {
                return null;
            }
            oAnswerLabels = oLabels.ToList<string>();
            // A question with no answer labels is rejected, which rejects the whole survey.
            if (oAnswerLabels.Count < 1) {
                return null;
            }

            // Shuffle Multiple Choice questions.
            if (eQuestionType == EQuestionType.MultipleChoice) {
                // Only MultipleChoice labels are reordered; Boolean and Ranking keep their config
                // order, since a ranking scale depends on it.
                oAnswerLabels.Shuffle();
            }

            // LowValue.
            // Only used for Ranking questions.
            oHashtable.TryExtractValue("LowValue", out sLowValue);

            // HighValue.
            // Only used for Ranking questions.
            oHashtable.TryExtractValue("HighValue", out sHighValue);

            SurveyQuestion oSurveyQuestion  = new SurveyQuestion();
            oSurveyQuestion.SurveyDescription   = sSurveyDescription;
            oSurveyQuestion.QuestionType        = eQuestionType;
            oSurveyQuestion.Labels              = oAnswerLabels;
            oSurveyQuestion.LowValue            = sLowValue;
            oSurveyQuestion.HighValue           = sHighValue;
            return oSurveyQuestion;
        }
    }

    public class Survey
    {
        private Survey() { }

        public string SurveyID { get; private set; }
        public string UpsightEvent { get; private set; }
        public bool ShowPageNumbers { get; private set; }     // Prefix each question screen with the current page number - ie. '1/5' when on the 1st of 5 pages.
        public bool ShowSurveyPromptPage { get; private set; } // Add an additional page before the questions to select whether or not to show the survey.
        public List<SurveyQuestion> SurveyQuestions { get; private set; }

        /// <summary>
        /// Returns null if UpSightEvent, ShowPageNumbers or SurveyQuestions is missing, if any
        /// question is invalid, or if there are no questions.
        /// </summary>
        static public Survey Build(string sSurveyID, Hashtable oHashtable)
        {
            bool bShowPageNumbers = false;
            bool bShowSurveyPromptPage = true;
            string sUpsightEvent = null;
            List<SurveyQuestion> oSurveyQuestions = null;

            // UpsightEvent
            if (!oHashtable.TryExtractValue("UpSightEvent", out sUpsightEvent)) {
                return null;
            }

            // ShowPageNumbers
            if (!oHashtable.TryExtractValue("ShowPageNumbers", out bShowPageNumbers)) {
                return null;
            }

            // ShowSurveyPromptPage
            if (!oHashtable.TryExtractValue("ShowSurveyPromptPage", out bShowSurveyPromptPage)) {
                bShowSurveyPromptPage = true;
            }

            // SurveyQuestions
            ArrayList oQuestions = null;
            if (!oHashtable.TryExtractValue("SurveyQuestions", out oQuestions)) {
                return null;
            }
            oSurveyQuestions = new List<SurveyQuestion>();
            for (int i = 0; i < oQuestions.Count; ++i) {
                Hashtable oQuestionHashtable = oQuestions[i] as Hashtable;
                if (oQuestionHashtable == null) {
                    return null;
                }
                SurveyQuestion oSurveyQuestion = SurveyQuestion.Build(oQuestionHashtable);
                if (oSurveyQuestion == null) {
                    return null;
                }
                oSurveyQuestions.Add(oSurveyQuestion);
            }
            if (oSurveyQuestions.Count < 1) {
                return null;
            }

            Survey oSurvey = new Survey();
            oSurvey.SurveyID = sSurveyID;
            oSurvey.UpsightEvent = sUpsightEvent;
            oSurvey.ShowPageNumbers = bShowPageNumbers;
            oSurvey.ShowSurveyPromptPage = bShowSurveyPromptPage;
            oSurvey.SurveyQuestions = oSurveyQuestions;
            return oSurvey;
        }

    }
}
