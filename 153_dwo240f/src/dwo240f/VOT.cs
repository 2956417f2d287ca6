/*
 * Reads list items through a VqT client and shapes each returned row. Exec turns context inputs
 * into client settings, runs the request, and afterwards adds aliases to the key index for the
 * internalname inputs. The settings cover the target list or library, included fields, view, query
 * options, subfolder, recurrence, item marker, filter, row limit, scope and cookies. gY passes
 * each output item to fC, which renames common ows_ attributes and pushes the item while D is
 * true; the first item's key index is then cached. Subclasses override IN, IB and fC to add
 * columns.
 */
using System;
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOT : RSBOperation, WA {
				
		/// <summary>
		/// -1 means no RowLimit is sent; the value is reset on every Exec.
		/// </summary>
		private int maxResults = -1;
		/// <summary>
		/// Taken from the first output item in gY and reset to null at the start of Exec. It stays
		/// null if gY never runs, and then no aliases are added.
		/// </summary>
		private JAC keyIndex = null;
		private RSBContext context;
		/// <summary>
		/// When true, fC pushes the item itself after mapping it.
		/// </summary>
		public bool D = true;

		public void Exec(RSBContext ctx) {
			context = ctx;
			keyIndex = null;
			VqT client = new VqT (this);
			VqM.y (ctx, client);
			string fields;
			string cookies;
			string folderOption;
			int count;
			string columnName;
			if (LA.R())
			
			{
				LA.TL (ctx, null);
				client.ss ("UsePlatformHTTPClient=true");
			}
			// The list input is used when it passes the !LA.Gh check; otherwise the library input
			// names the target.
			if (!LA.Gh (ctx.GetInput ("list")))
			
			{
				client.p (ctx.GetInput ("library"));
			}
			else 
			{
				client.p (ctx.GetInput ("list"));
			}
			fields = ctx.GetInput ("fields");
			if (!LA.Gh (fields))
			
			{
				// "*" becomes an empty field list. Any other value has its spaces replaced by
				// underscores, e.g. "Due Date,Title" becomes "Due_Date,Title".
				fields = fields.Equals ("*") ? "" : ctx.GetInput ("fields").Replace (" ", "_");
			}
			if (!LA.Gh (ctx.GetInput ("viewid")))
			
			{
				client.ss ("ViewId=" + ctx.GetInput ("viewid"));
			}
			if (!LA.Gh (ctx.GetInput ("queryoptions")))
			
			{
				client.ss ("QueryOptions=" + ctx.GetInput ("queryoptions"));
			}
			if (!LA.Gh (ctx.GetInput ("subfolder")))
			
			{
				client.ss ("Subfolder=" + ctx.GetInput ("subfolder"));
			}
			if (!LA.Gh (ctx.GetInput ("expandrecurrence")))
			
			{
				client.ss ("ExpandRecurrence=" + LA.LS (ctx.GetInput ("expandrecurrence"), false));
			}
			if (!LA.Gh (ctx.GetInput ("itemmarker")))
			
			{
				client.t (LA.Gd (ctx.GetInput ("itemmarker")));
			}
			if (!LA.Gh (ctx.GetInput ("filter")))
			
			{
				client.sm (ctx.GetInput ("filter"));
			}
			maxResults = -1;
			// maxresults is used only when LA.Gh holds for viewid. For example, maxresults "50"
			// then sends RowLimit=50.
			if (!LA.Gh (ctx.GetInput ("maxresults")) && LA.Gh (ctx.GetInput ("viewid")))
			
			{
				maxResults = LA.ja (ctx.GetInput ("maxresults"));
			}
			if (maxResults != -1)
			
			{
				client.ss ("RowLimit=" + maxResults);
			}
			// The current HttpCookies value is read here and written back inside the try, just
			// before the request.
			cookies = client.ss ("HttpCookies");
			client.ss ("IncludedFields=" + fields);
			if (!LA.Gh (ctx.GetInput ("folderoption")))
			
			{
				// The value is compared in lower case. filesonly sets Scope=FilesOnly, recursive
				// and recursiveall set their own scopes, and filesandfolders or any other text
				// sets no scope.
				folderOption = VqM.o("folderoption", ctx, "RecursiveAll").ToLower ();
				if (folderOption.Equals ("filesonly"))
				
				{
					client.ss ("Scope=FilesOnly");
				}
				else if (!folderOption.Equals ("filesandfolders"))
				{
					if(folderOption.Equals ("recursive"))
					
					{
						client.ss ("Scope=Recursive");
					}
					else 
					{
						if (folderOption.Equals ("recursiveall"))
						
						{
							client.ss ("Scope=RecursiveAll");
						}
					}
				}
			}
			try 
			{
				if (!LA.Gh (cookies))
				
				{
					client.ss ("HttpCookies=" + cookies);
				}
				// The ListItemCollectionPositionNext path is registered with the client under the
				// name itemmarker before client.l runs.
				client.nX (this);
				((VJX)client).v("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data@ListItemCollectionPositionNext", "itemmarker");
				client.l ();
				VqM.w (ctx, client);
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
			// For each internalname input whose ows_-prefixed, lower-cased key exists in the
			// cached index, the plain lower-cased name is added through keyIndex.j with the value
			// keyIndex.S returns for that key. For example, "Title" links "title" to the entry for
			// "ows_title".
			count = context.GetInputCount ("internalname");
			if (keyIndex != null)
			
			{
				for (int index = 0; index < count; index++)
				{
					columnName = "ows_" + context.GetInput ("internalname", index);
					if (!LA.Gh (context.GetInput ("internalname", index)) && keyIndex.ContainsKey ((object)columnName.ToLower()))
					
					{
						keyIndex.j (context.GetInput ("internalname", index).ToLower (), keyIndex.S (columnName.ToLower ()));
					}
				}
			}
		}

		public string Info () {
			string info = "";
			return info;
		}

		protected internal virtual string IB () {
			string result = "";
			return result;
		}

		protected internal virtual string IN () {
			string result = "";
			return result;
		}

		/// <summary>
		/// Returns value unchanged when LA.Gh holds for it or it contains no ";#". Otherwise it
		/// returns JqD.H of the value and the position just after the first ";#": for "3;#Report",
		/// ";#" is at 1, so JqD.H receives 3.
		/// </summary>
		internal static string a (string value) {
			int index;
			string result;
			if (LA.Gh (value))
			
			{
				result = value;
			}
			else 
			{
				index = value.IndexOf (";#");
				if (0 <= index)
				
				{
					value = JqD.H (value, index + 2);
				}
				result = value;
			}
			return result;
		}

		/// <summary>
		/// The item is mapped, and possibly pushed, first; then only the first item's key index is
		/// cached.
		/// </summary>
		public void gY (RSBContext ctx) {
			this.fC (ctx);
			if (keyIndex == null)
			
			{
				keyIndex = (JAC)ctx.GetOutputItem ().GetKeyIndex ();
			}
		}

		/// <summary>
		/// Copies ows_ attributes to friendlier names and turns the numeric moderation status into
		/// text.
		/// </summary>
		public virtual void fC (RSBContext ctx) {
			RSBItem item = ctx.GetOutputItem ();
			item.SetAttr ("modifiedby", item.GetAttr ("ows_editor"));
			item.SetAttr ("createdby", item.GetAttr ("ows_author"));
			item.SetAttr ("version", item.GetAttr ("ows__uiversionstring"));
			item.SetAttr ("absurl", item.GetAttr ("ows_encodedabsurl"));
			item.SetAttr ("id", item.GetAttr ("ows_id"));
			int status;
			if (!LA.Gh (item.GetAttr ("ows__moderationstatus")))
			
			{
				// LA.LQ receives the status and -1. A result of 0, 1 or 2 becomes Approved,
				// Rejected or Pending; any other number leaves moderationstatus unset.
				status = LA.LQ (item.GetAttr ("ows__moderationstatus"), -1);
				if (status == 0)
				
				{
					item.SetAttr ("moderationstatus", "Approved");
				}
				else 
				{
					if (status == 1)
					
					{
						item.SetAttr ("moderationstatus", "Rejected");
					}
					else 
					{
						if (status == 2)
						
						{
							item.SetAttr ("moderationstatus", "Pending");
						}
					}
				}
			}
			if (D)
			
			{
				ctx.PushItem ();
			}
		}
	
	}

}
