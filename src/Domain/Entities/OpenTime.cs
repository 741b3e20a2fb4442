/*
 * An opening span as start and end strings, such as "0900".
 */
namespace FourSquare.Domain.Entities
{
    public class OpenTime
    {
        public string Start { get; set; }
        public string End { get; set; }
    }
}
