/*
 * Holds one validation finding: the plugin and object it came from, the property, the result type,
 * a description, an optional auto-fix callback, a tag, a default state and an image. Findings can
 * form a tree. AddChildResult attaches a child and sets its Parent. RemoveChildResult detaches a
 * child and clears its Parent only if that Parent still points here. The shorter constructors
 * chain to the full one, which fills in a null callback, tag and image and the Active state. The
 * parameterless constructor adds null sources, empty strings and the Undefined type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorteMex.PPS.CPA.Contracts;
using System.Drawing;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Defines a structure to glean information about a specific validation failure.
    /// </summary>
    public class ValidationResult : IValidationResult
    {
        #region Public Constructors

        public ValidationResult() : this( null, null, string.Empty, string.Empty, ValidationResultType.Undefined, string.Empty )
        {
        }

        public ValidationResult( IPlugin sourcePlugin, object sourceObject, string propertyName, string propertyDisplayName, ValidationResultType type, string description ) : this( sourcePlugin, sourceObject, propertyName, propertyDisplayName, type, description, null )
        {
        }

        public ValidationResult( IPlugin sourcePlugin, object sourceObject, string propertyName, string propertyDisplayName, ValidationResultType type, string description, ValidationResultAutoFixDelegate autoFixCallback ) : this( sourcePlugin, sourceObject, propertyName, propertyDisplayName, type, description, autoFixCallback, null, ValidationResultState.Active, null )
        {
        }
        
        #endregion

        /// <summary>
        /// Backing list for ChildResults; it is changed only through AddChildResult and
        /// RemoveChildResult in this class.
        /// </summary>
        private List<IValidationResult> m_childResults = new List<IValidationResult>();

        /// <summary>
        /// Assigns every value as given without checks. Details always starts as null and can be
        /// set afterwards.
        /// </summary>
        public ValidationResult( IPlugin sourcePlugin, object sourceObject, string propertyName, string propertyDisplayName, ValidationResultType type, string description, ValidationResultAutoFixDelegate autoFixCallback, object tag, ValidationResultState defaultState, Image imageOverride )
        {
            SourcePlugin = sourcePlugin;
            SourceObject = sourceObject;
            PropertyName = propertyName;
            PropertyDisplayName = propertyDisplayName;
            Type = type;
            Description = description;
            AutoFixCallback = autoFixCallback;
            Tag = tag;
            DefaultState = defaultState;
            ImageOverride = imageOverride;

            // optional ... addt'l info about the validation result
            Details = null;
        }
        #region IValidationResult Members

        public string Description
        {
            get;
            set;
        }

        public string PropertyDisplayName
        {
            get;
            set;
        }

        public string PropertyName
        {
            get;
            set;
        }

        public object SourceObject
        {
            get;
            set;
        }

        public IPlugin SourcePlugin
        {
            get;
            set;
        }

        public object Tag
        {
            get;
            set;
        }

        public ValidationResultType Type
        {
            get;
            set;
        }

        public ValidationResultAutoFixDelegate AutoFixCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the children IValidationResult in this  IValidationResult instance
        /// </summary>
        /// <value>child results</value>
        public IEnumerable<IValidationResult> ChildResults
        {
            // Returns the live list typed as an enumerable, so later adds and removes show through
            // an enumeration obtained earlier.
            get { return this.m_childResults; }
        }

        public IValidationResult Parent
        {
            get;
            set;
        }

        public ValidationResultState DefaultState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the image override.
        /// </summary>
        /// <value>The image override.</value>
        public Image ImageOverride
        {
            get;
            set;
        }

        public string Details
        {
            get;
            set;
        }
        #endregion

        #region IValidationResult Members

        /// <summary>
        /// Adds the child result.
        /// </summary>
        /// <param name="result">prospective IValidationResult instance to add as a child</param>
        public virtual void AddChildResult( IValidationResult result )
        {
            // The list is checked with Contains (Equals), so adding a result that is already
            // present does nothing and leaves its Parent unchanged.
            if( !m_childResults.Contains( result ) )
            {
                result.Parent = this;
                this.m_childResults.Add( result );
            }
        }

        /// <summary>
        /// Removes a child result.
        /// </summary>
        /// <param name="result">prospective child (IValidationResult) instance to be removed </param>
        /// <returns>boolean reflecting outcome of removal</returns>
        public virtual bool RemoveChildResult( IValidationResult result )
        {
            // Remove takes out the first equal entry.
            bool outcome = this.m_childResults.Remove( result );

            // if removal successful
            if( outcome && ReferenceEquals( result.Parent, this ) )
            {
                // Parent is cleared only when it still refers to this instance, so a result that
                // now belongs to another parent keeps that parent.
                result.Parent = null;
            }
            // False means the result was not in the list.
            return outcome;
        }
        #endregion
    }
}
