// Stand-in for HOTween's TweenEvent: what a callback with parameters receives.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public readonly ABSTween tween;
		public readonly object[] parms;

		internal TweenEvent(ABSTween tween, object[] parms)
		{
			this.tween = tween;
			this.parms = parms;
		}
	}
}
