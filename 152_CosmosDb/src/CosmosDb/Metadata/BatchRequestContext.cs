/*
 * Runs one authentication step against a RequestContext and gathers ConnectionProperties results.
 * Execute first stores the HTTP settings in the context under "opSettings", then passes the step,
 * the properties and this object to context.GQ. AddResult appends to one list that GetResults
 * hands out as is, without a copy, so later additions stay visible to anyone holding it.
 */
namespace CosmosDb.Metadata
{
    internal class BatchRequestContext : IOAuthResponse, eR
    {
        private readonly RequestContext context;
        private readonly IAuthStep step;
        private readonly ConnectionProperties properties;
        private HttpRequestContext settings;

        private readonly ResultList<ConnectionProperties> results = new ResultList<ConnectionProperties>();

        public BatchRequestContext(RequestContext context, IAuthStep step, ConnectionProperties properties, HttpRequestContext settings)
        {
            this.context = context;
            this.step = step;
            this.properties = properties;
            this.settings = settings;
        }

        public void Execute()
        {
            context.Xv("opSettings", this.settings);
            context.GQ(step, properties, this);
        }

        public ResultList<ConnectionProperties> GetResults()
        {
            ResultList<ConnectionProperties> result = results;
            return result;
        }

        public void AddResult(ConnectionProperties result)
        {
            results.Add(result);
        }
    }
}
