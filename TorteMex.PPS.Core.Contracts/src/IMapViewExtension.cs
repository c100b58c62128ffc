/*
 * Disposable map view add-in that is bound to a map and a host and set up through
 * InitializeExtension.
 */
using TorteMex.PPS.CPA.Contracts;
using System;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IMapViewExtension : IDisposable
    {
        IMap Map { get; set; }
        IMapViewExtensionHost Host { get; set;}
        void InitializeExtension();
    }
}
