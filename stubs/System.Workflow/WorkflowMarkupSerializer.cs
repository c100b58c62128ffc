// Stands in for System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer (.NET Framework), which
// Mono ships empty: reads the XAML markup of a .rules file (a RuleSet with its CodeDom conditions and
// actions) into objects. Only reading is done.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Workflow.Activities.Rules;
using System.Xml;
using System.Xml.Linq;

namespace System.Workflow.ComponentModel.Serialization
{
    public class WorkflowMarkupSerializer
    {
        private const string WORKFLOW_NAMESPACE = "http://schemas.microsoft.com/winfx/2006/xaml/workflow";
        private const string XAML_NAMESPACE = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string CLR_NAMESPACE = "clr-namespace:";

        /// <summary>
        /// Reads the object the markup's root element describes.
        /// </summary>
        public object Deserialize(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return ReadObject(XDocument.Load(reader).Root);
        }

        private static object ReadObject(XElement element)
        {
            Type type = ResolveType(element.Name);
            bool hasChildElements = element.Elements().Any();
            if (!hasChildElements && !element.Attributes().Any(a => !a.IsNamespaceDeclaration) && (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type.IsEnum))
            {
                return ConvertText(element.Value, type);
            }
            object instance = Activator.CreateInstance(type);
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != XAML_NAMESPACE))
            {
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                if (property == null)
                {
                    throw new XmlException(string.Format("{0} has no property {1}.", type.FullName, attribute.Name.LocalName));
                }
                if (property.CanWrite)
                {
                    // Only {x:Null} is treated as a markup extension here; any other, such as
                    // {x:Type ...}, reaches ConvertText as plain text, whereas the real serializer
                    // evaluates markup extensions.
                    property.SetValue(instance, IsNullExtension(attribute.Value) ? null : ConvertText(attribute.Value, property.PropertyType), null);
                }
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    // Content of a collection object.
                    ((IList)instance).Add(ReadObject(child));
                    continue;
                }
                string propertyName = child.Name.LocalName.Substring(dot + 1);
                PropertyInfo property = type.GetProperty(propertyName);
                if (property == null)
                {
                    throw new XmlException(string.Format("{0} has no property {1}.", type.FullName, propertyName));
                }
                object current = property.GetValue(instance, null);
                if (current is IList && !property.CanWrite || current is IList && child.Elements().Count() != 1)
                {
                    foreach (XElement item in child.Elements())
                    {
                        ((IList)current).Add(ReadObject(item));
                    }
                }
                else if (current != null && !property.CanWrite && IsGenericCollection(current))
                {
                    MethodInfo add = current.GetType().GetMethod("Add");
                    foreach (XElement item in child.Elements())
                    {
                        add.Invoke(current, new object[] { ReadObject(item) });
                    }
                }
                else
                {
                    XElement valueElement = child.Elements().FirstOrDefault();
                    object value = valueElement != null ? ReadObject(valueElement) : ConvertText(child.Value, property.PropertyType);
                    property.SetValue(instance, value, null);
                }
            }
            return instance;
        }

        private static bool IsGenericCollection(object value)
        {
            return value.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.ICollection<>));
        }

        /// <summary>
        /// "{x:Null}" (any prefix) stands for null.
        /// </summary>
        private static bool IsNullExtension(string value)
        {
            return value.StartsWith("{", StringComparison.Ordinal) && value.EndsWith(":Null}", StringComparison.Ordinal);
        }

        private static object ConvertText(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, text);
        }

        /// <summary>
        /// The workflow namespace names the rule types; "clr-namespace:N;Assembly=A" names type N.Local.
        /// </summary>
        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            string typeName;
            if (ns == WORKFLOW_NAMESPACE)
            {
                typeName = typeof(RuleSet).Namespace + "." + name.LocalName;
            }
            else if (ns.StartsWith(CLR_NAMESPACE, StringComparison.Ordinal))
            {
                // The ";Assembly=" part is dropped, so the named assembly is never used: only the
                // rule and CodeDom assemblies, Type.GetType and assemblies already loaded are
                // searched below, unlike the real serializer, which resolves the type in the
                // assembly the namespace names.
                typeName = ns.Substring(CLR_NAMESPACE.Length).Split(';')[0] + "." + name.LocalName;
            }
            else
            {
                throw new XmlException("Unknown markup namespace " + ns);
            }
            Type type = typeof(RuleSet).Assembly.GetType(typeName) ?? typeof(System.CodeDom.CodeObject).Assembly.GetType(typeName) ?? Type.GetType(typeName);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new XmlException("Unknown markup type " + typeName);
            }
            return type;
        }
    }
}
