/*
 * A bag of properties keyed by name, stored in a string-to-object dictionary. It checks for
 * presence, returns values, cloned values and types, sets or adds properties (optionally under a
 * category) and lists name-value pairs. Rollback is supported through cloning, a rollback flag and
 * cleanup, and deprecated properties can be removed or renamed.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
	public interface IDynamicPropertyBag {
        /// <summary>
        /// Browsable(false) keeps this out of a property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        Dictionary<string, object> MyProperties { get; set; }

        [System.ComponentModel.Browsable(false)]
        IPropertyDisplay PropertyDisplayManager { get; set; }

        void Initialize();

        void ResetAttributes();
        
        bool HasProperty(string name);
        
        object GetProperty(string name);

        object GetClonedProperty(string name);

        System.Type GetPropertyType(string name);
        
        void SetProperty(string name, object value);
        
        void AddProperty(string name, object value);
        
        void AddProperty(string name, object value, string categoryName);

        List<KeyValuePair<string,object>> GetAllNameValuePairs();
      
        List<KeyValuePair<string, object>> GetAllNameValuePairsByCategory(string CategoryName);
        
        void CloneProperties();

        void HandleRollback(bool doRollback);

        void CleanupPropertiesInPreparationForRollback();
        
        void CleanupClonedProperties();

        bool RemoveDeprecatedProperty(string deprecatedPropertyName);

        bool RenameProperty(string oldPropertyName, string newPropertyName);
    }
}
