/*
 * Creates or updates a shared link on a Box file, folder or web link. Exec picks the endpoint from
 * ItemType and appends the ItemId read from the output item. It then fills a GR body under
 * /json/shared_link from the output columns in outputColumnNamesSharedLink. The body is sent
 * through jQ, and the reply goes to a Gj client with this as callback, so jt can strip attributes
 * before Success is pushed.
 */
using System;
using MelmeTro;
using dwo230R;

namespace dwo230R
{
 	internal class jsB : RSBOperation, Qx
	{
		public void Exec(RSBContext context)
		{
				RSBItem item = context.CreateItem();
				KK.BU(context.GetInputItem(), item, false);

				GR j = new GR();
				j.S("/json", "shared_link", GG.Q);

				jO hWebRequest = new jO(item, Wa.Qb(context));
				hWebRequest.X("Bearer " + item.GetAttr("accesstoken"));
				string id = context.GetOutputItem().GetAttr("ItemId");
				string asUserId = context.GetInput("AsUserId");

				// ItemType and Collaborators are fields because AddColumnsToOrderRequest reads
				// them, so both must be set before the column loop runs.
				ItemType=context.GetInput("ItemType");
				
				string itemEndPoint;
				// Anything that is neither folder nor bookmark, including a missing ItemType, goes
				// to the files endpoint.
				if (KK.Rd(ItemType, "folder"))
					itemEndPoint = folderEndPoint;
				else if (KK.Rd(ItemType, "bookmark"))
					itemEndPoint = webLinkEndPoint;
				else
					itemEndPoint = fileEndPoint;

				hWebRequest.FW(itemEndPoint + id);
				

				Collaborators = KK.Rd(context.GetOutputItem().GetAttr("access"), "collaborators");

				if (!KK.aG(asUserId))
				 	hWebRequest.C("As-User", asUserId);
				 
				// When access is collaborators, can_download is skipped here;
				// AddColumnsToOrderRequest also checks Collaborators.
				foreach (string sharedlinkColumnName in outputColumnNamesSharedLink){
				 	if(KK.Rd(sharedlinkColumnName, "can_download") && Collaborators) continue;
						
					this.AddColumnsToOrderRequest(j, "/json/shared_link/" + sharedlinkColumnName, context.GetOutputItem().GetAttr(sharedlinkColumnName));
				}

				// Request
				hWebRequest.VG("application/json");
				je m = new je();
				jQ l = new jQ(hWebRequest);
				l.Y(m);
				l.Q(j.ToString());

				// l.J is in finally so it runs even when l.W throws.
				try
				{
				l.W();
				}
				finally
				{
				l.J();
				}		

				Gj client = new Gj(context);
				client.UE(this);
				client.C(m.H(), "/json/shared_link");

				context.SetOutput("Success", "True");
				context.PushItem();
		}
		public string Info()
		{
			string s = null;
			return s;
		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{

		}
		/// <summary>
		/// Keeps only attributes named in sharedlinkCols and clears every other attribute from the
		/// output item.
		/// </summary>
		public void jt(RSBContext context)
		{
			string[] attrs = context.GetOutputItem().ListAttrs();
			foreach (string a in attrs) 
			{
				bool skip = false;
				foreach (string b in sharedlinkCols) 
				{
					if (KK.Rd(a, b))
					{
						skip = true;
						break;
					}
				}
				if (! skip) context.GetOutputItem().ClearAttrs(a);
			}
		}
		readonly string fileEndPoint="https://api.box.com/2.0/files/";
		readonly string folderEndPoint="https://api.box.com/2.0/folders/";
		readonly string webLinkEndPoint="https://api.box.com/2.0/web_links/";
		private string[] outputColumnNamesSharedLink = {"access", "password", "unshared_at", "permissions","can_download", "can_preview"};
		private string[] sharedlinkCols = { "url", "download_url","effective_access","is_password_enabled","unshared_at", "download_count", "preview_count" };
		private bool Collaborators = false;
		private string ItemType;
		/// <summary>
		/// Values for which KK.aG holds add nothing. can_download (only for a non-bookmark when
		/// access is not collaborators) and can_preview go under /json/shared_link/permissions with
		/// GG.W. Every other field stays at its own path with GG.ajk. E.g. can_preview=true is
		/// written to /json/shared_link/permissions/can_preview.
		/// </summary>
		private void AddColumnsToOrderRequest(GR request, string field, string val)
		{
			if (KK.aG(val)) return;
			
			string permissionField=null;
			if (field.Contains("can_download") && !KK.Rd(ItemType, "bookmark") && !Collaborators)
				permissionField="can_download";
			else if (field.Contains("can_preview"))
				permissionField="can_preview";
				
			if(!KK.aG(permissionField))
				request.S("/json/shared_link/permissions/" + permissionField, val, GG.W);
			else
				request.S(field, val, GG.ajk);        	
		} 
	}
}
