/*
 * Gives state machines an input path that passes each input to an AsyncCaller through
 * AddInvocation. The AsyncCaller later calls back the protected overload, which runs
 * SyncStateInput. Dispose closes the caller once, guarded by isDisposed, and the finalizer calls
 * the same Dispose.
 */
using System;
using TorteMex.Utility.Threading;
using TorteMex.Utility.EventLog;

namespace TorteMex.Utility.StateMachine
{
    public abstract class PPC_StateMachine<HostType> : StateMachineBase<HostType>, IDisposable
    {
        protected AsyncCaller asyncCaller;
        private bool isDisposed;

        public AsyncCaller.FatalityDel FatalityCallback
        {
            get { return asyncCaller.FatalityDelegate; }
            set { asyncCaller.FatalityDelegate = value; }
        }

        public PPC_StateMachine(HostType host, string shortName)
            : base(host, shortName)
        {
            // The caller name is built from shortName; for example, "Pump" gives
            // "Pump|PPC_StateMachine". The log is the one set up by the base constructor.
            asyncCaller = new AsyncCaller(string.Format("{0}|PPC_StateMachine", shortName), null);
            asyncCaller.ApplicationLog = applicationLog;
        }

        public override void AsyncStateInput(int inputID, object dataObject)
        {
            // The input id and the data are packed in this order, and the overload below unpacks
            // them by that order.
            asyncCaller.AddInvocation(new AsyncCaller.AsyncDel(AsyncStateInput), new AsyncInput(inputID, dataObject));
        }

        protected void AsyncStateInput(AsyncInput ai)
        {
            // Element 0 is unboxed back to int and element 1 is passed through unchanged.
            SyncStateInput((int)ai[0], ai[1]);
        }

        public override void Dispose()
        {
            // Calls after the first do nothing.
            if (!isDisposed)
            {
                if (asyncCaller != null)
                {
                    asyncCaller.Close();
                    asyncCaller = null;
                }

                base.Dispose();
                isDisposed = true;
            }
        }

        ~PPC_StateMachine()
        {
            Dispose();
        }
    }
}
