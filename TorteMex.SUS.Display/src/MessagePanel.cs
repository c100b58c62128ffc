/*
 * A panel that fills its parent and keeps a single label centred inside it. The label is as wide
 * as the panel minus MessagePadding on each side and as tall as MessageHeight. The layout is
 * redone on every resize and whenever MessageHeight is set, but setting MessagePadding has no
 * effect until the next resize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TorteMex.SUS.Display
{
    public class MessagePanel: Panel
    {

        private Label msgLabel;
        int padding;
        int messageHeight;

        public string Message
        {
            get { return msgLabel.Text; }
            set { msgLabel.Text = value; }
        }

        public int MessagePadding
        {
            get { return padding; }
            set { padding = value; }
        }

        public int MessageHeight
        {
            get { return messageHeight; }
            set
            {
                messageHeight = value;
                MyResize();
            }
        }

        public MessagePanel()
            : this(string.Empty)
        {
        }

        public MessagePanel(string msg)
        {
            Initialize(msg);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            MyResize();
        }

        private void Initialize(string msg)
        {
            padding = 10;  // arbitrary
            messageHeight = 30;  // arbitrary
            msgLabel = new Label();
            msgLabel.Size = new Size(200, messageHeight); // arbitrary min size
            msgLabel.TextAlign = ContentAlignment.TopCenter;
            Message = msg;
            Dock = DockStyle.Fill;
            Controls.Add(msgLabel);
        }

        /// <summary>
        /// For example, with a 300x200 panel, padding 10 and height 30, the label is 280 wide at
        /// left 10 and top 85.
        /// </summary>
        private void MyResize()
        {
            msgLabel.Width = Width - 2 * padding;
            msgLabel.Height = messageHeight;
            msgLabel.Left = (Width - msgLabel.Width) / 2;
            msgLabel.Top = (Height - msgLabel.Height) / 2;
        }

    }

}
