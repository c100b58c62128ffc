using System.Collections.Generic;

namespace GarleNex
{
    /// <summary>
    /// Raw Situation Awareness data sources are classes that register and dump raw SA to
    /// interested clients.
    /// </summary>
    public delegate void UpdateDelegate(List<SAReport> Reports);
  
    /// <summary>
    /// A source delivers reports two ways, through the Update event and through callbacks added
    /// with RegisterListener. A consumer should attach by one path only, or it may receive each
    /// batch twice.
    /// </summary>
    public interface IRawSADataSource : ISAHandler
    {
        /// <summary>
        /// Requests that currently available data be dumped (Invoking UpdateDelegates
        /// of registered clients) via a UpdateDelegate callback.
        /// </summary>
        void Dump_A();

        /// <summary>
        /// A list of SAReports may be generated at any time from the data source.
        /// </summary>
        event UpdateDelegate Update;

        /// <summary>
        /// Registers a UpdateDelegate callback client.
        /// </summary>
        /// <param name="callback"></param>
        void RegisterListener(UpdateDelegate callback);

        /// <summary>
        /// UnRegisters a UpdateDelegate callback client.
        /// </summary>
        /// <param name="callback"></param>
        void UnRegisterListener(UpdateDelegate callback);
    }
}
