/*
 * A cloneable string-valued enumeration with a value, a default and an option set. It also carries
 * a resource manager and its owning property name and waveform.
 */
using System;
using TorteMex.PPS.CPA.Contracts;
using System.Resources;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IStringEnum : ICloneable
    {
        IOptionCollection OptionSet { get; set;}
        string Value { get; set;}
        string Default { get; set; }
        ResourceManager ResourceMgr { get; set; }

        string OwnerPropertyName { get;set;}

        IAbstractWaveformManager OwnerWaveform { get; set; }
 
        string GetResource(String propertyName);

        /// <summary>
        /// KeyToDisplay and DisplayToKey convert between stored keys and shown text, in opposite
        /// directions.
        /// </summary>
        string KeyToDisplay(String keyName);

        string DisplayToKey(String displayName);
    }
}
