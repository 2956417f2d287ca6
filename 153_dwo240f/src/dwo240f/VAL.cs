/*
 * Reads the views of one list and emits one item per view with its id, name, default flag, field
 * list and query. Exec requires the list input, then either fetches one view by id through the VEs
 * client or calls client.d(). gY formats each output item. ReadViewAttribute turns the viewfields
 * or query XML stored on the item into a string. listName is kept from Exec so that gY can output
 * it.
 */
using System;
using System.Collections.Generic;
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAL : RSBOperation, WA {
		
		private JAL views = new JAL ();
		private string listName = "";
		public void Exec (RSBContext ctx) {
			this.listName = ctx.GetInput ("list");
			string viewId = ctx.GetInput ("viewid");
			if (LA.Gh (this.listName))
			
			{
				// Without a list the operation stops before any client is created, with code
				// 07007.
				throw new DNf ("07007", "SharePointException", VAB.U ("The List must be specified to return Views."));
			}
			VEs client = new VEs (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			try 
			{
				client.nX (this);
				client.Q (this.listName);
				// When a view id is given, p selects that view and S is called for it; the client
				// is then added to views.
				if (!LA.Gh (viewId))
				
				{
					client.p (viewId);
					client.S ();
					views.Add ((object)client);
				}
				else 
				{
					if (!LA.Gh (this.listName))
					
					{
						client.d ();
					}
				}
				VqM.w (ctx, client);
			}
			catch (Exception ex) 
			{
				VqM.y (ctx, client, ex);
				VqM.m (ctx, ex);
			}
		}

		/// <summary>
		/// Returns null when the attribute fails the LA.Gh check or produces no text. For "query",
		/// the whole result of xml.x() is used. For any other attribute, each /ViewFields/FieldRef
		/// is selected in turn and the gEZ(0) values are joined with commas, so three FieldRefs
		/// give "v1,v2,v3".
		/// </summary>
		private string ReadViewAttribute (RSBItem item, string attribute) {
			JqO builder = new JqO ();
			string value = item.GetAttr (attribute);
			if (LA.Gh (value))
			
			{
				return null;
			}
			AVY xml = new AVY ();
			xml.gEX (value);
			xml.p ();
			if (LA.NL (attribute, "query"))
			
			{
				builder.Pu (xml.x ());
			}
			else 
			{
				int count = xml.G ();
				for (int index = 0; index < count; index++)
				{
					// XPath positions start at 1, so loop index 0 addresses FieldRef[1].
					int position = index + 1;
					if (xml.gLJ ("/ViewFields/FieldRef[" + position + "]"))
					
					{
						xml.gLg ("/ViewFields/FieldRef[" + position + "]");
					}
					// A comma goes before every value except the first.
					if (0 < index)
					
					{
						builder.Pu (",");
					}
					builder.Pu (xml.gEZ (0));
				}
			}
			return LA.Gh (builder.ToString ()) ? null : builder.ToString ();
		}

		public string Info () {
			string info = "";
			return info;
		}

		public void gY (RSBContext ctx) {
			RSBItem item = ctx.GetOutputItem ();
			// The id joins the list input and the view name with "|", e.g. "Tasks|abc".
			ctx.SetOutput ("id", ctx.GetInput ("list") + "|" + item.GetAttr ("name"));
			ctx.SetOutput ("list", this.listName);
			ctx.SetOutput ("viewid", item.GetAttr ("name"));
			ctx.SetOutput ("name", item.GetAttr ("displayname"));
			ctx.SetOutput ("IsDefault", "" + LA.LS (item.GetAttr ("defaultview"), false));
			ctx.SetOutput ("fields", ReadViewAttribute (item, "viewfields"));
			ctx.SetOutput ("query", ReadViewAttribute (item, "query"));
			ctx.PushItem ();
		}
	
	}

}
