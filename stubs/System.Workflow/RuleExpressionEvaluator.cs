// Stands in for the expression evaluation of System.Workflow.Activities.Rules (.NET Framework), which Mono
// ships empty: evaluates the CodeDom expressions and statements that rule conditions and actions hold against
// the rules' object by reflection.
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System.Workflow.Activities.Rules
{
    internal static class RuleExpressionEvaluator
    {
        private const BindingFlags INSTANCE = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
        private const BindingFlags STATIC = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// A static member's owner: the value of a CodeTypeReferenceExpression.
        /// </summary>
        private sealed class StaticTarget
        {
            public Type Type;
        }

        public static void Execute(CodeStatement statement, object thisObject)
        {
            CodeAssignStatement assign = statement as CodeAssignStatement;
            CodeExpressionStatement expression = statement as CodeExpressionStatement;
            if (assign != null)
            {
                Assign(assign.Left, Evaluate(assign.Right, thisObject), thisObject);
            }
            else if (expression != null)
            {
                Evaluate(expression.Expression, thisObject);
            }
            else
            {
                throw new NotSupportedException("Rule statement " + (statement == null ? "null" : statement.GetType().Name));
            }
        }

        public static object Evaluate(CodeExpression expression, object thisObject)
        {
            if (expression is CodeThisReferenceExpression)
            {
                return thisObject;
            }
            if (expression is CodePrimitiveExpression)
            {
                return ((CodePrimitiveExpression)expression).Value;
            }
            if (expression is CodeTypeReferenceExpression)
            {
                return new StaticTarget { Type = ResolveType(((CodeTypeReferenceExpression)expression).Type) };
            }
            if (expression is CodeDirectionExpression)
            {
                return Evaluate(((CodeDirectionExpression)expression).Expression, thisObject);
            }
            if (expression is CodePropertyReferenceExpression)
            {
                CodePropertyReferenceExpression property = (CodePropertyReferenceExpression)expression;
                return GetMember(Evaluate(property.TargetObject, thisObject), property.PropertyName);
            }
            if (expression is CodeFieldReferenceExpression)
            {
                CodeFieldReferenceExpression field = (CodeFieldReferenceExpression)expression;
                return GetMember(Evaluate(field.TargetObject, thisObject), field.FieldName);
            }
            if (expression is CodeMethodInvokeExpression)
            {
                CodeMethodInvokeExpression invoke = (CodeMethodInvokeExpression)expression;
                object target = Evaluate(invoke.Method.TargetObject, thisObject);
                object[] args = invoke.Parameters.Cast<CodeExpression>().Select(p => Evaluate(p, thisObject)).ToArray();
                return Invoke(target, invoke.Method.MethodName, args);
            }
            if (expression is CodeCastExpression)
            {
                CodeCastExpression cast = (CodeCastExpression)expression;
                return ConvertTo(Evaluate(cast.Expression, thisObject), ResolveType(cast.TargetType));
            }
            if (expression is CodeIndexerExpression)
            {
                CodeIndexerExpression indexer = (CodeIndexerExpression)expression;
                return Index(Evaluate(indexer.TargetObject, thisObject), indexer.Indices, thisObject);
            }
            if (expression is CodeArrayIndexerExpression)
            {
                CodeArrayIndexerExpression indexer = (CodeArrayIndexerExpression)expression;
                return Index(Evaluate(indexer.TargetObject, thisObject), indexer.Indices, thisObject);
            }
            if (expression is CodeObjectCreateExpression)
            {
                CodeObjectCreateExpression create = (CodeObjectCreateExpression)expression;
                object[] args = create.Parameters.Cast<CodeExpression>().Select(p => Evaluate(p, thisObject)).ToArray();
                return Activator.CreateInstance(ResolveType(create.CreateType), args);
            }
            if (expression is CodeBinaryOperatorExpression)
            {
                return Binary((CodeBinaryOperatorExpression)expression, thisObject);
            }
            // Expression kinds not matched above throw here. The .NET Framework rules engine also
            // evaluates CodeArrayCreateExpression (array creation such as new int[5]), and this
            // stub does not.
            throw new NotSupportedException("Rule expression " + (expression == null ? "null" : expression.GetType().Name));
        }

        private static object Binary(CodeBinaryOperatorExpression binary, object thisObject)
        {
            object left = Evaluate(binary.Left, thisObject);
            switch (binary.Operator)
            {
                case CodeBinaryOperatorType.BooleanAnd:
                    return Convert.ToBoolean(left) && Convert.ToBoolean(Evaluate(binary.Right, thisObject));
                case CodeBinaryOperatorType.BooleanOr:
                    return Convert.ToBoolean(left) || Convert.ToBoolean(Evaluate(binary.Right, thisObject));
            }
            object right = Evaluate(binary.Right, thisObject);
            switch (binary.Operator)
            {
                case CodeBinaryOperatorType.ValueEquality:
                    return ValueEquals(left, right);
                case CodeBinaryOperatorType.IdentityEquality:
                    return IsNumeric(left) && IsNumeric(right) ? ValueEquals(left, right) : ReferenceEquals(left, right) || Equals(left, right);
                case CodeBinaryOperatorType.IdentityInequality:
                    return !(IsNumeric(left) && IsNumeric(right) ? ValueEquals(left, right) : ReferenceEquals(left, right) || Equals(left, right));
                case CodeBinaryOperatorType.LessThan:
                    return Compare(left, right) < 0;
                case CodeBinaryOperatorType.LessThanOrEqual:
                    return Compare(left, right) <= 0;
                case CodeBinaryOperatorType.GreaterThan:
                    return Compare(left, right) > 0;
                case CodeBinaryOperatorType.GreaterThanOrEqual:
                    return Compare(left, right) >= 0;
                case CodeBinaryOperatorType.Add:
                    if (left is string || right is string)
                    {
                        return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
                    }
                    return Arithmetic(left, right, (a, b) => a + b);
                case CodeBinaryOperatorType.Subtract:
                    return Arithmetic(left, right, (a, b) => a - b);
                case CodeBinaryOperatorType.Multiply:
                    return Arithmetic(left, right, (a, b) => a * b);
                case CodeBinaryOperatorType.Divide:
                    return Arithmetic(left, right, (a, b) => IsIntegral(left) && IsIntegral(right) ? decimal.Truncate(a / b) : a / b);
                case CodeBinaryOperatorType.Modulus:
                    return Arithmetic(left, right, (a, b) => a % b);
                case CodeBinaryOperatorType.BitwiseAnd:
                    return left is bool ? (object)((bool)left & Convert.ToBoolean(right)) : Arithmetic(left, right, (a, b) => Convert.ToInt64(a) & Convert.ToInt64(b));
                case CodeBinaryOperatorType.BitwiseOr:
                    return left is bool ? (object)((bool)left | Convert.ToBoolean(right)) : Arithmetic(left, right, (a, b) => Convert.ToInt64(a) | Convert.ToInt64(b));
            }
            throw new NotSupportedException("Rule operator " + binary.Operator);
        }

        private static bool IsNumeric(object value)
        {
            return value != null && (value.GetType().IsEnum || Type.GetTypeCode(value.GetType()) >= TypeCode.Char && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal);
        }

        private static bool IsIntegral(object value)
        {
            TypeCode code = value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType());
            return code >= TypeCode.Char && code <= TypeCode.UInt64;
        }

        private static bool ValueEquals(object left, object right)
        {
            if (IsNumeric(left) && IsNumeric(right))
            {
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture) == Convert.ToDecimal(right, CultureInfo.InvariantCulture);
            }
            return Equals(left, right);
        }

        private static int Compare(object left, object right)
        {
            if (IsNumeric(left) && IsNumeric(right))
            {
                return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            }
            return Comparer<object>.Default.Compare(left, right);
        }

        /// <summary>
        /// Computes in decimal and gives the result the wider of the two operand types.
        /// </summary>
        private static object Arithmetic(object left, object right, Func<decimal, decimal, decimal> operation)
        {
            decimal result = operation(Convert.ToDecimal(left, CultureInfo.InvariantCulture), Convert.ToDecimal(right, CultureInfo.InvariantCulture));
            Type type = left is double || right is double || left is float || right is float ? typeof(double)
                : left is decimal || right is decimal ? typeof(decimal)
                : left is long || right is long || left is ulong || right is ulong || left is uint || right is uint ? typeof(long)
                : typeof(int);
            return Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
        }

        private static object GetMember(object target, string name)
        {
            StaticTarget staticTarget = target as StaticTarget;
            Type type = staticTarget != null ? staticTarget.Type : target.GetType();
            BindingFlags flags = staticTarget != null ? STATIC : INSTANCE;
            object instance = staticTarget != null ? null : target;
            PropertyInfo property = FindProperty(type, name, flags);
            if (property != null)
            {
                return property.GetValue(instance, null);
            }
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(instance);
            }
            throw new MissingMemberException(type.FullName, name);
        }

        private static void Assign(CodeExpression left, object value, object thisObject)
        {
            string name;
            CodeExpression targetExpression;
            if (left is CodePropertyReferenceExpression)
            {
                name = ((CodePropertyReferenceExpression)left).PropertyName;
                targetExpression = ((CodePropertyReferenceExpression)left).TargetObject;
            }
            else if (left is CodeFieldReferenceExpression)
            {
                name = ((CodeFieldReferenceExpression)left).FieldName;
                targetExpression = ((CodeFieldReferenceExpression)left).TargetObject;
            }
            else
            {
                throw new NotSupportedException("Rule assignment to " + left.GetType().Name);
            }
            object target = Evaluate(targetExpression, thisObject);
            StaticTarget staticTarget = target as StaticTarget;
            Type type = staticTarget != null ? staticTarget.Type : target.GetType();
            BindingFlags flags = staticTarget != null ? STATIC : INSTANCE;
            object instance = staticTarget != null ? null : target;
            PropertyInfo property = FindProperty(type, name, flags);
            if (property != null)
            {
                property.SetValue(instance, ConvertTo(value, property.PropertyType), null);
                return;
            }
            FieldInfo field = type.GetField(name, flags);
            if (field == null)
            {
                throw new MissingMemberException(type.FullName, name);
            }
            field.SetValue(instance, ConvertTo(value, field.FieldType));
        }

        /// <summary>
        /// The most derived property of that name (a "new" property hides its base one).
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name, BindingFlags flags)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperties(flags | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        private static object Invoke(object target, string name, object[] args)
        {
            StaticTarget staticTarget = target as StaticTarget;
            Type type = staticTarget != null ? staticTarget.Type : target.GetType();
            BindingFlags flags = staticTarget != null ? STATIC : INSTANCE;
            foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length == args.Length))
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] converted = new object[args.Length];
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                {
                    try
                    {
                        converted[i] = ConvertTo(args[i], parameters[i].ParameterType);
                    }
                    catch (Exception)
                    {
                        fits = false;
                    }
                }
                if (fits)
                {
                    return method.Invoke(staticTarget != null ? null : target, converted);
                }
            }
            // a params array takes the trailing arguments (the expanded form of a call)
            foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length > 0
                && m.GetParameters().Length - 1 <= args.Length && m.GetParameters().Last().IsDefined(typeof(ParamArrayAttribute), false)))
            {
                ParameterInfo[] parameters = method.GetParameters();
                int last = parameters.Length - 1;
                Type element = parameters[last].ParameterType.GetElementType();
                object[] converted = new object[parameters.Length];
                Array rest = Array.CreateInstance(element, args.Length - last);
                try
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        if (i < last)
                        {
                            converted[i] = ConvertTo(args[i], parameters[i].ParameterType);
                        }
                        else
                        {
                            rest.SetValue(ConvertTo(args[i], element), i - last);
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                converted[last] = rest;
                return method.Invoke(staticTarget != null ? null : target, converted);
            }
            throw new MissingMethodException(type.FullName, name);
        }

        private static object Index(object target, CodeExpressionCollection indices, object thisObject)
        {
            object[] args = indices.Cast<CodeExpression>().Select(i => Evaluate(i, thisObject)).ToArray();
            Array array = target as Array;
            if (array != null)
            {
                return array.GetValue(args.Select(a => Convert.ToInt64(a, CultureInfo.InvariantCulture)).ToArray());
            }
            return Invoke(target, "get_Item", args);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return value is string ? Enum.Parse(underlying, (string)value) : Enum.ToObject(underlying, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException(string.Format("{0} cannot be converted to {1}", value.GetType().FullName, type.FullName));
        }

        internal static Type ResolveType(CodeTypeReference reference)
        {
            return ResolveType(reference.BaseType);
        }

        internal static Type ResolveType(string name)
        {
            Type type = Type.GetType(name);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new TypeLoadException("Rule type " + name + " was not found.");
            }
            return type;
        }
    }
}
