// Stand-in for UnityEngine.AnimationCurve, Keyframe, Gradient and its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		public void RemoveKey(int index) { m_Keys.RemoveAt(index); }

		// Hermite interpolation between keys with their tangents; clamped outside the first and last key.
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		/// <summary>
		/// Both getters hand out the stored array itself, so writing into one of its elements
		/// changes this gradient; Unity's getters return a fresh copy each time, and only the
		/// setters change its keys.
		/// </summary>
		public GradientColorKey[] colorKeys { get { return m_ColorKeys; } set { m_ColorKeys = Sorted(value, k => k.time); } }
		public GradientAlphaKey[] alphaKeys { get { return m_AlphaKeys; } set { m_AlphaKeys = Sorted(value, k => k.time); } }

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			T[] copy = (T[])(keys ?? new T[0]).Clone();
			Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
			return copy;
		}

		// Linear blend between keys.
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (m_ColorKeys.Length > 0)
			{
				int i = 0;
				while (i < m_ColorKeys.Length && m_ColorKeys[i].time < time) i++;
				if (i == 0) c = m_ColorKeys[0].color;
				else if (i == m_ColorKeys.Length) c = m_ColorKeys[i - 1].color;
				else
				{
					GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
					c = Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
				}
			}
			float alpha = 1f;
			if (m_AlphaKeys.Length > 0)
			{
				int i = 0;
				while (i < m_AlphaKeys.Length && m_AlphaKeys[i].time < time) i++;
				if (i == 0) alpha = m_AlphaKeys[0].alpha;
				else if (i == m_AlphaKeys.Length) alpha = m_AlphaKeys[i - 1].alpha;
				else
				{
					GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
					alpha = Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
