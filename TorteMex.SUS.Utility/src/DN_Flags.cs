using System;

namespace TorteMex.SUS.Utility
{
	/// <summary>
	/// Enum for setting DeviceNode flags.
	/// </summary>
	[Flags]
	internal enum DN_Flags : uint
	{
		/// <summary>
		/// These are the Configuration Manager node status bits. Several are usually set at once,
		/// so test them with a mask rather than with equality.
		/// </summary>
		DN_ROOT_ENUMERATED		= (1),		// Was enumerated by ROOT
		DN_DRIVER_LOADED        = (1 << 1),	// Has Register_Device_Driver
		DN_ENUM_LOADED          = (1 << 2),	// Has Register_Enumerator
		DN_STARTED              = (1 << 3),	// Is currently configured
		DN_MANUAL			    = (1 << 4),	// Manually installed
		DN_NEED_TO_ENUM         = (1 << 5),	// may need reenumeration
		DN_NOT_FIRST_TIME	    = (1 << 6),	// Is this the first time
		DN_HARDWARE_ENUM	    = (1 << 7),	// Enum generates hardware ID
		DN_LIAR				    = (1 << 8),	// Lied about can reconfig once
		DN_HAS_MARK			    = (1 << 9),	// Not CONFIGFLAG_FINISH_INSTALL
		/// <summary>
		/// When set, the node's problem number holds a CM_PROB code.
		/// </summary>
		DN_HAS_PROBLEM			= (1 << 10),// devnode has a problem
		DN_FILTERED			    = (1 << 11),// is filtered
		DN_MOVED				= (1 << 12),// has been moved
		/// <summary>
		/// Check this bit before requesting a disable through StateChangeAction.Disable.
		/// </summary>
		DN_DISABLEABLE			= (1 << 13),// can be disabled
		DN_REMOVABLE			= (1 << 14),// can be removed
		DN_PRIVATE_PROBLEM	    = (1 << 15),// has a private problem
		DN_MF_PARENT		    = (1 << 16),// multi function parent
		DN_MF_CHILD			    = (1 << 17),// multi function child
		DN_WILL_BE_REMOVED	    = (1 << 18),// has been told to uninstall
		DN_NOT_FIRST_TIMEE	    = (1 << 19),// Not 1st enum since gui
		DN_STOP_FREE_RES	    = (1 << 20),// resources were disabled
		DN_REBAL_CANDIDATE	    = (1 << 21),// may need a rebalance
		DN_BAD_PARTIAL		    = (1 << 22),// has BAD partial log conf
		DN_NT_ENUMERATOR	    = (1 << 23),// NT hardware enumerator
		DN_NT_DRIVER		    = (1 << 24),// NT hardware driver
		DN_NEEDS_LOCKING	    = (1 << 25),// Devnode need lock resume
		DN_ARM_WAKEUP		    = (1 << 26),// Devnode can wakeup system
		DN_APM_ENUMERATOR	    = (1 << 27),// APM aware enumerator
		DN_APM_DRIVER		    = (1 << 28),// APM aware driver
		DN_SILENT_INSTALL	    = (1 << 29),// Silent install
		DN_NO_SHOW_IN_DM	    = (1 << 30),// No show in device manager
		/// <summary>
		/// This needs 1u because 1 &lt;&lt; 31 is a negative int constant, which will not convert
		/// to this uint enum.
		/// </summary>
		DN_BOOT_LOG_PROB	    = (1u << 31) // Had a problem logged at boot
	}
}
