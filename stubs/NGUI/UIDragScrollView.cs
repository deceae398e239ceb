// Stand-in for NGUI's UIDragScrollView: lets drags on a widget scroll its scroll view (no dragging here).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
