/*
 * One explore entry, which wraps the Venue it refers to.
 */
namespace FourSquare.Domain.Entities
{
    public class ExploreItem
    {
        public Venue Venue { get; set; }
    }
}
