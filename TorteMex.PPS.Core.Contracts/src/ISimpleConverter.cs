/*
 * Returns property descriptors for a value, given a type descriptor context and an attribute
 * filter.
 */
using System;
using System.ComponentModel;

namespace TorteMex.PPS.Core.Contracts
{
    public interface ISimpleConverter
    {
        PropertyDescriptorCollection GetListProperties( ITypeDescriptorContext context, object value, Attribute[] attributes );
    }
}
