/*
 * Calls a VqN client with the user name through KQ when that input passes the !LA.Gh check, and
 * otherwise calls p. Each result item is then marked with ownertype "user" or "group". A VqD is
 * reported through VqM.m, while an RSBException is rethrown after VqM.y.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOI : RSBOperation, WA {
		
		private VqN client;
		public void Exec (RSBContext ctx) {
			client = new VqN (this);
			VqM.y (ctx, client);
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ji ("UsePlatformHTTPClient=true");
			}
			try 
			{
				client.nX (this);
				if (!LA.Gh (ctx.GetInput ("username")))
				
				{
					client.KQ (ctx.GetInput ("username"));
				}
				else 
				{
					client.p ();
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
			// ownerisuser and false are passed to LA.LS; a true result gives "user" and anything
			// else gives "group".
			item.SetAttr ("ownertype", LA.LS(item.GetAttr ("ownerisuser"), false) ? "user" : "group");
			ctx.PushItem ();
		}
	
	}

}
