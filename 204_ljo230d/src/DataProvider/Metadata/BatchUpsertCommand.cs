/*
 * Sets up and runs a batch-capable OData command. ConfigureBatch prepares the request through the
 * base class, passes the SupportsBatch flag to SetEnabled, fixes the date format, copies
 * connection settings and the OData version from a ConnectionSettings provider, and then executes.
 * SendUpdate and ExecuteUpsert both check the license tier before deferring to the base
 * implementation. Under the Batch tier an update is sent as a PATCH with a rebuilt body, while an
 * upsert is refused with an exception.
 */
namespace DataProvider.Metadata {
    internal class BatchUpsertCommand : BatchCommandBase, ICommand {
        protected internal bool SupportsBatch = true;
        protected internal bool SupportsUpsert = true;
        public void Initialize(ExecutionContext context) {
        }

        protected internal void ConfigureBatch(ExecutionContext context, ConnectionSettings settingsProvider) 
        {
            base.PrepareRequest(context);
            this.SetEnabled(this.SupportsBatch);
            this.useNativeFormat = false;
            this.bindOnNavigations = OptionsHolder.GetBool("BindOnNavigations", true);
            this.supportsExpand = true;
            this.SetDateFormat("yyyy-MM-dd'T'HH:mm:ssZ");
            // Settings are written before the OData version is read and before Execute, so the
            // request runs with whatever values the provider wrote.
            settingsProvider.WriteSettings(context, this.settings);
            this.odataVersion = settingsProvider.GetOdataVersion(context);
            // Set after WriteSettings, so this value wins over any ContinueOnErrorFormat the
            // provider may have written.
            this.settings.Set("ContinueOnErrorFormat", "Implicit");
            base.Execute(context);
        }

        protected internal override void SendUpdate(int index, string url, 
            CommandRequest request, ParameterSet parameters, OptionSet options, string body) 
        {      
            if (LicenseManager.GetTier() == LicenseTier.Batch) 
            {
                // Under the Batch tier the incoming body is discarded. A record is built from the
                // table info, parameters and options, and the string BuildRequestUrl returns for
                // the entity set, key predicate and resource path takes its place.
                EntityRecord record = EntityHandlerBase.BuildRecord(this.tableInfo, parameters, options);
                body = this.BuildRequestUrl(this.entitySet, this.keyPredicate, this.GetResourcePath(), false, record, "");
                request.SetMethod("PATCH");
            }
            
            base.SendUpdate(index, url, request, parameters, options, body);
        }

        protected internal override void ExecuteUpsert(ExecutionContext context, ColumnMap<string, AttributeMetadata> columns, ICommand command, string table, 
            string key, string filter, string body, ExecuteOptions options) 
        {
            if (LicenseManager.GetTier() == LicenseTier.Batch) 
            {
                // Thrown before the base call, so under the Batch tier no upsert request is made.
                throw new HttpStatusException("ExecuteInsert", "UPSERT statements are only supported in batch execution.");
            }
            
            base.ExecuteUpsert(context, columns, command, table, key, filter, body, options);
        }


        public string GetQueryPrefix() {
            string prefix = "";
            return prefix;
        }
    }
}
