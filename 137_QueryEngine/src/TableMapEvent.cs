/*
 * Maps a table id to its schema and table names, with per-column types, metadata and a null
 * bitmap.
 */
namespace QueryEngine
{
  
internal class TableMapEvent : BinlogEvent
{
  public TableMapEvent() : base(19)
  {
  
  }

  public long TableId;
  public int ColumnCount;
  public string SchemaName;
  public string TableName;
  public int[] ColumnTypes;
  public int[] ColumnMetas;
  public byte[] NullBitmap;
}
}
