using System;
using System.Data.SqlTypes;
using System.Data.Common; 
using System.Collections.Generic;
using System.Xml.XPath;


namespace rxo220u {
	/// <summary>
	/// Share a folder, file, or web link contained in the Box account.
	/// </summary>
	internal class ShY:fV, Sn {
		private string ItemType;

		// BOX API Endpoints
		private readonly string UrlForFile   = "https://api.box.com/2.0/files/";
		private readonly string UrlForFolder = "https://api.box.com/2.0/folders/";
		private readonly string UrlForLink   = "https://api.box.com/2.0/web_links/";

		// List of JSON properties to parse and their jdata path
		private string[] PropertiesToAdd = new string[]{
			"access",
			"password",
			"unshared_at",
			"permissions",
			"can_download",
			"can_preview"
		};

		// List of JSON properties to be parsed from the response
		private string[] ResponsePropertiesToParse = new string[]{
			"url",
			"download_url",
			"effective_access",
			"is_password_enabled",
			"unshared_at",
			"download_count",
			"preview_count"
		};

		/// <summary>
		/// Set from the "access" input on each call; when true, can_download is left out of the
		/// request.
		/// </summary>
		private bool IsCollabTypeNonOwner = false;

		//Insert the property to the JSON data
		private void InsertProperty(Wp jdata, string path, string value) {
			if (pO.YF(value))
				return;

			string propToAdd = null;

			// can_download is nested under permissions only for non-bookmark items and owners;
			// otherwise it is written at its plain path.
			if (path.Contains("can_download") && !pO.QN(ItemType, "bookmark") && !IsCollabTypeNonOwner) {
				propToAdd = "can_download";
			} else if (path.Contains("can_preview")) {
				propToAdd = "can_preview";
			}

			// Add the permission sub non-permission property as a nested property
			// e.g. add can_download and can_preview as a child of /permissions
			if (!pO.YF(propToAdd)){
				jdata.i("/json/shared_link/permissions/"+propToAdd, value, Su.N);
			}else{
				jdata.i(path, value, Su.l);
			}
		}

		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef b) {
			cOA conn = b.JZ();
			pO.KK(b.JQ(),conn, false);

			Wp jdata = new Wp();
			// The whole shared_link object is sent on each update because the service replaces it
			// and keeps no earlier fields.
			jdata.i("/json", "shared_link", Su.f);

			SB hc=new SB(conn);

			hc.dI("Bearer " + conn.MH("accesstoken"));

			string Id             = b.Jg().MH("ItemId");
			string asUserId      = b.kc("AsUserId");
			ItemType = b.kc("ItemType");

			// API Endpoints vary by item type
			string url;
			if (pO.QN(ItemType, "folder")) {
				url = UrlForFolder;
			}
			else if (pO.QN(ItemType, "bookmark")) {
				url = UrlForLink;
			}
			else {
				// Any ItemType other than folder or bookmark is treated as a file.
				url = UrlForFile;
			}

			url += Id;
			hc.lx(url);

			IsCollabTypeNonOwner = pO.QN (b.Jg().MH("access"), "collaborators");

			if (!pO.YF(asUserId)) {
				hc.q("As-User", asUserId);
			}

			// Any updates to the shared_link field overwrite its original value
			// Therefore, we need to include them all - specific updates cannot be made
			// (outside of the permissions sub field)
			string[] elements_all = PropertiesToAdd;

			foreach (string element in elements_all) {
				// Non owner collabs cannot update can_download permission
				if(element.Contains("can_download") && IsCollabTypeNonOwner){
					continue;
				}
				this.InsertProperty(jdata, "/json/shared_link/" + element, b.Jg().MH(element));

			}
			hc.dP("application/json");
			Sc sm = new Sc();

			ct hd = new ct(hc);
			hd.d(sm);

			hd.f(jdata.ToString());

			try {
				hd.R();
			}
			finally {
				hd.j();
			}

			SO ds = new SO(b);
			ds.sM(this);
			// Parsed at /json/shared_link; sL then drops every key outside
			// ResponsePropertiesToParse.
			ds.K(sm.d(), "/json/shared_link");
			b.aa("Success", "True");
			b.FL();
		}

		public string yg() {
			string op=null;
			return op;
		}

		#region IStreamDeserializable
		public void ss(JQl<cOA> items) { }

		public void sL(cef b) {
			// The key list is read first, so removing keys does not alter the loop.
			string[] keys = b.Jg().FH();
			foreach (string key in keys) {
				bool skip = false;
				foreach (string property in ResponsePropertiesToParse) {
					if (pO.QN(key,property)) {
						skip = true;
						break;
					}
				}
				if (!skip)
					b.Jg().MN(key);
			}
		}
		#endregion
	}
}
