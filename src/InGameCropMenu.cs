/*
 * Floating action menu for one selected world object. It shows plant, harvest, water and
 * soil-nutrient buttons, growth and soil progress fills, a water gauge and a coloured header, and
 * keeps them in step with the object's state. Show stores the object, hides the optional controls
 * and does a first refresh. Update then re-queries the object every frame through UpdateControls,
 * and LateUpdate pins the menu to the object's on-screen position by mapping it from the world
 * camera to the UI camera. Button handlers ignore clicks away from the tutorial's focused control,
 * and clicks while InGameRoot reports LockedToMiniGame. Otherwise they start planting, harvesting,
 * or the water or nutrients mini-game.
 */
using UnityEngine;

public class InGameCropMenu : InGameBaseMenu
{
    public UILabel m_headerLabel;
    public UISprite m_headerSprite;
    public UIImageButton m_waterButton;
    public UIImageButton m_harvestButton;
    public UIImageButton m_plantButton;
    public UIImageButton m_soilButton;
    public UISprite m_progressSprite;
    public UISprite m_soilProgressSprite;
    public UISprite m_nitrogenProgressSprite;
    public UISprite m_soilBackground;
    public UISprite m_waterGaugePin;
    public UISprite m_waterGaugeBackground;
    public UISprite[] m_fullStars;
    public GameObject m_qualityStars;

    /// <summary>
    /// Copied from the stage in Show. When false, the nutrient and nitrogen queries are skipped and
    /// their fills stay hidden.
    /// </summary>
    private bool m_nutrientsEnabled;
    /// <summary>
    /// Last viewport position the menu was placed at, so LateUpdate moves the transform only when
    /// it changes.
    /// </summary>
    private Vector3 m_lateUpdateLastPosition = Vector3.zero;

    #region Base

    public override void Awake() // Unity function
    {
        base.Awake();
    }

    public override void OnDestroy() // Unity function
    {
        base.OnDestroy();
    }

    public void Update()
    {
        UpdateControls();
    }
    #endregion

    #region InGameBaseMenu

    public override bool Show(WorldObject worldObject)
    {
        // Callers are reponsible for setting the right worldObject
        m_currentWorldObject = worldObject;

        gameObject.SetActive(true);
        // refresh what buttons are active
        m_harvestButton.gameObject.SetActive(false);
        m_plantButton.gameObject.SetActive(false);
        m_soilButton.gameObject.SetActive(false);
        m_progressSprite.gameObject.SetActive(false);
        m_soilProgressSprite.gameObject.SetActive(false);
        m_nitrogenProgressSprite.gameObject.SetActive(false);

        StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
        m_nutrientsEnabled = stageAsset.m_nutrientsEnabled;
        // Dims the soil background to a quarter opacity for stages without nutrients.
        if(m_nutrientsEnabled == false)
        {
            m_soilButton.gameObject.SetActive(false);
            m_soilBackground.alpha = 0.25f;
        }

        // Refreshes at once so the first frame shows this object's values.
        UpdateControls();
        return true;
    }

    public override void Hide()
    {
        base.Hide();
    }

    #endregion InGameBaseMenu

    #region Updates

    private void UpdateControls()
    {
        // Nothing to show until Show has supplied an object.
        if(m_currentWorldObject == null)
        {
            return;
        }

        // The growth fill is hidden at 1 or above and shown below it, e.g. 0.4 shows a 40% fill.
        // The activeSelf checks here and below avoid redundant SetActive calls each frame.
        float progress = m_currentWorldObject.GetStageProgress();
        if(progress >= 1.0f)
        {
            if(m_progressSprite.gameObject.activeSelf)
            {
                m_progressSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            if(!m_progressSprite.gameObject.activeSelf)
            {
                m_progressSprite.gameObject.SetActive(true);
            }
        }
        if(m_progressSprite.gameObject.activeSelf)
        {
            m_progressSprite.fillAmount = progress;
        }

        bool isReadyToPlantCrop = false;
        bool isReadyToHarvestCrop = false;
        bool isSoilNutrientsRequired = false;
        bool isSoilNitrogenVisible = false;
        // Plant and harvest are only offered when growth is not underway, at or below 0 or at or
        // above 1; while growth is in progress both stay false.
        if(progress <= 0 || progress >= 1)
        {
            isReadyToPlantCrop = m_currentWorldObject.IsReadyToPlantCrop();
            isReadyToHarvestCrop =  m_currentWorldObject.IsReadyToHarvestCrop();
        }
        bool isWaterEnabled = m_currentWorldObject.IsWateringAvailable();
        // The soil panel's visibility depends on the object being a Crop with the Best nutrients
        // practice, regardless of m_nutrientsEnabled. The button and fills inside it still need
        // nutrients enabled.
        bool isNitrogenEnabled = (m_currentWorldObject.m_worldObjectType == WorldObject.WorldObjectType.Crop && m_currentWorldObject.SoilNutrientsPractice == Crop.SoilNutrientsPractice.Best);

        float soilNutrientProgress = 0f;
        float soilNitrogenProgress = 0f;

        if(m_nutrientsEnabled)
        {
            isSoilNutrientsRequired = m_currentWorldObject.IsSoilNutrientsRequired();
            soilNutrientProgress = m_currentWorldObject.GetSoilNutrientsProgress();
            isSoilNitrogenVisible = m_currentWorldObject.IsSoilNitrogenVisible();
            soilNitrogenProgress = m_currentWorldObject.GetSoilNitrogenProgress();
        }

        if(m_plantButton.gameObject.activeSelf != isReadyToPlantCrop)
        {
            m_plantButton.gameObject.SetActive(isReadyToPlantCrop);
        }
        if(m_harvestButton.gameObject.activeSelf != isReadyToHarvestCrop)
        {
            m_harvestButton.gameObject.SetActive(isReadyToHarvestCrop);
        }
        // The soil button and the soil fill both follow isSoilNutrientsRequired.
        if(m_soilButton.gameObject.activeSelf != isSoilNutrientsRequired)
        {
            m_soilButton.gameObject.SetActive(isSoilNutrientsRequired);
        }
        if(m_soilProgressSprite.gameObject.activeSelf != isSoilNutrientsRequired)
        {
            m_soilProgressSprite.gameObject.SetActive(isSoilNutrientsRequired);
        }
        if(m_nitrogenProgressSprite.gameObject.activeSelf != isSoilNitrogenVisible)
        {
            m_nitrogenProgressSprite.gameObject.SetActive(isSoilNitrogenVisible);
        }
        if(m_waterButton.transform.parent.gameObject.activeSelf != isWaterEnabled)
        {   // the whole thing including water pin
            m_waterButton.transform.parent.gameObject.SetActive(isWaterEnabled);
        }

        // Toggles the soil button's parent, so the whole soil panel hides when nitrogen is not
        // enabled.
        if(m_soilButton.transform.parent.gameObject.activeSelf != isNitrogenEnabled)
        {
            m_soilButton.transform.parent.gameObject.SetActive(isNitrogenEnabled);
        }
        if(m_soilProgressSprite.gameObject.activeSelf)
        {
            m_soilProgressSprite.fillAmount = soilNutrientProgress;
        }
        if(m_nitrogenProgressSprite.gameObject.activeSelf)
        {
            m_nitrogenProgressSprite.fillAmount = soilNitrogenProgress;
        }
        float waterGaugeValue = m_currentWorldObject.GetWaterGaugeValue();
        // Maps the gauge value to a pin rotation about the view axis: 0 gives 90 degrees, 0.5
        // gives 0, and 1 gives -90.
        float angle = 90.0f - (waterGaugeValue * 180.0f);
        m_waterGaugePin.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

        string currentHeader = m_currentWorldObject.GetHeaderString();
        // Text and colour are assigned only when they differ from what is shown.
        if(currentHeader != m_headerLabel.text)
        {
            m_headerLabel.text = currentHeader;
        }
        Color currentHeaderColor = m_currentWorldObject.GetHeaderColor();
        if(currentHeaderColor != m_headerSprite.color)
        {
            m_headerSprite.color = currentHeaderColor;
        }
    }

    public void LateUpdate()
    {
        if(gameObject.activeSelf && m_currentWorldObject != null)
        {
            // Move position to an offset from the worldposition dependent on objecttype
            Vector3 newPosition = m_currentWorldObject.transform.position;
            newPosition += m_currentWorldObject.m_menuWorldSpaceOffset;
            // The object's position plus its per-object offset is turned into viewport
            // coordinates, then into the UI camera's world space, e.g. viewport (0.5, 0.5) lands
            // at the UI camera's centre.
            Vector3 newScreenPosition = InGameWorld.Instance.m_worldCamera.GetCamera.WorldToViewportPoint(newPosition);
            // Skips repositioning when the viewport point is unchanged according to
            // Global.AreVectorsEqual.
            if(!Global.AreVectorsEqual(newScreenPosition, m_lateUpdateLastPosition))
            {
                m_lateUpdateLastPosition = newScreenPosition;
                newScreenPosition = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(newScreenPosition);
                // The depth is set to 5000 plus the object's world z, replacing the z returned by
                // ViewportToWorldPoint.
                newScreenPosition.z = 5000 + newPosition.z;
                transform.position = newScreenPosition;
            }
        }
    }

    #endregion Updates

    #region UIControls

    public void PlantCropClicked(GameObject go)
    {
        // During a tutorial with a focus node, only a click on that node passes; the same guard
        // opens every handler below.
        if(InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode)
        {
            return;
        }

        if(!InGameRoot.Instance.LockedToMiniGame)
        {
            m_currentWorldObject.SelectCropToPlant();
        }
    }

    public void HarvestCropClicked(GameObject go)
    {
        if(InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode)
        {
            return;
        }

        if(!InGameRoot.Instance.LockedToMiniGame)
        {
            m_currentWorldObject.HarvestCrop();
        }
    }

    public void WaterCropClicked(GameObject go)
    {
        if(InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode)
        {
            return;
        }

        // Watering availability is checked again at click time, since the button only reflects the
        // last refresh.
        if(!InGameRoot.Instance.LockedToMiniGame && m_currentWorldObject.IsWateringAvailable())
        {
            InGameRoot.Instance.m_cropMiniGameWater.Show(m_currentWorldObject);
        }
    }

    public void NutrientsClicked(GameObject go)
    {
        if(InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode)
        {
            return;
        }

        if(!InGameRoot.Instance.LockedToMiniGame)
        {
            // Clears the world selection before opening the nutrients mini-game. It passes None as
            // the practice and the crop info's second-application value.
            InGameWorld.Instance.SelectWorldObject(null);
            InGameRoot.Instance.m_cropMiniGameNutrients.Show(m_currentWorldObject, Crop.SoilNutrientsPractice.None, m_currentWorldObject.GetCropInfo(), m_currentWorldObject.GetCropInfo().m_secondNutrientsApplication, false);
        }
    }

    public UIImageButton PlantButton
    {
        get
        {
            return m_plantButton;
        }
    }

    public UIImageButton WaterButton
    {
        get
        {
            return m_waterButton;
        }
    }

    public UIImageButton HarvestButton
    {
        get
        {
            return m_harvestButton;
        }
    }

    /// <summary>
    /// Returns the soil button, the same control UpdateControls shows when soil nutrients are
    /// required.
    /// </summary>
    public UIImageButton NitrogenButton
    {
        get
        {
            return m_soilButton;
        }
    }

    #endregion UIControls
}
