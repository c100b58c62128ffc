/*
 * Resets displayable properties and reads or applies the serial communication type as a string.
 */
namespace TorteMex.PPS.Core.Contracts { 

    public interface IDTEPPP {
        void ResetDisplayableProperties();
        string GetSerialCommunicationType();
        void SetSerialCommunicationPropertiesState(string value);
    }
}
