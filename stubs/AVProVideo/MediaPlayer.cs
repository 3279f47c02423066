// Stand-in for AVPro Video's MediaPlayer (with its Control and Info): there is no decoder.
// OpenVideoFromFile takes the path as given (relative to the current directory; a "file://" prefix is
// dropped). The player's next Update raises ReadyToPlay, or Error with LoadFailed when there is no such
// file. The video's length is the number of seconds written in a companion file "<path>.duration", else
// 10 s. Playing advances the time by the unscaled clock; at the end playback stops and FinishedPlaying
// is raised once.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public enum ErrorCode
	{
		None,
		LoadFailed,
	}

	public class MediaPlayerEvent
	{
		public enum EventType
		{
			ReadyToPlay,
			FinishedPlaying,
			Error,
		}

		readonly List<Action<MediaPlayer, EventType, ErrorCode>> m_listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

		public void AddListener(Action<MediaPlayer, EventType, ErrorCode> listener)
		{
			m_listeners.Add(listener);
		}

		internal void Invoke(MediaPlayer player, EventType eventType, ErrorCode errorCode)
		{
			foreach (Action<MediaPlayer, EventType, ErrorCode> listener in m_listeners.ToArray())
			{
				listener(player, eventType, errorCode);
			}
		}
	}

	public interface IMediaControl
	{
		void Play();
		void Pause();
		bool IsPaused();
		void Seek(float timeMs);
		float GetCurrentTimeMs();
	}

	public interface IMediaInfo
	{
		float GetDurationMs();
	}

	public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
	{
		public enum FileLocation
		{
			AbsolutePathOrURL,
		}

		readonly MediaPlayerEvent m_events = new MediaPlayerEvent();
		string m_path;
		bool m_opening;
		bool m_ready;
		bool m_autoPlay;
		bool m_playing;
		bool m_finished;
		float m_time;
		float m_duration;

		public MediaPlayerEvent Events { get { return m_events; } }
		public IMediaControl Control { get { return this; } }
		public IMediaInfo Info { get { return this; } }

		public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
		{
			m_path = path.StartsWith("file://") ? path.Substring(7) : path;
			m_opening = true;
			m_ready = m_playing = m_finished = false;
			m_autoPlay = autoPlay;
			m_time = m_duration = 0f;
			return true;
		}

		// Before the video is ready this only asks for playback to start when it is.
		public void Play()
		{
			if (m_ready)
			{
				m_playing = true;
			}
			else
			{
				m_autoPlay = true;
			}
		}

		public void Pause()
		{
			m_playing = false;
		}

		bool IMediaControl.IsPaused()
		{
			return !m_playing;
		}

		void IMediaControl.Seek(float timeMs)
		{
			m_time = Mathf.Clamp(timeMs / 1000f, 0f, m_duration);
			m_finished &= m_time >= m_duration;
		}

		float IMediaControl.GetCurrentTimeMs()
		{
			return m_time * 1000f;
		}

		float IMediaInfo.GetDurationMs()
		{
			return m_duration * 1000f;
		}

		void Update()
		{
			if (m_opening)
			{
				m_opening = false;
				if (!File.Exists(m_path))
				{
					m_events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
					return;
				}
				m_duration = MovieTexture.DurationOf(m_path);
				m_ready = true;
				m_playing = m_autoPlay;
				m_events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
				return;
			}
			if (m_playing)
			{
				m_time = Mathf.Min(m_time + Time.unscaledDeltaTime, m_duration);
				if (m_time >= m_duration)
				{
					m_playing = false;
					if (!m_finished)
					{
						m_finished = true;
						m_events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
					}
				}
			}
		}
	}
}
