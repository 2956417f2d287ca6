/*
 * Relays every report callback to owner, so this client only passes another object's error,
 * status, data and message reports along. Each override makes one call of the same name on owner,
 * which must be set before the first report arrives.
 */
namespace ConnectionProperties {
    internal sealed class ClientForwarder : BaseClient {
        public override void ReportError(int code, string message) {
            this.owner.ReportError(code, message);
        }

        public override void ReportWarning(string name, int code, string message, string details) {
            this.owner.ReportWarning(name, code, message);
        }

        public override void ReportData(byte[] data, bool last) {
            this.owner.ReportData(data, last);
        }

        public override void ReportStatus(int code, string message) {
            this.owner.ReportStatus(code, message);
        }

        public override void ReportInfo(int code, string message) {
            this.owner.ReportInfo(code, message);
        }

        public override void ReportClose() {
            this.owner.ReportClose();
        }

        public override void ReportText(string text) {
            this.owner.ReportText(text);
        }

        /// <summary>
        /// The accept array is handed over as the same reference, so a flag the owner sets is seen
        /// by whoever raised the message.
        /// </summary>
        public override void ReportMessage(byte[] data, string name, string type, string text, bool[] accept) {
            this.owner.ReportMessage(data, name, type, text, accept);
        }
    }
}
