/// <summary>
/// Eases from start to end: the span times value squared or cubed, plus start.
/// </summary>
public static class EasingCurveCalc
{
	public static float easeInQuad(float start, float end, float value)
	{
		end -= start;
		return end * value * value + start;
	}

	public static float easeInCubic(float start, float end, float value)
	{
		end -= start;
		return end * value * value * value + start;
	}
}
