/*
 * Keeps a name-to-state table plus a current, previous and global state, and drives them: each
 * tick updates the global state first, then the current one. States register themselves through
 * AddState and can be entered by name or by reference. ChangeState lets the current state refuse
 * the move, while ForceChangeState skips that check. Both record the previous state, then run Exit
 * on the old state before Enter on the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateMachine
{
    public State CurrentState
    {
        get
        {
            return m_currentState;
        }
    }

    public State GlobalState
    {
        get
        {
            return m_globalState;
        }
    }

    public State PreviousState
    {
        get
        {
            return m_previousState;
        }
    }

    public object Parent
    {
        get
        {
            return m_parent;
        }
    }

    public StateMachine(object parent)
    {
        m_parent = parent;
        m_currentState = null;
        m_previousState = null;
        m_globalState = null;
        m_states = new Dictionary<string, State>();
    }

    ~StateMachine()
    {
        m_parent = null;
        m_currentState = null;
        m_previousState = null;
        m_globalState = null;
        m_states = null;
    }

    public void AddState(string name, State state)
    {
        // Ignores a name already taken and a state already stored under another name;
        // ContainsValue scans every entry.
        if (!m_states.ContainsKey(name) && !m_states.ContainsValue(state))
        {
            m_states.Add(name, state);
        }
    }

    public void UpdateStateMachine()
    {
        if (m_globalState != null)
        {
            m_globalState.Update();
        }

        if (m_currentState != null)
        {
            m_currentState.Update();
        }
    }

    public void ChangeState(string name, object param1, object param2)
    {
        State state;
        // An unknown name does nothing, and the current state stays as it is.
        if (m_states.TryGetValue(name, out state))
        {
            ChangeState(state, param1, param2);
        }
        else
        {
        }
    }

    // peform changestate here.. 
    public void ChangeState(State state, object param1, object param2)
    {
        // Exit out on not being able to make this state change.
        if ( m_currentState != null && m_currentState.OkToChangeToState( state ) == false ) 
			return;
		
		
        // Re-entering the current state leaves the previous state as it was, yet SetCurrentState
        // still runs Exit and Enter on it. Passing null exits the current state and leaves none
        // active.
        if (state != m_currentState)
        {
            SetPreviousState(m_currentState);
        }
        SetCurrentState(state, param1, param2);
    }

    public void ForceChangeState( string name, object param1, object param2 )
    {
        State state;
        if (m_states.TryGetValue(name, out state))
        {
            ForceChangeState(state, param1, param2);
        }
        else
        {
        }
    }

    public void ForceChangeState(State state, object param1, object param2)
    {
        if (state != m_currentState)
        {
            SetPreviousState(m_currentState);
        }
        SetCurrentState(state, param1, param2);
    }

    /// <summary>
    /// Goes through ChangeState, so the current state can veto the revert; afterwards the state
    /// being left becomes the previous one.
    /// </summary>
    private void RevertToPreviousState(object param1, object param2)
    {
        ChangeState(m_previousState, param1, param2);
    }

    /// <summary>
    /// Exit on the old state runs before the field is replaced, so the old state still sees itself
    /// as current; Enter runs last with the caller's parameters.
    /// </summary>
    private void SetCurrentState(State state, object param1, object param2)
    {
        if (state != null)
        {
        }

        if (m_currentState != null)
        {
            m_currentState.Exit();
        }

        m_currentState = state;

        if (m_currentState != null)
        {
            m_currentState.Enter(param1, param2);
        }
    }

    /// <summary>
    /// The global state has no veto and no previous-state record. With UnityEngine in scope, Object
    /// here is UnityEngine.Object, so only Unity objects or null can be passed as parameters.
    /// </summary>
    public void SetGlobalState(State state, Object param1, Object param2)
    {
        if (state != null)
        {
        }

        if (m_globalState != null)
        {
            m_globalState.Exit();
        }

        m_globalState = state;

        if (m_globalState != null)
        {
            m_globalState.Enter(param1, param2);
        }
    }

    private void SetPreviousState(State state)
    {
        if (state != null)
        {
        }

        m_previousState = state;
    }

    private Dictionary<string, State> m_states;
    private State m_currentState;
    private State m_previousState;
    private State m_globalState;
    private object m_parent;
}
