/*
 * Runs a list-item query against a SharePoint list or library and turns each returned row into
 * output fields. Gm reads the call's inputs and sets them on an SL client, which reports back to
 * this object through SJ. It then sends the request and parses the raw SOAP response with a JwA
 * result writer. A JVg template tells that writer which row attributes map to which output names.
 * tB publishes the operation's description through the virtual Qn, and Je maps one SharePoint
 * field name to an output name; subclasses override Qn, Qx and Je for their own list kinds.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class Jii : St, SJ
	{
		/// <summary>
		/// Row limit for the current request; -1 means no RowLimit setting is sent. Gm resets it on
		/// every call.
		/// </summary>
		private int rowLimit = -1;

		/// <summary>
		/// Input of the running call, kept so the W callback can hand received data to JwC.N along
		/// with it.
		/// </summary>
		private JAh context;

		/// <summary>
		/// All settings must be applied before client.j() sends the request. The response is read
		/// only after JiL.q has run on the client. A gi failure is reported through JiL.K and
		/// rethrown wrapped in Jeh.
		/// </summary>
		public void Gm(JAh input) 
		{
			this.context = input;
			SL client = new SL((SJ) this);
			JwA vWB_Rss20XmlResultSettings = new JwA(input);
			SQ sQ = new SQ();
			string response = "";
			JiL.D(input, client);
			if(JeM.f())
			{
				JeM.uL(input, null);
				client.rT("UsePlatformHTTPClient=true");
			}
			// An empty list input falls back to the library input, so the same operation serves
			// both lists and libraries.
			if(JeM.fa(input.St("list")))
			{
				client.c(input.St("library"));
			}
			else
			{
				client.c(input.St("list"));
			}
			// "*" becomes an empty field list; otherwise spaces turn into underscores, so "Title,
			// File Type" becomes "Title,_File_Type".
			string defaultValue = input.St("fields").Equals("*")?"":input.St("fields").Replace(" ","_");
			if(!JeM.fa(input.St("viewid")))
			{
				client.rT("ViewId=" + input.St("viewid"));
			}
			if(!JeM.fa(input.St("queryoptions")))
			{
				client.rT("QueryOptions=" + input.St("queryoptions"));
			}
			if(!JeM.fa(input.St("subfolder")))
			{
				client.rT("Subfolder=" + input.St("subfolder"));
			}
			if(!JeM.fa(input.St("expandrecurrence")))
			{
				client.rT("ExpandRecurrence=" + input.St("expandrecurrence"));
			}
			// nextpage takes precedence; itemmarker is used only when nextpage is empty, and no
			// marker is set when both are empty.
			string nextPage = JeM.fa(input.St("nextpage")) ? input.St("itemmarker") : input.St("nextpage");
			if(!JeM.fa(nextPage))
			{
				client.h(JeM.fK(nextPage));
			}
			if(!JeM.fa(input.St("filter")))
			{
				client.rf(input.St("filter"));
			}
			this.rowLimit = -1;
			// maxresults is honoured only without a viewid; e.g. maxresults=50 with no viewid
			// sends RowLimit=50, while any viewid leaves rowLimit at -1.
			if(!JeM.fa(input.St("maxresults")) && JeM.fa(input.St("viewid")))
			{
				this.rowLimit = JeM.fj(input.St("maxresults"));
			}
			if(this.rowLimit != -1)
			{
				client.rT("RowLimit=" + this.rowLimit);
			}
			// The HttpCookies value is read here and reapplied inside the try just before sending,
			// but only when it is not empty.
			string text = client.rT("HttpCookies");
			client.rT("IncludedFields=" + defaultValue);
			// Matching is case-insensitive; FilesAndFolders and any unrecognised value set no
			// Scope at all.
			if(!JeM.fa(input.St("folderoption")))
			{
				string text2 = input.St("folderoption").ToLower();
				if(text2.Equals("filesonly"))
				{
					client.rT("Scope=FilesOnly");
				}
				else if(!text2.Equals("filesandfolders"))
				{
					if(text2.Equals("recursive"))
					{
						client.rT("Scope=Recursive");
					}
					else if(text2.Equals("recursiveall"))
					{
						client.rT("Scope=RecursiveAll");
					}
				}
			}
			try
			{
				client.rT("ParseResponse=false");
				if(!JeM.fa(text))
				{
					client.rT("HttpCookies=" + text);
				}
				client.j();
				JiL.q(input, client);
				// The raw SOAP text is read back from the client and parsed below.
				response = client.rT("SOAPResponse");
			}
			catch(gi exception)
			{
				JiL.K(input, client, exception);
				throw new Jeh(exception);
			}
			JVg vWB_FilterTemplate = new JVg();
			int num = this.context.SC("internalname");
			// Each internalname input value X maps the row attribute ows_X to the output name
			// sps:X; e.g. Title maps row@ows_Title to sps:Title.
			for(int i = 0; i < num; i++)
			{
				string value = "ows_" + this.context.tW("internalname", i);
				vWB_FilterTemplate.Y("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data/row@" + value, value.Replace("ows_","sps:"));
			}
			// The paging marker is mapped to itemmarker only when there is no viewid, the same
			// condition that governs RowLimit above.
			if(JeM.fa(input.St("viewid")))
			{
				vWB_FilterTemplate.Y("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data@ListItemCollectionPositionNext", "itemmarker");
			}
			vWB_Rss20XmlResultSettings.N(vWB_FilterTemplate, "/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data/row", false);
			vWB_Rss20XmlResultSettings.I(response);
			vWB_Rss20XmlResultSettings.Ri();
		}

		/// <summary>
		/// Returns Qn, so a subclass that overrides Qn changes what this returns.
		/// </summary>
		public string tB()
		{
			return Qn();
		}

		protected internal virtual System.String Qn()
		{
			return("<rsb:info desc='Lists all the items in a list on a SharePoint site.'>" + JPw.M(JiL.g) + JiL.J + JiL.o + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=fields    \t\tdesc='Comma separated list of item fields that should be included in the results. Use \"*\" to list all available fields.'/><input name=filter        desc='The filter used to search the items. Use CAML query string.'/><input name=queryoptions  desc='The full QueryOptions element to submit to SharePoint.'/><input name=subfolder     desc='The subfolder url of the specified list. This must contain the path to the folder which will include the List value. For instance \"List1/SubFolder1\". Set to \"*\" to get all.'/><input name=maxresults    desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=expandrecurrence    desc='Wheter or not to expand recurrence on calendar events. Enter either true or false.' default='False' /><input name=nextpage      desc='The next page token of this page.' /><input name=folderoption  desc='How to handle folders. Use either FilesOnly, FilesAndFolders, Recursive, or RecursiveAll.' default='RecursiveAll' /><input name=viewid        desc='An optional view id to specify when retrieving data.' /><input name=internalname# desc='The internal names of the attributes for the item.' /><output name=title        desc='The title of the item.'/><output name=id           desc='The ID of the item.' /><output name=modifiedby   desc='The person who modified the item.'/><output name=createdby    desc='The person who created the item.'/><output name=created      desc='The date when the item was created.'/><output name=modified     desc='The date when the item was modified.'/><output name=version      desc='The version of the item.'/><output name=contenttype  desc='The content type of the item.'/><output name=moderationstatus  desc='The moderation status of the item.'/><output name=nextpage      desc='The next page token of current result page.' /></rsb:info>");
		}
		
		protected internal virtual System.String Qx()
		{
			System.String text = "";
			return text;
		}
		
		/// <summary>
		/// Compares the lowercased name against known field names; unmatched names write nothing. A
		/// _moderationstatus of 0, 1 or 2 becomes Approved, Rejected or Pending, and any other
		/// value writes nothing. Editor and Author values pass through StripLookupId. The
		/// lowercasing changes only this method's copy of name, so overrides still see the original
		/// case.
		/// </summary>
		protected internal virtual void Je(JAh output, System.String name, System.String value)
		{
			name = name.ToLower();
			if(name.Equals("id"))
			{
				output.tn("id", value);
			}
			else if(name.Equals("title"))
			{
				output.tn("title", value);
			}
			else if(name.Equals("editor"))
			{
				output.tn("modifiedby", StripLookupId(value));
			}
			else if(name.Equals("author"))
			{
				output.tn("createdby", StripLookupId(value));
			}
			else if(name.Equals("created"))
			{
				output.tn("created", value);
			}
			else if(name.Equals("modified"))
			{
				output.tn("modified", value);
			}
			else if(name.Equals("_uiversionstring"))
			{
				output.tn("version", value);
			}
			else if(name.Equals("contenttype"))
			{
				output.tn("contenttype", value);
			}
			else if(name.Equals("encodedabsurl"))
			{
				output.tn("absurl", value);
			}
			else if(name.Equals("_moderationstatus"))
			{
				if(value.Equals("0"))
				{
					output.tn("moderationstatus", "Approved");
				}
				else if(value.Equals("1"))
				{
					output.tn("moderationstatus", "Rejected");
				}
				else if(value.Equals("2"))
				{
					output.tn("moderationstatus", "Pending");
				}
			}
		}
		
		/// <summary>
		/// HB, Jd, v and Hz are SJ callbacks that take no action here.
		/// </summary>
		public void HB(System.String message)
		{
		}
		
		public void Jd(int code, System.String description)
		{
		}
		
		public void v(int code, System.String text, System.String text2, System.String text3)
		{
		}
		
		/// <summary>
		/// handled is a one-element array so that JwC.N's result can be passed back to the caller;
		/// if JwC.N throws, handled[0] keeps its incoming value.
		/// </summary>
		public void W(byte[] data, System.String text, System.String text2, System.String text3, bool[] handled)
		{
			try
			{
				handled[0] = JwC.N(this.context, data, handled[0]);
			}
			catch(System.Exception)
			{
			}
		}
		
		public void Hz(System.String message)
		{
		}
		
		/// <summary>
		/// A value that JeM.fa reports as empty is returned unchanged, as is text without ;#.
		/// Otherwise the position just past the first ;# goes to JoA.N; for "5;#abc" the index is
		/// 1, so JoA.N receives 3.
		/// </summary>
		internal static System.String StripLookupId(System.String value)
		{
			if(JeM.fa(value))
			{
				return value;
			}
			int num = value.IndexOf(";#");
			if(num >= 0)
			{
				value = JoA.N(value, num + 2);
			}
			return value;
		}
	}
}
