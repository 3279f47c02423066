/*
 * Draws a barrel chart where each active resource type is a coloured stave whose height shows that
 * resource as a 0..1 fraction of its maximum, with a sustainability bar and score set by the
 * lowest stave. Awake caches the default stave heights and icon positions of four layouts, then
 * picks the layout whose slot count matches the staves enabled for the current location and stage.
 * SetBarrelConfigurationFromActiveStavesList does the same from an explicit list of resource
 * types. SetFromWorldResources turns each active resource into a 0..1 target, and UpdateBarrel,
 * run every frame by Update, eases the shown values toward those targets and resizes sprites,
 * moves icons, labels and the sustainability bar, and places the particle emitter. m_activeStaves
 * links configuration to animation, so a configure call must come before values are set or shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResultsBarrelDiagram2D : Base
{
    /// <summary>
    /// One barrel layout. m_staveSprite, m_iconSprite and the two hidden default arrays are
    /// parallel, indexed by slot, and must hold at least as many entries as the staves placed in
    /// the layout; m_staveLabel may be shorter, and slots past its end get no label.
    /// </summary>
    [System.Serializable]
    public class BarrelConfiguration
    {
        public GameObject m_root;
        public UISprite[] m_staveSprite;
        public UISprite[] m_iconSprite;
        public UILabel[] m_staveLabel;

        public UISprite m_backgroundSprite;
        public GameObject m_sustainabilityBar;

        /// <summary>
        /// Filled by InitializeBarrelConfiguration from the sprites' sizes before any animation
        /// resizes them, so a stave can always be rebuilt as default plus bar height.
        /// </summary>
        [HideInInspector]
        public float[] m_defaultStaveHeight;
        [HideInInspector]
        public Vector3[] m_defaultIconPosition;
        [HideInInspector]
        public float m_defaultBackgroundHeight;
    }

    /// <summary>
    /// Static description of one resource stave. The three per-location stage fields share one
    /// rule: 0 means the stave is never shown at that location, and any other value n means it is
    /// shown once the stage passed to SetBarrelConfiguration is at least n.
    /// </summary>
    public class StaveInfo
    {
        public WorldResources.ResourceType m_resourceType;
        public Color m_color = Color.white;
        public int m_enabledKenyaOnStage;
        public int m_enabledCanadaOnStage;
        public int m_enabledIndiaOnStage;
        public string m_iconSpriteName;
        public string m_label;
    }

    /// <summary>
    /// Runtime state of one placed stave: the slot's sprites and label plus the animation values
    /// that UpdateBarrel advances each frame.
    /// </summary>
    public class BarrelStave
    {
        public StaveInfo m_staveInfo;
        public UISprite m_staveSprite;
        public UISprite m_iconSprite;
        public UILabel m_label;

        /// <summary>
        /// Normalised 0..1 value from GetNormalizedResourceValueForBarrel; m_desiredDiagramValue is
        /// set equal to it and is the target that m_diagramValue eases toward.
        /// </summary>
        public float m_resourceValue;
        public float m_diagramValue;
        public float m_desiredDiagramValue;
        /// <summary>
        /// Velocity carried between frames by Mathf.SmoothDamp; it must persist per stave for the
        /// easing to stay smooth.
        /// </summary>
        public float m_diagramValueVelocity;
        /// <summary>
        /// Last height, in barrel units rather than 0..1, written to the sprite; UpdateBarrel
        /// compares against it to skip unchanged staves and to detect shrinking ones.
        /// </summary>
        public float m_diagramRenderValue;

        /// <summary>
        /// Slot defaults copied from the layout's cached values, plus the label position read at
        /// configure time; the animated bar height is added on top of these.
        /// </summary>
        public float m_defaultHeight;
        public Vector3 m_defaultIconPosition = Vector3.zero;
        public Vector3 m_defaultLabelPosition = Vector3.zero;
    }

    /// <summary>
    /// Appended to every icon sprite name when a stave is placed, letting one table of names select
    /// an alternate sprite set.
    /// </summary>
    public string m_spriteNamePostfix = string.Empty;

    /// <summary>
    /// Shared by every instance and read in order; stave slots are filled in this order, so it
    /// fixes the left-to-right order of staves in every layout. Taxes has 0 for all three
    /// locations, so SetBarrelConfiguration never activates it.
    /// </summary>
    public static StaveInfo[] m_staveInfo =
    {
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Economic_Profit,
            m_color = new Color32(46, 180, 87, 255),
            m_iconSpriteName = "barrel_icon_profit",
            m_label =  "Profit",
            m_enabledKenyaOnStage = 1,
            m_enabledIndiaOnStage = 1,
            m_enabledCanadaOnStage = 1
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Economic_Taxes,
            m_color = new Color32(214, 0, 155, 255),
            m_iconSpriteName = "barrel_icon_taxes",
            m_label =  "Taxes",
            m_enabledKenyaOnStage = 0,
            m_enabledIndiaOnStage = 0,
            m_enabledCanadaOnStage = 0
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Economic_Jobs,
            m_color = new Color32(71, 188, 66, 255),
            m_iconSpriteName = "barrel_icon_jobs",
            m_label =  "Jobs",
            m_enabledKenyaOnStage = 2,
            m_enabledIndiaOnStage = 1,
            m_enabledCanadaOnStage = 1
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Economic_MarketAccess,
            m_color = new Color32(129, 207, 17, 255),
            m_iconSpriteName = "barrel_icon_market_access",
            m_label = "Market\nAccess",
            m_enabledKenyaOnStage = 4,
            m_enabledIndiaOnStage = 3,
            m_enabledCanadaOnStage = 3
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Social_FoodProduction,
            m_color = new Color32(239, 118, 34, 255),
            m_iconSpriteName = "barrel_icon_food_production",
            m_label = "Food\nProduction",
            m_enabledKenyaOnStage = 1,
            m_enabledIndiaOnStage = 1,
            m_enabledCanadaOnStage = 1
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Social_Healthcare,
            m_color = new Color32(240, 135, 43, 255),
            m_iconSpriteName = "barrel_icon_healthcare",
            m_label = "Healthcare",
            m_enabledKenyaOnStage = 3,
            m_enabledIndiaOnStage = 0,
            m_enabledCanadaOnStage = 2
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Social_Education,
            m_color = new Color32(243, 168, 60, 255),
            m_iconSpriteName = "barrel_icon_education",
            m_label = "Education",
            m_enabledKenyaOnStage = 4,
            m_enabledIndiaOnStage = 1,
            m_enabledCanadaOnStage = 1
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Social_Infrastructure,
            m_color = new Color32(238, 126, 53, 255),
            m_iconSpriteName = "barrel_icon_infrastructure",
            m_label = "Infrastructure",
            m_enabledKenyaOnStage = 0,
            m_enabledIndiaOnStage = 3,
            m_enabledCanadaOnStage = 0
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Environment_SoilHealth,
            m_color = new Color32(79, 158, 216, 255),
            m_iconSpriteName = "barrel_icon_soil_health",
            m_label = "Soil\nHealth",
            m_enabledKenyaOnStage = 2,
            m_enabledIndiaOnStage = 1,
            m_enabledCanadaOnStage = 1
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Environment_Habitats,
            m_color = new Color32(55, 148, 207, 255),
            m_iconSpriteName = "barrel_icon_habitats",
            m_label = "Habitats",
            m_enabledKenyaOnStage = 1,
            m_enabledIndiaOnStage = 2,
            m_enabledCanadaOnStage = 0
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Environment_WaterQuantity,
            m_color = new Color32(106, 170, 227, 255),
            m_iconSpriteName = "barrel_icon_water_quantity",
            m_label = "Water\nManagement",
            m_enabledKenyaOnStage = 3,
            m_enabledIndiaOnStage = 2,
            m_enabledCanadaOnStage = 2
        },
        new StaveInfo
        {
            m_resourceType = WorldResources.ResourceType.Environment_EnergyEfficiency,
            m_color = new Color32(45, 139, 197, 255),
            m_iconSpriteName = "barrel_icon_energy_efficency",
            m_label = "Energy\nEfficiency",
            m_enabledKenyaOnStage = 0,
            m_enabledIndiaOnStage = 0,
            m_enabledCanadaOnStage = 3
        }
    };

    /// <summary>
    /// Height in barrel units of a stave at value 1; a value of 0.4 draws 40 units above the
    /// stave's default height.
    /// </summary>
    public float m_barrelHeight = 100f;

    public BarrelConfiguration m_3StaveBarrel;
    public BarrelConfiguration m_5StaveBarrel;
    public BarrelConfiguration m_7StaveBarrel;
    public BarrelConfiguration m_9StaveBarrel;

    /// <summary>
    /// Vertical distance above a stave's animated top where the particle emitter is placed.
    /// </summary>
    public float m_staveSustainabilityBallsOffset = 30f;
    public ParticleSystem m_sustainabilityBallsParticleSystem;

    private StageAsset m_stageAsset;

    /// <summary>
    /// Staves placed by the last configure call, keyed by resource type; cleared and rebuilt on
    /// each configure call and enumerated by every update and query method.
    /// </summary>
    private Dictionary<WorldResources.ResourceType, BarrelStave> m_activeStaves = new Dictionary<WorldResources.ResourceType, BarrelStave>();

    private GameObject m_sustainabilityBar;
    private UILabel m_sustainabilityLabel;
    private UISprite m_backgroundSprite;
    private float m_defaultBackgroundHeight;

    /// <summary>
    /// Starts at -1, which no height computed from 0..1 stave values can equal, so the first
    /// UpdateBarrel positions the bar and background.
    /// </summary>
    private float m_sustainabilityBarRenderValue = -1f;

    /// <summary>
    /// Smoothing time that Update passes to UpdateBarrel; replaced on each call to the
    /// three-argument SetFromWorldResources.
    /// </summary>
    private float m_animationTime = 1f;

    /// <summary>
    /// When set, indexed by (int)ResourceType to give each resource's maximum, overriding the stage
    /// asset; it must be long enough for every active type's index.
    /// </summary>
    private float[] m_maxResourceValues;

    /// <summary>
    /// Score and progress are recomputed only when the lowest bar height changes and the
    /// sustainability label exists.
    /// </summary>
    private int m_sustainabilityScore;
    public int SustainabilityScore
    {
        get { return m_sustainabilityScore; }
    }

    private float m_sustainabilityProgress;
    public float SustainabilityProgress
    {
        get { return m_sustainabilityProgress; }
    }

    public float[] MaxResourceValues
    {
        get { return m_maxResourceValues; }
        set { m_maxResourceValues = value; }
    }

    /// <summary>
    /// Builds a new list on each read, so callers may change it; it can be passed back to
    /// SetBarrelConfigurationFromActiveStavesList to rebuild the same set of staves.
    /// </summary>
    public List<WorldResources.ResourceType> ActiveResourcesList
    {
        get
        {
            var activeResourceList = new List<WorldResources.ResourceType>();
            
            foreach (var staveEntry in m_activeStaves)
            {
                activeResourceList.Add(staveEntry.Value.m_staveInfo.m_resourceType);
            }
            
            return activeResourceList;
        }
    }

    /// <summary>
    /// Defaults must be cached for all four layouts before any configure call, because the
    /// configure methods read those arrays and UpdateBarrel later changes the sprite heights they
    /// came from.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        InitializeBarrelConfiguration(m_3StaveBarrel);
        InitializeBarrelConfiguration(m_5StaveBarrel);
        InitializeBarrelConfiguration(m_7StaveBarrel);
        InitializeBarrelConfiguration(m_9StaveBarrel);

        // The stage is passed one higher than RotundaStage, so stage index 0 activates staves
        // whose threshold is 1.
        SetBarrelConfiguration(Game.Instance.RotundaLocation, Game.Instance.RotundaStage + 1);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Stored stage asset is used by GetNormalizedResourceValueForBarrel only when
    /// MaxResourceValues is null.
    /// </summary>
    public void Setup(StageAsset stageAsset)
    {
        m_stageAsset = stageAsset;
    }

    /// <summary>
    /// Records each slot's current sprite height and icon position, and the background height; the
    /// stave and icon arrays must be the same length, or indexing the icon array throws.
    /// </summary>
    private void InitializeBarrelConfiguration(BarrelConfiguration barrelConfiguration)
    {
        barrelConfiguration.m_defaultStaveHeight = new float[barrelConfiguration.m_staveSprite.Length];
        barrelConfiguration.m_defaultIconPosition = new Vector3[barrelConfiguration.m_staveSprite.Length];
        
        for (int i = 0; i < barrelConfiguration.m_staveSprite.Length; ++i)
        {
            barrelConfiguration.m_defaultStaveHeight[i] = barrelConfiguration.m_staveSprite[i].height;
            barrelConfiguration.m_defaultIconPosition[i] = barrelConfiguration.m_iconSprite[i].transform.localPosition;
        }

        barrelConfiguration.m_defaultBackgroundHeight = barrelConfiguration.m_backgroundSprite.height;
    }

    /// <summary>
    /// Works in two passes over m_staveInfo: the first only counts enabled staves so the layout can
    /// be chosen, and the second fills that layout's slots in table order.
    /// </summary>
    public void SetBarrelConfiguration(Global.RotundaLocation currentLocation, int currentStage)
    {
        int i;

        // Horizontal extents of each group's placed staves, used to centre the group labels; they
        // start at the float extremes so the first stave of a group sets both.
        float economicMinX = float.MaxValue;
        float socialMinX = float.MaxValue;
        float environmentMinX = float.MaxValue;

        float economicLabelMaxX = float.MinValue;
        float socialLabelMaxX = float.MinValue;
        float environmentLabelMaxX = float.MinValue;

        int activeStavesCount = 0;
        
        for (i = 0; i < m_staveInfo.Length; ++i)
        {
            bool isActive = false;

            switch (currentLocation)
            {
                case Global.RotundaLocation.Canada:
                    // For Canada at stage 2, Healthcare (threshold 2) is active, Market Access (3)
                    // is not, and Taxes (0) is excluded by the non-zero test whatever the stage.
                    isActive = currentStage >= m_staveInfo[i].m_enabledCanadaOnStage && m_staveInfo[i].m_enabledCanadaOnStage != 0;
                    break;
                case Global.RotundaLocation.India:
                    isActive = currentStage >= m_staveInfo[i].m_enabledIndiaOnStage && m_staveInfo[i].m_enabledIndiaOnStage != 0;
                    break;
                case Global.RotundaLocation.Kenya:
                    isActive = currentStage >= m_staveInfo[i].m_enabledKenyaOnStage && m_staveInfo[i].m_enabledKenyaOnStage != 0;
                    break;
            }

            if (isActive)
            {
                ++activeStavesCount;
            }
        }

        BarrelConfiguration barrelConfiguration = null;

        // Count 3, 5 or 7 selects that layout and any other count falls to the nine-slot one.
        // Kenya gives 3, 5, 7 and 9 enabled staves at stages 1 to 4, and India and Canada give 5
        // at stage 1. The other three roots are switched off here, while the chosen root's active
        // state is left as it is.
        if (activeStavesCount == 3)
        {
            barrelConfiguration = m_3StaveBarrel;

            m_5StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else if (activeStavesCount == 5)
        {
            barrelConfiguration = m_5StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else if (activeStavesCount == 7)
        {
            barrelConfiguration = m_7StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_5StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else
        {
            barrelConfiguration = m_9StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_5StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
        }

        // Cleared before refilling so Add does not meet a key from the previous layout; each table
        // entry has its own type, so no key repeats within one pass.
        m_activeStaves.Clear();

        int staveCount = 0;
        // Repeats the same location and stage test as the counting pass, so the number of slots
        // filled matches the layout chosen above.
        for (i = 0; i < m_staveInfo.Length; ++i)
        {
            bool isActive = false;

            switch (currentLocation)
            {
                case Global.RotundaLocation.Canada:
                    isActive = currentStage >= m_staveInfo[i].m_enabledCanadaOnStage && m_staveInfo[i].m_enabledCanadaOnStage != 0;
                    break;
                case Global.RotundaLocation.India:
                    isActive = currentStage >= m_staveInfo[i].m_enabledIndiaOnStage && m_staveInfo[i].m_enabledIndiaOnStage != 0;
                    break;
                case Global.RotundaLocation.Kenya:
                    isActive = currentStage >= m_staveInfo[i].m_enabledKenyaOnStage && m_staveInfo[i].m_enabledKenyaOnStage != 0;
                    break;
            }

            if (isActive)
            {
                BarrelStave barrelStave = new BarrelStave();

                barrelStave.m_staveInfo = m_staveInfo[i];
                // staveCount is the next free slot and rises only for active staves, so the third
                // active stave in table order takes slot 2 whatever its table index.
                barrelStave.m_staveSprite = barrelConfiguration.m_staveSprite[staveCount];
                barrelStave.m_iconSprite = barrelConfiguration.m_iconSprite[staveCount];
                barrelStave.m_label = null;

                // Slots beyond the layout's label array keep a null label, and later steps check
                // for it.
                if (barrelConfiguration.m_staveLabel.Length > staveCount)
                {
                    barrelStave.m_label = barrelConfiguration.m_staveLabel[staveCount];
                }

                barrelStave.m_staveSprite.color = m_staveInfo[i].m_color;
                barrelStave.m_defaultHeight = barrelConfiguration.m_defaultStaveHeight[staveCount];
                barrelStave.m_defaultIconPosition = barrelConfiguration.m_defaultIconPosition[staveCount];

                if (barrelStave.m_label != null)
                {
                    // Taken from the label's current transform, whereas stave heights and icon
                    // positions come from the values cached in Awake.
                    barrelStave.m_defaultLabelPosition = barrelStave.m_label.transform.localPosition;
                    barrelStave.m_label.text = m_staveInfo[i].m_label;
                }

                barrelStave.m_iconSprite.spriteName = m_staveInfo[i].m_iconSpriteName + m_spriteNamePostfix;

                ++staveCount;

                m_activeStaves.Add(m_staveInfo[i].m_resourceType, barrelStave);

                switch (m_staveInfo[i].m_resourceType)
                {
                    case WorldResources.ResourceType.Economic_Profit:
                    case WorldResources.ResourceType.Economic_Taxes:
                    case WorldResources.ResourceType.Economic_Jobs:
                    case WorldResources.ResourceType.Economic_MarketAccess:

                        // Each stave spans x - width to x + width for grouping; the group's lowest
                        // min and highest max become the span its heading is centred over.
                        float minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        float maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < economicMinX)
                        {
                            economicMinX = minX;
                        }
                        if (maxX > economicLabelMaxX)
                        {
                            economicLabelMaxX = maxX;
                        }

                        break;

                    case WorldResources.ResourceType.Social_FoodProduction:
                    case WorldResources.ResourceType.Social_Healthcare:
                    case WorldResources.ResourceType.Social_Education:
                    case WorldResources.ResourceType.Social_Infrastructure:

                        minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < socialMinX)
                        {
                            socialMinX = minX;
                        }
                        if (maxX > socialLabelMaxX)
                        {
                            socialLabelMaxX = maxX;
                        }

                        break;

                    case WorldResources.ResourceType.Environment_SoilHealth:
                    case WorldResources.ResourceType.Environment_Habitats:
                    case WorldResources.ResourceType.Environment_WaterQuantity:
                    case WorldResources.ResourceType.Environment_EnergyEfficiency:

                        minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < environmentMinX)
                        {
                            environmentMinX = minX;
                        }

                        if (maxX > environmentLabelMaxX)
                        {
                            environmentLabelMaxX = maxX;
                        }

                        break;
                }
            }
        }

        // Only layouts with more than three staves have their group headings moved;
        // Transform.FindChild returns null for a missing child, so each heading is optional.
        if (activeStavesCount > 3)
        {
            Transform economicLabel = barrelConfiguration.m_root.transform.FindChild("EconomicLabel");
            Transform socialLabel = barrelConfiguration.m_root.transform.FindChild("SocialLabel");
            Transform environmentLabel = barrelConfiguration.m_root.transform.FindChild("EnvironmentLabel");
            
            Vector3 newLocalPostion;

            if (economicLabel != null)
            {
                newLocalPostion = economicLabel.transform.localPosition;
                // Midpoint of the group's span: staves at x = -100 and -40, both 20 wide, give min
                // -120 and max -20, so the heading moves to x = -70, keeping its y and z.
                newLocalPostion.x = economicMinX + ((economicLabelMaxX - economicMinX) / 2f);
                economicLabel.transform.localPosition = newLocalPostion;
            }

            if (socialLabel != null)
            {
                newLocalPostion = socialLabel.transform.localPosition;
                newLocalPostion.x = socialMinX + ((socialLabelMaxX - socialMinX) / 2f);
                socialLabel.transform.localPosition = newLocalPostion;
            }

            if (environmentLabel != null)
            {
                newLocalPostion = environmentLabel.transform.localPosition;
                newLocalPostion.x = environmentMinX + ((environmentLabelMaxX - environmentMinX) / 2f);
                environmentLabel.transform.localPosition = newLocalPostion;
            }
        }

        // The chosen layout's background, sustainability bar and its "SustainabilityVariable"
        // child label become the ones UpdateBarrel drives; that child must exist with a UILabel or
        // this line throws.
        m_backgroundSprite = barrelConfiguration.m_backgroundSprite;
        m_defaultBackgroundHeight = barrelConfiguration.m_defaultBackgroundHeight;

        m_sustainabilityBar = barrelConfiguration.m_sustainabilityBar;
        m_sustainabilityLabel = m_sustainabilityBar.transform.FindChild("SustainabilityVariable").GetComponent<UILabel>();
    }

    /// <summary>
    /// Same layout logic as SetBarrelConfiguration, but the set of staves comes from the list. The
    /// layout is chosen from the list's Count, so each type should appear once; stave order still
    /// follows m_staveInfo, not the list.
    /// </summary>
    public void SetBarrelConfigurationFromActiveStavesList(List<WorldResources.ResourceType> activeStaves)
    {
        int i;

        float economicMinX = float.MaxValue;
        float socialMinX = float.MaxValue;
        float environmentMinX = float.MaxValue;

        float economicLabelMaxX = float.MinValue;
        float socialLabelMaxX = float.MinValue;
        float environmentLabelMaxX = float.MinValue;

        int activeStavesCount = activeStaves.Count;

        BarrelConfiguration barrelConfiguration = null;

        if (activeStavesCount == 3)
        {
            barrelConfiguration = m_3StaveBarrel;

            m_5StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else if (activeStavesCount == 5)
        {
            barrelConfiguration = m_5StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else if (activeStavesCount == 7)
        {
            barrelConfiguration = m_7StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_5StaveBarrel.m_root.SetActive(false);
            m_9StaveBarrel.m_root.SetActive(false);
        }
        else
        {
            barrelConfiguration = m_9StaveBarrel;

            m_3StaveBarrel.m_root.SetActive(false);
            m_5StaveBarrel.m_root.SetActive(false);
            m_7StaveBarrel.m_root.SetActive(false);
        }

        // Unlike SetBarrelConfiguration, this also switches the chosen layout's root on.
        barrelConfiguration.m_root.gameObject.SetActive(true);

        m_activeStaves.Clear();

        int staveCount = 0;
        for (i = 0; i < m_staveInfo.Length; ++i)
        {
            // Contains is a linear search, but the list holds at most as many types as the table.
            bool isActive = activeStaves.Contains(m_staveInfo[i].m_resourceType);

            if (isActive)
            {
                BarrelStave barrelStave = new BarrelStave();

                barrelStave.m_staveInfo = m_staveInfo[i];
                barrelStave.m_staveSprite = barrelConfiguration.m_staveSprite[staveCount];
                barrelStave.m_iconSprite = barrelConfiguration.m_iconSprite[staveCount];
                barrelStave.m_label = null;

                if (barrelConfiguration.m_staveLabel.Length > staveCount)
                {
                    barrelStave.m_label = barrelConfiguration.m_staveLabel[staveCount];
                }

                barrelStave.m_staveSprite.color = m_staveInfo[i].m_color;
                barrelStave.m_defaultHeight = barrelConfiguration.m_defaultStaveHeight[staveCount];
                barrelStave.m_defaultIconPosition = barrelConfiguration.m_defaultIconPosition[staveCount];

                if (barrelStave.m_label != null)
                {
                    barrelStave.m_defaultLabelPosition = barrelStave.m_label.transform.localPosition;
                    barrelStave.m_label.text = m_staveInfo[i].m_label;
                }

                barrelStave.m_iconSprite.spriteName = m_staveInfo[i].m_iconSpriteName + m_spriteNamePostfix;

                ++staveCount;

                m_activeStaves.Add(m_staveInfo[i].m_resourceType, barrelStave);

                switch (m_staveInfo[i].m_resourceType)
                {
                    case WorldResources.ResourceType.Economic_Profit:
                    case WorldResources.ResourceType.Economic_Taxes:
                    case WorldResources.ResourceType.Economic_Jobs:
                    case WorldResources.ResourceType.Economic_MarketAccess:

                        float minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        float maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < economicMinX)
                        {
                            economicMinX = minX;
                        }
                        if (maxX > economicLabelMaxX)
                        {
                            economicLabelMaxX = maxX;
                        }

                        break;

                    case WorldResources.ResourceType.Social_FoodProduction:
                    case WorldResources.ResourceType.Social_Healthcare:
                    case WorldResources.ResourceType.Social_Education:
                    case WorldResources.ResourceType.Social_Infrastructure:

                        minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < socialMinX)
                        {
                            socialMinX = minX;
                        }
                        if (maxX > socialLabelMaxX)
                        {
                            socialLabelMaxX = maxX;
                        }

                        break;

                    case WorldResources.ResourceType.Environment_SoilHealth:
                    case WorldResources.ResourceType.Environment_Habitats:
                    case WorldResources.ResourceType.Environment_WaterQuantity:
                    case WorldResources.ResourceType.Environment_EnergyEfficiency:

                        minX = barrelStave.m_staveSprite.transform.localPosition.x - barrelStave.m_staveSprite.width;
                        maxX = barrelStave.m_staveSprite.transform.localPosition.x + barrelStave.m_staveSprite.width;

                        if (minX < environmentMinX)
                        {
                            environmentMinX = minX;
                        }

                        if (maxX > environmentLabelMaxX)
                        {
                            environmentLabelMaxX = maxX;
                        }

                        break;
                }
            }
        }

        if (activeStavesCount > 3)
        {
            Transform economicLabel = barrelConfiguration.m_root.transform.FindChild("EconomicLabel");
            Transform socialLabel = barrelConfiguration.m_root.transform.FindChild("SocialLabel");
            Transform environmentLabel = barrelConfiguration.m_root.transform.FindChild("EnvironmentLabel");

            Vector3 newLocalPostion;

            if (economicLabel != null)
            {
                newLocalPostion = economicLabel.transform.localPosition;
                newLocalPostion.x = economicMinX + ((economicLabelMaxX - economicMinX) / 2f);
                economicLabel.transform.localPosition = newLocalPostion;
            }

            if (socialLabel != null)
            {
                newLocalPostion = socialLabel.transform.localPosition;
                newLocalPostion.x = socialMinX + ((socialLabelMaxX - socialMinX) / 2f);
                socialLabel.transform.localPosition = newLocalPostion;
            }

            if (environmentLabel != null)
            {
                newLocalPostion = environmentLabel.transform.localPosition;
                newLocalPostion.x = environmentMinX + ((environmentLabelMaxX - environmentMinX) / 2f);
                environmentLabel.transform.localPosition = newLocalPostion;
            }
        }

        m_backgroundSprite = barrelConfiguration.m_backgroundSprite;
        m_defaultBackgroundHeight = barrelConfiguration.m_defaultBackgroundHeight;

        m_sustainabilityBar = barrelConfiguration.m_sustainabilityBar;
        m_sustainabilityLabel = m_sustainabilityBar.transform.FindChild("SustainabilityVariable").GetComponent<UILabel>();
    }

    /// <summary>
    /// Runs each frame with the stored smoothing time, so values set with snap false ease in over
    /// m_animationTime seconds.
    /// </summary>
    public void Update()
    {
        // Using internal m_animationTime
        UpdateBarrel(m_animationTime);
    }

    /// <summary>
    /// Eases each stave toward its target and redraws it, then places the sustainability bar at the
    /// lowest eased value and decides whether particles show. An animTime of 0, as used for
    /// snapping, makes SmoothDamp take its smallest smoothing time, so staves jump to or very near
    /// their targets at once.
    /// </summary>
    public void UpdateBarrel(float animTime)
    {
        BarrelStave lowestStave = null;
        BarrelStave lowestStaveForParticles = null;

        float minValue = 0f;

        // With no staves the minimum stays 0, so the bar sits at the bottom; otherwise 999999 lets
        // the first stave set the minimum.
        if (m_activeStaves.Count > 0)
        {
            minValue = 999999f;
        }

        float lowestBarHeight;

        float lowestStaveForParticlesValue = 999999f;

        foreach (var staveEntry in m_activeStaves)
        {
            BarrelStave barrelStave = staveEntry.Value;
            
            // The max speed of 10000 is far above any 0..1 change rate, so in practice only
            // animTime limits the easing.
            barrelStave.m_diagramValue = Mathf.SmoothDamp(barrelStave.m_diagramValue, barrelStave.m_desiredDiagramValue, ref barrelStave.m_diagramValueVelocity, animTime, 10000, Time.deltaTime);
            
            float barHeight = m_barrelHeight * barrelStave.m_diagramValue;

            // Strict comparison keeps the first stave met when two share the lowest value.
            if (barrelStave.m_diagramValue < minValue)
            {
                minValue = barrelStave.m_diagramValue;
                lowestStave = barrelStave;
            }

            float diff = barHeight - barrelStave.m_diagramRenderValue;
            float diffAbs = Mathf.Abs(diff);
            
            // Changes of 0.001 units or less skip all sprite and transform writes for this stave.
            if (diffAbs > 0.001f)
            {
                // A growing or unchanged stave is never a particle candidate; only one shrinking
                // by more than 0.05 units is, and among those the one with the lowest value wins.
                // With m_barrelHeight 100, a stave eased to 0.4 (40 units) after drawing 45 units
                // shrinks by 5 and qualifies.
                if (barHeight >= barrelStave.m_diagramRenderValue)
                {

                }
                else if (diffAbs > 0.05f)
                {
                    if (barrelStave.m_diagramValue < lowestStaveForParticlesValue)
                    {
                        lowestStaveForParticlesValue = barrelStave.m_diagramValue;
                        lowestStaveForParticles = barrelStave;
                    }
                }

                barrelStave.m_diagramRenderValue = barHeight;

                // Sprite height is the slot default plus the bar height, truncated to whole units:
                // default 30 with a bar of 42.7 gives 72.
                float heightToUse = barrelStave.m_defaultHeight + Mathf.Max(barHeight, .0001f);
                barrelStave.m_staveSprite.height = (int)heightToUse;

                // Icon and label ride on the top of the stave by adding the same bar height to
                // their default positions.
                barrelStave.m_iconSprite.transform.localPosition = barrelStave.m_defaultIconPosition + new Vector3(0, barHeight, 0);

                if (barrelStave.m_label != null)
                {
                    barrelStave.m_label.transform.localPosition = barrelStave.m_defaultLabelPosition + new Vector3(0, barHeight, 0);
                }
            }
        }

        lowestBarHeight = m_barrelHeight * minValue;

        // Exact comparison, so the bar, background and score are rewritten only on frames where
        // the lowest height changes at all.
        if (lowestBarHeight != m_sustainabilityBarRenderValue)
        {
            m_sustainabilityBarRenderValue = lowestBarHeight;

            // The bar's x and z are set to 0, so it is placed only by height.
            m_sustainabilityBar.transform.localPosition = new Vector3(0, lowestBarHeight, 0);

            // Background grows with the lowest stave, using the same default-plus-height rule and
            // truncation as the staves.
            float heightToUse = m_defaultBackgroundHeight + Mathf.Max(lowestBarHeight, .0001f);
            m_backgroundSprite.height = (int)heightToUse;

            // Calculate sustainability score
            if (m_sustainabilityLabel != null)
            {
                // Progress equals the lowest eased value clamped to 0..1; the score rounds it to a
                // percentage and multiplies by 10, so 0.437 gives 44 and then 440, in steps of 10
                // from 0 to 1000.
                m_sustainabilityProgress = Mathf.Clamp01(lowestBarHeight / m_barrelHeight);
                m_sustainabilityScore = ((int)Mathf.Round(m_sustainabilityProgress * 100f)) * 10;
                m_sustainabilityLabel.text = m_sustainabilityScore.ToString();
            }
        }

        // Update ball particles
        if (m_sustainabilityBallsParticleSystem != null)
        {
            // Emission is on only when the stave shrinking fastest enough to qualify is also the
            // lowest stave overall, so particles mark the limiting stave while it falls.
            if (lowestStaveForParticles != null && lowestStaveForParticles == lowestStave)
            {
                var staveSpriteTransform = lowestStaveForParticles.m_staveSprite.transform;
                // The stave's own position plus its parent's local position gives a position one
                // level up; the y adds the stave's bar height and the offset, so value 0.3 with
                // height 100 and offset 30 raises it by 60.
                m_sustainabilityBallsParticleSystem.transform.localPosition = staveSpriteTransform.localPosition + staveSpriteTransform.parent.transform.localPosition + new Vector3(0, (m_barrelHeight * lowestStaveForParticles.m_diagramValue) + m_staveSustainabilityBallsOffset, 0);

                m_sustainabilityBallsParticleSystem.EnableEmission(true);
            }
            else
            {
                m_sustainabilityBallsParticleSystem.EnableEmission(false);
            }
        }
    }

    /// <summary>
    /// Only targets change here; the shown values move on later UpdateBarrel calls unless snap is
    /// true, which applies them at once. The stored animationTime also sets how fast Update eases
    /// later frames.
    /// </summary>
    public void SetFromWorldResources(WorldResources worldResources, bool snap, float animationTime)
    {
        m_animationTime = animationTime;

        foreach (var staveEntry in m_activeStaves)
        {
            BarrelStave barrelStave = staveEntry.Value;

            // No offset is applied when filling the barrel; the offset parameter lets callers
            // preview a shifted value through the same normalisation.
            barrelStave.m_resourceValue = GetNormalizedResourceValueForBarrel(worldResources, barrelStave.m_staveInfo.m_resourceType, 0f);
            barrelStave.m_desiredDiagramValue = barrelStave.m_resourceValue;
        }

        if (snap)
        {
            UpdateBarrel(0f);
        }
    }

    // In game: the running stage's maxima, eased over the last animation time.
    public void SetFromWorldResources(WorldResources worldResources)
    {
        // Takes the running stage's asset, used for maxima only while MaxResourceValues is null.
        m_stageAsset = InGameRoot.Instance.m_stageAsset;
        SetFromWorldResources(worldResources, false, m_animationTime);
    }

    /// <summary>
    /// Divides the resource value plus offset by its maximum and clamps to 0..1: value 25 with
    /// maximum 50 gives 0.5, value 80 gives 1, and any negative result gives 0. The initial 100 is
    /// always replaced by one of the two sources below.
    /// </summary>
    public float GetNormalizedResourceValueForBarrel(WorldResources worldResources, WorldResources.ResourceType resourceType, float resourceOffset)
    {
        float maxResourceValue = 100f;

        if (m_maxResourceValues != null)
        {
            maxResourceValue = m_maxResourceValues[(int)resourceType];
        }
        else
        {
            maxResourceValue = StageAsset.GetMaxResourceValueForBarrel(m_stageAsset, resourceType);
        }

        float resourceValue = worldResources.GetValue(resourceType) + resourceOffset;

        return Mathf.Clamp01(resourceValue / maxResourceValue);
    }

    /// <summary>
    /// Reflects only the last configure call, not the table's stage thresholds.
    /// </summary>
    public bool IsStaveActive(WorldResources.ResourceType resourceType)
    {
        return m_activeStaves.ContainsKey(resourceType);
    }

    /// <summary>
    /// Looks up the static table, so it answers for resource types that are not active too; an
    /// absent type yields white and an empty name, and the name returned has no postfix added.
    /// </summary>
    public void GetStaveColorAndIconSpriteName(WorldResources.ResourceType resourceType, out string iconSpriteName, out Color staveColor)
    {
        staveColor = Color.white;
        iconSpriteName = string.Empty;

        foreach (StaveInfo staveInfo in m_staveInfo)
        {
            if (staveInfo.m_resourceType == resourceType)
            {
                staveColor = staveInfo.m_color;
                iconSpriteName = staveInfo.m_iconSpriteName;
                break;
            }
        }
    }

    /// <summary>
    /// Compares target values, not eased ones, so it gives the stave that will end lowest even
    /// mid-animation; null with no active staves, and the first met on ties.
    /// </summary>
    public BarrelStave GetFirstLowestBarrelStave()
    {
        BarrelStave lowestStave = null;
        float minValue = 999999f;

        foreach (var staveEntry in m_activeStaves)
        {
            BarrelStave barrelStave = staveEntry.Value;
            
            if (barrelStave.m_desiredDiagramValue < minValue || lowestStave == null)
            {
                minValue = barrelStave.m_desiredDiagramValue;
                lowestStave = barrelStave;
            }
        }

        return lowestStave;
    }
}
