/*
 * Specialises the Jii list-item query for picture libraries, adding image URL, source URL, file
 * size, file type and check-in comment outputs to Jii's shared field mapping.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class Jtx : Jii, St
	{
		/// <summary>
		/// Description returned through tB, listing the image-specific outputs.
		/// </summary>
		protected internal override System.String Qn()
		{
			return("<rsb:info desc='Lists the pictures in a picture library.'>" + JPw.M(JiL.g) + JiL.J + JiL.o + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\t  desc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder       desc='The subfolder url of the list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/><input name=filter          desc='The filter used to search the items. Use CAML query string.'/>" + "<input name=maxresults      desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' />" + "<output name=title          desc='The title of the item.'/><output name=id             desc='The ID of the item.' /><output name=modifiedby     desc='The person who modified the image.'/><output name=createdby      desc='The person who created the image.'/><output name=created        desc='The date when the image was created.'/><output name=modified       desc='The date when the image was modified.'/><output name=version        desc='The version of the image.'/><output name=contenttype    desc='The content type of the image.'/><output name=webimageurl    desc='The web image URL.' /><output name=filesize       desc='The file size of the image.' /><output name=filetype       desc='The file type of the image.' /><output name=checkincomment desc='The comments, if any, added to the image when it was checked in.' /><output name=sourceurl      desc='The source URL of the image.' /></rsb:info>");
		}
		
		/// <summary>
		/// Names the source URL, size, type and check-in comment fields that Je below maps.
		/// </summary>
		protected internal override System.String Qx()
		{
			System.String text = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";
			return text;
		}
		
		/// <summary>
		/// The base mapping runs first, so EncodedAbsUrl is written twice: as absurl by Jii.Je and
		/// as webimageurl here. The checks here use the original, case-sensitive name. Size and
		/// check-in comment pass through StripLookupId, while source URL and file type are written
		/// as received.
		/// </summary>
		protected internal override void Je(JAh output, System.String name, System.String value)
		{
			base.Je(output, name, value);
			if(name.Equals("EncodedAbsUrl"))
			{
				output.tn("webimageurl", value);
			}
			else if(name.Equals("_SourceUrl"))
			{
				output.tn("sourceurl", value);
			}
			else if(name.Equals("File_x0020_Size"))
			{
				output.tn("filesize", Jii.StripLookupId(value));
			}
			else if(name.Equals("File_x0020_Type"))
			{
				output.tn("filetype", value);
			}
			else if(name.Equals("_CheckinComment"))
			{
				output.tn("checkincomment", Jii.StripLookupId(value));
			}
		}
	}
}
