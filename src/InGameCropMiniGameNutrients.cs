/*
 * Runs a touch-driven mini game in which the player paints nutrients onto the field of one world
 * object. Show locks the game to the mini game, sets world time scale to zero, focuses the camera,
 * picks a particle system and gauge, starts the object's NutrientsGrid and scales the gauge in;
 * the tween's callback then marks the state Shown. Each frame Update turns the tracked touch into
 * a clamped ground point, adds nutrients there while the touch is held, and drives the gauge,
 * particles and looping audio. Once the grid is complete, profit reaches zero or ten idle seconds
 * pass, it may plant a crop or open crop selection, then Hide undoes Show's setup and HideFinished
 * unlocks and deactivates.
 */
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For controlling the in game nutrients mini game interface.
/// </summary>
public class InGameCropMiniGameNutrients : Base
{
    //-------------------------------------------------------
    /// <summary>
    /// What markers to set when a mini game is triggered.
    /// </summary>
    [System.Serializable]
    public class GaugeConfiguration
    {
        /// <summary>
        /// Root object switched on and off by Show and Hide.
        /// </summary>
        public GameObject m_root = null;
        public UISprite m_fillSprite = null;
        /// <summary>
        /// Only this button's Collider is toggled, so a hidden gauge cannot be hit by the
        /// Interface2D raycast in UpdateInput.
        /// </summary>
        public UIImageButton m_button = null;

        /// <summary>
        /// Activates the root and, when the button has a Collider, enables it; Hide does the
        /// reverse.
        /// </summary>
        public void Show()
        {
            m_root.gameObject.SetActive(true);

            // Unity's Collider converts to false when the component is absent, so a button without
            // one only has its root toggled.
            if (m_button.GetComponent<Collider>())
            {
                m_button.GetComponent<Collider>().enabled = true;
            }
        }

        public void Hide()
        {
            m_root.gameObject.SetActive(false);

            if (m_button.GetComponent<Collider>())
            {
                m_button.GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Needle whose z rotation UpdateControls eases toward a target angle each frame.
    /// </summary>
    public UISprite m_nutrientsGaugePin = null;

    public Bounds m_screenSpaceBounds;

    /// <summary>
    /// Follows the painting point, sitting above it in UI space. It is scaled in and out by tweens
    /// and is also the one Interface2D hit that may start a drag.
    /// </summary>
    public GameObject m_gaugeDragRoot = null;

    /// <summary>
    /// One of these two is chosen per session in Show; Update only switches emission on or off to
    /// match whether a touch is active.
    /// </summary>
    public ParticleSystem m_bestPracticeParticleSystem = null;
    public ParticleSystem m_standardPracticeParticleSystem = null;
    ParticleSystem m_currentParticleSystem = null;

    /// <summary>
    /// One gauge per nutrient type; ShowNutrientsLayer copies the matching one into
    /// m_currentConfiguration.
    /// </summary>
    public GaugeConfiguration m_genericConfiguration;
    public GaugeConfiguration m_nConfiguration;
    public GaugeConfiguration m_pkConfiguration;
    public GaugeConfiguration m_npkConfiguration;
    GaugeConfiguration m_currentConfiguration;

    /// <summary>
    /// Lifecycle: Show sets Showing, the scale-in callback sets Shown, Hide sets Hiding and the
    /// scale-out callback sets Hidden.
    /// </summary>
    enum State
    {
        Showing,
        Shown,
        Hiding,
        Hidden,
    };
    /// <summary>
    /// Starting as Hidden makes Hide return at once until Show has run.
    /// </summary>
    State m_state = State.Hidden;

    public AudioClip m_nutrientsLoopAudioClip = null;

    /// <summary>
    /// Both particle systems are cleared and silenced up front, so nothing emits before a session
    /// picks one.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_bestPracticeParticleSystem.Clear();
        m_bestPracticeParticleSystem.EnableEmission(false);

        m_standardPracticeParticleSystem.Clear();
        m_standardPracticeParticleSystem.EnableEmission(false);

        m_touchActive = false;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Order matters: input sets the touch first, the touch is then gated by state, and only after
    /// that do particles, nutrients and audio read it. Update expects m_currentParticleSystem to
    /// have been set by Show.
    /// </summary>
    public void Update()
    {
        // Idle timer, reset whenever nutrients are applied and by Show; it feeds the ten second
        // timeout below.
        m_timeSinceLastAppliedNutrients += Time.deltaTime;

        UpdateInput();

        // While Hiding or Hidden the touch is forced off, so late input neither paints nor emits.
        if (m_state != InGameCropMiniGameNutrients.State.Showing &&
            m_state != InGameCropMiniGameNutrients.State.Shown)
        {
            m_touchActive = false;
        }

        bool isEmittingParticles = m_touchActive;
        // Emission is changed only when it differs from the touch state, not re-set every frame.
        if (m_currentParticleSystem.GetEmissionEnabled() != isEmittingParticles)
        {
            m_currentParticleSystem.EnableEmission(isEmittingParticles);
        }

        UpdateControls();

        // Adds one unit per frame at the touch point. The direction runs from the object's centre
        // to the point, flattened to x and z: object at (10,0,5) and point at (12,0,2) give
        // (2,-3).
        if (m_nutrientsGrid != null &&
            m_touchActive &&
            m_currentNutrientsType != NutrientsGrid.Nutrients.None)
        {
            Vector3 nitrogenDirection = m_nourishFromWorldSpacePosition - m_currentWorldObject.transform.position;
            Vector2 nitrogenDirection2d = new Vector2(nitrogenDirection.x, nitrogenDirection.z);
            m_nutrientsGrid.AddNutrientsAtLocation(m_nourishFromWorldSpacePosition, nitrogenDirection2d, 1f);

            m_timeSinceLastAppliedNutrients = 0f;

            // Set the time representation
            m_currentWorldObject.SetNutrientsWastedTime(m_nutrientsGrid.TimeWastingNutrients);
        }

        if (m_state == InGameCropMiniGameNutrients.State.Showing ||
            m_state == InGameCropMiniGameNutrients.State.Shown)
        {
            InGameWorld.Instance.ShowGroundCursor(m_nourishFromWorldSpacePosition);
        }

        // End conditions are checked only once Shown, so a session cannot end while the gauge is
        // still scaling in.
        if (m_state == InGameCropMiniGameNutrients.State.Shown)
        {
            // Profit is truncated to int first, so a profit of 0.6 becomes 0 and counts as too
            // low.
            bool profitTooLow = (int)InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit) <= 0;

            // Automatically stop after 10 seconds without use
            bool timeOut = m_timeSinceLastAppliedNutrients >= 10.0f;

            bool nutrientsComplete = false;
            if (m_nutrientsGrid != null)
            {
                nutrientsComplete = m_nutrientsGrid.IsComplete;
            }

            if (nutrientsComplete ||
                profitTooLow ||
                timeOut)
            {
                // With crop info the field is planted only for Standard or Best practice. Without
                // it the crop select window opens in the Replenished state instead.
                if (m_growCropWhenComplete)
                {
                    if (m_cropInfo != null)
                    {
                        if (m_soilNutrientsPractice == Crop.SoilNutrientsPractice.Standard ||
                            m_soilNutrientsPractice == Crop.SoilNutrientsPractice.Best)
                        {
                            WorldObjectGroup.PlantCropField(m_cropInfo, m_soilNutrientsPractice, m_currentWorldObject, false);
                        }
                    }
                    else
                    {
                        InGameRoot.Instance.m_cropSelectWindow.ShowWindow(true,
                                                                          m_currentWorldObject,
                                                                          InGameCropSelectWindow.ReplenishmentState.Replenished);
                    }
                }

                // Hide moves the state to Hiding, so this branch runs once per session.
                Hide();
            }
        }

        // Start the sound off of the touch being active
        if (isEmittingParticles == true)
        {
            // A single looping source is created when emission starts and destroyed when it stops.
            // The null check keeps a second loop from starting.
            if (m_nutrientsLoopAudioSource == null)
            {
                m_nutrientsLoopAudioSource = AudioManager.Instance.Play(m_nutrientsLoopAudioClip, null, true);
            }
        }
        else
        {
            if (m_nutrientsLoopAudioSource != null)
            {
                GameObject.Destroy(m_nutrientsLoopAudioSource.gameObject);
                m_nutrientsLoopAudioSource = null;
            }
        }
    }

    /// <summary>
    /// Starts a session on one world object. It silently does nothing while any mini game holds the
    /// lock, and the lock is released only in HideFinished, after the scale-out.
    /// </summary>
    public void Show(WorldObject worldObject,
                     Crop.SoilNutrientsPractice soilNutrientsPractice,
                     Crop.CropInfo cropInfo,
                     NutrientsGrid.Nutrients nutrientsToModify,
                     bool growCropWhenComplete)
    {
        if (InGameRoot.Instance.LockedToMiniGame == true)
        {
            return;
        }

        // Start the clock
        m_timeSinceLastAppliedNutrients = 0f;

        // Kept for the end-of-session choice in Update and for Hide.
        m_soilNutrientsPractice = soilNutrientsPractice;
        m_nutrientsToModify = nutrientsToModify;
        m_cropInfo = cropInfo;
        m_growCropWhenComplete = growCropWhenComplete;

        // Row snapping is switched off for every session started here, whatever the field
        // initializer says.
        m_snapPaintingToCropRows = false;

        AudioManager.Instance.PlayDefaultButtonClick();

        // Don't let the player interact with anything else
        InGameRoot.Instance.LockedToMiniGame = true;

        m_currentWorldObject = worldObject;

        // Enable input for the tool
        gameObject.SetActive(true);

        // Setup for showing the ui gauges
        m_genericConfiguration.Hide();
        // All four gauges are hidden first; ShowNutrientsLayer later shows only the one matching
        // the nutrient type.
        m_nConfiguration.Hide();
        m_pkConfiguration.Hide();
        m_npkConfiguration.Hide();

        // Move the camera to look at this object
        InGameWorld.Instance.FocusCameraOnObject(m_currentWorldObject.gameObject);
        // World input stays off until Hide turns it back on.
        InGameWorld.Instance.InputEnabled = false;

        InGameRoot.Instance.ShowNotificationPointers(false);

        // Setup the particle systems
        m_bestPracticeParticleSystem.Clear();
        m_bestPracticeParticleSystem.EnableEmission(false);

        m_standardPracticeParticleSystem.Clear();
        m_standardPracticeParticleSystem.EnableEmission(false);

        // Best practice uses its own particles; every other practice uses the standard ones.
        if (soilNutrientsPractice == Crop.SoilNutrientsPractice.Best)
        {
            m_currentParticleSystem = m_bestPracticeParticleSystem;
        }
        else
        {
            m_currentParticleSystem = m_standardPracticeParticleSystem;
        }
        m_touchActive = false;

        m_state = InGameCropMiniGameNutrients.State.Showing;

        HOTween.Kill(gameObject);
        HOTween.Kill(gameObject.transform);

        // The gauge starts almost invisible and grows to full size in 0.25 s. The tween ignores
        // Unity's time scale, and its callback ShowFinished is what moves the state to Shown.
        m_gaugeDragRoot.gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        HOTween.Kill(m_gaugeDragRoot.gameObject.transform);
        HOTween.To(m_gaugeDragRoot.gameObject.transform,
                   0.25f,
                   new TweenParms()
                   .Prop("localScale", Vector3.one)
                   .Ease(EaseType.EaseOutSine)
                   .OnComplete(ShowFinished)
                   .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                   );

        // Initialise the nourish from and to positions so that it is a safe point.
        m_nourishFromWorldSpacePosition = m_currentWorldObject.transform.position;

        UpdateControls();

        // The grid is looked up on each Show. StartNutrients gets the given crop, or the stage's
        // first available crop when none is given, so that list must not be empty in that case.
        m_nutrientsGrid = m_currentWorldObject.gameObject.GetComponentInChildren<NutrientsGrid>();
        if (m_cropInfo != null)
        {
            m_nutrientsGrid.StartNutrients(nutrientsToModify, soilNutrientsPractice, m_cropInfo);
        }
        else
        {
            Crop.CropInfo defaultCropInfo = InGameRoot.Instance.m_stageAsset.m_availableCrops[0];
            m_nutrientsGrid.StartNutrients(nutrientsToModify, soilNutrientsPractice, defaultCropInfo);
        }

        // Show a selected object ring
        UISprite selectedSprite = InGameWorld.Instance.m_objectSelectionRing;
        // The selection ring sits at the object position plus its offset. Its size is truncated to
        // whole pixels, so 40.7 becomes 40.
        selectedSprite.gameObject.SetActive(true);
        selectedSprite.transform.localPosition = worldObject.transform.position + worldObject.SelectionOffset;
        Vector2 selectionSize = worldObject.SelectionSize;
        selectedSprite.width = (int)selectionSize.x;
        selectedSprite.height = (int)selectionSize.y;
        selectedSprite.color = Color.white;

        // Shows the grid layer and the gauge for this nutrient type; None shows neither.
        ShowNutrientsLayer(nutrientsToModify);

        if (m_currentWorldObject != null)
        {
            // The nutrient warning is off for the session, and Hide turns it back on.
            m_currentWorldObject.IsWarningNutrients = false;
        }

        m_currentWorldObject.ShowCrops(false);

        m_currentWorldObject.SetLargeStatusIconEnabled(false);

        // Stops any loop left over from an earlier session.
        if (m_nutrientsLoopAudioSource != null)
        {
            GameObject.Destroy(m_nutrientsLoopAudioSource.gameObject);
            m_nutrientsLoopAudioSource = null;
        }

        // Four R arrows appear only when a nutrient is being modified; Hide hides them on the same
        // condition.
        if (m_nutrientsToModify != NutrientsGrid.Nutrients.None)
        {
            m_currentWorldObject.ShowFourRArrows(true);
        }

        // World time stands still for the session, and Hide restores it to 1.
        InGameWorld.TimeScale = 0.0f;

        // If this is the standard practice and the tutorial isn't active then start it
        if (!InGameRoot.Instance.m_tutorialManager.IsTutorialActive &&
            soilNutrientsPractice == Crop.SoilNutrientsPractice.Standard)
        {
            // The standard practice tutorial starts only when no tutorial is running and the
            // player has not already seen it.
            if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial05_StandardPractice.ToString()))
            {
                InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial05_StandardPractice,
                                                                    gameObject);
            }
        }
    }

    /// <summary>
    /// Ends the session, whether the player finished, ran out of profit or went idle. It is ignored
    /// unless Showing or Shown, and it mostly reverses Show before scaling the gauge out.
    /// </summary>
    public void Hide()
    {
        if (m_state != InGameCropMiniGameNutrients.State.Showing &&
            m_state != InGameCropMiniGameNutrients.State.Shown)
        {
            return;
        }

        if (m_currentWorldObject != null)
        {
            // The object is marked as having its nutrients replaced on every exit, timeouts
            // included.
            m_currentWorldObject.SetNutrientsReplaced();

            if (m_nutrientsToModify != NutrientsGrid.Nutrients.None)
            {
                m_currentWorldObject.ShowFourRArrows(false);
            }
        }

        InGameWorld.TimeScale = 1.0f;

        ShowNutrientsLayer(NutrientsGrid.Nutrients.None);

        m_currentWorldObject.ShowCrops(true);

        // Stops any scale-in still running before starting the scale-out, whose callback
        // HideFinished completes the exit.
        HOTween.Kill(m_gaugeDragRoot.gameObject.transform);
        HOTween.To(m_gaugeDragRoot.gameObject.transform,
                   0.25f,
                   new TweenParms()
                   .Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f))
                   .OnComplete(HideFinished)
                   .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                   );

        InGameWorld.Instance.InputEnabled = true;

        InGameRoot.Instance.ShowNotificationPointers(true);

        if (m_currentWorldObject != null)
        {
            m_currentWorldObject.IsWarningNutrients = true;
        }

        UISprite selectedSprite = InGameWorld.Instance.m_objectSelectionRing;
        if (selectedSprite != null)
        {
            selectedSprite.color = Color.white;
        }

        // Show default tool
        InGameWorld.Instance.SelectWorldObject(m_currentWorldObject);

        // Turn off any particle systems
        if (m_currentParticleSystem != null)
        {
            m_currentParticleSystem.Clear();
            m_currentParticleSystem.EnableEmission(false);
        }
        m_touchActive = false;

        InGameWorld.Instance.HideGroundCursor();

        if (m_currentWorldObject != null)
        {
            m_currentWorldObject.SetLargeStatusIconEnabled(true);
        }

        // Clearing the object makes UpdateInput and UpdateControls return early while the gauge
        // scales out.
        m_state = InGameCropMiniGameNutrients.State.Hiding;
        m_currentWorldObject = null;

        // Ends each of the six nutrient tutorials whenever any tutorial is active.
        if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive)
        {
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial05_StandardPractice);
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial06_OverFertilizingGeneric);
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial07_BestPractice);
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial08_Nitrogen);
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial09_OverFertilizingPK);
            InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial10_OverFertilizingN);
        }
    }

    /// <summary>
    /// Tween callback from Show; only from here can Update's end checks run.
    /// </summary>
    public void ShowFinished()
    {
        m_state = InGameCropMiniGameNutrients.State.Shown;
    }

    /// <summary>
    /// Tween callback from Hide. Releasing the lock here, rather than in Hide, keeps Show from
    /// restarting mid-exit. Deactivating the object stops Update.
    /// </summary>
    public void HideFinished()
    {
        m_state = InGameCropMiniGameNutrients.State.Hidden;
        InGameRoot.Instance.LockedToMiniGame = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs both an object and a grid. The fill height is 16 + 74 × Progress, so 0.5 gives 53. The
    /// pin target is 90 − 60 × wasted time, with the time clamped to 0–3 s.
    /// </summary>
    private void UpdateControls()
    {
        if (m_currentWorldObject == null)
        {
            return;
        }

        if (m_nutrientsGrid == null)
        {
            return;
        }

        if (m_currentConfiguration != null)
        {
            m_currentConfiguration.m_fillSprite.height = (int)(16f + 74f * m_nutrientsGrid.Progress);
        }

        float deltaTime = Time.deltaTime;
        float timeRemaining = Mathf.Clamp(m_nutrientsGrid.TimeWastingNutrients, 0f, 3f);
        // The pin moves at most 5 degrees per frame. With no waste the target is 90; 1.5 s gives 0
        // and 3 s or more gives −90, a swing of 36 frames from rest.
        m_pinAngle += Mathf.Clamp((90f - (timeRemaining * 60f)) - m_pinAngle, -5f, 5f);
        m_nutrientsGaugePin.transform.localRotation = Quaternion.AngleAxis(m_pinAngle, Vector3.forward);
    }

    /// <summary>
    /// A drag starts only from a single touch in its Began phase that hits nothing on the
    /// Interface2D layer, or hits the gauge itself. The finger is then followed by id until it
    /// disappears.
    /// </summary>
    private void UpdateInput()
    {
        if (m_currentWorldObject == null)
        {
            return;
        }

        List<InputManager.Touch> touches = InputManager.Instance.Touches;
        if (m_isDragging == false)
        {
            if (touches.Count == 1)
            {
                InputManager.Touch phaseBegan = touches[0];
                if (phaseBegan.m_touchPhase == TouchPhase.Began)
                {
                    Ray touchRay = UICamera.mainCamera.ScreenPointToRay(phaseBegan.m_position);

                    RaycastHit hit;
                    bool didRaycastHitSomething = Physics.Raycast(touchRay.origin, 
                                                                  touchRay.direction, 
                                                                  out hit, 
                                                                  Mathf.Infinity, 
                                                                  1 << LayerMask.NameToLayer("Interface2D"));

                    bool isNutrientsButtonHit = didRaycastHitSomething && hit.transform == m_gaugeDragRoot.transform;

                    if (didRaycastHitSomething == false || isNutrientsButtonHit == true)
                    {
                        // Later frames follow only this finger, so extra touches are ignored
                        // during a drag.
                        m_dragFingerId = phaseBegan.m_fingerId;

                        m_nourishFromWorldSpacePosition = GetNourishFromPosition(phaseBegan.m_position);

                        // For the N & K nutrient operations.  Snap to the rows so that it is easier to paint
                        if (m_snapPaintingToCropRows == true)
                        {
                            // 1) Get the start position (without snapping it to the nearest row)
                            m_startNourishFromWorldSpacePosition = m_nourishFromWorldSpacePosition;

                            // 2) Find the nearest crop row and grab its position
                            Vector3 nearestObjectPosition = m_currentWorldObject.GetNearestChildObjectTo(m_startNourishFromWorldSpacePosition).transform.position;

                            // 3) Snap the start X position to the row position
                            m_startNourishFromWorldSpacePosition.x = nearestObjectPosition.x;

                            // 4) Set the position used for the application at copy from the start position
                            m_nourishFromWorldSpacePosition.x = m_startNourishFromWorldSpacePosition.x;
                        }

                        // Both flags are set only together here and cleared together when the
                        // finger is lost.
                        m_touchActive = true;
                        m_isDragging = true;
                    }
                }
            }
        }
        else
        {
            // Finds the drag finger among the current touches; if it is gone, the drag and touch
            // both end.
            InputManager.Touch tracingTouch = null;
            foreach (InputManager.Touch touch in touches)
            {
                if (touch.m_fingerId == m_dragFingerId)
                {
                    tracingTouch = touch;
                    break;
                }
            }

            if (tracingTouch != null)
            {
                if (m_currentWorldObject != null)
                {
                    m_nourishFromWorldSpacePosition = GetNourishFromPosition(tracingTouch.m_position);

                    if (m_snapPaintingToCropRows == true)
                    {
                        // 5) Now that the position is snapped to the row containing the start position, carry on tracking the touch
                        //    and also snap the input to the end gridded row X position
                        m_nourishFromWorldSpacePosition.x = m_startNourishFromWorldSpacePosition.x;
                    }
                }
            }
            else
            {
                m_touchActive = false;
                m_isDragging = false;
            }
        }

        // Projects the world point into the UI through the world camera's viewport, flattens z,
        // then lifts the gauge 125 local units so it sits above the finger.
        Vector3 convertedMousePositionForUtilities = m_nourishFromWorldSpacePosition;
        convertedMousePositionForUtilities = InGameWorld.Instance.m_worldCamera.GetCamera.WorldToViewportPoint(convertedMousePositionForUtilities);
        convertedMousePositionForUtilities = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(convertedMousePositionForUtilities);
        convertedMousePositionForUtilities.z = 0f;
        m_gaugeDragRoot.transform.position = convertedMousePositionForUtilities;
        m_gaugeDragRoot.transform.localPosition += new Vector3(0f, 125f, 0f);
    }

    /// <summary>
    /// Intersects the touch ray with the horizontal plane through the object. The hit is clamped to
    /// the mini game bounds shrunk by 4 per axis, 2 per side: with x at 0 and width 20, x is held
    /// to −8..8, so 11 becomes 8. If the ray misses the plane, the object's position is returned.
    /// </summary>
    private Vector3 GetNourishFromPosition(Vector3 touchPosition)
    {
        Vector3 baseobjectposition = m_currentWorldObject.transform.position;
        Plane objectPlane = new Plane(Vector3.up, baseobjectposition);
        Ray mouseRay = InGameWorld.Instance.m_worldCamera.GetCamera.ScreenPointToRay(touchPosition);
        float rayDistance = 0f;
        if (objectPlane.Raycast(mouseRay, out rayDistance) == true)
        {
            Vector3 mousepoint = mouseRay.origin + (mouseRay.direction * rayDistance);
            Vector3 objectposition = m_currentWorldObject.transform.position;
            Vector2 bounds = m_currentWorldObject.MiniGameBoundsSize;
            bounds.x -= 4f;
            bounds.y -= 4f;
            if (mousepoint.x < objectposition.x - (bounds.x / 2))
                mousepoint.x = objectposition.x - bounds.x / 2;
            if (mousepoint.x > objectposition.x + (bounds.x / 2))
                mousepoint.x = objectposition.x + bounds.x / 2;
            if (mousepoint.z < objectposition.z - (bounds.y / 2))
                mousepoint.z = objectposition.z - bounds.y / 2;
            if (mousepoint.z > objectposition.z + (bounds.y / 2))
                mousepoint.z = objectposition.z + bounds.y / 2;

            return mousepoint;
        }

        return baseobjectposition;
    }

    /// <summary>
    /// Same intersection as GetNourishFromPosition, but against the full, unshrunk bounds. It
    /// returns false when there is no object, the ray misses the plane, or the hit lies outside.
    /// </summary>
    private bool IsTouchPointWithinArea(Vector3 touchPosition)
    {
        if (m_currentWorldObject == null)
        {
            return false;
        }

        Vector3 baseobjectposition = m_currentWorldObject.transform.position;
        Plane objectPlane = new Plane(Vector3.up, baseobjectposition);
        Ray mouseRay = InGameWorld.Instance.m_worldCamera.GetCamera.ScreenPointToRay(touchPosition);
        float rayDistance = 0f;
        if (objectPlane.Raycast(mouseRay, out rayDistance) == true)
        {
            Vector3 mousepoint = mouseRay.origin + (mouseRay.direction * rayDistance);
            Vector3 objectposition = m_currentWorldObject.transform.position;
            Vector2 bounds = m_currentWorldObject.MiniGameBoundsSize;
            if (mousepoint.x < objectposition.x - (bounds.x / 2))
                return false;
            if (mousepoint.x > objectposition.x + (bounds.x / 2))
                return false;
            if (mousepoint.z < objectposition.z - (bounds.y / 2))
                return false;
            if (mousepoint.z > objectposition.z + (bounds.y / 2))
                return false;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Switches the visible grid layer and gauge. Asking for the current type does nothing;
    /// otherwise the old layer is hidden first.
    /// </summary>
    private void ShowNutrientsLayer(NutrientsGrid.Nutrients nutrientsType)
    {
        if (m_currentNutrientsType == nutrientsType)
        {
            return;
        }

        // Hide everything and remove gauge controls
        if (m_currentNutrientsType != NutrientsGrid.Nutrients.None)
        {
            m_nutrientsGrid.HideNutrientsLayer();
            m_currentNutrientsType = NutrientsGrid.Nutrients.None;
        }

        m_currentNutrientsType = nutrientsType;

        if (m_currentNutrientsType != NutrientsGrid.Nutrients.None)
        {
            m_nutrientsGrid.ShowNutrientsLayer();

            UISprite selectedSprite = InGameWorld.Instance.m_objectSelectionRing;
            selectedSprite.color = Color.white;

            // A type other than these four leaves m_currentConfiguration as it was.
            switch (m_currentNutrientsType)
            {
                case NutrientsGrid.Nutrients.Generic:
                {
                    m_currentConfiguration = m_genericConfiguration;
                    break;
                }
                case NutrientsGrid.Nutrients.N:
                {
                    m_currentConfiguration = m_nConfiguration;
                    break;
                }
                case NutrientsGrid.Nutrients.PK:
                {
                    m_currentConfiguration = m_pkConfiguration;
                    break;
                }
                case NutrientsGrid.Nutrients.NPK:
                {
                    m_currentConfiguration = m_npkConfiguration;
                    break;
                }
            }

            // Show the gauges
            m_currentConfiguration.Show();
            UpdateControls();

            // Refresh the panel to pick up the change
            UIPanel parentPanel = Global.FindInParents<UIPanel>(gameObject);
            // The parent panel is refreshed so the newly shown gauge takes effect.
            if (parentPanel != null)
            {
                parentPanel.Refresh();
            }
        }
    }

    /// <summary>
    /// Scales the gauge out without a callback, so the state is unchanged, and disables all four
    /// button colliders.
    /// </summary>
    private void HideGauges()
    {
        HOTween.Kill(m_gaugeDragRoot.gameObject.transform);
        HOTween.To(m_gaugeDragRoot.gameObject.transform,
                   0.25f,
                   new TweenParms()
                   .Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f))
                   .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                   );

        m_genericConfiguration.m_button.GetComponent<Collider>().enabled = false;
        m_nConfiguration.m_button.GetComponent<Collider>().enabled = false;
        m_pkConfiguration.m_button.GetComponent<Collider>().enabled = false;
        m_npkConfiguration.m_button.GetComponent<Collider>().enabled = false;
    }

    WorldObject m_currentWorldObject = null;
    bool m_isDragging = false;
    /// <summary>
    /// −1 while no finger is tracked.
    /// </summary>
    int m_dragFingerId = -1;
    bool m_touchActive = false;
    NutrientsGrid.Nutrients m_currentNutrientsType = NutrientsGrid.Nutrients.None;
    NutrientsGrid.Nutrients m_nutrientsToModify = NutrientsGrid.Nutrients.None;
    NutrientsGrid m_nutrientsGrid = null;
    /// <summary>
    /// Ground point where nutrients are applied. It is reset to the object's position in Show and
    /// clamped to the object's bounds afterwards.
    /// </summary>
    Vector3 m_nourishFromWorldSpacePosition = Vector3.zero;

    // Snap to crop rows
    Vector3 m_startNourishFromWorldSpacePosition = Vector3.zero;
    bool m_snapPaintingToCropRows = true;

    AudioSource m_nutrientsLoopAudioSource = null;

    Crop.SoilNutrientsPractice m_soilNutrientsPractice = Crop.SoilNutrientsPractice.Standard;

    /// <summary>
    /// 90 matches the target angle for zero wasted time, so the pin starts at rest.
    /// </summary>
    float m_pinAngle = 90f;

    Crop.CropInfo m_cropInfo = null;

    float m_timeSinceLastAppliedNutrients = 0f;
    /// <summary>
    /// When false, the session ends without planting or opening crop selection.
    /// </summary>
    bool m_growCropWhenComplete = true;
}
