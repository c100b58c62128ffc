/*
 * Declares one check returning whether an MGRS string is valid, plus a reason.
 */
namespace TorteMex.PPS.Plugin.SPG.Validation
{
  public interface IMGRSValidatorCallback
  {
    bool IsValidMGRSString(string mgrs, out string invalidReason);
  }
}
