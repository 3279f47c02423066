/*
 * Window that adds only a close handler to the base CommonMenuWindow. Start is overridden empty,
 * so the base Start never runs here.
 */
using UnityEngine;

public class CommonMenuGetInvolvedWindow : CommonMenuWindow
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Start()
    {
    }

    public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);
    }

    private void CloseButtonPressed( GameObject go )
    {
        HideWindow();
    }

}
