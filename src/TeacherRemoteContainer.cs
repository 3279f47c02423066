/*
 * Builds the teacher remote's menu of video, code and slide buttons. A config XML from the server
 * is parsed into one section per mode. RoomChanged or SetContainerMode picks a mode, and
 * CreateInterface then replaces the button instances with clones of a prefab, lays them out under
 * a header and resizes the background collider. Shared-screen state messages store the latest
 * finished-video list and refresh each button's green or grey check mark by its URL.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class TeacherRemoteContainer : Base 
{
	/// <summary>
	/// None and Num bound the range; only Video, Code and Slide get sections.
	/// </summary>
	public enum ContainerMode
	{
		None = -1,
		Video,
		Code,
		Slide,
		Num
	};
	
	public class ButtonInfo
	{
		public string m_title;
		public string m_url;
		/// <summary>
		/// Filled only for video buttons and sorted ascending.
		/// </summary>
		public List<float> m_chapterTimes = new List<float>();
	};
	
	public class SectionInfo
	{
		public string m_title;
		public List<ButtonInfo> m_buttons = new List<ButtonInfo>();
	};
	
	public UIScrollView m_scrollView;
	public TeacherRemoteContainerButton m_buttonPrefab;
	public GameObject m_headerPanel;
	public UILabel m_headerLabel;
	
	/// <summary>
	/// Cleared at the start of each parse. If parsing throws partway through, the sections added
	/// before the failure remain.
	/// </summary>
	private Dictionary<ContainerMode, SectionInfo> m_sectionDictionary = new Dictionary<ContainerMode, SectionInfo>();
	
	private string m_containerTitle;
	private ContainerMode m_currentMode = ContainerMode.None;
	private List<TeacherRemoteContainerButton> m_buttons = new List<TeacherRemoteContainerButton>();
	private BoxCollider m_boxCollider;
	private Global.RoomType m_currentRoomType;
	
	/// <summary>
	/// Kept so that check marks can be reapplied after the buttons are rebuilt.
	/// </summary>
	private SharedScreenManager.StateData m_lastSharedScreenStateData;
	
	// MonoBehaviour functions
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	/// <summary>
	/// Only the state-changed message is handled. If deserialization fails, the error is logged and
	/// the previous state is kept.
	/// </summary>
	public void HandleSharedScreenMessage(SharedScreenManager.MessageData messageData)
	{
		switch (messageData.m_messageType)
		{
		case SharedScreenManager.SharedScreenMessageType.ToClient_SharedScreenStateChanged:
			try
			{
				SharedScreenManager.StateData stateData = Newtonsoft.Json.JsonConvert.DeserializeObject<SharedScreenManager.StateData>(messageData.m_data);
				m_lastSharedScreenStateData = stateData;
				RefreshButtonCheckmarks();
			}
			catch (Exception e)
			{
				Debug.Log("Exception:" + e.ToString());
			}
			break;
		}
	}
	
	/// <summary>
	/// Greys every check mark but keeps the stored state, so the next refresh reapplies it.
	/// </summary>
	public void ResetInterface()
	{
		// reset check states
		foreach (TeacherRemoteContainerButton button in m_buttons)
		{
			button.SetCheckMark(false);
		}
	}
	
	/// <summary>
	/// The expected shape is a root "container" with a title and "video", "code" and "slide"
	/// children, each with a title. Their children whose names start with "button" may carry title
	/// and url attributes. Video buttons may also hold "chapter..." children with a time attribute.
	/// A missing required element or attribute throws a NullReferenceException, which the catch
	/// below logs.
	/// </summary>
	public void ReceiveConfigFromServer(string config)
	{
		m_sectionDictionary.Clear();
		// parse xml
		try
		{
			XDocument xmlDoc = XDocument.Parse(config);
			m_containerTitle = ((string)xmlDoc.Element("container").Attribute("title").Value);
			
			// get Video
			SectionInfo newSectionInfo = new SectionInfo();
			newSectionInfo.m_title = ((string)xmlDoc.Element("container").Element("video").Attribute("title").Value);
			// Prefix matching accepts any element whose name starts with "button", such as
			// "button1" and "button2"; other elements are skipped.
			foreach (XElement xmlButton in xmlDoc.Element("container").Element("video").Elements())
			{
				if (xmlButton.Name.ToString().StartsWith("button"))
				{
					ButtonInfo newButtonInfo = new ButtonInfo();
					if (xmlButton.Attribute("title") != null)
					{
						newButtonInfo.m_title = (string)xmlButton.Attribute("title").Value;
					}
					if (xmlButton.Attribute("url") != null)
					{
						newButtonInfo.m_url = (string)xmlButton.Attribute("url").Value;
					}
					
					foreach (XElement level2 in xmlButton.Elements())
					{
						if (level2.Name.ToString().StartsWith("chapter"))
						{
							if (level2.Attribute("time") != null)
							{
								// Parsed with the invariant culture, so a decimal comma locale
								// still reads "1.5" the same way.
								float time = float.Parse((string)level2.Attribute("time").Value, System.Globalization.CultureInfo.InvariantCulture);
								newButtonInfo.m_chapterTimes.Add(time);
							}
						}
					}
					
					// Sorting orders chapter times given as 30, 5, 12 into 5, 12, 30.
					newButtonInfo.m_chapterTimes.Sort();
					
					newSectionInfo.m_buttons.Add(newButtonInfo);
				}
			}
			
			m_sectionDictionary.Add(ContainerMode.Video, newSectionInfo);
			
			// get Code
			newSectionInfo = new SectionInfo();
			newSectionInfo.m_title = ((string)xmlDoc.Element("container").Element("code").Attribute("title").Value);
			foreach (XElement xmlButton in xmlDoc.Element("container").Element("code").Elements())
			{
				if (xmlButton.Name.ToString().StartsWith("button"))
				{
					ButtonInfo newButtonInfo = new ButtonInfo();
					if (xmlButton.Attribute("title") != null)
					{
						newButtonInfo.m_title = (string)xmlButton.Attribute("title").Value;
					}
					if (xmlButton.Attribute("url") != null)
					{
						newButtonInfo.m_url = (string)xmlButton.Attribute("url").Value;
					}
					
					newSectionInfo.m_buttons.Add(newButtonInfo);
				}
			}
			
			m_sectionDictionary.Add(ContainerMode.Code, newSectionInfo);
			
			// get Slide
			newSectionInfo = new SectionInfo();
			newSectionInfo.m_title = ((string)xmlDoc.Element("container").Element("slide").Attribute("title").Value);
			foreach (XElement xmlButton in xmlDoc.Element("container").Element("slide").Elements())
			{
				if (xmlButton.Name.ToString().StartsWith("button"))
				{
					ButtonInfo newButtonInfo = new ButtonInfo();
					if (xmlButton.Attribute("title") != null)
					{
						newButtonInfo.m_title = (string)xmlButton.Attribute("title").Value;
					}
					if (xmlButton.Attribute("url") != null)
					{
						newButtonInfo.m_url = (string)xmlButton.Attribute("url").Value;
					}
					
					newSectionInfo.m_buttons.Add(newButtonInfo);
				}
			}
			
			m_sectionDictionary.Add(ContainerMode.Slide, newSectionInfo);
		}
		catch (Exception e)
		{
			Debug.Log("Failed to parse xml file config file!  Exception:" + e.ToString());
		}
		
		// The config can arrive after the room was chosen: rebuild the menu that is showing.
		if (m_currentMode != ContainerMode.None)
		{
			CreateInterface();
		}
	}
	
	/// <summary>
	/// Setting the mode to None first forces SetContainerMode to rebuild even when Video is already
	/// showing, so the new buttons carry the new room type.
	/// </summary>
	public void RoomChanged(Global.RoomType roomType)
	{
		m_currentRoomType = roomType;
		m_currentMode = ContainerMode.None;
		SetContainerMode(ContainerMode.Video);
	}
	
	public void SetContainerMode(ContainerMode newMode)
	{
		// Selecting the mode already shown does not rebuild.
		if (newMode == m_currentMode)
		{
			return;
		}
		
		m_currentMode = newMode;
		
		CreateInterface();
	}
	
	private void CreateInterface()
	{
		m_scrollView.ResetPosition();
		m_boxCollider = gameObject.GetComponent<BoxCollider>();
		
		// The prefab is kept hidden as a template; CreateButton activates each clone.
		NGUITools.SetActive(m_buttonPrefab.gameObject, false);
		
		// delete old stuff
		foreach (TeacherRemoteContainerButton button in m_buttons)
		{
			GameObject.Destroy(button.gameObject);
		}
		
		m_buttons.Clear();
		
		SectionInfo sectionInfo = null;
		// When no config has arrived or the section is missing, the old buttons are already gone
		// and the header is left unchanged, so the list shows empty.
		if (m_sectionDictionary.TryGetValue(m_currentMode, out sectionInfo) == false)
		{
			return;
		}
		
		// create buttons
		foreach (ButtonInfo buttonInfo in sectionInfo.m_buttons)
		{
			TeacherRemoteContainerButton newButton = CreateButton(buttonInfo);
			if (newButton != null)
			{
				m_buttons.Add(newButton);
			}
		}
		
		// reposition
		float currentY = 0;
		
		// The header sits at y 0, the first button 120 below it, then one button every 100. For
		// example, three buttons sit at -120, -220 and -320.
		m_headerPanel.transform.localPosition = new Vector3(0, -currentY, 0);
		currentY += 120;
		
		foreach (TeacherRemoteContainerButton b in m_buttons)
		{
			b.transform.localPosition = new Vector3(0, -currentY, 0);
			currentY += 100;
		}
		
		m_scrollView.ResetPosition();

		// update background box collider
		Bounds containerBounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		// The collider spans the widgets' height and center at a fixed width of 1024 and depth 0.
		m_boxCollider.center = containerBounds.center;
		m_boxCollider.size = new Vector3(1024,containerBounds.size.y,0);
		
		// Force clipping to start from the left
		UIPanel panel = m_scrollView.gameObject.GetComponent<UIPanel>();
		Vector4 v = panel.baseClipRegion;
		v.x = 0f;
		panel.baseClipRegion = v;
		
		// The header reads "<container title> / <section title>".
		m_headerLabel.text = m_containerTitle + " / " + sectionInfo.m_title;
		
		RefreshButtonCheckmarks();
	}
	
	private TeacherRemoteContainerButton CreateButton(ButtonInfo buttonInfo)
	{
		// The clone is parented here at unit scale and the origin, then activated because the
		// prefab is inactive. CreateInterface positions it afterwards.
		TeacherRemoteContainerButton newButton = (GameObject.Instantiate(m_buttonPrefab.gameObject) as GameObject).GetComponent<TeacherRemoteContainerButton>();
		newButton.transform.parent = transform;
		newButton.transform.localScale = Vector3.one;
		newButton.transform.localPosition = Vector3.zero;
		NGUITools.SetActive(newButton.gameObject, true);
		
		newButton.Setup(m_currentRoomType, m_currentMode, buttonInfo);
		
		return newButton;
	}
	
	public Global.RoomType CurrentRoomType { get { return m_currentRoomType; } }
	
	/// <summary>
	/// A button is checked only if its URL is in the last state's finished-video list, and code and
	/// slide buttons are matched by URL the same way. Before any state arrives, every mark is grey.
	/// </summary>
	private void RefreshButtonCheckmarks()
	{
		// update checkmarks
		foreach (TeacherRemoteContainerButton button in m_buttons)
		{
			bool check = false;
			if (m_lastSharedScreenStateData != null)
			{
				if (m_lastSharedScreenStateData.m_finishedVideos.Contains(button.ResourceURL))
				{
					check = true;
				}
			}
			button.SetCheckMark(check);
		}
	}
}
