using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Programming.Properties;

namespace TorteMex.PPS.Plugin.RF7800S.Programming 
{
    /// <summary>
    /// One shared instance is built when the type is initialized. The private constructor stops any
    /// others being created.
    /// </summary>
    public sealed class RF7800SProgrammer 
    {
        // Ensure that this a singleton class, as there can only be
        // one instance "examining" the attached comports.
        static readonly RF7800SProgrammer instance = new RF7800SProgrammer();

        // Ensure that this is a singleton, there should never be more than one instance of ourselves
        private RF7800SProgrammer()
        {
        }

        public static RF7800SProgrammer Instance
        {
            get
            {
                return instance;
            }
        }
      
        public void Program(IProgrammable parentStation, XmlDocument planData, IProgrammingStatus statusRecipient, IEnumerable<IStation> stationList)
        {
            ProgrammingDialog programmerForm = new ProgrammingDialog(parentStation, planData, statusRecipient, stationList);

            // ShowDialog blocks until the dialog closes, so Program returns only after the user
            // finishes or leaves programming.
            programmerForm.ShowDialog();

            programmerForm.Close();
        }
    }

}
