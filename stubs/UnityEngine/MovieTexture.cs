// Stand-in for Unity's MovieTexture (what WWW.movie gives): there is no decoder and no sound track
// (audioClip is null). It is ready once its WWW has loaded without error. Its length is the number of
// seconds written in a companion file "<file>.duration" beside the movie file, else 10 s. It plays by
// the unscaled clock.
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class MovieTexture : Texture
	{
		readonly WWW m_www;
		bool m_playing;
		float m_time;
		float m_playedSince;

		internal MovieTexture(WWW www)
		{
			m_www = www;
		}

		public bool isReadyToPlay { get { return m_www.isDone && m_www.error == null; } }
		public float duration { get { return DurationOf(m_www.url.StartsWith("file://") ? m_www.url.Substring(7) : m_www.url); } }
		public bool isPlaying { get { return m_playing && Elapsed() < duration; } }
		public AudioClip audioClip { get { return null; } }

		public void Play()
		{
			if (!m_playing)
			{
				m_playing = true;
				m_playedSince = Time.realtimeSinceStartup;
			}
		}

		public void Pause()
		{
			m_time = Elapsed();
			m_playing = false;
		}

		public void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}

		float Elapsed()
		{
			return m_time + (m_playing ? Time.realtimeSinceStartup - m_playedSince : 0f);
		}

		// Seconds in "<path>.duration", else 10 (also used by the AVPro Video stand-in).
		internal static float DurationOf(string path)
		{
			string file = path + ".duration";
			float seconds;
			if (File.Exists(file) && float.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			{
				return seconds;
			}
			return 10f;
		}
	}
}
