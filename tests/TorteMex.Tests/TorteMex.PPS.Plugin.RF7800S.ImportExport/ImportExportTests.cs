/*
 * Exports a plan whose network uses an AES-256 key to fill and key files, then imports it into a
 * host whose plan has been emptied. The first export runs while the key is past its expiration, so
 * it writes no fill file and notifies instead. After the expiration is moved 30 days ahead, the
 * export and then the import each run on an STA thread, because each waits on a modal KEK dialog
 * that EnterPassphrase fills in from the test thread. Both must use the same passphrase.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TorteMex.PPS.CPA.Contracts;
using TorteMex.PPS.Plugin.RF7800S.ImportExport;
using Xunit;

namespace TorteMex.Tests.PPS.Plugin.RF7800S
{
    [Collection("RF-7800S programming")]
    public class ImportExportTests
    {
        /// <summary>
        /// Answers the KEK prompt with a passphrase, as the user does.
        /// </summary>
        private static void EnterPassphrase(string passphrase)
        {
            // Polls for up to a minute through RF7800SHost.Find until a visible KEKForm is open.
            KEKForm form = RF7800SHost.Find(() => Application.OpenForms.OfType<KEKForm>().FirstOrDefault(open => open.Visible));
            // The form belongs to the job's thread, so its controls are changed through Invoke.
            form.Invoke((MethodInvoker)(() =>
            {
                ComboBox algorithm = form.Controls.OfType<ComboBox>().Single();
                // Chooses the last algorithm listed in the combo box.
                algorithm.SelectedIndex = algorithm.Items.Count - 1;
                form.Controls.OfType<TextBox>().Single().Text = passphrase;
                // Setting DialogResult closes the modal form and lets the export or import go on.
                form.DialogResult = DialogResult.OK;
            }));
        }

        [Fact]
        public void APlanIsExportedToFillAndKeyFilesAndImportedBackButNotWithAnExpiredKey()
        {
            // Each run gets its own folder, which the finally block deletes.
            string folder = Path.Combine(Path.GetTempPath(), "rf7800s-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string fill = Path.Combine(folder, "plan.xml");
            try
            {
                XmlDocument plan;
                using (RF7800SHost host = new RF7800SHost())
                {
                    // The last date passed is yesterday, which is why the first export refuses the
                    // key.
                    ITEK key = host.Services.KeyManager.AddKey("KEYA", TEKType.AES256, null, "00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF",
                        DateTime.Today, DateTime.Today.AddDays(-1));
                    host.Select("CryptoAlgorithm", "AES256");
                    host.Select("KeyName", "KEYA");
                    plan = host.Services.Plan.ToXml();
                    RF7800SExport export = new RF7800SExport();
                    export.PlatformServices = host.Services;

                    // With the key expired, the export writes no fill file and adds a
                    // notification.
                    export.Export(fill, plan);
                    Assert.False(File.Exists(fill));
                    Assert.Contains(host.Notifications, text => text.Contains("has expired"));

                    ((CpaHost.Tek)key).ExpirationDate = DateTime.Today.AddDays(30);
                    // Run on another thread because the export waits on the modal KEK dialog.
                    Thread job = RF7800SHost.Start(() => export.Export(fill, plan));
                    EnterPassphrase("exercise kek");
                    // Joining with a timeout makes a dialog that never closes fail the test
                    // instead of hanging it.
                    Assert.True(job.Join(20000));
                }
                // The key file written next to the fill file must not contain the key's hex value
                // as written.
                Assert.DoesNotContain("00112233", File.ReadAllText(Path.ChangeExtension(fill, ".skf")));

                using (RF7800SHost host = new RF7800SHost())
                {
                    // Emptying the plan first means the stations and network compared afterwards
                    // come from the import.
                    host.Services.Plan.FromXml(new XmlDocument { InnerXml = "<Plan><Name>EMPTY</Name></Plan>" });
                    RF7800SImport import = new RF7800SImport();
                    import.PlatformServices = host.Services;
                    XmlDocument imported = null;
                    Thread job = RF7800SHost.Start(() => imported = import.Import(fill));
                    EnterPassphrase("exercise kek");
                    Assert.True(job.Join(20000));

                    // Station names must match the exported ones, in the same order.
                    Assert.Equal(plan.SelectNodes("/Plan/Stations/Station/Name").Cast<XmlNode>().Select(name => name.InnerText),
                        imported.SelectNodes("/Plan/Stations/Station/Name").Cast<XmlNode>().Select(name => name.InnerText));
                    Assert.Equal("NETA", imported.SelectSingleNode("/Plan/Networks/Network/Name").InnerText);
                    // The import puts the key back into the key manager with its original value.
                    Assert.Equal("00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF",
                        ((CpaHost.Tek)host.Services.KeyManager.Keys.Single(tek => tek.Name == "KEYA")).Value);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
