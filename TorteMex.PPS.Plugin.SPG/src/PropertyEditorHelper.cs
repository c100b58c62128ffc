/*
 * Attaches custom editing behavior to SmartPropertyGrid instances and keeps per-grid state in a
 * static map keyed by grid. The first grid registered into an empty map becomes the default that
 * the grid-less overloads act on. Registration hooks the grid's selection, property-creation,
 * in-place-control and validation events and registers the named editor feels. When the selection
 * changes, expanded nodes and the selected property are saved as '|'-joined name paths under the
 * outgoing object's type and restored for the incoming type. Attributes on created properties
 * decide multi-select hiding, viewer looks and initial expansion, and validation failures show a
 * tooltip that the next edit input hides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.Validation;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace TorteMex.PPS.Plugin.SPG
{
    /// <summary>
    /// Contains methods for enabling custom property editors
    /// on any property grid.
    /// </summary>
    public class PropertyEditorHelper
    {
        #region Classes
        /// <summary>
        /// Used to keep track of the state of the property editors.
        /// </summary>
        protected class PropertyGridState
        {
            /// <summary>
            /// Gets or sets the registered for events.
            /// </summary>
            /// <value>The registered for events.</value>
            public bool RegisteredForEvents
            {
                get { return m_registeredForEvents; }
                set { m_registeredForEvents = value; }
            }

            /// <summary>
            /// The tooltip.
            /// </summary>
            public ToolTip ToolTip
            {
                get { return m_toolTip; }
            }

            /// <summary>
            /// Caches the known type converters for PropertyGrids.
            /// </summary>
            public Dictionary<Type, TypeConverter> CachedTypeConverters
            {
                get { return m_cachedTypeConverters; }
            }

            /// <summary>
            /// The nodes saved for restoration at a later time.
            /// </summary>
            public Dictionary<Type, List<string>> SavedExpandedNodes
            {
                get { return m_savedExpandedNodes; }
            }

            /// <summary>
            /// The selected properties saved for restoration at a later time.
            /// </summary>
            public Dictionary<Type, string> SavedSelectedProperties
            {
                get { return m_savedSelectedProperties; }
            }

            /// <summary>
            /// The property initializers for each object type.
            /// </summary>
            public Dictionary<Type, IPropertyInitializer> Initializers
            {
                get { return m_initializers; }
            }

            /// <summary>
            /// Set to true right after the state is created at registration;
            /// UnregisterPropertyEditor only detaches the event handlers when this is set.
            /// </summary>
            private bool m_registeredForEvents = false;
            /// <summary>
            /// One tooltip per grid, reused by ShowToolTip and HideToolTip; its icon, title and
            /// text are overwritten on each show.
            /// </summary>
            private ToolTip m_toolTip = new ToolTip();
            /// <summary>
            /// Keyed by the target object's runtime type. A null value is stored when the type has
            /// no usable TypeConverterAttribute, so that type is not scanned for attributes again.
            /// </summary>
            private Dictionary<Type, TypeConverter> m_cachedTypeConverters = new Dictionary<Type, TypeConverter>();
            /// <summary>
            /// Per object type, the '|'-joined paths of the properties that were expanded when an
            /// object of that type was last deselected.
            /// </summary>
            private Dictionary<Type, List<string>> m_savedExpandedNodes = new Dictionary<Type, List<string>>();
            /// <summary>
            /// Per object type, the path of the property that was selected when an object of that
            /// type was last deselected; only non-empty paths are ever stored.
            /// </summary>
            private Dictionary<Type, string> m_savedSelectedProperties = new Dictionary<Type, string>();
            /// <summary>
            /// Per target type, the initializer found through PropertyInitializerAttribute or the
            /// default PropertyInitializer; GetInitializer fills it lazily under a lock on this
            /// dictionary.
            /// </summary>
            private Dictionary<Type, IPropertyInitializer> m_initializers = new Dictionary<Type, IPropertyInitializer>();
        }
        #endregion

        #region Delegates
        private delegate void VoidSPGDelegate(PropertyGrid propertyEditor);
        /// <summary>
        /// These delegate types, like the Action in RefreshPropertyEditor, let Control.Invoke
        /// re-enter one specific overload, because the method group conversion picks the overload
        /// whose signature matches the delegate.
        /// </summary>
        private delegate void VoidSPGObjectDelegate(PropertyGrid propertyEditor, object obj);
        private delegate void VoidSPGTypeDelegate(PropertyGrid propertyEditor, Type type);
        #endregion

        #region Fields
        /// <summary>
        /// Holds one state record per registered grid. The helpers below index it directly, so
        /// calling them for a grid that is not registered makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<PropertyGrid, PropertyGridState> s_propertyGridMap = new Dictionary<PropertyGrid, PropertyGridState>();
        /// <summary>
        /// The first grid registered while the map was empty; the overloads without a grid argument
        /// act on it and do nothing while it is null.
        /// </summary>
        private static PropertyGrid s_defaultPropertyEditor = null;
        /// <summary>
        /// Set only for the duration of the RefreshProperties call in RefreshPropertyEditor. A
        /// saved path found as a key here is stored under the mapped value instead.
        /// </summary>
        private static Dictionary<string, string> s_valuesToUpdate = null;
        #endregion

        #region Static Methods
        /// <summary>
        /// Registers the property editor for custom property editors.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        public static void RegisterPropertyEditor(PropertyGrid propertyEditor)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            // Registering the same grid twice does nothing, so handlers and feels are attached
            // only once per grid.
            if (!s_propertyGridMap.ContainsKey(propertyEditor))
            {
                // Only a registration into an empty map sets the default, so a grid registered
                // later never becomes the default, even after the first one is unregistered.
                if (s_propertyGridMap.Count == 0)
                {
                    s_defaultPropertyEditor = propertyEditor;
                }

                propertyEditor.SelectedObjectChanged += new PropertyGrid.SelectedObjectChangedEventHandler(PropertyEditor_SelectedObjectChanged);
                propertyEditor.SelectedObjectChanging += new PropertyGrid.SelectedObjectChangingEventHandler(PropertyEditor_SelectedObjectChanging);
                propertyEditor.PropertyCreated += new PropertyGrid.PropertyCreatedEventHandler(PropertyEditor_PropertyCreated);
                propertyEditor.PropertySelected += new PropertyGrid.PropertySelectedEventHandler(PropertyEditor_PropertySelected);
                propertyEditor.InPlaceCtrlCreated += new PropertyGrid.InPlaceCtrlCreatedEventHandler(propertyEditor_InPlaceCtrlCreated);
                propertyEditor.ValueValidation += new PropertyGrid.ValueValidationEventHandler(PropertyEditor_ValueValidation);

                // Each feel gets its own instance bound to this grid, so registered grids do not
                // share editor objects.
                propertyEditor.RegisterFeel("DecimalPropertyEditor", new DecimalPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("IntegerPropertyEditor", new IntegerPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("StringPropertyEditor", new StringPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("HexPropertyEditor", new HexadecimalPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("IPAddressPropertyEditor", new IPAddressPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("HexAStringPropertyEditor", new HexadecimalStringPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("IPAddressRangePropertyEditor", new IPAddressRangePropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("HoursMinutesSecondsPropertyEditor", new HoursMinutesSecondsPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("LongPropertyEditor", new LongPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("DecimalDegreesPropertyEditor", new DecimalDegreesPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("DegreesMinutesSecondsPropertyEditor", new DegreesMinutesSecondsPropertyEditor(propertyEditor));
                propertyEditor.RegisterFeel("MGRSPropertyEditor", new MGRSPropertyEditor(propertyEditor));

                // The handlers index the map by grid, so this entry must exist before the grid
                // raises any of the hooked events.
                s_propertyGridMap.Add(propertyEditor, new PropertyGridState());
                s_propertyGridMap[propertyEditor].RegisteredForEvents = true;
            }
        }

        /// <summary>
        /// Unregisters the property editor for custom property editors.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        public static void UnregisterPropertyEditor(PropertyGrid propertyEditor)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            if (s_propertyGridMap.ContainsKey(propertyEditor))
            {
                // Handlers are removed with new delegate instances; delegate removal matches by
                // target and method, so these remove the ones added at registration.
                if (s_propertyGridMap[propertyEditor].RegisteredForEvents)
                {
                    propertyEditor.SelectedObjectChanged -= new PropertyGrid.SelectedObjectChangedEventHandler(PropertyEditor_SelectedObjectChanged);
                    propertyEditor.SelectedObjectChanging -= new PropertyGrid.SelectedObjectChangingEventHandler(PropertyEditor_SelectedObjectChanging);
                    propertyEditor.PropertyCreated -= new PropertyGrid.PropertyCreatedEventHandler(PropertyEditor_PropertyCreated);
                    propertyEditor.InPlaceCtrlCreated -= new PropertyGrid.InPlaceCtrlCreatedEventHandler(propertyEditor_InPlaceCtrlCreated);
                    propertyEditor.PropertySelected -= new PropertyGrid.PropertySelectedEventHandler(PropertyEditor_PropertySelected);
                    propertyEditor.ValueValidation -= new PropertyGrid.ValueValidationEventHandler(PropertyEditor_ValueValidation);
                }

                // The default is cleared but not replaced by another registered grid; the
                // grid-less overloads then do nothing.
                if (ReferenceEquals(propertyEditor, s_defaultPropertyEditor))
                {
                    s_defaultPropertyEditor = null;
                }

                // Removing the entry discards this grid's tooltip, converter cache, saved paths
                // and initializers.
                s_propertyGridMap.Remove(propertyEditor);
            }
        }

        /// <summary>
        /// Refreshs the property editor.
        /// </summary>
        public static void RefreshPropertyEditor()
        {
            // The cast selects the dictionary overload, since a bare null would be ambiguous with
            // the PropertyGrid overload.
            RefreshPropertyEditor((Dictionary<string, string>)null);
        }

        /// <summary>
        /// Refreshes the property editor.
        /// </summary>
        /// <param name="valuesToUpdate">The values to update.</param>
        public static void RefreshPropertyEditor(Dictionary<string, string> valuesToUpdate)
        {
            if (s_defaultPropertyEditor != null)
            {
                RefreshPropertyEditor(s_defaultPropertyEditor, valuesToUpdate);
            }
        }

        /// <summary>
        /// Refreshes the property editor.
        /// </summary>
        /// <param name="propertyEditor"></param>
        public static void RefreshPropertyEditor(PropertyGrid propertyEditor)
        {
            RefreshPropertyEditor(propertyEditor, null);
        }

        /// <summary>
        /// Refreshes the property editor.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        /// <param name="valuesToUpdate">The values to update.</param>
        public static void RefreshPropertyEditor(PropertyGrid propertyEditor, Dictionary<string, string> valuesToUpdate)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            // Calls from a thread other than the grid's are marshalled synchronously through
            // Invoke and re-enter this overload on the grid's thread.
            if (propertyEditor.InvokeRequired)
            {
                Action<PropertyGrid, Dictionary<string, string>> del = new Action<PropertyGrid, Dictionary<string, string>>(RefreshPropertyEditor);
                propertyEditor.Invoke(del, new object[] { propertyEditor, valuesToUpdate });
                return;
            }

            // The map is published in a static field so the save methods can apply it if they run
            // during RefreshProperties; it is reset right after so later saves use plain paths.
            s_valuesToUpdate = valuesToUpdate;
            propertyEditor.RefreshProperties();
            s_valuesToUpdate = null;
        }

        /// <summary>
        /// Refreshs the property editor if the object passed in
        /// is selected.
        /// </summary>
        /// <param name="obj">The object.</param>
        public static void RefreshPropertyEditorIfSelected(object obj)
        {
            if (obj != null && s_defaultPropertyEditor != null)
            {
                RefreshPropertyEditorIfSelected(s_defaultPropertyEditor, obj);
            }
        }

        /// <summary>
        /// Refreshes the property editor if the object passed in
        /// is selected.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        /// <param name="obj">The object.</param>
        public static void RefreshPropertyEditorIfSelected(PropertyGrid propertyEditor, object obj)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (propertyEditor.InvokeRequired)
            {
                VoidSPGObjectDelegate del = new VoidSPGObjectDelegate(RefreshPropertyEditorIfSelected);
                propertyEditor.Invoke(del, new object[] { propertyEditor, obj });
                return;
            }

            bool refreshRequired = false;

            // A selected object matches when it is the given instance itself or an INetwork whose
            // Preset is that instance. Comparison is by reference, so an equal but distinct object
            // triggers no refresh.
            foreach (object selectedObject in propertyEditor.SelectedObjects)
            {
                if (ReferenceEquals(selectedObject, obj))
                {
                    refreshRequired = true;
                    break;
                }
                else
                {
                    INetwork network = selectedObject as INetwork;
                    if (network != null && ReferenceEquals(network.Preset, obj))
                    {
                        refreshRequired = true;
                        break;
                    }
                }
            }

            // At most one refresh happens, however many selected objects match.
            if (refreshRequired)
            {
                RefreshPropertyEditor(propertyEditor);
            }
        }

        /// <summary>
        /// Re-Selects the current SPG object if the type is selected currently.
        /// </summary>
        /// <param name="type">The type.</param>
        public static void RefreshPropertyEditorIfSelected(Type type)
        {
            if (type != null && s_defaultPropertyEditor != null)
            {
                RefreshPropertyEditorIfSelected(s_defaultPropertyEditor, type);
            }
        }

        /// <summary>
        /// Re-Selects the current SPG object if the type is selected currently.
        /// </summary>
        /// <param name="type">The type.</param>
        public static void RefreshPropertyEditorIfSelected(PropertyGrid propertyEditor, Type type)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (propertyEditor.InvokeRequired)
            {
                VoidSPGTypeDelegate del = new VoidSPGTypeDelegate(RefreshPropertyEditorIfSelected);
                propertyEditor.Invoke(del, new object[] { propertyEditor, type });
                return;
            }

            // Iterates a copy of the selection, and the loop stops right after a refresh, so the
            // grid is refreshed at most once.
            List<object> objects = new List<object>(propertyEditor.SelectedObjects);
            foreach (object obj in objects)
            {
                if (obj != null)
                {
                    Type candidate = obj.GetType();
                    if (IsTypeOf(candidate, type))
                    {
                        // A match refreshes the given grid, and the loop stops after the first
                        // match.
                        RefreshPropertyEditor(propertyEditor);
                        break;
                    }
                    else
                    {
                        // An INetwork also matches when its preset's type matches, the same preset
                        // rule GetObjectType uses for saved state.
                        INetwork network = obj as INetwork;
                        if (network != null && network.Preset != null)
                        {
                            Type networkType = network.Preset.GetType();
                            if (IsTypeOf(networkType, type))
                            {
                                RefreshPropertyEditor(propertyEditor);
                                break;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// True for the exact type or any interface it implements, inherited interfaces included;
        /// base classes do not count. For a class Foo deriving from Bar and implementing IFoo,
        /// checking for IFoo gives true, but checking for Bar gives false.
        /// </summary>
        private static bool IsTypeOf(Type type, Type typeToCheckFor)
        {
            return type == typeToCheckFor || type.GetInterfaces().Contains(typeToCheckFor);
        }

        #region Selected Object Changed

        /// <summary>
        /// Handles the SelectedObjectChanged event of the PropertyEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="VisualHint.SmartPropertyGrid.SelectedObjectChangedEventArgs"/> instance containing the event data.</param>
        static void PropertyEditor_SelectedObjectChanged(object sender, SelectedObjectChangedEventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            if (propertyEditor != null)
            {
                // Styles every property from the first one onward, then restores saved state, so
                // saved expansions are applied on top of attribute-driven expansion.
                if (propertyEditor.FirstProperty != null)
                {
                    SetLookAndFeel(propertyEditor, propertyEditor.FirstProperty, true);
                }

                if (propertyEditor.SelectedObject != null)
                {
                    Type objectType = GetObjectType(propertyEditor.SelectedObject);
                    RestorePropertyEditorState(propertyEditor, objectType);
                }
            }
        }

        /// <summary>
        /// Handles the SelectedObjectChanging event of the PropertyEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        static void PropertyEditor_SelectedObjectChanging(object sender, EventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            // Runs before the selection changes, so the state saved here belongs to the outgoing
            // object. It is keyed by type, so all objects of one type share one saved state.
            if (propertyEditor != null && propertyEditor.SelectedObject != null)
            {
                Type objectType = GetObjectType(propertyEditor.SelectedObject);
                SavePropertyEditorState(propertyEditor, objectType);
            }
        }

        /// <summary>
        /// An INetwork with a preset is keyed by its preset's runtime type, so networks whose
        /// presets share a type share saved state; any other object uses its own runtime type.
        /// </summary>
        private static Type GetObjectType(object obj)
        {
            Type objectType;
            INetwork network = obj as INetwork;
            if (network == null || network.Preset == null)
            {
                objectType = obj.GetType();
            }
            else
            {
                objectType = network.Preset.GetType();
            }
            return objectType;
        }

        private static void SavePropertyEditorState(PropertyGrid propertyEditor, Type type)
        {
            SaveExpandedProperties(propertyEditor, type);
            SaveSelectedProperty(propertyEditor, type);
        }

        private static void RestorePropertyEditorState(PropertyGrid propertyEditor, Type type)
        {
            // The lookup is filled while walking the displayed properties during the expansion
            // restore and is then used to find the saved selection by path, so the two calls must
            // run in this order.
            Dictionary<string, PropertyEnumerator> enumeratorLookup = new Dictionary<string, PropertyEnumerator>();

            RestoreExpandedProperties(propertyEditor, type, enumeratorLookup);
            RestoreSelectedProperty(propertyEditor, type, enumeratorLookup);

            enumeratorLookup.Clear();
        }

        private static void SaveExpandedProperties(PropertyGrid propertyEditor, Type type)
        {
            // Walks the displayed properties up to the right bound, collecting the path of each
            // named, expanded property.
            PropertyEnumerator enumerator = propertyEditor.FirstDisplayedProperty;
            List<string> expandedProperties = new List<string>();
            while (enumerator != enumerator.RightBound)
            {
                if (enumerator.Property != null && !String.IsNullOrEmpty(enumerator.Property.Name) && enumerator.Property.Expanded)
                {
                    string path = GetPropertyPath((PropertyEnumerator)enumerator.Clone());
                    // Duplicates are checked against the unmapped path, before the rename map
                    // replaces it.
                    if (path != null && !expandedProperties.Contains(path))
                    {
                        if (s_valuesToUpdate != null && s_valuesToUpdate.ContainsKey(path))
                        {
                            path = s_valuesToUpdate[path];
                        }
                        expandedProperties.Add(path);
                    }
                }

                enumerator = enumerator.MoveNext();
            }

            // A list is stored even when empty, so each saved type gets an entry here, which
            // RestoreExpandedProperties needs before it fills the path lookup.
            if (!s_propertyGridMap[propertyEditor].SavedExpandedNodes.ContainsKey(type))
            {
                s_propertyGridMap[propertyEditor].SavedExpandedNodes.Add(type, null);
            }

            s_propertyGridMap[propertyEditor].SavedExpandedNodes[type] = expandedProperties;
        }

        private static void RestoreExpandedProperties(PropertyGrid propertyEditor, Type type, Dictionary<string, PropertyEnumerator> enumeratorLookup)
        {
            // Without a saved entry for the type nothing is walked, the lookup stays empty, and
            // RestoreSelectedProperty cannot restore a selection either.
            if (s_propertyGridMap[propertyEditor].SavedExpandedNodes.ContainsKey(type))
            {
                List<string> expandedProperties = s_propertyGridMap[propertyEditor].SavedExpandedNodes[type];
                PropertyEnumerator enumerator = propertyEditor.FirstDisplayedProperty;
                while (enumerator != enumerator.RightBound)
                {
                    if (enumerator.Property != null && !String.IsNullOrEmpty(enumerator.Property.Name))
                    {
                        PropertyEnumerator child = enumerator.Children;
                        string path = GetPropertyPath((PropertyEnumerator)enumerator.Clone());
                        if (!String.IsNullOrEmpty(path))
                        {
                            try
                            {
                                // Each named property with a non-empty path is recorded, expanded
                                // or not, so the selection restore can find any displayed
                                // property. Two properties with the same path raise an
                                // ArgumentException naming that path, with the original as inner
                                // exception.
                                enumeratorLookup.Add(path, (PropertyEnumerator)enumerator.Clone());
                            }
                            catch (ArgumentException e)
                            {
                                ArgumentException ex = new ArgumentException("Duplicate Property:" + path, e);
                                throw ex;
                            }
                            // Only properties that have children are expanded, and only when their
                            // path was saved; nothing is collapsed here.
                            if (child != child.RightBound)
                            {
                                if (expandedProperties.Contains(path))
                                {
                                    propertyEditor.ExpandProperty(enumerator, true);
                                }
                            }
                        }
                    }

                    enumerator = enumerator.MoveNext();
                }
            }
        }

        private static void SaveSelectedProperty(PropertyGrid propertyEditor, Type type)
        {
            // The selected enumerator is cloned before the path walk. An empty path leaves any
            // previously saved selection for this type untouched.
            string result = GetPropertyPath((PropertyEnumerator)((PropertyEnumerator)propertyEditor.SelectedPropertyEnumerator).Clone());

            if (!String.IsNullOrEmpty(result))
            {
                if (!s_propertyGridMap[propertyEditor].SavedSelectedProperties.ContainsKey(type))
                {
                    s_propertyGridMap[propertyEditor].SavedSelectedProperties.Add(type, null);
                }

                if (s_valuesToUpdate != null && s_valuesToUpdate.ContainsKey(result))
                {
                    result = s_valuesToUpdate[result];
                }

                s_propertyGridMap[propertyEditor].SavedSelectedProperties[type] = result;
            }
        }

        private static void RestoreSelectedProperty(PropertyGrid propertyEditor, Type type, Dictionary<string, PropertyEnumerator> enumeratorLookup)
        {
            PropertyEnumerator enumerator = propertyEditor.SelectedPropertyEnumerator;
            // The saved selection is applied only when nothing is selected or the selection sits
            // on the first displayed property, so a selection the grid already moved elsewhere is
            // kept.
            if (enumerator == enumerator.RightBound || enumerator == propertyEditor.FirstDisplayedProperty)
            {
                if (s_propertyGridMap[propertyEditor].SavedSelectedProperties.ContainsKey(type))
                {
                    string propPath = s_propertyGridMap[propertyEditor].SavedSelectedProperties[type];
                    // A saved path that matches no displayed property is ignored.
                    if (enumeratorLookup.ContainsKey(propPath))
                    {
                        propertyEditor.SelectProperty(enumeratorLookup[propPath]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the path root-first and joins it with '|'. For a property 'Port' whose parent is
        /// 'Connection', 'Port' is inserted first and 'Connection' then goes in front, giving
        /// 'Connection|Port'. An enumerator without a Property yields an empty string.
        /// </summary>
        private static string GetPropertyPath(PropertyEnumerator propertyEnumerator)
        {
            List<string> names = new List<string>();
            GetPropertyPath(propertyEnumerator, names);
            return string.Join("|", names.ToArray());
        }

        private static void GetPropertyPath(PropertyEnumerator propertyEnumerator, List<string> names)
        {
            // Uses Name, falling back to DisplayName. A level with neither ends the walk, so that
            // level and all its ancestors are left out of the path.
            bool added = true;
            Property property = propertyEnumerator.Property;
            if (property != null)
            {
                if (!String.IsNullOrEmpty(property.Name))
                {
                    names.Insert(0, property.Name);
                }
                else if (!String.IsNullOrEmpty(property.DisplayName))
                {
                    names.Insert(0, property.DisplayName);
                }
                else
                {
                    added = false;
                }

                if (added && propertyEnumerator.HasParent)
                {
                    GetPropertyPath(propertyEnumerator.Parent, names);
                }
            }
        }

        #endregion

        #region Property Created/Selected/InPlace Editor Created

        /// <summary>
        /// Handles the PropertyCreated event of the PropertyEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="VisualHint.SmartPropertyGrid.PropertyCreatedEventArgs"/> instance containing the event data.</param>
        static void PropertyEditor_PropertyCreated(object sender, PropertyCreatedEventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            if (propertyEditor != null && e.PropertyEnum != null)
            {
                // Only the newly created property is styled here (iterate is false); the whole
                // list is walked when the selected object changes.
                SetLookAndFeel(propertyEditor, e.PropertyEnum, false);
            }
        }

        /// <summary>
        /// Handles the PropertySelected event of the PropertyEditor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="VisualHint.SmartPropertyGrid.PropertySelectedEventArgs"/> instance containing the event data.</param>
        static void PropertyEditor_PropertySelected(object sender, PropertySelectedEventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            if (propertyEditor != null)
            {
                // The viewer initialized here belongs to the property that was selected before
                // this change, taken from PreviousSelectedPropertyEnum; a null at any step of the
                // chain skips the call.
                PropertyEnumerator newSelection = e.PreviousSelectedPropertyEnum;
                if (newSelection != null)
                {
                    Property newSelectionProperty = newSelection.Property;
                    if (newSelectionProperty != null)
                    {
                        PropertyValue newSelectionPropertyValue = newSelectionProperty.Value;
                        if (newSelectionPropertyValue != null)
                        {
                            InitializeViewer(propertyEditor, newSelectionPropertyValue);
                        }
                    }
                }
            }
        }

        static void propertyEditor_InPlaceCtrlCreated(object sender, InPlaceCtrlCreatedEventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            if (propertyEditor != null)
            {
                // Whenever the grid creates an in-place control for a property, that property's
                // editor is initialized against the current target instance.
                PropertyEnumerator newSelection = e.PropertyEnum;
                if (newSelection != null)
                {
                    Property newSelectionProperty = newSelection.Property;
                    if (newSelectionProperty != null)
                    {
                        PropertyValue newSelectionPropertyValue = newSelectionProperty.Value;
                        if (newSelectionPropertyValue != null)
                        {
                            InitializeEditor(propertyEditor, newSelectionPropertyValue);
                        }
                    }
                }
            }
        }

        static void PropertyEditor_ValueValidation(object sender, ValueValidationEventArgs e)
        {
            PropertyGrid propertyEditor = sender as PropertyGrid;
            if (propertyEditor != null)
            {
                // A validation result carrying an exception shows the warning tooltip at the
                // in-place control; one without an exception hides any tooltip on the grid.
                if (e.Exception != null)
                {
                    string title, message;
                    ToolTipIcon icon;
                    InterpretValueValidationArguments(e, out title, out message, out icon);

                    ShowToolTip(propertyEditor, e.InvalidPropEnum, title, message, icon);
                }
                else
                {
                    HideToolTip(propertyEditor, e.InvalidPropEnum);
                }
            }
        }

        private static void InterpretValueValidationArguments(ValueValidationEventArgs e, out string title, out string message, out ToolTipIcon icon)
        {
            title = e.Exception.Message;
            message = e.Message;
            icon = ToolTipIcon.Warning;

            // The exact type check means only a plain System.Exception is replaced by the generic
            // resource texts. Derived exceptions keep their own message as the title and the
            // event's message as the body. The icon is always a warning.
            if (e.Exception.GetType() == typeof(System.Exception))
            {
                title = TorteMex.PPS.SPG.Core.SPGResource.InvalidValue;
                message = TorteMex.PPS.SPG.Core.SPGResource.SpecifiedValueIsInvalid;
            }
        }
        #endregion

        /// <summary>
        /// Shows the tool tip for the default property editor.
        /// </summary>
        /// <param name="propEnum">The propEnum.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="icon">The icon.</param>
        public static void ShowToolTip(PropertyEnumerator propEnum, string title, string message, ToolTipIcon icon)
        {
            // Does nothing while no default grid exists.
            if (s_defaultPropertyEditor != null)
            {
                ShowToolTip(s_defaultPropertyEditor, propEnum, title, message, icon);
            }
        }

        /// <summary>
        /// Shows the tool tip.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        /// <param name="propEnum">The prop enum.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="icon">The icon.</param>
        public static void ShowToolTip(PropertyGrid propertyEditor, PropertyEnumerator propEnum, string title, string message, ToolTipIcon icon)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }

            //make sure handler is created so we can remove the tool tip if the user corrects the invalid entry
            propertyEditor.InPlaceControl.MouseDown += new MouseEventHandler(InPlaceControl_MouseDown);
            propertyEditor.InPlaceControl.KeyDown += new KeyEventHandler(InPlaceControl_KeyDown);

            

            // Places the tooltip one pixel right of the in-place control and two pixels below its
            // bottom edge; a control at (40, 100) with height 20 gives (41, 122). The grid must be
            // registered, because the tooltip comes from its state entry.
            Point point = new Point(propertyEditor.InPlaceControl.Location.X + 1, propertyEditor.InPlaceControl.Location.Y + propertyEditor.InPlaceControl.Height + 2);
            s_propertyGridMap[propertyEditor].ToolTip.IsBalloon = false;
            s_propertyGridMap[propertyEditor].ToolTip.ToolTipIcon = icon;
            s_propertyGridMap[propertyEditor].ToolTip.ToolTipTitle = title;
            // The grid is the window passed to Show, and HideToolTip passes the same grid to Hide.
            s_propertyGridMap[propertyEditor].ToolTip.Show(message, propertyEditor, point);
        }

        private static void InPlaceControl_MouseDown(object sender, MouseEventArgs e)
        {
            // A mouse press in the in-place control counts as the user correcting the value; the
            // owning grid is found by walking up the parents.
            Control control = sender as Control;
            if (control != null)
            {
                PropertyGrid propertyEditor = FindParentGrid(control);
                if (propertyEditor != null)
                {
                    OnInvalidValueEdited(propertyEditor, control);
                }
            }
        }

        private static void InPlaceControl_KeyDown(object sender, KeyEventArgs e)
        {
            // A key press in the in-place control is handled the same way as a mouse press.
            Control control = sender as Control;
            if (control != null)
            {
                PropertyGrid propertyEditor = FindParentGrid(control);
                if (propertyEditor != null)
                {
                    OnInvalidValueEdited(propertyEditor, control);
                }
            }
        }

        private static void OnInvalidValueEdited(PropertyGrid propertyEditor, Control inPlaceControl)
        {
            // Hides the tooltip, then detaches both handlers from the control, so they stay silent
            // until ShowToolTip attaches them again.
            HideToolTip(propertyEditor);

            inPlaceControl.MouseDown -= new MouseEventHandler(InPlaceControl_MouseDown);
            inPlaceControl.KeyDown -= new KeyEventHandler(InPlaceControl_KeyDown);
        }

        /// <summary>
        /// Hides the tool tip.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        public static void HideToolTip(PropertyGrid propertyEditor)
        {
            if (propertyEditor != null)
            {
                // A null grid is ignored here, unlike the other overloads; a grid that is not
                // registered makes the indexer throw KeyNotFoundException.
                s_propertyGridMap[propertyEditor].ToolTip.Hide(propertyEditor);
            }
        }

        /// <summary>
        /// Hides the tool tip for the default property editor.
        /// </summary>
        /// <param name="propertyEnumerator">The property enumerator.</param>
        public static void HideToolTip(PropertyEnumerator propertyEnumerator)
        {
            if (s_defaultPropertyEditor != null)
            {
                HideToolTip(s_defaultPropertyEditor);
            }
        }

        /// <summary>
        /// Hides the tool tip for the given property editor.
        /// </summary>
        /// <param name="propertyEditor">The property editor.</param>
        /// <param name="propertyEnumerator">The property enumerator.</param>
        /// <exception cref="ArgumentNullException">propertyEditor is null.</exception>
        public static void HideToolTip(PropertyGrid propertyEditor, PropertyEnumerator propertyEnumerator)
        {
            if (propertyEditor == null)
            {
                throw new ArgumentNullException("propertyEditor");
            }
            HideToolTip(propertyEditor);
        }

        private static void SetLookAndFeel(PropertyGrid propertyEditor, PropertyEnumerator propertyEnumerator, bool iterate)
        {
            // Stops at the right bound. With iterate set, it recurses through MoveNext with one
            // call per property, so the recursion depth grows with the number of properties in the
            // list.
            if (propertyEnumerator != propertyEnumerator.RightBound)
            {
                if (propertyEnumerator.Property != null)
                {
                    SetLookAndFeel(propertyEditor, propertyEnumerator.Property, propertyEnumerator);
                }

                if (iterate)
                {
                    SetLookAndFeel(propertyEditor, propertyEnumerator.MoveNext(), iterate);
                }
            }
        }

        private static void SetLookAndFeel(PropertyGrid propertyEditor, Property property, PropertyEnumerator propertyEnumerator)
        {
            if (property.Value != null)
            {
                // Reflection uses the target instance's runtime type; for reference-type targets
                // the value is made writable before any attributes are applied.
                Type templateType = property.Value.TargetInstance.GetType();
                if (!templateType.IsValueType)
                {
                    property.Value.ReadOnly = false;
                }
                string s = property.Value.Name;
                object[] attributes = null;

                // First looks for a public property of that name on the target type; if there is
                // none, the property may come from a TypeConverter, whose descriptors are searched
                // instead.
                System.Reflection.PropertyInfo systemProperty = templateType.GetProperty(s);
                //if null then see if TypeConverter is a PropertyDescriptorProvider
                if (systemProperty == null)
                {
                    //get TypeConverter for this object (converter may not exist or 
                    //its type might not exist in this context)
                    TypeConverter objTypeConverter = null;
                    if (s_propertyGridMap[propertyEditor].CachedTypeConverters.ContainsKey(templateType))
                    {
                        objTypeConverter = s_propertyGridMap[propertyEditor].CachedTypeConverters[templateType];
                    }
                    else
                    {
                        TypeConverterAttribute converterAttr = null;
                        foreach (object objAttribute in templateType.GetCustomAttributes(true))
                        {
                            if (objAttribute is TypeConverterAttribute)
                            {
                                converterAttr = (TypeConverterAttribute)objAttribute;
                                break;
                            }
                        }
                        if (converterAttr != null)
                        {
                            // Type.GetType returns null when the converter's type name cannot be
                            // resolved here, which leaves the converter null; that null is cached
                            // like any other result.
                            Type converterType = Type.GetType(converterAttr.ConverterTypeName);
                            if (converterType != null)
                            {
                                objTypeConverter = Activator.CreateInstance(converterType) as TypeConverter;
                            }
                        }
                        s_propertyGridMap[propertyEditor].CachedTypeConverters.Add(templateType, objTypeConverter);
                    }

                    if (objTypeConverter != null)
                    {
                        //see if converter has the desired property with the awaited attribute
                        foreach (PropertyDescriptor pd in objTypeConverter.GetProperties(property.Value.TargetInstance))
                        {
                            // Each descriptor with a matching name overwrites the attributes, so
                            // the last match wins.
                            if (pd.Name == s)
                            {
                                attributes = new object[pd.Attributes.Count];
                                pd.Attributes.CopyTo(attributes, 0);
                            }
                        }
                    }
                }
                else
                {
                    attributes = systemProperty.GetCustomAttributes(true);
                }

                if (attributes != null)
                {
                    IMultiselectVisibleAttribute multiselectAttribute = null;
                    IPropertyExpandedAttribute expandedAttribute = null;
                    IPropertyViewerAttribute viewerAttribute = null;

                    // Attributes on the property come first, then those on the runtime type of its
                    // current value. Since only the first attribute of each kind is kept, property
                    // attributes take precedence over type attributes.
                    List<object> nonPropertyAttributes = new List<object>();
                    nonPropertyAttributes.AddRange(attributes);
                    object propInstance = property.Value.GetValue();
                    if (propInstance != null)
                    {
                        nonPropertyAttributes.AddRange(propInstance.GetType().GetCustomAttributes(true));
                    }

                    foreach (object attr in nonPropertyAttributes)
                    {
                        // The else-if chain gives an attribute at most one role: the first of the
                        // three interfaces it implements, in this order.
                        if (attr is IMultiselectVisibleAttribute && multiselectAttribute == null)
                        {
                            multiselectAttribute = (IMultiselectVisibleAttribute)attr;
                        }
                        else if (attr is IPropertyExpandedAttribute && expandedAttribute == null)
                        {
                            expandedAttribute = (IPropertyExpandedAttribute)attr;
                        }
                        else if (attr is IPropertyViewerAttribute && viewerAttribute == null)
                        {
                            viewerAttribute = (IPropertyViewerAttribute)attr;
                        }
                    }

                    // With more than one selected object, a multiselect attribute whose Visible is
                    // false hides the property and skips the viewer and expansion steps.
                    if (property.ParentGrid.SelectedObjects.Length > 1 && multiselectAttribute != null && !multiselectAttribute.Visible)
                    {
                        property.ParentGrid.ShowProperty(propertyEnumerator, false);
                        return;
                    }
                    else
                    {
                        if (viewerAttribute != null)
                        {
                            // Create instance of the Viewer (IPropertyViewer)
                            IPropertyViewer propViewer = Activator.CreateInstance(viewerAttribute.ViewerType) as IPropertyViewer;
                            // The viewer type needs a public parameterless constructor for
                            // Activator. An instance that is not an IPropertyViewer is ignored,
                            // and the cast below requires the viewer to derive from PropertyLook.
                            if (propViewer != null)
                            {
                                // Replace the Look of the property by the new Viewer
                                property.Look = (PropertyLook)propViewer;
                                // The new look is initialized right away through the initializer
                                // for the target's type.
                                InitializeViewer(propertyEditor, property.Value);
                            }
                        }

                        if (expandedAttribute != null)
                        {
                            // Expanded may be true or false, so the attribute can also collapse
                            // the property.
                            property.ParentGrid.ExpandProperty(propertyEnumerator, expandedAttribute.Expanded);
                        }
                    }
                }
            }
        }

        private static void InitializeEditor(PropertyGrid propertyEditor, PropertyValue propertyValue)
        {
            object target = propertyValue.TargetInstance;
            Type targetType = target.GetType();

            // The initializer is looked up for the target's runtime type before the feel is
            // checked, so the cache is filled even when the feel is not an IPropertyEditor.
            IPropertyInitializer initializer = GetInitializer(propertyEditor, targetType);

            IPropertyEditor editor = propertyValue.Feel as IPropertyEditor;
            // Only feels that implement IPropertyEditor are initialized.
            if (editor != null)
            {
                try
                {
                    initializer.InitializeEditor(target, propertyValue.PropertyDescriptor, editor);
                }
                catch (InvalidPropertyValidatorException)
                {
                    // An InvalidPropertyValidatorException propagates only when a single object is
                    // selected; with several it is swallowed, and the editor keeps whatever state
                    // initialization reached.
                    if (propertyEditor.SelectedObjects.Length == 1)
                    {
                        throw;
                    }
                }
            }
        }

        private static void InitializeViewer(PropertyGrid propertyEditor, PropertyValue propertyValue)
        {
            object target = propertyValue.TargetInstance;
            Type targetType = target.GetType();

            IPropertyInitializer initializer = GetInitializer(propertyEditor, targetType);

            // Mirrors InitializeEditor for the property's look: only looks that implement
            // IPropertyViewer are initialized, with the same single-selection rule for validator
            // errors.
            IPropertyViewer viewer = propertyValue.Look as IPropertyViewer;
            if (viewer != null)
            {
                try
                {
                    initializer.InitializeViewer(target, propertyValue.PropertyDescriptor, viewer);
                }
                catch (InvalidPropertyValidatorException)
                {
                    if (propertyEditor.SelectedObjects.Length == 1)
                    {
                        throw;
                    }
                }
            }
        }

        private static IPropertyInitializer GetInitializer(PropertyGrid propertyEditor, Type targetType)
        {
            // The lock covers both lookup and creation, so concurrent callers for the same grid
            // create at most one initializer per type.
            lock (s_propertyGridMap[propertyEditor].Initializers)
            {
                if (!s_propertyGridMap[propertyEditor].Initializers.ContainsKey(targetType))
                {
                    IPropertyInitializer initializer = null;

                    object[] attributes = targetType.GetCustomAttributes(typeof(PropertyInitializerAttribute), true);
                    // The attribute is used only when exactly one is found, inherited ones
                    // included; none or several fall back to the default initializer.
                    if (attributes != null && attributes.Length == 1)
                    {
                        PropertyInitializerAttribute attribute = (PropertyInitializerAttribute)attributes[0];
                        Type type = attribute.Type;
                        if (type != null)
                        {
                            // Requires a public parameterless constructor; a type without one, or
                            // one whose instance is not an IPropertyInitializer, also falls back
                            // to the default.
                            System.Reflection.ConstructorInfo ci = type.GetConstructor(new Type[] { });
                            if (ci != null)
                            {
                                initializer = ci.Invoke(new object[] { }) as IPropertyInitializer;
                            }
                        }
                    }

                    if (initializer == null)
                    {
                        initializer = new PropertyInitializer();
                    }

                    s_propertyGridMap[propertyEditor].Initializers.Add(targetType, initializer);
                }

                return s_propertyGridMap[propertyEditor].Initializers[targetType];
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns the first control that is itself a PropertyGrid,
        /// or null when the top is reached without finding one.
        /// </summary>
        private static PropertyGrid FindParentGrid(Control control)
        {
            PropertyGrid ctrl = null;

            if (control != null)
            {
                ctrl = control as PropertyGrid;

                if (ctrl == null)
                {
                    ctrl = FindParentGrid(control.Parent);
                }
            }

            return ctrl;
        }
        #endregion
    }
}
