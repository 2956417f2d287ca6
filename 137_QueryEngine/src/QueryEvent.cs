/*
 * Event record for a logged statement with its thread, timing, error code and schema.
 */
namespace QueryEngine
{
  
internal class QueryEvent : BinlogEvent
{
  public QueryEvent() : base(2)
  {
  
  }

  public int ThreadId;
  public int ExecutionTime;
  public int ErrorCode;
  public string Schema;
  public string Statement;
}
}
