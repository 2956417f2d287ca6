using System.IO;

namespace ConnectionProperties {
  // Provides a byte stream that writes its data to a local file.
  internal sealed class LocalFileStream: ByteStream {
    // The local file.
    private ArchiveFileStream fileStream=null;

    // Create a stream that writes to a local file
    // -filePath is the local file path
    // -append is whether to keep an existing file and write after its end
    public LocalFileStream(string filePath,bool append) {
      // A missing file is created empty, so writing starts at offset zero.
      FileLocator file=new FileLocator(filePath);
      if(!file.Exists()) {
        if(!file.CreateNewFile()) {
          throw new IOException("Failed to create file.");
        }
        fileStream=new ArchiveFileStream(filePath,"rw");
      } else if(!append) {
        if(!file.Delete()) {
          throw new IOException("Failed to delete old file.");
        }
        if(!file.CreateNewFile()) {
          throw new IOException("Failed to create file.");
        }
        fileStream=new ArchiveFileStream(filePath,"rw");
      } else {
        fileStream=new ArchiveFileStream(filePath,"rw");
        // Moves the write position to the current end of the file, so appended data follows the
        // old content; GetPosition returns the file length, not the current offset.
        Seek(GetPosition());
      }
    }

    // -n will be converted into an unsigned byte
    public override void WriteByte(int n) {
      // Only the low eight bits are kept, e.g. 0x1FF is written as 0xFF.
      Write(new byte[] { (byte)(n&0xFF) },0,1);
    }

    // -if the stream is closed, throws IOException
    public override void Write(byte[] byteBuff,int index,int n) {
      if(fileStream==null) { throw new IOException("The file is closed."); }
      fileStream.Write(byteBuff,index,n);
    }

    // closes the file if it is open
    public override void Close() {
      // Calling Close twice is harmless; after it every write, seek or position call throws
      // IOException.
      if(fileStream!=null) {
        fileStream.Close();
        fileStream=null;
      }
    }

    // -if the stream is closed, throws IOException;
    // -don't seek out of bounds
    public void Seek(long newOffset) {
      if(fileStream==null) { throw new IOException("The file is closed."); }
      fileStream.Seek(newOffset);
    }

    // if the stream is closed, throws IOException
    public long GetPosition() {
      if(fileStream==null) { throw new IOException("The file is closed."); }
      // Returns the file length, which equals the write position only while writes stay at the
      // end.
      return fileStream.Length();
    }
  }
}
