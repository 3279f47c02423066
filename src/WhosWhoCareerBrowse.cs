/*
 * Runs a horizontal carousel of recommended careers. StartCareerScreen fills every cell, in order,
 * from up to twenty recommendations, then snaps the carousel. ScrollToIndex clamps the position,
 * toggles the arrows, moves the scroll root by 240 units per step, and passes the centred career
 * to the choose section. It enables the see-more collider only on the centred cell.
 */
using UnityEngine;
using Holoville.HOTween;

public class WhosWhoCareerBrowse : WhosWhoCareerBase
{
    public UIImageButton m_leftButton;
    public UIImageButton m_rightButton;
    public GameObject m_scrollRoot;
    public WhosWhoCareerChoose m_chooseCareerSection;

    public CareerCell[] m_careerCells;
    
    [System.Serializable]
    public class CareerCell
    {
        public UISprite m_sprite;
        public UILabel m_label;
        public UIImageButton m_seeMoreButton;
        public WhosWhoRoot.CareerType m_careerType;
    }

    int m_scrollIndex = 0;
	
    public override void StartCareerScreen()
    {
        // Each cell reads recommendations[i] directly, so the list must hold at least as many
        // entries as there are cells.
        System.Collections.Generic.List<WhosWhoRoot.CareerType> careerRecommendations = WhosWhoRoot.Instance.m_questionnaireWindow.GetCareerRecommendations(20);

        for(int i = 0; i < m_careerCells.Length; i++)
        {
            WhosWhoRoot.CareerType recommendedCareer = careerRecommendations[i];

            //Populate 
            m_careerCells[i].m_label.text = WhosWhoRoot.CareerTypeToName(recommendedCareer);
            m_careerCells[i].m_sprite.spriteName = WhosWhoRoot.CareerTypeToSprite(recommendedCareer);
            m_careerCells[i].m_careerType = recommendedCareer;
        }

        // Index 0 is clamped up to 1 in ScrollToIndex, so this snaps to the cell at index 1 with
        // the root at x = 0.
        ScrollToIndex(0, true);
    }

    public void NextButtonPressed(GameObject go)
    {
        ScrollToIndex(m_scrollIndex+1, false);
    }

    public void PreviousButtonPressed(GameObject go)
    {
        ScrollToIndex(m_scrollIndex-1, false);
    }

    public void ScrollToIndex(int index, bool snap)
    {
        m_scrollIndex = index;
        // The valid range is 1 to Length-1. For example, with 16 cells the index stays between 1
        // and 15.
        if(m_scrollIndex < 1)
        {
            m_scrollIndex = 1;
        }
        if(m_scrollIndex > m_careerCells.Length - 1)
        {
            m_scrollIndex = m_careerCells.Length - 1;
        }

        if(m_leftButton != null)
        {
            NGUITools.SetActive(m_leftButton.gameObject, m_scrollIndex > 1);
        }

        if(m_rightButton != null)
        {
            NGUITools.SetActive(m_rightButton.gameObject, m_scrollIndex < (m_careerCells.Length - 1));
        }
        
        if(m_scrollRoot != null)
        {
            HOTween.Kill(m_scrollRoot);
            // Index 1 gives x = 0 and index 3 gives x = -480, so the centred cell moves 240 units
            // per step.
            Vector3 destination = new Vector3(-(m_scrollIndex-1) * 240.0f, 0.0f, 0.0f);
            if(snap)
            {
                m_scrollRoot.transform.localPosition = destination;
            }
            else
            {
                HOTween.To(m_scrollRoot.transform, 0.5f, new TweenParms().Prop("localPosition", destination));
            }
        }

        // The choose section reads this as the player's alternative to the best match.
        m_chooseCareerSection.m_userOptionCareer = m_careerCells[m_scrollIndex].m_careerType;

        // The loop covers cells 1 to 15, so the array needs at least 16 entries, and cell 0's
        // collider is left unchanged.
        for(int i = 1; i < 16; i++)
        {
            m_careerCells[i].m_seeMoreButton.GetComponent<Collider>().enabled = (i == m_scrollIndex);
        }
    }

    public void CareerMoreInfoButtonPressed(GameObject go)
    {
        CareerCell selectedCell = null;
        // The pressed button is matched by GameObject. A sender that matches no cell opens
        // nothing.
        foreach(CareerCell careerCell in m_careerCells)
        {
            if(careerCell.m_seeMoreButton.gameObject == go)
            {
                selectedCell = careerCell;
                break;
            }
        }

        if(selectedCell == null)
        {
            return;
        }

        WhosWhoRoot.Instance.m_careerProfileWindow.ShowWindow(selectedCell.m_careerType);
    }
}
