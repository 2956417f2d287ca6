/*
 * Fetches the role definition bindings of one role assignment with a REST GET and turns each
 * parsed entry into an output item. Exec uses the RoleDefinitionBindingsDeferred input as the URL,
 * or builds one from the list name, principal id and optional item id when LA.Gh holds for that
 * input. The request goes through a VAh client paired with a VAY handler built on this object. fP,
 * the VOM method, writes one entry's fields to the context saved by Exec, so Exec must run before
 * fP.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VAD : RSBOperation, VOM {
		
		/// <summary>
		/// Set in Exec so that fP, which receives only an entry, can write outputs and push items
		/// on the same context.
		/// </summary>
		private RSBContext context;
		public void Exec (RSBContext ctx) {
			context = ctx;
			VAY handler = new VAY (this, false);
			VAh client = new VAh (ctx, handler);
			client.U ();
			string url = ctx.GetInput ("RoleDefinitionBindingsDeferred");
			string listName;
			string itemId;
			string principalId;
			if (LA.Gh (url))
			
			{
				listName = ctx.GetInput ("listname");
				itemId = ctx.GetInput ("itemid");
				principalId = ctx.GetInput ("principalId");
				if (LA.Gh (listName))
				
				{
					throw VAB.y ("SharePointException", "An list name must be specified.");
				}
				if (LA.Gh (principalId))
				
				{
					throw VAB.y ("SharePointException", "An RoleAssignment principal id must be specified.");
				}
				// When LA.Gh holds for the item id, the list-level path is used and the item id is
				// left out; otherwise an items('{1}') segment is added. For example, list "Docs"
				// and principal "7" fill {0} and {1} after passing through client.fZ.
				if (LA.Gh (itemId))
				
				{
					string format = client.e () + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/RoleDefinitionBindings";
					string[] args = new string[2];
					args[0] = listName;
					args[1] = principalId;
					url = LA.EV (format, client.fZ (args));
				}
				else 
				{
					string format = client.e () + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/RoleDefinitionBindings";
					string[] args = new string[3];
					args[0] = listName;
					args[1] = itemId;
					args[2] = principalId;
					url = LA.EV (format, client.fZ (args));
				}
			}
			// The GET runs on both paths. An error collected by the handler is thrown after the
			// call instead of being returned.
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
			// entry.d holds names and entry.v holds values at matching positions; names not tested
			// below are skipped.
			for (int index = 0; index < entry.d.m (); index++)
			{
				string name = (string)entry.d.m (index);
				object value = entry.v.m (index);
				VAX permissions;
				string permissionName;
				string permissionValue;
				// BasePermissions holds a nested entry whose High and Low names map to
				// PermissionHigh and PermissionLow.
				if (LA.NL ("BasePermissions", name))
				
				{
					permissions = (VAX)value;
					for (int position = 0; position < permissions.d.m (); position++)
					{
						permissionName = (string)permissions.d.m (position);
						permissionValue = (string)permissions.v.m (position);
						if (LA.NL ("High", permissionName))
						
						{
							context.SetOutput ("PermissionHigh", permissionValue);
						}
						else 
						{
							if (LA.NL ("Low", permissionName))
							
							{
								context.SetOutput ("PermissionLow", permissionValue);
							}
						}
					}
				}
				else 
				{
					if (LA.NL ("id", name))
					
					{
						context.SetOutput ("id", (string)value);
					}
					else 
					{
						if (LA.NL ("name", name))
						
						{
							context.SetOutput ("name", (string)value);
						}
						else 
						{
							if (LA.NL ("description", name))
							
							{
								context.SetOutput ("description", (string)value);
							}
						}
					}
				}
			}
			// The type is set and the item pushed once per call, after all fields are written, so
			// each entry gives exactly one output item.
			context.SetOutput ("type", entry.q);
			context.PushItem ();
		}
	
	}

}
