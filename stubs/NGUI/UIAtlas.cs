// Stand-in for NGUI's UIAtlas: only passed around as a reference for UISprite.atlas.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
