/*
 * Adapts ListHandlerBase to file lists. It requests four extra file-related field names, and after
 * the base handling it copies each matching returned field into an output column.
 */
using System;

namespace rso200w {


internal class FileListOperation : ListHandlerBase, SimpleProcedureOperation {
	protected internal override string getAccessToken() {
		string authToken = "";
		return authToken;
	}

	/// <summary>
	/// Comma-separated internal field names requested for attachments. Each has a matching branch
	/// in handleGetListAttachmentsInfo.
	/// </summary>
	protected internal override string getAttachmentsFieldNames() {
		string metaname = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";
		return metaname;
	}

	/// <summary>
	/// Runs the base handling first, then picks the output column by exact, case-sensitive field
	/// name. Names that match no branch get only the base handling. EncodedAbsUrl is copied to
	/// webimageurl even though it is not in the requested list. The File_x0020_Size value goes
	/// through getFileSizeValue before it is stored.
	/// </summary>
	protected internal override void handleGetListAttachmentsInfo(Request request, string fieldname, string fieldvalue) {
		base.handleGetListAttachmentsInfo(request, fieldname, fieldvalue);
		if (fieldname.Equals("EncodedAbsUrl")) {
			request.setColumnValue("webimageurl", fieldvalue);
		} else if (fieldname.Equals("_SourceUrl")) {
			request.setColumnValue("sourceurl", fieldvalue);
		} else if (fieldname.Equals("File_x0020_Size")) {
			request.setColumnValue("filesize", ListHandlerBase.getFileSizeValue(fieldvalue));
		} else if (fieldname.Equals("File_x0020_Type")) {
			request.setColumnValue("filetype", fieldvalue);
		} else if (fieldname.Equals("_CheckinComment")) {
			request.setColumnValue("checkincomment", ListHandlerBase.getFileSizeValue(fieldvalue));
		}
	}

public FileListOperation() {}
}
}
