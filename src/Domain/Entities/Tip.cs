/*
 * A tip: its id, its text and its creation time in Unix seconds.
 */
namespace FourSquare.Domain.Entities
{
    public class Tip
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public long CreatedAt { get; set; }
    }
}
