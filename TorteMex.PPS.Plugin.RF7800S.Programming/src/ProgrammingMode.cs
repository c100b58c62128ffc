namespace PPS.Plugins.RF7800S.Programming
{
    /// <summary>
    /// How a radio's port is shown in the programming dialog (SPRPort.DisplayMode).
    /// </summary>
    public enum ProgrammingMode
    {
        SSDS
    }
}
