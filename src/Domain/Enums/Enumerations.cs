/*
 * Option sets with lower-case names such as popular and visited; @new escapes the keyword, and
 * Likes fixes unlike at 0, like at 1.
 */
namespace FourSquare.Domain.Enums
{
    public class Enumerations
    {
        public enum Sort { recent, popular }

        public enum Section { food, drinks, coffee, shops, arts, outdoors, sights, trending, specials, topPicks }

        public enum FriendVisit { visited, notvisited }

        public enum Novelty { @new, old }

        public enum Likes { unlike = 0, like = 1 }
    }
}
