/// <summary>
/// Information window whose close handler plays the default button click sound and hides the
/// window; the other methods only defer to the Window base class.
/// </summary>
public class LandUseInfoWindow : Window
{
#region Public Methods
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
        base.Start();
    }
#endregion

#region Private Methods
    public void CloseButtonPressed(UnityEngine.GameObject go)
    {
		AudioManager.Instance.PlayDefaultButtonClick();
        HideWindow();
    }
#endregion
}
