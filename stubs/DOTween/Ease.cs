// Stand-in for DOTween's Ease enum and its easing equations (DG.Tweening).
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		Unset, Linear,
		InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce,
		Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
	}

	internal static class Easing
	{
		// Eases from InSine to InOutBounce come in families of three (In, Out, InOut); others are linear.
		public static float Evaluate(Ease ease, float t)
		{
			// Flash, InFlash, OutFlash, InOutFlash and custom eases fall back to linear here,
			// unlike DOTween, which gives the flash eases their own curves.
			if (ease < Ease.InSine || ease > Ease.InOutBounce) return t;
			int n = ease - Ease.InSine, family = n / 3, kind = n % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1f - In(family, 1f - t);
			return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
				case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				case 7: return t <= 0f ? 0f : t >= 1f ? 1f : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)));
				case 8: return 2.70158f * t * t * t - 1.70158f * t * t;
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t)
		{
			const float n1 = 7.5625f, d1 = 2.75f;
			if (t < 1f / d1) return n1 * t * t;
			if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
			if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
			t -= 2.625f / d1; return n1 * t * t + 0.984375f;
		}
	}
}
