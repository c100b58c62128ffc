/*
 * Checks the plug-in's value converters and validator on their own, with no host or controls: the
 * IP-address converter, the three boolean display converters, the enum converter and the telephony
 * number validator. Bad input is expected to come back as a ToolTipException.
 */
using System;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.Plugin.RF7800S.Core;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.UI.Core;
using TorteMex.PPS.Utility;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    public class ValidatorAndConverterTests
    {
        [Fact]
        public void IPAddressConverterReadsADottedQuadAndRefusesOthers()
        {
            IPAddressTypeConverter converter = new IPAddressTypeConverter();

            IIPAddress address = (IIPAddress)converter.ConvertFrom("192.168.1.20");
            // The four octets are packed high first: 192, 168, 1 and 20 are C0, A8, 01 and 14 in
            // hex, which gives 0xC0A80114.
            Assert.Equal(0xC0A80114u, address.ToUInt32());
            Assert.Equal("192.168.1.20", converter.ConvertToString(address));

            // Three octets, an octet above 255 and a non-numeric octet are each refused.
            Assert.Throws<ToolTipException>(() => converter.ConvertFrom("192.168.1"));
            Assert.Throws<ToolTipException>(() => converter.ConvertFrom("192.168.1.256"));
            Assert.Throws<ToolTipException>(() => converter.ConvertFrom("192.168.one.1"));
        }

        [Fact]
        public void BooleanConvertersShowAndReadTheirTexts()
        {
            // The three boolean converters differ only in wording; each is checked in one
            // direction.
            Assert.Equal("Enabled", new BooleanTypeConverter().ConvertToString(true));
            Assert.Equal(false, new BooleanTypeConverter().ConvertFromString("Disabled"));
            Assert.Equal("Yes", new BooleanYesNoTypeConverter().ConvertToString(true));
            Assert.Equal(false, new BooleanOnOffTypeConverter().ConvertFromString("Off"));
        }

        [Fact]
        public void EnumConverterShowsTheStationsEnumTexts()
        {
            EnumTypeConverter converter = new EnumTypeConverter();
            // The enum converter shows display texts rather than member names: LAST shows as
            // Unchanged.
            Assert.Equal("Unchanged", converter.ConvertToString(HeadsetVolume.BootVolumeEnum.LAST));
            Assert.Equal("USB Boot Volume", converter.ConvertToString(HeadsetVolume.BootVolumeEnum.DEFAULT));
            // Every value of the USB baud, data bits and stop bits enums must have a non-empty
            // text.
            foreach (Type type in new[] { typeof(USBHostConfiguration.USBBaudEnum), typeof(USBHostConfiguration.USBDataBitsEnum), typeof(USBHostConfiguration.USBStopBitsEnum) })
            {
                foreach (object value in Enum.GetValues(type))
                {
                    Assert.NotEqual(string.Empty, converter.ConvertToString(value));
                }
            }
        }

        [Fact]
        public void TelephonyNumberValidatorTakesFourDigitsButNot0000()
        {
            TelephonyNumberValidatorAttribute validator = new TelephonyNumberValidatorAttribute();
            Exception ex;

            // On success Validate returns true with a null exception; on failure the out exception
            // is a ToolTipException.
            Assert.True(validator.Validate("1234", out ex));
            Assert.Null(ex);

            // 0000 is refused although it has four digits. A letter, or only three digits, also
            // fails.
            Assert.False(validator.Validate("0000", out ex));
            Assert.IsType<ToolTipException>(ex);
            Assert.False(validator.Validate("12a4", out ex));
            Assert.False(validator.Validate("123", out ex));
        }
    }
}
