/*
 * Abstract base for video players: subclasses supply playback, seeking and timing, while the base
 * tracks a State and calls one registered callback whenever CurrentState is set to a different
 * value.
 */
using UnityEngine;

public abstract class VideoPlayer : Base{

	public enum State {
		Stopped,
		Loading,
		Playing,
		Paused,
	}


	// ________ Public Interface ________
	public abstract bool PlayVideoFromURL (string url);
	public abstract void PauseOrResume();
	public abstract void StopPlayback();

	public bool	IsPlaying	{ get { return CurrentState == State.Playing; } }
	public bool	IsPaused	{ get { return CurrentState == State.Paused; } }
	
	public delegate void StateChangedDelegate();

	// ________ Protected Members ________
	protected State	m_state;

	private StateChangedDelegate m_stateChangedDelegate;
	
	public override void Awake() {
		base.Awake();
	}
	public override void Start() {
		base.Start();
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
	}
	
	public State CurrentState {
		get { return m_state; }
		set {
			// Setting the same state again does nothing, so the callback fires only on a real
			// change.
			if(m_state != value ) {
				m_state = value;
				if( m_stateChangedDelegate != null ) {
					m_stateChangedDelegate();
				}
			}
		}
	}
	
	public void SetStateChangedDelegate( StateChangedDelegate value ) {
		// This replaces any earlier callback, because only one listener is kept; passing null
		// removes it.
		m_stateChangedDelegate = value;
	}

	public abstract void Seek(float value);
	public abstract bool	IsFinished				{ get; }
	public abstract float	VideoDuration			{ get; }
	public abstract float	VideoTime				{ get; }
}
