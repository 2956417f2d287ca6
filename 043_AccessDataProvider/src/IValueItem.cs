/*
 * Adds a readable and writable object value to comparable items.
 */
using System;

namespace AccessDataProvider {
    internal interface IValueItem : IComparableItem, IComparable<IComparableItem> {
        object GetValue();

        void SetValue(object value);
    }
}
