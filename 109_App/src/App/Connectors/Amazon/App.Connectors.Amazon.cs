/*
 * Two record types that add no members and pass their constructor arguments straight to
 * RecordBase.
 */
namespace App.Connectors.Amazon
{
    class IndexedRecord : RecordBase
    {
        public IndexedRecord(int number, string text) : base(number, text)
        {
        }
    }

    class DefaultRecord : RecordBase
    {
        /// <summary>
        /// Passes 0 as the only base argument, so no text is supplied.
        /// </summary>
        public DefaultRecord()
            : base(0)
        {
        }

        public DefaultRecord(int number, string text)
            : base(number, text)
        {
        }

        public DefaultRecord(string text)
            : base(text)
        {
        }
    }

}
