using System;
using TorteMex.FillLoaderEngine;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// The reasons for which a transport may fail to initialize.
    /// </summary>
    public enum EngineInitFailure
    {
        /// <summary>
        /// GeneralFailure is the zero value, so an unassigned reason reads as a general failure
        /// rather than a specific cause.
        /// </summary>
        GeneralFailure = 0,
        ComPortOpenFailure = 1,
        TelnetSocketFailure = 2,
        PPPConnectionFailure = 3,
        /// <summary>
        /// WasShutdown is reported when initialization stops because the transport was closed, not
        /// because of a device or network fault.
        /// </summary>
        WasShutdown = 4,
        TimedOut = 5,
        // The other spellings of the programming plug-in's engines.
        PhyPortOpenFailure = ComPortOpenFailure,
        COM_PORT_OPEN_FAILURE = ComPortOpenFailure,
        TargetConnectTimeout = TimedOut,
        CONNECTION_TIMED_OUT = TimedOut
    }

    /// <summary>
    /// The standard interface to all FillLoaderEngine transports.
    /// </summary>
    public interface IFillTransport : IDisposable
    {
        /// <summary>
        /// The ITransportStatus where we'll directly call asynchronously,
        /// received status and, first having converted to _A'ed delegates.
        /// </summary>
        ITransportStatus StatusClient { get; set; }

        /// <summary>
        /// The object type of newValue depends on which parameter is named. Serial parameters and
        /// DHCPEnable apply to different transports, so one transport may not accept all of them.
        /// </summary>
        void ChangeCommParam(TransportParams paramEnum, object newValue);
        /// <summary>
        /// Adjusts for the status updates were sending :-) by our delay.
        /// </summary>
        long GetAdjustedTimeout(int initialTimeout);

        /// <summary>
        /// Closes the transport synchronously.
        /// </summary>
        void Close();

        /// <summary>
        /// Closes the transport asynchronously.
        /// </summary>
        void Close_A();

        /// <summary>
        /// Opens the tranport synchronously.
        /// </summary>
        void Open();

        /// <summary>
        /// Opens the transport asynchonously.
        /// </summary>
        void Open_A();

        /// <summary>
        /// Write the specified data to our transport (asynchronously).
        /// </summary>
        /// <param name="dataOut">the buffer containing the data we want to write</param>
        /// <param name="dataLength">the length of the data there to write</param>
        void Write(byte[] dataOut, int dataLength);
    }

    /// <summary>
    /// The standard interface implemented by clients of IFillTransports.
    /// </summary>
    public interface ITransportStatus
    {
        /// <summary>
        /// The transport has become successfully connected to our destination, if
        /// applicable.
        /// </summary>
        /// <param name="remoteAddr">the string describing our transport success</param>
        void TransportReady(string remoteAddr);

        /// <summary>
        /// We have failed to initialize our transport.
        /// </summary>
        /// <param name="reason">the enum reason due to which init failed</param>
        /// <param name="infoText">information (e.g. error string) describing reason init failed in more detail.</param>
        void TransportNotReady(EngineInitFailure reason, string infoText);

        /// <summary>
        /// Our transport got too much stuff for us too handle (error).
        /// </summary>
        /// <param name="infoText"></param>
        void FatalError(string infoText);

        /// <summary>
        /// Data arrived on the transport that requires our attention.
        /// </summary>
        /// <param name="dataIn">the buffer containing the data which we got</param>
        /// <param name="dataLength">the length of that data</param>
        void ReceivedData(byte[] dataIn, int dataLength);

        /// <summary>
        /// The transport closed successfully.
        /// </summary>
        void ShutdownComplete();
        #region threading specific

        /// <summary>
        /// Using this method, callers can call directly.
        /// </summary>
        /// <param name="remoteAddr">the string describing successful transport</param>
        void TransportReady_A(string remoteAddr);

        /// <summary>
        /// Using this method, callers can call directly.
        /// </summary>
        /// <param name="reason">the enum as to why our transport failed to initialize</param>
        /// <param name="infoText">more detail about the error</param>
        void TransportNotReady_A(EngineInitFailure reason, string infoText);

        /// <summary>
        /// Using this method, callers can call directly.
        /// </summary>
        /// <param name="infoText"></param>
        void FatalError_A(string infoText);

        /// <summary>
        /// Using this method, callers can call directly.
        /// </summary>
        /// <param name="dataIn">the data that the transport received</param>
        /// <param name="dataLength">the length of the data that was received</param>
        void ReceivedData_A(byte[] dataIn, int dataLength);

        /// <summary>
        /// Using this method, callers can call directly.
        /// </summary>
        void ShutdownComplete_A();
        #endregion
    }

    /// <summary>
    /// Specifies the string parameters we can get from or set in an instance of
    /// a transport.
    /// </summary>
    public enum TransportParams
    {
        /// <summary>
        /// These names are passed to ChangeCommParam to say which setting newValue replaces.
        /// </summary>
        BitRate,
        Parity,
        StopBits,
        DataBits,
        Handshake,
        DHCPEnable
    }
}
