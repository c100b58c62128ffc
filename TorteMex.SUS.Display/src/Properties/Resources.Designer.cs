namespace TorteMex.SUS.Display.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TorteMex.SUS.Display.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static System.Drawing.Bitmap BadGpsIndicator {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BadGpsIndicator", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryFiveSegmentsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryFiveSegmentsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryFourSegmentsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryFourSegmentsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryOneSegmentImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryOneSegmentImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryThreeSegmentsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryThreeSegmentsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryTwoSegmentsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryTwoSegmentsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap BatteryZeroSegmentsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BatteryZeroSegmentsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Disabled {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disabled", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Enabled {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Enabled", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Failure {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Failure", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap GoodGpsIndicator {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("GoodGpsIndicator", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap HomeImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("HomeImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap MedicBeaconImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("MedicBeaconImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap MessagingImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("MessagingImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PositionsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PositionsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PreferencesImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PreferencesImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PrivilegedModeImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PrivilegedModeImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RadioFillImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RadioFillImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RadioTestImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RadioTestImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RxImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RxImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RxTxImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RxTxImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap StatusImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("StatusImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Success {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Success", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap ToolsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ToolsImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap TxImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("TxImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap UpdateSoftwareImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("UpdateSoftwareImage", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap UpdateSoundsImage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("UpdateSoundsImage", resourceCulture))); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to turn off radio status reporting..
        /// </summary>
        internal static string AsyncStatusOffErrorMessage {
            get { return ResourceManager.GetString("AsyncStatusOffErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turning off status.
        /// </summary>
        internal static string AsyncStatusOffMessage {
            get { return ResourceManager.GetString("AsyncStatusOffMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status turned off.
        /// </summary>
        internal static string AsyncStatusOffSuccessMessage {
            get { return ResourceManager.GetString("AsyncStatusOffSuccessMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to turn on radio status reporting..
        /// </summary>
        internal static string AsyncStatusOnErrorMessage {
            get { return ResourceManager.GetString("AsyncStatusOnErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turning on status.
        /// </summary>
        internal static string AsyncStatusOnMessage {
            get { return ResourceManager.GetString("AsyncStatusOnMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status turned on.
        /// </summary>
        internal static string AsyncStatusOnSuccessMessage {
            get { return ResourceManager.GetString("AsyncStatusOnSuccessMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The radio could not accept a new session. Try resetting the radio..
        /// </summary>
        internal static string AuthenticationRadioFailure {
            get { return ResourceManager.GetString("AuthenticationRadioFailure", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test Radio.
        /// </summary>
        internal static string BITButtonDisplayText {
            get { return ResourceManager.GetString("BITButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access to this folder is denied..
        /// </summary>
        internal static string FileExplorerAccessDeniedMessage {
            get { return ResourceManager.GetString("FileExplorerAccessDeniedMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The drive is not ready:.
        /// </summary>
        internal static string FileExplorerDriveNotReadyMessage {
            get { return ResourceManager.GetString("FileExplorerDriveNotReadyMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to read the fill from the radio..
        /// </summary>
        internal static string FillUploadErrorMessage {
            get { return ResourceManager.GetString("FillUploadErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading the fill from the radio....
        /// </summary>
        internal static string FillUploadInProgressMessage {
            get { return ResourceManager.GetString("FillUploadInProgressMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill read from the radio..
        /// </summary>
        internal static string FillUploadSuccessMessage {
            get { return ResourceManager.GetString("FillUploadSuccessMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected firmware is older than the firmware in the radio. Do you want to install it?.
        /// </summary>
        internal static string FirmwareDowngradeMessage {
            get { return ResourceManager.GetString("FirmwareDowngradeMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SUS.
        /// </summary>
        internal static string GenericMessageBoxCaption {
            get { return ResourceManager.GetString("GenericMessageBoxCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This key file is not compatible with SUS..
        /// </summary>
        internal static string KDFFileNotCompatibleWithSUS {
            get { return ResourceManager.GetString("KDFFileNotCompatibleWithSUS", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key File Password.
        /// </summary>
        internal static string KeyKEKDialogTitle {
            get { return ResourceManager.GetString("KeyKEKDialogTitle", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leader radios are not supported by this program..
        /// </summary>
        internal static string LeaderRadioNotSupportedMessage {
            get { return ResourceManager.GetString("LeaderRadioNotSupportedMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Too many failed sign-in attempts. The radio is locked..
        /// </summary>
        internal static string LockOutMessage {
            get { return ResourceManager.GetString("LockOutMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messaging.
        /// </summary>
        internal static string MessagingButtonDisplayText {
            get { return ResourceManager.GetString("MessagingButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  at .
        /// </summary>
        internal static string ModuleButtonAtString {
            get { return ResourceManager.GetString("ModuleButtonAtString", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to start .
        /// </summary>
        internal static string ModuleButtonNoStartMessage {
            get { return ResourceManager.GetString("ModuleButtonNoStartMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Module Start Failure.
        /// </summary>
        internal static string ModuleButtonStartFailureCaption {
            get { return ResourceManager.GetString("ModuleButtonStartFailureCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Computer.
        /// </summary>
        internal static string PCRootString {
            get { return ResourceManager.GetString("PCRootString", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password is not correct..
        /// </summary>
        internal static string PasswordAuthenticationErrorString {
            get { return ResourceManager.GetString("PasswordAuthenticationErrorString", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The new passwords do not match..
        /// </summary>
        internal static string PasswordMismatchErrorString {
            get { return ResourceManager.GetString("PasswordMismatchErrorString", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the current password to remove it..
        /// </summary>
        internal static string PasswordModeErrorString {
            get { return ResourceManager.GetString("PasswordModeErrorString", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Positions.
        /// </summary>
        internal static string PositionsButtonDisplayText {
            get { return ResourceManager.GetString("PositionsButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic fill sends the plan.
        /// </summary>
        internal static string PreferencesAutoFillLoadFillText {
            get { return ResourceManager.GetString("PreferencesAutoFillLoadFillText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic fill sends the keys.
        /// </summary>
        internal static string PreferencesAutoFillLoadKeysText {
            get { return ResourceManager.GetString("PreferencesAutoFillLoadKeysText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic fill sends the role (push-to-talk).
        /// </summary>
        internal static string PreferencesAutoFillLoadPttText {
            get { return ResourceManager.GetString("PreferencesAutoFillLoadPttText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic fill sends the role (messaging).
        /// </summary>
        internal static string PreferencesAutoFillLoadSmsText {
            get { return ResourceManager.GetString("PreferencesAutoFillLoadSmsText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill the radio automatically when it connects.
        /// </summary>
        internal static string PreferencesAutoFillOptionText {
            get { return ResourceManager.GetString("PreferencesAutoFillOptionText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update the radio&#x27;s software automatically.
        /// </summary>
        internal static string PreferencesAutoFirmwareUpdatesText {
            get { return ResourceManager.GetString("PreferencesAutoFirmwareUpdatesText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferences.
        /// </summary>
        internal static string PreferencesButtonDisplayText {
            get { return ResourceManager.GetString("PreferencesButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The radio was disconnected..
        /// </summary>
        internal static string RadioDisconnectedErrorMessage {
            get { return ResourceManager.GetString("RadioDisconnectedErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radio Fill.
        /// </summary>
        internal static string RadioFillButtonDisplayText {
            get { return ResourceManager.GetString("RadioFillButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Plan read from radio&gt;.
        /// </summary>
        internal static string RadioFillFileText {
            get { return ResourceManager.GetString("RadioFillFileText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The role&#x27;s station type is not in the plan. The radio was not filled..
        /// </summary>
        internal static string RadioFillScreenBadStationTypeMessage {
            get { return ResourceManager.GetString("RadioFillScreenBadStationTypeMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to open the key file..
        /// </summary>
        internal static string RadioFillScreenKeysOpenErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenKeysOpenErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        internal static string RadioFillScreenLoadIndicator {
            get { return ResourceManager.GetString("RadioFillScreenLoadIndicator", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The key file holds no valid keys..
        /// </summary>
        internal static string RadioFillScreenNoValidKeys {
            get { return ResourceManager.GetString("RadioFillScreenNoValidKeys", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load the plan file..
        /// </summary>
        internal static string RadioFillScreenUnableToLoadPlanErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenUnableToLoadPlanErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load the role file..
        /// </summary>
        internal static string RadioFillScreenUnableToLoadRoleErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenUnableToLoadRoleErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to save the plan file..
        /// </summary>
        internal static string RadioFillScreenUnableToSavePlanErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenUnableToSavePlanErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The plan file is not valid..
        /// </summary>
        internal static string RadioFillScreenUnableToValidatePlanErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenUnableToValidatePlanErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The role file is not valid..
        /// </summary>
        internal static string RadioFillScreenUnableToValidateRoleErrorMessage {
            get { return ResourceManager.GetString("RadioFillScreenUnableToValidateRoleErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unknown error occurred while reading the key file..
        /// </summary>
        internal static string RadioFillScreenUnknownKeyError {
            get { return ResourceManager.GetString("RadioFillScreenUnknownKeyError", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radio Password.
        /// </summary>
        internal static string RadioPasswordDialogTitle {
            get { return ResourceManager.GetString("RadioPasswordDialogTitle", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reconnect the radio to continue..
        /// </summary>
        internal static string RadioReconnectionRequired {
            get { return ResourceManager.GetString("RadioReconnectionRequired", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Role read from radio&gt;.
        /// </summary>
        internal static string RadioRoleFileText {
            get { return ResourceManager.GetString("RadioRoleFileText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset the radio to finish the fill..
        /// </summary>
        internal static string ResetRadioMessage {
            get { return ResourceManager.GetString("ResetRadioMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        internal static string StatusButtonDisplayText {
            get { return ResourceManager.GetString("StatusButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alkaline.
        /// </summary>
        internal static string StatusPanelAlkalineDisplayText {
            get { return ResourceManager.GetString("StatusPanelAlkalineDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ---.
        /// </summary>
        internal static string StatusPanelDefaultDisplayText {
            get { return ResourceManager.GetString("StatusPanelDefaultDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lithium.
        /// </summary>
        internal static string StatusPanelLithiumDisplayText {
            get { return ResourceManager.GetString("StatusPanelLithiumDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to retrieve status from the radio..
        /// </summary>
        internal static string StatusRetrievalErrorMessage {
            get { return ResourceManager.GetString("StatusRetrievalErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware .
        /// </summary>
        internal static string StatusScreenFWVersion {
            get { return ResourceManager.GetString("StatusScreenFWVersion", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SUS .
        /// </summary>
        internal static string StatusScreenSUSVersionText {
            get { return ResourceManager.GetString("StatusScreenSUSVersionText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SUS .
        /// </summary>
        internal static string StatusScreenSUSVersionText2 {
            get { return ResourceManager.GetString("StatusScreenSUSVersionText2", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schema .
        /// </summary>
        internal static string StatusScreenSchemaVersionText {
            get { return ResourceManager.GetString("StatusScreenSchemaVersionText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RadioFill.fil.
        /// </summary>
        internal static string TempFillFileName {
            get { return ResourceManager.GetString("TempFillFileName", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No radio is connected..
        /// </summary>
        internal static string TooFewRadiosErrorMessage {
            get { return ResourceManager.GetString("TooFewRadiosErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More than one radio is connected. Disconnect all but one radio..
        /// </summary>
        internal static string TooManyRadiosErrorMessage {
            get { return ResourceManager.GetString("TooManyRadiosErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools.
        /// </summary>
        internal static string ToolsButtonDisplayText {
            get { return ResourceManager.GetString("ToolsButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer canceled..
        /// </summary>
        internal static string TransferCancelledMessage {
            get { return ResourceManager.GetString("TransferCancelledMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string UnknownButtonDisplayText {
            get { return ResourceManager.GetString("UnknownButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Firmware.
        /// </summary>
        internal static string UpdateFirmwareScreenNoFirmwareCaption {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoFirmwareCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No firmware files were found in.
        /// </summary>
        internal static string UpdateFirmwareScreenNoFirmwareMessage {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoFirmwareMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No New Firmware.
        /// </summary>
        internal static string UpdateFirmwareScreenNoNewFirmwareCaption {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoNewFirmwareCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No firmware different from the radio&#x27;s was found in.
        /// </summary>
        internal static string UpdateFirmwareScreenNoNewFirmwareMessage {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoNewFirmwareMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Radio.
        /// </summary>
        internal static string UpdateFirmwareScreenNoRadioCaption {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoRadioCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connect a radio to update its software..
        /// </summary>
        internal static string UpdateFirmwareScreenNoRadioMessage {
            get { return ResourceManager.GetString("UpdateFirmwareScreenNoRadioMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Firmware.
        /// </summary>
        internal static string UpdateFirmwareScreenSingleSelectionCaption {
            get { return ResourceManager.GetString("UpdateFirmwareScreenSingleSelectionCaption", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select exactly one firmware file..
        /// </summary>
        internal static string UpdateFirmwareScreenSingleSelectionMessage {
            get { return ResourceManager.GetString("UpdateFirmwareScreenSingleSelectionMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Privileged Mode.
        /// </summary>
        internal static string PrivilegedModeButtonDisplayText {
            get { return ResourceManager.GetString("PrivilegedModeButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Software.
        /// </summary>
        internal static string UpdateSoftwareButtonDisplayText {
            get { return ResourceManager.GetString("UpdateSoftwareButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Sounds.
        /// </summary>
        internal static string UpdateSoundsButtonDisplayText {
            get { return ResourceManager.GetString("UpdateSoundsButtonDisplayText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  files can be sent. Do you want to continue?.
        /// </summary>
        internal static string UpdateSoundsContinueQuestion {
            get { return ResourceManager.GetString("UpdateSoundsContinueQuestion", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These files could not be converted:.
        /// </summary>
        internal static string UpdateSoundsConversionErrorMessage {
            get { return ResourceManager.GetString("UpdateSoundsConversionErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid file selection:.
        /// </summary>
        internal static string UpdateSoundsErrorHeader {
            get { return ResourceManager.GetString("UpdateSoundsErrorHeader", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These files could not be read:.
        /// </summary>
        internal static string UpdateSoundsFileErrorMessage {
            get { return ResourceManager.GetString("UpdateSoundsFileErrorMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These files are too large:.
        /// </summary>
        internal static string UpdateSoundsFileTooLargeMessage {
            get { return ResourceManager.GetString("UpdateSoundsFileTooLargeMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No sound files were selected..
        /// </summary>
        internal static string UpdateSoundsNoFilesMessage {
            get { return ResourceManager.GetString("UpdateSoundsNoFilesMessage", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload complete..
        /// </summary>
        internal static string UploadSuccessMessage {
            get { return ResourceManager.GetString("UploadSuccessMessage", resourceCulture); }
        }
    }
}
