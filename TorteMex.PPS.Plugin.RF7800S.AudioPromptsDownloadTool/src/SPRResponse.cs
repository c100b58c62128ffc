#region Using directive(s)

using System;
using System.Xml;
using TorteMex.PPS.Common;
using System.Text;

#endregion Using directive(s)

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// This class provides methods to parse responses received from the 
    /// SPR radio.
    /// </summary>
    public class SPRResponse
    {
        #region Local Fields

        /// <summary>
        /// Contains the response code for the SPR command.
        /// </summary>
        protected ResponseCode responseCode;

        /// <summary>
        /// Contains the string which should be removed before the XML node
        /// </summary>
        protected readonly char[] trimChars = { ' ', '\t', '\n' };
        #endregion Local Fields

        #region Properties

        /// <summary>
        /// Gets or sets the response code of the SPR command 
        /// </summary>
        /// <value>
        /// Value containing the <see cref="ResponseCode"/> of the SPR command.
        /// </value>
        public ResponseCode ResponseCode
        {
            get
            {
                return responseCode;
            }
            set
            {
                // Codes outside 0 to 6 are stored as UNKNOWN, so an unexpected code read from the
                // radio cannot be mistaken for a defined one.
                if ((int)value >= 0 &&
                    (int)value <= 6)
                {
                    responseCode = value;
                }
                else
                {
                    responseCode = ResponseCode.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Gets or sets the response string of the SPR command.
        /// </summary>
        /// <value>Value containing the response of the SPR command.</value>
        public string ResponseString { get; set; }

        /// <summary>
        /// Gets the response data of the SPR command.
        /// </summary>
        public XmlNode Data { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Default constructor for a SPRResponse
        /// </summary>
        public SPRResponse()
        {
        }

        /// <summary>
        /// Initialize the class using an array of sbytes representing the 
        /// received command and parse it.
        /// </summary>
        /// <param name="data">Response buffer as an array of sbyte.</param>
        public SPRResponse(byte[] data) :
            this(new string(System.Text.Encoding.UTF8.GetChars(data)))
        {
        }

        /// <summary>
        /// Initialize the class using a string representing the received
        /// command and parse it.
        /// </summary>
        /// <param name="responseStr">Response string.</param>
        public SPRResponse(string responseStr)
        {
            // Leading characters up to the first printable ASCII one are cut off, so the XML
            // starts with '<'. Whitespace counts as unprintable here.
            int indexOfPrintableChar = 0;
            for (indexOfPrintableChar = 0;
                    indexOfPrintableChar < responseStr.Length;
                    indexOfPrintableChar++)
            {
                if (IsPrintableCharacter(responseStr[indexOfPrintableChar]) == true)
                {
                    break;
                }
            }
            // If the whole string is unprintable the index equals its length, ResponseString
            // becomes empty, and LoadXml then fails with a parse error.
            if (indexOfPrintableChar > 0)
            {
                // One or more characters are invalid

                ResponseString = responseStr.Substring(indexOfPrintableChar);

                // The following is just for debugging

                // Calculate the number of bytes the invalid portion of the 
                // string would use
                int invalidBytes = Encoding.UTF8.GetByteCount(
                    responseStr.ToCharArray(), 0, indexOfPrintableChar);
                byte[] bytes = new byte[invalidBytes];

                Encoding.UTF8.GetBytes(responseStr, 0, indexOfPrintableChar,
                    bytes, 0);
                // format for easier to read in log
                string formattedString = BitConverter.ToString(bytes);

                StringBuilder description = new StringBuilder();

                description.Append("SPRResponse stripped ");
                description.Append(formattedString);
                description.Append(" from ");
                description.Append(ResponseString);
                Logger.Log(LogLevel.Info_Important, description.ToString());
            }
            else
            {
                ResponseString = responseStr;
            }

            // Generates a document object with the string as its base, used for
            // XPath parsing later on in the logic 
            XmlDocument doc = new XmlDocument();
            // External resolution is turned off so nothing named in the response text is fetched
            // while it loads.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(ResponseString);

                // Assign the property for the data since we already have it parsed

                Data = doc;

                // Grabs individual data from the info-payload node in the document, so as
                // to parse it correctly
                CreateResults(doc);
            }
            catch (XmlException)
            {
                // Means that Response wasn't has an unknown error, since the respond string wasn't
                // able to be parsed using XmlDocument object.
                ResponseCode = ResponseCode.PARSEERROR;
            }
        }

        /// <summary>
        /// IsPrintableCharacter
        /// </summary>
        /// <param name="candidate">Character to check.</param>
        /// <returns></returns>
        public bool IsPrintableCharacter(char candidate)
        {
            // Printable means '!' to '~'; space and every control or non-ASCII character fall
            // outside that range.
            return (candidate > ' ') && !(candidate > '~');
        }

        /// <summary>
        /// This method evaluates the response code to verify if the command 
        /// was successfully performed.
        /// </summary>
        /// <returns></returns>
        public Boolean ResponseOK()
        {
            // An authentication error is logged before returning, so it shows up even when the
            // caller only sees false.
            if (responseCode == ResponseCode.AUTHENTICATIONERROR)
            {
                Logger.Log(LogLevel.Error, "ResponseOK() reports AuthenticationError ");
            }
            return (responseCode == ResponseCode.OK);
        }

        #region Virtual Method(s)

        /// <summary>
        /// This method gathers the result information and puts them where
        /// they can be inspected more easily.  This is virtual so that
        /// subclasses can decompose the response in a better way.
        /// </summary>
        /// <param name="doc">Value containing the response data.</param>
        protected virtual void CreateResults(XmlNode doc)
        {
            // Get the result node as a child of the document.
            XmlNode nodeResult = doc.SelectSingleNode("/response/result");
            // With no result element the response code stays at its default value.
            if (nodeResult != null)
            {
                // Find the response code in the result node.
                XmlNode nodeCode = nodeResult.Attributes.GetNamedItem("code");
                if (nodeCode != null)
                {
                    // A code that is not numeric makes Convert throw FormatException. That is not
                    // an XmlException, so it is not caught by the constructor.
                    ResponseCode = (ResponseCode)Convert.ToInt32(nodeCode.Value);
                }

                // Find the response string in the result node.
                nodeCode = nodeResult.Attributes.GetNamedItem("string");
                if (nodeCode != null)
                {
                    // The result's string attribute replaces the raw response text that was stored
                    // earlier.
                    ResponseString = nodeCode.Value;
                }
            }
        }

        #endregion Virtual Method(s)

        #endregion Methods
    }
}
