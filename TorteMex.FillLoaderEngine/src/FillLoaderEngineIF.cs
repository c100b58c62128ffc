using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace TorteMex.FillLoaderEngine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ResponseType
    {
        Success,
        Warning,
        Error,
        Abort,
        Timeout,
        SendFailed,
        CommsLost,
        Disabled,
        // The other spellings of the programming plug-in's engines. A Next response leads on to the next request,
        // and the scripts chain their requests through their success responses.
        SUCCESS = Success,
        Expected = Success,
        Next = Success,
        ERROR = Error,
        Expectederror = Error
    };

    public enum USBDescriptorType
    {
        /// <summary>
        /// Values equal the standard USB descriptor type codes, so they can be cast straight from a
        /// descriptor's type byte.
        /// </summary>
        USB_DESC_DEVICE = 0x01,
        USB_DESC_CONFIGURATION = 0x02,
        USB_DESC_STRING = 0x03,
        USB_DESC_INTERFACE = 0x04,
        USB_DESC_ENDPOINT = 0x05,
        USB_DESC_DEVICE_QUALIFIER = 0x06,
        USB_DESC_OTHER_SPEED = 0x07,
        USB_DESC_INTERFACE_POWER = 0x08
    }
}
