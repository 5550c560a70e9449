/*
 * An interaction rule as the interactions editor shows it: the element type that causes it, the
 * types it affects, its behaviours and conditions, and where it is kept (this depiction, the
 * user's library). Two models are the same interaction when their names match.
 */
using System.Collections.ObjectModel;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    /// <summary>
    /// Two instances are equal when their Name values are equal, and GetHashCode hashes the same
    /// Name, so sets and lookups treat same-named interactions as one. Name, Description, Author,
    /// the two Belongs flags, Cause and IsDirty raise PropertyChanged when set. IsReadOnly and
    /// IsNew are plain auto-properties and raise nothing.
    /// </summary>
    public class InteractionViewModel : NotifyPropertyChangedBase
    {
        private string name;
        private string description;
        private string author;
        private bool belongsInDepiction;
        private bool belongsInLibrary;
        private ElementViewModel cause;
        private bool isDirty;

        /// <summary>
        /// The three collections are created once here and their setters are private, so bindings
        /// can hold on to them for the object's whole life.
        /// </summary>
        public InteractionViewModel()
        {
            AffectedElements = new ObservableCollection<Selector<ElementViewModel>>();
            Behaviors = new ObservableCollection<BehaviorOrConditionModel>();
            Conditions = new ObservableCollection<BehaviorOrConditionModel>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; NotifyPropertyChanged("Description"); }
        }

        public string Author
        {
            get { return author; }
            set { author = value; NotifyPropertyChanged("Author"); }
        }

        public bool BelongsInDepiction
        {
            get { return belongsInDepiction; }
            set { belongsInDepiction = value; NotifyPropertyChanged("BelongsInDepiction"); }
        }

        public bool BelongsInLibrary
        {
            get { return belongsInLibrary; }
            set { belongsInLibrary = value; NotifyPropertyChanged("BelongsInLibrary"); }
        }

        public bool IsReadOnly { get; set; }

        public ElementViewModel Cause
        {
            get { return cause; }
            set { cause = value; NotifyPropertyChanged("Cause"); }
        }

        /// <summary>
        /// Each entry wraps an element type with an IsSelected flag that can be true, false or
        /// null, and is kept even when unselected.
        /// </summary>
        public ObservableCollection<Selector<ElementViewModel>> AffectedElements { get; private set; }
        public ObservableCollection<BehaviorOrConditionModel> Behaviors { get; private set; }
        public ObservableCollection<BehaviorOrConditionModel> Conditions { get; private set; }

        /// <summary>
        /// Set by the editor when the user changes the interaction, cleared when it is applied.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; NotifyPropertyChanged("IsDirty"); }
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Returns a copy that a caller can edit without touching this instance's lists. The scalar
        /// fields are copied as they stand, and the copy refers to the same Cause object.
        /// </summary>
        public InteractionViewModel Clone()
        {
            var copy = new InteractionViewModel
                           {
                               Name = Name,
                               Description = Description,
                               Author = Author,
                               BelongsInDepiction = BelongsInDepiction,
                               BelongsInLibrary = BelongsInLibrary,
                               IsReadOnly = IsReadOnly,
                               Cause = Cause,
                               IsDirty = IsDirty,
                               IsNew = IsNew
                           };
            // Each affected entry gets a new Selector, so toggling IsSelected on the copy leaves
            // this instance alone, but both Selectors point at the same Target.
            foreach (var affected in AffectedElements)
                copy.AffectedElements.Add(new Selector<ElementViewModel> { IsSelected = affected.IsSelected, Target = affected.Target });
            // Behaviours and conditions are copied through their own Clone methods; the order of
            // each list is kept.
            foreach (var behavior in Behaviors) copy.Behaviors.Add(behavior.Clone());
            foreach (var condition in Conditions) copy.Conditions.Add(condition.Clone());
            return copy;
        }

        public override bool Equals(object obj)
        {
            var other = obj as InteractionViewModel;
            // Uses the static object.Equals, so two null names compare equal, and a
            // non-interaction or null argument gives false.
            return other != null && Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            // A null name hashes to 0, which matches Equals treating any two null-named
            // interactions as equal.
            return Name == null ? 0 : Name.GetHashCode();
        }
    }
}
