using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

using TorteMex.PPS.Core.Contracts;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Windows.Forms.Design;

namespace TorteMex.PPS.Utility
{
	public static class XmlHelper
	{
		public static XmlDocument CreateDocument()
		{
			return new XmlDocument();
		}

		public static XmlDocument LoadDocument(String path)
		{
			using (var fs = File.OpenRead(path))
			{
				return LoadDocument(fs);
			}
		}

		public static XmlDocument LoadDocument(Stream stream)
		{
			var doc = CreateDocument();
			// Turning off the resolver stops external DTDs and entities from being fetched during
			// the load.
			doc.XmlResolver = null;
			doc.Load(stream);
			return doc;
		}

		public static void SaveDocument(XmlDocument doc, String path)
		{
			using (var fs = File.Create(path))
			{
				SaveDocument(doc, fs);
			}
		}

		public static void SaveDocument(XmlDocument doc, Stream stream)
		{
			// Disposing the writer flushes it, and it may also close the stream passed in.
			using (var writer = XmlWriter.Create(stream, new XmlWriterSettings()
			{
				Indent = true
			}))
			{
				doc.Save(writer);
			}
		}

		/// <summary>
		/// Creates a generic XML element in the specified document.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XmlElement CreateElement(XmlDocument doc, String name)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
            
			return doc.CreateElement(name);
		}

		/// <summary>
		/// Creates a generic XML element within the specified parent and returns that element for further manipulation.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>The element is empty and has no value.</remarks>
		public static XmlElement AddElement(XmlElement parent, String name)
		{
			return AddElement(parent, name, null);
		}

		public static XmlElement AddElement(XmlElement parent, String name, object value, IConfiguration owner = null, String propertyName = null)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (parent.OwnerDocument == null)
			{
				throw new ArgumentException("parent is not part of an XmlDocument");
			}

			bool include = true;

			// Do not include properties based on DisplayVisible attribute
			if (owner != null)
			{
				// When propertyName is null, the element name is used to look up the visibility.
				var displayVisible = owner.GetDisplayVisible(propertyName ?? name);
				if (displayVisible != null && !displayVisible.DisplayVisible)
				{
					// A hidden property adds nothing, and the method returns null. Callers must
					// allow for a null element.
					include = false;
				}
			}

			XmlElement element = null;

			if (include)
			{
				element = parent.OwnerDocument.CreateElement(name);

				if (value != null)
				{
					if (value is Enum)
					{
						// Enums are written through EnumUtil, and all other values through culture
						// aware formatting.
						element.InnerText = EnumUtil.EnumValueToString(value);
					}
					else
					{
						element.InnerText = CultureHelper.ToString(value);
					}
				}

				parent.AppendChild(element);
			}

			return element;
		}

		/// <summary>
		/// Creates a generic XML attribute with the specified parent and returns that attribute for further manipulation.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <remarks>The attribute is empty and has no value.</remarks>
		public static XmlAttribute AddAttribute(XmlElement parent, String name)
		{
			return AddAttribute(parent, name, null);
		}



		public static XmlAttribute AddAttribute(XmlElement parent, String name, object value)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (parent.OwnerDocument == null)
			{
				throw new ArgumentException("parent is not part of an XmlDocument");
			}

			var attribute = parent.OwnerDocument.CreateAttribute(name);

			if (value != null)
			{
				// Unlike AddElement, enums are not handled apart here.
				attribute.Value = CultureHelper.ToString(value);
			}

			parent.Attributes.Append(attribute);

			return attribute;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static Int16 ReadInt16(XmlElement parent, String name, Int16 defaultValue = -1)
		{
			Int16 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				// If parsing fails, the default is used. The optional default is -1 for signed
				// types and 0 for unsigned ones, so "abc" reads as -1 for Int32.
				if (!Int16.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static UInt16 ReadUInt16(XmlElement parent, String name, UInt16 defaultValue = 0)
		{
			UInt16 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!UInt16.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static Int32 ReadInt32(XmlElement parent, String name, Int32 defaultValue = -1)
		{
			Int32 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!Int32.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static UInt32 ReadUInt32(XmlElement parent, String name, UInt32 defaultValue = 0)
		{
			UInt32 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!UInt32.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static Int64 ReadInt64(XmlElement parent, String name, Int64 defaultValue = -1)
		{
			Int64 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!Int64.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static UInt64 ReadUInt64(XmlElement parent, String name, UInt64 defaultValue = 0)
		{
			UInt64 result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!UInt64.TryParse(value, NumberStyles.Integer, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static double ReadDouble(XmlElement parent, String name, Double defaultValue = 0.0)
		{
			double result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!double.TryParse(value, NumberStyles.Float, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static decimal ReadDecimal(XmlElement parent, String name, Decimal defaultValue = 0.0M)
		{
			decimal result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				if (!decimal.TryParse(value, NumberStyles.Float, CultureHelper.Cultures.EnglishUS, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static Boolean ReadBoolean(XmlElement parent, String name, Boolean defaultValue = false)
		{
			Boolean result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				// Boolean.TryParse accepts only "True" or "False" in any case, with white space
				// around it, so "1" reads as the default.
				if (!Boolean.TryParse(value, out result))
				{
					result = defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static System.Net.IPAddress ReadIPAddress(XmlElement parent, String name, System.Net.IPAddress defaultValue = null)
		{
			System.Net.IPAddress result = defaultValue;
			String value = ReadString(parent, name);

			if (value != null)
			{
				// Unlike the numeric readers, a bad address throws FormatException instead of
				// falling back to the default.
				result = System.Net.IPAddress.Parse(value);
			}

			return result;
		}

		/// <summary>
		/// Reads the value of an element, when the element is present, and converts its value to the specified data type.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <remarks>If the element is not present, the <paramref name="defaultValue"/> is returned.</remarks>
		public static String ReadString(XmlElement parent, String name, String defaultValue = null)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			String value = defaultValue;
			// The name is an XPath expression, so "@attr" reads an attribute and "a/b" reads a
			// nested element. Only the first match is used.
			XmlNode node = parent.SelectSingleNode(name);

			if (node != null)
			{
				if (node is XmlAttribute)
				{
					value = node.Value;
				}
				else
				{
					// For an element, the concatenated text of all its descendants is returned. A
					// present but empty element gives "", not the default.
					value = node.InnerText;
				}
			}

			return value;
		}
	}
}
