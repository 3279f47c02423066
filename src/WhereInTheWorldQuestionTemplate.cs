/*
 * Base for question templates. ShowQuestion starts a looping clip for the question, and
 * HideQuestion stops it and sets m_isHiding. Subclasses pass HideFinished as the tween callback
 * that deactivates the object.
 */
using UnityEngine;
using Holoville.HOTween;

public abstract class WhereInTheWorldQuestionTemplate : Base
{
	public abstract bool IsCorrect
	{
		get;
	}
	
	public bool ShowResultsBanner
	{
		get { return m_showResultsBanner; }
	}
	public bool m_showResultsBanner = true;
	
	//
	// loop sound helpers
	//
	AudioSource m_loopingAudioSource;
	
	bool m_isHiding;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		if (m_loopingAudioSource != null)
		{
			Destroy(m_loopingAudioSource.gameObject);
			m_loopingAudioSource = null;
		}
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public virtual void ShowQuestion(WhereInTheWorldQuestion question)
	{
		m_isHiding = false;
		
		// Only one loop plays at a time. A second ShowQuestion without a hide in between keeps the
		// first loop.
		if (question.m_audioClip != null && m_loopingAudioSource == null)
		{
			m_loopingAudioSource = AudioManager.Instance.Play(question.m_audioClip, null, true, 1f, 1f);
		}
	}
	
	public virtual void HideQuestion()
	{
		m_isHiding = true;
		
		if (m_loopingAudioSource != null)
		{
			Destroy(m_loopingAudioSource.gameObject);
			m_loopingAudioSource = null;
		}
	}
	
	public virtual void ShowOurAnswerOnly()
	{
	}
	
	protected void HideFinished(TweenEvent e)
	{
		// ShowQuestion clears this flag, so a hide tween that completes after a new question is
		// shown leaves the object active.
		if (m_isHiding)
		{
			m_isHiding = false;
			NGUITools.SetActive(gameObject, false);
		}
	}
}
