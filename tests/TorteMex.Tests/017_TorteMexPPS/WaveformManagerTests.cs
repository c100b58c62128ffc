/*
 * Exercises the waveform base class through small serializable subclasses: a plain waveform, one
 * that counts the station additions its handler sees, and a feature that records the stations
 * reported to it. The first tests attach these to networks from RouteGeneratorTests and check
 * which additions reach the handlers. The others write .params and .rules files and check what the
 * waveform reads from them, with PlatformServices set before InitializePlugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.Core;
using Xunit;

namespace TorteMex.Tests.PPS.Core
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, so these do not overlap
    /// the other tests named in this collection.
    /// </summary>
    [Collection("TorteMex.PPS controls")]
    public class WaveformManagerTests
    {
        /// <summary>
        /// A minimal concrete waveform. Clone returns a fresh instance and copies no state.
        /// </summary>
        [Serializable]
        public class TestWaveform : AbstractWaveformManager
        {
            public override object Clone()
            {
                return new TestWaveform();
            }
        }

        [Serializable]
        public class CountingWaveform : TestWaveform
        {
            /// <summary>
            /// Counts each call of the station-added handler, so a handler hooked up twice would
            /// show as 2.
            /// </summary>
            public int StationsAdded;

            protected override void HandleStationAdded(INetwork sender, IStation station)
            {
                // The base handler still runs first, so counting adds nothing to the waveform's
                // own behaviour.
                base.HandleStationAdded(sender, station);
                StationsAdded++;
            }
        }

        [Serializable]
        public class TestFeature : AbstractWaveformFeature
        {
            public readonly List<IStation> AddedStations = new List<IStation>();

            public override object Clone()
            {
                return new TestFeature();
            }

            /// <summary>
            /// Records each station the waveform passes on, in the order it arrives.
            /// </summary>
            public override void HandleStationAdded(INetwork network, IStation station)
            {
                base.HandleStationAdded(network, station);
                AddedStations.Add(station);
            }
        }

        [Fact]
        public void WaveformFeatureHearsOfTheStationsAddedToTheWaveformsNetwork()
        {
            TestWaveform waveform = new TestWaveform();
            TestFeature feature = new TestFeature();
            // The feature hears of stations only through the waveform it extends.
            feature.ExtendedWaveform = waveform;
            RouteGeneratorTests.Network before = new RouteGeneratorTests.Network { Name = "BEFORE" };
            RouteGeneratorTests.Network network = new RouteGeneratorTests.Network { Name = "NET" };
            RouteGeneratorTests.Station station = new RouteGeneratorTests.Station { Name = "S1" };

            waveform.SetAssociatedNetwork(before);
            // Moving the waveform to a second network must detach it from the first: the station
            // added to "before" below must not reach the feature.
            waveform.SetAssociatedNetwork(network);
            before.Add(new RouteGeneratorTests.Station { Name = "ELSEWHERE" });
            network.Add(station);

            // Only S1 is expected; ELSEWHERE, added to the network the waveform left, must be
            // missing.
            Assert.Equal(new IStation[] { station }, feature.AddedStations);
        }

        [Fact]
        public void WaveformSetOnItsNetworkAgainHandlesAnAddedStationOnce()
        {
            CountingWaveform waveform = new CountingWaveform();
            RouteGeneratorTests.Network network = new RouteGeneratorTests.Network { Name = "NET" };

            waveform.SetAssociatedNetwork(network);
            // Setting the same network twice must not subscribe the handler twice. With one
            // addition the count stays 1, not 2.
            waveform.SetAssociatedNetwork(network);
            network.Add(new RouteGeneratorTests.Station { Name = "S1" });

            Assert.Equal(1, waveform.StationsAdded);
        }

        [Fact]
        public void WaveformListsAParameterThatHasNoValueYet()
        {
            // A .params entry with createDefault="false" stands in the property bag with a null value.
            TestWaveform waveform = new TestWaveform();
            waveform.PropertyBag.AddProperty("Channel", null);

            // Properties are listed through the bag's type converter, so a null-valued entry must
            // still produce a descriptor.
            PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(waveform.PropertyBag).GetProperties(waveform.PropertyBag);

            Assert.NotNull(properties.Find("Channel", false));
        }

        [Fact]
        public void ParamsFileOfTwoRadioTypesListsEachParameterOnce()
        {
            string file = Path.GetTempFileName();
            try
            {
                // One param under two semicolon-separated radio types must yield a single entry,
                // not one per type.
                File.WriteAllText(file, "<params radioType=\"System.Int32;System.String\" radioTypeAssemblies=\"mscorlib;mscorlib\" radioID=\"T1\">"
                    + "<param name=\"Channel\" type=\"System.Int32\" /></params>");
                Assert.Single(new ParamsFileInfo(null, file).Entries);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void WaveformSavesTwoStationTypesOfOneAssembly()
        {
            // A waveform type of its own (TestWaveform's configuration option belongs to another test); its .params folder must stand.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(TestWaveform).Assembly.Location), "TorteMex.Tests"));
            CountingWaveform waveform = new CountingWaveform();
            // The user-data folder points at the temp path, so no rules or params from the test
            // folder are read there.
            waveform.PlatformServices = new TestHost { UserApplicationDataFolderPath = Path.GetTempPath() };
            waveform.InitializePlugin();
            RouteGeneratorTests.Network network = new RouteGeneratorTests.Network { Name = "NET" };
            waveform.SetAssociatedNetwork(network);
            network.Add(new RouteGeneratorTests.Station { Name = "S1" });
            network.Add(new StationDialogTests.TestStation());
            SerializationInfo info = new SerializationInfo(typeof(CountingWaveform), new FormatterConverter());

            waveform.GetObjectData(info, new StreamingContext());

            // Both station types come from the test assembly, so the StationTypeGroup dictionary
            // holds a single value, a string that names both types.
            string typeNames = ((Dictionary<string, string>)info.GetValue("StationTypeGroup", typeof(object))).Values.Single();
            Assert.Contains(typeof(StationDialogTests.TestStation).FullName, typeNames);
            Assert.Contains(typeof(RouteGeneratorTests.Station).FullName, typeNames);
        }

        [Fact]
        public void WaveformReadsItsParamsAndTheRulesOfEachStationGroup()
        {
            // A plug-in's files stand in the folder named after its assembly, beside it.
            string folder = Path.Combine(Path.GetDirectoryName(typeof(TestWaveform).Assembly.Location), "TorteMex.Tests");
            Directory.CreateDirectory(folder);
            try
            {
                // The file is named after the waveform type. Its radioID T1 also names the rules
                // file below, TestWaveform_T1.rules.
                File.WriteAllText(Path.Combine(folder, "TestWaveform.params"),
                    "<params radioType=\"" + typeof(StationDialogTests.TestStation).FullName + "\" radioTypeAssemblies=\"TorteMex.Tests\" radioID=\"T1\">"
                    + "<param name=\"Channel\" type=\"System.Int32\" category=\"Radio\" createDefault=\"true\" /></params>");
                File.WriteAllText(Path.Combine(folder, "TestWaveform_T1.rules"),
                    "<RuleSet Name=\"T1\" ChainingBehavior=\"None\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/workflow\"><RuleSet.Rules /></RuleSet>");

                // The rules file is looked up in the user-data folder, which is set to the same
                // folder as the params file.
                TestHost host = new TestHost { UserApplicationDataFolderPath = folder };
                TestWaveform waveform = new TestWaveform();
                waveform.PlatformServices = host;
                waveform.InitializePlugin();

                // createDefault="true" on an Int32 param gives the default value 0.
                Assert.Equal(0, waveform.PropertyBag.GetProperty("Channel"));
                // Only the type listed in radioType is supported; the other station type is
                // refused.
                Assert.True(waveform.IsStationTypeSupported(new StationDialogTests.TestStation()));
                Assert.False(waveform.IsStationTypeSupported(new RouteGeneratorTests.Station()));
            }
            finally
            {
                // Deleted recursively so later tests start without these files.
                Directory.Delete(folder, true);
            }
        }
    }
}
