/*
 * Lists the lists on a SharePoint site, filtered by a name mask and a list type. Gm stores the
 * inputs, creates an Sy client that reports back through Sx, and calls T. While T runs, the client
 * calls t for the lists it reports, and t adds a ListInfo for each match to results. Only after T
 * returns and JiL.E has run does Gm write the collected lists to the call's output through
 * WriteList. The other Sx callbacks do nothing.
 */
namespace rso150C
{
	using System;
	using System.Threading;
	
	using System.Xml.Serialization;
	using System.Security.Cryptography;
	
	using Microsoft.VisualBasic;

	internal class JtJ : St, Sx
	{
		/// <summary>
		/// Returns the description of inputs and outputs; the allowed listtype values are JiL.cka
		/// followed by ALL.
		/// </summary>
		public string tB()
		{
			return("<rsb:info desc='Lists all the lists on a SharePoint site.'>" + JPw.M(JiL.g) + JiL.J + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=mask                     desc='The mask for the name of the lists to returned.' def='*'/><input name=listtype                 desc='The type of lists to be listed. Select ALL to list all lists.'values='" + JiL.cka + ",ALL' def='ALL'/><output name=title                   desc='The title of the list.'/><output name=version                 desc='The version of the list.'/><output name=url                     desc='The default URL of the list.' /><output name=description             desc='The description of the list.' /><output name=emailalias              desc='The email alias of the list.' /><output name=id                      desc='The ID of the list.' /><output name=imageurl                desc='The image URL of the list.' /><output name=itemcount               desc='The number of items in the list.' /><output name=item_deleted            desc='The last time an item was deleted from this list.' /><output name=item_modified           desc='The last time an item was modified from this list.' /><output name=sendtourl               desc='The send-to URL of the list.' /><output name=basetemplate            desc='The base-template of the list.' /><output name=created                 desc='The time when the list was created.' /><output name=allowdeletion           desc='Whether items can be deleted.' /><output name=allowmultiresponses     desc='True to allow multiple responses to the survey.' /><output name=direction               desc='A string that contains LTR if the reading order is left-to-right, RTL if it is right-to-left, or None.' /><output name=enableassignedtoemail   desc='True to enable assigned-to e-mail for the issues list.' /><output name=enableattachments       desc='True to enable attachments to items in the list. Does not apply to document libraries.' /><output name=enablemoderation        desc='True to enable Content Approval for the list.' /><output name=enableversioning        desc='True to enable versioning for the list.' /><output name=hidden                  desc='True to hide the list so that it does not appear on the Documents and Lists page, Quick Launch bar, Modify Site Content page, or Add Column page as an option for lookup fields.' /><output name=multipledatalist        desc='True to specify that the list in a Meeting Workspace site contains data for multiple meeting instances within the site.' /><output name=ordered                 desc='True to specify that the option to allow users to reorder items in the list is available on the Edit View page for the list.' /><output name=showuser                desc='True to specify that names of users are shown in the results of the survey.' /><output name=defaultviewurl          desc='A url to the default view for the list or library.' /></rsb:info>");
		}

		/// <summary>
		/// Kept in a field because t reads further list properties from it while T is still
		/// running.
		/// </summary>
		private Sy client;

		private JAh context;

		/// <summary>
		/// Mask and list type are read from the input at the start of each Gm and consulted by t.
		/// </summary>
		private string mask;

		private string listType;

		/// <summary>
		/// Filled by t during T and cleared at the start of each Gm, so a reused instance does not
		/// repeat earlier lists.
		/// </summary>
		private JVo results = new JVo();

		public void Gm(JAh input)
		{
			this.context = input;
			this.mask = input.St("mask");
			this.listType = input.St("listtype");
			this.client = new Sy((Sx) this);
			JiL.O(input, this.client);
			int element;
			if(JeM.f())
			{
				JeM.uL(input, null);
				this.client.Qj("UsePlatformHTTPClient=true");
			}
			// Clearing must happen before T, since t adds to this list from within that call.
			this.results.Clear();
			// Asks the client to include hidden lists; selection by name and type then happens in
			// t.
			this.client.Qj("IncludeHidden=true");
			try
			{
				this.client.T();
			}
			catch(gi exception)
			{
				JiL.w(input, this.client, exception);
				throw new Jeh(exception);
			}
			JiL.E(input, this.client);
			// Lists are written in the order t added them.
			for(element = 0; element < this.results.N(); element++)
			{
				this.WriteList((ListInfo) this.results.s(element));
			}
		}

		public void Jo(int code, string description)
		{
		}

		/// <summary>
		/// handled is a one-element array carrying JwC.N's result back; if JwC.N throws, handled[0]
		/// keeps its incoming value.
		/// </summary>
		public void o(byte[] data, string text, string text2, string text3, bool[] handled)
		{
			try
			{
				handled[0] = JwC.N(this.context, data, handled[0]);
			}
			catch(Exception)
			{
			}
		}

		public void GF(string message)
		{
		}

		public void n(string text1, string text2, string text3, bool flag, string text5)
		{
		}

		public void x(string text1, string text2, string text3, string text4, string text5)
		{
		}

		public void d(string text1, string text2, string text3, string text4, int number)
		{
		}

		/// <summary>
		/// baseType is turned into text and mapped through JiL.T. A list is kept only when its
		/// title passes JeV.Hx against the mask. Unless listType is exactly ALL, the mapped
		/// template must also equal listType with the same case, and a null template is then
		/// dropped. The remaining properties are read from the client with Ql while this callback
		/// runs.
		/// </summary>
		public void t(string id, int baseType, int flags, string title, string description, string created, string modified, int itemCount, string extra)
		{
			string baseTemplate = JiL.T(string.Concat(baseType));
			if(JeV.Hx(title, this.mask))
			{
				if(!"ALL".Equals(this.listType) && (baseTemplate == null || !baseTemplate.Equals(this.listType)))
				{
					return;
				}
				// Url and DefaultViewUrl both come from the DefaultViewUrl property, and the item
				// count becomes text through string.Concat. The last-deleted, modified and created
				// dates pass through JiL.O. The argument order must match the ListInfo
				// constructor's 25 positional strings.
				ListInfo list = new ListInfo(title, this.client.Ql(JiL.f("Version")), this.client.Ql(JiL.f("DefaultViewUrl")), description, this.client.Ql(JiL.f("EmailAlias")), id, this.client.Ql(JiL.f("ImageUrl")), string.Concat(itemCount), JiL.O(this.client.Ql(JiL.f("LastDeleted"))), JiL.O(modified), this.client.Ql(JiL.f("SendToLocation")), baseTemplate, JiL.O(created), this.client.Ql(JiL.f("AllowDeletion")), this.client.Ql(JiL.f("AllowMultiResponses")), this.client.Ql(JiL.f("Direction")), this.client.Ql(JiL.f("EnableAssignedToEmail")), this.client.Ql(JiL.f("EnableAttachments")), this.client.Ql(JiL.f("EnableModeration")), this.client.Ql(JiL.f("EnableVersioning")), this.client.Ql(JiL.f("Hidden")), this.client.Ql(JiL.f("MultipleDataList")), this.client.Ql(JiL.f("Ordered")), this.client.Ql(JiL.f("ShowUser")), this.client.Ql(JiL.f("DefaultViewUrl")));
				this.results.Add(list);
			}
		}

		public void JU(string text1, string text2)
		{
		}

		public void W(string text1, string text2, string text3, string text4)
		{
		}

		/// <summary>
		/// A null entry writes nothing. Each field goes to its own output name, the URL a second
		/// time as rss:link, and context.tx with title and description closes the entry.
		/// </summary>
		private void WriteList(ListInfo list)
		{
			if(list == null)
			{
				return;
			}
			this.context.tn("title", list.Title);
			this.context.tn("version", list.Version);
			this.context.tn("url", list.Url);
			this.context.tn("rss:link", list.Url);
			this.context.tn("description", list.Description);
			this.context.tn("emailalias", list.EmailAlias);
			this.context.tn("id", list.Id);
			this.context.tn("imageurl", list.ImageUrl);
			this.context.tn("itemcount", list.ItemCount);
			this.context.tn("item_deleted", list.ItemDeleted);
			this.context.tn("item_modified", list.ItemModified);
			this.context.tn("sendtourl", list.SendToUrl);
			this.context.tn("basetemplate", list.BaseTemplate);
			this.context.tn("created", list.Created);
			this.context.tn("allowdeletion", list.AllowDeletion);
			this.context.tn("allowmultiresponses", list.AllowMultiResponses);
			this.context.tn("direction", list.Direction);
			this.context.tn("enableassignedtoemail", list.EnableAssignedToEmail);
			this.context.tn("enableattachments", list.EnableAttachments);
			this.context.tn("enablemoderation", list.EnableModeration);
			this.context.tn("enableversioning", list.EnableVersioning);
			this.context.tn("hidden", list.Hidden);
			this.context.tn("multipledatalist", list.MultipleDataList);
			this.context.tn("ordered", list.Ordered);
			this.context.tn("showuser", list.ShowUser);
			this.context.tn("defaultviewurl", list.DefaultViewUrl);
			this.context.tx(list.Title, list.Description);
		}
	}
}
