/*
 * Translates attributes between the names callers use and the names a request uses, in both
 * directions, as overrides of StoredProcedureOperation. MapDocumentAttributes copies caller
 * columns onto request attributes, and MapLocationAttributes rewrites returned attributes back
 * into caller columns.
 */
using System;
using CalendarEvents;
namespace CalendarEvents
{
	internal class DocumentMapper : StoredProcedureOperation
	{
		/// <summary>
		/// Each caller column is copied only when ValueHelper.LC returns false for it; for example,
		/// DocumentType "document" is copied to type as "DOCUMENT".
		/// </summary>
		protected internal override void MapDocumentAttributes(AttributeBag attributes)
		{
			if (!ValueHelper.LC(attributes.GetAttr("Id")))
			{
				// For the googleDocsUpload operation, the Id is passed through
				// GoogleAttributeHelper.BuildFeedUrl instead of being copied as it is.
				if (attributes.GetAttr("operation").Equals("googleDocsUpload"))
				{
					attributes.SetAttr("Id", GoogleAttributeHelper.BuildFeedUrl(attributes.GetAttr("Id"), "Id"));
				}
				else
				{
					attributes.SetAttr("Id", attributes.GetAttr("Id"));
				}
			}
			if (!ValueHelper.LC(attributes.GetAttr("DocumentType")))
			{
				attributes.SetAttr("type", attributes.GetAttr("DocumentType").ToUpper());
			}
			if (!ValueHelper.LC(attributes.GetAttr("Title")))
			{
				attributes.SetAttr("name", attributes.GetAttr("Title"));
			}
			if (!ValueHelper.LC(attributes.GetAttr("FolderId")))
			{
				attributes.SetAttr("folderid", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("FolderId")));
			}
			if (!ValueHelper.LC(attributes.GetAttr("FolderName")))
			{
				attributes.SetAttr("foldername", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("FolderName")));
			}
		}
		protected internal override void MapLocationAttributes(AttributeBag attributes)
		{
			// Id and DocumentType are always overwritten here: Id from itself after
			// ExtractIdFromUrl, and DocumentType from kind.
			attributes.SetAttr("Id", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("Id")));
			attributes.SetAttr("DocumentType", attributes.GetAttr("kind"));
			if (!ValueHelper.LC(attributes.GetAttr("parentid")))
			{
				attributes.SetAttr("FolderId", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("parentid")));
				// Clears the prefixed ggl:parentid entry once its value has moved to FolderId.
				attributes.ClearAttrs("ggl:parentid");
			}
			if (!ValueHelper.LC(attributes.GetAttr("parentname")))
			{
				attributes.SetAttr("FolderName", GoogleAttributeHelper.ExtractIdFromUrl(attributes.GetAttr("parentname")));
				attributes.ClearAttrs("ggl:parentname");
			}
		}
		internal static byte[] SharedBuffer;
	}
}
