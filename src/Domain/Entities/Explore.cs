/*
 * Explore result: groups, each a count with its ExploreItem list.
 */
using System.Collections.Generic;
using FourSquare.Domain.Model;

namespace FourSquare.Domain.Entities
{
    public class Explore
    {
        public List<FourSquareEntityItems<ExploreItem>> Groups { get; set; }
    }
}
