/*
 * Holds objects and tests whether one, or any of several, is present.
 */
namespace BigQueryConnector
{
    internal interface IObjectHolder
    {
        void Add(object item);
        bool Contains(object item);
        bool ContainsAny(ItemList<object> items);
    }
}
