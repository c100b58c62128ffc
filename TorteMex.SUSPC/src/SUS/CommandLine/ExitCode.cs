namespace TorteMex.SUS.CommandLine
{
    /// <summary>
    /// Process exit codes of the console mode; the desktop program's copy of the codes that the
    /// PDA program's CommandLineProcessor defines.
    /// </summary>
    public enum ExitCode
    {
        ForcedFail = -1,
        Success,
        InvalidFirmwareFileSpecified,
        NoRadioConnected,
        UnableToAuthenticate,
        RadioAlreadyUpToDate,
        UnableToUpgradeToSelected,
        ErrorDuringRadioComms,
        NoFirmwareFileSpecified
    }
}
