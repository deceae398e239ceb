// Stand-in for NGUI's UIPlaySound: the trigger on which a UI sound would play (sound is visual/audio only here).
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom, OnEnable, OnDisable }

	public Trigger trigger = Trigger.OnClick;
}
