/*
 * The story's elements that have a place on the map.
 */
namespace Depiction.DomainModel.Repository
{
    public class ElementRepository : ElementRepositoryBase
    {
    }
}
