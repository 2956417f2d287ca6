/*
 * Lists the links in a link list by specializing the list-item listing. BuildDescription declares
 * the list inputs and the link outputs, ExtraFields asks for the URL column, and MapField adds a
 * url output on top of the base mapping of common columns.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class LinksOperation : ListItemsOperation, ActivityBase 
	{
		
		protected internal override string BuildDescription() 
		{
			string result;
			result = "<rsb:info desc='Lists the links in a link list.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.ListInputDefinition + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\tdesc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder     desc='The subfolder url of the list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/><input name=filter        desc='The filter used to search the items. Use CAML query string.'/><input name=maxresults    desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><output name=title        desc='The title of the link.'/><output name=id           desc='The ID of the link.' /><output name=modifiedby   desc='The person who modified the link.'/><output name=createdby    desc='The person who created the link.'/><output name=created      desc='The date when the link was created.'/><output name=modified     desc='The date when the link was modified.'/><output name=version      desc='The version of the link.'/><output name=contenttype  desc='The content type of the link.'/><output name=url          desc='The URL of the link.'/></rsb:info>";
			return result;
		}
		
		protected internal override string ExtraFields() 
		{
			// The value begins with a comma; appended to a field list such as "Title", it gives
			// "Title,URL".
			string result = ",URL";
			return result;
		}
		
		protected internal override void MapField(ActivityContext ctx, string field, string value) 
		{
			// The base mapping runs first with the original field name and lowercases only its own
			// copy, so "URL" reaches the check below unchanged. The base mapping has no case for
			// "url", so the two never write the same output.
			base.MapField(ctx, field, value);
			if (field.Equals("URL")) 
			{
				// The URL is written exactly as received; unlike the person fields, it is not
				// passed through NormalizeValue.
				ctx.SetOutput("url", value);
			}
		}
	}
}
