/*
 * Holds a username, a password and a hash-type label as mutable strings, exposed through plain
 * get/set properties that store whatever they are given without checks.
 */
namespace TorteMex.SUS.Utility
{
    /// <summary>
    /// Credential structure
    /// </summary>
    public class Credential
    {
        private string username;
        private string password;
        private string hashType;

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string HashType
        {
            get { return hashType; }
            set { hashType = value; }
        }

        /// <summary>
        /// Defaults give an empty username and password and the hash type "none", so no property
        /// starts out null.
        /// </summary>
        public Credential()
        {
            username = "";
            password = "";
            hashType = "none";
        }

        /// <summary>
        /// Stores the arguments as given, so null values pass through unchanged.
        /// </summary>
        public Credential(string username, string password, string hashType)
        {
            this.username = username;
            this.password = password;
            this.hashType = hashType;
        }
    }

}
