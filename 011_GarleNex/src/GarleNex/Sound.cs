/*
 * Wraps a SoundPlayer for one file in looping playback, and records in a flag whether Play or Stop
 * was called last.
 */
using System;
using System.Media;

namespace GarleNex
{
	public class Sound
	{
		#region Private Members
		SoundPlayer	m_SoundPlayer;
		string		m_fileName;
		Boolean		m_bPlaying;
		public Boolean Playing
		{
			get { return m_bPlaying; }
		}
		#endregion
		
		public Sound(string fileName)
		{
			m_fileName = fileName;
			m_SoundPlayer = new SoundPlayer(m_fileName);
		}

		public void Play()
		{
			m_SoundPlayer.PlayLooping();
			m_bPlaying = true;
		}
		
		public void Stop()
		{
			m_SoundPlayer.Stop();
			m_bPlaying = false;
		}
	}
}
