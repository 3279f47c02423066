/*
 * Shows a side menu for an investment world object. Show fills the header, body and cost from the
 * object's child Investment. The buy button and cost label stay visible only while that investment
 * is unpurchased, and buying opens the confirm window.
 */
using UnityEngine;

public class InGameInvestmentMenu : InGameBaseMenu 
{
	public	UILabel				m_headerLabel;	
	public	UISprite			m_headerSprite;
	public	UILabel				m_bodyLabel;
	public	UILabel				m_costLabel;
	public	UIImageButton		m_buyButton;
	
	private Investment			m_currentInvestment;
	
	
	public override void Awake()
	{	
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		m_currentInvestment = null;
	}	
	
	public override bool Show(WorldObject worldObject)
	{
		base.Show(worldObject);
			
		m_currentInvestment = m_currentWorldObject.gameObject.GetComponentInChildren<Investment>();
		
		if(m_currentInvestment != null)
		{
			m_headerLabel.text = m_currentInvestment.m_headerString;
			m_bodyLabel.text = m_currentInvestment.m_bodyString;
			m_costLabel.text = Global.ToMoneyString(m_currentInvestment.m_cost);

			m_buyButton.gameObject.SetActive(!m_currentInvestment.IsPurchased);
			m_costLabel.gameObject.SetActive(!m_currentInvestment.IsPurchased);
		}
	
		return true;
	}
	
	public override void Hide()
	{
		base.Hide();
	}

	public void Update()
	{
		// Rechecked every frame because the purchase completes in the confirm window, not here.
		if(m_currentInvestment != null)
		{
			m_buyButton.gameObject.SetActive(!m_currentInvestment.IsPurchased);
			m_costLabel.gameObject.SetActive(!m_currentInvestment.IsPurchased);
		}
	}
	
	private void PurchaseButtonClicked()
	{
		if (m_currentInvestment.IsPurchased)
			return;
			
		// Opens the confirm window as modal for the same world object, where the purchase is
		// completed.
		InGameRoot.Instance.m_investmentConfirmWindow.ShowWindow(true, m_currentWorldObject);
	}
		
}
