/*
 * Base for objects placed in the farm world, such as plots, crops and investments. Each object
 * shows one stage at a time as an instantiated child prefab, and ChangeToStage swaps that child
 * and re-reads the Crop and Selectable found on it. Most gameplay calls pass through to that Crop
 * or to the WorldObjectResources component, and return neutral values when the component is
 * missing. The many virtual queries return fixed defaults for subclasses to replace. Each object
 * also keeps per-crop-type profit modifiers, created on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObject : Base
{
    public enum WorldObjectType
    {
        None,
        EmptyLandPlot,
        Crop,
        Investment,
        MarketSilo
    }

    public enum WarningLevel
    {
        None,
        Medium,
        High
    }

    public enum TileGroupType
    {
        Center,
        Top,
        Right,
        Bottom,
        Left,
        TopRight,
        BottomRight,
        BottomLeft,
        TopLeft
    }

    /// <summary>
    /// One named stage and the prefab instantiated for it.
    /// </summary>
    [System.Serializable]
    public class Stage
    {
        public string                               m_name;
        public GameObject                           m_prefab;
    }
    
    [System.Serializable]
    public class StageGroup
    {
        public Stage                                m_rootStage;
        public Stage[]                              m_nextStages;
    }

    public string                                   m_startingStage;
    public Vector3                                  m_menuWorldSpaceOffset = Vector3.zero;
    /// <summary>
    /// Defaults to 12 units on z. The zoom distance below defaults to 0.
    /// </summary>
    public Vector3                                  m_focusOnObjectWorldSpaceOffset = new Vector3(0.0f, 0.0f, 12.0f);
    public float                                    m_focusOnObjectZoomDistance = 0.0f;

    public WorldObject.WorldObjectType              m_worldObjectType = WorldObjectType.None;
    public WorldObject.TileGroupType                m_tileGroupType = TileGroupType.Center;

    /// <summary>
    /// These investment scales default to 1, which leaves the scaled values unchanged.
    /// </summary>
    public float                                    m_investmentWaterCropConsumptionScale = 1.0f;
    public float                                    m_investmentYieldsScale = 1.0f;
    public float                                    m_investmentProfitScale = 1.0f;
    public float                                    m_investmentCropSeedCostScale = 1.0f;

    [System.Serializable]
    public class PerCropTypeProfitModifier
    {
        public Crop.CropType                        m_cropType;
        public float                                m_profitScale;
    }

    /// <summary>
    /// Stage data and its live instance. Both are replaced together in ChangeToStage.
    /// </summary>
    private Stage                                   m_currentStage;
    private GameObject                              m_currentStageInstance;
    /// <summary>
    /// Read from this object in Awake, then from each new stage instance after every stage change.
    /// It is null whenever the instance has no Selectable.
    /// </summary>
    protected Selectable                            m_selectable;
    private Crop                                    m_crop;
    private WorldObjectGroup                        m_worldObjectGroup;

    protected WorldObjectResources                  m_worldObjectResources;

    protected bool                                  m_showingCrops = true;
    protected WorldObject.WarningLevel              m_warningLevel;
    protected bool                                  m_isWarningNutrients = true;

    private float                                   m_costToRefund = 0.0f;

    /// <summary>
    /// Looked up by crop type in GetPerCropTypeProfitModifier. Entries are added only by that
    /// method.
    /// </summary>
    private List<PerCropTypeProfitModifier>         m_perCropTypeProfitModifiers = new List<PerCropTypeProfitModifier>();

    public override void Awake()
    {
        base.Awake();

        // The group is found among the parents. Resources and Selectable come from this object's
        // own components.
        m_worldObjectGroup = Global.FindInParents<WorldObjectGroup>(gameObject);
        m_worldObjectResources = gameObject.GetComponent<WorldObjectResources>();
        m_selectable = gameObject.GetComponent<Selectable>();

        // Only a set starting stage is instantiated. Otherwise the object has no stage child until
        // ChangeToStage is called.
        if (m_startingStage != string.Empty)
        {
            ChangeToStage(m_startingStage);
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnDestroy()
    {
    }

    /// <summary>
    /// Also reached by the "Reset" message broadcast in ChangeToStage. It clears the cached
    /// Selectable and Crop, which ChangeToStage then reads again from the new instance.
    /// </summary>
    public override void Reset()
    {
        m_warningLevel = WarningLevel.None;

        m_selectable = null;
        m_crop = null;
    }
    
    public void ChangeToStage(string nextStageName)
    {
        // The manager resolves the name against the current stage. If nothing matches and a stage
        // exists, it retries with no current stage.
        Stage nextStage = WorldObjectManager.Instance.GetNextStage(m_currentStage, nextStageName);

        if (nextStage == null && m_currentStage != null)
        {
            nextStage = WorldObjectManager.Instance.GetNextStage(null, nextStageName);
        }

        // An unknown name leaves the current stage and its instance untouched.
        if (nextStage == null)
        {
            return;
        }

        if (m_currentStageInstance != null && m_currentStage != null)
        {
            // The old instance is destroyed only when both stage and instance exist.
            NGUITools.Destroy(m_currentStageInstance);
            m_currentStageInstance = null;
        }

        m_currentStage = nextStage;
        m_currentStageInstance = NGUITools.AddChild(gameObject, nextStage.m_prefab);
        NGUITools.SetActive(m_currentStageInstance, true);

        // Sends "Reset" to every active object in the hierarchy, including this one and the new
        // instance. Receivers are optional, so objects without a Reset method are skipped.
        Transform[] transforms = transform.GetComponentsInChildren<Transform>();
        for (int i = 0, imax = transforms.Length; i < imax; ++i) 
        {
            Transform t = transforms[i];
            t.gameObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }
        
        // Must run after the Reset broadcast, because this object's own Reset clears both fields.
        // Only the instance's root object is searched, not its children.
        m_selectable = m_currentStageInstance.GetComponent<Selectable>();
        m_crop = m_currentStageInstance.GetComponent<Crop>();
    }

    /// <summary>
    /// Returns a new list holding copies of the crop's action references. It is empty when there is
    /// no crop.
    /// </summary>
    public virtual List<WorldObjectAction.ActionInfo> GetGroupFinishedActions()
    {
        List<WorldObjectAction.ActionInfo> actions = new List<WorldObjectAction.ActionInfo>();

        if (m_crop != null)
        {
            foreach (WorldObjectAction.ActionInfo action in m_crop.GetGroupFinishedActions())
            {
                actions.Add(action);
            }
        }
        return actions;
    }

    public virtual void HarvestCrop()
    {
        if (m_crop != null)
        {
            m_crop.Harvest();
        }
    }

    /// <summary>
    /// Resource calls go to WorldObjectResources when present. Without it, changes are ignored and
    /// reads return 0.
    /// </summary>
    public virtual void ModifyResource(WorldObjectResources.ResourceType resourceType, float amount)
    {
        if (m_worldObjectResources != null)
        {
            m_worldObjectResources.Modify(resourceType, amount);
        }
    }

    public virtual void SetResource(WorldObjectResources.ResourceType resourceType, float value)
    {
        if (m_worldObjectResources != null)
        {
            m_worldObjectResources.SetValue(resourceType, value);
        }
    }

    public virtual float GetResource(WorldObjectResources.ResourceType resourceType)
    {
        if (m_worldObjectResources != null)
        {
            return m_worldObjectResources.GetValue(resourceType);
        }
        return 0.0f;
    }

    public virtual void SelectCropToPlant()
    {
        // Opens the crop selection window as modal, passing this object and a state saying no
        // replenishment is needed.
        InGameCropSelectWindow cropSelectWindow = InGameRoot.Instance.m_cropSelectWindow;
        cropSelectWindow.ShowWindow(true, this, InGameCropSelectWindow.ReplenishmentState.NotNeeded);
    }

    public virtual void ShowFourRArrows(bool value)
    {
    }

    public Stage CurrentStage { get { return m_currentStage; } }

    /// <summary>
    /// MiniGameBoundsSize, SelectionSize and SelectionOffset come from the current stage's
    /// Selectable. Each is zero when the stage has none.
    /// </summary>
    public Vector2 MiniGameBoundsSize
    {
        get
        {
            if (m_selectable != null)
            {
                return m_selectable.m_miniGameBoundsSize;
            }
            return Vector2.zero;
        }
    }

    public Vector2 SelectionSize
    {
        get
        {
            if (m_selectable != null)
            {
                return m_selectable.m_selectionSize;
            }
            return Vector2.zero;
        }
    }

    public Vector3 SelectionOffset
    {
        get
        {
            if (m_selectable != null)
            {
                return m_selectable.m_selectionOffset;
            }
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Damage comes from the parent group, or is 0 for an ungrouped object.
    /// </summary>
    public float EventDamage
    {
        get
        {
            if (m_worldObjectGroup != null)
            {
                return m_worldObjectGroup.m_eventDamage;
            }
            return 0.0f;
        }
    }

    public WorldObjectGroup WorldObjectGroup { get { return m_worldObjectGroup; } }
    
    public Crop Crop { get { return m_crop; } }

    /// <summary>
    /// These virtual queries return fixed defaults: one object per group, no planting, harvest or
    /// watering, all crops allowed, and 0 progress.
    /// </summary>
    public virtual int GetNumberOfObjectInGroup()
    {
        return 1;
    }

    public virtual bool IsReadyToPlantCrop()
    {
        return false;
    }

    public virtual bool IsReadyToHarvestCrop()
    {
        return false;
    }

    public virtual bool IsWateringAvailable()
    {
        return false;
    }
    
    public virtual bool IsGrowingCrop()
    {
        return false;
    }

    public virtual bool IsSoilNutrientsRequired()
    {
        return false;
    }

    public virtual bool IsSoilNitrogenVisible()
    {
        return false;
    }

    public virtual bool IsCropAvailableAtThisLocation(Crop.CropType cropType)
    {
        return true;
    }
    
    public virtual float GetSoilNutrientsProgress()
    {
        return 0.0f;
    }
    
    public virtual float GetSoilNitrogenProgress()
    {
        return 0.0f;
    }
    
    public virtual void SetNutrientsWastedTime(float nutrientApplication)
    {
    }
    
    public virtual void SetNutrientsReplaced()
    {
    }

    public virtual void PlantCrop(Crop.CropInfo cropInfo, Crop.SoilNutrientsPractice soilNutrientsPractice, float costToRefundPerObject)
    {
    }
    
    public virtual void SetCropInfo(Crop.CropInfo cropInfo)
    {
        if (m_crop != null)
        {
            m_crop.SetCropInfo(cropInfo);
        }        
    }
    
    public virtual void TurnGoodGrowingCropsBad(int numToTurn, bool growingOverride = false)
    {
        if (m_crop != null)
        {
            m_crop.TurnGoodGrowingCropsBad(numToTurn, growingOverride);
        }
    }
    
    public virtual void SetLargeStatusIconEnabled(bool value)
    {
    }
    
    public virtual Crop.CropInfo GetCropInfo()
    {
        return null;
    }
    
    public virtual float GetStageProgress()
    {
        return 0.0f;
    }
           
    /// <summary>
    /// The default water gauge value is 0.5.
    /// </summary>
    public virtual float GetWaterGaugeValue()
    {
        return 0.5f;
    }

    public virtual float GetStageTotalTime()
    {
        if (m_crop != null)
        {
            return m_crop.GetStageTotalTime();
        }
        return 0.0f;
    }
    
    public virtual string GetHeaderString()
    {
        return string.Empty;
    }
    
    public virtual Color GetHeaderColor()
    {
        return Color.white;
    }

    public virtual WarningLevel GetWarningLevel()
    {
        return WarningLevel.None;
    }
    
    public virtual WarningLevel GetWaterWarningLevel()
    {
        return WarningLevel.None;
    }

    public virtual WarningLevel GetNutrientsWarningLevel()
    {
        return WarningLevel.None;
    }

    /// <summary>
    /// The crop is told only on an actual change, because a repeated value returns early.
    /// </summary>
    public virtual void ShowCrops(bool value)
    {
        if (m_showingCrops == value)
        {
            return;
        }
        
        m_showingCrops = value;
        
        if (m_crop != null)
        {
            m_crop.ShowCrops(value);
        }
    }
    
    public virtual WorldObject GetNearestChildObjectTo(Vector3 position)
    {
        return null;
    }
    
    public virtual Crop.SoilNutrientsPractice SoilNutrientsPractice
    {
        get { return global::Crop.SoilNutrientsPractice.None; }
    }

    public virtual void RefundMoneySpent()
    {
        if (m_crop != null)
        {
            m_crop.RefundMoneySpent();
        }
    }

    public virtual void TouchPressed()
    {
    }

    /// <summary>
    /// Builds the sprite name from the base name plus a suffix for m_tileGroupType, and resets the
    /// sprite's local scale to 1. For example, base name "soil" with TopRight becomes
    /// "soil_top_right".
    /// </summary>
    public void OrientDirtSprite(UISprite sprite, string spriteName)
    {
        string orientation = string.Empty;

        switch(m_tileGroupType)
        {
            case TileGroupType.Center:
                orientation = "_center";
                break;
            case TileGroupType.Top:
                orientation = "_top";
                break;
            case TileGroupType.Right:
                orientation = "_right";
                break;
            case TileGroupType.Bottom:
                orientation = "_bottom";
                break;
            case TileGroupType.Left:
                orientation = "_left";
                break;
            case TileGroupType.TopRight:
                orientation = "_top_right";
                break;
            case TileGroupType.BottomRight:
                orientation = "_bottom_right";
                break;
            case TileGroupType.BottomLeft:
                orientation = "_bottom_left";
                break;
            case TileGroupType.TopLeft:
                orientation = "_top_left";
                break;
        }

        sprite.spriteName = spriteName + orientation;
        sprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    public bool IsShowingCrops { get { return m_showingCrops; } }
    public bool IsWarningNutrients { get { return m_isWarningNutrients; } set { m_isWarningNutrients = value; } }

    public float CostToRefund { get { return m_costToRefund; } set { m_costToRefund = value; } }

    /// <summary>
    /// Linear search that returns the first entry matching the crop type. With create true, a
    /// missing type gets a new entry with scale 1, appended and returned. With create false it
    /// returns null. The returned object is the stored entry, so changes to m_profitScale persist.
    /// </summary>
    public PerCropTypeProfitModifier GetPerCropTypeProfitModifier(Crop.CropType cropType, bool create)
    {
        PerCropTypeProfitModifier modifier = null;

        foreach (PerCropTypeProfitModifier perCrop in m_perCropTypeProfitModifiers)
        {
            if (perCrop.m_cropType == cropType)
            {
                modifier = perCrop;
                break;
            }
        }

        if (modifier != null)
        {
            return modifier;
        }

        if (create)
        {
            PerCropTypeProfitModifier newModifier = new PerCropTypeProfitModifier();
            newModifier.m_cropType = cropType;
            newModifier.m_profitScale = 1.0f;
            m_perCropTypeProfitModifiers.Add(newModifier);
            return newModifier;
        }

        return null;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        // Draws a red flat outline of the selection area, mapping size x to x and size y to z.
        Vector2 selectionSize = SelectionSize;

        // Crop and None objects always draw a fixed 5 by 5 outline.
        if (m_worldObjectType == WorldObjectType.Crop || m_worldObjectType == WorldObjectType.None)
        {
            selectionSize = new Vector2(5.0f, 5.0f);
        }
        
        Gizmos.DrawWireCube(transform.position, new Vector3(selectionSize.x, 0.005f, selectionSize.y));
    }

    public void OnDrawGizmosSelected()
    {
        // When selected the outline is yellow and 0.015 tall instead of 0.005.
        Gizmos.color = new Color(1, 1, 0, 0.5f);
        Vector2 selectionSize = SelectionSize;
        
        if (m_worldObjectType == WorldObjectType.Crop || m_worldObjectType == WorldObjectType.None)
        {
            selectionSize = new Vector2(5.0f, 5.0f);
        }

        Gizmos.DrawWireCube(transform.position, new Vector3(selectionSize.x, 0.015f, selectionSize.y));
    }

    public override void Serialize()
    {
        base.Serialize();
    }

    public override void Deserialize()
    {
        base.Deserialize();
    }
}
