using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents the abstract base class for a plugin which extends the functionality of a waveform.
    /// It follows the waveform's network and hears of the stations added to and removed from it.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("FriendlyName = {FriendlyName}")]
    public abstract class AbstractWaveformFeature : AbstractPlugin, IAbstractWaveformFeature
    {
        #region Constants

        private const string SERIALIZATION_IDENTIFIER = "AbstractWaveformFeatureSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_EXTENDED_WAVEFORM = "ExtendedWaveform";

        #endregion

        #region Data

        /// <summary>
        /// The waveform this feature extends.
        /// </summary>
        protected IWaveform m_extendedWaveform;

        /// <summary>
        /// The network whose station events this feature listens to.
        /// </summary>
        [NonSerialized]
        private INetwork m_associatedNetwork;

        /// <summary>
        /// ID Tag In Current XML
        /// </summary>
        protected string TAG_NODE_NAME;

        [NonSerialized]
        protected XmlNode m_NativeParentNode;

        #endregion

        #region Constructors

        public AbstractWaveformFeature() : base()
        {
        }

        /// <summary>
        /// Copies another feature; the copy extends the same waveform but listens to nothing until
        /// its ExtendedWaveform is set.
        /// </summary>
        public AbstractWaveformFeature(AbstractWaveformFeature other) : base((AbstractPlugin)other)
        {
            m_extendedWaveform = other.m_extendedWaveform;
        }

        #endregion

        #region Extended Waveform

        /// <summary>
        /// Gets or sets the waveform which this plug-in is extending with additional functionality.
        /// </summary>
        [Browsable(false)]
        public virtual IWaveform ExtendedWaveform
        {
            get
            {
                CheckForDisposedObject();
                return m_extendedWaveform;
            }
            set
            {
                CheckForDisposedObject();
                if (!object.ReferenceEquals(m_extendedWaveform, value))
                {
                    UnhookWaveform();
                    m_extendedWaveform = value;
                    HookWaveform();
                }
            }
        }

        private void HookWaveform()
        {
            IAbstractWaveform waveform = m_extendedWaveform as IAbstractWaveform;
            if (waveform != null)
            {
                waveform.AssociatedNetworkSet += HandleAssociatedNetworkSet;
            }
            if (m_extendedWaveform != null && m_extendedWaveform.GetAssociatedNetwork() != null)
            {
                HookNetwork(m_extendedWaveform.GetAssociatedNetwork());
            }
        }

        private void UnhookWaveform()
        {
            IAbstractWaveform waveform = m_extendedWaveform as IAbstractWaveform;
            if (waveform != null)
            {
                waveform.AssociatedNetworkSet -= HandleAssociatedNetworkSet;
            }
            HookNetwork(null);
        }

        private void HookNetwork(INetwork network)
        {
            if (m_associatedNetwork != null)
            {
                m_associatedNetwork.StationAdded -= HandleStationAdded;
                m_associatedNetwork.StationRemoved -= HandleStationRemoved;
            }
            m_associatedNetwork = network;
            if (m_associatedNetwork != null)
            {
                m_associatedNetwork.StationAdded += HandleStationAdded;
                m_associatedNetwork.StationRemoved += HandleStationRemoved;
            }
        }

        #endregion

        #region IAbstractWaveformFeature Members

        /// <summary>
        /// Called by the waveform when it is placed in a network; from then on the feature hears of
        /// that network's stations.
        /// </summary>
        public virtual void HandleAssociatedNetworkSet(INetwork network, IWaveform waveform)
        {
            CheckForDisposedObject();
            HookNetwork(network);
        }

        /// <summary>
        /// Called when a station is added to the network of the extended waveform.
        /// </summary>
        public virtual void HandleStationAdded(INetwork network, IStation station)
        {
            CheckForDisposedObject();
        }

        /// <summary>
        /// Called when a station is removed from the network of the extended waveform.
        /// </summary>
        public virtual void HandleStationRemoved(INetwork network, IStation station)
        {
            CheckForDisposedObject();
        }

        /// <summary>
        /// The base feature has no property editors of its own.
        /// </summary>
        public virtual void InitializePropertyEditors(IPropertyDisplay propertyDisplayManager)
        {
            CheckForDisposedObject();
        }

        public virtual bool CanStationBeMemberOfNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            CheckForDisposedObject();
            return true;
        }

        public virtual bool CanStationBeRemovedFromNetwork(INetwork network, IStation station, ITopology context, ref string reason)
        {
            CheckForDisposedObject();
            return true;
        }

        #endregion

        #region INamedPropertySet Members

        /// <summary>
        /// Null means the base feature has no property of that name.
        /// </summary>
        public virtual string GetPropertyValue(string propertyName)
        {
            CheckForDisposedObject();
            return null;
        }

        [Browsable(false)]
        public virtual IEnumerable<string> PropertyNames
        {
            get
            {
                CheckForDisposedObject();
                return new List<string>();
            }
        }

        #endregion

        #region IExportableToXml Members

        [Browsable(false)]
        public string TagNodeName
        {
            get
            {
                CheckForDisposedObject();
                return TAG_NODE_NAME;
            }
        }

        [Browsable(false)]
        public XmlNode NativeParentNode
        {
            get
            {
                CheckForDisposedObject();
                return m_NativeParentNode;
            }
            set
            {
                CheckForDisposedObject();
                m_NativeParentNode = value;
            }
        }

        #endregion

        #region Serialization

        protected AbstractWaveformFeature(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                int serializationVersion = SerializationHelper.GetValueManaged<int>(info, SERIALIZATION_IDENTIFIER);
                if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, SERIALIZATION_IDENTIFIER, 1))
                {
                    m_extendedWaveform = SerializationHelper.GetValueManaged<IWaveform>(info, SERIALIZATION_EXTENDED_WAVEFORM);
                }
                else
                {
                    throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
                }
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.AddValueManaged(info, SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            SerializationHelper.AddValueManaged(info, SERIALIZATION_EXTENDED_WAVEFORM, m_extendedWaveform);
        }

        /// <summary>
        /// The waveform and its network are hooked only once the whole graph is loaded.
        /// </summary>
        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();
            HookWaveform();
        }

        #endregion

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                UnhookWaveform();
            }
            base.Dispose();
        }
    }
}
