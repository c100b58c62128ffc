/*
 * Declares two enums naming IP address kinds and address mask kinds.
 */
using System.Windows.Forms;

namespace Jalvelin.Utility.Config
{
    public enum IP_ADDRESS_TYPE { ANY, NETWORK_ID, MULTICAST, SUBNET_MASK }
    public enum MASK_TYPE { NONE, SUBNET, EDIT }
    
}
