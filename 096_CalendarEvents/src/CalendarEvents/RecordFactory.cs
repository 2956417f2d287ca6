/*
 * Creates a DataRecordItem over a new DataRecordHelper and calls u(true) on it before returning it
 * as an AttributeItemBase.
 */
namespace CalendarEvents
{
    class RecordFactory
    {
        public static AttributeItemBase CreateDefault()
        {
            DataRecordHelper store = new DataRecordHelper();
            DataRecordItem record = new DataRecordItem(store);
            record.u(true);
            AttributeItemBase result = record;
            return result;
        }
    }
}
