/*
 * Drives the add-content control: it wires the control's events and its add command to handlers,
 * keeps the control's element list in step with the chosen way of adding content, and on the add
 * command dispatches to one placement route per modality. The path runs from the command binding
 * through a can-execute check to AddElements, which first checks that the chosen modality can
 * create the selected element type and then calls the matching route. Each route either builds and
 * runs a command or hands off to a service. List state lives in two static fields that remember
 * the last modality and the last selected index, so the list is rebuilt only when leaving None or
 * QuickStart or after a forced reset. The constructor sets up the control subscriptions and the
 * command binding, while AttachToPrototypeLibrary must be called separately once a story exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.ValueObject;
using Depiction.Resources;
using Depiction.UI.Core;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Factory;
using Depiction.VisualModel.Properties;

namespace Depiction.VisualModel.UserControlActions
{
    /// <summary>
    /// Holds no view of its own; it reacts to the AddContent control passed to the constructor and
    /// reaches the story, notifications and settings through static access points.
    /// </summary>
    public class AddContentActions
    {
        /// <summary>
        /// Marks that no element index has been remembered yet, so the next list rebuild selects
        /// the first element instead of restoring an index.
        /// </summary>
        private const int NO_PREVIOUS_SELECTION = -1;
        /// <summary>
        /// Static, so every instance and the static handlers share it; a value of None or
        /// QuickStart is what makes the next placing modality rebuild the element list, and several
        /// handlers set it to None on purpose to force that rebuild.
        /// </summary>
        private static Modality previousModality = Modality.None;
        /// <summary>
        /// Remembers the element index held before switching to QuickStart, so switching back
        /// restores it; it is also shared by all instances.
        /// </summary>
        private static int previousSelectedIndex = NO_PREVIOUS_SELECTION;
        /// <summary>
        /// Answers the web service panel's layer, style and format requests and performs the web
        /// load itself.
        /// </summary>
        private readonly WebServiceInteractor webInteractor = new WebServiceInteractor();
        private readonly AddContent addContent;

        public event Action EndControlRaised;

        public AddContentActions(AddContent control)
        {
            addContent = control;
            // Falls back to the user's personal documents folder the first time and saves it, so
            // the file panel starts in a real directory.
            if (string.IsNullOrEmpty(Settings.Default.LastLoadFromFileDirectory))
            {
                Settings.Default.LastLoadFromFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                Settings.Default.Save();
            }
            addContent.ConfigPanelFile.DefaultDirectory = Settings.Default.LastLoadFromFileDirectory;
            // Only subscriptions are made here; the element list is filled later, on Showing or on
            // a modality change.
            addContent.ModalityChanged += addContent_ModalityChanged;
            addContent.ConfigPanelWebService.GetLayers += webInteractor.GetLayers;
            addContent.ConfigPanelWebService.GetMapStyles += webInteractor.GetMapStyles;
            addContent.ConfigPanelWebService.GetFormats += webInteractor.GetFormats;
            addContent.ConfigPanelFile.FilePathChanged += ConfigPanelFile_FilePathChanged;
            addContent.Showing += addContent_Showing;
            addContent.Closed += addContent_Closed;
            // Binds the control's trial-mode flag to the product's IsTrialProduct value.
            Binding trialModeBinding = new Binding("IsTrialProduct") { Source = UIAccess.Product };
            addContent.SetBinding(AddContent.IsTrialModeProperty, trialModeBinding);

            // Registers the add command handlers on the control; without this call the add command
            // has no CanExecute or Executed handler.
            BindCommands();
        }

        /// <summary>
        /// Must be called once a story with a prototype repository exists; before that the guard
        /// skips the subscription and prototype changes never refresh the list.
        /// </summary>
        public void AttachToPrototypeLibrary()
        {
            //Make sure that when we retount trial content the element list is properly updated
            if (CommonData.Story != null && CommonData.Story.PrototypeRepository != null)
            {
                CommonData.Story.PrototypeRepository.PropertyChanged += PrototypeRepository_PropertyChanged;
            }
        }

        void PrototypeRepository_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the Prototypes collection matters; resetting previousModality makes
            // a placing modality rebuild its list from the new prototypes instead of keeping the
            // stale one.
            if (e.PropertyName.Equals("Prototypes"))
            {
                previousModality = Modality.None; //force redisplay
                UpdateElementListForModalityChange(addContent);
            }
        }

        private void addContent_Closed(object sender, EventArgs e)
        {
            // Clears the selection and stores index 0, so the next showing restores the first
            // element rather than whatever was last picked.
            addContent.SelectedElement = null;
            addContent.SelectedIndex = 0;
            previousSelectedIndex = 0;
        }

        private void ConfigPanelFile_FilePathChanged(object sender, EventArgs e)
        {
            // Runs the modality update when the path changes; since File is then already the
            // previous modality, no rebuild happens unless the previous modality was None or
            // QuickStart.
            UpdateElementListForModalityChange(addContent);
        }

        private void addContent_Showing(object sender, EventArgs e)
        {
            previousModality = Modality.None; //set this to force an update in HandleModalityChange
            // Mail account choices are rebuilt on every showing from the stored accounts plus four
            // fixed new-record entries.
            UpdateElementList();
            // A missing stored list becomes an empty one so the presets can still be inserted.
            EmailAccountRecords emailAccounts = UserSettingLists.GetEmailAccounts() ?? new EmailAccountRecords();
            // Each preset is inserted at position 0, so they end up in reverse order of insertion:
            // the last one inserted is listed first and this generic POP3 entry ends up fourth,
            // ahead of any stored accounts.
            emailAccounts.Insert(new EmailAccountRecordElement
                                     {
                                         ShowAdvancedFields = true,
                                         IsNewRecord = true,
                                         NewRecordName = @"Other Pop3 account...",
                                         ExplanatoryText =
                                             @"Live reports requires your email service to use the POP3 protocol. For more information, see the section ""Live Reports"" in Depiction help."
                                     }, 0);
            emailAccounts.Insert(new EmailAccountRecordElement
                                     {
                                         IsNewRecord = true,
                                         NewRecordName = @"Yahoo! Mail Plus account",
                                         Pop3Server = "plus.pop.mail.yahoo.com",
                                         SuggestedDomain = "@yahoo.com",
                                         UseSSL = false,
                                         ExplanatoryText =
                                             "Note: Live reports requires the paid Yahoo! Mail Plus account, since the free Yahoo! Mail accounts do not support the POP3 access that Live reports uses."
                                     }, 0);
            emailAccounts.Insert(new EmailAccountRecordElement
                                     {
                                         IsNewRecord = true,
                                         NewRecordName = @"Google Gmail account",
                                         Pop3Server = "pop.gmail.com",
                                         SuggestedDomain = "@gmail.com",
                                         ExplanatoryText =
                                             "Note: Live reports can only see unread Gmail emails.  To read all Gmail emails from the prior month, append \"recent:\" to your email account name, as in \"recent:me@gmail.com\".",
                                         UseSSL = true
                                     }, 0);
            emailAccounts.Insert(new EmailAccountRecordElement
                                     {
                                         IsNewRecord = true,
                                         NewRecordName = @"Microsoft Hotmail account",
                                         Pop3Server = "pop3.live.com",
                                         SuggestedDomain = "@hotmail.com",
                                         UseSSL = true,
                                         ExplanatoryText = "Note: Free Microsoft Hotmail accounts can only be logged in to every 15 minutes."
                                     }, 0);
            // Assigned only after all inserts, so the control receives the finished list.
            addContent.EmailAccountList = emailAccounts;
        }

        public void UpdateElementList()
        {
            UpdateElementListForModalityChange(addContent);
        }

        /// <summary>
        /// Static because it uses only the sender and the shared static fields; the sender is cast
        /// to AddContent, so only that control may raise it.
        /// </summary>
        private static void addContent_ModalityChanged(object sender, EventArgs e)
        {
            AddContent dlg = (AddContent)sender;
            UpdateElementListForModalityChange(dlg);
        }

        /// <summary>
        /// Organizes the collection of elements from various sources and then places them on the map or in the dataset tree.
        /// </summary>
        /// <param name="dlg"></param>
        private void AddElements(AddContent dlg)
        {
            //The elementType and selectedElement come from the Select Element expander of the Add Content control (IAddContent)
            IElement element = null;
            // elementType stays null when nothing is selected and for QuickStart, whose items
            // carry their own commands.
            string elementType = null;
            if (dlg.SelectedElement != null)
            {
                element = dlg.SelectedElement.Element;
                if (dlg.SelectedModality != Modality.QuickStart)
                    elementType = element.ElementType;
            }

            //the selection of source from the element type and the modality determines if the element type works with that source
            if (CanSourceCreateSelectedElementType(dlg, element) == false)
            {
                // A null element reaches this branch for every modality except QuickStart, which
                // accepts having no element.
                if (element == null)
                    DepictionAccess.NotificationService.SendNotificationDialog("Must select an element definition.");
                else
                    DepictionAccess.NotificationService.SendNotificationDialog(string.Format("Cannot use  \"{0}\"  to add  \"{1}\".", ModalityName(dlg.SelectedModality),
                                                                    element.TypeDisplayName));
                return;
            }
            // Stop is raised up front for mouse, QuickStart and None; the address, file, live
            // report and web routes raise it themselves only after success, so a failed load does
            // not raise Stop and the user can correct the input.
            if (dlg.SelectedModality != Modality.Address && dlg.SelectedModality != Modality.File &&
                dlg.SelectedModality != Modality.LiveReports && dlg.SelectedModality != Modality.WebService)
            {
                ApplicationCommands.Stop.Execute(null, dlg);
            }

            switch (dlg.SelectedModality)
            {
                // MultipleMouse shares the mouse route, which re-derives the modality from the
                // mouse panel's checkbox.
                case Modality.Mouse:
                case Modality.MultipleMouse:
                    AddByMouse(dlg, elementType);
                    break;
                case Modality.Address:
                    AddByAddress(dlg);
                    break;
                case Modality.File:
                    AddFromFile(dlg, elementType);
                    break;
                case Modality.LiveReports:
                    AddFromLiveReports(dlg, elementType);
                    break;
                case Modality.QuickStart:
                    AddFromQuickstart(dlg);
                    break;
                case Modality.WebService:
                    AddFromWebService(dlg, elementType);
                    break;
                case Modality.None:
                    break;
            }
        }

        /// <summary>
        /// Sets up the dialog and add content to load elements implementation
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="elementType"></param>
        private void AddFromWebService(AddContent dlg, string elementType)
        {
            // Both a layer and a URL are needed before the interactor is asked to load; each
            // missing one gets its own message and stops the add.
            var pp = dlg.ConfigPanelWebService;
            if (pp.SelectedLayer == null)
            {
                DepictionAccess.NotificationService.SendNotificationDialog("Please select a layer prior to collecting elements from the web");
                return;
            }
            if(pp.WebUrl == null)
            {
                DepictionAccess.NotificationService.SendNotificationDialog("Please select a URL prior to collecting elements from the web");
                return;    
                
            }
            // Stop is raised only when the interactor reports success.
            if (webInteractor.DoLoadFromUrl(dlg.ConfigPanelWebService, elementType))
                ApplicationCommands.Stop.Execute(null, dlg);
        }

        /// <summary>
        /// To do the load "quickstart" data  - however it is downloaded
        /// </summary>
        /// <param name="dlg"></param>
        private static void AddFromQuickstart(AddContent dlg)
        {
            // Runs the command of every checked QuickStart item in list order; each item's
            // Target.Command must be an AbstractBaseCommand or the cast throws.
            var selectedCommands = dlg.ElementList.Where(t => t.IsSelected.Equals(true));
            foreach (var s in selectedCommands)
            {
                AbstractBaseCommand c = (AbstractBaseCommand)s.Target.Command;
                c.ExecuteCommand();
            }
        }

        /// <summary>
        /// sets up the dialog to get reports via live email and choose the add content control or file tab
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="elementType"></param>
        private static void AddFromLiveReports(AddContent dlg, string elementType)
        {
            // Stop follows only when the reader was registered; a false result leaves the control
            // as it is.
            if (DoCollectFromLiveReport(dlg.ConfigPanelLiveReports, elementType))
            {
                ApplicationCommands.Stop.Execute(null, dlg);
            }
        }

        /// <summary>
        /// This method will either load a single element from a given file or select the load elements from a given json/csv file for either mouse or multiple mouse modality
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="elementType"></param>
        private static void AddFromFile(AddContent dlg, string elementType)
        {
            string path = dlg.ConfigPanelFile.FilePath;
            // Trimming lets a path typed with surrounding spaces still be found; a path of only
            // spaces becomes empty and gets the enter-a-file-name message.
            if (path != null) path = path.Trim();

            if (String.IsNullOrEmpty(path))
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Please enter a file name for element creation."), 10);
                return;
            }

            if (!File.Exists(path))
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Cannot find file: {0}", path), 10);
                return;
            }

            var file = new FileInfo(path);
            if (file.Directory != null)
            {
                // Remembers the chosen file's folder both for this panel and in saved settings
                // before the load is tried, so a failed load still keeps the folder.
                dlg.ConfigPanelFile.DefaultDirectory = Settings.Default.LastLoadFromFileDirectory = file.Directory.FullName;
                Settings.Default.Save();
            }

            // A failed or cancelled load returns without Stop; DoLoadFromFile has already shown
            // any message.
            if (!DoLoadFromFile(path, elementType))
            {
                return;
            }
            ApplicationCommands.Stop.Execute(null, dlg);
        }

        /// <summary>
        /// This means that the add content control is In address mode
        /// </summary>
        /// <param name="dlg"></param>
        private void AddByAddress(AddContent dlg)
        {
            // A false result covers an empty location, a failed geocode, an exception and a user
            // refusing an out-of-region position; each ends with this same notice after any
            // earlier message.
            if (DoPlaceByGeoLocation(dlg.ConfigPanelAddress))
            {
                ApplicationCommands.Stop.Execute(null, dlg);
            }
            else
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Unable to add element at \"{0}\"", addContent.ConfigPanelAddress.Location), 10);
            }
        }

        /// <summary>
        /// means we are positing elements on the vellum by mouse;  checks for 'this' if multiple placement is true
        /// </summary>
        /// <param name="dlg"></param>
        /// <param name="elementType"></param>
        private static void AddByMouse(AddContent dlg, string elementType)
        {
            // The modality is rewritten from the PlaceMultiple checkbox, so a Mouse selection can
            // become MultipleMouse and back, and the command's multiple flag follows it.
            dlg.SelectedModality = dlg.ConfigPanelMouse.PlaceMultiple
                                       ? Modality.MultipleMouse
                                       : Modality.Mouse;
            var command = new AddElementToVellumCommand(elementType, dlg.SelectedModality == Modality.MultipleMouse, null);
            command.ExecuteCommand();
        }

        /// <summary>
        /// Turns a modality into the text used in the cannot-use message; both mouse modes read as
        /// Mouse and the other listed ones use their enum name.
        /// </summary>
        private static string ModalityName(Modality modality)
        {
            switch (modality)
            {
                case Modality.Mouse:
                case Modality.MultipleMouse:
                    return "Mouse";
                case Modality.None:
                case Modality.Address:
                case Modality.File:
                case Modality.LiveReports:
                case Modality.QuickStart:
                    return modality.ToString();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Places a new element at the given location, asking first when the location lies outside the region.
        /// </summary>
        private bool FinishAdding(string address, LatitudeLongitude latlong)
        {
            var dlg = addContent;
            // A null position means geocoding gave nothing usable, so the location is flagged
            // invalid and nothing is added.
            if (latlong != null)
            {
                // An out-of-region position is added only if the user answers Yes; No returns
                // false without flagging the location invalid.
                if (VisualAccess.IsInRegion(latlong) == false)
                {
                    MessageBoxResult result =
                        DepictionMessageBox.Show(String.Format(StringConstants.LatLongNotInRegion, latlong),
                        StringConstants.LatLongNotInRegionTitle, MessageBoxButton.YesNo);

                    if (result == MessageBoxResult.No)
                        return false;
                }

                // The element is built from the selected prototype's type, so a selected element
                // is required here; CanExecute keeps Address disabled without one.
                var elem = CommonData.Story.PrototypeRepository.CreateElement(dlg.SelectedElement.ElementType);
                //Default to a non-draggable element for any element placed by using the Address option;
                if (elem.GetProperty("Draggable") == null)
                    elem.AddProperty(new Property("Draggable", "Draggable", false));
                else
                    elem.GetProperty("Draggable").Set(false);

                // The typed address is appended to the type's default display name, so a
                // DisplayName of "Shelter" with the typed text "north gate" gives "Shelter, north
                // gate".
                elem.GetProperty("DisplayName").Set(elem.Query<string>(".DisplayName") + ", " + address);

                AddElementAtLatLongLocationCommand command = new AddElementAtLatLongLocationCommand(elem, SourceType.LocationService, latlong);
                command.ExecuteCommand();
                // Moving the view is optional and happens only after the element is added.
                if (dlg.ConfigPanelAddress.MoveToLocation)
                {
                    JumpWorldCanvasToLocationCommand jump = new JumpWorldCanvasToLocationCommand(latlong);
                    jump.ExecuteCommand();
                }
                // Clears any earlier invalid flag so the panel stops showing the error after a
                // success.
                dlg.ConfigPanelAddress.LocationInvalid = false;
                return true;
            }

            dlg.ConfigPanelAddress.LocationInvalid = true;
            return false;
        }


        /// <summary> More than one accomplished in the function</summary>
        private static void AddContentCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Check that address is valid
            AddContent dlg = (AddContent)e.Source;

            // Decides enabling from the control's own state only: QuickStart needs at least one
            // checked item, Address and File need both text and a selected element, and all other
            // modalities need just a selected element.
            switch (dlg.SelectedModality)
            {
                case Modality.QuickStart:
                    // With no internet the QuickStart list is empty, so the count is 0 and the
                    // command stays disabled.
                    int counter = dlg.ElementList.Count(t => t.IsSelected.Equals(true));
                    e.CanExecute = (counter > 0);
                    break;
                case Modality.Address:
                    // A location of only spaces passes here; DoPlaceByGeoLocation rejects it
                    // later.
                    if (string.IsNullOrEmpty(dlg.ConfigPanelAddress.Location) ||
                        dlg.SelectedElement == null)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                    break;
                case Modality.File:
                    if (string.IsNullOrEmpty(dlg.ConfigPanelFile.FilePath) ||
                        dlg.SelectedElement == null)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                    break;
                default:
                    e.CanExecute = (dlg.SelectedElement != null);
                    break;
            }
        }

        private void AddContentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed command's source is taken to be the AddContent control, whose bindings
            // BindCommands filled.
            AddContent dlg = (AddContent)e.Source;
            AddElements(dlg);
        }

        private void BindCommands()
        {
            CommandBindingCollection formBindings = addContent.CommandBindings;
            // The binding goes into the control's own CommandBindings, so it handles
            // AddContentCommand when raised within that control.
            CommandBinding addContentCommandBinding = new CommandBinding(AddContent.AddContentCommand);
            addContentCommandBinding.CanExecute += AddContentCanExecute;
            addContentCommandBinding.Executed += AddContentExecuted;
            formBindings.Add(addContentCommandBinding);
        }

        /// <summary>
        /// Only entering a placing modality from None or QuickStart rebuilds the list, because only
        /// those two replace it with something else; moving between placing modalities keeps list
        /// and selection. Example: Mouse at index 3, then QuickStart stores 3 and shows quickstart
        /// items with no selection, then File rebuilds the prototype list and selects index 3
        /// again.
        /// </summary>
        private static void UpdateElementListForModalityChange(AddContent dlg)
        {
            switch (dlg.SelectedModality)
            {
                case Modality.Mouse:
                case Modality.MultipleMouse:
                case Modality.Address:
                case Modality.File:
                case Modality.LiveReports:
                case Modality.WebService:
                    if (previousModality.Equals(Modality.None) || previousModality.Equals(Modality.QuickStart))
                    {
                        // Only prototypes whose IsInternal query is false are offered.
                        dlg.ElementList = ElementViewModelFactory.Instance.GetViewModelList(CommonData.Story.PrototypeRepository.GetFilteredElementPrototypes(el => !el.Query<bool>(".IsInternal")));
                        // The -1 sentinel remains only until the first QuickStart visit or close;
                        // while it does, the first element is chosen.
                        if (previousSelectedIndex != NO_PREVIOUS_SELECTION)
                        {
                            dlg.SelectedIndex = previousSelectedIndex;
                        }
                        else
                        {
                            dlg.SelectFirstElement();
                        }
                    }
                    break;
                case Modality.QuickStart:
                    // Stored before the list is swapped so the placing list's choice survives the
                    // QuickStart visit.
                    previousSelectedIndex = dlg.SelectedIndex;
                    dlg.ElementList = AddAllCoverageGettingCommandsToDictionary().ToList();
                    // No single element is selected, since QuickStart works through checked items
                    // instead.
                    dlg.SelectedIndex = -1;
                    break;
                case Modality.None:
                    // None shows no list at all.
                    dlg.ElementList = null;
                    break;
            }
            // Recorded after every case, so a later call with the same placing modality skips the
            // rebuild.
            previousModality = dlg.SelectedModality;
        }

        /// <summary>
        /// Reads three optional properties from the element; a missing property, or for the first
        /// two a non-bool value, counts as false, while GeometryTypeMapping counts as true whenever
        /// present, whatever its value.
        /// </summary>
        private static bool CanSourceCreateSelectedElementType(AddContent dlg, IElement element)
        {
            // QuickStart is the only modality that may go without an element, since its items
            // carry their own commands.
            if (element == null && dlg.SelectedModality.Equals(Modality.QuickStart)) return true;
            if (element == null) return false; //if we don't have one, noone can use it
            IProperty placeableWithMouseProp = element.GetProperty("PlaceableWithMouse");
            bool placeableWithMouse = false;
            if (placeableWithMouseProp != null)
            {
                Object value = placeableWithMouseProp.Value;
                if (value != null && value is bool)
                    placeableWithMouse = (bool)value;
            }

            IProperty internalProp = element.GetProperty("IsInternal");
            bool isInternal = false;
            if (internalProp != null)
            {
                Object value = internalProp.Value;
                if (value != null && value is bool)
                    isInternal = (bool)value;
            }
            //Element Geometry modifications
            IProperty geoTypeMappingProp = element.GetProperty("GeometryTypeMapping");
            bool geoTypeMapping = false;
            if (geoTypeMappingProp != null)
                geoTypeMapping = true;

            // Example: an element with PlaceableWithMouse true and IsInternal true passes Mouse
            // and Address but fails LiveReports, WebService and non-csv File, unless it has
            // GeometryTypeMapping, which admits it for LiveReports and csv File.
            switch (dlg.SelectedModality)
            {
                case Modality.Mouse:
                case Modality.MultipleMouse:
                case Modality.Address:
                    if (placeableWithMouse)
                        return true;
                    break;
                case Modality.LiveReports:
                    if ((placeableWithMouse && !isInternal)|| geoTypeMapping)
                        return true;
                    break;
                case Modality.WebService:
                    if (!isInternal)
                        return true;
                    break;
                case Modality.File:
                    // EndsWith here compares case-sensitively with the current culture, so a name
                    // ending in .CSV takes the non-csv branch.
                    if (dlg.ConfigPanelFile.FilePath != null && dlg.ConfigPanelFile.FilePath.EndsWith(".csv"))
                    {
                        // Note: We are ignoring any element that's NotPlaceableWithMouse since when loading from a csv file,
                        //       the incoming data is being loaded against a query returning an element that's guaranteed to
                        //       be placeableWithMouse.
                        if ((placeableWithMouse && !isInternal) || geoTypeMapping)
                            return true;
                    }
                    else
                    {
                        if (!isInternal)
                            return true;
                    }
                    break;
                // QuickStart with an element, and None, fall through to false.
                case Modality.QuickStart:
                case Modality.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return false;
        }

        private static IList<Selector<ElementViewModel>> AddAllCoverageGettingCommandsToDictionary()
        {
            // Without internet an empty list is returned and no quickstart data is fetched;
            // QuickStart then shows nothing to select.
            if (!ConnectivityService.IsInternetAvailable)
            {
                return new List<Selector<ElementViewModel>>();
            }
            return VisualAccess.GetQuickStartDataCommands(VisualAccess.GetQuickstartData());
        }

        /// <summary>
        /// Geocodes the typed location and passes the result to FinishAdding; any exception is
        /// reported through the exception handler and counts as a failure.
        /// </summary>
        private bool DoPlaceByGeoLocation(AddContentAddress propertyPanel)
        {
            try
            {
                // Checking the trimmed text rejects whitespace-only entries, which the can-execute
                // check lets through.
                if (String.IsNullOrEmpty(propertyPanel.Location) || string.IsNullOrEmpty(propertyPanel.Location.Trim()))
                {
                    CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(string.Format("Could not geocode address at:\n {0}", propertyPanel.Location));
                    propertyPanel.LocationInvalid = true;
                    return false;
                }

                GeocodeResults result = DomainAccess.DepictionGeocoder.GeocodeAddress(propertyPanel.Location);

                if (result.IsValid)
                {
                    // The untrimmed location text is what ends up in the element's display name.
                    return FinishAdding(propertyPanel.Location, result.Position);
                }
                else
                {
                    addContent.ConfigPanelAddress.LocationInvalid = true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("Could not geocode this element.", ex);
                return false;
            }
        }

        /// <summary>
        /// The path variable here can be a file url or a file path (they should be the same, but just in case - file url's have spaces converted to %20 for example)
        /// The first part of the head of the load from file process.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        private static bool DoLoadFromFile(string path, string elementType)
        {
            try
            {
                if (File.Exists(path) == false)
                {
                    CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(String.Format("File does not exist: {0}", path));
                    return false;
                }

                var command = new AddElementsFromFileCommand(path, elementType);
                CommandResult result = command.ExecuteCommand();
                if (!result.Succeeded)
                {
                    // A cancel from the user is a silent failure; any other failure names the
                    // element type and the path in a notification.
                    if (result.ReturnableResult != null && result.ReturnableResult.Equals(MessageBoxResult.Cancel))
                    {
                        return false;
                    }
                    IElementInternal prototype = CommonData.ElementLibrarian.GetPrototype(elementType);
                    var errMsg = String.Format("Could not load elements \"{0}\" from file: \"{1}\".", prototype.TypeDisplayName, path);
                    CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(errMsg, result);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from the command or the prototype lookup become a handled error and a
                // false result, so the caller does not raise Stop.
                ExceptionHandler.HandleException(String.Format("Failed to load elements from file \"{0}\".", path), ex);
                return false;
            }
        }

        /// <summary>
        /// The main process for live report element collection at the dawn of instancing.
        /// </summary>
        /// <param name="propertyPanel"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        private static bool DoCollectFromLiveReport(AddContentLiveReports propertyPanel, string elementType)
        {
            // Account, server and SSL flag are read before the try so the error message can name
            // them.
            var emailAccount = propertyPanel.EmailAccount;
            var pop3ServerName = propertyPanel.Pop3ServerName;
            var usesSSL = propertyPanel.UsesSSL;
            try
            {
                // A non-empty suggested domain is appended to the typed name, so the name "user"
                // with domain "@host" becomes "user@host".
                if (!String.IsNullOrEmpty(propertyPanel.SuggestedDomain))
                    emailAccount += propertyPanel.SuggestedDomain;

                // The reader is added first; the shared report service is started only if it is
                // not already running, so adding another account does not restart it.
                if (CommonData.LiveEmailReportService.AddEmailReportReader(emailAccount, propertyPanel.Password, pop3ServerName, usesSSL,
                                                                         elementType))
                {
                    if (!CommonData.LiveEmailReportService.IsRunning)
                        CommonData.LiveEmailReportService.Start();
                    return true;
                }
                // A refused reader returns false with no message here, so Stop is not raised.
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(
                    string.Format("Could not read live report emails from \"{0}\" with username \"{1}\"",
                                  pop3ServerName, emailAccount), ex);
                return false;
            }
        }
    }
}
