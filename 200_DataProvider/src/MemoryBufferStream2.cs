/*
 * A write-only in-memory sink that appends every write to a ByteBuilder. Rewind resets the
 * builder, and ToString returns its contents through GetDefaultString. Reads and RemainingLength
 * return -1, while seek, skip, position, ClearValue and Flush do nothing.
 */
namespace DataProvider {
internal class MemoryBufferStream2 : IStreamSink,
                     IResettable {
   public bool CanSeek() {
     return false;
   }

   public bool CanRead() {
     return false;
   }

   public bool CanWrite() {
     return true;
   }

   public bool HasLength() {
     return false;
   }

   public bool IsBuffered() {
     return false;
   }

   public void SeekTo(long offset, SeekMode mode) {
   }

   public int ReadBuffer(byte[] buffer) {
     return -1;
   }

   public int ReadBlock(byte[] buffer, int offset, int count) {
     return -1;
   }

   public void WriteBuffer(byte[] buffer) {
      // A DetailedException from the append is caught and dropped, so the caller sees no error and
      // the bytes are simply absent.
      try { 
         bytes.Append(buffer);
      }
      catch (DetailedException) {
      }
   }

   public void WriteBlock(byte[] buffer, int offset, int count) {
      try { 
         bytes.AppendBytes(buffer, offset, count);
      }
      catch (DetailedException) {
      }
   }

   public void SkipForward(long count) {
   }

   public void SkipBack(long count) {
   }

   public void SetPosition(int newPosition) {
   }

   /// <summary>
   /// Rewind discards the collected bytes, since this sink is never read back.
   /// </summary>
   public void Rewind() {
      bytes.Reset();
   }

   public void ClearValue() {
   }

   public void Flush() {
   }

   public long RemainingLength() {
     return -1;
   }

   public override string ToString()
   {
      return bytes.GetDefaultString();
   }

   private ByteBuilder bytes = new ByteBuilder();
}

}
