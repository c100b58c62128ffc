using System;

namespace TorteMex.FillLoaderEngine
{
	/// <summary>
	/// Class representing a radio programming option.
	/// </summary>
	public class ProgrammingOption
	{
		PropertyIdentifier m_propID;
		string m_displayName;
		bool m_isChecked;

		/// <summary>
		/// Creates a new instance of the ProgrammingOption class.
		/// </summary>
		/// <param name="name">String identifying this option in the user interface.</param>
		/// <param name="isChecked">State of the checkbox associated with this option in the user interface.</param>
		/// <param name="id">Option identifier.</param>
		public ProgrammingOption( string name, bool isChecked, PropertyIdentifier id ) 
		{
			// The name and identifier are fixed once built; only the checked state can change
			// afterwards.
			m_displayName = name;
			m_isChecked = isChecked;
			m_propID = id;
		}
		/// <summary>
		/// Gets the string identifying this option in the user interface.
		/// </summary>
		public string DisplayName
		{
			get{ return m_displayName; }
		}
		/// <summary>
		/// Gets or sets the state of the checkbox associated with this option in the user interface.
		/// </summary>
		public bool IsChecked
		{
			get{ return m_isChecked; }
			set{ m_isChecked = value; }
		}
		/// <summary>
		/// Gets the option identifier.
		/// </summary>
		public PropertyIdentifier PropertyIdentifier
		{
			get{ return m_propID; }
		}
	}
}
