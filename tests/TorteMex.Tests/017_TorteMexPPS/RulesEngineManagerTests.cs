/*
 * Tests RulesEngineManager by building the XAML of a three-rule thermostat rule set in strings,
 * writing it to a temporary file or stream, and checking how executing it changes a Thermostat's
 * properties. The string helpers nest into one another: Property and Primitive feed Compare and
 * Assign, which feed Rule, which RulesFile joins into one RuleSet. The tests then cover normal and
 * initialization rules, a file that is no rule set, and binary streams that do or do not hold a
 * rule set.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using TorteMex.PPS.Core;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    public class RulesEngineManagerTests
    {
        /// <summary>
        /// Target object of the rules; each rule's conditions and actions reach these three
        /// properties through this-references.
        /// </summary>
        public class Thermostat
        {
            public int Temperature { get; set; }
            public string Mode { get; set; }
            public bool Alarm { get; set; }
        }

        /// <summary>
        /// Serializable only so a BinaryFormatter can write it; the OnDeserialized hook records
        /// whether a stream of this type was ever turned back into an object.
        /// </summary>
        [Serializable]
        public class Probe
        {
            /// <summary>
            /// Static, so it stays false only if no Probe is deserialized anywhere in the test
            /// process.
            /// </summary>
            public static bool Made;

            [OnDeserialized]
            private void Deserialized(StreamingContext context)
            {
                Made = true;
            }
        }

        /// <summary>
        /// Both constants map the ns0 and ns1 XML prefixes of RulesFile to CLR namespaces, so
        /// CodeDom element names and primitive type names such as Int32 resolve.
        /// </summary>
        private const string CODEDOM = "clr-namespace:System.CodeDom;Assembly=System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
        private const string SYSTEM = "clr-namespace:System;Assembly=mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        private static string Property(string name)
        {
            // Builds this.name, the form each rule uses to read or write a Thermostat property.
            return "<ns0:CodePropertyReferenceExpression PropertyName=\"" + name + "\"><ns0:CodePropertyReferenceExpression.TargetObject>"
                + "<ns0:CodeThisReferenceExpression /></ns0:CodePropertyReferenceExpression.TargetObject></ns0:CodePropertyReferenceExpression>";
        }

        private static string Primitive(string type, string value)
        {
            return "<ns0:CodePrimitiveExpression><ns0:CodePrimitiveExpression.Value><ns1:" + type + ">" + value + "</ns1:" + type
                + "></ns0:CodePrimitiveExpression.Value></ns0:CodePrimitiveExpression>";
        }

        /// <summary>
        /// For example, Compare("Temperature", "LessThan", 18) yields the CodeDom form of
        /// this.Temperature &lt; 18.
        /// </summary>
        private static string Compare(string property, string op, int value)
        {
            return "<ns0:CodeBinaryOperatorExpression Operator=\"" + op + "\"><ns0:CodeBinaryOperatorExpression.Left>" + Property(property)
                + "</ns0:CodeBinaryOperatorExpression.Left><ns0:CodeBinaryOperatorExpression.Right>" + Primitive("Int32", value.ToString())
                + "</ns0:CodeBinaryOperatorExpression.Right></ns0:CodeBinaryOperatorExpression>";
        }

        private static string Assign(string property, string type, string value)
        {
            // LinePragma is written as a XAML null.
            return "<RuleStatementAction><RuleStatementAction.CodeDomStatement><ns0:CodeAssignStatement LinePragma=\"{p1:Null}\">"
                + "<ns0:CodeAssignStatement.Left>" + Property(property) + "</ns0:CodeAssignStatement.Left><ns0:CodeAssignStatement.Right>"
                + Primitive(type, value) + "</ns0:CodeAssignStatement.Right></ns0:CodeAssignStatement></RuleStatementAction.CodeDomStatement></RuleStatementAction>";
        }

        private static string Rule(string name, int priority, string condition, string then, string otherwise)
        {
            // ReevaluationBehavior, Priority, Description and Active are fixed here, so every
            // generated rule is active.
            return "<Rule Name=\"" + name + "\" ReevaluationBehavior=\"Always\" Priority=\"" + priority + "\" Description=\"{p1:Null}\" Active=\"True\">"
                + "<Rule.Condition><RuleExpressionCondition Name=\"{p1:Null}\"><RuleExpressionCondition.Expression>" + condition
                + "</RuleExpressionCondition.Expression></RuleExpressionCondition></Rule.Condition>"
                + "<Rule.ThenActions>" + then + "</Rule.ThenActions><Rule.ElseActions>" + otherwise + "</Rule.ElseActions></Rule>";
        }

        // The markup of a .rules file as the workflow rule editor writes it.
        private static string RulesFile()
        {
            string always = "<ns0:CodePrimitiveExpression><ns0:CodePrimitiveExpression.Value><ns1:Boolean>true</ns1:Boolean></ns0:CodePrimitiveExpression.Value></ns0:CodePrimitiveExpression>";
            // True when Temperature is below 5 or above 40; 10 gives false, 45 gives true.
            string outOfRange = "<ns0:CodeBinaryOperatorExpression Operator=\"BooleanOr\"><ns0:CodeBinaryOperatorExpression.Left>" + Compare("Temperature", "LessThan", 5)
                + "</ns0:CodeBinaryOperatorExpression.Left><ns0:CodeBinaryOperatorExpression.Right>" + Compare("Temperature", "GreaterThan", 40)
                + "</ns0:CodeBinaryOperatorExpression.Right></ns0:CodeBinaryOperatorExpression>";
            // ChainingBehavior None means a rule is not re-run when another rule changes a
            // property it reads.
            return "<RuleSet Description=\"{p1:Null}\" Name=\"Thermostat\" ChainingBehavior=\"None\" xmlns:p1=\"http://schemas.microsoft.com/winfx/2006/xaml\" "
                + "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/workflow\" xmlns:ns0=\"" + CODEDOM + "\" xmlns:ns1=\"" + SYSTEM + "\"><RuleSet.Rules>"
                + Rule("InitializeMode", 0, always, Assign("Mode", "String", "Off"), "")
                + Rule("Alarm", 0, outOfRange, Assign("Alarm", "Boolean", "true"), Assign("Alarm", "Boolean", "false"))
                + Rule("Heating", 1, Compare("Temperature", "LessThan", 18), Assign("Mode", "String", "Heat"), Assign("Mode", "String", "Idle"))
                + "</RuleSet.Rules></RuleSet>";
        }

        [Fact]
        public void RulesFileSetsTheTargetsPropertiesByItsConditions()
        {
            // A fresh GUID in the name keeps parallel or repeated runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "Thermostat" + Guid.NewGuid().ToString("N") + ".rules");
            File.WriteAllText(path, RulesFile());
            try
            {
                Thermostat thermostat = new Thermostat { Temperature = 10 };
                RulesEngineManager rules = new RulesEngineManager(thermostat, path);

                // At 10 degrees, Alarm's condition is false so its else action clears Alarm, and
                // 10 < 18 so Heating sets Mode to Heat; InitializeMode does not run here.
                rules.ExecuteRules();
                Assert.Equal("Heat", thermostat.Mode);
                Assert.False(thermostat.Alarm);

                // At 45, Alarm's condition is true and 45 < 18 is false, so Heating's else action
                // sets Mode to Idle.
                thermostat.Temperature = 45;
                rules.ExecuteRules();
                Assert.Equal("Idle", thermostat.Mode);
                Assert.True(thermostat.Alarm);

                // A rule whose name holds "initializ" runs only with the initialization rules.
                rules.ExecuteInitializationRules();
                Assert.Equal("Off", thermostat.Mode);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileThatIsNoRuleSetGivesNoRules()
        {
            string path = Path.Combine(Path.GetTempPath(), "Broken" + Guid.NewGuid().ToString("N") + ".rules");
            // Well-formed XML, but its namespace is not the workflow one, so it cannot be read as
            // a RuleSet.
            File.WriteAllText(path, "<RuleSet xmlns=\"urn:unknown\" />");
            string rules = Path.Combine(Path.GetTempPath(), "Thermostat" + Guid.NewGuid().ToString("N") + ".rules");
            File.WriteAllText(rules, RulesFile());
            try
            {
                Assert.Null(RulesEngineManager.LoadRulesFromFile(path));

                // rules added later to a manager made with that file still run on its target
                Thermostat thermostat = new Thermostat { Temperature = 10 };
                // The constructor must accept the unreadable file without throwing, leaving the
                // manager with no usable rules from it.
                RulesEngineManager manager = new RulesEngineManager(thermostat, path);
                // After this the Thermostat rules apply, so 10 degrees gives Heat as in the first
                // test.
                manager.AddRules(rules);
                manager.ExecuteRules();
                Assert.Equal("Heat", thermostat.Mode);
            }
            finally
            {
                File.Delete(path);
                File.Delete(rules);
            }
        }

        [Fact]
        public void BinaryRuleSetIsReadButAStreamOfAnotherTypeIsNotDeserialized()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream rules = new MemoryStream();
            // Reads the XAML text into a rule set and writes it to a binary stream.
            formatter.Serialize(rules, RulesEngineManager.LoadRulesFromStream(new MemoryStream(Encoding.UTF8.GetBytes(RulesFile()))));
            // Rewinds the stream so LoadRulesFromStream reads from its start.
            rules.Position = 0;
            // The three rules are InitializeMode, Alarm and Heating.
            Assert.Equal(3, RulesEngineManager.LoadRulesFromStream(rules).Rules.Count);

            MemoryStream other = new MemoryStream();
            formatter.Serialize(other, new Probe());
            other.Position = 0;
            // A stream that holds another type gives null instead of an object.
            Assert.Null(RulesEngineManager.LoadRulesFromStream(other));
            // Made stays false, so the Probe's deserialization hook never ran while the stream was
            // read.
            Assert.False(Probe.Made);
        }
    }
}
