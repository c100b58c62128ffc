using TorteMex.PPS.CPA.Contracts;
using System.Runtime.Serialization;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// IIP Address contract.
    /// </summary>
    public interface IIPAddress : ISerializable                    // IP IIPAddress Interface
    {
        event ValueChangedHandler ValueChanged;

        // setters and getters

        void Set(IIPAddress ipAddress);

        /// <summary>
        /// Parses a dotted-quad string into the four octets.
        /// </summary>
        void Set(string strAddress);

        /// <summary>
        /// Octets in order, First to Fourth; for example 192,168,1,10 gives 192.168.1.10.
        /// </summary>
        void Set(byte byteFirst, byte byteSecond, byte byteThird, byte byteFourth);

        /// <summary>
        /// All four octets packed into one 32-bit value.
        /// </summary>
        void Set(uint dwAddress);

        /// <summary>
        /// Returns an independent copy typed as object; callers must cast it.
        /// </summary>
        object Clone();

        // validity checkers

        bool IsValidDestination();             //check if address is valid destination for any subnet mask

        /// <summary>
        /// Checks the address against the given subnet.
        /// </summary>
        bool IsValidDestination(IIPAddress SubnetAddress);             //check if address is valid destination for subnet

        bool IsValidDestination(IIPAddress SubnetAddress, IIPAddress SubnetMask);             //check if address is valid destination for subnet/mask

        bool IsValidSubnetMask();
        
        bool IsValidNetworkID();
        
        bool IsValidMulticastAddress();
        
        bool IsValidLoopbackAddress();
        
        bool IsValidUnitCastIPAddr();

        bool IsValidUnitCastIPAddr(IIPAddress SubnetMask);

        bool IsAddressInPrivateDomain();

        /// <summary>
        /// Packs the octets into one 32-bit value.
        /// </summary>
        uint ToUInt32();

        // properties


        byte First
        {
            get;
            set;
        }
        byte Second
        {            
            get;
            set;
        }
        byte Third
        {            
            get;
            set;
        }
        byte Fourth
        {
            get;
            set;
        }

        /// <summary>
        /// True when no address has been set; Blank returns the address to this state.
        /// </summary>
        bool IsBlank { get; }

        void Blank();

        /// <summary>
        /// With showBlankAsEmpty, a blank address renders as an empty string.
        /// </summary>
        string ToString(bool showBlankAsEmpty);

        bool Equals(object rhs);

        bool LessThan(IIPAddress rhs);

        bool GreaterThan(IIPAddress rhs);

        IIPAddress And(IIPAddress rhs);

        IIPAddress Or(IIPAddress rhs);
    }

    public interface IIPAddress2 : IIPAddress, ISerializable
    {
        /// <summary>
        /// Raised when an already set value changes.
        /// </summary>
        event ExistingValueChangedHandler ExistingValueChanged;
    }
}
