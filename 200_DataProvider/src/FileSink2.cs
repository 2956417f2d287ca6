/*
 * A write-only sink over a System.IO.Stream, either opened from a path in append or create mode or
 * wrapped around a given stream. Writes go straight to the stream. Reads and RemainingLength
 * return -1, and seek, skip, position and rewind calls do nothing. ClearValue closes the stream
 * and Flush flushes it.
 */
using System;

namespace DataProvider {
internal class FileSink2 : IStreamSink,
                     IResettable {
   /// <summary>
   /// Defaults to append, so an existing file keeps its content and new bytes go at its end.
   /// </summary>
   public FileSink2(String path)
      : this(path, true)
   {
   }

   /// <summary>
   /// FileMode.Create truncates an existing file, and FileMode.Append opens at its end or creates
   /// the file if it is absent.
   /// </summary>
   public FileSink2(String path, bool append) {
      if(append) {
         stream = new System.IO.FileStream(path, System.IO.FileMode.Append);
      }
      else {
         stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
      }
   }
   
   public FileSink2(System.IO.Stream target)
   {
      stream = target;
   }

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
     WriteBlock(buffer,0,buffer.Length);
   }

   public void WriteBlock(byte[] buffer, int offset, int count) {
     stream.Write(buffer,offset,count);
   }

   public void SkipForward(long count) {
   }

   public void SkipBack(long count) {
   }

   public void SetPosition(int newPosition) {
   }

   public void Rewind() {
   }

   public void ClearValue() {
     stream.Close();
   }

   public void Flush() {
     stream.Flush();
   }

   public long RemainingLength() {
     return -1;
   }

   private System.IO.Stream stream;
}

}
