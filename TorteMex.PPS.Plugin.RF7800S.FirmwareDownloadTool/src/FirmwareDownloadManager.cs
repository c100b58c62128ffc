using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool;
using TorteMex.PPS.Plugin.RF7800S.Radio;
using TorteMex.Utility.Log;

namespace TorteMex.PPS.Plugin.RF7800S.FirmwareDownloadTool
{
    /// <summary>
    /// This class manages the threads used for the firmware downloads. 
    /// Different serial ports can be used simultaneously, but only a
    /// single port is used at a time for a single radio.
    /// </summary>
    public class FirmwareDownloadManager
    {
        #region Events Defined

        //These need to be mutually exclusive and each other.
        //That is, it must guarantee that no event is raised while another event
        //is in the middle of being raised! Ineed, this was a problem.
        private object m_syncObjProgress = new object();
        /// <summary>
        /// Each event kind has its own lock. Two different events can still be raised at the same
        /// moment on different threads, and only calls of the same kind are serialized.
        /// </summary>
        private object m_syncObjError = new object();
        private object m_syncObjCompleted = new object();
        private object m_syncObjCanBeCanceled = new object();
        private object m_syncObjCanceled = new object();

        public event FWLoadProgressEventHandler DownloadProgress;
        public event FWLoadErrorEventHandler DownloadError;
        public event FWLoadCanceledEventHandler DownloadCanceled;
        public event FWLoadCompletedEventHandler DownloadCompleted;
        public event FWLoadCanBeCanceledEventHandler DownloadCanBeCanceled;
        public event AllDownloadsFinishedHandler AllDownloadsFinished;
        #endregion

        #region Enclosed class
        /// <summary>
        /// Pairs a port's thread with the loader whose RunTasks that thread runs.
        /// </summary>
        protected class FirmwareDownloadWorker
        {
            private Thread m_firmwareDownloadThread;
            private RadioFirmwareLoader m_firmwareLoader;

            public FirmwareDownloadWorker()
            {
            }

            public FirmwareDownloadWorker(Thread downloadThread
                , RadioFirmwareLoader firmwareLoader)
            {
                m_firmwareDownloadThread = downloadThread;
                m_firmwareLoader = firmwareLoader;
            }

            public Thread DownloadThread
            {
                get
                {
                    return m_firmwareDownloadThread;
                }
                set
                {
                    m_firmwareDownloadThread = value;
                }
            }

            public RadioFirmwareLoader FirmwareLoader
            {
                get
                {
                    return m_firmwareLoader;
                }
                set
                {
                    m_firmwareLoader = value;
                }
            }
        }
        #endregion

        #region Data

        // Maintains a list by port name of a firmware download worker 
        // that contains the download thread and firmware loader for
        // that thread
        protected Dictionary<string
            , FirmwareDownloadWorker> m_workerList =
            new Dictionary<string, FirmwareDownloadWorker>();

        // Maintains a list of unexpected arrivals that occur during
        // firmware downloads from version before 7.00 
        protected List<string> m_unexpectedArrivals = new List<string>();

        #endregion

        #region Methods
        public FirmwareDownloadManager()
        {
        }

        /// <summary>
        /// Closes the port only if it is still present and open, then always disposes the loader.
        /// Ports that are not in the worker list are ignored.
        /// </summary>
        public void ClosePort(string portName)
        {
            if (this.Contains(portName))
            {
                FirmwareDownloadWorker w = m_workerList[portName];
                if ((w.FirmwareLoader.Port != null) && (w.FirmwareLoader.IsPortAvailable()) && w.FirmwareLoader.IsPortReallyOpen())
                {
                    try
                    {
                        w.FirmwareLoader.Port.Close();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // If the port is gone, it throws an exception, but that's OK.
                        // Unfortunately, IsPortAvailable doesn't tell us whether the port
                        // is gone. Only that it is available or not! :(
                    }
                    catch (System.IO.IOException)
                    {
                        // another scenario
                    }
                }

                // Safe to call this even if the port doesn't exist.
                w.FirmwareLoader.Dispose();
            }

        }

        /// <summary>
        /// Builds the loader and its thread but does not start it; StartDownload starts it. Adding
        /// the same port twice throws from Dictionary.Add.
        /// </summary>
        public void AddRadio(string portName
            // Need a pointer back to this object for performing cancellations. Don't need
            // the others anymore since the progress thread now resides in the UI.
            , List<FirmwareDownloadTask> taskList)
        {
            if ((portName == null) || (portName == string.Empty))
            {
                throw(new ArgumentException(Properties.Resources.PortNameNullOrEmpty));
            }
            
            if (taskList == null)
            {
                throw(new ArgumentNullException(Properties.Resources.taskList));
            }

            RadioFirmwareLoader firmwareLoader = new
                RadioFirmwareLoader(this, portName
                , taskList);

            // The thread is created unstarted. A Thread cannot be started twice, so a worker is
            // good for one download only.
            Thread downloadThread = new Thread(firmwareLoader.RunTasks);

            FirmwareDownloadWorker worker =
                new FirmwareDownloadWorker(downloadThread, firmwareLoader);

            m_workerList.Add(portName, worker);

            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: Added radio at port {0} using thread {1}.",
                portName, worker.DownloadThread.ManagedThreadId));
        }

        //
        // Removes a radio from the worker list only if the thread is not alive
        // Returns true if removed
        //
        public Boolean RemoveRadio(string portName)
        {
            if (m_workerList.ContainsKey(portName) == false)
            {
                throw(new ArgumentException(Properties.Resources.portName));
            }

            FirmwareDownloadWorker worker = m_workerList[portName];
            // Removes the worker only if its thread is not alive. An unstarted thread is not alive
            // either, so a radio that never ran can also be removed.
            Boolean result = (worker.DownloadThread.IsAlive == false);
            if (result == true)
            {
                m_workerList.Remove(portName);
                LogProvider.LogProviderSingleton.AppendLineToLog(
                    String.Format("FirmwareDownloadManager: Removed radio at port {0} using thread {1}.",
                    portName, worker.DownloadThread.ManagedThreadId));
            }
            return result;
        }

        /// <summary>
        /// Wakes the loader that is waiting for its radio to return on this port. A port with no
        /// worker is recorded in UnexpectedArrivals instead.
        /// </summary>
        public void SignalReconnectedRadio(string portName)
        {
            if (m_workerList.ContainsKey(portName))
            {
                LogProvider.LogProviderSingleton.AppendLineToLog(
                    String.Format("FirmwareDownloadManager: Signal that Application port {0} reconnected at {1}.",
                    portName, DateTime.Now.ToString("T")));
                FirmwareDownloadWorker worker = m_workerList[portName];
                worker.FirmwareLoader.ReconnectEvent.Set();
            }
            //If for some reason the reconnected port is not the expected one, the manager just records this as an unexpected arrival.
            else
            {
                LogProvider.LogProviderSingleton.AppendLineToLog(
                    String.Format("FirmwareDownloadManager: Unexpected Application port {0} arrived.", portName));
                LogProvider.LogProviderSingleton.AppendLineToLog("FirmwareDownloadManager: It is known issue when upgrading firmware from version prior to 7.00.");

                // Duplicates are kept, so the same port can appear more than once.
                m_unexpectedArrivals.Add(portName);
            }
        }

        /// <summary>
        /// Drops the workers without closing ports or disposing loaders; call ClosePort first if
        /// they must be released.
        /// </summary>
        public void ClearWorkerList()
        {
            m_workerList.Clear();
        }

        public Boolean Contains(string portName)
        {
            return m_workerList.ContainsKey(portName);
        }

        public Int32 Count
        {
            get
            {
                return m_workerList.Count;
            }
        }

        public List<string> UnexpectedArrivals
        {
            get
            {
                return m_unexpectedArrivals;
            }
        }

        //
        // Starts the download firmware threads and waits for the threads to finish
        //

        public void StartDownload()
        {
            // With no workers there is nothing to wait on, and AllDownloadsFinished is not raised.
            if (m_workerList.Count == 0)
            {
                return;
            }

            // Create a wait handle array to hold all the events for the worker threads
            WaitHandle[] threadsFinished = new WaitHandle[m_workerList.Count];
            Int32 ndx = 0;

            foreach (FirmwareDownloadWorker worker in m_workerList.Values)
            {
                // The event is collected before the thread starts, so a thread that finishes at
                // once is still waited on.
                threadsFinished[ndx++] = worker.FirmwareLoader.ThreadFinishedEvent;
                worker.DownloadThread.Start();
                LogProvider.LogProviderSingleton.AppendLineToLog(
                    String.Format("FirmwareDownloadManager: Started download to port {0}.",
                    worker.FirmwareLoader.PortName));
            }

            // Wait for all worker threads to finish. An event only gets notified if the thread
            // finishes normally or it is aborted by window closing. Otherwise, we will wait forever.
            WaitHandle.WaitAll(threadsFinished);

            foreach (FirmwareDownloadWorker worker in m_workerList.Values)
            {
                // The finished event may be set before the thread has fully exited. Join makes
                // sure every thread is gone before AllDownloadsFinished is raised.
                worker.DownloadThread.Join();
            }

            AllDownloadsFinishedHandler finished = AllDownloadsFinished;

            if (finished != null)
            {
                finished();
            }
        }

        /// <summary>
        /// Cancellation only sets a flag; the loader stops when it next checks it. An unknown port
        /// throws ArgumentException.
        /// </summary>
        public void Cancel(string portName)
        {
            if (m_workerList.ContainsKey(portName) == false)
            {
                throw(new ArgumentException("portName"));
            }

            FirmwareDownloadWorker worker = m_workerList[portName];
            // This is a request and is not guaranteed to take effect. The loader may be in a step
            // that cannot be canceled, which is reported through DownloadCanBeCanceled.
            worker.FirmwareLoader.Canceled = true;

            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: Cancel requested for port {0}.",
                worker.FirmwareLoader.PortName));
        }
        /// <summary>
        /// Sets the cancel flag on every worker. Unlike Cancel, it writes no log line.
        /// </summary>
        public void CancelAllDownloads()
        {
            foreach (FirmwareDownloadWorker worker in m_workerList.Values)
            {
                worker.FirmwareLoader.Canceled = true;
            }
        }

        #region Events Invoked

        /// <summary>
        /// Handlers run on the calling worker thread while the lock is held. UI handlers must
        /// marshal to the UI thread, and a handler that blocks stalls progress reports from every
        /// port.
        /// </summary>
        public void RaiseDownloadProgressEvent(FWLoadProgressEventArgs args)
        {
            lock(m_syncObjProgress)
            {
                // Copying the delegate to a local keeps an unsubscribe on another thread from
                // nulling it between the check and the call.
                FWLoadProgressEventHandler downLoadProgress = DownloadProgress;

                if (downLoadProgress != null)
                {
                    downLoadProgress(args);
                }
            }
        }

        public void RaiseDownloadErrorEvent(FWLoadErrorEventArgs args)
        {
            lock(m_syncObjError)
            {
                FWLoadErrorEventHandler downloadError = DownloadError;

                if (downloadError != null)
                {
                    downloadError(args);
                }
            }
            // Logged after the handlers return, outside the lock. If a handler throws, the entry
            // is never written.
            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: {0} on port {1}.",
                (args.Error).ToString(), args.PortName));
        }

        public void RaiseDownloadCompletedEvent(FWLoadCompletedEventArgs args)
        {
            lock(m_syncObjCompleted)
            {
                FWLoadCompletedEventHandler completed = DownloadCompleted;

                if (completed != null)
                {
                    completed(args);
                }
            }
            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: Download completed on port {0}.",
                args.PortName));
        }

        public void RaiseCanBeCanceledEvent(FWLoadCanBeCanceledEventArgs args)
        {
            lock(m_syncObjCanBeCanceled)
            {
                FWLoadCanBeCanceledEventHandler cancelCapable = DownloadCanBeCanceled;

                if (cancelCapable != null)
                {
                    cancelCapable(args);
                }
            }
            string can = args.CanBeCanceled ? "can" : "cannot";
            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: Download on port {0} {1} be canceled.",
                args.PortName, can));
        }

        public void RaiseCanceledEvent(FWLoadCanceledEventArgs args)
        {
            lock (m_syncObjCanceled)
            {
                FWLoadCanceledEventHandler canceled = DownloadCanceled;

                if (canceled != null)
                {
                    canceled(args);
                }
            }
            LogProvider.LogProviderSingleton.AppendLineToLog(
                String.Format("FirmwareDownloadManager: Download canceled on port {0}.",
                args.PortName));
        }

        #endregion

        #endregion

    }
}
