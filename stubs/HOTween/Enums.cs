// Stand-in for HOTween's EaseType and UpdateType enums (the names the game uses).
namespace Holoville.HOTween
{
	public enum EaseType
	{
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseOutQuad,
		EaseInOutQuad,
		EaseOutCubic,
		EaseInOutCubic,
		EaseOutBack,
		EaseOutElastic,
		EaseInOutFlash
	}

	public enum UpdateType
	{
		Update,
		LateUpdate,
		TimeScaleIndependentUpdate
	}
}
