/*
 * Feeds hand-written XML to the status response classes and checks IsValid and the parsed values.
 * The cases cover battery type and level, net-change fields, and nested built-in test results. Xml
 * only wraps XmlDocument.LoadXml, so each document can be written inline.
 */
using System.Xml;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Utility
{
    public class StatusResponseTests
    {
        private static XmlDocument Xml(string text)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);
            return document;
        }

        [Fact]
        public void BatteryLevelComesFromTheLithiumCapacityOrTheAlkalineStatus()
        {
            // Both a li_ion and an aa_pack element are present, and the type must still come out
            // as lithium.
            BatteryStatusResponse lithium = new BatteryStatusResponse(Xml("<status><request type=\"battery\"/><li_ion><id>LI1</id>"
                + "<temperature>25</temperature><nominal_available_capacity>3400</nominal_available_capacity>"
                + "<compensated_available_capacity>3400</compensated_available_capacity><design_capacity>3250</design_capacity>"
                + "<last_discharge>0</last_discharge><voltage>8</voltage></li_ion><aa_pack><status>low</status></aa_pack></status>"));
            BatteryStatusResponse alkaline = new BatteryStatusResponse(Xml("<status><aa_pack><status>low</status></aa_pack></status>"));
            BatteryStatusResponse unknownStatus = new BatteryStatusResponse(Xml("<status><aa_pack><status>LOW</status></aa_pack></status>"));
            BatteryStatusResponse noStatus = new BatteryStatusResponse(null);

            Assert.True(lithium.IsValid());
            Assert.Equal(BatteryType.LITHIUM, lithium.Type);
            // Available capacity 3400 against a design capacity of 3250 is about 105 %, yet the
            // level reads 100.
            Assert.Equal(100, lithium.GetBatteryLevel());
            Assert.True(alkaline.IsValid());
            Assert.Equal(BatteryType.ALKALINE, alkaline.Type);
            // The alkaline level comes from the status word alone: "low" gives 35.
            Assert.Equal(35, alkaline.GetBatteryLevel());
            // Status words are matched case-sensitively, so "LOW" makes the response invalid.
            Assert.False(unknownStatus.IsValid());
            // A null document gives an invalid response, not an exception from the constructor.
            Assert.False(noStatus.IsValid());
        }

        [Fact]
        public void NetChangeNeedsEveryElementButChannelDisabled()
        {
            string net = "<status><net_name>Command</net_name><beacon_mode>True</beacon_mode><frequency>366000000</frequency>"
                + "<bandwidth>wide500</bandwidth><radio_mode>tdma</radio_mode><covert>false</covert><plain_text>false</plain_text>"
                + "<power>2</power></status>";

            NetChangeStatusResponse response = new NetChangeStatusResponse(Xml(net));

            Assert.True(response.IsValid());
            Assert.Equal("Command", response.NetName);
            Assert.True(response.Beacon);
            // channel_disabled is absent from the document, so it reads false and the response
            // stays valid.
            Assert.False(response.ChannelDisabled);
            Assert.Equal(2, response.Power);
            // Dropping any other element, here power, makes the response invalid.
            Assert.False(new NetChangeStatusResponse(Xml(net.Replace("<power>2</power>", string.Empty))).IsValid());
        }

        [Fact]
        public void BitResultsNestWithTheirFailureDetails()
        {
            // The radio test nests a gps test and a battery test, and the gps failure carries a
            // detail named satellites. Empty version attributes are accepted.
            BitResponse response = new BitResponse(Xml("<user-bit><spr-self-test><bit version=\"1\"><result>fail</result>"
                + "<test type=\"radio\" version=\"2\" result=\"fail\"><test type=\"gps\" version=\"\" result=\"fail\">"
                + "<failure description=\"gps check failed\"><detail name=\"satellites\">2</detail></failure></test>"
                + "<test type=\"battery\" version=\"\" result=\"pass\"/></test></bit></spr-self-test></user-bit>"));

            Assert.True(response.IsValid());
            Assert.Equal("fail", response.Result);
            BitResult radio = Assert.Single(response.BitResults);
            Assert.False(radio.IsSuccessful());
            Assert.Equal(2, radio.InnerTestResults.Count);
            // FailureDetails is keyed by each detail's name attribute, with the detail's text as
            // the value.
            Assert.Equal("2", radio.InnerTestResults[0].FailureDetails["satellites"]);
            Assert.True(radio.InnerTestResults[1].IsSuccessful());
            // A document whose root is not user-bit is invalid.
            Assert.False(new BitResponse(Xml("<status/>")).IsValid());
        }
    }
}
