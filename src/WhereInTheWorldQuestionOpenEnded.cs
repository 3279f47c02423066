/*
 * Data for an open-ended question: the minimum number of characters the answer must reach.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WhereInTheWorldQuestionOpenEnded : WhereInTheWorldQuestion
{
	public int m_requiredCharacters;
	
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
