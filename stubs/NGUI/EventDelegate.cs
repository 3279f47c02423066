// Stand-in for NGUI's EventDelegate: a method found by name on a component, called with its parameter values.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public class Parameter
	{
		public object value;
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters = new Parameter[0];

	private MethodInfo m_method;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		if (target != null)
		{
			m_method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		if (m_method != null)
		{
			parameters = new Parameter[m_method.GetParameters().Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				parameters[i] = new Parameter();
			}
		}
	}

	public void Execute()
	{
		if (m_method == null || target == null)
		{
			return;
		}
		object[] args = new object[parameters.Length];
		for (int i = 0; i < args.Length; i++)
		{
			args[i] = parameters[i].value;
		}
		m_method.Invoke(target, args);
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && !list.Contains(ev))
		{
			list.Add(ev);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		// By index, as a callee may add to the list.
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Execute();
		}
	}
}
