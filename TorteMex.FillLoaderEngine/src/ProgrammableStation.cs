using System;

namespace TorteMex.FillLoaderEngine
{
	/// <summary>
	/// Class representing a programmable radio.
	/// </summary>
	public class ProgrammableStation
	{
		string m_name;
		string m_radioTypeString;
		string m_firmwareVersionString;
		InterfaceType[] m_supportedInterfaces;
		ProgrammingOption[] m_programmingOptions;
		
		/// <summary>
		/// Creates a new instance of the ProgrammableStation class.
		/// </summary>
		/// <param name="name">Name of the radio (like Mobile1)</param>
		/// <param name="radioType">Type of the radio (like RF-5800V-HH)</param>
		/// <param name="interfaces">List of supported programming interfaces</param>
		/// <param name="options">List of supported programming options</param>
		public ProgrammableStation( string name, string radioType, InterfaceType[] interfaces, ProgrammingOption[] options )
		{
			// The short constructor stores an empty firmware version, not null and not the
			// unknown-version marker that the HF comparitor looks for.
			m_name = name;
			m_radioTypeString = radioType;
			m_firmwareVersionString = "";
			// The arrays are stored as passed, so changes the caller makes to them later show up
			// in this station.
			m_supportedInterfaces = interfaces;
			m_programmingOptions = options;
		}
		/// <summary>
		/// Creates a new instance of the ProgrammableStation class.
		/// </summary>
		/// <param name="name">Name of the radio (like Mobile1)</param>
		/// <param name="radioType">Type of the radio (like RF-5800V-HH)</param>
		/// <param name="firmwareVersion">Radio firmware version (like 2.65)</param>
		/// <param name="interfaces">List of supported programming interfaces</param>
		/// <param name="options">List of supported programming options</param>
		public ProgrammableStation( string name, string radioType, string firmwareVersion, InterfaceType[] interfaces, ProgrammingOption[] options)
		{
			m_name = name;
			m_radioTypeString = radioType;
			// The version is stored without checks; a string that does not parse only fails later,
			// when a comparitor is used on it.
			m_firmwareVersionString = firmwareVersion;
			m_supportedInterfaces = interfaces;
			m_programmingOptions = options;
		}
		/// <summary>
		/// Gets or sets the radio name.
		/// </summary>
		public string Name
		{
			get{ return m_name; }
			set{ m_name = value; }
		}
		/// <summary>
		/// Gets or sets the radio type string.
		/// </summary>
		public string RadioType
		{
			get{ return m_radioTypeString; }
			set{ m_radioTypeString = value; }
		}
		/// <summary>
		/// Gets or sets the radio firmware version.
		/// </summary>
		public string FirmwareVersion
		{
			get{ return m_firmwareVersionString; }
			set{ m_firmwareVersionString = value; }
		}
		/// <summary>
		/// Gets or sets an array of supported interface types.
		/// </summary>
		public InterfaceType[] SupportedInterfaces
		{
			get{ return m_supportedInterfaces; }
			set{ m_supportedInterfaces = value; }
		}
		/// <summary>
		/// Gets or sets an array of supported programming options.
		/// </summary>
		public ProgrammingOption[] ProgrammingOptions
		{
			get{ return m_programmingOptions; }
			set{ m_programmingOptions = value; }
		}
	}
}
