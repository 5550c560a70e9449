/*
 * The view model's user settings: whether the tip control is left out at start-up.
 */
using System.Configuration;

namespace Depiction.ViewModel.Properties
{
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DoNotShowTipControl
        {
            get { return (bool)this["DoNotShowTipControl"]; }
            set { this["DoNotShowTipControl"] = value; }
        }
    }
}
