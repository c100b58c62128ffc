/*
 * Tests a name one character at a time against a fixed set and rejects it at the first character
 * missing from that set.
 */
using System;
using TorteMex.PPS.Utility;

namespace TorteMex.PPS.SPG.Contracts
{
    /// <summary>
    /// Accepts a name made only of the given characters (compared case sensitively).
    /// </summary>
    [Serializable]
    public class CharSetValidator : INameValidator
    {
        protected string m_validChars;

        public CharSetValidator(string validChars)
        {
            m_validChars = validChars;
        }

        /// <summary>
        /// Strings are immutable, so sharing m_validChars with the copy is harmless.
        /// </summary>
        public override INameValidator clone()
        {
            return new CharSetValidator(m_validChars);
        }

        public override bool isOK(string name)
        {
            // An empty name never enters the loop and is accepted.
            foreach (char c in name)
            {
                if (m_validChars.IndexOf(c) < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
