/*
 * Loads fill, key and role data into the current radio through a DataDownloadScreen, either
 * automatically when the radio list changes or when PerformFill is called directly. A single
 * instance is created by the static field; its constructor tries an autofill at once and then
 * repeats it on every RadioManager list update. PerformAutoFill reads the file paths from
 * preferences, loads each file into an XmlDocument or null, and passes the documents to
 * PerformFill. PerformFill picks items by preference, wraps them in setup and check steps, checks
 * that the fill has a station matching the role, and starts the download screen. The autoFilling
 * and manualFilling flags block a new autofill until TransferComplete clears them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using TorteMex.SUS.Communication;
using TorteMex.SUS.Configuration;
using TorteMex.SUS.DownloadItems;
using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Loads the fill, keys and role data into the radio, automatically
    /// when a radio is connected or on request, via a DataDownloadScreen
    /// </summary>
    public class FillUpdater : ContentWindowItem
    {
        /// <summary>
        /// Created by the static initializer, so the constructor, and with it a first autofill
        /// attempt, runs when the class is first used.
        /// </summary>
        private static FillUpdater fillUpdater = new FillUpdater();

        private RadioManager radioManager;
        private ConfigurationManager configManager;

        /// <summary>
        /// Kept in a field so that Dispose can unsubscribe the same delegate.
        /// </summary>
        private EventHandler<RadioListUpdateEventArgs> radioListHandler;

        /// <summary>
        /// Set while an autofill is running, while manualFilling marks a fill started by a direct
        /// PerformFill call; either one makes PerformAutoFill do nothing.
        /// </summary>
        private bool autoFilling;
        private bool manualFilling;

        public static FillUpdater GetInstance()
        {
            return FillUpdater.fillUpdater;
        }

        /// <summary>
        /// Issue the Fill and Key download via a DataDownloadScreen.
        /// </summary>
        public void PerformFill(XmlNode fillData, XmlNode keysData, XmlNode roleData)
        {
            // Each item needs both its preference and non-null data, so a null document from
            // PerformAutoFill simply skips that item.
            bool loadKeys =
                this.configManager.GetPreferenceBool(UserPreferences.AutoFillLoadKeys) &&
                null != keysData;

            bool loadFill =
                this.configManager.GetPreferenceBool(UserPreferences.AutoFillLoadFill) &&
                null != fillData;

            // Role data loads if either the PTT or the SMS preference is on.
            bool loadRole =
                (this.configManager.GetPreferenceBool(UserPreferences.AutoFillLoadPtt) ||
                this.configManager.GetPreferenceBool(UserPreferences.AutoFillLoadSms)) &&
                null != roleData;

            //
            // Build up the list of items to load
            //
            List<IDownloadItem> itemsToDownload = new List<IDownloadItem>();

            // The order in the list is the order of transfer: fill, then keys, then role.
            if (loadFill)
            {
                FillDownloadItem fillItem = new FillDownloadItem(fillData);
                itemsToDownload.Add(fillItem);
            }

            if (loadKeys)
            {
                KeysDownloadItem keysItem = new KeysDownloadItem(keysData);
                itemsToDownload.Add(keysItem);
            }

            if (loadRole)
            {
                RoleDownloadItem roleItem = new RoleDownloadItem(roleData);
                itemsToDownload.Add(roleItem);
            }

            // The surrounding steps are added only when some data item exists, so an empty
            // selection leaves the list empty and ends in the else branch at the bottom.
            if (itemsToDownload.Count > 0)
            {
                AsyncStatusOffItem asyncStatusOffItem = new AsyncStatusOffItem();
                // Inserted at index 0 so it runs before any data item; the check item follows the
                // last data item.
                itemsToDownload.Insert(0, asyncStatusOffItem);

                CheckDownloadItem checkItem = new CheckDownloadItem();
                itemsToDownload.Add(checkItem);

                // On the leader platform a reconnect step is added only for a LEADER radio, while
                // on any other platform it is always added; CurrentRadio is used here without a
                // null check.
                if (PlatformDetector.IsLeaderRadioPlatform)
                {
                    SPRRadio currentRadio = this.radioManager.CurrentRadio;

                    if (currentRadio.RadioType == RadioType.LEADER)
                    {
                        ReconnectItem reconnectItem = new ReconnectItem();
                        itemsToDownload.Add(reconnectItem);
                    }
                }
                else
                {
                    ReconnectItem reconnectItem = new ReconnectItem();
                    itemsToDownload.Add(reconnectItem);
                }
            }

            // Defaults to a match, so the station check below applies only when both fill and role
            // are being loaded.
            bool stationRoleMatch = true;

            if (loadRole && loadFill)
            {
                stationRoleMatch = false;    //we cannot assume a match for station and role
                // FillManager and RoleManager take a file path, so each document is first written
                // to a temp file.
                string TempFillPath = Path.GetTempFileName();

              if (fillData is System.Xml.XmlDocument)
              {
                System.Xml.XmlDocument doc = fillData as System.Xml.XmlDocument;
                doc.Save(TempFillPath);
              }
              else
              {
                // A node that is not a whole document is deep-imported into a new document,
                // because a node can only be appended to the document that owns it.
                System.Xml.XmlDocument fillDoc = new System.Xml.XmlDocument();
                fillDoc.AppendChild(fillDoc.ImportNode(fillData, true));
                fillDoc.Save(TempFillPath);
              }

                FillManager fillManager = new FillManager(TempFillPath);
                fillManager.Extract();

                string TempRolePath = Path.GetTempFileName();

              if (roleData is System.Xml.XmlDocument)
              {
                System.Xml.XmlDocument doc = roleData as System.Xml.XmlDocument;
                doc.Save(TempRolePath);
              }
              else
              {
                System.Xml.XmlDocument roleDoc = new System.Xml.XmlDocument();
                roleDoc.AppendChild(roleDoc.ImportNode(roleData, true));
                roleDoc.Save(TempRolePath);
              }

                RoleManager roleManager = new RoleManager(TempRolePath);
                roleManager.Extract();

                // A match needs one station whose name equals the role's station type exactly,
                // with a case-sensitive ordinal comparison; stations "A" and "B" with station type
                // "B" match, while a station type of "b" would not.
                foreach (Station station in fillManager.Stations)
                {
                    if (station.Name.Equals(roleManager.StationType))
                    {
                        stationRoleMatch = true;
                    }
                }

                // The temp files are removed once both managers have extracted their data.
                File.Delete(TempFillPath);
                File.Delete(TempRolePath);

            }

            // On a mismatch nothing is downloaded, and autoFilling is cleared so the next list
            // update may try again.
            if (stationRoleMatch == false)
            {
                MessageBox.Show(
                    Properties.Resources.RadioFillScreenBadStationTypeMessage,
                    Properties.Resources.GenericMessageBoxCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);

                this.autoFilling = false;
            }
            else if (itemsToDownload.Count > 0)
            {
                // The screen's TransferComplete event is what clears the filling flags once the
                // download ends.
                DataDownloadScreen dataDownloadScreen =
                    new DataDownloadScreen(itemsToDownload);

                // Needed to detect when the transfer has completed and the
                // autofill process is no longer active
                dataDownloadScreen.TransferComplete +=
                    new EventHandler(this.TransferScreenTransferComplete);

                // A call that does not come from PerformAutoFill counts as a manual fill, which
                // blocks autofill until the transfer completes.
                if (!this.autoFilling)
                {
                    this.manualFilling = true;
                }

                //Display the screen that handles the UI for the transfer
                this.FireLoadItemEvent(dataDownloadScreen);

                //Begins the transfer of data from the DataDownloadScreen
                //to the radio
                dataDownloadScreen.TransferItemsToRadio();
            }
            else
            {
                // With nothing to load, the flag is cleared right away, since no TransferComplete
                // will follow.
                this.autoFilling = false;
            }
        }

        /// <summary>
        /// Updates our screen whenever the radio list is updated
        /// </summary>
        /// <param name="sender">The object that sent the event</param>
        /// <param name="e">The arguments for the event</param>
        private void RadioManagerListUpdate(object sender, RadioListUpdateEventArgs e)
        {
            // List updates may arrive off the UI thread; Invoke reruns this handler on the UI
            // thread and waits for it.
            if (InvokeRequired)
            {
                this.Invoke(
                new EventHandler<RadioListUpdateEventArgs>(this.RadioManagerListUpdate),
                    new object[] { sender, e });
            }
            else
            {
                this.PerformAutoFill();
            }
        }

        private void TransferScreenTransferComplete(object sender, EventArgs e)
        {
            // Since this is called on a separate thread, we might need to invoke
            // the screens updating property.
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the call without waiting, so the thread raising the event is
                // not held up.
                this.BeginInvoke(
                    new EventHandler(this.TransferScreenTransferComplete),
                    new object[] { sender, e });
            }
            else
            {
                // Clearing both flags lets autofill run again on the next radio list update.
                if (this.autoFilling)
                {
                    this.autoFilling = false;
                }

                if (this.manualFilling)
                {
                    this.manualFilling = false;
                }

                // for every second gen leader, they need to reset themselves
                // after we return to the connect screen because the reconnect
                // resulted in a loss of connection
                if (PlatformDetector.IsLeaderRadioPlatform)
                {
                    SPRRadio currentRadio = this.radioManager.CurrentRadio;

                    // The reset prompt appears only for a SLICE_LEADER radio on the leader
                    // platform.
                    if (currentRadio.RadioType == RadioType.SLICE_LEADER)
                    {
                        MessageBox.Show(
                            Properties.Resources.ResetRadioMessage,
                            Properties.Resources.GenericMessageBoxCaption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }

        /// <summary>
        /// Private, so the static field holds the only instance.
        /// </summary>
        private FillUpdater()
        {
            this.radioManager = RadioManager.GetInstance();
            this.configManager = ConfigurationManager.GetInstance();

            this.autoFilling = false;
            this.manualFilling = false;

            // Runs before the list handler is attached, so radios already present when the
            // instance is created also get an autofill attempt.
            this.PerformAutoFill();

            // Add the list updater
            this.radioListHandler = new
                EventHandler<RadioListUpdateEventArgs>(this.RadioManagerListUpdate);

            this.radioManager.ListUpdate += this.radioListHandler;
        }

        private void PerformAutoFill()
        {
            bool autoFillOptionFlag =
                this.configManager.GetPreferenceBool(UserPreferences.AutoFillOption);
            bool radiosValidFlag = this.radioManager.RadiosValid;

            //
            // Ok, we are all good to go, go ahead and download
            //
            if (autoFillOptionFlag &&
                radiosValidFlag &&
                !this.autoFilling &&
                !this.manualFilling)
            {
                // Set before any loading, so a list update that arrives during the fill cannot
                // start another one.
                this.autoFilling = true;

                // A missing or unset path fails the File.Exists checks below and leaves that
                // document null.
                string fillPath =
                    this.configManager.GetPreferenceString(UserPreferences.FillFilePath, string.Empty);

                string keyPath =
                    this.configManager.GetPreferenceString(UserPreferences.KeyFilePath, string.Empty);

                string rolePath =
                    this.configManager.GetPreferenceString(UserPreferences.RoleFilePath, string.Empty);

                string oldKeyset =
                    this.configManager.GetPreferenceString(UserPreferences.KeyRingId, string.Empty);

                string currentKeyset =
                    this.configManager.GetPreferenceString(UserPreferences.KeySetId, string.Empty);

                XmlDocument fillDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the fill file are not
                // fetched.
                fillDoc.XmlResolver = null;

                if (File.Exists(fillPath))
                {
                    try
                    {
                        fillDoc.Load(fillPath);
                    }
                    catch (XmlException)
                    {
                        // Malformed fill XML is treated as no fill data.
                        fillDoc = null;
                    }
                }
                else
                {
                    fillDoc = null;
                }

                XmlDocument keysDoc = new XmlDocument();

                CRijndaelEngine tempEngine = new CRijndaelEngine();
                // The modifier is stored encrypted, and the default passed in is encrypted with
                // the same engine, so the decrypt step handles both the stored and the default
                // value.
                String setModifier = this.configManager.GetPreferenceString(UserPreferences.SetModifier, tempEngine.Encrypt(string.Empty));
                setModifier = tempEngine.Decrypt(setModifier);
                
                KeyList keyList = KeyListFactory.CreateKeyList(keyPath, setModifier);

                if (File.Exists(keyPath))
                {
                    // The keys are rebuilt under a new root element, and each node from the key
                    // list is deep-imported because it belongs to another document.
                    XmlElement theElement = keysDoc.CreateElement("keys");
                    keysDoc.AppendChild(theElement);
                    foreach (XmlNode key in keyList.ToRadioList())
                    {
                    	XmlNode theNode = keysDoc.ImportNode(key, true);
                    	theElement.AppendChild(theNode);
                    }
                }
                else
                {
                    keysDoc = null;
                }
                
                XmlDocument roleDoc = new XmlDocument();

                if (File.Exists(rolePath))
                {
                    try
                    {
                        RoleManager roleManager = new RoleManager(rolePath);
                        roleManager.Extract();
                        // The as cast yields null when the role kernel is not an XmlDocument,
                        // which PerformFill treats like having no role data.
                        roleDoc = roleManager.RoleKernel as XmlDocument;
                    }
                    catch (ArgumentException)
                    {
                        // A role file that the manager rejects with ArgumentException is skipped.
                        roleDoc = null;
                    }
                }
                else
                {
                    roleDoc = null;
                }

                // Any null document is dropped by the load flags in PerformFill, and if all three
                // are null the autoFilling flag is cleared there.
                this.PerformFill(fillDoc, keysDoc, roleDoc);
            }
        }
        #region IDisposable overrides

        protected override void Dispose(bool disposing)
        {
            // Detaches the handler stored in the constructor, so RadioManager no longer calls into
            // this disposed control.
            this.radioManager.ListUpdate -= this.radioListHandler;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FillUpdater
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "FillUpdater";
            this.ResumeLayout(false);
        }
    }
}
