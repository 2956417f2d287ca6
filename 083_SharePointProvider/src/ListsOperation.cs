/*
 * Lists the lists on a SharePoint site, optionally filtered by a name mask and a list type.
 * Execute saves the mask and type, configures a ListsClient with this object as its callback, and
 * requests the list collection with hidden lists included. During that request the client calls
 * OnListRow for each list. Lists that pass both filters become ListInfo objects, which read their
 * remaining properties from the client's current attributes. After the request returns and the
 * exchange is logged, WriteList emits each collected list in arrival order.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;

namespace SharePointProvider
{
	internal class ListsOperation : ActivityBase, IListsCallback 
	{
		
		/// <summary>
		/// Kept in a field because OnListRow reads extra list attributes from it while the request
		/// is still running.
		/// </summary>
		private ListsClient client;
		
		private ActivityContext context;
		
		/// <summary>
		/// The name pattern applied to each list title in OnListRow; it is set from the mask input
		/// on each Execute.
		/// </summary>
		private string mask;
		
		/// <summary>
		/// Either ALL or a template name; it is compared exactly, so its case must match the names
		/// returned by FindListTemplateName.
		/// </summary>
		private string listType;
		
		/// <summary>
		/// Builds the rsb:info description; the listtype values are the known template names plus
		/// ALL, and the default is ALL.
		/// </summary>
		public string Describe() 
		{
			string result;
			result = "<rsb:info desc='Lists all the lists on a SharePoint site.'>" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=mask                     desc='The mask for the name of the lists to returned.' def='*'/><input name=listtype                 desc='The type of lists to be listed. Select ALL to list all lists.'values='" + SharePointConnector.ListTemplateNames + ",ALL' def='ALL'/><output name=title                   desc='The title of the list.'/><output name=version                 desc='The version of the list.'/><output name=url                     desc='The default URL of the list.' /><output name=description             desc='The description of the list.' /><output name=emailalias              desc='The email alias of the list.' /><output name=id                      desc='The ID of the list.' /><output name=imageurl                desc='The image URL of the list.' /><output name=itemcount               desc='The number of items in the list.' /><output name=item_deleted            desc='The last time an item was deleted from this list.' /><output name=item_modified           desc='The last time an item was modified from this list.' /><output name=sendtourl               desc='The send-to URL of the list.' /><output name=basetemplate            desc='The base-template of the list.' /><output name=created                 desc='The time when the list was created.' /><output name=allowdeletion           desc='Whether items can be deleted.' /><output name=allowmultiresponses     desc='True to allow multiple responses to the survey.' /><output name=direction               desc='A string that contains LTR if the reading order is left-to-right, RTL if it is right-to-left, or None.' /><output name=enableassignedtoemail   desc='True to enable assigned-to e-mail for the issues list.' /><output name=enableattachments       desc='True to enable attachments to items in the list. Does not apply to document libraries.' /><output name=enablemoderation        desc='True to enable Content Approval for the list.' /><output name=enableversioning        desc='True to enable versioning for the list.' /><output name=hidden                  desc='True to hide the list so that it does not appear on the Documents and Lists page, Quick Launch bar, Modify Site Content page, or Add Column page as an option for lookup fields.' /><output name=multipledatalist        desc='True to specify that the list in a Meeting Workspace site contains data for multiple meeting instances within the site.' /><output name=ordered                 desc='True to specify that the option to allow users to reorder items in the list is available on the Edit View page for the list.' /><output name=showuser                desc='True to specify that names of users are shown in the results of the survey.' /><output name=defaultviewurl          desc='A url to the default view for the list or library.' /></rsb:info>";
			return result;
		}
		
		public void Execute(ActivityContext ctx) 
		{
			context = ctx;
			// Both filters are captured before the request because OnListRow, which applies them,
			// runs during the request.
			mask = ctx.GetInput("mask");
			listType = ctx.GetInput("listtype");
			client = new ListsClient(this);
			SharePointConnector.ApplySyncConnectionSettings(ctx, client);
			if (PlatformHelper.UsePlatformHttpClient()) 
			{
				PlatformHelper.ConfigurePlatformClient(ctx, null);
				client.Config("UsePlatformHTTPClient=true");
			}
			// Cleared so that lists collected by an earlier Execute on this instance are not
			// emitted again.
			lists.Clear();
			// Hidden lists are requested as well and are not filtered out later; their hidden
			// output carries the flag.
			client.Config("IncludeHidden=true");

			try 
			{
				client.GetListCollection();
			}
			catch (ClientException ex) 
			{
				SharePointConnector.LogSyncExchangeAndError(ctx, client, ex);
				throw new AddressException(ex);
			}
			// The exchange is logged before any rows are written.
			SharePointConnector.LogSyncExchange(ctx, this.client);

			for (int index = 0; index < lists.Size(); index++) 
			{
				WriteList((ListInfo)lists.Get(index));
			}
		}
		
		public void OnStatus(int code, string message) 
		{
		}
		public void OnData(byte[] data, string first, string second, string third, bool[] flags) 
		{
			try 
			{
				// The value returned for this chunk is stored back in flags[0], so the next chunk
				// is processed with it.
				flags[0] = ChunkHandler.Process(context, data, flags[0]);
			}
			catch (Exception) {}
		}
		public void OnWarning(string message) 
		{
		}
		public void OnPrincipalRow(string first, string second, string third, bool flag, string fourth)
        { }
        public void OnExtraRow(string first, string second, string third, string fourth, string fifth) { }
        public void OnCountRow(string first, string second, string third, string fourth, int count) { }

		public void OnListRow(string id, int baseTemplate, int flags, string title, string description, string created, string modified, int itemCount, string extra) 
		{
			// The numeric base template is turned into text and looked up. The name can be null,
			// and a list with a null name is kept only when listType is ALL.
			string templateName = SharePointConnector.FindListTemplateName("" + baseTemplate);
			// Both conditions must hold: the title must match the mask, and either listType is ALL
			// or it equals the template name exactly. When listType is ALL, only the mask decides.
			if ((StringMatcher.Matches(title, mask)) && (("ALL".Equals(listType)) || ((templateName != null) && (templateName.Equals(listType))))) 
			{
				// Arguments follow the ListInfo constructor order. Version, email alias, image URL
				// and the flag properties come from the client's current attributes, and url and
				// defaultviewurl both come from DefaultViewUrl. The item count becomes decimal
				// text, and the created, modified and last-deleted dates pass through
				// ConvertSharePointDate. basetemplate receives the template name, not its number.
				ListInfo info = new ListInfo(title, this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("Version")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("DefaultViewUrl")), description, this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("EmailAlias")), id, this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("ImageUrl")), "" + ((long) itemCount), SharePointConnector.ConvertSharePointDate(this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("LastDeleted"))), SharePointConnector.ConvertSharePointDate(modified), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("SendToLocation")), templateName, SharePointConnector.ConvertSharePointDate(created), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("AllowDeletion")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("AllowMultiResponses")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("Direction")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("EnableAssignedToEmail")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("EnableAttachments")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("EnableModeration")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("EnableVersioning")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("Hidden")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("MultipleDataList")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("Ordered")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("ShowUser")), this.client.GetAttribute(SharePointConnector.BuildXPathAttributeSelector("DefaultViewUrl")));
				lists.Add(info);
			}
		}
		public void OnTag(string first, string second) 
		{
		}
		public void OnUnused(string first, string second, string third, string fourth) 
		{
		}
		
		private void WriteList(ListInfo list) 
		{
			// Null entries are skipped without writing a row.
			if (list == null) 
			{
				return ;
			}
			context.SetOutput("title", list.Title);
			context.SetOutput("version", list.Version);
			context.SetOutput("url", list.Url);
			// The URL is written a second time as rss:link.
			context.SetOutput("rss:link", list.Url);
			context.SetOutput("description", list.Description);
			context.SetOutput("emailalias", list.EmailAlias);
			context.SetOutput("id", list.Id);
			context.SetOutput("imageurl", list.ImageUrl);
			context.SetOutput("itemcount", list.ItemCount);
			context.SetOutput("item_deleted", list.ItemDeleted);
			context.SetOutput("item_modified", list.ItemModified);
			context.SetOutput("sendtourl", list.SendToUrl);
			context.SetOutput("basetemplate", list.BaseTemplate);
			context.SetOutput("created", list.Created);
			context.SetOutput("allowdeletion", list.AllowDeletion);
			context.SetOutput("allowmultiresponses", list.AllowMultiResponses);
			context.SetOutput("direction", list.Direction);
			context.SetOutput("enableassignedtoemail", list.EnableAssignedToEmail);
			context.SetOutput("enableattachments", list.EnableAttachments);
			context.SetOutput("enablemoderation", list.EnableModeration);
			context.SetOutput("enableversioning", list.EnableVersioning);
			context.SetOutput("hidden", list.Hidden);
			context.SetOutput("multipledatalist", list.MultipleDataList);
			context.SetOutput("ordered", list.Ordered);
			context.SetOutput("showuser", list.ShowUser);
			context.SetOutput("defaultviewurl", list.DefaultViewUrl);
			// Ends the item with the title and description, rather than with PushRow as the group
			// and role operations do.
			context.PushItem(list.Title, list.Description);
		}

		/// <summary>
		/// OnListRow fills this during the request, and Execute emits its contents afterwards.
		/// </summary>
		private ObjectList lists = new ObjectList();
	}
}
