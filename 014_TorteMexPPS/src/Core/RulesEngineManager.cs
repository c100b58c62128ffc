/*
 * Loads Windows Workflow rule sets from files, embedded resources or streams and runs them against
 * a target object. Incoming rules are split into an initialization set and a main set by their
 * names, and clashing names get numeric suffixes. Loaded rule sets go into a static cache keyed by
 * path or by assembly and resource name, which every instance shares. Assigning a target rebuilds
 * the validation and execution objects that both Execute methods use, and each constructor assigns
 * one.
 */
namespace TorteMex.PPS.Core
{
    using System;
    using System.CodeDom;
    using System.IO;
    using System.Xml;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Workflow.Activities.Rules;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Serialization;

    using TorteMex.PPS.Core.Contracts;

    public class RulesEngineManager : IRulesEngineManager
    {
        /// <summary>
        /// Object the rules read and write; its runtime type drives validation and rule discovery.
        /// </summary>
        private object m_target;
        /// <summary>
        /// Holds rules whose names contain "initializ"; stays null until AddRules first runs.
        /// </summary>
        private RuleSet m_initializationRules;
        private RuleSet m_rules;
        private RuleValidation m_ruleSetValidator;
        /// <summary>
        /// Binds the validator to one target instance, so it is rebuilt whenever the target
        /// changes.
        /// </summary>
        private RuleExecution m_rulesExecution;
        /// <summary>
        /// Shared by all instances with no locking, and entries are never removed. A null value
        /// records a source that failed to load, so later calls return null without trying again.
        /// </summary>
        private static Dictionary<string, RuleSet> s_cachedRuleSets = new Dictionary<string, RuleSet>();

        public RulesEngineManager(object targetObject)
        {
            if (targetObject == null)
                throw new ArgumentNullException("targetObject");

            this.AssignTarget(targetObject); 
        }

        /// <summary>
        /// Rules from the file are added before AssignTarget runs with discovery off, because
        /// discovery would reset both rule sets.
        /// </summary>
        public RulesEngineManager(object targetObject, string rulesFilePath)
        {
            if (targetObject == null)
                throw new ArgumentNullException("targetObject");

            // A missing or unreadable file yields null, and the manager then starts with no rules.
            RuleSet ruleSet = LoadRulesFromFile(rulesFilePath);
            if (ruleSet != null)
            {
                this.AddRules(ruleSet);
            }			
            this.AssignTarget(targetObject, false);
        }

        /// <summary>
        /// Clones the other manager's rule sets so that adding rules here leaves the other
        /// unchanged, then binds to the new target without discovery.
        /// </summary>
        public RulesEngineManager(RulesEngineManager other, object targetObject)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            if (targetObject == null)
                throw new ArgumentNullException("targetObject");

            m_target = targetObject; 
            m_initializationRules = other.m_initializationRules != null ? other.m_initializationRules.Clone() : null;
            m_rules = other.m_rules != null ? other.m_rules.Clone() : null;

            // Validation depends on the target type, so it is built again here rather than shared
            // with the other manager.
            m_ruleSetValidator = new RuleValidation(m_target.GetType(), null);
            m_rulesExecution = new RuleExecution(m_ruleSetValidator, m_target);
		} 

        /// <summary>
        /// Looks first for a file named after the type, in a folder named after the assembly that
        /// sits beside it. For example, assembly Foo.dll and type Order give Foo\Order.rules.
        /// </summary>
        protected virtual void DiscoverRules(Type type)
        {
            RuleSet ruleSet = null;

			// Try and load the rules from a file
            string fullAssemblyPath = type.Assembly.Location;
			string path = string.Copy(Path.Combine(Path.GetDirectoryName(fullAssemblyPath),
						Path.GetFileNameWithoutExtension(fullAssemblyPath)));
			string fullName = string.Copy(Path.Combine(path, type.Name + ".rules"));
			// The resource is searched only when the file is absent. A file that exists but fails
			// to load gives no rules, with no fallback.
			if (File.Exists(fullName)) 
			{
                ruleSet = LoadRulesFromFile(fullName);
			}
			else 
			{
				// Try the assembly resources
				string resourceFileName = string.Copy(type.Name.ToLower(
				    CultureInfo.InvariantCulture) + ".rules"); 
				string resource = null;
			    string[] resources = type.Assembly.GetManifestResourceNames();
				foreach(string r  in resources)
				{
					// Matches a case-insensitive suffix and takes the first hit in manifest order,
					// so for type Order a resource named X.Reorder.rules also matches.
					if (r.ToLower(CultureInfo.InvariantCulture).EndsWith(
								resourceFileName)) 
					{
						resource = string.Copy(r); 
						break; 
					}
				}
				if (resource != null) 
				{
					ruleSet = LoadRulesFromEmbeddedResource(
							type.Assembly, resource);
				}
			}
            if (ruleSet != null) AddRules(ruleSet); 
        }

        /// <summary>
        /// Creates each target set on first use, named after the incoming set, with chaining off so
        /// that rules are not re-evaluated when values they read change.
        /// </summary>
        protected virtual void AddRules(RuleSet ruleSet)
        {
			if (this.m_initializationRules == null) 
            {
                this.m_initializationRules = new RuleSet(ruleSet.Name + "_Initialization");
                this.m_initializationRules.ChainingBehavior = RuleChainingBehavior.None;  
            }

			// Builds lowercase lists of the names already in use, so the uniqueness checks below
			// ignore case.
			System.Collections.Generic.List<string> persistenceInitRuleNames = 
				new System.Collections.Generic.List<string>();
            foreach (Rule rule in this.m_initializationRules.Rules)
			{
                persistenceInitRuleNames.Add(rule.Name.ToLower()); 
			}

            if (this.m_rules == null) 
            {
                this.m_rules = new RuleSet(ruleSet.Name);
                this.m_rules.ChainingBehavior = RuleChainingBehavior.None;   
            }

			System.Collections.Generic.List<string> persistenceRuleNames = 
				new System.Collections.Generic.List<string>();
            foreach (Rule rule in this.m_rules.Rules)
			{
                persistenceRuleNames.Add(rule.Name.ToLower()); 
			}

			// The incoming Rule objects themselves are renamed and added, so the names inside the
			// passed set may change.
			foreach (Rule rule in ruleSet.Rules) 
			{
				string name = rule.Name.ToLower(); 
                // Any rule whose name contains "initializ" in any case, such as "InitializeTotals"
                // or "Reinitialize", goes to the initialization set.
                if (name.Contains("initializ"))
                {
					string uniqueName = GetUniqueName(rule.Name, persistenceInitRuleNames);
					rule.Name = uniqueName;
					this.m_initializationRules.Rules.Add(rule);				
                }
                else
                {
					string uniqueName = GetUniqueName(rule.Name, persistenceRuleNames);
					rule.Name = uniqueName;
					this.m_rules.Rules.Add(rule);				
                }
			}        
        }

        /// <summary>
        /// Appends a three-digit counter until the lowercase form is unused. For example, with
        /// "check" and "check001" taken, "Check" becomes "Check002"; past 999 the suffix grows to
        /// four digits.
        /// </summary>
        protected virtual string GetUniqueName(string baseName, System.Collections.Generic.List<string> namesInUse)
        {
			string candidateName = baseName;
			string candidateLowerName = baseName.ToLower();
			string lowerName = candidateLowerName;
			int dupCount = 1;
			while(namesInUse.Contains(candidateLowerName)) 
			{
				string suffix = dupCount.ToString("000"); 
				candidateName = baseName + suffix;
				candidateLowerName = lowerName + suffix;
				dupCount++; 
			}
			return candidateName; 
        }
   
        /// <summary>
        /// Goes through the shared cache, so a file changed after its first load is not read again.
        /// </summary>
        public void AddRules(string filePath)
        {
            RuleSet ruleSet = LoadRulesFromFile(filePath);
            if (ruleSet != null)
                AddRules(ruleSet);  
        }

		/// <summary>
		/// Does nothing when no rules have been added.
		/// </summary>
		public void ExecuteInitializationRules()
		{
			if (this.m_initializationRules != null) 
			{
				this.m_initializationRules.Execute(m_rulesExecution); 
			}
		}

		public void ExecuteRules()
		{
			if (this.m_rules != null) 
			{
				this.m_rules.Execute(m_rulesExecution); 
			}
		}

        /// <summary>
        /// Always runs discovery, which discards previously added rules and loads those found for
        /// the new target's type.
        /// </summary>
        public void AssignTarget(object targetObject)
        {
            AssignTarget(targetObject, true);
        }

        protected void AssignTarget(Object targetObject, bool autoDiscoverRules)
        {
            if (targetObject == null)
                throw new ArgumentNullException("target");

            this.m_target = targetObject;

            Type targetType = m_target.GetType();
            if (autoDiscoverRules)
            {
				// Clearing both sets first makes AddRules create fresh sets named after the
				// discovered set instead of merging into the old ones.
				this.m_initializationRules = null;
				this.m_rules = null;
                this.DiscoverRules(targetType);
            }

            // Rebuilt even without discovery, because the execution object is tied to one target
            // instance.
            this.m_ruleSetValidator = new RuleValidation(targetType, null);
            this.m_rulesExecution = new RuleExecution(this.m_ruleSetValidator, this.m_target); 
        }

        /// <summary>
        /// Returns the cached result for the exact path string, or else loads the file. A missing
        /// file or any read error caches null. Different spellings of the same path are cached
        /// separately.
        /// </summary>
        public static RuleSet LoadRulesFromFile(String path)
        {
            RuleSet ruleSet = null;

            if (!s_cachedRuleSets.ContainsKey(path))
            {
                // Load from cache or file system
                if (File.Exists(path))
                {
                    FileStream stream = null;
                    try
                    {
                        stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        ruleSet = LoadRulesFromStream(stream);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (stream != null) stream.Close();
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
            // Prefixing the simple assembly name keeps equal resource names in different
            // assemblies apart in the cache.
            string assemblyResource = string.Copy(assembly.GetName(false).Name + "," + resourceName);

            if (!s_cachedRuleSets.ContainsKey(assemblyResource))
            {
                // Load from cache or assembly resource
                Stream stream = null;
                try
                {
                    // An unknown resource name gives a null stream. Reading Position then throws
                    // inside LoadRulesFromStream, the exception is caught here, and null is
                    // cached.
                    stream = assembly.GetManifestResourceStream(resourceName);
                    ruleSet = LoadRulesFromStream(stream);
                }
                catch
                {
                }
                finally
                {
                    if (stream != null) stream.Close();
                }
                s_cachedRuleSets.Add(assemblyResource, ruleSet);
            }
            else
            {
                ruleSet = s_cachedRuleSets[assemblyResource];
            }
            return ruleSet;
        }

        /// <summary>
        /// Tries the binary form and then workflow markup XML, rewinding between attempts, so the
        /// stream must be seekable. If both attempts fail, it returns null with the stream back at
        /// its starting position.
        /// </summary>
        public static RuleSet LoadRulesFromStream( Stream stream )
        {
            RuleSet ruleSet = null;

            long originalPosition = stream.Position;

            // Try serialized object format first, made only of the types a rule set holds
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // With this binder, every type named in the stream is checked before the formatter
                // creates an object of it.
                formatter.Binder = new RuleSetBinder();
                ruleSet = (RuleSet)formatter.Deserialize(stream);
            }
            catch {}

            // Try XOML format next
            if (ruleSet == null)
            {
                try
                {
                    // The failed binary attempt may have consumed bytes, so reading restarts from
                    // the original position.
                    stream.Position = originalPosition;  // Rewind the stream
                    WorkflowMarkupSerializer deserializer = new WorkflowMarkupSerializer();
                    XmlTextReader reader = new XmlTextReader(stream);
                    // With DTDs prohibited and no resolver, the XML cannot pull in external
                    // entities.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    ruleSet = (RuleSet)deserializer.Deserialize(reader);
                }
                catch {}
            }

            // Rewind the stream so another attempt can be made
            if (ruleSet == null)
                stream.Position = originalPosition;

            return ruleSet;
        }

        // Binds only the rules types, the CodeDom types of their conditions and actions and the collections
        // they are kept in; any other type in a stream is refused before an object of it is made.
        private class RuleSetBinder : SerializationBinder
        {
            /// <summary>
            /// The true argument makes an unresolvable name throw. Disallowed types raise
            /// SerializationException, which LoadRulesFromStream catches and turns into a null
            /// result.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsRuleSetType(type))
                    throw new SerializationException("A rule set does not hold the type " + type.FullName);
                return type;
            }

            /// <summary>
            /// Arrays are checked by element type, and generics pass only as List&lt;T&gt; with an
            /// allowed T. For example, List&lt;CodeExpression&gt; passes and Dictionary&lt;string,
            /// object&gt; fails. Nested types of ListDictionary pass through the DeclaringType
            /// check.
            /// </summary>
            private static bool IsRuleSetType(Type type)
            {
                if (type.IsArray)
                    return IsRuleSetType(type.GetElementType());
                if (type.IsGenericType)
                    return type.GetGenericTypeDefinition() == typeof(List<>) && IsRuleSetType(type.GetGenericArguments()[0]);
                return (type.Assembly == typeof(RuleSet).Assembly && type.Namespace == typeof(RuleSet).Namespace)
                    || (type.Assembly == typeof(CodeObject).Assembly && type.Namespace == typeof(CodeObject).Namespace)
                    || type == typeof(object) || type == typeof(ArrayList) || (type.DeclaringType ?? type) == typeof(ListDictionary);
            }
        }
    }
}
