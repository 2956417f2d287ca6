/*
 * Uploads files with a multipart form POST. Execute adds each file:* input as a file part through
 * Hx and each form:* input as a field through HE, with the file parts added first. It adds an
 * OAuth Authorization header signed with 'POST' when requested, runs the session with J(), and
 * publishes the same outputs as the other HTTP operations.
 */
using System;
using System.IO;
using System.Web;
using System.Net;
using System.Net.Sockets;
namespace App.Labels
{
	internal class MultipartUploadOperation : HttpOperationBase, IConnectorOperation 
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Execute an HTTP post with multipart form data to upload files to Web servers compliant with RFC1867 (INPUT TYPE=FILE).'>" + ConnectionSchema.CommonSchema + ConnectionSchema.AuthInputSchema + ConnectionSchema.OAuthInputSchema + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The destination URL for the post.' required='true'/><input name=form:*              desc='Form input variable data to include in the post.' /><input name=file:*              desc='Path to a file to be uploaded.' required=true /></rsb:info>";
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
			string[] fileKeys = context.Cj().oK("file:*");
			string[] formKeys = context.Cj().oK("form:*");
			session = new HttpClientSession(context);
			session.NW(context.CY(""));
			int index;
			for(index = 0;index < fileKeys.Length;index++)	{
				string fileKey = fileKeys[index];
				// 5 is the length of both 'file:' and 'form:', the prefixes of the keys returned
				// by the two pattern lookups.
				session.Hx(StringUtils.h(fileKey, 5), context.CY(fileKey));
			}
			for(index = 0;index < formKeys.Length;index++)	{
				string formKey = formKeys[index];
				session.HE(StringUtils.h(formKey, 5), context.CY(formKey));
			}
			string version = context.CY("version");
			// Signing happens after all parts are added and before J() runs, and only for version
			// '1.0' or '2.0'.
			check = OperationUtils.TQ(version) || !version.Equals("1.0") && !version.Equals("2.0");
			if(!check)	{
				OAuthCredentials credentials = OAuthCredentials.vk(context);
				session.Hp("Authorization", OAuthSigner.O(credentials, "POST", session.NY()));
			}
			session.J();
			// The content is read with NE() once J() has run.
			string content = session.NE();
			context.Rl("statuscode", session.NN());
			context.Rl("rss:guid", ConnectionSchema.EncodeBase64Text(content));
			// The SSL issuer and subject are published only when both are non-empty.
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
			context.RC("Upload to " + context.CY("url"), content);
		}
		private KeyValueMap cookies = new KeyValueMap();
		private KeyValueMap headers = new KeyValueMap();
	}
}
