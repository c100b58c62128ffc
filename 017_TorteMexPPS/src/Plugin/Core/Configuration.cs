using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// Class that implements some basic configuration data functionality.
    /// All configuration objects intended to have their properties displayed
    /// in the <see cref="SmartPropertyGrid">SmartPropertyGrid control</see>
    /// should extend from this class.
    /// </summary>
    /// <typeparam name="T">The type of the configuration's parent.</typeparam>
    [Serializable]
    public class Configuration<T> :
        IConfiguration<T>,
        IConfiguration4,
        IConfiguration3,
        IConfiguration2,
        IConfiguration,
        ISerializable,
        IDeserializationCallback,
        IPropertyDisplay,
        IDynamicAttributes,
        IRulesEngine,
        IExportableToXml,
        IDisposable,
        IReportable,
        IValidator,
        IResetable,
        IPropertyCollection,
        IDeserializationCompleteCallback,
        IInitializeConfigurationCallback
    {
        /// <summary>
        /// Postfix string that is appended to the type name of a class
        /// that is implementing this class to look up the localized
        /// resource of the category from the <see cref="ResourceManager"/>.
        /// </summary>
        private const string PG_CATEGORY_LOOKUP_POSTFIX = "_Category";

        /// <summary>
        /// Postfix string that is appended to the type name of a class
        /// that is implementing this class to look up the localized
        /// resource of the description from the <see cref="ResourceManager"/>.
        /// </summary>
        private const string PG_DESCRIPTION_LOOKUP_POSTFIX = "_Description";

        /// <summary>
        /// Postfix string that is appended to the type name of a class
        /// that is implementing this class to look up the localized
        /// resource of the name from the <see cref="ResourceManager"/>.
        /// </summary>
        private const string PG_NAME_LOOKUP_POSTFIX = "_Name";

        /// <summary>
        /// Postfix string that is appended to the type name of a class
        /// that is implementing this class to look up the localized
        /// resource of the name from the <see cref="ResourceManager"/>.
        /// </summary>
        private const string REPORT_NAME_LOOKUP_POSTFIX = "_Report";

        /// <summary>
        /// The name of the value indicating the version of a
        /// serialized object.
        /// </summary>
        private const string SERIALIZATION_IDENTIFIER = "ConfigurationSerializationVersion";

        /// <summary>
        /// The version of <see cref="Configuration{T}"/> objects supported
        /// by the <see cref="Configuration{T}(SerializationInfo, StreamingContext)"/>
        /// </summary>
        private const int SERIALIZATION_VERSION = 2;

        /// <summary>
        /// Serialization identifier for <see cref="Parent"/>.
        /// </summary>
        private const string SERIALIZATION_PARENT = "Parent";

        /// <summary>
        /// Serialization identifier for <see cref="IConfiguration.IsClone"/>.
        /// </summary>
        private const string SERIALIZATION_IS_CLONE = "IsClone";

        /// <summary>
        /// Serialization identifier for <see cref="IsDisposed"/>
        /// </summary>
        private const string SERIALIZATION_IS_DISPOSED = "IsDisposed";

        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event PropertyValueChangedEventHandler PropertyValueChanged;

        /// <summary>
        /// Occurs when a property value of a sub-configuration is changed.
        /// </summary>
        public event SubPropertyValueChangedEventHandler SubPropertyValueChanged;

        #region Private Data Members

        /// <summary>
        /// The resource manager for this configuration.
        /// </summary>
        private ResourceManager m_resourceManager = null;

        /// <summary>
        /// The dynamic attribute manager for this configuration.
        /// </summary>
        private IDynamicAttributeManager m_dynamicAttributeManager = null;

        /// <summary>
        /// The rules engine manager for this configuration.
        /// </summary>
        private IRulesEngineManager m_rulesEngineManager = null;

        /// <summary>
        /// The parent configuration which contains
        /// all sub-configurations.
        /// </summary>
        private T m_parent = default(T);

        /// <summary>
        /// Indicates whether this configuration is a clone.
        /// </summary>
        private bool m_isClone = false;

        /// <summary>
        /// Indicates whether this configuration and all sub-configurations
        /// are done being deserialized.
        /// </summary>
        private bool m_isObjectDeserializationComplete = false;

        /// <summary>
        /// Indicates whether the <see cref="ExecuteRules"/>
        /// method is currently running.
        /// </summary>
        private bool m_executingRules = false;

        /// <summary>
        /// Gets or sets the name of the property that was 
        /// modified to cause <see cref="ExecuteRules"/>
        /// to be executed on this configuration object.
        /// </summary>
        private string m_modifiedPropertyName;

        /// <summary>
        /// Sub-configurations in the order they were added; every cascade below (rules, reports,
        /// reset, validation, disposal, property lookup, type binding) walks them in this order.
        /// </summary>
        private List<IConfiguration> m_subConfigurations = new List<IConfiguration>();

        /// <summary>
        /// Indicates whether the configuration or any sub-configurations
        /// has been disposed.
        /// </summary>
        private bool m_isDisposed = false;

        /// <summary>
        /// Indicates whether this configuration and all sub-configurations
        /// are done being deserialized.
        /// </summary>
        private bool m_isDeserializationComplete = false;
        #endregion

        #region Construction
        /// <summary>
        /// Default constructor
        /// </summary>
        public Configuration()
            : this(default(T))
        {
        }

        /// <summary>
        /// Constructor with <see cref="Parent"/> configuration
        /// object passed in.
        /// </summary>
        public Configuration(T parent)
        {
            // Initialize runs before the managers are created, so a rejected parent throws before
            // any manager exists.
            Initialize(parent);

            // Both managers receive this instance while the constructor is still running, so a
            // derived class's own fields are not yet set when they are built.
            m_dynamicAttributeManager = new DynamicAttributeManager(this);
            m_rulesEngineManager = new RulesEngineManager(this);
        }

        /// <summary>
        /// Initialize the configuration.
        /// </summary>
        private void Initialize(T parent)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // A null parent is only allowed when T is object, which is what lets the default
            // constructor work for Configuration<object>; for any other T the default constructor
            // always throws.
            if (parent == null
                && typeof(T) != typeof(object))
            {
                // The message passed here is the parameter name, not a description.
                throw new ArgumentException("parent");
            }

            // A configuration built from a parent is never a clone; only the copy constructors set
            // this to true.
            m_isClone = false;
            m_parent = parent;
        }

        /// <summary>
        /// Constructor with another configuration as an input.  The configuration
        /// is set to be a clone.
        /// </summary>
        /// <remarks>
        /// Since it is a clone, the <see cref="Parent"/> property is not set.
        /// </remarks>
        /// <param name="other">The configuration to copy.</param>
        public Configuration(Configuration<T> other)
            : this(default(T), other)
        {
        }

        /// <summary>
        /// Constructor with another configuration as an input. The configuration
        /// is set to be a clone.
        /// </summary>
        /// <param name="parent">The parent of this configuration object.</param>
        /// <param name="other">The configuration to copy.</param>
        public Configuration(T parent, Configuration<T> other)
        {
            // The same parent rule as in Initialize applies to clones, so the one-argument copy
            // constructor throws for any T other than object because it passes default(T).
            if (parent == null
                && typeof(T) != typeof(object))
            {
                throw new ArgumentException("parent");
            }

            // Checked before any state is touched, so a null source leaves no half-built clone.
            if (other == null)
            {
                throw new ArgumentException("other");
            }
            // Only the resource manager is taken from the source; its sub-configurations,
            // attributes and parent are not copied here.
            m_isClone = true;
            m_parent = parent;

            // The managers are created before ResourceManager is assigned, because the setter
            // populates display attributes through the dynamic attribute manager.
            m_dynamicAttributeManager = new DynamicAttributeManager(this);
            m_rulesEngineManager = new RulesEngineManager(this);

            // Set to the same as the original.
            ResourceManager = other.m_resourceManager;
        }
        #endregion

        /// <summary>
        /// Adds a sub-configuration to this configuration.
        /// </summary>
        /// <param name="subConfiguration">The sub-configuration to add.</param>
        protected virtual void AddSubConfiguration(IConfiguration subConfiguration)
        {
            // The sub-configuration is listed before it is initialized, so anything raised during
            // initialization already sees it in SubConfigurations.
            CheckForDisposedObject();

            // Duplicates are not rejected; adding the same object twice subscribes its handler
            // twice and makes every cascade visit it twice.
            m_subConfigurations.Add(subConfiguration);
            // Applies the current resource manager and hooks event forwarding; a null argument is
            // stored and then fails here on member access.
            InitializeSubConfiguration(subConfiguration);
        }

        /// <summary>
        /// Initializes a sub-configuration
        /// </summary>
        /// <param name="subConfiguration">The sub-configuration to initialize.</param>
        protected virtual void InitializeSubConfiguration(IConfiguration subConfiguration)
        {
            CheckForDisposedObject();

            // A null resource manager is never pushed down, so a child keeps whatever manager it
            // already had.
            if (ResourceManager != null)
            {
                // Assigning this runs the child's own OnResourceManagerChanged, which rebuilds its
                // display data and cascades further down.
                subConfiguration.ResourceManager = ResourceManager;
            }

            // Only IConfiguration3 children can report sub-property changes; others are added but
            // never forwarded.
            IConfiguration3 config3 = subConfiguration as IConfiguration3;
            if (config3 != null)
            {
                // Each call adds a handler; UninitializeSubConfiguration must be called once per
                // call here to balance it.
                config3.SubPropertyValueChanged += 
                    new SubPropertyValueChangedEventHandler(
                    configuration3_SubPropertyValueChanged);
            }
        }

        /// <summary>
        /// Handles the <see cref="IConfiguration3.SubPropertyValueChanged"/> event.
        /// </summary>
        /// <param name="sender">The object that caused the event.</param>
        /// <param name="e">The arguments passed along with the event.</param>
        private void configuration3_SubPropertyValueChanged(
            object sender,
            SubPropertyValueChangedEventArgs e)
        {
            // Re-raises the child's event unchanged, so the SubPropertyValueChangedEventArgs still
            // names the configuration that changed rather than this one, and the notice bubbles up
            // level by level.
            CheckForDisposedObject();

            // Goes through the virtual hook so a derived class can react to child changes before
            // they are raised further.
            OnSubPropertyValueChanged(e);
        }

        /// <summary>
        /// Clears all sub-configurations.
        /// </summary>
        protected virtual void ClearSubConfigurations()
        {
            // Every child is unhooked before the list is cleared; clearing first would leave
            // handlers attached to objects no longer tracked.
            CheckForDisposedObject();

            foreach (IConfiguration config in m_subConfigurations)
            {
                // Children are only unhooked here, not disposed; whoever removed them still owns
                // them.
                UninitializeSubConfiguration(config);
            }
            // Emptying the list does not reset display attributes or rules already applied from
            // those children.
            m_subConfigurations.Clear();
        }

        /// <summary>
        /// Uninitializes a sub-configuration
        /// </summary>
        /// <param name="subConfiguration">The sub-configuration to uninitialize.</param>
        protected virtual void UninitializeSubConfiguration(IConfiguration subConfiguration)
        {
            // Removes the handler added in InitializeSubConfiguration; a delegate to the same
            // method on the same instance compares equal, so a fresh delegate removes the earlier
            // one.
            CheckForDisposedObject();

            // Non-IConfiguration3 children were never hooked, so there is nothing to remove.
            IConfiguration3 config3 = subConfiguration as IConfiguration3;
            if (config3 != null)
            {
                // Removing a handler that was never added is a no-op, so calling this twice is
                // harmless.
                config3.SubPropertyValueChanged -= 
                    new SubPropertyValueChangedEventHandler(
                    configuration3_SubPropertyValueChanged);
            }
        }

        #region IConfiguration<T> Members
        /// <summary>
        /// Gets an array of all sub-configurations that compose this
        /// configuration object.
        /// </summary>
        [Browsable(false)]
        public IConfiguration[] SubConfigurations
        {
            get
            {
                // A new array each call, so callers may add or remove sub-configurations while
                // iterating it without disturbing the enumeration.
                CheckForDisposedObject();

                // This copy is why the cascades below keep walking a stable set even when a
                // handler changes the children.
                return m_subConfigurations.ToArray();
            }
        }

        /// <summary>
        /// Gets the configuration that contains this configuration
        /// object as a sub-configuration.
        /// </summary>
        [Browsable(false)]
        public T Parent
        {
            // May be default(T) for clones, for T of object, after a failed deserialization, or
            // when the stored parent was a missing-plugin placeholder.
            get
            {
                CheckForDisposedObject();

                return m_parent;
            }
        }

        /// <summary>
        /// Gets the configuration that contains this configuration
        /// object as a sub-configuration.
        /// </summary>
        [Browsable(false)]
        object IConfiguration4.Parent
        {
            // Untyped view of the same field, for callers that do not know T.
            get
            {
                CheckForDisposedObject();

                return m_parent;
            }
        }

        /// <summary>
        /// Gets whether this configuration object is a clone.
        /// Clones contain no references to parent objects and
        /// do not have the properties specified in <see cref="Parent"/>
        /// </summary>
        [Browsable(false)]
        public virtual bool IsClone
        {
            // Virtual so a derived class can report clone status by its own rule.
            get
            {
                CheckForDisposedObject();

                return m_isClone;
            }
        }

        /// <summary>
        /// Gets or sets the resource manager instance that provides
        /// the localized resources.
        /// </summary>
        [Browsable(false)]
        public virtual ResourceManager ResourceManager
        {
            // Null until set; the display and report methods below call it without a null check.
            get
            {
                CheckForDisposedObject();

                return m_resourceManager;
            }

            // Setting the same manager again still rebuilds all display data and cascades to every
            // child.
            set
            {
                CheckForDisposedObject();

                // The field is written before the change hook runs, because the hook reads the
                // manager back through the property.
                m_resourceManager = value;
                // Raised even when the value is null, so clearing the manager still cascades null
                // to every child.
                OnResourceManagerChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Called just after the <see cref="ResourceManager"/> property has been set.
        /// </summary>
        /// <param name="eventArgs">
        /// A Generic event args that are passed when the ResourceManager is changed.
        /// </param>
        protected virtual void OnResourceManagerChanged(EventArgs eventArgs)
        {
            // With a null manager no display data is rebuilt, but previously set attributes stay
            // in place.
            CheckForDisposedObject();

            // Guards InitializeDisplayData, which calls ResourceManager.GetString with no null
            // check of its own.
            if (m_resourceManager != null)
            {
                // Initialize the display names, descriptions, and categories.
                InitializeDisplayData();
            }

            // Set the resource manager of all sub configuration to our resource manager.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Pushes null as well as non-null, unlike InitializeSubConfiguration, so clearing
                // here clears the whole tree.
                subConfiguration.ResourceManager = ResourceManager;
            }
        }

        /// <summary>
        /// Initialize the display data.
        /// </summary>
        protected virtual void InitializeDisplayData()
        {
            // Only resource keys that exist produce attributes; a missing key leaves any attribute
            // already set in place instead of removing it.
            CheckForDisposedObject();

            // We need to see if the class type has a valid name, description, and category.
            string typeName = GetType().Name;
            // Class-level keys use the runtime type name, e.g. a derived class FooConfig looks up
            // "FooConfig_Name", "FooConfig_Description" and "FooConfig_Category".
            string displayName = ResourceManager.GetString(typeName + PG_NAME_LOOKUP_POSTFIX);
            if (displayName != null)
            {
                // Class-level attributes are stored under the type name as if it were a parameter
                // name, so a property with the same name as the class would share them.
                SetDisplayName(typeName, displayName);
            }

            // A missing key returns null from ResourceManager and is skipped; an empty string is
            // still applied.
            string description = ResourceManager.GetString(typeName + PG_DESCRIPTION_LOOKUP_POSTFIX);
            if (description != null)
            {
                // The cast is redundant; description is already a string.
                SetAttribute(typeName, new DescriptionAttribute((string)description));
            }

            // Class-level category goes through SetDisplayCategory while property categories below
            // call SetAttribute directly; both add a CategoryAttribute.
            string category = ResourceManager.GetString(typeName + PG_CATEGORY_LOOKUP_POSTFIX);
            if (category != null)
            {
                // The class-level category gets no order lookup, unlike property categories.
                SetDisplayCategory(typeName, (string)category);
            }

            // Now go through all the public properties of the type.
            // Note that we only do public properties, because only
            //  they get displayed.
            foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Property keys are "{Type}_{Property}_Name", e.g. "FooConfig_Channel_Name" for
                // property Channel on FooConfig.
                displayName = GetPropertyDisplayName(typeName, propertyInfo.Name);
                if (displayName != null)
                {
                    // Runs for every public instance property, including the non-browsable ones of
                    // this class such as Parent and ResourceManager, so keys may be defined for
                    // them too.
                    SetDisplayName(propertyInfo.Name, displayName);
                }

                // Keyed "{Type}_{Property}_Description"; overridable, so a derived class can
                // redirect the key.
                description = GetPropertyDescription(typeName, propertyInfo.Name);
                if (description != null)
                {
                    // A null description from a missing key is skipped, so the description stays
                    // at whatever was set earlier.
                    SetAttribute(propertyInfo.Name, new DescriptionAttribute((string)description));
                }

                // Keyed "{Type}_{Property}_Category".
                category = GetPropertyCategory(typeName, propertyInfo.Name);
                if (category != null)
                {
                    // The order lookup only happens for properties that have a localized category.
                    SetAttribute(propertyInfo.Name, new CategoryAttribute((string)category));

                    // The order key is built from the category text, not the property name, e.g.
                    // category "Audio" on FooConfig looks up "FooConfig_Audio_Order"; every
                    // property in that category gets the same order.
                    string propertyOrder = GetPropertyOrder(typeName, (string)category);
                    if (propertyOrder != null)
                    {
                        // A value that does not parse as an integer, such as "2a" or " ", adds no
                        // order attribute at all rather than a default.
                        int order = 0;
                        // TryParse uses the current culture, so the resource text must be a plain
                        // integer like "3".
                        if (int.TryParse(propertyOrder, out order) == true)
                        {
                            // Negative numbers parse and are applied as is; no range is enforced
                            // here.
                            SetAttribute(propertyInfo.Name, new CategoryDisplayOrder(order));
                        }
                    }
                }
                // Added for every public property whether or not any resource exists, so changing
                // any one property makes the grid re-query all properties.
                SetAttribute(propertyInfo.Name, new RefreshPropertiesAttribute(RefreshProperties.All));
            }
        }

        /// <summary>
        /// Gets the property name from the currently-configured resource manager.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property name from the currently-configured resource manager..</returns>
        protected virtual string GetPropertyDisplayName(string propertyName)
        {
            // Uses the runtime type name, so the key follows the most derived class, not
            // Configuration.
            return GetPropertyDisplayName(GetType().Name, propertyName);
        }

        /// <summary>
        /// Gets the property name from the currently-configured resource manager.
        /// </summary>
        /// <param name="typeName">The name of the configuration type.</param>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property name from the currently-configured resource manager.</returns>
        protected virtual string GetPropertyDisplayName(string typeName, string propertyName)
        {
            // Throws NullReferenceException if no resource manager is set; callers in this class
            // only reach here after checking for one.
            CheckForDisposedObject();

            // Key shape "{0}_{1}_Name", e.g. ("FooConfig", "Channel") gives
            // "FooConfig_Channel_Name"; a missing key returns null.
            return ResourceManager.GetString(string.Format("{0}_{1}" + PG_NAME_LOOKUP_POSTFIX, typeName, propertyName));
        }

        /// <summary>
        /// Gets the property description from the currently-configured resource manager.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property description from the currently-configured resource manager.</returns>
        protected virtual string GetPropertyDescription(string propertyName)
        {
            // Uses the runtime type name as the key prefix.
            return GetPropertyDescription(GetType().Name, propertyName);
        }

        /// <summary>
        /// Gets the property description from the currently-configured resource manager.
        /// </summary>
        /// <param name="typeName">The name of the configuration type.</param>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property name from the currently-configured resource manager.</returns>
        protected virtual string GetPropertyDescription(string typeName, string propertyName)
        {
            // Throws NullReferenceException if no resource manager is set.
            CheckForDisposedObject();

            // Key shape "{0}_{1}_Description"; a missing key returns null.
            return ResourceManager.GetString(string.Format("{0}_{1}" + PG_DESCRIPTION_LOOKUP_POSTFIX, typeName, propertyName));
        }

        /// <summary>
        /// Sets the description for a given property.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which the
        /// description will be associated.</param>
        /// <param name="description">The new description string.</param>
        public virtual void SetPropertyDescription(string parameterName, string description)
        {
            // A null description is stored as a DescriptionAttribute holding null rather than
            // being skipped.
            CheckForDisposedObject();

            // The cast is redundant; description is already a string.
            this.SetAttribute(parameterName, new DescriptionAttribute((string)description));
        }

        /// <summary>
        /// Gets the property category from the currently-configured resource manager.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property category from the currently-configured resource manager.</returns>
        protected virtual string GetPropertyCategory(string propertyName)
        {
            // Uses the runtime type name as the key prefix.
            return GetPropertyCategory(GetType().Name, propertyName);
        }

        /// <summary>
        /// Gets the property name from the currently-configured resource manager.
        /// </summary>
        /// <param name="typeName">The name of the configuration type.</param>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property name from the currently-configured resource manager.</returns>
        protected virtual string GetPropertyCategory(string typeName, string propertyName)
        {
            // Throws NullReferenceException if no resource manager is set.
            CheckForDisposedObject();

            // Key shape "{0}_{1}_Category"; a missing key returns null.
            return ResourceManager.GetString(string.Format("{0}_{1}" + PG_CATEGORY_LOOKUP_POSTFIX, typeName, propertyName));
        }

        /// <summary>
        /// Gets the property order from the currently-configured resource manager.
        /// </summary>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property order from the currently-configured resource manager,
        /// or null if one does not exist.</returns>
        protected virtual string GetPropertyOrder(string propertyName)
        {
            // Uses the runtime type name as the key prefix.
            return GetPropertyOrder(GetType().Name, propertyName);
        }

        /// <summary>
        /// Gets the property order from the currently-configured resource manager.
        /// </summary>
        /// <param name="typeName">The name of the configuration type.</param>
        /// <param name="propertyName">The name of the property to get.</param>
        /// <returns>The property name from the currently-configured resource manager,
        /// or null if one does not exist.</returns>
        protected virtual string GetPropertyOrder(string typeName, string propertyName)
        {
            // Throws NullReferenceException if no resource manager is set.
            CheckForDisposedObject();

            // Key shape "{0}_{1}_Order"; InitializeDisplayData passes a category as the second
            // part, not a property name.
            return ResourceManager.GetString(string.Format("{0}_{1}_Order", typeName, propertyName));
        }
        #endregion
        #region IPropertyDisplay Members

        /// <summary>
        /// Call this method when you want to indicate that no GUI control associated with 
        /// this object needs to be updated.
        /// </summary>
        /// <remarks>
        /// This is useful for controls whose behavior would be disrupted during
        /// the call to the PropertyValueChanged event handlers, such as a combobox
        /// dropdown.
        /// </remarks>
        protected virtual void OnPropertyValueChanged()
        {
            // Goes through the executeRules overload with true but passes no property name, so
            // ExecuteRules(null) runs all rules with no modified-property context.
            this.OnPropertyValueChanged(new PropertyValueChangedEventArgs());
        }

        /// <summary>
        /// Call this method when you want to indicate that one of the properties of this
        /// object has changed because of an internal action, and not because of a change
        /// by the user to the SmartPropertyGrid or some other control.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <remarks>
        /// This method notifies the SmartPropertyGrid that this property changed, so that
        /// the SPG can perform any necessary on-screen updates.
        /// It also executes any rules that are associated with this property change.
        /// This method is recursive,however, so it will execute all rules that are associated
        /// with changes that this rule makes, and any rules that are associated with those
        /// changes, and so on.
        /// </remarks>
        protected virtual void OnPropertyValueChanged(string propertyName)
        {
            // The only overload that passes a property name through to ExecuteRules, so
            // sub-configurations get a "Type.Property" name.
            this.OnPropertyValueChanged(
                new PropertyValueChangedEventArgs(propertyName),
                propertyName);
        }

        /// <summary>
        /// Call this method when you want to indicate that one of the properties of this 
        /// object has changed because of a change by the user to the SmartPropertyGrid 
        /// or some other control.
        /// </summary>
        /// <param name="e">A PropertyValueChangedEventArgs object</param>
        /// <remarks>
        /// This method notifies the SmartPropertyGrid that this property changed, so that
        /// the SPG can perform any necessary on-screen updates.
        /// It also executes any rules that are associated with this property change.
        /// This method is recursive,however, so it will execute all rules that are associated
        /// with changes that this rule makes, and any rules that are associated with those
        /// changes, and so on.
        /// </remarks>
        protected virtual void OnPropertyValueChanged(
            PropertyValueChangedEventArgs e)
        {
            // Rules run, but the property name in e is not passed to ExecuteRules, so children see
            // no modified-property name.
            this.OnPropertyValueChanged(e, true);
        }

        /// <summary>
        /// Call this method when you want to indicate that one of the properties of this 
        /// object has changed because of a change by the user to the SmartPropertyGrid 
        /// or some other control.
        /// </summary>
        /// <param name="e">A PropertyValueChangedEventArgs object</param>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <remarks>
        /// This method notifies the SmartPropertyGrid that this property changed, so that
        /// the SPG can perform any necessary on-screen updates.
        /// It also executes any rules that are associated with this property change.
        /// This method is recursive,however, so it will execute all rules that are associated
        /// with changes that this rule makes, and any rules that are associated with those
        /// changes, and so on.
        /// </remarks>
        protected virtual void OnPropertyValueChanged(
            PropertyValueChangedEventArgs e,
            string propertyName)
        {
            // Keeps executeRules on while supplying the name used for rule context.
            this.OnPropertyValueChanged(e, true, propertyName);
        }

        /// <summary>
        /// Call this method when you want to indicate that one of the properties of this 
        /// object has changed because of a change by the user to the SmartPropertyGrid 
        /// or some other control.
        /// </summary>
        /// <param name="e">A PropertyValueChangedEventArgs object</param>
        /// <param name="executeRules">A boolean value indicating whether
        /// to execute all rules associated with this change (if true),
        /// or to ignore all rules associated with this change (if false).
        /// </param>
        /// <remarks>
        /// This method notifies the SmartPropertyGrid that this property changed, so that
        /// the SPG can perform any necessary on-screen updates.
        /// It also executes any rules that are associated with this property change
        /// if the executeRules parameter indicates that rules should be evaluated.
        /// This method is recursive, so it will execute all rules that are associated
        /// with changes that this rule makes, and any rules that are associated with those
        /// changes, and so on,
        /// if the executeRules parameter indicates that rules should be evaluated.
        /// </remarks>
        protected virtual void OnPropertyValueChanged(
            PropertyValueChangedEventArgs e,
            bool executeRules)
        {
            // Passing null means rules run without a modified-property name.
            OnPropertyValueChanged(e, executeRules, null);
        }

        /// <summary>
        /// Call this method when you want to indicate that one of the properties of this 
        /// object has changed because of a change by the user to the SmartPropertyGrid 
        /// or some other control.
        /// </summary>
        /// <param name="e">A PropertyValueChangedEventArgs object</param>
        /// <param name="executeRules">A boolean value indicating whether
        /// to execute all rules associated with this change (if true),
        /// or to ignore all rules associated with this change (if false).
        /// </param>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <remarks>
        /// This method notifies the SmartPropertyGrid that this property changed, so that
        /// the SPG can perform any necessary on-screen updates.
        /// It also executes any rules that are associated with this property change
        /// if the executeRules parameter indicates that rules should be evaluated.
        /// This method is recursive, so it will execute all rules that are associated
        /// with changes that this rule makes, and any rules that are associated with those
        /// changes, and so on,
        /// if the executeRules parameter indicates that rules should be evaluated.
        /// </remarks>
        protected virtual void OnPropertyValueChanged(
            PropertyValueChangedEventArgs e,
            bool executeRules,
            string propertyName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Rules run before listeners hear of the change, so listeners see values already
            // adjusted by any rules.
            if (executeRules)
            {
                // Execute rules associated with this property.
                // If this property has no rules assigned to it,
                // then none will run.
                ExecuteRules(propertyName);
            }

            // Notify listeners that this configuration object has changed
            RaisePropertyValueChangedEvent(e);

            // Notify any listeners that any sub-configuration has changed
            SubPropertyValueChangedEventArgs subEvent = 
                new SubPropertyValueChangedEventArgs(this,
                e.PropertyName,
                e.OldValue,
                e.NewValue);
            // Every own-property change is also sent up as a sub-property change with this as the
            // source, so a parent listening to SubPropertyValueChanged sees it even when no child
            // changed.
            OnSubPropertyValueChanged(subEvent);
        }

        /// <summary>
        /// Raises the <see cref="PropertyValueChanged"/> event.
        /// </summary>
        /// <param name="e">The arguments to pass.</param>
        protected void RaisePropertyValueChangedEvent(PropertyValueChangedEventArgs e)
        {
            // Null means no handlers; the event is read twice, so a handler removed on another
            // thread between the check and the call could leave it null.
            if (this.PropertyValueChanged != null)
            {
                // Handlers run in order on the calling thread; an exception from one stops the
                // rest and propagates to the caller.
                PropertyValueChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SubPropertyValueChanged"/> event.
        /// </summary>
        /// <param name="e">The arguments to pass.</param>
        protected void RaiseSubPropertyValueChangedEvent(SubPropertyValueChangedEventArgs e)
        {
            // Same pattern as RaisePropertyValueChangedEvent.
            if (this.SubPropertyValueChanged != null)
            {
                // This is how the change climbs the tree: the parent handler added in
                // InitializeSubConfiguration is one of these subscribers.
                SubPropertyValueChanged(this, e);
            }
        }

        /// <summary>
        /// Called when <see cref="OnSubPropertyValueChanged"/> is called.
        /// </summary>
        /// <remarks>
        /// Derived classes must call the base implementation of this method,
        /// or the <see cref="SubPropertyValueChanged"/> event will not be
        /// raised.
        /// </remarks>
        /// <param name="e">The arguments passed into this method.</param>
        protected virtual void OnSubPropertyValueChanged(SubPropertyValueChangedEventArgs e)
        {
            // Overrides that skip the base call stop bubbling to every ancestor.
            RaiseSubPropertyValueChangedEvent(e);
        }
        #endregion
        #region ISerializable Members

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration{T}"/> class
        /// by deserializing it from a <see cref="SerializationInfo"/> instance.
        /// </summary>
        /// <param name="info">A <see cref="SerializationInfo"/> instance.</param>
        /// <param name="context">A <see cref="StreamingContext"/> instance.</param>
        protected Configuration(
            SerializationInfo info,
            StreamingContext context)
        {
            // Only SerializationException is absorbed; an unsupported version or a bad cast of the
            // parent still propagates.
            try
            {
                // A missing version entry throws SerializationException, which leaves a non-clone
                // with no parent rather than failing.
                int version = info.GetInt32(SERIALIZATION_IDENTIFIER);
                // Stays null when the version branches are skipped, which only happens when the
                // else branch throws.
                object parentValue = null;
                // The exact current version is accepted without asking the helper; other versions
                // are accepted if the helper reports them supported.
                if (version == SERIALIZATION_VERSION || SerializationHelper.IsVersionSupported(
                    info,
                    SERIALIZATION_IDENTIFIER,
                    SERIALIZATION_VERSION))
                {
                    // Read as an untyped value first so a placeholder object can be recognised
                    // before the cast to T.
                    parentValue = SerializationHelper.GetValueManaged(
                        info,
                        SERIALIZATION_PARENT);
                    // A missing entry here throws SerializationException and falls into the catch,
                    // which resets m_isClone but leaves m_isDisposed as read so far.
                    m_isClone = SerializationHelper.GetValueManaged<bool>(info, SERIALIZATION_IS_CLONE);
                    // A configuration serialized after disposal comes back marked disposed, and
                    // Dispose will then skip its cascade.
                    m_isDisposed = SerializationHelper.GetValueManaged<bool>(info, SERIALIZATION_IS_DISPOSED);
                }
                else if (version == 1)
                {
                    // Version 1 data has the parent and clone flag but no disposed flag.
                    parentValue = SerializationHelper.GetValueManaged(
                        info,
                        SERIALIZATION_PARENT);
                    // Version 1 has no disposed flag, so it is forced false.
                    m_isClone = SerializationHelper.GetValueManaged<bool>(info, SERIALIZATION_IS_CLONE);
                    // Explicit even though false is the default, so the two branches read alike.
                    m_isDisposed = false;
                }
                else
                {
                    // Unsupported version
                    throw new UnsupportedObjectVersionException(GetType(), version);
                }

                // Check to see if it is a placeholder
                if (parentValue is IMissingPlugin)
                {
                    // A placeholder for an unavailable plugin is replaced with default(T), so the
                    // parent reads as null instead of failing the cast.
                    m_parent = default(T);
                }
                else
                {
                    // Throws InvalidCastException if the stored parent is of another type; that is
                    // not caught here.
                    m_parent = (T)parentValue;
                }
            }
            catch (SerializationException exception)
            {
                // On a serialization failure the object keeps going as an unparented non-clone;
                // the failure only reaches the trace output.
                m_isClone = false;
                m_parent = default(T);

                // The message goes only to trace listeners.
                Trace.WriteLine(exception.Message);
            }
            finally
            {
                // Create the dynamic attribute manager and rule engine manager.
                m_dynamicAttributeManager = new DynamicAttributeManager(this);
                // Runs in finally so the managers exist even when the constructor throws for an
                // unsupported version, although that object is never returned.
                m_rulesEngineManager = new RulesEngineManager(this);
            }
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> instance with the data needed to serialize this
        /// configuration object.
        /// </summary>
        /// <param name="info">A <see cref="SerializationInfo"/> instance.</param>
        /// <param name="context">A <see cref="StreamingContext"/> instance.</param>
        public virtual void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Runs before any value is added, so the helper can prepare info for this object
            // first.
            SerializationHelper.Initialize(this, info);

            // We represent version 2
            SerializationHelper.AddValueManaged(
                info, 
                SERIALIZATION_IDENTIFIER, 
                SERIALIZATION_VERSION);
            // The parent is serialized with this object, so serializing a child also pulls its
            // parent's graph into the stream.
            SerializationHelper.AddValueManaged(info, SERIALIZATION_PARENT, m_parent);
            // The three names written here must match those read in the serialization constructor;
            // renaming one breaks reading of existing data.
            SerializationHelper.AddValueManaged(info, SERIALIZATION_IS_CLONE, m_isClone);
            // Writing the disposed flag is what lets a version 2 reader restore it.
            SerializationHelper.AddValueManaged(info, SERIALIZATION_IS_DISPOSED, m_isDisposed);
        }
        #endregion
        #region IDeserializationCallback Members
        /// <summary>
        /// Gets whether the <see cref="OnObjectDeserializationComplete"/> method
        /// has completed for this configuration object.
        /// </summary>
        [Browsable(false)]
        public bool IsObjectDeserializationComplete
        {
            // Set only once, by OnObjectDeserializationComplete; nothing here clears it.
            get { return m_isObjectDeserializationComplete; }
        }

        /// <summary>
        /// Called when deserialization is complete.
        /// Configuration&lt;T&gt; classes should implement this method to run routines that
        /// need to be run after all objects in the graph have been descrialized.
        /// </summary>
        /// <remarks>
        /// <para>
        /// When the <see cref="Configuration&lt;T&gt;"/> end of the inheritance chain has completed
        /// deserialization, the <see cref="OnDeserialization"/> method is called to allow for any
        /// "clean-up" needed, such as re-establishing relationships among objects that needed to
        /// wait until all of the other objects were deserialized.
        /// </para>
        /// <para>
        /// Inheriting classes should be sure to call the base class implementation of this method
        /// at some point in their own inherited implementation for the entire inheritance chain
        /// to be called.
        /// </para>
        /// </remarks>
        protected virtual void OnObjectDeserializationComplete()
        {
            // Sets a flag only; nothing is cascaded to sub-configurations here, unlike
            // OnDeserializationComplete.
            CheckForDisposedObject();

            // Check if one has not been deserialized already.
            if (!this.IsObjectDeserializationComplete)
            {
                // A repeated call is harmless because the flag is already true.
                m_isObjectDeserializationComplete = true;
            }
        }

        /// <summary>
        /// Called when deserialization is complete.
        /// Configuration&lt;T&gt; implements this method to call
        /// the internal <see cref="OnObjectDeserializationComplete"/> method.
        /// Inheriting classes should instead implement the
        /// <see cref="OnObjectDeserializationComplete"/> method itself.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Configuration&lt;T&gt; classes should <em>not</em> implement this method.  Instead,
        /// they should implement the <see cref="OnObjectDeserializationComplete"/> method.
        /// </para>
        /// </remarks>
        /// <param name="sender">The sender of the deserialization event</param>
        public void OnDeserialization(object sender)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Execute the internal deserialization callback
            OnObjectDeserializationComplete();
        }
        #endregion
        #region IDisplayAttributes Members
        /// <summary>
        /// Gets the display category for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get a category.</param>
        /// <returns>
        /// <para>
        /// The category for the parameter, if one has been set.
        /// If no category has been set, then it returns a
        /// category of "<em>Misc</em>".
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public CategoryAttribute GetDisplayCategory(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null, not a "Misc" category, when no CategoryAttribute is stored; the cast
            // throws only if GetAttribute returns something that is not a CategoryAttribute.
            return (CategoryAttribute)GetAttribute(
                parameterName,
                typeof(CategoryAttribute));
        }

        /// <summary>
        /// Sets the display category for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set a category.</param>
        /// <param name="category">The new category to assign to the parameters.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayCategory(string parameterName, string category)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // A null category is passed straight to the CategoryAttribute constructor.
            SetAttribute(
                parameterName,
                new CategoryAttribute(category));
        }

        /// <summary>
        /// Gets the Display Enabled status for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get the Display Enabled status.</param>
        /// <returns>
        /// <para>
        /// The Display Enabled status for the parameter, if one has been set.
        /// If no Display Enabled status has been set, then it returns true.
        /// </para>
        /// <para>
        /// Note that it must return a Display Enabled status, because this method is called
        /// *every* time a GUI control is drawn on-screen.  Therefore, it must always return
        /// a value, or else errors will occur during GUI drawing.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public IDisplayEnabledAttribute GetDisplayEnabled(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null when nothing is stored, and the lookup matches by interface, so any
            // attribute implementing IDisplayEnabledAttribute counts.
            return (IDisplayEnabledAttribute)GetAttribute(
                parameterName,
                typeof(IDisplayEnabledAttribute));
        }

        /// <summary>
        /// Sets the Display Enabled status for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set the Display Enabled status.</param>
        /// <param name="enabled">The boolean value indicating whether the
        /// Display Enabled status should be set to true or false.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayEnabled(string parameterName, bool enabled)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Adds through the attribute manager; whether it replaces an earlier value depends on
            // that manager.
            SetAttribute(parameterName,
                         new DisplayEnabledAttribute(enabled));
        }

        /// <summary>
        /// Gets the display name for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get a name.</param>
        /// <returns>
        /// <para>
        /// The display name for the parameter, if one has been set.
        /// If no display name has been set, then it returns a
        /// display name that is empty.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public DisplayNameAttribute GetDisplayName(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null when no DisplayNameAttribute is stored.
            return (DisplayNameAttribute)GetAttribute(
                parameterName,
                typeof(DisplayNameAttribute));
        }

        /// <summary>
        /// Sets the display name for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set a name.</param>
        /// <param name="name">The new name to assign to the parameters.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayName(string parameterName, string name)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Also used by InitializeDisplayData for the class and each property.
            SetAttribute(
                parameterName,
                new DisplayNameAttribute(name));
        }

        /// <summary>
        /// Gets the display order for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get a order.</param>
        /// <returns>
        /// <para>
        /// The display order for the parameter, if one has been set.
        /// If no display order has been set, then it returns -1.
        /// </para>
        /// <para>
        /// Note that it must return a display order, because this method is called
        /// *every* time a GUI control is drawn on-screen.  Therefore, it must always return
        /// a value, or else errors will occur during GUI drawing.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public IDisplayOrderAttribute GetDisplayOrder(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null, not -1, when no IDisplayOrderAttribute is stored.
            return (IDisplayOrderAttribute)GetAttribute(
                parameterName,
                typeof(IDisplayOrderAttribute));
        }

        /// <summary>
        /// Sets the display order for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set a order.</param>
        /// <param name="order">The order number to assign to the parameter.
        /// Orders should be assigned from 0 to whatever.  Negative numbers cause errors
        /// in the SmartPropertyGrid.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayOrder(string parameterName, int order)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Any int is accepted here, negatives included.
            SetAttribute(parameterName,
                         new DisplayOrderAttribute(order));
        }

        /// <summary>
        /// Gets the display value for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get a value.</param>
        /// <returns>
        /// <para>
        /// The display value for the parameter, if one has been set.
        /// If no display value has been set, then it returns null.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public IDisplayValueAttribute GetDisplayValue(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null when nothing is stored.
            return (IDisplayValueAttribute)GetAttribute(
                parameterName,
                typeof(IDisplayValueAttribute));
        }

        /// <summary>
        /// Sets the display value for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set a value.</param>
        /// <param name="value">The value to assign to the parameter.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayValue(string parameterName, string value)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // A null value is stored as a DisplayValueAttribute holding null.
            SetAttribute(parameterName,
                         new DisplayValueAttribute(value));
        }

        /// <summary>
        /// Gets the Visible status for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get the Visible status.</param>
        /// <returns>
        /// <para>
        /// The Visible status for the parameter, if one has been set.
        /// If no Visible status has been set, then it returns true.
        /// </para>
        /// <para>
        /// Note that it must return a Visible status, because this method is called
        /// *every* time a GUI control is drawn on-screen.  Therefore, it must always return
        /// a value, or else errors will occur during GUI drawing.
        /// </para>
        /// </returns>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="GetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public IDisplayVisibleAttribute GetDisplayVisible(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Returns null when nothing is stored.
            return (IDisplayVisibleAttribute)GetAttribute(
                parameterName,
                typeof(IDisplayVisibleAttribute));
        }

        /// <summary>
        /// Sets the Visible status for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set the Visible status.</param>
        /// <param name="visible">The boolean value indicating whether the
        /// Visible status should be set to true or false.</param>
        /// <remarks>
        /// This is really just a wrapper around the <see cref="SetAttribute"/> method,
        /// included for convenience and a good place to apply XmlDoc comments.
        /// </remarks>
        public void SetDisplayVisible(string parameterName, bool visible)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Adds through the attribute manager.
            SetAttribute(parameterName,
                         new DisplayVisibleAttribute(visible));
        }
        #endregion
        #region IDynamicAttributes Members

        /// <summary>
        /// Gets or sets the manager class that implements <see cref="IDynamicAttributeManager"/>.
        /// </summary>
        [Browsable(false)]
        public IDynamicAttributeManager DynamicAttributeManager
        {
            get
            {
                // Null only if a caller assigned null; every constructor creates one.
                CheckForDisposedObject();

                return m_dynamicAttributeManager;
            }
            set
            {
                // Replacing the manager drops every attribute held by the old one, including those
                // from InitializeDisplayData.
                CheckForDisposedObject();

                // A null value makes GetAttributes and SetAttribute throw
                // InvalidOperationException.
                m_dynamicAttributeManager = value;
            }
        }

        /// <summary>
        /// Get an attribute for the specified parameter.  The type is
        /// given by the attributeType parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get the specified attribute.</param>
        /// <param name="attributeType">The type of attribute that you want to get for the
        /// specified parameter.</param>
        /// <returns>The attribute.  Null if none was found of the specified type.</returns>
        public virtual Attribute GetAttribute(string parameterName, Type attributeType)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Null is returned when the parameter has no attributes or none match.
            Attribute matchingAttribute = null;
            // Goes through the virtual GetAttributes, so an override changes what can be found
            // here.
            List<Attribute> attributes = this.GetAttributes(parameterName);
            // A null list from the manager means the parameter is unknown and yields null.
            if (attributes != null)
            {
                // The first match in list order wins, so if several attributes of the same type
                // are stored, the earliest is returned.
                foreach (Attribute attribute in attributes)
                {
                    // Matches the exact type, an implemented interface or a base class, so asking
                    // for an interface finds any implementation of it.
                    if (IsTypeOf(attribute.GetType(), attributeType))
                    {
                        // attributeType must be the requested type or one of its bases or
                        // interfaces.
                        matchingAttribute = attribute;
                        // Stops at the first match; later attributes of the same type are ignored.
                        break;
                    }
                }
            }
            return matchingAttribute;
        }

        /// <summary>
        /// Recursively searches the interfaces implemented by a type for a certain type.
        /// </summary>
        /// <param name="typeToTest">The type to test.</param>
        /// <param name="typeToLookFor">The type we are looking for.</param>
        /// <returns>True if the type (or one of its interfaces) was found.</returns>
        private bool IsTypeOf(Type typeToTest, Type typeToLookFor)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Used only for type walking; the result does not depend on this instance.
            bool result = false; // it's okay to assume not found.
            // Reference equality of Type objects is exact-type equality.
            if (typeToTest == typeToLookFor)
            {
                // An exact match returns without walking interfaces or base types.
                result = true;
            }
            else
            {
                // Test all the interfaces
                foreach (Type iFace in typeToTest.GetInterfaces())
                {
                    // Each interface is searched recursively along its own inherited interfaces.
                    if (IsTypeOf(iFace, typeToLookFor))
                    {
                        // Any one interface match is enough.
                        result = true;
                        // Stops at the first match.
                        break;
                    }
                }
                // If we couldn't find it yet, check the base type.
                if (!result && typeToTest.BaseType != null)
                {
                    // Walks up to object, whose BaseType is null, which ends the recursion.
                    result = IsTypeOf(typeToTest.BaseType, typeToLookFor);
                }
            }
            // False when the whole hierarchy was searched with no match.
            return result;
        }

        /// <summary>
        /// Get the list of attributes for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// get the specified attribute.</param>
        /// <returns>The attribute.  Null if the parameter wasn't found.</returns>
        public virtual List<Attribute> GetAttributes(string parameterName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Only reachable after a caller assigned null to DynamicAttributeManager; constructors
            // always set one.
            if (m_dynamicAttributeManager == null)
            {
                // A missing manager is an exception, not an empty list.
                throw new InvalidOperationException("DynamicAttributeManager not set.");
            }

            // The manager's own list is returned, so callers may see later changes to it.
            return m_dynamicAttributeManager.GetAttributes(parameterName);
        }

        /// <summary>
        /// Set or add an attribute for the specified parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter for which you want to
        /// set the specified attribute.</param>
        /// <param name="attribute">The attribute associated with the parameter.</param>
        public virtual void SetAttribute(string parameterName, Attribute attribute)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Same guard as GetAttributes.
            if (m_dynamicAttributeManager == null)
            {
                // A missing manager is an exception, not a silent no-op.
                throw new InvalidOperationException("DynamicAttributeManager not set.");
            }

            // A null attribute is passed to the manager unchecked.
            m_dynamicAttributeManager.SetAttribute(parameterName, attribute);
        }
        #endregion
        #region IRulesEngine Members

        /// <summary>
        /// Execute any rules associated with the initialization of this configuration object.
        /// </summary>
        public virtual void ExecuteInitializationRules()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Checked before the reentrancy flag so a null manager never leaves the flag set.
            if (m_rulesEngineManager == null)
            {
                throw new InvalidOperationException("RulesEngineManager not set.");
            }
            // The flag blocks reentry from rules that change properties and so call back into this
            // object.
            if (!ExecutingRules)
            {
                // Set before running so property changes made by the rules do not start another
                // run.
                ExecutingRules = true;
                try
                {
                    // The flag is cleared below even if a rule throws.
                    m_rulesEngineManager.ExecuteInitializationRules();
                }
                finally
                {
                    // Cleared after the run but before children run, so rules triggered by children
                    // can run here again.
                    ExecutingRules = false;
                }
            }

            // Execute initialization rules on all sub-configurations.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Children always get initialization rules, even when this object's own run was
                // skipped because it was already executing.
                subConfiguration.ExecuteInitializationRules();
            }
        }

        /// <summary>
        /// Explicitly execute the rules associated with this configuration object.
        /// </summary>
        public virtual void ExecuteRules()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Same guard as ExecuteInitializationRules.
            if (m_rulesEngineManager == null)
            {
                throw new InvalidOperationException("RulesEngineManager not set.");
            }
            // A reentrant call from within a rule returns at once; children are not visited
            // either.
            if (!ExecutingRules)
            {
                // Set before running to block recursion from property changes made by the rules.
                ExecutingRules = true;
                try
                {
                    // The flag is cleared below even if a rule throws.
                    m_rulesEngineManager.ExecuteRules();
                }
                finally
                {
                    // Cleared before the children run, so their rules can trigger this object's rules
                    // again.
                    ExecutingRules = false;
                }
                // Children run after this object's rules, so they see values this object's rules
                // already changed.
                foreach (IConfiguration subConfiguration in SubConfigurations)
                {
                    // build up the fully qualified property name to the parent.
                    string fullyQualifiedParentPropertyName = null;
                    // A null name is passed through, so a run started by the parameterless call
                    // gives children no context.
                    if (m_modifiedPropertyName != null)
                    {
                        // Qualified with this type's name only, e.g. "FooConfig.Channel"; a
                        // grandchild sees its parent's qualified name, not the full path.
                        fullyQualifiedParentPropertyName =
                            string.Format("{0}.{1}", this.GetType().Name, m_modifiedPropertyName);
                    }
                    // The child stores this as its own modified property name while its rules run.
                    subConfiguration.ExecuteRules(fullyQualifiedParentPropertyName);
                }
            }
        }

        /// <summary>
        /// Explicitly execute the rules associated with this configuration object.
        /// </summary>
        public virtual void ExecuteRules(string modifiedPropertyName)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // When rules are already running, the name is not stored and nothing runs, so the call
            // is dropped.
            if (!ExecutingRules)
            {
                // Stored for the duration of the run so ExecuteRules can build the qualified name
                // for children.
                m_modifiedPropertyName = modifiedPropertyName;
                // Calls the virtual parameterless overload, so a derived override runs with the
                // name in place.
                this.ExecuteRules();
                // Not restored if ExecuteRules throws, so a stale name could leak into the next
                // parameterless run.
                m_modifiedPropertyName = null;
            }
        }

        /// <summary>
        /// Determines whether the rules engine is executing any rules associated
        /// with this configuration object.
        /// </summary>
        [Browsable(false)]
        public bool ExecutingRules
        {
            // Public, so outside code can read whether a rules run is in progress.
            get
            {
                CheckForDisposedObject();

                return this.m_executingRules;
            }
            // Public, so outside code can set this to suppress rule runs; it must clear it again
            // or every later run is skipped.
            set
            {
                CheckForDisposedObject();

                // A plain bool without locking; concurrent runs on different threads are not
                // coordinated.
                m_executingRules = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the property that was 
        /// modified to cause <see cref="ExecuteRules"/>
        /// to be executed on this configuration object.
        /// </summary>
        [Browsable(false)]
        protected string ModifiedPropertyName
        {
            // Null outside a run started by ExecuteRules(string).
            get
            {
                CheckForDisposedObject();

                return this.m_modifiedPropertyName;
            }
            // Setting it outside a run affects the qualified name handed to children on the next
            // parameterless ExecuteRules.
            set
            {
                CheckForDisposedObject();

                // ExecuteRules(string) overwrites and then clears this.
                this.m_modifiedPropertyName = value;
            }
        }

        /// <summary>
        /// Gets or sets the manager class that implements <see cref="IRulesEngineManager"/>.
        /// </summary>
        [Browsable(false)]
        public IRulesEngineManager RulesEngineManager
        {
            // Null only if a caller assigned null.
            get
            {
                CheckForDisposedObject();

                return m_rulesEngineManager;
            }
            // A null value makes both ExecuteRules methods throw InvalidOperationException.
            set
            {
                CheckForDisposedObject();

                // Replacing the manager does not re-run initialization rules.
                m_rulesEngineManager = value;
            }
        }
        #endregion
        #region IExportableToXml Members

        /// <summary>
        /// XMLs the specified parent node.
        /// Adds additional information to this output depending
        /// on the content of the configuration object.
        /// </summary>
        /// <param name="parentNode">The parent node where the <see cref="Configuration&lt;T&gt;"/>
        /// will append its XML data.</param>
        public virtual void ToXml(XmlNode parentNode)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // parentNode must belong to a document; an XmlDocument itself has a null OwnerDocument
            // and would fail in ToXml(XmlDocument) or AppendChild.
            XmlElement thisNode = ToXml(parentNode.OwnerDocument);
            // When the document overload returns null, as the base does, neither this object nor
            // any of its children are written.
            if (thisNode != null)
            {
                // Appended before the children, so child elements nest inside it in
                // sub-configuration order.
                parentNode.AppendChild(thisNode);

                // Walk project data subconfigurations
                foreach (IConfiguration subConfiguration in SubConfigurations)
                {
                    // Force an encapsulting type to serialize its sub sub-configuration
                    ((IExportableToXml)subConfiguration).ToXml(thisNode);
                }
            }
        }

        /// <summary>
        /// Converts the default sub-configurations into an Xml representation.
        /// </summary>
        /// <param name="doc">The document in which to use as the origin of all XML.</param>
        /// <returns>The <see cref="Configuration&lt;T&gt;"/> as an XmlNode.  If
        /// not overriden, then null will be returned.</returns>
        public virtual XmlElement ToXml(XmlDocument doc)
        {
            // A derived class must override this to produce any XML; otherwise its whole subtree
            // is skipped by ToXml(XmlNode).
            return null;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose of all resources used by the <see cref="Configuration&lt;T&gt;"/>
        /// instance.
        /// </summary>
        public virtual void Dispose()
        {
            // Only the first call cascades; later calls just set the flag again.
            if (!IsDisposed)
            {
                // First, dispose of all subconfigurations
                // to ensure that their disposal logic is called.
                foreach (IConfiguration subConfiguration in SubConfigurations)
                {
                    // Unhooked before disposal so events raised by a child while it disposes no
                    // longer reach this object.
                    UninitializeSubConfiguration(subConfiguration);
                    ((IDisposable)subConfiguration).Dispose();
                }
                // Children are released only after all of them are disposed; an exception from one
                // child leaves the list intact and this object not marked disposed.
                m_subConfigurations.Clear();
            }

            // Set after the cascade, so the children can still be walked during disposal.
            m_isDisposed = true;
        }

        /// <summary>
        /// Gets whether this configuration object has been disposed.
        /// </summary>
        [Browsable(false)]
        public bool IsDisposed
        {
            // Also restored by version 2 deserialization, so a deserialized object may already
            // report true.
            get { return m_isDisposed; }
        }

        /// <summary>
        /// Hook for checking whether the configuration object has been disposed.
        /// This implementation performs no check.
        /// </summary>
        protected void CheckForDisposedObject()
        {
        }
        #endregion

        #region IReportable Members

        /// <summary>
        /// Gets an enumerable list of name-value pairs of item and 
        /// value, and marked as reportable.
        /// Each report level overrides for child settings.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<KeyValuePair<string, string>> NameValuePairs
        {
            get
            {
                // Check to see if this object has been disposed
                CheckForDisposedObject();

                // Built fresh each time, so every read walks the whole sub-configuration tree.
                return GenerateReportableNameValuePairs();
            }
        }

        /// <summary>
        /// Gets a multi-dimensional array of string data that should be 
        /// reported that is composed of the
        /// names and values of any tabular data members marked as reportable.
        /// Arrays have the format: [rows, columns]
        /// Rows and columns begin at 0
        /// Column 0 is the textual label of the data
        /// Column 1+ are the data columns
        /// Row 0 is typically the textual label of the columns
        /// </summary>
        [Browsable(false)]
        public string[,] TabularData
        {
            get
            {
                // Check to see if this object has been disposed
                CheckForDisposedObject();

                // Includes the data of every sub-configuration.
                List<string[]> data = GenerateReportableTabularData();

                // Determine the maximum number of columns in the collection of tables
                int maximumNumberOfColumns = 0;
                // Rows may have different lengths; the widest row sets the width of the array.
                foreach (string[] row in data)
                {
                    // An empty data list gives zero columns and a 0 by 0 array.
                    maximumNumberOfColumns = Math.Max(maximumNumberOfColumns, row.Length);
                }

                // Create and populate the final 2D array of data
                string[,] dataArray = new string[data.Count, maximumNumberOfColumns];
                // Row order is preserved from GenerateReportableTabularData.
                for (int i = 0; i < data.Count; i++)
                {
                    string[] row = data[i];
                    for (int j = 0; j < maximumNumberOfColumns; j++)
                    {
                        // Short rows are padded with empty strings, e.g. rows of 3 and 1 columns
                        // give a 2 by 3 array whose second row ends with two empty strings.
                        dataArray[i, j] = (j < row.Length) ? row[j] : string.Empty;
                    }
                }

                // A null row in the list would throw here or in the width loop.
                return dataArray;
            }

        }

        /// <summary>
        /// Gets an enumerable list of name-value pairs of item and 
        /// value, and marked as reportable.
        /// Each report level overrides for child settings.
        /// </summary>
        public virtual List<KeyValuePair<string, string>> GenerateReportableNameValuePairs()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Every block starts with a blank pair and then a header pair, so a reader can split
            // sections on the blank line.
            List<KeyValuePair<string, string>> nameValuePairs = new List<KeyValuePair<string, string>>();

            // The runtime type decides both the resource keys and the property list.
            Type thisType = GetType();

            // Get this type's nonindexed properties
            TypeConverter converter = GetTypeConverterForCurrentType();
            // Without property support the header is also skipped, but children are still added.
            if (converter.GetPropertiesSupported())
            {
                // First get the name (section header) of this data block.
                // We need to see if the class type has a valid name.
                string displayName = ResourceManager.GetString(thisType.Name + REPORT_NAME_LOOKUP_POSTFIX);
                // Throws NullReferenceException if no resource manager is set; the key shape is
                // "{Type}_Report".
                if (displayName == null)
                {
                    // Falls back to the bare type name when no localized report name exists.
                    displayName = thisType.Name;
                }
                // The separator pair has empty name and value.
                nameValuePairs.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
                // The header pair has the section name and an empty value.
                nameValuePairs.Add(new KeyValuePair<string, string>(displayName, string.Empty));

                // Now go through all the public properties of the type.
                // Note that we only do public properties, because only
                //  they get displayed.
                foreach (PropertyDescriptor propertyDescriptor in converter.GetProperties(this))
                {
                    // Non-browsable properties, including every [Browsable(false)] member of this
                    // class, are never reported.
                    if (propertyDescriptor.IsBrowsable == true)
                    {
                        // To be serialized, display-mode should not be 'skipped'
                        bool serializeProperty = true;
                        // Only the first IReportableAttribute is consulted; its DisplayMode
                        // decides.
                        foreach (Attribute currentAttribute in propertyDescriptor.Attributes)
                        {
                            // With no IReportableAttribute the property is reported.
                            if (currentAttribute is IReportableAttribute)
                            {
                                // Only Skip excludes the property; any other mode reports it.
                                serializeProperty = (((IReportableAttribute)currentAttribute).DisplayMode
                                    != DisplayMode.Skip);
                                break;
                            }
                        }

                        // displayName is reused from the section header here, so it is reassigned
                        // before use.
                        if (serializeProperty == true)
                        {
                            // Use the property converter to convert the property to a string
                            displayName = ResourceManager.GetString(thisType.Name + "_" + propertyDescriptor.Name + REPORT_NAME_LOOKUP_POSTFIX);
                            // Key shape "{Type}_{Property}_Report"; otherwise the descriptor's
                            // display name, which may come from the dynamic attributes.
                            if (displayName == null)
                            {
                                // Falls back to what the grid shows.
                                displayName = propertyDescriptor.DisplayName;
                            }
                            // The descriptor's own converter renders the value, so a null value
                            // may come back as an empty string rather than failing.
                            nameValuePairs.Add(new KeyValuePair<string, string>(displayName,
                                propertyDescriptor.Converter.ConvertToString(propertyDescriptor.GetValue(this))));
                        }
                    }
                }
            }

            // Children are appended after all of this object's pairs, each starting with its own
            // separator and header.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Depth-first, in sub-configuration order.
                nameValuePairs.AddRange(subConfiguration.GenerateReportableNameValuePairs());
            }

            // A new list each call, so callers may modify it freely.
            return nameValuePairs;
        }

        /// <summary>
        /// Grab a converter for the current type.
        /// </summary>
        /// <returns>The type converter declared on the current type, or an
        /// <see cref="ExpandableObjectConverter"/> if none can be created.</returns>
        protected TypeConverter GetTypeConverterForCurrentType()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // The runtime type, so a converter declared on a derived class is found.
            Type currentType = this.GetType();
            TypeConverter converter = null;

            // The inherit flag lets a converter declared on a base class apply too.
            object[] attribs = currentType.GetCustomAttributes(typeof(TypeConverterAttribute), true);
            // Only the first attribute found is used.
            if (attribs.Length > 0) // if there's any type converter attribute explicitely placed in the class ...
            {
                // The name is resolved with Type.GetType, which only finds types in the calling
                // assembly or mscorlib unless the name is assembly-qualified.
                string converterName = ((TypeConverterAttribute)attribs[0]).ConverterTypeName;
                // Any failure, including an unresolved type or a missing public parameterless
                // constructor, is swallowed and falls back to the default converter.
                try
                {
                    Type converterType = Type.GetType(converterName);
                    // Requires a public parameterless constructor; a converter that needs the
                    // property type as an argument falls back.
                    converter = (TypeConverter)(converterType.GetConstructor(new Type[] { }).Invoke(new object[] { }));
                }
                catch
                {
                }
            }

            // The fallback always supports GetProperties, so callers get the object's properties.
            if (converter == null)
            {
                // Then expandable object convertor is the default for non-tabular data type converters
                converter = new ExpandableObjectConverter();
            }
            // Never null.
            return converter;
        }

        /// <summary>
        /// Gets a multi-dimensional array of string data that should be 
        /// reported that is composed of the
        /// names and values of any tabular data members marked as reportable.
        /// Arrays have the format: [rows, columns]
        /// Rows and columns begin at 0
        /// Column 0 is the textual label of the data
        /// Column 1+ are the data columns
        /// Row 0 is typically the textual label of the columns
        /// </summary>
        public virtual List<string[]> GenerateReportableTabularData()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // The base contributes no rows of its own; it only gathers rows from children.
            List<string[]> data = new List<string[]>();

            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Depth-first in sub-configuration order; a child returning null would throw here.
                data.AddRange(subConfiguration.GenerateReportableTabularData());
            }
            // Empty when there are no sub-configurations.
            return data;
        }

        #endregion
        #region ToString
        /// <summary>
        /// Returns the <see cref="System.String"/> that represents the current
        /// <see cref="Configuration&lt;T&gt;"/> instance.  Can be overridden
        /// by consumers of the class to return more meaningful text.
        /// </summary>
        /// <returns>A <see cref="System.String"/> representing the current
        /// <see cref="Configuration&lt;T&gt;"/> instance.  This implementation
        /// returns an empty string.</returns>
        public override string ToString()
        {
            // An empty string keeps the grid from showing the type name as the value of an
            // expandable object.
            return string.Empty;
        }
        #endregion

        #region IValidator Members

        /// <summary>
        /// Validates all sub-configurations that support validation,
        /// recording the results in the given status.
        /// </summary>
        /// <param name="status">The status that collects the validation results.</param>
        public virtual void Validate(IValidatorStatus status)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // The base validates nothing itself; it only passes the status to each child that
            // supports validation.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Children that are not IValidator are skipped silently.
                IValidator validatorConfig = subConfiguration as IValidator;
                if (validatorConfig != null)
                {
                    // All children share one status object, so results accumulate.
                    validatorConfig.Validate(status);
                }
            }
        }

        #endregion

        #region IResetable Members

        /// <summary>
        /// Determines whether this configuration supports a given reset item,
        /// and resets that item if it is supported.
        /// Recursively calls any reset options on any sub-containers until all
        /// have been exhausted.
        /// </summary>
        /// <param name="resetOptions">The items to reset.</param>
        public virtual void Reset(ResetableItem[] resetOptions)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // The base resets nothing itself; the same options array goes to every child that
            // supports reset.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Children that are not IResetable are skipped.
                IResetable resetableConfig = subConfiguration as IResetable;
                if (resetableConfig != null)
                {
                    // A child may ignore items it does not support.
                    resetableConfig.Reset(resetOptions);
                }
            }
        }

        /// <summary>
        /// Returns a list of reset options that this control supports.
        /// </summary>
        [Browsable(false)]
        public ResetableItem[] SupportedResetOptions
        {
            get
            {
                // Check to see if this object has been disposed
                CheckForDisposedObject();

                // A fresh array each read.
                return GetSupportedResetOptions().ToArray();
            }
        }

        /// <summary>
        /// Returns a list of reset options that this control supports.
        /// This method collects the reset options of all sub-configurations.
        /// </summary>
        /// <returns>The collection of supported reset options.</returns>
        public virtual ResetableItemCollection GetSupportedResetOptions()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Only children's options are collected; overrides add their own.
            ResetableItemCollection allSettings = new ResetableItemCollection();
            // Walks children in order.
            foreach (IConfiguration subConfiguration in SubConfigurations)
            {
                // Children that are not IResetable contribute nothing.
                IResetable resetableConfig = subConfiguration as IResetable;
                if (resetableConfig != null)
                {
                    // Duplicates across children are passed to the collection unfiltered here.
                    allSettings.Add(resetableConfig.SupportedResetOptions);
                }
            }
            // Empty when no child supports reset.
            return allSettings;
        }

        #endregion

        #region IPropertyCollection Members

        /// <summary>
        /// Returns the available properties in this container and all child containers.
        /// Nested containers would be referred to as: ContainerLevel0.ContainerLevel1.ContainerLevel2.PropertyName
        /// </summary>
        public string[] GetPropertyNames()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Includes children.
            return GetPropertyNames(true);
        }

        /// <summary>
        /// Returns the available properties in this container and, optionally, all child containers.
        /// Nested containers would be referred to as: ContainerLevel0.ContainerLevel1.ContainerLevel2.PropertyName
        /// </summary>
        public virtual string[] GetPropertyNames(bool includeChildren)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Names are bare, with no container prefix, so the same name from two levels appears
            // twice.
            List<string> propertyNames = new List<string>();
            // Uses the same converter as the report, so non-browsable properties may be included
            // depending on the converter.
            TypeConverter converter = GetTypeConverterForCurrentType();
            // Without property support only children's names are returned.
            if (converter.GetPropertiesSupported())
            {
                // In converter order.
                foreach (PropertyDescriptor propertyDescriptor in converter.GetProperties(this))
                {
                    // Names only, not display names.
                    propertyNames.Add(propertyDescriptor.Name);
                }
            }
            // Children are appended after this object's names.
            if (includeChildren)
            {
                // Children that are not IPropertyCollection are skipped.
                foreach (object subConfig in SubConfigurations)
                {
                    IPropertyCollection collection = subConfig as IPropertyCollection;
                    if (collection != null)
                    {
                        // The flag is passed down, so the whole subtree is included.
                        propertyNames.AddRange(collection.GetPropertyNames(includeChildren));
                    }
                }
            }
            // A fresh array each call.
            return propertyNames.ToArray();
        }

        /// <summary>
        /// Looks in this object and then in children; a missing name returns null,
        /// indistinguishable from a null value.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Includes children.
            return GetPropertyValue(name, true);
        }

        /// <summary>
        /// A missing name returns null; use the out overload to tell a missing name from a null
        /// value.
        /// </summary>
        public object GetPropertyValue(string name, bool includeChildren)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Discarded, so a null result is ambiguous.
            bool found; // ignored
            // Delegates to the virtual overload.
            return GetPropertyValue(name, includeChildren, out found);
        }

        /// <summary>
        /// Search order is converter properties, then all instance properties by reflection, then
        /// children, stopping at the first match.
        /// </summary>
        public virtual object GetPropertyValue(string name, bool includeChildren, out bool found)
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Stays null when nothing matches.
            object val = null;
            // Set false up front so a caller always gets a defined value.
            found = false;

            // Look at the properties at this node.
            TypeConverter converter = GetTypeConverterForCurrentType();
            // A converter without property support skips straight to reflection.
            if (converter.GetPropertiesSupported())
            {
                // Names are compared case-sensitively.
                foreach (PropertyDescriptor propertyDescriptor in converter.GetProperties(this))
                {
                    // The first descriptor with the name wins.
                    if (propertyDescriptor.Name == name)
                    {
                        // Read through the descriptor, so any converter-supplied getter is used.
                        val = propertyDescriptor.GetValue(this);
                        // Set before breaking so the later steps are skipped.
                        found = true;
                        // Stops at the first match.
                        break;
                    }
                }
            }
            // Reflection here also reaches non-public and non-browsable properties of the runtime
            // type.
            if (!found) // not found in member properties: check implementation properties.
            {
                // Non-browsable, AND protected and internal (indirect Reflection)
                foreach (PropertyInfo propInfo in GetType().GetProperties(
                    BindingFlags.Public | BindingFlags.NonPublic | 
                    BindingFlags.Instance | BindingFlags.GetProperty))
                {
                    // An overloaded or hidden property may appear more than once; the first one
                    // returned wins.
                    if (propInfo.Name == name)
                    {
                        // GetGetMethod(true) returns a public or non-public getter, so only a
                        // property without a getter gives null.
                        MethodInfo method = propInfo.GetGetMethod(true);
                        // A property without a getter throws below instead of being read.
                        if (method != null)
                        {
                            // An exception from the getter is wrapped in
                            // TargetInvocationException.
                            val = method.Invoke(this, null);
                            // Set before breaking so children are not searched.
                            found = true;
                            // Stops at the first matching property.
                            break;
                        }
                        else
                        {
                            // Thrown rather than moving on to children, so a child's property of
                            // the same name is never reached.
                            string msg = String.Format(
                                "Get accessor for property {0} is null.  The get accessor is non-public or does not exist.", 
                                propInfo.Name);
                            // Raised from the caller's own search.
                            throw new InvalidOperationException(msg);
                        }
                    }
                }
            }
            // Children are searched only when nothing was found at this level.
            if (!found) // not found in implementation properties: check child containers, recursively
            {
                // Without children, a missing name returns null with found false.
                if (includeChildren)
                {
                    // In sub-configuration order; the first child that finds the name wins.
                    foreach (object subConfig in SubConfigurations)
                    {
                        // Children that are not IPropertyCollection are skipped.
                        IPropertyCollection collection = subConfig as IPropertyCollection;
                        if (collection != null)
                        {
                            // found is overwritten by each child, so it stays false when no child
                            // has the name.
                            val = collection.GetPropertyValue(name, includeChildren, out found);
                            // Stops on the first child that reports the name.
                            if (found)
                            {
                                // Later children are not searched.
                                break;
                            }
                        }
                    }
                }
            }
            // The value may be null even when found is true.
            return val;
        }

        #endregion
        #region IDeserializationCompleteCallback Members

        /// <summary>
        /// Gets whether the object's Deserialization Complete callback method has been called
        /// by a formatter.
        /// </summary>
        [Browsable(false)]
        public bool IsDeserializationComplete
        {
            get
            {
                // Set only once by OnDeserializationComplete; nothing here clears it.
                return m_isDeserializationComplete;
            }
        }

        /// <summary>
        /// This method is the implementation of the IDeserializationCompleteCallback interface's method:
        /// OnDeserializationComplete.  It is virtual so that derived classes can call their own
        /// OnDeserializationComplete method at the correct time.
        ///
        /// This is the preferred method to override, as the method is already implemented on the base
        /// class, thus simplifying overriding.
        /// </summary>
        /// <remarks>
        /// The formatter calls this method when the whole graph of object is deserialized, although
        /// each object feels the method call individually.  This is useful, for example, for populating
        /// InfoSets that are dependent on objects being deserialized before calculating.
        /// </remarks>
        public virtual void OnDeserializationComplete()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Check if one has not been deserialized already.
            if (!this.IsDeserializationComplete)
            {
                // Cascade the deserialization complete notice down the hierarchy.
                foreach (object subConfig in this.SubConfigurations)
                {
                    // Children get the notice before this object marks itself complete, so by the
                    // time the flag is true the whole subtree has been notified.
                    IDeserializationCompleteCallback deserializationCompleteCallback = subConfig as IDeserializationCompleteCallback;
                    // Children that do not implement the callback are skipped.
                    if (deserializationCompleteCallback != null)
                    {
                        // Each child guards itself with its own flag, so a child shared by two
                        // parents is processed once.
                        deserializationCompleteCallback.OnDeserializationComplete();
                    }
                }
                // Set only after the cascade; if a child throws, the flag stays false and a later
                // call retries all children.
                m_isDeserializationComplete = true;
            }
        }
        #endregion

        #region IInitializeConfigurationCallback Members

        /// <summary>
        /// The base only cascades to children; it has no guard against repeated calls, so each call
        /// re-runs every child's initialization.
        /// </summary>
        public virtual void InitializeConfiguration()
        {
            // Check to see if this object has been disposed
            CheckForDisposedObject();

            // Cascade the InitializeConfiguration call to contained objects
            foreach (object subConfig in this.SubConfigurations)
            {
                // Children that are not IInitializeConfigurationCallback are skipped.
                IInitializeConfigurationCallback initializeConfigurationCallback = subConfig as IInitializeConfigurationCallback;
                if (initializeConfigurationCallback != null)
                {
                    // Children are initialized in sub-configuration order.
                    initializeConfigurationCallback.InitializeConfiguration();
                }
            }
        }
        #endregion

        #region IConfiguration3 Members

        /// <summary>
        /// The base binds nothing itself; the first child returning a non-null type wins, and null
        /// means no child could bind it.
        /// </summary>
        public virtual Type BindToType(string assemblyName, string typeName)
        {
            // Stays null when there are no IConfiguration3 children.
            Type result = null;

            // Sub-configuration order decides which child wins when several can bind the same
            // name.
            foreach (IConfiguration subConfig in this.SubConfigurations)
            {
                // Children that are not IConfiguration3 are skipped.
                IConfiguration3 subConfig3 = subConfig as IConfiguration3;
                if (subConfig3 != null)
                {
                    // Children search their own subtrees the same way.
                    result = subConfig3.BindToType(assemblyName, typeName);
                    // A null result moves on to the next child.
                    if (result != null)
                    {
                        // no more processing required, this is our man.
                        break;
                    }
                }
            }
            // Null when no child bound the name.
            return result;
        }

        /// <summary>
        /// Same first-non-null search as BindToType, but through each child's RebindToType.
        /// </summary>
        public virtual Type RebindToType(string assemblyName, string typeName)
        {
            // Stays null when no IConfiguration3 child answers.
            Type result = null;

            // Sub-configuration order decides which child wins.
            foreach (IConfiguration subConfig in this.SubConfigurations)
            {
                // Children that are not IConfiguration3 are skipped.
                IConfiguration3 subConfig3 = subConfig as IConfiguration3;
                if (subConfig3 != null)
                {
                    // Children search their own subtrees.
                    result = subConfig3.RebindToType(assemblyName, typeName);
                    // A null result moves on to the next child.
                    if (result != null)
                    {
                        // no more processing required, this is our man.
                        break;
                    }
                }
            }
            // Null when no child could rebind.
            return result;
        }

        /// <summary>
        /// Bypasses the null-parent check done by the constructors, so any value, including null,
        /// is accepted, and the clone flag is left unchanged.
        /// </summary>
        public virtual void SetParentBecauseSomeoneForgot(T parent)
        {
            // Sub-configurations are not updated; only this object's parent changes.
            m_parent = parent;
        }
        #endregion
    }
}
