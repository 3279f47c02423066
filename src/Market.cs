/*
 * Holds serializable market data: a cycle interval and a set of cycles, each listing contacts. A
 * contact names a crop type, a crop multiplier, extra resource effects, sprite names, and
 * thank-you text with primary and secondary quantities and units. The Market component itself adds
 * no behavior and passes each lifecycle call straight to Base.
 */
using UnityEngine; 


public class Market : Base
{
	[System.Serializable]
	public class MarketInfo
	{
		public float m_cycleInterval;

		public MarketCycle[] m_cycles; 
	}


	[System.Serializable]
	public class MarketCycle
	{
		public int m_cycleortOrder; 

		public MarketContactInfo[] m_contacts;
	}

	[System.Serializable]
	public class MarketCropInfo
	{
		public Crop.CropType m_cropType;
		/// <summary>
		/// Newly created entries start at 1.
		/// </summary>
		public float m_expectedMultiplier = 1f;
	}

	[System.Serializable]
	public class MarketContactInfo
	{
		public int m_contactSortOrder;

		public string m_name; 
		public string m_contactSpriteName; 
		public string m_resultSpriteName; 

		public string m_description;


		public Crop.CropType m_cropType;  

		/// <summary>
		/// Newly created contacts start at 1, like m_expectedMultiplier.
		/// </summary>
		public float m_cropMultiplier = 1f; 

		public WorldResources.TypeValuePair[] m_extraEffects; 

		public string m_benefitsDescription;
		public string m_thankYouText; 
		public string m_productName;  

		public string m_thankYouPrimaryUnits; 
		public string m_thankYouSecondaryUnits; 
		public float m_thankYouPrimaryQuantity;  
		public float m_thankYouSecondaryQuantity;   


	}

	public Market() {}

	public override  void Awake()
	{
		base.Awake(); 
	}

	public override  void Start()
	{
		base.Start(); 
	}

	// cleanup

	public override void OnDestroy()
	{
		base.OnDestroy(); 
	}

	public override void Reset()
	{
		base.Reset(); 
	}
}
