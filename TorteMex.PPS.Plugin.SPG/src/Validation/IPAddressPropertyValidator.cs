using System;
using System.Reflection;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;

namespace TorteMex.PPS.Plugin.SPG.Validation
{
  /// <summary>
  /// Represents a property validator for an IP address (i.e. ****.***.***.***).
  /// </summary>
  public class IPAddressPropertyValidator : PropertyValidatorAttribute, IIPAddressPropertyValidator
  {
    #region Public Constants

    /// <summary>
    /// Each octet of an IP address ranges from 0 to 255 (inclusive).
    /// </summary>
    public const byte MinOctetValue = 0;

    /// <summary>
    /// Each octet of an IP address ranges from 0 to 255 (inclusive).
    /// </summary>
    public const byte MaxOctetValue = 255;

    #endregion

    #region Private Fields
    /// <summary>
    /// Each min/max pair bounds one octet inclusively in Validate. Nothing checks that min is at
    /// most max.
    /// </summary>
    private int m_octet1Min;
    private int m_octet1Max;
    private int m_octet2Min;
    private int m_octet2Max;
    private int m_octet3Min;
    private int m_octet3Max;
    private int m_octet4Min;
    private int m_octet4Max;

    /// <summary>
    /// Store away the mask property name used to invoke the linked mask enablement if set.
    /// </summary>
    private string m_maskPropertyName;

    /// <summary>
    /// Store away the expected linked network property name used to determine if linked masked
    /// enablement is to be turned off (all checkboxes are set) if it is not present.
    /// </summary>
    private string m_networkPropertyName;


    #endregion

    #region Public Constructor
    /// <summary>
    /// The defaults limit the first octet to 1-223 and the others to 0-255.
    /// </summary>
    public IPAddressPropertyValidator(bool octet1Enabled,
                                      bool octet2Enabled,
                                      bool octet3Enabled,
                                      bool octet4Enabled)
      : this(octet1Enabled, 1, 223, octet2Enabled, 0, 255, octet3Enabled, 0, 255, octet4Enabled, 0, 255)
    {
    }

    /// <summary>
    /// When a mask property name is given, GetOctetNEnabled can override the stored flags from the
    /// linked mask.
    /// </summary>
    public IPAddressPropertyValidator(bool octet1Enabled,
                                      bool octet2Enabled,
                                      bool octet3Enabled,
                                      bool octet4Enabled,
                                      string maskPropertyName)
      : this(octet1Enabled, 1, 223, octet2Enabled, 0, 255, octet3Enabled, 0, 255, octet4Enabled, 0, 255)
    {
      m_maskPropertyName = maskPropertyName;
    }

    /// <summary>
    /// The network property name gates the mask link. If that property reads false, all octets stay
    /// enabled.
    /// </summary>
    public IPAddressPropertyValidator(bool octet1Enabled,
                                      bool octet2Enabled,
                                      bool octet3Enabled,
                                      bool octet4Enabled,
                                      string maskPropertyName,
                                      string networkPropertyName)
      : this(octet1Enabled, 1, 223, octet2Enabled, 0, 255, octet3Enabled, 0, 255, octet4Enabled, 0, 255)
    {
      m_maskPropertyName = maskPropertyName;
      m_networkPropertyName = networkPropertyName;
    }

    /// <summary>
    /// With this range-only form, all octets are enabled and there is no mask link.
    /// </summary>
    public IPAddressPropertyValidator(int octet1Min,
                                      int octet1Max,
                                      int octet2Min,
                                      int octet2Max,
                                      int octet3Min,
                                      int octet3Max,
                                      int octet4Min,
                                      int octet4Max)
      : this(true, octet1Min, octet1Max, true, octet2Min, octet2Max, true, octet3Min, octet3Max, true, octet4Min, octet4Max)
    {
    }

    public IPAddressPropertyValidator(int octet1Min,
                                      int octet1Max,
                                      int octet2Min,
                                      int octet2Max,
                                      int octet3Min,
                                      int octet3Max,
                                      int octet4Min,
                                      int octet4Max,
                                      string maskPropertyName)
      : this(true, octet1Min, octet1Max, true, octet2Min, octet2Max, true, octet3Min, octet3Max, true, octet4Min, octet4Max)
    {
      m_maskPropertyName = maskPropertyName;
    }



    /// <summary>
    /// These are initialised here, but every constructor chains to the full one, which overwrites
    /// them.
    /// </summary>
    private bool m_octet1Enabled = true;
    private bool m_octet2Enabled = true;
    private bool m_octet3Enabled = true;
    private bool m_octet4Enabled = true;
    public IPAddressPropertyValidator(bool octet1Enabled,
                                      int octet1Min,
                                      int octet1Max,
                                      bool octet2Enabled,
                                      int octet2Min,
                                      int octet2Max,
                                      bool octet3Enabled,
                                      int octet3Min,
                                      int octet3Max,
                                      bool octet4Enabled,
                                      int octet4Min,
                                      int octet4Max)
    {
      m_octet1Enabled = octet1Enabled;
      m_octet1Min = octet1Min;
      m_octet1Max = octet1Max;
      m_octet2Enabled = octet2Enabled;
      m_octet2Min = octet2Min;
      m_octet2Max = octet2Max;
      m_octet3Enabled = octet3Enabled;
      m_octet3Min = octet3Min;
      m_octet3Max = octet3Max;
      m_octet4Enabled = octet4Enabled;
      m_octet4Min = octet4Min;
      m_octet4Max = octet4Max;
    }

    #endregion

    #region Public Properties

    public bool Octet1Enabled
    {
      get
      {
        // With a null instance there is no linked object, so the stored flag is returned as is.
        return GetOctet1Enabled(null);
      }

      set
      {
        m_octet1Enabled = value;
      }
    }

    /// <summary>
    /// Gets the value of the linked IP mask object, if linked.  Returns null if either
    /// there is no link found or otherwise the value of the linked IP mask object.
    /// </summary>
    /// <param name="instance">Linked property instance.</param>
    /// <returns>Null if there is no link found, otherwise the IIPAddress.</returns>
    private IIPAddress GetLinkedMask(object instance)
    {
      IIPAddress result = null;
      // Only public instance properties are searched. A null or empty m_maskPropertyName makes
      // GetProperty throw, but callers check for that first.
      PropertyInfo p = instance.GetType().GetProperty(m_maskPropertyName,
                                                      BindingFlags.Instance |
                                                      BindingFlags.Public);

      //if property is found
      if (p != null)
      {
        // The cast throws InvalidCastException if the property is not an IIPAddress. A null
        // property value yields null, and the stored flag is kept.
        result = (IIPAddress)p.GetValue(instance, null);
      }

      return result;
    }

    /// <summary>
    /// Indicates whether a linked octet is enabled given a subnet mask value.
    /// </summary>
    /// <param name="maskValue">Subnet mask value.</param>
    /// <returns>True to enable (default), false otherwise.</returns>
    protected virtual bool GetOctetEnabled(byte maskValue)
    {
      //turn off octets that are fully covered by the subnet mask
      return maskValue != 255;
    }

    /// <summary>
    /// Determines whether the linked expected network (or subnet address) has been
    /// present for an enablement of a linked mask (or subnet mask). If this
    /// network (or subnet address) is not present, turn off the enablement of
    /// the subnet mask.
    /// </summary>
    /// <param name="instance">Object instance being shared by both the network
    /// (or subnet address) and subnet mask (this object instance contains
    /// both properties).</param>
    /// <param name="disableConditionPropertyName">Condition to use to determine
    /// if subnet mask value is present (if not, disable editing).</param>
    /// <returns>True</returns>
    protected static bool ExpectedLinkedNetworkNotPresent(object instance, string disableConditionPropertyName)
    {
      // With no condition name, this never forces octets enabled.
      bool disableEdit = false;

      //if no disableConditionPropertyName is specified, 
      //do nothing
      if (!string.IsNullOrEmpty(disableConditionPropertyName))
      {
        disableEdit = true;

        object disableValue = null;

        // A misspelled or missing property makes GetProperty return null, and the GetValue call
        // then throws NullReferenceException. Non-public properties are searched here, unlike the
        // mask lookup.
        disableValue = instance.GetType().GetProperty(disableConditionPropertyName,
                                                          BindingFlags.Public |
                                                          BindingFlags.NonPublic |
                                                          BindingFlags.Instance).GetValue(instance, null);

        // A null value keeps disableEdit true, so all octets are forced enabled.
        if (disableValue != null)
        {
          //if expected property is of type bool,
          if (disableValue is bool)
          {
            //disable editing if disable condition property is false
            disableEdit = (bool)disableValue == false;
          }
          else //not a boolean (not supported), use default
          {
            // A non-bool value means the network is treated as present, and the mask link applies.
            disableEdit = false;
          }
        }
      }

      return disableEdit;
    }

    /// <summary>
    /// Indicates whether the first octet is enabled given a value object.
    /// This variant is provided to deal with the case where the mask is linked to 
    /// another value in which case even the octet that a user had turned off 
    /// (constrained) may now be turned back on 
    /// (i.e. the user did not engage the mask option for a given octet).
    /// </summary>
    /// <param name="instance">Linked property instance.</param>
    /// <returns>True if enabled, false otherwise.</returns>
    internal virtual bool GetOctet1Enabled(object instance)
    {
      // The stored flag applies only when no mask link overrides it below.
      bool enabled = m_octet1Enabled;

      //if linked property instance is set,
      if (instance != null)
      {
        //determine if property being edited should really be linked
        //to the expected property being present (if applicable)
        if (ExpectedLinkedNetworkNotPresent(instance, m_networkPropertyName))
        {
          // When the linked network property is absent or false, this forces the octet enabled
          // whatever the constructor flag was.
          enabled = true;
        }
        else
          //if linked property name is set,
          if (!string.IsNullOrEmpty(m_maskPropertyName))
        {
          IIPAddress linkedMask = GetLinkedMask(instance);

          //if link property is found,
          if (linkedMask != null)
          {
            //send across the linked mask's octet value to
            //see if octet should be enabled
            enabled = GetOctetEnabled(linkedMask.First);
          }
        }
      }

      return enabled;
    }

    public int Octet1Min
    {
      get
      {
        return m_octet1Min;
      }
      set
      {
        m_octet1Min = value;
      }
    }

    public int Octet1Max
    {
      get
      {
        return m_octet1Max;
      }


      set
      {
        m_octet1Max = value;
      }
    }

    public bool Octet2Enabled
    {
      get
      {
        return GetOctet2Enabled(null);
      }

      set
      {
        m_octet2Enabled = value;
      }
    }

    /// <summary>
    /// Indicates whether the second octet is enabled given a value object.
    /// This variant is provided to deal with the case where the mask is linked to 
    /// another value in which case even the octet that a user had turned off 
    /// (constrained) may now be turned back on 
    /// (i.e. the user did not engage the mask option for a given octet).
    /// </summary>
    /// <param name="instance">Linked property instance.</param>
    /// <returns>True if enabled, false otherwise.</returns>
    internal virtual bool GetOctet2Enabled(object instance)
    {
      bool enabled = m_octet2Enabled;

      //if linked property instance is set,
      if (instance != null)
      {
        //determine if property being edited should really be linked
        //to the expected property being present (if applicable)
        if (ExpectedLinkedNetworkNotPresent(instance, m_networkPropertyName))
        {
          enabled = true;
        }
        else
          //if linked property name is set,
          if (!string.IsNullOrEmpty(m_maskPropertyName))
        {
          IIPAddress linkedMask = GetLinkedMask(instance);

          //if link property is found,
          if (linkedMask != null)
          {
            //send across the linked mask's octet value to
            //see if octet should be enabled
            enabled = GetOctetEnabled(linkedMask.Second);
          }
        }
      }

      return enabled;

    }


    public int Octet2Min
    {
      get
      {
        return m_octet2Min;
      }
      set
      {
        m_octet2Min = value;
      }
    }

    public int Octet2Max
    {
      get
      {
        return m_octet2Max;
      }

      set
      {
        m_octet2Max = value;
      }
    }

    public bool Octet3Enabled
    {
      get
      {
        return GetOctet3Enabled(null);
      }

      set
      {
        m_octet3Enabled = value;
      }
    }

    /// <summary>
    /// Indicates whether the third octet is enabled given a value object.
    /// This variant is provided to deal with the case where the mask is linked to 
    /// another value in which case even the octet that a user had turned off 
    /// (constrained) may now be turned back on 
    /// (i.e. the user did not engage the mask option for a given octet).
    /// </summary>
    /// <param name="instance">Linked property instance.</param>
    /// <returns>True if enabled, false otherwise.</returns>
    internal virtual bool GetOctet3Enabled(object instance)
    {
      bool enabled = m_octet3Enabled;

      //if linked property instance is set,
      if (instance != null)
      {
        //determine if property being edited should really be linked
        //to the expected property being present (if applicable)
        if (ExpectedLinkedNetworkNotPresent(instance, m_networkPropertyName))
        {
          enabled = true;
        }
        else
          //if linked property name is set,
          if (!string.IsNullOrEmpty(m_maskPropertyName))
        {
          IIPAddress linkedMask = GetLinkedMask(instance);

          //if link property is found,
          if (linkedMask != null)
          {
            //send across the linked mask's octet value to
            //see if octet should be enabled
            enabled = GetOctetEnabled(linkedMask.Third);
          }
        }
      }
      
      return enabled;
    }

    public int Octet3Min
    {
      get
      {
        return m_octet3Min;
      }
      set
      {
        m_octet3Min = value;
      }
    }

    public int Octet3Max
    {
      get
      {
        return m_octet3Max;
      }

      set
      {
        m_octet3Max = value;
      }
    }

    public bool Octet4Enabled
    {
      get
      {
        return GetOctet4Enabled(null);
      }

      set
      {
        m_octet4Enabled = value;
      }
    }

    /// <summary>
    /// Indicates whether the fourth octet is enabled given a value object.
    /// This variant is provided to deal with the case where the mask is linked to 
    /// another value in which case even the octet that a user had turned off 
    /// (constrained) may now be turned back on 
    /// (i.e. the user did not engage the mask option for a given octet).
    /// </summary>
    /// <param name="instance">Linked property instance.</param>
    /// <returns>True if enabled, false otherwise.</returns>
    internal virtual bool GetOctet4Enabled(object instance)
    {
      bool enabled = m_octet4Enabled;

      //if linked property instance is set,
      if (instance != null)
      {
        //determine if property being edited should really be linked
        //to the expected property being present (if applicable)
        if (ExpectedLinkedNetworkNotPresent(instance, m_networkPropertyName))
        {
          enabled = true;
        }
        else
          //if linked property name is set,
          if (!string.IsNullOrEmpty(m_maskPropertyName))
        {
          IIPAddress linkedMask = GetLinkedMask(instance);

          //if link property is found,
          if (linkedMask != null)
          {
            //send across the linked mask's octet value to
            //see if octet should be enabled
            enabled = GetOctetEnabled(linkedMask.Fourth);
          }
        }
      }

      return enabled;
    }

    public int Octet4Min
    {
      get
      {
        return m_octet4Min;
      }
      set
      {
        m_octet4Min = value;
      }
    }

    public int Octet4Max
    {
      get
      {
        return m_octet4Max;
      }

      set
      {
        m_octet4Max = value;
      }
    }

    #endregion

    #region Overridden Methods

    /// <summary>
    /// Octets are checked in order, and only the first out-of-range octet is reported. The extra
    /// args are ignored.
    /// </summary>
    public override bool Validate(object value, out Exception ex, params object[] args)
    {
      ex = null;
      if (value == null)
      {
        // A null value fails with a bare ArgumentNullException rather than a tooltip message.
        ex = new ArgumentNullException();
      }
      else
      {
        // ToString is parsed, so any object whose text is a dotted quad is accepted.
        int[] octets = Parse(value.ToString());
        if (octets == null)
        {
          // Parse already limits each octet to 0-255, so these range checks can only narrow that.
          ex = new ToolTipException(SPGResource.InvalidIP, SPGResource.InvalidIPMessage, new FormatException());
        }
        else if (octets[0] < this.Octet1Min || octets[0] > Octet1Max)
        {
          ex = GenerateException(1, this.Octet1Min, this.Octet1Max);
        }
        else if (octets[1] < this.Octet2Min || octets[1] > Octet2Max)
        {
          ex = GenerateException(2, this.Octet2Min, this.Octet2Max);
        }
        else if (octets[2] < this.Octet3Min || octets[2] > Octet3Max)
        {
          ex = GenerateException(3, this.Octet3Min, this.Octet3Max);
        }
        else if (octets[3] < this.Octet4Min || octets[3] > Octet4Max)
        {
          ex = GenerateException(4, this.Octet4Min, this.Octet4Max);
        }
      }
      return ex == null;
    }

    private Exception GenerateException(int octet, int min, int max)
    {
      Exception inner = new ArgumentOutOfRangeException();
      // The octet number is 1-based, so the message matches the field the user sees.
      return new ToolTipException(SPGResource.InvalidIP,
                                  string.Format(SPGResource.OctetRange, octet, min, max),
                                  inner);

    }
    #endregion


    #region Protected Static Methods

    /// <summary>
    /// Parse method returns an array of four integers, representing
    /// the four byte segments of an IPV4 address (i.e. X.X.X.X).
    /// </summary>
    /// <param name="s">Address text to be parsed.</param>
    /// <returns>Octet values, or null if the text is not a valid address.</returns>
    public static int[] Parse(string s)
    {
      int[] result = null;

      if (s != null)
      {
        // Exactly three dots are required, so "1.2.3" and "1.2.3.4." both return null.
        string[] octetStrings = s.Split(new char[] { '.' });
        if (octetStrings.Length == 4)
        {
          //must be a positive byte value between 0 and 255 for each octet
          int val1, val2, val3, val4;
          // int.TryParse accepts a leading sign and surrounding whitespace, and does not limit
          // leading zeros. For example, " 010" parses as 10 and "+1" as 1, while an empty octet
          // fails.
          if (int.TryParse(octetStrings[0], out val1) && val1 >= MinOctetValue && val1 <= MaxOctetValue &&
              int.TryParse(octetStrings[1], out val2) && val2 >= MinOctetValue && val2 <= MaxOctetValue &&
              int.TryParse(octetStrings[2], out val3) && val3 >= MinOctetValue && val3 <= MaxOctetValue &&
              int.TryParse(octetStrings[3], out val4) && val4 >= MinOctetValue && val4 <= MaxOctetValue)
          {
            // The octets are returned in text order, so index 0 is the first octet.
            result = new int[] { val1, val2, val3, val4 };
          }
        }
      }

      return result;
    }

    #endregion
  }

  /// <summary>
  /// Represents a property validator attribute for multicast IP addresses (i.e. 224.X.X.X - 239.X.X.X).
  /// </summary>
  public class IPAddressMulticastPropertyValidator : IPAddressPropertyValidator
  {
    /// <summary>
    /// Create a new IPAddressMulticastPropertyValidator.
    /// </summary>
    public IPAddressMulticastPropertyValidator()
      : base(224, 239, 0, 255, 0, 255, 0, 255)
    {
    }
  }
}
