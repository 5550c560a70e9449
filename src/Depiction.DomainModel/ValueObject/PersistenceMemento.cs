/*
 * What a story file holds, as the subtree loaders save it from and load it into: the story, its
 * view and the interaction graph.
 */
using Depiction.Core.Interface;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.ValueObject
{
    public class PersistenceMemento
    {
        public IStory Story { get; set; }
        public IVisualData VisualData { get; set; }
        public ElementTupleList ElementRulePairs { get; set; }
    }
}
