/*
 * HelpPage is static, and its setter maps the page given. RadioFillScreen reads back as
 * fill_radio, while diagnostics has no topic and reads back as overview.
 */
using TorteMex.SUS.UserHelp;
using Xunit;

namespace TorteMex.Tests.SUS.UserHelp
{
    public class HelpManagerTests
    {
        [Fact]
        public void APageWithoutAHelpTopicFallsBackToTheOverview()
        {
            HelpManager.HelpPage = HelpManager.HelpPages.RadioFillScreen;
            Assert.Equal(HelpManager.HelpPages.fill_radio, HelpManager.HelpPage);

            HelpManager.HelpPage = HelpManager.HelpPages.diagnostics;
            Assert.Equal(HelpManager.HelpPages.overview, HelpManager.HelpPage);
        }
    }
}
