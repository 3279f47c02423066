/*
 * Opens an address chosen by an enum set on the component when the object is clicked. OnClick
 * calls PerformAction, which asks GetURL for the string at the enum's integer position in m_urls.
 * It hands that string to Global.OpenURL unless it is empty, so URLType.None and out-of-range
 * values do nothing.
 */
using UnityEngine;

public class OpenURLButton : MonoBehaviour
{
    /// <summary>
    /// Chosen per button; its integer value selects the entry in m_urls.
    /// </summary>
    public URLType m_urlType = URLType.None;

    /// <summary>
    /// Indexed by URLType's integer value, so the entries must stay in the enum's declaration
    /// order. An enum value with no matching entry falls outside the array and yields an empty
    /// string.
    /// </summary>
    private string[] m_urls = new string[]
    {
        string.Empty,   // URLType.None

        "http://www.program-home.example",   // URLType.Journey2050

        "https://giving-community.example/community",   // URLType.Benevity

        "http://www.program-home.example/plans/#part-4",   // URLType.Journey2050PlanPart4

        "mailto:agriculture@event-host.example",   // URLType.MailtoAgricultureObremexStampede

        "http://www.program-home.example/wp-content/uploads/2019/08/FinalLegal_Notice.pdf",   // URLType.LegalTerms

        "http://www.nutrien.com",   // URLType.Nutrien
        "http://www.cpsagu.com/",   // URLType.CropProductionServices
        "http://www.event-host.example",   // URLType.ObremexStampede
        "http://www.albertacanola.com",   // URLType.AlbertaCanola
        "http://www.ffa.org",   // URLType.NationalFFA
        "http://www.agclassroom.org",   // URLType.NationalAgricultureInTheClassroom
        "http://www.aitc-canada.ca",   // URLType.AgricultureInTheClassroom
        "http://www.4-h-canada.ca",   // URLType.FourHCanada
        "http://www.nutrientsforlife.org",   // URLType.NutrientsForLifeUSA
        "http://www.nutrientsforlife.ca",   // URLType.NutrientsForLifeCanada
        "http://agricultureforlife.ca/",   // URLType.AgricultureForLife

        "http://www.farmers2050.com/",
        "https://www.agexplorer.com/",
        "mailto:programs@naitco.org"
    };

    /// <summary>
    /// The values are implicit, so None is 0 and matches the empty first entry of m_urls. Inserting
    /// a member shifts every later index.
    /// </summary>
    public enum URLType
    {
        None,

        Journey2050,
        Benevity,
        Journey2050PlanPart4,
        MailtoAgricultureObremexStampede,

        LegalTerms,      
       
        Nutrien,
        CropProductionServices,
        ObremexStampede,
        AlbertaCanola,
        NationalFFA,
        NationalAgricultureInTheClassroom,
        AgricultureInTheClassroom,
        FourHCanada,
        NutrientsForLifeUSA,
        NutrientsForLifeCanada,
        AgricultureForLife,

        Farmers2050,
        CareerMoreInfo,
        MailtoNaitcoOrg
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed == true)
        {
        }
    }

    private void OnDrag(Vector2 delta)
    {

    }

    /// <summary>
    /// A click simply forwards to PerformAction.
    /// </summary>
    private void OnClick()
    {
        PerformAction();
    }

    private void PerformAction()
    {
        string url = GetURL();

        if(string.IsNullOrEmpty(url) == false)
        {
            Global.OpenURL(url);
        }
    }

    private string GetURL()
    {
        // Guards both ends, since an enum field can hold an integer outside its declared members.
        if((int)m_urlType < 0 || (int)m_urlType >= m_urls.Length)
        {
            return string.Empty;
        }

        return m_urls[(int)m_urlType];
    }
}
