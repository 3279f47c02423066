/*
 * Button message component that also carries which questionnaire answer its button stands for.
 */
using UnityEngine;

public class WhosWhoAnswerButtonMessage : UIButtonMessage
{
    public WhosWhoQuestionnaireWindow.AnswerType m_answer;
}
