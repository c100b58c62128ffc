// Stand-in for VisualHint.SmartPropertyGrid's event data classes and ScrollValueOnDoubleClickSource:
// what the grid hands to its SelectedObject*, Property*, InPlaceCtrlCreated and ValueValidation handlers.
using System;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>Where a request to step a value came from.</summary>
    public enum ScrollValueOnDoubleClickSource
    {
        MouseDoubleClick,
        MouseWheel,
        Grid,
        DropDownContainer,
        Bullet
    }

    public class SelectedObjectChangedEventArgs : EventArgs
    {
    }

    public class PropertyCreatedEventArgs : EventArgs
    {
        public PropertyCreatedEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    public class PropertySelectedEventArgs : EventArgs
    {
        public PropertySelectedEventArgs(PropertyEnumerator propEnum, PropertyEnumerator previousPropEnum)
        {
            PropertyEnum = propEnum;
            PreviousSelectedPropertyEnum = previousPropEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public PropertyEnumerator PreviousSelectedPropertyEnum { get; private set; }
    }

    public class InPlaceCtrlCreatedEventArgs : EventArgs
    {
        public InPlaceCtrlCreatedEventArgs(PropertyEnumerator propEnum, Control inPlaceCtrl)
        {
            PropertyEnum = propEnum;
            InPlaceCtrl = inPlaceCtrl;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public Control InPlaceCtrl { get; private set; }
    }

    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    public class CommitChangesEventArgs : EventArgs
    {
        public CommitChangesEventArgs(PropertyEnumerator propEnum, object value, bool beginning)
        {
            PropertyEnum = propEnum;
            Value = value;
            Beginning = beginning;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public object Value { get; private set; }

        public bool Beginning { get; private set; }
    }

    /// <summary>Result of checking a value typed in an in-place control; Exception is what the converter or
    /// the property's setter threw, Message its detail text (the inner exception's message when there is one).</summary>
    public class ValueValidationEventArgs : EventArgs
    {
        public ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator invalidPropEnum, object value, PropertyValue.ValueValidationResult result)
            : this(propEnum, invalidPropEnum, value, result, null)
        {
        }

        public ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator invalidPropEnum, object value, PropertyValue.ValueValidationResult result, Exception exception)
        {
            PropertyEnum = propEnum;
            InvalidPropEnum = invalidPropEnum;
            Value = value;
            ValueValidationResult = result;
            Exception = exception;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public PropertyEnumerator InvalidPropEnum { get; private set; }

        public object Value { get; private set; }

        public PropertyValue.ValueValidationResult ValueValidationResult { get; private set; }

        public Exception Exception { get; private set; }

        public string Message
        {
            get
            {
                if (Exception == null)
                {
                    return string.Empty;
                }
                return Exception.InnerException != null ? Exception.InnerException.Message : Exception.Message;
            }
        }
    }
}
