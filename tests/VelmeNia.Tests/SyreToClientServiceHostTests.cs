/*
 * Tests that starting SyreToClientServiceHost without arguments sends one MakeServerConfig()
 * request after a delay. Also tests that GetAssemblyByName returns the bytes of an embedded
 * compressed library, or null when no such resource exists.
 */
using System.Reflection;
using System.Threading;
using Xunit;

namespace VelmeNia.Tests
{
    public class SyreToClientServiceHostTests
    {
        private class Service : SyreToClientServiceHost
        {
            /// <summary>
            /// Exposes the protected OnStart so the test can call it directly.
            /// </summary>
            public void Start(params string[] args) => OnStart(args);
        }

        [Fact]
        public void StartWithoutArgumentsRunsTheUpdateAfter30Seconds()
        {
            using (var servers = new Listener { Respond = path => null })
            {
                ServiceSettings.UpdateConfigUrl = servers.Url + "UpdateConfig.xml";
                ServiceSettings.OdataUrl = servers.Url + "odata";
                var service = new Service();

                // The host is started twice, first with no_startup_log and then with nothing. The
                // single request asserted below shows that only one of the two starts leads to
                // MakeServerConfig().
                service.Start("no_startup_log");
                service.Start();

                // No request may arrive in the first 25 seconds, and then one carrying
                // MakeServerConfig() must arrive within the next 15. The extra second afterwards
                // gives a duplicate time to show up.
                Assert.Null(servers.WaitFor(r => true, 25000));
                Assert.NotNull(servers.WaitFor(r => r.Body.Contains("MakeServerConfig()"), 15000));
                Thread.Sleep(1000);
                Assert.Single(servers.Requests, r => r.Body.Contains("MakeServerConfig()"));
            }
        }

        [Fact]
        public void MergedLibraryComesFromItsCompressedResource()
        {
            var bytes = SyreToClientServiceHost.GetAssemblyByName("VelmeNia.lib_merge.Newtonsoft.Json.dll.compressed");

            Assert.Equal("Newtonsoft.Json", Assembly.Load(bytes).GetName().Name);
            Assert.Null(SyreToClientServiceHost.GetAssemblyByName("VelmeNia.lib_merge.Missing.dll.compressed"));
        }
    }
}
