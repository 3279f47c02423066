/*
 * Makes a world object into a purchasable investment. It tracks whether the investment is bought
 * and swaps its renderer between a pre-purchase material and its own materials. On purchase it
 * adds its effect values to static scales on InGameWorld and to fields of linked WorldObjects.
 * Awake checks stage availability, captures materials, clones a marker and resets the investment
 * to unpurchased; Update keeps visibility and the marker in step with water pain and an optional
 * controlling node. Gameplay and Deserialize both change state through SetPurchased, and Serialize
 * and Deserialize store only the purchased flag per location.
 */
using UnityEngine;
using System.Collections.Generic;

public class Investment : Base
{
	/************************************************************************************/
	/*																					*/
	/* Public Datastructures															*/
	/*																					*/
	/************************************************************************************/
	public enum InvestmentType 
	{
		/// <summary>
		/// None marks an unassigned investment; the named values count up from zero.
		/// </summary>
		None = -1,
		Kenya_ConvertWildlifeReserve = 0,
		Kenya_PlantHedgerowTrees,
		Kenya_RoadRehabilitation,
		Kenya_WaterHarvestingStructure,
		Kenya_CommunityWaterWells,
		Kenya_CellPhoneTower,
		Kenya_SchoolExpansion,
		India_SponsorLocalAgricultureSchool,
		India_AddLivestock,
		India_InstallDripIrrigation,
		India_TigerSanctuary,
		India_RiceProcessingCooperative,
		India_SolarPoweredElectricalCentre,
		Canada_ResearchNewCropVarieties,
		Canada_PurchaseNewSeedVarieties,
		Canada_WetlandRestoration,
		Canada_InvestInLocalHospital,
		Canada_WindTurbines,
		Canada_CanolaOilProcessFacility,
		Canada_WeatherMonitoringStation,
	}
	
	/// <summary>
	/// Each kind maps to one static accumulator on InGameWorld in the two Apply world-effect
	/// methods.
	/// </summary>
	public enum WorldEffectType
	{
		ProfitPercentage,
		YieldsPercentage,
		NutritionRequiredPercentage,
		CropSeedCostPercentage,
		NutrientsCostPercentage,
		WaterQuantityMaxIncrease,
		WaterReplenishPercentage,
		WaterCropConsumptionPercentage,
		JobsMinimumBaseLine,
	}
	
	[System.Serializable]
	public class WorldEffect
	{
		public WorldEffectType	m_type;
		public float			m_value;
	}
	
	/// <summary>
	/// Object effects go to fields on the WorldObjects in m_immediateObjectsToEffect rather than to
	/// the world.
	/// </summary>
	public enum ObjectEffectType
	{
		WaterCropConsumptionPercentage,
		YieldsPercentage,
		ProfitPercentage,
		CropSeedCostPercentage,
	}
	
	[System.Serializable]
	public class ObjectEffect
	{
		public ObjectEffectType	m_type;
		public float			m_value;
	}
	
	/// <summary>
	/// Adds m_value to the profit scale that m_object keeps for one crop type.
	/// </summary>
	[System.Serializable]
	public class PerCropProfitObjectEffect
	{
		public WorldObject		m_object;
		public Crop.CropType	m_cropType;
		public float			m_value;
	}
	
	/************************************************************************************/
	/*																					*/
	/* Public Member Data																*/
	/*																					*/
	/************************************************************************************/
	public InvestmentType	m_investmentType = InvestmentType.None;

	/// <summary>
	/// Read only in Awake when the investment isn't yet available; it then also hides the objects
	/// that a purchase would disable.
	/// </summary>
	public bool				m_hideLinkedObjectsWhenNotAvailable = true;
	
	public string			m_headerString;
	public string			m_bodyString;
	
	public int				m_cost;
	
	public WorldResources.TypeValuePair[]	m_immediateEffects;
	public WorldResources.TypeValuePair[]	m_rippleEffects;
	/// <summary>
	/// Read only by CalculateRecommendationScore, which scores these values rather than applying
	/// them.
	/// </summary>
	public WorldResources.TypeValuePair[]	m_recommendationEffects;
	public WorldEffect[]					m_immediateWorldEffects;
	public WorldEffect[]					m_rippleWorldEffects;
	public ObjectEffect[]					m_immediateObjectEffects;
	public PerCropProfitObjectEffect[]		m_immediatePerCropProfitObjectEffects;
	public WorldObject[]					m_immediateObjectsToEffect;
	public GameObject[]						m_objectToEnableAfterPurchase;
	public GameObject[]						m_objectToDisableAfterPurchase;
	
	public bool								m_hideSelfAfterPurchase = false;
	
	/// <summary>
	/// When true, the investment starts hidden and Update shows it once InGameWorld reports water
	/// pain; it also stops Update from switching the marker back on.
	/// </summary>
	public bool								m_hideUntilWaterPain = false;
	
	/// <summary>
	/// When set, the investment's visibility follows this node's activeInHierarchy, checked every
	/// frame.
	/// </summary>
	public GameObject						m_showAndHideInvestmentBasedOnThisNode = null;

	public Vector3							m_particleEffectOffset = Vector3.zero;

	public Material							m_prePurchaseMaterial = null;
	
	/// <summary>
	/// Compared against RotundaStage + 1 in Awake.
	/// </summary>
	public int								m_availableOnStage = 0;

	public string							m_positivesString;
	public string							m_negativesString;
	
	/************************************************************************************/
	/*																					*/
	/* Private Member Data																*/
	/*																					*/
	/************************************************************************************/	
	private	bool						m_isPurchased = false;
	private	bool						m_isInvestmentVisible = true;
	private	Material[]					m_purchasedMaterials = null;
	private	Material[]					m_prePurchasedMaterials = null;
	/// <summary>
	/// Once-only guards: each Apply method sets its flag before adding, so repeat calls, including
	/// a later repurchase, add nothing.
	/// </summary>
	private bool						m_appliedImmediateWorldEffects = false;
	private bool						m_appliedRippleWorldEffects = false;
	private	bool						m_appliedImmediateObjectEffects = false;
	private float						m_calculatedRecommendationScore = 0;
	private InGameInvestmentMarker 		m_investmentMarker = null;
	
	/************************************************************************************/
	/*																					*/
	/* Awake()																			*/
	/*																					*/
	/************************************************************************************/
	public override void Awake()
	{
		base.Awake();
		
		this.gameObject.layer = LayerMask.NameToLayer( "SelectableWorldObject" );
		
		// At stage 0, investments with m_availableOnStage 0 or 1 are available; one with 2 is
		// deactivated until stage 1.
		bool b_isAvailable = ( m_availableOnStage <= ( Game.Instance.RotundaStage + 1 ) ); 
		if ( b_isAvailable == false ) 
		{
			// Returning early skips material capture, marker creation and the initial SetPurchased
			// call.
			this.gameObject.SetActive( false );
			
			foreach ( GameObject selectedObject in m_objectToEnableAfterPurchase )
			{
				selectedObject.SetActive( false );
			}
			
			if ( m_hideLinkedObjectsWhenNotAvailable )
			{
				foreach ( GameObject selectedObject in m_objectToDisableAfterPurchase )
				{
					selectedObject.SetActive( false );
				}
			}
			
			return;
		}
		
		// Captures the renderer's starting materials once as the purchased look, and builds a
		// one-element array from a copy of m_prePurchaseMaterial as the unpurchased look;
		// SetupMaterials swaps between the two.
		if ( m_prePurchasedMaterials == null )
		{
			Renderer foundRenderer = this.gameObject.GetComponentInChildren<Renderer>();
			if ( foundRenderer != null )
			{
				m_purchasedMaterials = new Material[ foundRenderer.materials.Length ];
			
				for ( int i = 0; i < foundRenderer.materials.Length; i++ )
				{
					m_purchasedMaterials[ i ] = foundRenderer.materials[ i ];
				}
			
				m_prePurchasedMaterials = new Material[ 1 ];
				m_prePurchasedMaterials[ 0 ] = new Material( m_prePurchaseMaterial );
			}
		}
		
		// Each investment gets its own copy of the location's marker template, parented next to
		// the template and bound to this investment through Setup.
		GameObject duplicateInvestmentMarker = (GameObject)GameObject.Instantiate( InGameWorldLocation.Instance.m_investmentMarker.gameObject );	
		if ( duplicateInvestmentMarker != null )
		{
			duplicateInvestmentMarker.transform.parent = InGameWorldLocation.Instance.m_investmentMarker.transform.parent;
			duplicateInvestmentMarker.transform.position = Vector3.zero;
			duplicateInvestmentMarker.transform.localScale = Vector3.one;
			
			m_investmentMarker = duplicateInvestmentMarker.GetComponent<InGameInvestmentMarker>();
			m_investmentMarker.Setup( this );
		}
		
		// Must come after marker creation, because ShowInvestment toggles the marker.
		if ( m_hideUntilWaterPain == true )
		{
			ShowInvestment( false );
		}
		
		// Starts unpurchased: no effects fire because there's no false-to-true change, but linked
		// objects take their pre-purchase states and the pre-purchase material is applied.
		SetPurchased( false, true );
	}
	
	/************************************************************************************/
	/*																					*/
	/* Start()																			*/
	/*																					*/
	/************************************************************************************/
	public override void Start()
	{
		base.Start();
		
		this.gameObject.layer = LayerMask.NameToLayer( "SelectableWorldObject" );
		
		// Reapplies the material set that matches the current purchase state.
		SetupMaterials();
		
		// if showandhide is defined, then we start at the current state of that object
		if ( m_showAndHideInvestmentBasedOnThisNode != null )
		{
			bool setVisible = m_showAndHideInvestmentBasedOnThisNode.activeInHierarchy;
			
			ShowInvestment( setVisible );
		}
	}

	/************************************************************************************/
	/*																					*/
	/* OnDestroy()																		*/
	/*																					*/
	/************************************************************************************/
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		// Drops references to the arrays and materials; no effects are reverted here.
		m_immediateEffects = null;
		m_rippleEffects = null;
		m_recommendationEffects = null;
		m_immediateWorldEffects = null;
		m_rippleWorldEffects = null;
		m_immediateObjectEffects = null;
		m_immediatePerCropProfitObjectEffects = null;
		m_immediateObjectsToEffect = null;
		m_objectToEnableAfterPurchase = null;
		m_objectToDisableAfterPurchase = null;
		m_showAndHideInvestmentBasedOnThisNode = null;
		m_prePurchaseMaterial = null;
		m_purchasedMaterials = null;
		m_prePurchasedMaterials = null;
		
		m_investmentMarker = null;
	}

	/************************************************************************************/
	/*																					*/
	/* Reset()																			*/
	/*																					*/
	/************************************************************************************/
	public override void Reset()
	{
		base.Reset();
	}
	
	/************************************************************************************/
	/*																					*/
	/* Update()																			*/
	/*																					*/
	/************************************************************************************/
	void Update()
	{
		// The marker should show only while unpurchased and, when a controlling node is set, only
		// while that node is active.
		bool b_setInvestmentMarkerOn = ( m_isPurchased == false );
		
		// Reveals the investment after water pain. ShowInvestment also turns the marker on, but
		// for a purchased investment the marker check below turns it off again in the same frame.
		if ( m_isInvestmentVisible == false && m_hideUntilWaterPain == true && InGameWorld.Instance.HasFeltWaterPain == true )
		{
			ShowInvestment( true );
		}
		
		if ( m_showAndHideInvestmentBasedOnThisNode != null )
		{
			if ( m_isInvestmentVisible != m_showAndHideInvestmentBasedOnThisNode.activeInHierarchy )
			{
				ShowInvestment( m_showAndHideInvestmentBasedOnThisNode.activeInHierarchy );
			}
			
			if ( m_isInvestmentVisible == false )
			{
				b_setInvestmentMarkerOn = false;
			}
		}
		
		// The marker is switched only on a mismatch. It is never switched on here while
		// hide-until-water-pain is set, so such markers appear only through ShowInvestment.
		if ( m_investmentMarker.gameObject.activeSelf == true )
		{
			if ( b_setInvestmentMarkerOn == false )
			{
				m_investmentMarker.gameObject.SetActive( false );
			}
		}
		else
		{
			if ( b_setInvestmentMarkerOn == true && m_hideUntilWaterPain == false )
			{
				m_investmentMarker.gameObject.SetActive( true );
			}
		}
	}
	
	/************************************************************************************/
	/*																					*/
	/* SetPurchased()																	*/
	/*																					*/
	/************************************************************************************/
	public void SetPurchased( bool purchased, bool applyEffect = true )
	{
		// Keeps the previous state so that effects fire only on a false-to-true change; setting
		// false later doesn't undo anything already added.
		bool oldPurchased = m_isPurchased;
		
		m_isPurchased = purchased;
		
		SetupMaterials();
		
		// Deserialize passes applyEffect false, so loading a purchased investment shows no
		// particles.
		if ( applyEffect == true && oldPurchased == false && m_isPurchased == true )
		{
			foreach ( WorldResources.TypeValuePair effect in m_immediateEffects )
			{
				if ( effect.m_value != 0 )
				{
					InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition( transform.position + m_particleEffectOffset, effect.m_type, effect.m_value, true );
				}
			}
		}
		
		if ( oldPurchased == false && m_isPurchased == true )
		{
			// World and object effects apply whatever applyEffect is, so a loaded purchased
			// investment gets them too; their once-flags prevent double counting.
			ApplyImmediateWorldEffects();
			ApplyImmediateObjectEffects();
		}
		
		// Panels are collected without duplicates, so each refreshes once after all objects are
		// toggled.
		List<UIPanel>	refreshP = new List<UIPanel>();
		
		if ( m_objectToEnableAfterPurchase != null )
		{
			foreach ( GameObject selectedObject in m_objectToEnableAfterPurchase )
			{
				bool b_setActive = m_isPurchased;
				if ( selectedObject != null )
				{
					selectedObject.SetActive( b_setActive );
					
					// On load, newly enabled objects restore their children's saved state through
					// DeserializeChildren; during play, their parent UI panels are refreshed
					// instead.
					if ( applyEffect == false )
					{
						if ( b_setActive == true )
						{
							InGameWorld.Instance.DeserializeChildren( selectedObject );
						}
					}
					else
					{
						UIPanel panel = NGUITools.FindInParents<UIPanel>( selectedObject );
						if ( panel != null && refreshP.Contains( panel ) == false ) refreshP.Add( panel );
					}
				}
			}
		}
		
		foreach ( UIPanel p in refreshP )
		{
			p.Refresh();	
		}
		
		if ( m_objectToDisableAfterPurchase != null )
		{
			foreach ( GameObject selectedObject in m_objectToDisableAfterPurchase )
			{
				// The disable list is the inverse of the enable list: its objects are active only
				// while unpurchased.
				bool b_setActive = ( m_isPurchased == false );
			
				selectedObject.SetActive( b_setActive );
			}
		}
		
		// Hiding itself also clears the selection, so the hidden investment doesn't stay selected.
		if ( m_hideSelfAfterPurchase == true && m_isPurchased == true )
		{
			ShowInvestment( false );
			InGameWorld.Instance.SelectGameObject( null );
		}
	}
	
	public void SetupMaterials()
	{
		// Unpurchased investments show the pre-purchase (ghosted) look, purchased ones their own.
		Renderer foundRenderer = this.gameObject.GetComponentInChildren<Renderer>();
		// Does nothing until Awake has captured materials, which never happens if the investment
		// was unavailable and Awake returned early.
		if ( foundRenderer != null && m_prePurchasedMaterials != null )
		{
			foundRenderer.materials = m_isPurchased ? m_purchasedMaterials : m_prePurchasedMaterials;
		}
	}
	
	/************************************************************************************/
	/*																					*/
	/* ApplyImmediateWorldEffects														*/
	/*																					*/
	/* Immediate effects are the ones that only get applied once the investment is 		*/
	/* purchased 																		*/
	/*																					*/
	/************************************************************************************/
	public void ApplyImmediateWorldEffects()
	{
		if ( m_appliedImmediateWorldEffects == true ) return;
		
		m_appliedImmediateWorldEffects = true;
		
		foreach ( WorldEffect effect in m_immediateWorldEffects)
		{
			switch ( effect.m_type )
			{
				// Values add to static scales shared by every investment; for example, two
				// purchases with ProfitPercentage 0.1 raise m_investmentProfitScale by 0.2.
				case WorldEffectType.ProfitPercentage:						InGameWorld.m_investmentProfitScale += effect.m_value;				break;
				case WorldEffectType.YieldsPercentage:						InGameWorld.m_investmentYieldsScale += effect.m_value;				break;
				case WorldEffectType.NutritionRequiredPercentage:			InGameWorld.m_investmentNutritionRequiredScale += effect.m_value;	break;
				case WorldEffectType.CropSeedCostPercentage:				InGameWorld.m_investmentCropSeedCostScale += effect.m_value;		break;
				case WorldEffectType.NutrientsCostPercentage:				InGameWorld.m_investmentNutrientsCostScale += effect.m_value;		break;
				// Unlike the ripple version, this also raises the current water amount by the same
				// value, so +50 maximum gives +50 water at once.
				case WorldEffectType.WaterQuantityMaxIncrease:
					InGameWorld.m_investmentWaterQuantityMaxIncrease += effect.m_value;
					InGameWorld.Instance.WaterAmount += effect.m_value;
					break;
				case WorldEffectType.WaterReplenishPercentage:				InGameWorld.m_investmentWaterReplenishScale += effect.m_value;		break;
				case WorldEffectType.WaterCropConsumptionPercentage:		InGameWorld.m_investmentWaterCropConsumptionScale += effect.m_value;	break;
				case WorldEffectType.JobsMinimumBaseLine:					InGameWorld.m_investmentJobsMinimumBaseLine += effect.m_value;		break;
			}
		}
	}

	/// <summary>
	/// Same accumulation as the immediate version, except that WaterQuantityMaxIncrease leaves
	/// WaterAmount alone; Deserialize calls it only for investments loaded as purchased.
	/// </summary>
	public void ApplyRippleWorldEffects()
	{
		if ( m_appliedRippleWorldEffects == true ) return;
		
		m_appliedRippleWorldEffects = true;
		
		foreach ( WorldEffect effect in m_rippleWorldEffects)
		{
			switch ( effect.m_type )
			{
				case WorldEffectType.ProfitPercentage:						InGameWorld.m_investmentProfitScale += effect.m_value;				break;
				case WorldEffectType.YieldsPercentage:						InGameWorld.m_investmentYieldsScale += effect.m_value;				break;
				case WorldEffectType.NutritionRequiredPercentage:			InGameWorld.m_investmentNutritionRequiredScale += effect.m_value;	break;
				case WorldEffectType.CropSeedCostPercentage:				InGameWorld.m_investmentCropSeedCostScale += effect.m_value;		break;
				case WorldEffectType.NutrientsCostPercentage:				InGameWorld.m_investmentNutrientsCostScale += effect.m_value;		break;
				case WorldEffectType.WaterQuantityMaxIncrease:				InGameWorld.m_investmentWaterQuantityMaxIncrease += effect.m_value;	break;
				case WorldEffectType.WaterReplenishPercentage:				InGameWorld.m_investmentWaterReplenishScale += effect.m_value;		break;
				case WorldEffectType.WaterCropConsumptionPercentage:		InGameWorld.m_investmentWaterCropConsumptionScale += effect.m_value;	break;
				case WorldEffectType.JobsMinimumBaseLine:					InGameWorld.m_investmentJobsMinimumBaseLine += effect.m_value;		break;
			}
		}
	}
	
	/// <summary>
	/// Each effect value is added to the matching field of every object in
	/// m_immediateObjectsToEffect; two effects and three objects make six additions.
	/// </summary>
	public void ApplyImmediateObjectEffects()
	{
		if ( m_appliedImmediateObjectEffects == true ) return;
		
		m_appliedImmediateObjectEffects = true;
		
		if ( m_immediateObjectEffects != null )
		{
			foreach ( ObjectEffect effect in m_immediateObjectEffects )
			{
				switch ( effect.m_type )
				{
					case ObjectEffectType.WaterCropConsumptionPercentage:
						foreach ( WorldObject selectedObject in m_immediateObjectsToEffect )
						{
							selectedObject.m_investmentWaterCropConsumptionScale += effect.m_value;
						}
						
						// Stores the current water amount back again right after the consumption
						// scales change; the value itself is unchanged.
						InGameWorld.Instance.WaterAmount = InGameWorld.Instance.WaterAmount;
						break;
					case ObjectEffectType.YieldsPercentage:
						foreach ( WorldObject selectedObject in m_immediateObjectsToEffect )
						{
							selectedObject.m_investmentYieldsScale += effect.m_value;
						}
						break;
					case ObjectEffectType.ProfitPercentage:
						foreach ( WorldObject selectedObject in m_immediateObjectsToEffect )
						{
							selectedObject.m_investmentProfitScale += effect.m_value;
						}
						break;
					case ObjectEffectType.CropSeedCostPercentage:
						foreach ( WorldObject selectedObject in m_immediateObjectsToEffect )
						{
							selectedObject.m_investmentCropSeedCostScale += effect.m_value;
						}
						break;
				}
			}
		}
		
		// per crop effects
		if ( m_immediatePerCropProfitObjectEffects != null )
		{
			foreach ( PerCropProfitObjectEffect effect in m_immediatePerCropProfitObjectEffects )
			{
				// Fetches this crop type's modifier from the object, passing true, and raises its
				// profit scale by m_value.
				WorldObject.PerCropTypeProfitModifier modifier = effect.m_object.GetPerCropTypeProfitModifier( effect.m_cropType, true );
				modifier.m_profitScale += effect.m_value;
			}
		}
	}
	
	/************************************************************************************/
	/*																					*/
	/* CalculateRecommendationScore()													*/
	/*																					*/
	/************************************************************************************/
	public float CalculateRecommendationScore()
	{
		ResultsBarrelDiagram2D 	barrelDiagram2D = InGameRoot.Instance.m_barrelDiagram2D;
		WorldResources		worldResources = InGameWorld.Instance.m_worldResources;
		
		m_calculatedRecommendationScore = 0;
		
		// calculate how much each recommendation value balances the barrel
		if ( m_recommendationEffects != null )
		{
			foreach ( WorldResources.TypeValuePair effect in m_recommendationEffects )
			{
				// Inactive staves add nothing to the score.
				if ( barrelDiagram2D.IsStaveActive( effect.m_type ) == false ) continue;
				
				// invalue is the current normalized level; outValue is the same call with the
				// effect's value passed as the third argument.
				float invalue = barrelDiagram2D.GetNormalizedResourceValueForBarrel( worldResources, effect.m_type, 0f );
				float outValue = barrelDiagram2D.GetNormalizedResourceValueForBarrel( worldResources, effect.m_type, effect.m_value );
				
				// The score rewards both a low current level and the gain: in 0.4 and out 0.6 give
				// 0.6 + 0.2 = 0.8, while a full stave with no gain gives 0.
				m_calculatedRecommendationScore += 1.0f - invalue;
				m_calculatedRecommendationScore += outValue - invalue;
			}
		}
		
		// The result is also cached in m_calculatedRecommendationScore.
		return m_calculatedRecommendationScore;
	}
	
	/************************************************************************************/
	/*																					*/
	/* ShowInvestment()																	*/
	/*																					*/
	/* This will render the investment object visible or not depending on the param		*/
	/*																					*/
	/************************************************************************************/
	public void ShowInvestment( bool value )
	{
		// A purchased self-hiding investment stays hidden; requests to hide still go through.
		if ( value == true && m_hideSelfAfterPurchase == true && m_isPurchased == true ) 
		{
			return;
		}
		
		m_isInvestmentVisible = value;
		
		// Only the first Renderer found is toggled, while every collider on the object and its
		// children is toggled.
		Renderer objRenderer = this.gameObject.GetComponentInChildren<Renderer>();
		if ( objRenderer != null )
		{
			objRenderer.enabled = value;
		}
		
		BoxCollider objCollider = this.gameObject.GetComponent<BoxCollider>();
		if ( objCollider != null )
		{
			objCollider.enabled = value;
		}
		
		Collider[] foundColliders = this.gameObject.GetComponentsInChildren<Collider>();
		foreach ( Collider collider in foundColliders )
		{
			collider.enabled = value;
		}

		// The marker follows visibility directly; Update then turns it off for purchased
		// investments.
		m_investmentMarker.gameObject.SetActive( value );
	}
	
	public bool IsPurchased
	{
		get
		{
			return m_isPurchased;
		}
	}
	
	public bool CanPurchase
	{
		get
		{
			if ( m_isPurchased == true ) return false;
			
			int cheapestCropCost = InGameWorldLocation.Instance.CostOfCheapestCrop;
			
			// Requires enough profit left to still buy the cheapest crop. Profit 500, cheapest
			// crop 100 and cost 400 give 400 >= 400, so true; a cost of 401 gives false. The cast
			// drops any fraction of profit first.
			return ( (int)InGameWorld.Instance.m_worldResources.GetValue( WorldResources.ResourceType.Economic_Profit ) - cheapestCropCost >= m_cost );
		}
	}
	
	public bool IsVisible
	{
		get
		{
			return m_isInvestmentVisible;
		}
	}
	
	public override void Serialize()
	{	
		base.Serialize();
		
		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData( Game.Instance.RotundaLocation );
		if ( locationData != null )
		{
			// Only the purchase flag is saved, keyed by serialization id within the current
			// location's data; the lookup passes true here and false in Deserialize.
			StorageManager.InvestmentData investmentData = locationData.GetInvestmentData( this.GetSerializationId(), true );
			
			if ( investmentData != null )
			{
				investmentData.m_isPurchased = m_isPurchased;
			}
		}
	}
	
	public override void Deserialize()
	{
		base.Deserialize();

		bool isPurchased = false;
		
		// Kenya stage 0 ignores any saved record, so every investment there loads unpurchased.
		bool loadingInitialKenyaStageZero = ( Game.Instance.RotundaLocation == Global.RotundaLocation.Kenya && Game.Instance.RotundaStage == 0 );
		
		if ( loadingInitialKenyaStageZero == false )
		{
			StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData( Game.Instance.RotundaLocation );
		
			if ( locationData != null )
			{
				StorageManager.InvestmentData investmentData = locationData.GetInvestmentData( this.GetSerializationId(), false );
			
				if ( investmentData != null )
				{
					isPurchased = investmentData.m_isPurchased;
				}
			}
		}
		
		// With applyEffect false there are no particles, and newly enabled linked objects get
		// DeserializeChildren; immediate world and object effects still apply if the investment is
		// purchased.
		SetPurchased( isPurchased, false );
		
		if ( isPurchased == true )
		{
			// Ripple world effects are added only on this load path.
			ApplyRippleWorldEffects();
		}
	}
}
