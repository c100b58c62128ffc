/*
 * Callback signature receiving a StringEnum plus its old and new string values.
 */
namespace TorteMex.PPS.Core
{
    public delegate void StringEnumValueChanged(StringEnum source, string oldValue, string newValue);    
}
