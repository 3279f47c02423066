/*
 * Runs the Rate step: holding the tool button lowers m_currentPercentage from 1 toward
 * m_minPercentage at m_percentageIncrement per second, which fills the water gauge and empties the
 * tool gauge. At the minimum, the grown plant appears, the marker fills, the label and Continue
 * show, and the correct sound plays.
 */
using UnityEngine;

public class InGameFourRsRateGame : MonoBehaviour {

    public UISprite m_toolFillSprite;
    public UISprite m_waterFillSprite;
    public UILabel m_justRightLabel;
    public UISprite m_PlantSprite;
    public UIButton m_toolButton;
    public UISprite m_toolMarkerSprite;

    public float m_minPercentage;
    public float m_percentageIncrement;

    public ParticleSystem m_sprayParticles;

    private float m_currentPercentage = 1f;
    private float m_animationDuration = 0.1f;

    public bool m_showTutorial = true;

    void Start() {
        CheckButtonStatus();
    }

    void Update() {
        CheckButtonStatus();
    }

    public void SetupGame() {
        m_justRightLabel.gameObject.SetActive(false);
        InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(false);
        m_sprayParticles.EnableEmission(false);
        Refresh();
    }

    public void Refresh() {
        // The water fill runs from 0 to 52 pixels as the level falls from 1 to m_minPercentage.
        // For example, with a minimum of 0.4 and a level of 0.7, it is 52 * 0.3 / 0.6 = 26.
        // m_minPercentage must stay below 1, or the divisor is zero.
        m_waterFillSprite.height = (int)(52f * (1f - m_currentPercentage) / (1f - m_minPercentage));

        // The tool fill is 90 pixels when full and 16 when empty. At 0.7 it is 16 + 51.8,
        // truncated to 67.
        m_toolFillSprite.height = (int)(16f + 74f * m_currentPercentage);

        m_PlantSprite.spriteName = AtRightLevel ? "4r_plant_justright" : "4r_plant_justright_before";
        m_PlantSprite.width = AtRightLevel ? 77 : 35;
        m_PlantSprite.height = AtRightLevel ? 100 : 46;

        m_toolMarkerSprite.spriteName = AtRightLevel ? "4r_tool_marker_filled" : "4r_tool_marker";

        if (AtRightLevel) {
            m_justRightLabel.gameObject.SetActive(true);
            InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(true);
            InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
        }
    }

    private bool AtRightLevel {
        get { return m_currentPercentage <= m_minPercentage; }
    }

    private void CheckButtonStatus() { 
        bool sprayActive = CheckButton(m_toolButton, ref m_currentPercentage, m_minPercentage);
        m_sprayParticles.EnableEmission(sprayActive);
        InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(sprayActive);
    }

    /// <summary>
    /// Returns true only on frames the button is held before the target. The level is clamped at
    /// finalRotation, so the success branch in Refresh runs on the frame the level lands there, and
    /// later frames return early.
    /// </summary>
    private bool CheckButton(UIButton button, ref float rotation, float finalRotation) {
        if (button.state != UIButtonColor.State.Pressed) return false;
        if (AtRightLevel) return false;

        m_showTutorial = false;

        rotation -= m_percentageIncrement * Time.deltaTime;
        if (rotation < finalRotation) {
            rotation = finalRotation;
        }

        Refresh();

        return true;
    }
}
