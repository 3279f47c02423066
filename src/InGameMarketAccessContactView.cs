/// <summary>
/// Shows one market contact with a sell button that is only usable while a crop of the contact's
/// type has been harvested. Setup fills the name, portrait, description, crop image, benefits text
/// and at most one extra-effect bubble, then calls UpdateMarketStatus. UpdateMarketStatus sets the
/// sell button's text, colour and collider, and the view's own active state, from InGameRoot's
/// harvest check. OnEnable marks the view dirty so LateUpdate runs the status check while the flag
/// is set. Selling goes through InGameRoot.SellHarvestedCrop.
/// </summary>
public class InGameMarketAccessContactView : Base
{

    // ******************************
    // Types

    [System.Serializable]
    public class ContactResourceIcon
    {

        public UnityEngine.GameObject m_root;
        public UISprite m_backgroundSprite;
        public UISprite m_arrowSprite;
        public UISprite m_iconSprite;
        /// <summary>
        /// Cached in Awake; this view only hides and shows the bubbles and never moves them.
        /// </summary>
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector3 m_defaultPosition;
    }

    // ******************************
    // Members

    [UnityEngine.SerializeField]
    private UISprite m_contactImageSprite;

    [UnityEngine.SerializeField]
    private UILabel m_contactNameLabel;

    [UnityEngine.SerializeField]
    private UISprite m_cropImageSprite;

    [UnityEngine.SerializeField]
    private UILabel m_descriptionLabel;

    [UnityEngine.SerializeField]
    private ContactResourceIcon[] m_icons;

    [UnityEngine.SerializeField]
    private UILabel m_benefitsLabel;

    [UnityEngine.SerializeField]
    private UIImageButton m_sellButton;

    [UnityEngine.SerializeField]
    private UILabel m_sellButtonLabel;

    /// <summary>
    /// Null until Setup; while null, sellButtonEnabled is false and UpdateMarketStatus and
    /// SellButtonClicked do nothing.
    /// </summary>
    private Market.MarketContactInfo m_marketContact;

    /// <summary>
    /// Fetched in Awake, and again in UpdateMarketStatus if it is still null there.
    /// </summary>
    private UnityEngine.BoxCollider m_sellButtonCollider;

    /// <summary>
    /// Set on every enable; LateUpdate refreshes the sell status while it is true.
    /// </summary>
    private bool m_dirty = false;

    /// <summary>
    /// True only when a contact is set and InGameRoot reports a harvested crop of that contact's
    /// crop type.
    /// </summary>
    public bool sellButtonEnabled
    {
        get
        {
            return (null != m_marketContact) && InGameRoot.Instance.HasHarvestedCropType(m_marketContact.m_cropType);
        }
    }

    /// <summary>
    /// Does nothing before Setup. Otherwise it syncs the collider, label and tint with the harvest
    /// state, then shows or hides the whole view.
    /// </summary>
    public void UpdateMarketStatus()
	{
		if (null != m_marketContact)
        {
            if (null == m_sellButtonCollider)
            {
                m_sellButtonCollider = m_sellButton.gameObject.GetComponent<UnityEngine.BoxCollider>();
            }

            // With the collider off, the button cannot be clicked while there is nothing to sell.
            m_sellButtonCollider.enabled = sellButtonEnabled;

            if (sellButtonEnabled)
            {
                m_sellButtonLabel.text = "Sell All " + Crop.CropName(m_marketContact.m_cropType);
                // The label colour is RGB 112,133,153 expressed as 0–1 fractions. The sellable
                // state uses full alpha; the other branch uses alpha 0.5 and a half-transparent
                // button sprite.
                m_sellButtonLabel.color = new UnityEngine.Color(112.0f / 255.0f, 133.0f / 255.0f, 153.0f / 255.0f, 1.0f);
                m_sellButton.target.color = UnityEngine.Color.white;
            }
            else
            {
                m_sellButtonLabel.text = "No " + Crop.CropName(m_marketContact.m_cropType) + " To Sell";
                m_sellButtonLabel.color = new UnityEngine.Color(112.0f / 255.0f, 133.0f / 255.0f, 153.0f / 255.0f, 0.5f);
                m_sellButton.target.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.5f);
            }

            // The whole view is deactivated when none of the crop is harvested; activating it
            // again fires OnEnable, which marks it dirty for a fresh check.
            gameObject.SetActive(sellButtonEnabled);
        }
	}


	// ******************************
    // Access methods

    public Market.MarketContactInfo MarketContactInfo
    {
        get { return m_marketContact; }
    }

    // ******************************
    // Unity methods

    public override void Awake()
    {
        base.Awake();

        // cache off starting positions

        foreach (ContactResourceIcon resourceIcon in m_icons)
        {
            resourceIcon.m_defaultPosition = resourceIcon.m_root.transform.localPosition;
        }

        // Caching the collider here makes it ready before the first status update.
        m_sellButtonCollider = m_sellButton.gameObject.GetComponent<UnityEngine.BoxCollider>();
    }

    private void OnEnable()
    {
        m_dirty = true;
    }

    /// <summary>
    /// LateUpdate runs after this frame's Update calls, so the status reflects harvest changes made
    /// earlier in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        if (m_dirty)
        {
            UpdateMarketStatus();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // ******************************
    // public methods

    public void Setup(Market.MarketContactInfo marketContact)
    {
        // The contact must be non-null; its fields are read directly below.
        m_marketContact = marketContact;

        m_contactNameLabel.text = m_marketContact.m_name;

        m_contactImageSprite.spriteName = m_marketContact.m_contactSpriteName;

        m_descriptionLabel.text = m_marketContact.m_description;

        // The crop image name is the lowercased crop type name between "market_modal_" and
        // "_circle@2x".
        m_cropImageSprite.spriteName = "market_modal_" + m_marketContact.m_cropType.ToString().ToLower() + "_circle@2x";

        foreach (ContactResourceIcon resourceIcon in m_icons)
        {
            // Slots without a root are skipped.
            if (null != resourceIcon.m_root)
            {
                resourceIcon.m_root.SetActive(false);
            }
        }

        m_benefitsLabel.text = m_marketContact.m_benefitsDescription;

        WorldResources.TypeValuePair[] extraEffects = m_marketContact.m_extraEffects;

        // Only the first extra effect gets a bubble, in slot 0. Both branches end in
        // UpdateMarketStatus, because SetupIcon also calls it.
        if ((null != m_marketContact.m_extraEffects) && (m_marketContact.m_extraEffects.Length > 0))
        {
            SetupIcon(m_icons[0], extraEffects[0]);
        }
        else
        {
            UpdateMarketStatus();
        }
    }

    /// <summary>
    /// A strictly positive value gets the up arrow and background, anything else the down ones; the
    /// icon and tint come from the barrel diagram lookup. The sell status is refreshed last.
    /// </summary>
    private void SetupIcon(ContactResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
    {
        icon.m_root.SetActive(true);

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

        InGameRoot.Instance.m_barrelDiagram2D.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out spriteName, out color);

        icon.m_iconSprite.spriteName = spriteName;
        icon.m_backgroundSprite.color = color;

        UpdateMarketStatus();
    }

    // ******************************
    // INTERACTION

    public void SellButtonClicked(UnityEngine.GameObject go)
    {
        // While a tutorial has a focus node, clicks from any other object are ignored.
        if ((null != InGameTutorialManager.FocusNode) && (go != InGameTutorialManager.FocusNode))
        {
            return;
        }

        if ((false == InGameRoot.Instance.LockedToMiniGame) && (null != m_marketContact))
        {
            // Harvest is re-checked at click time. If none is left, the collider is turned off so
            // further clicks are ignored until a status update turns it back on.
            if(InGameRoot.Instance.HasHarvestedCropType(m_marketContact.m_cropType))
            {
                InGameRoot.Instance.SellHarvestedCrop(m_marketContact);
            }
            else if (null != m_sellButtonCollider)
            {
                m_sellButtonCollider.enabled = false;
            }
        }
    }

    // ******************************
    // Hiding

    public void HideButtonFinished()
    {
        // Deactivates the view; activating it again triggers OnEnable and a fresh sell-status
        // check.
        gameObject.SetActive(false);
    }
}
