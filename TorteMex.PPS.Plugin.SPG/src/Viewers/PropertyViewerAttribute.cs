namespace TorteMex.PPS.Plugin.SPG.Viewers
{
	using System;
	using VisualHint.SmartPropertyGrid;
	using TorteMex.PPS.Core.Contracts;
	using System.Security.Permissions;

	/// <summary>
  /// This class specifies which in-place viewer is used for the specified property in the SmartPropertyGrid control.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class PropertyViewerAttribute : PropertyLookAttribute, IPropertyViewerAttribute
	{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="viewerType">
    /// Type of the viewer. This has to be a type expossing the IPropertyViewer interface.
    /// </param>
    public PropertyViewerAttribute(Type viewerType)
      : base(viewerType)
    {
    }

    /// <summary>
    /// The IPropertyViewer.
    /// </summary>
    public Type ViewerType
    {
      // Same value as LookType, exposed under a viewer-specific name for IPropertyViewerAttribute.
      get { return LookType; }
    }
	}
}
