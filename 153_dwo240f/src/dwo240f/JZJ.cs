/*
 * Downloads a Dropbox file, or a folder as a zip when AsZip is set, by sending a content-endpoint
 * request with its argument JSON in the Dropbox-API-Arg header. With DownloadTo given, a temporary
 * file in that folder is handed to the request, then moved to the name gY takes from the
 * dropbox-api-result metadata. Otherwise the caller's FileStream object is used when present, and
 * any body bytes come back as FileData. ParseMetadata must run before the move, because it leads
 * to gY setting downloadName.
 */
using System;
using MelmeTro;
using System.IO;
using MelmeTro.ConnectionServer;

namespace dwo240f
{
		internal class JZJ : RSBOperation, WW
{
		/// <summary>
		/// Suffixes for the temporary local copy: ".zip" when AsZip is set, ".tmp" otherwise.
		/// </summary>
		private static string tempExtension = ".tmp";
		private static string zipExtension = ".zip";
		/// <summary>
		/// Set by gY from the reply's name, with ".zip" added for zip downloads. Exec joins it to
		/// the DownloadTo folder to get the final file path.
		/// </summary>
		private string downloadName = "";
		private bool asZip = false;


		public void Exec(RSBContext context)
		{
			System.String localFileCopy = "";
			
			fk conn = (fk)context.GetObject("connection");
			asZip = LA.LS(context.GetInput("AsZip"), false);
            string path = context.GetInput("DownloadTo");

			bool isPathEmpty = LA.Gh(path);
			if(!isPathEmpty) {
				// JAE.Q() is appended only when LA.oo does not match it on the trimmed path, so it
				// is not added twice before file names are joined on.
				path = (LA.oo(path.Trim(), JAE.Q(), true))?path:path+JAE.Q();

				// The temporary name joins a fixed prefix, LA.F() and the .zip or .tmp suffix, and
				// it is placed inside the DownloadTo folder.
				localFileCopy = "EvdeFen"+LA.F() + (asZip?zipExtension: tempExtension);
				localFileCopy = path + localFileCopy;
			}

            JDW objStreamIn = (JDW)context.GetObject ("stream:FileStream");
            if(!isPathEmpty) {
            	conn.G(hD.W, context.GetInput("operationname"));	
            }

            System.String id = context.GetInput("Id");
            System.String revision = context.GetInput("Revision");
			if(!LA.Gh(revision)) {
				// Revision "abc" is sent as "rev:abc". A value that LA.oY accepts with the prefix
				// is kept as it is.
				revision = LA.oY(revision, "rev:", true)?revision:"rev:" + revision;				
			}
            System.String path1 = context.GetInput("Path");            

			System.String postData = this.BuildDownloadArg(id, revision, path1);
			
			// "_zip" is added to the endpoint when AsZip is set. ParseMetadata then reads under
			// /json/metadata instead of /json.
			System.String url = "https://content.dropboxapi.com/2/files/download" + (asZip?"_zip":"");
			
			JZO req = new JZO(context);

			req.I.TD(this);
			((JYh)req.I).U(false);
			
			req.TJ(url);

			req.O.G("Dropbox-API-Arg", postData);
			
			// The temporary file from gsA.w is passed to req.O.ik, or else the FileStream object.
			// With neither, nothing is passed.
			if (!LA.Gh(localFileCopy))
			{
				req.O.ik((JDW) gsA.w(context, localFileCopy, 2));
			}
			else
			{
				if (objStreamIn != null)
				{
					req.O.ik(objStreamIn);
				}
			}

			
			req.TV(postData);
			
            JZ res = new JZ();

            req.K.S(res);
			try {
					req.K.c();
			} catch(System.Exception e) { 
				if(LA.Q(localFileCopy)) {
					LA.jx(localFileCopy);
				} 
				if(LA.ob(req.K.z(), "text/plain", true)) {
                	throw new RSBException("", "["+req.K.BB()+"] "+ res.j());
				} else throw new RSBException("", LA.hx(e));
			}
			finally
			{
				// Ts() runs on req.O.vT() whether or not the call failed, and its own exceptions
				// are dropped so they cannot replace the outcome above.
				if (req.O.vT() != null){
					try{
						req.O.vT().Ts();
					} catch(System.Exception) {}
				}

			}			
			// The metadata is read from req.K.x() under dropbox-api-result, not from the body.
			System.String result = (System.String)req.K.x().S("dropbox-api-result");
			
			ParseMetadata(context, conn, result);

			// An existing file at the final path is removed before JAE.U is given the temporary
			// file and the final path.
			if(!isPathEmpty) {
			    if(LA.Q(path+downloadName)) LA.jx(path+downloadName);
                JAE frNew = new JAE(localFileCopy);
				frNew.U(new JAE(path+downloadName));
            }

			// FileData is set only when res.n() returns bytes. Success is "true" whenever nothing
			// above threw.
			byte[] respBody = res.n();
			if(respBody != null && respBody.Length > 0) {
				context.SetOutput("FileData", LA.sx(respBody));
			}
			context.SetOutput("Success", "true");
			context.PushItem();
		}

		/// <summary>
		/// Revision wins over Id, and Id over Path. Given Revision "rev:1" and Path "/a", only
		/// "rev:1" is sent. Path alone is escaped by JZW.w, quoted and written with
		/// Wr&lt;WP&gt;.aij; the others use Wr&lt;WP&gt;.c.
		/// </summary>
		private System.String BuildDownloadArg(String id, String revision, String path)
		{
			OD json = new OD();
			json.n(false);
			
			if(!LA.Gh(revision)) {
				json.v("/json/path", revision, Wr<WP>.c);
			} else if (!LA.Gh(id)) {
				json.v("/json/path", id, Wr<WP>.c);
			} else if (!LA.Gh(path))
			{
				path = '\"'+JZW.w(path)+'\"';
				json.v("/json/path", path, Wr<WP>.aij);
			} else
			{
				throw JZV.U("", "You must specify either the Id, Revision, or Path of the document to download in order to use this procedure.");
			}
			
			return json.ToString();
		}

		/// <summary>
		/// Each DownloadFile column with an other:internalname is mapped under startElement. For a
		/// zip download, internal name "size" maps "/json/metadata/size".
		/// </summary>
		private void ParseMetadata(RSBContext context, fk conn, System.String result)
		{
			gEg cm = conn.t("", "", "DownloadFile");
			
			System.String startElement = (this.asZip?"/json/metadata":"/json");
            JAC metadataFields = new JAC();
			for (int i = 0; i < cm.c(); i++)
			{
				System.String iName = cm.JI(i, "other:internalname");
				if(!LA.Gh(iName))
				{
					System.String ivalue = cm.w(i);
					metadataFields.j(startElement + "/" + iName, ivalue);
				}
			}
			
			Wu r = new Wu(context);
			r.z(metadataFields);
			r.w(true);
			r.uN(false);
			r.ux(this);
			r.gP(result, startElement);
		}

		public System.String Info()
		{
			System.String info = null;
			
			return info;
		}


		public void gY(RSBContext context)
		{
			RSBItem downloadRes = context.GetOutputItem();
			
			downloadName = downloadRes.GetAttr("name") + (this.asZip ? ".zip" : "");
		}

		public void gX(gEA<RSBItem> outputTable)
        {
	    } 
	}
}
