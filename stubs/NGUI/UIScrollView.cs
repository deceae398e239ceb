// Stand-in for NGUI's UIPanel and UIScrollView: the panel a scroll view moves, and resetting it to its start.
using UnityEngine;

public class UIPanel : UIRect
{
}

public class UIScrollView : MonoBehaviour
{
	bool mHasStart;
	Vector3 mStartPosition;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	protected virtual void Awake()
	{
		KeepStart();
	}

	// Moves the content back to where it started (nothing here drags it, but the game may move it).
	public void ResetPosition()
	{
		KeepStart();
		transform.localPosition = mStartPosition;
	}

	void KeepStart()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStartPosition = transform.localPosition;
	}
}
