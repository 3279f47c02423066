/*
 * Sets the UILabel on the same GameObject to a template with every "[career]" replaced by the
 * given career name; does nothing when Awake found no UILabel.
 */
using UnityEngine;

public class WhosWhoVariableCareerLabel : MonoBehaviour {

    public string m_templateString;

    private UILabel m_label;

    void Awake()
    {
        m_label = gameObject.GetComponent<UILabel>();
    }

    public void UpdateWithCareerString( string careerName )
    {
        if ( m_label == null )
        {
            return;
        }

        m_label.text = m_templateString.Replace("[career]", careerName);
    }

}
