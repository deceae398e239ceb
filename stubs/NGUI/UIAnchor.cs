// Stand-in for NGUI's UIAnchor: keeps its pixel offset from the screen side (layout itself is visual only).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 pixelOffset = Vector2.zero;
}
