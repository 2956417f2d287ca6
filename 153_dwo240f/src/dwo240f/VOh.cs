/*
 * Lists the lists of a site, hidden ones included, through a VqY client, and filters them in gY.
 * Exec reads mask and listtype through VqM.o, with "*" and "ALL" passed as the third argument. gY
 * pushes an item only if its title passes Ls.e against mask and its template matches listtype.
 * Items that pass get extra attributes such as url, item_deleted, item_modified and rows@next.
 */
using System;
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOh : RSBOperation, WA {
		
		private VqY client;
		private string mask;
		private string listType;
		private string serverTemplate;
		public string Info () {
			string info = "";
			return info;
		}

		public void Exec (RSBContext ctx) {
			// Stored in fields because gY, not Exec, applies them to each item.
			mask = VqM.o ("mask", ctx, "*");
			listType = VqM.o ("listtype", ctx, "ALL");
			client = new VqY (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			// IncludeHidden=true is set before the request, so hidden lists also reach gY and the
			// filter.
			client.ji ("IncludeHidden=true");
			try 
			{
				client.nX (this);
				client.c ();
			}
			catch (VqD ex) 
			{
				VqM.y (ctx, client, ex);
				VqM.m (ctx, ex);
			}
			catch (RSBException ex) 
			{
				VqM.y (ctx, client, ex);
				throw;
			}
			VqM.w (ctx, client);
		}

		public void gY (RSBContext ctx) {
			RSBItem item = ctx.GetOutputItem ();
			serverTemplate = VqM.m (item.GetAttr ("ServerTemplate"));
			// "ALL" accepts every template; otherwise serverTemplate must be non-null and equal
			// listType exactly. The comparison with "ALL" is case-sensitive, so "all" is compared
			// against templates like any other value.
			if (Ls.e (item.GetAttr ("title"), mask) && ("ALL".Equals (listType) || (null != serverTemplate && serverTemplate.Equals (listType))))
			
			{
				item.SetAttr ("BaseTemplate", VqM.m (item.GetAttr ("ServerTemplate")));
				item.SetAttr ("url", item.GetAttr ("DefaultViewUrl"));
				item.SetAttr ("item_deleted", item.GetAttr ("LastDeleted"));
				item.SetAttr ("item_modified", item.GetAttr ("Modified"));
				item.SetAttr ("SendToUrl", item.GetAttr ("SendToLocation"));
				item.SetAttr ("rows@next", item.GetAttr ("nextpage"));
				ctx.PushItem ();
			}
		}
	
	}

}
