/*
 * Game screen for the WhosWho flow; it adds the "_grid" and "WhosWhoRoot" nodes to the base
 * class's list of nodes destroyed on shutdown.
 */
using UnityEngine;

public class WhosWhoScreen : BaseGameScreen
{
    public override void Awake()
    {
        base.Awake();

        m_nodesToDestroyOnShutdown.Add( "_grid" );
        m_nodesToDestroyOnShutdown.Add( "WhosWhoRoot" );
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Start()
    {
        base.Start();
    }
}
