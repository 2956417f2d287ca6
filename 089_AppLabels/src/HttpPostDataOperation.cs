/*
 * Posts a body to a URL with HTTP POST. Execute builds the body from the postdata input, or, when
 * TQ holds for postdata, from the indexed paramname and paramvalue pairs, and hands it to the
 * session with sI. It then signs the request with OAuth when requested, using the content type and
 * body, runs the session, and publishes the status, content, SSL details, cookies and headers.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
namespace App.Labels
{
	internal class HttpPostDataOperation : HttpOperationBase, IConnectorOperation 
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Post data to a URL using the HTTP post method.'>" + ConnectionSchema.CommonSchema + ConnectionSchema.AuthInputSchema + ConnectionSchema.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' />" + ConnectionSchema.ParameterSchema + "<input name=url                 desc='The destination URL.' default='' required='true'/><input name=postdata            desc='Data to include in the post. Use file:// followed by a file path to post the contents of a file.' default='' /><input name=contenttype         desc='The content type for the post.' default='application/x-www-form-urlencoded' /></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			HttpClientSession session = null;
			bool check = !OperationUtils.g();
			if(!check)	{
				OperationUtils.LC(context, null);
			}
			session = null;
			Request = context;
			session = new HttpClientSession(context);
			string postData = context.CY("postdata");
			string contentType = context.CY("contenttype");
			string version = context.CY("version");
			QueryStringBuilder query = new QueryStringBuilder();
			check = !OperationUtils.TQ(postData);
			if(!check)	{
				// With zero paramname inputs, nothing is appended to query.
				check = context.CI("paramname") <= 0;
				if(!check)	{
					int nameCount = context.CI("paramname");
					int valueCount = context.CI("paramvalue");
					check = nameCount == valueCount;
					if(!check)	{
						// The counts must match exactly; two names with one value, for example,
						// fail before the session is run.
						throw new ConnectorException("Mismatch between the paramname and paramvalue parameters.");
					}
					int index = 0;
					while(index < nameCount)
					{
						string name = context.RH("paramname", index);
						string value = context.RH("paramvalue", index);
						// Pairs are joined with '&', and only the values are encoded. Names a and
						// b with values 1 and 2 give 'a=' + enc(1) + '&b=' + enc(2), where enc is
						// OAuthSigner.V when signing and OperationUtils.Tv otherwise.
						check = index <= 0;
						if(!check)	{
							query.NH("&");
						}
						query.NH(name);
						query.NH("=");
						check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
						if(!check)	{
							query.NH(OAuthSigner.V(value));
						}
						else 	{
							query.NH(OperationUtils.Tv(value));
						}
						++index;
					}
				}
			}
			else 	{
				// The comparison is exact and case-sensitive, so only the literal
				// 'application/x-www-form-urlencoded' has postdata encoded as a whole. With any
				// other content type, postdata goes into query unchanged.
				check = !contentType.Equals("application/x-www-form-urlencoded");
				if(!check)	{
					check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
					if(!check)	{
						query.NH(OAuthSigner.V(postData));
					}
					else 	{
						query.NH(OperationUtils.Tv(postData));
					}
				}
				else 	{
					query.NH(postData);
				}
			}
			session.sI(query.ToString());
			check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
			if(!check)	{
				OAuthCredentials credentials = OAuthCredentials.vk(context);
				credentials.a(contentType);
				// The content type is always given to the credentials, and the body from sB only
				// when query.u() is above zero.
				check = query.u() <= 0;
				if(!check)	{
					credentials.X(session.sB());
				}
				session.Hp("Authorization", OAuthSigner.O(credentials, "POST", session.NY()));
			}
			// The content type is set on the session after signing, and the content comes from the
			// value Nj returns.
			session.e(contentType);
			string content = session.Nj();
			context.Rl("statuscode", session.NN());
			context.Rl("rss:guid", ConnectionSchema.EncodeBase64Text(content));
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
