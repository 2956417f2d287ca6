/*
 * Declares two RecordBase subclasses that add nothing but constructors passing their arguments
 * straight to the base.
 */
namespace YouTubeAnalytics
{
    class NumberedRecord: RecordBase
    {
        public NumberedRecord(int number, string text) : base(number,text) { }
    }

    class FlexibleRecord: RecordBase
    {
        /// <summary>
        /// Forwards only the number 0 and no text.
        /// </summary>
        public FlexibleRecord() : base(0) { }
        public FlexibleRecord(int number, string text) : base(number, text) { }
        public FlexibleRecord(string text) : base(text) { }
    }
}
