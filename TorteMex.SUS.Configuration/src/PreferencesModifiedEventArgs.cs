/*
 * Wraps a PreferenceTypes value in EventArgs so handlers can read which kind of preference was
 * modified.
 */
using System;

namespace TorteMex.SUS.Configuration
{
    public class PreferencesModifiedEventArgs : EventArgs
    {
        private PreferenceTypes preferenceType;
        /// <summary>
        /// Type of preference(s) modified
        /// </summary>
        public PreferenceTypes PreferenceType
        {
            get
            {
                return preferenceType;
            }
        }

        /// <summary>
        /// The value is set only here, and PreferenceType has no setter, so it stays fixed
        /// afterwards.
        /// </summary>
        public PreferencesModifiedEventArgs(PreferenceTypes pt)
        {
            preferenceType = pt;
        }
    }
}
