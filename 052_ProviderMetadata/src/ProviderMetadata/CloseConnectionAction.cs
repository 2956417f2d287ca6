/*
 * Closes the Connection stored under the "connection" key of the action context, and does nothing
 * when no such object is present.
 */
using System.Data.SqlTypes;
namespace ProviderMetadata {
    internal class CloseConnectionAction : ActionBase {
        public string GetSummary() {
            return "";
        }
        public void Execute(ActionContext context) {
            Connection connection = (Connection)context.GetObject("connection");
            if (connection != null) {
                connection.Close();
            }
        }
        public CloseConnectionAction() {
        }
    }
}
