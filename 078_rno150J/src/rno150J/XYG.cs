/*
 * Uploads a local file as an attachment in a multipart POST to the /upload endpoint of the company
 * given by realmid, then maps the JSON reply onto output values. ht builds the body from the Bg
 * values with the file part first and the XML metadata part after it, signs it with XYF.K and
 * hands the reply text to XYM with this object passed to XYM.X. hV fills M from cfg.Be(), one
 * entry per name in T at the same index. After parsing, ht passes every M entry back through d.nh
 * before calling cfg.BL, so M holds values only if hV ran during that parse.
 */
using System;
using System.Text;

namespace rno150J {
	/// <summary>
	/// Represents an operation that adds an attachment.
	/// Implements YU to handle the response
	/// </summary>
	internal class XYG : XRU, vb, YU {
		
		public XYG() {
		}

		/// <summary>
		/// The value found in the response for each field
		/// </summary>
		private string[] M = new string[T.Length];

		/// <summary>
		/// The fields to find in the payload and return
		/// </summary>
		private static string[] T = new string[]{"Id", "AttachableRef_EntityRef_Value", "AttachableRef_EntityRef_Type", "AttachableRef_IncludeOnSend", "ContentType", "Category", "Latitude", "Longitude", "PlaceName", "Note", "Tag", "FileAccessUri", "FileName", "Metadata_CreateTime", "Metadata_LastUpdatedTime", "Size", "SyncToken", "TempDownloadUri", "Sparse", "Domain"};
		
		/// <summary>
		/// Executes the request.
		/// </summary>
		/// <param name="cfg"></param>
		public void ht(XqY cfg)
		{
            this.d = cfg;
			this.K(true);
			// The production host stays unless XUG.DB returns false for the usesandbox value and
			// XUG.Ce, given false as its second argument, returns true for it; /v3/company/, the
			// realm and /upload are appended afterwards.
			string uriTempStr = "https://quickbooks.api.intuit.com";
			bool flag;
			if (!XUG.DB(this.d.Bg("usesandbox")))
			{
			    flag = XUG.Ce(this.d.Bg("usesandbox"), false);
				if (flag)
				{
					uriTempStr = "https://sandbox-quickbooks.api.intuit.com";
				}

			}
			
			string realm = this.d.Bg("realmid");
			uriTempStr = uriTempStr + "/v3/company/";
			string endPointStr = uriTempStr + realm + "/upload";
			
			string filename2;
			string contentType;
			string category;
			string lat;
			string lon;
			string placename;
			string notes;
			string tags;
			string objid;
			string objtype;
			
			string filepath = this.d.Bg("FilePath");
			// One XAS built from FilePath supplies the file name used in both parts (through l)
			// and the buffer length (through v), so both describe the same file.
			XAS filename_x = new XAS(filepath);
			filename2 = filename_x.l();
			contentType = this.d.Bg("ContentType");
			category = this.d.Bg("Category");
			lat = this.d.Bg("Latitude");
			lon = this.d.Bg("Longitude");
			placename = this.d.Bg("PlaceName");
			notes = this.d.Bg("Note");
			tags = this.d.Bg("Tag");
			objid = this.d.Bg("AttachableRef_EntityRef_Value");
			objtype = this.d.Bg("AttachableRef_EntityRef_Type");
			
			XOG fs = null;
			try {
				fs = new XOG(filename_x);
			}
			catch (System.IO.FileNotFoundException fnf) {
				throw;
			}

			// The buffer is sized from filename_x.v() cast to int and filled by a single fs.Bs
			// call; the metadata's Size element reports this buffer's length.
			byte[] Bfs = new byte[(int)filename_x.v()];
			try {
				fs.Bs(Bfs);
			}
			catch (System.IO.IOException ioe) {
				throw;
			}

			
			// The same boundary value goes into the Content-Type header and into every part
			// delimiter below, so it must be computed once and reused as it is.
			string boundary = XUG.CL("{0:N}", "WUlKV_AtI1-uGU0dtt-ebGl0zL9pZudYnaI8t2g");
			string contentType2 = "multipart/form-data; boundary=" + boundary;
			
			XOX memStream = new XOX();
			

			// Each part opens with CRLF, the delimiter and its headers, so the body itself starts
			// with a CRLF before the first delimiter; {0} takes the boundary and {1} the form
			// field name.
			string str = "\r\n--{0}\r\n";
			str += "Content-Disposition: form-data; name=\"{1}\"\r\n";
			str += "Content-Type: application/xml; charset=UTF-8\r\n";
			str += "Content-Transfer-Encoding: 8bit\r\n\r\n";
			
			str += "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
			str += "<Attachable xmlns=\"http://schema.intuit.com/finance/v3\">";
			// The metadata values below are XML-escaped before they are inserted into the XML.
			str += "<FileName>" + System.Security.SecurityElement.Escape(filename2) + "</FileName><Size>" + Bfs.Length + "</Size>";
			str += "<ContentType>" + System.Security.SecurityElement.Escape(contentType) + "</ContentType>";
			str += "<Category>" + System.Security.SecurityElement.Escape(category) + "</Category>";
			str += "<Lat>" + System.Security.SecurityElement.Escape(lat) + "</Lat>";
			str += "<Long>" + System.Security.SecurityElement.Escape(lon) + "</Long> ";
			str += "<PlaceName>" + System.Security.SecurityElement.Escape(placename) + "</PlaceName>";
			str += "<Note>" + System.Security.SecurityElement.Escape(notes) + "</Note>";
			str += "<Tag>" + System.Security.SecurityElement.Escape(tags) + "</Tag>";
			
			// The AttachableRef link is added only when XUG.DB returns false for both the entity
			// id and the entity type, so a lone id or a lone type sends the attachment with no
			// link.
			if (!XUG.DB(objid) && !XUG.DB(objtype))
			{
				str += "<AttachableRef><EntityRef type=\"" + objtype + "\">" + objid + "</EntityRef></AttachableRef>";
			}

			str += "</Attachable>";
			
			// The metadata bytes are built here but set aside, because this part is written after
			// the file content.
			str = XUG.CL(str, boundary, "file_metadata_0");
			
			byte[] responseData = System.Text.Encoding.UTF8.GetBytes(str);
			
			str = "\r\n--{0}\r\n";
			str += "Content-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\n";
			str += "Content-Type: {3}\r\n\r\n";
			
			str = XUG.CL(str, boundary, "file_content_0", filename2, contentType);
			
			byte[] postHeaderBytes = System.Text.Encoding.UTF8.GetBytes(str);
			
			// The write order is content headers, raw file bytes, the metadata part, then the
			// closing delimiter ending in "--"; the metadata part's leading CRLF also ends the
			// file bytes.
			memStream.aW(postHeaderBytes, 0, postHeaderBytes.Length);
			memStream.aW(Bfs, 0, Bfs.Length);
			memStream.aW(responseData, 0, responseData.Length);
			
			string endMarker = "\r\n--" + boundary + "--\r\n";
			
			byte[] endBytes = System.Text.Encoding.UTF8.GetBytes(endMarker);
			memStream.aW(endBytes, 0, endBytes.Length);
			
			byte[] postData = memStream.m();
			
			XYH req = new XYH(this.d.Bn());
			req.m(endPointStr);
			
			// The Authorization value is computed from o, the method and the same endPointStr the
			// request is sent to, so the URL must not change between here and the send.
			string tempAuth = XYF.K(this.o, "POST", endPointStr);
			req.l(contentType2);
			req.v(postData);
			
			req.u("Authorization", tempAuth);
			req.T("application/json");
			req.u();
			
			string json = req.i();
			
			XYM sInf = new XYM(cfg);
			sInf.X(this);
			sInf.D(false);
			sInf.cft = true;
			sInf.S("json");
			sInf.c(json, "/json");
			
			// M and T share indexes, so entry i of M is passed to nh under the name T[i]; an entry
			// that hV never set is still null at this point.
			for (int i = 0; i < T.Length; i++)
			{
                this.d.nh(T[i], this.M[i]);
			}

            cfg.BL();
		}

		/// <summary>
		/// Returns no operation info for this object.
		/// </summary>
		/// <returns></returns>
		public string ea()
		{
			string data = null;
			return data;
		}

        /// <summary>
        /// Called internally when the given response is ready; collects the returned values of each field.
        /// </summary>
        /// <param name="cfg"></param>
        public void hV(XqY cfg)
		{
            // Each field is looked up as "attachableresponse_attachable_" plus its name, e.g.
            // "attachableresponse_attachable_FileName" for T[12], and the result is stored at the
            // same index in M.
            XCW be = cfg.Be();
			for (int i = 0; i < T.Length; i++)
			{
                this.M[i] = be.LP("attachableresponse_attachable_" + T[i]);
			}

		}

	}

}
