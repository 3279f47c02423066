// Stand-in for NGUI's UIRoot: holds the height range the UI is scaled for; scales nothing.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}
