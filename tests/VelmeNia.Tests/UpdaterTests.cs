using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VelmeNia.Tests
{
    // Runs the update as the service does, in a folder of its own (under Mono the Windows paths of
    // Updater are file names in the current folder), against listeners for its three servers.
    public class UpdaterTests : IDisposable
    {
        private const string ClientService = @"C:\distr\SC_CS\SC_CS.exe";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly Listener _update = new Listener();
        private readonly Listener _odata = new Listener();
        /// <summary>
        /// The client service is reached at this fixed address, so this listener cannot take a free
        /// port.
        /// </summary>
        private readonly Listener _client = new Listener("http://localhost:1921/");

        public UpdaterTests()
        {
            Directory.CreateDirectory(_folder);
            Directory.SetCurrentDirectory(_folder);
            ServiceSettings.UpdateConfigUrl = _update.Url + "updates/UpdateConfig.xml";
            ServiceSettings.OdataUrl = _odata.Url + "odata";
            // Any path other than the config answers "new " plus the path, so each downloaded
            // file's content shows which URL it came from.
            _update.Respond = path => Encoding.UTF8.GetBytes(path == "/updates/UpdateConfig.xml"
                ? "<UpdateInfo><ServiceLauncherVersion>2.0.0.0</ServiceLauncherVersion><ClientServiceVersion>2.0.0.0</ClientServiceVersion></UpdateInfo>"
                : "new " + path);
        }

        public void Dispose()
        {
            // The previous folder is restored first, so the folder being deleted is no longer the
            // current one.
            Directory.SetCurrentDirectory(_previousFolder);
            Directory.Delete(_folder, true);
            _update.Dispose();
            _odata.Dispose();
            _client.Dispose();
        }

        [Fact]
        public void NewerVersionsReplaceTheClientServiceAndDownloadTheLauncher()
        {
            // Copies the test assembly into place as an installed client service, so the update
            // finds one to replace.
            File.Copy(typeof(Updater).Assembly.Location, ClientService);

            new Updater().MakeUpdate();

            Assert.Equal("new /updates/SC_CS.exe", File.ReadAllText(ClientService));
            Assert.False(File.Exists(@"C:\distr\SC_CS\SC_CS_new.exe"));
            Assert.Equal("new /updates/VelmeNia.exe", File.ReadAllText(@"C:\distr\SC_ServiceLauncher\VelmeNia_new.exe"));
            Assert.NotNull(_client.WaitFor(r => r.Body.Contains("UpdateServiceLauncher")));
            Assert.Equal(new[] { "DontSaveStop", "UpdateServiceLauncher" },
                _client.Requests.Select(r => (string)JObject.Parse(r.Body)["Command"]));
            Assert.Empty(_odata.Requests);
        }

        [Fact]
        public void NoLocalClientServiceIsReportedAndNotDownloaded()
        {
            new Updater().MakeUpdate();

            Assert.NotNull(_odata.WaitFor(r => r.Body.Contains("localUpdateInfo.ClientServiceVersion пусто")));
            Assert.DoesNotContain(_update.Requests, r => r.Path.EndsWith("SC_CS.exe"));
            Assert.False(File.Exists(ClientService));
        }
    }
}
