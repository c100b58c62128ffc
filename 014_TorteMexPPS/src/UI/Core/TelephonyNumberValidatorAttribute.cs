/*
 * After the base string check, the validator refuses 0000 and refuses numbers found in a
 * unique-entry registry obtained through the platform services. It also refuses numbers starting
 * with 911, and accepts numbers starting with 9 with a warning notification. The registry is
 * fetched once, when PlatformServices is set, and the checks that need it are skipped while it or
 * the services are null. Message texts default to English and can be replaced from a
 * ResourceManager.
 */
using System;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.SPG.Validation;
using System.Windows.Forms;

namespace TorteMex.PPS.UI.Core
{
    public class TelephonyNumberValidatorAttribute : StringPropertyValidatorAttribute
    {
        private string m_invalidPhoneNumberTitle = "Invalid phone number";
        private string m_invalidPhoneNumber0000Warning = "Phone number 0000 is invalid\n(valid range is 0001 to 9999).";
        private string m_phoneNumberInUseTitle = "Phone number in use";
        private string m_phoneNumberInUseWarning = "This number is already in use.";
        private string m_reservedPhoneNumberWarning = "This phone number may not be used in\nthe plan (starts with a reserved number).";
        private string m_phoneNumberWarning = "The phone number begins with {0}, and may not be usable with some telephony equipment.";

        private const string RESERVED_PHONE_STRING = "911";

        protected const string TELEPHONY_REGISTRY = "TeleExt";
        protected IPlatformServiceResolver m_platformServices;

        protected IUniqueEntryRegistry m_uniqueRegistry;

        protected System.Resources.ResourceManager m_resourceManager;

        /// <summary>
        /// The base gets the ten digits, normal casing and 4, 4; its check must succeed before
        /// Validate parses the text as an integer.
        /// </summary>
        public TelephonyNumberValidatorAttribute()
            : base("0123456789", CharacterCasing.Normal, 4, 4)
        {
        }

        public TelephonyNumberValidatorAttribute(IPlatformServiceResolver platformServices)
            : this()
        {
            PlatformServices = platformServices;
        }

        public TelephonyNumberValidatorAttribute(IPlatformServiceResolver platformServices, System.Resources.ResourceManager resourceManager)
            : this(platformServices)
        {
            ResourceManager = resourceManager;
        }

        /// <summary>
        /// Only keys that resolve to a string override a default; a null manager leaves every text
        /// as it is.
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
                    resString = value.GetString("ReservedPhoneNumberWarning");
                    if (resString != null) m_reservedPhoneNumberWarning = resString;
                }
            }
        }

        /// <summary>
        /// Setting non-null services fetches the registry at once. Setting null leaves the old
        /// registry reference, but Validate also tests m_platformServices, so the registry checks
        /// stop either way.
        /// </summary>
        public IPlatformServiceResolver PlatformServices
        {
            get { return m_platformServices; }
            set 
            {
                m_platformServices = value;
                if (m_platformServices != null)
                {
                    m_uniqueRegistry = m_platformServices.UniqueEntryRegistryServer.GetRegistry(TELEPHONY_REGISTRY);
                }
            }
        }

        public override bool Validate(object value, out System.Exception ex, params object[] args)
        {
            bool retVal;

            retVal = base.Validate(value, out ex, args);

            if (retVal == true)
            {
                // Formatting with "0000" gives the registry key at least four characters, so
                // "0105" becomes 105 and then "0105" again, and the Substring(0,3) test stays in
                // range.
                int num = int.Parse((string)value);
                string phoneNumber = num.ToString("0000");

                if (num == 0)
                {
                    ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_invalidPhoneNumberTitle, m_invalidPhoneNumber0000Warning);
                }

                // A refused 0000 skips these checks. Only one branch runs, so a registered number
                // is reported as in use even if it starts with 911, and a free 9123 only produces
                // a warning and still passes.
                if (ex == null && m_platformServices != null && m_uniqueRegistry != null)
                {
                    if (m_uniqueRegistry.Contains(phoneNumber))
                    {
                        ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_phoneNumberInUseTitle, m_phoneNumberInUseWarning);
                    }
                    else if(phoneNumber.Substring(0,3).Equals(RESERVED_PHONE_STRING))
                    {
                        ex = new TorteMex.PPS.Plugin.SPG.ToolTipException(m_invalidPhoneNumberTitle, m_reservedPhoneNumberWarning);
                    }
                    else if(phoneNumber[0] == '9')
                    {
                        m_platformServices.UserNotificationService.AddNotification(null, 
                            String.Format(m_phoneNumberWarning, phoneNumber[0]),
                            UserNotificationMessageType.Warning);
                    }
                }
            }

            // Success is decided by ex, so any refusal above turns a base success into failure.
            return (ex == null);
        }
    
    }
}
