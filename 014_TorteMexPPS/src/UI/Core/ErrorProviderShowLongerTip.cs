using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

////////////////////////////////////////////////////////////////////////////
namespace TorteMex.PPS.UI.Core
////////////////////////////////////////////////////////////////////////////
{
    //////////////////////////////////////////////////////////////////////
    public static class ErrorProviderShowLongerTip
    //////////////////////////////////////////////////////////////////////
    {
        //////////////////////////////////////////////////////////////////////
        public static void SetError(ErrorProvider prov, Control ctl, String value)
        //////////////////////////////////////////////////////////////////////
        {
            // This code forces the tooltip to refresh, so the changed size is
            // understood by the window and when the tooltip is displayed it will
            // have the correct size.
            prov.SetError(ctl, String.Empty);
            // Clearing first makes the tooltip take on the new size; setting the same text alone
            // leaves it unchanged.
            prov.SetError(ctl, value);

            // Trigger the full refresh only if there really is an error string
            // to show, otherwise there won't be need to do anything.
            if (!String.IsNullOrEmpty(value))
            {
                // Only when actually running on .NET 2.0 the ErrorProviderExtensions
                // work (on 3.0 and 3.5 this seemed to cause a System.StackoverflowException)
                Version frameworkVersion = System.Environment.Version;
                // The private members are read only on framework 2.0 itself: 3.0 and 3.5 run on the
                // same runtime 2.0 and bring WindowsBase 3.0; elsewhere only the plain set happens.
                if (frameworkVersion.Major == 2 && frameworkVersion.Minor == 0 &&
                    Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                {
                    // In this part some more interop is done, first retrieve a
                    // private member from the ErrorProvider class, which contains
                    // all the information about the tooltip and help to trigger the
                    // refresh of the tooltip.
                    BindingFlags privateBindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                    Type errorProviderType = typeof(System.Windows.Forms.ErrorProvider);

                    // Call the EnsureControlItem private method to make sure the item
                    // is initialized (so the window will also be created).
                    MethodInfo ensureControlItem = errorProviderType.GetMethod(
                        "EnsureControlItem",
                        privateBindingFlags);
                    // Creates the item and its window when they do not exist, so the field reads
                    // after it have something to return.
                    Object item = ensureControlItem.Invoke(prov, new Object[] { ctl });

                    // Get the window which handles the tooltip display.
                    FieldInfo fw = item.GetType().GetField("window", privateBindingFlags);
                    Object window = fw.GetValue(item);

                    if (window != null)
                    {
                        // If the window exists, retrieve the Win32 window and send
                        // the TTM_SETDELAYTIME message (WM_USER+3):
                        //  wParam 2 selects the auto-pop delay,
                        //  lParam is the delay in milliseconds, set to its maximum
                        //  so the tooltip stays visible as long as possible.
                        fw = window.GetType().GetField("tipWindow", privateBindingFlags);
                        NativeWindow wind = (NativeWindow)fw.GetValue(window);
                        SendMessage(wind.Handle, WM_USER + 3, (IntPtr)2, (IntPtr)32767);
                    }
                }
            }
        }

        #region NativeMethods

        //////////////////////////////////////////////////////////////////////
        const int WM_USER = 0x0400;

        //////////////////////////////////////////////////////////////////////
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        #endregion
    }
}
