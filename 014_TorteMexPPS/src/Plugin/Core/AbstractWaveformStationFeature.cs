using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.Linq;
using TorteMex.PPS.Utility;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents the base class from which all waveform station features should derive.
    /// </summary>
    [Serializable]
    public abstract class AbstractWaveformStationFeature : AbstractStationFeature, IAbstractWaveformStationFeature
    {
        #region Constnats

        /// <summary>
        /// Identifies the serialization version number.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "AbstractWaveformStationFeatureSerializationVersion";

        /// <summary>
        /// The serialization version number.
        /// </summary>
        private const int SERIALIZATION_VERSION = 2; // Version 2 fixes waveform/preset issues.

        /// <summary>
        /// The source waveform serialization identifier.
        /// </summary>
        private const string SERIALIZATION_SOURCE_WAVEFORM = "SourceWaveform";

        #endregion

        #region Data

        /// <summary>
        /// The source waveform from which this feature was derived.
        /// </summary>
        protected IWaveform m_sourceWaveform;

        /// <summary>
        /// The version of this feature as was deserialized from an external serialized 
        /// stream.  This value is initialized to -1 since new instances didn't derive from any
        /// deserialized stream.  The system will attempt to properly handle older versions
        /// and should prevent crashes as this method was developed to fix crash bugs.
        /// </summary>
        private int m_deserializedVersion = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AbstractWaveformStationFeature class.
        /// </summary>
        public AbstractWaveformStationFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AbstractWaveformStationFeature class.
        /// </summary>
        /// <param name="other">Another instance from which to draw initial values.</param>
        public AbstractWaveformStationFeature(AbstractWaveformStationFeature other)
            : base(other)
        {
            // Copy the source waveform reference.
            this.m_sourceWaveform = other.m_sourceWaveform;
        }

        #endregion

        #region Source Waveform

        /// <summary>
        /// Called when the network set status of the waveform changes.
        /// </summary>
        /// <param name="network">The network but not used.</param>
        /// <param name="waveform">The waveform but not used.</param>
        public virtual void HandleAssociatedNetworkSet(INetwork network, IWaveform waveform)
        {
            // Verify that this instance hasn't been disposed.
            CheckForDisposedObject();
        }

        /// <summary>
        /// Raised only by the SourceWaveform setter, and only when the reference actually changes.
        /// </summary>
        public event EventHandler SourceWaveformChanged;
        protected virtual void OnSourceWaveformChanged(EventArgs e)
        {
            CheckForDisposedObject();
            if (SourceWaveformChanged != null)
            {
                SourceWaveformChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the waveform which loaned its properties to this feature.
        /// </summary>
        [Browsable(false)]
        public IWaveform SourceWaveform
        {
            // The order matters. The handler is unhooked from the old waveform before the field is
            // replaced, so the old waveform does not keep this feature alive or call into it.
            set
            {
                // Verify that this instance hasn't been disposed.
                CheckForDisposedObject();

                // Check whether the value is different.
                if (!object.ReferenceEquals(value, m_sourceWaveform))
                {
                    // Unhook from abstract waveforms.
                    if (m_sourceWaveform as IAbstractWaveform != null)
                    {
                        ((IAbstractWaveform)m_sourceWaveform).AssociatedNetworkSet -= HandleAssociatedNetworkSet;
                    }

                    // Save the new waveform.
                    this.m_sourceWaveform = value;

                    // Hook into abstract waveforms.
                    if (m_sourceWaveform as IAbstractWaveform != null)
                    {
                        ((IAbstractWaveform)m_sourceWaveform).AssociatedNetworkSet += HandleAssociatedNetworkSet;
                    }

                    // Raise the changed event.
                    OnSourceWaveformChanged(EventArgs.Empty);
                }
            }
            // Throws if the feature has been disposed.
            get
            {
                // Verify that this instance hasn't been disposed.
                CheckForDisposedObject();

                return m_sourceWaveform;
            }
        }

        #endregion

        #region Deserialization and Serialization

        /// <summary>
        /// Assists the formatter in serializing this object.
        /// </summary>
        /// <param name="info">Contains the information needed to serialize the object.</param>
        /// <param name="context">Describes the source and destination of the serialized stream.</param>
        protected AbstractWaveformStationFeature(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // m_deserializedVersion stays -1 for new instances. When read here, it tells
            // OnDeserializationComplete whether the stream came from an older version.
            try
            {
                // Get the waveform's version.
                m_deserializedVersion = SerializationHelper.GetValueManaged<int>(info, SERIALIZATION_IDENTIFIER);

                // Get the source waveform
                if (m_deserializedVersion == SERIALIZATION_VERSION || 
                    SerializationHelper.IsVersionSupported(info, SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION))
                {
                    // Get the waveform of interest.
                    m_sourceWaveform = SerializationHelper.GetValueManaged<IWaveform>(info, SERIALIZATION_SOURCE_WAVEFORM);
                }
                else if (m_deserializedVersion == 1)
                {
                    // Get the waveform of interest.
                    m_sourceWaveform = SerializationHelper.GetValueManaged<IWaveform>(info, SERIALIZATION_SOURCE_WAVEFORM);
                }

                // Generate an exception for unsupported versions.
                else
                {
                    // Versions other than the current one, 1, or one the helper reports as
                    // supported end up here.
                    throw new UnsupportedObjectVersionException(GetType(), m_deserializedVersion);
                }
            }
            catch (SerializationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Populates the SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">Contains the information needed to serialize the object.</param>
        /// <param name="context">Describes the source and destination of the serialized stream.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call the base method for serialization.
            base.GetObjectData(info, context);

            // Add the serialization identifiers
            SerializationHelper.AddValueManaged(info, SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);

            // Add the source waveform. The source waveform is serialized separately from its associated network
            // thus is might be that this waveform may not be the same instance as that which is in its associated network
            // thus there may be unexpected results.  This waveform preset should not be modifieable by the user and should
            // report implications that would be due to situations like this.
            SerializationHelper.AddValueManaged(info, SERIALIZATION_SOURCE_WAVEFORM, m_sourceWaveform);
        }

        /// <summary>
        /// Called after the deserialization process to restore links to the rest of the network.
        /// </summary>
        public override void OnDeserializationComplete()
        {
            // The base restores the station links first. ExtendedStation is needed below.
            base.OnDeserializationComplete();

            // Check if the assembly was not loaded to determine if the serialized blob was serialized 
            // prior to topological support for serializing waveform presets.  In essence, we must verify
            // that the waveform preset is the same instance as contained in it's network, and if not
            // then we will make it the same instance as the network's with the same type as in order to
            // fix issues with malfunctioning waveform presets once the users changes topology files.
            if (m_deserializedVersion < SERIALIZATION_VERSION && this.ExtendedStation != null)
            {
                // Get the associated network - note that in some contexts this might be the way
                // to identify the true source waveform.
                INetwork associatedNetwork = null;
                // This check runs on streams older than the current version. Their saved waveform
                // may be a separate copy instead of the instance held by the network.
                if (this.SourceWaveform != null)
                {
                    associatedNetwork = this.SourceWaveform.GetAssociatedNetwork();
                }

                // Determine if the associated network is a plan network, and if not just ignore this since
                // it doesn't really matter.  But otherwise, we want to make this previously serialized blob's
                // source waveform property the same instance as its associated network.
                if (associatedNetwork != null && 
                    !new List<INetwork>(PlatformServices.DataManager.PlanNetworks).Contains(associatedNetwork))
                {
                    // The feature is re-pointed at the first containing network whose preset has
                    // exactly the same runtime type. Going through the property setter moves the
                    // event hook to the new preset.
                    Type sourceWaveformType = SourceWaveform.GetType();

                    // Find the associated waveform instance of the desired type.
                    foreach (INetwork containingNetwork in ExtendedStation.ContainingNetworks)
                    {
                        // Check if the waveform type is equal.
                        if (containingNetwork.Preset.GetType() == sourceWaveformType)
                        {
                            // Update the source waveform - note SourceWaveform property setter
                            // will hook listeners appropriately.
                            SourceWaveform = containingNetwork.Preset;

                            // Stop looping - found match.
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Disposal

        /// <summary>
        /// The handler is unhooked before base disposal, while the object is not yet marked
        /// disposed.
        /// </summary>
        public override void Dispose()
        {
            // Un-hook notifications if the waveform isn't already disposed.
            if (!IsDisposed)
            {
                // Unhook from abstract waveforms.
                if (m_sourceWaveform as IAbstractWaveform != null)
                {
                    ((IAbstractWaveform)m_sourceWaveform).AssociatedNetworkSet -= HandleAssociatedNetworkSet;
                }
            }

            base.Dispose();
        }

        #endregion

        #region IAbstractWaveformStationFeature Members

        /// <summary>
        /// Allows the waveform station feature to determine if it's safe for the specified
        /// station to become a member of the specified network.  If something is amiss, then there
        /// is the capability to display a reason.
        /// </summary>
        /// <param name="network">The network that will receive this station.</param>
        /// <param name="station">The station that's trying to become a member of the network.</param>
        /// <param name="context">The context in which this occurs.</param>
        /// <param name="reason">Identifies what reason causes the operation to be prevented.</param>
        public virtual bool CanStationBeMemberOfNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            // The default allows membership. Derived features override this to veto it and set
            // reason.
            CheckForDisposedObject();
            return true;
        }

        /// <summary>
        /// Allows the waveform station feature to determine if it's safe for the specified station to 
        /// be removed from the specified network.  If something is amiss, then there
        /// is the capability to display a reason.
        /// </summary>
        /// <param name="network">The network that will remove this station.</param>
        /// <param name="station">The station that's trying to be removed from the network.</param>
        /// <param name="context">The context in which this occurs.</param>
        /// <param name="reason">Identifies what reason causes the operation to be prevented.</param>
        public virtual bool CanStationBeRemovedFromNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            // The default allows removal. Derived features override this to veto it and set
            // reason.
            CheckForDisposedObject();
            return true;
        }

        #endregion
    }
}
