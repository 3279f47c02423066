// Stand-in for HOTween's ABSTween: what tweens and sequences share (delay, completion callback, stepping).
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTween
	{
		internal TweenParms m_parms;
		internal bool m_killed;
		float m_delayLeft;
		bool m_started;

		internal ABSTween(TweenParms parms)
		{
			m_parms = parms;
			m_delayLeft = parms.m_delay;
		}

		// Moves the tween on by dt seconds; returns the time left over once it has finished, else -1.
		internal float Advance(float dt)
		{
			if (m_delayLeft > 0f)
			{
				m_delayLeft -= dt;
				if (m_delayLeft > 0f)
				{
					return -1f;
				}
				dt = -m_delayLeft;
			}
			if (!m_started)
			{
				m_started = true;
				Begin();
			}
			float left = Run(dt);
			if (left >= 0f)
			{
				if (m_parms.m_onComplete != null)
				{
					m_parms.m_onComplete();
				}
				if (m_parms.m_onCompleteWParms != null)
				{
					m_parms.m_onCompleteWParms(new TweenEvent(this, m_parms.m_onCompleteParms));
				}
			}
			return left;
		}

		internal virtual void Begin()
		{
		}

		internal abstract float Run(float dt);

		internal abstract bool HasTarget(object target);
	}
}
