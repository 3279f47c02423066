// Stand-in for NGUI's UIButtonColor: tracks the button state from the press and hover messages.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public State state = State.Normal;

	protected virtual void OnPress(bool isPressed)
	{
		if (state != State.Disabled)
		{
			state = isPressed ? State.Pressed : State.Normal;
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (state != State.Disabled)
		{
			state = isOver ? State.Hover : State.Normal;
		}
	}
}
