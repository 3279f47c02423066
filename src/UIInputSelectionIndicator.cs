/*
 * Tints a target widget with a selection colour while it is selected, and otherwise restores the
 * colour the widget had at Awake.
 */
using UnityEngine;

public class UIInputSelectionIndicator : Base {

	public	UIWidget	m_target;
	public	Color 		m_selectedColor		= Color.green;

	private Color		m_defaultColor		= Color.green;

	public override void Awake() {
		base.Awake();

		if( m_target != null )
			m_defaultColor = m_target.color;
	}

	public void OnSelect (bool isSelected) {
		if( m_target != null )
			m_target.color = isSelected ? m_selectedColor : m_defaultColor;
	}
}
