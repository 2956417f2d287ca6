/*
 * A read-only sink over a stream, either opened from a path or wrapped around a given stream. It
 * keeps its own position count, which reads, seeks and skips update. RemainingLength relies on
 * that count, and SetPosition turns an absolute target into a forward or backward skip from it.
 * Write calls do nothing, and ClearValue closes the stream.
 */
using System;

namespace DataProvider {
internal class ReadStreamAdapter : IStreamSink,
                     IResettable {
   /// <summary>
   /// 2147483647 equals int.MaxValue.
   /// </summary>
   public ReadStreamAdapter(String path)
      : this(path, 2147483647)
   {
   }
   
   public ReadStreamAdapter(String path, int size) {
      System.IO.FileAccess access = System.IO.FileAccess.Read;
      // FileShare.ReadWrite lets other handles read and write the file while this one reads it.
      System.IO.FileShare share =  System.IO.FileShare.ReadWrite;
      System.IO.FileMode mode = System.IO.FileMode.Open;
      System.IO.Stream fileStream = System.IO.File.Open(path, mode, access, share);
      Initialize(fileStream, size);
   }
   
   public ReadStreamAdapter(System.IO.Stream source)
   {
      Initialize(source, 2147483647);
   }

   private void Initialize(System.IO.Stream source, int size) {
      stream = source;
      bufferSize = size;
   }
   
   public bool CanSeek() {
      return stream.CanSeek;
   }

   public bool CanRead() {
      return true;
   }

   public bool CanWrite() {
      return false;
   }

   public bool HasLength() {
      return true;
   }

   public bool IsBuffered() {
      return true;
   }

   public void SeekTo(long offset, SeekMode mode) {
      if(CanSeek()) {
        if(mode == SeekMode.Current) {
          stream.Seek(offset, System.IO.SeekOrigin.Current);
        }
        else if(mode == SeekMode.Begin) {
          stream.Seek(offset, System.IO.SeekOrigin.Begin);
        }
        else if(mode == SeekMode.End) {
          stream.Seek(offset, System.IO.SeekOrigin.End);
        }
        // Re-syncs the tracked position after the seek, since the offset may be relative to the
        // current point or the end.
        position = stream.Position;
      }
      else {
         throw new System.IO.IOException("Seek/reset is not supported.");
      }
   }

   public int ReadBuffer(byte[] buffer) {
      int read = stream.Read(buffer, 0, buffer.Length);
      // The position grows by the bytes actually read, so a 0 at end of stream leaves it
      // unchanged.
      position += (read == -1) ? 0 : read;
      return read;
   }

   public int ReadBlock(byte[] buffer, int offset, int count) {
      int read = stream.Read(buffer, offset, count);
      position += (read == -1) ? 0 : read;
      return read;
   }

   public void WriteBuffer(byte[] buffer) {
      return;
   }
   
   public void WriteBlock(byte[] buffer, int offset, int count) {
      return;
   }

   /// <summary>
   /// This needs a seekable stream, because setting Position on one that is not throws
   /// NotSupportedException.
   /// </summary>
   public void SkipForward(long count) {
      position += count;
      stream.Position = position;
   }

   public void SkipBack(long count) {
      position -= count;
      stream.Position = position;
   }

   public void SetPosition(int newPosition) {
      // For example, at position 100, SetPosition(40) skips back 60 and SetPosition(150) skips
      // forward 50.
      if (newPosition > position) {
         SkipForward(newPosition - position);
      }
      else {
         SkipBack(position - newPosition);
      }
   }

   public void Rewind() {
      SetPosition(0);
   }

   public void ClearValue() {
      stream.Close();
   }

   public void Flush() {
   }

   /// <summary>
   /// Exact only while every move of the stream goes through this adapter.
   /// </summary>
   public long RemainingLength() {
      return stream.Length - position;
   }

   protected internal System.IO.Stream stream;
   protected internal int            bufferSize;
   
   protected internal long           position = 0;
}

}
