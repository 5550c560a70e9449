/*
 * Turns a DepictionGeometry into a WPF Geometry for drawing. The constructor converts the model
 * into point lists in pixel space with the given converter, then builds OutlineGeometry from those
 * lists, alongside an outline brush and a stroke width for the view.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ViewModel.ViewModelHelperClasses;

namespace Depiction.ViewModel
{
    public class DepictionGeometryViewModel : ViewModelBase
    {
        private Geometry outlineGeometry;
        public Geometry OutlineGeometry
        {
            get
            {
                return outlineGeometry;
            }
            private set
            {
                outlineGeometry = value;
            }
        }
        
        List<EnhancedPointListWithChildren> wpfUsablePolygon = new List<EnhancedPointListWithChildren>();

        Brush outlineColor = new SolidColorBrush(Colors.Olive);
        /// <summary>
        /// Freezing makes the brush immutable and usable across threads. A brush passed in is
        /// frozen in place, so the caller cannot change it afterwards, and this setter raises no
        /// change notification.
        /// </summary>
        public Brush OutlineColor {
            get
            {
                return outlineColor;
            }
            set
            {
                outlineColor = value;
                if (outlineColor.CanFreeze)
                {
                    outlineColor.Freeze();
                }
            }
        }

        double strokeSize = 1;
        public double StrokeSize
        {
            get { return strokeSize; }
            set
            {
                strokeSize = value;
                OnPropertyChanged("StrokeSize");
            }
        }

        /// <summary>
        /// Creates the view model for a DepictionGeometry
        /// </summary>
        public DepictionGeometryViewModel(DepictionGeometry geometryModel, IGeoConverter realWorldToPixelWorldConverter)
        {
            wpfUsablePolygon = DepictionGeometryToEnhancedPointListWithChildrenConverter.IGeometryToEnhancedPointListWithChildren(geometryModel, realWorldToPixelWorldConverter);
            
            OutlineColor = new SolidColorBrush(Colors.Olive);

            // Set only here, so OutlineGeometry does not follow any later change to the model.
            OutlineGeometry =
                DepictionGeometryToEnhancedPointListWithChildrenConverter.CreateGeometryFromEnhancedPointListWithChildren(
                    wpfUsablePolygon);
        }
    }
}
