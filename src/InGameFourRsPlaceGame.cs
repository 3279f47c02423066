/*
 * Runs a drag game for the Place step: the player drags a tool leftward past a row of nutrient
 * sprites, which fade in as the tool passes them, until the tool reaches a minimum local x.
 * SetupGame collects and hides the nutrients and hides Continue. Update then tracks one finger,
 * moves the tool, and drives the spray particles and the window's looping spray sound. At the end,
 * the plant appears, the seed and arrow fade out, and Continue is enabled with the correct sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;

public class InGameFourRsPlaceGame : MonoBehaviour {

    public UISprite m_arrowSprite;
    public UISprite m_plantSprite;
    public UISprite m_seedSprite;

    public GameObject m_tool;

    public GameObject m_nutrientsGameObject;
    public float m_minimumXForTool;

    public ParticleSystem m_sprayParticles;

    private List<UISprite> m_nutrients;

    private bool m_isDragging = false;
    private int m_dragFingerId;
    private Vector3 m_lastTouchPosition;

    /// <summary>
    /// Index into m_nutrients of the next sprite the tool has not yet passed. It advances by at
    /// most one per frame.
    /// </summary>
    private int nutrientIndex = 0;

    void Start() {

    }

    void Update() {
        UpdateInput();
    }

    private void UpdateInput() {
        List<InputManager.Touch> touches = InputManager.Instance.Touches;

        // A drag starts only from a single touch in its Began phase.
        if (!m_isDragging) {

            if (touches.Count == 1) {

                InputManager.Touch touch = touches[0];

                if (touch.m_touchPhase == TouchPhase.Began) {

                    Ray ray = (UICamera.mainCamera as Camera).ScreenPointToRay(touch.m_position);

                    RaycastHit hit;
                    // The ray tests only the Interface2D layer. A drag starts when the ray hits
                    // the tool or hits nothing, so a touch on any other interface collider is
                    // ignored.
                    bool raycastSuccess = Physics.Raycast(ray.origin, ray.direction, out hit,
                                              Mathf.Infinity, 1 << LayerMask.NameToLayer("Interface2D"));
                    bool hitCollider = raycastSuccess && hit.transform == m_tool.transform;

                    if (!raycastSuccess || hitCollider) {

                        m_dragFingerId = touch.m_fingerId;
                        m_isDragging = true;

                        m_lastTouchPosition = InGameWorld.Instance.m_worldCamera.GetComponent<Camera>().WorldToViewportPoint(touch.m_position);
                        HOTween.To(m_arrowSprite, 0.25f, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseOutSine));
                    }
                }
            }
        }

        else {

            //The current touch
            InputManager.Touch currentTouch = null;

            //Find the right touch
            foreach (InputManager.Touch touch in touches) {
                if (touch.m_fingerId == m_dragFingerId) {
                    currentTouch = touch;
                    break;
                }
            }

            //If we have no touch, we have stopped dragging
            if (currentTouch == null) {
                m_isDragging = false;
                // Spray particles and sound are switched off only here or at the end position, so
                // they keep running while the finger rests.
                m_sprayParticles.EnableEmission(false);
                InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(false);
            }

            else {
                Vector3 touchPos = UICamera.mainCamera.ScreenToWorldPoint(currentTouch.m_position);
                // The tool follows the finger's x in UI-camera world space but moves only
                // leftward, and it stops once it is at the end position. Dragging right leaves the
                // tool where it is.
                if (touchPos.x < m_tool.transform.position.x && !AtEndPosition) {
                    m_tool.transform.position = new Vector3(touchPos.x, m_tool.transform.position.y, m_tool.transform.position.z);
                    m_sprayParticles.EnableEmission(true);
                    InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(true);
                }

                // The nutrients are sorted rightmost first, so the leftward tool passes them in
                // list order.
                if (nutrientIndex < m_nutrients.Count) {
                    var nextNutrient = m_nutrients[nutrientIndex];
                    if (m_tool.transform.position.x < nextNutrient.transform.position.x) {
                        HOTween.To(nextNutrient, 0.25f, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseOutSine));
                        nutrientIndex += 1;
                    }
                }

                // This check comes after the move, so the drag finishes on the same frame the tool
                // arrives. Every nutrient is forced visible because the one-per-frame reveal can
                // fall behind a fast drag.
                if (AtEndPosition) {
                    m_isDragging = false;
                    m_tool.SetActive(false);
                    HOTween.To(m_plantSprite, 0.75f, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseOutSine));
                    HOTween.To(m_seedSprite, 0.75f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseOutSine));
                    HOTween.To(m_arrowSprite, 0.75f, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseOutSine));
                    foreach (UISprite sprite in m_nutrients) {
                        sprite.alpha = 1f;
                    }
                    m_sprayParticles.EnableEmission(false);
                    InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(false);
                    InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(true);
                    InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
                }
            }
        }
    }

    /// <summary>
    /// m_nutrients is filled only here, so this must run before a drag reaches the nutrient check.
    /// Sorting by world x descending puts the rightmost sprite at index 0.
    /// </summary>
    public void SetupGame() {
        m_nutrients = (from s in m_nutrientsGameObject.GetComponentsInChildren<UISprite>()
            orderby s.transform.position.x descending
            select s).ToList();
        foreach (var sprite in m_nutrients) {
            sprite.alpha = 0f;
        }
        nutrientIndex = 0;
        m_plantSprite.alpha = 0f;
        m_arrowSprite.alpha = 0f;
        m_sprayParticles.EnableEmission(false);
        InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Compares the tool's local x, not the world x that the drag writes, against
    /// m_minimumXForTool.
    /// </summary>
    private bool AtEndPosition {
        get { return m_tool.transform.localPosition.x <= m_minimumXForTool; }
    }
}
