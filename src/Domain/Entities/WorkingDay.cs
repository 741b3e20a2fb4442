/*
 * Day numbers, such as 6 and 7, with their opening spans.
 */
using System.Collections.Generic;

namespace FourSquare.Domain.Entities
{
    public class WorkingDay
    {
        public List<int> Days { get; set; }
        public List<OpenTime> Open { get; set; }
    }
}
