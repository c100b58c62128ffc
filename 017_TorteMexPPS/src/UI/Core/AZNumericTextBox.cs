/*
 * Accepts only ASCII letters A–Z and a–z as letters; every non-letter is judged by the inherited
 * AlphaNumericTextBox check.
 */
namespace TorteMex.PPS.UI.Core
{
    public class AZNumericTextBox : AlphaNumericTextBox
    {
        protected override bool IsValidChar(char c)
        {
            bool retValue = false;
            int iC = (int)c;
            if (char.IsLetter(c))
            {
                // Accented letters such as é (233) pass char.IsLetter but fail here.
                if ((65 <= iC && iC <= 90) || (97 <= iC && iC <= 122)) 
                {
                    retValue = true;
                }
                else
                {
                    retValue = false;
                }
            }
            else
            {
                retValue = base.IsValidChar(c);
            }
            return retValue;
        }
    }
}
