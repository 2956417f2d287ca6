/*
 * Row change event; CdcResultSet resolves TableIdValue to a table map, then reads InsertRows or
 * UpdateRows depending on EventType.
 */
namespace QueryEngine
{
  
internal class RowsEvent : BinlogEvent
{
  public RowsEvent(int eventType) : base(eventType)
  {
  
  }

  public long TableIdValue;
  public int RowColumnCount;
  public byte[] ColumnBitmap;
  public ItemList<object[]> InsertRows;
  public ItemList<object[]> UpdateRows;
}
}
