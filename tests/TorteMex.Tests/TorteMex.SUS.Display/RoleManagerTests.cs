/*
 * Tests RoleManager on a role file and on a role built in memory. A role read from a file is
 * extracted, validated and changed the way the fill screen changes it, then saved to a copy and
 * read back. A broken file fails validation, and an unreadable or missing one throws. A role built
 * from leader radio networking has no file, and its kernel still carries the networking.
 */
using System;
using System.IO;
using System.Xml;
using TorteMex.SUS.Display;
using TorteMex.SUS.Utility;
using Xunit;

namespace TorteMex.Tests.SUS.Display
{
    public class RoleManagerTests
    {
        /// <summary>
        /// Every manager here that validates against a schema uses the same role schema file.
        /// </summary>
        private static readonly string[] RoleSchema = { Path.Combine(ApplicationHelper.SchemaPath, "xmlroleschema.xsd") };

        [Fact]
        public void ARoleChosenOnTheFillScreenIsSavedAndSentAsTheRoleKernel()
        {
            RoleManager manager = new RoleManager(Path.Combine(ApplicationHelper.SamplePlansPath, "sample.rol"), RoleSchema);
            // Extract must run before the role id, the station type and the other role ids can be
            // read.
            manager.Extract();
            Assert.True(manager.Validate());
            Assert.Equal("Alpha1", manager.RoleId);
            Assert.Equal("Platoon", manager.StationType);
            Assert.Equal(new[] { "Alpha2", "Alpha3" }, manager.RoleIds);

            // As the fill screen does when another role id is picked.
            manager.RoleIds.Add(manager.RoleId);
            // The chosen id leaves the list of other roles, and the old id joins it at the end.
            manager.RoleIds.Remove("Alpha2");
            manager.RoleId = "Alpha2";
            manager.StationType = "Squad";
            manager.Save();
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".rol");
            manager.SaveRoleToDisk(copy);
            // SaveRoleToDisk makes the copy the manager's role file.
            Assert.Equal(copy, manager.RoleFilePath);

            RoleManager reloaded = new RoleManager(copy, RoleSchema);
            reloaded.Extract();
            File.Delete(copy);
            Assert.Equal("Alpha2", reloaded.RoleId);
            Assert.Equal("Squad", reloaded.StationType);
            // The order follows the edits: [Alpha2, Alpha3] plus Alpha1 gives [Alpha2, Alpha3,
            // Alpha1], and dropping Alpha2 leaves [Alpha3, Alpha1].
            Assert.Equal(new[] { "Alpha3", "Alpha1" }, reloaded.RoleIds);
            XmlDocument kernel = Assert.IsType<XmlDocument>(reloaded.RoleKernel);
            Assert.Equal("role", kernel.DocumentElement.Name);
            Assert.Equal("Alpha2", kernel.SelectSingleNode("role/id/@name").Value);
            // The kernel sent to the radio has a role root with an id element and no role-id
            // element.
            Assert.Null(kernel.SelectSingleNode("//role-id"));
        }

        [Fact]
        public void ABrokenRoleFailsValidationAndAnUnreadableOneThrowsArgumentException()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".rol");
            // This file parses, but the schema rejects it, and the role id stays empty after
            // Extract.
            File.WriteAllText(path, "<role-file><role><id name=\"Alpha1\"/><config-id name=\"Platoon\"/></role></role-file>");
            RoleManager manager = new RoleManager(path, RoleSchema);
            manager.Extract();
            Assert.False(manager.Validate());
            Assert.Equal(string.Empty, manager.RoleId);

            File.WriteAllText(path, "<role-file>");
            // A file that cannot be read as XML and a file that does not exist both make the
            // constructor throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new RoleManager(path));
            File.Delete(path);
            Assert.Throws<ArgumentException>(() => new RoleManager(path));
        }

        [Fact]
        public void ARoleReadFromALeaderRadioKeepsItsNetworkingAndHasNoFile()
        {
            XmlDocument source = new XmlDocument();
            source.LoadXml("<leader-networking><spr-ndis address=\"10.0.0.1\"/><route to=\"10.1.0.0\"/></leader-networking>");
            RoleManager manager = new RoleManager("1st Platoon", "Lead1", "Platoon",
                new TorteMex.SUS.Radio.LeaderRadioNetworkElement((XmlElement)source.DocumentElement.FirstChild), null, null,
                new System.Collections.Generic.List<TorteMex.SUS.Radio.LeaderRadioRouteElement> { new TorteMex.SUS.Radio.LeaderRadioRouteElement((XmlElement)source.DocumentElement.LastChild) });

            Assert.Equal("Lead1", manager.RoleId);
            Assert.Equal("Platoon", manager.StationType);
            // A role made in memory has an empty file path, and saving to that path does not
            // throw.
            Assert.Equal(string.Empty, manager.RoleFilePath);
            manager.SaveRoleToDisk(manager.RoleFilePath);
            XmlNode kernel = manager.RoleKernel;
            Assert.Equal("10.0.0.1", kernel.SelectSingleNode("role/leader-networking/spr-ndis/@address").Value);
            Assert.Equal("10.1.0.0", kernel.SelectSingleNode("role/leader-networking/route/@to").Value);
            // The echelon name given to the constructor appears in the kernel as the echelon id.
            Assert.Equal("1st Platoon", kernel.SelectSingleNode("role/echelon/@id").Value);
        }
    }
}
