/*
 * Adds a name and a timestamp to comparable items.
 */
using System;

namespace AccessDataProvider {
    internal interface ISortableItem : IComparableItem, IComparable<IComparableItem> {
        string GetName();
        DateTime GetTimestamp();
    }
}
