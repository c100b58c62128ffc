using TorteMex.SUS.Utility;

using TorteMex.SUS.Communication;
using TorteMex.SUS.Interfaces;
using TorteMex.SUS.Interfaces.Status;

using System.Windows.Forms;

using TorteMex.SUS.Radio;

namespace TorteMex.SUS.Radio
{
    /// <summary>
    /// Leader radio with its command and status serial ports fixed.
    /// </summary>
    public class SPRLeaderRadio : SPRRadio
    {
        public const string CommandPort = "COM3";
        /// <summary>
        /// Notification strings carry the port name and end with a null character.
        /// </summary>
        public const string CmdPortNotification = "DCENUM_-LeaderRadio_2_COM3:\0";

        public const string StatusPort = "COM4";
        public const string StatusPortNotification = "DCENUM_-LeaderRadio_6_COM4:\0";

        /// <summary>
        /// Suffixes of the main window title that tell whether a leader or a team radio is attached.
        /// </summary>
        public const string LeaderRadioIndicatorString = " - Leader Radio";
        public const string TeamRadioIndicatorString = " - Team Radio";

        public SPRLeaderRadio()
        {
            // Marks this instance as a leader so shared radio code can tell it apart.
            radioType = RadioType.LeaderRadio;
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }
    }
}
