/*
 * Judges the port's open state with a Win32 exclusive-open probe, in addition to
 * SerialPort.IsOpen. Open runs the usual setup only when both checks agree. Close and Dispose also
 * dispose the SerialPort and leave m_serialPort null. All port work locks on the port-name string,
 * and IsPortAvailable separately checks the name against the ports the system lists.
 */
using System;
using System.IO.Ports;
using Microsoft.Win32.SafeHandles;
using System.Linq;

namespace TorteMex.FillLoaderEngine
{
    public class EventDrivenSerialTransportSpr : EventDrivenSerialTransport
    {
        public EventDrivenSerialTransportSpr(string portName, int baudRate) :
            this(portName, baudRate, Parity.None, 8, StopBits.One, Handshake.None)
        { 
        }

        public EventDrivenSerialTransportSpr(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake) :
            this(portName, baudRate, parity, dataBits, stopBits, handshake, false, false)
        { 
        }

        /// <summary>
        /// The base constructor has already built and configured the port under the original lock
        /// object. From here on, both classes lock on this port-name string instead.
        /// </summary>
        public EventDrivenSerialTransportSpr(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake, bool rtsEnabled, bool dtrEnabled) :
            base(portName, baudRate, parity, dataBits, stopBits, handshake, rtsEnabled, dtrEnabled)
        {
            // we will use the name of the comm object to lock 
            // so we can verify the comm port is actually closed and unlocked
            m_serialPortLockObject = portName;
        }

        /// <summary>
        /// Case-insensitive match against the names SerialPort.GetPortNames returns; whether the
        /// port is open plays no part.
        /// </summary>
        public bool IsPortAvailable(string portName)
        {
            bool result = true;

            result = SerialPort.GetPortNames().Any(x => string.Compare(x, portName, true) == 0);

            return result;
        }

        /// <summary>
        /// Returns true when the exclusive Win32 open fails, meaning the handle is invalid. That
        /// happens when the port is already held open, including by this process, and also when it
        /// cannot be opened for any other reason. A probe handle that did open is closed at once.
        /// </summary>
        public bool IsPortReallyOpen(string portName)
        {
            SafeFileHandle h = TorteMex.PPS.Plugin.RF7800S.Radio.Win32.CreateFile(@"\\.\" + portName, TorteMex.PPS.Plugin.RF7800S.Radio.Win32.GENERIC_READ | TorteMex.PPS.Plugin.RF7800S.Radio.Win32.GENERIC_WRITE, 0, IntPtr.Zero, TorteMex.PPS.Plugin.RF7800S.Radio.Win32.OPEN_EXISTING, 0x40000000u, IntPtr.Zero);

            bool access = h.IsInvalid;
            h.Close();
            return access;
        }

        public override void Open()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("EventDrivenSerialTransportSpr.Open(): ");
            sb.Append(m_serialPort.PortName);
            m_applicationLog.AppendLineToLog(sb.ToString());

            lock ( m_serialPortLockObject )
            {
                // SerialPort.Open is skipped when the probe finds the port already held.
                if ( !IsPortReallyOpen(m_serialPort.PortName) )
                {
                    // we are not open 
                    // so open it
                    try
                    {
                        m_serialPort.Open();
                    }
                    catch ( Exception ex )
                    {
                        // notify caller
                        if ( m_statusClient != null )
                        {
                            m_statusClient.TransportNotReady_A(EngineInitFailure.ComPortOpenFailure, ex.Message);
                        }
                    }
                }

                // now verify with Win32 that we are open
                if ( m_serialPort.IsOpen && IsPortReallyOpen(m_serialPort.PortName) )
                {
                    m_serialPort.DiscardInBuffer();
                    m_serialPort.DiscardOutBuffer();

                    m_incomingIdleTimer = new System.Threading.Timer(OnIncomingIdleTimerElapsed, null, System.Threading.Timeout.Infinite, m_incomingTimerDuration);
                    m_incomingTimerRunning = false;

                    m_serialPort.DataReceived += SerialPort_DataReceived;
                    RaiseDataReceivedOnMono();

                    if ( m_statusClient != null )
                    {
                        m_statusClient.TransportReady_A(m_serialPort.PortName);
                    }
                }
            }            
        }

        
        public override void Close()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransportSpr.Close(): " + m_serialPort.PortName);

            lock ( m_serialPortLockObject )
            {
                // use our own Win32 version here to determine "real" status and not the inherited flag;
                // the idle timer exists only after our own Open succeeded
                if ( m_incomingIdleTimer != null && IsPortReallyOpen(m_serialPort.PortName) )
                {
                    m_incomingIdleTimer.Dispose();
                    m_incomingIdleTimer = null;
                    m_incomingTimerRunning = false;

                    m_serialPort.DataReceived -= SerialPort_DataReceived;

                    try
                    {
                        m_serialPort.Close();
                    }
                    catch ( UnauthorizedAccessException )
                    {
                    }
                    catch ( System.IO.IOException )
                    {
                    }
                    finally
                    {
                        // Disposed and dropped whether or not Close threw; m_serialPort stays null
                        // afterwards.
                        if ( m_serialPort != null )
                        {
                            m_serialPort.Dispose();
                            m_serialPort = null;
                        }
                    }
                }
            }

            // Sent whether or not the port was torn down.
            if ( m_statusClient != null )
            {
                m_statusClient.ShutdownComplete_A();
            }
            
        }


        /// <summary>
        /// Releases the serial port.
        /// </summary>
        public override void Dispose()
        {
            m_applicationLog.AppendLineToLog("EventDrivenSerialTransportSpr.Dispose()");

            // Unlike Close, this takes no lock. The port is released only when the idle timer
            // exists, which is after an Open not yet followed by Close.
            m_asyncCaller.Close();

            if ( m_incomingIdleTimer != null )
            {
                m_incomingIdleTimer.Dispose();
                m_incomingIdleTimer = null;
                m_incomingTimerRunning = false;
                if ( m_serialPort != null )
                {
                    m_applicationLog.AppendLineToLog("EventDrivenSerialTransportSpr.Dispose(): " + m_serialPort.PortName);
                    m_serialPort.DataReceived -= SerialPort_DataReceived;

                    if ( m_serialPort != null )
                    {
                        m_serialPort.Dispose();
                        m_serialPort = null;
                    }
                }
            }
        }
    }
}
