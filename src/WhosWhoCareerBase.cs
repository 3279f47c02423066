/*
 * Base class for the career screens, which override StartCareerScreen and share a limit of three
 * recommendations.
 */
using UnityEngine;

public class WhosWhoCareerBase : Base
{
    protected const int kMaxCareerChoices = 3;

    public virtual void StartCareerScreen()
    {
    }
}
