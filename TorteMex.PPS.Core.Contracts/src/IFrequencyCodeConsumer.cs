using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IFrequencyCodeConsumer represents the group of objects (waveforms, network,...) that would like to use frequency codes.  
    /// It is an abstract definition that defines the logic for registration with an IFrequencyCodeProvider.
    /// Multiple consumers can register against and use the services of a single provider.
    /// </summary>
    public interface IFrequencyCodeConsumer : IExportableToXml
    {
        /// <summary>
        /// Raised when providers are registered or unregistered.
        /// </summary>
        event EventHandler ProviderListChanged;
        event EventHandler CurrentProviderChanged;

        IEnumerable<object> AssociatedObjects { get; }
        void AddAssociatedObject(object associatedObject);
        bool RemoveAssociatedObject(object associatedObject);

        IEnumerable<IFrequencyCodeProvider> Providers { get; }
        /// <summary>
        /// The provider whose codes this consumer uses at present; setting it raises
        /// CurrentProviderChanged.
        /// </summary>
        IFrequencyCodeProvider CurrentProvider {get; set;}

        void RegisterProvider(IFrequencyCodeProvider provider);
        bool UnregisterProvider(IFrequencyCodeProvider provider);

        /// <summary>
        /// When called will execute any registred FrequencyCodeConductors to carry out conflict checks.
        /// </summary>
        void Refresh();      // raise change, error check
}

    /// <summary>
    /// IFrequencyCodeConsumer represents the group of objects (waveforms, network,...) that would like to use frequency codes.  
    /// It is an abstract definition that defines the logic for registration with an IFrequencyCodeProvider.
    /// Multiple consumers can register against and use the services of a single provider.
    /// </summary>
    public interface IFrequencyCodeConsumer2 : IFrequencyCodeConsumer, IExportableToXml
    {        
        /// <summary>
        /// performRefresh set to false skips the conflict check, so several removals can be batched
        /// before a single Refresh call.
        /// </summary>
        bool RemoveAssociatedObject(object associatedObject, bool performRefresh);
    }
}
