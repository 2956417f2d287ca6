namespace SapConnector {
/// <summary>
/// Metadata for one selected column, used to locate and convert its cell in each returned row.
/// </summary>
internal sealed class ColumnInfo {
    public string   SapType        = "STRING";
    public string   Name        = ""; // Column Name.
    public string   Properties        = "";
    public string   InitialValue        = null;
    public string   ExtendedType        = "";
    public int      Length        = 0;  // Column Size
    /// <summary>
    /// Stays 0 until ProcessRows reads the column offsets from the first response.
    /// </summary>
    public int      Position        = 0;  // Offset into array of cells from SAP
}
}
