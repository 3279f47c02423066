/*
 * Fills a results popup that shows how one kind of investment, or one market contact, shifts world
 * resources, and later applies those shifts to the barrel diagram. Awake records the authored
 * local positions of the icon widgets and both container roots, so that Setup's layout shifts are
 * computed from fixed values. One of the two Setup overloads must run first: each stores the
 * diagram and a ripple-effect record, and SetupIcon colours each icon from the diagram's stave
 * data. ApplyRippleEffectsToWorldResources reads the stored record, scales each effect by the
 * stored investment count, and redraws the diagram.
 */
using UnityEngine;
using System.Linq;

public class ResultsBarrelDiagramWindowRippleEffect : Base 
{
	[System.Serializable]
	public class InvestmentResourceIcon
	{
		public GameObject m_root;
		public UISprite m_backgroundSprite;

		public UISprite m_arrowSprite;

		public UISprite m_iconSprite;

		[HideInInspector]
		public Vector3 m_defaultPosition;
	};

	/// <summary>
	/// Icons are used by slot: the investment Setup puts positive effects in slots 0 and 1 and
	/// negative ones from slot 2 upward, and the market-contact Setup uses slot 4, so the array
	/// needs at least five entries for that path.
	/// </summary>
	public InvestmentResourceIcon[] m_icons;

	// text labels
	public UILabel m_investmentNameLabel;
	public UILabel m_positiveLabel;
	public UILabel m_negativeLabel;
	public UILabel m_marketContactLabel;
	public UILabel m_marketContactResultLabel;

	// pictures
	public UISprite m_investmentPicture;
	public UISprite m_marketContactPicture;
	public UISprite m_marketResultPicture;

	// container gameObjects
	public GameObject m_positivesRoot;
	public GameObject m_negativesRoot;
	public GameObject m_marketContactRoot;

	private ResultsBarrelDiagram2D m_barrelDiagram;

	private ResultsRoot.InvestmentRippleEffectInfo m_rippleEffectInfo;

	private Vector3 m_positivesRootDefaultPosition;
	private Vector3 m_negativesRootDefaultPosition;
	/// <summary>
	/// Multiplier applied to every effect in ApplyRippleEffectsToWorldResources; the market-contact
	/// Setup fixes it at 1.
	/// </summary>
	private int m_numberOfInvestmentsOfThisType;

	public override void Awake()
	{
		base.Awake();

		// Captured once, before any Setup moves the roots, so each layout change offsets from the
		// authored position instead of piling up on the last one.
		m_positivesRootDefaultPosition = m_positivesRoot.transform.localPosition;
		m_negativesRootDefaultPosition = m_negativesRoot.transform.localPosition;

		foreach (InvestmentResourceIcon icon in m_icons)
		{
			icon.m_defaultPosition = icon.m_root.transform.localPosition;
		}
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
	}

	// similar to passing a window ref - pass the finished diagram to modify, and the type of resource modified - window will get ripple effect for resource, tell the diagram to modify itself,
	// show a gui to make it look pretty
	public void Setup(Investment.InvestmentType investmentType, int numberOfInvestmentsOfThisType, ResultsBarrelDiagram2D barrelDiagram)
	{
		m_barrelDiagram = barrelDiagram;
		m_numberOfInvestmentsOfThisType = numberOfInvestmentsOfThisType;

		// get ripple effects
		m_rippleEffectInfo = ResultsRoot.Instance.GetInvestmentRippleEffectInfoForInvestmentType(investmentType);
		// With no record for this type and location, the method returns before any widget changes
		// and m_rippleEffectInfo stays null, which also turns ApplyRippleEffectsToWorldResources
		// into a no-op.
		if (m_rippleEffectInfo == null)
		{
			return;
		}

		// setup labels
		m_positiveLabel.text = m_rippleEffectInfo.m_positiveString;
		m_negativeLabel.text = m_rippleEffectInfo.m_negativeString;
		m_investmentNameLabel.text = m_rippleEffectInfo.m_investmentNameString;

		m_investmentPicture.gameObject.SetActive(true);

		// reset all stat widgets
		foreach (InvestmentResourceIcon icon in m_icons)
		{
			// Every icon is hidden first so none from an earlier Setup lingers; SetupIcon
			// reactivates only the slots that get filled.
			icon.m_root.SetActive(false);
		}

		// show the ripple effect stuff
		int numberOfPositives = 0;
		int numberOfNegatives = 0;

		foreach (WorldResources.TypeValuePair rippleEffect in m_rippleEffectInfo.m_rippleEffects)
		{
			// Zero counts as positive. The two signs fill separate slot ranges in list order:
			// effects +2, -1, +3 land in slots 0, 2 and 1.
			if (rippleEffect.m_value >= 0.0f) // positive case
			{
				SetupIcon(m_icons[numberOfPositives], rippleEffect);
				++numberOfPositives;
			}
			else
			{
				SetupIcon(m_icons[2 + numberOfNegatives], rippleEffect);
				++numberOfNegatives;
			}
		}

		// A group's root is shown only when at least one effect of that sign exists.
		m_positivesRoot.gameObject.SetActive(numberOfPositives > 0);
		m_negativesRoot.gameObject.SetActive(numberOfNegatives > 0);

		// When only one group is visible it is moved toward the middle: positives drop 60 units
		// and negatives rise 100, both from the Awake positions. When both or neither are visible,
		// both roots return to their saved positions.
		if (m_positivesRoot.gameObject.activeSelf && !m_negativesRoot.gameObject.activeSelf)
		{
			m_positivesRoot.transform.localPosition = m_positivesRootDefaultPosition + new Vector3(0.0f, -60.0f, 0.0f);
		}
		else if (m_negativesRoot.gameObject.activeSelf && !m_positivesRoot.gameObject.activeSelf)
		{
			m_negativesRoot.transform.localPosition = m_negativesRootDefaultPosition + new Vector3(0.0f, 100.0f, 0.0f);
		}
		else
		{
			m_positivesRoot.transform.localPosition = m_positivesRootDefaultPosition;
			m_negativesRoot.transform.localPosition = m_negativesRootDefaultPosition;
		}

		// set picture
		string spriteName = string.Empty;
		// The location picks a sprite prefix; a location not listed here leaves the prefix empty.
		switch (Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
				spriteName = "investment_kenya_";
				break;
			case Global.RotundaLocation.India:
				spriteName = "investment_india_";
				break;
			case Global.RotundaLocation.Canada:
				spriteName = "investment_canada_";
				break;
		}
		// The suffix is the enum value plus one, padded to two digits: in Kenya, a type with value
		// 2 gives "investment_kenya_03".
		spriteName += ((int)m_rippleEffectInfo.m_investmentType + 1).ToString("D2");
		m_investmentPicture.spriteName = spriteName;

		m_marketContactRoot.gameObject.SetActive(false);
	}

	public void Setup(Market.MarketContactInfo contactInfo, StorageManager.MarketContactInfoData infoData, ResultsBarrelDiagram2D barrelDiagram)
	{
		// Market-contact version: it builds a fresh record holding only the contact's extra
		// effects, with a count of 1, and swaps the investment widgets for the market-contact
		// ones.
		m_barrelDiagram = barrelDiagram;
		m_numberOfInvestmentsOfThisType = 1;

		// get ripple effects
		m_rippleEffectInfo = new ResultsRoot.InvestmentRippleEffectInfo();

		// setup labels
		m_marketContactRoot.gameObject.SetActive(true);
		m_positivesRoot.gameObject.SetActive(false);
		m_negativesRoot.gameObject.SetActive(false);

		m_investmentPicture.gameObject.SetActive(false);
		
		m_investmentNameLabel.text = string.Format("{0} Sales", Crop.CropName(contactInfo.m_cropType));

		m_marketResultPicture.spriteName = contactInfo.m_resultSpriteName;
		m_marketContactPicture.spriteName = contactInfo.m_contactSpriteName;

		// Average throws on an empty sequence, so infoData must carry at least one profit
		// percentage; yields are summed over all entries.
		float profitMultiplier = infoData.m_profitPercentages.Average();
		float totalCropYield = infoData.m_cropYields.Sum();

		// The multiplier is rounded to a whole percent and then rebuilt from that, so the label
		// and the quantities agree: 0.876 becomes 88 and then 0.88.
		float percentage = (float)Mathf.RoundToInt(profitMultiplier * 100.0f);
		profitMultiplier = percentage / 100.0f;

		// The "#,###" format groups thousands and renders zero as an empty string: 12345.6 rounds
		// to 12346 and prints "12,346".
		string primaryQuantityAmountString = Mathf.RoundToInt(contactInfo.m_thankYouPrimaryQuantity * totalCropYield).ToString("#,###");
		string secondaryQuantityAmountString = Mathf.RoundToInt(contactInfo.m_thankYouSecondaryQuantity * totalCropYield).ToString("#,###");

		string usedBestPracticesString = "- Your crop yield: " + ((int)percentage) + "%";

		// The Best Practices line appears only below 100% and quotes the full-yield amounts above,
		// with no multiplier. The secondary amount is added in parentheses only when its quantity
		// is positive.
		if (percentage < 100)
		{
			usedBestPracticesString += "\n\n- If you used Best Practices: " + primaryQuantityAmountString + " " + contactInfo.m_thankYouPrimaryUnits;

			if (contactInfo.m_thankYouSecondaryQuantity > 0.0f)
			{
				usedBestPracticesString += " (" + secondaryQuantityAmountString + " " + contactInfo.m_thankYouSecondaryUnits + ")";
			}
		}

		// The quoted thank-you text uses amounts scaled by the rounded multiplier in place of %X
		// and %Y: quantity 2, multiplier 0.88 and yield 1000 give 1760, shown as "1,760".
		primaryQuantityAmountString = Mathf.RoundToInt(contactInfo.m_thankYouPrimaryQuantity * profitMultiplier * totalCropYield).ToString("#,###");
		secondaryQuantityAmountString = Mathf.RoundToInt(contactInfo.m_thankYouSecondaryQuantity * profitMultiplier * totalCropYield).ToString("#,###");
		m_marketContactLabel.text = "\"" + contactInfo.m_thankYouText.Replace("%X", primaryQuantityAmountString).Replace("%Y", secondaryQuantityAmountString) + "\"";

		m_marketContactResultLabel.text = usedBestPracticesString;

		// some contact infos have extra effects
		// show the ripple effect stuff
		WorldResources.TypeValuePair[] rippleEffects = contactInfo.m_extraEffects;
		// Null extra effects become an empty array, so the foreach in
		// ApplyRippleEffectsToWorldResources has something to iterate.
		m_rippleEffectInfo.m_rippleEffects = contactInfo.m_extraEffects ?? new WorldResources.TypeValuePair[0];
		
		// reset all stat widgets
		m_icons[4].m_root.SetActive(false);

		if (contactInfo.m_extraEffects != null && 
		    contactInfo.m_extraEffects.Length > 0)
		{
			SetupIcon(m_icons[4], rippleEffects[0]);
		}
	}	

	private void SetupIcon(InvestmentResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
	{
		// A value of zero or more gets the up arrow. The icon and colour come from
		// m_barrelDiagram, which both Setup overloads assign before calling this.
		icon.m_root.SetActive(true);

		if (resourceTypePair.m_value >= 0.0f)
		{
			icon.m_arrowSprite.spriteName = "investment_bubble_up_arrow";
			icon.m_backgroundSprite.spriteName = "investment_bubble_up_background";
		}
		else
		{
			icon.m_arrowSprite.spriteName = "investment_bubble_down_arrow";
			icon.m_backgroundSprite.spriteName = "investment_bubble_down_background";
		}

		string iconSpriteName;
		Color staveColor;
		m_barrelDiagram.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out iconSpriteName, out staveColor);

		// configure
		icon.m_iconSprite.spriteName = iconSpriteName;
		icon.m_backgroundSprite.color = staveColor;
	}

	public void ApplyRippleEffectsToWorldResources(WorldResources worldResources)
	{
		// Returns without change if no Setup has run or the investment Setup found no record.
		if (m_rippleEffectInfo == null)
		{
			return;
		}

		foreach (WorldResources.TypeValuePair pair in m_rippleEffectInfo.m_rippleEffects)
		{
			// Each effect is scaled by the count: a value of 5 with 3 investments adds 15 to that
			// resource.
			worldResources.Modify(pair.m_type, pair.m_value * m_numberOfInvestmentsOfThisType);
		}

		m_barrelDiagram.SetFromWorldResources(worldResources, false, 0.5f);
	}
}
