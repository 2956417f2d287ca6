/*
 * Holds one count taken from a result's count field, starting at zero.
 */
namespace App.CertificateSelection {
    internal sealed class CountReader : IOperationHandler {

        public int RowCount = 0;

        public void ReadCount(OperationParams result) {
            RowCount = MongoHelper.t(result.gc("count"), 0);
        }
    }
}
