using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorteMex.SUS.UserHelp;

namespace TorteMex.SUS.Display
{

	/// <summary>
	/// Subsclasses are displayed inside the ContentWindow whenever a screen needs to be shown.
	/// </summary>
	public class ContentWindowItem : System.Windows.Forms.UserControl,IContentWindowLoader, IControlLoader,INavigater
	{
		// Event handlers for the exposed events
		private EventHandler<LoadContentWindowEventArgs> loadContentWindowEventHandler;
		private EventHandler<LoadControlEventArgs> loadControlEventHandler;
		private EventHandler<NavigationRequestEventArgs> nagivationRequestedEventHandler;
        /// <summary>
        /// Event that subclasses can hook to, to load a new content screen
        /// </summary>
		public event EventHandler<LoadContentWindowEventArgs> LoadItem
		{
			add {this.loadContentWindowEventHandler += value;}
			remove {this.loadContentWindowEventHandler -= value;}
		}
		/// <summary>
		/// Event that subclasses can hook to, to load a control
		/// </summary>
		public event EventHandler<LoadControlEventArgs> LoadControl
		{
			add {this.loadControlEventHandler += value;}
			remove {this.loadControlEventHandler -= value;}
		}
		/// <summary>
		/// Event that subclasses can hook to, to navigate
		/// </summary>
		public event EventHandler<NavigationRequestEventArgs> NavigationRequested
		{
			add {this.nagivationRequestedEventHandler += value;}
			remove {this.nagivationRequestedEventHandler -= value;}
		}

		/// <summary>
		/// Used to check if it is ok to remove the current ContentWindowItem.
		/// </summary>
		/// <returns></returns>
		public virtual bool OKToRemoveItem()
		{
			// Subclasses override this to refuse being replaced, for example while work is
			// unfinished.
			return true;
		}
		/// <summary>
		/// Checks if the constructor executed normally without throwing an exception.
		/// If something like a resource file is missing an exception should be thrown
		/// from the constructor and this property should be used to indicate an exception
		/// occurred. This property is then used to decide whether to add the content
		/// window, otherwise the application will exit immediately with an unhandled exception. 
		/// </summary>
		public bool ValidContentWindow
		{
			// Subclasses set the field to false when their constructor fails, so the caller can
			// skip adding the window.
			get{return validContentWindow;}
		}

        /// <summary>
        /// Gets the help page to be displayed for the current view
        /// </summary>
        public virtual HelpManager.HelpPages HelpPage {
            // Default help page for screens that do not override this.
            get { return HelpManager.HelpPages.ALERT; }
        }

		/// <summary>
		/// Fire the loadItemEvent
		/// </summary>
		/// <param name="cwi">The content window item to swich to</param>
		protected void FireLoadItemEvent(ContentWindowItem cwi)
		{
			if(this.loadContentWindowEventHandler != null)
			{
				// The event sender is always this item, not the item being loaded.
				this.loadContentWindowEventHandler.Invoke(this, new LoadContentWindowEventArgs(cwi));
			}
		}
		/// <summary>
		/// Fire the loadControlEvent
		/// </summary>
		/// <param name="c">The control to swich to</param>
		protected void FireLoadControlEvent(Control c)
		{
			if(this.loadControlEventHandler != null)
			{
				this.loadControlEventHandler.Invoke(this, new LoadControlEventArgs(c));
			}
		}
		/// <summary>
		/// Fire the Navigation event
		/// </summary>
		/// <param name="nl">The navigation location</param>
		protected void FireNavigateEvent(NavigationLocation nl)
		{
			if(this.nagivationRequestedEventHandler != null)
			{
				this.nagivationRequestedEventHandler.Invoke(this, new NavigationRequestEventArgs(nl));
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// ContentWindowItem
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "ContentWindowItem";
			this.ResumeLayout(false);

		}
		#endregion		
	
		/// <summary>
		/// Member variable determining if constructor executed sucessfully.
		/// </summary>
		protected bool validContentWindow = true;
	}

}
