/*
 * Checks that the object type is web or list and that a list has an object name, then passes both
 * values to a Vqf client through R. gY sets each result item's rolename by passing userlogin and
 * groupname to LA.LU, then pushes the item. Error handling matches the other operations: a VqD
 * goes to VqM.m, and an RSBException is rethrown.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAs : RSBOperation, WA {
		
		private Vqf client;
		public string Info () {
			string info = "";
			return info;
		}

		public void Exec (RSBContext ctx) {
			string objectName = ctx.GetInput ("objectName");
			string objectType = ctx.GetInput ("objectType");
			// Any object type other than web or list, as tested by LA.NL, fails here with code
			// 07007.
			if (!LA.NL ("web", objectType) && !LA.NL ("list", objectType))
			
			{
				throw new DNf ("07007", "SharePointException", "An ObjectType value must be one of web/list.");
			}
			// An object name is required only for list; for web, objectName is passed on whatever
			// it holds.
			if (LA.Gh (objectName) && LA.NL ("list", objectType))
			
			{
				throw VAB.y ("SharePointException", "An ObjectName must be specified when the ObjectType is list.");
			}
			client = new Vqf (this);
			VqM.y (ctx, client);
			try 
			{
				client.nX (this);
				client.R (objectName, objectType);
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
			item.SetAttr ("rolename", LA.LU (item.GetAttr ("userlogin"), item.GetAttr ("groupname")));
			ctx.PushItem ();
		}
	
	}

}
