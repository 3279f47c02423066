/*
 * Final career step with nothing to set up. Its continue button returns to the landing screen.
 */
using UnityEngine;

public class WhosWhoCareerEnd : WhosWhoCareerBase
{
    public override void StartCareerScreen()
    {
    }

    public void ContinueButtonPressed(GameObject go)
    {
        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
    }
}
