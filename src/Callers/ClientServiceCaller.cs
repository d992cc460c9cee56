/*
 * Posts JSON-serialized SimpleRequest commands to a local HTTP endpoint on port 1921. DontSaveStop
 * blocks until the reply body arrives, while UpdateSelf sends its request without waiting for any
 * response.
 */
using System.Net.Http;
using Newtonsoft.Json;
using SyreToShared.ServiceClientDTO;

namespace VelmeNia.Callers
{
    public class ClientServiceCaller
    {
        private readonly HttpClient _httpClient = new HttpClient();

        private const string SyreToUrl = "http://localhost:1921";

        public string DontSaveStop()
        {
            var request = new SimpleRequest { Command = "DontSaveStop" };
            // Returns the raw response text unchanged; Updater treats anything other than "OK" as
            // a failed request.
            return PostRequest(JsonConvert.SerializeObject(request));
        }

        public void UpdateSelf()
        {
            var request = new SimpleRequest { Command = "UpdateServiceLauncher" };
            var content = new StringContent(JsonConvert.SerializeObject(request));
            _httpClient.PostAsync(SyreToUrl, content);
        }

        private string PostRequest(string content)
        {
            var stringContent = new StringContent(content);
            // Reading .Result blocks the calling thread until the response arrives, and does so
            // again for the body read below.
            var result = _httpClient.PostAsync(SyreToUrl, stringContent).Result;
            return result.Content.ReadAsStringAsync().Result;
        }
    }
}
