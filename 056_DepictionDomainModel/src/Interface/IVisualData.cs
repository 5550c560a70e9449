/*
 * The story's view (map offset and scale, revealers) that is saved and loaded beside the story.
 * The visual model implements it; the persistence only hands it from the file to DomainAccess.
 */
namespace Depiction.DomainModel.Interface
{
    public interface IVisualData
    {
    }
}
