/*
 * Validates a telephone number string on top of the base string check. It refuses 0000 and refuses
 * a number already held in the telephony registry, with a message naming the holder. It refuses
 * numbers starting with 911 as reserved, and accepts numbers starting with 9 while posting a
 * warning notification. Message texts start as English defaults and can be replaced from a
 * ResourceManager. The registry checks and the notification run only while platform services are
 * set; without them only the 0000 check applies.
 */
using System;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public class NewTelephonyNumberValidatorAttribute : StringPropertyValidatorAttribute
    {
        private string m_invalidPhoneNumberTitle = "Invalid phone number";
        private string m_invalidPhoneNumber0000Warning = "Phone number 0000 is invalid\n(valid range is 0001 to 9999).";
        private string m_phoneNumberInUseTitle = "Phone number in use";
        private string m_phoneNumberInUseWarning = "This number is already in use by ";
        private string m_phoneNumberInUseByUnknown = "another item in the plan";
        private string m_reservedPhoneNumberWarning = "This phone number may not be used in\nthe plan (starts with a reserved number).";
        private string m_phoneNumberWarning = "The phone number begins with {0}, and may not be usable with some telephony equipment.";

        private const string RESERVED_PHONE_STRING = "911";

        protected IPlatformServiceResolver m_platformServices;

        protected System.Resources.ResourceManager m_resourceManager;

        /// <summary>
        /// The base gets the ten digits, normal casing and 4, 4; its check must succeed before
        /// Validate parses the text as an integer.
        /// </summary>
        public NewTelephonyNumberValidatorAttribute()
            : base("0123456789", CharacterCasing.Normal, 4, 4)
        {
        }

        public NewTelephonyNumberValidatorAttribute(IPlatformServiceResolver platformServices)
            : this()
        {
            PlatformServices = platformServices;
        }

        /// <summary>
        /// Each overload chains to the previous one, so base setup runs first, then the services,
        /// then the resource texts.
        /// </summary>
        public NewTelephonyNumberValidatorAttribute(IPlatformServiceResolver platformServices, System.Resources.ResourceManager resourceManager)
            : this(platformServices)
        {
            ResourceManager = resourceManager;
        }

        /// <summary>
        /// Write-only: each key replaces its default only when the manager returns a string for it,
        /// so missing keys keep the English text and a null manager changes nothing.
        /// </summary>
        public System.Resources.ResourceManager ResourceManager
        {
            set
            {
                if (value != null)
                {
                    string resString;

                    resString = value.GetString("InvalidPhoneNumber0000Warning");
                    if (resString != null) m_invalidPhoneNumber0000Warning = resString;
                    resString = value.GetString("InvalidPhoneNumberTitle");
                    if (resString != null) m_invalidPhoneNumberTitle = resString;
                    resString = value.GetString("PhoneNumberWarning");
                    if (resString != null) m_phoneNumberWarning = resString;
                    resString = value.GetString("PhoneNumberInUseTitle");
                    if (resString != null) m_phoneNumberInUseTitle = resString;
                    resString = value.GetString("PhoneNumberInUseWarning");
                    if (resString != null) m_phoneNumberInUseWarning = resString;
                    resString = value.GetString("PhoneNumberInUseByUnknown");
                    if (resString != null) m_phoneNumberInUseByUnknown = resString;
                    resString = value.GetString("ReservedPhoneNumberWarning");
                    if (resString != null) m_reservedPhoneNumberWarning = resString;


                }
            }
        }

        public IPlatformServiceResolver PlatformServices
        {
            get { return m_platformServices; }
            set
            {
                m_platformServices = value;
            }
        }

        public override bool Validate(object value, out System.Exception ex, params object[] args)
        {
            bool retVal;

            // The extra checks run only if the base validation passed; otherwise its result and
            // exception come back unchanged.
            retVal = base.Validate(value, out ex, args);

            if (retVal == true)
            {
                // Parsing and formatting with "0000" gives at least four characters, so "0042"
                // becomes 42 and then "0042" again, and the three-character Substring test below
                // stays in range.
                int num = int.Parse((string)value);
                string phoneNumber = num.ToString("0000");

                if (num == 0)
                {
                    ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_invalidPhoneNumberTitle, m_invalidPhoneNumber0000Warning);
                }

                // The ex == null test keeps a refused 0000 out of the registry checks. Only one
                // branch runs, so a registered number is reported as in use even if it also starts
                // with 911.
                if (ex == null && m_platformServices != null)
                {
                    if (TorteMex.PPS.Plugin.Telephony.TelephonyRegistryData.ContainsPhoneNumber(phoneNumber, m_platformServices))
                    {
                        ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_phoneNumberInUseTitle, GeneratePhoneNumberInUseByOtherWarning(phoneNumber));
                    }
                    else if (phoneNumber.Substring(0, 3).Equals(RESERVED_PHONE_STRING))
                    {
                        ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_invalidPhoneNumberTitle, m_reservedPhoneNumberWarning);
                    }
                    else if (phoneNumber[0] == '9')
                    {
                        // A leading 9 that is not 911, such as a free 9123, only posts a
                        // notification; ex stays null, so the number is still accepted.
                        m_platformServices.UserNotificationService.AddNotification(null,
                            String.Format(m_phoneNumberWarning, phoneNumber[0]),
                            UserNotificationMessageType.Warning);
                    }
                }
            }

            // Success follows ex, not retVal, so any refusal above turns a base success into
            // failure.
            return (ex == null);
        }

        /// <summary>
        /// Creates the warning message that the specified phone number is already in use by another item.
        /// Assumes that the phone number cannot be null, or output is undefined.
        /// </summary>
        private string GeneratePhoneNumberInUseByOtherWarning(string phoneNumber)
        {
            // Produces the in-use text followed by the holder's category, a space, its name, ". "
            // and its notes, or the unknown-holder text and a period when the registry returns no
            // holder.
            System.Text.StringBuilder b = new System.Text.StringBuilder();

            b.Append(m_phoneNumberInUseWarning);

            // Uses the same services that Validate checked for null before calling here.
            TorteMex.PPS.Core.Contracts.ITelephonyRegistryUser user = TorteMex.PPS.Plugin.Telephony.TelephonyRegistryData.GetPhoneNumberUser(phoneNumber, PlatformServices);

            if (user == null)
            {
                b.Append(m_phoneNumberInUseByUnknown);
                b.Append(".");
            }
            else
            {
                b.Append(user.Category);
                b.Append(" ");
                b.Append(user.Name);

                b.Append(". ");
                b.Append(user.Notes);
            }

            return b.ToString();

        }
    }
}
