/*
 * Picks a random event allowed by both this window's list and the stage, fills the modal with its
 * texts and image, and turns on its effect object until the window hides. Page one describes an
 * event. Page two, opened by NotifyCropRotation, asks for a crop change and makes HideWindow force
 * crop selection on the stored object. A crop disease event sets a flag that CropRotationRequired
 * checks and can clear, and ShowRandomEvent redisplays a given event without choosing one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// controls showing the notification modal when a random event occurs.
public class InGameRandomEventWindow : Window
{
    [SerializeField]
    private UILabel m_headerLabel;

    [SerializeField]
    private UILabel m_descriptionLabel;

    [SerializeField]
    private UILabel m_eventLabel;

    [SerializeField]
    private UILabel m_affectLabel;

    [SerializeField]
    private UISprite m_eventImage;

    [SerializeField]
    private GameObject m_page1;

    [SerializeField]
    private GameObject m_page2;

    /// <summary>
    /// Events this window can show; TriggerRandomEvent matches them to the stage's list by
    /// m_eventType.
    /// </summary>
    [SerializeField]
    private RandomEvent.RandomEventInfo[] m_randomEvents;

    /// <summary>
    /// The one effect object currently switched on, turned off again by HideWindow.
    /// </summary>
    private GameObject m_activeEffect;

    /// <summary>
    /// Set by any crop disease event that is shown or restored; only CropRotationRequired clears
    /// it.
    /// </summary>
    private bool m_requiresCropRotation = false;

    /// <summary>
    /// Set only by NotifyCropRotation and read once by HideWindow, which casts it to
    /// WorldObjectGroup, so it must hold one.
    /// </summary>
    private WorldObject m_showCropSelect = null;

    public override void Awake()
    {
        base.Awake();

        //set all active effects to false initially
        for (int i = 0; i < m_randomEvents.Length; i++)
        {
            if (m_randomEvents[i] != null && m_randomEvents[i].m_effect != null)
            {
                m_randomEvents[i].m_effect.SetActive(false);
            }
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);
    }

    public override void HideWindow()
    {
        base.HideWindow();

        //needed to access the crop select after the event is shown
        if (m_showCropSelect != null)
        {
            ((WorldObjectGroup)m_showCropSelect).ForceSelectCropToPlant();
        }
        // Cleared after use so the crop selection is forced only once per notice.
        m_showCropSelect = null;

        if (m_activeEffect != null)
        {
            m_activeEffect.SetActive(false);
            m_activeEffect = null;
        }
    }

    // Update is called once per frame
    public void Update()
    {

    }

    public RandomEvent.RandomEventInfo TriggerRandomEvent(StageAsset stageAsset, WorldObjectGroup worldObject)
    {
        RandomEvent.RandomEventInfo ret = null;
        List<RandomEvent.RandomEventInfo> validEvents = new List<RandomEvent.RandomEventInfo>();

        if (stageAsset != null && m_randomEvents != null && stageAsset != null && stageAsset.m_randomEvents != null)
        {
            // An event is added once for each matching stage entry, so repeats raise its odds:
            // window events A and B with stage list A, A, B give A, A, B, which is a 2 in 3 chance
            // for A. Random.Range with ints excludes the upper bound, so every index can be
            // picked.
            for (int i = 0; i < m_randomEvents.Length; i++)
            {
                for (int j = 0; j < stageAsset.m_randomEvents.Length; j++)
                {
                    if (m_randomEvents[i].m_eventType == stageAsset.m_randomEvents[j])
                    {
                        validEvents.Add(m_randomEvents[i]);
                    }
                }
            }

            if (validEvents != null && validEvents.Count > 0)
            {
                ret = validEvents[UnityEngine.Random.Range(0, validEvents.Count)];
            }

            if (ret != null)
            {
                // When the event affects a single crop that is not this group's crop, nothing is
                // shown and HasTriggered stays unset, but the event is still returned. worldObject
                // is read only in that single-crop case.
                if (!ret.m_affectsOneCrop || (ret.m_affectedCrop == worldObject.GetCropInfo().m_cropType))
                {
                    m_headerLabel.text = ret.m_title;
                    m_descriptionLabel.text = ret.m_description;
                    m_eventLabel.text = ret.m_imageDescription;
                    m_affectLabel.text = ret.m_eventAffect;
                    m_eventImage.spriteName = ret.m_spriteName;
                    ret.HasTriggered = true;

                    if (ret.m_effect != null)
                    {
                        ret.m_effect.SetActive(true);
                        m_activeEffect = ret.m_effect;
                    }

                    if (ret.m_eventType == RandomEvent.EventType.CropDisease)
                    {
                        m_requiresCropRotation = true;
                    }


                    // Cleared so that closing an event page does not force crop selection.
                    m_showCropSelect = null;
                    m_page1.gameObject.SetActive(true);
                    m_page2.gameObject.SetActive(false);
                    ShowWindow(true);
                }
            }
        }

        return ret;
    }

    //needed from the load game state when an event has already been triggered.
    public void ShowRandomEvent(RandomEvent.RandomEventInfo randomEvent)
    {
        Debug.Log("Show Random Event");

        // Unlike TriggerRandomEvent, this neither sets HasTriggered nor checks the affected crop.
        if (randomEvent != null)
        {
            m_headerLabel.text = randomEvent.m_title;
            m_descriptionLabel.text = randomEvent.m_description;
            m_eventLabel.text = randomEvent.m_imageDescription;
            m_affectLabel.text = randomEvent.m_eventAffect;
            m_eventImage.spriteName = randomEvent.m_spriteName;

            if (randomEvent.m_effect != null)
            {
                randomEvent.m_effect.SetActive(true);
                m_activeEffect = randomEvent.m_effect;
            }


            if (randomEvent.m_eventType == RandomEvent.EventType.CropDisease)
            {
                m_requiresCropRotation = true;
            }


            m_page1.gameObject.SetActive(true);
            m_page2.gameObject.SetActive(false);

            m_showCropSelect = null;

            ShowWindow(true);
        }
    }

    public void NotifyCropRotation(WorldObject worldObject)
    {
        // Switches to page two and stores the object whose crop selection HideWindow will force.
        m_page1.gameObject.SetActive(false);
        m_page2.gameObject.SetActive(true);

        m_showCropSelect = worldObject;
        ShowWindow(true);
    }

    public bool CropRotationRequired(WorldObject worldObject)
    {
        bool ret = false;

        //force player to declare some other crop before disease go away
        if (m_requiresCropRotation == true)
        {
            // The type test is exact, so an object of a subclass of WorldObjectGroup returns
            // false.
            if (typeof(WorldObjectGroup) == worldObject.GetType())
            {
                WorldObjectGroup worldObjectGroup = (WorldObjectGroup)worldObject;
                if (worldObjectGroup.m_diseasedCrop == true)
                {
                    //if is sugar cane
                    if (worldObject != null && worldObject.GetCropInfo() != null && worldObject.GetCropInfo().m_cropType == Crop.CropType.SugarCane)
                    {
                        ret = true;
                    }
                    else
                    {
                        //check all crops, if they are all healthy or sugarcane in rotation - cancel
                        WorldObjectGroup[] worldObjectGroups = GameObject.FindObjectsOfType<WorldObjectGroup>();
                        if (worldObjectGroups != null && worldObjectGroups.Length > 0)
                        {
                            //if we've found something early, break and leave true
                            bool areAllDesignatedCropsHealthy = true;
                            for (int i = 0; i < worldObjectGroups.Length; i++)
                            {
                                WorldObjectGroup curWorldObjectGroup = worldObjectGroups[i];

                                if (curWorldObjectGroup.m_diseasedCrop == true)
                                {
                                    areAllDesignatedCropsHealthy = false;
                                    break;
                                }
                            }


                            //if are all healthy, force quest off
                            if (areAllDesignatedCropsHealthy == true)
                            {
                                //disable the forcing of crop change
                                m_requiresCropRotation = false;
                            }
                        }
                    }
                }
            }
        }

        return ret;
    }

    public void ContinueClicked()
    {
        HideWindow();
    }
}
