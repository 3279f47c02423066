/*
 * Toolbar whose three handlers switch the TeacherRemoteContainer to Video, Code or Slide mode.
 * Each handler ignores the GameObject it receives.
 */
using UnityEngine;

public class TeacherRemoteToolBar : Base
{
    /// <summary>
    /// Every handler dereferences this directly, so it must be assigned before any button is
    /// pressed.
    /// </summary>
    public TeacherRemoteContainer m_container;

    public UIImageButton m_videoModeButton;
    public UIImageButton m_codeModeButton;
    public UIImageButton m_slidesModeButton;
    
	#region Overridden Methods

    public override void Awake() 
    {
        base.Awake();
    }
    
    public override void OnDestroy() 
    {
        base.OnDestroy();
    }
    
    public void VideoButtonPressed(GameObject go)
    {
        m_container.SetContainerMode(TeacherRemoteContainer.ContainerMode.Video);
    }
    
    public void CodeButtonPressed(GameObject go)
    {
        m_container.SetContainerMode(TeacherRemoteContainer.ContainerMode.Code);
    }
    
    public void SlidesButtonPressed(GameObject go)
    {
        m_container.SetContainerMode(TeacherRemoteContainer.ContainerMode.Slide);
    }
    #endregion
}
