/*
 * Keeps the service settings in tech_config.xml beside the executable, backed by one in-memory
 * XElement that both properties share. The static constructor loads or creates the file on first
 * access, and each setter writes the whole element back to disk.
 */
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Linq;
using VelmeNia.Callers;

namespace VelmeNia
{
    class Program
    {
    }

    public static class ServiceSettings
    {
        private static readonly string ConfigFileName = Path.Combine(System.Windows.Forms.Application.StartupPath, "tech_config.xml");
        private static readonly XElement MainSetting;

        /// <summary>
        /// The body is empty; calling it only forces the static constructor to run, so the config
        /// file is loaded or created at a known moment.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// A missing file, or one that fails to parse, is replaced by a fresh config holding
        /// default UpdateConfigUrl and OdataUrl values. A parsed file gains a default OdataUrl only
        /// if it lacks one, and is then saved back.
        /// </summary>
        static ServiceSettings()
        {
            var loadedConfigFile = true;
            if (File.Exists(ConfigFileName))
            {
                try
                {
                    MainSetting = XElement.Parse(File.ReadAllText(ConfigFileName));
                }
                catch
                {
                    loadedConfigFile = false;
                }
            }
            else
            {
                loadedConfigFile = false;
            }

            if (loadedConfigFile)
            {
                if (!MainSetting.Elements("OdataUrl").Any())
                {
                    MainSetting.Add(new XElement("OdataUrl", "http://203.0.113.20:1919/odata"));
                }
                MainSetting.Save(ConfigFileName);
            }
            else
            {
                MainSetting = new XElement("config");
                MainSetting.Add(new XElement("UpdateConfigUrl", "http://203.0.113.19/ServiceLauncherUpdates/UpdateConfig.xml"));
                MainSetting.Add(new XElement("OdataUrl", "http://203.0.113.20:1919/odata"));
                MainSetting.Save(ConfigFileName);
            }
        }

        public static string UpdateConfigUrl
        {
            // Throws NullReferenceException if a loaded file has no UpdateConfigUrl element,
            // because the static constructor backfills only OdataUrl.
            get { return MainSetting.Element("UpdateConfigUrl").Value; }
            set
            {
                MainSetting.Element("UpdateConfigUrl").Value = value;
                MainSetting.Save(ConfigFileName);
            }
        }

        public static string OdataUrl
        {
            get { return MainSetting.Element("OdataUrl").Value; }
            set
            {
                MainSetting.Element("OdataUrl").Value = value;
                MainSetting.Save(ConfigFileName);
            }
        }
    }
}
