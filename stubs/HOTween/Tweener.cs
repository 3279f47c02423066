// Stand-in for HOTween's Tweener: moves named fields or properties of one target from their values at start to the given ones.
using System;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core.Easing;

namespace Holoville.HOTween
{
	public class Tweener : ABSTween
	{
		object m_target;
		float m_duration;
		float m_elapsed;
		MemberInfo[] m_members;
		object[] m_from;

		internal Tweener(object target, float duration, TweenParms parms) : base(parms)
		{
			m_target = target;
			m_duration = duration;
		}

		bool Gone
		{
			get { return m_target is UnityEngine.Object && !(UnityEngine.Object)m_target; }
		}

		internal override bool HasTarget(object target)
		{
			return target != null && ReferenceEquals(m_target, target);
		}

		internal override void Begin()
		{
			// A destroyed target is not read; Run stops the tween.
			int count = Gone ? 0 : m_parms.m_names.Count;
			m_members = new MemberInfo[count];
			m_from = new object[count];
			for (int i = 0; i < count; i++)
			{
				m_members[i] = Find(m_target.GetType(), m_parms.m_names[i]);
				if (m_members[i] == null)
				{
					Debug.LogWarning("HOTween: " + m_target.GetType().Name + " has no member " + m_parms.m_names[i]);
					continue;
				}
				m_from[i] = Get(m_members[i]);
				if (m_from[i] is float)
				{
					m_parms.m_values[i] = Convert.ToSingle(m_parms.m_values[i]);
				}
			}
		}

		internal override float Run(float dt)
		{
			if (Gone)
			{
				m_killed = true;
				return -1f;
			}
			m_elapsed += dt;
			bool done = m_elapsed >= m_duration;
			float t = done ? 1f : EaseCurve.Evaluate(m_parms.m_ease, m_elapsed / m_duration);
			for (int i = 0; i < m_members.Length; i++)
			{
				if (m_members[i] != null)
				{
					Set(m_members[i], done ? m_parms.m_values[i] : Lerp(m_from[i], m_parms.m_values[i], t));
				}
			}
			return done ? m_elapsed - m_duration : -1f;
		}

		static MemberInfo Find(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (; type != null; type = type.BaseType)
			{
				MemberInfo member = (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
				if (member != null)
				{
					return member;
				}
			}
			return null;
		}

		object Get(MemberInfo member)
		{
			PropertyInfo property = member as PropertyInfo;
			return property != null ? property.GetValue(m_target) : ((FieldInfo)member).GetValue(m_target);
		}

		void Set(MemberInfo member, object value)
		{
			PropertyInfo property = member as PropertyInfo;
			if (property != null)
			{
				property.SetValue(m_target, value);
			}
			else
			{
				((FieldInfo)member).SetValue(m_target, value);
			}
		}

		static object Lerp(object from, object to, float t)
		{
			if (to is float)
			{
				return (float)from + ((float)to - (float)from) * t;
			}
			if (to is Vector3)
			{
				return (Vector3)from + ((Vector3)to - (Vector3)from) * t;
			}
			if (to is Color)
			{
				return (Color)from + ((Color)to - (Color)from) * t;
			}
			if (to is Quaternion)
			{
				return Quaternion.Slerp((Quaternion)from, (Quaternion)to, t);
			}
			if (to is string)
			{
				// Characters of the new text replace the old one from the left.
				string a = (string)from ?? "";
				string b = (string)to;
				int n = (int)(b.Length * Mathf.Clamp01(t));
				return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
			}
			// Any other type, such as int or Vector2, keeps its start value until the end and then
			// jumps, while HOTween itself interpolates those types too.
			return from;
		}
	}
}
