/*
 * Runs the in-game world as one scene-wide instance. Each frame it lowers jobs toward a floor,
 * drives a looping warning sound, keeps the open menu over the selected object, and turns
 * single-finger touches into camera pans or taps that select world objects. A tapped collider
 * resolves to its nearest WorldObject ancestor and then to that object's group; investments and
 * silos open windows, and other objects get a selection ring. Static investment scales are reset
 * in Awake and multiplied into crop economy values by the Modify methods. Save and load walk the
 * scene's groups, world objects, crops and investments, and copy world resource values to and from
 * the storage location data.
 */
using UnityEngine;
using Holoville.HOTween;

public class InGameWorld : Base
{
	public AudioClip m_plantCropAudioClip;
	public AudioClip m_harvestCropAudioClip;
	public AudioClip m_warningLoopAudioClip;
	public AudioClip m_harvestReadyAudioClip;
	public AudioClip m_purchaseInvestmentAudioClip;
	public InGameWorldCamera m_worldCamera;
	public GameObject m_textEffectsParent;
	public UISprite m_objectSelectionRing;
	public UISprite m_groundCursor;
	public UISprite m_groundWarningIndicator;
	public GameObject m_worldObjectGroupStatusIconPrefab;
	public GameObject m_floatingMoneyPrefab;
	public ParticleSystem m_waterGridSplashParticleSystem;
	public ParticleSystem m_soilHealthDownParticleSystem;
	public ParticleSystem m_waterQuantityDownParticleSystem;
	public Shader m_nutrientsHeatMapShader;
	/// <summary>
	/// The current selection, already promoted to its group when it has one, or null when nothing
	/// is selected. LateUpdate places the open menu relative to this object's position.
	/// </summary>
	WorldObject m_selectedWorldObject;
	/// <summary>
	/// Pan state that lasts across frames. HandleTouchEvents clears it when a modal window opens or
	/// when the touch count changes while panning.
	/// </summary>
	NavigationData m_navigationData = new NavigationData();
	/// <summary>
	/// None means waiting for a single touch to begin. Panning lasts from a touch that began off
	/// the 2D interface until a frame with other than one touch.
	/// </summary>
	enum NavigationState
	{
		None,
		Panning,
	}
	class NavigationData
	{
		public NavigationState m_navigationState;
		/// <summary>
		/// The reference touch for the pan, read for its start position and fingerId. It is
		/// replaced mid-pan when the camera cannot pan, so dragging resumes relative to the new
		/// spot.
		/// </summary>
		public InputManager.Touch m_panStartTouch;
		public Vector3 m_panStartCameraLookAtPosition;
		public InputManager.Touch m_zoomStartTouch1;
		public InputManager.Touch m_zoomStartTouch2;
		public float m_zoomStartCameraZoomLevel;
	}
	/// <summary>
	/// Real time when the last single touch began, used on release to tell a tap from a drag.
	/// </summary>
	float m_touchDownTime;
	public WorldResources m_worldResources;
	InGameWeatherManager m_weatherManager;
	InGameBaseMenu m_currentMenu;
	/// <summary>
	/// Seconds accumulated every frame without wrapping, exposed through WarningPulsePhase for
	/// pulsing indicators.
	/// </summary>
	float m_warningPulsePhase;
	/// <summary>
	/// Game-time multiplier. It scales the jobs decay in Update, and at zero or below it silences
	/// the warning loop.
	/// </summary>
	static float m_timeScale = 1.0f;
	/// <summary>
	/// Investment multipliers are static, so every caller sees one shared value. Awake resets them,
	/// because static values outlive a scene reload.
	/// </summary>
	public static float m_investmentProfitScale = 1.0f;
	public static float m_investmentYieldsScale = 1.0f;
	public static float m_investmentNutritionRequiredScale = 1.0f;
	public static float m_investmentCropSeedCostScale = 1.0f;
	public static float m_investmentNutrientsCostScale = 1.0f;
	public static float m_investmentWaterReplenishScale = 1.0f;
	public static float m_investmentWaterCropConsumptionScale = 1.0f;
	/// <summary>
	/// Additive terms, unlike the multipliers above, so their neutral value is zero.
	/// </summary>
	public static float m_investmentWaterQuantityMaxIncrease;
	public static float m_investmentJobsMinimumBaseLine;
	/// <summary>
	/// One pool per prefab template asset. CreatePooledPrefab creates each pool lazily, and
	/// OnDestroy destroys them all.
	/// </summary>
	private System.Collections.Generic.Dictionary<GameObject,PoolingSystem<GameObject>> m_prefabPoolDictionary = new System.Collections.Generic.Dictionary<GameObject,PoolingSystem<GameObject>>();
	private bool m_inputEnabled = true;
	private bool m_cameraPanningEnabled = true;
	/// <summary>
	/// A per-frame request. Update reads it and then clears it, so a caller wanting the loop must
	/// set it again every frame, and the loop stops on the first frame without a request.
	/// </summary>
	public static bool m_playWarningSound;
	public AudioSource m_warningLoopAudioSource;
	/// <summary>
	/// Root objects queued by DeserializeChildren, deduplicated, and drained in LateUpdate.
	/// </summary>
	System.Collections.Generic.List<GameObject> m_deserializeList = new System.Collections.Generic.List<GameObject>();

	static InGameWorld m_instance;
	/// <summary>
	/// Finds the scene instance on first use and caches it. OnApplicationQuit and OnDestroy clear
	/// the cache so a later lookup searches again.
	/// </summary>
	public static InGameWorld Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(InGameWorld)) as InGameWorld;
			}
			return m_instance;
		}
	}

	void OnApplicationQuit()
	{
		m_instance = null;
	}

    /// <summary>
    /// Resets every static to neutral before play, hides the ring, cursor and warning sprites, and
    /// clears and silences the three particle systems. WorldResources and InGameWeatherManager are
    /// read from this same GameObject; Start and Update use the weather manager with no null check,
    /// so it must be attached.
    /// </summary>
    public override void Awake()
    {
		base.Awake();

		m_currentMenu = null;
		m_timeScale = 1.0f;
		m_playWarningSound = false;
		m_investmentProfitScale = 1.0f;
		m_investmentYieldsScale = 1.0f;
		m_investmentNutritionRequiredScale = 1.0f;
		m_investmentCropSeedCostScale = 1.0f;
		m_investmentNutrientsCostScale = 1.0f;
		m_investmentWaterQuantityMaxIncrease = 0.0f;
		m_investmentWaterReplenishScale = 1.0f;
		m_investmentWaterCropConsumptionScale = 1.0f;
	    m_investmentJobsMinimumBaseLine = 0.0f;

		m_worldResources = gameObject.GetComponent<WorldResources>();
		m_weatherManager = gameObject.GetComponent<InGameWeatherManager>();

		m_objectSelectionRing.gameObject.SetActive(false);
		m_groundCursor.gameObject.SetActive(false);
		m_groundWarningIndicator.gameObject.SetActive(false);

		m_waterGridSplashParticleSystem.Clear();
		m_waterGridSplashParticleSystem.EnableEmission(false);
		m_soilHealthDownParticleSystem.Clear();
		m_soilHealthDownParticleSystem.EnableEmission(false);
		m_waterQuantityDownParticleSystem.Clear();
		m_waterQuantityDownParticleSystem.EnableEmission(false);
	}

	/// <summary>
	/// Start runs after every Awake in the scene. The weather manager is configured here from the
	/// stage asset held by InGameRoot.
	/// </summary>
	public override void Start()
	{
		base.Start();

		m_weatherManager.Setup(InGameRoot.Instance.m_stageAsset);
	}

    /// <summary>
    /// Destroys the warning loop's GameObject and every prefab pool, then drops references and the
    /// cached singleton so Instance searches again.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (m_warningLoopAudioSource != null)
        {
            Destroy(m_warningLoopAudioSource.gameObject);
            m_warningLoopAudioSource = null;
        }
        foreach (System.Collections.Generic.KeyValuePair<GameObject, PoolingSystem<GameObject>> kvp in m_prefabPoolDictionary)
        {
            kvp.Value.Destroy();
        }

        m_prefabPoolDictionary = null;
        m_plantCropAudioClip = null;
        m_harvestCropAudioClip = null;
        m_warningLoopAudioClip = null;
        m_harvestReadyAudioClip = null;
        m_purchaseInvestmentAudioClip = null;
        m_worldCamera = null;
        m_textEffectsParent = null;
        m_objectSelectionRing = null;
        m_groundCursor = null;
        m_groundWarningIndicator = null;
        m_worldObjectGroupStatusIconPrefab = null;
        m_floatingMoneyPrefab = null;
        m_waterGridSplashParticleSystem = null;
        m_soilHealthDownParticleSystem = null;
        m_waterQuantityDownParticleSystem = null;
        m_nutrientsHeatMapShader = null;
        m_navigationData = null;
        m_selectedWorldObject = null;
        m_prefabPoolDictionary = null;
        m_worldResources = null;
        m_currentMenu = null;
        m_deserializeList = null;
        m_warningLoopAudioSource = null;
        m_instance = null;
    }

    /// <summary>
    /// Update runs jobs decay, the water-pain latch, and the warning loop toggle, in that order.
    /// </summary>
    public void Update()
	{
		// Update pulse phase for touchable indicators
		m_warningPulsePhase += Time.deltaTime;

		// Decrease jobs over time
		StageAsset stage_asset = InGameRoot.Instance.m_stageAsset;
		// Jobs decay only while the jobs stave is active. Example: value 10, rate 2, deltaTime
		// 0.5, TimeScale 1 gives 9. With jobsMinimum 5 and baseline 4, the floor is 9 and holds it
		// there; with TimeScale 0 nothing changes.
		if (InGameRoot.Instance.m_barrelDiagram2D.IsStaveActive(WorldResources.ResourceType.Economic_Jobs))
		{
			float value = Instance.m_worldResources.GetValue(WorldResources.ResourceType.Economic_Jobs);
			value -= stage_asset.m_jobsDecreaseRate * (Time.deltaTime * TimeScale);
			if (value < stage_asset.m_jobsMinimum + m_investmentJobsMinimumBaseLine)
			{
				value = stage_asset.m_jobsMinimum + m_investmentJobsMinimumBaseLine;
			}
			Instance.m_worldResources.SetValue(WorldResources.ResourceType.Economic_Jobs, value);
		}

		// Latches HasFeltWaterPain once 90 seconds or less remain. Update never sets it back to
		// false.
		if (!m_weatherManager.HasFeltWaterPain && InGameClock.Instance.TimeRemainingInSeconds <= 90.0f)
		{
			m_weatherManager.HasFeltWaterPain = true;
		}

		// A stopped or reversed clock cancels this frame's request before it is read below.
		if (m_timeScale <= 0)
		{
			m_playWarningSound = false;
		}
		if (m_playWarningSound)
		{
			// The source is kept in a field, so the loop starts once and is not restarted while
			// requests continue.
			if (m_warningLoopAudioSource == null)
			{
				m_warningLoopAudioSource = AudioManager.Instance.Play(m_warningLoopAudioClip, null, true, 1.0f, 1.0f);
			}
		}
		else if (m_warningLoopAudioSource != null)
		{
			// Destroying the source's GameObject ends the loop. Clearing the field lets the next
			// request start a fresh one.
			Destroy(m_warningLoopAudioSource.gameObject);
			m_warningLoopAudioSource = null;
		}
		// Consumes the request; see the field's note about setting it every frame.
		m_playWarningSound = false;
	}

	/// <summary>
	/// Last viewport point used to place the menu. The menu transform is written only when this
	/// point changes.
	/// </summary>
	Vector3 m_lateUpdateLastPosition = Vector3.zero;
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so the menu follows camera and object moves
	/// made this frame. Touch handling and the deserialization queue also run here.
	/// </summary>
	public void LateUpdate()
	{
		// @NOTE: I reorganized the order of the Update statements for the menus
		// a part of a bug fix - If there are observed visual hitches with the menus
		// then you can try reworking the menu stuff again

		// Update menu position as the camera moves
		if (m_currentMenu != null && m_currentMenu.gameObject.activeSelf && m_selectedWorldObject != null)
		{
			// Converts the object position, plus the object's and the menu's world offsets, to
			// world-camera viewport coordinates. It then maps that viewport point through the UI
			// camera into UI world space, with z forced to 0 so the menu stays on the UI plane.
			Vector3 newPositionWorld = m_selectedWorldObject.transform.position;
			newPositionWorld += m_selectedWorldObject.m_menuWorldSpaceOffset + m_currentMenu.m_worldSpaceOffset;
			newPositionWorld = m_worldCamera.GetCamera.WorldToViewportPoint(newPositionWorld);
			if (Global.AreVectorsEqual(newPositionWorld, m_lateUpdateLastPosition) == false)
			{
				m_lateUpdateLastPosition = newPositionWorld;
				newPositionWorld = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(newPositionWorld);
				newPositionWorld.z = 0f;
				m_currentMenu.transform.position = newPositionWorld;
			}
		}
		
	    // Handle touch-like events
        HandleTouchEvents();
		
		// Deserialize this game object and any children
		if (m_deserializeList.Count > 0)
		{
			// The queue is copied before iterating, because deserializing children can call
			// DeserializeChildren and add to m_deserializeList, which would break a foreach over
			// the live list. Only the entries of this pass are removed; those added wait for the next.
			System.Collections.Generic.List<GameObject> deserializeList = new System.Collections.Generic.List<GameObject>(m_deserializeList);
			foreach (GameObject gameObject in deserializeList)
			{
				InternalDeserializeChildren(gameObject);
			}
			m_deserializeList.RemoveRange(0, deserializeList.Count);
		}
	}

	void HandleTouchEvents()
	{
	    // While any modal window is up, touches are ignored. The pan is dropped so that closing
	    // the window cannot resume a stale drag.
	    if (Window.ModalWindowsActive || CommonMenuWindow.ModalWindowsActive)
	    {
			m_navigationData.m_navigationState = NavigationState.None;
			m_navigationData.m_panStartTouch = null;
		    return;
	    }

		// Early out
		if (m_inputEnabled == false)
		{
			return;
		}

		System.Collections.Generic.List<InputManager.Touch> touches = InputManager.Instance.Touches;
		switch (m_navigationData.m_navigationState)
		{
			case NavigationState.None:
				// Only a lone finger can start a pan. The touch-down time is recorded even when
				// the finger lands on UI.
				if (touches.Count == 1)
				{
					InputManager.Touch touch = touches[0];
					if (touch.m_touchPhase == TouchPhase.Began)
					{
						m_touchDownTime = Time.realtimeSinceStartup;
						if (UICamera.mainCamera != null && m_cameraPanningEnabled)
						{
							// Did we drag the finger on something we could pan?
							Ray ray = UICamera.mainCamera.ScreenPointToRay(touches[0].m_position);
							RaycastHit hit;
							// A ray on the Interface2D layer that hits nothing means the finger is
							// on the world, so panning starts from the current look-at position. A
							// finger on UI starts no pan and so can never become a world tap.
							if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Interface2D")) == false)
							{
								m_navigationData.m_navigationState = NavigationState.Panning;
								m_navigationData.m_panStartTouch = touch;
								m_navigationData.m_panStartCameraLookAtPosition = m_worldCamera.LookAtPosition;
							}
						}
					}
				}
				break;

			case NavigationState.Panning:
				// While panning, any frame with other than one touch, including zero after
				// release, returns the state to None.
				if (touches.Count == 1)
				{
					// Select?
					if (touches[0].m_touchPhase == TouchPhase.Ended)
					{
						// A tap is a release within 0.25 s that moved under 50 screen units.
						// Example: lifted after 0.2 s and 30 units away, it selects; after 0.3 s,
						// or 60 units away, it only ends the pan.
						float tapDiff = Mathf.Abs(m_touchDownTime - Time.realtimeSinceStartup);

						Vector3 dist = m_navigationData.m_panStartTouch.m_position - touches[0].m_position;
						dist.z = 0f;
						if (tapDiff < 0.25f && Vector3.Magnitude(dist) < 50f)
						{
							// Picks through the world camera on the SelectableWorldObject layer. A
							// tap on empty ground passes null, which deselects.
							RaycastHit[] hits = BaseGameScreen.Pick(m_worldCamera.GetCamera, touches[0].m_position, (1 << LayerMask.NameToLayer("SelectableWorldObject")));
							Transform hitTransform;
							RaycastHit raycastHit;
							if (BaseGameScreen.GetFirstHitOfType(hits, typeof(Transform), out hitTransform, out raycastHit))
							{
								SelectGameObject(raycastHit.collider.gameObject);
							}
							else
							{
								SelectGameObject(null);
							}
						}
					}

					// Find touch corresponding to our finger
					InputManager.Touch matchingTouch = null;
					// Finds the touch with the pan's fingerId, so the drag follows the finger that
					// began it.
					foreach (InputManager.Touch touch in touches)
					{
						if (touch.m_fingerId == m_navigationData.m_panStartTouch.m_fingerId)
						{
							matchingTouch = touch;
							break;
						}
					}

					if (matchingTouch != null)
					{	
					    // While the tutorial has a focus node, dragging never moves the camera.
					    if (InGameTutorialManager.FocusNode == null)
					    {
						    Vector3 delta = m_navigationData.m_panStartTouch.m_position - matchingTouch.m_position;
						
						    // A 10-unit dead zone keeps small finger jitter, such as during a tap,
						    // from moving the camera.
						    if (Vector3.Magnitude(delta) > 10f)
						    {
							    // Pan
							    InGameWorldCamera worldCamera = InGameWorld.Instance.m_worldCamera;
							    // Both screen points are projected against the current look-at
							    // position. Their world difference is added to the look-at
							    // position saved at pan start, so the ground under the finger
							    // tracks the finger.
							    Vector3 panStartWorldPoint = Global.TouchPositionToWorldPosition(m_navigationData.m_panStartTouch.m_position, worldCamera.LookAtPosition, worldCamera.GetCamera);
							    Vector3 currentWorldPoint = Global.TouchPositionToWorldPosition(matchingTouch.m_position, worldCamera.LookAtPosition, worldCamera.GetCamera);
							    Vector3 distance = panStartWorldPoint - currentWorldPoint;
							    if (m_worldCamera.CanPan)
							    {
								    m_worldCamera.SetLookAtPosition(m_navigationData.m_panStartCameraLookAtPosition + distance, true);
							    }
							    else
							    {
								    // Reset our zero point for relative dragging (for a smooth transition as the camera's ability to pan gets restored)
								    m_navigationData.m_panStartTouch = matchingTouch;
								    m_navigationData.m_panStartCameraLookAtPosition = m_worldCamera.LookAtPosition;
							    }
						    }
					    }
					}
				}
				else
				{
					// We must have started another touch, so abort.
					m_navigationData.m_navigationState = NavigationState.None;
					m_navigationData.m_panStartTouch = null;
				}
				break;
		}
	}

	/// <summary>
	/// Walks up from the hit object to the nearest ancestor with a WorldObject. While a tutorial
	/// focus node is set, only that object or its group may be selected, and a tap on nothing is
	/// ignored instead of deselecting.
	/// </summary>
	public void SelectGameObject(GameObject go)
	{
		WorldObject worldObject = null;
		if (go != null)
		{
			for (Transform transform = go.transform; transform != null; transform = transform.parent)
			{
				worldObject = transform.gameObject.GetComponent<WorldObject>();
				if (worldObject != null)
				{
					break;
				}
			}
		}

		if (InGameTutorialManager.FocusNode != null)
		{
			if (worldObject != null)
			{
				// Passes when the resolved object, or the group it belongs to, is the tutorial's
				// focus node.
				bool pass = worldObject.gameObject == InGameTutorialManager.FocusNode;
				if (pass == false && worldObject.WorldObjectGroup != null)
				{
					pass = worldObject.WorldObjectGroup.gameObject == InGameTutorialManager.FocusNode;
				}
				if (!pass)
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		SelectWorldObject(worldObject);
	}

	/// <summary>
	/// Promotes the object to its group, then moves the camera: it focuses on an object, or zooms
	/// fully out when given null. Investments and the market silo open their windows and end as a
	/// deselection. Other objects get TouchPressed, the selection ring, and any menu.
	/// </summary>
	public void SelectWorldObject(WorldObject worldObject)
	{
		// If the world object belongs to a group, always select the group
		if (worldObject != null && worldObject.WorldObjectGroup != null)
		{
			worldObject = worldObject.WorldObjectGroup;
		}

		if (worldObject != null)
		{
			// Focus camera on clear the land plot
			FocusCameraOnObject(worldObject.gameObject);
		}
		else
		{
			m_worldCamera.SetZoomDistance(m_worldCamera.m_maxZoomDistance, false);
		}

		// Early out if we're being asked to select the same world object
		if (m_selectedWorldObject == worldObject)
		{
			if (m_selectedWorldObject != null)
			{
				m_selectedWorldObject.TouchPressed();
			}
			return;
		}

		InGameBaseMenu selectedMenu = null;
		if (worldObject != null)
		{
			switch (worldObject.m_worldObjectType)
			{
				case WorldObject.WorldObjectType.EmptyLandPlot:
				case WorldObject.WorldObjectType.Crop:
					break;

					// An unpurchased investment opens the purchase confirmation. Purchased or not,
					// worldObject becomes null, so the previous selection is cleared and its menu
					// hidden below.
					case WorldObject.WorldObjectType.Investment:
						Investment investment = worldObject.GetComponent<Investment>();
						if (investment != null)
						{
							if (investment.IsPurchased == false)
							{
								InGameRoot.Instance.m_investmentConfirmWindow.ShowWindow(true, worldObject);
							}
							worldObject = null;
						}
						else
						{
							worldObject = null;
						}
						break;

					// The silo opens the market window and is likewise not kept as the selection.
					case WorldObject.WorldObjectType.MarketSilo:
						InGameRoot.Instance.m_marketAccessWindow.ShowWindow(true);
						worldObject = null;
						break;
			}
		}

		// The ring is hidden first and shown again below only for a kept selection.
		m_objectSelectionRing.gameObject.SetActive(false);
		if (selectedMenu != m_currentMenu && m_currentMenu != null)
		{
			m_currentMenu.Hide();
			m_currentMenu = null;
		}

		if (worldObject != null)
		{
			m_selectedWorldObject = worldObject;
			m_selectedWorldObject.TouchPressed();
			m_currentMenu = selectedMenu;
			if (m_currentMenu != null)
			{
				m_currentMenu.Show(m_selectedWorldObject);
			}
			m_objectSelectionRing.gameObject.SetActive(true);
			// The ring goes to the object's position plus SelectionOffset, and its size comes from
			// SelectionSize truncated to whole units. For example, 120.7 becomes 120.
			m_objectSelectionRing.transform.localPosition = worldObject.transform.position + worldObject.SelectionOffset;
			Vector2 selectionSize = worldObject.SelectionSize;
			m_objectSelectionRing.width = (int)selectionSize.x;
			m_objectSelectionRing.height = (int)selectionSize.y;
			if (m_selectedWorldObject != null)
			{
				Instance.FocusCameraOnObject(m_selectedWorldObject.gameObject);
			}
		}
		else
		{
			m_selectedWorldObject = null;
			if (m_currentMenu != null)
			{
				m_currentMenu.Hide();
				m_currentMenu = null;
			}
		}

		// Refreshes the panel that draws the ring so its new active state, position and size take
		// effect.
		UIPanel panel = Global.FindInParents<UIPanel>(m_objectSelectionRing.gameObject);
		if (panel != null)
		{
			panel.Refresh();
		}
	}

	/// <summary>
	/// Looks up or lazily creates the pool for this template with an initial size of 1. The
	/// instance is parented and placed at local zero each time, because a reused element may keep a
	/// previous parent and position.
	/// </summary>
	public GameObject CreatePooledPrefab(GameObject prefabTemplate, Transform parentTransform)
	{
		PoolingSystem<GameObject> pool;
		if (m_prefabPoolDictionary.TryGetValue(prefabTemplate, out pool) == false)
		{
			pool = new PoolingSystem<GameObject>(prefabTemplate, 1);
			m_prefabPoolDictionary.Add(prefabTemplate, pool);
		}
		GameObject prefabInstance = pool.GetElement();
		prefabInstance.transform.parent = parentTransform;
		prefabInstance.transform.localPosition = Vector3.zero;
		return prefabInstance;
	}

	/// <summary>
	/// A template that never went through CreatePooledPrefab has no pool, and its instance is left
	/// untouched.
	/// </summary>
	public void ReleasePooledPrefab(GameObject prefabInstance, GameObject prefabTemplate)
	{
		PoolingSystem<GameObject> pool;
		if (m_prefabPoolDictionary.TryGetValue(prefabTemplate, out pool) == false)
		{
			return;
		}

		pool.ReleaseElement(prefabInstance);
	}

	/// <summary>
	/// Returns 0 for a template whose pool was never created.
	/// </summary>
	public int GetNumberOfActiveObjectInPool(GameObject prefabTemplate)
	{
		PoolingSystem<GameObject> pool;
		if (m_prefabPoolDictionary.TryGetValue(prefabTemplate, out pool))
		{
			return pool.GetNumInUse();
		}
		
		return 0;
	}

	// Simple interace - call from any where during play to queue up a text effect
	// Make sure there is a TextEffect objects under the TextEffects group, and that
	// there's a matching prefab under the ObjectPrefabs group in the inspector
	public TextEffect SpawnTextEffect(GameObject textEffectPrefab, string text)
	{
		// Returns null when the prefab lacks a TextEffect, though the instance is still spawned
		// and its effects still start.
		TextEffect result = null;

		// Instances come from the pool, so every field below is set again on each spawn instead of
		// relying on prefab defaults.
		GameObject textGO = Instance.CreatePooledPrefab(textEffectPrefab, m_textEffectsParent.transform);
		if (textGO != null)
		{
			// We need to set the alpha to 1 so we can fade it out
			UILabel label = textGO.GetComponent<UILabel>();
			if (label != null)
			{
				label.alpha = 1.0f;
			}

			// Update the text in the object
			result = textGO.GetComponent<TextEffect>();
			if (result != null)
			{
				result.Text = text;
			}

			// Start it's movement and fade out effects
			Effect effect = textGO.GetComponent<Effect>();
			if (effect != null)
			{
				effect.StartEffects();
				// The return target is the same template that keys the pool, so release finds the
				// right pool.
				effect.SetReturnToPool(textEffectPrefab.gameObject);
				if (label != null)
				{
					// Tweens the label alpha from 1 to 0 over the effect's lifetime. The fade runs
					// only when both an Effect and a UILabel are present.
					HOTween.To(label, effect.m_lifeTime, "alpha", 0f);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// By default it uses the closest zoom, m_minZoomDistance. A WorldObject's focus offset is
	/// rotated by the camera yaw, so it stays relative to the view. Example: yaw 90 turns (0,0,5)
	/// into (5,0,0). A zoom distance of 0 on the object means it uses the default.
	/// </summary>
	public void FocusCameraOnObject(GameObject go)
	{
		Vector3 focusOnObjectPositionOffsetFromCamera = Vector3.zero;
		float focusOnObjectZoomDistance = m_worldCamera.m_minZoomDistance;

		WorldObject worldObject = go.GetComponent<WorldObject>();
		if (worldObject != null)
		{
			focusOnObjectPositionOffsetFromCamera = Quaternion.Euler(0, m_worldCamera.Angle.y, 0) * worldObject.m_focusOnObjectWorldSpaceOffset;
			if (worldObject.m_focusOnObjectZoomDistance != 0)
			{
				focusOnObjectZoomDistance = worldObject.m_focusOnObjectZoomDistance;
			}
		}

		m_worldCamera.SetLookAtPosition(go.transform.position + focusOnObjectPositionOffsetFromCamera, false);
		m_worldCamera.SetZoomDistance(focusOnObjectZoomDistance, false);
	}

	/// <summary>
	/// zoomIn picks the closest or farthest zoom. The object's own zoom distance overrides only
	/// when zooming in, and snap is passed through to both camera calls.
	/// </summary>
	public void FocusCameraOnObject(GameObject go, bool zoomIn, bool snap)
	{
		Vector3 focusOnObjectPositionOffsetFromCamera = Vector3.zero;
		float focusOnObjectZoomDistance;
		if (zoomIn)
		{
			focusOnObjectZoomDistance = m_worldCamera.m_minZoomDistance;
		}
		else
		{
			focusOnObjectZoomDistance = m_worldCamera.m_maxZoomDistance;
		}

		WorldObject worldObject = go.GetComponent<WorldObject>();
		if (worldObject != null)
		{
			focusOnObjectPositionOffsetFromCamera = Quaternion.Euler(0, m_worldCamera.Angle.y, 0) * worldObject.m_focusOnObjectWorldSpaceOffset;
			if (worldObject.m_focusOnObjectZoomDistance != 0 && zoomIn)
			{
				focusOnObjectZoomDistance = worldObject.m_focusOnObjectZoomDistance;
			}
		}

		m_worldCamera.SetLookAtPosition(go.transform.position + focusOnObjectPositionOffsetFromCamera, snap);
		m_worldCamera.SetZoomDistance(focusOnObjectZoomDistance, snap);
	}

	public void StartWaterGridSplashParticleSystem(Vector3 position)
	{
		if (m_waterGridSplashParticleSystem != null)
		{
			m_waterGridSplashParticleSystem.transform.position = position;
			m_waterGridSplashParticleSystem.EnableEmission(true);
		}
	}

	/// <summary>
	/// Only emission is switched off here; unlike Awake, existing particles are not cleared.
	/// </summary>
	public void StopWaterGridSplashParticleSystem()
	{
		if (m_waterGridSplashParticleSystem != null)
		{
			m_waterGridSplashParticleSystem.EnableEmission(false);
		}
	}

	/// <summary>
	/// Moves the cursor on every call but toggles activation only when needed.
	/// </summary>
	public void ShowGroundCursor(Vector3 position)
	{
		m_groundCursor.transform.position = position;
		if (m_groundCursor.gameObject.activeSelf == false)
		{
			m_groundCursor.gameObject.SetActive(true);
		}
	}

	public void HideGroundCursor()
	{
		if (m_groundCursor.gameObject.activeSelf)
		{
			m_groundCursor.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// When false, HandleTouchEvents returns before reading touches, but the modal-window reset
	/// still runs first.
	/// </summary>
	public bool InputEnabled
	{
		get
		{
			return m_inputEnabled;
		}

		set
		{
			m_inputEnabled = value;
		}
	}

	/// <summary>
	/// Checked only when a touch begins, so a pan already under way continues after this is turned
	/// off.
	/// </summary>
	public bool CameraPanningEnabled
	{
		get
		{
			return m_cameraPanningEnabled;
		}

		set
		{
			m_cameraPanningEnabled = value;
		}
	}

	public float WarningPulsePhase
	{
		get
		{
			return m_warningPulsePhase;
		}
	}

	public static float TimeScale
	{
		get
		{
			return m_timeScale;
		}

		set
		{
			m_timeScale = value;
		}
	}

	/// <summary>
	/// Resets this location's data, has every object write into it, and then persists storage.
	/// Storage is written only after every object has saved.
	/// </summary>
	public void SaveState()
	{
		StorageManager.Instance.ResetLocationData(Game.Instance.RotundaLocation);
		Serialize();
		StorageManager.Instance.Serialize();
	}

	/// <summary>
	/// Storage is loaded before objects read their data from it.
	/// </summary>
	public void LoadState()
	{
		StorageManager.Instance.Deserialize();
		Deserialize();
	}

	/// <summary>
	/// Groups, world objects, crops and investments are gathered in that order. A component found
	/// by more than one search is serialized once, because of the Contains checks. Afterwards the
	/// twelve resource values are written into the current_world_resources record when the location
	/// and record exist.
	/// </summary>
	public override void Serialize()
	{
		base.Serialize();

		System.Collections.Generic.List<Base> baseList = new System.Collections.Generic.List<Base>();
		WorldObjectGroup[] worldObjectGroups = (WorldObjectGroup[])GameObject.FindObjectsOfType(typeof(WorldObjectGroup));
		foreach (WorldObjectGroup worldObjectGroup in worldObjectGroups)
		{
			if (baseList.Contains(worldObjectGroup) == false)
				baseList.Add(worldObjectGroup);
		}

		WorldObject[] worldObjects = (WorldObject[])GameObject.FindObjectsOfType(typeof(WorldObject));
		foreach (WorldObject worldObject in worldObjects)
		{
			if (baseList.Contains(worldObject) == false)
				baseList.Add(worldObject);
		}

		Crop[] crops = (Crop[])GameObject.FindObjectsOfType(typeof(Crop));
		foreach (Crop crop in crops)
		{
			if (baseList.Contains(crop) == false)
				baseList.Add(crop);
		}

		Investment[] investments = (Investment[])GameObject.FindObjectsOfType(typeof(Investment));
		foreach (Investment investment in investments)
		{
			if (baseList.Contains(investment) == false)
				baseList.Add(investment);
		}

		foreach (Base sceneObject in baseList)
		{
			sceneObject.Serialize();
		}

		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
		if (locationData != null)
		{
			StorageManager.WorldResourcesData worldResourcesData = locationData.GetWorldResourcesData("current_world_resources", true);
			if (worldResourcesData != null)
			{
				worldResourcesData.m_economicProfit = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
				worldResourcesData.m_economicTaxes = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Taxes);
				worldResourcesData.m_economicJobs = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Jobs);
				worldResourcesData.m_economicMarketAccess = m_worldResources.GetValue(WorldResources.ResourceType.Economic_MarketAccess);
				worldResourcesData.m_socialFoodProduction = m_worldResources.GetValue(WorldResources.ResourceType.Social_FoodProduction);
				worldResourcesData.m_socialHealthcare = m_worldResources.GetValue(WorldResources.ResourceType.Social_Healthcare);
				worldResourcesData.m_socialEducation = m_worldResources.GetValue(WorldResources.ResourceType.Social_Education);
				worldResourcesData.m_socialInfrastructure = m_worldResources.GetValue(WorldResources.ResourceType.Social_Infrastructure);
				worldResourcesData.m_environmentSoilHealth = m_worldResources.GetValue(WorldResources.ResourceType.Environment_SoilHealth);
				worldResourcesData.m_environmentHabitats = m_worldResources.GetValue(WorldResources.ResourceType.Environment_Habitats);
				worldResourcesData.m_environmentWaterQuantity = m_worldResources.GetValue(WorldResources.ResourceType.Environment_WaterQuantity);
				worldResourcesData.m_environmentEnergyEfficiency = m_worldResources.GetValue(WorldResources.ResourceType.Environment_EnergyEfficiency);
			}
		}
	}

	/// <summary>
	/// Mirrors Serialize and then restores the twelve resource values. After Setup runs, it copies
	/// the live values into the previous_world_resources record and zeroes food production.
	/// </summary>
	public override void Deserialize()
	{
		base.Deserialize();

		System.Collections.Generic.List<Base> baseList = new System.Collections.Generic.List<Base>();
		WorldObjectGroup[] worldObjectGroups = (WorldObjectGroup[])GameObject.FindObjectsOfType(typeof(WorldObjectGroup));
		foreach (WorldObjectGroup worldObjectGroup in worldObjectGroups)
		{
			if (baseList.Contains(worldObjectGroup) == false)
				baseList.Add(worldObjectGroup);
		}

		WorldObject[] worldObjects = (WorldObject[])GameObject.FindObjectsOfType(typeof(WorldObject));
		foreach (WorldObject worldObject in worldObjects)
		{
			if (baseList.Contains(worldObject) == false)
				baseList.Add(worldObject);
		}

		Crop[] crops = (Crop[])GameObject.FindObjectsOfType(typeof(Crop));
		foreach (Crop crop in crops)
		{
			if (baseList.Contains(crop) == false)
				baseList.Add(crop);
		}

		Investment[] investments = (Investment[])GameObject.FindObjectsOfType(typeof(Investment));
		foreach (Investment investment in investments)
		{
			if (baseList.Contains(investment) == false)
				baseList.Add(investment);
		}

		foreach (Base sceneObject in baseList)
		{
			sceneObject.Deserialize();
		}

		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
		if (locationData != null)
		{
			StorageManager.WorldResourcesData worldResourcesData = locationData.GetWorldResourcesData("current_world_resources", true);
			if (worldResourcesData != null)
			{
				m_worldResources.SetValue(WorldResources.ResourceType.Economic_Profit, worldResourcesData.m_economicProfit);
				m_worldResources.SetValue(WorldResources.ResourceType.Economic_Taxes, worldResourcesData.m_economicTaxes);
				m_worldResources.SetValue(WorldResources.ResourceType.Economic_Jobs, worldResourcesData.m_economicJobs);
				m_worldResources.SetValue(WorldResources.ResourceType.Economic_MarketAccess, worldResourcesData.m_economicMarketAccess);
				m_worldResources.SetValue(WorldResources.ResourceType.Social_FoodProduction, worldResourcesData.m_socialFoodProduction);
				m_worldResources.SetValue(WorldResources.ResourceType.Social_Healthcare, worldResourcesData.m_socialHealthcare);
				m_worldResources.SetValue(WorldResources.ResourceType.Social_Education, worldResourcesData.m_socialEducation);
				m_worldResources.SetValue(WorldResources.ResourceType.Social_Infrastructure, worldResourcesData.m_socialInfrastructure);
				m_worldResources.SetValue(WorldResources.ResourceType.Environment_SoilHealth, worldResourcesData.m_environmentSoilHealth);
				m_worldResources.SetValue(WorldResources.ResourceType.Environment_Habitats, worldResourcesData.m_environmentHabitats);
				m_worldResources.SetValue(WorldResources.ResourceType.Environment_WaterQuantity, worldResourcesData.m_environmentWaterQuantity);
				m_worldResources.SetValue(WorldResources.ResourceType.Environment_EnergyEfficiency, worldResourcesData.m_environmentEnergyEfficiency);
			}
		}
		// Setup runs after the saved values are set. The snapshot below reads the values
		// afterward, so it records whatever Setup leaves.
		m_worldResources.Setup(InGameRoot.Instance.m_stageAsset);

		// When resuming from suspend fetch the data to prepare for city level transition
		StorageManager.WorldResourcesData previousWorldResources = (locationData != null) ? locationData.GetWorldResourcesData("previous_world_resources", true) : null;
		if (previousWorldResources != null)
		{
			previousWorldResources.m_economicProfit = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
			previousWorldResources.m_economicTaxes = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Taxes);
			previousWorldResources.m_economicJobs = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Jobs);
			previousWorldResources.m_economicMarketAccess = m_worldResources.GetValue(WorldResources.ResourceType.Economic_MarketAccess);
			previousWorldResources.m_socialFoodProduction = m_worldResources.GetValue(WorldResources.ResourceType.Social_FoodProduction);
			previousWorldResources.m_socialHealthcare = m_worldResources.GetValue(WorldResources.ResourceType.Social_Healthcare);
			previousWorldResources.m_socialEducation = m_worldResources.GetValue(WorldResources.ResourceType.Social_Education);
			previousWorldResources.m_socialInfrastructure = m_worldResources.GetValue(WorldResources.ResourceType.Social_Infrastructure);
			previousWorldResources.m_environmentSoilHealth = m_worldResources.GetValue(WorldResources.ResourceType.Environment_SoilHealth);
			previousWorldResources.m_environmentHabitats = m_worldResources.GetValue(WorldResources.ResourceType.Environment_Habitats);
			previousWorldResources.m_environmentWaterQuantity = m_worldResources.GetValue(WorldResources.ResourceType.Environment_WaterQuantity);
			previousWorldResources.m_environmentEnergyEfficiency = m_worldResources.GetValue(WorldResources.ResourceType.Environment_EnergyEfficiency);
		}
		// Zeroed after the snapshot, so previous_world_resources keeps the loaded food production
		// while the live value starts at zero.
		m_worldResources.SetValue(WorldResources.ResourceType.Social_FoodProduction, 0.0f);
	}

	/// <summary>
	/// Defers deserialization to LateUpdate, and adds each object only once until that pass removes
	/// it.
	/// </summary>
	public void DeserializeChildren(GameObject go)
	{
		if (m_deserializeList.Contains(go) == false)
		{
			m_deserializeList.Add(go);
		}
	}
	/// <summary>
	/// Like Deserialize, but limited to go and its descendants. GetComponentsInChildren includes go
	/// itself and skips inactive objects.
	/// </summary>
	void InternalDeserializeChildren(GameObject go)
	{
		System.Collections.Generic.List<Base> baseList = new System.Collections.Generic.List<Base>();
		WorldObjectGroup[] worldObjectGroups = go.GetComponentsInChildren<WorldObjectGroup>();
		foreach (WorldObjectGroup worldObjectGroup in worldObjectGroups)
		{
			if (baseList.Contains(worldObjectGroup) == false)
				baseList.Add(worldObjectGroup);
		}

		WorldObject[] worldObjects = go.GetComponentsInChildren<WorldObject>();
		foreach (WorldObject worldObject in worldObjects)
		{
			if (baseList.Contains(worldObject) == false)
				baseList.Add(worldObject);
		}

		Crop[] crops = go.GetComponentsInChildren<Crop>();
		foreach (Crop crop in crops)
		{
			if (baseList.Contains(crop) == false)
				baseList.Add(crop);
		}

		Investment[] investments = go.GetComponentsInChildren<Investment>();
		foreach (Investment investment in investments)
		{
			if (baseList.Contains(investment) == false)
				baseList.Add(investment);
		}

		foreach (Base sceneObject in baseList)
		{
			sceneObject.Deserialize();
		}
	}

	/// <summary>
	/// Applies the global profit scale and then any per-crop-type scale from the object. Example:
	/// 100 × 1.2 × 0.5 = 60. worldObject is dereferenced, so it must not be null.
	/// </summary>
	public float ModifyProfit(float value, Crop.CropType cropType, WorldObject worldObject)
	{
		float profit = value * m_investmentProfitScale;

		// Per cop type profit
		WorldObject.PerCropTypeProfitModifier perCropTypeProfitModifier = worldObject.GetPerCropTypeProfitModifier(cropType, false);
		if (perCropTypeProfitModifier != null)
		{
			profit *= perCropTypeProfitModifier.m_profitScale;
		}
		return profit;
	}

	/// <summary>
	/// Global scale times the object's own scale. Example: 10 × 1.5 × 2 = 30. The nutrition,
	/// nutrients and replenish variants below apply only the global scale.
	/// </summary>
	public float ModifyYield(float value, WorldObject worldObject)
	{
		float value2 = value * m_investmentYieldsScale;
		value2 *= worldObject.m_investmentYieldsScale;
		return value2;
	}

	public float ModifyNutritionRequired(float value)
	{
		return value * m_investmentNutritionRequiredScale;
	}

	public float ModifyCropSeedCost(float value, WorldObject worldObject)
	{
		float value2 = value * m_investmentCropSeedCostScale;
		value2 *= worldObject.m_investmentCropSeedCostScale;
		return value2;
	}

	public float ModifyNutrientsCost(float value)
	{
		return value * m_investmentNutrientsCostScale;
	}

	public float ModifyWaterWaterReplenishRate(float value)
	{
		return value * m_investmentWaterReplenishScale;
	}

	public float ModifyWaterCropConsumptionRate(float value, WorldObject worldObject)
	{
		float value2 = value * m_investmentWaterCropConsumptionScale;
		value2 *= worldObject.m_investmentWaterCropConsumptionScale;
		return value2;
	}

	//
	// Delegates
	//
	public GameObject SelectedObject
	{
		get
		{
			return (m_selectedWorldObject == null) ? null : m_selectedWorldObject.gameObject;
		}
	}
	
	/// <summary>
	/// Backed by the weather manager. Update also sets it once 90 seconds or less remain.
	/// </summary>
	public bool HasFeltWaterPain
	{
		get
		{
			return m_weatherManager.HasFeltWaterPain;
		}

		set
		{
			m_weatherManager.HasFeltWaterPain = value;
		}
	}

	public float WaterAmount
	{
		get
		{
			return m_weatherManager.WaterAmount;
		}

		set
		{
			m_weatherManager.WaterAmount = value;
		}
	}

	public float WaterPercentage
	{
		get
		{
			return m_weatherManager.WaterPercentage;
		}
	}

	public float WaterLimit
	{
		get
		{
			return m_weatherManager.WaterLimit;
		}
	}
}
