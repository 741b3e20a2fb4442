/*
 * A user's id with their first and last names.
 */
namespace FourSquare.Domain.Entities
{
    public class User
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
