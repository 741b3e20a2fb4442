/*
 * Holds a response's meta code, kept as a string.
 */
namespace FourSquare.Domain.Entities
{
    public class Meta
    {
        public string Code { get; set; }
    }
}
