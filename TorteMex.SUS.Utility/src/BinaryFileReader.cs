namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Reads a whole binary file, such as a firmware image, into memory.
	/// </summary>
	public static class BinaryFileReader
	{
		public static byte[] GetBytes(string filePath)
		{
			return System.IO.File.ReadAllBytes(filePath);
		}
	}
}
