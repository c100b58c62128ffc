using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IFrequencyCodeConductor acts as a middleman between consumers and providers of frequency codes.  
    /// It's primary responsibility is to perform conflict check when consumers (or providers) change.  
    /// In addition it provides "cross-registration" -- listening to events on behalf of the consumer(or provider).
    /// </summary>
    public interface IFrequencyCodeConductor
    {
        /// <summary>
        /// Registers a provider so that the conductor can run conflict checks when it changes.
        /// </summary>
        void AddProvider(IFrequencyCodeProvider provider);
        
        bool ContainsProvider(IFrequencyCodeProvider provider);
        
        bool RemoveProvider(IFrequencyCodeProvider provider);

        void AddConsumer(IFrequencyCodeConsumer consumer);

        bool ContainsConsumer(IFrequencyCodeConsumer consumer);

        bool RemoveConsumer(IFrequencyCodeConsumer consumer);

        /// <summary>
        /// Runs the conflict checks for one consumer against its providers.
        /// </summary>
        void Refresh(IFrequencyCodeConsumer consumer);
    }
}
