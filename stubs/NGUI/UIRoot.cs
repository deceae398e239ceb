// Stand-in for NGUI's UIRoot: the UI root whose fit-to-screen choice the game sets and reads.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool fitWidth = false;
	public bool fitHeight = true;
}
