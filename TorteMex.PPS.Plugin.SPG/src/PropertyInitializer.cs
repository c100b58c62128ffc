/*
 * Copies display and input settings from a property's validator attribute onto the in-place editor
 * or viewer chosen for it. InitializeEditor and InitializeViewer each first call
 * GetPropertyValidator, which prefers attributes supplied by an IDynamicAttributes context over
 * those on the PropertyDescriptor, then test the editor or viewer against a fixed list of types
 * and copy the matching attribute's values across. When the attribute is missing or of the wrong
 * kind, OnInvalidValidator is called and the target is left as it was. All four methods are
 * virtual, so a subclass can change the lookup, the mapping or the mismatch handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TorteMex.PPS.SPG.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Validation;

namespace TorteMex.PPS.Plugin.SPG
{
  /// <summary>
  /// Initialiaes an IPropertyEditor or IPropertyViewer to default settings taken
  /// from the properties corresponding IPropertyValidatorAttribute. This is the
  /// default property initializer. It should be replaced call SetInitializer with
  /// a custom initializer for more control or new viewer and editor types.
  /// </summary>
  public class PropertyInitializer : IPropertyInitializer
  {
    /// <summary>
    /// The class has no fields, so an instance keeps no state between calls and one instance can
    /// initialize any number of editors and viewers.
    /// </summary>
    public PropertyInitializer()
    {
    }

    #region IPropertyInitializer Members

    /// <summary>
    /// Initialzies an IPropertyEditor based on the passed IPropertyValdiatorAttribute.
    /// </summary>
    /// <param name="context">
    /// The object being edited.
    /// </param>
    /// <param name="descriptor">
    /// The PropertyDescriptor for the property being edited.
    /// </param>
    /// <param name="editor">
    /// The IPropertyEditor implementation.
    /// </param>
    public virtual void InitializeEditor(object context, PropertyDescriptor descriptor, IPropertyEditor editor)
    {
      // Looked up once per call; it is null when the property carries no validator attribute, in
      // which case every as-cast below yields null and the matching branch reports a mismatch with
      // a null validator.
      IPropertyValidatorAttribute attribute = GetPropertyValidator(context, descriptor);

      // Branches are tested top to bottom and only the first match runs, so an editor implementing
      // several of these types is configured only as the earliest one; an editor matching none is
      // left as is and OnInvalidValidator is not called.
      if (editor is IIntegerPropertyEditor)
      {
        IIntegerPropertyValidatorAttribute att = attribute as IIntegerPropertyValidatorAttribute;

        if (att == null)
        {
          // Returning here leaves MinimumValue and MaximumValue at whatever the editor already
          // held.
          OnInvalidValidator(descriptor, typeof(IIntegerPropertyValidatorAttribute), attribute);
          return;
        }

        IIntegerPropertyEditor valid = (IIntegerPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
      }
      else if (editor is IDecimalPropertyEditor)
      {
        // The multi-range form is tried before the single-range
        // IDecimalPropertyValidatorAttribute, so it wins if an attribute implements both; it
        // supplies only Precision, and the editor's bounds are not touched.
        IMultiRangeDecimalPropertyValidatorAttribute multiAtt = attribute as IMultiRangeDecimalPropertyValidatorAttribute;
        IDecimalPropertyEditor valid;

        if (multiAtt != null)
        {
          valid = (IDecimalPropertyEditor)editor;

          valid.Precision = multiAtt.Precision;
          // Returning early skips the single-range lookup and its mismatch report.
          return;
        }

        IDecimalPropertyValidatorAttribute att = attribute as IDecimalPropertyValidatorAttribute;

        if (att == null)
        {
          // This check comes after the multi-range test, so an attribute of neither decimal kind
          // is reported against IDecimalPropertyValidatorAttribute.
          OnInvalidValidator(descriptor, typeof(IDecimalPropertyValidatorAttribute), attribute);
          return;
        }

        valid = (IDecimalPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
        valid.Precision = att.Precision;
      }
      else if (editor is IStringPropertyEditor)
      {
        // All nine string rules are copied one to one, including MinimumLength and MaximumLength,
        // so the editor enforces the same character classes and length limits as the attribute.
        IStringPropertyValidatorAttribute att = attribute as IStringPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IStringPropertyValidatorAttribute), attribute);
          return;
        }

        IStringPropertyEditor valid = (IStringPropertyEditor)editor;

        valid.AllowAllCharacters = att.AllowAllCharacters;
        valid.Casing = att.Casing;
        valid.CultureAware = att.CultureAware;
        valid.AllowLetters = att.AllowLetters;
        valid.AllowDigits = att.AllowDigits;
        valid.AllowSpaces = att.AllowSpaces;
        valid.AllowedCharacters = att.AllowedCharacters;
        valid.MinimumLength = att.MinimumLength;
        valid.MaximumLength = att.MaximumLength;
      }
      else if (editor is IHexadecimalPropertyEditor)
      {
        IHexadecimalPropertyValidatorAttribute att = attribute as IHexadecimalPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IHexadecimalPropertyValidatorAttribute), attribute);
          return;
        }

        IHexadecimalPropertyEditor valid = (IHexadecimalPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
      }
      else if (editor is IIPAddressPropertyEditor)
      {
        // IPAddressPropertyValidator is a concrete class, so derived validators such as
        // IPSubnetPropertyValidator also pass this cast.
        IPAddressPropertyValidator att = attribute as IPAddressPropertyValidator;

        if (att == null)
        {
          // The expected type passed here is the concrete class rather than an interface, which is
          // what an override of OnInvalidValidator will see.
          OnInvalidValidator(descriptor, typeof(IPAddressPropertyValidator), attribute);
          return;
        }

        IIPAddressPropertyEditor valid = (IIPAddressPropertyEditor)editor;

        // Octet flags are computed from context rather than read as fixed properties, so the
        // result can depend on other state of the object being edited as it stands at the time of
        // this call.
        valid.Octet1Enabled = att.GetOctet1Enabled(context);
        valid.Octet2Enabled = att.GetOctet2Enabled(context);
        valid.Octet3Enabled = att.GetOctet3Enabled(context);
        valid.Octet4Enabled = att.GetOctet4Enabled(context);
      }
      else if (editor is IHexadecimalStringPropertyEditor)
      {
        IHexadecimalStringValidator att = attribute as IHexadecimalStringValidator;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IHexadecimalStringValidator), attribute);
          return;
        }

        IHexadecimalStringPropertyEditor valid = (IHexadecimalStringPropertyEditor)editor;

        // Unlike the IP address branch, these six flags are fixed on the attribute and do not
        // depend on context.
        valid.Octet1Enabled = att.Octet1Enabled;
        valid.Octet2Enabled = att.Octet2Enabled;
        valid.Octet3Enabled = att.Octet3Enabled;
        valid.Octet4Enabled = att.Octet4Enabled;
        valid.Octet5Enabled = att.Octet5Enabled;
        valid.Octet6Enabled = att.Octet6Enabled;
      }
      else if (editor is IPAddressRangePropertyEditor)
      {
        IPAddressRangePropertyValidatorAttribute att = attribute as IPAddressRangePropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IPAddressRangePropertyValidatorAttribute), attribute);
          return;
        }

        IPAddressRangePropertyEditor valid = (IPAddressRangePropertyEditor)editor;

        // The eight flags are copied by name, so each editor flag mirrors the attribute flag with
        // the same suffix.
        valid.Octet1_1Enabled = att.Octet1_1Enabled;
        valid.Octet1_2Enabled = att.Octet1_2Enabled;
        valid.Octet1_3Enabled = att.Octet1_3Enabled;
        valid.Octet1_4Enabled = att.Octet1_4Enabled;
        valid.Octet2_1Enabled = att.Octet2_1Enabled;
        valid.Octet2_2Enabled = att.Octet2_2Enabled;
        valid.Octet2_3Enabled = att.Octet2_3Enabled;
        valid.Octet2_4Enabled = att.Octet2_4Enabled;
      }
      else if (editor is LongPropertyEditor)
      {
        // From here on the checks use concrete editor and attribute classes instead of interfaces,
        // so a subclass of LongPropertyEditor still matches but an unrelated editor with the same
        // members does not.
        LongPropertyValidatorAttribute att = attribute as LongPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(LongPropertyValidatorAttribute), attribute);
          return;
        }

        LongPropertyEditor valid = (LongPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
      }
      else if (editor is DecimalDegreesPropertyEditor)
      {
        DecimalDegreesPropertyValidatorAttribute att = attribute as DecimalDegreesPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(DecimalDegreesPropertyValidatorAttribute), attribute);
          return;
        }

        DecimalDegreesPropertyEditor valid = (DecimalDegreesPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
        valid.Precision = att.Precision;
      }
      else if (editor is DegreesMinutesSecondsPropertyEditor)
      {
        DegreesMinutesSecondsPropertyValidatorAttribute att = attribute as DegreesMinutesSecondsPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(DegreesMinutesSecondsPropertyValidatorAttribute), attribute);
          return;
        }

        DegreesMinutesSecondsPropertyEditor valid = (DegreesMinutesSecondsPropertyEditor)editor;

        valid.MinimumValue = att.MinimumValue;
        valid.MaximumValue = att.MaximumValue;
        valid.SecondsPrecision = att.SecondsPrecision;
      }
    }

    /// <summary>
    /// Initialzies an IPropertyViewer based on the passed IPropertyValdiatorAttribute.
    /// </summary>
    /// <param name="context">
    /// The object being edited.
    /// </param>
    /// <param name="descriptor">
    /// The PropertyDescriptor for the property being edited.
    /// </param>
    /// <param name="viewer">
    /// The IPropertyViewer implementation.
    /// </param>
    public virtual void InitializeViewer(object context, PropertyDescriptor descriptor, IPropertyViewer viewer)
    {
      // Uses the same lookup as InitializeEditor, so an editor and a viewer for the same property
      // and context are configured from the same attribute.
      IPropertyValidatorAttribute attribute = GetPropertyValidator(context, descriptor);

      // The same first-match order applies; MinimumValue is never copied to a viewer, and
      // MaximumValue only to the hexadecimal viewer, the rest being display settings such as
      // Digits, Precision and octet flags.
      if (viewer is IIntegerPropertyViewer)
      {
        IIntegerPropertyValidatorAttribute att = attribute as IIntegerPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IIntegerPropertyValidatorAttribute), attribute);
          return;
        }

        IIntegerPropertyViewer valid = (IIntegerPropertyViewer)viewer;

        valid.Digits = att.Digits;
      }
      else if (viewer is IDecimalPropertyViewer)
      {
        // As in InitializeEditor, the multi-range attribute is tried first and returns early after
        // setting Precision.
        IMultiRangeDecimalPropertyValidatorAttribute multiAtt = attribute as IMultiRangeDecimalPropertyValidatorAttribute;
        IDecimalPropertyViewer valid;

        if (multiAtt != null)
        {
          valid = (IDecimalPropertyViewer)viewer;
          valid.Precision = multiAtt.Precision;
          return;
        }

        IDecimalPropertyValidatorAttribute att = attribute as IDecimalPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IDecimalPropertyValidatorAttribute), attribute);
          return;
        }

        valid = (IDecimalPropertyViewer)viewer;

        valid.Precision = att.Precision;
      }
      else if (viewer is IStringPropertyViewer)
      {
        // For string viewers the attribute is only checked for its type: a mismatch is reported,
        // but on a match nothing is copied.
        IStringPropertyValidatorAttribute att = attribute as IStringPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IStringPropertyValidatorAttribute), attribute);
          return;
        }
      }
      else if (viewer is IHexadecimalPropertyViewer)
      {
        IHexadecimalPropertyValidatorAttribute att = attribute as IHexadecimalPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IHexadecimalPropertyValidatorAttribute), attribute);
          return;
        }

        IHexadecimalPropertyViewer valid = (IHexadecimalPropertyViewer)viewer;

        valid.ShowPrefix = att.ShowPrefix;
        valid.MaximumValue = att.MaximumValue;
      }
      else if (viewer is IIPAddressPropertyViewer)
      {
        IPAddressPropertyValidator att = attribute as IPAddressPropertyValidator;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IPAddressPropertyValidator), attribute);
          return;
        }

        IIPAddressPropertyViewer valid = (IIPAddressPropertyViewer)viewer;

        // Evaluated against context at call time, as in the editor branch.
        valid.Octet1Enabled = att.GetOctet1Enabled(context);
        valid.Octet2Enabled = att.GetOctet2Enabled(context);
        valid.Octet3Enabled = att.GetOctet3Enabled(context);
        valid.Octet4Enabled = att.GetOctet4Enabled(context);
      }
      else if (viewer is IHexadecimalStringPropertyViewer)
      {
        IHexadecimalStringValidator att = attribute as IHexadecimalStringValidator;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IHexadecimalStringValidator), attribute);
          return;
        }

        IHexadecimalStringPropertyViewer valid = (IHexadecimalStringPropertyViewer)viewer;

        valid.Octet1Enabled = att.Octet1Enabled;
        valid.Octet2Enabled = att.Octet2Enabled;
        valid.Octet3Enabled = att.Octet3Enabled;
        valid.Octet4Enabled = att.Octet4Enabled;
        valid.Octet5Enabled = att.Octet5Enabled;
        valid.Octet6Enabled = att.Octet6Enabled;
      }
      else if (viewer is IPAddressRangePropertyViewer)
      {
        IPAddressRangePropertyValidatorAttribute att = attribute as IPAddressRangePropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(IPAddressRangePropertyValidatorAttribute), attribute);
          return;
        }

        IPAddressRangePropertyViewer valid = (IPAddressRangePropertyViewer)viewer;

        valid.Octet1_1Enabled = att.Octet1_1Enabled;
        valid.Octet1_2Enabled = att.Octet1_2Enabled;
        valid.Octet1_3Enabled = att.Octet1_3Enabled;
        valid.Octet1_4Enabled = att.Octet1_4Enabled;
        valid.Octet2_1Enabled = att.Octet2_1Enabled;
        valid.Octet2_2Enabled = att.Octet2_2Enabled;
        valid.Octet2_3Enabled = att.Octet2_3Enabled;
        valid.Octet2_4Enabled = att.Octet2_4Enabled;
      }
      else if (viewer is LongPropertyViewer)
      {
        LongPropertyValidatorAttribute att = attribute as LongPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(LongPropertyValidatorAttribute), attribute);
          return;
        }

        LongPropertyViewer valid = (LongPropertyViewer)viewer;

        valid.Digits = att.Digits;
      }
      else if (viewer is DecimalDegreesPropertyViewer)
      {
        DecimalDegreesPropertyValidatorAttribute att = attribute as DecimalDegreesPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(DecimalDegreesPropertyValidatorAttribute), attribute);
          return;
        }

        DecimalDegreesPropertyViewer valid = (DecimalDegreesPropertyViewer)viewer;

        valid.Precision = att.Precision;
      }
      else if (viewer is DegreesMinutesSecondsPropertyViewer)
      {
        DegreesMinutesSecondsPropertyValidatorAttribute att = attribute as DegreesMinutesSecondsPropertyValidatorAttribute;

        if (att == null)
        {
          OnInvalidValidator(descriptor, typeof(DegreesMinutesSecondsPropertyValidatorAttribute), attribute);
          return;
        }

        DegreesMinutesSecondsPropertyViewer valid = (DegreesMinutesSecondsPropertyViewer)viewer;

        valid.SecondsPrecision = att.SecondsPrecision;
      }
    }
    #endregion

    #region Virtual/Protected methods

    /// <summary>
    /// Returns the IPropertyValidatorAttribute for the passed arguments.
    /// </summary>
    /// <param name="context">
    /// The object the validator is retrieved for.
    /// </param>
    /// <param name="descriptor">
    /// The PropertyDescriptor for the property to get the validator for.
    /// </param>
    /// <returns></returns>
    protected virtual IPropertyValidatorAttribute GetPropertyValidator(object context, PropertyDescriptor descriptor)
    {
      // Collected into one list so the dynamic and static sources can be searched the same way
      // below.
      List<Attribute> attributes = new List<Attribute>();
      // A context implementing IDynamicAttributes can supply attributes per property name in place
      // of those declared on the property.
      IDynamicAttributes dynamic = context as IDynamicAttributes;

      if (dynamic != null)
      {
        attributes.AddRange(dynamic.GetAttributes(descriptor.Name));
      }

      // The descriptor's attributes are a fallback used only when the dynamic source gave none, so
      // any dynamic attribute, even one that is not a validator, hides all static ones; for
      // example, a dynamic list holding only a display attribute makes this method return null
      // even if the descriptor declares a validator.
      if (attributes.Count == 0)
      {

        foreach (Attribute attribute in descriptor.Attributes)
        {
          attributes.Add(attribute);
        }
      }

      // Returns the first validator attribute in list order, or null when there is none; any later
      // validator attributes are ignored.
      return (IPropertyValidatorAttribute)attributes.
        Where(attribute => attribute is IPropertyValidatorAttribute).FirstOrDefault();
    }

    /// <summary>
    /// Called when the passed IPropertyValidatorAttribute instance can not be
    /// converted to an expected IPropertyValidatorAttribute subclass.
    /// </summary>
    /// <param name="descriptor">
    /// Describes the attributes of the corresponding class member.
    /// </param>
    /// <param name="expectedType">
    /// The expected type of the validator attribute.
    /// </param>
    /// <param name="validator">
    /// The validator attribute that is expected ot be of a differet type.
    /// </param>
    protected virtual void OnInvalidValidator(PropertyDescriptor descriptor, Type expectedType, IPropertyValidatorAttribute validator)
    {
    }
    #endregion
  }
}
