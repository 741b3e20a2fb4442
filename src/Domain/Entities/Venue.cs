/*
 * A venue's id and name, with its Location.
 */
namespace FourSquare.Domain.Entities
{
    public class Venue
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Location Location { get; set; }
    }
}
