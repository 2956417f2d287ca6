/*
 * Hands the required pagetoken input to the PageProvider stored under "PAGEPROVIDER" in the
 * context. An empty or missing token raises OperationException before the provider is looked up.
 */
using System.Data.SqlTypes;
using System.Data.Common;
namespace ProviderMetadata {
    internal class PushPageTokenAction : ActionBase {
        public string GetSummary() {
            return "";
        }
        public void Execute(ActionContext context) {
            string pageToken = context.GetInput("pagetoken");
            if (StringUtil.IsNullOrEmpty(pageToken)) {
                throw new OperationException("PageToken input is required when calling PushPageToken");
            }
            PageProvider provider = (PageProvider)context.GetObject("PAGEPROVIDER");
            provider.PushPageToken(pageToken);
        }
        public PushPageTokenAction() {
        }
    }
}
