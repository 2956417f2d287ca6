/*
 * Base for parsed binary log events: an event type code fixed at construction plus the event's
 * timestamp and server id.
 */
namespace QueryEngine
{
  
internal class BinlogEvent
{
  public BinlogEvent(int eventType)
  {
    this.EventType = eventType;
  }

  public readonly int EventType;
  public int Timestamp;
  public int ServerId;
  internal static int[] SharedBuffer;
}
}
