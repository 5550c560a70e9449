/*
 * The story's elements that have no place on the map yet (images not aligned, addresses not
 * found); they move to the ElementRepository once placed.
 */
namespace Depiction.DomainModel.Repository
{
    public class UnregisteredElementRepository : ElementRepositoryBase
    {
    }
}
