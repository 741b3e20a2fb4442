/*
 * A total Count with its Items; when paged, Count can exceed Items.
 */
using System.Collections.Generic;

namespace FourSquare.Domain.Model
{
    public class FourSquareEntityItems<T>
    {
        public int Count { get; set; }
        public List<T> Items { get; set; }
    }
}
