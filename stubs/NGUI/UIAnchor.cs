// Stand-in for NGUI's UIAnchor: only its type is used (looked up as a component).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
