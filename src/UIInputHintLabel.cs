/*
 * Shows a row of dashes after an input's label, one for each character still allowed under
 * HintLength, and refreshes it on every input change and whenever HintLength is set.
 */
using UnityEngine;

public class UIInputHintLabel : Base {

	public UILabel		m_hintLabel;
	private int			m_hintLength;
	private UIInput		m_input;
	private UILabel		m_label;
	public	float yOffset = 10.0f;

	public override void Awake() {
		base.Awake();
		m_input = gameObject.GetComponent<UIInput>();
		m_label = m_input.label;
		m_label.text = string.Empty;
		m_hintLabel.text = string.Empty;
		
		EventDelegate newEventDelegate = new EventDelegate( this, "TextChanged" );
		// The first delegate parameter is filled with this object to match the GameObject argument
		// of TextChanged.
		newEventDelegate.parameters[0].value = this.gameObject;
		EventDelegate.Add( m_input.onChange, newEventDelegate );
	}

	public override void Start() {
		base.Start();
		TextChanged(null);
	}

	public void TextChanged(GameObject go) {
		// With a hint length of 8 and 3 typed characters this gives five dashes; a negative
		// difference gives none.
		int length = m_hintLength - m_label.text.Length;
		string text = string.Empty;
		for(int i = 0; i < length; i++) {
			text += "-";
		}
		m_hintLabel.text = text;
		m_hintLabel.transform.localPosition = m_label.transform.localPosition + new Vector3(m_label.width, yOffset, 0.0f);
	}
	public int HintLength {
		get { return m_hintLength; }
		set {
			m_hintLength = value;
			TextChanged(null);
		}
	}
}
