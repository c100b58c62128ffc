using System;
using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using System.Windows.Forms;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;

namespace TorteMex.PPS.Plugin.SPG.Editors
{
    /// <summary>
    /// String implementing of the property editor, used for editing string formatted data.
    /// </summary>
    public class StringPropertyEditor : PropertyEditor, IStringPropertyEditor
    {
        #region String in-place control
        /// <summary>
        /// EditorName for matching this editor with the associated attribute.
        /// </summary>
        public const string EditorName = "StringPropertyEditor";

        /// <summary>
        /// Initializes a new instance of the StringPropertyEditor class.
        /// </summary>
        /// <param name="propertyEditor">Controling property grid for this editor.</param>
        public StringPropertyEditor(PropertyGrid propertyEditor)
            : base(propertyEditor, typeof(InPlaceStringControl))
        {
        }
        #endregion

        #region IStringPropertyEditor members
        /// <summary>
        /// Flags whether or not all characters are allowed.
        /// </summary>
        /// <value>Flag indicating all characters are allowed</value>
        public bool AllowAllCharacters
        {
            // Every accessor first calls CreateControl so that settings can be read or applied
            // before the editor has ever been shown.
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).AllowAllCharacters; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).AllowAllCharacters = value; }
        }

        /// <summary>
        /// Allowed characters
        /// </summary>
        /// <value>Allowed characters</value>
        public string AllowedCharacters
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).AllowedCharacters; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).AllowedCharacters = value; }
        }

        /// <summary>
        /// Casing for the string.
        /// </summary>
        /// <value>The casing for the string.</value>
        public CharacterCasing Casing
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).Casing; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).Casing = value; }
        }

        /// <summary>
        /// Minimum length.
        /// </summary>
        /// <value>The minimum length</value>
        public int MinimumLength
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).MinimumLength; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).MinimumLength = value; }
        }

        /// <summary>
        /// Maximum length.
        /// </summary>
        /// <value>The maximum length</value>
        public int MaximumLength
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).MaximumLength; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).MaximumLength = value; }
        }

        /// <summary>
        /// Culture Aware of the string contents.
        /// </summary>
        /// <value>Flag indicating culture aware of the string contents.</value>
        public bool CultureAware
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).CultureAware; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).CultureAware = value; }
        }

        /// <summary>
        /// Allow letters in the string.
        /// </summary>
        /// <value>Flag indicating if letters are allowed.</value>
        public bool AllowLetters
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).AllowLetters; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).AllowLetters = value; }
        }

        /// <summary>
        /// Allow digits in the string.
        /// </summary>
        /// <value>Flag indicating if digits is allowed.</value>
        public bool AllowDigits
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).AllowDigits; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).AllowDigits = value; }
        }

        /// <summary>
        /// Allow spaces in the string.
        /// </summary>
        /// <value>Flag indicating if spaces is allowed.</value>
        public bool AllowSpaces
        {
            get { CreateControl(); return ((InPlaceStringControl)base.mInPlaceCtrl).AllowSpaces; }
            set { CreateControl(); ((InPlaceStringControl)base.mInPlaceCtrl).AllowSpaces = value; }
        }
        #endregion
    }
}
