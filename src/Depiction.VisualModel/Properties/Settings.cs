/*
 * The visual model's user settings: the licence activation code, the folders last used, the
 * display options copied into UserConfigurableProperties at start-up, and the lists kept by
 * UserSettingLists (addresses gone to, e-mail accounts for live reports).
 */
using System.Configuration;
using Depiction.API.Enums;

namespace Depiction.VisualModel.Properties
{
    /// <summary>
    /// Each property reads and writes the base indexer under a key equal to its own name.
    /// ApplicationSettingsBase finds the setting by the property name, so renaming one side alone
    /// breaks the lookup.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized. Every
        /// caller shares this one instance, so a Save through Default stores changes made by any of
        /// them.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string ActivationCode { get { return (string)this["ActivationCode"]; } set { this["ActivationCode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastLoadFromFileDirectory { get { return (string)this["LastLoadFromFileDirectory"]; } set { this["LastLoadFromFileDirectory"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastIconDirectory { get { return (string)this["LastIconDirectory"]; } set { this["LastIconDirectory"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastSaveOpenDirectory { get { return (string)this["LastSaveOpenDirectory"]; } set { this["LastSaveOpenDirectory"] = value; } }

        [UserScopedSetting, DefaultSettingValue("OpenStreetMapTiler")]
        public string TilingSourceName { get { return (string)this["TilingSourceName"]; } set { this["TilingSourceName"] = value; } }

        /// <summary>
        /// Default texts are converted into the property's type: "False" becomes false and "2"
        /// becomes the integer 2.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ZoomAboutCenter { get { return (bool)this["ZoomAboutCenter"]; } set { this["ZoomAboutCenter"] = value; } }

        /// <summary>
        /// Enum defaults such as "Imperial", "Decimal" and "CommaAndSpace" must name members of
        /// their enums, since the text is converted to the property's type.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Imperial")]
        public MeasurementSystemAndScale MeasurementSystemAndScale { get { return (MeasurementSystemAndScale)this["MeasurementSystemAndScale"]; } set { this["MeasurementSystemAndScale"] = value; } }

        [UserScopedSetting, DefaultSettingValue("2")]
        public int Precision { get { return (int)this["Precision"]; } set { this["Precision"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Decimal")]
        public LatitudeLongitudeFormat LatitudeLongitudeFormat { get { return (LatitudeLongitudeFormat)this["LatitudeLongitudeFormat"]; } set { this["LatitudeLongitudeFormat"] = value; } }

        [UserScopedSetting, DefaultSettingValue("CommaAndSpace")]
        public LatitudeLongitudeSeparator LatitudeLongitudeSeparator { get { return (LatitudeLongitudeSeparator)this["LatitudeLongitudeSeparator"]; } set { this["LatitudeLongitudeSeparator"] = value; } }

        /// <summary>
        /// The proxy credentials default to empty strings, like the directories, so unset values
        /// are "" rather than null.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyUserName { get { return (string)this["ProxyUserName"]; } set { this["ProxyUserName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProxyPassword { get { return (string)this["ProxyPassword"]; } set { this["ProxyPassword"] = value; } }

        /// <summary>
        /// This setting has no default value. AddUserLocationLogItem guards against it reading null
        /// by starting a new list, then assigns the list back and saves.
        /// </summary>
        [UserScopedSetting]
        public UserLocationLogElements UserLocationLog { get { return (UserLocationLogElements)this["UserLocationLog"]; } set { this["UserLocationLog"] = value; } }

        /// <summary>
        /// Also has no default value. UserSettingLists.GetEmailAccounts returns it unchanged, with
        /// no null guard.
        /// </summary>
        [UserScopedSetting]
        public EmailAccountRecords EmailAccounts { get { return (EmailAccountRecords)this["EmailAccounts"]; } set { this["EmailAccounts"] = value; } }
    }
}
