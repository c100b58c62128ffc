/*
 * A manager is injected through a write-only property. Attributes for a parameter are read singly
 * by type or as a list, and set one at a time.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
	public interface IDynamicAttributes {
        IDynamicAttributeManager DynamicAttributeManager { set; }
        Attribute GetAttribute(string parameterName, Type attributeType);
        List<Attribute> GetAttributes(string parameterName);
        void SetAttribute(string parameterName, Attribute attribute); 
    }
}
