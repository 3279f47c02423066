// Stand-in for HOTween's easing equations: maps linear progress 0..1 to eased progress.
using System;

namespace Holoville.HOTween.Core.Easing
{
	public static class EaseCurve
	{
		public static float Evaluate(EaseType ease, float t)
		{
			const float pi = (float)Math.PI;
			float u = 1f - t;
			switch (ease)
			{
				case EaseType.EaseInSine:
					return 1f - (float)Math.Cos(t * pi / 2f);
				case EaseType.EaseOutSine:
					return (float)Math.Sin(t * pi / 2f);
				case EaseType.EaseInOutSine:
				case EaseType.EaseInOutFlash:
					// The flash ease is played as a plain smooth in-out.
					return (1f - (float)Math.Cos(t * pi)) / 2f;
				case EaseType.EaseOutQuad:
					return 1f - u * u;
				case EaseType.EaseInOutQuad:
					return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
				case EaseType.EaseOutCubic:
					return 1f - u * u * u;
				case EaseType.EaseInOutCubic:
					return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
				case EaseType.EaseOutBack:
					// Overshoots the end a little before settling.
					return 1f + 2.70158f * -u * u * u + 1.70158f * u * u;
				case EaseType.EaseOutElastic:
					return t <= 0f ? 0f : 1f + (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10f - 0.75f) * 2f * pi / 3f));
			}
			return t;
		}
	}
}
