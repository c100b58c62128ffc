using System;
using System.Windows.Forms;

namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
    /// <summary>
    /// A <see cref="T:System.Windows.Forms.TextBox"/> that handles clipboard events
    /// </summary>
    public class InPlaceClipboardHandlerTextBox
        :TextBox
    {
        /// <summary>
        /// Copy and paste messages are fully replaced by the events below. The native TextBox never
        /// copies or pastes itself.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_COPY = 0x0301;
            const int WM_PASTE = 0x0302;    //0x0302 is from winuser.h

            switch (m.Msg)
            {
                case WM_COPY:
                    {
                        // Whatever the ClipboardCopying handler returns becomes the clipboard
                        // text. A handler returning null or an empty string clears the clipboard.
                        string copyText = OnClipboardCopying(EventArgs.Empty);
                        if (string.IsNullOrEmpty(copyText))
                        {
                            Clipboard.Clear();
                        }
                        else
                        {
                            Clipboard.SetText(copyText);
                        }
                        return;
                    }
                case WM_PASTE:
                    {
                        // The pasted text is only handed to subscribers. The box's own text is not
                        // changed here.
                        OnClipboardPasted(Clipboard.GetText());
                        return;
                    }

                default:
                    break;
            }

            //Pass upward all the stuff we aren't handling.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Occurs when the parent window fires a <see cref="TorteMex.PPS.Plugin.SPG.Controls.ControlMessages.WM_COPY"/>
        /// </summary>
        public event ClipboardCopyingEventHandler ClipboardCopying;

        /// <summary>
        /// Occurs when the parent window fires a <see cref="TorteMex.PPS.Plugin.SPG.Controls.ControlMessages.WM_PASTE"/>
        /// </summary>
        public event ClipboardPastedEventHandler ClipboardPasted;

        /// <summary>
        /// Occurs when the parent window fires a <see cref="TorteMex.PPS.Plugin.SPG.Controls.ControlMessages.WM_COPY"/>
        /// </summary>
        protected virtual string OnClipboardCopying(EventArgs e)
        {
            // With no subscriber, an empty string is what gets copied.
            string rtnVal = string.Empty;
            if (this.ClipboardCopying != null)
            {
                // With several subscribers, only the last one's return value is kept.
                rtnVal = this.ClipboardCopying(this, e);
            }
            return rtnVal;
        }

        /// <summary>
        /// OnClipboardPasted
        /// </summary>
        protected virtual void OnClipboardPasted(string text)
        {
            if (this.ClipboardPasted != null)
            {
                this.ClipboardPasted(this, text);
            }
        }   
    }
}
