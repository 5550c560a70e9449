/*
 * The interactions editor as its actions see it: the element types to pick from, the interactions
 * listed, the one being edited and its state before the edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Depiction.UI.Core.ViewModels;

namespace Depiction.UI.Core.ViewInterface
{
    public interface IInteractions
    {
        event EventHandler Showing;
        CommandBindingCollection CommandBindings { get; }
        IList<ElementViewModel> Elements { get; set; }
        ObservableCollection<InteractionViewModel> Interactions { get; set; }
        InteractionViewModel SelectedInteraction { get; set; }
        InteractionViewModel UnmodifiedModel { get; set; }
        void DecrementSelectedIndex();
    }
}
