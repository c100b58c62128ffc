using System;
using TorteMex.SUS.Radio;

namespace TorteMex.SUS.DownloadItems
{
    /// <summary>
    /// Basic interface for download transactions, this interface
    /// is a pluggable interface for transforming a data payload into
    /// a transfer payload. This could be as simple as turning a XML
    /// string into a valid Xml XmlNode, or into a custom type structure
    /// available for the radio
    /// </summary>
    public interface IDownloadItem : IDisposable
    {
        string SuccessLabel
        {
            get;
        }

        string FailureLabel
        {
            get;
        }

        string StatusLabel
        {
            get;
        }

        /// <summary>
        /// The radio argument may be null when no radio is current. Exceptions propagate to
        /// DataDownloader, which maps them to the error state using FailureLabel.
        /// </summary>
        void PerformTransfer(SPRRadio radio);
    }
}
