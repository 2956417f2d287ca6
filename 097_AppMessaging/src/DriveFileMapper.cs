/*
 * Renames attributes between the caller's names and the names the request and response use. Before
 * a request it copies DocumentType (upper-cased), Title, FolderId and FolderName into lower-case
 * keys, and each copy happens only when the source is non-empty. After a response it maps Id,
 * kind, parentid and parentname back to the caller's names. Every identifier-like value passes
 * through removeExtraIdBits on the way.
 */
using System;

namespace App.Messaging {
	internal class DriveFileMapper : RequestHandlerBase {
		protected internal override void ConfigureRequest(AttributeBag P) {
			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("DocumentType"))) {
				P.SetAttr("type", P.GetAttr("DocumentType").ToUpper());
			}
			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("Title"))) {
				P.SetAttr("name", P.GetAttr("Title"));
			}
			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("FolderId"))) {
				P.SetAttr("folderid",
							  GoogleSheetsIdentifierUpdateSchema.removeExtraIdBits(P.GetAttr("FolderId")));
			}
			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("FolderName"))) {
				P.SetAttr("foldername",
							  GoogleSheetsIdentifierUpdateSchema.removeExtraIdBits(P.GetAttr("FolderName")));
			}
		}

		protected internal override void ProcessResponse(AttributeBag P) {
			P.SetAttr("Id",
						 GoogleSheetsIdentifierUpdateSchema.removeExtraIdBits(P.GetAttr("Id")));
			// This mapping has no emptiness check, unlike the others, so DocumentType is written
			// from kind on every response.
			P.SetAttr("DocumentType", P.GetAttr("kind"));

			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("parentid"))) {
				P.SetAttr("FolderId",
						  GoogleSheetsIdentifierUpdateSchema.removeExtraIdBits(P.GetAttr("parentid")));
				P.ClearAttrs("ggl:parentid");
			}
			if (!FormatHelpers.IsNullOrEmpty(P.GetAttr("parentname"))) {
				P.SetAttr("FolderName",
						  GoogleSheetsIdentifierUpdateSchema.removeExtraIdBits(P.GetAttr("parentname")));
				P.ClearAttrs("ggl:parentname");
			}
		}
	}
}
