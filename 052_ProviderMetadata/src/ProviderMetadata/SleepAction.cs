/*
 * Pauses for the Timeout input in seconds, multiplied by 1000 for StringUtil.Sleep. Any value
 * ToInt turns into zero or less, including its -1 default, throws OperationException.
 */
using System.Data.SqlTypes;
namespace ProviderMetadata {
    internal class SleepAction : ActionBase {
        public string GetSummary() {
            return "";
        }
        public void Execute(ActionContext context) {
            int timeout = StringUtil.ToInt(context.GetInput("Timeout"), -1);
            if (timeout <= 0) {
                throw new OperationException("Sleep requires an integer timeout above zero");
            }
            StringUtil.Sleep(this, timeout * 1000);
        }
        public SleepAction() {
        }
    }
}
