/*
 * Lists the pictures in a picture library by specializing the list-item listing. BuildDescription
 * declares the list inputs and the image outputs. ExtraFields names the source URL, file size,
 * file type and check-in comment columns. MapField adds the image outputs after the base mapping
 * of common columns.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class PicturesOperation : ListItemsOperation, ActivityBase 
	{
		
		protected internal override string BuildDescription() 
		{
			string result;
			result = "<rsb:info desc='Lists the pictures in a picture library.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.ListInputDefinition + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\t  desc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder       desc='The subfolder url of the list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/><input name=filter          desc='The filter used to search the items. Use CAML query string.'/><input name=maxresults      desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><output name=title          desc='The title of the item.'/><output name=id             desc='The ID of the item.' /><output name=modifiedby     desc='The person who modified the image.'/><output name=createdby      desc='The person who created the image.'/><output name=created        desc='The date when the image was created.'/><output name=modified       desc='The date when the image was modified.'/><output name=version        desc='The version of the image.'/><output name=contenttype    desc='The content type of the image.'/><output name=webimageurl    desc='The web image URL.' /><output name=filesize       desc='The file size of the image.' /><output name=filetype       desc='The file type of the image.' /><output name=checkincomment desc='The comments, if any, added to the image when it was checked in.' /><output name=sourceurl      desc='The source URL of the image.' /></rsb:info>";
			return result;
		}
		
		protected internal override string ExtraFields() 
		{
			// The internal names of the extra picture columns, separated by commas.
			string result = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";
			return result;
		}
		
		protected internal override void MapField(ActivityContext ctx, string field, string value) 
		{
			// The base mapping lowercases only its own copy, so EncodedAbsUrl already produces an
			// absurl output there before webimageurl is written here. The comparisons below are
			// case-sensitive.
			base.MapField(ctx, field, value);
			if (field.Equals("EncodedAbsUrl")) 
			{
				// As a result, the same encoded absolute URL appears under both absurl and
				// webimageurl.
				ctx.SetOutput("webimageurl", value);
			}
			else 
			{
				if (field.Equals("_SourceUrl")) 
				{
					// The source URL is written as received.
					ctx.SetOutput("sourceurl", value);
				}
				else 
				{
					if (field.Equals("File_x0020_Size")) 
					{
						// NormalizeValue drops everything up to the first ";#", so "7;#20480"
						// becomes "20480".
						ctx.SetOutput("filesize", ListItemsOperation.NormalizeValue(value));
					}
					else 
					{
						if (field.Equals("File_x0020_Type")) 
						{
							// The file type is written as received, unlike the size and the
							// comment.
							ctx.SetOutput("filetype", value);
						}
						else 
						{
							if (field.Equals("_CheckinComment")) 
							{
								// Any other field adds nothing beyond the base mapping.
								ctx.SetOutput("checkincomment", ListItemsOperation.NormalizeValue(value));
							}
						}
					}
				}
			}
		}
	}
}
