using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// The work run while the wait dialog is shown; it checks status.CancelOperation to stop early.
    /// </summary>
    public delegate void WorkerDelegate(WaitHelperForm status, object userData);

    /// <summary>
    /// Runs a long operation on a worker thread while a wait dialog shows its message.
    /// </summary>
    public static class WaitHelper
    {
        /// <summary>
        /// Runs worker(status, userData) on a worker thread and shows the wait dialog until it ends.
        /// An exception of the worker is thrown again on the calling thread, with its own type.
        /// </summary>
        public static void PerformLongOperation(IPlatformServiceResolver platformServices, string caption, string message,
            IWin32Window owner, WorkerDelegate worker, bool isCancellable, bool showProgress, object userData, bool modal)
        {
            using (WaitHelperForm status = new WaitHelperForm(caption, message, isCancellable))
            {
                Exception failure = null;
                Thread thread = new Thread(delegate()
                {
                    try
                    {
                        worker(status, userData);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    finally
                    {
                        status.Finish();
                    }
                });
                thread.IsBackground = true;
                status.Shown += delegate { thread.Start(); };
                status.ShowDialog(owner);
                thread.Join();
                if (failure != null)
                {
                    ExceptionDispatchInfo.Capture(failure).Throw();
                }
            }
        }
    }

    /// <summary>
    /// The wait dialog of WaitHelper: a message and, when the operation allows it, a Cancel button.
    /// </summary>
    public class WaitHelperForm : Form
    {
        private volatile bool m_cancelOperation;
        private volatile bool m_finished;
        private readonly Button m_cancelButton;

        public WaitHelperForm(string caption, string message, bool isCancellable)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 90);
            Label label = new Label();
            label.Text = message;
            label.SetBounds(12, 12, 296, 36);
            Controls.Add(label);
            m_cancelButton = new Button();
            m_cancelButton.Text = "Cancel";
            m_cancelButton.SetBounds(233, 55, 75, 23);
            m_cancelButton.Visible = isCancellable;
            m_cancelButton.Click += delegate { m_cancelOperation = true; m_cancelButton.Enabled = false; };
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// Set once the user has pressed Cancel.
        /// </summary>
        public bool CancelOperation
        {
            get { return m_cancelOperation; }
        }

        /// <summary>
        /// Closes the dialog from any thread once the work is over.
        /// </summary>
        internal void Finish()
        {
            m_finished = true;
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(Close));
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_finished)
            {
                Close();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The dialog stays until the worker has ended.
            e.Cancel = !m_finished;
            base.OnFormClosing(e);
        }
    }
}
