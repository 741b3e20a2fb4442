/*
 * A venue's address and city, with latitude and longitude as decimals.
 */
namespace FourSquare.Domain.Entities
{
    public class Location
    {
        public string Address { get; set; }
        public string City { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
    }
}
