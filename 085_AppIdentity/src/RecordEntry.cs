/*
 * Declares a sealed subclass whose constructor passes its code and text unchanged to RecordBase.
 */
namespace App.Identity {
    internal sealed class RecordEntry : RecordBase {
        public RecordEntry(int code, string text) : base(code, text) {
        }
    }
}
