/*
 * Specialises the Jii list-item query for document libraries. It keeps Jii's request and parsing
 * flow and changes only three things: the published description, the extra field names, and the
 * mapping of file-related fields to outputs.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;
	
	internal class Jit : Jii, St
	{
		/// <summary>
		/// Description returned through tB; it uses JiL.U where Jii uses JiL.o and adds file
		/// outputs such as filename, filesize and checkedoutto.
		/// </summary>
		protected internal override System.String Qn()
		{
			return("<rsb:info desc='Lists all the documents and folders in a library on a SharePoint site.'>" + JPw.M(JiL.g) + JiL.J + JiL.U + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\t  desc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=subfolder       desc='The subfolder url of the document library. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Default \"*\" means get all.' default='*'/>" + "<input name=maxresults      desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' />" + "<output name=title          desc='The title of the item.'/><output name=id             desc='The ID of the item.' /><output name=modifiedby     desc='The person who modified the document.'/><output name=createdby      desc='The person who created the document.'/><output name=created        desc='The date when the document was created.'/><output name=modified       desc='The date when the document was modified.'/><output name=version        desc='The version of the document.'/><output name=contenttype    desc='The content type of the document.'/><output name=filename       desc='The name of the document.' /><output name=filesize       desc='The file size of the document.' /><output name=filetype       desc='The file type (extension) of the document.' /><output name=checkincomment desc='The comments, if any, added to the dcoument when it was checked in.' /><output name=checkedoutto   desc='The person, if any, the document has been checked out by.' /></rsb:info>");
		}

		/// <summary>
		/// Begins with a comma and names the size, type, checkout user and check-in comment fields
		/// that Je below maps.
		/// </summary>
		protected internal override System.String Qx()
		{
			System.String text = ",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";
			return text;
		}
		
		/// <summary>
		/// The base mapping runs first, so shared fields such as title and id are still written.
		/// The checks below compare the original, case-sensitive name, so FileLeafRef matches but
		/// fileleafref does not. Filename, size, check-in comment and checkout user pass through
		/// StripLookupId. That means a value containing ;# is handed to JoA.N from just past the
		/// ;#, while file type is written as received.
		/// </summary>
		protected internal override void Je(JAh output, System.String name, System.String value)
		{
			base.Je(output, name, value);
			if(name.Equals("FileLeafRef"))
			{
				output.tn("filename", Jii.StripLookupId(value));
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
			else if(name.Equals("CheckoutUser"))
			{
				output.tn("checkedoutto", Jii.StripLookupId(value));
			}
		}
	}
}
