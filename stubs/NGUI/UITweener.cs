// Stand-in for NGUI's UITweener: a component that moves a factor between 0 and 1 over its duration each frame and samples it.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	float mFactor;
	float mDirection = 1f;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= (float)Math.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)Math.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = mDirection > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
		}
		else Sample(mFactor, false);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	// Back to the start of the current direction (0 forward, 1 in reverse), applied at once.
	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(factor < 0f ? 0f : (factor > 1f ? 1f : factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
