/*
 * Drives the shared world-map display of every team's progress, using the per-client data that
 * NetworkManager holds on the server. Awake uses the template panel itself for Canada and makes
 * two clones for the locations cast from 1 and 2. It positions all three, gives each a
 * back-reference to this map, and enters the waiting state. Each frame, Update runs the handler
 * for the current state, and each handler moves to the next state once any team's stage data
 * reaches the next time phase. Every one to two seconds, Update also recomputes a global
 * food-production fraction and pushes it to clients and to the progress bar. The static helpers
 * are shared with the location panels, which poll them with CurrentTimePhase to choose what to
 * display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shared screen that shows the world map
/// </summary>
public class RotundaSharedScreenWorldMap : Base
{
    /// <summary>
    /// Used directly as the Canada panel and also cloned for the other locations, so its parent
    /// becomes the parent of every clone.
    /// </summary>
    public RotundaSharedScreenWorldMapLocation m_locationTemplate;

    /// <summary>
    /// Applied as localPosition, so these are relative to the template's parent.
    /// </summary>
    public Vector3 m_kenyaLocationPosition;
    public Vector3 m_indiaLocationPosition;
    public Vector3 m_canadaLocationPosition;

    public NumberTally m_populationNumberTally;
    public NumberTally m_dateNumberTally;
    public ProgressBar m_globalFoodProductionProgressBar;

    /// <summary>
    /// Stages advance only forward: Waiting, then Start, then Middle, then End. None (-1) differs
    /// from every real state, so a StartState call after setting None is never skipped.
    /// </summary>
    public enum State
    {
        None = -1,
        WaitingForPlayersToStart = 0,
        ShowingStatsForTimePhaseStart,
        ShowingStatsForTimePhaseMiddle,
        ShowingStatsForTimePhaseEnd,
        Finished,
    }
    private State m_state;

    /// <summary>
    /// Keyed by location; Canada must not equal the values cast from 1 or 2, or Dictionary.Add
    /// throws on the duplicate key.
    /// </summary>
    private Dictionary<Global.RotundaLocation, RotundaSharedScreenWorldMapLocation> m_locations = new Dictionary<Global.RotundaLocation, RotundaSharedScreenWorldMapLocation>();


    /// <summary>
    /// Sum of element 4 of m_currentResources over every stage in the current phase, rebuilt on
    /// each production tick.
    /// </summary>
    private float m_globalFoodProduction;
    /// <summary>
    /// Fraction of the required production, kept in 0..1 by Clamp01; it is left unchanged while the
    /// phase is Tutorial.
    /// </summary>
    private float m_globalFoodProductionProgress;
    /// <summary>
    /// Seconds until the next production recompute, counted down with scaled Time.deltaTime.
    /// </summary>
    private float m_globalFoodProductionTimer;

    /// <summary>
    /// Set only by StartState; while it is Tutorial, the production sum is skipped.
    /// </summary>
    private Global.RotundaFeedTheWorldTimePhase m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.None;


    public override void Awake()
    {
        base.Awake();

        m_locations.Add(Global.RotundaLocation.Canada, m_locationTemplate);

        // Create locations that we need for India,Kenya
        for( int i = 1; i < 3; i++ )
        {
            // Instantiate returns a UnityEngine.Object, so it is cast to GameObject before its
            // transform is used.
            GameObject go = (GameObject)GameObject.Instantiate(m_locationTemplate.gameObject);
            if (go != null)
            {
                go.transform.parent = m_locationTemplate.transform.parent;
                // Setting transform.parent keeps the clone's world scale by adjusting its local
                // scale, so this resets it to match the template's unscaled layout.
                go.transform.localScale = Vector3.one;

                RotundaSharedScreenWorldMapLocation location = go.GetComponent<RotundaSharedScreenWorldMapLocation>();
                m_locations.Add((Global.RotundaLocation)i, location);
            }
        }

        foreach (KeyValuePair<Global.RotundaLocation, RotundaSharedScreenWorldMapLocation> kvp in m_locations)
        {
            RotundaSharedScreenWorldMapLocation location = kvp.Value;

            location.name = "Location " + kvp.Key.ToString();
            // SetLocation fills the panel's labels, flag and barrel layout. WorldMap must be set
            // before the panel's Update runs, because its polling reads CurrentTimePhase through
            // it.
            location.SetLocation(kvp.Key);
            location.WorldMap = this;

            // Any other location key keeps the position it was instantiated with.
            switch( kvp.Key )
            {
                case Global.RotundaLocation.Canada:
                    location.transform.localPosition = m_canadaLocationPosition;
                    break;
                case Global.RotundaLocation.India:
                    location.transform.localPosition = m_indiaLocationPosition;
                    break;
                case Global.RotundaLocation.Kenya:
                    location.transform.localPosition = m_kenyaLocationPosition;
                    break;
            }
        }

        m_globalFoodProductionTimer = 0f;
        m_globalFoodProductionProgress = 0f;
        m_globalFoodProduction = 0f;
        m_globalFoodProductionProgressBar.SetValue(m_globalFoodProductionProgress,true);

        // Clearing to None first guarantees that StartState runs the WaitingForPlayersToStart
        // entry actions even if the map is already in that state.
        m_state = State.None;
        StartState(State.WaitingForPlayersToStart);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Clears the server's client data first, so the next state checks see no advanced stages and
    /// the map waits again from the tutorial.
    /// </summary>
    public void ResetData()
    {
        NetworkManager.Instance.ResetAllClientDataOnServer();
        m_globalFoodProductionTimer = 0f;
        m_globalFoodProductionProgress = 0f;
        m_globalFoodProduction = 0f;
        m_globalFoodProductionProgressBar.SetValue(m_globalFoodProductionProgress, true);

        foreach( RotundaSharedScreenWorldMapLocation location in m_locations.Values )
        {
            // Each panel drops its queued data and hides if it is showing.
            location.ResetData();
        }

        m_state = State.None;
        StartState(State.WaitingForPlayersToStart);
    }

    /// <summary>
    /// Runs only the entry actions of a state; a repeated state is ignored. Finished and None have
    /// no case and only set m_state.
    /// </summary>
    private void StartState(State newState)
    {
        if (m_state == newState)
            return;

        m_state = newState;

        switch (m_state)
        {
            case State.WaitingForPlayersToStart:
                // Each tally is set to 0 with the true flag, then to the tutorial target with
                // false, so it starts from zero on every reset.
                m_populationNumberTally.SetValue(0, true);
                m_populationNumberTally.SetValue(Global.GetPopulationSizeForTimePhase(Global.RotundaFeedTheWorldTimePhase.Tutorial), false);
                m_dateNumberTally.SetValue(0, true);
                m_dateNumberTally.SetValue(Global.GetYearForTimePhase(Global.RotundaFeedTheWorldTimePhase.Tutorial), false);
                // Switching back to Tutorial stops production summing; after Awake or ResetData
                // the sent progress therefore stays 0.
                m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.Tutorial;
                break;

            case State.ShowingStatsForTimePhaseStart:
                m_populationNumberTally.SetValue(Global.GetPopulationSizeForTimePhase(Global.RotundaFeedTheWorldTimePhase.Start), false);
                m_dateNumberTally.SetValue(Global.GetYearForTimePhase(Global.RotundaFeedTheWorldTimePhase.Start), false);
                m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.Start;
                break;

            case State.ShowingStatsForTimePhaseMiddle:
                m_populationNumberTally.SetValue(Global.GetPopulationSizeForTimePhase(Global.RotundaFeedTheWorldTimePhase.Middle), false);
                m_dateNumberTally.SetValue(Global.GetYearForTimePhase(Global.RotundaFeedTheWorldTimePhase.Middle), false);
                m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.Middle;
                break;

            case State.ShowingStatsForTimePhaseEnd:
                m_populationNumberTally.SetValue(Global.GetPopulationSizeForTimePhase(Global.RotundaFeedTheWorldTimePhase.End), false);
                m_dateNumberTally.SetValue(Global.GetYearForTimePhase(Global.RotundaFeedTheWorldTimePhase.End), false);
                m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.End;
                break;
        }
    }

    /// <summary>
    /// The state handler runs before the production step, so a phase change made this frame is
    /// already used by the production sum below.
    /// </summary>
    public void Update()
    {
        switch (m_state)
        {
            case State.WaitingForPlayersToStart:
                UpdateStateWaitingForPlayersToStart();
                break;

            case State.ShowingStatsForTimePhaseStart:
                UpdateStateShowingStatsForTimePhaseStart();
                break;

            case State.ShowingStatsForTimePhaseMiddle:
                UpdateStateShowingStatsForTimePhaseMiddle();
                break;

            case State.ShowingStatsForTimePhaseEnd:
                UpdateStateShowingStatsForTimePhaseEnd();
                break;
        }

        // update production
        m_globalFoodProductionTimer -= Time.deltaTime;

        if (m_globalFoodProductionTimer <= 0f)
        {
            // Recompute interval is 1 to 2 seconds; at 60 fps that is roughly every 60 to 120
            // frames.
            m_globalFoodProductionTimer = Random.Range(1f, 2f);

            m_globalFoodProduction = 0f;

            if (m_currentTimePhase != Global.RotundaFeedTheWorldTimePhase.Tutorial)
            {
                Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

                foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
                {
                    foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
                    {
                        if (kvpStages.Value.m_timePhase == m_currentTimePhase)
                        {
                            // Only stage entries whose m_timePhase equals the current phase
                            // contribute, so a team's older-phase stages are ignored.
                            m_globalFoodProduction += kvpStages.Value.m_currentResources[4];
                        }
                    }
                }

                float productionRequiredPerPerson = Global.GetRequiredFoodProductionForTimePhase(m_currentTimePhase);
                int numTeams = clientDataDictionary.Count;
                // numTeams counts every client entry, including clients with no stages in this
                // phase. Example: 100 required per person with 3 clients gives 300; a production
                // of 150 gives 0.5, and 450 is clamped to 1.
                float totalRequiredFoodProduction = productionRequiredPerPerson * numTeams;

                if (totalRequiredFoodProduction != 0f)
                {
                    m_globalFoodProductionProgress = Mathf.Clamp01(m_globalFoodProduction / totalRequiredFoodProduction);
                }
                else
                {
                    // With no clients, the requirement is 0, and this avoids dividing by zero.
                    m_globalFoodProductionProgress = 0f;
                }
            }

            // Sent on every tick, including in Tutorial, where the last computed progress is
            // repeated.
            NetworkManager.Instance.ServerToClient_SetTimePhaseData(m_currentTimePhase, m_globalFoodProductionProgress);
            m_globalFoodProductionProgressBar.SetValue(m_globalFoodProductionProgress, false);
        }
    }

    /// <summary>
    /// Any stage of any client with a phase past Tutorial triggers the change; the comparison uses
    /// the enum's underlying order.
    /// </summary>
    public void UpdateStateWaitingForPlayersToStart()
    {
        Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

        // Check if any of the timings are past the tutorial, this will trigger the change of state
        bool startState = false;
        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if (kvpStages.Value.m_timePhase > Global.RotundaFeedTheWorldTimePhase.Tutorial)
                {
                    startState = true;
                }

                // These two breaks leave both loops at the first match, since one hit is enough.
                if (startState)
                    break;
            }

            if (startState)
                break;
        }

        if (startState)
        {
            // Moves only to Start, even if a team is already further ahead; the Start handler then
            // advances to Middle on the next frame if a stage qualifies.
            StartState(State.ShowingStatsForTimePhaseStart);
        }
    }
    /// <summary>
    /// Advances when any stage of any client is at Middle or later; &gt;= lets a team that skips
    /// straight to End still trigger the move.
    /// </summary>
    public void UpdateStateShowingStatsForTimePhaseStart()
    {
        Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

        bool nextState = false;
        // If there is one team that has got to middle
        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if (kvpStages.Value.m_timePhase >= Global.RotundaFeedTheWorldTimePhase.Middle)
                {
                    nextState = true;
                }

                if (nextState)
                    break;
            }

            if (nextState)
                break;
        }

        if (nextState)
        {
            StartState(State.ShowingStatsForTimePhaseMiddle);
        }
    }
    /// <summary>
    /// Same test as the Start handler, but against End.
    /// </summary>
    public void UpdateStateShowingStatsForTimePhaseMiddle()
    {
        Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

        bool nextState = false;
        // If there is one team that has got to end
        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if (kvpStages.Value.m_timePhase >= Global.RotundaFeedTheWorldTimePhase.End)
                {
                    nextState = true;
                }

                if (nextState)
                    break;
            }

            if (nextState)
                break;
        }

        if (nextState)
        {
            StartState(State.ShowingStatsForTimePhaseEnd);
        }
    }
    /// <summary>
    /// End has no further transition; the map stays here until ResetData.
    /// </summary>
    public void UpdateStateShowingStatsForTimePhaseEnd()
    {

    }

    /// <summary>
    /// Searches across all clients for the highest m_stage among completed stages in the given
    /// location and phase, and returns -1 when none match.
    /// </summary>
    public static int GetFurthestStageCompletedInLocation(Global.RotundaLocation location, Global.RotundaFeedTheWorldTimePhase timePhase, Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary)
    {
        int furthestStage = -1;

        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if (kvpStages.Value.m_location != location)
                    continue;

                if (kvpStages.Value.m_timePhase != timePhase)
                    continue;

                if (kvpStages.Value.m_isStageComplete == false)
                    continue;

                if (kvpStages.Value.m_stage > furthestStage)
                {
                    furthestStage = kvpStages.Value.m_stage;
                }
            }
        }

        return furthestStage;
    }

    /// <summary>
    /// Among completed stages with exactly this stage, location and phase, returns the one with the
    /// highest sustainability score and outputs its owning client. The strict &gt; keeps the first
    /// one found on a tie. If nothing matches, or every score is below 0, both results are null.
    /// Called with -1, it finds nothing unless an entry has stage -1.
    /// </summary>
    public static NetworkManager.StageData GetBestStageData(int stage, Global.RotundaLocation location, Global.RotundaFeedTheWorldTimePhase timePhase, Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary, out NetworkManager.ClientDataOnServer retClientData)
    {
        NetworkManager.StageData bestStageData = null;
        int bestSustainabilityScore = -1;
        retClientData = null;

        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if (kvpStages.Value.m_location != location)
                    continue;

                if (kvpStages.Value.m_stage != stage)
                    continue;

                if (kvpStages.Value.m_timePhase != timePhase)
                    continue;

                if (kvpStages.Value.m_isStageComplete == false)
                    continue;

                if (kvpStages.Value.m_sustainabilityScore > bestSustainabilityScore)
                {
                    bestSustainabilityScore = kvpStages.Value.m_sustainabilityScore;
                    retClientData = kvp.Value;
                    bestStageData = kvpStages.Value;
                }
            }
        }

        return bestStageData;
    }

    /// <summary>
    /// Read by the location panels so they filter stage data by the map's phase.
    /// </summary>
    public Global.RotundaFeedTheWorldTimePhase CurrentTimePhase
    {
        get { return m_currentTimePhase; }
    }

    /// <summary>
    /// Static, so one toggle covers every map instance; it defaults to false.
    /// </summary>
    static public bool debugRender
    {
        get;
        set;
    }
    /// <summary>
    /// Debug overlay listing connection, state and production values, then one row per client.
    /// </summary>
    public void OnGUI()
    {
        if (debugRender == false)
            return;

        // GUI.skin is shared, so this font size also applies to any other label drawn with the
        // skin afterwards.
        GUI.skin.label.fontSize = 20;

        Rect boxRect = new Rect(5f, 5f, Screen.width - 10, Screen.height - 10);
        GUI.Box(boxRect, string.Empty);

        float yPos, xPos;
        float height = 30f;
        yPos = 20f;
        xPos = 20f;

        Dictionary<string, NetworkManager.ClientDataOnServer> clientDataDictionary = NetworkManager.Instance.GetAllClientDataOnServer();

        string externalIPAddress = "unknown";
        externalIPAddress = Network.player.ipAddress;

        // Uses Unity's legacy Network API for the connection count and this machine's address.
        GUI.Label(new Rect(xPos + 20f, yPos, 10000f, height), "Connected Clients:[" + Network.connections.Length + "] ip:[" + externalIPAddress + "]");
        yPos += height;
        GUI.Label(new Rect(xPos + 20f, yPos, 10000f, height), "Client data:[" + clientDataDictionary.Count + "]");
        yPos += height;
        GUI.Label(new Rect(xPos + 20f, yPos, 10000f, height), "Score State:[" + m_state.ToString() + "] TimePhase:[" + m_currentTimePhase.ToString() + "] Global Food:[" + m_globalFoodProduction.ToString("0.0") + "] Global Food Progress:[" + m_globalFoodProductionProgress.ToString("0.0") + "]");
        yPos += height;

        GUI.skin.label.fontSize = 10;
        // Rows are 15 apart, but each label rect is 30 tall, so rects overlap.
        height = 15f;

        foreach (KeyValuePair<string, NetworkManager.ClientDataOnServer> kvp in clientDataDictionary)
        {
            GUI.Label(new Rect(xPos + 20f, yPos, 10000f, 30f), "ip:[" + kvp.Key + "] Name:[" + kvp.Value.m_name + "]");

            int furthestStageIndia = -1;
            int furthestStageKenya = -1;
            int furthestStageCanada = -1;

            string resultIndia = string.Empty;
            // Kenya starts with placeholder text, while India and Canada show nothing until a
            // completed stage is found.
            string resultKenya = "Not completed any stages";
            string resultCanada = string.Empty;

            // Not filtered by time phase, so each location shows its highest completed stage
            // number over all phases, with the score of that entry.
            foreach (KeyValuePair<string, NetworkManager.StageData> kvpStages in kvp.Value.m_stageData)
            {
                if( kvpStages.Value.m_isStageComplete == false )
                    continue;

                if (kvpStages.Value.m_location == Global.RotundaLocation.India )
                {
                    if( kvpStages.Value.m_stage > furthestStageIndia )
                    {
                        furthestStageIndia = kvpStages.Value.m_stage;
                        resultIndia = "Ind(" + furthestStageIndia + "):" + kvpStages.Value.m_sustainabilityScore;
                    }
                }
                if (kvpStages.Value.m_location == Global.RotundaLocation.Kenya)
                {
                    if (kvpStages.Value.m_stage > furthestStageKenya)
                    {
                        furthestStageKenya = kvpStages.Value.m_stage;
                        resultKenya = "Ken(" + furthestStageKenya + "):" + kvpStages.Value.m_sustainabilityScore;
                    }
                }
                if (kvpStages.Value.m_location == Global.RotundaLocation.Canada)
                {
                    if (kvpStages.Value.m_stage > furthestStageCanada)
                    {
                        furthestStageCanada = kvpStages.Value.m_stage;
                        resultCanada = "Can(" + furthestStageCanada + "):" + kvpStages.Value.m_sustainabilityScore;
                    }
                }
            }

            // Drawn 520 to the right on the same row as the client's ip label, in Kenya, India,
            // Canada order.
            GUI.Label(new Rect(xPos + 520f, yPos, 10000f, 30f), string.Format("{0}  {1}  {2}", resultKenya, resultIndia, resultCanada));
            yPos += height;
        }
    }

}
