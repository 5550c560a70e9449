/*
 * Opens the options dialog and, when it finishes, applies the chosen properties to the running
 * application, writes selected fields to user settings and refreshes element hover text. Execute
 * returns as soon as the handler is attached, so all the changes happen later in
 * optionsDialog_Finished.
 */
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Repository;
using Depiction.VisualModel.DialogActions;
using Depiction.VisualModel.Properties;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [System.Reflection.Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class ChangeSettingsCommand : BaseModalCommand
    {
        protected override CommandResult Execute()
        {
            // The current properties seed the dialog; the edited set comes back through Finished.
            UserConfigurableProperties localProperties = DepictionAccess.UserConfigurableProperties;
            var optionsDialog = new OptionsDialogActions(localProperties,VisualAccess.MenuCanvas,AddinRepository.PasswordAddins); 
            optionsDialog.Finished += new System.Action<UserConfigurableProperties>(optionsDialog_Finished);
            // Success here means the dialog was opened, not that any setting changed.
            return new CommandResult(true);
        }

        static void optionsDialog_Finished(UserConfigurableProperties properties)
        {
              // The whole property object replaces the in-memory one, but only the six fields
              // below are copied into Settings and saved by this handler.
              CommonData.depictionAccessInternalHandle.UserConfigurableProperties = properties;
                Settings.Default.ProxyUserName = properties.ProxyUserName;
                Settings.Default.ProxyPassword = properties.ProxyPassword;
                Settings.Default.MeasurementSystemAndScale = properties.MeasurementSystemAndScale;
                Settings.Default.Precision = properties.Precision;
                Settings.Default.LatitudeLongitudeFormat = properties.LatitudeLongitudeFormat;
                Settings.Default.LatitudeLongitudeSeparator = properties.LatitudeLongitudeSeparator;
                Settings.Default.Save();

                // Every element and child is told HoverText changed, so displayed hover text is
                // rebuilt after settings such as measurement system, precision or coordinate
                // format change; elements that are not IElementInternal are skipped.
                foreach (var element in CommonData.Story.ElementRepository.GetAllElementsAndChildren())
                {
                    var internalElement = element as IElementInternal;
                    if (null != internalElement)
                    {
                        internalElement.NotifyPropertyChanged("HoverText");
                    }
                }
            }
    }
}
