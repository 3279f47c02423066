/*
 * Runs one persistent networking component that either hosts a shared-screen server or joins one
 * as a client, finding the server by BonjourManager service discovery on the local domain.
 * ConnectAs picks the role and starts the server or the lookup, and Update retries it every five
 * seconds while the state is Disconnected. Unity network callbacks and BonjourManager messages
 * move m_connectionState between Connecting, Connected and Disconnected. Once connected, a client
 * sends its name and stage data to the server as JSON over RPCs, and the server keeps that data
 * per player IP address. The server can send time-phase progress, config and shared-screen
 * messages back to clients.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class NetworkManager : Base {
	
	static NetworkManager m_instance = null;
	
	/// <summary>
	/// Lazily resolves the singleton: first any NetworkManager already in the scene, else a new
	/// GameObject carrying one. The result is cached in m_instance until OnDestroy or
	/// OnApplicationQuit clears it.
	/// </summary>
	public static NetworkManager Instance {
		get {
			if( m_instance ==  null ) {
				m_instance = FindObjectOfType( typeof( NetworkManager ) ) as NetworkManager;
				if( m_instance == null ) {
					GameObject instanceObject = new GameObject( "NetworkManager" );
					m_instance = instanceObject.AddComponent<NetworkManager>();
				}
			}
			return m_instance;
		}
	}
	
	/// <summary>
	/// A Rotunda server publishes this name and type and listens on this port. Rotunda clients
	/// browse for this type and connect only when a found service's name equals this name.
	/// </summary>
	const string ROTUNDA_SERVICE_NAME = "aj2050_rotunda";
	const string ROTUNDA_SERVICE_TYPE = "_aj2050_rotunda._tcp";
	const int ROTUNDA_SERVER_PORT = 3000;
	
	/// <summary>
	/// Classroom roles use their own service name, type and port, so a Classroom client's lookup
	/// does not match the type a Rotunda server publishes.
	/// </summary>
	const string CLASSROOM_SERVICE_NAME = "aj2050_class";
	const string CLASSROOM_SERVICE_TYPE = "_aj2050_class._tcp";
	const int CLASSROOM_SERVER_PORT = 3001;
	
	const int SERVER_MAX_CONNECTIONS = 200;
	
	/// <summary>
	/// Carries every RPC this class sends; Awake adds one if the GameObject has none.
	/// </summary>
	NetworkView m_networkView;
	
	/// <summary>
	/// The role chosen by ConnectAs. The two SharedScreenServer values host, the other three browse
	/// for a server, and None means no role, which stops Update from retrying.
	/// </summary>
	public enum ConnectionType {
		None = -1,
		RotundaSharedScreenServer,
		ClassroomSharedScreenServer,
		RotundaGameClient,
		RotundaTeacherRemoteClient,
		ClassroomTeacherRemoteClient,
	}
	
	/// <summary>
	/// None means idle after Disconnect. Disconnected means a role is still set and Update will
	/// retry once the timer runs out.
	/// </summary>
	public enum ConnectionState {
		None = -1,
		Disconnected,
		Connecting,
		Connected,
	}
	
	ConnectionType m_connectionType = ConnectionType.None;
	ConnectionState m_connectionState = ConnectionState.None;
	
	List< string > m_foundBonjourServices = new List< string >();
	
	/// <summary>
	/// One client's result for one location and stage, sent to the server as JSON. Both 12-entry
	/// arrays are indexed by the integer value of WorldResources.ResourceType, as filled in
	/// ClientToServer_SetStageData.
	/// </summary>
	[System.Serializable]
	public class StageData {
		public bool m_isStageComplete = false;
		public Global.RotundaLocation m_location = Global.RotundaLocation.None;
		public int m_stage = -1;
		public float[] m_currentResources = new float[ 12 ];
		public float[] m_maxResources = new float[ 12 ];
		public int m_sustainabilityScore = -1;
		public List< WorldResources.ResourceType > m_activeStaves = new List< WorldResources.ResourceType >();
		
		// TIME PHASES
		public Global.RotundaFeedTheWorldTimePhase m_timePhase = Global.RotundaFeedTheWorldTimePhase.None;
	}
	
	/// <summary>
	/// Food-production progress for one time phase, from 0 to 1, as computed in
	/// ClientToServer_SetStageData or sent by ServerToClient_SetTimePhaseData.
	/// </summary>
	[System.Serializable]
	public class TimePhaseData {
		
		// TIME PHASES
		public Global.RotundaFeedTheWorldTimePhase m_timePhase = Global.RotundaFeedTheWorldTimePhase.None;
		public float m_foodProductionProgress = 0.0f;
	}
	
	/// <summary>
	/// What the server holds about one client: its display name and its stages, keyed by location
	/// and stage, so a resent stage replaces the older entry.
	/// </summary>
	[System.Serializable]
	public class ClientDataOnServer {
		
		public string m_name = string.Empty;
		
		public Dictionary< string, StageData > m_stageData = new Dictionary<string, StageData>();
		
		/// <summary>
		/// Builds the key from the location's enum name and the stage number. For example, a
		/// location whose ToString is "X" with stage 2 gives "X_2", and a later call with the same
		/// pair overwrites that entry.
		/// </summary>
		public void SetStage( StageData stageData ) {
			string id = stageData.m_location.ToString() + "_" + stageData.m_stage.ToString();
			m_stageData[ id ] = stageData;
		}
		
		public void Clear() {
			m_name = string.Empty;
			m_stageData.Clear();
		}
	}
	
	// For the Rotunda Server
	Dictionary< string, ClientDataOnServer > m_clientDataOnServer = new Dictionary<string, ClientDataOnServer>();
	// For the Remote Client
	ServerDataOnClient m_serverDataOnClient = new ServerDataOnClient();
	
	/// <summary>
	/// Data the server sends down to a client: one TimePhaseData per time phase, keyed by the
	/// phase's enum name.
	/// </summary>
	[System.Serializable]
	public class ServerDataOnClient {
		
		public Dictionary< string, TimePhaseData > m_timePhaseData = new Dictionary<string, TimePhaseData>();
		
		public void SetTimePhaseData( Global.RotundaFeedTheWorldTimePhase timePhase, TimePhaseData timePhaseData ) {
			string timePhaseString = timePhase.ToString();
			m_timePhaseData[ timePhaseString ] = timePhaseData;
		}
		
		/// <summary>
		/// Never returns null. An unknown phase gives a fresh TimePhaseData with phase None and
		/// progress 0, and that object is not stored.
		/// </summary>
		public TimePhaseData GetTimePhaseData( Global.RotundaFeedTheWorldTimePhase timePhase ) {
			string timePhaseString = timePhase.ToString();
			TimePhaseData timePhaseData = null;
			if( m_timePhaseData.TryGetValue( timePhaseString, out timePhaseData ) == false ) {
				return new TimePhaseData();
			}
			return timePhaseData;
		}
		
		public void Clear() {
			m_timePhaseData.Clear();
		}
	}
	
	/// <summary>
	/// Counts down in Update while Disconnected. Every ConnectAs resets it to 5 seconds, so at 60
	/// frames per second a retry fires about every 300 frames.
	/// </summary>
	float m_reconnectionTimer = RETRY_CONNECTION_TIME_IN_SECONDS;
	const float RETRY_CONNECTION_TIME_IN_SECONDS = 5.0f;
	
	/// <summary>
	/// The service name a client waits for in OnServiceFound and the type it browses; both stay
	/// empty for server roles.
	/// </summary>
	string m_lookupServiceName = string.Empty;
	string m_lookupServiceType = string.Empty;
	
	/// <summary>
	/// The service name and type a server publishes once OnServerInitialized fires; both stay empty
	/// for client roles.
	/// </summary>
	string m_publishServiceName = string.Empty;
	string m_publishServiceType = string.Empty;
	
	/// <summary>
	/// After quit, Instance searches the scene again instead of returning the cached component.
	/// </summary>
	void OnApplicationQuit() {
		m_instance = null;
	}
	
	public override void Awake() {
		base.Awake();
		
		m_networkView = gameObject.GetComponent< NetworkView >();
		if( !m_networkView ) {
			m_networkView = gameObject.AddComponent< NetworkView >();
		}
		// Only explicit RPCs are sent; the view does no automatic state syncing.
		m_networkView.stateSynchronization = NetworkStateSynchronization.Off;
		
		// Make this persistent between scenes
		if( transform.parent == null ) {
			// DontDestroyOnLoad applies to root objects, so a NetworkManager parented under
			// another object is left to scene loading.
			DontDestroyOnLoad( gameObject );
		}
	}
	
	public override void Start() {
		base.Start();
	}
	
	/// <summary>
	/// Drops the data and the static reference. A later Instance access finds or creates a
	/// component whose data starts empty from the field initializers.
	/// </summary>
	public override void OnDestroy() {
		base.OnDestroy();
		
		m_clientDataOnServer = null;
		m_serverDataOnClient = null;
		
		m_networkView = null;
		m_instance = null;
	}
	
	/// <summary>
	/// On pause the connection is dropped, but the role is kept and the state set to Disconnected.
	/// After resuming, Update reconnects in the same role once the 5-second timer expires.
	/// </summary>
	void OnApplicationPause( bool paused ) {
		if( paused == true ) {
			m_reconnectionTimer = RETRY_CONNECTION_TIME_IN_SECONDS;
			m_connectionState = ConnectionState.Disconnected;
			
			BonjourManager.ShutDown();
			Network.Disconnect();
		}
	}
	
	/// <summary>
	/// Only the Disconnected state is acted on here. Connecting and Connected wait for callbacks to
	/// change the state, and a None role never retries.
	/// </summary>
	public void Update() {
		if( m_connectionType != ConnectionType.None ) {
			switch( m_connectionState ) {
			case ConnectionState.Disconnected: {
					m_reconnectionTimer -= Time.deltaTime;
					if( m_reconnectionTimer <= 0.0f ) {
						// ConnectAs resets the timer. If it returns false, for example because
						// Unity's peer is not yet disconnected, the state stays Disconnected and
						// the next try comes 5 seconds later.
						ConnectAs( m_connectionType );
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true only when an attempt was started; the state is then Connecting until a Unity or
	/// BonjourManager callback moves it on.
	/// </summary>
	public bool ConnectAs( ConnectionType connectionType ) {
		// Switching to a different role first tears down the old one. Disconnect sets the state to
		// None, so the Connected/Connecting check below does not block the new role.
		if( m_connectionType != ConnectionType.None && connectionType != m_connectionType ) {
			Disconnect();
		}
		
		// Reset before the early returns, so every call, successful or not, pushes the next
		// automatic retry 5 seconds out.
		m_reconnectionTimer = RETRY_CONNECTION_TIME_IN_SECONDS;
		
		if( m_connectionState == ConnectionState.Connected || m_connectionState == ConnectionState.Connecting ) {
			return false;
		}
		
		if( connectionType == ConnectionType.None ) {
			return false;
		}
		
		// Unity's own peer state must also be idle; a pending or live server or client connection
		// blocks a new attempt.
		if( Network.peerType != NetworkPeerType.Disconnected ) {
			return false;
		}
		
		// Set before the switch, so a failed InitializeServer can drop the state straight to
		// Disconnected and leave the retry to Update.
		m_connectionState = ConnectionState.Connecting;
		
		m_connectionType = connectionType;
		
		// Reset
		m_foundBonjourServices.Clear();
		// Clearing all four strings leaves only the names the switch below sets for the new role.
		m_lookupServiceName = string.Empty;
		m_lookupServiceType = string.Empty;
		m_publishServiceName = string.Empty;
		m_publishServiceType = string.Empty;
		
		switch( m_connectionType ) {
		case ConnectionType.RotundaSharedScreenServer: {
				m_publishServiceType = ROTUNDA_SERVICE_TYPE;
				m_publishServiceName = ROTUNDA_SERVICE_NAME;
				// A server stays Connecting until OnServerInitialized publishes the service; an
				// immediate error puts it in Disconnected for a retry.
				if( Network.InitializeServer( SERVER_MAX_CONNECTIONS, ROTUNDA_SERVER_PORT, false /* No NAT Punchthrough */ ) != NetworkConnectionError.NoError ) {
					m_connectionState = ConnectionState.Disconnected;
				}
			} break;
			
		case ConnectionType.ClassroomSharedScreenServer: {
				m_publishServiceType = CLASSROOM_SERVICE_TYPE;
				m_publishServiceName = CLASSROOM_SERVICE_NAME;
				if( Network.InitializeServer( SERVER_MAX_CONNECTIONS, CLASSROOM_SERVER_PORT, false /* No NAT Punchthrough */ ) != NetworkConnectionError.NoError ) {
					m_connectionState = ConnectionState.Disconnected;
				}
			} break;
			
		// The game client and the Rotunda teacher remote browse for the same Rotunda service.
		case ConnectionType.RotundaGameClient:
		case ConnectionType.RotundaTeacherRemoteClient: {
				m_lookupServiceType = ROTUNDA_SERVICE_TYPE;
				m_lookupServiceName = ROTUNDA_SERVICE_NAME;
				// A client stays Connecting while browsing. OnServiceFound,
				// OnConnectToResolvedService and OnConnectedToServer carry it through to
				// Connected.
				BonjourManager.StartLookup( m_lookupServiceType, "local" );
			} break;
			
		case ConnectionType.ClassroomTeacherRemoteClient: {
				m_lookupServiceType = CLASSROOM_SERVICE_TYPE;
				m_lookupServiceName = CLASSROOM_SERVICE_NAME;
				BonjourManager.StartLookup( m_lookupServiceType, "local" );
			} break;
		}
		
		Debug.Log( "NetworkManager.ConnectAs() - " + m_connectionType.ToString() );
		
		return true;
	}
	
	/// <summary>
	/// Unlike the failure handlers, which set Disconnected, this also sets the role to None, so
	/// Update does not reconnect.
	/// </summary>
	public void Disconnect() {
		m_connectionState = ConnectionState.None;
		m_connectionType = ConnectionType.None;
		
		BonjourManager.ShutDown();
		Network.Disconnect();
	}
	
	#region BONJOUR
	
	void OnServicePublished( bool value ) {
	}
	
	/// <summary>
	/// Each found service is recorded once. A connection is requested only when the name equals the
	/// lookup name for the current role, and that name is empty for server roles.
	/// </summary>
	void OnServiceFound( string service ) {
		Debug.Log( "OnServiceFound:" + service +  " Look up Type:" + m_lookupServiceType );
		if( !m_foundBonjourServices.Contains( service ) ) {
			m_foundBonjourServices.Add( service );
		}
		if( service == m_lookupServiceName ) {
			Debug.Log( "OnServiceFound: about to attempt connection" );
			BonjourManager.ConnectToService( service );
		}
	}
	
	void OnServiceLost( string service ) {
		Debug.Log( "OnServiceLost:" + service );
		m_foundBonjourServices.Remove( service );
	}
	
	/// <summary>
	/// Connects to the addresses and port BonjourBrowser resolved. On success the state stays
	/// Connecting until OnConnectedToServer or OnFailedToConnect fires.
	/// </summary>
	void OnConnectToResolvedService() {
		Debug.Log( "NetworkManager: OnConnectToResolvedService.   Network.Connect" );
		NetworkConnectionError error = Network.Connect( BonjourBrowser.serviceIPs, BonjourBrowser.servicePort );
		if( error == NetworkConnectionError.NoError ) {
			Debug.Log( "                Success!" );
		}
		else {
			Debug.Log( "                Error:" + error.ToString() );
			
			m_connectionState = ConnectionState.Disconnected;
		}
	}
	
	void OnBrowsingStarted( bool started ) {
		if( started == true ) {
			Debug.Log( "NetworkManager: Browsing" );
		}
		else {
			Debug.Log( "NetworkManager: Stopped browsing" );
		}
	}
	
	/// <summary>
	/// Browsing failure, like resolving failure below, shuts discovery down and falls back to
	/// Disconnected. The role is kept, so Update starts a fresh lookup after 5 seconds.
	/// </summary>
	void OnBrowsingFailed() {
		BonjourManager.ShutDown();
		Network.Disconnect();
		
		m_connectionState = ConnectionState.Disconnected;
	}
	
	void OnResolvingFailed() {
		BonjourManager.ShutDown();
		Network.Disconnect();
		
		m_connectionState = ConnectionState.Disconnected;
	}
	
	#endregion // BONJOUR
	
	#region NETWORK
	
	/// <summary>
	/// Runs on the client: marks it Connected, then sends the stored display name and every locally
	/// stored stage. The server therefore receives the full local history on each connect.
	/// </summary>
	void OnConnectedToServer() {
		m_connectionState = ConnectionState.Connected;
		
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		
		ClientToServer_SetPlayerName( userData.DisplayName );
		ClientToServer_SetAllStageData();
		
		Debug.Log( "NetworkManager.OnConnectedToServer()" );
	}
	
	/// <summary>
	/// Keeps the role, so Update reconnects after the timer.
	/// </summary>
	void OnDisconnectedFromServer() {
		Debug.Log( "NetworkManager.OnDisconnectedFromServer()" );
		m_connectionState = ConnectionState.Disconnected;
	}
	
	void OnFailedToConnect() {
		BonjourManager.ShutDown();
		Network.Disconnect();
		
		Debug.Log( "NetworkManager.OnFailedToConnect()" );
		m_connectionState = ConnectionState.Disconnected;
	}
	
	/// <summary>
	/// Runs on the server. It creates an empty entry for the player's IP address if none exists,
	/// then lets the shared screen root, if one is in the scene, react to the new client.
	/// </summary>
	void OnPlayerConnected( NetworkPlayer networkPlayer ) {
		// Create a dummy Client Data for the server to use
		GetClientDataOnServer( GetPlayerId( networkPlayer ));
		
		SharedScreenRootBase sharedScreenRoot = FindObjectOfType( typeof( SharedScreenRootBase ) ) as SharedScreenRootBase;
		if( sharedScreenRoot != null ) {
			sharedScreenRoot.ClientJustConnected( networkPlayer );
		}
		
		Debug.Log( "NetworkManager.OnPlayerConnected() id:" + GetPlayerId( networkPlayer ) );
	}
	
	/// <summary>
	/// The player's ClientDataOnServer is left in place, so a client reconnecting from the same
	/// address continues with its stored stages.
	/// </summary>
	void OnPlayerDisconnected( NetworkPlayer networkPlayer ) {
		Debug.Log( "NetworkManager.OnPlayerDisconnected() id:" + GetPlayerId( networkPlayer ) );
	}
	
	/// <summary>
	/// Unity raises this after Network.InitializeServer succeeds. Only the two server roles publish
	/// their service and become Connected; any other role returns early.
	/// </summary>
	void OnServerInitialized(){
		switch( m_connectionType ) {
		case ConnectionType.RotundaSharedScreenServer:
		case ConnectionType.ClassroomSharedScreenServer: {
			} break;
			
		default:
			return;
		}
		
		BonjourManager.PublishService( m_publishServiceType, m_publishServiceName );
		m_connectionState = ConnectionState.Connected;
	}
	
	#endregion // NETWORK
	
	#region CLIENT TO SERVER
	
	/// <summary>
	/// The name is always stored in StorageManager's offline copy, which puts it in the all-stage
	/// payload on the next connect; the RPC goes out only while this peer is a client.
	/// </summary>
	public void ClientToServer_SetPlayerName( string name ) {
		ClientDataOnServer clientData = StorageManager.Instance.GetOfflineClientDataOnServer();
		clientData.m_name = name;
		
		if( Network.isClient ) {
			m_networkView.RPC( "ServerFromClient_GetPlayerName", RPCMode.Server, name );
		}
	}
	
	/// <summary>
	/// Server side of the name RPC; the sender's IP address selects or creates the entry.
	/// </summary>
	[RPC]
	void ServerFromClient_GetPlayerName( string name, NetworkMessageInfo info ) {
		if( IsServer ) {
			ClientDataOnServer clientData = GetClientDataOnServer( GetPlayerId( info.sender ) );
			clientData.m_name = name;
		}
	}
	
	/// <summary>
	/// Builds a StageData and sends it to the server as JSON when connected, then stores it in the
	/// offline client data. It then recomputes food progress for the stage's time phase from every
	/// stored stage in that phase.
	/// </summary>
	public void ClientToServer_SetStageData(
	Global.RotundaLocation location,
	int stage,
	WorldResources worldResources,
	StageAsset stageAsset,
	int sustainabilityScore,
	List< WorldResources.ResourceType > activeStaves,
	bool isStageComplete
) {
		ClientDataOnServer clientData = StorageManager.Instance.GetOfflineClientDataOnServer();
		ServerDataOnClient serverData = StorageManager.Instance.GetOfflineServerDataOnClient();
		
		StageData stageData = new StageData();
		stageData.m_location = location;
		stageData.m_stage = stage;
		// Copies 12 current values and their maximums, casting each index from 0 to 11 to a
		// ResourceType.
		for( int i = 0; i < 12; i++ ) {
			stageData.m_currentResources[ i ] = worldResources.GetValue( (WorldResources.ResourceType)i );
			stageData.m_maxResources[ i ] = StageAsset.GetMaxResourceValueForBarrel( stageAsset, (WorldResources.ResourceType)i );
		}
		stageData.m_sustainabilityScore = sustainabilityScore;
		// The caller's list is stored by reference, so later changes to it show up in this
		// StageData.
		stageData.m_activeStaves = activeStaves;
		
		// TIME PHASES
		stageData.m_timePhase = stageAsset.m_timePhase;
		
		stageData.m_isStageComplete = isStageComplete;
		
		if( Network.isClient ) {
			m_networkView.RPC( "ServerFromClient_GetStageData", RPCMode.Server, JsonConvert.SerializeObject( stageData ) );
		}
		
		// Storing before the loop means the sum below includes this stage; a resubmitted location
		// and stage replaces its old entry instead of being counted twice.
		clientData.SetStage( stageData );
		
		// TIME PHASES.   SET TIME PHASE DATA
		float foodAmount = 0.0f;
		float foodProductionProgress = 0.0f;
		// Sums element 4 of m_currentResources over stored stages in the same phase, divides by
		// the phase's required food and clamps to 0..1. For example, 30 and 20 against 200 give
		// 50/200 = 0.25, and 300 against 200 clamps to 1. A zero requirement gives 0 instead of a
		// division.
		if( stageAsset.m_timePhase != Global.RotundaFeedTheWorldTimePhase.None ) {
			foreach( KeyValuePair< string, NetworkManager.StageData > pair in clientData.m_stageData ) {
				if( pair.Value.m_timePhase == stageAsset.m_timePhase ) {
					foodAmount += pair.Value.m_currentResources[ 4 ];
				}
			}
			
			float foodRequiredForTimePhase = Global.GetRequiredFoodProductionForTimePhase( stageAsset.m_timePhase );
			int numberOfConnectedUsersPresent = 1;
			float foodRequiredForNumberOfUsersPresent = foodRequiredForTimePhase * numberOfConnectedUsersPresent;
			
			// Calculate
			if( foodRequiredForNumberOfUsersPresent != 0.0f ) {
				foodProductionProgress = Mathf.Clamp01( ((float)foodAmount) / foodRequiredForNumberOfUsersPresent );
			}
			else {
				foodProductionProgress = 0.0f;
			}
		}
		
		// Written even when the phase is None; progress is then 0 and the entry is keyed by None's
		// name.
		TimePhaseData timePhaseData = new TimePhaseData();
		timePhaseData.m_timePhase = stageAsset.m_timePhase;
		timePhaseData.m_foodProductionProgress = foodProductionProgress;
		serverData.SetTimePhaseData( stageAsset.m_timePhase, timePhaseData );
	}
	
	/// <summary>
	/// Sends the whole offline ClientDataOnServer, with the name and all stages, as one JSON
	/// string; nothing is sent unless this peer is a client.
	/// </summary>
	public void ClientToServer_SetAllStageData() {
		ClientDataOnServer clientData = StorageManager.Instance.GetOfflineClientDataOnServer();
		
		if( Network.isClient ) {
			m_networkView.RPC( "ServerFromClient_GetAllStageData", RPCMode.Server, JsonConvert.SerializeObject( clientData ) );
		}
	}
	
	/// <summary>
	/// Merges rather than replaces. The sender's name is overwritten and each incoming stage is set
	/// by its own location and stage, while stages the server holds that the payload lacks are
	/// kept.
	/// </summary>
	[RPC]
	void ServerFromClient_GetAllStageData( string json, NetworkMessageInfo info ) {
		if( IsServer ) {
			ClientDataOnServer clientData = JsonConvert.DeserializeObject< ClientDataOnServer >( json );
			
			ClientDataOnServer serverClientData = GetClientDataOnServer( GetPlayerId( info.sender ) );
			serverClientData.m_name = clientData.m_name;
			
			foreach( KeyValuePair< string, StageData > pair in clientData.m_stageData ) {
				serverClientData.SetStage( pair.Value );
			}
		}
	}
	
	/// <summary>
	/// Stores a single stage for the sender, replacing any entry with the same location and stage.
	/// </summary>
	[RPC]
	void ServerFromClient_GetStageData( string json, NetworkMessageInfo info ) {
		if( IsServer ) {
			StageData stageData = JsonConvert.DeserializeObject< StageData >( json );
			
			ClientDataOnServer clientData = GetClientDataOnServer( GetPlayerId( info.sender ) );
			clientData.SetStage( stageData );
		}
	}
	
	#endregion // CLIENT TO SERVER
	
	
	
	
	#region SERVER TO CLIENT
	
	/// <summary>
	/// Broadcasts one phase's progress to all other peers; clients store it in
	/// m_serverDataOnClient.
	/// </summary>
	public void ServerToClient_SetTimePhaseData( Global.RotundaFeedTheWorldTimePhase timePhase, float foodProductionProgress ) {
		if( IsServer ) {
			TimePhaseData timePhaseData = new TimePhaseData();
			timePhaseData.m_timePhase = timePhase;
			timePhaseData.m_foodProductionProgress = foodProductionProgress;
			
			m_networkView.RPC( "ClientFromServer_GetTimePhaseData", RPCMode.Others, JsonConvert.SerializeObject( timePhaseData ) );
		}
	}
	
	/// <summary>
	/// Keyed by the phase inside the payload, so GetServerDataOnClient reflects the latest
	/// broadcast for each phase.
	/// </summary>
	[RPC]
	void ClientFromServer_GetTimePhaseData( string json, NetworkMessageInfo info ) {
		if( Network.isClient ) {
			TimePhaseData timePhaseData = JsonConvert.DeserializeObject< TimePhaseData >( json );
			
			m_serverDataOnClient.SetTimePhaseData( timePhaseData.m_timePhase, timePhaseData );
		}
	}
	
	#endregion // SERVER TO CLIENT
	
	/// <summary>
	/// Returns null off the server. On the server it returns the entry for the id, creating an
	/// empty one on first use, so server callers never get null.
	/// </summary>
	public ClientDataOnServer GetClientDataOnServer( string id ) {
		if( IsServer == false ) {
			return null;
		}
		
		ClientDataOnServer clientData = null;
		if( m_clientDataOnServer.TryGetValue( id, out clientData ) == false ) {
			clientData = new ClientDataOnServer();
			m_clientDataOnServer.Add( id, clientData );
		}
		
		return clientData;
	}
	
	void RemoveClientDataOnServer( string id ) {
		if( IsServer == false ) {
			return;
		}
		
		m_clientDataOnServer.Remove( id );
	}
	
	/// <summary>
	/// Players are identified by IP address, so two connections from one address share one
	/// ClientDataOnServer.
	/// </summary>
	string GetPlayerId( NetworkPlayer player ) {
		return player.ipAddress;
	}
	
	/// <summary>
	/// Off the server this returns a new empty dictionary. On the server it returns the live
	/// dictionary, so a caller's changes affect the stored data.
	/// </summary>
	public Dictionary< string, ClientDataOnServer > GetAllClientDataOnServer() {
		if( IsServer == false ) {
			return new Dictionary<string, ClientDataOnServer>();
		}
		
		return m_clientDataOnServer;
	}
	
	/// <summary>
	/// Replaces the dictionary instead of clearing it, so a dictionary returned earlier by
	/// GetAllClientDataOnServer keeps its old contents.
	/// </summary>
	public void ResetAllClientDataOnServer() {
		m_clientDataOnServer = new Dictionary<string, ClientDataOnServer>();
	}
	
	public ServerDataOnClient GetServerDataOnClient() {
		if( Network.isClient == false ) {
			// If Network.isClient == false, then just return the shared Server Data from the StorageManager
			return StorageManager.Instance.GetOfflineServerDataOnClient();
		}
		else {
			// Otherwise, return the ServerData sent over the network
			return m_serverDataOnClient;
		}
	}
	
	/// <summary>
	/// True only while Unity reports this peer as a client, which is not yet the case while it is
	/// still connecting.
	/// </summary>
	public bool IsConnectedToServer {
		get {
			return Network.peerType == NetworkPeerType.Client;
		}
	}
	
	public static bool IsClient { get { return Network.isClient; } }
	public static bool IsServer { get { return Network.isServer; } }
	
	#region SHARED SCREEN MANAGER
	
	/// <summary>
	/// Opaque JSON relay: the server hands each string and its sender to SharedScreenManager, and
	/// replies to a single NetworkPlayer through ServerToClient_SendSharedScreenManagerMessage.
	/// </summary>
	public void ClientToServer_SendSharedScreenManagerMessage( string json ) {
		if( Network.isClient ) {
			m_networkView.RPC( "ServerFromClient_ReceiveSharedScreenManagerMessage", RPCMode.Server, json );
		}
	}
	
	[RPC]
	void ServerFromClient_ReceiveSharedScreenManagerMessage( string json, NetworkMessageInfo info ) {
		if( IsServer ) {
			// Forward to shared screen manager
			SharedScreenManager.Instance.ReceiveMessage( info.sender, json );
		}
	}
	
	public void ServerToClient_SendSharedScreenManagerMessage( NetworkPlayer networkPlayer, string json ) {
		if( IsServer ) {
			m_networkView.RPC( "ClientFromServer_ReceiveSharedScreenManagerMessage", networkPlayer, json );
		}
	}
	
	[RPC]
	void ClientFromServer_ReceiveSharedScreenManagerMessage( string json, NetworkMessageInfo info ) {
		if( Network.isClient ) {
			// Forward to shared screen manager
			SharedScreenManager.Instance.ReceiveMessage( info.sender, json );
		}
	}
	
	#endregion // SHARED SCREEN MANAGER
	
	
	#region COMMANDS
	
	/// <summary>
	/// The empty string fills the RPC's string parameter, which the server handler ignores.
	/// </summary>
	public void ClientToServer_ResetSharedScreen() {
		if( Network.isClient ) {
			m_networkView.RPC( "ServerFromClient_ResetSharedScreen", RPCMode.Server, string.Empty );
		}
	}
	
	[RPC]
	void ServerFromClient_ResetSharedScreen( string json, NetworkMessageInfo info ) {
		if( IsServer ) {
			// Forward to shared screen root
			SharedScreenRootBase sharedScreenRoot = FindObjectOfType( typeof( SharedScreenRootBase ) ) as SharedScreenRootBase;
			if( sharedScreenRoot != null ) {
				sharedScreenRoot.ResetSharedScreen();
			}
		}
	}
	
	#endregion // COMMANDS
	
	#region CONFIGURATION
		
	/// <summary>
	/// Sends a config string to one client. The client passes it to a TeacherRemoteRoot if one is
	/// in its scene; otherwise the config is dropped.
	/// </summary>
	public void ServerToClient_SendConfig( NetworkPlayer networkPlayer, string config ) {
		if( IsServer ) {
			Debug.Log( "Server sending config to client: " + config );
			m_networkView.RPC( "ClientFromServer_ReceiveConfig", networkPlayer, config );
		}
	}
	
	[RPC]
	void ClientFromServer_ReceiveConfig( string config, NetworkMessageInfo info ) {
		if( Network.isClient ) {
			
			Debug.Log( "Client Rec'd config from server: " + config );
			
			// Forward
			TeacherRemoteRoot teacherRemoteRoot = FindObjectOfType( typeof( TeacherRemoteRoot ) ) as TeacherRemoteRoot;
			if( teacherRemoteRoot != null ) {
				teacherRemoteRoot.ReceiveConfigFromServer( config );
			}
		}
	}
	
	#endregion // CONFIGURATION
}
