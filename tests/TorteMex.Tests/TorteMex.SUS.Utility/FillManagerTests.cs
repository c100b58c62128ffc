/*
 * Runs FillManager against the sample fill plan and its XML schema. Extract parses nets and
 * stations, edits go through Save and SaveFillToDisk, and the reloaded file must validate. A copy
 * with an out-of-range value must fail validation. FillFileParameters is a singleton whose limits
 * come from the schema.
 */
using System.IO;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Utility
{
    public class FillManagerTests
    {
        private static readonly string SampleFill = Path.Combine(ApplicationHelper.SamplePlansPath, "sample.fil");
        private static readonly string[] FillSchema = { Path.Combine(ApplicationHelper.SchemaPath, "xmlfillschema.xsd") };

        [Fact]
        public void SamplePlanLoadsEditsAndSavesThroughTheSchema()
        {
            FillManager fill = new FillManager(SampleFill, FillSchema);
            fill.Extract();

            Assert.Equal(2, fill.Nets.Count);
            Assert.IsType<WideNet>(fill.Nets[0]);
            Assert.IsType<NarrowNet>(fill.Nets[1]);
            Assert.Equal(366000000, ((WideNet)fill.Nets[0]).PrimaryFrequency);
            Assert.Single(fill.Stations);
            Assert.Equal("Logistics", fill.Stations[0].Switches[1].NetName);
            Assert.Equal("talk2", fill.Stations[0].Switches[1].VoxGroup);

            fill.Save();
            // Saving unedited contents leaves ContentsDifferFromDisk false. After the edits below,
            // Save alone makes it true, and SaveFillToDisk writes to the path given.
            Assert.False(fill.ContentsDifferFromDisk);

            fill.Nets[1].Name = "Supply";
            fill.Nets[1].PowerLevel = 4;
            fill.Save();
            Assert.True(fill.ContentsDifferFromDisk);
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".fil");
            fill.SaveFillToDisk(saved);

            FillManager reloaded = new FillManager(saved, FillSchema);
            reloaded.Extract();
            File.Delete(saved);
            Assert.True(reloaded.Validate());
            Assert.True(reloaded.NetNameExists("Supply"));
            Assert.False(reloaded.NetNameExists("Logistics"));
            Assert.Equal(4, reloaded.Nets[1].PowerLevel);
            // Assert.Equal compares two separately extracted nets by Equals, so the untouched
            // first net must round-trip equal.
            Assert.Equal(fill.Nets[0], reloaded.Nets[0]);
        }

        [Fact]
        public void AFillTheSchemaRejectsReportsErrorsAndKeepsNoNets()
        {
            string invalid = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".fil");
            // Power level 9 lies outside the allowed levels 1–4 checked in the last test. The
            // replace changes nothing unless the sample contains level="3".
            File.WriteAllText(invalid, File.ReadAllText(SampleFill).Replace("level=\"3\"", "level=\"9\""));
            FillManager fill = new FillManager(invalid, FillSchema);
            int errors = 0;
            fill.ValidationError += delegate { errors++; };

            fill.Extract();
            File.Delete(invalid);

            Assert.False(fill.Validate());
            Assert.True(errors > 0);
            // A file that fails the schema yields no nets at all, rather than a partial list.
            Assert.Empty(fill.Nets);
        }

        [Fact]
        public void FillFileParametersComeFromTheSchema()
        {
            FillFileParameters parameters = FillFileParameters.GetInstance();

            Assert.Equal(3, parameters.MaxNetPttSettings);
            Assert.Equal(8, parameters.MaxNumberOfSwitches);
            Assert.Equal(new[] { "1", "2", "3", "4" }, parameters.AllowablePowerLevels);
            Assert.Equal(64, parameters.LongKeyValueLength);
            Assert.Contains("narrow25", parameters.AllowableBandwidths);
        }
    }
}
