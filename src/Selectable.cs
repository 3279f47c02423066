using UnityEngine;

public class Selectable : Base
{
    // the size of the plane that is used for line testing 
    public Vector2 m_selectionSize = new Vector3(100f, 100f);
    public Vector3 m_selectionOffset = Vector3.zero;

	// the local size of the selection bounds we look for the touch in to enable the minigame
	public Vector2 m_miniGameBoundsSize = new Vector3(0f, 0f);

    // at start, disable selectable object because it just takes up valuable per frame cycles
    public override void Awake()
    {
        base.Awake();
        // The object starts disabled, so it gets no Update calls until something enables it.
        this.enabled = false;
    }

}
