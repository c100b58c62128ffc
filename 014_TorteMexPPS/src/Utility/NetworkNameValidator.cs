using System;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Contracts;

namespace TorteMex.PPS.Utility
{
	/// <summary>
	/// Checks a network name for allowed characters, uniqueness through the base validator, length
	/// and reserved words, in that order. The first failing check decides the error code.
	/// </summary>
	public class NetworkNameValidator : UniqueNameValidator
	{
		/// <summary>
		/// Max Len is 12 chars
		/// </summary>
		public const UInt32 MAX_NETWORK_NAME_LENGTH = 12;
		/// <summary>
		/// Min Len is 1 char
		/// </summary>
		public const UInt32 MIN_NETWORK_NAME_LENGTH = 1;

		/// <summary>
		/// Characters that are allowed in a network name
		/// </summary>		
		protected const String VALID_NET_NAME_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		protected CharSetValidator m_charSetValidator;

		public NetworkNameValidator() : base()
		{
			// Only upper case letters and digits pass, so a lower case name fails as bad
			// characters rather than being folded to upper case.
			m_charSetValidator = new CharSetValidator(VALID_NET_NAME_CHARS);
		}

		public NetworkNameValidator(String validChars) : base()
		{
			m_charSetValidator = new CharSetValidator(validChars);
		}


		/// <summary>
		/// The clone always uses the default character set, even when this instance was built with
		/// a custom one, and it starts a fresh base validator.
		/// </summary>
		override public INameValidator clone()
		{
			return new NetworkNameValidator();
		}

		/// <summary>
		/// Is the name acceptable as a network name?
		/// </summary>
		/// <param name="name">Name of the interest</param>
		/// <returns>OK/Not OK</returns>
		override public bool isOK(string name)
		{
			return (NAME_VALID_ENUM.NAME_OK == testName(name));
		}

		/// <summary>
		/// Returns an enum type of the error code that specifies the exact problem
		/// </summary>
		/// <param name="name">Name to test</param>
		/// <returns>Error Code</returns>
		public override NAME_VALID_ENUM testName(String name)
		{
			// The order of the checks sets the reported code. A duplicate name that is also too
			// long reports NAME_DUPLICATE, and the length is only checked once characters and
			// uniqueness pass.
			NAME_VALID_ENUM retVal = NAME_VALID_ENUM.NAME_OK;

			//First thing is that it has valid / printable chars
			if (false == m_charSetValidator.isOK(name))
			{
				retVal = NAME_VALID_ENUM.NAME_BAD_CHARACTERS;
			}
			//Second thing is to ensure that its identity is unique.
			else if (false == base.isOK(name))
			{
				retVal = NAME_VALID_ENUM.NAME_DUPLICATE;
			}
			//Third thing is to make sure its length is correct.
			else if (false == checkLength(name))
			{
				retVal = NAME_VALID_ENUM.NAME_BAD_LENGTH;
			}
			//Fourth thing is to make sure its not a defined one that is reserved....
			else if (true == hasReservedWords(name))
			{
				retVal = NAME_VALID_ENUM.NAME_RESERVED;
			}

			return retVal;
		}

		//Check for the Length issues
		protected bool checkLength(String name)
		{
			bool isOK = true;
			// An empty name fails here as bad length only if the character set check and the
			// uniqueness check accepted it first. A 13 character name such as "ABCDEFGHIJKLM"
			// fails here.
			if ((name.Length < MIN_NETWORK_NAME_LENGTH)
				 || (name.Length > MAX_NETWORK_NAME_LENGTH))
			{
				isOK = false;
			}
			return isOK;
		}

		/// <summary>
		/// Reserved Words for Eclipse and not to be used by anyone else
		/// </summary>
		static protected String[] m_reservedWords = {
		"NET0", "NET1", "NET10", "NET11", "NET12", "NET13", "NET14", "NET15", "NET16", "NET17",
		"NET18", "NET19", "NET2", "NET20", "NET21", "NET22", "NET23", "NET24", "NET25", "NET26",
		"NET27", "NET28", "NET29", "NET3", "NET30", "NET31", "NET32", "NET33", "NET34", "NET35",
		"NET36", "NET37", "NET38", "NET39", "NET4", "NET40", "NET41", "NET42", "NET43", "NET44",
		"NET45", "NET46", "NET47", "NET48", "NET49", "NET5", "NET50", "NET51", "NET52", "NET53",
		"NET54", "NET55", "NET56", "NET57", "NET58", "NET59", "NET6", "NET60", "NET61", "NET62",
		"NET63", "NET64", "NET65", "NET66", "NET67", "NET68", "NET69", "NET7", "NET70", "NET71",
		"NET72", "NET73", "NET74", "NET75", "NET76", "NET77", "NET78", "NET79", "NET8", "NET80",
		"NET81", "NET82", "NET83", "NET84", "NET85", "NET86", "NET87", "NET88", "NET89", "NET9",
		"NET90", "NET91", "NET92", "NET93", "NET94", "NET95", "NET96", "NET97", "NET98", "NET99" };

		//Check for the Reserved Words issue
		protected bool hasReservedWords(String name)
		{
			// This flag is true when a reserved word matched. The name isOK is the reverse of what
			// it holds.
			bool isOK = false;

			// The loop stops at the first match. The comparison is exact and case sensitive, so
			// "net5" is not caught here, but the character check has already rejected lower case.
			for (int k = 0; ((!isOK) && (k < m_reservedWords.Length)); k++)
			{
				isOK = (name == m_reservedWords[k]);
			}

			return isOK;
		}
	}
}
