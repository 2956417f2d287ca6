/*
 * Declares a sealed record entry whose constructor passes its key and value straight to
 * RecordBase.
 */
namespace App.Records
{
    internal sealed class RecordEntry : RecordBase
    {
        public RecordEntry(int key, string value) : base(key, value)
        {
        }
    }
}
