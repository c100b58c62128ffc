/*
 * Holds a radio fill XML document in memory, checks it against optional schemas, and converts it
 * to and from editable lists of Net and Station objects. The usual cycle is: LoadFillFromDisk
 * (called by the constructor), then Extract to fill the lists from the document, then edits to the
 * lists by callers, then Save to write the lists back into the document, and finally
 * SaveFillToDisk to write the file. These steps share the document, the two lists and the
 * contentsDifferFromDisk flag. Extract and Save both expect a root element named radio-fill whose
 * net and config children hold the data.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.SUS.Utility
{
	public class FillManager : Interfaces.IXmlValidator
	{
		/// <summary>
		/// Chains to the private constructor first so the net and station lists exist before
		/// loading. Load problems are reported with a message box, not an exception.
		/// </summary>
		public FillManager(string fillFilePath, string[] validationFilePaths) : this()
		{
			LoadFillFromDisk(fillFilePath, validationFilePaths);
		}
		
		/// <summary>
		/// Loads a fill file that is not checked against any schema.
		/// </summary>
		public FillManager(string fillFilePath) : this(fillFilePath, new string[0])
		{
		}
		
		/// <summary>
		/// Raised from FillFileValidationHandler for each schema problem found by Validate, after
		/// the message has been logged.
		/// </summary>
		public event EventHandler<System.Xml.Schema.ValidationEventArgs> ValidationError;
		public System.Xml.XmlNode XmlData
		{
			get{ return fillContents; }
			// Only an XmlDocument is kept; assigning any other kind of node leaves the document
			// null.
			set{ fillContents = value as System.Xml.XmlDocument; }
		}
		
		public System.Xml.Schema.XmlSchemaSet Schemas
		{
			get { return fillContents.Schemas;	}
		}
		
		public List<Net> Nets
		{
			get{ return nets; }
		}

		public List<Station> Stations
		{
			get{ return stations; }
		}
		
		/// <summary>
		/// Set by Save when the lists no longer match the document; only a successful
		/// LoadFillFromDisk or SaveFillToDisk clears it.
		/// </summary>
		public bool ContentsDifferFromDisk
		{
			get{ return contentsDifferFromDisk; }
		}

		public string FillFilePath
		{
			get{ return fillFilePath; }
		}
		
		public void LoadFillFromDisk(string fillFilePath, string[] validationFilePaths)
		{
			this.fillFilePath = fillFilePath;
			fillContents = new System.Xml.XmlDocument();
			// With no resolver, loading does not fetch external DTDs, entities or other referenced
			// resources.
			fillContents.XmlResolver = null;
			bool successfulLoad = true;
			
			if (System.IO.File.Exists(fillFilePath)) 
			{
				try
				{
					fillContents.Load(fillFilePath);
					string validationFile;
					System.Xml.Schema.XmlSchema schema;
					foreach (string file in validationFilePaths) 
					{
						validationFile = file;
						// Each schema path is read in turn; an unreadable or malformed schema
						// throws and is handled the same way as a missing fill file.
						schema = System.Xml.Schema.XmlSchema.Read(System.Xml.XmlReader.Create(validationFile), null);
						fillContents.Schemas.Add(schema);
					}
					// Compiling here brings schema conflicts to light at load time instead of on
					// the first Validate.
					fillContents.Schemas.Compile();
				}
				catch (System.Exception)
				{
					System.Windows.Forms.MessageBox.Show(Properties.Resources.FillFileNotFound,
					                                     "SUS",
					                                     System.Windows.Forms.MessageBoxButtons.OK,
					                                     System.Windows.Forms.MessageBoxIcon.Warning,
					                                     System.Windows.Forms.MessageBoxDefaultButton.Button1);
					// The change flag keeps whatever value it had before this call.
					successfulLoad = false;
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Properties.Resources.FillFileNotFound,
					                                 "SUS",
					                                 System.Windows.Forms.MessageBoxButtons.OK,
					                                 System.Windows.Forms.MessageBoxIcon.Warning,
					                                 System.Windows.Forms.MessageBoxDefaultButton.Button1);
				successfulLoad = false;
			}
			
			if (successfulLoad)
			{
				contentsDifferFromDisk = false;
			}
		}
		
		/// <summary>
		/// Compares the document's current net and config elements with the lists by position,
		/// marking the contents changed on any count or value difference. It then replaces those
		/// elements with fresh XML built from the lists. It does not write to disk and never clears
		/// the change flag.
		/// </summary>
		public void Save()
		{
			System.Xml.XmlDocument xmlContents = fillContents.CloneNode(true) as System.Xml.XmlDocument;
			
			System.Xml.XmlNode radioFillNode = fillContents.SelectSingleNode("radio-fill");
			System.Xml.XmlNodeList radioFillNets = radioFillNode.SelectNodes("net");
			System.Xml.XmlNodeList radioFillStations = radioFillNode.SelectNodes("config");
			
			if (radioFillNets.Count == nets.Count)
			{
				for (int i = 0; i < radioFillNets.Count; i++)
				{
					// Each stored net is rebuilt as a WideNet or NarrowNet so the comparison uses
					// that type's Equals; a net whose band width matches neither becomes null and
					// is not compared.
					Net net = CreateNetBasedOnBandwidth(radioFillNets[i]);
					NarrowNet narrowNet = net as NarrowNet;
					WideNet wideNet = net as WideNet;
					if (narrowNet != null && !narrowNet.Equals(nets[i]))
					{
						contentsDifferFromDisk = true;
					}
					else if(wideNet != null && !wideNet.Equals(nets[i]))
					{
						contentsDifferFromDisk = true;
					}
				}
			}
			else
			{
				contentsDifferFromDisk = true;
			}
			
			if (radioFillStations.Count == stations.Count)
			{
				for (int i = 0; i < radioFillStations.Count; i++)
				{
					Station srcStation = new Station(radioFillStations[i] as System.Xml.XmlElement);
					if (!srcStation.Equals(stations[i]))
					{
						contentsDifferFromDisk = true;
					}
				}
			}
			else
			{
				contentsDifferFromDisk = true;
			}
			
			// Clear out the Nets and Configs from the radio fill node.
			foreach (System.Xml.XmlNode netNode in radioFillNets)
			{
				radioFillNode.RemoveChild(netNode);
			}
			foreach (System.Xml.XmlNode stationNode in radioFillStations)
			{
				radioFillNode.RemoveChild(stationNode);
			}
			
			// Repopulate the radio fill with current Nets
			foreach (Net net in Nets)
			{
				// ImportNode copies the element made by ToXml into this document so it can be
				// appended. All nets go in first, in list order, followed by all stations.
				radioFillNode.AppendChild(radioFillNode.OwnerDocument.ImportNode(net.ToXml(), true));
			}
			
			// Repopulate the radio fill with current Stations
			foreach (Station station in stations)
			{
				radioFillNode.AppendChild(radioFillNode.OwnerDocument.ImportNode(station.ToXml(), true));
			}
		}
		
		/// <summary>
		/// Rebuilds both lists from the document, but only when Validate passes; on failure the
		/// lists keep their previous contents. The wait cursor is shown while this runs.
		/// </summary>
		public void Extract()
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			System.Windows.Forms.Cursor.Show();
			if (Validate())
			{
				nets.Clear();
				stations.Clear();
				
				string nodeName;
				
				// Instantiate the node reader
				System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(fillContents);
				
				// Move the reader past any spaces and kick off the loop
				reader.MoveToContent();
				
				// While reader has more to process
				while (reader.Read()) 
				{
					// Get the node type of the current node
					switch (reader.NodeType) 
					{
						case System.Xml.XmlNodeType.Element:
							{
								// ReadOuterXml consumes a whole element and leaves the reader on
								// the node after it, so this inner loop keeps going while that
								// next node is another net or config.
								nodeName = reader.Name;
								// Get the name of the node
								while (nodeName == "net" || nodeName == "config")
								{
									// Get a string of the outer Xml
									string xmlString = reader.ReadOuterXml();
									// Each element is parsed again into its own document so the
									// Net and Station constructors receive a standalone root
									// element.
									System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
									
									// Use the document to load a string so that it now has all the outer XML that the node did
									xmlDoc.LoadXml(xmlString);
									
									// Create the appropriate new object based on the node type.
									if (nodeName == "net")
									{
										nets.Add(CreateNetBasedOnBandwidth(xmlDoc.DocumentElement));
									}
									else
									{
										stations.Add(new Station(xmlDoc.DocumentElement));
									}
									nodeName = reader.Name;
								}
								break;
							}
					}
				}
			}
			
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			System.Windows.Forms.Cursor.Show();
		}
		
		/// <summary>
		/// Case-sensitive exact match against each net's Name; netName must not be null.
		/// </summary>
		public bool NetNameExists(string netName)
		{
			bool exists = false;
			
			foreach (Net net in nets)
			{
				if (netName.Equals(net.Name))
				{
					// Found one, we're done!
					exists = true;
					break;
				}
			}
			
			return exists;
		}
		
		public bool StationNameExists(string stationName)
		{
			bool exists = false;
			
			foreach (Station station in stations)
			{
				if (stationName.Equals(station.Name))
				{
					// Found one, we're done!
					exists = true;
					break;
				}
			}
			
			return exists;
		}
		
		/// <summary>
		/// Returns true without checking anything when no schemas were loaded. Otherwise the
		/// handler sets validationSuccessful to false on every problem reported during validation.
		/// </summary>
		public bool Validate()
		{
			validationSuccessful = true;
			
			if(fillContents.Schemas.Count > 0)
			{
				fillContents.Schemas.Compile();
				
				fillContents.Validate(new System.Xml.Schema.ValidationEventHandler(FillFileValidationHandler));
			}
			
			return validationSuccessful;
		}
		
		/// <summary>
		/// Writes the current document, which includes list edits only after Save has run, and
		/// makes the new path the current one.
		/// </summary>
		public void SaveFillToDisk(string newFilePath)
		{
			fillContents.Save(newFilePath);
			fillFilePath = newFilePath;
			contentsDifferFromDisk = false;
		}
		
		#region Private Methods
		/// <summary>
		/// Reached only through the public constructors, which rely on it to create empty lists
		/// before any load.
		/// </summary>
		private FillManager() 
		{
			nets = new List<Net>();
			stations = new List<Station>();
		}
		
		/// <summary>
		/// Picks the Net subtype from the band element's width attribute by case-insensitive
		/// prefix. For example, a width of "Wideband" gives a WideNet and "narrow" gives a
		/// NarrowNet; any other or missing width returns null. A net with no band child throws.
		/// </summary>
		private Net CreateNetBasedOnBandwidth(System.Xml.XmlNode netNode)
		{
			Net net = null;
			
			System.Xml.XmlElement bandElement = netNode.SelectSingleNode("band") as System.Xml.XmlElement;
			string widthString = bandElement.GetAttribute("width");
			
			if (widthString.StartsWith(WideBandPrefix, StringComparison.InvariantCultureIgnoreCase))
			{
				net = new WideNet(netNode as System.Xml.XmlElement);
			}
			else if (widthString.StartsWith(NarrowBandPrefix, StringComparison.InvariantCultureIgnoreCase))
			{
				net = new NarrowNet(netNode as System.Xml.XmlElement);
			}
			
			return net;
		}
		
		#endregion
		
		#region Event Handlers
		
		/// <summary>
		/// Any call, whether for a warning or an error, marks validation as failed.
		/// </summary>
		private void FillFileValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		{
			validationSuccessful = false;
			if (e != null) 
			{
				Logger.Log(LogLevel.Error, "*** FillManager - XML validation error - " + e.Message);
			}
			
			if (ValidationError != null)
			{
				ValidationError(this, e);
			}
		}
		#endregion
		#region Member Variables
		private const string WideBandPrefix = "wide";
		private const string NarrowBandPrefix = "narrow";
		
		/// <summary>
		/// Reset to true at the start of each Validate and set to false only by the handler.
		/// </summary>
		private bool validationSuccessful = false;
		private bool contentsDifferFromDisk = false;
		
		private System.Xml.XmlDocument fillContents;
		private List<Net> nets;
		private List<Station> stations;
		private string fillFilePath;
		
		#endregion
	}
}
