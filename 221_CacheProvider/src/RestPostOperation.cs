/*
 * Sends a REST POST in the same way as the delete command, but also stores a JSON body as
 * postdata. The body is built by BuildJsonBody from the translator's child filters before request
 * goes to Jb.
 */
using System;

namespace CacheProvider {
	internal class RestPostOperation : QueryOperationBase, ICommand
	{
        public void Execute(ExecutionContext event_info)
		{		
			Initialize(event_info);
			BuildQuery(event_info);

			String url = this.request.qN("hosturl") + queryBuilder.GetResourcePath();
			// This must follow BuildQuery, since it reads the child filters from queryBuilder.
			string postData = BuildJsonBody(queryBuilder.GetChildFilters());

			this.request.mq("postdata", postData);
			this.request.mq("url", url);
			this.request.mq("requesttype", "POST");
			this.request.mq("repeatElementXpath", "/json");
			context.Jb(new PagingRequestHandler(), request);
		}

		// describe
        public string Describe()
		{
			ResponseTextWriter writer = new ResponseTextWriter();
			writer.Cl("<rsb:info>");
			writer.Cl("</rsb:info>");
			return writer.ToString();
		}
	}
}
