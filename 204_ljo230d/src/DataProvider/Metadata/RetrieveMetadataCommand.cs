/*
 * Configures a metadata retrieval command. Configure prepares the request, enables navigation and
 * expand support, and reads the BindOnNavigations option with a default of true. It then sets a
 * fixed date format, writes the connection settings and OData version from the provider, and runs.
 */
using System.Data.Common;

namespace DataProvider.Metadata {
    internal class RetrieveMetadataCommand : CoreCommandBase, ICommand {

        public void Initialize(ExecutionContext context) {
        }

        protected internal virtual void PrepareRequest(ExecutionContext context) {
            base.PrepareRequest(context);
        }

        protected internal void Configure(ExecutionContext context, ConnectionSettings settingsProvider) {
            PrepareRequest(context);
            useNativeFormat = false;
            supportsNavigation = true;
            bindOnNavigations = OptionsHolder.GetBool("BindOnNavigations", true);
            supportsExpand = true;
            SetDateFormat("yyyy-MM-dd'T'HH:mm:ssZ");
            settingsProvider.WriteSettings(context, settings);
            odataVersion = settingsProvider.GetOdataVersion(context);
            Run(context);
        }

        public string GetQueryPrefix() {
            string type  = "";
            return type;
        }
    }
}
