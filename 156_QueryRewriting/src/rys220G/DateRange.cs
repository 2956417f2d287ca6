/*
 * Two flags per date column: Y marks a lower bound seen and T marks an upper bound seen.
 */
using System.Runtime.CompilerServices;

namespace rys220G
{
    sealed class DateRange
    {
        public bool Y = false;
        public bool T = false;

        public DateRange() { }
    }
}
