// Stand-in for NGUI's UIButtonColor: remembers the target widget's starting colour and shows the disabled colour.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	Color mStartingColor;
	Color mDefaultColor;
	bool mInitDone;

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; }
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	public void ResetDefaultColor()
	{
		defaultColor = mStartingColor;
	}

	protected void SetState(bool isNormal)
	{
		Init();
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		// Sets the colour at once, where NGUI's UIButtonColor tweens it over the button's
		// duration.
		if (w != null) w.color = isNormal ? mDefaultColor : disabledColor;
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mStartingColor = w != null ? w.color : Color.white;
		mDefaultColor = mStartingColor;
	}
}
