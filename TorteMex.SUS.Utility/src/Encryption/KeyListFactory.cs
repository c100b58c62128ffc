namespace TorteMex.SUS.Utility.Encryption
{
	public class NoValidKeysFoundException : System.Exception 
	{
		public NoValidKeysFoundException() : base()
		{
		}
	}
	
	public class InvalidPassPhraseException : System.Exception 
	{
		public InvalidPassPhraseException() : base()
		{
		}
	}
	
	public class KDFFileException : System.Exception
	{
		public KDFFileException() : base()
		{
		}
	}
	
	public static class KeyListFactory
	{
		#region CreateKeyList
		/// <summary>
		/// Only the extension picks the result, compared exactly with case: ".kdf" throws, ".skf"
		/// opens an editable list, and anything else gives an empty KeyList.
		/// </summary>
		public static KeyList CreateKeyList(string filePath, string passPhrase)
		{
			KeyList keyList = new KeyList();
			
			// Throws for a null path, because GetExtension then returns null.
			string extension = System.IO.Path.GetExtension(filePath);
			if (extension.Equals(ReadOnlyExtension))
			{
				throw new KDFFileException();
			}
			else if (extension.Equals(WriteExtension))
			{
				keyList = new EditableKeyList(filePath, passPhrase);
			}
			
			return keyList;
		}
		#endregion
		#region Member Variables
		/// <summary>
		/// Constant which defines the file extension of a file that is read only. 
		/// The .kdf extension is a key file that can not be editable or used to create a skf
		/// </summary>
		private const string ReadOnlyExtension = ".kdf";
		
		/// <summary>
		/// Constant which defines the file extension of a file taht is read write.
		/// The .skf extension is a key file that can be edited, used to create a skfm and a kdf
		/// </summary>
		private const string WriteExtension = ".skf";
		#endregion
	}
}
