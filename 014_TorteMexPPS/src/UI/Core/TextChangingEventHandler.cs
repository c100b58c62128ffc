/*
 * A four-member text box value kind enumeration, with String as default, and a handler taking
 * TextChangingEventArgs.
 */
using System;

namespace TorteMex.PPS.UI.Core
{
    public enum TextBoxExType
    {
        String,
        Integer,
        UnsignedInteger,
        Decimal
    }

    public delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);
}
