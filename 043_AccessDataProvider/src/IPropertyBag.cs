/*
 * Adds an ordered name-to-object property map, with single get and set, to comparable items.
 */
using System;

namespace AccessDataProvider {
    internal interface IPropertyBag : IComparableItem, IComparable<IComparableItem> {
        OrderedMap<string, object> GetProperties();

        object GetProperty(string name);

        void SetProperty(string name, object value);
    }
}
