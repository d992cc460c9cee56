/*
 * Tests how ServiceSettings reads tech_config.xml beside the program when the type is initialized.
 * A value missing from the file takes its default and is written back, and a missing or unparsable
 * file is replaced by one that holds both defaults.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace VelmeNia.Tests
{
    public class ServiceSettingsTests : IDisposable
    {
        private static readonly string ConfigFile = Path.Combine(Application.StartupPath, "tech_config.xml");

        // Lays tech_config.xml (none for null) and runs the static constructor of ServiceSettings again.
        private static void Load(string content)
        {
            File.Delete(ConfigFile);
            if (content != null) File.WriteAllText(ConfigFile, content);
            typeof(ServiceSettings).TypeInitializer.Invoke(null, null);
        }

        // Puts 127.0.0.1 back, so that no later call reaches the defaults.
        public void Dispose()
        {
            ServiceSettings.UpdateConfigUrl = "http://127.0.0.1:9/UpdateConfig.xml";
            ServiceSettings.OdataUrl = "http://127.0.0.1:9/odata";
        }

        [Fact]
        public void OdataUrlMissingFromTheFileIsAddedAndSaved()
        {
            Load("<config><UpdateConfigUrl>http://127.0.0.1:9/u/UpdateConfig.xml</UpdateConfigUrl></config>");

            // The value present in the file is kept as written; only the absent OdataUrl falls
            // back to its default.
            Assert.Equal("http://127.0.0.1:9/u/UpdateConfig.xml", ServiceSettings.UpdateConfigUrl);
            Assert.Equal("http://203.0.113.20:1919/odata", ServiceSettings.OdataUrl);
            Assert.Equal("http://203.0.113.20:1919/odata", XElement.Load(ConfigFile).Element("OdataUrl").Value);
        }

        /// <summary>
        /// Null leaves no file at all, and "not xml" leaves a file that fails to parse.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("not xml")]
        public void MissingOrUnreadableFileIsMadeWithTheDefaults(string content)
        {
            Load(content);

            // Reading the file back shows the defaults were saved to disk, not only held in
            // memory.
            var saved = XElement.Load(ConfigFile);
            Assert.Equal("http://203.0.113.19/ServiceLauncherUpdates/UpdateConfig.xml", saved.Element("UpdateConfigUrl").Value);
            Assert.Equal("http://203.0.113.20:1919/odata", saved.Element("OdataUrl").Value);
            Assert.Equal("http://203.0.113.19/ServiceLauncherUpdates/UpdateConfig.xml", ServiceSettings.UpdateConfigUrl);
        }
    }
}
