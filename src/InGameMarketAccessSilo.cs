/// <summary>
/// A silo in the world showing one crop icon per available crop of the stage, each with a checkmark
/// visible while that crop type has been harvested. Start shows or hides the silo from the stage's
/// market-access flag, fills the icons and puts the silo on the SelectableWorldObject layer.
/// RefreshMarket re-evaluates every checkmark; the market toolbar calls it each frame while its
/// countdown runs.
/// </summary>
public class InGameMarketAccessSilo : Base
{

    [System.Serializable]
    public class MarketAccessCropIcon
    {

        public UnityEngine.GameObject m_root;
        public UISprite m_checkmark;
        public UISprite m_iconSprite;

        /// <summary>
        /// Set by Setup and read by Refresh, so Refresh before Setup checks the enum's default
        /// value.
        /// </summary>
        private Crop.CropType m_cropType;

        public void Setup(Crop.CropType cropType)
        {
            m_cropType = cropType;

            m_iconSprite.spriteName = "tab_market_" + m_cropType.ToString().ToLower();

            Refresh();
        }

        public void Refresh()
        {
            NGUITools.SetActive(m_checkmark.gameObject, InGameRoot.Instance.HasHarvestedCropType(m_cropType));
        }
    }

    // ******************************
    // Members

    public MarketAccessCropIcon[] m_marketAccessCropIcons;

    // ******************************
    // Unity methods

    public override void Start()
    {
        base.Start();

        if((null != InGameRoot.Instance) && (null != InGameRoot.Instance.m_stageAsset))
        {
            // SetupMarket still runs when the flag deactivates the silo, so its icons are ready if
            // it is activated later.
            this.gameObject.SetActive(InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled);
            SetupMarket();
        }

        gameObject.layer = UnityEngine.LayerMask.NameToLayer("SelectableWorldObject");
    }

    // ******************************
    // public methods

    public void SetupMarket()
    {
        StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;

        // Crops beyond the icon count get no icon; icons beyond the crop count keep whatever crop
        // they had before.
        for (int iIndex = 0; iIndex < stageAsset.m_availableCrops.Length; ++iIndex)
        {
            Crop.CropInfo cropInfo = stageAsset.m_availableCrops[iIndex];

            if(m_marketAccessCropIcons.Length > iIndex)
            {
                MarketAccessCropIcon icon = m_marketAccessCropIcons[iIndex];
                icon.Setup(cropInfo.m_cropType);
            }
        }
    }

    public void RefreshMarket()
    {
        for (int iIndex = 0; iIndex < m_marketAccessCropIcons.Length; ++iIndex)
        {
            MarketAccessCropIcon icon = m_marketAccessCropIcons[iIndex];
            icon.Refresh();
        }
    }
}
