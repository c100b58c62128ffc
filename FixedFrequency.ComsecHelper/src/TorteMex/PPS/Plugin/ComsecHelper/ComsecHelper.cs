/*
 * Keeps a waveform's crypto settings in step with the platform's traffic encryption keys (TEKs),
 * filling the CryptoType, crypto algorithm and KeyName option lists from the key manager's keys.
 * It tracks the key in use and the one before it, so that a KeyName change or a rollback moves the
 * key's user registration and tells the first RF7800S member station. Keys are only tracked once a
 * key manager is known and the waveform belongs to a network. RegisterEvents then copies the
 * manager's keys into a local list, and add, remove and property-change events re-run the waveform
 * rules. Custom serialization stores only the allowed algorithm names and the waveform manager,
 * and a one-time pass after deserialization restores the key in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using TorteMex.PPS.Core;  
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.ComsecHelper
{
	/// <summary>
	/// Waveform feature that owns the key bookkeeping for one waveform; the waveform manager it
	/// reads properties from is always the ExtendedWaveform when that implements
	/// IAbstractWaveformManager.
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    [TorteMex.PPS.Core.LoadOnly(true)]
	public class ComsecHelper : AbstractWaveformFeature, IComsecHelper
	{
		#region Variables

        /// <summary>
        /// Option value meaning no encryption; when the crypto algorithm holds this value,
        /// deserialization does not restore a key in use.
        /// </summary>
        private const string constNone = "CryptoNone";
        private const string constPlainText = "PT";
        private const string constCryptoText = "CT";
        /// <summary>
        /// Name of the key currently registered for this waveform; empty means none, and rollback
        /// and KeyNameChanged compare it with the previous name.
        /// </summary>
        private string m_currentKeyInUse = string.Empty;
        private string m_previousKeyInUse = string.Empty;

		private const string SERIALIZATION_IDENTIFIER = "ComsecHelperSerializationVersion";
		private const int SERIALIZATION_VERSION = 1;

        [NonSerialized]
        private IKeyManager m_KeyManager;

        [NonSerialized]
        protected bool m_deserializing = false;

        [Browsable(false)]
        private List<String> m_validAlgorithms = new List<string>();

        private IAbstractWaveformManager m_WaveformManager;
        /// <summary>
        /// Local copy of the key manager's keys, each subscribed to Key_KeyPropertyChanged; rebuilt
        /// by RegisterEvents and kept current by the add and remove handlers.
        /// </summary>
        private List<ITEK> m_keys = new List<ITEK>();

        /// <summary>
        /// Key object last chosen in KeyName, used to recover the name when the key in use can no
        /// longer be found by name.
        /// </summary>
        private ITEK m_selectedKey;

        /// <summary>
        /// Guards OnDeserializationComplete so its restore pass runs only once.
        /// </summary>
        private bool m_isDeserializationComplete;


		#endregion

		#region Constructors

		public ComsecHelper()
		{
		}

		/// <summary>
		/// Copies the allowed algorithms and shares the key manager, but not the key list;
		/// RegisterEvents rebuilds that list from the shared manager.
		/// </summary>
		public ComsecHelper( ComsecHelper other ) : base( other )
		{
            m_validAlgorithms = new List<string>(other.m_validAlgorithms);
            // Reads ExtendedWaveform as it stands after the base constructor has run.
            if (this.ExtendedWaveform is IAbstractWaveformManager)
            {
                this.m_WaveformManager = (IAbstractWaveformManager)this.ExtendedWaveform;
            }
            this.m_KeyManager = other.m_KeyManager;
            RegisterEvents();
		}

		#endregion

		#region Clone

		public override object Clone()
		{
			return new ComsecHelper( this );
		}

		#endregion

		#region Initialization

		public override void InitializePlugin()
		{
			base.InitializePlugin();

            if (this.ExtendedWaveform is IAbstractWaveformManager)
            {
                this.m_WaveformManager = (IAbstractWaveformManager)this.ExtendedWaveform;
            }
            // The key manager must be set before RegisterEvents, which does nothing while it is
            // null.
            this.m_KeyManager = this.m_platformServiceResolver.KeyManager;
            RegisterEvents();
		}

        #endregion

        #region Register/Unregister

        /// <summary>
        /// Unsubscribes and drops the removed key, then reruns validation through the
        /// property-change handler; the key in use is cleared only when its name matches.
        /// </summary>
        void m_KeyManager_TEKRemoved(IKeyManager keyManager, ITEK key)
        {
            key.KeyPropertyChanged -= Key_KeyPropertyChanged;
            m_keys.Remove(key);

            //only set value, allow validation.
            Key_KeyPropertyChanged(key, null);

            if (key.Name == m_currentKeyInUse)
            {
                m_currentKeyInUse = string.Empty;
            }
        }

        void m_KeyManager_TEKAdded(IKeyManager keyManager, ITEK key)
        {
            key.KeyPropertyChanged += Key_KeyPropertyChanged;
            m_keys.Add(key);
            // Rules are rerun for a new key only when the network already has member stations.
            if (ExtendedWaveform.GetAssociatedNetwork().MemberStations.Count() > 0)
            {
                Key_KeyPropertyChanged(key, null);
            }
        }

        /// <summary>
        /// Reruns the waveform rules and refreshes the property grid, but only while no key name
        /// appears more than once in the local list.
        /// </summary>
        private void Key_KeyPropertyChanged(object sender, EventArgs e)
        {
            ITEK key = sender as ITEK;

            if (key != null)
            {
                //if key was not updated already, (key name exist more than once), validate
                if (m_keys.TrueForAll(local => m_keys.FindAll(isDup => local.Name == isDup.Name).Count <2))
                {
                    m_WaveformManager.ExecuteRules();
                    // update property grid
                    PropertyEditorHelper.RefreshPropertyEditorIfSelected(ExtendedWaveform.GetAssociatedNetwork());
                }
            }
        }

        #endregion

		#region Dispose

		/// <summary>
		/// Events are detached before the local key list is emptied and the base disposes.
		/// </summary>
		public override void Dispose()
		{
            UnRegisterEvents();            
            m_keys.Clear();

			base.Dispose();
		}

		#endregion

        #region IWaveform Components

        [Browsable(false)]
        public override IWaveform ExtendedWaveform
        {
            get
            {
                return base.ExtendedWaveform;
            }
            // Keeps m_WaveformManager in step with the waveform; a value that is not a manager
            // leaves the old manager in place.
            set
            {
                base.ExtendedWaveform = value;
                if (this.ExtendedWaveform is IAbstractWaveformManager)
                {
                    this.m_WaveformManager = (IAbstractWaveformManager)this.ExtendedWaveform;
                }
            }
        }

        #endregion

        #region OnDeserialized

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        private void RegisterEvents()
        {
            // Only instances that belong to a network listen to key changes; a plain template gets
            // no subscriptions.
            if ((m_KeyManager != null) && IsNetworkInstance)
            {
                m_KeyManager.TEKAdded += new TEKAddedEventHandler(m_KeyManager_TEKAdded);
                m_KeyManager.TEKRemoved += new TEKRemovedEventHandler(m_KeyManager_TEKRemoved);
                // Clearing before the loop keeps keys from being listed twice when this runs again
                // after a key manager change.
                m_keys.Clear();

                IAbstractWaveformManager2 kmWFMgr2 = m_WaveformManager as IAbstractWaveformManager2;
                if (kmWFMgr2 != null)
                {
                    kmWFMgr2.OnRollback += new EventHandler(WaveformManager_OnRollback);
                }

                foreach (var key in m_KeyManager.Keys)
                {
                    key.KeyPropertyChanged += Key_KeyPropertyChanged;
                    m_keys.Add(key);
                }
            }
        }
        /// <summary>
        /// Detaches from the key manager, every key it now holds, and the rollback event; the local
        /// list is left for the caller to clear.
        /// </summary>
        private void UnRegisterEvents()
        {
            if (m_KeyManager != null)
            {
                m_KeyManager.TEKAdded -= new TEKAddedEventHandler(m_KeyManager_TEKAdded);
                m_KeyManager.TEKRemoved -= new TEKRemovedEventHandler(m_KeyManager_TEKRemoved);

                foreach (ITEK key in m_KeyManager.Keys)
                {
                    key.KeyPropertyChanged -= Key_KeyPropertyChanged;
                }

                IAbstractWaveformManager2 kmWFMgr2 = m_WaveformManager as IAbstractWaveformManager2;
                if (kmWFMgr2 != null)
                {
                    kmWFMgr2.OnRollback -= new EventHandler(WaveformManager_OnRollback);
                }

            }
        }

        /// <summary>
        /// Undoes the last key change: with previous K1 and current K2, K2 is unregistered, K1
        /// registered, and current becomes K1.
        /// </summary>
        void WaveformManager_OnRollback(object sender, EventArgs e)
        {
            if (m_currentKeyInUse != m_previousKeyInUse)
            {
                if (!string.IsNullOrEmpty(m_currentKeyInUse))
                {
                    this.UnregisterKey(m_currentKeyInUse);
                }

                if (!string.IsNullOrEmpty(m_previousKeyInUse))
                {
                    this.RegisterKey(m_previousKeyInUse);
                }

                m_currentKeyInUse = m_previousKeyInUse;
            }
        }

        //check if the instance is part of a network
        private bool IsNetworkInstance
        {
            get
            {
                return (ExtendedWaveform != null) && (ExtendedWaveform.GetAssociatedNetwork() != null);
            }
        }

		#region Serialization

		/// <summary>
		/// Reads the allowed algorithms under "1" and the waveform manager under "2", the names
		/// GetObjectData writes; a SerializationException is only traced.
		/// </summary>
		protected ComsecHelper( SerializationInfo info, StreamingContext context ) : base( info,context )
		{
            try
			{
				int version = info.GetInt32( SERIALIZATION_IDENTIFIER );

				if( version == SERIALIZATION_VERSION )
				{
					m_deserializing = true;

                    m_validAlgorithms = (List<string>)info.GetValue("1", typeof(List<string>));
                    m_WaveformManager = (IAbstractWaveformManager)info.GetValue("2", typeof(IAbstractWaveformManager));
                }
				else
				{
					// Any stored version other than 1 is refused.
					throw new UnsupportedObjectVersionException(this.GetType(), version);
				}
			}
			catch (SerializationException exception)
			{
                Trace.WriteLine(exception.Message);
			}
		}

		public override void  GetObjectData(SerializationInfo info, StreamingContext context)
		{
            base.GetObjectData(info, context);

			info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            info.AddValue("1", m_validAlgorithms);
            info.AddValue("2", m_WaveformManager);
		}

		#endregion

        #region Deserialize

        /// <summary>
        /// Restores the key in use once per instance, after the base has finished, and only for
        /// network instances whose algorithm is not CryptoNone.
        /// </summary>
        public override void OnDeserializationComplete()
        {
            base.OnDeserializationComplete();

            if (!m_isDeserializationComplete)
            {
                m_isDeserializationComplete = true;

                //initialize boot strap data (non serialized data the DataGrid Source needs)
                if (IsNetworkInstance)
                {
                    IStringEnum cryptoAlgorithm = GetCryptoAlgorithm();

                    if (cryptoAlgorithm != null && cryptoAlgorithm.Value != constNone)
                    {
                        IStringEnum tekId = m_WaveformManager.GetStringEnum("KeyName");

                        // The key in use comes from the stored KeyName value, not from the key
                        // list, so it can name a key that is no longer present.
                        m_currentKeyInUse = tekId.Value;

                        //Find selectedKey from key list, there's a chance that its not found.
                        m_selectedKey = m_keys.Find(key => { return key.Name == m_currentKeyInUse; });

                        //Reset currentKeyInUse.
                        if (m_selectedKey == null && ExtendedWaveform.GetAssociatedNetwork().MemberStations.Count() == 0)
                        {
                            m_currentKeyInUse = string.Empty;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Moves all subscriptions when the resolver hands out a different key manager object; the
        /// same object leaves them untouched.
        /// </summary>
        protected override void OnPlatformServicesChanged()
        {
            base.OnPlatformServicesChanged();

            if (!ReferenceEquals(this.m_KeyManager, this.m_platformServiceResolver.KeyManager))
            {
                UnRegisterEvents();

                this.m_KeyManager = this.m_platformServiceResolver.KeyManager;

                RegisterEvents();
            }
        }

        /// <summary>
        /// Replaces, rather than extends, the allowed algorithm names.
        /// </summary>
        public void SetValidAlgorithms(params string[] list)
        {
            m_validAlgorithms.Clear();
            m_validAlgorithms.AddRange(list);
        }

        /// <summary>
        /// Always offers plain text and makes it the default; ciphertext is added once, as soon as
        /// one key of an allowed type is found.
        /// </summary>
        public void BuildTypeList()
        {
            IStringEnum cryptoType = m_WaveformManager.GetStringEnum("CryptoType");
            cryptoType.OptionSet.AddOptions(constPlainText);

            if (m_KeyManager != null)
            {
                var enumerator =  m_KeyManager.Keys.GetEnumerator();
                string keyType = string.Empty;
                ITEK key = null;

                // The scan stops at the end of the keys or at the first null entry, whichever
                // comes first.
                while (enumerator.MoveNext() && ((key = enumerator.Current) != null)) 
                {
                    keyType = key.KeyType.ToString();

                    if (m_validAlgorithms.Contains(keyType))
                    {
                        cryptoType.OptionSet.Add(constCryptoText);
                        break;
                    }
                }
            }

            cryptoType.Default = constPlainText;
        }

        /// <summary>
        /// Fills the algorithm options with allowed key types taken from the manager's keys, sorted
        /// by name and without repeats.
        /// </summary>
        public void BuildAlgorithmList( bool useNone )
        {
            IStringEnum cryptoType = m_WaveformManager.GetStringEnum("CryptoType");
            IStringEnum cryptoAlgorithm = GetCryptoAlgorithm();
            List<string> algoList = new List<string>();

            if (m_KeyManager != null)
            {    
                // get list of valid algorithms
                algoList.AddRange( from key in m_KeyManager.Keys orderby key.KeyType.ToString() select key.KeyType.ToString() );

                // With useNone the existing options are kept and CryptoNone is added; without it
                // the options are cleared first.
                if (useNone)
                {
                    cryptoAlgorithm.OptionSet.AddOptions(constNone);
                }
                else
                {
                    cryptoAlgorithm.OptionSet.Clear();
                }

                // add real valid key algorithms
                foreach (string keyType in algoList)
                {
                    // Keys of types B, A, B with both allowed sort to A, B, B, and the check adds
                    // A and B once each.
                    if (cryptoAlgorithm.OptionSet.Contains(keyType) == false
                        && m_validAlgorithms.Contains(keyType))
                    {
                        cryptoAlgorithm.OptionSet.Add(keyType);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the names of local keys whose type matches the chosen algorithm, then settles
        /// which key is in use and which key object is selected.
        /// </summary>
        public void BuildKeyList()
        {
            IStringEnum cryptoAlgorithm = GetCryptoAlgorithm();
            IStringEnum tekId = m_WaveformManager.GetStringEnum("KeyName");

            tekId.OptionSet.Clear();
            m_keys.FindAll(key=> ((key.KeyType).ToString() == cryptoAlgorithm.Value)).
                ForEach(key => tekId.OptionSet.Add(key.Name));

            if (tekId.OptionSet.Count > 0)
            {
                tekId.Default = tekId.OptionSet[0];

                //First load, initialize currentInUse state.
                if ( string.IsNullOrEmpty(m_currentKeyInUse) )
                {
                    m_previousKeyInUse = m_currentKeyInUse;
                    m_currentKeyInUse = tekId.Default;
                }
                else if (m_currentKeyInUse != tekId.Value)
                {
                    //Handle key removed cases, wound have caused the KeyName prop to 
                    //use a default value.
                    if (m_keys.Find(key => { return key.Name == m_currentKeyInUse; }) == null)
                    {
                        ITEK selectedKey = m_keys.Find(key => { return key == m_selectedKey; });
                        if (selectedKey != null)
                        {
                            tekId.Value = selectedKey.Name;
                        }
                    }

                    //basic failsafety...
                    KeyNameChanged();                    
                }

                m_selectedKey = m_keys.Find(key => { return key.Name == tekId.Value; });
            }
            else
            {
                // With no matching keys, KeyName gets a single empty option and an empty default.
                tekId.OptionSet.AddOptions(new string[]{string.Empty});
                tekId.Default = string.Empty;
            }
        }

        /// <summary>
        /// Unregisters the old key when the name changed, then registers the new one if KeyName
        /// applies, and records the old name for rollback.
        /// </summary>
        public void KeyNameChanged()
        {
            if (m_KeyManager != null)
            {
                string newValue = m_WaveformManager.GetPropertyValue("KeyName");

                if (!string.IsNullOrEmpty(m_currentKeyInUse) && (m_currentKeyInUse != newValue))
                {
                    UnregisterKey(m_currentKeyInUse);
                }

                if (m_WaveformManager.IsApplicable("KeyName"))
                {
                    this.RegisterKey(newValue);
                }

                // Previous is updated only on a real change: current K1 and new K2 give previous
                // K1 and current K2.
                if (m_currentKeyInUse != newValue)
                {
                    m_previousKeyInUse = m_currentKeyInUse;
                }
                m_currentKeyInUse = newValue;
            }
        }

        public void UnregisterKey()
        {
            if (m_WaveformManager.PropertyBag.HasProperty("KeyName"))
            {
                this.UnregisterKey(m_WaveformManager.GetStringEnum("KeyName").ToString());
            }
        }

        /// <summary>
        /// Takes back this waveform's use of the first key with that name and tells only the first
        /// RF7800S member station; an empty name does nothing.
        /// </summary>
        private void UnregisterKey(string keyName)
        {
            if ((m_KeyManager != null)  && (!string.IsNullOrEmpty(keyName)))
            {
                foreach (ITEK key in m_KeyManager.Keys)
                {
                    if (key.Name == keyName)
                    {
                        key.UnregisterUser(ExtendedWaveform);

                        foreach (IStation station in ExtendedWaveform.GetAssociatedNetwork().MemberStations)
                        {
                            if (station is IAbstractRF7800SStation)
                            {
                                ((IAbstractRF7800SStation)station).KeyRemoved(key);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }

        public void RegisterKey()
        {
            if (m_WaveformManager.IsApplicable("KeyName"))
            {
                this.RegisterKey(m_WaveformManager.GetStringEnum("KeyName").ToString());
            }
        }

        /// <summary>
        /// Mirror of UnregisterKey: registers this waveform as a user of the first key with that
        /// name and reports it to the first RF7800S member station.
        /// </summary>
        private void RegisterKey(string keyName)
        {
            if ((m_KeyManager != null) && (!string.IsNullOrEmpty(keyName)))
            {                
                foreach (ITEK key in m_KeyManager.Keys)
                {
                    if (key.Name == keyName)
                    {
                        key.RegisterUser(ExtendedWaveform);

                        foreach (IStation station in ExtendedWaveform.GetAssociatedNetwork().MemberStations)
                        {
                            if (station is IAbstractRF7800SStation)
                            {                                
                                ((IAbstractRF7800SStation)station).KeyAdded(key);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Waveforms name this property CryptoAlgorithm or CryptoModeAlgorithm; the second is tried
        /// only when the first is absent, and null comes back if neither exists.
        /// </summary>
        private IStringEnum GetCryptoAlgorithm()
        {
            IStringEnum cryptoAlgorithm = m_WaveformManager.GetStringEnum("CryptoAlgorithm");
            if (cryptoAlgorithm == null)
            {
                cryptoAlgorithm = m_WaveformManager.GetStringEnum("CryptoModeAlgorithm");
            }

            return cryptoAlgorithm;
        }
	}
}
