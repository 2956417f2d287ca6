/*
 * Derives from RecordBase, accepting only a combined code and text at construction.
 */
namespace App.Messaging
{
    internal class TaggedRecord : RecordBase
    {
        public TaggedRecord(int code, string text) : base(code, text) { }
    }
}
