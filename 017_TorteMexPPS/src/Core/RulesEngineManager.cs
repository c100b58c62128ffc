/*
 * Builds and runs Windows Workflow rule sets against a target object, sorting each loaded rule
 * into either a one-pass initialization set or a main set. Rules come from a `.rules` file beside
 * the target assembly, from an embedded resource of that assembly or from a file path given by the
 * caller. All three routes end in AddRules, which renames clashing rules before adding them. A
 * RuleValidation and RuleExecution pair is rebuilt for each target and used by both Execute
 * methods. Loaded rule sets, including failed loads stored as null, are kept in a static cache
 * shared by all instances.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Core
{
   public class RulesEngineManager : IRulesEngineManager
   {
      #region CONSTRUCTION

      /// <summary>
      /// Delegates to the public AssignTarget, which clears both rule sets and runs discovery for
      /// the target's type.
      /// </summary>
      public RulesEngineManager(object targetObject)
      {
         if (targetObject == null)
         {
            throw new ArgumentNullException("targetObject");
         }
         AssignTarget(targetObject);
      }

      public RulesEngineManager(object targetObject, string rulesFilePath)
      {
         if (targetObject == null)
         {
            throw new ArgumentNullException("targetObject");
         }

         // A null result, from a missing or unreadable file, leaves both sets null, so the Execute
         // methods then do nothing.
         RuleSet ruleSet = LoadRulesFromFile(rulesFilePath);
         if (ruleSet != null)
         {
            AddRules(ruleSet);
         }
         // Passing false skips discovery, which would otherwise set both sets to null and drop the
         // rules just added from the file.
         AssignTarget(targetObject, false);
      }

      // Cloning Constructor
      public RulesEngineManager(RulesEngineManager other, object targetObject)
      {
         if (other == null)
         {
            throw new ArgumentNullException("other");
         }
         if (targetObject == null)
         {
            throw new ArgumentNullException("targetObject");
         }

         // The target is set directly rather than through AssignTarget, so no discovery runs and
         // only the copied rules are used.
         this.m_target = targetObject;
         this.m_initializationRules = (other.m_initializationRules != null) ? other.m_initializationRules.Clone() : null;
         this.m_rules = (other.m_rules != null) ? other.m_rules.Clone() : null;
         // Validation and execution are rebuilt for the new target, so the copied rules run
         // against it and not against other's target.
         this.m_ruleSetValidator = new RuleValidation(this.m_target.GetType(), null);
         this.m_rulesExecution = new RuleExecution(this.m_ruleSetValidator, this.m_target);
      }

      #endregion

      #region PROTECTED_FIELDS

      private object m_target = null;
      private RuleSet m_initializationRules = null;
      private RuleSet m_rules = null;
      private RuleValidation m_ruleSetValidator = null;
      private RuleExecution m_rulesExecution = null;

      #endregion

      #region RULES_DISCVOERY

      /// <summary>
      /// Looks first for a loose file and only then for an embedded resource, and adds whatever it
      /// finds to the current sets.
      /// </summary>
      protected virtual void DiscoverRules(Type type)
      {
         RuleSet ruleSetToReturn = null;

         // first lets look in the file system to see if we have rules that live outside the assembly
         string typeAssemblyLocation = type.Assembly.Location;
         // For an assembly at bin/Foo.dll and a type named Order, this gives the folder bin/Foo,
         // and the next step gives bin/Foo/Order.rules.
         string fileSystemAssemblyBasePath = string.Copy(Path.Combine(
             Path.GetDirectoryName(typeAssemblyLocation),
             Path.GetFileNameWithoutExtension(typeAssemblyLocation)));

         string fileSystemRulesPath = string.Copy(Path.Combine(
             fileSystemAssemblyBasePath,
             type.Name + ".rules"));
         if (File.Exists(fileSystemRulesPath))
         {
            ruleSetToReturn = LoadRulesFromFile(fileSystemRulesPath);
         }
         else
         {
            // well, there wasn't a rules file side-by-side with the assembly, so lets check in the embedded resources
            string serachRuleFile =
                string.Copy(type.Name.ToLower(CultureInfo.InvariantCulture) + ".rules");

            string embeddedResourceName = null;

            string[] embeddedResourceNames = type.Assembly.GetManifestResourceNames();
            foreach (string name in embeddedResourceNames)
            {
               // Matching is case-insensitive and by suffix only, and the first resource in
               // manifest order wins, so a resource named SpecialOrder.rules would also match a
               // type named Order.
               if (name.ToLower(CultureInfo.InvariantCulture).EndsWith(serachRuleFile))
               {
                  embeddedResourceName = string.Copy(name);
                  break;
               }
            }

            if (embeddedResourceName != null)
            {
               ruleSetToReturn = LoadRulesFromEmbeddedResource(type.Assembly, embeddedResourceName);
            }
         }

         if (ruleSetToReturn != null)
         {
            AddRules(ruleSetToReturn);
         }
      }

      /// <summary>
      /// Creates each set on first use, named after the incoming set, with chaining turned off so
      /// that a rule's actions do not cause other rules to be evaluated again.
      /// </summary>
      protected virtual void AddRules(RuleSet ruleSet)
      {
         if (m_initializationRules == null)
         {
            m_initializationRules = new RuleSet(ruleSet.Name + "_Initialization");
            m_initializationRules.ChainingBehavior = RuleChainingBehavior.None;
         }

         // Names are compared in lower case, so Rule1 and RULE1 count as the same name.
         List<string> namesInUse0 = new List<string>();
         foreach (Rule rule in m_initializationRules.Rules)
         {
            namesInUse0.Add(rule.Name.ToLower());
         }

         if (m_rules == null)
         {
            m_rules = new RuleSet(ruleSet.Name);
            m_rules.ChainingBehavior = RuleChainingBehavior.None;
         }

         // now insantiate our tracking list that should contain all names currently used in our rules collection
         List<string> namesInUse = new List<string>();
         foreach (Rule rule in this.m_rules.Rules)
         {
            namesInUse.Add(rule.Name.ToLower());
         }

         // now let's check to see if any of the rules to added exist already, and
         // if need be given them a new unqiue name
         foreach (Rule rule in ruleSet.Rules)
         {
            String lowername = rule.Name.ToLower();

            // Any rule whose lower-cased name contains "initializ" goes to the initialization set,
            // so both Initialize and Initialization prefixes qualify.
            if (lowername.Contains("initializ"))
            {
               string uniqueName0 = GetUniqueName(rule.Name, namesInUse0);
               // Renaming happens on the incoming rule object itself before that object is added.
               rule.Name = uniqueName0;
               this.m_initializationRules.Rules.Add(rule);
            }
            else
            {
               string uniqueName = GetUniqueName(rule.Name, namesInUse);
               rule.Name = uniqueName;
               this.m_rules.Rules.Add(rule);
            }
         }
      }

      /// <summary>
      /// given the namseInUse passed in, returns a new name for use
      /// </summary>
      /// <param name="baseName">the name to base the new unqiue name on</param>
      /// <param name="namesInUse">the list of names already in use</param>
      /// <returns>a unqiue name</returns>
      protected virtual string GetUniqueName(string baseName, List<string> namesInUse)
      {
         // The base name keeps its original casing, and only the check against namesInUse is done
         // in lower case.
         string uniqueName = baseName;
         string lowerName = baseName.ToLower();

         string testName = lowerName;

         int testIndex = 1;

         // For example, if "Rule" is given and rule and rule001 are in use, rule and then rule001
         // are found taken, and Rule002 is returned.
         while (namesInUse.Contains(testName))
         {
            // The "000" format pads the counter to three digits, so 1 becomes 001, and 1000 prints
            // in full.
            string suffix = testIndex.ToString("000");
            uniqueName = baseName + suffix;
            testName = lowerName + suffix;

            testIndex += 1;
         }

         return uniqueName;
      }

      #endregion

      #region PUBLIC INTERFACE

      /// <summary>
      /// Appends the file's rules to the sets already held instead of replacing them, and a file
      /// that fails to load adds nothing.
      /// </summary>
      public void AddRules(string filePath)
      {
         RuleSet ruleSet = LoadRulesFromFile(filePath);
         if (ruleSet != null)
         {
            AddRules(ruleSet);
         }
      }

      /// <summary>
      /// Runs only the rules whose names mark them as initialization rules, against the current
      /// target.
      /// </summary>
      public void ExecuteInitializationRules()
      {
         if (m_initializationRules != null)
         {
            m_initializationRules.Execute(m_rulesExecution);
         }
      }

      public void ExecuteRules()
      {
         if (m_rules != null)
         {
            m_rules.Execute(m_rulesExecution);
         }
      }

      /// <summary>
      /// Replaces the target and discards every rule loaded so far, including rules added from
      /// files, then rediscovers rules from the new target's type.
      /// </summary>
      public void AssignTarget(object targetObject)
      {
         AssignTarget(targetObject, true);
      }

      protected void AssignTarget(object targetObject, bool autoDiscoverRules)
      {
         if (targetObject == null)
         {
            throw new ArgumentNullException("target");
         }
         m_target = targetObject;
         Type targetType = m_target.GetType();

         if (autoDiscoverRules)
         {
            m_initializationRules = null;
            m_rules = null;
            DiscoverRules(targetType);
         }

         // Built after discovery and whether or not discovery ran, so execution always refers to
         // the latest target.
         m_ruleSetValidator = new RuleValidation(targetType, null);
         m_rulesExecution = new RuleExecution(m_ruleSetValidator, m_target);
      }

      #endregion

      #region RULES_FILE_LOADING

      /// <summary>
      /// The cache is keyed by the exact path string or by the assembly-and-resource key, and it is
      /// shared by all instances and held for the life of the process.
      /// </summary>
      static Dictionary<string, RuleSet> s_cachedRuleSets =
          new Dictionary<string, RuleSet>();

      public static RuleSet LoadRulesFromFile(string path)
      {
         RuleSet ruleSet = null;

         // A path that fails to load is still cached, with a null value, so later calls return
         // null without reading the file again.
         if (!s_cachedRuleSets.ContainsKey(path))
         {
            if (File.Exists(path))
            {
               FileStream rulesStream = null;
               try
               {
                  // Any open or parse error is swallowed here, and ruleSet stays null.
                  rulesStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                  ruleSet = LoadRulesFromStream(rulesStream);
               }
               catch { }
               finally
               {
                  if (rulesStream != null)
                  {
                     rulesStream.Close();
                  }
               }
            }

            s_cachedRuleSets.Add(path, ruleSet);
         }
         else
         {
            ruleSet = s_cachedRuleSets[path];
         }

         return ruleSet;
      }

      public static RuleSet LoadRulesFromEmbeddedResource(Assembly assembly, string resourceName)
      {
         RuleSet ruleSet = null;

         // The key joins the assembly's simple name and the resource name, so the same resource
         // name in two assemblies is cached separately.
         string cacheKey = string.Copy(assembly.GetName(false).Name + "," + resourceName);

         if (!s_cachedRuleSets.ContainsKey(cacheKey))
         {
            Stream rulesStream = null;
            try
            {
               // When the resource is not found, the stream is null, the load throws, and the
               // catch leaves the result null.
               rulesStream = assembly.GetManifestResourceStream(resourceName);
               ruleSet = LoadRulesFromStream(rulesStream);
            }
            catch { }
            finally
            {
               if (rulesStream != null)
               {
                  rulesStream.Close();
               }
            }

            s_cachedRuleSets.Add(cacheKey, ruleSet);
         }
         else
         {
            ruleSet = s_cachedRuleSets[cacheKey];
         }

         return ruleSet;
      }

      /// <summary>
      /// The stream must support seeking, because its position is reset before the second attempt
      /// and again after a failed load.
      /// </summary>
      public static RuleSet LoadRulesFromStream(Stream stream)
      {
         RuleSet ruleSet = null;

         long startPosition = stream.Position;

         try
         {
            // Try to load as a binary formmated stream, made only of the types a rule set holds
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder limits which types the formatter may create while it reads the stream.
            formatter.Binder = new RuleSetBinder();
            ruleSet = (RuleSet)formatter.Deserialize(stream);
         }
         catch { }

         // if we failed to load from a formatted binary stream
         // let try it as a xoml 
         if (ruleSet == null)
         {
            // reset any changes done during the loading process
            try
            {
               // Rewinds past any bytes read by the failed binary attempt, so the XML reader
               // starts at the original position.
               stream.Position = startPosition;

               WorkflowMarkupSerializer xomlserializer = new WorkflowMarkupSerializer();
               XmlTextReader xmlReader = new XmlTextReader(stream);
               // A null resolver stops the reader from fetching external entities or DTDs named in
               // the markup.
               xmlReader.XmlResolver = null;
               // Content that parses but is not a RuleSet fails the cast, which the catch turns
               // into a null result.
               ruleSet = (RuleSet)xomlserializer.Deserialize(xmlReader);
            }
            catch { }
         }

         if (ruleSet == null)
         {
            // reset any changes done during the loading process
            stream.Position = startPosition;
         }

         return ruleSet;
      }

      // Binds only the rules types, the CodeDom types of their conditions and actions and the collections
      // they are kept in; any other type in a stream is refused before an object of it is made.
      private class RuleSetBinder : SerializationBinder
      {
         /// <summary>
         /// Passing true to GetType makes an unknown type throw at once, and a known type that the
         /// check rejects throws a SerializationException.
         /// </summary>
         public override Type BindToType(string assemblyName, string typeName)
         {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsRuleSetType(type))
            {
               throw new SerializationException("A rule set does not hold the type " + type.FullName);
            }
            return type;
         }

         /// <summary>
         /// Arrays are checked by element type, and generic types pass only as List&lt;T&gt; with
         /// an allowed T, so a Dictionary of rule types is refused.
         /// </summary>
         private static bool IsRuleSetType(Type type)
         {
            if (type.IsArray)
            {
               return IsRuleSetType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
               return type.GetGenericTypeDefinition() == typeof(List<>) && IsRuleSetType(type.GetGenericArguments()[0]);
            }
            // Beyond the rules and CodeDom namespaces, only object, ArrayList and ListDictionary
            // pass, and the DeclaringType test also lets through types nested in ListDictionary.
            return (type.Assembly == typeof(RuleSet).Assembly && type.Namespace == typeof(RuleSet).Namespace)
               || (type.Assembly == typeof(CodeObject).Assembly && type.Namespace == typeof(CodeObject).Namespace)
               || type == typeof(object) || type == typeof(ArrayList) || (type.DeclaringType ?? type) == typeof(ListDictionary);
         }
      }

      #endregion
   }
}
