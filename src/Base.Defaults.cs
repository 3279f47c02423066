using UnityEngine;

// The other half of Base: the authored pose that windows and menus return to, and the
// serialization hooks that world objects and managers override.
public partial class Base
{
    [HideInInspector]
    public Vector3 m_defaultLocalPosition;
    [HideInInspector]
    public Vector3 m_defaultLocalScale = Vector3.one;

    private bool m_defaultsCaptured = false;

    public Vector3 DefaultLocalPosition
    {
        get { return m_defaultLocalPosition; }
        set { m_defaultLocalPosition = value; m_defaultsCaptured = true; }
    }

    public Vector3 DefaultLocalScale
    {
        get { return m_defaultLocalScale; }
        set { m_defaultLocalScale = value; m_defaultsCaptured = true; }
    }

    // Called from Awake: keeps a pose already set on an inactive clone.
    protected void CaptureDefaultPose()
    {
        if (m_defaultsCaptured)
            return;
        m_defaultsCaptured = true;
        m_defaultLocalPosition = base.transform.localPosition;
        m_defaultLocalScale = base.transform.localScale;
    }

    public virtual void Start()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Serialize()
    {
    }

    public virtual void Deserialize()
    {
    }

    // The object's path in the hierarchy, stable across runs, keys its saved state.
    public string GetSerializationId()
    {
        string id = gameObject.name;
        for (Transform t = base.transform.parent; t != null; t = t.parent)
            id = t.name + "/" + id;
        return id;
    }
}
