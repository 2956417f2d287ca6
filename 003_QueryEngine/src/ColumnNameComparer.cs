/*
 * Orders metadata rows and gives each its name, using the COLUMN_NAME text; rows that are null or
 * lack that value are treated as equal.
 */
using System;

namespace QueryEngine {
internal class ColumnNameComparer : NamedCollection<IRequestParameters>
{

    /// <summary>Compare two rows by column name.</summary>
    /// <param name="dr1">First row to compare</param>
    /// <param name="dr2">Second row to compare</param>
    public override int CompareItems(IRequestParameters dr1, IRequestParameters dr2) {
        if(dr1 != null && dr2 != null) {
            string[] columns = new string[] {"COLUMN_NAME"};
            int cmp = 0;
            try {
                // The loop stops at the first column that differs, so further columns in the array
                // would only break ties.
                for(int i = 0; i < columns.Length; i++) {
                    string c1 = dr1.GetText(columns[i]);
                    string c2 = dr2.GetText(columns[i]);
                    cmp = c1.CompareTo(c2);
                    if(cmp != 0) {
                        break;
                    }
                }
            } catch(MetadataException) {}
            // If GetText throws MetadataException, cmp stays 0 and the rows compare equal.
            return cmp;
        } else {
            return 0;
        }
    }

    protected internal override string GetItemName(IRequestParameters metadata) {
        try {
            return metadata.GetText("COLUMN_NAME");
        } catch(MetadataException) {
            // A row without COLUMN_NAME gets an empty name.
            return "";
        }
    }
}

}
