/*
 * Declares four telephony contracts: override flags with primary and secondary, an extension that
 * adds full duplex and an enabled flag, a phone number provider, and extensions paired with names.
 */
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
	public interface ITelephonyOverride
	{
		bool Primary { get; }
		bool Secondary { get; }
		bool TelephonyOverride { get; }
	}

	public interface ITelephonyOverride2 : ITelephonyOverride
	{
		/// <summary>
		/// Full duplex is set and read through a method pair, and the setter also returns a bool.
		/// </summary>
		bool SetFullDuplex( bool bValue );
		bool GetFullDuplex();
		bool Enabled { get; }
	}

    public interface ITelephonyProvider
    {
        string[] PhoneNumbers { get; }
    }

    public interface ITelephonyProviderWithNames
    {
        IEnumerable<KeyValuePair<string, string>> ExtensionsWithNames { get; }
    }

}
