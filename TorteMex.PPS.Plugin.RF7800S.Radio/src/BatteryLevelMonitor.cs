using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32.SafeHandles;
using TorteMex.Utility.Log;
using ResponseResultCode = TorteMex.PPS.Plugin.RF7800S.Radio.Response.ResultCode;

namespace TorteMex.PPS.Plugin.RF7800S.Radio
{
	/// <summary>
	/// Carries a failure for one port to BatteryLevelError listeners; ExceptionMessage may hold
	/// several messages joined together, since the senders append to the last stored message.
	/// </summary>
	public class BatteryLevelErrorEventArgs
	{
		public enum ErrorType
		{
			CommunicationError,
			AuthenticationError
		}

		#region Private Members
		private ErrorType m_errorType;
		private string m_exceptionMessage;
		private string m_portName = string.Empty;
		#endregion // Private Members

		#region Constructor, Destructor, and Finalizer
		public BatteryLevelErrorEventArgs(string portName, ErrorType errorType, string exceptionMessage)
		{
			m_portName = portName;
			m_errorType = errorType;
			m_exceptionMessage = exceptionMessage;
		}
		#endregion // Constructor, Destructor, and Finalizer

		#region Properties
		public string PortName
		{
			get { return m_portName; }
		}


		public ErrorType Error
		{
			get { return m_errorType; }
		}


		public string ExceptionMessage
		{
			get { return m_exceptionMessage; }
		}
		#endregion // Properties
	}

	/// <summary>
	/// Carries one parsed charge reading for a port; BatteryLevel is a percentage of design
	/// capacity or a fixed value for an AA pack.
	/// </summary>
	public class BatteryLevelEventArgs
	{
		#region Private Members
		private int m_batteryLevel;
		private string m_portName = string.Empty;
		#endregion // Private Members

		#region Constructor, Destructor, and Finalizer
		public BatteryLevelEventArgs(string portName, int batteryLevel)
		{
			m_portName = portName;
			m_batteryLevel = batteryLevel;
		}
		#endregion // Constructor, Destructor, and Finalizer

		#region Properties
		public string PortName
		{
			get { return m_portName; }
		}


		public int BatteryLevel
		{
			get { return m_batteryLevel; }
		}

		#endregion // Properties
	}

	/// <summary>
	/// Polls radios on serial ports, one at a time, over a framed protocol: an 8 byte header of
	/// four little-endian Int16 values (type, payload length, type highlight, options), followed by
	/// an ASCII XML payload.
	/// </summary>
	public class BatteryLevelMonitor
	{
		#region Constants
		private const bool RTS_ENABLE = false; // Clear on power on
		private const bool DTR_ENABLE = false; // Clear on power on
		#endregion // Constants

		#region Events
		public event BatteryLevelEventHandler BatteryLevel;
		public event BatteryLevelErrorEventHandler BatteryLevelError;
		#endregion // Events

		#region Private Members
		/// <summary>
		/// Shared by every command builder, so two sends must never overlap; commands are cleared
		/// and rebuilt in it before each write.
		/// </summary>
		private byte[] m_cmdBuffer = new byte[4096]; // Make it super big to make certain we have enough space
		/// <summary>
		/// Set by ReadPort and WritePort on each call and extended by the callers, so it only
		/// reflects the most recent exchange.
		/// </summary>
		private string m_exceptionMessage;
		// Store the radios by port name to make sure there are no duplicate port names.
		private Dictionary<string, MonitoredRadio> m_radioDictionary = new Dictionary<string, MonitoredRadio>();
		#endregion // Private Members

		#region Constructor, Destructor, and Finalizer
		public BatteryLevelMonitor() { }
		#endregion // Constructor, Destructor, and Finalizer

		#region Methods
		/// <summary>
		/// Determines if the specified name exists in the system in the list of available ports, not if we can open it
		/// </summary>
		/// <param name="portName">The name of the serial port to examine</param>
		/// <returns>false if the port is _definitely_ unavailable</returns>
		public bool IsPortAvailable(string portName)
		{
			bool available = true;

			// The name match ignores case, so "com3" matches "COM3".
			available = SerialPort.GetPortNames().Any(x => string.Compare(x, portName, true) == 0);

			return available;
		}

		/// <summary>
		/// Determines if the specified name exists in the system in the list of available ports as well as open and in use by something else
		/// </summary>
		/// <param name="portName">The name of the serial port to examine</param>
		/// <returns>false if the port is _definitely_ not in use by something else and is available to open</returns>
		public bool IsPortReallyOpen(string portName)
		{
			// Share mode 0 asks for exclusive access, so an invalid handle means another holder
			// has the port, including this monitor's own open SerialPort. The handle is closed at
			// once so the check leaves nothing open.
			SafeFileHandle fileHandle = Win32.CreateFile(@"\\.\" + portName, Win32.GENERIC_READ | Win32.GENERIC_WRITE, 0, IntPtr.Zero,
				Win32.OPEN_EXISTING, Win32.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
			bool invalid = fileHandle.IsInvalid;
			fileHandle.Close();
			return invalid;
		}


		/// <summary>
		/// Adds a radio to the internal radio list for monitoring.
		/// </summary>
		/// <returns>true if the radio is added, false otherwise.</returns>
		public bool AddRadio(string portName, string username, string password)
		{
			// Fails, rather than throws, on a duplicate port name, because Dictionary.Add throws
			// on a repeated key; nothing is opened here, the port is only configured.
			bool success = true;
			SerialPort serialPort = new SerialPort();
			MonitoredRadio radio = null;
			try
			{
				serialPort.PortName = portName;
				serialPort.BaudRate = 115200;
				serialPort.Handshake = Handshake.None;
				serialPort.Parity = Parity.None;
				serialPort.StopBits = StopBits.One;
				serialPort.RtsEnable = RTS_ENABLE;
				serialPort.DtrEnable = DTR_ENABLE;
				serialPort.DataBits = 8;
				serialPort.ReadBufferSize = 2048;
				serialPort.WriteBufferSize = 8192;
				// Each Read or Write waits up to 500 ms; ReadPort adds 100 ms sleeps between its
				// retries, so a silent radio costs about 1.8 s per header read.
				serialPort.ReadTimeout = 500;
				serialPort.WriteTimeout = 500;
				radio = new MonitoredRadio {
					PortName = portName, Port = serialPort, Username = username, Password = password
				};
				m_radioDictionary.Add(portName, radio);
			}
			catch (Exception) { success = false; }

			return success;
		}


		/// <summary>
		/// Removes a radio from the internal radio list.
		/// </summary>
		/// <param name="portName">Serial port name of the radio to remove from the list.</param>
		/// <remarks>This method <b>does not</b> resume monitoring the radio port(s),
		/// resuming is controlled by the <b>GetBatteryLevels</b> method.</remarks>
		public void RemoveRadio(string portName)
		{
			if (m_radioDictionary.ContainsKey(portName))
			{
				MonitoredRadio radio = m_radioDictionary[portName];
				// A port this monitor holds open reports as "really open", so this is how the
				// monitor tells that it owns an open port before closing it.
				if (IsPortReallyOpen(portName))
				{
					try
					{
						radio.Port.Close();
					}
					catch (UnauthorizedAccessException) { }
					catch (IOException) { }
				}
				m_radioDictionary.Remove(portName);
			}
		}


		/// <summary>
		/// Removes all the radios in the internal radio list.
		/// </summary>
		/// <remarks>This method <b>does not</b> resume monitoring the radio port(s),
		/// resuming is controlled by the <b>GetBatteryLevels</b> method.</remarks>
		public void RemoveAllRadios()
		{
			// Closes each port before the list is emptied; close errors are ignored so one bad
			// port does not stop the others.
			foreach (MonitoredRadio radio in m_radioDictionary.Values)
			{
				if (IsPortReallyOpen(radio.Port.PortName))
				{
					try
					{
						radio.Port.Close();
					}
					catch (UnauthorizedAccessException) { }
					catch (IOException) { }
				}
			}
			ClearRadioList();
		}


		public void ClearRadioList()
		{
			m_radioDictionary.Clear();
		}


		/// <summary>
		/// Sends a request to each radio in the internal radio list for the latest
		/// battery level.
		/// </summary>
		public void GetBatteryLevels()
		{
			RequestBatteryLevelsTask();
		}


		/// <summary>
		/// Sends a request to each radio in the internal radio list for the latest
		/// battery level.
		/// </summary>
		protected bool RequestBatteryLevelsTask()
		{
			// Battery status was successfully requested from at least one radio.
			bool success = false;
			// This stores a message to pass into the error event handler.
			string message = string.Empty;

			// Iterates over a copy so radios removed while a request is in progress do not break
			// the enumeration.
			List<MonitoredRadio> radioList = m_radioDictionary.Values.ToList<MonitoredRadio>();
			foreach (MonitoredRadio radio in radioList)
			{
				// A radio whose Port was set to null after removal, or whose port has disappeared
				// from the system, is skipped without an error event.
				if (radio.Port != null && IsPortAvailable(radio.PortName))
				{
					// Assume we want to restore the port to the closed state
					
					bool portAlreadyOpen = IsPortReallyOpen(radio.Port.PortName);
					// If the check finds the handle held, the port is treated as already open and
					// used as is; the open attempt is made only otherwise.
					if (!portAlreadyOpen)
					{
						try
						{
							radio.Port.Open();
							portAlreadyOpen = true;
							// Stale bytes from an earlier exchange would otherwise be read as the
							// start of the next header.
							radio.Port.DiscardInBuffer();
							radio.Port.DiscardOutBuffer();
						}
						catch (Exception ex) { message = ex.Message; } // Try to recover from open errors.
					}

					if (!portAlreadyOpen)
					{
						// We have really failed, so notify the client
						BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName, BatteryLevelErrorEventArgs.ErrorType.CommunicationError, message);
						BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
						if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
						continue;
					}

					// One successful radio is enough for the whole poll to report success. The radio is
					// signed in with its stored credentials first; a refused sign-in skips the request.
					success |= Authenticate(radio) && RequestBatteryLevel(radio);

					// The port is closed after every request, so between polls other programs can
					// use it.
					if (IsPortReallyOpen(radio.Port.PortName))
					{
						try
						{
							radio.Port.Close();
						}
						catch (UnauthorizedAccessException) { }
						catch (IOException) { }

						// Removal during the request leaves this SerialPort without an owner, so
						// it is disposed here.
						if (!m_radioDictionary.ContainsKey(radio.PortName))
						{
							// Handle the case first: have an open serial port, but the radio has been removed during the battery level request
							radio.Port.Dispose();
							radio.Port = null;
						}
					}
				}
			}

			return success;
		}


		/// <summary>
		/// Authenticates the user on the radio
		/// </summary>
		/// <param name="radio">The radio it should authenticate with.</param>
		/// <returns>true on success, false otherwise.</returns>
		protected bool Authenticate(MonitoredRadio radio)
		{
			// Build the auth message using XmlDocument
			XmlDocument doc = new XmlDocument();
			// The credentials are set as attributes through the DOM so that special characters in
			// them are escaped in the XML.
			doc.LoadXml("<auth><username /></auth>");
			XmlElement usernameElement = doc.SelectSingleNode("/auth/username") as XmlElement;
			usernameElement.SetAttribute("name", radio.Username);
			usernameElement.SetAttribute("pass", radio.Password);
			// ASCII encoding turns every non-ASCII character in the credentials into '?'.
			byte[] authData = Encoding.ASCII.GetBytes(doc.InnerXml);

			// * Build successful, try to start the protocol comm *
			// (Re-)initialize the command buffer
			Array.Clear(m_cmdBuffer, 0, m_cmdBuffer.Length);

			// Message Type
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageType.Auth), 0, m_cmdBuffer, 0, 2);

			// Message Length
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)authData.Count()), 0, m_cmdBuffer, 2, 2);

			// Message Type Highlight
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageTypeHighlight.Auth), 0, m_cmdBuffer, 4, 2);

			// Message Options
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)512), 0, m_cmdBuffer, 6, 2);

			// Authentication XML
			Buffer.BlockCopy(authData, 0, m_cmdBuffer, 8, authData.Count());

			// Copied only to log the header; the write below sends straight from m_cmdBuffer with
			// the same length.
			byte[] sendData = new byte[authData.Count() + 8];
			Buffer.BlockCopy(m_cmdBuffer, 0, sendData, 0, sendData.Length);

			StringBuilder builder = new StringBuilder();
			builder.Length = 0;
			builder.Append("BatteryLevelMonitor: send AUTH to ");
			builder.Append(radio.PortName);
			builder.Append(": ");
			// Only the header is logged, the payload holds the credentials
			builder.Append(BitConverter.ToString(sendData, 0, 8));
			LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

			bool success = WritePort(radio.Port, m_cmdBuffer, 0, authData.Count() + 8);
			if (success)
			{
				// A command succeeds only after two replies in order: an ACK, then a RESP whose
				// result code is 0.
				success = ExpectedResponseReceived(radio.Port, ResponseType.Ack, false);
				if (success)
				{
					success = ExpectedResponseReceived(radio.Port, ResponseType.Resp, false);
					if (!success)
					{
						builder.Length = 0;
						builder.Append(m_exceptionMessage);
						builder.Append("  Failed to get RESP for AUTH command.");
						m_exceptionMessage = builder.ToString();
						BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
							BatteryLevelErrorEventArgs.ErrorType.AuthenticationError, m_exceptionMessage);
						BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
						if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
					}
				}
				else
				{
					builder.Length = 0;
					builder.Append(m_exceptionMessage);
					builder.Append("  Failed to get ACK for AUTH command.");
					m_exceptionMessage = builder.ToString();
					BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
						BatteryLevelErrorEventArgs.ErrorType.CommunicationError, m_exceptionMessage);
					BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
					if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
				}
			}
			else
			{
				builder.Length = 0;
				builder.Append(m_exceptionMessage);
				builder.Append("  Failed to send AUTH command.");
				m_exceptionMessage = builder.ToString();
				BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
					BatteryLevelErrorEventArgs.ErrorType.CommunicationError, m_exceptionMessage);
				BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
				if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
			}

			return success;
		}


		/// <summary>
		/// Sends the status request to a single radio to get the latest battery status for that radio.
		/// </summary>
		/// <param name="radio">The radio to send the request to.</param>
		/// <returns>true on success, false otherwise.</returns>
		protected bool RequestBatteryLevel(MonitoredRadio radio)
		{
			// Build the status request using XmlDocument
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<status><request/></status>");
			XmlElement reportElement = doc.SelectSingleNode("/status/request") as XmlElement;
			reportElement.SetAttribute("type", "battery");
			reportElement.SetAttribute("report", "now");
			// The payload length is written as an Int16 and the buffer holds 4096 bytes, so a
			// payload must stay under 4088 bytes.
			byte[] statusRequestData = Encoding.ASCII.GetBytes(doc.InnerXml);

			// * Build successful, try to start the protocol comm *
			// (Re-)initialize the command buffer
			Array.Clear(m_cmdBuffer, 0, m_cmdBuffer.Length);
			// Message Type
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageType.StatusRequest), 0, m_cmdBuffer, 0, 2);

			// Message Length
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)statusRequestData.Count()), 0, m_cmdBuffer, 2, 2);

			// Message Type Highlight
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageTypeHighlight.StatusRequest), 0, m_cmdBuffer, 4, 2);

			// Message Options
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)512), 0, m_cmdBuffer, 6, 2);

			// Status Request XML
			Buffer.BlockCopy(statusRequestData, 0, m_cmdBuffer, 8, statusRequestData.Count());

			byte[] sendData = new byte[statusRequestData.Count() + 8];
			Buffer.BlockCopy(m_cmdBuffer, 0, sendData, 0, sendData.Length);

			StringBuilder builder = new StringBuilder();
			builder.Length = 0;
			builder.Append("BatteryLevelMonitor: send STRQ to ");
			builder.Append(radio.PortName);
			builder.Append(": ");
			builder.Append(BitConverter.ToString(sendData));
			LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

			bool success = WritePort(radio.Port, m_cmdBuffer, 0, statusRequestData.Count() + 8);
			if (success)
			{
				success = ExpectedResponseReceived(radio.Port, ResponseType.Ack, false);
				if (success)
				{
					// A status request expects an ACK, then a STATUS message that parses into a
					// battery level; the level event fires inside ExpectedResponseReceived.
					success = ExpectedResponseReceived(radio.Port, ResponseType.Status, false);
					if (!success)
					{
						builder.Length = 0;
						builder.Append(m_exceptionMessage);
						builder.Append("  Failed to get STAT for STRQ command.");
						m_exceptionMessage = builder.ToString();
						BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
							BatteryLevelErrorEventArgs.ErrorType.AuthenticationError, m_exceptionMessage);
						BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
						if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
					}
				}
				else
				{
					builder.Length = 0;
					builder.Append(m_exceptionMessage);
					builder.Append("  Failed to get ACK for STRQ command.");
					m_exceptionMessage = builder.ToString();
					BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
						BatteryLevelErrorEventArgs.ErrorType.CommunicationError, m_exceptionMessage);
					BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
					if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
				}
			}
			else
			{
				builder.Length = 0;
				builder.Append(m_exceptionMessage);
				builder.Append("  Failed to send STRQ command.");
				m_exceptionMessage = builder.ToString();
				BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(radio.PortName,
					BatteryLevelErrorEventArgs.ErrorType.CommunicationError, m_exceptionMessage);
				BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
				if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
			}

			return success;
		}


		/// <summary>
		/// Listens for and process the expected responses.
		/// </summary>
		/// <param name="port">The serial port to listen on.</param>
		/// <param name="expectedResponse">The response expected by this method.</param>
		/// <param name="ackPayloadExpected">
		/// true if an extended payload is expected on the Ack call, false if not extended payload is expected.
		/// </param>
		/// <returns>true if the expected response is received, false otherwise.</returns>
		protected bool ExpectedResponseReceived(SerialPort port, ResponseType expectedResponse, bool ackPayloadExpected)
		{
			// Indicate the success of this function
			bool success = false;

			byte[] buffer = null;

			Int16[] msgList = new Int16[4];
			byte[] aaBuffer = null;
			int responseResult = 1;
			bool readSuccess = false;
			int numReadRetries = 0;

			StringBuilder builder = new StringBuilder();
			// Reads at most three headers. A message of another type is read and dropped, and
			// counts as one attempt, so two unrelated messages can come before the one expected.
			while ((!success) && (numReadRetries <= 2))
			{
				readSuccess = ReadPort(port, out buffer, 8, 2);
				numReadRetries++;
				if (readSuccess)
				{
					// The 8 header bytes are unpacked into four Int16 values: type, payload
					// length, type highlight and options.
					Buffer.BlockCopy(buffer, 0, msgList, 0, 8);

					switch (msgList[0]) // Message Type
					{
						case (Int16)MessageType.Ack:
							{
								builder.Length = 0; builder.Append("BatteryLevelMonitor: Received ACK from "); builder.Append(port.PortName); LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

								readSuccess = true;
								if (ackPayloadExpected)
								{
									readSuccess = ReadPort(port, out aaBuffer, 4, 2);
								}

								// Got the response we're expecting to receive, note that it's done.
								success = (readSuccess && (expectedResponse == ResponseType.Ack));
								break;
							}
						case (Int16)MessageType.Resp:
							{
								builder.Length = 0; builder.Append("BatteryLevelMonitor: Received RESP from "); builder.Append(port.PortName); LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

								// The payload length comes from header field 1. If that field is
								// negative, the byte array allocation in ReadPort throws.
								readSuccess = ReadPort(port, out aaBuffer, msgList[1], 2);
								if (!readSuccess) { break; }

								responseResult = ProcessResponse(aaBuffer);

								// Got the response we're expecting to receive, note that it's done.
								success = ((expectedResponse == ResponseType.Resp) && (responseResult == 0));
								break;
							}
						case (Int16)MessageType.Status:
							{
								builder.Length = 0; builder.Append("BatteryLevelMonitor: Received STATUS from "); builder.Append(port.PortName); LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

								readSuccess = ReadPort(port, out aaBuffer, msgList[1], 2);
								if (!readSuccess) { break; }

								int batteryLevel = 0;
								// When this fails the loop reads another header instead of
								// returning, which uses up the retry budget.
								success = ProcessBatteryStatusResponse(aaBuffer, out batteryLevel);
								if (!success) { break; }

								BatteryLevelEventArgs eventArgs = new BatteryLevelEventArgs(port.PortName, batteryLevel);
								BatteryLevelEventHandler evt = BatteryLevel;
								if (evt != null) { evt(eventArgs); }
								break;
							}
						// These payloads are read only to drain them from the port, so the next
						// header read starts on a message boundary.
						case (Int16)MessageTypeHighlight.ExtStatus: // The 7780-S7 received these messages instead of the above status messages
							{
								builder.Length = 0; builder.Append("BatteryLevelMonitor: Received Ext SA from "); builder.Append(port.PortName); LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

								readSuccess = ReadPort(port, out aaBuffer, msgList[1], 2);
								break;
							}
						case (Int16)MessageTypeHighlight.BatteryStatus: // The 7780-S7 received these messages instead of the above status messages
							{
								builder.Length = 0; builder.Append("BatteryLevelMonitor: Received SA from "); builder.Append(port.PortName); LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

								readSuccess = ReadPort(port, out aaBuffer, msgList[1], 2);
								break;
							}
						default:
							{
								builder.Length = 0;
								builder.Append("BatteryLevelMonitor: Unexpectedly received ");
								builder.Append(BitConverter.ToString(buffer));
								builder.Append(" from ");
								builder.Append(port.PortName);
								LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());
								break;
							}
					}
				}
			}

			return success;
		}


		/// <summary>
		/// Reads the data out of port.
		/// </summary>
		/// <param name="port">The serial port to read the data from.</param>
		/// <param name="data">The buffer filled with the data read.</param>
		/// <param name="numBytes">The amount to read from the serial port.</param>
		/// <param name="maxRetries">The number of times to re-read the port before returning a failure.</param>
		/// <returns>true if the expected number of characters is read, false otherwise.</returns>
		protected bool ReadPort(SerialPort port, out byte[] data, int numBytes, int maxRetries)
		{
			// Read may return fewer bytes than asked, so reading continues at the offset where the
			// last read stopped; maxRetries 2 allows up to three reads.
			int numRead = 0, numRemain = numBytes;
			data = new byte[numBytes];
			int retryCount = 0;

			m_exceptionMessage = string.Empty;

			while ((numRemain > 0) && (retryCount <= maxRetries))
			{
				numRead = 0;
				try
				{
					numRead = port.Read(data, numBytes - numRemain, numRemain);
				}
				catch (IOException ex) { m_exceptionMessage = ex.Message; }
				catch (TimeoutException ex) { m_exceptionMessage = ex.Message; }
				catch (UnauthorizedAccessException ex) { m_exceptionMessage = ex.Message; }
				catch (InvalidOperationException ex) { m_exceptionMessage = ex.Message; }

				// When an exception is caught numRead stays 0, so a timeout only uses up a retry.
				numRemain -= numRead;
				retryCount++;
				if (numRemain > 0) { Thread.Sleep(100); }
			}

			return (numRemain == 0);
		}


		/// <summary>
		/// Writes the data to the port.
		/// </summary>
		/// <param name="port">The serial port to write to.</param>
		/// <param name="data">The data to write to the serial port.</param>
		/// <param name="offset">The offset in the data to start writing from.</param>
		/// <param name="count">The number of bytes to write.</param>
		/// <returns>true on success, false otherwise.</returns>
		protected bool WritePort(SerialPort port, byte[] data, int offset, int count)
		{
			bool success = true;

			m_exceptionMessage = string.Empty;

			try
			{
				port.Write(data, offset, count);
			}
			catch (Exception ex)
			{
				m_exceptionMessage = ex.Message;
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Processes the response received from a sent message.
		/// </summary>
		/// <param name="responseData">The raw data from the response message.</param>
		/// <returns>The response result code.</returns>
		protected int ProcessResponse(byte[] responseData)
		{
			// Convert the response data to an XML document
			string responseText = new string(Encoding.UTF8.GetChars(responseData));
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			// A missing element, a missing code attribute or malformed XML all give GeneralError,
			// so callers treat any nonzero result as a failure.
			int resultCode = (int)ResponseResultCode.GeneralError;
			try
			{
				// Leading whitespace is trimmed because LoadXml rejects it before an XML
				// declaration.
				doc.LoadXml(responseText.TrimStart(new char[] { ' ', '\t', '\n' }));

				// Get the response's result code
				XmlNode result = doc.SelectSingleNode("/response/result");
				if (result != null)
				{
					// The result code should always be there, but it's not required by the DTD, so verify before converting
					XmlNode code = result.Attributes.GetNamedItem("code");
					int intCode;
					if ((code != null) && (int.TryParse(code.Value, out intCode)))
					{
						resultCode = intCode;
					}
				}
			}
			catch (Exception)
			{
				// nothing to do...we should never get a bad response
			}

			return resultCode;
		}


		/// <summary>
		/// Processes the battery status response received from a sent message.
		/// </summary>
		/// <param name="responseData">The raw data from the response message.</param>
		/// <param name="batteryLevel">Variable to store output battery level if the status is correctly parsed, set to 0 if error.</param>
		/// <returns>true if the battery level was parsed, false otherwise.</returns>
		/// <example>
		/// An example battery status response follows:
		/// 
		/// <status>
		///     <class
		///         name="jem"
		///         version="3" />
		///     <class
		///         name="time_of_day"
		///         version="1" />
		///     <time_of_day>
		///         <now
		///             utc="20110523151549.370929" />
		///         <local
		///             time="20110523151549.370929 -0500" />
		///     </time_of_day>
		///     <li_ion>
		///         <compensated_available_capacity>0</compensated_available_capacity>
		///         <design_capacity>3250</design_capacity>
		///     </li_ion>
		///     <aa_pack>
		///         <status>low</status>
		///     </aa_pack>
		/// </status>
		/// 
		/// The two samples above are a Li-Ion and an AA pack.  The program
		/// will check to see if a Li_ion block exists, and if so it will process
		/// that battery level.  Otherwise, it will check for a AA pack block
		/// and see if that status is one that indicates low or critical battery level.
		/// </example>
		protected bool ProcessBatteryStatusResponse(byte[] responseData, out int batteryLevel)
		{
			batteryLevel = 0;

			// Convert the response data to an XML document
			string responseText = new string(Encoding.UTF8.GetChars(responseData));
			XmlDocument doc = new XmlDocument();
			// A null XmlResolver stops the parser from fetching external DTDs or entities named in
			// a reply.
			doc.XmlResolver = null;

			bool success = true;
			try
			{
				doc.LoadXml(responseText.TrimStart(new char[] { ' ', '\t', '\n' }));
				// A missing root "status" makes statusElement null, and the NullReferenceException
				// that follows is not an XmlException, so it is not caught here.
				XmlElement statusElement = doc.SelectSingleNode("status") as XmlElement;

				XmlElement liIonElement = statusElement.SelectSingleNode("li_ion") as XmlElement;
				XmlElement aaPackElement = statusElement.SelectSingleNode("aa_pack") as XmlElement;

				// An li_ion block takes precedence when both battery kinds are present.
				if (liIonElement != null)
				{
					XmlElement availableCapacityElement = liIonElement.SelectSingleNode("compensated_available_capacity") as XmlElement;
					XmlElement designCapacityElement = liIonElement.SelectSingleNode("design_capacity") as XmlElement;

					int availableCapacity = 0;
					int designCapacity = 0;
					success = ((availableCapacityElement != null) && (designCapacityElement != null) &&
								int.TryParse(availableCapacityElement.InnerText, out availableCapacity) &&
								int.TryParse(designCapacityElement.InnerText, out designCapacity) &&
								(designCapacity != 0));

					// Integer division truncates, for example 1625 * 100 / 3250 = 50 and 1624 *
					// 100 / 3250 = 49. A value above design capacity gives more than 100.
					if (success) { batteryLevel = (availableCapacity * 100) / designCapacity; }
				}
				else if (aaPackElement != null)
				{
					XmlElement aaPackStatusElement = aaPackElement.SelectSingleNode("status") as XmlElement;
					success = (aaPackStatusElement != null);
					if (success)
					{
						string aaPackStatus = aaPackStatusElement.InnerText;
						// The status text must match exactly and in lower case; any other value
						// counts as a parse failure.
						if (aaPackStatus == "ok") { batteryLevel = 85; } // Random value greater than low battery level
						else if (aaPackStatus == "low") { batteryLevel = 35; } // Random value just on low battery level
						else if (aaPackStatus == "critical") { batteryLevel = 0; } // Perfectly dead battery
						else
						{
							success = false;
						}
					}

				}
				else
				{
					success = false;
				}

			}
			catch (XmlException)
			{
				// nothing to do...we should never get a bad response
				success = false;
			}

			return success;
		}


		/// <summary>
		/// Sends a bare 8 byte RST header and waits for no reply. Returns false, with no error
		/// event, if the port name is not in the list.
		/// </summary>
		public bool ResetRadio(string portName)
		{
			string message = string.Empty;
			StringBuilder builder = new StringBuilder();
			builder.Append("Starting to reset radio "); builder.Append(portName);
			LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());
			// Unlike the polling loop, a port held open elsewhere is used here without being
			// opened.
			bool success = m_radioDictionary.ContainsKey(portName);
			if (success)
			{
				bool portAlreadyOpen = IsPortReallyOpen(portName);
				if (!portAlreadyOpen)
				{
					try
					{
						m_radioDictionary[portName].Port.Open();
						m_radioDictionary[portName].Port.DiscardInBuffer();
						m_radioDictionary[portName].Port.DiscardOutBuffer();
						success = true;
					}
					catch (Exception ex) { message = ex.Message; success = false; } // Try to recover from open errors.
				}

				// The buffer is not cleared here, but only the first 8 bytes, all of which are
				// rewritten, are sent.
				if (success)
				{
					// Message Type
					Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageType.Reset), 0, m_cmdBuffer, 0, 2);

					// Length (Reset message has zero length)
					Buffer.BlockCopy(BitConverter.GetBytes((Int16)0), 0, m_cmdBuffer, 2, 2);

					// Message Type Highlight
					Buffer.BlockCopy(BitConverter.GetBytes((Int16)MessageTypeHighlight.Reset), 0, m_cmdBuffer, 4, 2);

					// Message Options
					Buffer.BlockCopy(BitConverter.GetBytes((Int16)512), 0, m_cmdBuffer, 6, 2);

					// If this works it will not even get an ACK until the reset window has popped up on the display, at which point port
					// communication has changed channel and it will timeout from the read anyways.  So instead of calling ExpectedResponseReceived
					// and waiting for the timeout, we'll instead just send it and then if it didn't work, then it will wait for an actual radio to
					// appear in the scan m.o.

					success = WritePort(m_radioDictionary[portName].Port, m_cmdBuffer, 0, 8);
					if (success)
					{
						builder.Length = 0;
						builder.Append("Sent RST command to "); builder.Append(portName);
						LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());

						try
						{
							m_radioDictionary[portName].Port.Close();
						}
						catch (UnauthorizedAccessException) { }
						catch (IOException) { }
					}
					else
					{
						builder.Length = 0;
						builder.Append("Failed to send RST command to "); builder.Append(portName);
						LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());
						m_exceptionMessage = builder.ToString();
						BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(portName,
							BatteryLevelErrorEventArgs.ErrorType.CommunicationError, m_exceptionMessage);
						BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
						if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
					}
				}
				else
				{
					// We have really failed, so notify the user at the very least.
					// Using the BatteryLevelErrorEventHandler isn't entirely correct here, but we
					// want the user to know that something went wrong here and we're reporting up a port error
					BatteryLevelErrorEventArgs errorEventArgs = new BatteryLevelErrorEventArgs(portName,
						BatteryLevelErrorEventArgs.ErrorType.CommunicationError, message);
					BatteryLevelErrorEventHandler batteryLevelError = BatteryLevelError;
					if (batteryLevelError != null) { batteryLevelError(errorEventArgs); }
				}
			}
			else
			{
				builder.Length = 0;
				builder.Append("Radio "); builder.Append(portName); builder.Append(" not found in dictionary.");
				LogProvider.LogProviderSingleton.AppendLineToLog(builder.ToString());
			}

			return success;
		}
		#endregion // Methods
	}
}
