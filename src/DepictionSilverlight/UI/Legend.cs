/*
 * The map legend: BuildLegend lists each kind of element in the loaded depiction once, by its
 * type name, beside the icon of the first such element.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DepictionSilverlight.Data;

namespace DepictionSilverlight.UI
{
    public class Legend : StackPanel
    {
        public void BuildLegend()
        {
            Children.Clear();
            var typesShown = new List<string>();
            foreach (var element in DepictionData.Instance.Elements)
            {
                if (string.IsNullOrEmpty(element.TypeDisplayName) || typesShown.Contains(element.TypeDisplayName)) continue;
                typesShown.Add(element.TypeDisplayName);
                var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
                row.Children.Add(new Image { Source = element.IconSource, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
                row.Children.Add(new TextBlock { Text = element.TypeDisplayName, Foreground = new SolidColorBrush(Colors.White), FontSize = 11 });
                Children.Add(row);
            }
        }
    }
}
