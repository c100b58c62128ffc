namespace TorteMex.PPS.Plugin.SPG.Validation
{
  using TorteMex.PPS.Core.Contracts;
  using TorteMex.PPS.SPG.Core;

  /// <summary>
  /// Defines property validation rules for an IPSubnet based on another property.
  /// </summary>
  public class IPSubnetPropertyValidator : IPAddressPropertyValidator
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="maskPropertyName">
    /// The name of the property containing a valid subnet mask value.
    /// </param>
    public IPSubnetPropertyValidator(string maskPropertyName)
      : this(0, byte.MaxValue, 0, byte.MaxValue, 0, byte.MaxValue, 0, byte.MaxValue,
        maskPropertyName)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="octet1Min">
    /// The minimum value for the first octet.
    /// </param>
    /// <param name="octet1Max">
    /// The maximum value for the first octet.
    /// </param>
    /// <param name="octet2Min">
    /// The minimum value for the second octet.
    /// </param>
    /// <param name="octet2Max">
    /// The maximum value for the second octet.
    /// </param>
    /// <param name="octet3Min">
    /// The minimum value for the third octet.
    /// </param>
    /// <param name="octet3Max">
    /// The maximum value for the third octet.
    /// </param>
    /// <param name="octet4Min">
    /// The minimum value for the forth octet.
    /// </param>
    /// <param name="octet4Max">
    /// The maximum value for the forth octet.
    /// </param>
    /// <param name="maskPropertyName">
    /// The name of the property containing a valid subnet mask value.
    /// </param>
    public IPSubnetPropertyValidator(int octet1Min, int octet1Max, int octet2Min, int octet2Max,
      int octet3Min, int octet3Max, int octet4Min, int octet4Max, string maskPropertyName) :
        base(octet1Min, octet1Max, octet2Min, octet2Max, octet3Min, octet3Max, octet4Min, octet4Max,
        maskPropertyName)
    {
    }

    /// <summary>
    /// Returns a value indicating if an octet is enabled.
    /// </summary>
    /// <param name="maskValue">
    /// The mask value.
    /// </param>
    /// <returns>
    /// True if the octet is enabled, otherwise false.
    /// </returns>
    protected override bool GetOctetEnabled(byte maskValue)
    {
      return maskValue != 0;
    }
  }
}
