/*
 * Runs a stack of modal NGUI windows that share one dimming overlay. ShowWindow and HideWindow
 * slide a window 50 units and fade its panels over half a second, and modal shows push the window
 * onto a static stack. Every push or pop calls RefreshWindowLayering. It builds the overlay the
 * first time it is needed, gives each stacked window a sorting order and z position by its stack
 * index, and fades the overlay to match the window on top. The stack is shared by all instances,
 * so a window must be popped before it is hidden or destroyed for layering to stay consistent.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

public class Window : Base
{
    /// <summary>
    /// These three fields describe the shared overlay. All stay null until the first call to
    /// RefreshWindowLayering builds it, and every window then reuses it.
    /// </summary>
    private static UITexture                        m_darknessLayer = null;
    private static UIPanel                          m_darknessLayerPanel = null;
    private static BoxCollider                      m_darknessLayerCollision = null;

    /// <summary>
    /// Cached once in Awake from this object and its active children. Fades and snaps use this
    /// cached set, so panels added later are left out.
    /// </summary>
    protected UIPanel[]                             m_panels;

    public bool                                     m_startActive;
    /// <summary>
    /// Z coordinate used as the target of every transition. RefreshWindowLayering writes it through
    /// the zDepth property while the window is stacked.
    /// </summary>
    protected float                                 m_zDepth = 0.0f;

    public bool                                     m_showDarknessLayer = true;
    /// <summary>
    /// When false, ShowWindow only sets panel alpha to 1, and HideWindow only pops and disables
    /// colliders, leaving the object active.
    /// </summary>
    protected bool                                  m_useDefaultTransitions = true;

    /// <summary>
    /// Index 0 is the most recently pushed window. PushWindow moves an existing entry rather than
    /// adding it twice, so each window appears at most once.
    /// </summary>
    private static List<Window>                     m_windowStack = new List<Window>();

    public override void Awake()
    {
        base.Awake();

        m_panels = gameObject.GetComponentsInChildren<UIPanel>();

        // Windows that start hidden get alpha 0, so their first default ShowWindow fades in from
        // fully transparent.
        if (m_startActive == false)
        {
            foreach (UIPanel panel in m_panels)
            {
                panel.alpha = 0.0f;
            }
        }

        gameObject.SetActive(m_startActive);
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Destroying a window removes only its own entry from the shared stack and refreshes the
    /// layering of the windows left.
    /// </summary>
    public override void OnDestroy()
    {
        if (m_windowStack != null)
        {
            PopWindow(this);
        }
    }

    public virtual void ShowWindow(bool modal)
    {
        // Only modal shows join the stack, so a non-modal show changes neither the overlay nor any
        // sorting order.
        if (modal == true)
        {
            PushWindow(this);
        }

        gameObject.SetActive(true);
        // Turned back on here because HideWindow switches every collider off.
        EnableAllColliders(true);

        if (m_useDefaultTransitions == true)
        {
            // Starts 50 units below m_defaultLocalPosition, inherited from Base, so the tween
            // slides the window up into place.
            gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 50.0f, m_zDepth);

            // Stops any tween still running on the transform, such as an unfinished hide slide,
            // before starting the show slide.
            HOTween.Kill(gameObject.transform);
            // Time-scale independent updates let the 0.5-second slide run even while
            // Time.timeScale is 0.
            HOTween.To( gameObject.transform,
                        0.5f,
                        new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(ShowWindowFinished));

            foreach (UIPanel panel in m_panels)
            {
                HOTween.Kill(panel);
                HOTween.To( panel,
                            0.5f,
                            new TweenParms().Prop("alpha", 1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
            }
        }
        else
        {
            foreach (UIPanel panel in m_panels)
            {
                panel.alpha = 1.0f;
            }
        }
    }

    /// <summary>
    /// Runs when the show slide completes. It kills leftover tweens and snaps position and every
    /// cached panel alpha to their final values, then marks this object's own UIPanel, if any,
    /// dirty so NGUI rebuilds it.
    /// </summary>
    private void ShowWindowFinished()
    {
        HOTween.Kill(gameObject.transform);
        gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth);

        foreach (UIPanel panel in m_panels)
        {
            HOTween.Kill(panel);
            panel.alpha = 1.0f;
        }

        UIPanel parentPanel = this.gameObject.GetComponent<UIPanel>();
        if (parentPanel != null)
        {
            parentPanel.SetDirty();
        }
    }

    public virtual void HideWindow()
    {
        // Pops before the slide starts, so the overlay and the remaining windows relayer while
        // this one moves away.
        PopWindow(this);
        EnableAllColliders(false);

        if (m_useDefaultTransitions == true)
        {
            HOTween.Kill(gameObject.transform);
            // Slides 50 units down over 0.5 seconds. Its completion callback, HideWindowFinished,
            // deactivates the object.
            HOTween.To( gameObject.transform,
                        0.5f,
                        new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 50.0f, m_zDepth)).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(HideWindowFinished));
            
            foreach (UIPanel panel in m_panels)
            {
                HOTween.Kill(panel);
                HOTween.To( panel,
                            0.5f,
                            "alpha", 0.0f);
            }
        }
    }

    /// <summary>
    /// Completion callback of the hide slide in HideWindow.
    /// </summary>
    public virtual void HideWindowFinished()
    {
        gameObject.SetActive(false);
    }

    public void EnableAllColliders(bool value)
    {
        // Without the includeInactive flag this skips colliders under inactive children, which
        // keep their current state.
        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = value;
        }
    }

    public float zDepth
    {
        get { return m_zDepth; }
        // Changes only the z of the local position and keeps x and y where they are.
        set
        {
            m_zDepth = value;

            Vector3 oldPos = transform.localPosition;
            transform.localPosition = new Vector3(oldPos.x, oldPos.y, m_zDepth);
        }
    }

    /// <summary>
    /// Moves the window to index 0, adding it if absent. A window already on top returns early,
    /// with no relayering and no overlay fade.
    /// </summary>
    protected static void PushWindow(Window window)
    {
        bool stackContainsWindow = m_windowStack.Contains(window);
        if (stackContainsWindow == true && m_windowStack.Count > 0 && m_windowStack[0] == window)
        {
            return;
        }

        if (stackContainsWindow == true)
        {
            m_windowStack.Remove(window);
        }

        m_windowStack.Insert(0, window);

        bool showDarknessLayer = true;
        if (m_windowStack.Count > 0)
        {
            showDarknessLayer = m_windowStack[0].m_showDarknessLayer;
        }
        RefreshWindowLayering(null, showDarknessLayer);
    }

    /// <summary>
    /// Does nothing for a window not on the stack, so HideWindow and OnDestroy can both call it for
    /// the same window.
    /// </summary>
    protected static void PopWindow(Window window)
    {
        bool stackContainsWindow = m_windowStack.Contains(window);

        if (stackContainsWindow == false)
        {
            return;
        }
        
        m_windowStack.Remove(window);

        // After removal the new top window decides whether the overlay is shown. An empty stack
        // takes the fade-out branch in RefreshWindowLayering whatever this flag says.
        bool showDarknessLayer = true;
        if (m_windowStack.Count > 0)
        {
            showDarknessLayer = m_windowStack[0].m_showDarknessLayer;
        }
        RefreshWindowLayering(window, showDarknessLayer);
    }

    private static void RefreshWindowLayering(Window excludeWindow, bool showDarknessLayer)
    {
        // Built on first use as a UIRoot, then a UIPanel, then a UITexture with a BoxCollider, all
        // on the layer named "Interface2D".
        if (m_darknessLayer == null)
        {
            GameObject darknessUIRootGO = new GameObject();
            GameObject darknessPanelGO = new GameObject();
            GameObject darknessTextGO = new GameObject();

            darknessUIRootGO.name = "Darkness (UIRoot)";
            darknessPanelGO.name = "DarknessPanel";
            darknessTextGO.name = "DarknessLayer";
            darknessUIRootGO.layer = LayerMask.NameToLayer("Interface2D");
            darknessPanelGO.layer = LayerMask.NameToLayer("Interface2D");
            darknessTextGO.layer = LayerMask.NameToLayer("Interface2D");
            
            darknessPanelGO.transform.parent = darknessUIRootGO.transform;
            darknessTextGO.transform.parent = darknessPanelGO.transform;

            UIRoot uiroot = darknessUIRootGO.AddComponent<UIRoot>();
            // Equal minimum and maximum pin the overlay root to a virtual height of 768.
            uiroot.minimumHeight = 768;
            uiroot.maximumHeight = 768;

            m_darknessLayerPanel = darknessPanelGO.AddComponent<UIPanel>();
            m_darknessLayer = darknessTextGO.AddComponent<UITexture>();
            m_darknessLayerCollision = m_darknessLayer.gameObject.AddComponent<BoxCollider>();
            
            m_darknessLayer.color = Color.black;
            m_darknessLayer.alpha = 0.0f;
            // A 2x2 texture from Global.MakeTexture, tinted black and stretched to 20480 by 15360
            // units, starting fully transparent.
            m_darknessLayer.transform.localScale = new Vector3(20480.0f, 15360.0f, 1.0f);
            m_darknessLayer.mainTexture = Global.MakeTexture(2, 2, Color.white);
            m_darknessLayer.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        }

        // Worked example: index 0 gets sorting order 20 for its root panel, 21 for child panels,
        // and z -100. Index 1 gets 30 and 31 with z -200, and each further index adds 10 and
        // subtracts 100.
        int depth = 20;
        float zDepth = -100.0f;

        for (int i = 0; i < m_windowStack.Count; ++i)
        {
            Window window = m_windowStack[i];

            UIPanel[] panels = window.gameObject.GetComponentsInChildren<UIPanel>(true);

            foreach (UIPanel panel in panels)
            {
                int offset = 0;
                if (panel.gameObject != window.gameObject)
                {
                    offset = 1;
                }
                panel.sortingOrder = depth + offset;
            }

            if (i == 0)
            {
                // The overlay takes an order 5 below the window at index 0 (15 when depth is 20)
                // and a z 20 above it (-80 when zDepth is -100).
                m_darknessLayerPanel.sortingOrder = depth - 5;

                window.zDepth = zDepth;

                Vector3 localPosition = window.transform.localPosition;
                localPosition.z = zDepth;
                window.transform.localPosition = localPosition;

                localPosition = m_darknessLayer.transform.localPosition;
                localPosition.z = zDepth + 20.0f;
                m_darknessLayer.transform.localPosition = localPosition;
            }
            else
            {
                window.zDepth = zDepth;

                Vector3 localPosition = window.transform.localPosition;
                localPosition.z = zDepth;
                window.transform.localPosition = localPosition;
            }

            depth += 10;
            zDepth -= 100.0f;
        }

        if (m_windowStack.Count > 0)
        {
            // The overlay collider is enabled only while something is stacked. Its alpha tweens to
            // 0.5, or to 0 when the top window has m_showDarknessLayer off.
            m_darknessLayerCollision.enabled = true;

            float alphaValue = (showDarknessLayer == true) ? 0.5f : 0.0f;
            HOTween.To(m_darknessLayer, 0.5f, new TweenParms().Prop("alpha", alphaValue).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        }
        else
        {
            m_darknessLayerCollision.enabled = false;
            HOTween.To(m_darknessLayer, 0.5f, new TweenParms().Prop("alpha", 0.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        }
    }
    
    public static bool ModalWindowsActive
    {
        get { return (m_windowStack.Count > 0); }
    }

    /// <summary>
    /// Deactivates every stacked window directly, with no hide transition or collider change, then
    /// empties the stack. The refresh that follows takes the empty branch, so the overlay fades out
    /// and its collider is disabled.
    /// </summary>
    public static void ForceCloseAllWindows()
    {
        foreach (Window window in m_windowStack)
        {
            window.gameObject.SetActive(false);
        }
        m_windowStack.Clear();

        bool showDarknessLayer = true;
        if (m_windowStack.Count > 0)
        {
            showDarknessLayer = m_windowStack[0].m_showDarknessLayer;
        }
        RefreshWindowLayering(null, showDarknessLayer);
    }
}
