/*
 * Supplies the status, success and failure labels for a fill upload from the resource strings, and
 * performs the transfer by asking the given radio for its fill and returning that XML document's
 * inner markup as a string.
 */
using TorteMex.SUS.Radio;

namespace TorteMex.SUS.Display
{   
    public class FillUploadItem : IUploadItem
    {
        public string SuccessLabel
        {
            get
            {
                return Properties.Resources.FillUploadSuccessMessage;
            }
        }
        public string FailureLabel
        {
            get
            {
                return Properties.Resources.FillUploadErrorMessage;
            }
        }
        public string StatusLabel
        {
            get
            {
                return Properties.Resources.FillUploadInProgressMessage;
            }
        }

        public string PerformTransfer(SPRRadio radio)
        {
            return radio.GetFill().InnerXml;
        }
    }
}
