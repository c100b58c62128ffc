using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
	/// <summary>
	/// Sets an ErrorProvider message and, on the 2.0 runtime only, keeps the tooltip shown until
	/// dismissed.
	/// </summary>
	public static class ErrorProviderShowLongerTip
	{
		#region Data Members

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

		#endregion

		#region Methods

		// The ToolTips show for 5 seconds by default. This function makes it stay indefinitely.
		public static void SetError(ErrorProvider prov, Control ctl, string value)
		{
			// Show the error icon with no message.
			prov.SetError(ctl, string.Empty);
			// Show the error icon with a message.
			prov.SetError(ctl, value);

			// If the new message is empty, quit now since there is
			// no need to make the tooltip stay longer.
			if (!string.IsNullOrEmpty(value))
			{
				// see ndp/fx/src/winforms/managed/system/winforms/CommonUI.cs InternalSetToolTip
				// http://msdn.microsoft.com/library/?url=/library/en-us/shellcc/platform/commctls/tooltip/messages/ttm_trackactivate.asp
				// Find the ToolTip window.
				// By default, it stays visible for 5 seconds (5000 milliseconds).
				// the size of delay is determined by reading the registry. we can't just send this message to set the tooltip to infinity as it would get reset.
				//   HKEY_CURRENT_USER\Control Panel\Desktop\MenuShowDelay
				//   HKEY_CURRENT_USER\Control Panel\Desktop\ForegroundLockTimeout also affects this.
				// at the time I wrote this, neither of these delays were very long (300ms vs 200 ms), so they don't matter.

				//This gets changed in .Net 4, and the ShowLongerToolTip code doesn't work there,
				//so it is only applied on the 2.0 runtime. This is only used for display errors.
				System.Version ver = Environment.Version;
				// Environment.Version reports 4.0 under .NET Framework 4.5, so this branch never
				// runs in this build. Framework 3.0 and 3.5 (WindowsBase 3.0) also report runtime 2.0,
				// and there the reflection overflows the stack, so they are left out.
				if (ver.Major == 2 && ver.Minor == 0 &&
					Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
				{
					BindingFlags bf = BindingFlags.NonPublic | BindingFlags.Instance;
					// Reaches private members of ErrorProvider through reflection; if those names
					// are missing, a null here throws.
					MethodInfo mi = typeof(ErrorProvider).GetMethod("EnsureControlItem", bf);
					object ci = mi.Invoke(prov, new object[] { ctl });
					FieldInfo fi = ci.GetType().GetField("window", bf);
					object win = fi.GetValue(ci);
					if (win != null)
					{
						fi = win.GetType().GetField("tipWindow", bf);
						NativeWindow nw = (NativeWindow)fi.GetValue(win);
						// TTM_SETDELAYTIME with TTDT_AUTOPOP and 0x7FFF ms, about 32.7 seconds,
						// the longest delay the message takes.
						SendMessage(nw.Handle, 0x403, (IntPtr)2, (IntPtr)0x7FFF);
					}
				}
			}
		}

		#endregion
	}
}
