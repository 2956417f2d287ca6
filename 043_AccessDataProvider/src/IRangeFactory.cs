/*
 * Creates a range checker for a page and sort order.
 */
using System.Runtime.CompilerServices;

namespace AccessDataProvider {
    internal interface IRangeFactory {
        IRangeChecker CreateChecker(Page page, SortOrder order);
    }
}
