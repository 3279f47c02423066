/*
 * Scene-wide singleton that runs one in-game stage. Awake loads the StageAsset for the current
 * location and stage, passes it to the top bar and crop select window, then connects to the server
 * and sends all stage data. Update then resends this stage's data at random 2 to 4 second
 * intervals while an InGameWorld exists. It also holds the stage's single random event, spreading
 * its damage across crop groups. It keeps the list of harvested crops that the market flow sells
 * from, and each sale stores profit and yield figures per market contact for the results screen.
 */
#pragma warning disable 0414, 0169
using System;
using System.Collections.Generic;

using UnityEngine;

public class InGameRoot : Base
{
	public Camera m_uiCamera;
	public UIRoot m_uiRoot;
		
	public InGameTopInterfaceBar m_topInterfaceBar;
	public InGameCropSelectWindow m_cropSelectWindow;
	public InGameCropFourRsWindow m_cropFourRsWindow;
	public InGameInvestmentConfirmWindow m_investmentConfirmWindow;
	public InGameCropMenu m_cropMenu;
	public InGameInvestmentMenu m_investmentMenu;
	public InGameCropMiniGameWater m_cropMiniGameWater;
	public InGameCropMiniGameNutrients m_cropMiniGameNutrients;
	public InGameNotificationPointer m_notificationPointer;
	public InGameStageIntroductionWindow m_stageIntroductionWindow;
	public InGameInvestmentToolBar m_investmentToolBar;
	public InGameMarketAccessToolBar m_marketAccessToolBar;
    public InGameMarketAccessWindow m_marketAccessWindow;
	public InGameTimesUpBanner m_timesUpBanner;
	
	public InGameTutorialManager m_tutorialManager;
	
	public ResultsBarrelDiagram2D m_barrelDiagram2D;	
	public ResourceEffectManager m_resourceEffectManager;
	
	public InGameRainWindow m_rainWindow;
	public InGameRandomEventWindow m_randomEventWindow;
	
    public StageAsset m_stageAsset;
		
    // Private Variables	
    private bool m_lockedToMiniGame;
	
	/// <summary>
	/// Countdown in seconds to the next server sync; it is re-rolled between the two limits below
	/// every time it runs out.
	/// </summary>
	private float m_networkSyncWorldResourcesTimer;
	private const float NETWORK_SYNC_RESOURCES_MIN_TIME = 2.0f;
	private const float NETWORK_SYNC_RESOURCES_MAX_TIME = 4.0f;
	
	private List<Crop> m_harvestedCrops;
	/// <summary>
	/// The stage's random event. It is private and never cleared here, so once it is non-null the
	/// roll branch of TriggerRandomEvent cannot run again.
	/// </summary>
	private RandomEvent.RandomEventInfo m_randomEvent;
	
	private static InGameRoot m_instance = null;
	
    // Accessors
    public static InGameRoot Instance
    {
        get
        {
			// The scene is searched only while the cache is empty; OnDestroy and OnApplicationQuit
			// clear it so a later scene finds its own instance.
			if( m_instance == null )
			{
				m_instance = GameObject.FindObjectOfType (typeof(InGameRoot)) as InGameRoot;
			}
			return m_instance;
        }
    }
			
    // Base Overrides
    private void OnApplicationQuit()
    {
        m_instance = null;
    }
	
    public override void Awake()
    {
		base.Awake();
		
		// A random first delay means the first sync lands 2 to 4 seconds after load.
		m_networkSyncWorldResourcesTimer = UnityEngine.Random.Range( NETWORK_SYNC_RESOURCES_MIN_TIME, NETWORK_SYNC_RESOURCES_MAX_TIME );
		
		m_cropMenu.gameObject.SetActive( false );
		m_investmentMenu.gameObject.SetActive( false );
		m_cropMiniGameWater.gameObject.SetActive( false );
		m_cropMiniGameNutrients.gameObject.SetActive( false );
		m_notificationPointer.gameObject.SetActive( false );
		
        m_harvestedCrops = new List<Crop>();
		
        ScreenManager.Instance.SetCurrentScreen( ScreenManager.ScreenType.InGame );
		
		string stageInfoFilename = "";
		
		// RotundaStage counts from zero but the files count from one, padded to three digits:
		// Kenya stage 0 loads "Rotunda/Kenya/Stages/Stage001".
		int stageNumber = Game.Instance.RotundaStage + 1;
		switch (Game.Instance.RotundaLocation)
		{
		case Global.RotundaLocation.Canada:
			stageInfoFilename = System.String.Format ("Rotunda/Canada/Stages/Stage{0:D3}", stageNumber);
				break;
		case Global.RotundaLocation.Kenya:
			stageInfoFilename = System.String.Format ("Rotunda/Kenya/Stages/Stage{0:D3}", stageNumber);
				break;
		case Global.RotundaLocation.India:
			stageInfoFilename = System.String.Format ("Rotunda/India/Stages/Stage{0:D3}", stageNumber);
				break;
		}
		
        // Stage Data
        m_stageAsset = Resources.Load( stageInfoFilename, typeof(StageAsset) ) as StageAsset;		
		
		// On a failed load only the two Setup calls are skipped; the network connect and data send
		// below still run.
		if (m_stageAsset != null)
		{
			m_topInterfaceBar.Setup (m_stageAsset);
			m_cropSelectWindow.Setup (m_stageAsset);			
		}
		else
		{
			Debug.LogError( "Failed to load the stage file! - " + stageInfoFilename );
		}
		
		// The connection is opened before the full stage data is sent.
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.RotundaGameClient);
		
		NetworkManager.Instance.ClientToServer_SetAllStageData( );		
    }
	
	public override void Start()
	{
		base.Start ();
		
		m_stageIntroductionWindow.ShowWindow (true);
	}
	
	public override void OnDestroy ()
	{
		base.OnDestroy();
		
        m_uiCamera = null;
        m_uiRoot = null;
		
		m_topInterfaceBar = null;
		m_cropSelectWindow = null;
		m_cropFourRsWindow = null;
		m_investmentConfirmWindow = null;
		m_cropMenu = null;
		m_investmentMenu = null;
		m_cropMiniGameWater = null;
		m_cropMiniGameNutrients = null;
		m_notificationPointer = null;
		m_stageIntroductionWindow = null;
		m_investmentToolBar = null;
		m_marketAccessToolBar = null;
		m_timesUpBanner = null;
		
		m_tutorialManager = null;
				
		m_barrelDiagram2D = null;		
        m_resourceEffectManager = null;
		
        m_stageAsset = null;
        m_instance = null;
		
		m_rainWindow = null;
	}
	
	// Update Functions
	public void Update()
	{
		if (InGameWorld.Instance != null)
		{
			// Time.deltaTime follows Time.timeScale but not InGameWorld.TimeScale, so syncing goes
			// on while the intro window pauses the world, and stops once the times-up banner sets
			// Time.timeScale to 0.
			m_networkSyncWorldResourcesTimer -= Time.deltaTime;
			if( m_networkSyncWorldResourcesTimer <= 0.0f )
			{
				m_networkSyncWorldResourcesTimer = UnityEngine.Random.Range( NETWORK_SYNC_RESOURCES_MIN_TIME, NETWORK_SYNC_RESOURCES_MAX_TIME );
				
				StorageManager.UserData userData = StorageManager.Instance.GetUserData();
				NetworkManager.Instance.ClientToServer_SetPlayerName( userData.DisplayName );
							
				NetworkManager.Instance.ClientToServer_SetStageData(Game.Instance.RotundaLocation, Game.Instance.RotundaStage, InGameWorld.Instance.m_worldResources, m_stageAsset, InGameRoot.Instance.m_barrelDiagram2D.SustainabilityScore, InGameRoot.Instance.m_barrelDiagram2D.ActiveResourcesList, false);
			}
		}
	}	
	
	// UI Functions
	public void CloseAllWindows()
	{
		// Only this method null-checks the water mini-game; the end-of-stage variant below calls
		// Hide on both mini-games without checks.
		if( m_cropMiniGameWater != null )
		{
			m_cropMiniGameWater.Hide();
		}		
		Window.ForceCloseAllWindows();
	}
	
    public void ForceCloseAllWindowsForEndOfStage()
	{
		m_cropMiniGameWater.Hide();
		m_cropMiniGameNutrients.Hide();
		Window.ForceCloseAllWindows();
	}	
	
	public void ShowNotificationPointers(bool value)
	{
		// Toggles the pointer's parent, so everything under that parent is shown or hidden
		// together.
		m_notificationPointer.transform.parent.gameObject.SetActive (value);
	}
	
	public void ExitToWorldMap()
	{
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.None;
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.None;
		ScreenManager.Instance.LoadAndChangeScreen (ScreenManager.ScreenType.Walkthrough);
	}
	
	// Developer Functions
	public void SkipStage()
	{
		m_topInterfaceBar.m_clock.TimeRemainingInSeconds = 0.0f;
	}
	
	public void SaveState()
	{
		InGameWorld.Instance.SaveState( );
	}
	
	public void LoadState()
	{
		InGameWorld.Instance.LoadState( );
	}
		
	// Accessors
	public bool LockedToMiniGame
	{
		set { m_lockedToMiniGame = value; }
		get { return m_lockedToMiniGame; }
	}
	
    // Random Events
	public bool TriggerRandomEvent(WorldObjectGroup worldObject)
	{
		// The first call asks the window to roll an event and reports true only if it comes back
		// already triggered. If it was rolled but not triggered, later calls fire it for any crop
		// when it affects all crops, or for the named crop type otherwise. Once it has triggered,
		// neither branch matches and the result is false.
		bool hasTriggered = false;
		
		if ((m_randomEvent == null) && (m_stageAsset != null) && (m_randomEventWindow != null))
		{
			m_randomEvent = m_randomEventWindow.TriggerRandomEvent(m_stageAsset, worldObject);			
			if ((m_randomEvent != null) && m_randomEvent.HasTriggered)
			{
				hasTriggered = true;
			}
		}
		else if ((m_randomEvent != null) && (m_randomEvent.HasTriggered == false))
		{
			if ((m_randomEvent.m_affectsOneCrop == false) || (m_randomEvent.m_affectedCrop == worldObject.GetCropInfo().m_cropType))
			{
				m_randomEvent.HasTriggered = true;
				hasTriggered = true;
				m_randomEventWindow.ShowRandomEvent(m_randomEvent);
			}
		}
		
		if (hasTriggered && (m_randomEvent != null))
		{			
			// The triggering group takes its damage first; the loops below skip it so it is not
			// hit twice.
			worldObject.DamageCropsWithRandomEvent(m_randomEvent);	

			if (m_randomEvent.m_affectsOneCrop)
			{
				// A one-crop event marks every group with the same crop type as diseased and
				// stores the damage percentage on it, even the triggering group.
				WorldObjectGroup[] worldObjectList = GameObject.FindObjectsOfType<WorldObjectGroup>();
				if ((worldObjectList != null) && (worldObjectList.Length > 0))
				{
					for (int index = 0; index < worldObjectList.Length; ++index)
					{
						WorldObjectGroup worldObjectSearch= worldObjectList[index];
						if ((worldObjectSearch != null) && worldObjectSearch.GetCropInfo() != null && (worldObjectSearch.GetCropInfo().m_cropType == worldObject.GetCropInfo().m_cropType))
						{
							worldObjectSearch.m_diseasedCrop = true;
							worldObjectSearch.m_eventDamage = m_randomEvent.m_damagePercentage;
							if (worldObject != worldObjectSearch) // The triggering crop has already been damaged above
							{
								worldObjectSearch.DamageCropsWithRandomEvent(m_randomEvent);							
							}
						}
					}
				}
			}
			else
			{
				// An all-crop event damages every other group and stores the damage percentage,
				// but sets no disease flag.
				WorldObjectGroup[] worldObjectList = GameObject.FindObjectsOfType<WorldObjectGroup>();
				if ((worldObjectList != null) && (worldObjectList.Length > 0))
				{
					for (int index = 0; index < worldObjectList.Length; ++index)
					{
						WorldObjectGroup worldObjectSearch= worldObjectList[index];
						if ((worldObjectSearch != null) && (worldObject != worldObjectSearch))
						{
							worldObjectSearch.DamageCropsWithRandomEvent(m_randomEvent);
							worldObjectSearch.m_eventDamage = m_randomEvent.m_damagePercentage;
						}
					}
				}				
			}
		}
		
		return hasTriggered;
	}
	
	/// <summary>
	/// True when the window reports that this object needs crop rotation, after the window has been
	/// told to show the notice.
	/// </summary>
	public bool CheckForCropRotation(WorldObject worldObject)
	{
		bool hasCropRotationPenalty = false;
		
		if ((m_randomEventWindow != null) && m_randomEventWindow.CropRotationRequired(worldObject))
		{
			m_randomEventWindow.NotifyCropRotation(worldObject);
			hasCropRotationPenalty = true;
		}
		
		return hasCropRotationPenalty;
	}

    // Harvest Array
    public void HarvestCrop( Crop crop, Crop.CropType cropType )
    {
        // This must be checked before the add, or the crop just added would make the type look
        // already harvested and the market window would never refresh.
        bool firstOfCropTypeHarvest = !this.HasHarvestedCropType( cropType );

        if( m_harvestedCrops == null )
        {
            m_harvestedCrops = new List<Crop>();
        }
        lock( m_harvestedCrops )
        {
            m_harvestedCrops.Add( crop );
        }

        if( firstOfCropTypeHarvest )
        {
            // Refresh the Market Access Window
            m_marketAccessWindow.Refresh();
        }
    }
	
    public bool HasHarvestedCrops()
    {
        return ( m_harvestedCrops != null && m_harvestedCrops.Count > 0 );
    }
	
    /// <summary>
    /// Drops the whole list: later checks return false, SellHarvestedCrop logs an error, and
    /// HarvestCrop makes a new list.
    /// </summary>
    public void DestroyHarvestedCrops()
    {        
        m_harvestedCrops = null;
    }
	
    public bool HasHarvestedCropType( Crop.CropType cropType )
    {
        if( m_harvestedCrops != null && m_harvestedCrops.Count > 0 )
        {
            for( int index = 0; index < m_harvestedCrops.Count; ++index )
            { 
                Crop crop = m_harvestedCrops[index];
                if( crop.GetCropType == cropType )
                {
                    return true;
                }
            }
        }
        return false;
    }
	
    public void SellHarvestedCrop( Market.MarketContactInfo contact )
    {
        List<Crop> cropsToSell = new List<Crop>();
		
        float totalCropReturn = 0.0f;
        int totalEarnings = 0;
        if( m_harvestedCrops == null )
        {
            Debug.LogError( "Contact trying to sell crops that aren't harvested" );
            return;
        }
		
        lock( m_harvestedCrops )
        {
            for( int index = 0; index < m_harvestedCrops.Count; ++index )
            {	
                Crop crop = m_harvestedCrops[index];

                // Only crops of the contact's type are sold.
                if( crop.GetCropType == contact.m_cropType )
                {
                    cropsToSell.Add( crop );

                    // Running mean of m_producedProfit / m_bestProfit over crops whose best profit
                    // is above zero. For ratios 0.5 then 1.0 it goes to 0.5, then (0.5*1 + 1.0)/2
                    // = 0.75. Crops with no best profit are still sold but left out of the mean.
                    if( crop.m_bestProfit > 0 )
                    {
                        totalEarnings++;
                        totalCropReturn = ((totalCropReturn * (totalEarnings - 1)) + (crop.m_producedProfit / crop.m_bestProfit)) / totalEarnings;                        
                    }
                }
            }
			
            // The crop count becomes the yield figure count/16 below; 8 crops give 0.5. It is not
            // clamped, so more than 16 crops go above 1.
            float bonus = cropsToSell.Count;
            if( cropsToSell != null && cropsToSell.Count > 0 )
            {
                // This assumes that all the crops to sell are of the same type, which is correct when they are initially loaded
                for( int index = 0; index < cropsToSell.Count; ++index )
                {	
                    Crop crop = cropsToSell[index];
					
                    // Each crop's profit is scaled by the market window's return for its type and
                    // shown as a profit effect at this object's position.
                    float price = InGameRoot.Instance.m_marketAccessWindow.CropReturn[crop.GetCropType];
					
                    InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition( this.transform.position, WorldResources.ResourceType.Economic_Profit, crop.ProducedProfit * price, true );
					
                    // Crops are removed from the harvested list while the loop walks the separate
                    // cropsToSell list, so the loop index is unaffected.
                    m_harvestedCrops.Remove( crop );
                }
            }
			
            m_marketAccessWindow.Setup( contact, Mathf.Clamp(totalCropReturn, 0f, 1f), bonus / 16.0f );
			
			
			// SCORING - Store these values to be used later in the results screen
			StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData( Game.Instance.RotundaLocation );
			// A new record is used when the contact has none; the write-back on the last line adds
			// a new entry or replaces the existing one under the contact key.
			StorageManager.MarketContactInfoData contactData = new StorageManager.MarketContactInfoData();
			if( locationData.m_marketContacts.ContainsKey( contact ) )
			{
				contactData = locationData.m_marketContacts[contact];
			}
			contactData.m_profitPercentages.Add(Mathf.Clamp(totalCropReturn, 0.0f, 1.0f));
			contactData.m_cropYields.Add(bonus / 16.0f);
			locationData.m_marketContacts[contact] = contactData;			
        }
    }
}
