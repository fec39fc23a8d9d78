using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// Clips played one after another, each followed by its gap in seconds. Stopping the
	/// sequence's ID (StopVoice/StopSound, by its category) stops it, and so does another voice
	/// cutting off the clip it plays.
	/// </summary>
	public class AudioSequence
	{
		public string id;
		public AudioCategory category;

		private readonly List<AudioSetup> m_items = new List<AudioSetup>();
		private readonly List<float> m_gaps = new List<float>();

		private int m_index = -1;
		private Audio m_current;
		private float m_nextTime;
		private bool m_waiting = false;
		private bool m_playing = false;

		public AudioSequence(string id, AudioCategory category)
		{
			this.id = id ?? string.Empty;
			this.category = category;
		}

		/// <summary>
		/// A null setup is skipped.
		/// </summary>
		public AudioSequence Add(AudioSetup setup, float gap = 0f)
		{
			if (setup != null)
			{
				m_items.Add(setup);
				m_gaps.Add(Mathf.Max(0f, gap));
			}
			return this;
		}

		public AudioSequence Play()
		{
			AudioEngine.instance.Play(this);
			return this;
		}

		public float GetLength()
		{
			return GetLength(true);
		}

		/// <summary>
		/// Sum of the clips' lengths, with or without the gaps after them.
		/// </summary>
		public float GetLength(bool includeGaps)
		{
			float length = 0f;
			for (int i = 0; i < m_items.Count; i++)
			{
				length += m_items[i].GetLength();
				if (includeGaps)
					length += m_gaps[i];
			}
			return length;
		}

		public bool IsPlaying()
		{
			return m_playing;
		}

		public void Stop()
		{
			AudioEngine.instance.Stop(this);
		}

		#region Engine side

		internal void Begin()
		{
			m_playing = true;
			m_index = -1;
			PlayNext();
		}

		internal void End()
		{
			m_playing = false;
			m_waiting = false;
			Audio current = m_current;
			m_current = null;
			if (current != null && !current.finished)
				current.Stop();
		}

		/// <summary>
		/// Called every frame by the engine; false once the sequence is over.
		/// </summary>
		internal bool Step()
		{
			if (!m_playing)
				return false;

			if (m_waiting && Time.time >= m_nextTime)
			{
				m_waiting = false;
				PlayNext();
			}
			return m_playing;
		}

		private void PlayNext()
		{
			m_index++;
			if (m_index >= m_items.Count)
			{
				m_playing = false;
				m_current = null;
				return;
			}

			m_current = AudioEngine.instance.Play(m_items[m_index], false);
			m_current.onEnd += OnItemEnd;
			if (m_current.finished)
				OnItemEnd(m_current);
		}

		private void OnItemEnd(Audio audio)
		{
			if (audio != m_current || !m_playing)
				return;

			if (audio.stopped)
			{
				// Cut off by a stop or by another voice: the rest is not played.
				End();
				return;
			}

			m_current = null;
			m_waiting = true;
			m_nextTime = Time.time + m_gaps[m_index];
		}

		#endregion
	}
}
