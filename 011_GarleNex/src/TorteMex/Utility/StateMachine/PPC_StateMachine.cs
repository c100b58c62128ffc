/*
 * Inputs to this state machine can come from any thread: each is queued on an AsyncCaller and
 * later passed to SyncStateInput, one at a time. Dispose closes the caller before base disposal.
 */
using System;

using TorteMex.Utility.Threading;

namespace TorteMex.Utility.StateMachine
{
	public abstract class PPC_StateMachine<HostType> : StateMachineBase<HostType>, IDisposable
	{
		protected AsyncCaller asyncCaller;

		public AsyncCaller.FatalityDel FatalityCallback
		{
			get{return this.asyncCaller.FatalityDelegate;}
			set{this.asyncCaller.FatalityDelegate = value;}
		}


		public PPC_StateMachine(HostType host, string shortName) : base(host, shortName)
		{
			this.asyncCaller = new AsyncCaller(
				string.Format("{0}|PPC_StateMachine", shortName), 
				null);
			this.asyncCaller.ApplicationLog = this.applicationLog;
		}


		// ThreadSafe State Input
		public override void AsyncStateInput(int inputID, object dataObject)
		{
			// The input ID and data are packed into one AsyncInput for the queued delegate, and
			// the overload below unpacks them in the same order.
			this.asyncCaller.AddInvocation(new AsyncCaller.AsyncDel(
				AsyncStateInput),new AsyncInput(inputID, dataObject));
		}


		protected void AsyncStateInput(AsyncInput ai)
		{
			SyncStateInput((int)ai[0], ai[1]);
		}
		// END: ThreadSafe State Input
		
		
		#region IDisposable
		private bool isDisposed = false;

		public override void Dispose()
		{
			if(!this.isDisposed)
			{
				if(this.asyncCaller != null)
				{
					this.asyncCaller.Close();
					this.asyncCaller = null;
				}

				base.Dispose();
				// Because of this flag, a second call to Dispose, including the one from the
				// finalizer, does nothing.
				this.isDisposed = true;
			}
		}
		~PPC_StateMachine()
		{
			Dispose();
		}
		#endregion


	}
}
