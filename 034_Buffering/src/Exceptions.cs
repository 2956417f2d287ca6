/*
 * Two thin record types that only forward a code and/or message to RecordBase constructors, adding
 * no state or behavior of their own.
 */
namespace Buffering
{
    internal class LabeledRecord : RecordBase
    {
        public LabeledRecord(int code, string message)
            : base(code, message)
        { }
    }

    internal class SimpleRecord : RecordBase
    {
        /// <summary>
        /// Passes 0 to the single-argument base constructor rather than supplying a message.
        /// </summary>
        public SimpleRecord()
            : base(0)
        { }

        public SimpleRecord(int code, string message)
            : base(code, message)
        { }
        public SimpleRecord(string message)
            : base(message)
        { }
    }
}
