/*
 * Lists the documents and folders of a library by reusing the list-item listing and overriding its
 * description, extra-field and field-mapping hooks. BuildDescription declares the library inputs
 * and the file outputs. ExtraFields names the file size, file type, checkout and check-in comment
 * columns. MapField first applies the base mapping for common columns and then adds the
 * file-specific outputs.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class LibraryItemsOperation : ListItemsOperation, ActivityBase 
	{
		protected internal override string BuildDescription() 
		{
			string result;
			result = "<rsb:info desc='Lists all the documents and folders in a library on a SharePoint site.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.LibraryInputDefinition + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\t  desc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder       desc='The subfolder url of the document library. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/><input name=maxresults      desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><output name=title          desc='The title of the item.'/><output name=id             desc='The ID of the item.' /><output name=modifiedby     desc='The person who modified the document.'/><output name=createdby      desc='The person who created the document.'/><output name=created        desc='The date when the document was created.'/><output name=modified       desc='The date when the document was modified.'/><output name=version        desc='The version of the document.'/><output name=contenttype    desc='The content type of the document.'/><output name=filename       desc='The name of the document.' /><output name=filesize       desc='The file size of the document.' /><output name=filetype       desc='The file type (extension) of the document.' /><output name=checkincomment desc='The comments, if any, added to the dcoument when it was checked in.' /><output name=checkedoutto   desc='The person, if any, the document has been checked out by.' /></rsb:info>";
			return result;
		}
		
		protected internal override string ExtraFields() 
		{
			// The value starts with a comma; appended to "Title" it gives
			// "Title,File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment".
			string result = ",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";
			return result;
		}
		
		protected internal override void MapField(ActivityContext ctx, string field, string value) 
		{
			// The base call gets the same field and value and lowercases only its own copy, so
			// common columns such as ID or Editor are still written there. The comparisons below
			// are case-sensitive and need the exact internal names.
			base.MapField(ctx, field, value);
			if (field.Equals("FileLeafRef")) 
			{
				// NormalizeValue drops everything up to and including the first ";#", so
				// "5;#report.docx" becomes "report.docx".
				ctx.SetOutput("filename", ListItemsOperation.NormalizeValue(value));
			}
			else 
			{
				if (field.Equals("File_x0020_Size")) 
				{
					ctx.SetOutput("filesize", ListItemsOperation.NormalizeValue(value));
				}
				else 
				{
					if (field.Equals("File_x0020_Type")) 
					{
						// The file type is written as received, without NormalizeValue.
						ctx.SetOutput("filetype", value);
					}
					else 
					{
						if (field.Equals("_CheckinComment")) 
						{
							ctx.SetOutput("checkincomment", ListItemsOperation.NormalizeValue(value));
						}
						else 
						{
							// A field that matches none of these names adds nothing beyond what
							// the base mapping already wrote.
							if (field.Equals("CheckoutUser")) 
							{
								ctx.SetOutput("checkedoutto", ListItemsOperation.NormalizeValue(value));
							}
						}
					}
				}
			}
		}
	}
}
