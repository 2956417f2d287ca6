/*
 * Lists users through a VqN client, with optional group and role settings, and reshapes each
 * result item. Exec adds UserGroup= and UserRole= options only for inputs that pass the !LA.Gh
 * check, then calls client.nX and client.e. gY copies isdomaingroup to isindomaingroup and sid to
 * securityid, then pushes the item.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAq : RSBOperation, WA {
		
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
				if (!LA.Gh (ctx.GetInput ("group")))
				
				{
					// These options are set before client.nX and client.e are called, so the
					// request made by those calls can use them.
					client.ji ("UserGroup=" + ctx.GetInput ("group"));
				}
				if (!LA.Gh (ctx.GetInput ("role")))
				
				{
					client.ji ("UserRole=" + ctx.GetInput ("role"));
				}
				client.nX (this);
				client.e ();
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
			item.SetAttr ("isindomaingroup", item.GetAttr ("isdomaingroup"));
			// securityid is set only when sid passes the !LA.Gh check; otherwise the item keeps
			// whatever attributes it already had.
			if (!LA.Gh (item.GetAttr ("sid")))
			
			{
				item.SetAttr ("securityid", item.GetAttr ("sid"));
			}
			ctx.PushItem ();
		}
	
	}

}
