/*
 * Specialises the Jii list-item query for link lists, adding a url output taken from the URL field
 * on top of Jii's shared field mapping.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class JtC : Jii, St
	{
		/// <summary>
		/// Description returned through tB; compared with Jii it has a subfolder default of "*" and
		/// adds the url output.
		/// </summary>
		protected internal override System.String Qn()
		{
			return("<rsb:info desc='Lists the links in a link list.'>" + JPw.M(JiL.g) + JiL.J + JiL.o + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\tdesc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder     desc='The subfolder url of the list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/><input name=filter        desc='The filter used to search the items. Use CAML query string.'/>" + "<input name=maxresults    desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' />" + "<output name=title        desc='The title of the link.'/><output name=id           desc='The ID of the link.' /><output name=modifiedby   desc='The person who modified the link.'/><output name=createdby    desc='The person who created the link.'/><output name=created      desc='The date when the link was created.'/><output name=modified     desc='The date when the link was modified.'/><output name=version      desc='The version of the link.'/><output name=contenttype  desc='The content type of the link.'/><output name=url          desc='The URL of the link.'/></rsb:info>");
		}

		/// <summary>
		/// Adds the URL field, with a leading comma, to the extra field names.
		/// </summary>
		protected internal override System.String Qx()
		{
			System.String text = ",URL";
			return text;
		}
		
		/// <summary>
		/// The base mapping runs first. The URL check here is case-sensitive because it sees the
		/// caller's unlowered name. The value is written as received, without StripLookupId.
		/// </summary>
		protected internal override void Je(JAh output, System.String name, System.String value)
		{
			base.Je(output, name, value);
			if(name.Equals("URL"))
			{
				output.tn("url", value);
			}
		}
	}
}
