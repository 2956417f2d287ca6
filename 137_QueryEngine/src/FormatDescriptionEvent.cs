/*
 * Event record carrying the log's version, header length, checksum type and post-header lengths.
 */
namespace QueryEngine
{
  
internal class FormatDescriptionEvent : BinlogEvent
{
  public FormatDescriptionEvent() : base(15)
  {
  
  }

  public int Version;
  public string ServerVersionText;
  public int HeaderLength;
  public int ChecksumType;
  public byte[] PostHeaderLengths;
}
}
