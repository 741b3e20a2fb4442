/*
 * A venue link: the linked item's id and its URL.
 */
namespace FourSquare.Domain.Entities
{
    public class Link
    {
        public string LinkedId { get; set; }
        public string Url { get; set; }
    }
}
