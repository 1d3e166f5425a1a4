/*
 * Holds two user-scoped settings, an input folder that is empty by default and a file extension
 * that defaults to "x12", through one synchronized shared instance.
 */
using System.Configuration;

namespace Calvirix.Hipaa.Editor.Properties
{
    sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string InputFolder { get => (string)this["InputFolder"]; set => this["InputFolder"] = value; }

        [UserScopedSetting, DefaultSettingValue("x12")]
        public string FileExtension { get => (string)this["FileExtension"]; set => this["FileExtension"] = value; }
    }
}
