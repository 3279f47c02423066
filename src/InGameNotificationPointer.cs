/*
 * Places an arrow at the screen edge that points toward an off-screen world object and carries one
 * action button matching that object's current need. Each LateUpdate projects the target through
 * the world camera and clamps it inside a margin of a 1024×768 reference screen. The pointer shows
 * only when clamping occurred, fading its panel and toggling its colliders. Update runs
 * UpdateControls, which picks the water, soil, harvest, plant or view button for land plots, or
 * the investment button for investments. TargetWorldObject must be set before the first
 * LateUpdate, which reads the target without a null check.
 */
using UnityEngine;
using Holoville.HOTween;

public class InGameNotificationPointer : Base
{
    public GameObject m_rotateGroup;
	public UIImageButton m_harvestButton;
	public UIImageButton m_waterButton;
	public UIImageButton m_soilButton;
	public UIImageButton m_plantButton;
	public UIImageButton m_seeButton;
	public UIImageButton m_investmentButton;
	public UISprite m_warningFillSprite;

	public enum NotificationType
	{
		LandPlot,
		Investment
	}
	public NotificationType m_notificationType = NotificationType.LandPlot;

    private WorldObject m_targetWorldObject;
	private Investment m_targetInvestment;
	/// <summary>
	/// Distance in 1024×768 reference pixels that the pointer keeps from each screen edge.
	/// </summary>
	public UnityEngine.Vector2 m_screenMargin = new Vector2( 70.0f, 70.0f );

	private UIPanel m_panel;
	private bool m_isVisible;

	/// <summary>
	/// Starts at an impossible value so the first LateUpdate always computes the position; later
	/// frames skip that work while the target's viewport point is unchanged.
	/// </summary>
	private Vector3 m_viewportPosition = new Vector3( -1.0f, -1.0f, -1.0f );
	/// <summary>
	/// Last applied z rotation in degrees, so the rotation is reassigned only when it changes.
	/// </summary>
	private float m_zAngle = -1.0f;

	public override void Awake()
	{
		base.Awake();

		// Starts fully transparent and with every button off; LateUpdate fades the panel in and
		// UpdateControls turns on the right button.
		m_panel = gameObject.GetComponent<UIPanel>();
		m_isVisible = false;
		m_panel.alpha = 0.0f;
		
		if ( m_harvestButton != null )
		{
			m_harvestButton.gameObject.SetActive( false );
		}
		
		if ( m_waterButton != null )
		{
			m_waterButton.gameObject.SetActive( false );
		}
		
		if ( m_soilButton != null )
		{
			m_soilButton.gameObject.SetActive( false );
		}
		
		if ( m_plantButton != null )
		{
			m_plantButton.gameObject.SetActive( false );
		}
		
		if ( m_seeButton != null )
		{
			m_seeButton.gameObject.SetActive( false );
		}
		
		if ( m_investmentButton != null )
		{
			m_investmentButton.gameObject.SetActive( false );
		}
	}

    public override void OnDestroy()
    {
		base.OnDestroy();
    }

    public void Update()
    {
	    UpdateControls();
    }
	
	///////////////////////////////////////////////////////////////

	public WorldObject TargetWorldObject
	{
		// Caches the target's Investment component, which is null for plain land plots; the value
		// must not be null because its gameObject is read at once.
		set { m_targetWorldObject = value; m_targetInvestment = m_targetWorldObject.gameObject.GetComponent<Investment>(); }
		get { return m_targetWorldObject; }
	}

	public Vector3 m_collisionPoint = Vector3.zero;

	// HACK to get uiroot NOT relied on for camera, so local scale doesn't matter and this can be relied on to position correctly.
	public void LateUpdate()
	{
		// When the viewport point has not moved, the previous visibility is kept.
		bool isVisible = m_isVisible;

		Vector3 worldPos = m_targetWorldObject.transform.position;
		Vector3 viewportPoint = InGameWorld.Instance.m_worldCamera.GetCamera.WorldToViewportPoint(worldPos);
		if ( viewportPoint.x != m_viewportPosition.x || viewportPoint.y != m_viewportPosition.y || viewportPoint.z != m_viewportPosition.z )
		{
			m_viewportPosition = viewportPoint;
			
			// Scales the viewport point to 1024×768 reference pixels so the margins are measured
			// in pixels.
			Vector3 screenPoint = viewportPoint;
			screenPoint.x *= 1024.0f;
			screenPoint.y *= 768.0f;
			screenPoint.z = 0.0f;
			
			// The pointer counts as visible only when a clamp happens. With a 70 margin, viewport
			// x 1.2 becomes 1228.8 and is clamped to 954, so the pointer shows; a target at the
			// centre, 512 by 384, is not clamped and stays hidden.
			isVisible = false;
			if ( screenPoint.x < m_screenMargin.x )
			{
				screenPoint.x = m_screenMargin.x;
				isVisible = true;
			}
			if ( screenPoint.x > 1024 - m_screenMargin.x )
			{
				screenPoint.x = 1024 - m_screenMargin.x;
				isVisible = true;
			}
			if ( screenPoint.y < m_screenMargin.y )
			{
				screenPoint.y = m_screenMargin.y;
				isVisible = true;
			}
			if ( screenPoint.y > 768 - m_screenMargin.y )
			{
				screenPoint.y = 768 - m_screenMargin.y;
				isVisible = true;
			}
			screenPoint.x /= 1024.0f;
			screenPoint.y /= 768.0f;
			
			// The clamped point is placed through the UI camera, with z fixed at 1000.
			Vector3 uiPoint = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(screenPoint);
			uiPoint.z = 1000.0f;
			transform.position = uiPoint;
			
			// The angle uses the unclamped point in UI world space, measured around the UI world
			// origin: a point straight below gives 0 degrees and one straight right gives 90.
			Vector3 viewPoint = InGameRoot.Instance.m_uiCamera.ViewportToWorldPoint(viewportPoint);
			float rot = Mathf.Atan2(viewPoint.x, -viewPoint.y) * Mathf.Rad2Deg;
			if ( rot != m_zAngle )
			{
				m_zAngle = rot;
				m_rotateGroup.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_zAngle);
			}
		}

		// An investment that cannot be purchased keeps the pointer hidden wherever it is.
		if ( m_targetInvestment != null && m_targetInvestment.CanPurchase == false )
		{
			isVisible = false;
			}
		
        // Colliders and the fade change only when visibility flips, so a hidden pointer has no
        // enabled colliders. The 0.25 second fade ignores time scale and so also runs while the
        // game is paused.
        if ( isVisible != m_isVisible )
        {
            m_isVisible = isVisible;
			
			Collider[] cols = gameObject.GetComponentsInChildren< Collider >();
			foreach ( Collider col in cols )
			{
				col.enabled = m_isVisible;
			}
			
			if ( m_isVisible )
			{
				HOTween.To(m_panel, 0.25f, new TweenParms().Prop("alpha", 1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			}
			else
			{
				HOTween.To(m_panel, 0.25f, new TweenParms().Prop("alpha", 0.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			}
		}
		
		// A purchased investment removes its pointer by deactivating it, after the visibility work
		// above.
		if ( m_targetInvestment != null && m_targetInvestment.IsPurchased )
		{
			gameObject.SetActive( false );
			return;
		}
	}
	
	private void UpdateControls()
	{
		if ( m_targetWorldObject == null )
		{
			return;
		}
		// While hidden, the buttons keep their last state.
		if ( m_isVisible == false )
		{
			return;
		}

		if ( m_notificationType == NotificationType.LandPlot )
		{
			WorldObject.WarningLevel waterWarningLevelResource = m_targetWorldObject.GetWaterWarningLevel();
			WorldObject.WarningLevel nutrientWarningLevelResource = m_targetWorldObject.GetNutrientsWarningLevel();

			Color warningColor = Color.white;
			bool isWater = false;
			bool isNitrogen = false;
			bool isHarvest = false;
			bool isPlant = false;
			bool isVisit = false;
			
			// Priority is any warning first, then harvest, then plant, otherwise view. Either
			// level at High makes the fill red, otherwise yellow; it stays white when there is no
			// warning.
			if ( waterWarningLevelResource != WorldObject.WarningLevel.None
				|| nutrientWarningLevelResource != WorldObject.WarningLevel.None )
			{
				// colors setup for warning fill, but changed direction.
				if ( waterWarningLevelResource == WorldObject.WarningLevel.High
					|| nutrientWarningLevelResource == WorldObject.WarningLevel.High )
				{
					warningColor = new Color( 1.0f, 0.0f, 0.0f, 1.0f ); // RED
				}
				else
				{
					warningColor = new Color( 1.0f, 1.0f, 0.0f, 1.0f ); // YELLOW
				}
				// The enum values are compared, so ties go to soil: water High with nutrients Low
				// shows water, while equal levels show soil.
				if ( nutrientWarningLevelResource >= waterWarningLevelResource )
				{
					// nitrogen first
					isNitrogen = true;
				}
				else
				{
					// water first
					isWater = true;
				}
			}
			else if ( m_targetWorldObject.IsReadyToHarvestCrop() )
			{
				// Harvest
				isHarvest = true;
			}
			else if ( m_targetWorldObject.IsReadyToPlantCrop() )
			{
				// Plant
				isPlant = true;
			}
			else
			{
				// Visit
				isVisit = true;
			}

			// SetActive is called only when a button's state differs from the wanted one.
			if ( m_waterButton != null && m_waterButton.gameObject.activeSelf != isWater )
			{
				m_waterButton.gameObject.SetActive( isWater );
			}
			if ( m_soilButton != null && m_soilButton.gameObject.activeSelf != isNitrogen )
			{
				m_soilButton.gameObject.SetActive( isNitrogen );
			}
			if ( m_harvestButton != null && m_harvestButton.gameObject.activeSelf != isHarvest )
			{
				m_harvestButton.gameObject.SetActive( isHarvest );
			}
			if ( m_plantButton != null && m_plantButton.gameObject.activeSelf != isPlant )
			{
				m_plantButton.gameObject.SetActive( isPlant );
			}
			if ( m_seeButton != null && m_seeButton.gameObject.activeSelf != isVisit )
			{
				m_seeButton.gameObject.SetActive( isVisit );
			}
			if ( m_warningFillSprite.color != warningColor )
			{
				m_warningFillSprite.color = warningColor;
			}
		}
		else if ( m_notificationType == NotificationType.Investment )
		{
			// For investments the button is only ever switched on here.
			if ( m_investmentButton != null && m_investmentButton.gameObject.activeSelf == false )
			{
				m_investmentButton.gameObject.SetActive( true );
			}
		}
	}

    public void HarvestButtonClicked(GameObject go)
    {
		// While a tutorial focus node is set, only a click from that node goes through.
		if ( InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode )
		{
			return;
		}
		// Blocked while locked to a mini-game; the view button below has no such check.
		if ( InGameRoot.Instance.LockedToMiniGame == false )
		{
			InGameWorld.Instance.SelectWorldObject( m_targetWorldObject );
			InGameWorld.Instance.FocusCameraOnObject( m_targetWorldObject.gameObject );
			m_targetWorldObject.HarvestCrop();
		}
    }

	public void NitrogenButtonClicked(GameObject go)
	{
		if ( InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode )
		{
			return;
		}
		if ( InGameRoot.Instance.LockedToMiniGame == false )
		{
			// Clears the selection, unlike harvest and plant, before opening the nutrients
			// mini-game for the target's crop.
			InGameWorld.Instance.SelectWorldObject( null );
			InGameWorld.Instance.FocusCameraOnObject( m_targetWorldObject.gameObject );
			InGameRoot.Instance.m_cropMiniGameNutrients.Show( m_targetWorldObject, Crop.SoilNutrientsPractice.None, m_targetWorldObject.GetCropInfo(), m_targetWorldObject.GetCropInfo().m_secondNutrientsApplication, false );
		}
	}

	
	public void PlantButtonClicked(GameObject go)
	{
		if ( InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode )
		{
			return;
		}
		if ( InGameRoot.Instance.LockedToMiniGame == false )
		{
			InGameWorld.Instance.SelectWorldObject( m_targetWorldObject );
			InGameWorld.Instance.FocusCameraOnObject( m_targetWorldObject.gameObject );
			m_targetWorldObject.SelectCropToPlant();
		}
	}
	
	public void ViewButtonClicked(GameObject go)
	{
		if ( InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode )
		{
			return;
		}
		InGameWorld.Instance.SelectWorldObject( m_targetWorldObject );
		InGameWorld.Instance.FocusCameraOnObject( m_targetWorldObject.gameObject );
	}

	public void WaterButtonClicked(GameObject go)
	{
		if ( InGameTutorialManager.FocusNode != null && go != InGameTutorialManager.FocusNode )
		{
			return;
		}
		if ( InGameRoot.Instance.LockedToMiniGame == false )
		{
			// Opens the water mini-game without selecting the object or moving the camera.
			InGameRoot.Instance.m_cropMiniGameWater.Show( m_targetWorldObject );
		}
	}
}
