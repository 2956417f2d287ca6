/*
 * Accumulates items in the order Track receives them. GetChanges returns the live list, while
 * TakeChanges hands that list over and starts an empty one.
 */
namespace DataProvider
{
    internal class ChangeTracker : IEventSink
    {
        private RecordList2<AttributeCollection2> changes = new RecordList2<AttributeCollection2>();
        private int count = 0;
        public void Track(AttributeCollection2 item)
        {
            ((SchemaRowWrapper)(object)item).H(true);
            changes.Add(item);
            count++;
        }

        internal RecordList2<AttributeCollection2> GetChanges()
        {
            return changes;
        }

        internal RecordList2<AttributeCollection2> TakeChanges()
        {
            RecordList2<AttributeCollection2> retValue;
            retValue = changes;
            changes = new RecordList2<AttributeCollection2>();
            return retValue;
        }
    }
}
