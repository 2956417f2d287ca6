/*
 * Uploads a document to a library and can then set metadata on the new item. iU points the
 * connection's "_subsite" at the library, builds parameters with operationname "spsUploadDocument"
 * and runs dpW with this object as row callback. qP then writes "result" (plus identifying fields
 * when ReturnID is true) and records the item ID. After the upload, MetadataName/MetadataValue
 * pairs are collected and passed with that ID to dps.YY.
 */
using System;

namespace obdevan
{
	internal class dIL : ce, Jp	{
		/// <summary>
		/// Set by qP during the upload call and read afterwards to decide whether metadata is
		/// applied.
		/// </summary>
		private string itemId = "";
		
		
		/// <summary>
		/// Saved by iU before the upload, because qP only receives the row and still needs
		/// somewhere to write its output.
		/// </summary>
		private Uqm context;
		
		
		private bool returnId = false;
		
		
		public void qP(UKX row){
			UmW result = ((UKO)row).t();
			context.TR("result", result.u("result"));
			itemId = result.u("ID");
			bool skip = !returnId;
			if(!skip){
				context.TR("ID", itemId);
				context.TR("_dlc_DocId", result.u("_dlc_DocId"));
				context.TR("_dlc_DocIdUrl", result.u("_dlc_DocIdUrl"));
				context.TR("vti_author", result.u("vti_author"));
				context.TR("vti_etag", result.u("vti_etag"));
				context.TR("FileRef", result.u("FileRef"));
			}
			context.FZ();
		}

		public string qV(){
			string result = null;
			return result;
		}

		public void iU(Uqm request){
			context = request;
			string library = request.PY("Library");
			WF connection = (WF)request.Po("connection");
			connection.WA("_subsite", dps.I(library));
			UKX parameters = gTc.Q();
			int nameCount = request.PW("MetadataName");
			int valueCount = request.PW("MetadataValue");
			returnId = Lc.MN(request.PY("ReturnID"), false);
			string file, fileContent;
			object fileStream;
			UTF<string, string> metadata;
			string[] names, values;
			bool skip = !returnId;
			if(!skip){
				parameters.oq("ReturnID", "True");
			}
			file = request.PY("File");
			fileContent = request.PY("FileContent");
			fileStream = dps.f(request, "File");
			// Only a file value of type Uvh is also placed on the request as "FileUploadStream".
			skip = !(fileStream is Uvh);
			if(!skip){
				request.TX("FileUploadStream", fileStream);
			}
			// Throws only when Lc.hh holds for both File and FileContent. If either one is given,
			// the upload goes ahead.
			skip = !Lc.hh(fileContent) || !Lc.hh(file);
			if(!skip){
				throw new Om("500", "One of File or FileContent must be specified.");
			}
			parameters.oq("File", file);
			parameters.oq("FileContent", fileContent);
			parameters.oq("Library", library);
			parameters.oq("list", library);
			parameters.oq("Name", request.PY("Name"));
			parameters.oq("operationname", "spsUploadDocument");
			((Uqc)request).sY((ce)new dpW(), (pN)parameters, (Jp)this);
			// Returns without setting metadata when Lc.hh holds for itemId or when no MetadataName
			// was supplied.
			skip = !Lc.hh(itemId) && nameCount != 0;
			if(!skip){
				return;
			}
			// Names and values must arrive in equal counts before any pairs are built.
			skip = nameCount == valueCount;
			if(!skip){
				throw dvg.I("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
			}
			metadata = new UTF<string, string>();
			// A single MetadataName is first split with dps.n together with MetadataValue. If that
			// throws Om, the two raw strings are stored as one pair. With several names, pairs are
			// matched by index.
			skip = !(nameCount == 1);
			if(!skip){
				try{
					names = dps.n(request, request.PY("MetadataName"));
					values = dps.n(request, request.PY("MetadataValue"));
					skip = names.Length == values.Length;
					if(!skip){
						throw dvg.I("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
					}
					for(int index = 0; index < names.Length; index++){
						metadata.ik(names[index], values[index]);
					}
				}catch(Om){
					metadata.ik(request.PY("MetadataName"), request.PY("MetadataValue"));
				}
			}else{
				for(int index = 0; index < nameCount; index++){
					metadata.ik(request.To("MetadataName", index), request.To("MetadataValue", index));
				}
			}
			dps.YY(request, library, metadata, itemId);
		}
	}
}
