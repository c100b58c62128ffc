using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Schema;

namespace TorteMex.SUS.Utility
{
    /// <summary>
    /// This class is used to provide access to fill file parameters that are defined
    /// by the xml schema.
    /// </summary>
    public class FillFileParameters
    {
        #region Type definitions from xml schema

        /// <summary>
        /// The name of the integer type that defines the valid set of
        /// ranges.  For example, the valid set of ranges for
        /// a URC2000 are { 5, 10, 20, 30, 40, 50 }.
        /// </summary>
        private const string RangeTypeName = "saRangeType";

        /// <summary>
        /// The name of the integer type that defines the valid set of
        /// intervals.  For example, the valid set of intervals for
        /// a URC2000 are { 15, 20, 25, 30, 35 }.
        /// </summary>
        private const string IntervalTypeName = "saIntervalType";

        /// <summary>
        /// The name of the integer type that defines the valid set of
        /// frequencies.  For example, the valid set of frequencies for
        /// a URC2000 are 30MHz to 88MHz.
        /// </summary>
        private const string FrequencyTypeName = "freqType";

        /// <summary>
        /// The name of the string type that defines the valid format for a key value.
        /// </summary>
        private const string KeyValueTypeName = "keyType";

        /// <summary>
        /// The name of the string type that defines the valid format for a key tag.
        /// </summary>
        private const string KeyNameTypeName = "keyTagType";

        /// <summary>
        /// The name of the string type that defines the valid format for a echelon.
        /// </summary>
        private const string EchelonIdTypeName = "echelonType";

        /// <summary>
        /// The name of the string type that defines the valid format for a role.
        /// </summary>
        private const string RoleIdTypeName = "roleIdType";

        /// <summary>
        /// The name of the string type that defines the valid format for a station name.
        /// </summary>
        private const string StationTypeName = "configIdType";

        /// <summary>
        /// The name of the string type that defines the valid format for a SA Flag.
        /// </summary>
        private const string FlagTypeName = "saFlagType";

        /// <summary>
        /// The name of the string type that defines the valid format for a SA Symbol.
        /// </summary>
        private const string SymbolTypeName = "saMil2525Type";

        /// <summary>
        /// The name of the string type that defines the valid format for a Net.
        /// </summary>
        private const string NetNameTypeName = "netNameType";

        /// <summary>
        /// The name of the string type that defines the valid format for a bandwidth.
        /// </summary>
        private const string BandwidthTypeName = "bandwidthType";

        /// <summary>
        /// The name of the string type that defines the valid format for a power.
        /// </summary>
        private const string PowerTypeName = "powerType";
        /// <summary>
        /// The name of the string type that defines the valid format for a VOX Group.
        /// </summary>
        private const string VoxGroupTypeName = "voxGroupType";

        /// <summary>
        /// The name of the string type that defines the valid format for a SA Voice Group.
        /// </summary>
        private const string SaVoiceGroupTypeName = "saVoiceGroupType";
        /// <summary>
        /// The name of the string type that defines the valid format for a SA Auto Group.
        /// </summary>
        private const string SaAutoGroupTypeName = "saAutoGroupType";

        /// <summary>
        /// The name of the string type that defines the valid format for a PTT Function.
        /// </summary>
        private const string PttFunctionTypeName = "pttFunctionType";
        /// <summary>
        /// The name of the string type that defines the valid format for a PTT Group.
        /// </summary>
        private const string PttGroupTypeName = "pttGroupType";
        /// <summary>
        /// The name of the string type that defines the valid format for a key algorithm.
        /// </summary>
        private const string KeyAlgorithmTypeName = "algoType";

        #endregion

        #region Defines for the Fill File XML schema

        /// <summary>
        /// The default <see cref="string">string</see> value for "symbol" attribute in the fill file element
        /// of assignment node element for a Net element.
        /// </summary>
        public static readonly string DefaultSymbol = string.Empty;

        /// <summary>
        /// The default <see cref="string">string</see> value for "flag" attribute in the fill file element
        /// of assignment node element for a Net element.
        /// </summary>
        public static readonly string DefaultFlag = string.Empty;

        /// <summary>
        /// The path separator string in the fill file paths (xpath).
        /// </summary>
        public const string PathSeparator = "/";

        /// <summary>
        /// The top-level fill file element property.
        /// </summary>
        public const string FillNodeName = "radio-fill";

        /// <summary>
        /// The net element property in the fill file element.
        /// </summary>
        public const string NetNodeName = "net";

        /// <summary>
        /// The net element name attribute property in the fill file element.
        /// </summary>
        public const string NetNodeNameAttributeName = "name";

        /// <summary>
        /// The key element name attribute property in the fill file element.
        /// </summary>
        public const string KeyNodeName = "key";

        /// <summary>
        /// The key element tag attribute property in the fill file element.
        /// </summary>
        public const string KeyNodeTagAttributeName = "tag";

        /// <summary>
        /// The power element name attribute property in the fill file element.
        /// </summary>
        public const string PowerNodeName = "power";

        /// <summary>
        /// The breakin element name attribute property in the fill file element.
        /// </summary>
        public const string BreakinNodeName = "breakin";

        /// <summary>
        /// The power element level attribute property in the fill file element.
        /// </summary>
        public const string PowerNodeLevelAttributeName = "level";

        /// <summary>
        /// The ptt element name attribute property in the fill file element.
        /// </summary>
        public const string PttNodeName = "ptt";

        /// <summary>
        /// The attribute of PTT Node that holds the Address value.
        /// </summary>
        public const string PttNodeNumberAttributeName = "num";

        /// <summary>
        /// The attribute of PTT Node that holds the Function value.
        /// </summary>
        public const string PttNodeFunctionAttributeName = "func";

        /// <summary>
        /// The attribute of PTT Node that holds the Grouper value.
        /// </summary>
        public const string PttNodeGroupAttributeName = "group";

        /// <summary>
        /// The band element name attribute property in the fill file element.
        /// </summary>
        public const string BandNodeName = "band";

        /// <summary>
        /// The bind element width attribute property in the fill file element.
        /// </summary>
        public const string BandNodeWidthAttributeName = "width";

        /// <summary>
        /// The freq element name attribute property in the fill file element.
        /// </summary>
        public const string FrequencyNodeName = "freq";

        /// <summary>
        /// The narrow bandwith rx frequency element name attribute property in the fill file element.
        /// </summary>
        public const string RxFrequencyNodeName = "rx";

        /// <summary>
        /// The narrow bandwith tx frequency element name attribute property in the fill file element.
        /// </summary>
        public const string TxFrequencyNodeName = "tx";

        /// <summary>
        /// The wide bandwith frequency element name attribute property in the fill file element.
        /// </summary>
        public const string PrimaryFrequencyNodeName = "primary";

        /// <summary>
        /// The frequency of the node that will have frequency values.
        /// </summary>
        public const string FrequencyNodeFrequencyAttributeName = "freq";

        /// <summary>
        /// The slot element name attribute property in the fill file element.
        /// </summary>
        public const string SlotNodeName = "slot";

        /// <summary>
        /// The slot element map attribute property in the fill file element.
        /// </summary>
        public const string SlotNodeMapAttributeName = "map";

        /// <summary>
        /// The data element name attribute property in the fill file element.
        /// </summary>
        public const string DataNodeName = "data";

        /// <summary>
        /// The limit element name attribute property in the fill file element.
        /// </summary>
        public const string LimitNodeName = "limit";

        /// <summary>
        /// The limit element slots attribute property in the fill file element.
        /// </summary>
        public const string LimitNodeSlotsAttributeName = "slots";

        /// <summary>
        /// The data-group element name attribute property in the fill file element.
        /// </summary>
        public const string DataGroupNodeName = "data-group";

        /// <summary>
        /// The data-group element tag number property in the fill file element.
        /// </summary>
        public const string DataGroupNodeNumberAttributeName = "num";

        /// <summary>
        /// The config element name attribute property in the fill file element.
        /// </summary>
        public const string StationNodeName = "config";

        /// <summary>
        /// The config element nn attribute property in the fill file element.
        /// </summary>
        public const string StationNodeNameAttributeName = "id";

        /// <summary>
        /// The sa element name attribute property in the fill file element.
        /// </summary>
        public const string SaNodeName = "sa";

        /// <summary>
        /// The sa element voice group attribute property in the fill file element.
        /// </summary>
        public const string SaNodeVoiceGroupAttributeName = "voice-group";

        /// <summary>
        /// The SA element Automatic group assignment attribute property in the fill file element.
        /// </summary>
        public const string SaNodeAutoGroupAttributeName = "auto-group";

        /// <summary>
        /// The sa element interval attribute property in the fill file element.
        /// </summary>
        public const string SaNodeIntervalAttributeName = "interval";

        /// <summary>
        /// The sa element range attribute property in the fill file element.
        /// </summary>
        public const string SaNodeRangeAttributeName = "range";

        /// <summary>
        /// The sa element mil-std-2525 symbol attribute property in the fill file element.
        /// </summary>
        public const string SaNodeSymbolAttributeName = "symbol";

        /// <summary>
        /// The sa element flag symbol attribute property in the fill file element.
        /// </summary>
        public const string SaNodeFlagAttributeName = "flag";

        /// <summary>
        /// The switch element name attribute property in the fill file element.
        /// </summary>
        public const string SwitchNodeName = "switch";

        /// <summary>
        /// The position element name attribute property in the fill file element.
        /// </summary>
        public const string SwitchNodePositionAttributeName = "pos";

        /// <summary>
        /// The net element name attribute property in the fill file element.
        /// </summary>
        public const string SwitchNodeNetAttributeName = "net";

        /// <summary>
        /// The covert element name attribute property in the fill file element.
        /// </summary>
        public const string SwitchNodeCovertAttributeName = "covert";
        /// <summary>
        /// The VOX Group element name attribute property in the fill file element.
        /// </summary>
        public const string VoxGroupNodeName = "vox-group";

        /// <summary>
        /// The VOX Group element name attribute property in the fill file element.
        /// </summary>
        public const string VoxGroupNameAttributeName = "name";

        #endregion

        #region Default values

        /// <summary>
        /// The default <see cref="string">string</see> value for the "name"
        /// attribute in the net element.
        /// </summary>
        public const string DefaultNetName = "NewNet";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "name"
        /// attribute in the key element.
        /// </summary>
        public const string DefaultKeyTag = "";                     // empty by default

        /// <summary>
        /// The default <see cref="string">string</see> value for the "level"
        /// attribute in the power element.
        /// </summary>
        public const int DefaultPowerLevel = 2;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "freq"
        /// attribute in the freq element.
        /// </summary>
        public const int DefaultRxFrequency = 360000000;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "freq"
        /// attribute in the freq element.
        /// </summary>
        public const int DefaultTxFrequency = 360000000;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "width"
        /// attribute in the band element.
        /// </summary>
        public const string DefaultNarrowBandwidth = "narrow25";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "map"
        /// attribute in the slot element.
        /// </summary>
        public const string DefaultSlotMap = "111222";              // 1 repeated 3 times, 2 repeated 3 times

        /// <summary>
        /// The default <see cref="string">string</see> value for the "slots"
        /// attribute in the limit element.
        /// </summary>
        public const int DefaultDataLimitSlots = 0;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "num"
        /// attribute in the data-group element.
        /// </summary>
        public const int DefaultDataShareGroup = 0;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "freq"
        /// attribute in the freq element.
        /// </summary>
        public const int DefaultPrimaryFrequency = 366000000;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "width"
        /// attribute in the band element.
        /// </summary>       
        public const string DefaultWideBandwidth = "wide500";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "func"
        /// attribute in the switch element.
        /// </summary>
        public const string DefaultPttFunction = "none";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "group"
        /// attribute in the switch element.
        /// </summary>
        public const string DefaultPttGroup = "none";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "name"
        /// attribute in the station element.
        /// </summary>
        public const string DefaultStationName = "NewStation";
        /// <summary>
        /// The default <see cref="string">string</see> value for the "auto-group"
        /// attribute in the sa element.
        /// </summary>
        public const string DefaultSaAutoGroup = "talk1";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "voice-group"
        /// attribute in the sa element.
        /// </summary>
        public const string DefaultSaVoiceGroup = "talk1";

        /// <summary>
        /// The default <see cref="string">string</see> value for the "interval"
        /// attribute in the sa element.
        /// </summary>
        public const int DefaultInterval = 0;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "range"
        /// attribute in the sa element.
        /// </summary>
        public const int DefaultRange = 0;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "pos"
        /// attribute in the switch element.
        /// </summary>
        public const int DefaultPosition = 0;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "assignment"
        /// attribute in the switch element.
        /// </summary>
        public const bool DefaultAssignment = false;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "covert"
        /// attribute in the switch element.
        /// </summary>
        public const bool DefaultCovert = true;

        /// <summary>
        /// The default <see cref="string">string</see> value for the "net"
        /// attribute in the switch element.
        /// </summary>
        public static readonly string DefaultNet = DefaultNetName;
        /// <summary>
        /// The default <see cref="string">string</see> value for the "group"
        /// attribute in the vox-group element.
        /// </summary>
        public static readonly string DefaultVoxGroup = "talk1";

        #endregion

        #region ranges and intervals

        /// <summary>
        /// Maximum SA range
        /// </summary>
        private int maxRange;

        /// <summary>
        /// Minimum SA range
        /// </summary>
        private int minRange;

        /// <summary>
        /// Maximum SA interval
        /// </summary>
        private int maxInterval;

        /// <summary>
        /// Minimum SA interval
        /// </summary>
        private int minInterval;

        /// <summary>
        /// Maximum frequency to be entered in frequency combo boxes
        /// </summary>
        private int maxFrequency;

        /// <summary>
        /// Minimum frequency to be entered in frequency combo boxes
        /// </summary>
        private int minFrequency;

        /// <summary>
        /// Length a short key value string must have
        /// </summary>
        private int shortKeyValueLength;

        /// <summary>
        /// Length a long key value string must have
        /// </summary>
        private int longKeyValueLength;

        /// <summary>
        /// Max length allowed for key names/tags
        /// </summary>
        private int maxKeyNameLength;

        /// <summary>
        /// Max length allowed for Echelon
        /// </summary>
        private int maxEchelonIdLength;

        /// <summary>
        /// Max length allowed for Role
        /// </summary>
        private int maxRoleIdLength;

        /// <summary>
        /// Max length allowed for a station name
        /// </summary>
        private int maxStationNameLength;

        /// <summary>
        /// Max length allowed for a AS Flag
        /// </summary>
        private int maxFlagLength;

        /// <summary>
        /// Max length allowed for a AS Symbol
        /// </summary>
        private int maxSymbolLength;

        /// <summary>
        /// Max length allowed for a Net Name
        /// </summary>
        private int maxNetNameLength;

        public int MaxRange
        {
            get { return maxRange; }
        }

        public int MinRange
        {
            get { return minRange; }
        }

        public int MaxInterval
        {
            get { return maxInterval; }
        }

        public int MinInterval
        {
            get { return minInterval; }
        }

        public int MaxFrequency
        {
            get { return maxFrequency; }
        }

        public int MinFrequency
        {
            get { return minFrequency; }
        }

        public int ShortKeyValueLength
        {
            get { return shortKeyValueLength; }
        }

        public int LongKeyValueLength
        {
            get { return longKeyValueLength; }
        }

        public int MaxKeyNameLength
        {
            get { return maxKeyNameLength; }
        }

        public int MaxEchelonIdLength
        {
            get { return maxEchelonIdLength; }
        }

        public int MaxRoleIdLength
        {
            get { return maxRoleIdLength; }
        }

        public int MaxStationNameLength
        {
            get { return maxStationNameLength; }
        }

        public int MaxFlagLength
        {
            get { return maxFlagLength; }
        }

        public int MaxSymbolLength
        {
            get { return maxSymbolLength; }
        }
        public int MaxNetNameLength
        {
            get { return maxNetNameLength; }
        }

        #endregion


        private static FillFileParameters theParameters = null;
        
        /// <summary>
        /// The fill file schema 
        /// </summary>        
        private XmlSchemaSet fillFileSchemaSet;

        /// <summary>
        /// The list of allowable bandwidths defined in the fill file schema
        /// </summary>
        private List<string> allowableBandwidths;

        /// <summary>
        /// The list of allowable power levels defined in the fill file schema
        /// </summary>
        private List<string> allowablePowerLevels;

        /// <summary>
        /// The list of allowable VOX Groups defined in the fill file schema
        /// </summary>
        private List<string> allowableVoxGroups;

        /// <summary>
        /// The list of allowable SA Voice Groups defined in the fill file schema
        /// </summary>
        private List<string> allowableSaVoiceGroups;
        /// <summary>
        /// The list of allowable SA Auto Groups defined in the fill file schema
        /// </summary>
        private List<string> allowableSaAutoGroups;

        /// <summary>
        /// The list of allowable PTT Functions defined in the fill file schema
        /// </summary>
        private List<string> allowablePttFunctions;

        /// <summary>
        /// The list of allowable Algorithm types defined in the fill file schema
        /// </summary>
        private List<string> allowableAlgoTypes;

        /// <summary>
        /// The list of allowable PTT Groups defined in the fill file schema
        /// </summary>
        private List<string> allowablePttGroups;

        /// <summary>
        /// The maximum number of Switch PTT Settings defined in the fill file schema
        /// </summary>
        private int maxSwitchPttSettings;

        /// <summary>
        /// The minimum number of Switch PTT Settings defined in the fill file schema
        /// </summary>
        private int minSwitchPttSettings;

        /// <summary>
        /// The maximum number of Net PTT Settings defined in the fill file schema
        /// </summary>
        private int maxNetPttSettings;

        /// <summary>
        /// The minimum number of Net PTT Settings defined in the fill file schema
        /// </summary>
        private int minNetPttSettings;

        /// <summary>
        /// The maximum number of Nets defined in the fill file schema
        /// </summary>
        private int maxNumberOfNets;

        /// <summary>
        /// The minimum number of Nets defined in the fill file schema
        /// </summary>
        private int minNumberOfNets;

        /// <summary>
        /// The maximum number of Stations allowed by the fill file schema
        /// </summary>
        private int maxNumberOfStations;

        /// <summary>
        /// The minimum number of Stations allowed by the fill file schema
        /// </summary>
        private int minNumberOfStations;

        /// <summary>
        /// The maximum number of Switches allowed by the fill file schema
        /// </summary>
        private int maxNumberOfSwitches;

        /// <summary>
        /// The minimum number of Switch allowed by the fill file schema
        /// </summary>
        private int minNumberOfSwitches;

        public int MinNetPttSettings
        {
            get { return minNetPttSettings; }
        }

        public int MinNumberOfNets
        {
            get { return minNumberOfNets; }
        }

        public int MaxNumberOfNets
        {
            get { return maxNumberOfNets; }
        }

        public int MaxNumberOfStations
        {
            get { return maxNumberOfStations; }
        }

        public int MinNumberOfSwitches
        {
            get { return minNumberOfSwitches; }
        }

        public int MaxNumberOfSwitches
        {
            get { return maxNumberOfSwitches; }
        }

        public int MaxNetPttSettings
        {
            get { return maxNetPttSettings; }
        }

        public int MaxSwitchPttSettings
        {
            get { return maxSwitchPttSettings; }
        }

        public int MinSwitchPttSettings
        {
            get { return minSwitchPttSettings; }
        }

        public int MinNumberOfStations
        {
            get { return minNumberOfStations; }
        }
                
        public List<string> AllowablePttFunctions
        {
            get { return allowablePttFunctions; }
        }

        public List<string> AllowablePttGroups
        {
            get { return allowablePttGroups; }
        }

        public List<string> AllowableBandwidths
        {
            get { return allowableBandwidths; }
        }

        public List<string> AllowableVoxGroups
        {
            get { return allowableVoxGroups; }
        }

        public List<string> AllowableSaVoiceGroups
        {
            get { return allowableSaVoiceGroups; }
        }
        public List<string> AllowableSaAutoGroups
        {
            get { return allowableSaAutoGroups; }
        }

        public List<string> AllowablePowerLevels
        {
            get { return allowablePowerLevels; }
        }

        public List<string> AllowableAlgoTypes
        {
            get { return allowableAlgoTypes; }
        }

        /// <summary>
        /// Every call builds a new instance and re-reads and recompiles both schema files from
        /// disk. Callers holding an older instance keep its values.
        /// </summary>
        public static FillFileParameters GetInstance()
        {
            // force a re-read of the schema every time we get an
            // instance of this object
            theParameters = null;
            theParameters = new FillFileParameters();
            return theParameters;
        }


        /// <summary>
        /// The order matters: the datatypes schema is added before the fill schema, which uses its
        /// types. Each path is appended to ApplicationHelper.SchemaPath, so they start with a
        /// separator.
        /// </summary>
        private readonly string[] schemaFilePaths = { "/SPRDatatypes.xsd", "/xmlfillschema.xsd" };

        /// <summary>
        /// Private constructo for the singleton object
        /// </summary>
        private FillFileParameters()
        {
            fillFileSchemaSet = new XmlSchemaSet();

            for (int i = 0; i < schemaFilePaths.Length; i++)
            {
                fillFileSchemaSet.Add(null, System.Xml.XmlReader.Create(ApplicationHelper.SchemaPath + schemaFilePaths[i]));
            }
            // Compile must run before lookups, because GlobalTypes and GlobalElements are only
            // populated after compilation. A schema error here throws out of the constructor.
            fillFileSchemaSet.Compile();

            allowableBandwidths = new List<string>();
            allowablePowerLevels = new List<string>();
            allowableVoxGroups = new List<string>();
            allowableSaVoiceGroups = new List<string>();
            allowableSaAutoGroups = new List<string>();
            allowablePttFunctions = new List<string>();
            allowablePttGroups = new List<string>();
            allowableAlgoTypes = new List<string>();

            // The lists must be created before the import, which only appends to them.
            ImportSchemaParameters();
        }

        private XmlSchemaSimpleType GetSimpleType(string typeName)
        {
            // Types are looked up by unqualified name, so they must be declared in a schema with
            // no target namespace.
            XmlSchemaSimpleType simpleType = fillFileSchemaSet.GlobalTypes[new System.Xml.XmlQualifiedName(typeName)] as XmlSchemaSimpleType;
            // A missing type is logged and shown to the user, and then null is returned anyway.
            // The getters called next dereference it, so the constructor still fails after the
            // dialog.
            if (simpleType == null)
            {
                string errorMessage = string.Format("Type '{0}' does not exist in the current schema.", typeName);
                Logger.Log(LogLevel.Info_Critical, "Missing schema type: " + errorMessage);
                MessageBox.Show(errorMessage, "Schema Error");
            }
            return simpleType;
        }

        /// <summary>
        /// Get the maximum allowed length for a simple string type definition
        /// </summary>
        /// <param name="simpleType"></param>
        /// <returns></returns>
        private int GetMaximumLength(XmlSchemaSimpleType simpleType)
        {
            int maxLength = 0;

            XmlSchemaSimpleTypeRestriction simpleTypeRestriction =
                simpleType.Content as XmlSchemaSimpleTypeRestriction;

            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaFacet facet = (XmlSchemaFacet)obj;
                XmlSchemaMaxLengthFacet maxLengthFacet = facet as XmlSchemaMaxLengthFacet;
                if (maxLengthFacet != null)
                {
                    maxLength = int.Parse(maxLengthFacet.Value);
                    break;
                }
            }
            return maxLength;
        }

        /// <summary>
        /// Get the minimum allowed length for a simple string type definition
        /// </summary>
        /// <param name="simpleType"></param>
        /// <returns></returns>
        private int GetMinimumLength(XmlSchemaSimpleType simpleType)
        {
            int minLength = 0;

            XmlSchemaSimpleTypeRestriction simpleTypeRestriction =
                simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaFacet facet = (XmlSchemaFacet)obj;
                XmlSchemaMinLengthFacet minLengthFacet = facet as XmlSchemaMinLengthFacet;
                if (minLengthFacet != null)
                {
                    minLength = int.Parse(minLengthFacet.Value);
                    break;
                }
            }
            return minLength;
        }

        /// <summary>
        /// Get the maximum allowed value for a simple numeric type definition
        /// </summary>
        /// <param name="simpleType"></param>
        /// <returns></returns>
        private int GetMaximumValue(XmlSchemaSimpleType simpleType)
        {
            int max = 0;

            XmlSchemaSimpleTypeRestriction simpleTypeRestriction =
                simpleType.Content as XmlSchemaSimpleTypeRestriction;

            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaFacet facet = (XmlSchemaFacet)obj;
                XmlSchemaMaxInclusiveFacet maxInclusiveFacet = facet as XmlSchemaMaxInclusiveFacet;
                if (maxInclusiveFacet != null)
                {
                    max = int.Parse(maxInclusiveFacet.Value);
                    break;
                }
            }
            return max;
        }

        /// <summary>
        /// Get the minimum allowed value for a simple numeric type definition
        /// </summary>
        /// <param name="simpleType"></param>
        /// <returns></returns>
        private int GetMinimumValue(XmlSchemaSimpleType simpleType)
        {
            int min = 0;

            XmlSchemaSimpleTypeRestriction simpleTypeRestriction =
                simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaFacet facet = (XmlSchemaFacet)obj;
                XmlSchemaMinInclusiveFacet minInclusiveFacet = facet as XmlSchemaMinInclusiveFacet;
                if (minInclusiveFacet != null)
                {
                    min = int.Parse(minInclusiveFacet.Value);
                    break;
                }
            }
            return min;
        }

        private void ImportSchemaParameters()
        {
            #region ranges and intervals
            XmlSchemaSimpleType simpleType = GetSimpleType(FrequencyTypeName);
            maxFrequency = GetMaximumValue(simpleType);
            minFrequency = GetMinimumValue(simpleType);

            simpleType = GetSimpleType(IntervalTypeName);
            maxInterval = GetMaximumValue(simpleType);
            minInterval = GetMinimumValue(simpleType);

            simpleType = GetSimpleType(RangeTypeName);
            maxRange = GetMaximumValue(simpleType);
            minRange = GetMinimumValue(simpleType);
            #endregion ranges and intervals

            // station name
            simpleType = GetSimpleType(StationTypeName);
            maxStationNameLength = GetMaximumLength(simpleType);

            // Role
            simpleType = GetSimpleType(RoleIdTypeName);
            maxRoleIdLength = GetMaximumLength(simpleType);

            // Echelon
            simpleType = GetSimpleType(EchelonIdTypeName);
            maxEchelonIdLength = GetMaximumLength(simpleType);

            // key tags
            simpleType = GetSimpleType(KeyNameTypeName);
            maxKeyNameLength = GetMaximumLength(simpleType);
            
            // key values
            simpleType = GetSimpleType(KeyValueTypeName);
            // The schema's length facets count bytes of the key value, while the edited key value
            // is a hex string with two characters per byte. So both lengths are doubled here. For
            // example, a maxLength of 16 becomes a required long key length of 32 characters.
            longKeyValueLength = GetMaximumLength(simpleType) * 2;
            // The short key length comes from the minLength facet and is doubled the same way.
            // With a minLength of 8, a short key value must be 16 characters long.
            shortKeyValueLength = GetMinimumLength(simpleType) * 2;

            // Net Name
            simpleType = GetSimpleType(NetNameTypeName);
            maxNetNameLength = GetMaximumLength(simpleType);

            // Symbol
            simpleType = GetSimpleType(SymbolTypeName);
            maxSymbolLength = GetMaximumLength(simpleType);

            // Flag
            simpleType = GetSimpleType(FlagTypeName);
            maxFlagLength = GetMaximumLength(simpleType);

            // bandwidths
            simpleType = GetSimpleType(BandwidthTypeName);
            XmlSchemaSimpleTypeRestriction simpleTypeRestriction =
                simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                // This is a direct cast, so every facet of the bandwidth type must be an
                // enumeration. Any other facet, such as a length or pattern, throws
                // InvalidCastException and stops construction.
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowableBandwidths.Add(facet.Value);
            }

            // power levels
            simpleType = GetSimpleType(PowerTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            // Starting with minimum at 1 and maximum at 0 means the loop below adds nothing when
            // the power type has no inclusive bounds, so the list stays empty. If only
            // maxInclusive is present, levels run from 1 up to that maximum.
            int minimum = 1;
            int maximum = 0;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                if (obj is XmlSchemaMinInclusiveFacet)
                {
                    minimum = int.Parse(((XmlSchemaMinInclusiveFacet)obj).Value);
                }
                else if (obj is XmlSchemaMaxInclusiveFacet)
                {
                    maximum = int.Parse(((XmlSchemaMaxInclusiveFacet)obj).Value);
                }
            }
            // Power levels are listed as every whole number between the two bounds, inclusive,
            // converted to strings. For example, bounds 1 and 4 give "1", "2", "3", "4".
            for (int i = minimum; i <= maximum; i++)
            {
                allowablePowerLevels.Add(i.ToString());
            }

            // VOX Group names
            simpleType = GetSimpleType(VoxGroupTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowableVoxGroups.Add(facet.Value);
            }

            // SA Voice Group names
            simpleType = GetSimpleType(SaVoiceGroupTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowableSaVoiceGroups.Add(facet.Value);
            }
            // SA Auto Group names
            simpleType = GetSimpleType(SaAutoGroupTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowableSaAutoGroups.Add(facet.Value);
            }
            //SPR custom objects
            XmlSchemaElement radiofillSchemaElement = fillFileSchemaSet.GlobalElements[new System.Xml.XmlQualifiedName(FillNodeName)] as XmlSchemaElement;

            //Get occurance information for Station element
            XmlSchemaElement stationElement = GetChildElementInSequence(radiofillSchemaElement, StationNodeName);
            XmlSchemaElement switchElement = GetChildElementInSequence(stationElement, SwitchNodeName);

            XmlSchemaElement schemaPttElement = GetChildElementInSequence(switchElement, PttNodeName);   
             
            // MaxOccurs is a decimal. A value of "unbounded" in the schema is decimal.MaxValue,
            // and casting that to int throws OverflowException, so each of these elements needs a
            // finite maxOccurs.
            maxSwitchPttSettings = (int)schemaPttElement.MaxOccurs;
            minSwitchPttSettings = (int)schemaPttElement.MinOccurs;

            // Get occurance information for the Net element
            XmlSchemaElement netElement = GetChildElementInSequence(radiofillSchemaElement, NetNodeName);
            XmlSchemaElement netPttElement = GetChildElementInSequence(netElement, PttNodeName);

            maxNetPttSettings = (int)netPttElement.MaxOccurs;
            minNetPttSettings = (int)netPttElement.MinOccurs;

            maxNumberOfNets = (int)netElement.MaxOccurs;
            minNumberOfNets = (int)netElement.MinOccurs;

            maxNumberOfStations = (int)stationElement.MaxOccurs;
            minNumberOfStations = (int)stationElement.MinOccurs;

            maxNumberOfSwitches = (int)switchElement.MaxOccurs;
            minNumberOfSwitches = (int)switchElement.MinOccurs;

            // PTT Function
            simpleType = GetSimpleType(PttFunctionTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowablePttFunctions.Add(facet.Value);
            }

            // PTT Group
            simpleType = GetSimpleType(PttGroupTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowablePttGroups.Add(facet.Value);
            }

            // Encryption Algorithms
            simpleType = GetSimpleType(KeyAlgorithmTypeName);
            simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;
            foreach (XmlSchemaObject obj in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = (XmlSchemaEnumerationFacet)obj;
                allowableAlgoTypes.Add(facet.Value);
            }
        }

        private XmlSchemaElement GetChildElementInSequence(XmlSchemaElement theElement, string childName)
        {
            // This expects the element to carry an inline anonymous complex type whose particle is
            // a sequence. A named type reference or an all/choice particle leaves complexType or
            // seq null, and the lines below then throw.
            XmlSchemaComplexType complexType = theElement.SchemaType as XmlSchemaComplexType;
            XmlSchemaSequence seq = complexType.Particle as XmlSchemaSequence;

            XmlSchemaElement childElement = null;
            // If no item matches, the last element examined is returned rather than null. Callers
            // therefore get a wrong element instead of an error when the name is missing.
            foreach (XmlSchemaObject obj in seq.Items)
            {
                if (obj is XmlSchemaElement)
                {
                    childElement = obj as XmlSchemaElement;
                    if (childElement != null)
                    {
                        if (childElement.Name.Equals(childName))
                        {
                            break;
                        }
                    }
                }
                else if (obj is XmlSchemaChoice)
                {
                    // Finds in a child tag of the radio-fill that is part of a <choice>
                    XmlSchemaChoice choice = obj as XmlSchemaChoice;
                    if (choice != null)
                    {
                        childElement = GetChildElementInChoice(choice, childName);

                        // GetChildElementInChoice returns null when the choice holds no elements,
                        // and this dereference then throws NullReferenceException.
                        if (childElement.Name.Equals(childName))
                        {
                            break;
                        }
                    }
                }
            }

            return childElement;
        }

        /// <summary>
        /// This returns the matching element, or the last element in the choice if nothing matches,
        /// or null when the choice holds no elements. Nested choices and sequences are not
        /// searched.
        /// </summary>
        private XmlSchemaElement GetChildElementInChoice(XmlSchemaChoice theChoice, string childName)
        {
            XmlSchemaElement childElement = null;

            foreach (XmlSchemaObject obj in theChoice.Items)
            {
                if (obj is XmlSchemaElement)
                {
                    childElement = obj as XmlSchemaElement;
                    if (childElement != null)
                    {
                        if (childElement.Name.Equals(childName))
                        {
                            break;
                        }
                    }
                }
            }

            return childElement;

        }

    }
}
