/*
 * An ApplicationException subtype with no state of its own; each constructor only forwards its
 * arguments to the matching base constructor, so an instance carries at most a message, an inner
 * exception or serialized state.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
	/// <summary>
	/// Special exception denoting the compatible firmware specified cannot be found.
	/// </summary>
	public class CompatibleFirmwareFileNotFoundException : ApplicationException
	{
		#region Constructor, Destructor, and Finalizer
		public CompatibleFirmwareFileNotFoundException()
			: base() { }


		public CompatibleFirmwareFileNotFoundException(string msg)
			: base(msg) { }


		public CompatibleFirmwareFileNotFoundException(string msg, Exception inner)
			: base(msg, inner) { }


		/// <summary>
		/// Hands the serialized fields to the base class, which restores the message and inner
		/// exception from them.
		/// </summary>
		public CompatibleFirmwareFileNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
		#endregion // Constructor, Destructor, and Finalizer
	}
}
