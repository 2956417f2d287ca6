/*
 * Ignores every Open and WriteBlock call; As3Client and As3Sender pass one to their base
 * constructors.
 */
using QueryRewriting;
namespace QueryRewriting {
    internal sealed class NullEventSink : IStreamWriter2 {

        public NullEventSink () {
        }

        public void Open (string path) {
        }

        public void WriteBlock (byte[] data, string name, string type, string info, bool[] flags) {
        }
    }
}
