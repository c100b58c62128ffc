using System;

namespace TorteMex.FillLoaderEngine
{
    /// <summary>
    /// The programming interfaces a station supports.
    /// </summary>
    public enum InterfaceType
    {
        ComPort,
        PPP
    }

    /// <summary>
    /// Identifies a programming option: the parts of a plan that can be programmed into a radio.
    /// </summary>
    public enum PropertyIdentifier
    {
        Plan,
        Keys,
        Cam
    }

    /// <summary>
    /// Why a plan could not be loaded.
    /// </summary>
    public enum PlanFailureType
    {
        Unknown,
        FileNotFound,
        AccessDenied,
        UnsupportedVersion
    }

    /// <summary>
    /// How a programming session's script ended. The programming plug-in's engines use both spellings.
    /// </summary>
    public enum ProgSessionCompleteResult
    {
        ScriptComplete,
        ScriptFailure,
        EngineFailure,
        TimeoutFailure,
        Aborted,
        SUCCESS = ScriptComplete,
        ERROR = ScriptFailure,
        COMMS_LOSS = EngineFailure,
        REQUEST_TIMEOUT = TimeoutFailure,
        ABORTED = Aborted
    }
}
