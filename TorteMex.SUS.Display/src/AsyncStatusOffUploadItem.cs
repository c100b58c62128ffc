using System;

using TorteMex.SUS.Radio;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Summary description for AsyncStatusOffUploadItem.
	/// </summary>
	public class AsyncStatusOffUploadItem : IUploadItem
	{
		#region Member variables

		// So we can get the currently selected radios.
		private RadioManager radioManager = null;
		
		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Constructor for this class instance.
		/// </summary>
		public AsyncStatusOffUploadItem() : base()
		{
			// The manager is held here but PerformTransfer uses only the radio it is given.
			this.radioManager = RadioManager.GetInstance();
		}
		#endregion

		#region IUploadItem members

		/// <summary>
		/// This property defines a text message display to the user upon successful
		/// completion of this object's transfer operation.
		/// </summary>
		/// <value>A string representing a message.</value>
		public string SuccessLabel
		{
			// Shown when the radio accepts turning unsolicited status messages off.
			get { return Resources.AsyncStatusOffSuccessMessage; }
		}

		/// <summary>
		/// This property defines a text message display to the user upon failure of this
		/// object's transfer operation.
		/// </summary>
		/// <value>A string representing a message.</value>
		public string FailureLabel
		{
			get { return Resources.AsyncStatusOffErrorMessage; }
		}

		/// <summary>
		/// This property returns status information about the paricular instance of the
		/// transfer.
		/// </summary>
		/// <value>A string representing a message.</value>
        public string StatusLabel
		{
			// Shown while the transfer runs.
			get { return Resources.AsyncStatusOffMessage; }
		}

		/// <summary>
		/// This method does the actual update.
		/// </summary>
		/// <param name="radio">SPRRadio The radio to perform the transfer operation on.
		/// This is the radio set passed in from RadioConfigurationHelper.</param>
		/// <returns>String containing the response from the radio, if there is one.
		/// If there is no response, empty string is returned.</returns>
		
		public string PerformTransfer(SPRRadio radio)
		{
			//Need to set this on the first pass through
			// Disable asynchronous status messages.
			radio.AsyncStatus(false);

			// The radio returns no text for this step, so callers always get an empty string.
			return String.Empty;
		}

        /// <summary>
        /// Cleans up resources that are used after a transfer is finished.
        /// </summary>
        public virtual void Dispose() {
			// Drops the reference only; the shared manager itself is not torn down.
			this.radioManager = null;
		}

		#endregion
	}
}
