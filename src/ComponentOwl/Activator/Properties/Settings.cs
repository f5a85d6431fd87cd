using System;
using System.Configuration;
using System.IO;

namespace ComponentOwl.Activator.Properties
{
    /// <summary>
    /// The activation dialog's settings. The defaults live here, so they hold in any program that
    /// shows the dialog; a program's user settings may override them.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>The activation service: the licence-server stand-in on this machine.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:18631/")]
        public string ActivationServiceUrl
        {
            get { return (string)this["ActivationServiceUrl"]; }
            set { this["ActivationServiceUrl"] = value; }
        }

        /// <summary>Where the licence file is kept; empty means the user's application data.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LicensePath
        {
            get
            {
                string path = (string)this["LicensePath"];
                return !string.IsNullOrEmpty(path)
                    ? path
                    : Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ComponentOwl"), "license.lic");
            }
            set { this["LicensePath"] = value; }
        }
    }
}
