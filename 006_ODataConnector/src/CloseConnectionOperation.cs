/*
 * Reads the "connectionid" input from the context and passes it to ConnectionPool.q; Describe
 * returns the command's input metadata.
 */
namespace ODataConnector {
    internal class CloseConnectionOperation : ICommand {
        public string Describe() {
            string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
            return info;
        }
        public void Execute(ReaderContext context) {
            ConnectionPool.q(context.Vi("connectionid"));
        }
    }
}
