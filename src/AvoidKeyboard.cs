/*
 * NGUI component with keyboard constants and a helper that computes how far to move the UI up. The
 * helper targets the active UIInput with the lowest world y and raises it above a fixed bound.
 */
using UnityEngine;

public class AvoidKeyboard : Base
{
    private enum State
    {
        Normal,
        ScrollingUp,
        ScrolledUp,
        ScrollingDown
    }
	
	public const float KEYBOARD_HEIGHT = 352.0f;
	public const float ADDITIONAL_PADDING = 20.0f;
    
    public override void Awake()
    {
        base.Awake();
    }
    
    public override void Start()
    {
        base.Start();
    }    
    
    public void Update()
    {
    }
	
	private Vector3 CalculateMoveOffset()
	{
		// Get highest UIInput.
        UIInput highestInput = null;

        // Scans every UIInput each call and skips inactive ones. The smallest world y wins, and on
        // a tie the first one found is kept.
        UIInput[] inputScripts = (UIInput[])FindObjectsOfType(typeof(UIInput));
        foreach (UIInput inputScript in inputScripts)
        {
            if (!inputScript.gameObject.activeInHierarchy)
			{
				continue;
			}

            if (highestInput == null)
            {
                highestInput = inputScript;
            }
            else
            {
                if (inputScript.transform.position.y < highestInput.transform.position.y)
                {
                    highestInput = inputScript;
                }
            }
        }
		
		if (highestInput == null)
		{
			// With no active input, there is no movement.
			return Vector3.zero;
		}
		
		// Move UI to have UIInput higher then the keyboard.

		Bounds relativeWidgetBounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform, highestInput.transform);
		// The rect is built from the bounds' center and size, expressed relative to this
		// transform.
		Rect inputRect = new Rect(relativeWidgetBounds.center.x - relativeWidgetBounds.size.x/2.0f, 
		                          relativeWidgetBounds.center.y - relativeWidgetBounds.size.y/2.0f,
		                          relativeWidgetBounds.size.x,
		                          relativeWidgetBounds.size.y); 
		
		inputRect.x += 512.0f;
		inputRect.y += 384.0f;
		
		Vector3 moveOffset = new Vector3(0.0f, 0.0f, 0.0f);
		
		float verticalBound = 372.0f;
		// Only upward movement is produced. An input rect y of 300 gives an offset of 72, and a y
		// of 372 or more gives zero.
		float difference = verticalBound - inputRect.y;
		if (inputRect.y < verticalBound)
		{
			moveOffset.y = difference;
		}

		return moveOffset;
	}
    
    private void ScrollingUpFinished()
	{
    }
    
    private void ScrollingDownFinished()
	{
    }
}
