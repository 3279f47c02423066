/*
 * Animates a UILabel from its current number to a target over roughly half a second, easing with
 * SmoothDamp. Each shown value is formatted as money, a score or a plain number, with an optional
 * prefix and suffix. SetValue starts an animation or snaps, Update advances it, and IsFinished
 * reports when the end value is reached.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NumberTally : Base {
	
	public string m_postfix = string.Empty;
	public string m_prefix = string.Empty;
	public bool m_noCommas = false;
	public bool m_isMoney = true;
	UILabel m_label;
	long m_startValue = 0;
	long m_endValue = 0;
	long m_currentValue = 0;
	
	float m_lerp = 0.0f;
	float m_lerpVelocity = 0.0f;
	
	public override void Awake() {
		base.Awake();
		
		m_label = gameObject.GetComponent< UILabel >();
		
		SetNumber( 0 );
	}
	
	public override void Start() {
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		m_label = null;
	}
	
	public void Update() {
		m_lerp = Mathf.SmoothDamp( m_lerp, 1.0f, ref m_lerpVelocity, 0.50f );
		if( m_lerp > 0.99f ) m_lerp = 1.0f;
		
		// m_lerp is forced to 1 past 0.99 so the animation ends. For example, going from 100 to
		// 600 at m_lerp 0.5 shows 350, and the final frame shows exactly 600.
		long newValue = m_startValue + (long) ( ( (float)( m_endValue - m_startValue ) ) * m_lerp );
		if( m_currentValue != newValue ) {
			m_currentValue = newValue;
			if( m_lerp >= 1.0f ) {
				m_currentValue = m_endValue;
			}
			
			SetNumber( m_currentValue );
		}
	}
	
	public void SetValue( long value, bool snap ) {
		// Starts from the value on screen, so retargeting mid-animation continues from there.
		m_startValue = m_currentValue;
		m_endValue = value;
		m_lerp = 0.0f;
		
		if( snap == true ) {
			m_startValue = m_endValue;
			m_lerp = 1.0f;
			m_lerpVelocity = 0.0f;
			
			m_currentValue = m_startValue + (long) ( ( (float)( m_endValue - m_startValue ) ) * m_lerp );
			SetNumber( m_currentValue );
		}
	}
	
	public void SetNumber( long value ) {
		// m_isMoney takes priority over m_noCommas.
		if( m_isMoney == true ) {
			m_label.text = m_prefix + Global.ToMoneyString( value ) + m_postfix;
		}
		else {
			if( m_noCommas == true ) {
				m_label.text = m_prefix + value + m_postfix;
			}
			else {
				m_label.text = m_prefix + Global.ToScoreString( value ) + m_postfix;
			}
		}
	}
					
	public bool IsFinished {
		get {
			return m_lerp >= 1.0f;
		}
	}
}
