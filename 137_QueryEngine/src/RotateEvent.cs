/*
 * Names the next log file; CdcResultSet switches to it on reading one.
 */
namespace QueryEngine
{
  
internal class RotateEvent : BinlogEvent
{
  public RotateEvent() : base(4)
  {
  
  }

  public long Position;
  public string NextFileName;
  public int Flags;
}
}
