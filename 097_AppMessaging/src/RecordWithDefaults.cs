/*
 * Derives from RecordBase with three constructors, each passing its code, text or both unchanged
 * to a base constructor.
 */
namespace App.Messaging {
    internal class RecordWithDefaults : RecordBase {
        public RecordWithDefaults() : base(0) {
        }

        public RecordWithDefaults(string text) : base(text) {
        }

        public RecordWithDefaults(int code, string text) : base(code, text) {
        }
    }
}
