using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;

using TorteMex.SUS.Utility;

namespace TorteMex.SUS.Display
{
	/// <summary>
	/// Summary description for AppExecutionManager.
	/// </summary>
	public class AppExecutionManager : IDisposable
	{
		/// <summary>
		/// Set in the constructor from whether the named event already existed; never changes
		/// afterwards.
		/// </summary>
		private bool isFirstInstance=false;
		private bool disposed;
		/// <summary>
		/// Auto-reset event shared by name across processes; a second copy signals it to wake the
		/// first copy's focus thread.
		/// </summary>
		private IntPtr eventHandle=IntPtr.Zero;
		private Thread focusRunningAppThread;

		/// <summary>
		/// Gets a value indicating whether this instance is the first app instance running or not.        
		/// </summary>
		public bool IsFirstInstance
		{
			get
			{
				return isFirstInstance;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uniqueId"></param>
		public AppExecutionManager(string uniqueId)
		{			
			disposed=false;
			
			//Try to create the event
			eventHandle=Win32.CreateEvent(IntPtr.Zero, false, false, uniqueId) ;

			//If we can't create it because it already exists then we are not the first instance
			isFirstInstance=(Marshal.GetLastWin32Error()==0);

			//spin up the thread that listens for toggle event. only do this if we are the first instance
			//of the app.
			if (isFirstInstance)
			{
				//spin off a new thread to focus the app
				focusRunningAppThread=new Thread(new ThreadStart(FocusMe));
				// Background so this thread, which waits forever, never keeps the process alive
				// after the main window closes.
				focusRunningAppThread.IsBackground=true;
				focusRunningAppThread.Start();
			}
		}

		/// <summary>
		/// Sets the event that makes the original instance visible, if this is not the first instance of
		/// the application.
		/// </summary>
		public void ShowOriginalInstance()
		{
			Win32.SetEvent(eventHandle) ;         
		}

		/// <summary>
		/// Teardown.
		/// </summary>
		public void Dispose()
		{
			// Set before signalling so the focus thread sees the flag after it wakes and leaves
			// its loop instead of focusing the window.
			disposed=true;

			//set the event so if the focus thread is running it will exit.
			bool rslt=Win32.SetEvent(eventHandle);
			if (!rslt)
			{
				Logger.Log(LogLevel.LOG_NORMAL,"Failure to set event disposing of AppExecutionManager - focusRunningAppThread will not be terminated correctly.");
			}

			if (eventHandle!=IntPtr.Zero)
			{   
				Win32.CloseHandle(eventHandle);
			}
		}

		/// <summary>
		/// Runs only in the first copy; each signal from another copy brings this process's main
		/// window forward until Dispose sets the flag.
		/// </summary>
		private void FocusMe()
		{
			//get the current process instance that is running the app
			Process currentProcess=Process.GetCurrentProcess();

			//check to see if we've been eventually asked to exit, if so, we are done
			//cause the app is closing down
			while (!disposed)
			{
				//wait on the event handle, we wait on this thread so we don't block the UI update
				//thread. this event will get signaled if someone hits the Managae App hotkey again, 
				//causing the focus to bring the application back in focus.
				int rslt=Win32.WaitForSingleObject(eventHandle,Win32.INFINITE);
				if (rslt==Win32.WAIT_OBJECT_0)
				{
					//if the run flag doesn't get set to false, bring the app to focus
					if (!disposed)
					{
						// The value 1 passed to ShowWindow restores a minimised window before it
						// is made the foreground window.
						Win32.SetFocus(currentProcess.MainWindowHandle);
						Win32.ShowWindow(currentProcess.MainWindowHandle,1);
						Win32.SetForegroundWindow(currentProcess.MainWindowHandle);
					}
				}
			}
		}
	}
}
