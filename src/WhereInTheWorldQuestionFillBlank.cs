using UnityEngine;
using System;
using System.Xml.Serialization;

public class WhereInTheWorldQuestionFillBlank : WhereInTheWorldQuestion
{
	[Serializable]
	public class Answer
	{
		//
		// all valid answers must be one of these strings
		//
		public string[] m_validAnswers;
	}
	
	/// <summary>
	/// Blank i is built from m_labelString[i], m_answerWidth[i] and m_answer[i]; an answer is valid
	/// only if it is one of m_validAnswers.
	/// </summary>
	public string[] m_labelString;
	public string[] m_postLabelString;
	public float[] m_answerWidth;
	public Answer[] m_answer;
	
	// max characters per line
	public int m_characterLimit;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}
}
