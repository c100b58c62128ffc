/*
 * Shows the progress of one radio engine, a DiscoveryEngine or a ProgrammingEngine depending on
 * the constructor used, in a small form with a status box and a progress bar. The engine's
 * ProgressChanged events are subscribed while the form is shown modeless, and each one is passed
 * to the UI thread by Invoke to update the text and the bar. A 500 ms timer either appends elapsed
 * time, once StartElapsedTimeTimer has set a start time, or cycles one to three trailing dots on
 * the status. Shown modal, the form switches to an error view.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.RF7800S.Programming
{
    public partial class EngineStatusForm : Form
    {
        #region constants
        const int MAX_LINE_LENGTH = 46;
        /// <summary>
        /// StatusMessage and StartElapsedTimeTimer cut longer status text to its first 175
        /// characters.
        /// </summary>
        const int MAX_STATUS_LENGTH = 175;

        /// <summary>
        /// Interval in milliseconds, given to timerDotChange by the designer code.
        /// </summary>
        const int DOT_CHANGE_TIMEOUT = 500;
        #endregion

        #region private members
        private readonly DiscoveryEngine m_discoveryEngine = null;
        private readonly ProgrammingEngine m_programmingEngine = null;
        private string m_status = System.String.Empty;
        private readonly ProgressChangedDelegate m_progressChangedDelegate;
        /// <summary>
        /// DateTime.MinValue means no elapsed time is shown; the timer then animates dots instead.
        /// </summary>
        private System.DateTime m_startTime;
        #endregion

        #region constructor/distructor
        /// <summary>
        /// Only one of the two engine fields is set; the visibility handler checks the discovery
        /// engine first.
        /// </summary>
        public EngineStatusForm(DiscoveryEngine engine)
        {
            m_discoveryEngine = engine;
            InitializeComponent();
            m_progressChangedDelegate = ProgressChangedHandler;
            m_startTime = System.DateTime.MinValue;
        }

        public EngineStatusForm(ProgrammingEngine engine)
        {
            m_programmingEngine = engine;
            InitializeComponent();
            m_progressChangedDelegate = ProgressChangedHandler;
            m_startTime = System.DateTime.MinValue;
        }
        #endregion

        #region public interface
        /// <summary>
        /// Setting truncates, e.g. a 200-character message keeps its first 175, and shows the
        /// result at once.
        /// </summary>
        public string StatusMessage 
        {
            set 
            {
                m_status = value;
                if (m_status.Length > MAX_STATUS_LENGTH)
                {
                    m_status = m_status.Substring(0, MAX_STATUS_LENGTH);
                }
                UpdateStatus(m_status);
            }
            get => m_status;
        }

        /// <summary>
        /// Setting the start time makes the timer show elapsed time instead of dots. The status is
        /// truncated the same way as in StatusMessage.
        /// </summary>
        public void StartElapsedTimeTimer(string status)
        {
            m_status = status;
            m_startTime = System.DateTime.Now;

            if (m_status.Length > MAX_STATUS_LENGTH)
            {
                m_status = m_status.Substring(0, MAX_STATUS_LENGTH);
            }

            UpdateStatus(m_status);
        }

        public string ClearElapsedTimeTimer()
        {
            // The elapsed time is read before the start time is reset, so the caller gets e.g. "
            // 01:05 (mm:ss)" for 65 seconds. After that the status box is cleared.
            string sRetVal = GetElaspedTimeMsg(m_startTime);

            m_startTime = System.DateTime.MinValue;
            m_status = string.Empty;
            UpdateStatus(m_status);
            return sRetVal;
        }

        /// <summary>
        /// Milliseconds to sleep on each progress event. Any value above zero also adds the value
        /// and max to the message.
        /// </summary>
        public int ProgressDelayTime
        {
            get;
            set;
        }

        public delegate void ProgressChangedDelegate(string status, long value, long max);
        #endregion
    
        #region private methods     
        /// <summary>
        /// Runs on the UI thread through Invoke. Storing the status lets the next timer tick build
        /// on the new text. Both longs are cast to int for the bar.
        /// </summary>
        void ProgressChangedHandler(string status, long value, long max)
        {
            m_status = status;

            UpdateStatus(status);

            m_progressBar.Maximum = (int)max;
            m_progressBar.Value = (int)value;
        }

        /// <summary>
        /// Any sleep delays the thread that raised the engine event. With a delay set, the text
        /// becomes e.g. "Reading (3:10)". Invoke waits until the handler has run on the UI thread.
        /// </summary>
        void ProgressChanged(string status, long value, long max)
        {
            string message = status;

            if(ProgressDelayTime > 0)
            {
                Thread.Sleep(ProgressDelayTime);
                message = string.Format("{0} ({1}:{2})", status, value, max);
            }
           
            Invoke(m_progressChangedDelegate, message, value, max);
        }

        /// <summary>
        /// Shown modeless, the form shows progress, subscribes to engine progress and starts the
        /// timer. Shown modal, it becomes an error view with an OK button and red text, and
        /// progress is unsubscribed. Hidden while modeless, it unsubscribes progress and stops the timer.
        /// </summary>
        void OnVisibleChanged(object sender, System.EventArgs e)
        {
            if (Visible)
            {
                if (Modal)
                {
                    if (m_discoveryEngine != null)
                    {
                        m_discoveryEngine.ProgressChanged -= ProgressChanged;

                    }
                    else if (m_programmingEngine != null)
                    {
                        m_programmingEngine.ProgressChanged -= ProgressChanged;
                    }                    
                    ToggleErrorView(true);
                }
                else
                {
                    if (m_discoveryEngine != null)
                    {
                        m_discoveryEngine.ProgressChanged += ProgressChanged;
                        
                    }
                    else if (m_programmingEngine != null)
                    {
                        m_programmingEngine.ProgressChanged += ProgressChanged;
                    }                   
                    UpdateStatus(this.m_status);
                    // Reset so the last run's value is not shown.
                    this.m_progressBar.Value = 0;
                    ToggleErrorView(false);
                    timerDotChange.Start();
                }
            }
            else
            {
                if (Modal == false)
                {
                    if (m_discoveryEngine != null)
                    {
                        m_discoveryEngine.ProgressChanged -= ProgressChanged;
                    }
                    else if (m_programmingEngine != null)
                    {
                        m_programmingEngine.ProgressChanged -= ProgressChanged;
                    }
                    timerDotChange.Stop();
                }
            }
        }

        /// <summary>
        /// true hides the bar, shows OK and turns the text red; false restores the progress layout.
        /// </summary>
        void ToggleErrorView(bool enabled)
        {
            m_progressBar.Visible = !enabled;
            m_buttonOkay.Visible = enabled;
            textBoxStatus.ForeColor = enabled ? Color.Red : System.Drawing.SystemColors.ControlText; 
        }

        void UpdateStatus(string status)
        {
            textBoxStatus.Text =  status;
        }

        /// <summary>
        /// Uses the largest nonzero unit: 3723 s gives " 01:02:03 (hh:mm:ss)", 75 s gives " 01:15
        /// (mm:ss)", and 9 s gives " 09 (seconds)", since the custom format copies " (seconds)" as
        /// literal text. The leading space keeps it apart from the status it is appended to.
        /// </summary>
        public static string GetElaspedTimeMsg(DateTime startTime)
        {
            TimeSpan elapsedTime = (System.DateTime.Now - startTime);

            string sELapsedTime;

            if (elapsedTime.Hours > 0)
            {
                sELapsedTime = string.Format("{0:00}:{1:00}:{2:00} (hh:mm:ss)", elapsedTime.Hours, elapsedTime.Minutes, elapsedTime.Seconds);
            }
            else if (elapsedTime.Minutes > 0)
            {
                sELapsedTime = string.Format("{0:00}:{1:00} (mm:ss)", elapsedTime.Minutes, elapsedTime.Seconds);
            }
            else
            {
                sELapsedTime = string.Format("{0:00 (seconds)}", elapsedTime.Seconds);
            }
            return " " + sELapsedTime;
        }
        #endregion

        private void timerDotChange_Tick(object sender, System.EventArgs e)
        {
            string newMessage = m_status;

            // With a start time, the elapsed time is added to a copy, so m_status stays the same
            // and each tick shows fresh time. Without one, the dots are written into m_status and
            // cycle: "Reading..." is cut to "Reading" and gets one dot, giving one, two, three,
            // then one dot again.
            if (m_startTime != System.DateTime.MinValue)
            {
                //update timer           
                newMessage += GetElaspedTimeMsg(m_startTime);
            }
            else
            {
                //trim old dots, if any
                if (m_status != null
                    && m_status.Length > 3
                    && m_status.Substring(m_status.Length - 3, 3) == "...")
                {
                    m_status = m_status.Substring(0, m_status.Length - 3);
                }
                //add another dot
                newMessage = m_status = m_status + ".";

            }
            // Shows the text for this tick, with either the elapsed time or the new dot count.
            UpdateStatus(newMessage);
        }
    }
}
