/*
 * A single menu entry. Setup copies the title, URL, room and chapter times and picks an action
 * from the container mode. A press sends the matching request through SharedScreenManager: a video
 * with its chapter times, the next code for the room, or a slide URL.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeacherRemoteContainerButton : Base 
{
	public enum ActionType
	{
		None = -1,
		PlayVideo,
		ShowCode,
		ShowSlide,
		Num
	};
	
	public UILabel m_label;
	public UISprite m_checkmarkSprite;
	
	private ActionType m_actionType = ActionType.None;
	private Global.RoomType m_roomType = Global.RoomType.None;
	private string m_resourceURL;
	private List<float> m_chapterTimes = new List<float>();
	
	// MonoBehaviour functions
	public override void Awake() 
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void Setup(Global.RoomType roomType, TeacherRemoteContainer.ContainerMode containerMode, TeacherRemoteContainer.ButtonInfo buttonInfo)
	{
		m_label.text = buttonInfo.m_title;
		m_resourceURL = buttonInfo.m_url;
		m_roomType = roomType;
		
		m_actionType = ActionType.None;
		// A mode outside the three sections leaves the action at None, so pressing the button does
		// nothing.
		switch (containerMode)
		{
		case TeacherRemoteContainer.ContainerMode.Video:
			m_actionType = ActionType.PlayVideo;
			break;
		case TeacherRemoteContainer.ContainerMode.Code:
			m_actionType = ActionType.ShowCode;
			break;
		case TeacherRemoteContainer.ContainerMode.Slide:
			m_actionType = ActionType.ShowSlide;
			break;
		}
		
		// The chapter times are copied entry by entry, so later edits to the ButtonInfo list do
		// not affect this button.
		m_chapterTimes.Clear();
		foreach (float time in buttonInfo.m_chapterTimes)
		{
			m_chapterTimes.Add(time);
		}
	}
	
	public string ResourceURL { get {return m_resourceURL; } }
	
	public void SetCheckMark(bool value)
	{
		if (m_checkmarkSprite != null)
		{
			m_checkmarkSprite.spriteName = value ? "icon_check_green" : "icon_check_grey";
		}
	}
	
	/// <summary>
	/// The pressed object is ignored; the action depends only on what Setup stored.
	/// </summary>
	public void ButtonPressed(GameObject go)
	{
		PerformAction();
	}
	
	private void PerformAction()
	{
		switch (m_actionType)
		{
		case ActionType.PlayVideo:
			SharedScreenManager.Instance.PlayVideoOnServer(m_resourceURL, m_chapterTimes);
			break;
		case ActionType.ShowCode:
			// Code buttons do not use their URL; the code shown comes from CodeGenerator for the
			// stored room.
			SharedScreenManager.Instance.ShowCodeOnServer(CodeGenerator.GetNextCode(m_roomType));
			break;
		case ActionType.ShowSlide:
			SharedScreenManager.Instance.ShowSlideOnServer(m_resourceURL);
			break;
		}
	}
}
