// Stand-in for HOTween's Sequence: plays appended tweens, intervals and callbacks one after another.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTween
	{
		List<ABSTween> m_items = new List<ABSTween>();
		int m_index;

		public Sequence() : base(new TweenParms())
		{
		}

		public void Append(ABSTween tween)
		{
			// The sequence drives the tween from now on.
			HOTween.s_tweens.Remove(tween);
			m_items.Add(tween);
		}

		public void AppendInterval(float duration)
		{
			m_items.Add(new Tweener(null, duration, new TweenParms()));
		}

		public void AppendCallback(TweenDelegate.TweenCallback callback)
		{
			m_items.Add(new Tweener(null, 0f, new TweenParms().OnComplete(callback)));
		}

		public void Play()
		{
			HOTween.Add(this);
		}

		internal override float Run(float dt)
		{
			for (; m_index < m_items.Count; m_index++)
			{
				ABSTween item = m_items[m_index];
				float left = item.Advance(dt);
				if (left < 0f && !item.m_killed)
				{
					return -1f;
				}
				dt = left < 0f ? 0f : left;
			}
			return dt;
		}

		internal override bool HasTarget(object target)
		{
			return m_items.Exists(t => t.HasTarget(target));
		}
	}
}
