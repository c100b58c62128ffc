/*
 * Keeps one process-wide login state: a flag saying whether a password is required, and a stored
 * SHA-256 hex digest that Authenticate compares with the digest of the entered text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TorteMex.SUS.Display.Properties;

namespace TorteMex.SUS.Display {
    public static class AuthenticationMgr {

        private static bool m_passwordEnabled = true;
        private static string m_password = EncryptPassword("zxc");

        #region static methods

        public static bool IsPasswordEnabled() { return m_passwordEnabled; }

        public static void SetPasswordEnabled(bool passwordEnabled) {
            m_passwordEnabled = passwordEnabled;
        }

        public static bool Authenticate(string password) {
            // A null password throws ArgumentNullException from Encoding.UTF8.GetBytes instead of
            // returning false.
            if(EncryptPassword(password) == m_password) {
                return true;
            } else {
                return false;
            }
        }

        public static bool IsValidPassword(string password) {
            return true;
        }

        public static string EncryptPassword(string password) {
            using(SHA256 sha = SHA256.Create()) {
                // BitConverter yields uppercase pairs such as "A1-B2-…"; removing the dashes
                // leaves 64 hex characters.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "");
            }
        }

        public static void StorePassword(string password) {
            // Authenticate compares against this value unchanged, so callers must pass the output
            // of EncryptPassword.
            m_password = password;
        }

        #endregion

    }
}
