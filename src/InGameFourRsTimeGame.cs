/*
 * Runs a spray minigame on a level held in m_currentPercentage. While m_drainNutrients is set,
 * Refresh raises the level to 1.0 and then shows the tool. Holding the tool button lowers the
 * level back to m_minPercentage, which counts as the right level. Update polls the button before
 * Refresh each frame, so lowering and redrawing the gauge and plant overlay happen together.
 * Reaching the right level starts AnimateNextState, whose cross-fade ends in Reset, which advances
 * currentState and starts the next round.
 */
using UnityEngine;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class InGameFourRsTimeGame : MonoBehaviour 
{
	public enum State
	{
		Baby,
		Adult,
		Done
	}
	
	public UISprite		m_toolFillSprite;
	public UISprite		m_waterFillSprite;
	public UISprite		m_toolMarkerSprite;
	
	public UISprite		m_plantBackgroundSprite;
	public UISprite		m_plantOverlaySprite;
	public UISprite		m_finalSprite;

	public GameObject	m_tool;
	public GameObject	m_gauge;

	public UIButton		m_toolButton;
	
	public float		m_minPercentage;
	public float		m_percentageIncrement;
	
	public ParticleSystem	m_sprayParticles;
	/// <summary>
	/// Starts as Baby, the enum's default value, and only moves forward through Next.
	/// </summary>
	private State	currentState;
	private float	m_currentPercentage = 1.0f;
	private float	m_animationDuration = 0.1f;
	/// <summary>
	/// Only its initializer and Reset set this to true; SetupGame leaves it unchanged.
	/// </summary>
	private bool	m_drainNutrients = true;

	
	
	void Start() 
	{		
		CheckButtonStatus();
	}

	void Update() 
	{
		CheckButtonStatus();

		Refresh();
	}

	public void SetupGame()
	{
		InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(false);
		
		m_tool.SetActive(false);
		m_gauge.SetActive(true);

		m_finalSprite.alpha = 0.0f;
		
		m_sprayParticles.EnableEmission(false);
		m_currentPercentage = m_minPercentage;
		m_plantBackgroundSprite.spriteName = currentState.PlantBackgroundSpriteName();
		m_plantOverlaySprite.spriteName = currentState.PlantOverlaySpriteName();
		Refresh();
	}

	public void Refresh()
	{
		// set the nutrient jar sprites to reflect gauge level
		m_waterFillSprite.height = (int)(52f * currentPercentage());
		
		// The tool fill follows the raw level: 1.0 gives 90, and a level of 0.2 gives 16 + 14.8,
		// truncated to 30.
		m_toolFillSprite.height = (int)(16f + 74f * m_currentPercentage);

		//  this sets the right level indicator on the syringe sprite
		m_toolMarkerSprite.spriteName = AtRightLevel ? "4r_tool_marker_filled" : "4r_tool_marker";
		// At the right level the overlay alpha is no longer driven here, so the tweens in
		// AnimateNextState and the alpha of 1 set in Reset are not overwritten.
		if (AtRightLevel == false)
		{
			// cross-fade the plant level indicator
			m_plantOverlaySprite.alpha = currentPercentage();					
		}
		
		if(m_drainNutrients){		
			m_currentPercentage += m_percentageIncrement * Time.deltaTime;
			m_tool.SetActive(false);
			
			if(m_currentPercentage >= 1.0f){
				m_currentPercentage = 1.0f;
				m_tool.SetActive(true);
				m_drainNutrients = false;
			}
		}
	}

	private void Reset()
	{		
		currentState = currentState.Next();
		m_plantBackgroundSprite.spriteName = currentState.PlantBackgroundSpriteName();
		m_plantOverlaySprite.spriteName = currentState.PlantOverlaySpriteName();
		
		m_plantBackgroundSprite.alpha = 1.0f;
		m_plantOverlaySprite.alpha = 1.0f;
		
		// At Done the level stays at 1.0 with draining off, so each Refresh sets the overlay alpha
		// to currentPercentage(), which is 0 there.
		m_currentPercentage = 1.0f;
		
		if (currentState == State.Done)
			return;

		m_currentPercentage = m_minPercentage;
		m_drainNutrients = true;
		
		Refresh();
		
	}

	private bool AtRightLevel
	{
	
		get
		{
			return m_currentPercentage <= m_minPercentage;
		}
	}
	
	
	void CheckButtonStatus()
	{
		// The field is passed by ref, so CheckButton's writes to rotation change
		// m_currentPercentage, and AtRightLevel inside it already sees the new value.
		bool buttonOn = CheckButton ( m_toolButton, ref m_currentPercentage, m_minPercentage );
		m_sprayParticles.EnableEmission(buttonOn);
		InGameRoot.Instance.m_cropFourRsWindow.LoopSprayAudioClip(buttonOn);

	}
	
	bool CheckButton ( UIButton button, ref float rotation, float finalRotation )
	{
		if ( button.state != UIButtonColor.State.Pressed )
		{
			return false;		
		}

		if ( AtRightLevel )
		{
			return false;
		}
		
		rotation = rotation - m_percentageIncrement * Time.deltaTime;
		if ( rotation < finalRotation )
		{
			rotation = finalRotation;
		}

		// Clamping makes the level equal the minimum, so this fires on the arrival frame only;
		// later frames return false at the earlier check.
		if (AtRightLevel )
		{
			InGameRoot.Instance.m_cropFourRsWindow.PlayCorrectAudioClip();
			AnimateNextState();
		}
				
		return true;
	}

	
	/// <summary>
	/// Maps the level to progress: 1.0 gives 0 and m_minPercentage gives 1. With a minimum of 0.2,
	/// a level of 0.6 gives 0.4 / 0.8 = 0.5.
	/// </summary>
	private float currentPercentage()
	{
		// convert from 0-1 to 0-100%
		return (1f - m_currentPercentage)/(1f - m_minPercentage);
	}

	// animate the sequence FADE
	private void AnimateNextState()
	{
		// Moves the current overlay image into the background so the picture does not jump. It
		// then fades that image out over 1.5 seconds while the next overlay fades in from 0, and
		// the fade-in's completion calls Reset.
		State nextState = currentState.Next();
		
		m_tool.SetActive(false);
		
		m_plantBackgroundSprite.spriteName = currentState.PlantOverlaySpriteName();
		m_plantOverlaySprite.spriteName = nextState.PlantOverlaySpriteName();
		m_plantOverlaySprite.alpha = 0.0f;

		HOTween.To(m_plantBackgroundSprite, 
					1.5f, 
						new TweenParms().
							Prop("alpha", 0.0f).
							Ease(EaseType.EaseInOutSine) );
		
		HOTween.To(m_plantOverlaySprite, 
					1.5f, 
						new TweenParms().
							Prop("alpha", 1.0f).
							Ease(EaseType.EaseOutCubic).
							OnComplete( Reset ) );

		// Only the step into Done shows the final sprite, hides the gauge and enables the continue
		// button.
		if (nextState == State.Done)
		{
			HOTween.To(m_finalSprite, 
					1.0f, 
						new TweenParms().
							Prop("alpha", 1.0f).
							Ease(EaseType.EaseOutCubic) );
			
			m_gauge.SetActive(false);
			InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(true);
		}	
		
	}

}
