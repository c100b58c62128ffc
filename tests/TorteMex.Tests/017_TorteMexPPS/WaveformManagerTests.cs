using System;
using System.IO;
using TorteMex.PPS.Plugin.Core;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    [Collection("TorteMex.PPS controls")]
    public class WaveformManagerTests
    {
        [Serializable]
        public class TestWaveform : AbstractWaveformManager
        {
            public override object Clone()
            {
                return new TestWaveform();
            }
        }

        [Fact]
        public void WaveformReadsItsParamsAndTheRulesOfEachStationGroup()
        {
            // A plug-in's files stand in the folder named after its assembly, beside it.
            string folder = Path.Combine(Path.GetDirectoryName(typeof(TestWaveform).Assembly.Location), "TorteMex.Tests");
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "TestWaveform.params"),
                    "<params radioType=\"" + typeof(StationDialogTests.TestStation).FullName + "\" radioTypeAssemblies=\"TorteMex.Tests\" radioID=\"T1\">"
                    + "<param name=\"Channel\" type=\"System.Int32\" category=\"Radio\" createDefault=\"true\" /></params>");
                File.WriteAllText(Path.Combine(folder, "TestWaveform_T1.rules"),
                    "<RuleSet Name=\"T1\" ChainingBehavior=\"None\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/workflow\"><RuleSet.Rules /></RuleSet>");

                TestHost host = new TestHost { UserApplicationDataFolderPath = folder };
                TestWaveform waveform = new TestWaveform();
                waveform.PlatformServices = host;
                waveform.InitializePlugin();

                Assert.Equal(0, waveform.PropertyBag.GetProperty("Channel"));
                Assert.True(waveform.IsStationTypeSupported(new StationDialogTests.TestStation()));
                Assert.False(waveform.IsStationTypeSupported(new RouteGeneratorTests.Station()));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
