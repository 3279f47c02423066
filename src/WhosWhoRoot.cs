/*
 * Root of the character creation and career questionnaire flow. It holds the step windows, the
 * scene and avatar references, and the career lookup tables. It also stores the player's results
 * (favourite career, rejected careers, gender, inside or outside), which other windows read and
 * write through Instance. Awake registers the WhosWho screen, and Start silences the reveal
 * particles, hides the logo, shows the user name and opens the gender window. Reveal-effect
 * instances are pooled per prefab template, and OnDestroy destroys the pools and clears the
 * references.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhosWhoRoot : Base
{
    public enum GenderType
    {
        None = -1,
        Female,
        Male
    };

    public enum InsideOutsideType
    {
        None = -1,
        Inside,
        Outside
    };

    /// <summary>
    /// Values 0 to 15 index m_careerTypeToName and m_careerTypeToSprite, so this order must match
    /// both arrays. Num (16) equals their length, and None (-1) is not a valid index.
    /// </summary>
    public enum CareerType
    {
        None = -1,

        EquipmentSalesManager = 0,
        AgriculturalTeacher,
        Agronomist,
        Farmer,
        BankLoansOfficer,

        Chef,
        Dietician,
        GeospatialDataProvider,
        GraphicArtist,
        EnvironmentalConsultant,

        AgriculturalEngineer,
        Welder,
        Nurse,
        Photographer,
        HumanResourcesSpecialist,

        Veterinarian,
        Num
    };

    public enum ClothingStyle
    {
        Jeans,
        Dress
    };

	public const int QUESTIONNAIRE_START_STEP = 6;

    public WhosWhoChooseGenderWindow m_chooseGenderWindow;
    public WhosWhoChooseSkinColourWindow m_chooseSkinColourWindow;
    public WhosWhoChooseHairStyleWindow m_chooseHairStyleWindow;
    public WhosWhoChooseClothesStyleWindow m_chooseClothesStyleWindow;
    public WhosWhoChooseClothesColorWindow m_chooseClothesColorWindow;
    public WhosWhoQuestionnaireWindow m_questionnaireWindow;
    public WhosWhoCareerProfileWindow m_careerProfileWindow;

    public WhosWhoScene m_scene;
    public GameObject m_revealParticleSystem;
    public UILabel m_userName;
    public UILabel m_stepLabel;
    public WhosWhoAvatar m_avatar;
    public AudioClip m_objectAppearAudioClip;
    public AudioClip m_incorrectAudioClip;
    public UISprite m_logo;

    public static string CareerTypeToName(CareerType careerType)
    {
        // Example: Farmer casts to 3 and returns "Farmer". None or Num fall outside the array and
        // throw.
        return m_careerTypeToName[(int)careerType];
    }

	public void SetToStep( int step )
	{
		// Step 3 displays as "Step 3".
		m_stepLabel.text = "Step " + step;
	}

    public static string CareerTypeToSprite(CareerType careerType)
    {
        // Uses the same enum-to-index cast as CareerTypeToName, so the same valid range applies.
        return m_careerTypeToSprite[(int)careerType];
    }

    /// <summary>
    /// Sprite names listed in CareerType order; only the position links an entry to its career.
    /// </summary>
    private static string[] m_careerTypeToSprite =
    {
        "Sam_Carter",
        "Tom_Harlow_AgricultureTeacher",
        "Nia_Okafor_Agronomist",
        "Gary_Fenwick_Farmer",
        "Kim_BankCustomerServiceRep",

        "Paul_Chef",
        "Claire_Hoffner_Dietitian",
        "Evan_GeospatialDataProvider",
        "Verhoef_GraphicArtist",
        "Jordan_Driller",

        "Blake",
        "Reid_Welder",
        "Tina_Nurse",
        "Dana_Photographer",
        "Megan_HR",

        "Tessa_Veterinarian"
    };

    /// <summary>
    /// Display names in CareerType order, 16 entries matching the enum values 0 to 15.
    /// </summary>
    private static string[] m_careerTypeToName =
    {
        "Equipment Sales Manager",
        "Agriculture Teacher",
        "Agronomist",
        "Farmer",
        "Bank Loans Officer",

        "Chef",
        "Dietitian",
        "Geospatial Data Provider",
        "Graphic Artist",
        "Environmental Consultant",

        "Agricultural Engineer",
        "Welder",
        "Nurse",
        "Photographer",
        "Human Resources Specialist",

        "Veterinarian"
    };

    /// <summary>
    /// Serializable so that the profile texts in m_careerProfileInfo can be filled in the Unity
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class CareerProfileInfo
    {
        public string m_personName;
        public string m_education;
        public string m_jobDescription;
        public string m_uniquePartOfTheJob;
        public string m_helpFeedTheWorldBy;
    };
    public CareerProfileInfo[] m_careerProfileInfo;

    /// <summary>
    /// Stays None until something assigns it; WhosWhoRecommendationWindow sets it when a
    /// recommendation is picked.
    /// </summary>
    private CareerType m_favouriteCareer = CareerType.None;
    public CareerType FavouriteCareer
    {
        get { return m_favouriteCareer; }
        set { m_favouriteCareer = value; }
    }

    private List<CareerType> m_rejectedCareers = new List<CareerType>();
    /// <summary>
    /// The property returns the live list rather than a copy, so callers clear and fill it in
    /// place.
    /// </summary>
    public List<CareerType> RejectedCareers
    {
        get { return m_rejectedCareers; }
    }

    /// <summary>
    /// Defaults to Male, while the inside or outside choice defaults to None.
    /// </summary>
    private GenderType m_currentGender = GenderType.Male;
    public GenderType CurrentGender
    {
        get { return m_currentGender; }
        set { m_currentGender = value; }
    }

    private InsideOutsideType m_currentInsideOutside = InsideOutsideType.None;
    public InsideOutsideType CurrentInsideOutside
    {
        get { return m_currentInsideOutside; }
        set { m_currentInsideOutside = value; }
    }

    private static WhosWhoRoot m_instance = null;
    /// <summary>
    /// Found lazily with FindObjectOfType while the cached reference is null; OnDestroy clears the
    /// cache so the next scene's root is found again.
    /// </summary>
    public static WhosWhoRoot Instance
    {
        get
        {
            if ( m_instance == null )
            {
                m_instance = FindObjectOfType( typeof( WhosWhoRoot ) ) as WhosWhoRoot;
            }
            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        // release reference on exit
        m_instance = null;
    }

    /// <summary>
    /// One pool per prefab template; the keys are templates, not the instances handed out.
    /// </summary>
    private Dictionary<GameObject, PoolingSystem<GameObject>> m_prefabPoolDictionary = new Dictionary<GameObject, PoolingSystem<GameObject>>();

    public override void Awake()
    {
        base.Awake();

        // The screen type is set in Awake, so code that checks ScreenManager's current screen sees
        // WhosWho; the common menu, for example, shows its exit button for it.
        ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.WhosWho);
    }

    public override void Start()
    {
        base.Start();

        // The scene's reveal particle system is the pool template, so its own emitters are cleared
        // and stopped to keep it from playing.
        ParticleSystem[] particleSystems = m_revealParticleSystem.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particles in particleSystems)
        {
            particles.Clear();
            particles.EnableEmission( false );
        }

        NGUITools.SetActive( m_logo.gameObject, false );
        // The logo starts inactive and fully transparent.
        m_logo.alpha = 0.0f;

        StorageManager.UserData userData = StorageManager.Instance.GetUserData();
        m_userName.text = userData.DisplayName;

        // The gender window opens first, non-modal.
        m_chooseGenderWindow.ShowWindow(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // release the contents of the dictionary
        foreach ( KeyValuePair<GameObject, PoolingSystem<GameObject>> pair in m_prefabPoolDictionary )
        {
            pair.Value.Destroy();
        }
        m_prefabPoolDictionary = null;

        m_chooseGenderWindow = null;
        m_chooseSkinColourWindow = null;
        m_chooseHairStyleWindow = null;
        m_chooseClothesStyleWindow = null;
        m_chooseClothesColorWindow = null;
        m_questionnaireWindow = null;

        m_scene = null;
        m_revealParticleSystem = null;
        m_userName = null;
        m_stepLabel = null;
        m_avatar = null;
        m_objectAppearAudioClip = null;
        m_incorrectAudioClip = null;
        m_logo = null;

        m_rejectedCareers = null;
        m_prefabPoolDictionary = null;

        // Clearing the static cache keeps Instance from returning this destroyed object.
        m_instance = null;
    }

    public void Update()
    {
    }

    /// <summary>
    /// Takes an instance from the reveal template's pool and makes sure it has a
    /// ReturnParticleEffectToPool component. It places the instance at the target's local position
    /// plus the offset, shifted -50 on z, starts it, and gives it the dictionary and template for
    /// returning itself to the pool. Example: a target at (100, 20, 0) with offset (0, 10, 0) gives
    /// (100, 30, -50).
    /// </summary>
    public void ShowRevealEffect(GameObject onObject, Vector3 offset)
    {
        GameObject particleSystem = CreatePooledPrefab( m_revealParticleSystem.gameObject, m_revealParticleSystem.transform.parent );
        if ( particleSystem != null )
        {
            ReturnParticleEffectToPool revealPool = particleSystem.GetComponent<ReturnParticleEffectToPool>();
            if ( revealPool == null )
            {
                revealPool = particleSystem.AddComponent<ReturnParticleEffectToPool>();
            }

            if ( revealPool != null )
            {
                revealPool.transform.localPosition = onObject.transform.localPosition + offset + new Vector3( 0.0f, 0.0f, -50.0f );
                revealPool.StartEffects();

                revealPool.SetReturnToPool( m_prefabPoolDictionary, m_revealParticleSystem.gameObject );
            }
        }
    }

    /// <summary>
    /// The first request for a template builds its pool from the template and 1 and registers it;
    /// later requests reuse that pool. The instance is reparented and reset to the local origin, so
    /// callers position it afterwards.
    /// </summary>
    public GameObject CreatePooledPrefab( GameObject prefabTemplate, Transform parentTransform )
    {
        // find a PoolingSystem containing prefab instances.
        // if not found create it.
        PoolingSystem<GameObject> pool = null;
        if ( !m_prefabPoolDictionary.TryGetValue( prefabTemplate, out pool ) )
        {
            // creating pooling system per instance of this prefab - overkill but fine for a prototype
            pool = new PoolingSystem<GameObject>( prefabTemplate, 1 );
            m_prefabPoolDictionary.Add( prefabTemplate, pool );
        }

        // create prefab instance
        GameObject instanceOfPrefab = pool.GetElement();
        instanceOfPrefab.transform.parent = parentTransform;
        instanceOfPrefab.transform.localPosition = Vector3.zero;
        return instanceOfPrefab;
    }

    /// <summary>
    /// If no pool was ever created for the template, the instance is not released and the call just
    /// returns.
    /// </summary>
    public void ReleasePooledPrefab( GameObject prefabInstance, GameObject prefabTemplate )
    {
        // find the appropriate pool and release the prefab instance
        PoolingSystem<GameObject> pool = null;
        if ( !m_prefabPoolDictionary.TryGetValue( prefabTemplate, out pool ) )
        {
            return;
        }

        pool.ReleaseElement( prefabInstance );
    }

}
