/*
 * Wraps a world-outline backdrop model for display. Assigning Model rebuilds AllGeometries as a
 * new collection holding one DepictionGeometryViewModel per world polygon, each given the model's
 * EarthToPixelConverter. The parameterless constructor sets nothing, so AllGeometries and
 * OffsetTransform stay null until they are assigned.
 */
using System.Windows.Media;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;

namespace Depiction.ViewModel
{
    public class WorldOutlineBackdropViewModel : ViewModelBase
    {
        #region Properites and Fields

        private Depiction.DomainModel.WorldOutlineBackdropModel model;
        public Depiction.DomainModel.WorldOutlineBackdropModel Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                // Each assignment replaces the collection rather than clearing it. A null model
                // throws when CreateViewModel reads its converter.
                CreateViewModel(model);
            }
        }

        public ThreadSafeObservableCollection<DepictionGeometryViewModel> AllGeometries { get; set; }
        public TranslateTransform OffsetTransform { get; set; }

        #endregion


        public WorldOutlineBackdropViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorldOutlineBackdropViewModel"/> class.
        /// </summary>
        /// <param name="model">The world outline backdrop model.</param>
        public WorldOutlineBackdropViewModel(DomainModel.WorldOutlineBackdropModel model)
        {
            Model = model;
            OffsetTransform = new TranslateTransform(0, 0);
        }

        private void CreateViewModel(DomainModel.WorldOutlineBackdropModel model)
        {
            AllGeometries = new ThreadSafeObservableCollection<DepictionGeometryViewModel>();

            var converter = model.EarthToPixelConverter;

            // The typed foreach casts each element to Polygon, so any other geometry in the list
            // throws InvalidCastException.
            foreach (Polygon poly in model.IPolygonsForWorld)
            {
                var geometry = new DepictionGeometry(poly);
                AllGeometries.Add(new DepictionGeometryViewModel(geometry, converter));
            }
        }

    }
}
