/*
 * Holds a station's USB host serial settings as three enum fields, defaulting to 115200 baud, 8
 * data bits and 1 stop bit. Each enum name has a fixed prefix before its number, and ToXml and
 * FromXml write and read only the number by removing or prepending that prefix. Binary
 * serialization adds the three values to what the base class writes, under a version number.
 * USBHostTypeEditor edits an existing instance in place from a modal dialog of three drop-down
 * lists, and copies the choices back only when the dialog ends with OK.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using TorteMex.PPS.Core;
using TorteMex.PPS.Plugin.Core;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.RF7800S.Core
{
    /// <summary>
    /// The serial settings of the radio's USB host port.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SimpleConverter))]
    public class USBHostConfiguration : Configuration<AbstractRF7800SStation>
    {
        /// <summary>
        /// The editor's drop-down lists show the members in this order, because AddChoice fills
        /// them from Enum.GetValues.
        /// </summary>
        public enum USBBaudEnum
        {
            Baud2400,
            Baud4800,
            Baud9600,
            Baud19200,
            Baud38400,
            Baud57600,
            Baud115200
        }

        public enum USBDataBitsEnum
        {
            DataBits7,
            DataBits8
        }

        public enum USBStopBitsEnum
        {
            StopBits1,
            StopBits2
        }

        private const string XML_USB_HOST_NODE = "usb-host";
        private const string XML_BAUD_ATTR = "baud";
        private const string XML_DATA_BITS_ATTR = "data-bits";
        private const string XML_STOP_BITS_ATTR = "stop-bits";

        private const string TYPE_NAME = "USBHostConfiguration";
        private const string SERIALIZATION_IDENTIFIER = "USBHostConfigurationSerializationVersion";
        private const int SERIALIZATION_VERSION = 1;
        private const string SERIALIZATION_BAUD = "Baud";
        private const string SERIALIZATION_DATA_BITS = "DataBits";
        private const string SERIALIZATION_STOP_BITS = "StopBits";

        /// <summary>
        /// These defaults apply to a new configuration, and they are kept by a deserialized one
        /// whose version is not recognised.
        /// </summary>
        private USBBaudEnum m_baud = USBBaudEnum.Baud115200;
        private USBDataBitsEnum m_dataBits = USBDataBitsEnum.DataBits8;
        private USBStopBitsEnum m_stopBits = USBStopBitsEnum.StopBits1;

        public USBHostConfiguration(AbstractRF7800SStation parent) : base(parent)
        {
        }

        /// <summary>
        /// Copies the three serial settings from other, so the new configuration starts as a
        /// duplicate of it under the given parent.
        /// </summary>
        public USBHostConfiguration(AbstractRF7800SStation parent, USBHostConfiguration other) : base(parent, other)
        {
            m_baud = other.m_baud;
            m_dataBits = other.m_dataBits;
            m_stopBits = other.m_stopBits;
        }

        [DisplayOrder(10)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public USBBaudEnum Baud
        {
            get { return m_baud; }
            set { m_baud = value; }
        }

        [DisplayOrder(20)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public USBDataBitsEnum DataBits
        {
            get { return m_dataBits; }
            set { m_dataBits = value; }
        }

        [DisplayOrder(30)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public USBStopBitsEnum StopBits
        {
            get { return m_stopBits; }
            set { m_stopBits = value; }
        }

        /// <summary>
        /// Writes e.g. &lt;usb-host baud="115200" data-bits="8" stop-bits="1"/&gt;.
        /// </summary>
        public override void ToXml(XmlNode parentNode)
        {
            XmlElement usbNode = parentNode.OwnerDocument.CreateElement(XML_USB_HOST_NODE);
            // Strips the enum name's prefix, so Baud115200 is written as "115200", DataBits8 as
            // "8" and StopBits1 as "1".
            usbNode.SetAttribute(XML_BAUD_ATTR, m_baud.ToString().Substring("Baud".Length));
            usbNode.SetAttribute(XML_DATA_BITS_ATTR, m_dataBits.ToString().Substring("DataBits".Length));
            usbNode.SetAttribute(XML_STOP_BITS_ATTR, m_stopBits.ToString().Substring("StopBits".Length));
            parentNode.AppendChild(usbNode);
        }

        /// <summary>
        /// False when the usb-host element is missing; the settings then stay as they are.
        /// </summary>
        public bool FromXml(XmlNode parentNode)
        {
            // Looks only for a child element of parentNode named usb-host.
            XmlElement usbNode = parentNode.SelectSingleNode(XML_USB_HOST_NODE) as XmlElement;
            if (usbNode == null)
            {
                return false;
            }
            // Puts the prefix back before parsing, so "9600" becomes Baud9600. A value with no
            // matching member, including a missing attribute read as an empty string, makes
            // Enum.Parse throw. Because the fields are assigned one at a time, a failure on a
            // later attribute leaves the earlier fields already changed.
            m_baud = (USBBaudEnum)Enum.Parse(typeof(USBBaudEnum), "Baud" + usbNode.GetAttribute(XML_BAUD_ATTR));
            m_dataBits = (USBDataBitsEnum)Enum.Parse(typeof(USBDataBitsEnum), "DataBits" + usbNode.GetAttribute(XML_DATA_BITS_ATTR));
            m_stopBits = (USBStopBitsEnum)Enum.Parse(typeof(USBStopBitsEnum), "StopBits" + usbNode.GetAttribute(XML_STOP_BITS_ATTR));
            return true;
        }

        protected USBHostConfiguration(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            int serializationVersion = -1;
            try
            {
                serializationVersion = info.GetInt32(SERIALIZATION_IDENTIFIER);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine(e.Message);
            }
            // When no version entry is found and no supported version is reported, the three
            // settings keep their defaults of 115200, 8 and 1.
            if (serializationVersion == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(info, TYPE_NAME, SERIALIZATION_VERSION))
            {
                m_baud = (USBBaudEnum)info.GetValue(SERIALIZATION_BAUD, typeof(USBBaudEnum));
                m_dataBits = (USBDataBitsEnum)info.GetValue(SERIALIZATION_DATA_BITS, typeof(USBDataBitsEnum));
                m_stopBits = (USBStopBitsEnum)info.GetValue(SERIALIZATION_STOP_BITS, typeof(USBStopBitsEnum));
            }
            else if (serializationVersion != -1)
            {
                throw new UnsupportedObjectVersionException(GetType(), serializationVersion);
            }
        }

        /// <summary>
        /// Calls the base class's writer first, so the base data and these settings go into the
        /// same SerializationInfo.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.AddSupportedVersion(info, TYPE_NAME, SERIALIZATION_VERSION);
            info.AddValue(SERIALIZATION_IDENTIFIER, SERIALIZATION_VERSION);
            // The settings are stored as enum values and read back with GetValue using the same
            // enum types in the serialization constructor.
            info.AddValue(SERIALIZATION_BAUD, m_baud);
            info.AddValue(SERIALIZATION_DATA_BITS, m_dataBits);
            info.AddValue(SERIALIZATION_STOP_BITS, m_stopBits);
        }
    }

    /// <summary>
    /// Edits the USB host settings in a dialog; OK keeps the changes, Cancel drops them.
    /// </summary>
    public class USBHostTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // If the value is not a USBHostConfiguration, or there is no editor service, the
            // dialog is skipped and the value is returned unchanged.
            USBHostConfiguration usbHost = value as USBHostConfiguration;
            IWindowsFormsEditorService editorService = provider != null ?
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            if (usbHost != null && editorService != null)
            {
                using (Form dialog = new Form())
                {
                    dialog.Text = CoreResource.USBHostConfigTitle;
                    dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    dialog.MinimizeBox = false;
                    dialog.MaximizeBox = false;
                    dialog.ShowInTaskbar = false;
                    dialog.ClientSize = new Size(260, 135);
                    // The rows are placed 28 pixels apart, at 12, 40 and 68, and each drop-down
                    // list opens on the current setting.
                    ComboBox baud = AddChoice(dialog, "Baud rate:", typeof(USBHostConfiguration.USBBaudEnum), usbHost.Baud, 12);
                    ComboBox dataBits = AddChoice(dialog, "Data bits:", typeof(USBHostConfiguration.USBDataBitsEnum), usbHost.DataBits, 40);
                    ComboBox stopBits = AddChoice(dialog, "Stop bits:", typeof(USBHostConfiguration.USBStopBitsEnum), usbHost.StopBits, 68);

                    Button okButton = new Button();
                    okButton.Text = "OK";
                    okButton.DialogResult = DialogResult.OK;
                    okButton.SetBounds(92, 102, 75, 23);
                    dialog.Controls.Add(okButton);
                    Button cancelButton = new Button();
                    cancelButton.Text = "Cancel";
                    cancelButton.DialogResult = DialogResult.Cancel;
                    cancelButton.SetBounds(173, 102, 75, 23);
                    dialog.Controls.Add(cancelButton);
                    dialog.AcceptButton = okButton;
                    dialog.CancelButton = cancelButton;

                    // On Cancel nothing is written back, so the instance keeps its previous
                    // settings.
                    if (editorService.ShowDialog(dialog) == DialogResult.OK)
                    {
                        // Writes into the same object that is returned, so the change is made in
                        // place rather than by returning a new value.
                        usbHost.Baud = (USBHostConfiguration.USBBaudEnum)baud.SelectedItem;
                        usbHost.DataBits = (USBHostConfiguration.USBDataBitsEnum)dataBits.SelectedItem;
                        usbHost.StopBits = (USBHostConfiguration.USBStopBitsEnum)stopBits.SelectedItem;
                    }
                }
            }
            return value;
        }

        private static ComboBox AddChoice(Form dialog, string caption, Type enumType, object current, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(12, top + 3, 80, 20);
            dialog.Controls.Add(label);
            ComboBox comboBox = new ComboBox();
            // DropDownList allows only the listed items, so SelectedItem holds one of the enum's
            // values and the casts in EditValue match their types.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object item in Enum.GetValues(enumType))
            {
                comboBox.Items.Add(item);
            }
            // Selects the item equal to the boxed current value, so the list opens on the existing
            // setting.
            comboBox.SelectedItem = current;
            comboBox.SetBounds(98, top, 150, 21);
            dialog.Controls.Add(comboBox);
            return comboBox;
        }
    }
}
