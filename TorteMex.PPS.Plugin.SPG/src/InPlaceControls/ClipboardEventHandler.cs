namespace TorteMex.PPS.Plugin.SPG.InPlaceControls
{
  using System;
  
    /// <summary>
    /// Represents the method that will handle the ClipboardCopying event of
    /// the AlgorithmInPlaceControl class.
    /// </summary>
    public delegate String ClipboardCopyingEventHandler(Object sender, EventArgs e);

    /// <summary>
    /// Represents the method that will handle the ClipboardPasted event of
    /// the AlgorighmInPlaceControl class.
    /// </summary>
    public delegate void ClipboardPastedEventHandler(Object sender, String text);
}
