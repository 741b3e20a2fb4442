/*
 * A venue photo: its id plus URL prefix and suffix parts.
 */
namespace FourSquare.Domain.Entities
{
    public class Photo
    {
        public string Id { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
    }
}
