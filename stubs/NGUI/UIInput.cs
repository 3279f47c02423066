// Stand-in for NGUI's UIInput: holds the typed value, shows it on its label, raises onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit;
	public string defaultText = "";
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	private string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (characterLimit > 0 && value.Length > characterLimit)
			{
				value = value.Substring(0, characterLimit);
			}
			if (value == m_value)
			{
				return;
			}
			m_value = value;
			if (label != null)
			{
				label.text = m_value.Length > 0 ? m_value : defaultText;
			}
			EventDelegate.Execute(onChange);
		}
	}

	protected virtual void OnSubmit()
	{
		if (enabled)
		{
			EventDelegate.Execute(onSubmit);
		}
	}
}
