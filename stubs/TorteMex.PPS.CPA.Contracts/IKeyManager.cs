// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface IKeyManager
    {
        IEnumerable<ITEK> Keys { get; }
        bool IsRestrictedMode { get; }
        bool IsPassphraseInUse { get; }
        bool KeyGenerationInstalled { get; }
        event TEKAddedEventHandler TEKAdded;
        event TEKRemovedEventHandler TEKRemoved;
        bool CanGenerateKey(TEKType keyType, ref string reason, string keyName = "");
        ITEK GenerateKey(TEKType keyType, bool restricted, DateTime expirationDate, string description, string keyName = "");
        ITEK AddKey(string name, TEKType keyType, string description, string keyValue, DateTime effectiveDate, DateTime expirationDate);
    }
}
