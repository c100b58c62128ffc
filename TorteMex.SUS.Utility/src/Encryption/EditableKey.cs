namespace TorteMex.SUS.Utility.Encryption
{
	/// <summary>
	/// A key of an editable (.skf) key list; KeyEdited tells whether its value changed since it
	/// was read or saved.
	/// </summary>
	public class EditableKey : Key
	{
		private bool keyEdited;

		public EditableKey(string name, string value, string algoType, string crc, bool keyEdited)
			: base(name, value, algoType, crc)
		{
			this.keyEdited = keyEdited;
		}

		/// <summary>
		/// Copies the key; an editable key keeps its edited flag, any other key starts unedited.
		/// </summary>
		public EditableKey(Key otherKey)
			: this(otherKey.Name, otherKey.Value, otherKey.AlgoType, otherKey.CRC,
			       otherKey is EditableKey && ((EditableKey)otherKey).keyEdited)
		{
		}

		public bool KeyEdited { get { return keyEdited; } internal set { keyEdited = value; } }

		/// <summary>
		/// Setting a value marks the key as edited.
		/// </summary>
		public new string Value
		{
			get { return value; }
			set { this.value = value; keyEdited = true; }
		}

		/// <summary>
		/// A random upper case hex string as long as the current value.
		/// </summary>
		public string GetRandomKeyString()
		{
			byte[] randomBytes = new byte[value.Length / 2];
			System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(randomBytes);
			return System.BitConverter.ToString(randomBytes).Replace("-", string.Empty);
		}
	}
}
