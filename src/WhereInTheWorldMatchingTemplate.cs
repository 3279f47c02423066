/*
 * Runs a drag-and-drop matching question. Labels fill fixed target slots, sprites go on draggable
 * items, and everything fades and slides in after a two-second delay. ShowQuestion resets the
 * slots and items and raises m_answeringQuestion. While that flag is set, Update shows the submit
 * button only when every target slot holds an item. IsCorrect reads which item sits in each target
 * slot and compares it to the question's answer indices. HideQuestion fades everything out and
 * deactivates the object once the slide-down finishes.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WhereInTheWorldMatchingTemplate : WhereInTheWorldQuestionTemplate
{
	[Serializable]
	public class Choice
	{
		public UIPanel m_panel;
		public UILabel m_label;
		public WhereInTheWorldDropLocation m_dragDropLocation;
		[HideInInspector]
		public Vector3 m_defaultPosition;
	}
	public Choice[] m_fromChoices;
	/// <summary>
	/// Index i of m_toChoices is paired with m_leftLabelString[i] and m_correctAnswers[i], so those
	/// arrays need at least this many entries.
	/// </summary>
	public Choice[] m_toChoices;
	
	[Serializable]
	public class DragItems
	{
		public UIPanel m_panel;
	}
	/// <summary>
	/// The index j of each entry is the number IsCorrect compares against m_correctAnswers, and it
	/// also selects m_rightSpriteNames[j].
	/// </summary>
	public DragItems[] m_dragItems;
	
	public UIPanel m_itemsContainer;
	
	private bool m_answeringQuestion;
	private WhereInTheWorldQuestionMatching m_matchingQuestion;
	
	public override void Awake()
	{
		base.Awake();
		
		// save off the initial default locations
		foreach (Choice c in m_fromChoices)
		{
			// Captured once so each ShowQuestion can put the panels back where the scene placed
			// them, undoing movement from an earlier question.
			c.m_defaultPosition = c.m_panel.transform.localPosition;
		}
		foreach (Choice c in m_toChoices)
		{
			c.m_defaultPosition = c.m_panel.transform.localPosition;
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void ShowQuestion(WhereInTheWorldQuestion question)
	{
		base.ShowQuestion(question);
						
		// The cast throws InvalidCastException if any other question type is passed in.
		m_matchingQuestion = (WhereInTheWorldQuestionMatching)question;
		NGUITools.SetActive(gameObject, true);
		
		//
		// "from" choices
		//
		
		foreach (Choice c in m_fromChoices)
		{
			c.m_panel.transform.localPosition = c.m_defaultPosition;
			c.m_panel.alpha = 0f;
			c.m_dragDropLocation.CurrentItem = null;
			HOTween.To(c.m_panel, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		}
		
		//
		// "to" choices
		//
		
		for (int i = 0; i < m_toChoices.Length; ++i)
		{
			Choice c = m_toChoices[i];
			c.m_label.text = m_matchingQuestion.m_leftLabelString[i];
			c.m_panel.transform.localPosition = c.m_defaultPosition;
			c.m_panel.alpha = 0f;
			c.m_dragDropLocation.CurrentItem = null;
			HOTween.To(c.m_panel, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		}
		
		//
		// drag items
		//
		
		for (int i = 0; i < m_dragItems.Length; ++i)
		{
			DragItems credit = m_dragItems[i];
			NGUITools.SetActive(credit.m_panel.gameObject, true);
			credit.m_panel.alpha = 0f;
			
			WhereInTheWorldDragDropItem dragDropItem = credit.m_panel.gameObject.GetComponent<WhereInTheWorldDragDropItem>();
			// Sends the item back to its start location and re-enables its collider, so Update
			// counts it as undragged again.
			credit.m_panel.transform.localPosition = dragDropItem.m_startLocation.MoveToPosition;
			dragDropItem.CurrentLocation = dragDropItem.m_startLocation;
			dragDropItem.GetComponent<Collider>().enabled = true;
			
			dragDropItem.Sprite.spriteName = m_matchingQuestion.m_rightSpriteNames[i];
			
			HOTween.To(credit.m_panel, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		}
		
		//
		// items container
		//
		m_itemsContainer.alpha = 0f;
		HOTween.To(m_itemsContainer, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		
		//
		// main
		//
		
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.transform.localPosition = DefaultLocalPosition + new Vector3(0f, -50f, 0f);
		// Kill stops any hide slide still running on this transform before the new slide-in
		// starts. The panel starts 50 units below DefaultLocalPosition and rises back to it over 2
		// seconds, after a 2-second delay.
		HOTween.Kill(panel.transform);
		HOTween.To(panel.transform, 2f, new TweenParms().Prop("localPosition", DefaultLocalPosition).Delay(2f));
		
		m_answeringQuestion = true;
	}
	
	public override void HideQuestion()
	{
		base.HideQuestion();
		m_answeringQuestion = false;
		
		// fade everything out
		
		foreach (DragItems credit in m_dragItems)
		{
			NGUITools.SetActive(credit.m_panel.gameObject, false);
		}
		
		foreach (Choice c in m_fromChoices)
		{
			HOTween.To(c.m_panel, 1f, new TweenParms().Prop("alpha", 0f));
		}
		foreach (Choice c in m_toChoices)
		{
			HOTween.To(c.m_panel, 1f, new TweenParms().Prop("alpha", 0f));
		}
		foreach (DragItems i in m_dragItems)
		{
			HOTween.To(i.m_panel, 1f, new TweenParms().Prop("alpha", 0f));
		}
		
		HOTween.To(m_itemsContainer, 1f, new TweenParms().Prop("alpha", 0f));
		
		// hide whole thing
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		HOTween.Kill(panel.transform);
		// Slides 50 units down from wherever the panel currently is. HideFinished deactivates the
		// object only if no ShowQuestion has come in meanwhile.
		HOTween.To(panel.transform, 1f, new TweenParms().Prop("localPosition", panel.transform.localPosition + new Vector3(0f, -50f, 0f)).OnComplete(new TweenDelegate.TweenCallbackWParms(HideFinished)));
	}
	
	public void Update()
	{
		if (m_answeringQuestion)
		{
			bool allFilled = true;
			foreach (Choice c in m_toChoices)
			{
				if (c.m_dragDropLocation.CurrentItem == null)
				{
					allFilled = false;
					break;
				}
			}
			if (allFilled)
			{
				// make sure none of them have been dragged
				foreach (DragItems d in m_dragItems)
				{
					// If any item's collider is disabled, the submit button stays hidden even when
					// every slot is filled.
					if (d.m_panel.GetComponent<Collider>().enabled == false)
					{
						allFilled = false;
						break;
					}
				}
			}
			
			UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
			if (submitButton.gameObject.activeSelf != allFilled)
			{
				// SetActive is called only when the state actually changes, not on every frame.
				NGUITools.SetActive(submitButton.gameObject, allFilled);
			}
		}
	}
	
	public override void ShowOurAnswerOnly()
	{
		// Clearing the flag stops Update from toggling the submit button. Disabling the colliders
		// stops the items from receiving pointer input.
		m_answeringQuestion = false;
		
		foreach (DragItems d in m_dragItems)
		{
			d.m_panel.GetComponent<Collider>().enabled = false;
		}
	}
	
	public override bool IsCorrect
	{
		get
		{
			bool allCorrect = true;
			for (int i = 0; i < m_toChoices.Length; ++i)
			{
				// drag stays -1 for an empty slot. Example: with m_correctAnswers {2, 0}, slot 0
				// must hold m_dragItems[2] and slot 1 must hold m_dragItems[0]. An empty slot
				// gives -1 and fails unless the expected value is -1.
				int drag = -1;
				for (int j = 0; j < m_dragItems.Length; ++j)
				{
					if (m_toChoices[i].m_dragDropLocation.CurrentItem != null &&
						m_toChoices[i].m_dragDropLocation.CurrentItem.gameObject == m_dragItems[j].m_panel.gameObject)
					{
						drag = j;
						break;
					}
				}
				if (m_matchingQuestion.m_correctAnswers[i] != drag)
				{
					allCorrect = false;
					break;
				}
			}
			return allCorrect;
		}
	}
}
