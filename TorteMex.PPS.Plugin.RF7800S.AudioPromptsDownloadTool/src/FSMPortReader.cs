namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// The port reader's names that the status responses share: the separator of the element
    /// paths they select.
    /// </summary>
    public static class FSMPortReader
    {
        public const string SLASH = "/";
    }
}
