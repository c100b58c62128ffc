/*
 * Converts objects implementing IStringEnum to and from their display text for a property grid,
 * and supplies the display texts that may be chosen. ConvertTo turns the stored key into display
 * text, and ConvertFrom turns display text back into a key. ConvertFrom and GetStandardValues both
 * start by collecting the IStringEnum values being edited through GetStringEnums. That method
 * handles an enum instance, a dynamic property bag, an array of selected objects, or a plain
 * property descriptor. When several objects are selected, only the display values common to all of
 * them are offered, and the list is exclusive, so nothing outside it can be entered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core
{
    public class StringEnumConverter : TypeConverter, IStringEnumConverter
    {
        /// <summary>
        /// Each read builds a new TypeConverterAttribute that names this converter, so the
        /// attribute can be attached to properties at run time.
        /// </summary>
        public static TypeConverterAttribute TypeConverterAttribute
        {
            get { return new TypeConverterAttribute(typeof(StringEnumConverter)); }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(String);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(String);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            // An enum value is shown by passing its stored key through KeyToDisplay; any other
            // value falls back to ToString.
            if (value is IStringEnum)
            {
                StringEnum temp = (StringEnum)value;
                return temp.KeyToDisplay(temp.Value);
            }

            return value.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The first collected enum serves as the template for the new value.
            List<IStringEnum> stringEnumList = this.GetStringEnums(context);
            IStringEnum stringEnumItem = null;

                // Since the StringEnums are all no the same "nodes" we just need to grab the first
                if (stringEnumList.Count > 0)
                {
                    // The first enum is cloned and not changed in place, so the caller gets a
                    // separate instance; its resource manager is assigned from the source, and its
                    // key is found by passing the entered display text through DisplayToKey.
                    stringEnumItem = (IStringEnum)((System.ICloneable)(stringEnumList[0])).Clone();
                    stringEnumItem.ResourceMgr = stringEnumList[0].ResourceMgr;
                    stringEnumItem.Value = stringEnumList[0].DisplayToKey(value.ToString());
                }
                                
            // Null is returned when GetStringEnums finds no enum in the context.
            return stringEnumItem;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StandardValuesCollection values = null;

            List<IStringEnum> stringEnumList = this.GetStringEnums(context);

            // With a single enum, every display value it offers becomes a standard value.
            if (stringEnumList.Count == 1)
            {
                values = new StandardValuesCollection(stringEnumList[0].OptionSet.DisplayValues);
            }
            else if (stringEnumList.Count > 1)
            {
                List<String> arrayA = new List<String>();
                arrayA = stringEnumList[0].OptionSet.DisplayValues;

                // The common values are narrowed pair by pair: {"Low","Mid","High"} and then
                // {"High","Low"} give {"High","Low"}, and any later enum narrows that list again.
                for (int i = 1; i < stringEnumList.Count; i++)
                {
                    List<String> arrayB = stringEnumList[i].OptionSet.DisplayValues;

                    // Figure out the valid interections
                    arrayA = StringEnumConverter.Intersection(arrayA, arrayB);
                }

                values = new StandardValuesCollection(arrayA);

            }

            // When no enum is found, an empty collection is returned instead of null.
            return values ?? new StandardValuesCollection(new object[0]);
        }

        /// <summary>
        /// Checks the context in a fixed order: the instance as an enum, then a property bag, then
        /// an array of selected objects, then the property descriptor. A value that is not an
        /// IStringEnum is dropped, so the list can be empty.
        /// </summary>
        private List<IStringEnum> GetStringEnums(ITypeDescriptorContext context)
        {
            List<IStringEnum> stringEnumList = new List<IStringEnum>();

            if (context.Instance is IStringEnum)
            {
                stringEnumList.Add((IStringEnum)context.Instance);
            }
            else if (context.Instance is IDynamicPropertyBag)
            {
                IDynamicPropertyBag dynamicPropertyBag = (IDynamicPropertyBag)context.Instance;

                IStringEnum stringEnum = dynamicPropertyBag.GetProperty(context.PropertyDescriptor.Name) as IStringEnum;
                if (stringEnum != null)
                {
                    stringEnumList.Add(stringEnum);
                }
            }
            else if (context.Instance is object[])
            {
                // SmartPropertyGrid gives us multiple instances of the context in an array.
                object[] objects = context.Instance as object[];
                // For each selected object, the property is read by the descriptor's name from the
                // bag, from the network preset's GlobalConfig, or by reflection on the object
                // itself.
                for (int i = 0; i < objects.Length; i++)
                {
                    IStringEnum stringEnum = null;

                    if (objects[i] is IDynamicPropertyBag)
                    {
                        IDynamicPropertyBag dynamicPropertyBag = objects[i] as IDynamicPropertyBag;
                        stringEnum = dynamicPropertyBag.GetProperty(context.PropertyDescriptor.Name) as IStringEnum;
                    }
                    else if (objects[i] is INetwork)
                    {
                        // Special Case for Global Config Under Network
                        INetwork network = (INetwork)objects[i];
                        IWaveform preset = network.Preset;
                        object globalConfig = preset.GlobalConfig;

                        if (globalConfig != null)
                        {
                            stringEnum = globalConfig.GetType().GetProperty(context.PropertyDescriptor.Name).GetValue(globalConfig, null) as IStringEnum;
                        }
                    }
                    else
                    {
                        stringEnum = objects[i].GetType().GetProperty(context.PropertyDescriptor.Name).GetValue(objects[i], null) as IStringEnum;
                    }

                    if (stringEnum != null)
                    {
                        stringEnumList.Add(stringEnum);
                    }
                }
            }
            else if ((context.PropertyDescriptor != null) && (context.Instance != null))
            {
                // use the PropertyDescriptor instead
                IStringEnum stringEnum = context.PropertyDescriptor.GetValue(context.Instance) as IStringEnum;
                if (stringEnum != null)
                {
                    stringEnumList.Add(stringEnum);
                }
            }

            return stringEnumList;
        }

        /// <summary>
        /// Returns the items of arrayB that also appear in arrayA, in arrayB's order, with each
        /// item kept only once. Both lookups use linear IndexOf scans.
        /// </summary>
        private static List<string> Intersection(IList<string> arrayA, IList<string> arrayB)
        {
            List<string> arrayC = new List<String>(); // The new array to return.
            for (int i = 0; i < arrayB.Count; i++)
            {
                if (arrayA.IndexOf(arrayB[i]) >= 0  // Make sure they have at least one in common.
                   && (arrayC.IndexOf(arrayB[i]) < 0))  // Make sure not already added to the new resulting array.
                {
                    arrayC.Add(arrayB[i]);
                }
            }

            return arrayC;

        }

        /// <summary>
        /// An exclusive list makes the editor accept only the standard values.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
