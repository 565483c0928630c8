/*
 * Tests for frmServiceConfigurator. The first writes a JSON settings file, checks that loading
 * puts its values into named controls, then edits two controls and saves. It then checks that
 * edits are written back and unedited values survive. The second starts from a path with no file,
 * checks the empty and "None" defaults, and expects SaveSettings to create the file.
 */
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using Xunit;

namespace quaneTia.Tests {
    public class ConfiguratorTests {
        [Fact]
        public void LoadShowsFileAndSaveWritesChangesBack() {
            var path = Path.GetTempFileName();
            // Every value is a JSON string, the port and sync interval included, and the password
            // deliberately has surrounding spaces.
            File.WriteAllText(path, @"{""MQTT"":{""Server"":""broker"",""Username"":""u"",""Password"":"" pw ""},
                ""Global"":{""ClientId"":""acme"",""SyncIntervalMinutes"":""15"",""Location"":""main""},
                ""PhoneSettings"":{""PhoneSystem"":""CallerIDBox"",""CallerIDBox"":{""ListeningIP"":""127.0.0.1"",""ListeningPort"":""3520""}},
                ""CRMSettings"":{""CRM"":""Impromed"",""Impromed"":{""Database"":""db"",""Server"":""sql"",""Username"":""sa"",""Password"":""p""}}}");
            using (var form = new frmServiceConfigurator(path)) {
                Assert.Equal("broker", Field(form, "MQTTServer").Text);
                Assert.Equal("3520", Field(form, "ListeningPort").Text);
                Assert.Equal("Impromed", Field(form, "CRM").Text);
                // Surrounding spaces here check that the saved server comes back trimmed.
                Field(form, "MQTTServer").Text = " other ";
                Field(form, "ImpromedDatabase").Text = "db2";
                form.SaveSettings();
            }

            var saved = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            Assert.Equal("other", saved.GetProperty("MQTT").GetProperty("Server").GetString());
            // The unedited password must keep its spaces, while the edited server above loses
            // them.
            Assert.Equal(" pw ", saved.GetProperty("MQTT").GetProperty("Password").GetString());
            Assert.Equal("db2", saved.GetProperty("CRMSettings").GetProperty("Impromed").GetProperty("Database").GetString());
            // A value in a section no control edited must still be present after saving.
            Assert.Equal("15", saved.GetProperty("Global").GetProperty("SyncIntervalMinutes").GetString());
            File.Delete(path);
        }

        [Fact]
        public void MissingFileStartsEmptyAndSaveCreatesIt() {
            // Unlike GetTempFileName, this only builds a random path and creates no file, so the
            // form sees it as missing.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");
            using (var form = new frmServiceConfigurator(path)) {
                Assert.Equal("", Field(form, "MQTTServer").Text);
                // With no file, the CRM choice defaults to "None", and saving writes that value
                // out.
                Assert.Equal("None", Field(form, "CRM").Text);
                form.SaveSettings();
            }
            var saved = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            Assert.Equal("None", saved.GetProperty("CRMSettings").GetProperty("CRM").GetString());
            File.Delete(path);
        }

        /// <summary>
        /// Searches nested containers too; if no control has the name, indexing the empty result
        /// throws and the test fails.
        /// </summary>
        private static Control Field(Form form, string name) {
            return form.Controls.Find(name, true)[0];
        }
    }
}
