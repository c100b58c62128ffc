// Stands in for the PPS host program's contracts assembly TorteMex.PPS.CPA.Contracts.dll (the host is not in the tree).
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.CPA.Contracts
{
    public interface ISupportedKeyType
    {
        TEKType TEKType { get; }
        string Name { get; }
        string DisplayName { get; }
        string Prefix { get; }
        SupportedKeyState Enabled { get; }
        bool StayEnabled { get; }
        int Bits { get; }
        int Radix { get; }
        int CRC { get; }
        string AllowedCharacters { get; }
        SupportedKeyParity Parity { get; }
        bool UserModified { get; }
        bool SystemModified { get; }
        List<string> SupportedItems { get; }
        void AddSupportedItem(string itemAsString);
    }
}
