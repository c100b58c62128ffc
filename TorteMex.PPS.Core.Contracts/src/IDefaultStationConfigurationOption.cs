/*
 * A rollback-aware, serializable, cloneable option holding a name prefix and the abstract station
 * it applies to.
 */
using System;
using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts {
    public interface IDefaultStationConfigurationOption : IConfigurationOption, ISerializable, ICloneable {
        
        string NamePrefix { get; set; }
        IAbstractStation Station { get; set; }      

    }
}
