/*
 * Provides a property-grid drop-down editor for IPAddress values, plus an attribute that picks
 * which of the four octets may be edited. EditValue loads the current address as text into an
 * IPAddressBoxEx. It applies any DisplayOctetAttribute found on the edited property to enable or
 * disable each octet box, then shows the box as a drop-down. When the drop-down closes, it builds
 * a new IPAddress from the box's text. Values of other types, and hosts without a Windows Forms
 * editor service, get the value back unchanged.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using TorteMex.PPS.Utility;
using Jalvelin.Utility.Config;

namespace TorteMex.PPS.UI.Core
{
    /// <summary>
    /// UI type editor for IP address properties
    /// </summary>
    public class IPAddressUITypeEditor : UITypeEditor
    {
        public IPAddressUITypeEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button and host the editor control under the
            // property row instead of opening a modal dialog.
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Anything that is not an IPAddress, null included, is returned as is, so the grid
            // keeps its current value.
            if (!(value is IPAddress))
            {
                return value;
            }
            IWindowsFormsEditorService ws = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            
            if (ws != null)
            {
                IPAddressBoxEx octetBox = new IPAddressBoxEx();
                octetBox.IPAddress = ((IPAddress)value).ToString();

                DisplayOctetAttribute octAtt = null;
                // Every DisplayOctetAttribute on the property is applied in turn, so the last one
                // decides if there are several; with none, the octet boxes keep whatever enabled
                // state IPAddressBoxEx gives them.
                foreach (Attribute a in context.PropertyDescriptor.Attributes)
                {
                    if (a is DisplayOctetAttribute)
                    {
                        octAtt = a as DisplayOctetAttribute;
                        octetBox.Octet1.Enabled = octAtt.Octet1;
                        octetBox.Octet2.Enabled = octAtt.Octet2;
                        octetBox.Octet3.Enabled = octAtt.Octet3;
                        octetBox.Octet4.Enabled = octAtt.Octet4;
                    }
                }
                // DropDownControl blocks until the drop-down closes, so the text read on the next
                // line is what the user left in the box.
                ws.DropDownControl(octetBox);
                return new IPAddress(octetBox.IPAddress);
            }
            return value;
        }

    }

    /// <summary>
    /// Attribute class for definition of display octet at form.
    /// </summary>
    public class DisplayOctetAttribute : Attribute
    {

        /// <summary>
        /// Enable or Disable octet1.
        /// </summary>
        private Boolean m_enable1;
        public Boolean Octet1
        {
            get { return m_enable1; }
        }
        /// <summary>
        /// Enable or Disable octet2.
        /// </summary>
        private Boolean m_enable2;
        public Boolean Octet2
        {
            get { return m_enable2; }
        }
        /// <summary>
        /// Enable or Disable octet3.
        /// </summary>
        private Boolean m_enable3;
        public Boolean Octet3 
        {
            get { return m_enable3; }
        }
        /// <summary>
        /// Enable or Disable octet4.
        /// </summary>
        private Boolean m_enable4;
        public Boolean Octet4
        {
            get { return m_enable4; }
        }

        /// <summary>
        /// Initial Octet
        /// </summary>
        public DisplayOctetAttribute()
        {
            // The parameterless form enables all four octets, the same as passing true four times.
            m_enable1 = true;
            m_enable2 = true;
            m_enable3 = true;
            m_enable4 = true;
        }

        /// <summary>
        /// Initial Octet
        /// </summary>
        public DisplayOctetAttribute(Boolean enable1, Boolean enable2, Boolean enable3, Boolean enable4)
        {
            m_enable1 = enable1;
            m_enable2 = enable2;
            m_enable3 = enable3;
            m_enable4 = enable4;
        }

        /// <summary>
        /// Factory methods that mirror the two constructors and return a new attribute on every
        /// call.
        /// </summary>
        public static DisplayOctetAttribute CreateInstance()
        {
            return new DisplayOctetAttribute();
        }

        public static DisplayOctetAttribute CreateInstance(Boolean enable1, Boolean enable2, Boolean enable3, Boolean enable4)
        {
            return new DisplayOctetAttribute(enable1, enable2, enable3, enable4);
        }
    }

    internal class IPAddressControl : UserControl
    {
        IPAddress m_IPAddress;

        private IPAddressControl(IPAddress addr)
        {
            m_IPAddress = addr;
            // AllPaintingInWmPaint makes the control skip the separate background-erase message
            // and do all drawing in the paint message, which cuts flicker.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
    }

}
