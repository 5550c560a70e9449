/*
 * A behaviour or condition of an interaction, by its name, with its parameters.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class BehaviorOrConditionModel : NotifyPropertyChangedBase
    {
        private string name;

        public BehaviorOrConditionModel()
        {
            Queries = new ObservableCollection<ParameterQueryModel>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        /// <summary>
        /// The private setter fixes the collection instance at construction, so bindings to it stay
        /// valid and callers change it only by adding or removing items.
        /// </summary>
        public ObservableCollection<ParameterQueryModel> Queries { get; private set; }

        /// <summary>
        /// Each query is copied through its own Clone, not shared. Adding or removing queries on
        /// the copy therefore leaves this model's list unchanged.
        /// </summary>
        public BehaviorOrConditionModel Clone()
        {
            var copy = new BehaviorOrConditionModel { Name = Name };
            foreach (var query in Queries.Select(q => q.Clone())) copy.Queries.Add(query);
            return copy;
        }
    }
}
