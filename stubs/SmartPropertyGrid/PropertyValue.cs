// Stand-in for VisualHint.SmartPropertyGrid's PropertyValue: the value of one property of the selected
// objects, read and written through its PropertyDescriptor and TypeConverter. Writing it from an in-place
// control reports the result (ValueValidationResult), keeping what the converter or the property's setter
// threw (a validator's refusal) in LastExceptionByClient.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace VisualHint.SmartPropertyGrid
{
    public class PropertyValue
    {
        public enum ValueValidationResult
        {
            Validated,
            PreviousValueRestored,
            TypeConverterFailed,
            ExceptionByClient,
            PropertyReadOnly
        }

        public enum DrawValueIn
        {
            GridCell
        }

        private readonly PropertyDescriptor[] mDescriptors;
        private readonly object[] mTargets;
        private readonly PropertyValue mParentValue;
        private PropertyLook mLook;

        /// <summary>targets: the selected objects (one descriptor each), or null for a child property whose
        /// targets are the values of parentValue.</summary>
        internal PropertyValue(PropertyGrid grid, PropertyDescriptor[] descriptors, object[] targets, PropertyValue parentValue)
        {
            Grid = grid;
            mDescriptors = descriptors;
            mTargets = targets;
            mParentValue = parentValue;
            ReadOnly = descriptors[0].IsReadOnly;
            EditboxLeftMargin = -1;
            Look = new PropertyLook();
        }

        internal Property OwnerProperty { get; set; }

        public PropertyGrid Grid { get; private set; }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return mDescriptors[0]; }
        }

        public string Name
        {
            get { return PropertyDescriptor.Name; }
        }

        public object[] TargetInstances
        {
            get
            {
                if (mParentValue == null)
                {
                    return mTargets;
                }
                object[] targets = new object[mParentValue.TargetInstances.Length];
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i] = mParentValue.GetValue(i);
                }
                return targets;
            }
        }

        public object TargetInstance
        {
            get { return TargetInstances[0]; }
        }

        public bool ReadOnly { get; set; }

        public bool IsReadOnly(PropertyEnumerator propEnum)
        {
            return ReadOnly || PropertyDescriptor.IsReadOnly;
        }

        public object GetValue()
        {
            return GetValue(0);
        }

        public object GetValue(int index)
        {
            return Descriptor(index).GetValue(TargetInstances[index]);
        }

        public bool HasMultipleValues
        {
            get
            {
                object[] targets = TargetInstances;
                for (int i = 1; i < targets.Length; i++)
                {
                    if (!Equals(GetValue(0), GetValue(i)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Font Font
        {
            get { return Grid.Font; }
        }

        public PropertyLook Look
        {
            get { return mLook; }
            set
            {
                mLook = value;
                if (value != null)
                {
                    value.Value = this;
                }
            }
        }

        public PropertyFeel Feel { get; internal set; }

        public string DisplayString
        {
            get { return Look.DisplayString; }
        }

        public int EditboxLeftMargin { get; set; }

        public object PreviousValue { get; set; }

        public Exception LastExceptionByClient { get; private set; }

        public static bool IsErrorCode(ValueValidationResult result)
        {
            return result == ValueValidationResult.TypeConverterFailed || result == ValueValidationResult.ExceptionByClient
                || result == ValueValidationResult.PropertyReadOnly;
        }

        /// <summary>Converts the text of an in-place control with the property's TypeConverter; throws when it
        /// can't, or gives no value (null) for a value type.</summary>
        public object ConvertDisplayedStringToValue(string text)
        {
            object value = Converter.ConvertFromString(new Context(this), CultureInfo.CurrentCulture, text);
            if (value == null && PropertyDescriptor.PropertyType.IsValueType)
            {
                throw new Exception("No value of " + PropertyDescriptor.PropertyType.Name + " is named " + text);
            }
            return value;
        }

        /// <summary>Writes the value into every target. A setter that throws (a validator that refuses the
        /// value) gives ExceptionByClient and leaves its exception in LastExceptionByClient.</summary>
        public ValueValidationResult SetValueFromInPlaceCtrl(ref object value, out PropertyEnumerator invalidPropEnum, object sourceControl)
        {
            invalidPropEnum = new PropertyEnumerator(Grid, OwnerProperty, false);
            LastExceptionByClient = null;
            if (IsReadOnly(invalidPropEnum))
            {
                return ValueValidationResult.PropertyReadOnly;
            }

            try
            {
                SetValue(value);
            }
            catch (Exception ex)
            {
                LastExceptionByClient = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                return ValueValidationResult.ExceptionByClient;
            }
            return ValueValidationResult.Validated;
        }

        private void SetValue(object value)
        {
            object[] targets = TargetInstances;
            for (int i = 0; i < targets.Length; i++)
            {
                Descriptor(i).SetValue(targets[i], value);
                // A boxed struct was changed, not the parent's own copy: put it back.
                if (mParentValue != null && targets[i] != null && targets[i].GetType().IsValueType)
                {
                    mParentValue.Descriptor(i).SetValue(mParentValue.TargetInstances[i], targets[i]);
                }
            }
        }

        /// <summary>The value's text as the property's TypeConverter gives it; empty when the targets differ.</summary>
        internal string ConvertValueToString()
        {
            if (HasMultipleValues)
            {
                return string.Empty;
            }
            object value = GetValue();
            return Converter.ConvertToString(new Context(this), CultureInfo.CurrentCulture, value) ?? string.Empty;
        }

        /// <summary>The property's TypeConverter; where the declared type gives only a general one (an interface
        /// or object property), the converter of the value itself.</summary>
        internal TypeConverter Converter
        {
            get
            {
                TypeConverter converter = PropertyDescriptor.Converter;
                Type type = converter == null ? null : converter.GetType();
                if (type == null || type == typeof(TypeConverter) || type == typeof(ReferenceConverter))
                {
                    object value = GetValue();
                    if (value != null)
                    {
                        converter = TypeDescriptor.GetConverter(value);
                    }
                }
                return converter;
            }
        }

        public Rectangle GetStringValueRect(Graphics graphics, Rectangle valueRect, Point point)
        {
            return Look.GetDisplayStringRect(graphics, valueRect, point);
        }

        /// <summary>Values have no icons here: the icon area is empty.</summary>
        public Rectangle DrawIcon(Graphics graphics, Rectangle valueRect, DrawValueIn drawValueIn)
        {
            return Rectangle.Empty;
        }

        internal PropertyDescriptor Descriptor(int index)
        {
            return mDescriptors[Math.Min(index, mDescriptors.Length - 1)];
        }

        /// <summary>What the property's TypeConverter and UITypeEditor are told: the instance (all instances, as an
        /// array, when several objects are selected) and the descriptor; as the editor's service provider it shows
        /// the editor's modal dialog over the grid (the button feel opens modal editors only).</summary>
        internal class Context : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly PropertyValue mValue;

            public Context(PropertyValue value)
            {
                mValue = value;
            }

            public IContainer Container
            {
                get { return null; }
            }

            public object Instance
            {
                get
                {
                    object[] targets = mValue.TargetInstances;
                    return targets.Length == 1 ? targets[0] : targets;
                }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return mValue.PropertyDescriptor; }
            }

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                return dialog.ShowDialog(mValue.Grid);
            }

            public void DropDownControl(Control control)
            {
                throw new NotSupportedException();
            }

            public void CloseDropDown()
            {
            }
        }
    }
}
