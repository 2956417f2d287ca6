/*
 * Describes a test-connection action and runs it. GetActionInfo returns markup declaring a timeout
 * input that defaults to 60 seconds and an internalconfig input, and TestConnection runs the test.
 */
namespace SapConnector {
    class TestConnectionAction : RfcFunctionOperationBase, IRfcFunction {
        public string GetActionInfo() {
            string help = "<rsb:info desc='Tests the connection.'>" + RfcDocConstants.e + "<input name='timeout'" +
                          "           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
 "<input name=internalconfig#" +
 "     desc='Sets a configuration setting on component.'/>" +
 "</rsb:info>";
        	return help;
        }

        public void TestConnection(ITableConnection requestCursor) {
            try {
                w(requestCursor);
                if (!y.w()) {
                    y.j();
                }
            } catch (RfcException ex) {
                // The caught exception is rethrown when cnn is false or GetFieldType("RFCUrl") is
                // empty. Otherwise a new exception is built from the "ERROR: {0}. Message: {1}"
                // template with cno and cnp.
                if (!cnn || CommonHelpers.IsNullOrEmpty(requestCursor.GetFieldType("RFCUrl"))) {
                    throw ex;
                } else {
                    throw MessageCatalog.CreateException("Test Connection", "ERROR: {0}. Message: {1}",
                                                  cno, cnp);
                }
            } finally {
                // This call runs after both success and failure.
                y.d();
            }
        }
    }
}
