// Stand-in for HOTween's TweenParms: collects what a tween moves and how (ease, delay, update type, completion callback).
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal List<string> m_names = new List<string>();
		internal List<object> m_values = new List<object>();
		internal EaseType m_ease = EaseType.EaseOutQuad;
		internal float m_delay;
		internal UpdateType m_updateType;
		internal TweenDelegate.TweenCallback m_onComplete;
		internal TweenDelegate.TweenCallbackWParms m_onCompleteWParms;
		internal object[] m_onCompleteParms;

		public TweenParms Prop(string propertyName, object endValue)
		{
			m_names.Add(propertyName);
			m_values.Add(endValue);
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			m_ease = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			m_delay = delay;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			m_updateType = updateType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			m_onComplete = callback;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
		{
			m_onCompleteWParms = callback;
			m_onCompleteParms = parms;
			return this;
		}
	}
}
