/*
 * Gets a parameter's attribute list, sets one attribute and removes attributes of a given type.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.Core.Contracts {
	public interface IDynamicAttributeManager {        
        List<Attribute> GetAttributes(string parameterName);
        void SetAttribute(string parameterName, Attribute attribute);
        void RemoveAttributeType(string parameterName, Type attributeType);
    }
}
