/*
 * Wires an ElementInfo dialog to the element model: AttachEvents subscribes the handlers, fills
 * the list of property types, and binds the OK, Apply and Send-to-email commands. When the dialog
 * is shown, InitializeElementInfo builds an ElementViewModel from the selected elements. OK and
 * Apply validate the edited values first, then ApplyChanges writes properties, tags, thematic
 * colouring and icon settings back to every selected element. IsDirty is shared state across the
 * handlers: AddProperty sets it, a successful apply clears it, and it gates both Apply and
 * Send-to-email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.ExtensionMethods;
using Depiction.Core.Interface;
using Depiction.Core.ValueObject;
using Depiction.UI.Core.ValueObject;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.GroupFilterCommands;
using Depiction.VisualModel.Command.Thematic;
using Depiction.VisualModel.Factory;
using ValidationResult = Depiction.API.ValueObject.ValidationResult;

namespace Depiction.VisualModel.UserControlActions
{
    public static class ElementInfoActions
    {
        public static void AttachEvents(ElementInfo elementInfo)
        {
            elementInfo.AddProperty += elementInfo_AddProperty;
            elementInfo.DeleteElement += elementInfo_DeleteElement;
            // AvailableTypes is filled once, when the events are attached, so its units follow the
            // measurement system configured at that moment.
            elementInfo.AvailableTypes = GetDepictionTypes();
            elementInfo.Showing += elementInfo_Showing;
            elementInfo.Closed += elementInfo_Closed;
            // Bindings go on the control's own CommandBindings, so each handler receives the
            // ElementInfo as sender and can cast it directly.
            BindCommands(elementInfo);
        }

        private static void BindCommands(ElementInfo control)
        {
            CommandBindingCollection cbc = control.CommandBindings;
            CommandBinding cb = new CommandBinding(ElementInfo.OkElementInfoCommand);
            cb.Executed += OkElementInfo_Executed;
            cbc.Add(cb);
            cb = new CommandBinding(ElementInfo.ApplyElementInfoCommand);
            cb.CanExecute += ApplyElementInfo_CanExecute;
            cb.Executed += ApplyElementInfo_Executed;
            cbc.Add(cb);
            cb = new CommandBinding(ElementInfo.SendToEmailCommand);
            cb.CanExecute += sendToEmail_CanExecute;
            cb.Executed += sendToEmail_Executed;
            cbc.Add(cb);
        }

        /// <summary>
        /// The button is disabled in trial mode or while edits are unapplied; the tooltip helper
        /// gets the same two conditions, so the hint can tell the user to apply changes first.
        /// </summary>
        private static void sendToEmail_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            const string toolTipText = "Send to an email account";
            ElementInfo control = (ElementInfo)sender;
            Button button = control.btnSendToEmail;
            button.ToolTip = ToolTipHelper.ToolTipDependentOnWhatever(
                                    toolTipText,
                                    (DomainModel.DomainAccess.IsTrialMode == false),
                                    new List<KeyValuePair<bool, string>>
                                        {
                                            new KeyValuePair<bool, string>(control.IsDirty, "Apply changes before using send to email.")                     
                                        });
            e.CanExecute = !(DomainModel.DomainAccess.IsTrialMode || control.IsDirty);
        }

        static void sendToEmail_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ElementInfo control = (ElementInfo)sender;
            List<IElement> elements = control.Elements;
            ShowSendToEmailDialogCommand command = new ShowSendToEmailDialogCommand(elements);
            command.ExecuteCommand();
        }

        /// <summary>
        /// DialogResult is set before validation, so a failed validation leaves the dialog open
        /// with OK already recorded; it closes only when the apply succeeds.
        /// </summary>
        private static void OkElementInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            elementInfo.DialogResult = MessageBoxResult.OK;
            if (ApplyChangesIfValid(elementInfo))
                elementInfo.IsShown = false;
        }

        /// <summary>
        /// After a successful apply the dialog is rebuilt from the elements, so the view models
        /// pick up the values that were just written.
        /// </summary>
        private static void ApplyElementInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            if (ApplyChangesIfValid(elementInfo))
                InitializeElementInfo(elementInfo);
        }

        /// <summary>
        /// Validation always runs first; ApplyChanges runs only when every value passes. IsDirty is
        /// cleared only on success, so Apply stays enabled after a rejected edit. On failure the
        /// validator's message is shown in a dialog titled with the product name.
        /// </summary>
        private static bool ApplyChangesIfValid(ElementInfo dialog)
        {
            ValidationResult result = ValidateProperties(dialog);
            if (result.IsValid)
            {
                ApplyChanges(dialog);
                dialog.IsDirty = false;
            }
            else
            {
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(result.Message,
                                                                                                    string.Format(
                                                                                                        "{0} - Element Info",
                                                                                                        Depiction.UI.Core.UIAccess.Product.ProductName));
            }
            return (result.IsValid);
        }

        /// <summary>
        /// Validation returns at the first invalid value rather than collecting every error. Rows
        /// marked for deletion are skipped. A name that has no existing property on the element is
        /// not validated, so newly added properties pass unchecked.
        /// </summary>
        private static ValidationResult ValidateProperties(ElementInfo ctrl)
        {
            foreach (var o in (ctrl.DisplayedElement.Properties))
            {
                // A collection row holds the properties of one element (the parent or a child), so
                // each value is checked only against that element.
                if (o is PropertyViewModelCollection)
                {
                    foreach (PropertyViewModel pvm in ((PropertyViewModelCollection)o).Items)
                    {
                        IElementInternal elementInternal = (IElementInternal)((PropertyViewModelCollection)o).Element;
                        if (pvm.Delete)
                        {
                            continue;
                        }
                        Property p = elementInternal.GetProperty(pvm.Name) as Property;
                        if (p != null)
                        {
                            var result = PropertyValidator.Validate(p, pvm.Value);
                            if (!result.IsValid) 
                                return result;                            
                        }                        
                    }
                }
                else
                {
                    // A plain row stands for a property common to all selected elements, so the
                    // value is checked against each element's own property; one failing element
                    // rejects the whole apply.
                    PropertyViewModel pvm = (PropertyViewModel)o;
                    if (pvm.Delete)
                    {
                        continue;
                    }
                    
                    foreach (IElement element in ctrl.Elements)
                    {
                        Property p = element.GetProperty(pvm.Name) as Property;
                        if (p != null)
                        {
                            var result = PropertyValidator.Validate(p, pvm.Value);
                            if (!result.IsValid) 
                                return result;
                        }
                    }
                }               
            }
            return new ValidationResult { IsValid = true };
        }

        private static void ApplyElementInfo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            e.CanExecute = elementInfo.IsDirty;
        }

        /// <summary>
        /// The cast assumes the dialog sits directly inside a Panel; any other parent makes the
        /// cast throw. The dialog is also dropped from VisualAccess.DepictionElementInfo, so it is
        /// not kept in that list after closing.
        /// </summary>
        private static void elementInfo_Closed(object sender, EventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            ((Panel)elementInfo.Parent).Children.Remove(elementInfo);
            VisualAccess.DepictionElementInfo.Remove(elementInfo);
        }

        private static void elementInfo_DeleteElement(object sender, EventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            DeleteElementsCommand command = new DeleteElementsCommand(elementInfo.Elements);
            // The dialog hides only if the delete command reports success; otherwise it stays open
            // on the elements.
            if (command.ExecuteCommand().Succeeded)
            {
                elementInfo.IsShown = false;
            }
        }

        private static void elementInfo_AddProperty(object sender, EventArgs e)
        {
            ElementInfo elementInfo = (ElementInfo)sender;
            // The name is trimmed, so a name made only of spaces fails the emptiness check below.
            string name = elementInfo.NewPropertyName.Trim();
            if (string.IsNullOrEmpty(name))
            {
                API.DepictionAccess.NotificationService.SendNotificationDialog("Enter a name for the property to be added.");
                return;
            }

            // NewPropertyValue is the prototype value from the chosen AvailableTypes entry; for
            // example, picking "Number" gives 0.0 and the new property starts as a double.
            if (elementInfo.NewPropertyValue == null)
            {
                API.DepictionAccess.NotificationService.SendNotificationDialog("Select a type for the property to be added.");
                return;
            }

            // The duplicate check ignores case but looks only at top-level PropertyViewModel rows;
            // names inside PropertyViewModelCollection groups are not compared.
            foreach (object o in (elementInfo.DisplayedElement.Properties))
            {
                if (o is PropertyViewModel)
                {
                    if (string.Equals(name, ((PropertyViewModel)o).Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        API.DepictionAccess.NotificationService.SendNotificationDialog("A property with that name already exists.");
                        return;
                    }
                }
            }

            PropertyViewModel pvm = new PropertyViewModel(name, name, elementInfo.NewPropertyValue, elementInfo.NewPropertyValue, true, true, true, false);
            elementInfo.AddPropertyToParent(pvm);

            // The input fields are reset and IsDirty is set, which enables Apply; the property
            // reaches the elements only when ApplyChanges runs.
            elementInfo.NewPropertyName = "";
            elementInfo.NewPropertyValue = null;
            elementInfo.CloseAddPropertyControl();
            elementInfo.IsDirty = true;
        }

        /// <summary>
        /// Builds the list shown for new property types: each entry pairs a display label with a
        /// zero or default prototype value. For measurements, the units are labelled through
        /// GetUnits rather than fixed text. The list has fifteen entries in a fixed order: two
        /// areas, three distances, two speeds, two volumes, two weights, then Number, Yes/No, Text
        /// and Color.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> GetDepictionTypes()
        {
            List<KeyValuePair<string, object>> types = new List<KeyValuePair<string, object>>();

            MeasurementSystemAndScale primaryMeasurementSystem;
            MeasurementSystemAndScale feet;
            MeasurementSystemAndScale secondaryMeasurementSystem;
            // The configured system decides which large scale is listed first. The third distance
            // uses the small scale of the other system, so both systems are offered.
            if (API.DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale.Equals(MeasurementSystemAndScale.Metric))
            {
                primaryMeasurementSystem = MeasurementSystemAndScale.MetricLarge;
                secondaryMeasurementSystem = MeasurementSystemAndScale.ImperialLarge;
                feet = MeasurementSystemAndScale.Imperial;
            }
            else
            {
                primaryMeasurementSystem = MeasurementSystemAndScale.ImperialLarge;
                secondaryMeasurementSystem = MeasurementSystemAndScale.MetricLarge;
                feet = MeasurementSystemAndScale.Metric;
            }

            // One variable is reused for every measurement prototype; each Add stores the instance
            // created just before it.
            IMeasurement milesOrKilometers = new Area(primaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Area (" + milesOrKilometers.GetUnits(primaryMeasurementSystem) + ")", milesOrKilometers));

            milesOrKilometers = new Area(secondaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Area (" + milesOrKilometers.GetUnits(secondaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Distance(primaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Distance (" + milesOrKilometers.GetUnits(primaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Distance(secondaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Distance (" + milesOrKilometers.GetUnits(secondaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Distance(feet, 0.0);
            types.Add(new KeyValuePair<string, object>("Distance (" + milesOrKilometers.GetUnits(feet) + ")", milesOrKilometers));

            milesOrKilometers = new Speed(primaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Speed (" + milesOrKilometers.GetUnits(primaryMeasurementSystem) + ")", milesOrKilometers));

            milesOrKilometers = new Speed(secondaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Speed (" + milesOrKilometers.GetUnits(secondaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Volume(primaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Volume (" + milesOrKilometers.GetUnits(primaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Volume(secondaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Volume (" + milesOrKilometers.GetUnits(secondaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Weight(primaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Weight (" + milesOrKilometers.GetUnits(primaryMeasurementSystem) + ")",
                                                       milesOrKilometers));

            milesOrKilometers = new Weight(secondaryMeasurementSystem, 0.0);
            types.Add(new KeyValuePair<string, object>("Weight (" + milesOrKilometers.GetUnits(secondaryMeasurementSystem) + ")",
                                                       milesOrKilometers));
            types.Add(new KeyValuePair<string, object>("Number", 0.0));

            types.Add(new KeyValuePair<string, object>("Yes/No", false));

            types.Add(new KeyValuePair<string, object>("Text", ""));

            types.Add(new KeyValuePair<string, object>("Color", Colors.White));

            return types;
        }

        /// <summary>
        /// Changes are written in this order: properties, a hover-text refresh, tags, thematic
        /// colouring, then icon. Rows come from DisplayedElement, which InitializeElementInfo set
        /// up either as per-element collections (single element with children) or as shared rows
        /// (several elements, or one element without children).
        /// </summary>
        private static void ApplyChanges(ElementInfo ctrl)
        {
            ElementViewModel model = ctrl.DisplayedElement;

            //Apply the properties
            foreach (var o in (ctrl.DisplayedElement.Properties))
            {
                if (o is PropertyViewModelCollection)
                {
                    PropertyViewModelCollection pCollection = ((PropertyViewModelCollection)o);
                    IElementInternal elementInternal = (IElementInternal)pCollection.Element;
                    foreach (PropertyViewModel pvm in pCollection.Items)
                    {
                        // A deleted row in a collection removes the property from that
                        // collection's own element only.
                        if (pvm.Delete)
                        {
                            pCollection.Element.RemoveProperty(
                                pCollection.Element.GetProperty(pvm.Name));
                        }
                        else
                        {
                            IProperty p = elementInternal.GetProperty(pvm.Name);
                            // A missing property is added with the edited value. An existing one
                            // is set only when Value differs from NewValue, so unchanged rows are
                            // not rewritten.
                            if (p == null)
                            {
                                elementInternal.AddProperty(new Property(pvm.Name, pvm.DisplayName, pvm.Value));
                            }
                            else
                            {
                                if (!pvm.Value.Equals(pvm.NewValue))
                                {
                                    p.Set(pvm.Value);
                                }
                            }
                            // p is still null for a property added just above, so the hover-text
                            // flag is copied only to properties that already existed. It is copied
                            // only if the hover-text chooser asks for a change.
                            if (p != null)
                            {
                                if (ctrl.chooseHoverText.RequestChange)
                                    ((Property)p).IsHoverText = pvm.IsHoverText;
                            }
                        }
                    }
                }
                else
                {
                    PropertyViewModel pvm = (PropertyViewModel)o;
                    if (pvm.Delete)
                    {
                        // Deleting a shared row goes through DeleteElementPropertyCommand across
                        // all selected elements, rather than removing the property from each
                        // element here.
                        new DeleteElementPropertyCommand(pvm.Name, ctrl.Elements.Cast<IElementInternal>().ToArray()).ExecuteCommand();
                    }
                    else
                    {
                        // Each element is handled on its own: an element lacking the property gets
                        // a new one, while one that has it is set only if the value changed. Here
                        // p is always non-null before the hover-text flag is set.
                        foreach (IElement element in ctrl.Elements)
                        {
                            IProperty p = element.GetProperty(pvm.Name);
                            if (p == null)
                            {
                                p = new Property(pvm.Name, pvm.DisplayName, pvm.Value);
                                element.AddProperty(p);
                            }
                            else
                            {
                                if (!pvm.Value.Equals(pvm.NewValue))
                                    p.Set(pvm.Value);
                            }
                            if (ctrl.chooseHoverText.RequestChange) ((Property)p).IsHoverText = pvm.IsHoverText;
                        }
                    }
                }
            }

            // Raising HoverText on each element lets bindings re-read hover text after its flags
            // or values changed.
            foreach (var element in ctrl.Elements)
            {
                IElementInternal eip = (IElementInternal)element;
                eip.NotifyPropertyChanged("HoverText");
            }
            Apply_Tags(ctrl, model);

            // GetColorMap returns null when existing colours are kept or the mapped values are not
            // numeric; in both cases no thematic command runs.
            IColorMap map = GetColorMap(ctrl);
            string propertyname = ctrl.MappingPropertyName;
            if (map != null)
            {
                SetElementVisualPropertiesThematicallyCommand cmd = new SetElementVisualPropertiesThematicallyCommand(ctrl.Elements,
                                                                                                                      propertyname, map);
                cmd.ExecuteCommand();
            }

            IconPath setPath = null;
            // The directory of a valid icon file is saved as the start folder for the next icon
            // choice. An empty or invalid path only raises a notification; setPath keeps that
            // value and is still passed to the icon command below.
            if (ctrl.setIcon.ChangeIcon)
            {
                setPath = ctrl.setIcon.SymbolPath;
                if (!string.IsNullOrEmpty(setPath.Path) && setPath.IsValid)
                {
                    var iconFile = new System.IO.FileInfo(ctrl.setIcon.SymbolPath.Path);
                    if (iconFile.Directory != null)
                    {
                        Properties.Settings.Default.LastIconDirectory = iconFile.Directory.FullName;
                        Properties.Settings.Default.Save();
                    }
                }
                else
                {
                    if (setPath.Path == null) setPath.Path = string.Empty;
                    API.DepictionAccess.NotificationService.SendNotification(
                        string.Format("Icon path of \"{0}\" was invalid, element icon was not changed.", setPath.Path));
                }
            }

            // Only elements without an ElementImage get the icon command. setPath is null when the
            // icon was not changed, and the icon size from the control is still applied.
            var elements = ctrl.Elements.Where(t => ((IElementInternal)t).ElementImage == null);
            SetIconForElementsCommand setIconCommand = new SetIconForElementsCommand(elements, setPath, ctrl.setIcon.Size);
            setIconCommand.ExecuteCommand();
        }

        /// <summary>
        /// Every tag row is applied to every selected element. Rows with an empty name are skipped.
        /// </summary>
        private static void Apply_Tags(ElementInfo ctrl, ElementViewModel elementViewModel)
        {
            foreach (Tag tag in elementViewModel.Tags)
            {
                foreach (var element in ctrl.Elements)
                {
                    if (string.IsNullOrEmpty(tag.Name))
                        continue;

                    // If the same name also appears in a row not marked for deletion, the tag is
                    // kept; for example, rows "fire" (deleted) and "fire" (kept) leave the
                    // elements tagged.
                    if (tag.Delete)
                    {
                        // Don't delete the tag if it exists in another checked off title
                        if (!elementViewModel.Tags.Any(t => (((t.Name == tag.Name) && (t.Delete == false)))))
                            CommonData.Story.Tags.UntagElement(element, tag.Name);
                    }
                    else
                        CommonData.Story.Tags.TagElement(element, tag.Name);
                }
            }
        }

        /// <summary>
        /// Builds the colour map from the thematic-mapping radio buttons. Keeping existing colours
        /// gives null. "Do not color" gives transparent over the whole number line. Otherwise it
        /// gives a gradient, or a single colour used at both ends, over the range of the mapped
        /// property.
        /// </summary>
        private static IColorMap GetColorMap(ElementInfo ctrl)
        {
            if (ctrl.thematicMapping.useExistingColorRadioButton.IsChecked == true)
                return null;

            if (ctrl.thematicMapping.doNotColorRadioButton.IsChecked == true)
            {
                List<object> valuesmap = new List<object> { Double.NegativeInfinity, Double.PositiveInfinity };
                return new ColorInterpolator(valuesmap, new List<Color> { Colors.Transparent, Colors.Transparent });
            }

            Color startcolor;
            Color endcolor;
            if (ctrl.thematicMapping.UseGradient)
            {
                startcolor = ctrl.thematicMapping.StartColor;
                endcolor = ctrl.thematicMapping.EndColor;
            }
            else startcolor = endcolor = ctrl.thematicMapping.OneColor;

            // NaN marks "no value seen yet". Double.Equals treats NaN as equal to NaN, so the
            // first number sets both ends. For example, values 3, 7 and 5 give the range 3 to 7.
            // If no element has the property, both ends stay NaN.
            double range_start = Double.NaN;
            double range_end = Double.NaN;
            if (ctrl.MappingPropertyName != null)
            {
                bool success = true;
                foreach (IElement g in ctrl.Elements)
                {
                    IProperty p = g.GetProperty(ctrl.MappingPropertyName);
                    if (p != null)
                    {
                        object val = p.Value;
                        double num;
                        success = ColorInterpolator.TryConvertToDouble(val, out num);
                        // One value that cannot be converted to a number ends the scan, and no map
                        // is returned.
                        if (!success)
                        {
                            break;
                        }
                        if (Double.NaN.Equals(range_start) || num < range_start)
                            range_start = num;
                        if (Double.NaN.Equals(range_end) || num > range_end)
                            range_end = num;
                    }
                }
                if (!success) return null;
            }
            else
            {
                range_start = Double.NegativeInfinity;
                range_end = Double.PositiveInfinity;
            }

            var valuesmap2 = new List<object> { range_start, range_end };
            return new ColorInterpolator(valuesmap2, new List<Color> { startcolor, endcolor });
        }

        private static void elementInfo_Showing(object sender, EventArgs e)
        {
            ElementInfo ctrl = (ElementInfo)sender;
            InitializeElementInfo(ctrl);
        }

        /// <summary>
        /// Requires at least one element, since index 0 is read unguarded; the first element also
        /// supplies the view model, icon path and icon size. With several elements, only their
        /// common properties are shown as flat rows. With one element that has no children, its
        /// properties are flat rows. With one element that has children, the element and each child
        /// get their own collection.
        /// </summary>
        private static void InitializeElementInfo(ElementInfo ctrl)
        {
            IList<IElement> displayedelements = ctrl.Elements;
            var properties = new System.Collections.ObjectModel.ObservableCollection<object>();
            IElement firstelement = displayedelements[0];
            ElementViewModel model = ElementViewModelFactory.Instance.GetViewModel(firstelement);
            bool isRoot = true;
            string elementInfoTitleName = firstelement.DisplayName();

            if (displayedelements.Count > 1)
            {
                if (displayedelements.Count > 1)
                    elementInfoTitleName = "Multiple Elements";

                // Each row holds a clone of the property's current value together with the
                // property's own value. Index and source are copied so the rows keep the
                // property's ordering information.
                foreach (IProperty elementproperty in displayedelements.CommonProperties())
                {
                    IProperty property = elementproperty.Clone();

                    var vm = new PropertyViewModel(property.DisplayName, property.Name, property.Value, elementproperty.Value,
                                                   property.Editable, property.Visible, property.Deletable, property.IsHoverText);
                    vm.PropertyIndex = elementproperty.PropertyIndex;
                    vm.PropertySource = elementproperty.PropertySource;
                    properties.Add(vm);
                }
            }

            if (displayedelements.Count == 1)
            {
                // One counter runs across the parent and all child collections, and each
                // collection's PropertyIndex ends at the last index given to it. For example, a
                // parent with 3 properties and one child with 2 visible ones gives the parent
                // collection 2 and the child collection 4.
                int propertyIndex = 0;
                PropertyViewModelCollection pvmc = new PropertyViewModelCollection(elementInfoTitleName, firstelement);
                foreach (IProperty elementproperty in displayedelements.CommonProperties())
                {
                    IProperty property = elementproperty.Clone();

                    var vm = new PropertyViewModel(property.DisplayName, property.Name, property.Value, elementproperty.Value,
                                                   property.Editable, property.Visible, property.Deletable, property.IsHoverText);
                    vm.PropertyIndex = elementproperty.PropertyIndex;
                    vm.PropertySource = elementproperty.PropertySource;
                    if (firstelement.Children.Count() == 0)
                    {
                        properties.Add(vm);
                    }
                    else
                    {
                        pvmc.PropertyIndex = propertyIndex;
                        propertyIndex++;
                        pvmc.Add(vm);
                    }
                }
                if (firstelement.Children.Count() > 0)
                {
                    properties.Add(pvmc);
                    isRoot = false;
                }
                foreach (var childElement in firstelement.Children)
                {
                    pvmc = new PropertyViewModelCollection(childElement.DisplayName(), childElement);

                    // Child rows list the child's own visible properties directly rather than
                    // going through CommonProperties.
                    foreach (IProperty elementproperty in childElement.Properties)
                    {
                        if (!elementproperty.Visible)
                        {
                            continue;
                        }
                        IProperty property = elementproperty.Clone();

                        var vm = new PropertyViewModel(property.DisplayName, property.Name, property.Value, elementproperty.Value,
                                                       property.Editable, property.Visible, property.Deletable, property.IsHoverText);
                        vm.PropertyIndex = elementproperty.PropertyIndex;
                        vm.PropertySource = elementproperty.PropertySource;
                        pvmc.PropertyIndex = propertyIndex;
                        propertyIndex++;
                        pvmc.Add(vm);
                    }
                    properties.Add(pvmc);
                }
            }

            if (isRoot)
            {
                model.Properties = properties;
            }
            else
            {
                model.Properties = properties;
            }

            // Tags are replaced only for a multi-element selection, and then only with the tags
            // every selected element shares; a single element keeps the tags from the factory's
            // view model.
            if (displayedelements.Count > 1)
            {
                IList<string> tags = displayedelements.CommonTags();
                var tagmodels = new System.Collections.ObjectModel.ObservableCollection<Tag>();
                foreach (string s in tags)
                {
                    tagmodels.Add(new Tag { Name = s });
                }
                model.Tags = tagmodels;
            }

            // IsImage stays true only if every selected element has an ElementImage; one element
            // without it turns it off.
            model.IsImage = true;
            foreach (IElementInternal firstElementInternal in displayedelements)
            {
                if (firstElementInternal.ElementImage == null)
                {
                    model.IsImage = false;
                    break;
                }
            }

            ImageSource image;
            string hovertext;
            // A group has no single icon or hover text, so a fixed caption is shown instead.
            if (displayedelements.Count > 1)
            {
                image = null;
                hovertext = "Group Information";
            }
            else
            {
                image = model.IconSource;
                hovertext = model.HoverText;
            }

            string iconpath = firstelement.Query<string>(".IconPath");
            IconPath ip = IconPath.Parse(iconpath);

            ctrl.SetBindings(model, image, hovertext);
            ctrl.ElementCount = displayedelements.Count;

            // The first time the dialog opens with no saved icon directory, the application's
            // images directory is stored and saved as the default.
            if (string.IsNullOrEmpty(Properties.Settings.Default.LastIconDirectory))
            {
                Properties.Settings.Default.LastIconDirectory = API.DepictionAccess.ApplicationPathService.ImagesDirectoryPath;
                Properties.Settings.Default.Save();
            }

            // An .IconSize stored as a non-double type is converted in place. Its text is parsed
            // as a double, falling back to 24.0 if parsing throws, and written back so later reads
            // see a double.
            Property sizeP = firstelement.GetProperty(".IconSize") as Property;
            if (sizeP != null)
            {
                Type curr = sizeP.PropertyType;
                double d = 1.0;
                if (!curr.Equals(d.GetType()))
                {
                    double sizetemp = 24.0;
                    try
                    {
                        sizetemp = double.Parse(sizeP.Value.ToString());
                    }
                    catch
                    {
                    }
                    sizeP.ChangePropertyValue(sizetemp);
                }
            }

            Property lastP = firstelement.GetProperty(".IconSize") as Property;

            // The icon picker is bound with the parsed icon path, the icon size (24.0 if it is
            // missing) and the start directory.
            ctrl.setIcon.SetBindings(ip, firstelement.Query(".IconSize", 24.0), Properties.Settings.Default.LastIconDirectory);
            // The thematic choice is reset to "use existing color" each time, so GetColorMap
            // returns null unless the user picks another option before applying.
            ctrl.thematicMapping.useExistingColorRadioButton.IsChecked = true;
        }
    }
}
