using UnityEngine;
using System.Xml.Serialization;

// Where in the world questions ask the user to make a selection regarding the natural resource flows,
// social inequity, food production, energy use, education level,or environmental quality of 
// selected countries. Types of where in the world questions include "fill in the blank,"
// "matching," "multiple choice," and "open ended."

// base class for questions, specific content is defined in deriving classes
public class WhereInTheWorldQuestion : Base
{
	/// <summary>
	/// None is -1 so the default enum value 0 maps to FillBlank; values are positional, so
	/// reordering changes stored data.
	/// </summary>
	public enum QuestionType
	{
		None = -1,
		FillBlank,
		Matching,
		MultipleChoice,
		OpenEnded,
		LandUse,
	};
	public enum QuestionCategory
	{
		Geography,
		Agriculture,
		Lifestyle,
	};
	
	/// <summary>
	/// Num counts the real groups (5) and must stay last.
	/// </summary>
	public enum GroupType
	{
		None = -1,
		
		Group1,
		Group2,
		Group3,
		Group4,
		Group5,
	
		Num
	};
		
	public QuestionType m_questionType;
	public string m_questionString;
	public string m_questionStringPostfix;
	/// <summary>
	/// Indices into the choices for multiple choice, or the expected item index per slot for
	/// matching.
	/// </summary>
	public int[] m_correctAnswers;
	public string m_correctInfoText;
	public AudioClip m_audioClip;
	public QuestionCategory m_questionCategory;
	public int m_questionNumber;
	public bool m_requiresRotunda;
	public int[] m_hintLength;
	public bool m_hasHint;
	public GroupType m_groupType = GroupType.None;
	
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
	
	public QuestionType GetQuestionType
	{
		get { return m_questionType; }
	}
}
