/*
 * Shows the market screen for one market cycle: a row of crop icons with each crop's price
 * multiplier, a scrollable list of buyer contacts, and a separate thank-you page shown after a
 * sale. Setup with a cycle can recompute the multipliers through CycleCropReturn, fills the icons,
 * builds the contact views on its first call and only refreshes their sell buttons on later calls,
 * then RefreshContacts flags the grid so Update repositions it. m_cropReturn starts null and only
 * CycleCropReturn creates it, from the cycle stored by Setup, so the first Setup call needs
 * refresh set to true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class InGameMarketAccessWindow : Window
{
	/// <summary>
	/// Matched by position to the entries of m_cropReturn; Setup fills them only when the two
	/// counts are equal.
	/// </summary>
	[SerializeField]
	private CropResourceIcon[] m_icons;
	[SerializeField]
	private GameObject m_contentsRoot;
	[SerializeField]
	public GameObject m_thankYouRoot;

	[SerializeField]
	private UIGrid m_contactGrid;
	[SerializeField]
	private UIScrollView m_contactScrollView;
	[SerializeField]
	private GameObject m_contactCell;
	[SerializeField]
	private GameObject m_noContactCell;

	[SerializeField]
	private UILabel m_timerPrefixLabel;
	[SerializeField]
	private UILabel m_timerLabel;

	[SerializeField]
	private UILabel m_thankYouQuote;
	[SerializeField]
	private UILabel m_thankYouDescription;
	[SerializeField]
	public UISprite m_thankYouContactImage;
	[SerializeField]
	public UISprite m_thankYouResultImage;

	/// <summary>
	/// Stays null until the first Setup with a cycle builds the views; Setup and RefreshContacts
	/// treat null as not built yet.
	/// </summary>
	private List<InGameMarketAccessContactView> m_activeContacts;

    /// <summary>
    /// Multipliers handed out by CycleCropReturn; 0.75 shows as -25%, 1 as market value and 1.25 as
    /// +25%.
    /// </summary>
    private List<float> m_cycleCropReturns = new List<float> { 0.75f, 1f, 1.25f };
    private Market.MarketCycle m_marketCycle;
	private Dictionary<Crop.CropType, float> m_cropReturn = null;
	/// <summary>
	/// Rises by one on every CycleCropReturn call, which moves each contact's crop onto the next
	/// multiplier in m_cycleCropReturns.
	/// </summary>
	private int m_cycleOrder = 0;
	public Dictionary<Crop.CropType, float> CropReturn { get { return m_cropReturn; } }

	private bool m_isEndWindowOpened = false;
	public bool isEndWindowOpened { get { return m_isEndWindowOpened; } }

	/// <summary>
	/// Set by RefreshContacts and cleared in Update once the grid has been repositioned.
	/// </summary>
	private bool m_repositionContacts = false;

	[Serializable]
	public class CropResourceIcon
	{
		public GameObject m_root;
		public UISprite m_valueSprite;
		public UISprite m_cropIconSprite;
		public UILabel m_cropLabel;
		public UILabel m_sellingLabel;
		public UILabel m_multiplierLabel;
		[HideInInspector]
		public Vector3 m_defaultPosition;
	}

	public override void Awake()
	{
		base.Awake();

		foreach ( CropResourceIcon icon in m_icons )
		{
			icon.m_defaultPosition = icon.m_root.transform.localPosition;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Setup( Market.MarketContactInfo contactInfo, float profitPercentage, float cropYield )
	{
		if ( contactInfo == null )
		{
			return;
		}
		m_contentsRoot.SetActive( false );
		m_thankYouRoot.SetActive( true );
		// Rounds the profit to a whole percent and reuses the rounded value below, so the quote
		// amounts match the percentage shown: 0.876 gives roundYield 88 and profitPercentage 0.88.
		int roundYield = Mathf.RoundToInt( profitPercentage * 100.0f ) ;
		profitPercentage = (float)roundYield / 100.0f;
		// The "#,###" format adds thousands separators and gives an empty string for zero; a
		// primary quantity of 1000 with cropYield 2 gives "2,000".
		string primaryQuantityText = Mathf.RoundToInt( contactInfo.m_thankYouPrimaryQuantity * cropYield ).ToString( "#,###" );
		string secondaryQuantityText = Mathf.RoundToInt( contactInfo.m_thankYouSecondaryQuantity * cropYield ).ToString( "#,###" );
		string description = "Your crop yield: " + roundYield + "%";

		// Below 100% the description adds what full best-practice quantities would have been; the
		// secondary amount is added only when the contact defines one.
		if ( roundYield < 100 )
		{
			description += " \n If you used Best Practices: " + primaryQuantityText + " " + contactInfo.m_thankYouPrimaryUnits;
			if ( contactInfo.m_thankYouSecondaryQuantity > 0.0f )
			{
				description += " (" + secondaryQuantityText  + " " + contactInfo.m_thankYouSecondaryUnits + ")" ;
			}
		}

		// The quote amounts are also scaled by the achieved percentage: 1000 × 0.88 × 2 gives
		// "1,760", which replaces %X, and the secondary amount replaces %Y.
		primaryQuantityText = Mathf.RoundToInt( contactInfo.m_thankYouPrimaryQuantity * profitPercentage * cropYield).ToString( "#,###" );
		secondaryQuantityText = Mathf.RoundToInt( contactInfo.m_thankYouSecondaryQuantity * profitPercentage * cropYield ).ToString( "#,###" );
		m_thankYouQuote.text = "\"" + contactInfo.m_thankYouText.Replace( "%X", primaryQuantityText ).Replace( "%Y", secondaryQuantityText ) + "\"";
		m_thankYouDescription.text = description;
		m_thankYouContactImage.spriteName = contactInfo.m_contactSpriteName;
		m_thankYouResultImage.spriteName = contactInfo.m_resultSpriteName;
    }

	public void Setup( Market.MarketCycle marketCycle, bool refresh = false )
	{
		if ( marketCycle == null )
		{
			return;
		}

		m_marketCycle = marketCycle;
		if (refresh)
		{
			CycleCropReturn();	// cycle the crop return values.
		}

		// When the icon count differs from the number of crop returns, the icons keep whatever
		// they showed before.
		if ( m_icons.Length == m_cropReturn.Count )
		{
			for ( int i = 0; i < m_cropReturn.Count; ++i )
			{
				// ElementAt walks the dictionary in its enumeration order, so icon i shows the
				// i-th entry of m_cropReturn.
				KeyValuePair<Crop.CropType, float> cropReturn = m_cropReturn.ElementAt( i );
				CropResourceIcon icon = m_icons[i];
				icon.m_cropIconSprite.spriteName = Crop.IconName(cropReturn.Key);
				icon.m_cropLabel.text = Crop.CropName( cropReturn.Key ) + " Crops";

				if ( InGameRoot.Instance.HasHarvestedCropType( cropReturn.Key ) )
				{
					icon.m_sellingLabel.text = "(you have " + Crop.CropName( cropReturn.Key ) + " to sell)";
				}
				else
				{
					icon.m_sellingLabel.text = "(you do not have " + Crop.CropName( cropReturn.Key ) + " to sell)";
				}

				float value = cropReturn.Value;
				// The int cast truncates toward zero: 0.75 shows "-25%" in red, 1.25 shows "+25%"
				// in green, and exactly 1.0 shows "market value" in blue.
				if ( value < 1.0f )
				{
					icon.m_valueSprite.spriteName = "market_modal_arrowd_red@2x";
					icon.m_multiplierLabel.text = (int)((value - 1.0f) * 100.0f) + "%";
					icon.m_multiplierLabel.color = new Color( 247.0f/255.0f, 65.0f/255.0f, 59.0f/255.0f );
				}
				else if ( value > 1.0f )
				{
					icon.m_valueSprite.spriteName = "market_modal_arrow_green@2x";
					icon.m_multiplierLabel.text = "+" + (int)((value - 1.0f) * 100.0f) + "%";
					icon.m_multiplierLabel.color = new Color( 193.0f/255.0f, 250.0f/255.0f, 83.0f/255.0f );
				}
				else
				{
					icon.m_valueSprite.spriteName = "market_modal_arrow_blue@2x";
					icon.m_multiplierLabel.text = "market value";
					icon.m_multiplierLabel.color = new Color( 86.0f/255.0f, 203.0f/255.0f, 251.0f/255.0f );
				}
			}
		}
		m_contactScrollView.ResetPosition();

		// The views are built once; later calls only push the current multipliers into the
		// existing views.
		if ( m_activeContacts != null )
		{
			RefreshContactSellButtons();
		}
		else
		{
			m_activeContacts = new List<InGameMarketAccessContactView>();
			for ( int i = 0; i < m_marketCycle.m_contacts.Length; ++i )
			{
				Market.MarketContactInfo contact = m_marketCycle.m_contacts[i];
				GameObject cell = null;
				// The first contact reuses the template cell itself, and the rest are clones
				// parented under the grid with their scale reset to one; every cell starts at x
				// -300 until the grid repositions it.
				if ( i == 0 )
				{
					cell = m_contactCell;
					cell.transform.localPosition = new Vector3( -300.0f, 0.0f, 0.0f );
				}
				else
				{
					cell = (GameObject)GameObject.Instantiate( m_contactCell );
					cell.transform.parent = m_contactGrid.transform;
					cell.transform.localScale = Vector3.one;
					cell.transform.localPosition = new Vector3( -300.0f, 0.0f, 0.0f );
				}
				if ( cell != null )
				{
					InGameMarketAccessContactView contactView = cell.GetComponent<InGameMarketAccessContactView>();
					// The multiplier is copied into the contact info before contactView.Setup, so
					// the view is built with the current return.
					if ( m_cropReturn.ContainsKey( contact.m_cropType ) )
					{
						contact.m_cropMultiplier = m_cropReturn[ contact.m_cropType ];	// transfer the info. ;
					}
					contactView.Setup( contact );
					m_activeContacts.Add( contactView );
				}
				else
				{
					Debug.LogError( "Unable to create new contact Cell" );
				}
			}
		}
		RefreshContacts();
	}

	protected void RefreshContacts()
	{
		if ( m_activeContacts == null )
		{
			return;
		}

		RefreshContactSellButtons();

		// The no-contact cell shows only when no sell button is enabled, which includes an empty
		// contact list.
		bool show = true;
		for ( int i = 0; i < m_activeContacts.Count; ++i )
		{
			InGameMarketAccessContactView contactView = m_activeContacts[i];
			if ( contactView.sellButtonEnabled )
			{
				// atlease one of the sell buttons is enabled, not an edge case.
				show = false;
				break;
			}
		}

		m_noContactCell.SetActive( show );

		// The grid is repositioned later in Update, not here.
		m_repositionContacts = true;
		m_contactGrid.enabled = true;	// for any new grids that were added, turn these and regrid on.
	}

	public void UpdateTimerText( float seconds )
	{
		// Adding half a second rounds to the nearest whole second before truncating: 89.6 becomes
		// 90.1 and shows "1:30", while 59.4 shows "0:59".
		seconds += 0.5f;
		int intSeconds;
		intSeconds = (int)seconds / 60;
		m_timerLabel.text = intSeconds.ToString() + ":" + ( (int)seconds % 60 ).ToString( "00" );
	}

	override public void ShowWindow( bool modal )
	{
		// Only an inactive window is reset to the contents page; calling this while it is open
		// leaves the current page, including the thank-you page, as it is.
		if ( gameObject.activeSelf == false )
		{
			base.ShowWindow( modal );

			m_contentsRoot.SetActive( true );
			m_thankYouRoot.SetActive( false );

			RefreshContacts();
		}
	}

	override public void HideWindow()
	{
		base.HideWindow();
	}

	override public void HideWindowFinished()
	{
		// Cleared only here, when hiding finishes, not when HideWindow is called.
		m_isEndWindowOpened = false;
		base.HideWindowFinished();
	}

	public void Refresh()
	{
		// Passes refresh false, so the multipliers are not cycled.
		Setup( m_marketCycle, false );
	}

	public void SellRemainingHarvestedCrops()
	{
		if ( InGameRoot.Instance.HasHarvestedCrops() == false )
		{
			return;
		}
		// The contacts are copied into a new list so shuffling leaves the cycle's array in its
		// order. At most one sale happens per call: to the first shuffled contact whose crop the
		// player has harvested.
		List<Market.MarketContactInfo> contacts = new List<Market.MarketContactInfo>( m_marketCycle.m_contacts );
		contacts.Shuffle();
		for ( int i = 0; i < contacts.Count; ++i )
		{
			Market.MarketContactInfo contact = contacts[i];
			if ( InGameRoot.Instance.HasHarvestedCropType( contact.m_cropType ) )
			{
				ShowWindow( true );
				InGameRoot.Instance.SellHarvestedCrop( contact );
				m_isEndWindowOpened = true;
				break;
			}
		}
	}

	private void SetupIcon( CropResourceIcon icon, WorldResources.TypeValuePair resourceTypePair )
	{
		icon.m_root.SetActive( true );
		if( resourceTypePair.m_value > 0.0f )
		{
			icon.m_valueSprite.spriteName = "investment_bubble_up_arrow";
		}
		else
		{
			icon.m_valueSprite.spriteName = "investment_bubble_down_arrow";
		}
		string iconName = string.Empty;
		Color color = Color.white;
		InGameRoot.Instance.m_barrelDiagram2D.GetStaveColorAndIconSpriteName( resourceTypePair.m_type, out iconName, out color );
		// Overwrites the arrow sprite chosen above with the icon name from the barrel diagram; the
		// colour it returns is not applied.
		icon.m_valueSprite.spriteName = iconName;
	}

    // Update is called once per frame
    new public void Update()
	{
		// The flag stays set while the grid object is inactive, so the reposition runs on the
		// first frame the grid is active again.
		if ( m_repositionContacts
			&& m_contactGrid.gameObject.activeSelf ) // hack to try to debug why gameobject is inactive, but script is running.
		{
			m_repositionContacts = false;
			m_contactGrid.Reposition();
			m_contactScrollView.ResetPosition();
		}
	}

	public void CloseButtonClicked()
	{
		HideWindow();
	}

	public void ContinueButtonClicked()
	{
		// Pushes the current multipliers into the contact views before the window closes.
		RefreshContactSellButtons();
		HideWindow();
	}

    public void HideButtonFinished()
    {
        // Deactivates the whole window object directly, without going through HideWindow.
        gameObject.SetActive(false);
    }

    // Return the cycle that Contact should use to determine crop return.
    // this ignores the state of the ingame root. it assumes it's called by contact code.
    public Market.MarketCycle MarketCycle
	{
		get { return m_marketCycle; }
	}

	public void CycleCropReturn()
	{
		if ( m_marketCycle != null )
		{
			if ( m_marketCycle.m_contacts != null )
			{
				// A new dictionary replaces the old one on each call. Only the first contact for
				// each crop type adds an entry, using index (m_cycleOrder + i) % available crop
				// count: with order 0, three available crops and contacts for crops A, B, A, crop
				// A gets 0.75 and B gets 1; on the next call A gets 1 and B gets 1.25.
				m_cropReturn = new Dictionary<Crop.CropType, float>();
				for ( int i = 0; i < m_marketCycle.m_contacts.Length; ++i )
				{
					Market.MarketContactInfo contact = m_marketCycle.m_contacts[i];

					// add the crop/cycle
					if ( m_cropReturn.ContainsKey( contact.m_cropType ) == false )
					{
						int index = ( m_cycleOrder + i ) % InGameRoot.Instance.m_stageAsset.m_availableCrops.Length;

						m_cropReturn.Add( contact.m_cropType, m_cycleCropReturns[ index ] );
					}
				}
			}
		}
		// Rises even when no cycle is set.
		++m_cycleOrder;
	}

	/// <summary>
	/// Refresh contact sell buttons without regenerating the buyers.
	/// </summary>
	public void RefreshContactSellButtons()
	{
		if ( m_activeContacts != null )
		{
			for ( int i = 0; i < m_activeContacts.Count; ++i )
			{
				InGameMarketAccessContactView contactView = m_activeContacts[i];
				// Each active contact's crop type must be a key of m_cropReturn, since the
				// dictionary indexer throws KeyNotFoundException otherwise.
				contactView.MarketContactInfo.m_cropMultiplier = m_cropReturn[contactView.MarketContactInfo.m_cropType];	// update the multiplier
				contactView.UpdateMarketStatus();
			}
		}
	}

}
