/*
 * Drives an orbiting world camera that looks at a target point from a set distance. Awake loads
 * the camera bounds box and the zoom distance and pitch limits from the stage asset.
 * SetLookAtPosition and SetZoomDistance only set clamped targets, and can snap to them. Each
 * Update eases the current look-at point and distance toward those targets, then places the camera
 * behind the point and turns it to face the point.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class InGameWorldCamera : Base
{
    public AudioClip m_zoomInOutAudioClip = null;

    public float m_minZoomDistance = 0.0f;
    public float m_maxZoomDistance = 0.0f;
    public float m_minZoomAngle = 20.0f;
    public float m_maxZoomAngle = 20.0f;

    public BoxCollider m_collisionBox = null;

    private Vector3 m_lookAtPosition = Vector3.zero;
    private Vector3 m_desiredLookAtPosition = Vector3.zero;
    private Vector3 m_lookAtPositionVelocity = Vector3.zero;

    private Vector3 m_angle = Vector3.zero;

    private float m_zoomDistance = 0.0f;
    private float m_zoomDistanceVelocity = 0.0f;

    private float m_desiredZoomDistance = 1.0f;
    
    private float m_lastZoomAudioClipTime = 0.0f;
    
    private Camera m_camera = null;

    public override void Awake()
    {
        base.Awake();

        // Yaw starts at -45 degrees, and Update rebuilds the angle with the same yaw every frame,
        // so setting Angle only lasts until the next Update.
        m_angle.y = -45.0f;

        StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
        
        if(stageAsset != null)
        {
            m_collisionBox.transform.localPosition = stageAsset.m_cameraBoundsPosition;
            m_collisionBox.size = stageAsset.m_cameraBoundsSize;

            // Starting at the bounds box centre with equal current and desired values means the
            // camera does not ease in from the origin.
            m_lookAtPosition = m_desiredLookAtPosition = m_collisionBox.transform.localPosition;

            m_minZoomDistance = stageAsset.m_cameraMinZoomDistance;
            m_maxZoomDistance = stageAsset.m_cameraMaxZoomDistance;

            m_minZoomAngle = stageAsset.m_cameraMinZoomAngle;
            m_maxZoomAngle = stageAsset.m_cameraMaxZoomAngle;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Update()
    {
        float smoothDampTime = 0.5f;

        // The smoothing time of 0.5 seconds has no speed cap, so large jumps still settle in about
        // the same time.
        m_zoomDistance = Mathf.SmoothDamp(m_zoomDistance, m_desiredZoomDistance, ref m_zoomDistanceVelocity, smoothDampTime, float.MaxValue, Time.deltaTime);

        // Pitch follows zoom. With a minimum angle of 20, a maximum of 60 and a factor of 0.5, the
        // pitch is 40. Lerp clamps the factor to the range 0 to 1.
        m_angle = new Vector3(Mathf.Lerp(m_minZoomAngle, m_maxZoomAngle, ZoomLevelFactor), -45.0f, 0.0f);
        Vector3 zOffset = new Vector3(0.0f, 0.0f, -m_zoomDistance);
        Quaternion rotationRo = Quaternion.Euler(m_angle); 
        // Rotating the backward offset by the pitch and yaw puts the camera behind and above the
        // look-at point.
        zOffset = rotationRo * zOffset;

        m_lookAtPosition = Vector3.SmoothDamp(m_lookAtPosition, m_desiredLookAtPosition, ref m_lookAtPositionVelocity, smoothDampTime, float.MaxValue, Time.deltaTime);

        transform.localPosition = m_lookAtPosition + zOffset;
        // LookAt runs after the position is set, so the camera faces the eased point from its new
        // spot.
        transform.LookAt(m_lookAtPosition);
    }

    public void SetLookAtPosition(Vector3 value, bool snap)
    {
        // An unchanged target is skipped unless a snap is asked for, so a snap still resets the
        // current position.
        if(m_desiredLookAtPosition == value && !snap)
        {
            return;
        }

        m_desiredLookAtPosition = value;
        // Clamping works in the box's local space, so the bounds follow the box's position,
        // rotation and scale. Only x and z are limited, to plus or minus the box size. For
        // example, with a size x of 50, a local x of 70 becomes 50. Height is left as it is.
        Vector3 pos = m_collisionBox.transform.InverseTransformPoint(m_desiredLookAtPosition);

        if(pos.x < -m_collisionBox.size.x)
        {
            pos.x = -m_collisionBox.size.x;
        }

        if(pos.x > m_collisionBox.size.x)
        {
            pos.x = m_collisionBox.size.x;
        }

        if(pos.z < -m_collisionBox.size.z)
        {
            pos.z = -m_collisionBox.size.z;
        }
        
        if(pos.z > m_collisionBox.size.z)
        {
            pos.z = m_collisionBox.size.z;
        }

        m_desiredLookAtPosition = m_collisionBox.transform.TransformPoint(pos);

        // Snapping also clears the velocity, so SmoothDamp carries no old momentum.
        if(snap)
        {
            m_lookAtPosition = m_desiredLookAtPosition;
            m_lookAtPositionVelocity = Vector3.zero;
        }
    }

    public void SetZoomDistance(float value, bool snap)
    {
        m_desiredZoomDistance = value;

        if(m_desiredZoomDistance < m_minZoomDistance)
        {
            m_desiredZoomDistance = m_minZoomDistance;
        }

        if(m_desiredZoomDistance > m_maxZoomDistance)
        {
            m_desiredZoomDistance = m_maxZoomDistance;
        }

        // The clip plays only when the new target is more than 20 units from the current eased
        // distance, and only if more than 0.25 seconds have passed since the last play. This keeps
        // small or rapid zoom steps silent.
        if(Mathf.Abs(m_desiredZoomDistance - m_zoomDistance) > 20.0f && Mathf.Abs(Time.timeSinceLevelLoad - m_lastZoomAudioClipTime) > 0.25f)
        {
            m_lastZoomAudioClipTime = Time.timeSinceLevelLoad;
            AudioManager.Instance.Play(m_zoomInOutAudioClip, null, false, 1.0f, 1.0f);
        }

        if(snap)
        {
            m_zoomDistance = m_desiredZoomDistance;
            m_zoomDistanceVelocity = 0.0f;
        }
    }

    public Vector3 LookAtPosition 
    { 
        get
        {
            return m_lookAtPosition;
        }
    }

    public Vector3 LookAtPositionVelocity 
    { 
        get
        {
            return m_lookAtPositionVelocity;
        }
    }

    public Vector3 Angle 
    { 
        get
        {
            return m_angle;
        }

        set
        {
            m_angle = value;
        }
    }

    public float ZoomLevelFactor 
    { 
        get
        {
            float zoomDelta = m_maxZoomDistance - m_minZoomDistance;
            // This returns the normalised zoom. With a minimum of 10, a maximum of 30 and a
            // distance of 20, it gives 0.5.
            return (m_zoomDistance - m_minZoomDistance) / zoomDelta;
        }
    }

    public bool CanPan
    {
        get
        {
            // Panning is refused while the look-at point is still moving fast or is more than 2
            // units from its target.
            if(m_lookAtPositionVelocity.magnitude > 1.0f)
            {
                return false;
            }

            if(Vector3.Distance(m_lookAtPosition, m_desiredLookAtPosition) > 2.0f)
            {
                return false;
            }

            return true;
        }
    }

    public Camera GetCamera
    {
        get
        {
            if(m_camera == null)
            {
                // The Camera component is looked up once and then cached.
                m_camera = gameObject.GetComponent<Camera>();
            }
            
            return m_camera;
        }
    }
}
