using System;

namespace TorteMex.SUS.Display
{
    /// <summary>
    /// Carries the content window item that an IContentWindowLoader asks its host to show.
    /// </summary>
    public class LoadContentWindowEventArgs : EventArgs
    {
        private ContentWindowItem itemToLoad;

        public ContentWindowItem ItemToLoad
        {
            get { return this.itemToLoad; }
        }

        public LoadContentWindowEventArgs(ContentWindowItem itemToLoad)
        {
            this.itemToLoad = itemToLoad;
        }
    }
}
