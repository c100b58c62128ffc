/*
 * Callback shape for a StringEnum value change, receiving the source and its old and new values.
 */
namespace TorteMex.PPS.Core
{
    public delegate void StringEnumValueChanged(StringEnum source, string oldValue, string newValue);
}
