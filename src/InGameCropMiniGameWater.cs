/*
 * Drives the crop-watering mini game: while it is open, a single-finger drag over the field moves
 * a watering point that draws from the shared municipal water supply and adds to the selected
 * object's water resource. Show sets up the object, grid, selection ring and scale-in tween,
 * Update runs input, water transfer, particles, gauge, crop grid, ground cursor and loop audio
 * each frame, and Hide reverses that setup and starts the scale-out tween. The state moves
 * Showing, Shown, Hiding, Hidden, with the tween callbacks ShowFinished and HideFinished making
 * the second and fourth steps. Hide can run from inside UpdateInput, which clears the current
 * object and grid before the rest of Update reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

//----------------------------------------------------------------------
public class InGameCropMiniGameWater : Base
{
    //---Types----------------------------------------------------------
    private enum State
    {
        Showing,
        Shown,
        Hiding,
        Hidden,
    }
    
    //---Variables------------------------------------------------------
    public UISprite m_waterGaugePin;
    public Bounds m_screenSpaceBounds;
    public ParticleSystem m_waterParticleSystem;
    public AudioClip m_waterLoopAudioClip;
    public AudioClip m_waterEmptyAudioClip;

    // State
    private State m_state = State.Hidden;
    /// <summary>
    /// Set by Show and cleared by Hide; while it is null, UpdateInput and UpdateControls do nothing
    /// and no water is moved.
    /// </summary>
    private WorldObject m_currentWorldObject;

    // Input
    private bool m_isDragging;
    /// <summary>
    /// Only the touch with this finger id keeps a drag going; other fingers are ignored until it
    /// lifts.
    /// </summary>
    private int m_dragFingerId;
    /// <summary>
    /// Screen-space shift applied when a drag starts on the gauge sprite itself, so the watering
    /// point sits below the finger instead of under it.
    /// </summary>
    public readonly Vector3 DRAG_GAUGE_OFFSET = new Vector3(0, -200, 0);
    /// <summary>
    /// Zero for drags that start on the field, the scaled DRAG_GAUGE_OFFSET for drags that start on
    /// the sprite; kept for the whole drag.
    /// </summary>
    private Vector3 m_touchOffset = Vector3.zero;
    private bool m_waterActive;
    /// <summary>
    /// Ground point, clamped to the object's mini-game bounds, where water lands; also the origin
    /// of resource effects and the ground cursor.
    /// </summary>
    private Vector3 m_waterFromWorldSpacePosition;
    /// <summary>
    /// Looked up under the current object in Show and may be null; it is only told to add or stop
    /// water and is released in Hide.
    /// </summary>
    private WaterGrid m_waterGrid;
    /// <summary>
    /// Non-null exactly while the looping water sound is playing, so the loop is started once and
    /// destroyed once.
    /// </summary>
    private AudioSource m_waterLoopAudioSource;
    /// <summary>
    /// Reset on Show and on each new drag so the empty sound plays at most once per drag.
    /// </summary>
    private bool m_playedWaterEmptySound;
    /// <summary>
    /// Countdown in seconds; effects fire when it reaches zero and it is then reset to 0.5, so at
    /// most two effect bursts per second.
    /// </summary>
    private float m_timeSinceLastParticle;

    //---Unity Methods--------------------------------------------------
    public override void Awake()
    {
        base.Awake();
        m_waterParticleSystem.Clear();
        m_waterParticleSystem.EnableEmission(false);
        m_waterActive = false;
        // Near-zero scale makes the widget look hidden until Show tweens it to full size.
        gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Order matters: input first, so a Hide triggered by a touch clears m_waterActive and
    /// m_waterGrid before the water and grid steps run this frame.
    /// </summary>
    public void Update()
    {
        bool newWateringState = false;
        // Counts down every frame, even while not watering, so the first effect of a new drag
        // fires at once if the old countdown has run out.
        m_timeSinceLastParticle -= Time.deltaTime;
	
        UpdateInput();

        if (m_waterActive)
        {
            StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
            // Example: a use rate of 10 at 0.1 s per frame asks for 1 unit this frame.
            float amountToWater = stageAsset.m_waterUseRate * Time.deltaTime;

            if (m_currentWorldObject != null)
            {
                float municipalWaterAmount = InGameWorld.Instance.WaterAmount;

                // Cap amount to water
                if (amountToWater > municipalWaterAmount) // don't water more than we actually have left
                {
                    // With 0.4 units left, the 1 unit request becomes 0.4, the supply drops to 0
                    // and watering state stays false below, yet the 0.4 still reaches the object.
                    amountToWater = municipalWaterAmount;
                }
                if (amountToWater < 0) // don't substract water :)
                {
                    amountToWater = 0;
                }
                // When the stage has water disabled the supply is written back unchanged, so
                // watering is free but still capped by what is shown.
                if (stageAsset.m_waterEnabled)
                {
                    municipalWaterAmount -= amountToWater;
                    if (municipalWaterAmount < 0)
                    {
                        municipalWaterAmount = 0;
                    }
                }
                InGameWorld.Instance.WaterAmount = municipalWaterAmount;

                // do we really water anything
                if (amountToWater > 0)
                {
                    // Watering only counts as active while supply remains after this frame; the
                    // frame that empties it plays the empty sound instead.
                    if (municipalWaterAmount > 0)
                    {
                        newWateringState = true;
                    }
                    else if (m_playedWaterEmptySound == false)
                    {
                        m_playedWaterEmptySound = true;
                        AudioManager.Instance.Play(m_waterEmptyAudioClip);
                    }

                    // Water is read, increased and written back through the object's resource
                    // store; no upper cap is applied here.
                    float currentWater = m_currentWorldObject.GetResource(WorldObjectResources.ResourceType.Water);
                    currentWater += amountToWater;
                    m_currentWorldObject.SetResource(WorldObjectResources.ResourceType.Water, currentWater);

                    if (m_timeSinceLastParticle <= 0)
                    {
                        m_timeSinceLastParticle = 0.5f;
                        // A water-quantity effect is only shown when the object still has a
                        // warning and its gauge is above half; a jobs effect is shown on every
                        // tick.
                        if ((m_currentWorldObject.GetWaterWarningLevel() != WorldObject.WarningLevel.None)
                            && (m_currentWorldObject.GetWaterGaugeValue() > 0.5f))
                        {
                            InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(m_waterFromWorldSpacePosition, WorldResources.ResourceType.Environment_WaterQuantity, -1, false);
                        }
                        InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(m_waterFromWorldSpacePosition, WorldResources.ResourceType.Economic_Jobs, stageAsset.m_jobsOnWatering, true);
                    }
                }
            }
        }

        // water effect
        if (m_waterParticleSystem.GetEmissionEnabled() != newWateringState)
        {
            // Only touches the particle system when the wanted state differs, so emission is not
            // reset each frame.
            m_waterParticleSystem.EnableEmission(newWateringState);
        }
        // Refreshes the gauge needle after this frame's water has been added.
        UpdateControls();

        // water crops
        if (m_waterGrid != null)
        {
            if (newWateringState)
            {
                // newWateringState is only true when m_currentWorldObject was non-null above, so
                // this read is covered; the grid gets a point relative to the object.
                Vector3 relativePos = m_waterFromWorldSpacePosition - m_currentWorldObject.transform.position;
                m_waterGrid.AddWater(relativePos);
            }
            else
            {
                m_waterGrid.StopWater();
            }
        }

        // Draw cursor in grass when watering
        if ((m_state == State.Showing) || (m_state == State.Shown))
        {
            // The cursor follows the watering point only while the widget is opening or open; Hide
            // removes it.
            InGameWorld.Instance.ShowGroundCursor(m_waterFromWorldSpacePosition);
        }
        
        // Play water audio
        if (newWateringState)
        {
            // The loop source is kept and reused while watering continues, so the clip is not
            // restarted every frame.
            if (m_waterLoopAudioSource == null)
            {
                m_waterLoopAudioSource = AudioManager.Instance.Play(m_waterLoopAudioClip, null, true);
            }
        }
        else
        {
            if (m_waterLoopAudioSource != null)
            {
                // Destroying the game object holding the source stops the loop sound.
                GameObject.Destroy(m_waterLoopAudioSource.gameObject);
                m_waterLoopAudioSource = null;
            }
        }
    }

    //---Public Methods-------------------------------------------------
    public void Show(WorldObject worldObject)
    {
        // Does nothing while another mini game holds the lock, so no state changes and the click
        // sound is not played.
        if (InGameRoot.Instance.LockedToMiniGame)
        {
            return;
        }
        
        AudioManager.Instance.PlayDefaultButtonClick();
        
        m_currentWorldObject = worldObject;
        gameObject.SetActive(true);
        
        InGameWorld.Instance.FocusCameraOnObject(m_currentWorldObject.gameObject);
        // World input is turned off while the mini game is open; Hide turns it back on.
        InGameWorld.Instance.InputEnabled = false;
        
        m_waterParticleSystem.Clear();
        m_waterParticleSystem.EnableEmission(false);
        m_waterActive = false;

        m_state = State.Showing;

        m_touchOffset = Vector3.zero;
        
        // Stops any running show or hide tween, so a pending HideFinished cannot deactivate the
        // object after this reopen.
        HOTween.Kill(gameObject);
        HOTween.Kill(gameObject.transform);
        gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        HOTween.Kill(gameObject.transform);
        // Scales up over 0.25 s independent of time scale; ShowFinished then sets Shown.
        HOTween.To(gameObject.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutSine).
            OnComplete(ShowFinished).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        
        // Watering starts at the object's own position until a drag moves it.
        m_waterFromWorldSpacePosition = m_currentWorldObject.transform.position;

        UpdateControls();
        // Searches the object and its children; null when the object has no WaterGrid, in which
        // case Update skips grid calls.
        m_waterGrid = m_currentWorldObject.gameObject.GetComponentInChildren<WaterGrid>();
        
        UISprite selectionRing = InGameWorld.Instance.m_objectSelectionRing;
        selectionRing.gameObject.SetActive(true);
        selectionRing.transform.localPosition = worldObject.transform.position + worldObject.SelectionOffset;
        Vector2 size = worldObject.SelectionSize;
        selectionRing.width = (int)size.x;
        selectionRing.height = (int)size.y;
        // The selection ring is tinted while watering; Hide sets it back to white.
        selectionRing.color = new Color32( 37, 187, 249, 255);


        m_playedWaterEmptySound = false;
        m_currentWorldObject.SetLargeStatusIconEnabled(false);
        // Places the widget at once, before the first Update.
        UpdatePosition(m_waterFromWorldSpacePosition);
    }

    //-----------------------------------------------------------------
    public void Hide()
    {
        // Only acts while Showing or Shown, so repeat calls during Hiding or Hidden do nothing.
        if ((m_state != State.Showing)&&(m_state != State.Shown))
        {
            return;
        }
        
        HOTween.Kill(gameObject.transform);
        HOTween.To(gameObject.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f)).
            OnComplete(HideFinished).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        // Null checks let Hide run during teardown, when the world or parts of this object may
        // already be gone.
        if (InGameWorld.Instance != null)
        {
            InGameWorld.Instance.InputEnabled = true;

            UISprite selectionRing = InGameWorld.Instance.m_objectSelectionRing;
            if (selectionRing != null)
            {
                selectionRing.color = Color.white;
            }
            // Hands the object back to normal selection in the world.
            InGameWorld.Instance.SelectWorldObject(m_currentWorldObject);
        }
        
        if (m_waterParticleSystem != null)
        {
            m_waterParticleSystem.Clear();
            m_waterParticleSystem.EnableEmission(false);
        }
        m_waterActive = false;

        if (m_waterGrid != null)
        {
            m_waterGrid.StopWater();
            // Dropping the grid makes Update skip grid calls until the next Show.
            m_waterGrid = null;
        }
        
        if (InGameWorld.Instance != null)
        {
            InGameWorld.Instance.HideGroundCursor();
        }

        if (m_currentWorldObject != null)
        {
            m_currentWorldObject.SetLargeStatusIconEnabled(true);
        }

        // Stop sound
        if (m_waterLoopAudioSource != null)
        {
            GameObject.Destroy(m_waterLoopAudioSource.gameObject);
            m_waterLoopAudioSource = null;
        }
        
        // Hiding lasts until the 0.25 s scale-down tween calls HideFinished.
        m_state = State.Hiding;
        m_currentWorldObject = null;
    }
    
    //---State Transition Callbacks-------------------------------------
    public void ShowFinished()
    {
        // Tween callback for the show animation.
        m_state = State.Shown;
    }
    
    public void HideFinished()
    {
        m_state = State.Hidden;
        // Deactivating stops Update on this component until Show activates it again.
        gameObject.SetActive(false);
    }

    //---Private Methods------------------------------------------------
    private void UpdateControls()
    {
        if (m_currentWorldObject == null)
        {
            return;
        }

        // Gauge value is treated as 0 to 1.
        float waterGauge = m_currentWorldObject.GetWaterGaugeValue();

        // 90 -> -90 degrees
        float angle = 90 - (waterGauge * 180);
        // The pin rotates from 90 degrees at 0 through 0 at 0.5 to -90 at 1, counter to a gauge
        // value rising clockwise.
        m_waterGaugePin.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }
    
    //-----------------------------------------------------------------
    private void UpdateInput()
    {
        if (m_currentWorldObject == null)
        {
            return;
        }
        
        // Touches come from the project's InputManager, with a finger id, phase and screen
        // position each.
        List<InputManager.Touch> touches = InputManager.Instance.Touches;
        if (!m_isDragging)
        {
            // only one finger down
            if (touches.Count == 1)
            {
                // A drag can only start when exactly one finger is down and just began.
                InputManager.Touch touch = touches[0];

                if (touch.m_touchPhase == TouchPhase.Began)
                {
                    Ray ray = UICamera.mainCamera.ScreenPointToRay(touch.m_position);
                    RaycastHit hit;
                    // Raycasts only against the Interface2D layer to find whether the touch hit
                    // this widget's collider.
                    bool didHit = Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer ("Interface2D"));

                    bool touchWithinDragArea = IsTouchPointWithinArea(touch.m_position);
                    // True only when the hit collider is on this widget's own transform.
                    bool touchSprite = didHit && (hit.transform == transform);
                    // A touch outside the mini-game area and not on the widget closes it, except
                    // during a tutorial, where it is ignored.
                    if (!touchWithinDragArea && !touchSprite)
                    {
                        if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive == false)
                        {
                            Hide();
                        }
                        return;
                    }
                    
                    // A touch inside the area that hits some other interface object starts no
                    // drag.
                    if (!didHit || touchSprite)
                    {
                        m_touchOffset = Vector3.zero;
                        if (touchSprite)
                        {
                            // Screen.height / 768 is integer division: heights 768 to 1535 give
                            // the offset as is, 1536 to 2303 double it.
                            m_touchOffset = DRAG_GAUGE_OFFSET * (Screen.height / 768);
                        }
                        
                        // Stores the finger id so later frames follow the same finger even when
                        // others touch.
                        m_dragFingerId = touch.m_fingerId;
                        // Sets the watering point at once so the first frame of the drag already
                        // waters there.
                        m_waterFromWorldSpacePosition = GetWaterFromPosition(touch.m_position + m_touchOffset);
                        m_waterActive = true;
                        m_playedWaterEmptySound = false;
                        m_isDragging = true;
                    }
                }
            }
        }
        else
        {
            InputManager.Touch touch = null;
            foreach (InputManager.Touch t in touches)
            {
                if (t.m_fingerId == m_dragFingerId)
                {
                    touch = t;
                    break;
                }
            }
            
            // The drag ends when its finger is no longer in the touch list, which also stops
            // watering.
            if (touch == null)
            {
                m_waterActive = false;
                m_isDragging = false;
            }
            else
            {
                m_waterFromWorldSpacePosition = GetWaterFromPosition(touch.m_position + m_touchOffset);
            }
        }
        // Moves the widget to follow the watering point every frame, dragging or not.
        UpdatePosition(m_waterFromWorldSpacePosition);

        // check if object is still wattered
        if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive == false)
        {
            // Outside tutorials, the game closes itself once the object no longer allows watering.
            if (m_currentWorldObject.IsWateringAvailable() == false)
            {
                Hide();
            }
        }
    }

    //-------------------------------------------------------------------
    public void UpdatePosition(Vector3 worldSpacePosition)
    {
        Vector3 newPosition = worldSpacePosition;
        // Projects the world point through the world camera to viewport space, then back out
        // through the UI camera, to overlay it on the UI.
        newPosition = InGameWorld.Instance.m_worldCamera.GetCamera.WorldToViewportPoint(newPosition);
        newPosition = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(newPosition);
        newPosition.z = 0;
        // z is zeroed so the widget stays on the UI plane.
        transform.position = newPosition;
        
        // Offset by same amount a water meter is
        transform.localPosition += new Vector3(0, 250, 0);
    }
    
    //---Helper Methods-------------------------------------------------
    private Vector3 GetWaterFromPosition(Vector3 touchPosition)
    {
        // Casts the screen touch onto a horizontal plane through the object's position, so the
        // water point has the object's height.
        Vector3 wobPosition = m_currentWorldObject.transform.position;

        Plane p = new Plane(Vector3.up, wobPosition);
        Ray ray = InGameWorld.Instance.m_worldCamera.GetCamera.ScreenPointToRay(touchPosition);
        float ftDist = 0.0f;
        // If the ray misses the plane, the object's own position is returned.
        if( p.Raycast(ray,out ftDist) )
        {
            Vector3 intersectionPoint = ray.origin + (ray.direction * ftDist);

            // Clamp to MinigameBounds
            Vector3 objectPosition = m_currentWorldObject.transform.position;
            Vector2 maxBoundary = m_currentWorldObject.MiniGameBoundsSize;
            // Bounds are shrunk by 4 units, 2 per side: with bounds 20 by 10 at x 0, z 0, x is
            // clamped to -8 to 8 and z to -3 to 3.
            maxBoundary.x -= 4; // 2 meter on each side
            maxBoundary.y -= 4;
            // Bounds x limits world x and bounds y limits world z.
            if (intersectionPoint.x < (objectPosition.x - maxBoundary.x / 2))
            {
                intersectionPoint.x = objectPosition.x - maxBoundary.x / 2;
            }
            if (intersectionPoint.x > (objectPosition.x + maxBoundary.x / 2))
            {
                intersectionPoint.x = objectPosition.x + maxBoundary.x / 2;
            }
            if (intersectionPoint.z < (objectPosition.z - maxBoundary.y / 2))
            {
                intersectionPoint.z = objectPosition.z - maxBoundary.y / 2;
            }
            if (intersectionPoint.z > (objectPosition.z + maxBoundary.y / 2))
            {
                intersectionPoint.z = objectPosition.z + maxBoundary.y / 2;
            }

            return intersectionPoint;
        }

        return wobPosition;
    }

    /// <summary>
    /// Same plane cast as GetWaterFromPosition but against the full, unshrunk bounds, so a touch
    /// can start a drag up to 2 units beyond where water can land.
    /// </summary>
    private bool IsTouchPointWithinArea(Vector3 touchPosition)
    {
        Vector3 wobPosition = m_currentWorldObject.transform.position;
        
        Plane p = new Plane(Vector3.up, wobPosition);
        Ray ray = InGameWorld.Instance.m_worldCamera.GetCamera.ScreenPointToRay(touchPosition);
        float ftDist = 0.0f;
        if( p.Raycast(ray,out ftDist) )
        {
            Vector3 intersectionPoint = ray.origin + (ray.direction * ftDist);
            
            // Check against MinigameBounds
            Vector3 objectPosition = m_currentWorldObject.transform.position;
            Vector2 maxBoundary = m_currentWorldObject.MiniGameBoundsSize;
            // Edges count as inside, since only points strictly beyond a limit are rejected.
            if (intersectionPoint.x < (objectPosition.x - maxBoundary.x / 2))
            {
                return false;
            }
            if (intersectionPoint.x > (objectPosition.x + maxBoundary.x / 2))
            {
                return false;
            }
            if (intersectionPoint.z < (objectPosition.z - maxBoundary.y / 2))
            {
                return false;
            }
            if (intersectionPoint.z > (objectPosition.z + maxBoundary.y / 2))
            {
                return false;
            }
            return true;
        }

        // A ray that misses the plane counts as outside.
        return false;
    }
}
