using System;

namespace TorteMex.PPS.Core.Contracts
{
    public class SubPropertyValueChangedEventArgs : PropertyValueChangedEventArgs
    {
        public SubPropertyValueChangedEventArgs(IConfiguration3 source, string propertyName, object oldValue, object newValue)
            : base(propertyName, oldValue, newValue)
        {
            Source = source;
        }
        public IConfiguration3 Source { get; private set; }
    }
}
