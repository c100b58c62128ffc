using System;
using System.Collections;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IFrequencyCodeProvider represents the group of registered custom frequency codes as well as a set of hard coded default codes.  
    /// It is an abstract definition that defines a common API.  
    /// Implementing classes of IFrequencyCodeProvider cover a wide range of capabilites from customizable database tables to calulate codes.
    /// </summary>
    public interface IFrequencyCodeProvider : IExportableToXml
    {
        /// <summary>
        /// Consumers and conductors listen to this so they can re-run conflict checks.
        /// </summary>
        event EventHandler FrequencyCodesChanged;

        /// <summary>
        /// Tells whether the given consumer object may use this provider's codes.
        /// </summary>
        bool IsAccessible(object consumerObject);

        string Name { get; }

        IEnumerable<IFrequencyCode> FrequencyCodes { get; }

        bool IsWideband(int frequencyCodeID);

        bool IsNarrowband(int frequencyCodeID);

        /// <summary>
        /// Returns null when the code defines no transmit frequency.
        /// </summary>
        double? GetTXFrequency(int frequencyCodeID);

        double? GetRXFrequency(int frequencyCodeID);

        /// <summary>
        /// Looks a code up by its ChannelID.
        /// </summary>
        IFrequencyCode GetFrequencyCodeByID(int frequencyCodeID);

        bool IsReadOnly();
           
        /// <summary>
        /// Parameters are passed untyped, so each implementation defines what it expects.
        /// </summary>
        bool PerformEdit(params object[] parameters);
    }

    /// <summary>
    /// IFrequencyCodeProvider2 represents the group of registered custom frequency codes as well as a set of hard coded default codes.  
    /// It is an abstract definition that defines a common API.  
    /// Implementing classes of IFrequencyCodeProvider2 cover a wide range of capabilites from customizable database tables to calulate codes.
    /// </summary>
    public interface IFrequencyCodeProvider2 : IFrequencyCodeProvider, IExportableToXml
    {
        /// <summary>
        /// Code ID to fall back on when a consumer has no selection of its own.
        /// </summary>
        int DefaultFrequencyCodeID
        {
            get;
        }
    }
}
