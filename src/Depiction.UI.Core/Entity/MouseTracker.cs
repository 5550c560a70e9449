/*
 * Follows the mouse over the map: the position under it, as the navigation panel shows it, and
 * what each registered location source (elevation, ...) says about that position.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.Entity
{
    public class MouseTracker : NotifyPropertyChangedBase
    {
        private static readonly ObservableCollection<IMouseTrackerInput> allInputs = new ObservableCollection<IMouseTrackerInput>();
        private readonly IInputElement worldCanvas;

        public MouseTracker(IInputElement worldCanvas)
        {
            this.worldCanvas = worldCanvas;
        }

        /// <summary>
        /// The sources asked about the position under the mouse.
        /// </summary>
        public static ObservableCollection<IMouseTrackerInput> AllMouseTrackerInputs
        {
            get { return allInputs; }
        }

        public static void ClearLocationInfoSources()
        {
            allInputs.Clear();
        }

        public LatitudeLongitude Position { get; private set; }

        /// <summary>
        /// The position and each source's value there, as one line.
        /// </summary>
        public string LocationText
        {
            get
            {
                if (Position == null) return string.Empty;
                return allInputs.Aggregate(Position.ToString(), (text, input) => text + ", " + input.GetValueForDisplay(Position));
            }
        }

        public void UpdatePosition()
        {
            var converter = DepictionAccess.PixelConverter;
            if (converter == null) return;
            Position = converter.GeoCanvasToWorld(Mouse.GetPosition(worldCanvas));
            NotifyPropertyChanged("Position");
            NotifyPropertyChanged("LocationText");
        }
    }
}
