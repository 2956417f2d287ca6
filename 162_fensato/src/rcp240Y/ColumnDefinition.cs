namespace rcp240Y {
/// <summary>
/// One source column as read by F.yt; d is the column kind, copied into flattened columns.
/// </summary>
internal sealed class ColumnDefinition {
  public string o; // column name
  public string d;
  public string H; // CQL type
  public int e;
}

}
