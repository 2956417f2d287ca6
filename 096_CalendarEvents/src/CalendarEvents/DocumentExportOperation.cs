/*
 * Overrides the document hook that StoredProcedureOperation.Execute calls before dispatch.
 * DocumentType is upper-cased into format, Id goes through BuildFeedUrl only when operation is
 * googleDocsExport, and Title is copied to name.
 */
using System;
namespace CalendarEvents {
internal class DocumentExportOperation : StoredProcedureOperation {
  protected internal override void MapDocumentAttributes(AttributeItemBase attributes) {
    if (!StringUtil2.LC(attributes.GetAttr("DocumentType"))) {
      attributes.SetAttr("format", attributes.GetAttr("DocumentType").ToUpper());
    }
    if (!StringUtil2.LC(attributes.GetAttr("Id"))) {
      if (attributes.GetAttr("operation").Equals("googleDocsExport")) {
        attributes.SetAttr("Id", GoogleAttributeHelper.BuildFeedUrl(attributes.GetAttr("Id"), "Id"));
      } else {
        attributes.SetAttr("Id", attributes.GetAttr("Id"));
      }
    }
    if (!StringUtil2.LC(attributes.GetAttr("Title"))) {
      attributes.SetAttr("name", attributes.GetAttr("Title"));
    }
  }
}
}
