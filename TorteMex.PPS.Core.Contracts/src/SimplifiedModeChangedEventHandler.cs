/*
 * Standard sender-and-EventArgs callback, so handlers receive no mode-specific data.
 */
using System;

namespace TorteMex.PPS.Core.Contracts
{
    public delegate void SimplifiedModeChangedEventHandler(object sender, EventArgs e);
}
