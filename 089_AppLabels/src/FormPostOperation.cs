/*
 * Posts form fields to a URL. Execute adds every form:* input as a field on an HttpClientSession,
 * adds an OAuth Authorization header when requested, and runs the session. It then publishes the
 * status code, the content and its Base64 form, the SSL issuer and subject, and the cookies and
 * headers through ConnectionSchema's writers. The cookie and header maps are kept in the instance
 * fields after each call.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
namespace App.Labels
{
	internal class FormPostOperation : HttpOperationBase, IConnectorOperation 
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Post data to a Web form using the HTTP post method.'>" + ConnectionSchema.CommonSchema + ConnectionSchema.AuthInputSchema + ConnectionSchema.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL of the form.' default='' required='true'/><input name=form:*              desc='Form input variable data to include in the post.' required=true default='' /><input name=contenttype         desc='The content type for the post.' default='application/x-www-form-urlencoded' /><input name=enctype             desc='The encoding type for the post. Valid values are URL, MULTIPARTFORMDATA, and QUERYSTRING. Default is URL.' values='URL,MULTIPARTFORMDATA,QUERYSTRING' default='URL' /></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			HttpClientSession session = null;
			bool check = !OperationUtils.g();
			if(!check)	{
				OperationUtils.LC(context, null);
			}
			Request = context;
			string[] formKeys = context.Cj().oK("form:*");
			session = new HttpClientSession(context);
			session.e(context.CY("contenttype"));
			for(int i = 0;i < formKeys.Length;i++)	{
				string key = formKeys[i];
				// 5 is the length of the 'form:' prefix on each key returned for the form:*
				// pattern.
				session.HE(StringUtils.h(key, 5), context.CY(key));
			}
			string version = context.CY("version");
			// OAuth signing applies only when version is exactly '1.0' or '2.0'; the default
			// 'Disabled' or any other text skips it. The signature is computed after the form
			// fields are added and uses the method string 'POST'.
			check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
			if(!check)	{
				OAuthCredentials credentials = OAuthCredentials.vk(context);
				session.Hp("Authorization", OAuthSigner.O(credentials, "POST", session.NY()));
			}
			session.Nj();
			context.Rl("statuscode", session.NN());
			string content = session.NE();
			context.Rl("rss:guid", ConnectionSchema.EncodeBase64Text(content));
			// The SSL outputs are written only when both the issuer and the subject strings are
			// non-empty.
			check = session.NQ().Equals("") || session.NF().Equals("");
			if(!check)	{
				context.Rl("ssl:issuer", session.NQ());
				context.Rl("ssl:subject", session.NF());
			}
			cookies = session.NB();
			headers = session.Nd();
			ConnectionSchema.WriteCookieOutputs(context, cookies);
			ConnectionSchema.WriteHeaderOutputs(context, headers);
			context.Rl("content", content);
			context.RC("Post to " + context.CY("url"), content);
		}
		private KeyValueMap cookies = new KeyValueMap();
		private KeyValueMap headers = new KeyValueMap();
	}
}
