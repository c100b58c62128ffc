namespace TorteMex.PPS.Core.Contracts
{
    //
    // Interface needed to support migration of legacy 4.0 and 4.1 CWR plans.
    //
    public interface IPasswordConfigData
    {
        /// <summary>
        /// Passwords for 4.0 and 4.1 plans, held as plain strings at three levels.
        /// </summary>
        string Level1Pwd { get; }
        string Level2Pwd { get; }
        string Level3Pwd { get; }

        /// <summary>
        /// When true, the level passwords above are not used.
        /// </summary>
        bool UseDefaultPwds { get; }
    }
}
