/*
 * Picks an IStreamSink by the source's type and the direction. A System.IO.Stream becomes a
 * ReadStreamAdapter for reading or a FileSink2 for writing. A path opens a file the same two ways,
 * and StreamKind.Memory gives a MemoryBufferStream2. Any other combination returns null, so
 * callers must check the result.
 */
using System;

namespace DataProvider {
internal class StreamFactory {
   public static IStreamSink CreateStream(object source, bool write, int size) {
      if (write) {
         return CreateStreamHandler(source, StreamKind.Write);
      }
      else {
         return CreateReader(source, StreamKind.Read, size);
      }
   }

   public static IStreamSink CreateReader(object source, StreamKind kind, int size) {
      if (source == null)
      {
         return null;
      }
      else if (source is System.IO.Stream) 
      {
         if (kind == StreamKind.Read) 
         {
            return new ReadStreamAdapter((System.IO.Stream)source);
         }
      }

      return null;
   }

   public static IStreamSink CreateStreamHandler(object target, StreamKind kind) {
      if (target != null) {
        if(target is System.IO.Stream) {
           if (kind == StreamKind.Write) {
              return new FileSink2((System.IO.Stream)target);
           }
        }
      }
      // Memory kind ignores target, so a null or non-stream target still yields an in-memory sink.
      if (kind == StreamKind.Memory) {
         return new MemoryBufferStream2();
      }

      return null;
   }

   public static IStreamSink OpenFile(String path, bool write) {
      IStreamSink result;
      if(!write) {
         IStreamSink reader = new ReadStreamAdapter(path);
         result = reader;
      }
      else {
         result = new FileSink2(path);
      }

      return result;
   }
   
   public static IStreamSink OpenFileWithBuffer(String path, bool write, int size) {
      IStreamSink result;
      if(!write) {
         IStreamSink reader = new ReadStreamAdapter(path,size);
         result = reader;
      }
      else {
         // Writes ignore size and open in append mode through FileSink2's one-argument
         // constructor.
         result = new FileSink2(path);
      }

      return result;
   }
}

}
