/*
 * Data for a multiple-choice question: one label string per button, read by button index.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WhereInTheWorldQuestionMultipleChoice : WhereInTheWorldQuestion
{
	public string[] m_choiceString;
	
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
