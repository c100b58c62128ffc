/*
 * Rejects a crypto-mode value of "SOV" when built with allowDES false, handing back a tooltip
 * exception with resource title and message; null, non-StringEnum and other values pass.
 */
using System;

namespace TorteMex.PPS.Plugin.FixedFrequency {
    public class CryptoModeValidator : TorteMex.PPS.Plugin.SPG.Validation.PropertyValidatorAttribute {
        private bool m_allowDES;

        public CryptoModeValidator(bool allowDES)
            : base() {
            m_allowDES = allowDES;
        }

        public override bool Validate(object value, out System.Exception ex, params object[] args) {
            ex = null;
            TorteMex.PPS.Core.StringEnum crypto = value as TorteMex.PPS.Core.StringEnum;

            // Case-sensitive match on the exact text "SOV"; with allowDES true even that value
            // passes.
            if (crypto != null && crypto.Value.Equals("SOV", StringComparison.InvariantCulture) && !m_allowDES) {
                string title = FixedFrequencyResource.KeyGenerationNotSupportedTitle;
                string message = FixedFrequencyResource.KeyGenerationNotSupported;

                ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(title, message);
            }//end if

            // True exactly when no exception was set.
            return ex == null;
        }
    }
}
