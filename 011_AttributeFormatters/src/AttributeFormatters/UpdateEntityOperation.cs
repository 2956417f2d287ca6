/*
 * Updates one entity by sending a JSON PUT through the GetXmlData operation. Execute gathers the
 * region, division, entity path and update body and loads them into the inherited connection bag.
 * It then invokes GetXmlData with itself as the callback, and HandleResult outputs the returned ID
 * and pushes.
 */
namespace AttributeFormatters
{
    internal class UpdateEntityOperation : ExactOnlineConnectorBase, IOperation, ICallbackHandler
    {
        private IPropertyBag connectionSettings;
        /// <summary>
        /// Stored because HandleResult receives only the result bag but still needs the context to
        /// set output and push.
        /// </summary>
        private IExecutionContext executionContext;

        public void Execute(IExecutionContext operationContext)
        {
            this.executionContext = operationContext;
            // Called first, before anything reads the inherited connection bag.
            base.Initialize(this.executionContext);
            ILanguageService languageService = (ILanguageService) this.executionContext.GetService("language.service");
            this.connectionSettings = languageService.GetItem("_connection");
            IPropertyBag query = languageService.GetItem("_query");
            // Region and Division come from the inherited connection bag. If Division is empty,
            // GetCurrentDivision(region) supplies it.
            string region = connection.GetValue("Region");
            string division = connection.GetValue("Division");
            bool flag = !ParseHelper.IsEmpty(division);
            if (!flag)
            {
                division = GetCurrentDivision(region);
            }
            string serviceUri = this.executionContext.GetInput("serviceuri");
            string entityType = this.executionContext.GetInput("tablename");
            string entityKey = this.executionContext.GetInput("ID");
            // The update body comes from the "_query" item. If it is empty, an OperationException
            // is thrown before any request value is set.
            string updateData = query.GetValue("EXACT_Update");
            flag = !ParseHelper.IsEmpty(updateData);
            if (!flag)
            {
                throw new OperationException("ExactError", "You must specify column(s) to update");
            }
            // The URI is built from region, division, serviceuri, tablename and ID, and the
            // request is configured as a PUT with JSON content.
            this.connection.SetValue("uri", (ExactOnlineConnectorBase.BuildEntityUri(region, division, serviceUri, entityType, entityKey)));
            this.connection.SetValue("data", updateData);
            this.connection.SetValue("method", "PUT");
            this.connection.SetValue("contenttype", "application/json");
            this.executionContext.Invoke((IOperation) new GetXmlData(), this.connection, (ICallbackHandler) this);
        }

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Append("<rsb:info                     desc='Updates an entity in ExactOnline.'>");
            builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void HandleResult(IPropertyBag result)
        {
            // ID is output only when the result has a non-empty value for this key. Push runs
            // either way.
            bool flag = ParseHelper.IsEmpty(result.GetValue(""));
            if (!flag)
            {
                this.executionContext.SetOutput("ID", result.GetValue(""));
            }
            this.executionContext.Push();
        }
    }
}
