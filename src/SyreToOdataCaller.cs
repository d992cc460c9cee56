/*
 * Sends error reports as JSON to an OData action on a server whose base URL comes from
 * ServiceSettings.OdataUrl or from the constructor argument. Every instance uses Basic
 * authentication and asks for JSON without OData metadata.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelmeNia
{
    public class SyreToOdataCaller
    {
        private readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Field initializers run before the constructor body, so the URL passed to the constructor
        /// overwrites this default.
        /// </summary>
        private readonly string _odataUrl = ServiceSettings.OdataUrl;

        private void Init()
        {
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(
                System.Text.Encoding.Default.GetBytes("<client-id>:<client-secret>")));
            _httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json;odata.metadata=none"));
        }

        public SyreToOdataCaller(string url)
        {
            _odataUrl = url;
            Init();
        }

        public SyreToOdataCaller()
        {
            Init();
        }

        private static string GetValueOdata(string data)
        {
            // Reads the "value" property of an OData JSON reply. Input that is not a JSON object
            // makes the as-cast return null, and the call then throws.
            return (JsonConvert.DeserializeObject(data) as JObject).Value<string>("value");
        }

        public void WriteError(string workStation, string message, Exception ex)
        {
            // All failures, including the blocking wait on PostAsync, are swallowed, so reporting
            // an error never throws back into Updater.
            try
            {
                var json = new
                {
                    WorkStation = workStation,
                    Message = message,
                    Ex = ex?.ToString()
                };
                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var result = _httpClient.PostAsync(_odataUrl + "/ServiceLauncherError/SyreTo.Actions.WriteError", content).Result;
            }
            catch (Exception)
            {

            }
        }
    }
}
