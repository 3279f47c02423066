/*
 * Gives every derived component a cached transform and a shared static bug log. Awake stores the
 * transform and calls CaptureDefaultPose. CheckForBug builds the flag array on its first call.
 * Passing None reports a summary of the flags recorded so far, and any other value records and
 * logs that flag.
 */
using UnityEngine;

// base calss for all classes - helps for BUG DETECTION
public partial class Base : MonoBehaviour
{
    /// <summary>
    /// Hides the inherited property and is filled in Awake, so it stays null until base.Awake has
    /// run.
    /// </summary>
    public new Transform transform;

    // magic number
    public const int kUINumberValueUniverse = -667;

    private static bool[] m_bugFlags = null;

    /// <summary>
    /// Returns null until CheckForBug has been called at least once.
    /// </summary>
    public static bool[] BugFlags
    {
        get { return m_bugFlags; }
    }

    public virtual void Awake()
    {
        transform = base.transform;
        CaptureDefaultPose();
    }

    public virtual void OnDestroy()
    {
    }

    // bug check function from BuggedFlags enum
    public static void CheckForBug(GameController.BugFlags bugFlag)
    {
        if (m_bugFlags == null)
        {
            m_bugFlags = new bool[(int)GameController.BugFlags.Num];

            for (int i = 0; i < (int)GameController.BugFlags.Num; i++)
            {
                m_bugFlags[i] = false;
            }
        }

        // None records nothing and reports instead; each set flag's name is appended with a
        // trailing "!", in enum order.
        if (bugFlag == GameController.BugFlags.None)
        {
            int numBugs = 0;
            string bugID = "";

            for (int i = 0; i < (int)GameController.BugFlags.Num; i++)
            {
                if (m_bugFlags[i] == true)
                {
                    GameController.BugFlags e = (GameController.BugFlags)i;
                    bugID += e.ToString() + "!";
                    numBugs ++;
                }
            }

            if (numBugs > 0)
            {
                Debug.LogError("BUGS FOUND!!!!: (" + numBugs + ") - '" + bugID + "'");
            }
            else
            {
                Debug.Log("No bugs found...yet!");
            }
        }
        else
        {
            // Setting an already recorded flag leaves it true but logs it again.
            m_bugFlags[(int)bugFlag] = true;
            Debug.LogError("BUG FOUND: " + bugFlag.ToString());
        }
    }
}
