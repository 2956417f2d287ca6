/*
 * Event record with the log version, server version and creation time.
 */
namespace QueryEngine
{
  
internal class StartEvent : BinlogEvent
{
  public StartEvent() : base(1)
  {
  
  }

  public int BinlogVersion;
  public string ServerVersion;
  public int CreateTime;
}
}
