using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;
using System.Drawing;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Represents a validation result of the SPG.
    /// </summary>
    public class ValidationResult : IValidationResult
    {
        /// <summary>
        /// The parameterless form uses null for the plugin and source, empty strings for the texts,
        /// and ValidationResultType.All.
        /// </summary>
        public ValidationResult()
            : this(null, null, string.Empty, string.Empty, ValidationResultType.All, string.Empty)
        {

        }

        public ValidationResult(IPlugin sourcePlugin, Object sourceObject, string propertyName,
            string propertyDisplayName, ValidationResultType type, string description) :
            this(sourcePlugin, sourceObject, propertyName, propertyDisplayName, type, description, null)
        {
        }

        /// <summary>
        /// No tag and no image override. The result starts in the Enabled state.
        /// </summary>
        public ValidationResult(IPlugin sourcePlugin, Object sourceObject, string propertyName,
            string propertyDisplayName, ValidationResultType type, 
            string description, ValidationResultAutoFixDelegate autoFixCallback) : 
            this(sourcePlugin, sourceObject, propertyName, propertyDisplayName, type, description, 
            autoFixCallback, null, ValidationResultState.Enabled, null)
        {
        }

        public ValidationResult(IPlugin sourcePlugin, Object sourceObject, string propertyName,
            string propertyDisplayName, ValidationResultType type, 
            string description, ValidationResultAutoFixDelegate autoFixCallback,
            object tag, ValidationResultState defaultState, Image imageOverride)
        {
            // Copy arguments.
            this.SourcePlugin = sourcePlugin;
            this.SourceObject = sourceObject;
            this.PropertyName = propertyName;
            this.PropertyDisplayName = propertyDisplayName;
            this.Type = type;
            this.Description = description;
            this.AutoFixCallback = autoFixCallback;
            this.Tag = tag;
            this.DefaultState = defaultState;
            this.ImageOverride = imageOverride;
            // Details is not set by any constructor. It starts null and is assigned afterwards.
            this.Details = null;
        }

        #region Data

        /// <summary>
        /// The child results identified by this result.
        /// </summary>
        private List<IValidationResult> m_childResults = new List<IValidationResult>();

        #endregion

        /// <summary>
        /// The detailed information about this result.
        /// </summary>
        public string Details
        {
            get;
            set;
        }

        /// <summary>
        /// The set of child results.
        /// </summary>
        public IEnumerable<IValidationResult> ChildResults
        {
            get { return m_childResults; }
        }

        /// <summary>
        /// Adds a child result to this object.
        /// </summary>
        /// <param name="result">The result to add.</param>
        public virtual void AddChildResult(IValidationResult result)
        {
            // Adding a child that is already present does nothing. A new child has its Parent set
            // to this result.
            if (!m_childResults.Contains(result))
            {
                result.Parent = this;
                m_childResults.Add(result);
            }
        }

        /// <summary>
        /// Gets or sets the default state of the result item.
        /// </summary>
        public ValidationResultState DefaultState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description of the result.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the display name of the property in the specified source object.
        /// </summary>
        public string PropertyDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the property in the specified source object.
        /// </summary>
        public string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Removes a child validation result from this object.
        /// </summary>
        /// <param name="result">The result to remove.</param>
        /// <returns>True if the result was found and removed.</returns>
        public virtual bool RemoveChildResult(IValidationResult result)
        {
            // Parent is cleared only if it still points here, so a child that has been moved to
            // another parent keeps its new link.
            bool success = m_childResults.Remove(result);
            if (success && object.ReferenceEquals(result.Parent, this))
            {
                result.Parent = null;
            }
            return success;
        }

        /// <summary>
        /// Gets or sets the source object for this description
        /// </summary>
        public object SourceObject
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the source plugin for this description.
        /// </summary>
        public IPlugin SourcePlugin
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets tag information.
        /// </summary>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of validation result.
        /// </summary>
        public ValidationResultType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the callback used to fix the reported error automatically.
        /// </summary>
        public ValidationResultAutoFixDelegate AutoFixCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parent of this result.
        /// </summary>
        public IValidationResult Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets an image override associatde with this result.
        /// </summary>
        public Image ImageOverride
        {
            get;
            set;
        }
    }
}
