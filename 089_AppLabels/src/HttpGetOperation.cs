/*
 * Fetches a URL with HTTP GET and publishes the same outputs as the post operations: status code,
 * content, Base64 content under rss:guid, SSL issuer and subject, cookies and headers. When a
 * localfile input is given, the session's Nx() data and that path, resolved through context.CU,
 * are passed to OperationUtils.y, and the content is still emitted.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
namespace App.Labels
{
	internal class HttpGetOperation : HttpOperationBase, IConnectorOperation 
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Get a document from the Web using the HTTP get method.'>" + ConnectionSchema.CommonSchema + ConnectionSchema.AuthInputSchema + ConnectionSchema.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL to retrieve.' default='' required='true'/><input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT).' /><input name=localfile           desc='If specified, the results of the get will be written to this file.' /></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			HttpClientSession session = null;
			string content = null;
			bool check = !OperationUtils.g();
			if(!check)	{
				// This is the only operation that passes a name list, {"localfile"}, to LC instead
				// of null.
				OperationUtils.LC(context, new string[1] {"localfile"});
			}
			Request = context;
			session = new HttpClientSession(context);
			string version = context.CY("version");
			// Signing uses the method string 'GET' and is applied only for version '1.0' or '2.0'.
			check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
			if(!check)	{
				OAuthCredentials credentials = OAuthCredentials.vk(context);
				session.Hp("Authorization", OAuthSigner.O(credentials, "GET", session.NY()));
			}
			content = session.NA();
			string localFile = context.CY("localfile");
			check = OperationUtils.TQ(localFile);
			if(!check)	{
				OperationUtils.y(context, session.Nx(), context.CU(localFile));
			}
			// Cookies and headers are captured here, before statuscode is written; the set of
			// outputs is the same as in the other operations.
			cookies = session.NB();
			headers = session.Nd();
			context.Rl("statuscode", session.NN());
			context.Rl("rss:guid", ConnectionSchema.EncodeBase64Text(content));
			check = session.NQ().Equals("") || session.NF().Equals("");
			if(!check)	{
				context.Rl("ssl:issuer", session.NQ());
				context.Rl("ssl:subject", session.NF());
			}
			ConnectionSchema.WriteCookieOutputs(context, cookies);
			ConnectionSchema.WriteHeaderOutputs(context, headers);
			context.Rl("content", content);
			context.RC("Get " + context.CY("url"), content);
		}
		private KeyValueMap cookies = new KeyValueMap();
		private KeyValueMap headers = new KeyValueMap();
	}
}
