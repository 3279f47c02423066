/// <summary>
/// The market tab button. Setup gives one icon to each available stage crop that has an entry in
/// the market window's CropReturn table, and marks it with a red, blue or green arrow from the
/// return rate. ShakeButtonOnRefresh restyles the icons for a new cycle. Both set a trigger that
/// makes the next Update play a single bob-and-squash tween with the attention sound. The timer
/// label shows rounded minutes and seconds, and a click opens the market window unless tutorial
/// focus or a mini-game lock blocks it.
/// </summary>
public class InGameMarketAccessToolBarButton : Base
{

    // ******************************
    // Types

    [System.Serializable]
    public class MarketAccessResourceIcon
    {
        public UnityEngine.GameObject m_root;
        public UISprite m_backgroundSprite;
        public UISprite m_marketStatusSprite;
        /// <summary>
        /// Set by Setup from the stage's crop list; ShakeButtonOnRefresh reads it to restyle the
        /// icon.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Crop.CropType m_cropType;
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector3 m_defaultPosition;
    }

    // ******************************
    // Members

    [UnityEngine.SerializeField]
    private MarketAccessResourceIcon[] m_icons;

    [UnityEngine.SerializeField]
    private UILabel m_timerLabel;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_contentsRoot;

    [UnityEngine.SerializeField]
    private UnityEngine.AudioClip m_attentionAudioClip;

    /// <summary>
    /// Starts true, so the button also shakes on its first Update after activation.
    /// </summary>
    private System.Boolean m_shakeTrigger = true;

    // ******************************
    // Unity methods

    public override void Awake()
    {
        base.Awake();

        // cache off starting positions
        foreach (MarketAccessResourceIcon resourceIcon in m_icons)
        {
            resourceIcon.m_defaultPosition = resourceIcon.m_root.transform.localPosition;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // ******************************
    // public methods

    public void Setup(Market.MarketCycle marketCycle)
    {
        m_shakeTrigger = true;

        // The window's CropReturn table must already be filled; the toolbar sets up the window
        // before calling this.
        System.Collections.Generic.Dictionary<Crop.CropType, System.Single> cropReturn = InGameRoot.Instance.m_marketAccessWindow.CropReturn;

        StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;

        for (int iIndex = 0; iIndex < m_icons.Length; ++iIndex)
        {
            MarketAccessResourceIcon icon = m_icons[iIndex];

            // Every icon is hidden first, and only crops with a return entry are shown again;
            // icons past the end of the crop list stay hidden and keep their old crop type.
            icon.m_root.SetActive(false);

            if (stageAsset.m_availableCrops.Length > iIndex)
            {
                icon.m_cropType = stageAsset.m_availableCrops[iIndex].m_cropType;

                if (cropReturn.ContainsKey(icon.m_cropType))
                {
                    SetupIcon(icon, stageAsset.m_availableCrops[iIndex].m_cropType, cropReturn[stageAsset.m_availableCrops[iIndex].m_cropType]);
                    icon.m_root.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// A rate below 1 gives the red arrow, above 1 the green arrow, and exactly 1 the blue arrow;
    /// for example 0.8 is red and 1.2 is green.
    /// </summary>
    private void SetupIcon(MarketAccessResourceIcon icon, Crop.CropType cropType, float bestReturnRate)
    {
        icon.m_cropType = cropType;

        icon.m_backgroundSprite.spriteName = "tab_market_" + cropType.ToString().ToLower();

        if (bestReturnRate < 1.0f)
        {
            icon.m_marketStatusSprite.spriteName = "tab_market_arrow_red";
        }
        else if (bestReturnRate > 1.0f)
        {
            icon.m_marketStatusSprite.spriteName = "tab_market_arrow_green";
        }
        else
        {
            icon.m_marketStatusSprite.spriteName = "tab_market_arrow_blue";
        }
    }

    public void Update()
    {
        // The trigger is cleared at once, so the shake plays once per trigger rather than every
        // frame.
        if (m_shakeTrigger)
        {
            m_shakeTrigger = false;

            // Move up
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localPosition", new UnityEngine.Vector3(0, 8, 0)));

            // Move down
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localPosition", new UnityEngine.Vector3(0, 0, 0)).Delay(0.25f));

            // Bump
            float magnitude = 0.025f;

            // Squashes to x 0.975 and y 1.025, then the delayed tween restores unit scale; the
            // whole shake takes 0.5 s.
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localScale", new UnityEngine.Vector3(1.0f - magnitude, 1.0f + magnitude, 1.0f)));
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localScale", new UnityEngine.Vector3(1.0f, 1.0f, 1.0f)).Delay(0.25f));

            AudioManager.Instance.Play(m_attentionAudioClip, null, false, 1.0f, 1.0f);
        }
    }

    // ******************************
    // INTERACTION

    public void ButtonClicked(UnityEngine.GameObject go)
    {
        // While a tutorial has a focus node, clicks from any other object are ignored.
        if ((null != InGameTutorialManager.FocusNode) && (go != InGameTutorialManager.FocusNode))
        {
            return;
        }

        // While locked to a mini-game, the click does nothing.
        if (false == InGameRoot.Instance.LockedToMiniGame)
        {
            InGameRoot.Instance.m_marketAccessWindow.ShowWindow(true);
        }
    }

    // ******************************
    // Refresh methods

    public void ShakeButtonOnRefresh(Market.MarketCycle marketCycle)
    {
        m_shakeTrigger = true;

        System.Collections.Generic.Dictionary<Crop.CropType, System.Single> cropReturn = InGameRoot.Instance.m_marketAccessWindow.CropReturn;

        for (int iIndex = 0; iIndex < m_icons.Length; ++iIndex)
        {
            MarketAccessResourceIcon icon = m_icons[iIndex];

            // Reads every icon, including hidden ones, by their stored crop type; an icon whose crop
            // type has no entry in the return table is left as it is.
            if (cropReturn.ContainsKey(icon.m_cropType))
            {
                SetupIcon(icon, icon.m_cropType, cropReturn[icon.m_cropType]);
            }
        }
    }

    /// <summary>
    /// Adding 0.5 rounds to the nearest second before truncation: 89.6 becomes 90.1, giving
    /// "01:30", and 59.4 becomes 59.9, giving "00:59".
    /// </summary>
    public void UpdateTimerText(float seconds)
    {
        seconds += 0.5f;
        int minutes = (int)(seconds / 60.0f);

        m_timerLabel.text = minutes.ToString("00") + ":" + ((int)seconds % 60).ToString("00");
    }

    // ******************************
    // Hiding

    public void HideButtonFinished()
    {
        gameObject.SetActive(false);
    }
}
