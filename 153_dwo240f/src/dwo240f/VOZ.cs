/*
 * Reads, with a REST GET, the role assignments of a list, or of one item when an item id is given.
 * Each assignment becomes an output item with its principal id and the deferred URLs of its member
 * and role definition bindings. Exec requires the list name. A VAY handler collects errors from
 * the VAh client, and Exec throws them after the call. fP writes one entry to the context saved by
 * Exec.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOZ : RSBOperation, VOM {
		
		private RSBContext context;
		public void Exec (RSBContext ctx) {
			context = ctx;
			VAY handler = new VAY (this, false);
			VAh client = new VAh (ctx, handler);
			client.U ();
			string listName = ctx.GetInput ("listname");
			string itemId = ctx.GetInput ("itemid");
			string url;
			if (LA.Gh (listName))
			
			{
				throw VAB.y ("SharePointException", "An list name must be specified.");
			}
			// When LA.Gh holds for itemId, the list's own role assignments are read. Otherwise an
			// items('{1}') segment is inserted, e.g. list "Docs" and item "5" give
			// .../getbytitle('Docs')/items('5')/roleassignments.
			if (LA.Gh (itemId))
			
			{
				string format = client.e () + "/lists/getbytitle('{0}')/roleassignments";
				string[] args = new string[1];
				args[0] = listName;
				url = LA.EV (format, client.fZ (args));
			}
			else 
			{
				string format = client.e () + "/lists/getbytitle('{0}')/items('{1}')/roleassignments";
				string[] args = new string[2];
				args[0] = listName;
				args[1] = itemId;
				url = LA.EV (format, client.fZ (args));
			}
			client.i (ctx, url, "GET", null);
			if (handler.b () != null)
			
			{
				throw handler.b ();
			}
		}

		public string Info () {
			string info = "";
			return info;
		}

		public void fP (VAX entry) {
			for (int index = 0; index < entry.d.m (); index++)
			{
				string name = (string)entry.d.m (index);
				object value = entry.v.m (index);
				if (LA.NL ("principalid", name))
				
				{
					context.SetOutput ("principalid", (string)value);
				}
				else 
				{
					if (LA.NL ("member", name))
					
					{
						// member and roledefinitionbindings hold nested VAX entries; only their y
						// value is written out.
						context.SetOutput ("memberdeferred", ((VAX)value).y);
					}
					else 
					{
						if (LA.NL ("roledefinitionbindings", name))
						
						{
							context.SetOutput ("roledefinitionbindingsdeferred", ((VAX)value).y);
						}
					}
				}
			}
			context.PushItem ();
		}
	
	}

}
