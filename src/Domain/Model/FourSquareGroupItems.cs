/*
 * A total Count with Groups, each a counted item list.
 */
using System.Collections.Generic;

namespace FourSquare.Domain.Model
{
    public class FourSquareGroupItems<T>
    {
        public int Count { get; set; }
        public List<FourSquareEntityItems<T>> Groups { get; set; }
    }
}
