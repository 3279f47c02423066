/*
 * Runs a timed card game in which cards scroll from left to right, and the pie chart's z rotation
 * selects the current stakeholder type. A card passing the centre window is matched if its type
 * equals the current one. Update drives the states None, PreGame (the info window is open), InGame
 * and PostGame. InGame starts when the window closes: a clock coroutine then ticks each second and
 * logs a speed sample. PostGame starts when no active cards remain: it shows the results and
 * writes the best time and speed into user data. Matched cards are tweened away and then
 * deactivated. A wrong-type card leaving the window plays the miss sound, and cards scrolling past
 * the right edge are requeued behind the leftmost card. RestartGame resets everything back to
 * PreGame.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using Holoville.HOTween;

public class LandUseQuestionnaireBMPGamePage : LandUseQuestionnairePage 
{
	public LandUseInfoWindow m_preGameInfoWindow;
	public LandUseInfoWindow m_postGameInfoWindow;

	public PieChart m_pieChart;
	public UIImageButton m_applyBMPButton;
	public UIPanel m_bmpCenterPanel;
	public UISprite m_bmpCenterStakeholderIcon;
	public UILabel m_bmpCenterStakeholderLabel;
	public UILabel m_ScrollSpeedLabel;
	public UILabel m_GameDurationLabel;
	public UIScrollView m_scrollView;
	public AudioClip m_correctAudioClip;
	public AudioClip m_incorrectAudioClip;

	public UILabel m_BestTimeLabel;
	public UILabel m_BestSpeedLabel;
	public UILabel m_FinalGameTimeLabel;
	public UILabel m_FinalGameSpeedLabel;

	/// <summary>
	/// Local x gap placed between a requeued card and the leftmost other card.
	/// </summary>
	public float m_cardSpacing = 500.0f;
	
	/// <summary>
	/// Cards travel in local x from -620 to 636; a card moving past 636 is requeued on the left.
	/// </summary>
	private float m_startScrollPosition = -620.0f;
	private float m_endScrollPosition = 636.0f;
	/// <summary>
	/// Local x window, -15 to 15, in which a card counts as centred and can be matched.
	/// </summary>
	private float m_startSelectedPosition = -15.0f;
	private float m_endSelectedPosition = 15.0f;
	/// <summary>
	/// Seconds a card takes to cross from start to end at 1x, i.e. (636 + 620) / 20 = 62.8 units
	/// per second.
	/// </summary>
	private float m_scrollDuration = 20.0f;

	private Speed m_currentScrollSpeed = Speed.Speed1x;
	
	private DateTime m_gameStartTime;
	private TimeSpan m_finalGameDuration;

	/// <summary>
	/// One SpeedRecord sample per clock tick; their mean is the average speed shown at game end.
	/// </summary>
	private List< float > m_avgSpeed = new List< float >();

	private LandUseBMPCard.StakeHolderType m_currentStakeHolderType = LandUseBMPCard.StakeHolderType.None;
	/// <summary>
	/// Active cards are still in play; all cards holds every card found in CreatePage so
	/// RestartGame can bring them back.
	/// </summary>
	private List<LandUseBMPCard> m_activeCards = new List<LandUseBMPCard>();
	private List<LandUseBMPCard> m_allCards = new List<LandUseBMPCard>();
	
	private IEnumerator m_refreshClockCoroutine;
	/// <summary>
	/// The y of the last card found in CreatePage, which RestartGame applies to every card.
	/// </summary>
	private float m_startingYPosition;
	
	/// <summary>
	/// A wrong-type card now inside the centre window, remembered so the miss sound plays once it
	/// leaves.
	/// </summary>
	private LandUseBMPCard m_selectedCard;

	public enum State
	{
		None = -1,
		PreGame = 0,
		InGame = 1,
		PostGame = 2
	}
	private State m_state = State.None;
	
	public enum Speed
	{
		Speed05x = 0,
		Speed1x = 1,
		Speed2x = 2,
		Speed3x = 3,
		Speed4x = 4
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	// Use this for initialization
	public override void Start () 
	{
		base.Start();		
	}

	public override void CreatePage()
	{
		base.CreatePage();

		m_activeCards.Clear();
		// Passing true includes inactive cards as well.
		var cards = gameObject.transform.GetComponentsInChildren<LandUseBMPCard>(true);
		foreach(var card in cards)
		{
			m_activeCards.Add(card);
			m_allCards.Add(card);
			m_startingYPosition = card.transform.localPosition.y;
		}

		// Positioning the cards in shuffled order gives a random card order in the scroll queue.
		m_activeCards.Shuffle();
		foreach( var card in m_activeCards )
		{
			PositionInScrollQueue(card);
		}

		// In None, Update does nothing, and the next ShowPage opens the pre-game window.
		m_state = State.None;
	}

	public override void ShowPage()
	{
		base.ShowPage();
		
		// Only the first show after CreatePage opens the pre-game window; later shows keep
		// whatever state the game is in.
		if (m_state == State.None)
		{
			m_state = State.PreGame;
			m_preGameInfoWindow.ShowWindow( true );
		}
		
		LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = LandUseBottomToolBar.ModeType.Hidden;
	}
	
	public void Update()
	{
		switch( m_state )
		{
		case State.PreGame:
			if ( !m_preGameInfoWindow.gameObject.activeSelf )
			{
				m_state = State.InGame;

				// Timing starts from the moment the pre-game window becomes inactive.
				m_gameStartTime = DateTime.Now;

				// The coroutine is kept in m_refreshClockCoroutine so PostGame and RestartGame can
				// stop it.
				this.StartSingleInstanceCoroutine(RefreshClock(), ref m_refreshClockCoroutine);
			}
			break;
		case State.InGame:

			var stakeType = m_currentStakeHolderType;
			// Angle bands: 60–180 is Agriculture, 180–300 is Urban, and anything else (0–60,
			// 300–360) is Natural. For example, z = 200 gives Urban; exactly 180 passes the first
			// test, so it is Agriculture.
			if( m_pieChart.transform.localRotation.eulerAngles.z >= 60 && 
			   	m_pieChart.transform.localRotation.eulerAngles.z <= 180 )
			{
				stakeType = LandUseBMPCard.StakeHolderType.Agriculture;
			}
			else if( m_pieChart.transform.localRotation.eulerAngles.z >= 180 && 
			   	m_pieChart.transform.localRotation.eulerAngles.z <= 300 )
			{
				stakeType = LandUseBMPCard.StakeHolderType.Urban;
			}
			else
			{
				stakeType = LandUseBMPCard.StakeHolderType.Natural;
			}

			if( m_currentStakeHolderType != stakeType )
			{
				m_currentStakeHolderType = stakeType;
			}

			 
			if( m_activeCards.Count <= 0 )
			{
				m_state = State.PostGame;
				HOTween.To(m_bmpCenterPanel, 0.5f, new TweenParms().Prop ("alpha", 0f));
				m_postGameInfoWindow.zDepth = -200;
				m_postGameInfoWindow.ShowWindow( false );

				m_FinalGameTimeLabel.text = m_GameDurationLabel.text;
				// Average needs at least one sample, which means at least one clock tick since the
				// game started.
				m_FinalGameSpeedLabel.text = string.Format("{0:0.0}x", m_avgSpeed.Average() );


				var userData = StorageManager.Instance.GetUserData();

				// The stored best time is held in whole seconds.
				TimeSpan bestTime = new TimeSpan( 0, 0, (int)userData.m_landUseData.m_bestTime );

				// A stored value of zero or less means no best time yet; otherwise only a shorter
				// run replaces it.
				if ( userData.m_landUseData.m_bestTime <= 0 || m_finalGameDuration.TotalSeconds < bestTime.TotalSeconds )
				{
					bestTime = m_finalGameDuration;
				}

				float bestSpeed = userData.m_landUseData.m_bestSpeed;
				if ( bestSpeed <= 0 || m_avgSpeed.Average() > bestSpeed )
				{
					bestSpeed = m_avgSpeed.Average();
				}

				m_BestTimeLabel.text = string.Format( "Your best time is {0:0}:{1:00}", bestTime.Minutes, bestTime.Seconds );
				m_BestSpeedLabel.text = string.Format( "Your highest average speed is {0:0.0}x", bestSpeed );

				userData.m_landUseData.m_bestSpeed = bestSpeed;
				// Written into the user data object only; nothing here saves it.
				userData.m_landUseData.m_bestTime = bestTime.TotalSeconds;

			}
			else
			{
				// Units per second for the chosen speed: 62.8 × SpeedModifier. At Speed2x (1.5)
				// that is 94.2 units per second, so a crossing takes about 13.3 s.
				var modifier = ((m_endScrollPosition - m_startScrollPosition)  / m_scrollDuration ) * m_currentScrollSpeed.SpeedModifier();

				LandUseBMPCard newSelectedCard = null;
				for( var i = 0; i < m_activeCards.Count ; i++ )
				{
					LandUseBMPCard card = m_activeCards[i];

					Vector3 pos = card.transform.localPosition + new Vector3( modifier * Time.deltaTime, 0, 0 );
					if( pos.x > m_endScrollPosition )
					{
						PositionInScrollQueue( card );
					}
					else
					{
						card.transform.localPosition = pos;
					}


					// A card in the window whose type matches becomes the match; if several match,
					// the last one in the list wins. A wrong-type card is remembered instead, and
					// it can still become a match if the chart angle changes while it is in the
					// window.
					if( pos.x >= m_startSelectedPosition && pos.x <= m_endSelectedPosition )
					{
						if( m_currentStakeHolderType == card.m_stakeholderType )
						{
							newSelectedCard = card;
							m_selectedCard = null;
						}
						else
						{
							m_selectedCard = card;
						}

					}
					else if( (m_selectedCard != null) && (card == m_selectedCard ) )
					{
						IncorrectCard();
						m_selectedCard = null;
					}

				}

				if( newSelectedCard != null )
				{
					// Called after the loop because CorrectCard removes the card from
					// m_activeCards, which would shift the indices during iteration.
					CorrectCard( newSelectedCard );
				}
			}
			break;
		case State.PostGame:

			this.StopSingleInstanceCoroutine(ref m_refreshClockCoroutine);

			break;
		}
	}

	void CorrectCard( LandUseBMPCard card )
	{


		// Ignores a card already removed, so a card is matched only once.
		if( !m_activeCards.Contains(card) )
		{
			return;
		}

		// Over about 3 s in total, the card moves 300 units down in 0.5 s, then halves its x and y
		// scale after a further 0.5 s delay, then fades out over 1 s after a 1 s delay.
		// CardApplyFinished then receives the card as its parameter.
		var newPosition = card.transform.localPosition + new Vector3( 0, -300f, 0 );
		var newScale = new Vector3( card.transform.localScale.x * 0.5f, card.transform.localScale.y * 0.5f, 1 );

		var tweenSequence = new Sequence();
		
		HOTween.Kill( card );
		tweenSequence.Append(
			HOTween.To( card.transform, 0.5f, new TweenParms().Prop ("localPosition", newPosition ) )
			);
		
		tweenSequence.Append( HOTween.To( card.transform, 0.5f,
		                                 new TweenParms().Prop ("localScale",
		                                                        newScale ).Delay( 0.5f ) ) );

		tweenSequence.Append(
			HOTween.To( card.gameObject.GetComponent<UISprite>(), 1f ,
			           new TweenParms().Prop ("alpha", 0f).Delay(1).OnComplete( CardApplyFinished, card )
			           ));
		
		tweenSequence.Play();
		
		// Removed immediately, while its tween runs, so the card stops scrolling and cannot match
		// again.
		m_activeCards.Remove( card );

		AudioManager.Instance.Play( m_correctAudioClip );
	}

	void IncorrectCard()
	{
		AudioManager.Instance.Play( m_incorrectAudioClip );
	}

	public void SlowerScrolling()
	{
		// Previous and Next clamp at the ends, so 0.5x and 4x stay where they are.
		m_currentScrollSpeed = m_currentScrollSpeed.Previous();
		RefershSpeedButton();
	}

	public void FasterScrolling()
	{
		m_currentScrollSpeed = m_currentScrollSpeed.Next();
		RefershSpeedButton();
	}

	public void RefershSpeedButton()
	{
		m_ScrollSpeedLabel.text = m_currentScrollSpeed.Text();
	}

	/// <summary>
	/// Returns the active card nearest, in world x and y with z ignored, to a point one card
	/// spacing left of the scroll panel's clip centre. Squared distance is enough to compare. The
	/// result is null when there are no active cards.
	/// </summary>
	LandUseBMPCard GetCenterCard( float threshold )
	{

		var clipRegion = m_scrollView.panel.finalClipRegion;
		Transform t = m_scrollView.panel.cachedTransform;
		
		var location = t.localPosition;
		location.x += (clipRegion.x - m_cardSpacing) ;
		location.y += clipRegion.y ;
		location = t.parent.TransformPoint( location );
		
		var locationVector = location;

		float closestDist = float.MaxValue;
		
		LandUseBMPCard closestCard = null;
		foreach( var card in m_activeCards )
		{
			var relativeDist = card.transform.position - locationVector;
			relativeDist.z = 0;
			
			var dist = relativeDist.sqrMagnitude;
			
			if( dist < closestDist )
			{
				closestDist = dist;
				closestCard = card;
			}
		}
		
		return closestCard;
	}

	void CardApplyFinished( TweenEvent e)
	{
		// If a restart has already returned the game to PreGame, a late fade completion leaves the
		// card active.
		if( m_state == State.PreGame )
		{
			return;
		}

		// The parameter array holds the card passed to OnComplete in CorrectCard.
		var parms = (object[])e.parms;
		LandUseBMPCard card = (LandUseBMPCard)parms[0];
		NGUITools.SetActive( card.gameObject, false );
	}

	void ContinueButtonPressed()
	{
		// The page is marked completed before the questionnaire moves forward.
		LandUseRoot.Instance.m_questionnaire.PageCompleted( this );
		LandUseRoot.Instance.m_questionnaire.ForwardButtonPressed(  this.gameObject );
	}

	void PositionInScrollQueue( LandUseBMPCard card )
	{
		// These are the two edge cases where its not left justified to left most card.
		if( m_activeCards.Count == 1 )
		{
			card.transform.localPosition = new Vector3( m_startScrollPosition,
			                                           card.transform.localPosition.y, 
			                                           card.transform.localPosition.z );
		}
		else
		{
			// The leftmost x among the other active cards, excluding this one.
			float left = m_activeCards.Where( (LandUseBMPCard c) => c != card ).Min( ( LandUseBMPCard c ) => c.transform.localPosition.x );
		
			// We are too far to the right.
			if( left <= m_startScrollPosition )
			{
				// With spacing 500 and the leftmost other card at -620, this card goes to -1120.
				// If the leftmost other card is at -100, which is right of -620, this card goes to
				// -620 instead.
				left -= m_cardSpacing;
			}
			else // this card is the left most one!
			{
				left = m_startScrollPosition;
			}
			
			card.transform.localPosition = new Vector3(  left,
			                                           card.transform.localPosition.y, 
			                                           card.transform.localPosition.z );
		}

	}

	/// <summary>
	/// Each run waits 1 s and then measures wall-clock time since the start. It then restarts
	/// itself through the single-instance helper, so it repeats every second until stopped.
	/// </summary>
	IEnumerator RefreshClock()
	{
		yield return new WaitForSeconds( 1f );
		
		m_finalGameDuration = DateTime.Now.Subtract( m_gameStartTime );
		
		m_GameDurationLabel.text =  string.Format( "Time: {0:0}:{1:00}",
		                                          m_finalGameDuration.Minutes,
		                                          m_finalGameDuration.Seconds );

		m_avgSpeed.Add( m_currentScrollSpeed.SpeedRecord() );

		this.StartSingleInstanceCoroutine(RefreshClock(), ref m_refreshClockCoroutine);
	}

	public void RestartGame()
	{
		m_postGameInfoWindow.HideWindow();
		
		StartCoroutine( RestartGameCoroutine() );
	}

	IEnumerator RestartGameCoroutine()
	{
		// PreGame is set first, so fade callbacks still in flight leave their cards alone.
		m_state = State.PreGame;
		m_preGameInfoWindow.ShowWindow( true );

		m_activeCards.Clear();
		foreach( var card in m_allCards )
		{
			// Tweens on the card, its transform and its sprite are killed: these are all the
			// targets CorrectCard animates.
			HOTween.Kill( card );
			HOTween.Kill( card.transform );
			HOTween.Kill( card.gameObject.GetComponent<UISprite>() );
		}

		// Cards are reset two frames after the kills.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		foreach( var card in m_allCards )
		{
			NGUITools.SetActive( card.gameObject, true );

			// Every card gets x = 15 before requeueing, so the leftmost other card is at 15, right
			// of -620. The first card therefore lands at -620, the next at -1120, then -1620, and
			// so on at 500 spacing.
			card.transform.localPosition = new Vector3( m_endSelectedPosition, m_startingYPosition, card.transform.localPosition.z );
			card.transform.localScale = Vector3.one;

			var sprite = card.gameObject.GetComponent<UISprite>();
			sprite.alpha = 1;

			m_activeCards.Add( card );
		}

		m_activeCards.Shuffle();
		foreach( var card in m_activeCards )
		{
			PositionInScrollQueue(card);
		}

		m_currentScrollSpeed = Speed.Speed1x;
		RefershSpeedButton();

		m_avgSpeed.Clear();

		// The clock stays stopped until Update sees the pre-game window close and starts it again.
		this.StopSingleInstanceCoroutine(ref m_refreshClockCoroutine);
		m_GameDurationLabel.text = "Time: 0:00";

		// Fades the centre panel back in after the fade-out at game end.
		HOTween.To( m_bmpCenterPanel, 0.5f, new TweenParms().Prop("alpha",1.0f ));
	}
	
}

/// <summary>
/// SpeedModifier is the actual movement factor, while SpeedRecord is the value logged for averages:
/// for 2x, 3x and 4x these are 1.5, 2.5, 3 versus 2, 3, 4. Any value not listed gives an empty
/// label and a factor of 1.
/// </summary>
public static class LandUseQuestionnaireBMPGamePageExtension
{
	public static string Text( this LandUseQuestionnaireBMPGamePage.Speed speed )
	{
		switch( speed )
		{
			case LandUseQuestionnaireBMPGamePage.Speed.Speed05x:
				return "Speed: 0.5x";
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed1x:
				return "Speed: 1x";
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed2x:
				return "Speed: 2x";
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed3x:
				return "Speed: 3x";
			
			case LandUseQuestionnaireBMPGamePage.Speed.Speed4x:
				return "Speed: 4x";
		}
		return string.Empty;
	}

	public static float SpeedModifier( this LandUseQuestionnaireBMPGamePage.Speed speed )
	{
		switch( speed )
		{
			case LandUseQuestionnaireBMPGamePage.Speed.Speed05x:
				return 0.5f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed1x:
				return 1f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed2x:
				return 1.5f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed3x:
				return 2.5f;
			
			case LandUseQuestionnaireBMPGamePage.Speed.Speed4x:
				return 3f;
		}
		return 1f;
	}
	
	public static float SpeedRecord( this LandUseQuestionnaireBMPGamePage.Speed speed )
	{
		switch( speed )
		{
			case LandUseQuestionnaireBMPGamePage.Speed.Speed05x:
				return 0.5f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed1x:
				return 1f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed2x:
				return 2f;
				
			case LandUseQuestionnaireBMPGamePage.Speed.Speed3x:
				return 3f;
			
			case LandUseQuestionnaireBMPGamePage.Speed.Speed4x:
				return 4f;
		}
		return 1f;
	}

	
	/// <summary>
	/// Steps to the next enum value in Enum.GetValues order, clamped at the last, so Speed4x.Next()
	/// stays Speed4x. The enum check is made at run time, since the constraint only requires a
	/// struct.
	/// </summary>
	public static T Next<T>(this T src) where T : struct {
		if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof(T).FullName));
		
		T[] Arr = (T[])Enum.GetValues(src.GetType());
		int j = Array.IndexOf<T>(Arr, src) + 1;
		return (Arr.Length==j) ? Arr[Arr.Length - 1] : Arr[j];            
	}
	
	/// <summary>
	/// Steps to the previous value, clamped at the first, so Speed05x.Previous() stays Speed05x.
	/// </summary>
	public static T Previous<T>(this T src) where T : struct {
		if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof(T).FullName));
		
		T[] Arr = (T[])Enum.GetValues(src.GetType());
		int j = Array.IndexOf<T>(Arr, src) - 1;
		return (j<0) ? Arr[0] : Arr[j];                
	}
}
