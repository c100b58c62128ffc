/*
 * Describes one hopset: an ID, a type, start and stop frequencies, and a frequency list with
 * AddFrequency and RemoveFrequency as its declared edit methods.
 */
using TorteMex.PPS.CPA.Contracts;
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IHopset : IConfiguration<object>
    {
        string HopsetID { get; set; }

        HopsetType HopsetTypeSetting { get; set; }
        double StartFrequency { get; set; }
        double StopFrequency { get; set; }
        /// <summary>
        /// The list has only a getter, so callers can read it but cannot replace it.
        /// </summary>
        IList<double> FrequencyList
        {
            get;
        }

        int Count { get; }

        bool InterchangeRangeValid 
        {
            get;
        }


        /// <summary>
        /// This setter is write-only, so the hopset receives its manager but the contract offers no
        /// way to read it back.
        /// </summary>
        IHopsetManager HopManager
        {
            set;
        }

        void AddFrequency(double frequency);


        /// <summary>
        /// Returns a bool, whereas AddFrequency returns nothing.
        /// </summary>
        bool RemoveFrequency(double frequency);

        void CopySettings(IHopset other);

    }
}
