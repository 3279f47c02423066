/*
 * Runs scripted, stage-by-stage tutorials over the crop world and UI, one tutorial at a time.
 * StartTutorial looks up a configured Tutorial by type and refuses it if it was already seen or
 * another tutorial is running. The Tutorial object shows and hides its stage roots and, for each
 * stage, calls back into StartStageForTutorial, which sets camera, selection, crop time scales,
 * m_timer and the static FocusNode. While a tutorial runs, the component is enabled and Update
 * calls UpdateStageForTutorial every frame; that poll advances with StartNextStage or ends the
 * tutorial. Ending restores time scales, clears FocusNode, re-enables investments and saves the
 * tutorial as seen, so StartTutorial will refuse it afterwards.
 */
using UnityEngine;

public class InGameTutorialManager : Base
{
    /// <summary>
    /// Values are saved by name: Tutorial.End and HasSeenTutorial turn the value into a string with
    /// ToString() and use that as the seen-tutorial key, so renaming a member changes its key and a
    /// player who saw the old name would be shown the tutorial again. With None at -1,
    /// Tutorial01_MainTutorial is 0 and Num is 12, one past the last real tutorial.
    /// </summary>
    public enum TutorialType
    {
        None = -1,

        Tutorial01_MainTutorial,
        Tutorial02_CropNeedsWater,
        Tutorial03_OverWatering,
        Tutorial04_SelectNutrients,
        Tutorial05_StandardPractice,
        Tutorial06_OverFertilizingGeneric,
        Tutorial07_BestPractice,
        Tutorial08_Nitrogen,
        Tutorial09_OverFertilizingPK,
        Tutorial10_OverFertilizingN,
        Tutorial11_WaterQuantity,
        Tutorial12_MarketAccess,
        Num,
    }

    /// <summary>
    /// Stage enums are positional: the Tutorial's int index into m_stages is cast straight to this
    /// type, so member order must match the order of stage entries in the inspector array. The
    /// numbers in the names are not the values: counting from Stage00 at 0, the inserted Stage03_2
    /// and Stage05_2 and the skipped eleven put Stage10_InvestmentResults at 12 and
    /// Stage12_PlantMaizeInNewPlot at 13, so the latter must be the fourteenth entry of m_stages.
    /// </summary>
    public enum Tutorial01_Stages
    {
        None = -1,
        Stage00_ExplainBarrel,
        Stage01_TapOnPlot,
        Stage02_TapOnPlantButton,
        Stage03_ChooseBeans,
        Stage03_2_WaitingTillBeansAreHalfGrown,
        Stage04_TapToWaterBeans,
        Stage05_WateringBeans,
        Stage05_2_WaitingTillReadyToHarvest,
        Stage06_HarvestBeans,
        Stage07_NoticeFoodAndProfitStaves,
        Stage08_NoticeInvestmentOpportinity,
        Stage09_ConfirmPurchaseInvestment,
        Stage10_InvestmentResults,
        Stage12_PlantMaizeInNewPlot,
        Stage13_ChooseMaize,
        Stage14_PlantBeansInOldPlot,
        Stage15_ChooseBeans,
        Stage16_NoticeMaizeGrowsMuchSlower,
        Stage17_End,
        Stage18_Finished,
        Num,
    }

    /// <summary>
    /// Each of these short enums has one real stage, at value 0. If a Tutorial's m_stages array
    /// held a second entry, index 1 would cast to Num and match no case in the Start and Update
    /// methods; for Tutorial02 that means StartTutorial02_CropNeedsWaterStage returns false and the
    /// tutorial ends.
    /// </summary>
    public enum Tutorial02_Stages
    {
        None = -1,
        Stage01_OutOfWater,
        Num,
    }

    public enum Tutorial03_Stages
    {
        None = -1,
        Stage01_OverWatered,
        Num,
    }

    public enum Tutorial04_Stages
    {
        None = -1,
        Stage01_ShowingMessage,
        Num,
    }

    public enum Tutorial05_Stages
    {
        None = -1,
        Stage01_ApplyFertilizer,
        Num,
    }

    public enum Tutorial06_Stages
    {
        None = -1,
        Stage01_OverFertilizing,
        Num,
    }

    /// <summary>
    /// The six stages alternate between waiting for a page of m_cropFourRsWindow to become active
    /// and waiting for that page's m_showTutorial flag to clear. They then wait for the window to
    /// close, and finally for the nutrients mini-game to close or time out.
    /// </summary>
    public enum Tutorial07_Stages
    {
        None = -1,
        Stage01_WaitingToShowArrow,
        Stage02_ShowingArrow,
        Stage03_WaitingToShowArrow,
        Stage04_ShowingArrow,
        Stage05_WaitingForNutrients,
        Stage06_ApplyNutrients,
        Num,
    }

    public enum Tutorial08_Stages
    {
        None = -1,
        Stage01_TimeForNitrogen,
        Stage02_ApplyNitrogen,
        Num,
    }

    public enum Tutorial09_Stages
    {
        None = -1,
        Stage01_OverFertilizing,
        Num,
    }

    public enum Tutorial10_Stages
    {
        None = -1,
        Stage01_OverFertilizing,
        Num,
    }

    public enum Tutorial11_Stages
    {
        None = -1,
        Stage01_WatchWater,
        Num,
    }

    /// <summary>
    /// The three stages follow the market access window: the window opening, its thank-you root
    /// appearing, and then the window closing or five seconds passing.
    /// </summary>
    public enum Tutorial12_Stages
    {
        None = -1,
        Stage01_MarketTab,
        Stage02_MarketContact,
        Stage03_MarketProfit,
        Num,
    }

    /// <summary>
    /// Serializable so each stage's root can be assigned in the inspector. A stage's m_root is
    /// shown by StartStage while that stage is current and hidden by StopStage; both of those skip
    /// a null root.
    /// </summary>
    [System.Serializable]
    public class TutorialStage
    {
        public GameObject m_root;
    }

    /// <summary>
    /// One configured tutorial: its type, its UI roots and the runtime progress through m_stages.
    /// It owns stage sequencing, meaning which stage root is visible and which index is current. It
    /// hands each stage's game-side setup and per-frame polling to the manager, and the manager
    /// decides for each stage whether the tutorial may continue.
    /// </summary>
    [System.Serializable]
    public class Tutorial
    {
        /// <summary>
        /// Key used by GetTutorial, which returns the first entry with a matching type; its name is
        /// also what gets saved as the seen flag when the tutorial ends.
        /// </summary>
        public TutorialType m_tutorialType;

        /// <summary>
        /// Shown for the whole run. Start shows it and End hides it, TrackCropMenu moves it next to
        /// a crop menu, and Tutorial12 toggles it along with the market window.
        /// </summary>
        public GameObject m_root;
        /// <summary>
        /// Stages in play order; entry i is handled by the stage enum member whose value is i.
        /// </summary>
        public TutorialStage[] m_stages;
        public UIImageButton m_finishButton;

        /// <summary>
        /// Called once per tutorial from the manager's Awake. Resetting the index to -1 makes the
        /// first StartNextStage land on index 0, and the root starts hidden so no tutorial UI shows
        /// before Start.
        /// </summary>
        public void Initialize(InGameTutorialManager tutorialManager)
        {
            m_tutorialManager = tutorialManager;

            m_currentStageIndex = -1;
            m_currentStage = null;

            m_root.SetActive(false);
        }

        /// <summary>
        /// Begins the tutorial at stage 0. The optional game object is kept for the manager's
        /// per-stage code, which looks up its WorldObjectGroup. Every stage root is hidden first so
        /// that only the stage started by StartNextStage ends up visible.
        /// </summary>
        public bool Start(GameObject tutorialGameObject)
        {
            m_tutorialGameObject = tutorialGameObject;

            // Investments stay off for the run and End turns them back on; in this class only
            // Tutorial01 Stage08 re-enables them before the end.
            InGameRoot.Instance.m_investmentToolBar.InvestmentsEnabled = false;

            foreach (TutorialStage stage in m_stages)
            {
                stage.m_root.SetActive(false);
            }

            m_root.SetActive(true);

            // Reset here as well as in Initialize, so each Start begins from stage 0 whatever
            // index an earlier run left behind.
            m_currentStageIndex = -1;
            m_currentStage = null;

            // The manager must already hold this tutorial as current when this runs, because a
            // failing stage reaches End through the manager's EndTutorial. End also saves the seen
            // flag, so even a tutorial whose first stage fails counts as seen.
            StartNextStage();

            // A stage that fails to start ends the tutorial, which clears the current stage.
            return (m_currentStage != null);
        }

        /// <summary>
        /// Undoes Start: investments go back on, and the current stage root and the tutorial root
        /// are hidden. It is called only from the manager's EndTutorial, which then drops its
        /// reference to this tutorial.
        /// </summary>
        public void End()
        {
            InGameRoot.Instance.m_investmentToolBar.InvestmentsEnabled = true;

            if (m_currentStage != null)
            {
                StopStage(m_currentStage);
                m_currentStage = null;
            }

            m_root.SetActive(false);

            // Save Seen Tutorial State
            StorageManager.Instance.GetTutorialData().SetSeenTutorial(m_tutorialType.ToString(), true);
        }

        /// <summary>
        /// Stops the current stage and moves to the next index, and a stage that starts runs the
        /// manager's Start method for it inside this call. Past the last entry no stage starts and
        /// m_currentStage stays null, but the tutorial stays active; ending it is left to the
        /// manager. Example: with three stages and the index at 2, a call raises the index to 3,
        /// hides stage 2 and shows nothing.
        /// </summary>
        public void StartNextStage()
        {
            if (m_stages == null)
            {
                return;
            }

            // The old stage is hidden before the index moves, so its root never stays visible
            // beside the new one.
            if (m_currentStage != null)
            {
                StopStage(m_currentStage);
                m_currentStage = null;
            }

            // The index rises even past the end, so CurrentStageIndex can reach m_stages.Length.
            // The manager's Update then receives that value cast to the stage enum, and it matches
            // no case.
            m_currentStageIndex++;
            if (m_currentStageIndex < m_stages.Length)
            {
                m_currentStage = m_stages[m_currentStageIndex];
            }

            if (m_currentStage != null)
            {
                StartStage(m_currentStage);
            }
        }

        /// <summary>
        /// Shows the stage's root, then asks the manager to set up the game for
        /// m_currentStageIndex. The index drives the manager, not the stage argument, so
        /// StartNextStage must update the index before calling here. If the manager reports
        /// failure, the whole tutorial ends at once; otherwise the tutorial window sound plays.
        /// </summary>
        private void StartStage(InGameTutorialManager.TutorialStage stage)
        {
            if (stage != null)
            {
                if ((stage.m_root != null))
                {
                    stage.m_root.SetActive(true);
                }
            }

            bool stageStarted = m_tutorialManager.StartStageForTutorial(m_tutorialType, m_currentStageIndex);
            if (stageStarted == false)
            {
                // This ends the tutorial from inside StartNextStage. End then stops and clears the
                // stage that was just set, and that cleared stage is how Start learns of the
                // failure.
                m_tutorialManager.EndTutorial();
            }
            else
            {
                AudioManager.Instance.PlayDefaultTutorialWindowSound();
            }
        }

        /// <summary>
        /// Only hides the root and makes no manager call, so clean-up such as restoring time scales
        /// is done by the next stage's Start method or by EndTutorial.
        /// </summary>
        private void StopStage(InGameTutorialManager.TutorialStage stage)
        {
            if (stage != null)
            {
                if ((stage.m_root != null))
                {
                    stage.m_root.SetActive(false);
                }
            }
        }

        /// <summary>
        /// -1 before the first stage; at or beyond m_stages.Length after the last one.
        /// </summary>
        public int CurrentStageIndex
        {
            get { return (m_currentStageIndex); }
        }

        /// <summary>
        /// The object passed to Start, or null; the manager reads it for selection, time scale and
        /// crop-menu placement.
        /// </summary>
        public GameObject TutorialGameObject
        {
            get { return (m_tutorialGameObject); }
        }

        /// <summary>
        /// Null before the first stage, after the last, and after End.
        /// </summary>
        private TutorialStage m_currentStage;
        private int m_currentStageIndex = -1;
        /// <summary>
        /// Back reference set in Initialize and used to start stages and to end the tutorial, so
        /// Start must not run before Initialize.
        /// </summary>
        private InGameTutorialManager m_tutorialManager;
        private GameObject m_tutorialGameObject;
    }

    /// <summary>
    /// Floor that Tutorial01 Stage00 applies to Economic_Profit.
    /// </summary>
    public const float MoneyRequiredToCompleteTutorial1 = 15000.0f;

    /// <summary>
    /// Configured tutorials, searched linearly by type; Awake initializes each entry.
    /// </summary>
    public Tutorial[] m_tutorials;
    /// <summary>
    /// The running tutorial, or null. It is assigned before Tutorial.Start so that a failing first
    /// stage can end it through EndTutorial.
    /// </summary>
    private Tutorial m_currentTutorial;
    /// <summary>
    /// True only after Tutorial.Start succeeds, and false again after EndTutorial; StartTutorial
    /// and OkToStartTutorial refuse while it is set.
    /// </summary>
    private bool m_isTutorialActive = false;
    /// <summary>
    /// One countdown in seconds shared by all tutorials, which works because only one tutorial runs
    /// at a time. Start methods load it and Update methods subtract Time.unscaledDeltaTime, so
    /// Unity's Time.timeScale does not affect it.
    /// </summary>
    private float m_timer;

    /// <summary>
    /// Clears the static FocusNode and links every configured tutorial back to this manager with
    /// its root hidden. It then disables the component so Unity does not call Update until
    /// StartTutorial enables it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        FocusNode = null;
        m_isTutorialActive = false;

        foreach (Tutorial tutorial in m_tutorials)
        {
            tutorial.Initialize(this);
        }

        this.enabled = false;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Runs each frame only while enabled, that is while a tutorial is active. It polls the current
    /// stage, and a false result ends the tutorial; most per-tutorial Update methods end it
    /// themselves and return true. A poll may also advance to the next stage, which runs that
    /// stage's Start method within the same frame.
    /// </summary>
    public void Update()
    {
        if ((m_currentTutorial != null))
        {
            bool tutorialOk = UpdateStageForTutorial(m_currentTutorial.m_tutorialType, m_currentTutorial.CurrentStageIndex);
            if (tutorialOk == false)
            {
                EndTutorial();
            }
        }
    }

    /// <summary>
    /// The seen flag is looked up by the enum member's name, the same key that Tutorial.End writes.
    /// </summary>
    private bool HasSeenTutorial(TutorialType tutorialType)
    {
        StorageManager.TutorialData tutorialData = StorageManager.Instance.GetTutorialData();
        string tutorialString = tutorialType.ToString();
        bool seenTutorial = tutorialData.GetSeenTutorial(tutorialString);

        return (seenTutorial);
    }

    /// <summary>
    /// Returns the first tutorial whose type matches, or null when none is configured.
    /// </summary>
    private Tutorial GetTutorial(TutorialType tutorialType)
    {
        foreach (Tutorial tutorial in m_tutorials)
        {
            if (tutorial.m_tutorialType == tutorialType)
            {
                return(tutorial);
            }
        }

        return(null);
    }

    /// <summary>
    /// Starts a tutorial if it is configured, has not been seen and no other tutorial is running,
    /// and returns true only when the first stage starts. On a refusal nothing changes. A
    /// configured tutorial whose first stage fails has already run End, so it is marked seen and
    /// later calls stop at the seen check. The game object is optional and is read by tutorials
    /// that work on one crop group.
    /// </summary>
    public bool StartTutorial(TutorialType tutorialType, GameObject tutorialGameObject = null)
    {
        bool seenTutorial = HasSeenTutorial(tutorialType);
        if (seenTutorial == true)
        {
            return (false);
        }

        // Modal windows and the mini-game lock are checked only by OkToStartTutorial, not here.
        if (this.IsTutorialActive == true)
        {
            return (false);
        }

        Tutorial tutorial = GetTutorial(tutorialType);
        if (tutorial != null)
        {
            // Assigned before Start because a failing first stage calls EndTutorial, which reads
            // m_currentTutorial; after such a failure EndTutorial has already set it back to null.
            m_currentTutorial = tutorial;
            {
                if (m_currentTutorial != null)
                {
                    bool tutorialStarted = m_currentTutorial.Start(tutorialGameObject);
                    if (tutorialStarted == true)
                    {
                        // Enabling the component lets Update poll the stages.
                        m_isTutorialActive = true;
                        this.enabled = true;

                        return (true);
                    }
                }
            }
        }

        return (false);
    }

    /// <summary>
    /// Restores world and crop-group time, clears FocusNode, runs Tutorial.End and disables
    /// polling. Only the crop group on the tutorial's own game object is restored here;
    /// Tutorial01's plots are restored by Tutorial01FinishButtonClicked. Per-tutorial Update
    /// methods often call this mid-switch and then return true, so Update does not call it a second
    /// time.
    /// </summary>
    private void EndTutorial()
    {
        // Nothing in this class changes InGameWorld.TimeScale, yet it is reset to 1 on every end.
        InGameWorld.TimeScale = 1.0f;

        // Resume crop growth and restore to normal state
        if (m_currentTutorial.TutorialGameObject != null)
        {
            WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
            if (worldObjectGroup != null)
            {
                worldObjectGroup.LocalTimeScale = 1.0f;
            }
        }

        // Cleared before End so no stage's focus target stays set once the tutorial UI is hidden.
        FocusNode = null;

        if (m_currentTutorial != null)
        {
            m_currentTutorial.End();
            m_currentTutorial = null;
        }

        m_isTutorialActive = false;
        this.enabled = false;
    }

    /// <summary>
    /// Ends the tutorial of the given type only when it is the one running; a request for any other
    /// type does nothing.
    /// </summary>
    public void EndTutorial(TutorialType tutorialType)
    {
        Tutorial tutorial = GetTutorial(tutorialType);
        if (m_currentTutorial == tutorial)
        {
            EndTutorial();
        }
    }

    /// <summary>
    /// Routes a stage start to the matching tutorial's method, casting the int index to that
    /// tutorial's stage enum. A false return, including for a type with no case, makes
    /// Tutorial.StartStage end the tutorial. It is called for every stage, not only the first, so
    /// Start methods that set m_timer without checking the stage reset it at each stage.
    /// </summary>
    public bool StartStageForTutorial(TutorialType tutorialType, int stage)
    {
        switch (tutorialType)
        {
            case TutorialType.Tutorial01_MainTutorial:
                return (StartTutorial01_MainTutorialStage((Tutorial01_Stages)stage));

            case TutorialType.Tutorial02_CropNeedsWater:
                return (StartTutorial02_CropNeedsWaterStage((Tutorial02_Stages)stage));

            case TutorialType.Tutorial03_OverWatering:
                return (StartTutorial03_OverWateringStage((Tutorial03_Stages)stage));

            case TutorialType.Tutorial04_SelectNutrients:
                return (StartTutorial04_SelectNutrientsStage((Tutorial04_Stages)stage));

            case TutorialType.Tutorial05_StandardPractice:
                return (StartTutorial05_StandardPracticeStage((Tutorial05_Stages)stage));

            case TutorialType.Tutorial06_OverFertilizingGeneric:
                return (StartTutorial06_OverFertilizingGenericStage((Tutorial06_Stages)stage));

            case TutorialType.Tutorial07_BestPractice:
                return (StartTutorial07_BestPracticeStage((Tutorial07_Stages)stage));

            case TutorialType.Tutorial08_Nitrogen:
                return (StartTutorial08_NitrogenStage((Tutorial08_Stages)stage));

            case TutorialType.Tutorial09_OverFertilizingPK:
                return (StartTutorial09_OverFertilizingPKStage((Tutorial09_Stages)stage));

            case TutorialType.Tutorial10_OverFertilizingN:
                return (StartTutorial10_OverFertilizingNStage((Tutorial10_Stages)stage));

            case TutorialType.Tutorial11_WaterQuantity:
                return (StartTutorial11_WaterQuantityStage((Tutorial11_Stages)stage));

            case TutorialType.Tutorial12_MarketAccess:
                return (StartTutorial12_MarketAccessStage((Tutorial12_Stages)stage));
        }

        return (false);
    }

    /// <summary>
    /// Same routing for the per-frame poll; a false return, including for a type with no case,
    /// makes Update end the tutorial.
    /// </summary>
    public bool UpdateStageForTutorial(TutorialType tutorialType, int stage)
    {
        switch (tutorialType)
        {
            case TutorialType.Tutorial01_MainTutorial:
                return (UpdateTutorial01_MainTutorialStage((Tutorial01_Stages)stage));

            case TutorialType.Tutorial02_CropNeedsWater:
                return (UpdateTutorial02_CropNeedsWaterStage((Tutorial02_Stages)stage));

            case TutorialType.Tutorial03_OverWatering:
                return (UpdateTutorial03_OverWateringStage((Tutorial03_Stages)stage));

            case TutorialType.Tutorial04_SelectNutrients:
                return (UpdateTutorial04_SelectNutrientsStage((Tutorial04_Stages)stage));

            case TutorialType.Tutorial05_StandardPractice:
                return (UpdateTutorial05_StandardPracticeStage((Tutorial05_Stages)stage));

            case TutorialType.Tutorial06_OverFertilizingGeneric:
                return (UpdateTutorial06_OverFertilizingGenericStage((Tutorial06_Stages)stage));

            case TutorialType.Tutorial07_BestPractice:
                return (UpdateTutorial07_BestPracticeStage((Tutorial07_Stages)stage));

            case TutorialType.Tutorial08_Nitrogen:
                return (UpdateTutorial08_NitrogenStage((Tutorial08_Stages)stage));

            case TutorialType.Tutorial09_OverFertilizingPK:
                return (UpdateTutorial09_OverFertilizingPKStage((Tutorial09_Stages)stage));

            case TutorialType.Tutorial10_OverFertilizingN:
                return (UpdateTutorial10_OverFertilizingNStage((Tutorial10_Stages)stage));

            case TutorialType.Tutorial11_WaterQuantity:
                return (UpdateTutorial11_WaterQuantityStage((Tutorial11_Stages)stage));

            case TutorialType.Tutorial12_MarketAccess:
                return (UpdateTutorial12_MarketAccessStage((Tutorial12_Stages)stage));
        }

        return (false);
    }

    /// <summary>
    /// okToContinue starts true, and each stage sets it false when a scene object it needs is
    /// missing, which ends the tutorial. Besides focus and camera, stages set each plot's
    /// LocalTimeScale: 2 in waiting stages, 0 while the player is asked to act, and 1 to restore
    /// it. Stage18 and any unmatched value succeed without doing anything.
    /// </summary>
    private bool StartTutorial01_MainTutorialStage(Tutorial01_Stages stage)
    {
        bool okToContinue = true;

        switch (stage)
        {
            case Tutorial01_Stages.Stage00_ExplainBarrel:
            {
                // Tops profit up to the threshold and never lowers it. Example: a profit of 4000
                // becomes 15000, while 20000 is written back unchanged.
                float money = InGameWorld.Instance.m_worldResources.GetValue (WorldResources.ResourceType.Economic_Profit);
                if (money < MoneyRequiredToCompleteTutorial1)
                {
                    money = MoneyRequiredToCompleteTutorial1;
                }

                InGameWorld.Instance.m_worldResources.SetValue(WorldResources.ResourceType.Economic_Profit, money);

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorld.Instance.FocusCameraOnObject(InGameWorldLocation.Instance.m_tutorialCropGroup01.gameObject, false, true);

                        // Focus goes to the UI root. Update has no condition for Stage00, so in
                        // this class only Tutorial01ExplainBarrelButtonClicked moves past it.
                        FocusNode = InGameRoot.Instance.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage01_TapOnPlot:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorld.Instance.FocusCameraOnObject(InGameWorldLocation.Instance.m_tutorialCropGroup01.gameObject, false, true);

                        // The plot itself is the focus target; the poll advances once the world's
                        // selected object is this plot.
                        FocusNode = InGameWorldLocation.Instance.m_tutorialCropGroup01.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage02_TapOnPlantButton:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu != null)
                        {
                            // The poll advances when the crop select window is open for this plot.
                            UIImageButton plantButton = InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu.PlantButton;
                            if (plantButton != null)
                            {
                                FocusNode = plantButton.gameObject;
                            }
                            else
                            {
                                okToContinue = false;
                            }
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage03_ChooseBeans:
            {
                if (InGameRoot.Instance != null)
                {
                    if (InGameRoot.Instance.m_cropSelectWindow != null)
                    {
                        // Stage03 and Stage15 focus select button index 0, while Stage13 uses
                        // index 1. The poll advances once the plot's state is GrowingCrops.
                        UIImageButton selectButton = InGameRoot.Instance.m_cropSelectWindow.GetSelectButton(0);
                        FocusNode = selectButton.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage03_2_WaitingTillBeansAreHalfGrown:
            {
                // Focus returns to the UI root while the plot runs at LocalTimeScale 2, until the
                // poll sees its stage progress reach 0.5.
                FocusNode = InGameRoot.Instance.gameObject;

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 2.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage04_TapToWaterBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        // Holds the plot at 0 while the water button is focused. A missing plot
                        // does not fail in this block, but the next block fails for the same
                        // missing object.
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 0.0f;
                    }
                }

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu != null)
                        {
                            UIImageButton selectButton = InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu.WaterButton;
                            if (selectButton != null)
                            {
                                FocusNode = selectButton.gameObject;
                            }
                            else
                            {
                                okToContinue = false;
                            }
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage05_WateringBeans:
            {
                // Focus goes back to the UI root while the poll watches the plot's water gauge
                // needle.
                FocusNode = InGameRoot.Instance.gameObject;
                break;
            }
            case Tutorial01_Stages.Stage05_2_WaitingTillReadyToHarvest:
            {
                // The water mini-game is hidden as this stage starts, and the plot runs at 2 until
                // IsReadyToHarvestCrop is true.
                InGameRoot.Instance.m_cropMiniGameWater.Hide();
                FocusNode = InGameRoot.Instance.gameObject;

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 2.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage06_HarvestBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu != null)
                        {
                            // The poll advances once the plot no longer reports that it is ready
                            // to harvest.
                            UIImageButton selectButton = InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu.HarvestButton;
                            if (selectButton != null)
                            {
                                FocusNode = selectButton.gameObject;
                            }
                            else
                            {
                                okToContinue = false;
                            }
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage07_NoticeFoodAndProfitStaves:
            {
                FocusNode = InGameRoot.Instance.gameObject;

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        // The plot goes back to 1. The poll advances when the plot's state is
                        // Idle, FinishedGrowingCrops or RemovingCrops.
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 1.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage08_NoticeInvestmentOpportinity:
            {
                // FocusNode is left on the UI root as a marker. On the first poll, Update sees the
                // root and moves focus to the toolbar's first button; after that it waits for the
                // confirm window. The toolbar's RefreshTimer is set to 0 right after investments
                // are re-enabled.
                FocusNode = InGameRoot.Instance.gameObject;

                if (InGameRoot.Instance.m_investmentToolBar != null)
                {
                    InGameRoot.Instance.m_investmentToolBar.InvestmentsEnabled = true;
                    InGameRoot.Instance.m_investmentToolBar.RefreshTimer = 0.0f;
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage09_ConfirmPurchaseInvestment:
            {
                // The poll advances once the confirm window's Page2 is active.
                FocusNode = InGameRoot.Instance.m_investmentConfirmWindow.m_yesButton.gameObject;

                break;
            }
            case Tutorial01_Stages.Stage10_InvestmentResults:
            {
                // The close button replaces this root focus when it is found; if the window or the
                // button is missing, the stage fails with focus left on the root.
                FocusNode = InGameRoot.Instance.gameObject;

                if (InGameRoot.Instance != null)
                {
                    if (InGameRoot.Instance.m_investmentConfirmWindow != null)
                    {
                        UIImageButton closeButton = InGameRoot.Instance.m_investmentConfirmWindow.CloseButton;
                        if (closeButton != null)
                        {
                            FocusNode = closeButton.gameObject;
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage12_PlantMaizeInNewPlot:
            {
                // Starts as failed: only a second plot with a crop menu and a plant button lets
                // the stage continue. Selection is cleared first and then set to the second plot
                // before its plant button becomes the focus. The poll keeps the camera on this
                // plot and advances when the crop select window opens for it.
                FocusNode = null;
                okToContinue = false;

                if (InGameWorldLocation.Instance != null)
                {
                    InGameWorld.Instance.SelectGameObject(null);

                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup02.CropMenu != null)
                        {
                            InGameWorld.Instance.SelectGameObject(InGameWorldLocation.Instance.m_tutorialCropGroup02.gameObject);
                            UIImageButton plantButton = InGameWorldLocation.Instance.m_tutorialCropGroup02.CropMenu.PlantButton;
                            if (plantButton != null)
                            {
                                FocusNode = plantButton.gameObject;
                                okToContinue = true;
                            }
                        }
                    }
                }

                break;
            }
            case Tutorial01_Stages.Stage13_ChooseMaize:
            {
                if (InGameRoot.Instance != null)
                {
                    if (InGameRoot.Instance.m_cropSelectWindow != null)
                    {
                        // The poll advances once the second plot's state is GrowingCrops.
                        UIImageButton selectButton = InGameRoot.Instance.m_cropSelectWindow.GetSelectButton(1);
                        FocusNode = selectButton.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage14_PlantBeansInOldPlot:
            {
                // The second plot is held at 0, selection moves back to the first plot, and its
                // plant button is focused. Each missing object marks failure, but the later steps
                // still run. The poll advances when the crop select window opens for the first
                // plot.
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup02.LocalTimeScale = 0.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                FocusNode = null;

                InGameWorld.Instance.SelectGameObject(null);

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorld.Instance.SelectGameObject(InGameWorldLocation.Instance.m_tutorialCropGroup01.gameObject);
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu != null)
                        {
                            UIImageButton plantButton = InGameWorldLocation.Instance.m_tutorialCropGroup01.CropMenu.PlantButton;
                            if (plantButton != null)
                            {
                                FocusNode = plantButton.gameObject;
                            }
                            else
                            {
                                okToContinue = false;
                            }
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage15_ChooseBeans:
            {
                if (InGameRoot.Instance != null)
                {
                    if (InGameRoot.Instance.m_cropSelectWindow != null)
                    {
                        UIImageButton selectButton = InGameRoot.Instance.m_cropSelectWindow.GetSelectButton(0);
                        FocusNode = selectButton.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage16_NoticeMaizeGrowsMuchSlower:
            {
                // Both plots return to 1, selection is cleared, and the camera frames both at the
                // minimum zoom distance. m_timer gives six unscaled seconds before the poll
                // advances.
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 1.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup02.LocalTimeScale = 1.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                FocusNode = null;

                // The UI root becomes the focus only when InGameWorld exists; otherwise FocusNode
                // stays null.
                if (InGameWorld.Instance != null)
                {
                    InGameWorld.Instance.SelectGameObject(null);
                    FocusNode = InGameRoot.Instance.gameObject;
                }

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                        {
                            // The look-at point is the midpoint of the two plots: positions (0, 0,
                            // 0) and (10, 0, 4) give (5, 0, 2).
                            InGameWorld.Instance.m_worldCamera.SetLookAtPosition(((InGameWorldLocation.Instance.m_tutorialCropGroup01.transform.position + InGameWorldLocation.Instance.m_tutorialCropGroup02.transform.position) * 0.5f), false);
                            InGameWorld.Instance.m_worldCamera.SetZoomDistance(InGameWorld.Instance.m_worldCamera.m_minZoomDistance, false);
                            m_timer = 6.0f;
                        }
                        else
                        {
                            okToContinue = false;
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage17_End:
            {
                // Both plots are held at 0. Update never advances this stage, so it lasts until
                // Tutorial01FinishButtonClicked or another end call.
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 0.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        InGameWorldLocation.Instance.m_tutorialCropGroup02.LocalTimeScale = 0.0f;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage18_Finished:
            {
                break;
            }
        }

        return (okToContinue);
    }

    /// <summary>
    /// Polls the current stage each frame and calls StartNextStage when the stage's condition is
    /// met; that call hides the stage and runs the next stage's Start method straight away. It
    /// returns false only when a plot it needs is missing, which makes Update end the tutorial.
    /// Stage00, Stage17 and Stage18 have no condition.
    /// </summary>
    private bool UpdateTutorial01_MainTutorialStage(Tutorial01_Stages stage)
    {
        bool okToContinue = true;

        switch (stage)
        {
            case Tutorial01_Stages.Stage00_ExplainBarrel:
            {
                break;
            }
            case Tutorial01_Stages.Stage01_TapOnPlot:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        // Advances when the world's selected object is the first plot.
                        if (InGameWorld.Instance.SelectedObject == InGameWorldLocation.Instance.m_tutorialCropGroup01.gameObject)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage02_TapOnPlantButton:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        // The window must be open and also be showing this plot, so opening it for
                        // the other plot does not advance.
                        if ((InGameRoot.Instance.m_cropSelectWindow.gameObject.activeSelf == true) && (InGameRoot.Instance.m_cropSelectWindow.CurrentWorldObject == InGameWorldLocation.Instance.m_tutorialCropGroup01))
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage03_ChooseBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CurrentState == WorldObjectGroup.State.GrowingCrops)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage03_2_WaitingTillBeansAreHalfGrown:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.GetStageProgress() >= 0.5f)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage04_TapToWaterBeans:
            {
                if (InGameRoot.Instance.m_cropMiniGameWater.gameObject.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial01_Stages.Stage05_WateringBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        { // Needle
                            // Converts the gauge value into needle degrees, 90 at 0 and -90 at 1.
                            // It advances once the needle reaches -10 or lower, which needs a
                            // gauge value of at least 100/180, about 0.556. Example: 0.5 gives 0
                            // degrees and keeps waiting; 0.6 gives -18 and advances.
                            float degrees = 90.0f - (180.0f * InGameWorldLocation.Instance.m_tutorialCropGroup01.GetWaterGaugeValue());
                            if (degrees <= -10.0f)
                            {
                                m_currentTutorial.StartNextStage();
                            }
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage05_2_WaitingTillReadyToHarvest:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        // Advances as soon as the plot reports ready to harvest; Stage06 then
                        // waits for this to turn false again.
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.IsReadyToHarvestCrop() == true)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage06_HarvestBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.IsReadyToHarvestCrop() == false)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage07_NoticeFoodAndProfitStaves:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if ((InGameWorldLocation.Instance.m_tutorialCropGroup01.CurrentState == WorldObjectGroup.State.Idle) ||
                            (InGameWorldLocation.Instance.m_tutorialCropGroup01.CurrentState == WorldObjectGroup.State.FinishedGrowingCrops) ||
                            (InGameWorldLocation.Instance.m_tutorialCropGroup01.CurrentState == WorldObjectGroup.State.RemovingCrops))
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage08_NoticeInvestmentOpportinity:
            {
                // A FocusNode equal to the UI root means this is the first poll since the stage
                // started, so focus moves to the toolbar's first button, and a missing button
                // fails the stage. Later polls advance when the investment confirm window is open.
                if (FocusNode == InGameRoot.Instance.gameObject)
                {
                    UIImageButton firstToolBarButton = InGameRoot.Instance.m_investmentToolBar.FirstToolBarButton;
                    if (firstToolBarButton != null)
                    {
                        FocusNode = firstToolBarButton.gameObject;
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else if (InGameRoot.Instance.m_investmentConfirmWindow.gameObject.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial01_Stages.Stage09_ConfirmPurchaseInvestment:
            {
                GameObject page2 = InGameRoot.Instance.m_investmentConfirmWindow.Page2;
                // Advances when Page2 is present and active.
                if ((page2 != null) && (page2.gameObject.activeSelf == true))
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial01_Stages.Stage10_InvestmentResults:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        // Keeps the camera on the second plot every frame while the confirm window
                        // stays open; closing the window advances.
                        InGameWorld.Instance.FocusCameraOnObject(InGameWorldLocation.Instance.m_tutorialCropGroup02.gameObject, true, true);
                    }
                }

                if (InGameRoot.Instance.m_investmentConfirmWindow.gameObject.activeSelf == false)
                {
                    m_currentTutorial.StartNextStage();
                }

                break;
            }
            case Tutorial01_Stages.Stage12_PlantMaizeInNewPlot:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        // The camera is refocused on every poll. A missing plot does not fail this
                        // stage; the stage just never advances.
                        InGameWorld.Instance.FocusCameraOnObject(InGameWorldLocation.Instance.m_tutorialCropGroup02.gameObject, true, true);

                        if ((InGameRoot.Instance.m_cropSelectWindow.gameObject.activeSelf == true) && (InGameRoot.Instance.m_cropSelectWindow.CurrentWorldObject == InGameWorldLocation.Instance.m_tutorialCropGroup02))
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                }
                break;
            }
            case Tutorial01_Stages.Stage13_ChooseMaize:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup02.CurrentState == WorldObjectGroup.State.GrowingCrops)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage14_PlantBeansInOldPlot:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if ((InGameRoot.Instance.m_cropSelectWindow.gameObject.activeSelf == true) && (InGameRoot.Instance.m_cropSelectWindow.CurrentWorldObject == InGameWorldLocation.Instance.m_tutorialCropGroup01))
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }
                break;
            }
            case Tutorial01_Stages.Stage15_ChooseBeans:
            {
                if (InGameWorldLocation.Instance != null)
                {
                    if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
                    {
                        if (InGameWorldLocation.Instance.m_tutorialCropGroup01.CurrentState == WorldObjectGroup.State.GrowingCrops)
                        {
                            m_currentTutorial.StartNextStage();
                        }
                    }
                    else
                    {
                        okToContinue = false;
                    }
                }
                else
                {
                    okToContinue = false;
                }

                break;
            }
            case Tutorial01_Stages.Stage16_NoticeMaizeGrowsMuchSlower:
            {
                // Counts down the six seconds set by this stage's Start, in unscaled time.
                m_timer -= Time.unscaledDeltaTime;
                if (m_timer <= 0.0f)
                {                
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial01_Stages.Stage17_End:
            {
                break;
            }
            case Tutorial01_Stages.Stage18_Finished:
            {
                break;
            }
        }

        return (okToContinue);
    }


    /// <summary>
    /// Advances the running tutorial one stage, from whatever stage is current. It needs a running
    /// tutorial, since m_currentTutorial is read without a null check.
    /// </summary>
    public void Tutorial01ExplainBarrelButtonClicked(GameObject go)
    {
        m_currentTutorial.StartNextStage();
    }

    /// <summary>
    /// Ends the tutorial, then restores both tutorial plots to LocalTimeScale 1, which Stage17 set
    /// to 0. EndTutorial restores only the crop group on the tutorial's own game object, and
    /// Tutorial01's stage code never reads that object.
    /// </summary>
    public void Tutorial01FinishButtonClicked(GameObject go)
    {
        EndTutorial();

        if (InGameWorldLocation.Instance != null)
        {
            if (InGameWorldLocation.Instance.m_tutorialCropGroup01 != null)
            {
                InGameWorldLocation.Instance.m_tutorialCropGroup01.LocalTimeScale = 1.0f;
            }
        }

        if (InGameWorldLocation.Instance != null)
        {
            if (InGameWorldLocation.Instance.m_tutorialCropGroup02 != null)
            {
                InGameWorldLocation.Instance.m_tutorialCropGroup02.LocalTimeScale = 1.0f;
            }
        }
    }

    /// <summary>
    /// Tutorial11's poll only closes windows and never ends it, so this handler or
    /// EndTutorial(type) is how it ends.
    /// </summary>
    public void Tutorial11FinishButtonClicked(GameObject go)
    {
        EndTutorial();
    }

    /// <summary>
    /// Fails by default: the stage continues only when the tutorial object has a WorldObjectGroup
    /// with a crop menu. Windows are closed, selection is cleared and then set to the tutorial
    /// object, the group is held at 0, and the tutorial root is placed by its crop menu. If the
    /// water button is missing, FocusNode stays null and the first poll ends the tutorial.
    /// </summary>
    private bool StartTutorial02_CropNeedsWaterStage(Tutorial02_Stages stage)
    {
        bool okToContinue = false;

        switch (stage)
        {
            case Tutorial02_Stages.Stage01_OutOfWater:
            {
                InGameRoot.Instance.CloseAllWindows();

                FocusNode = null;

                InGameWorld.Instance.SelectGameObject(null);

                InGameWorld.Instance.SelectGameObject(m_currentTutorial.TutorialGameObject);

                // Ten unscaled seconds before the poll ends the tutorial on its own.
                m_timer = 10.0f;

                if (m_currentTutorial.TutorialGameObject != null)
                {
                    WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                    if (worldObjectGroup != null)
                    {
                        if (worldObjectGroup.CropMenu != null)
                        {
                            UIImageButton waterButton = worldObjectGroup.CropMenu.WaterButton;
                            if (waterButton != null)
                            {
                                FocusNode = waterButton.gameObject;
                            }

                            worldObjectGroup.LocalTimeScale = 0.0f;
                            TrackCropMenu();

                            okToContinue = true;
                        }
                    }
                }

                break;
            }
        }

        return (okToContinue);
    }

    /// <summary>
    /// Ends the tutorial when the crop group is missing, ten seconds have passed, the water warning
    /// has cleared, or the focused water button is missing or hidden. Before ending, it sets the
    /// group back to 1. It always returns true because it does the ending itself. TrackCropMenu
    /// runs first each frame, so the tutorial root follows the crop menu.
    /// </summary>
    private bool UpdateTutorial02_CropNeedsWaterStage(Tutorial02_Stages stage)
    {
        WorldObjectGroup worldObjectGroup = null;

        switch (stage)
        {
            case Tutorial02_Stages.Stage01_OutOfWater:
            {
                if (m_currentTutorial.TutorialGameObject != null)
                {
                    worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                }

                TrackCropMenu();

                m_timer -= Time.unscaledDeltaTime;

                bool endTutorial = false;

                if (worldObjectGroup == null)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (worldObjectGroup != null)
                {
                    if (worldObjectGroup.GetWaterWarningLevel() == WorldObject.WarningLevel.None)
                    {
                        endTutorial = true;
                    }
                }

                if (FocusNode == null)
                {
                    endTutorial = true;
                }

                if (FocusNode != null)
                {
                    // activeInHierarchy also catches the button being hidden because a parent is
                    // inactive.
                    if ((FocusNode.activeInHierarchy == false) || (FocusNode.activeSelf == false))
                    {
                        endTutorial = true;
                    }
                }

                if (endTutorial == true)
                {
                    if (worldObjectGroup != null)
                    {
                        worldObjectGroup.LocalTimeScale = 1.0f;
                    }

                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Always succeeds, even without a tutorial object; the poll ends the tutorial if the object is
    /// missing. Selection is cleared and then set to the object, and the root is placed by its crop
    /// menu; no time scale is changed.
    /// </summary>
    private bool StartTutorial03_OverWateringStage(Tutorial03_Stages stage)
    {
        switch (stage)
        {
            case Tutorial03_Stages.Stage01_OverWatered:
            {
                FocusNode = null;

                InGameWorld.Instance.SelectGameObject(null);

                InGameWorld.Instance.SelectGameObject(m_currentTutorial.TutorialGameObject);

                TrackCropMenu ();

                m_timer = 10.0f;
                break;
            }
        }

        return (true);
    }

    private bool UpdateTutorial03_OverWateringStage(Tutorial03_Stages stage)
    {
        switch (stage)
        {
            case Tutorial03_Stages.Stage01_OverWatered:
            {
                m_timer -= Time.unscaledDeltaTime;

                bool endTutorial = false;
                if (m_currentTutorial.TutorialGameObject == null)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (m_currentTutorial.TutorialGameObject != null)
                {
                    WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                    if (worldObjectGroup != null)
                    {
                        // A cleared warning ends the tutorial only after at least five of the ten
                        // seconds have passed. If the warning clears when m_timer is 8, the
                        // message stays until m_timer falls to 5.
                        if ((worldObjectGroup.GetWaterWarningLevel() == WorldObject.WarningLevel.None) &&
                            (m_timer <= 5.0f))
                        {
                            endTutorial = true;
                        }
                    }
                }

                if (endTutorial == true)
                {
                    EndTutorial();
                }

                // Runs after a possible EndTutorial; by then m_currentTutorial is null and
                // TrackCropMenu returns without doing anything.
                TrackCropMenu ();
                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Nothing to set up. The poll ends the tutorial when the crop select window is closed, with no
    /// time limit.
    /// </summary>
    private bool StartTutorial04_SelectNutrientsStage(Tutorial04_Stages stage)
    {
        switch (stage)
        {
            case Tutorial04_Stages.Stage01_ShowingMessage:
            {
                break;
            }
        }

        return (true);
    }

    private bool UpdateTutorial04_SelectNutrientsStage(Tutorial04_Stages stage)
    {
        switch (stage)
        {
            case Tutorial04_Stages.Stage01_ShowingMessage:
            {
                if (InGameRoot.Instance.m_cropSelectWindow.gameObject.activeSelf == false)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Sets a ten-second limit whatever the stage. The poll ends the tutorial when the nutrients
    /// mini-game is inactive or the time runs out, so it ends on the first poll if the mini-game is
    /// not open.
    /// </summary>
    private bool StartTutorial05_StandardPracticeStage(Tutorial05_Stages stage)
    {
        m_timer = 10.0f;

        return (true);
    }

    private bool UpdateTutorial05_StandardPracticeStage(Tutorial05_Stages stage)
    {
        // The countdown runs before the switch, so it advances on every poll whatever the stage.
        m_timer -= Time.unscaledDeltaTime;

        switch (stage)
        {
            case Tutorial05_Stages.Stage01_ApplyFertilizer:
            {
                bool endTutorial = false;
                if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == false)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (endTutorial == true)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Same ten-second limit and mini-game check as Tutorial05.
    /// </summary>
    private bool StartTutorial06_OverFertilizingGenericStage(Tutorial06_Stages stage)
    {
        m_timer = 10.0f;

        return (true);
    }

    private bool UpdateTutorial06_OverFertilizingGenericStage(Tutorial06_Stages stage)
    {
        m_timer -= Time.unscaledDeltaTime;

        switch (stage)
        {
            case Tutorial06_Stages.Stage01_OverFertilizing:
            {
                bool endTutorial = false;
                if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == false)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (endTutorial == true)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Called for each of the six stages, so m_timer goes back to ten at every stage start, and the
    /// limit that Stage06 checks counts from when Stage06 begins. Example: after 30 seconds spent
    /// in earlier stages, Stage06 still gets its full ten seconds.
    /// </summary>
    private bool StartTutorial07_BestPracticeStage(Tutorial07_Stages stage)
    {
        m_timer = 10.0f;

        return (true);
    }

    private bool UpdateTutorial07_BestPracticeStage(Tutorial07_Stages stage)
    {
        // Runs in every stage, but only Stage06 reads the result.
        m_timer -= Time.unscaledDeltaTime;

        switch (stage)
        {
            case Tutorial07_Stages.Stage01_WaitingToShowArrow:
            {
                // Each waiting stage advances when its page becomes active, and each arrow stage
                // advances when that page's m_showTutorial flag turns false.
                if (InGameRoot.Instance.m_cropFourRsWindow.m_pageSource.gameObject.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial07_Stages.Stage02_ShowingArrow:
            {
                if (InGameRoot.Instance.m_cropFourRsWindow.m_pageSource.m_showTutorial == false)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial07_Stages.Stage03_WaitingToShowArrow:
            {
                if (InGameRoot.Instance.m_cropFourRsWindow.m_pageRate.gameObject.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial07_Stages.Stage04_ShowingArrow:
            {
                if (InGameRoot.Instance.m_cropFourRsWindow.m_pageRate.m_showTutorial == false)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial07_Stages.Stage05_WaitingForNutrients:
            {
                if (InGameRoot.Instance.m_cropFourRsWindow.gameObject.activeSelf == false)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial07_Stages.Stage06_ApplyNutrients:
            {
                bool endTutorial = false;
                if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == false)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (endTutorial == true)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Stage01 closes windows, selects the tutorial object, holds its crop group at 0, and leaves
    /// FocusNode on the UI root as a marker that the poll swaps for the nitrogen button. Stage02
    /// clears focus and sets the group back to 1. Either stage fails when the tutorial object has
    /// no WorldObjectGroup.
    /// </summary>
    private bool StartTutorial08_NitrogenStage(Tutorial08_Stages stage)
    {
        bool okToContinue = false;

        switch (stage)
        {
            case Tutorial08_Stages.Stage01_TimeForNitrogen:
            {
                InGameRoot.Instance.CloseAllWindows();

                FocusNode = null;

                InGameWorld.Instance.SelectGameObject(null);

                InGameWorld.Instance.SelectGameObject(m_currentTutorial.TutorialGameObject);
               
                if (m_currentTutorial.TutorialGameObject != null)
                {
                    WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                    if (worldObjectGroup != null)
                    {
                        worldObjectGroup.LocalTimeScale = 0.0f;

                        okToContinue = true;
                    }
                }

                // Set even when the stage fails; in that case EndTutorial clears it straight away.
                FocusNode = InGameRoot.Instance.gameObject;
                TrackCropMenu ();

                break;
            }
            case Tutorial08_Stages.Stage02_ApplyNitrogen:
            {
                FocusNode = null;
                if (m_currentTutorial.TutorialGameObject != null)
                {
                    WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                    if (worldObjectGroup != null)
                    {
                        worldObjectGroup.LocalTimeScale = 1.0f;

                        okToContinue = true;
                    }
                }

                break;
            }
        }

        return (okToContinue);
    }

    private bool UpdateTutorial08_NitrogenStage(Tutorial08_Stages stage)
    {
        switch (stage)
        {
            case Tutorial08_Stages.Stage01_TimeForNitrogen:
            {
                // Windows are closed on every poll while this stage lasts.
                InGameRoot.Instance.CloseAllWindows();

                // On the first poll after Start, the root marker is swapped for the nitrogen
                // button if the crop menu has one.
                if (FocusNode == InGameRoot.Instance.gameObject)
                {
                    if (m_currentTutorial.TutorialGameObject != null)
                    {
                        WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                        if (worldObjectGroup != null)
                        {
                            if (worldObjectGroup.CropMenu != null)
                            {
                                UIImageButton nitrogenButton = worldObjectGroup.CropMenu.NitrogenButton;
                                if (nitrogenButton != null)
                                {
                                    FocusNode = nitrogenButton.gameObject;
                                }
                            }
                        }
                    }
                }


                bool endTutorial = false;
                // Focus still on the root after the swap means no nitrogen button was found. That,
                // no focus at all, or a hidden button ends the tutorial after the group is set
                // back to 1.
                if ((FocusNode == null) || (FocusNode == InGameRoot.Instance.gameObject) || ((FocusNode != null) && (FocusNode.gameObject.activeInHierarchy == false)))
                {
                    endTutorial = true;
                }

                if (endTutorial == true)
                {
                    if (m_currentTutorial.TutorialGameObject != null)
                    {
                        WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
                        if (worldObjectGroup != null)
                        {
                            worldObjectGroup.LocalTimeScale = 1.0f;
                        }
                    }

                    EndTutorial();
                }
                else if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == true)
                {
                    // Otherwise the nutrients mini-game opening advances to Stage02, whose Start
                    // sets the crop group back to 1.
                    m_currentTutorial.StartNextStage();
                }

                // Keeps the tutorial root by the crop menu; after EndTutorial this call does
                // nothing.
                TrackCropMenu ();
                break;
            }
            case Tutorial08_Stages.Stage02_ApplyNitrogen:
            {
                // The poll never ends Stage02 on its own.
                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// No setup. The poll ends the tutorial once the nutrients mini-game is not active.
    /// </summary>
    private bool StartTutorial09_OverFertilizingPKStage(Tutorial09_Stages stage)
    {
        switch (stage)
        {
            case Tutorial09_Stages.Stage01_OverFertilizing:
            {
                break;
            }
        }

        return (true);
    }

    private bool UpdateTutorial09_OverFertilizingPKStage(Tutorial09_Stages stage)
    {
        switch (stage)
        {
            case Tutorial09_Stages.Stage01_OverFertilizing:
            {
                if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == false)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// No setup, as in Tutorial09; the poll ends the tutorial once the nutrients mini-game is not
    /// active.
    /// </summary>
    private bool StartTutorial10_OverFertilizingNStage(Tutorial10_Stages stage)
    {
        switch (stage)
        {
            case Tutorial10_Stages.Stage01_OverFertilizing:
            {
                break;
            }
        }

        return (true);
    }

    private bool UpdateTutorial10_OverFertilizingNStage(Tutorial10_Stages stage)
    {
        switch (stage)
        {
            case Tutorial10_Stages.Stage01_OverFertilizing:
            {
                if (InGameRoot.Instance.m_cropMiniGameNutrients.gameObject.activeSelf == false)
                {
                    EndTutorial();
                }

                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Focuses the UI root. The poll closes all windows every frame and never ends the tutorial,
    /// leaving that to Tutorial11FinishButtonClicked or EndTutorial(type).
    /// </summary>
    private bool StartTutorial11_WaterQuantityStage(Tutorial11_Stages stage)
    {
        switch (stage)
        {
            case Tutorial11_Stages.Stage01_WatchWater:
            {
                FocusNode = InGameRoot.Instance.gameObject;
                break;
            }
        }

        return (true);
    }

    private bool UpdateTutorial11_WaterQuantityStage(Tutorial11_Stages stage)
    {
        switch (stage)
        {
            case Tutorial11_Stages.Stage01_WatchWater:
            {
                InGameRoot.Instance.CloseAllWindows();
                break;
            }
        }

        return (true);
    }

    /// <summary>
    /// Called for each stage, so the five-second limit restarts at every stage. Only Stage03 checks
    /// it, so Stage03 lasts at most five seconds after it begins.
    /// </summary>
    private bool StartTutorial12_MarketAccessStage(Tutorial12_Stages stage)
    {
        m_timer = 5.0f;

        return (true);
    }

    private bool UpdateTutorial12_MarketAccessStage(Tutorial12_Stages stage)
    {
        m_timer -= Time.unscaledDeltaTime;

        switch (stage)
        {
            case Tutorial12_Stages.Stage01_MarketTab:
            {
                if (InGameRoot.Instance.m_marketAccessWindow.gameObject.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial12_Stages.Stage02_MarketContact:
            {
                // The whole tutorial root, not just the stage root, follows the market window: it
                // hides while the window is closed and shows again when the window reopens.
                m_currentTutorial.m_root.gameObject.SetActive(InGameRoot.Instance.m_marketAccessWindow.gameObject.activeSelf);

                // Advances when the window's thank-you root becomes active.
                if (InGameRoot.Instance.m_marketAccessWindow.m_thankYouRoot.activeSelf == true)
                {
                    m_currentTutorial.StartNextStage();
                }
                break;
            }
            case Tutorial12_Stages.Stage03_MarketProfit:
            {
                bool endTutorial = false;
                // Closing the market window, or the five seconds running out, ends the tutorial.
                if (InGameRoot.Instance.m_marketAccessWindow.gameObject.activeSelf == false)
                {
                    endTutorial = true;
                }

                if (m_timer <= 0.0f)
                {
                    endTutorial = true;
                }

                if (endTutorial == true)
                {
                    EndTutorial();
                }
                break;
            }
        }

        return (true);
    }

    public bool IsTutorialActive
    {
        get { return (m_isTutorialActive); }
    }

    /// <summary>
    /// A check for callers to make before StartTutorial. It returns false while a tutorial runs,
    /// while any modal window is up, or while the game is locked to a mini-game. It does not check
    /// the seen flag, which StartTutorial checks itself.
    /// </summary>
    public bool OkToStartTutorial()
    {
        if (this.IsTutorialActive == true)
        {
            return (false);
        }

        if (Window.ModalWindowsActive == true)
        {
            return (false);
        }

        if (InGameRoot.Instance.LockedToMiniGame == true)
        {
            return (false);
        }

        return (true);
    }

    /// <summary>
    /// Static, so every manager instance shares one value, it can be read without an instance, and
    /// it outlives the manager; Awake and EndTutorial reset it to null. Tutorial01 Stage08 and
    /// Tutorial08 Stage01 store InGameRoot's game object here as a marker that the next poll
    /// compares against.
    /// </summary>
    static private GameObject m_focusNode = null;
    static public GameObject FocusNode
    {
        get { return (m_focusNode); }
        set { m_focusNode = (GameObject)value; }
    }

    /// <summary>
    /// Places the tutorial root 20 lower on y than the crop menu of the tutorial object's crop
    /// group, by copying the menu's localPosition; the two line up only when they share a parent
    /// space. Example: a menu at (120, 40, 0) puts the root at (120, 20, 0). It does nothing when
    /// there is no tutorial, object, group or crop menu.
    /// </summary>
    private void TrackCropMenu()
    {
        if ((m_currentTutorial != null) &&
            (m_currentTutorial.TutorialGameObject != null))
        {
            WorldObjectGroup worldObjectGroup = m_currentTutorial.TutorialGameObject.GetComponent<WorldObjectGroup>();
            if (worldObjectGroup != null)
            {
                if (worldObjectGroup.CropMenu != null)
                {
                    m_currentTutorial.m_root.transform.localPosition = worldObjectGroup.CropMenu.transform.localPosition + new Vector3 (0.0f, -20.0f, 0.0f);
                }
            }
        }
    }
}
