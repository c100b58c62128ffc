/*
 * Extends IHPWWaveform with a read-only IsIPEnabled flag and an IPEnabledStateChanged event.
 */
using System;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHPWWaveform2 : IHPWWaveform
    {
        event EventHandler IPEnabledStateChanged;

        bool IsIPEnabled { get; }
    }
}
