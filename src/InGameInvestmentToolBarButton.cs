/// <summary>
/// Shows one investment as a toolbar button with up to three resource-effect bubbles and an image,
/// and shakes it every few seconds to draw attention. Awake caches each bubble's start position.
/// Setup, which needs those cached positions, stores the investment, lays out bubbles from its
/// recommendation effects and builds the image sprite name from the rotunda location and investment
/// type. Update counts down a shared timer and plays a bob-and-squash tween with a sound each time
/// it runs out. A click selects the investment's world object and focuses the camera on it, unless
/// tutorial focus or a mini-game lock blocks it.
/// </summary>
public class InGameInvestmentToolBarButton : Base
{

    // ******************************
    // Types

    [System.Serializable]
    public class InvestmentResourceIcon
    {

        /// <summary>
        /// Setup moves and toggles this root, and SetupIcon styles the three sprites, so all four
        /// must be assigned.
        /// </summary>
        public UnityEngine.GameObject m_root;
        public UISprite m_backgroundSprite;
        public UISprite m_arrowSprite;
        public UISprite m_iconSprite;
        /// <summary>
        /// Filled in Awake from the root's local position rather than in the Inspector; Setup
        /// restores or offsets bubble positions from it.
        /// </summary>
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector3 m_defaultPosition;
    }

    // ******************************
    // Members

    public InvestmentResourceIcon[] m_icons;
    public UISprite m_imageSprite;
    public UnityEngine.GameObject m_contentsRoot;
    public UnityEngine.AudioClip m_attentionAudioClip;

    /// <summary>
    /// Null until Setup; while null, IsOkToShow returns false and ButtonClicked does nothing.
    /// </summary>
    private Investment m_investment;
    /// <summary>
    /// Seconds until the next attention shake; it starts at 0, so the first Update shakes at once,
    /// and it is reset to 3 after each shake and by Setup.
    /// </summary>
    private float m_shakeTimer = 0.0f;

    // ******************************
    // Access methods

    public Investment Investment
    {
        get { return m_investment; }
    }

    /// <summary>
    /// True only when an investment is set, not yet purchased, purchasable and visible; the checks
    /// run in that order, so a null investment is never dereferenced.
    /// </summary>
    public bool IsOkToShow
    {
        get
        {
            if (null == m_investment)
            {
                return false;
            }

            if (true == m_investment.IsPurchased)
            {
                return false;
            }

            if (false == m_investment.CanPurchase)
            {
                return false;
            }

            if (false == m_investment.IsVisible)
            {
                return false;
            }

            return true;
        }
    }

    // ******************************
    // Unity methods

    public override void Awake()
    {
        base.Awake();

        // cache off starting positions

        foreach (InvestmentResourceIcon resourceIcon in m_icons)
        {
            // This runs before any Setup call, so Setup can lay bubbles out relative to these
            // cached positions.
            resourceIcon.m_defaultPosition = resourceIcon.m_root.transform.localPosition;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // ******************************
    // public methods

    public void Setup(Investment investment)
    {
        m_investment = investment;

        // Hiding every bubble first means a shorter effect list than the previous Setup's leaves
        // no stale bubbles showing.
        foreach (InvestmentResourceIcon resourceIcon in m_icons)
        {
            resourceIcon.m_root.SetActive(false);
        }

        // One effect uses the middle slot 1 at its default position. Two effects use slots 0 and
        // 1, placed 30 units either side of slot 1's default, so the pair centres where a single
        // bubble sits. Three or more use all three slots at their defaults.
        switch (m_investment.m_recommendationEffects.Length)
        {
            // With no effects, every bubble stays hidden.
            case 0:
                {
                    break;
                }

            case 1:
                {
                    m_icons[1].m_root.transform.localPosition = m_icons[1].m_defaultPosition;
                    SetupIcon(m_icons[1], m_investment.m_recommendationEffects[0]);
                    break;
                }
            case 2:
                {
                    // Slot 0 is placed from slot 1's default, not its own; with slot 1's default
                    // at (0,0,0), slot 0 goes to (-30,0,0) and slot 1 to (30,0,0).
                    m_icons[0].m_root.transform.localPosition = m_icons[1].m_defaultPosition + new UnityEngine.Vector3(-30, 0, 0);

                    m_icons[1].m_root.transform.localPosition = m_icons[1].m_defaultPosition + new UnityEngine.Vector3(30, 0, 0);

                    SetupIcon(m_icons[0], m_investment.m_recommendationEffects[0]);
                    SetupIcon(m_icons[1], m_investment.m_recommendationEffects[1]);
                    break;
                }
            // More than three effects falls through here, so only the first three are shown;
            // m_icons needs at least three entries for this branch.
            default:
            case 3:
                {
                    m_icons[0].m_root.transform.localPosition = m_icons[0].m_defaultPosition;
                    m_icons[1].m_root.transform.localPosition = m_icons[1].m_defaultPosition;
                    m_icons[2].m_root.transform.localPosition = m_icons[2].m_defaultPosition;

                    SetupIcon(m_icons[0], m_investment.m_recommendationEffects[0]);
                    SetupIcon(m_icons[1], m_investment.m_recommendationEffects[1]);
                    SetupIcon(m_icons[2], m_investment.m_recommendationEffects[2]);
                    break;
                }
        }

        // Image

        string imageName = string.Empty;

        // If the location matches none of these cases, imageName stays empty and the sprite name
        // is just the two-digit number.
        switch(Game.Instance.RotundaLocation)
        {
            case Global.RotundaLocation.Kenya:
            {
                imageName = "investment_kenya_";
                break;
            }
            case Global.RotundaLocation.India:
            {
                imageName = "investment_india_";
                break;
            }
            case Global.RotundaLocation.Canada:
            {
                imageName = "investment_canada_";
                break;
            }
        }

        // Appends the investment type's integer value plus one as two digits; on Kenya, type value
        // 0 gives "investment_kenya_01" and value 11 gives "investment_kenya_12".
        imageName += ((int)m_investment.m_investmentType + 1).ToString("D2");

        // The atlas is set before the sprite name so the name refers to a sprite in the interface
        // opaque atlas.
        m_imageSprite.atlas = InGameWorldLocation.Instance.m_interfaceOpaqueAtlas;
        m_imageSprite.spriteName = imageName;

        // Shake timer, so the button gets overy-highlighted

        m_shakeTimer = 3;
    }

    /// <summary>
    /// Shows one bubble and styles it from a resource effect. The arrow direction depends on the
    /// effect's sign; the icon and background tint come from the barrel diagram's lookup for the
    /// resource type.
    /// </summary>
    private void SetupIcon(InvestmentResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
    {
        icon.m_root.SetActive(true);

        // Only a strictly positive value gets the up arrow; zero and negative values both show the
        // down arrow.
        if (resourceTypePair.m_value > 0)
        {
            icon.m_arrowSprite.spriteName = "investment_bubble_up_arrow";
            icon.m_backgroundSprite.spriteName = "investment_bubble_up_background";
        }
        else
        {
            icon.m_arrowSprite.spriteName = "investment_bubble_down_arrow";
            icon.m_backgroundSprite.spriteName = "investment_bubble_down_background";
        }

        string spriteName = string.Empty;
        UnityEngine.Color color = UnityEngine.Color.white;

        // The initial empty name and white colour are overwritten through the out parameters.
        InGameRoot.Instance.m_barrelDiagram2D.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out spriteName, out color);

        icon.m_iconSprite.spriteName = spriteName;
        icon.m_backgroundSprite.color = color;
    }

    /// <summary>
    /// Counts UnityEngine.Time.deltaTime without InGameWorld.TimeScale, so the shake cadence does
    /// not follow the game's own speed setting.
    /// </summary>
    public void Update()
    {
        m_shakeTimer -= UnityEngine.Time.deltaTime;

        if (m_shakeTimer <= 0.0f)
        {
            // The timer is reset before the tweens start, so a shake begins every 3 seconds. Each
            // shake lasts 0.5 s: up 8 units for 0.25 s, then back down after a 0.25 s delay.
            m_shakeTimer = 3.0f;

            // Move up
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localPosition", new UnityEngine.Vector3(0, 8, 0)));

            // Move down
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localPosition", new UnityEngine.Vector3(0, 0, 0)).Delay(0.25f));

            // Bump
            float magnitude = 0.025f;

            // Squashes to x 0.975 and y 1.025 over the first 0.25 s; the delayed tween on the next
            // line restores unit scale over the following 0.25 s.
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localScale", new UnityEngine.Vector3(1.0f - magnitude, 1.0f + magnitude, 1.0f)));
            Holoville.HOTween.HOTween.To(m_contentsRoot.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localScale", new UnityEngine.Vector3(1.0f, 1.0f, 1.0f)).Delay(0.25f));

            // The attention clip plays with each shake, so every 3 seconds while the button is
            // active.
            AudioManager.Instance.Play(m_attentionAudioClip, null, false, 1.0f, 1.0f);
        }
    }

    // ******************************
    // INTERACTION

    public void ButtonClicked(UnityEngine.GameObject go)
    {
        // While a tutorial has a focus node, clicks coming from any other object are ignored.
        if ((null != InGameTutorialManager.FocusNode) && (go != InGameTutorialManager.FocusNode))
        {
            return;
        }

        // Clicks are also ignored while locked to a mini-game or before Setup has set an
        // investment.
        if ((false == InGameRoot.Instance.LockedToMiniGame) && (null != m_investment))
        {
            // Only an investment whose game object carries a WorldObject component is selected and
            // focused.
            WorldObject worldObject = m_investment.gameObject.GetComponent<WorldObject>();
            if (null != worldObject)
            {
                InGameWorld.Instance.SelectWorldObject(worldObject);
                InGameWorld.Instance.FocusCameraOnObject(worldObject.gameObject);
            }
        }
    }

    // ******************************
    // Hiding

    public void HideButtonFinished()
    {
        // Deactivating the object also stops Update, so the shake timer and sound pause until the
        // button is shown again.
        gameObject.SetActive(false);
    }
}
