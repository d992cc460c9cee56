/*
 * Checks that SyreToOdataCaller.WriteError posts the workstation, message and exception text as
 * JSON to the ServiceLauncherError WriteError action with Basic authorization. It also checks that
 * WriteError returns without throwing when the server cannot be reached.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VelmeNia.Tests
{
    public class SyreToOdataCallerTests
    {
        [Fact]
        public void WriteErrorPostsTheErrorAsJsonWithBasicAuthorization()
        {
            using (var odata = new Listener())
            {
                new SyreToOdataCaller(odata.Url + "odata").WriteError("WS1", "MakeServerConfig()", new InvalidOperationException("boom"));

                var request = odata.WaitFor(r => r.Path == "/odata/ServiceLauncherError/SyreTo.Actions.WriteError");
                var json = JObject.Parse(request.Body);
                Assert.Equal("WS1", (string)json["WorkStation"]);
                Assert.Equal("MakeServerConfig()", (string)json["Message"]);
                Assert.Contains("boom", (string)json["Ex"]);
                Assert.StartsWith("Basic ", request.Authorization);
                // The header after "Basic " must be Base64 of a user:password pair, so it has to
                // decode and contain a colon.
                Assert.Contains(":", Encoding.UTF8.GetString(Convert.FromBase64String(request.Authorization.Substring(6))));
            }
        }

        [Fact]
        public void WriteErrorToAServerThatIsDownDoesNotThrow()
        {
            new SyreToOdataCaller("http://127.0.0.1:9/odata").WriteError("WS1", "message", null);
        }
    }
}
