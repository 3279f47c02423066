/*
 * Shows one location's panel: the user name plus a barrel diagram of resources from the
 * best-scoring completed stage in the map's current phase. State cycles from WaitingForData to
 * Showing to Hiding and back. While waiting, it polls the map's static helpers and shows the first
 * match. While showing, it re-polls every two to five unscaled seconds and either updates in place
 * or queues the new data and hides; HideFinished then shows the queued data. Tweens run time-scale
 * independent, matching the unscaled timer.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class RotundaSharedScreenWorldMapLocation : Base
{
    public UILabel m_locationNameLabel;
    public UILabel m_userNameLabel;
    public UISprite m_flagSprite;
    public ResultsBarrelDiagram2D m_barrelDiagram;
    public UIPanel m_contentsPanel;

    public enum State
    {
        WaitingForData = 0,
        Showing,
        Shown,
        Hiding,
    }
    /// <summary>
    /// An enum field defaults to 0, so a new panel starts in WaitingForData and polls from its
    /// first frame.
    /// </summary>
    private State m_state;

    /// <summary>
    /// Holds the current stage's twelve resource values for the barrel diagram.
    /// </summary>
    private WorldResources m_worldResources;
    private Global.RotundaLocation m_location = Global.RotundaLocation.None;

    private NetworkManager.ClientDataOnServer m_currentClientData;
    private NetworkManager.StageData m_currentStageData;

    /// <summary>
    /// Queued by ChangeContents and shown by HideFinished once the hide tween completes.
    /// </summary>
    private NetworkManager.ClientDataOnServer m_clientDataToShowNext;
    private NetworkManager.StageData m_stageDataToShowNext;

    /// <summary>
    /// Unscaled seconds until the next re-poll while showing.
    /// </summary>
    private float m_timer;

    private RotundaSharedScreenWorldMap m_worldMap;


    public override void Awake()
    {
        base.Awake();

        m_worldResources = gameObject.AddComponent<WorldResources>();

        // Hidden until the first Show.
        m_contentsPanel.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Clears the queue before Hide, so HideFinished does not re-show stale data. Hide acts only
    /// from Showing, so a waiting panel is unaffected.
    /// </summary>
    public void ResetData()
    {
        m_clientDataToShowNext = null;
        m_stageDataToShowNext = null;
        m_timer = 0f;
        Hide();
    }

    public void SetLocation(Global.RotundaLocation location)
    {
        m_location = location;
        m_locationNameLabel.text = location.ToString().ToUpper();

        // Example: Canada gives sprite name "flag_canada".
        m_flagSprite.spriteName = "flag_"+location.ToString().ToLower();

        m_barrelDiagram.SetBarrelConfiguration(location, 10);
    }


    /// <summary>
    /// Hiding and Shown do nothing here; tween completion callbacks drive those transitions.
    /// </summary>
    public void Update()
    {
        switch (m_state)
        {
            case State.WaitingForData:
                UpdateStateWaitingForData();
                break;
            case State.Showing:
                UpdateStateShowing();
                break;
        }
    }

    public void UpdateStateWaitingForData()
    {
        Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

        if (clientDataDictionary.Count <= 0)
            return;


        // Find the furthest stage we have completed within our current Location
        int furthestStage = RotundaSharedScreenWorldMap.GetFurthestStageCompletedInLocation(m_location, m_worldMap.CurrentTimePhase, clientDataDictionary);

        NetworkManager.ClientDataOnServer clientData = null;
        // A furthestStage of -1 normally yields null, so the panel keeps waiting.
        NetworkManager.StageData bestStageData = RotundaSharedScreenWorldMap.GetBestStageData(furthestStage, m_location, m_worldMap.CurrentTimePhase, clientDataDictionary, out clientData);

        if (bestStageData != null)
        {
            Show(clientData, bestStageData);
        }
    }
    public void UpdateStateShowing()
    {
        m_timer -= Time.unscaledDeltaTime;

        if (m_timer <= 0f)
        {
            // Next re-poll is 2 to 5 seconds away.
            m_timer = Random.Range(2f, 5f);

            Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

            // Find the furthest stage we have completed within our current Location
            int furthestStage = RotundaSharedScreenWorldMap.GetFurthestStageCompletedInLocation(m_location, m_worldMap.CurrentTimePhase, clientDataDictionary);

            NetworkManager.ClientDataOnServer clientData = null;
            NetworkManager.StageData bestStageData = RotundaSharedScreenWorldMap.GetBestStageData(furthestStage, m_location, m_worldMap.CurrentTimePhase, clientDataDictionary, out clientData);

            if (bestStageData != null)
            {
                // We have just completed a stage in this location - trigger the show
                if (bestStageData.m_stage > m_currentStageData.m_stage)
                {
                    ChangeContents(clientData, bestStageData);
                }
                else if (bestStageData.m_stage == m_currentStageData.m_stage && bestStageData.m_sustainabilityScore > m_currentStageData.m_sustainabilityScore)
                {
                    ChangeContents(clientData, bestStageData);
                }
            } 
        }
    }

    /// <summary>
    /// If the stage number and client name match what is shown, it refreshes the twelve resource
    /// values in place without animation. Otherwise it queues the data and runs the hide-then-show
    /// cycle.
    /// </summary>
    private void ChangeContents(NetworkManager.ClientDataOnServer clientData, NetworkManager.StageData stageData)
    {
        if( m_currentStageData != null && m_currentStageData.m_stage == stageData.m_stage && m_currentClientData.m_name == clientData.m_name )
        {
            m_currentStageData = stageData;

            for( int i = 0; i < 12; i++ )
            {
                m_worldResources.SetValue((WorldResources.ResourceType)i, m_currentStageData.m_currentResources[i]);
            }

            m_barrelDiagram.MaxResourceValues = m_currentStageData.m_maxResources;
            m_barrelDiagram.SetFromWorldResources(m_worldResources, false, 1.0f);
        }
        else
        {
            m_clientDataToShowNext = clientData;
            m_stageDataToShowNext = stageData;
            Hide();
        }
    }

    private void Show(NetworkManager.ClientDataOnServer clientData, NetworkManager.StageData stageData)
    {
        // Only acts from WaitingForData, which is why HideFinished resets the state before calling
        // this.
        if (m_state != State.WaitingForData)
            return;

        m_state = State.Showing;

        m_contentsPanel.gameObject.SetActive(true);

        m_currentClientData = clientData;
        m_currentStageData = stageData;

        m_userNameLabel.text = m_currentClientData.m_name;
        m_barrelDiagram.SetBarrelConfigurationFromActiveStavesList(stageData.m_activeStaves);

        for (int i = 0; i < 12; i++)
        {
            m_worldResources.SetValue((WorldResources.ResourceType)i, m_currentStageData.m_currentResources[i]);
        }

        m_barrelDiagram.MaxResourceValues = m_currentStageData.m_maxResources;
        m_barrelDiagram.SetFromWorldResources(m_worldResources, false, 1.0f);

        // Starts at 0.8 scale and transparent. Scale grows elastically over 4 seconds while alpha
        // fades in over 0.5.
        m_contentsPanel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        m_contentsPanel.alpha = 0f;

        HOTween.To(m_contentsPanel.transform, 4.0f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutElastic).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(ShowFinished));
        HOTween.To(m_contentsPanel, 0.5f, new TweenParms().Prop("alpha", 1f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

        Debug.Log("Show location" + m_location.ToString());

        // Sets the first re-poll to 2 to 5 seconds after showing.
        m_timer = Random.Range(2f, 5f);
    }

    private void ShowFinished()
    {
        m_state = State.Showing;
    }

    private void Hide()
    {
        if (m_state != State.Showing)
            return;

        // Hiding is not handled by Update, so no polling happens during the shrink.
        m_state = State.Hiding;

        m_currentClientData = null;
        m_currentStageData = null;

        // Stops a show scale tween that may still be running, so it does not fight the shrink.
        HOTween.Kill(m_contentsPanel.transform);
        HOTween.To(m_contentsPanel.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f)).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(HideFinished));
        HOTween.To(m_contentsPanel, 1.0f, new TweenParms().Prop("alpha", 0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
    }

    private void HideFinished()
    {
        // Set before Show, whose guard requires WaitingForData. If nothing is queued, polling
        // picks data again on the next frame.
        m_state = State.WaitingForData;
        m_contentsPanel.gameObject.SetActive(false);

        if (m_clientDataToShowNext != null && m_stageDataToShowNext != null)
        {
            Show(m_clientDataToShowNext, m_stageDataToShowNext);
        }

        // Cleared after Show so the queued data is used only once.
        m_clientDataToShowNext = null;
        m_stageDataToShowNext = null;
    }


    public RotundaSharedScreenWorldMap WorldMap
    {
        get { return m_worldMap; }
        set { m_worldMap = value; }
    }

}
