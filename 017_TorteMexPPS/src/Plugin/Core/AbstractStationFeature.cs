using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;
using System.ComponentModel;


namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents the abstract base class for a plugin which extends the functionality of a station
    /// </summary>
    [Serializable]
    [DebuggerDisplay( "FriendlyName = {FriendlyName} ExtendedStation = {ExtendedStation.Name}" )]
    public abstract class AbstractStationFeature : AbstractPlugin, IAbstractStationFeature2
    {
        #region Constants

        /// <summary>
        /// Version key and number written with the serialized data; the constructor reads them back
        /// to refuse data it doesn't know.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "AbstractStationFeatureSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_EXTENDED_STATION = "ExtendedStation";

        #endregion
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractStationFeature"/> class.
        /// </summary>
        public AbstractStationFeature() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractStationFeature"/> class as a copy of an existing one.
        /// </summary>
        /// <param name="other">AbstractStationFeature object to copy from</param>
        public AbstractStationFeature( AbstractStationFeature other ) : base( ( AbstractPlugin )other )
        {
            // The copy shares the same station instance and does not subscribe to its network
            // events, unlike the setter.
            m_ExtendedStation = other.m_ExtendedStation;
        }

        #endregion

        /// <summary>
        /// Overrides should call the base so the disposed check still runs.
        /// </summary>
        protected virtual void HandleContainingNetworkAdded( INetwork network )
        {
            CheckForDisposedObject();
        }

        protected virtual void HandleContainingNetworkRemoved( INetwork network )
        {
            CheckForDisposedObject();
        }

        #region IAbstractStationFeature2 Members

        /// <summary>
        /// Event that fires when the ExtendedStation gets changed
        /// </summary>
        public event EventHandler ExtendedStationChanged;

        protected IStation m_ExtendedStation;

        /// <summary>
        /// Gets or sets the station which this plug-in is extending with additional functionality.
        /// </summary>
        [Browsable( false )]
        public virtual IStation ExtendedStation
        {
            get
            {
                CheckForDisposedObject();

                return m_ExtendedStation;
            }
            set
            {
                CheckForDisposedObject();

                // Setting the same instance again does nothing, so no handlers are attached twice
                // and no change event fires.
                if( !object.ReferenceEquals( this.m_ExtendedStation, value ) )
                {
                    IAbstractStation previousStation = m_ExtendedStation as IAbstractStation;
                    if( previousStation != null )
                    {
                        previousStation.ContainingNetworkAdded -= this.HandleContainingNetworkAdded;
                        previousStation.ContainingNetworkRemoved -= this.HandleContainingNetworkRemoved;
                    }

                    m_ExtendedStation = value;

                    // Handlers on the previous station are removed above, so a feature moved
                    // between stations stays subscribed only to the new one.
                    IAbstractStation abstractStation = m_ExtendedStation as IAbstractStation;
                    if( abstractStation != null )
                    {
                        abstractStation.ContainingNetworkAdded += this.HandleContainingNetworkAdded;
                        abstractStation.ContainingNetworkRemoved += this.HandleContainingNetworkRemoved;
                    }

                    // Raised only after the new station is stored and subscribed, so handlers see
                    // the new state.
                    OnExtendedStationChanged( new EventArgs() );
                }
            }
        }

        public override void Dispose()
        {
            if( !this.IsDisposed )
            {
                // The handlers must be removed before disposal, or the station keeps this feature
                // alive and keeps calling it.
                IAbstractStation abstractStation = m_ExtendedStation as IAbstractStation;
                if( abstractStation != null )
                {
                    abstractStation.ContainingNetworkAdded -= this.HandleContainingNetworkAdded;
                    abstractStation.ContainingNetworkRemoved -= this.HandleContainingNetworkRemoved;
                }
            }

            // Always called, even when already disposed, so the base decides what a second call
            // does.
            base.Dispose();
        }

        /// <summary>
        /// Called when [extended station changed].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnExtendedStationChanged( EventArgs e )
        {
           

            // Raising the event on a disposed feature fails in CheckForDisposedObject before any
            // handler runs.
            CheckForDisposedObject();

            if( ExtendedStationChanged != null )
            {
                // Reads the field twice, so a handler removed on another thread between the test
                // and the call can give a null reference.
                ExtendedStationChanged( this, e );
            }
        }

        /// <summary>
        /// Copies the non-null values from another <see cref="PPS.CPA.IStationFeature"/>, typically used for formatting purposes.
        /// </summary>
        /// <param name="source"><see cref="PPS.CPA.IStationFeature"/> object to copy non-null values from</param>
        public virtual void ConsumeProperties( IStationFeature source )
        {
            // The base implementation copies nothing; features with properties override it.
            CheckForDisposedObject();
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public virtual string GetPropertyValue( string propertyName )
        {
            CheckForDisposedObject();

            // Null means the base feature has no property of that name; PropertyNames is empty to
            // match.
            return null;
        }

        /// <summary>
        /// Gets the property names.
        /// </summary>
        /// <value>The property names.</value>
        [Browsable( false )]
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

        /// <summary>
        /// ID Tag In Current XML
        /// </summary>
        protected string TAG_NODE_NAME;

        /// <summary>
        /// Gets the string that uniquely identifies this object as a network element in the XML data
        /// </summary>
        [Browsable( false )]
        public string TagNodeName
        {
            get
            {
                CheckForDisposedObject();

                // Subclasses must set TAG_NODE_NAME, otherwise this returns null.
                return TAG_NODE_NAME;
            }
        }
        #endregion

        /// <summary>
        /// The parent node
        /// </summary>
        [NonSerialized]
        protected XmlNode m_NativeParentNode;

        #region IExportableToXml Members

        /// <summary>
        /// Gets or sets the native parent node.
        /// </summary>
        /// <value>The native parent node.</value>
        [Browsable( false )]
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
        #region ISerializable Members

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractStationFeature"/> class from serialized data.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Context for serialization.</param>
        protected AbstractStationFeature( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            try
            {
                // A missing key throws SerializationException, which is only traced, so the
                // station stays null rather than failing the load.
                int serializationVersion = SerializationHelper.GetValueManaged<int>( info, AbstractStationFeature.SERIALIZATION_IDENTIFIER );
                // Version 1 is accepted either by a direct match or through the helper's check for
                // supported versions.
                if( serializationVersion == AbstractStationFeature.SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported( info, AbstractStationFeature.SERIALIZATION_IDENTIFIER, 1 ) )
                {
                    m_ExtendedStation = ( IStation )SerializationHelper.GetValueManaged<IStation>( info, AbstractStationFeature.SERIALIZATION_EXTENDED_STATION );
                }
                else
                {
                    // Thrown inside the try, but only SerializationException is caught, so an
                    // unsupported version still ends the load.
                    throw new UnsupportedObjectVersionException( GetType(), serializationVersion );
                }
            }
            catch( SerializationException e )
            {
                Trace.WriteLine( e.Message );
            }
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo"></see> object with the data needed to serialize this instance.
        /// </summary>
        /// <param name="info">The object to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext"></see>) for this serialization.</param>
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            // The version must be written with the same key the deserializing constructor reads.
            SerializationHelper.AddValueManaged( info, AbstractStationFeature.SERIALIZATION_IDENTIFIER, AbstractStationFeature.SERIALIZATION_VERSION );

            SerializationHelper.AddValueManaged( info, AbstractStationFeature.SERIALIZATION_EXTENDED_STATION, m_ExtendedStation );
        }

        protected override void OnObjectDeserializationComplete()
        {
            base.OnObjectDeserializationComplete();

            // Network handlers are attached only once the whole graph is loaded, because the
            // station may not be fully built in the constructor.
            IAbstractStation abstractStation = m_ExtendedStation as IAbstractStation;
            if( abstractStation != null )
            {
                abstractStation.ContainingNetworkAdded += this.HandleContainingNetworkAdded;
                abstractStation.ContainingNetworkRemoved += this.HandleContainingNetworkRemoved;
            }
        }
        #endregion

        /// <summary>
        /// Does [this] have a reason not to be a member of [this] network?
        /// </summary>
        /// <param name="network">The network.</param>
        /// <param name="context">The context.</param>
        /// <param name="reason">The reason.</param>
        /// <returns></returns>
        public virtual bool CanBeMemberOfNetwork( INetwork network, ITopology context, ref string reason )
        {
            CheckForDisposedObject();

            return true;
        }

        /// <summary>
        /// Does the feature have a reason to not be removed from the network
        /// </summary>
        /// <param name="network">The network.</param>
        /// <param name="context">The context.</param>
        /// <param name="reason">The reason.</param>
        /// <returns></returns>
        public virtual bool CanBeRemovedFromNetwork( INetwork network, ITopology context, ref string reason )
        {
            CheckForDisposedObject();

            return true;
        }

        #region IAbstractStationFeature2 Members

        [Browsable( false )]
        public bool IsNewFeatureAddedOnDeserialization { get; set; }

        #endregion
    }
}
