/*
 * Checks that values written through AppConfig survive a reload from its own XML. It starts from
 * an XML string, sets a string, a bool, an integer and a custom element, then reinitializes from
 * XmlDoc.OuterXml and reads each one back. Keys and sections that were never set are expected to
 * return the default passed in.
 */
using System.Xml;
using Jalvelin.Utility.Config;
using Xunit;

namespace TorteMex.Tests.Utility
{
    /// <summary>
    /// AppConfig is static shared state, and xUnit does not run tests in the same named collection
    /// in parallel, so other tests in this collection cannot overwrite it mid-test.
    /// </summary>
    [Collection("SUS singletons")]
    public class AppConfigTests
    {
        [Fact]
        public void ValuesAndSectionsRoundTripThroughTheXml()
        {
            AppConfig.Initialize("<configuration><appSettings><add key=\"TrackLength\" value=\"12\" /></appSettings></configuration>");
            AppConfig.SetStringVal("DefaultSAAppName", "Tracker");
            AppConfig.SetBoolVal("GenerateLog", true);
            // This overwrites the 12 from the initial XML, so the read after the reload should
            // give 20, not 12 or the default 10.
            AppConfig.SetIntegerVal("TrackLength", 20);
            XmlElement section = AppConfig.XmlDoc.CreateElement("routerWiring");
            section.AppendChild(AppConfig.XmlDoc.CreateElement("source"));
            AppConfig.SetXmlNode("routerWiring", section);

            // Reloading from the serialized document proves the setters wrote into the XML itself.
            AppConfig.Initialize(AppConfig.XmlDoc.OuterXml);

            Assert.Equal("Tracker", AppConfig.GetStringVal("DefaultSAAppName", null));
            Assert.True(AppConfig.GetBoolVal("GenerateLog", false));
            Assert.Equal(20, AppConfig.GetIntegerVal("TrackLength", 10));
            Assert.Equal(11100, AppConfig.GetIntegerVal("SOLBENIA_RECEIVE_PORT", 11100));
            Assert.Equal(1, AppConfig.GetXmlNode("routerWiring", null).ChildNodes.Count);
            XmlNode fallback = AppConfig.XmlDoc.CreateElement("supportedSAApps");
            // Assert.Same requires the very fallback instance back when the section is absent.
            Assert.Same(fallback, AppConfig.GetXmlNode("supportedSAApps", fallback));
        }
    }
}
