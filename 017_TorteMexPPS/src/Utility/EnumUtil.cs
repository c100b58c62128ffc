using System;
using System.Reflection;
using System.Xml.Serialization;

namespace TorteMex.PPS.Utility
{
    public static class EnumUtil
    {
        /// <summary>
        /// The XML text of an enum value: the name its XmlEnum attribute gives, else its own name.
        /// </summary>
        public static string EnumValueToString(object enumValue)
        {
            string name = enumValue.ToString();
            FieldInfo field = enumValue.GetType().GetField(name);
            XmlEnumAttribute xmlEnum = field != null ? (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute)) : null;
            return xmlEnum != null && xmlEnum.Name != null ? xmlEnum.Name : name;
        }
    }
}
