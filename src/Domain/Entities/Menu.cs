/*
 * One menu of a venue: its id, name and description.
 */
namespace FourSquare.Domain.Entities
{
    public class Menu
    {
        public string MenuId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
