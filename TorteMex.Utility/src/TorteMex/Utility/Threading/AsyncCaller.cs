using System;
using System.Collections.Generic;
using System.Threading;

using TorteMex.Utility.Log;

namespace TorteMex.Utility.Threading
{
    /// <summary>
    /// Runs queued invocations one at a time, in the order they were added, on a worker thread of
    /// its own, so the calling thread returns at once. An invocation that throws is logged and
    /// handed to the FatalityDelegate; the following invocations still run.
    /// </summary>
    public class AsyncCaller
    {
        public delegate void AsyncDel(AsyncInput ai);
        public delegate void FatalityDel(string message, string stack);

        private readonly Queue<KeyValuePair<AsyncDel, AsyncInput>> invocations = new Queue<KeyValuePair<AsyncDel, AsyncInput>>();
        private readonly Thread worker;
        private bool closed;
        private FatalityDel fatalityDelegate;
        private ILogProvider applicationLog = LogProvider.LogProviderSingleton;

        public AsyncCaller(string name, FatalityDel fatalityDelegate)
        {
            this.fatalityDelegate = fatalityDelegate;
            worker = new Thread(new ThreadStart(WorkerProc));
            worker.Name = name;
            worker.IsBackground = true;
            worker.Start();
        }

        public FatalityDel FatalityDelegate
        {
            get { return fatalityDelegate; }
            set { fatalityDelegate = value; }
        }

        public ILogProvider ApplicationLog
        {
            get { return applicationLog; }
            set { applicationLog = value; }
        }

        /// <summary>
        /// Queues del to run with input on the worker. Does nothing once the caller is closed.
        /// </summary>
        public void AddInvocation(AsyncDel del, AsyncInput input)
        {
            lock (invocations)
            {
                if (!closed)
                {
                    invocations.Enqueue(new KeyValuePair<AsyncDel, AsyncInput>(del, input));
                    Monitor.Pulse(invocations);
                }
            }
        }

        /// <summary>
        /// Drops the invocations that have not started yet; the one running finishes, and later
        /// AddInvocation calls are queued as before.
        /// </summary>
        public void Abort()
        {
            lock (invocations)
            {
                invocations.Clear();
            }
        }

        /// <summary>
        /// Drops the invocations that have not started and ends the worker once the running one
        /// returns. It does not wait for that, since the running one may be waiting on the caller.
        /// </summary>
        public void Close()
        {
            lock (invocations)
            {
                closed = true;
                invocations.Clear();
                Monitor.Pulse(invocations);
            }
        }

        private void WorkerProc()
        {
            while (true)
            {
                KeyValuePair<AsyncDel, AsyncInput> invocation;
                lock (invocations)
                {
                    while (!closed && invocations.Count == 0)
                    {
                        Monitor.Wait(invocations);
                    }

                    if (closed)
                    {
                        return;
                    }

                    invocation = invocations.Dequeue();
                }

                try
                {
                    invocation.Key(invocation.Value);
                }
                catch (Exception ex)
                {
                    applicationLog.AppendLineToLog(string.Format("AsyncCaller [{0}]: {1}{2}{3}", worker.Name, ex.Message, Environment.NewLine, ex.StackTrace));
                    if (fatalityDelegate != null)
                    {
                        fatalityDelegate(ex.Message, ex.StackTrace);
                    }
                }
            }
        }
    }
}
