/*
 * Turns story elements into ElementViewModel objects for the user interface through a lazily
 * created single instance. Every element-based view model takes its tags from the current story's
 * tag store and its name and type from the element. Its description comes from a "Description"
 * property when one exists. The list methods either wrap these view models in unselected Selector
 * entries or attach the element's visible properties. A separate overload builds a command-only
 * view model from a name, description and command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.ValueObject;
using Depiction.UI.Core.ViewModels;

namespace Depiction.VisualModel.Factory
{
    /// <summary>
    /// Factory class for creating elementView models which are exposed to the userInterface
    /// </summary>
    class ElementViewModelFactory
    {
        static ElementViewModelFactory instance;

        private ElementViewModelFactory()
        {
        }

        public static ElementViewModelFactory Instance
        {
            get
            {
                // The instance is created on first access and reused after that.
                if (instance == null) instance = new ElementViewModelFactory();
                return instance;
            }
        }

        /// <summary>
        /// Used by the Detection Palette
        /// </summary>
        public ElementViewModel GetViewModel(IElement element)
        {
            return CreateViewModel(element);
        }

        public IList<Selector<ElementViewModel>> GetViewModelList(IEnumerable<IElementInternal> inputList)
        {
            var returnViewModels = new ObservableCollection<Selector<ElementViewModel>>();

            foreach (var x in inputList)
            {
                var vm = CreateViewModel(x);
                // Every entry starts unselected, so callers must set IsSelected themselves.
                returnViewModels.Add(new Selector<ElementViewModel>() { IsSelected = false, Target = vm });
            }

            return returnViewModels;
        }

        private static ElementViewModel CreateViewModel(IElement element)
        {
            var newTags = new ObservableCollection<Tag>();

            // Tags are looked up through CommonData.Story, so a story must be loaded before any
            // view model is built.
            foreach (var elementTag in CommonData.Story.Tags.GetTagsByElement(element))
            {
                newTags.Add(new Tag { Name = elementTag });
            }

            var newElementViewModel = new ElementViewModel
                            {
                                Name = element.TypeDisplayName,
                                Element = element,
                                Tags = newTags,
                                ElementType = element.ElementType
                            };

            // The property is fetched twice, and its value is used only when it is a string. Any
            // other value type makes the as cast yield null, so Description ends up null.
            if (element.GetProperty("Description") != null)
                newElementViewModel.Description = element.GetProperty("Description").Value as string;

            // Only view models whose hover text is exactly "Auto-detect" get low sort priority.
            if (newElementViewModel.HoverText.Equals("Auto-detect"))
                newElementViewModel.SortPriority = SortPriority.Low;

            return newElementViewModel;
        }

        public IList<ElementViewModel> GetViewModelListWithProperties(IEnumerable<IElementInternal> inputList)
        {
            var returnViewModels = new ObservableCollection<ElementViewModel>();
            foreach (var x in inputList)
            {
                returnViewModels.Add(CreateViewModelWithProperties(x));
            }
            return returnViewModels;
        }

        private static ElementViewModel CreateViewModelWithProperties(IElementInternal element)
        {
            var viewmodel = CreateViewModel(element);

            var propertyList = new ObservableCollection<object>();

            foreach (var property in element.Properties)
            {
                // Hidden properties are skipped, so Properties can be shorter than
                // element.Properties, or empty.
                if(!property.Visible)   //Don't display invisible properties
                    continue;

                // The property value is passed for both value arguments of PropertyViewModel.
                var viewModel = new PropertyViewModel(property.DisplayName, property.Name,property.Value, 
                    property.Value, property.Editable, property.Visible, property.Deletable, property.IsHoverText);
                propertyList.Add(viewModel);
            }
            viewmodel.Properties = propertyList;
            return viewmodel;
        }

        public ElementViewModel GetViewModel(string name, string description, AbstractBaseCommand command)
        {
            return CreateViewModel(name, description, command);
        }

        /// <summary>
        /// These view models carry no element and no tags; only the name, description and command
        /// are set.
        /// </summary>
        private static ElementViewModel CreateViewModel(string name, string description, AbstractBaseCommand command)
        {
            var newElementViewModel = new ElementViewModel
                            {
                                Name = name,
                                Description = description,
                                Command = command
                            };

            return newElementViewModel;
        }
    }
}
