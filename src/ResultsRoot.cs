/*
 * Scene root for the results screen, reached through a lazily found static Instance. It holds
 * per-location tables of investment ripple effects, surplus contributions and minimum money
 * floors, and its lookups choose the table by Game.Instance.RotundaLocation. Awake marks the
 * current screen, hides both tutorials and loads the stage asset for the current location and
 * stage. Start changes the music track and calls ShowWindow(false) on the barrel diagram window.
 * OnDestroy drops its references and clears the static instance.
 */
using UnityEngine;

public class ResultsRoot : Base 
{
	public AudioClip m_musicAudioClip;
	public Camera m_uiCamera;
	public UIRoot m_uiRoot;
	public ResultsBarrelDiagramWindow m_barrelDiagramWindow;

	public GameObject m_surplusContributionTutorial;
	public GameObject m_rippleEffectsTutorial;

	[System.Serializable]
	public class InvestmentRippleEffectInfo
	{
		public Investment.InvestmentType m_investmentType = Investment.InvestmentType.None;
		public string m_investmentNameString;
		public string m_positiveString;
		public string m_negativeString;

		public WorldResources.TypeValuePair[] m_rippleEffects;
	};

	[System.Serializable]
	public class SurplusContributionInfo
	{
		public WorldResources.ResourceType m_resourceType = WorldResources.ResourceType.None;
		public string m_nameString;
		public string m_descriptionString;
		public int m_cost;

		public int m_resourceValue;
	};

	public InvestmentRippleEffectInfo[] m_kenyaInvestmentInfo;
	public InvestmentRippleEffectInfo[] m_indiaInvestmentInfo;
	public InvestmentRippleEffectInfo[] m_canadaInvestmentInfo;

	public SurplusContributionInfo[] m_kenyaSurplusContributionInfo;
	public SurplusContributionInfo[] m_indiaSurplusContributionInfo;
	public SurplusContributionInfo[] m_canadaSurplusContributionInfo;

	public StageAsset m_stageAsset;

	public int m_kenyaMinimumMoneyNeededToGrowCrops = 12000;
	public int m_indiaMinimumMoneyNeededToGrowCrops = 12000;
	public int m_canadaMinimumMoneyNeededToGrowCrops = 12000;

	private static ResultsRoot m_instance = null;
	/// <summary>
	/// On first access it finds a ResultsRoot in the scene and caches it, or caches null when none
	/// exists. Quitting and OnDestroy clear the cache, so the next access searches again.
	/// </summary>
	public static ResultsRoot Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = GameObject.FindObjectOfType(typeof(ResultsRoot)) as ResultsRoot;
			}

			return m_instance;
		}
	}

	void OnApplicationQuit() 
	{
		// release reference on exit
		m_instance = null; 
	}

	public override void Awake()
	{
		base.Awake();

		ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.Results);

		string stageDirectory = string.Empty;

		// RotundaStage is zero-based here: India with stage 4 loads
		// "Rotunda/India/Stages/Stage005". A location not listed leaves the path empty.
		int levelNumber = Game.Instance.RotundaStage + 1;

		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Canada:
				stageDirectory = "Rotunda/Canada/Stages/Stage" + levelNumber.ToString("D3");
				break;
			
			case Global.RotundaLocation.Kenya:
				stageDirectory = "Rotunda/Kenya/Stages/Stage" + levelNumber.ToString("D3");
				break;

			case Global.RotundaLocation.India:
				stageDirectory = "Rotunda/India/Stages/Stage" + levelNumber.ToString("D3");
				break;
		}

		m_surplusContributionTutorial.SetActive(false);
		m_rippleEffectsTutorial.SetActive(false);

		// The as-cast yields null when no StageAsset is found at that path.
		m_stageAsset = Resources.Load(stageDirectory, typeof(StageAsset)) as StageAsset;
	}

	public override void Start()
	{
		base.Start();

		if (m_musicAudioClip != null)
		{
			AudioManager.Instance.ChangeMusicTrack(m_musicAudioClip, true, 2.0f, 2.0f);
		}

		m_barrelDiagramWindow.ShowWindow(false);
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();

		m_musicAudioClip = null;
		m_uiCamera = null;
		m_uiRoot = null;
		m_barrelDiagramWindow = null;

		m_surplusContributionTutorial = null;
		m_rippleEffectsTutorial = null;

		m_kenyaInvestmentInfo = null;
		m_indiaInvestmentInfo = null;
		m_canadaInvestmentInfo = null;

		m_kenyaSurplusContributionInfo = null;
		m_indiaSurplusContributionInfo = null;
		m_canadaSurplusContributionInfo = null;

		m_stageAsset = null;

		m_instance = null; 
	}

	public WorldResources.TypeValuePair[] GetRippleEffectsForInvestmentType(Investment.InvestmentType investmentType)
	{
		InvestmentRippleEffectInfo[] investmentInfo = null;

		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
				investmentInfo = Instance.m_kenyaInvestmentInfo;
				break;
			
			case Global.RotundaLocation.India:
				investmentInfo = Instance.m_indiaInvestmentInfo;
				break;

			case Global.RotundaLocation.Canada:
				investmentInfo = Instance.m_canadaInvestmentInfo;
				break;
		}
		
		// The first entry with a matching type wins. With no match, an empty array comes back, so
		// callers can iterate without a null check.
		foreach (InvestmentRippleEffectInfo info in investmentInfo)
		{
			if (info.m_investmentType == investmentType)
			{
				return info.m_rippleEffects;
			}
		}

		return new WorldResources.TypeValuePair[0];
	}

	public InvestmentRippleEffectInfo GetInvestmentRippleEffectInfoForInvestmentType(Investment.InvestmentType investmentType)
	{
		InvestmentRippleEffectInfo[] investmentInfo = null;

		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
				investmentInfo = Instance.m_kenyaInvestmentInfo;
				break;
			
			case Global.RotundaLocation.India:
				investmentInfo = Instance.m_indiaInvestmentInfo;
				break;

			case Global.RotundaLocation.Canada:
				investmentInfo = Instance.m_canadaInvestmentInfo;
				break;
		}
		
		// Same search as above, but no match returns null; the ripple-effect window's Setup checks
		// for that.
		foreach (InvestmentRippleEffectInfo info in investmentInfo)
		{
			if (info.m_investmentType == investmentType)
			{
				return info;
			}
		}
		
		return null;
	}


	/// <summary>
	/// A location not listed returns null.
	/// </summary>
	public SurplusContributionInfo[] GetSurplusContributionInfo()
	{
		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
				return m_kenyaSurplusContributionInfo;
			
			case Global.RotundaLocation.India:
				return m_indiaSurplusContributionInfo;

			case Global.RotundaLocation.Canada:
				return m_canadaSurplusContributionInfo;
		}

		return null;
	}

	public int GetMinimumMoneyNeededToGrowCrops()
	{
		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
				return m_kenyaMinimumMoneyNeededToGrowCrops;
			
			case Global.RotundaLocation.India:
				return m_indiaMinimumMoneyNeededToGrowCrops;

			case Global.RotundaLocation.Canada:
				return m_canadaMinimumMoneyNeededToGrowCrops;
		}

		// A location not listed falls back to the Canada floor. Each floor defaults to 12000 and
		// can be changed in the inspector.
		return m_canadaMinimumMoneyNeededToGrowCrops;
	}
}
