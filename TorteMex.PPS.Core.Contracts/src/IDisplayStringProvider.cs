/*
 * Maps a property name and its value to the string to display.
 */
namespace TorteMex.PPS.Core.Contracts {
    public interface IDisplayStringProvider {
        string GetDisplayString(string propertyName, string propertyValue);
    }
}
