/*
 * Runs the Source step: while held, each of the N, P and K buttons turns its fill sprite's z angle
 * down from 180 toward its own final rotation and raises a shared fill gauge. Refresh runs every
 * frame. It switches each nutrient between its unearned and earned sprites, fills its marker, and
 * enables Continue once all three are at or below target. Any held button turns on the spray
 * particles and the window's looping spray sound.
 */
using UnityEngine;

public class InGameFourRsSourceGame : MonoBehaviour {

    public float incrementPercentage;
    public float incrementRotation;
    /// <summary>
    /// Its start value comes from the inspector. It grows while any button is held and is not
    /// capped here.
    /// </summary>
    public float currentPercentage;

    public float finalRotationN;
    public float finalRotationP;
    public float finalRotationK;

    public UISprite m_fillSprite;

    public UISprite m_NFillSprite;
    public UISprite m_PFillSprite;
    public UISprite m_KFillSprite;

    public UISprite m_NMarkerSprite;
    public UISprite m_PMarkerSprite;
    public UISprite m_KMarkerSprite;

    public UISprite m_NUnearnedSprite;
    public UISprite m_PUnearnedSprite;
    public UISprite m_KUnearnedSprite;

    public UISprite m_NEarnedSprite;
    public UISprite m_PEarnedSprite;
    public UISprite m_KEarnedSprite;

    public UIButton m_NButton;
    public UIButton m_PButton;
    public UIButton m_KButton;

    public ParticleSystem m_sprayParticles;

    public bool m_showTutorial = true;

    private float m_NRotation = 180f; //North
    private float m_PRotation = 180f; //North
    private float m_KRotation = 180f; //North
    private float m_animationDuration = 0.1f;
    
    void Start() {

    }

    void Update() {
        CheckButtonStatus();
    }

    public void SetupGame() {
        Refresh();
        InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(false);
        m_sprayParticles.EnableEmission(false);
    }

    public void Refresh() {

        // Only z is replaced; the sprite's other euler angles are kept.
        var targetNAngle = m_NFillSprite.transform.eulerAngles;
        targetNAngle.z = m_NRotation;
        m_NFillSprite.transform.eulerAngles = targetNAngle;

        var targetPAngle = m_PFillSprite.transform.eulerAngles;
        targetPAngle.z = m_PRotation;
        m_PFillSprite.transform.eulerAngles = targetPAngle;
        
        var targetKAngle = m_KFillSprite.transform.eulerAngles;
        targetKAngle.z = m_KRotation;
        m_KFillSprite.transform.eulerAngles = targetKAngle;

        m_fillSprite.height = (int)(16f + 74f * currentPercentage);

        string emptySpriteName = "4r_tool_marker";
        string filledSpriteName = "4r_tool_marker_filled";

        m_NUnearnedSprite.gameObject.SetActive(m_NRotation > finalRotationN);
        m_NEarnedSprite.gameObject.SetActive(!m_NUnearnedSprite.gameObject.activeSelf);
        // An empty marker name here means this nutrient had not reached its target before this
        // frame, so the correct sound plays once, on the frame the rotation crosses the target.
        // The marker is overwritten just below, so this check must come first.
        if (m_NMarkerSprite.spriteName == emptySpriteName) {
            if (m_NRotation <= finalRotationN)
                InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
        }
        m_NMarkerSprite.spriteName = m_NRotation > finalRotationN ? emptySpriteName : filledSpriteName;

        m_PUnearnedSprite.gameObject.SetActive(m_PRotation > finalRotationP);
        m_PEarnedSprite.gameObject.SetActive(!m_PUnearnedSprite.gameObject.activeSelf);
        if (m_PMarkerSprite.spriteName == emptySpriteName) {
            if (m_PRotation <= finalRotationP)
                InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
        }
        m_PMarkerSprite.spriteName = m_PRotation > finalRotationP ? emptySpriteName : filledSpriteName;

        m_KUnearnedSprite.gameObject.SetActive(m_KRotation > finalRotationK);
        m_KEarnedSprite.gameObject.SetActive(!m_KUnearnedSprite.gameObject.activeSelf);
        if (m_KMarkerSprite.spriteName == emptySpriteName) {
            if (m_KRotation <= finalRotationK)
                InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
        }
        m_KMarkerSprite.spriteName = m_KRotation > finalRotationK ? emptySpriteName : filledSpriteName;

        // Continue is switched on only here, once all three are at target.
        if (m_NRotation <= finalRotationN && m_PRotation <= finalRotationP && m_KRotation <= finalRotationK) {
            InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(true);
        }
    }

    private void CheckButtonStatus() {
        bool sprayActive = false;
        // Each call is evaluated even after an earlier one returns true, so several held buttons
        // advance in the same frame, and each one adds to currentPercentage.
        sprayActive |= CheckButton(m_NButton, ref m_NRotation, finalRotationN);
        sprayActive |= CheckButton(m_PButton, ref m_PRotation, finalRotationP);
        sprayActive |= CheckButton(m_KButton, ref m_KRotation, finalRotationK);
        // Refresh runs every frame, whether or not a button is pressed.
        Refresh();
        m_sprayParticles.EnableEmission(sprayActive);
        InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(sprayActive);

        if (sprayActive) {
            m_showTutorial = false;
        }
    }

    /// <summary>
    /// While held and above target, rotation drops by incrementRotation per second with no clamp,
    /// so the last frame may step slightly past the target. Going from 180 to 90 at 45 per second
    /// takes about two seconds of holding.
    /// </summary>
    private bool CheckButton(UIButton button, ref float rotation, float finalRotation) {
        if (button.state != UIButtonColor.State.Pressed) return false;

        if (rotation <= finalRotation) return false;

        rotation -= incrementRotation * Time.deltaTime;
        currentPercentage += incrementPercentage * Time.deltaTime;

        return true;
    }
}
