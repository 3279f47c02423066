/*
 * Modal window with two pages: the second tells the player they are out of water, the first
 * announces rain with a message chosen by the game's location. Showing the rain page also hides
 * the market window when the stage has market access enabled.
 */
using UnityEngine;

public class InGameRainWindow : Window
{
    [SerializeField]
    private GameObject m_page01;

    [SerializeField]
    private GameObject m_page02;

    [SerializeField]
    private UILabel m_rainBody; 

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);

        

    }

    public void ShowOutOfWaterModal()
    {
        // Shows page two only, as a modal window.
        m_page01.SetActive( false );
        m_page02.SetActive( true );
        ShowWindow( true );
    }

    public void ShowRainingModal()
    {
        // Canada and India have their own text; every other location gets the default message.
        switch ( Game.Instance.RotundaLocation )
        {
            case Global.RotundaLocation.Canada:
                {
                    m_rainBody.text = "Your water storage has been refilled by a rain storm! You can now continue watering your crops";
                }
                break;

            case Global.RotundaLocation.India:
                {
                    m_rainBody.text = "A rain storm replenished your water supply. You can now continue watering your crops!";
                }
                break;

            default:
                {
                    m_rainBody.text = "A rain storm came at the perfect time! Your water storage is now filling up.";
                }
                break;
        }


        m_page01.SetActive(true);
        m_page02.SetActive(false);
        ShowWindow(true);
        // if the market is enabled, hide it.
        if ( InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled )
        {
            InGameRoot.Instance.m_marketAccessWindow.HideWindow(  );
        }
    }

    // Update is called once per frame
    public void Update()
    {

    }

    public void ContinueClicked()
    {
        HideWindow();
    }
}
