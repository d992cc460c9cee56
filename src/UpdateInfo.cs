/*
 * XML-serializable record of component version strings and an update-config URL. It holds both the
 * downloaded server manifest and the versions read from local files. Each Version property parses
 * its string anew on every read.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace VelmeNia
{
    /// <summary>
    /// XmlSerializer maps only the public read-write string properties; the get-only Version
    /// properties are ignored during serialization.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(AnonymousType = true)]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class UpdateInfo
    {
        private string _serviceLauncherVersionField;
        private string _clientServiceVersionField;
        private string _ammyVersionField;
        private string _updateConfigUrlField;

        /// <summary>
        /// new Version throws on null or malformed text, so Updater checks the string with
        /// IsNullOrEmpty before comparing. For example, "1.2.10" compares greater than "1.2.9".
        /// </summary>
        public Version ServiceLauncher => new Version(ServiceLauncherVersion);

        public string ServiceLauncherVersion
        {
            get
            {
                return _serviceLauncherVersionField;
            }
            set
            {
                _serviceLauncherVersionField = value;
            }
        }

        public Version ClientService => new Version(ClientServiceVersion);

        public string ClientServiceVersion
        {
            get
            {
                return _clientServiceVersionField;
            }
            set
            {
                _clientServiceVersionField = value;
            }
        }

        public Version Ammy => new Version(AmmyVersion);

        public string AmmyVersion
        {
            get
            {
                return _ammyVersionField;
            }
            set
            {
                _ammyVersionField = value;
            }
        }

        public string UpdateConfigUrl
        {
            get
            {
                return _updateConfigUrlField;
            }
            set
            {
                _updateConfigUrlField = value;
            }
        }
    }
}
