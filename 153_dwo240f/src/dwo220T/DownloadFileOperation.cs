/*
 * Downloads a Dropbox file, a folder as zip, or a Paper document, and saves it to a folder, a
 * supplied stream or the FileData output. Exec picks the endpoint, sends the argument built by
 * BuildApiArgument in the Dropbox-API-Arg header and reads the body through a Qg handler.
 * ParseMetadata maps the dropbox-api-result header onto output columns, and ln derives fileName
 * from that output. Because fileName is assigned only in ln, the file is written after the
 * metadata is parsed.
 */
using System;
using uTnkHe7;
using MelmeTro;
using slahdb.utils;
using System.IO;

namespace dwo220T {
	internal class DownloadFileOperation: MelmeTro.RSBOperation, QH {

		public void Exec(MelmeTro.RSBContext context) {
			Mx c = (Mx)context.GetObject("connection");
			
			String dest = context.GetInput("DownloadTo");
			Plf destStream = (Plf)context.GetObject("stream:FileStream");
			
			if (!Wv.gm(dest)) {
				c.r(ni.U, "DownloadFile");
			}
			
			fileType = context.GetInput("FileType");
			String Id = context.GetInput("Id");
			String Revision = context.GetInput("Revision");
			String Path = context.GetInput("Path");			
			// AsZip defaults to false and ExportFormat to html when not supplied.
			AsZip = Wv.wv(context.GetInput("AsZip"), false);
			export = Wv.wf(context.GetInput("ExportFormat"), "html");
			
			String p = BuildApiArgument(Id, Revision, Path);
			
			// url
			String url = "https://content.dropboxapi.com/2/files/download";
			
			// Paper takes precedence over AsZip, so a Paper request with AsZip set still uses the
			// Paper download endpoint.
			if (Wv.wq(fileType, "paper")) {
				url = "https://api.dropboxapi.com/2/paper/docs/download";
			} else if (AsZip) {
				url = "https://content.dropboxapi.com/2/files/download_zip";
			}

			
			// request
			DropboxRequest q = new DropboxRequest(context);
			q.H.mZ(this);
			((QiW)q.H).D(false);
			q.iu(url);
			q.s.r("Dropbox-API-Arg", p);
			
			// The stream is used only when no DownloadTo folder is given; a folder always wins.
			if (Wv.gm(dest) && destStream != null) {
				q.s.CE(destStream);
			}
			
			q.il(p);

			Qg handler = new Qg();
			q.dih.Q(handler);
			
			try {
				q.dih.s();
			} catch (System.Exception e) {
				// For a text/plain reply the message pairs the bracketed q.dih.j() value with the
				// handler's text; other failures use the exception text instead.
				if (Wv.IO(q.dih.L(), "text/plain", true)) {
					throw new MelmeTro.RSBException("", "["+q.dih.j()+"] "+handler.p());
				} else {
					throw new MelmeTro.RSBException("", Wv.Tu(e));
				}
			}
			
			// we always need to check for file metadata
			String metadata = (String)q.dih.U().y("dropbox-api-result");

			
			ParseMetadata(context, c, metadata);
			
			byte[] data = handler.C();
			
			if (!Wv.gm(dest)) {
				// A separator from PuE.fX() is appended unless dest already matches it, so
				// fileName can be joined directly after it.
				dest = Wv.II(dest.Trim(), PuE.fX(), true) ? dest : dest+PuE.fX();
				yi.N(context, data, dest+fileName, 2);
			} else {
				// Data goes to the FileData output only when there is neither a folder nor a
				// stream.
				if (destStream == null) { 
					context.SetOutput("FileData", Wv.xm(data));
				}
			}

			
			context.SetOutput("Success", "true");
			context.PushItem();
		}
		
		private String BuildApiArgument(String id, String revision, String path)
		{
			rW arg = new rW();
			arg.G(false);
			// For files, revision wins over id and id wins over path; any FileType other than file
			// takes the doc_id branch and also sends export_format.
			if (Wv.wq(fileType, "file")) {
				if (!Wv.gm(revision)) {
					arg.D("/json/path", revision, Qk<Qz>.I);
				} else if (!Wv.gm(id)) {
					arg.D("/json/path", id, Qk<Qz>.I);
				} else if (!Wv.gm(path)) {
					// Only the path is quoted and escaped and passed with Qk<Qz>.R; revision and
					// id use Qk<Qz>.I as they are.
					arg.D("/json/path", '"'+JsonEscaper.Escape(path)+'"', Qk<Qz>.R);
				} else {
					throw new MelmeTro.RSBException("Execute Request", "To query this table you must specify a file Id.");
				}
			} else {
				if (!Wv.gm(id)) {
					arg.D("/json/doc_id", id, Qk<Qz>.I);
				} else {
					throw new MelmeTro.RSBException("Execute Request", "To query this table you must specify a file Id.");
				}
				arg.D("/json/export_format", Wv.gT(export), Qk<Qz>.I);
			}

			return arg.ToString();
		}
		

		private void ParseMetadata(MelmeTro.RSBContext o, Mx dest, String result) {
			goy xmlParams = dest.F("", "", "DownloadFile");
			// Zip replies nest the entry under metadata, so for a zip of a non-Paper item the
			// internal name "name" maps from /json/metadata/name.
			String prefix = (!Wv.wq(fileType, "paper") && AsZip) ? "/json/metadata" : "/json";
			PkQ mappings = new PkQ();
			for (int i = 0; i < xmlParams.C(); i++) {
				// Parameters without an other:internalname value get no mapping and stay empty.
				String internalname = xmlParams.dA(i, "other:internalname");
				if (!Wv.gm(internalname)) {
					String value = xmlParams.b(i);
					mappings.U(prefix+"/"+internalname, value);
				}
			}
			
			QE e = new QE(o);
			e.lY(mappings);
			e.lP(true);
			e.dX(false);
			e.lZ(this);
			e.D(result, prefix);
		}
		

		public string Info() {
			String result = null;
			return result;
		}
		
		public void ln(MelmeTro.RSBContext o) {
			if (!Wv.wq(fileType, "paper")) {
				// e.g. "Expense Report.xlsx" - instead of "expense_report.xlsx" which is the default from the API response
				fileName = o.GetOutputItem().GetAttr("name")+(AsZip ? ".zip" : "");
			} else {
				fileName = o.GetOutputItem().GetAttr("title");
				// For example a Paper title "Notes" with export md becomes Notes.markdown, since
				// any value that PkH.W(export, "html") rejects gets .markdown.
				fileName += PkH.W(export, "html") ? ".html" : ".markdown";
			}
		}
		
		public void lS(gCx<MelmeTro.RSBItem> o) {
		}
		
		string fileName;
		String fileType;
		String export;
		bool AsZip;
	}
	
}
