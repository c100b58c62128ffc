using System;
using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Per-station options for the radio access point stage; it can be cloned and serialized.
    /// </summary>
    public interface IRadioAccessPointStageConfigOption : IDefaultStationConfigurationOption, ICloneable, ISerializable
    {
        /// <summary>
        /// Gets or sets if the RAP Dialog SHOULD be shown (if true)
        /// </summary>
        bool ShowRAPDialog { get; set; }

        /// <summary>
        /// Gets or sets the last RAP that was saved.
        /// </summary>
        int SavedRAPRadioAsInt { get; set; }

        /// <summary>
        /// Gets or sets the current rap type as an int.
        /// </summary>
        int RAPTypeAsInt { get; set; }
    }
}
