namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// BindTypeEventHandler delegate
    /// </summary>
    public delegate void BindTypeEventHandler(object sender, BindTypeEventArgs e);
}
