namespace TorteMex.SUS.Utility.Encryption
{
	/// <summary>
	/// One key of a key list: its tag (name), hex value, algorithm type and CRC.
	/// </summary>
	public class Key
	{
		protected string name;
		protected string value;
		protected string algoType;
		protected string crc;

		public Key(string name, string value, string algoType, string crc)
		{
			this.name = name;
			this.value = value;
			this.algoType = algoType;
			this.crc = crc;
		}

		public string Name { get { return name; } }
		public virtual string Value { get { return value; } }
		public string AlgoType { get { return algoType; } }
		public string CRC { get { return crc; } }
	}
}
