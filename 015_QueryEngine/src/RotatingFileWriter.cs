 /*
  * Writes bytes to a file, optionally capped at maxFileSize bytes per file; when a cap is set and
  * the path contains a run of '?', output spills into a series of numbered files. Write splits
  * each buffer at the cap, and both Write and WriteByte call OpenNextFile once bytesWritten
  * reaches it. OpenNextFile either resets the count and keeps the open file, or closes it and
  * creates the next numbered one, refusing an existing file unless overwrite is true. The
  * constructor opens the first file, so Writer is set before any write.
  */
 namespace QueryEngine {
using System;
internal sealed class RotatingFileWriter: ByteStreamBase {
/// <summary>
/// Null until the constructor's OpenNextFile call, then replaced on each rotation.
/// </summary>
internal ByteStreamBase Writer = null;
private bool overwrite = false;
private string filePattern = "";
private long maxFileSize = 0L;
private long bytesWritten = 0L;
private int fileIndex = 0;

    public RotatingFileWriter(string path, long maxSize, bool overwrite) {
      maxFileSize = maxSize;
      filePattern = path;
      this.overwrite = overwrite;
      OpenNextFile(path);
    }

    private void OpenNextFile(string path) {
      int markerPos, markerCount, pos;
      string indexText;
      bool exists;
      // This early return applies only once a file is open, so the first call always creates a
      // file even without numbering.
      if (Writer != null && !(maxFileSize > 0L && (path.IndexOf("?") >= 0))) {
        bytesWritten = 0L;
        return;
      }
      try {
        if ((Writer != null)) {
          Writer.Close();
        }
      }
      catch (System.IO.IOException) {
        throw new CryptoException(304, "Error closing file \"" + path + "\".");
        
      }
      bytesWritten = 0L;
      // Numbering only applies when a size limit is set and the path has a '?' run, at any
      // position; otherwise later calls keep writing to the file already open.
      if ((maxFileSize > 0L && (path.IndexOf("?") >= 0))) {
        markerPos = path.IndexOf("?");
        markerCount = 0;
        
        pos = markerPos;
        
        while ((pos < path.Length) && (path[pos] == '?')) {
          markerCount++;
          pos++;
          
        } 
        
        // Same zero padding as the file names: three markers with fileIndex 12 give "012".
        indexText = "" + fileIndex;
        
        while ((markerCount > indexText.Length)) {
          indexText = "0" + indexText;
          
        } 
        
        path = TextUtil.t(path, 0, markerPos) + indexText + TextUtil.M(path, markerPos+markerCount);
        fileIndex++;
        
      } 
      
      exists = ((new ConfigFile(path)).p());
      
      // The check runs for every numbered file as it is created, not just the first.
      if (!this.overwrite && exists) {
        throw new CryptoException(8, "File \"" + path + "\" exists and Overwrite is set to false.");
        
      } 
      
      try {
        Writer = new FileWriterStream(path);
      }
      catch (System.IO.IOException) {
        throw new CryptoException(3, "Cannot create file \"" + path + "\".");
        
      }
      
      return;
    }

    public override void WriteString(string text) {
      WriteBytes(ByteConverter.t().GetBytes(text));
      
    } 

    /// <summary>
    /// Both methods write one byte through WriteByte, so each counts as a single byte toward the
    /// cap.
    /// </summary>
    public override void WriteLong(long value) {
      WriteByte((int)(value));
      
    }

    
    public override void WriteChar(char value) {
      WriteByte((int)(value));
      
    }

    
    public override void WriteBytes(System.Byte[] buffer) {
      this.Write(buffer,0,buffer.Length);
    }

    public override void Write(System.Byte[] buffer , int offset , int count) {
      int chunk;
      if ((buffer == null)) {
        throw new System.NullReferenceException();
        
      }
      if ((!(offset >= 0) || !(offset <= buffer.Length) || !(count >= 0) || !(offset+count <= buffer.Length) || (offset+count < 0))) {
        throw new System.Exception();
        
      } 
      
      if ((count == 0)) {
        return;
      }
      
      do 
      {
        // Example: with a cap of 100, 90 bytes written and count 25, the chunk is 10. The file
        // then rotates, and the next chunk of 15 goes to the new file, leaving bytesWritten at 15.
        chunk = count;
        if (maxFileSize > 0L) {
          chunk = (int)System.Math.Min((Int64)count, maxFileSize-bytesWritten);
          
        } 
        
        Writer.Write(buffer,offset,chunk);
        offset = offset+chunk;
        count = count-chunk;
        bytesWritten = bytesWritten+(Int64)chunk;
        
        // Rotates as soon as a numbered file is full, so the next write never starts on a file
        // that is already at the limit; without numbering only the count is reset and writing
        // continues in the same file.
        if (maxFileSize > 0L && bytesWritten >= maxFileSize) {
          OpenNextFile(filePattern);
          
        } 
        
        
      } while (count > 0);
      
    } 

    
    public override void Flush() {
      Writer.Flush();
      
    } 

    public override void Close() {
      Writer.Close();
    }


    public override void WriteByte(int value) {
      // The check runs before the byte is written, so a full file is replaced only when more data
      // actually arrives.
      if (maxFileSize > 0L && bytesWritten >= maxFileSize) {
        OpenNextFile(filePattern);
        
      } 
      
      try {
        Writer.WriteByte(value);
      }
      catch (System.IO.IOException) {
        // Errors from the underlying write are reported with the pattern, not the numbered file
        // name.
        throw new CryptoException(3, "Cannot create file \"" + filePattern + "\".");
        
      }
      bytesWritten++;
      return;
    }

    /// <summary>
    /// Counts numbered files created; it stays 0 without numbering.
    /// </summary>
    public int GetFileIndex() {
      int index = fileIndex;
      return index;
    }


}

}
