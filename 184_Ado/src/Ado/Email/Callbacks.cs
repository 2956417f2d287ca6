/*
 * Declares the delegate signatures used for callbacks on items, reads, seeks, sizes, comparisons,
 * errors, opens, notifications and path filtering, and two plain data structs; none of it holds
 * logic or state.
 */
namespace Ado.Email
{
  internal partial class Callbacks
  {
    public delegate void ItemCallback(Callbacks.ItemInfo item);

    /// <summary>
    /// Copying this struct copies only the Data array reference, so copies share and see changes to
    /// the same bytes.
    /// </summary>
    public struct RecordHeader
    {
      public int Id;
      public byte[] Data;
      public long Offset;
      public uint Size;
      public uint Checksum;
      public ushort Major;
      public ushort Minor;
      public ushort Reserved1;
      public ushort Reserved2;
    }

    public delegate int ReadHandler(object source, long position, object buffer, object state);

    public delegate void SeekHandler(object source, long position, int origin);

    public delegate int SizeHandler(object source);

    public delegate int CompareHandler(object source, int value);

    public delegate void ErrorHandler(object source, Callbacks.Payload payload, int code, string message);

    public delegate int OpenHandler(
      object source,
      int mode,
      string path,
      int flags,
      string options);

    public delegate void NotifyHandler(
      object source,
      int code,
      string name,
      string value,
      string description,
      string extra);

    public struct Context
    {
      public Callbacks.Payload Payload;
      public string Label;
    }

    /// <summary>
    /// Because path is passed by ref, a handler can replace the caller's string in place.
    /// </summary>
    public delegate void PathFilter(ref string path);
  }
}
