/*
 * Saves and restores the memento's element–rule pairs as an "InteractionGraphElements" XML subtree
 * through SerializationService, then relinks the loaded pairs to the story's elements.
 */
using System.Diagnostics;
using System.IO;
using Depiction.Core.Service;
using Depiction.DomainModel;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;
using Depiction.DomainModel.Interaction;

namespace Depiction.VisualModel.Loaders
{
	public class InteractionGraphElementsSubtreeLoader : BaseSubtreeLoader
	{
		public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
		{
			// The same root name is used when loading, so the two must stay in step.
			SerializationService.SerializeToFolder("InteractionGraphElements", memento.ElementRulePairs, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
		}

		protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
		{
			var result = SerializationService.DeserializeFromFolder<ElementTupleList>("InteractionGraphElements", stream, subtreeInfo.DataPath);
			// The loaded pairs replace whatever the memento held; RestoreElements then resolves
			// them against the elements already in the story's repository.
			memento.ElementRulePairs = result;

			// Create the elements
			memento.ElementRulePairs.RestoreElements(memento.Story.ElementRepository.AllElements);
		}
	}
}
