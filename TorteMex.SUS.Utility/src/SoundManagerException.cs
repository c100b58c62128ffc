using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// A sound file that could not be read, written or converted, with its file name.
	/// </summary>
	public class SoundManagerException : Exception
	{
		private string fileName;

		public string FileName { get { return fileName; } }

		public SoundManagerException(string theFileName, string message)
			: base(message)
		{
			fileName = theFileName;
		}

		public SoundManagerException(string theFileName, string message, Exception exception)
			: base(message, exception)
		{
			fileName = theFileName;
		}
	}
}
