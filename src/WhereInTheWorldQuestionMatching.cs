/*
 * Data for a matching question: left labels and right sprite names, both read by position in
 * parallel with the template's slots and items.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WhereInTheWorldQuestionMatching : WhereInTheWorldQuestion
{
	public string[] m_leftLabelString;
	
	// strings to sprite names (right side)
	public string[] m_rightSpriteNames;
	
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
