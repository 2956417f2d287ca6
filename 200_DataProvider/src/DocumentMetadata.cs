/*
 * Adapts list-item records for a document library. GetRequiredFields names no fields, and
 * GetExcludedFields names the source URL, file size, file type and check-in comment fields.
 * MapCommonFields runs the base mapping, copies the returned ows_ values into plain output columns
 * and then commits the row.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class DocumentMetadata : SharePointListItems, IIdentified
{
  protected internal override string GetRequiredFields() {
    // Select List
    string fields = "";

    return fields;
  }

  protected internal override string GetExcludedFields() {
    // Additional 'select' List Field Chunk
    string fields = "_SourceUrl,File_x0020_Size,File_x0020_Type,_CheckinComment";

    return fields;
  }

  public override void MapCommonFields(RequestContext context) {
    base.MapCommonFields(context);

    AttributeCollection2 record = context.GetCurrentRecord();
    record.SetValue("webimageurl", record.GetValue("ows_encodedabsurl"));
    record.SetValue("sourceurl", record.GetValue("ows_sourceurl"));
    // Only the size and the check-in comment pass through StripLookupId; the other values are
    // copied unchanged.
    record.SetValue("filesize", StripLookupId(record.GetValue("ows_file_x0020_size")));
    record.SetValue("filetype", record.GetValue("ows_file_x0020_type"));
    record.SetValue("checkincomment", StripLookupId(record.GetValue("ows_checkincomment")));
    context.CommitRow();
  }
}
}
