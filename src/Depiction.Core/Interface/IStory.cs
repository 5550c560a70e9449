/*
 * Holds one story's working state: registered and unregistered element repositories, annotations,
 * the region extent and whether one is set, bitmap and vector resource dictionaries, tags, and the
 * interaction-rule and prototype repositories. NeedSaving is a settable flag, and property changes
 * are announced through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;

namespace Depiction.Core.Interface
{
    public interface IStory : INotifyPropertyChanged
    {
        string[] RegionCodes { get; }

        string CurrentStoryName { get; set; }

        IElementRepository ElementRepository { get; set; }
        IElementRepository UnregisteredElementRepository { get; set; }

        ThreadSafeObservableCollection<AnnotationElement> Annotations { get; }

        BoundingBox RegionExtent { get; set; }

		bool HasRegion { get; }

        ResourceDictionary BitmapResources { get; }

        ResourceDictionary VectorResources { get; }

        bool NeedSaving { get; set; }

		void LoadVectorResources();

		void ClearStory();

		Tags Tags { get; }

        IInteractionRuleRepository InteractionRuleRepository { get; set; }

		IPrototypeRepository PrototypeRepository { get; set; }

		/// <summary>
		/// Both take the same source name, source type and autoAdd arguments as
		/// IElementRepository's add methods; the second variant also merges.
		/// </summary>
		void AddElementsToRepositories(ImportedElements importedElements, string sourceName, SourceType sourceType, bool autoAdd);
		void AddAndMergeElementsToRepositories(ImportedElements importedElements, string sourceName, SourceType sourceType, bool autoAdd);
    }
}
