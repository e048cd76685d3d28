/*
 * Each curve turns end into the change end − start and adds start back, so value 0 gives start.
 * The in-out curves double value and use the first formula below 1, then shift value by −2 for the
 * second half.
 */
using UnityEngine;

/// <summary>
/// The standard easing equations. Each maps value, from 0 to 1, onto the way from start to end.
/// </summary>
public static class EasingCurves {

	public static float easeInOutQuint(float start, float end, float value) {
		value /= 0.5f;
		end -= start;
		if (value < 1) return end * 0.5f * value * value * value * value * value + start;
		// easeInOutQuint(0, 10, 0.5): value becomes 1 and takes this branch, then −1, so
		// 10·0.5·(−1 + 2) = 5.
		value -= 2;
		return end * 0.5f * (value * value * value * value * value + 2) + start;
	}

	public static float easeInOutQuart(float start, float end, float value) {
		value /= 0.5f;
		end -= start;
		if (value < 1) return end * 0.5f * value * value * value * value + start;
		value -= 2;
		return -end * 0.5f * (value * value * value * value - 2) + start;
	}

	public static float easeInOutCirc(float start, float end, float value) {
		value /= 0.5f;
		end -= start;
		if (value < 1) return -end * 0.5f * (Mathf.Sqrt(1 - value * value) - 1) + start;
		value -= 2;
		return end * 0.5f * (Mathf.Sqrt(1 - value * value) + 1) + start;
	}

	public static float easeInSine(float start, float end, float value) {
		end -= start;
		return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
	}

	public static float easeOutExpo(float start, float end, float value) {
		end -= start;
		// At value 1 this gives 1 − 1/1024 of the change, about 0.999, not exactly end.
		return end * (-Mathf.Pow(2, -10 * value) + 1) + start;
	}
}
