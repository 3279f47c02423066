/*
 * Abstract base for named states that register themselves with a StateMachine when constructed; a
 * name already registered is not added again. Subclasses supply Enter, Exit, Update and a veto on
 * leaving.
 */
using UnityEngine;

// Abstract State Interface ...
public abstract class State
{
	public State(string name, StateMachine stateMachine) 
	{ 
		m_name = name;
		m_stateMachine = stateMachine;
		m_stateMachine.AddState( m_name, this ); 
	}
	
	~State() 
	{ 
		m_name = null;
		m_stateMachine = null;
	}
	
	public string Name { get { return m_name; } }
	
	public abstract void Enter( object param1, object param2);
	
	public abstract void Exit();
	
	public abstract void Update();

    public abstract bool OkToChangeToState(State newState);
	
	protected StateMachine m_stateMachine;
	
	protected string m_name;
}
