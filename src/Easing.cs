using System;

/// <summary>
/// Ease-in curves: maps a linear step in 0..1 to the eased value, one curve per EasingType.
/// </summary>
public static class Easing
{
	public static float EaseIn(double linearStep, EasingType type)
	{
		switch (type)
		{
			case EasingType.Step: return linearStep < 0.5 ? 0f : 1f;
			case EasingType.Linear: return (float)linearStep;
			case EasingType.Sine: return (float)(1 - Math.Cos(linearStep * Math.PI / 2));
			case EasingType.Quadratic: return (float)Math.Pow(linearStep, 2);
			case EasingType.Cubic: return (float)Math.Pow(linearStep, 3);
			case EasingType.Quartic: return (float)Math.Pow(linearStep, 4);
			default: return (float)Math.Pow(linearStep, 5);
		}
	}
}
