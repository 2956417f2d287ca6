/*
 * Sends a REST DELETE. Initialize and then BuildQuery must run first, because they set request and
 * queryBuilder. The url becomes hosturl plus the resource path, and the DELETE request type and
 * "/json" repeat element are set before request goes to Jb with a new PagingRequestHandler.
 */
namespace CacheProvider {
	internal class RestDeleteOperation : QueryOperationBase, ICommand, IOperationHandler  
	{
        public void Execute(ExecutionContext event_info)
		{
			Initialize(event_info);
			BuildQuery(event_info);

			//construct the URL
			this.request.mq("url", this.request.qN("hosturl") + queryBuilder.GetResourcePath());
			// set the request type
			this.request.mq("requesttype", "DELETE");
			// set the repeating element
			this.request.mq("repeatElementXpath", "/json");

			context.Jb(new PagingRequestHandler(), request);
		}
        public void Configure(ConnectionSettings settings)
		{
		}
        // describe
        public string Describe()
		{
			// Returns an empty rsb:info element, declaring no inputs or outputs.
			ResponseTextWriter writer = new ResponseTextWriter();
			writer.Cl("<rsb:info>");
			writer.Cl("</rsb:info>");
			return writer.ToString();
		}
	}
}
