/*
 * Compares a server manifest with local file versions and replaces outdated components: the SC_CS
 * client service and this launcher. MakeUpdate first loads the server manifest and then the local
 * versions, and it stops and reports through SyreToOdataCaller if either step fails. It then
 * compares each pair of versions and runs the matching update. Both updates download the new file
 * beside its target with a "_new" name. The client update stops SC_CS, overwrites its executable
 * and restarts it, while the self update hands off to the local service endpoint.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using VelmeNia.Callers;

namespace VelmeNia
{
    class Updater
    {
        private const string ClientServicePath = @"C:\distr\SC_CS\SC_CS.exe";

        private readonly WebClient _webClient = new WebClient();
        private readonly string _comp = SystemInformation.ComputerName;

        private UpdateInfo _serverUpdateInfo;
        private UpdateInfo _localUpdateInfo;

        /// <summary>
        /// Returns null for empty text so callers can substitute a default; malformed XML makes
        /// XmlSerializer throw InvalidOperationException.
        /// </summary>
        private static T Deserialize<T>(string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            var xs = new XmlSerializer(typeof(T));
            using (var stringReader = new StringReader(xml))
            {
                return (T)xs.Deserialize(stringReader);
            }
        }

        public void MakeServerConfig()
        {
            var configAsString = _webClient.DownloadString(ServiceSettings.UpdateConfigUrl);
            // An empty download yields an UpdateInfo whose strings are all null, which MakeUpdate
            // treats as missing versions.
            _serverUpdateInfo = Deserialize<UpdateInfo>(configAsString) ?? new UpdateInfo();
        }

        public void MakeLocalConfig()
        {
            _localUpdateInfo = new UpdateInfo();

            var myAssembly = Assembly.GetExecutingAssembly();
            // FileVersion is read from the running executable. ClientServiceVersion stays null
            // when SC_CS.exe is absent, which disables the client update.
            _localUpdateInfo.ServiceLauncherVersion = FileVersionInfo.GetVersionInfo(myAssembly.Location).FileVersion;

            if (File.Exists(ClientServicePath))
            {
                _localUpdateInfo.ClientServiceVersion = FileVersionInfo.GetVersionInfo(ClientServicePath).FileVersion;
            }
        }

        public void MakeUpdate()
        {
            var caller = new SyreToOdataCaller();
            try
            {
                MakeServerConfig();
            }
            catch (Exception e)
            {
                caller.WriteError(_comp, "MakeServerConfig()", e);
                return;
            }

            try
            {
                MakeLocalConfig();
            }
            catch (Exception e)
            {
                caller.WriteError(_comp, "MakeLocalConfig()", e);
                return;
            }

            // Each missing version is reported separately, so an empty server string and an empty
            // local string produce two reports. The Version comparison runs only when both strings
            // exist, so null is never parsed.
            var needUpdateClient = true;
            if (string.IsNullOrEmpty(_serverUpdateInfo.ClientServiceVersion))
            {
                caller.WriteError(_comp, "serverUpdateInfo.ClientServiceVersion пусто", null);
                needUpdateClient = false;
            }
            if (string.IsNullOrEmpty(_localUpdateInfo.ClientServiceVersion))
            {
                caller.WriteError(_comp, "localUpdateInfo.ClientServiceVersion пусто", null);
                needUpdateClient = false;
            }
            if (needUpdateClient)
            {
                // Only a strictly newer server version triggers an update; an equal or older one
                // leaves the client as it is. For example, server 2.0.1 against local 2.0.0
                // updates.
                needUpdateClient = _serverUpdateInfo.ClientService > _localUpdateInfo.ClientService;
            }

            var needUpdateSelf = true;
            if (string.IsNullOrEmpty(_serverUpdateInfo.ServiceLauncherVersion))
            {
                caller.WriteError(_comp, "serverUpdateInfo.ServiceLauncherVersion пусто", null);
                needUpdateSelf = false;
            }
            if (string.IsNullOrEmpty(_localUpdateInfo.ServiceLauncherVersion))
            {
                caller.WriteError(_comp, "localUpdateInfo.ServiceLauncherVersion пусто", null);
                needUpdateSelf = false;
            }

            if (needUpdateSelf)
            {
                needUpdateSelf = _serverUpdateInfo.ServiceLauncher > _localUpdateInfo.ServiceLauncher;
            }

            if (needUpdateClient)
            {
                MakeUpdateSC_CS(caller);
            }

            if (needUpdateSelf)
            {
                MakeUpdateSelf(caller);
            }
        }

        private void MakeUpdateSC_CS(SyreToOdataCaller caller)
        {
            // Resolves the file name against the manifest URL, replacing its last segment: a
            // manifest at .../Updates/UpdateConfig.xml gives .../Updates/SC_CS.exe.
            var url = new Uri(new Uri(ServiceSettings.UpdateConfigUrl), "SC_CS.exe").ToString();
            const string file = @"C:\distr\SC_CS\SC_CS_new.exe";

            var addInfo = string.Format(" при обновлении {0} ->  {1}", _localUpdateInfo.ClientService, _serverUpdateInfo.ClientService);
            try
            {
                _webClient.DownloadFile(url, file);
            }
            catch (Exception e)
            {
                caller.WriteError(_comp, "MakeUpdateSC_CS не удалось скачать файл по пути: " + url + addInfo, e);
                return;
            }

            try
            {
                // DontSaveStop is sent before the service is stopped. A non-OK or failed reply is
                // reported but does not stop the update.
                var clientServiceCaller = new ClientServiceCaller();
                Exception exc = null;
                var result = "не удалось получить ответ";
                try
                {
                    result = clientServiceCaller.DontSaveStop();
                }
                catch (Exception e)
                {
                    exc = e;
                }

                if (result != "OK")
                {
                    caller.WriteError(_comp, "MakeUpdateSC_CS результат DontSaveStop не ОК: " + result + addInfo, exc);
                }

                // StopService swallows its own errors and timeouts, so the copy proceeds even if
                // SC_CS never reached Stopped. A failed copy then reaches the outer catch.
                ServiceUtil.StopService("SC_CS", 30000);

                try
                {
                    // Overwrites the executable in place; the finally restarts SC_CS with
                    // "no_startup_log" even when the copy or the delete throws.
                    File.Copy(file, ClientServicePath, true);
                    File.Delete(file);
                }
                finally
                {
                    ServiceUtil.StartService("SC_CS", 30000, new[] { "no_startup_log" });
                }
            }
            catch (Exception e)
            {
                caller.WriteError(_comp, "MakeUpdateSC_CS основная часть: " + url + addInfo, e);
            }
        }

        private void MakeUpdateSelf(SyreToOdataCaller caller)
        {
            // Uses the same URL resolution as the client update, fetching VelmeNia.exe from beside
            // the manifest.
            var url = new Uri(new Uri(ServiceSettings.UpdateConfigUrl), "VelmeNia.exe").ToString();
            const string file = @"C:\distr\SC_ServiceLauncher\VelmeNia_new.exe";

            try
            {
                _webClient.DownloadFile(url, file);
            }
            catch (Exception e)
            {
                caller.WriteError(_comp, "MakeUpdateSelf не удалось скачать файл по пути: " + url, e);
                return;
            }

            var clientServiceCaller = new ClientServiceCaller();

            // After the download, the method only sends the UpdateServiceLauncher command to the
            // local endpoint and does not wait for a reply.
            clientServiceCaller.UpdateSelf();
        }
    }
}
