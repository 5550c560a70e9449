/*
 * The list of elements the content panels share: a check box per element bound to the view
 * model's property named by CheckedPath (ActOn, ActOnBackdrop, ActOnRevealer), grouped as the
 * user chooses, with the count of checked elements under it.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Depiction.UI.Core.ViewModels;

namespace Depiction.UIElements.CustomControls
{
    public partial class CommonDataGrid : UserControl
    {
        /// <summary>
        /// Changing the source regroups the new items in the current mode and recounts the checked
        /// ones.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CommonDataGrid), new PropertyMetadata(null, (d, e) => ((CommonDataGrid)d).SetItems((IEnumerable)e.NewValue)));

        /// <summary>
        /// The name of the bool property on each item that the check box binds to and that the
        /// count reads through reflection.
        /// </summary>
        private string checkedPath = "ActOn";
        /// <summary>
        /// Survives a change of ItemsSource, so a new list keeps the grouping the user chose.
        /// </summary>
        private ListByMode mode = ListByMode.All;

        public event System.Action<ElementViewModel> ItemDoubleClick;

        public CommonDataGrid()
        {
            InitializeComponent();
            AddCheckColumn();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string CheckedPath
        {
            get { return checkedPath; }
            // Assumes column 0 is the check column, since AddCheckColumn always inserts it there.
            // The count is not redone here; call UpdateSelectedCount or UpdateCheckBoxVisuals
            // afterwards.
            set { checkedPath = value; gridView.Columns.RemoveAt(0); AddCheckColumn(); }
        }

        public int SelectedCount { get; private set; }

        private void AddCheckColumn()
        {
            var check = new FrameworkElementFactory(typeof(CheckBox));
            // TwoWay with the PropertyChanged trigger writes the item's property as soon as the
            // box toggles. That happens before the Click handler, so the recount below already
            // sees the new value.
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(checkedPath) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            check.AddHandler(ToggleButton.ClickEvent, new RoutedEventHandler((s, e) => UpdateSelectedCount()));
            // Inserting at index 0 keeps the check column first, which the CheckedPath setter
            // relies on when it removes it.
            gridView.Columns.Insert(0, new GridViewColumn { Width = 30, CellTemplate = new DataTemplate { VisualTree = check } });
        }

        private void SetItems(IEnumerable items)
        {
            list.ItemsSource = items;
            // Regrouping must follow the assignment, because Group reads the default view of
            // list.ItemsSource.
            Group(mode);
            UpdateSelectedCount();
        }

        public void SortAll() { Group(ListByMode.All); }
        public void SortTags() { Group(ListByMode.Tags); }
        public void SortTypes() { Group(ListByMode.Types); }

        /// <summary>
        /// Works on the default view of the source collection, so any other control bound to the
        /// same collection sees the same grouping and sorting.
        /// </summary>
        private void Group(ListByMode newMode)
        {
            // The mode is stored before the null check, so a mode chosen while there are no items
            // is still applied when items arrive.
            mode = newMode;
            var view = CollectionViewSource.GetDefaultView(list.ItemsSource);
            if (view == null) return;
            view.GroupDescriptions.Clear();
            view.SortDescriptions.Clear();
            // A null property path passes the whole item to the converter, which groups by the
            // element's first tag.
            if (mode == ListByMode.Tags) view.GroupDescriptions.Add(new PropertyGroupDescription(null, new FirstTagConverter()));
            if (mode == ListByMode.Types) view.GroupDescriptions.Add(new PropertyGroupDescription("Name"));
            // Every mode sorts by Name ascending, so within each group the items are in name
            // order.
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        public void UpdateSelectedCount()
        {
            // Counts only items whose property holds a boxed true. False, a null bool? or an item
            // without the property counts as unchecked. For example, three items with values true,
            // null and true give "2 selected".
            SelectedCount = list.ItemsSource == null ? 0 : list.ItemsSource.Cast<object>().Count(IsChecked);
            selectedCountText.Text = string.Format("{0} selected", SelectedCount);
        }

        /// <summary>
        /// Rereads the check boxes, when the property they show now reads another layer's choice.
        /// </summary>
        public void UpdateCheckBoxVisuals()
        {
            // Refresh rebuilds the rows, so the check boxes bind again and show the property's
            // current values.
            list.Items.Refresh();
            UpdateSelectedCount();
        }

        private bool IsChecked(object item)
        {
            var property = item.GetType().GetProperty(checkedPath);
            // Reflection on the runtime type, so items of different classes work as long as each
            // has a property with this name.
            return property != null && Equals(property.GetValue(item, null), true);
        }

        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Uses the selected item rather than the item under the mouse; if that is not an
            // ElementViewModel, nothing is raised.
            var item = list.SelectedItem as ElementViewModel;
            if (item != null && ItemDoubleClick != null) ItemDoubleClick(item);
        }

        private class FirstTagConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
            {
                var element = value as ElementViewModel;
                // Items that are not elements, or that have no tags or an empty tag list, fall
                // into the "Untagged" group; an element with tags goes under its first tag only.
                var tag = element == null || element.Tags == null ? null : element.Tags.FirstOrDefault();
                return tag == null ? "Untagged" : tag.Name;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
            {
                // Grouping only reads values, so there is nothing to convert back.
                throw new System.NotSupportedException();
            }
        }
    }
}
