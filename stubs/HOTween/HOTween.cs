// Stand-in for HOTween's HOTween class: starts, kills and queries tweens; a hidden runner object drives them each frame.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		internal static List<ABSTween> s_tweens = new List<ABSTween>();
		static HOTweenRunner s_runner;

		// The runner is made on demand, so there is nothing to set up here.
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			Add(tweener);
			return tweener;
		}

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		public static int Kill(object target)
		{
			int count = 0;
			foreach (ABSTween tween in s_tweens)
			{
				if (!tween.m_killed && tween.HasTarget(target))
				{
					tween.m_killed = true;
					count++;
				}
			}
			s_tweens.RemoveAll(t => t.m_killed);
			return count;
		}

		public static bool IsTweening(object target)
		{
			return s_tweens.Exists(t => !t.m_killed && t.HasTarget(target));
		}

		internal static void Add(ABSTween tween)
		{
			// A missing runner (never made, or destroyed with every other object) leaves stale tweens behind.
			if ((object)s_runner == null || !s_runner)
			{
				s_tweens.Clear();
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<HOTweenRunner>();
			}
			if (!s_tweens.Contains(tween))
			{
				s_tweens.Add(tween);
			}
		}

		internal static void Step(bool late)
		{
			foreach (ABSTween tween in s_tweens.ToArray())
			{
				if (tween.m_killed || (tween.m_parms.m_updateType == UpdateType.LateUpdate) != late)
				{
					continue;
				}
				bool unscaled = tween.m_parms.m_updateType == UpdateType.TimeScaleIndependentUpdate;
				if (tween.Advance(unscaled ? Time.unscaledDeltaTime : Time.deltaTime) >= 0f)
				{
					tween.m_killed = true;
				}
			}
			s_tweens.RemoveAll(t => t.m_killed);
		}
	}
}
