/*
 * Lists role definitions through a VqN client and reshapes each result item. Exec makes one
 * request: by user name if that input passes the !LA.Gh check, otherwise by group name, otherwise
 * client.n(). gY copies type and hidden into roletype and ishidden, rewrites the permissions
 * value, and pushes the item.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAJ : RSBOperation, WA {
		
		private VqN client;
		public void Exec (RSBContext ctx) {
			client = new VqN (this);
			VqM.y (ctx, client);
			// When LA.R() holds, the client is switched to the platform HTTP client before any
			// request.
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			// A VqD is handed to VqM.m, while an RSBException is rethrown after VqM.y. VqM.w is
			// reached only when no RSBException escapes.
			try 
			{
				client.nX (this);
				if (!LA.Gh (ctx.GetInput ("username")))
				
				{
					client.KK (ctx.GetInput ("username"));
				}
				else 
				{
					if (!LA.Gh (ctx.GetInput ("groupname")))
					
					{
						client.Ky (ctx.GetInput ("groupname"));
					}
					else 
					{
						client.n ();
					}
				}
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

		public string Info () {
			string info = "";
			return info;
		}

		public void gY (RSBContext ctx) {
			RSBItem item = ctx.GetOutputItem ();
			item.SetAttr ("roletype", item.GetAttr ("type"));
			item.SetAttr ("ishidden", item.GetAttr ("hidden"));
			// Example: basepermissions "FullMask" yields permissions "-1"; any other value is
			// copied unchanged.
			item.SetAttr ("permissions", LA.NL (item.GetAttr ("basepermissions"), "FullMask") ? "-1" : item.GetAttr ("basepermissions"));
			ctx.PushItem ();
		}
	
	}

}
