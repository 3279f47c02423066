/*
 * Keeps all persistent player data in one SaveData tree and writes it as JSON text to data.txt
 * under Application.persistentDataPath. The component is a scene singleton, found or created on
 * first access to Instance. Awake reads the file once and marks the data loaded, and Serialize
 * will not write until that has happened. Callers fetch sections through the Get methods and
 * change them in place, so nothing reaches disk until Serialize runs again. The nested classes are
 * serializable containers; several have Clear or Reset helpers that ResetProfile and
 * ResetLocationData call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;       

// Handles save / load of data.
public class StorageManager : Base 
{
    /// <summary>
    /// Login identity, audio volumes and per-user flags; StageAsset reads m_extendedTimer to double
    /// stage durations.
    /// </summary>
    [System.Serializable]
    public class UserData
    {
        public string m_firstName = string.Empty;
        public string m_lastName = string.Empty;
        public string m_teacherUid = string.Empty;
        public float m_musicVolume = 1f;
        public float m_soundEffectVolume = 1f;
        public bool m_reportsEnabled = false;
        public bool m_loggedInWithValidTeacherCode = false;
        public bool m_seenIntroVideo = false;
        public bool m_seenLandingIntroWindow = false;
        public bool m_isLoggedIn = false;
        public bool m_extendedTimer = false;

        public LandUseData m_landUseData = new LandUseData();

        /// <summary>
        /// Clears only the two intro flags; names, login state, volumes and the other flags are
        /// kept.
        /// </summary>
        public void Reset()
        {
            m_seenIntroVideo = false;
            m_seenLandingIntroWindow = false;
        }

        /// <summary>
        /// Clears identity and all the login and intro flags, including the extended timer, but
        /// keeps both volumes and m_landUseData.
        /// </summary>
        public void Logout()
        {
            m_firstName = string.Empty;
            m_lastName = string.Empty;
            m_teacherUid = string.Empty;

            m_reportsEnabled = false;
            m_loggedInWithValidTeacherCode = false;
            m_seenIntroVideo = false;
            m_seenLandingIntroWindow = false;
            m_isLoggedIn = false;
            m_extendedTimer = false;
        }

        /// <summary>
        /// Capitalises the first name and adds only the initial of the last name. For example,
        /// first 'aBC' and last 'xyz' give 'Abc X'; with only a last name the result is just 'X';
        /// with neither it is empty.
        /// </summary>
        public string DisplayName 
        {
            get 
            {
                string displayName = string.Empty;
                
                if (m_firstName.Length > 0)
                {
                    displayName += m_firstName.Substring(0, 1).ToUpper();
                    displayName += m_firstName.Substring(1).ToLower();
                }

                if (m_lastName.Length > 0)
                {
                    if (displayName.Length > 0)
                        displayName += " ";

                    displayName += m_lastName.Substring(0, 1).ToUpper();
                }

                return displayName;
            }
        }

        /// <summary>
        /// Returns a capitalised copy; the stored text keeps whatever case was set.
        /// </summary>
        public string FirstName
        {
            get
            {
                if (m_firstName.Length > 0)
                    return m_firstName.Substring(0, 1).ToUpper() + m_firstName.Substring(1).ToLower();

                return string.Empty;
            }
            set
            {
                m_firstName = value;
            }
        }

        public string LastName
        {
            get
            {
                if (m_lastName.Length > 0)
                    return m_lastName.Substring(0, 1).ToUpper() + m_lastName.Substring(1).ToLower();

                return string.Empty;
            }
            set
            {
                m_lastName = value;
            }
        }

        public string TeacherUid
        {
            get{ return m_teacherUid; }
            set{ m_teacherUid = value; }
        }

        public bool ReportsEnabled
        {
            get{ return m_reportsEnabled; }
            set{ m_reportsEnabled = value; }
        }

        public bool LoggedInWithValidTeacherCode
        {
            get { return m_loggedInWithValidTeacherCode; }
            set { m_loggedInWithValidTeacherCode = value; }
        }

        public float MusicVolume
        {
            get { return m_musicVolume; }
            // Setting through the property also forwards the value to AudioManager at once;
            // assigning m_musicVolume directly does not.
            set 
            {
                m_musicVolume = value;
                AudioManager.Instance.MusicVolume = m_musicVolume;
            }
        }

        public float SoundEffectVolume
        {
            get { return m_soundEffectVolume; }
            // Forwards to AudioManager in the same way as MusicVolume.
            set 
            {
                m_soundEffectVolume = value;
                AudioManager.Instance.SoundEffectVolume = m_soundEffectVolume;
            }
        }

        public bool IsLoggedIn
        {
            get { return m_isLoggedIn; }
            set { m_isLoggedIn = value; }
        }
    }

    [System.Serializable]
    public class CropData
    {
        public Crop.State m_state;
        public float m_timer;
        public float m_growingDuration;
        public Crop.CropInfo m_cropInfo;
        public Crop.Plant[] m_plants;
        public int m_currentGrowthStage = -1;
    }

    [System.Serializable]
    public class InvestmentData
    {
        public bool m_isPurchased;
    }

    [System.Serializable]
    public class WorldResourcesData
    {
        public float m_economicProfit;
        public float m_economicTaxes;
        public float m_economicJobs;
        public float m_economicMarketAccess;

        public float m_socialFoodProduction;
        public float m_socialHealthcare;
        public float m_socialEducation;
        public float m_socialInfrastructure;
        
        public float m_environmentSoilHealth;
        public float m_environmentHabitats;
        public float m_environmentWaterQuantity;
        public float m_environmentEnergyEfficiency;
    }

    [System.Serializable]
    public class InvestmentRippleEffectData
    {
        public bool m_haveRippleEffectsBeenApplied;
        public Investment.InvestmentType m_investmentType = Investment.InvestmentType.None;        
    }

    [System.Serializable]
    public class MarketContactInfoData
    {
        public List<float> m_profitPercentages = new List<float>();
        public List<float> m_cropYields = new List<float>();
    }

    /// <summary>
    /// Per-location progress. The dictionaries are keyed by caller-chosen strings, and the two
    /// lists act as sets through their Set methods.
    /// </summary>
    [System.Serializable]
    public class LocationData
    {
        public Dictionary<string, InvestmentData> m_investmentData = new Dictionary<string, InvestmentData>();
        public Dictionary<string, CropData> m_cropData = new Dictionary<string, CropData>();
        public Dictionary<string, WorldResourcesData> m_worldResourcesData = new Dictionary<string, WorldResourcesData>();
        public Dictionary<string, InvestmentRippleEffectData> m_investmentRippleEffectData = new Dictionary<string, InvestmentRippleEffectData>();
        /// <summary>
        /// The dictionary is keyed by an object, not a string, so it cannot round-trip through the
        /// save file; it lives in memory only, from the stage's sales to the results screen.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<Market.MarketContactInfo, MarketContactInfoData> m_marketContacts = new Dictionary<Market.MarketContactInfo, MarketContactInfoData>();
        
        public List<string> m_completedFourRForCropType = new List<string>();
        public List<int> m_completedStages = new List<int>();

        public int m_lastCompletedStage = -1;                
       
        /// <summary>
        /// Clears only the investment and crop entries; world resources, ripple effects, market
        /// contacts and both completion lists stay.
        /// </summary>
        public void Reset()
        {
            m_investmentData.Clear();
            m_cropData.Clear();
        }

        /// <summary>
        /// Returns the stored entry. When it is missing, an empty entry is created and stored only
        /// if createEmpty is true; otherwise the result is null. The three getters below follow the
        /// same rule.
        /// </summary>
        public InvestmentData GetInvestmentData(string key, bool createEmpty)
        {
            InvestmentData data = null;
            if (!m_investmentData.TryGetValue(key, out data) && createEmpty)
            {
                data = new InvestmentData();
                m_investmentData.Add(key, data);
            }
            return data;
        }

        public CropData GetCropData(string key, bool createEmpty)
        {
            CropData data = null;
            if (!m_cropData.TryGetValue(key, out data) && createEmpty == true)
            {
                data = new CropData();
                m_cropData.Add(key, data);
            }
            return data;
        }

        public WorldResourcesData GetWorldResourcesData(string key, bool createEmpty)
        {
            WorldResourcesData data = null;
            if (!m_worldResourcesData.TryGetValue(key, out data) && createEmpty)
            {
                data = new WorldResourcesData();
                m_worldResourcesData.Add(key, data);
            }
            return data;
        }

        public InvestmentRippleEffectData GetInvestmentRippleEffectData(string key, bool createEmpty)
        {
            InvestmentRippleEffectData data = null;
            if (!m_investmentRippleEffectData.TryGetValue(key, out data) && createEmpty)
            {
                data = new InvestmentRippleEffectData();
                m_investmentRippleEffectData.Add(key, data);
            }
            return data;
        }

        /// <summary>
        /// Copies the values into a new list, so adding to or removing from it leaves the
        /// dictionary alone, though the entry objects themselves are shared.
        /// </summary>
        public List<InvestmentRippleEffectData> GetAllInvestmentRippleEffectData()
        {
            List<InvestmentRippleEffectData> allEffects = new List<InvestmentRippleEffectData>();            

            foreach(KeyValuePair<string, InvestmentRippleEffectData> pair in m_investmentRippleEffectData)
            {
                allEffects.Add(pair.Value);
            }

            return allEffects;
        }

        public bool GetCompletedFourRForCropType(string cropType)
        {
            if (m_completedFourRForCropType.Contains(cropType))
                return true;
            return false;
        }

        /// <summary>
        /// True adds the crop type only if absent, so repeated calls keep one entry; false removes
        /// it.
        /// </summary>
        public void SetCompletedFourRForCropType(string cropType, bool seen)
        {
            if (seen)
            {
                if (!m_completedFourRForCropType.Contains(cropType))
                    m_completedFourRForCropType.Add(cropType);
            }
            else
            {
                m_completedFourRForCropType.Remove(cropType);
            }
        }

        public bool GetCompletedStage(int stage)
        {
            if (m_completedStages.Contains(stage))
                return true;
            return false;
        }

        /// <summary>
        /// Same add-once or remove rule as SetCompletedFourRForCropType, applied to stage numbers.
        /// </summary>
        public void SetCompletedStage(int stage, bool completed)
        {
            if (completed)
            {
                if (!m_completedStages.Contains(stage))
                    m_completedStages.Add(stage);
            }
            else
            {
                m_completedStages.Remove(stage);
            }
        }
    }

    /// <summary>
    /// Set of seen tutorial ids, kept add-once in the same way as the location lists.
    /// </summary>
    [System.Serializable]
    public class TutorialData
    {
        public List<string> m_seenTutorials = new List<string>();

        public bool GetSeenTutorial(string tutorialType)
        {            
            if (m_seenTutorials.Contains(tutorialType))
                return true;
            return false;
        }

        public void SetSeenTutorial(string tutorialType, bool seen)
        {
            if (seen)
            {
                if (!m_seenTutorials.Contains(tutorialType))
                    m_seenTutorials.Add(tutorialType);                
            }
            else
            {
                m_seenTutorials.Remove(tutorialType);
            }
        }
    }
       
    [System.Serializable]
    public class SustainabilityReportData
    {
        public bool m_isComplete = false;
        public bool m_didSendReport = false;
        public int m_canadaSustainabilityScore = 0;
        public int m_indiaSustainabilityScore = 0;
        public int m_kenyaSustainabilityScore = 0;
        public Dictionary<WorldResources.ResourceType, int> m_canadaBarrel = new Dictionary<WorldResources.ResourceType, int>();
        public Dictionary<WorldResources.ResourceType, int> m_indiaBarrel = new Dictionary<WorldResources.ResourceType, int>();
        public Dictionary<WorldResources.ResourceType, int> m_kenyaBarrel = new Dictionary<WorldResources.ResourceType, int>();

        public void Clear()
        {
            m_isComplete = false;
            m_didSendReport = false;
            m_canadaBarrel.Clear();
            m_indiaBarrel.Clear();
            m_kenyaBarrel.Clear();
            m_canadaSustainabilityScore = 0;
            m_indiaSustainabilityScore = 0;
            m_kenyaSustainabilityScore = 0;
        }
    }
    
    [System.Serializable]
    public class WhosWhoReportData
    {
        public bool m_isComplete = false;
        public bool m_didSendReport = false;
        public int m_screenshotWidth = 0;
        public int m_screenshotHeight = 0;
        public string m_choseCareerName = string.Empty;
        public string m_choseCareerEssay = string.Empty;

        public void Clear()
        {
            m_isComplete = false;
            m_didSendReport = false;
            m_screenshotWidth = 0;
            m_screenshotHeight = 0;
            m_choseCareerName = string.Empty;
            m_choseCareerEssay = string.Empty;
        }
    }

    [System.Serializable]
    public class WhereInTheWorldReportData
    {
        public bool m_isComplete = false;
        public bool m_didSendReport = false;
        public int m_finalScore = 0;
        public int m_maxScoreStreak = 0;
        public List<KeyValuePair<string, string>> m_openEndedQuestionsAndAnswers = new List<KeyValuePair<string, string>>();

        public void Clear()
        {
            m_isComplete = false;
            m_didSendReport = false;
            m_finalScore = 0;
            m_maxScoreStreak = 0;
            m_openEndedQuestionsAndAnswers.Clear();
        }
    }

    /// <summary>
    /// Lives inside UserData rather than ReportData, so ReportData.Clear and ResetProfile leave it
    /// untouched.
    /// </summary>
    [System.Serializable]
    public class LandUseData
    {
        public double m_bestTime = -1;        
        public float m_bestSpeed = -1f;
    }

    [System.Serializable]
    public class LandUseReportData
    {
        public bool m_isComplete = false;
        public bool m_didSendReport = false;
        public string m_naturalAnswer = string.Empty;
        public string m_urbanAnswer = string.Empty;
        public string m_agricultureAnswer = string.Empty;
        public List<float> m_2012LandIceWaterGuessAndActual = new List<float>();
        public List<float> m_1900NaturalUrbanAgricultureGuessAndActual = new List<float>();
        public List<float> m_2000NaturalUrbanAgricultureGuessAndActual = new List<float>();
        public List<float> m_2050NaturalUrbanAgricultureGuessAndActual = new List<float>();

        public void Clear()
        {
            m_isComplete = false;
            m_didSendReport = false;
            m_naturalAnswer = string.Empty;
            m_urbanAnswer = string.Empty;
            m_agricultureAnswer = string.Empty;
            m_2012LandIceWaterGuessAndActual.Clear();
            m_1900NaturalUrbanAgricultureGuessAndActual.Clear();
            m_2000NaturalUrbanAgricultureGuessAndActual.Clear();
            m_2050NaturalUrbanAgricultureGuessAndActual.Clear();
        }
    }

    [System.Serializable]
    public class NotesReportData
    {
        public bool m_isComplete = false;
        public bool m_didSendReport = false;
        public string m_answer = string.Empty;

        public void Clear()
        {
            m_isComplete = false;
            m_didSendReport = false;
            m_answer = string.Empty;
        }
    }

    [System.Serializable]
    public class LandingData
    {
        public List<string> m_seenButtonCheckmark = new List<string>();

        public void Clear()
        {
            m_seenButtonCheckmark.Clear();
        }

        public bool GetSeenButtonCheckmark(string buttonType)
        {
            if (m_seenButtonCheckmark.Contains(buttonType))
                return true;
            return false;
        }

        public void SetSeenButtonCheckmark(string buttonType, bool seen)
        {
            if (seen)
            {
                if (!m_seenButtonCheckmark.Contains(buttonType))
                    m_seenButtonCheckmark.Add(buttonType);
            }
            else
            {
                m_seenButtonCheckmark.Remove(buttonType);
            }
        }
    }

    /// <summary>
    /// Groups the five report sections so a single Clear resets them all.
    /// </summary>
    [System.Serializable]
    public class ReportData
    {
        public SustainabilityReportData m_sustainabilityReportData = new SustainabilityReportData();
        public WhosWhoReportData m_whosWhoReportData = new WhosWhoReportData();
        public WhereInTheWorldReportData m_whereInTheWorldReportData = new WhereInTheWorldReportData();
        public LandUseReportData m_landUseReportData = new LandUseReportData();
        public NotesReportData m_notesReportData = new NotesReportData();

        public void Clear()
        {
            m_sustainabilityReportData.Clear();
            m_whosWhoReportData.Clear();
            m_whereInTheWorldReportData.Clear();
            m_landUseReportData.Clear();
            m_notesReportData.Clear();
        }
    }
    
    /// <summary>
    /// Root object that Serialize writes and Deserialize replaces whole. Every section starts
    /// non-null, so a fresh profile works before any file exists.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public Dictionary<string, LocationData> m_locationData = new Dictionary<string, LocationData>();
        public TutorialData m_tutorialData = new TutorialData();
        public UserData m_userData = new UserData();
        public ReportData m_reportData = new ReportData();
        public LandingData m_landingData = new LandingData();
        public NetworkManager.ServerDataOnClient m_offlineServerDataOnClient = new NetworkManager.ServerDataOnClient();
        public NetworkManager.ClientDataOnServer m_offlineClientDataOnServer = new NetworkManager.ClientDataOnServer();
    }
	    
    // Singleton access, created on demand
    public static StorageManager Instance
    {
        get
        {
            // The scene is searched first, and a new GameObject carrying this component is created
            // only if none is found; Awake on that new component then loads the save file.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(StorageManager)) as StorageManager;
                if (m_instance == null)
                {
                    GameObject container = new GameObject("StorageManager");
                    m_instance = container.AddComponent<StorageManager>();
                }
            }
            return m_instance;
        }
    }

    private static StorageManager m_instance = null;

    /// <summary>
    /// Drops the static reference at quit; a later access to Instance would search or create again.
    /// </summary>
    void OnApplicationQuit()
    {
        m_instance = null;
    }

    public override void Awake()
    {				
        base.Awake();

        // m_didLoadData belongs to each component, so every new instance reads the file once here.
        // It is set even when no file exists, which lets the first Serialize create the file.
        if (m_didLoadData == false)
        {
            Deserialize();
            m_didLoadData = true;
        }

        // DontDestroyOnLoad works only on root objects, so a manager placed under a parent lives
        // only as long as its scene.
        if (transform.parent == null)
            DontDestroyOnLoad(gameObject);
	}
	
    public override void OnDestroy() 
	{
        base.OnDestroy();

        // With m_instance cleared, the next Instance access finds or creates a replacement.
        m_saveData = null;
		m_instance = null;
	}

    /// <summary>
    /// Keyed by the location enum's name. A location without an entry gets an empty LocationData
    /// stored, so the result is never null.
    /// </summary>
    public LocationData GetLocationData(Global.RotundaLocation location)
    {
        LocationData locationData = null;
        if (!m_saveData.m_locationData.TryGetValue(location.ToString(), out locationData))
        {
            locationData = new LocationData();
            m_saveData.m_locationData.Add(location.ToString(), locationData);
        }

        return locationData;
    }

    /// <summary>
    /// These getters return the live objects, so changes callers make go straight into the save
    /// data.
    /// </summary>
    public TutorialData GetTutorialData()
    {
        return m_saveData.m_tutorialData;
    }

    public UserData GetUserData()
    {
        return m_saveData.m_userData;
    }

    public ReportData GetReportData()
    {
        return m_saveData.m_reportData;
    }

    public LandingData GetLandingData()
    {
        return m_saveData.m_landingData;
    }

    public NetworkManager.ClientDataOnServer GetOfflineClientDataOnServer()
    {
        return m_saveData.m_offlineClientDataOnServer;
    }

    public NetworkManager.ServerDataOnClient GetOfflineServerDataOnClient()
    {
        return m_saveData.m_offlineServerDataOnClient;
    }

    /// <summary>
    /// Clears progress in every section, but UserData.Reset clears only the intro flags, so login
    /// details, volumes and land-use bests survive.
    /// </summary>
    public void ResetProfile()
    {
        // Reset userdata.
        m_saveData.m_userData.Reset();

        // Reset locationdata.
        m_saveData.m_locationData.Clear();

        // Reset tutorialdata.
        m_saveData.m_tutorialData.m_seenTutorials.Clear();

        // Reset reportdata.
        m_saveData.m_reportData.Clear();

        // Reset landingdata.
        m_saveData.m_landingData.Clear();

        // Reset server/client data.
        m_saveData.m_offlineServerDataOnClient.Clear();
        m_saveData.m_offlineClientDataOnServer.Clear();
    }

    public void ResetLocationData(Global.RotundaLocation currentLocation)
    {
        // Reset locationdata.
        LocationData currentLocationData = null;
        // A location with no entry is left alone, and no entry is created for it.
        if (m_saveData.m_locationData.TryGetValue(currentLocation.ToString(), out currentLocationData))
        {
            currentLocationData.Reset();
        }
    }

    public override void Serialize()
    {
        // Until the file has been read, the in-memory data is only defaults, so writing now would
        // overwrite a saved profile.
        if (m_didLoadData == false)
            return;

        string folderPath = Application.persistentDataPath;
        if (!Directory.Exists(folderPath))        
            Directory.CreateDirectory(folderPath);        
        
        string filePath = folderPath + "/data.txt";
        
        // Plain JSON from Json.NET's default settings; m_marketContacts is skipped because of its
        // JsonIgnore attribute.
        string compressedData = Newtonsoft.Json.JsonConvert.SerializeObject(m_saveData);
        File.WriteAllText(filePath, compressedData);
    }

    public override void Deserialize()
    {
        string filePath = Application.persistentDataPath + "/data.txt";
        Debug.Log(filePath);

        // A missing or empty file leaves the default SaveData in place.
        if (File.Exists(filePath) == false)
            return;

        string compressedData = File.ReadAllText(filePath);
        if (compressedData.Length > 0)
        {
            try
            {                                    
                // A successful parse replaces the whole tree, so objects callers fetched earlier
                // are no longer part of the save data.
                m_saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveData>(compressedData);
            }
            catch(System.Exception e)
            {
                // Exception deserializing data, likely corrupt.
                Debug.Log(e.ToString());
            
                // Just replace it.
                m_saveData = new SaveData();
            }
        }
    }

   
    /// <summary>
    /// Set by Awake after the first Deserialize, and checked by Serialize before writing.
    /// </summary>
    private bool m_didLoadData = false;
    /// <summary>
    /// Starts as a fresh tree so the getters work even when no save file exists.
    /// </summary>
    private SaveData m_saveData = new SaveData();


}
