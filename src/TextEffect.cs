/*
 * Forwards text to the first UILabel found on this object or its children, and ignores writes when
 * there is none.
 */
using UnityEngine;

public class TextEffect : Base {
	private UILabel m_label;

	public override void Awake() {
		base.Awake();
		m_label = gameObject.GetComponentInChildren<UILabel>();
	}

	public string Text {
		set {
			if(m_label != null) {
				m_label.text = value;
			}
		}
	}
}
