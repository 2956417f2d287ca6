/*
 * Holds a record header and an optional byte payload, and reports whether header bits match a flag
 * mask.
 */
namespace NetSuiteConnector
{
    #pragma warning disable 1591

internal class FlaggedRecord
{
    public RecordHeader Header;
    public byte[] Payload;
    /// <summary>
    /// Payload stays null here.
    /// </summary>
    public FlaggedRecord() : this(new RecordHeader())
    {
    }
    public FlaggedRecord(RecordHeader header)
    {
        this.Header = header;
    }
    public bool HasFlagSet()
    {
        // True when any bit of cpx is also set in f.
        var flag = (Header.f & FlagConstants.cpx) > 0;
        return flag;
    }
}
}
