using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using TorteMex.Utility.Interop;

namespace GarleNex
{
    /// <summary>
    /// A single instance in charge of managing views.  Specific views may do something different, 
    /// however they all need to be managed in the same way for communication purposes
    /// </summary>
    public class SAView : ISAView
    {
        protected delegate void VoidUIDelegate();

        #region Member Variables
        private ISituation TheSituation;
        private SOLBENIADisplayCtrl m_solbeniaMainDisplay;

        //UI delegates
        private VoidUIDelegate d_UIDraw;
        #endregion

        #region Constructors / Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SAView"/> class.
        /// </summary>
        /// <param name="Situation">The situation.</param>
        public SAView(ISituation Situation)
        {
            //NOTE: Controls are initialized here and not in the member variable
            //declaration. This is because any operation that get done has to be done on the UI thread
            //Creating these variables in the member initializer section results in the base class constructor
            //to be called first (which has to be called, obiously).  Boxes are therefore created on whatever thread
            //the constructor is called on.
            TheSituation = Situation;
            m_solbeniaMainDisplay = new SOLBENIADisplayCtrl(TheSituation);
            d_UIDraw = new VoidUIDelegate(UIDraw);
        }

        #endregion

        #region Accessors / Modifiers
        public UserControl MainDisplay
        {
            get 
            {
                // A control the host has disposed is replaced by a new one bound to the same
                // situation.
                if (m_solbeniaMainDisplay == null || m_solbeniaMainDisplay.IsDisposed)
                {
                    m_solbeniaMainDisplay = new SOLBENIADisplayCtrl(TheSituation);
                }
                return m_solbeniaMainDisplay; 
            }
        }

        #endregion

        #region Public UI Interface
        public void Draw()
        {
            if (m_solbeniaMainDisplay != null && !m_solbeniaMainDisplay.IsDisposed)
            {
                try
                {
                    // Invoke blocks until UIDraw has run on the control's UI thread, so a
                    // worker-thread caller waits for the invalidate.
                    m_solbeniaMainDisplay.Invoke(d_UIDraw);
                }
                catch (System.ObjectDisposedException e)
                {
                    // The control can be disposed between the IsDisposed check and the Invoke. In
                    // that case the draw is only logged and dropped.
                    SOLBENIAPlugIn.Log.AppendLineToLog("SAView.Draw: " + e.Message + ". " + e.StackTrace);
                }
                catch (System.InvalidOperationException e)
                {
                    // The window handle may not exist yet, or may be going away. The draw is only
                    // logged and dropped.
                    SOLBENIAPlugIn.Log.AppendLineToLog("SAView.Draw: " + e.Message + ". " + e.StackTrace);
                }
            }            
        }

        public void RefreshSettings()
        {
            if (m_solbeniaMainDisplay != null && !m_solbeniaMainDisplay.IsDisposed)
            {
                m_solbeniaMainDisplay.RefreshSettings();
            }
        }

        public void Shutdown()
        {
            if (m_solbeniaMainDisplay != null && !m_solbeniaMainDisplay.IsDisposed)
            {
                m_solbeniaMainDisplay.Shutdown();
                // After Shutdown, the next MainDisplay access builds a new control.
                m_solbeniaMainDisplay = null;
            }
        }
        #endregion

        #region Private UI / delegate Members
        /// <summary>
        /// This runs on the UI thread. Invalidate only queues a repaint.
        /// </summary>
        private void UIDraw()
        {
            if (m_solbeniaMainDisplay != null && !m_solbeniaMainDisplay.IsDisposed)
            {
                m_solbeniaMainDisplay.Invalidate();
            }
        }
        #endregion
    }
}
