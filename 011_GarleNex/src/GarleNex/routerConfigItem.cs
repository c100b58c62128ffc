/*
 * Holds one router's name, IP address, receive and transmit ports and an interface ident, either
 * filled in through its properties or copied from a third-party config item.
 */
using System;

namespace GarleNex
{
    public class RouterConfigItem
    {
        private string m_sName, m_sIpAddress, m_sIdent;
        private int m_iReceivePort, m_iTransmitPort;

        #region Constructors ============================

        /// <summary>
        /// Leaves the strings null and both ports at zero until the properties are set.
        /// </summary>
        public RouterConfigItem()
        {
            
        }

        public RouterConfigItem(ThirdPartyConfigItem thirdPartyItem)
        {
            m_sName = thirdPartyItem.Name;
            m_sIpAddress = thirdPartyItem.DestinationIP;
            // Convert.ToInt32 throws on a port value it cannot convert, so the item is not built.
            m_iReceivePort = Convert.ToInt32(thirdPartyItem.RecievePort);
            m_iTransmitPort = Convert.ToInt32(thirdPartyItem.TransmitPort);

            // Every interface other than COT maps to "FII".
            if (thirdPartyItem.Interface == ThirdPartyConfigItem.InterfaceType.COT)
                m_sIdent = "COT"; // COT
            else
                m_sIdent = "FII"; // FII
        }

        #endregion

        #region Public Properties ========================

        /// <summary>
        /// The setter accepts any string, not just "COT" or "FII".
        /// </summary>
        public string Ident
        {
            get { return (m_sIdent); }
            set { m_sIdent = value; }
        }

        public string Name
        {
            get { return (m_sName); }
            set { m_sName = value; }
        }

        public string IpAddress
        {
            get { return (m_sIpAddress); }
            set { m_sIpAddress = value; }
        }

        public int ReceivePort
        {
            get { return (m_iReceivePort); }
            set { m_iReceivePort = value; }
        }

        public int TransmitPort
        {
            get { return (m_iTransmitPort); }
            set { m_iTransmitPort = value; }
        }
        #endregion
    }
}
