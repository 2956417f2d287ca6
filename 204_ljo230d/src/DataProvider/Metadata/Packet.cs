/*
 * Builds and parses a packet of header, body, data and trailer sections followed by its own tag.
 * Write serializes the sections into a separate buffer, appends the tag, then copies the bytes to
 * the caller's writer; Read consumes them in the same order.
 */
using System.Linq;

namespace DataProvider.Metadata
{
    internal sealed class Packet : PacketBase
    {
    
        internal HeaderSection Header = new HeaderSection();
        internal BodySection Body = new BodySection();
        internal DataSection Data = new DataSection();
        internal TrailerSection Trailer = new TrailerSection();
    
        public Packet()
        {
            Tag = 48;
            Trailer.Tag = 160;
        }
        public override void Write(PacketWriter writer)
        {
            PacketWriter buffer = new PacketWriter() ;
            Header.Write(buffer);
            Body.Write(buffer);
            Data.Write(buffer);
            Trailer.Write(buffer);
    buffer.WriteTag(Tag);
    writer.WriteBytes(buffer.ToArray());
        }
    
        protected internal override int Read(byte[] data, int offset)
        {
          offset = Header.ReadFrom(data, offset);
      // Stops at the first incomplete section and returns the offset reached, so later sections
      // stay unread.
      if (!Header.IsComplete) return offset;
      offset = Body.ReadFrom(data, offset);
      if (!Body.IsComplete) return offset;
      offset = Data.ReadFrom(data, offset);
      if (!Data.IsComplete) return offset;
      offset = Trailer.ReadFrom(data, offset);
      if (!Trailer.IsComplete) return offset;
      offset = this.ReadTag(data, offset);
      return offset;
        }
    }
}
