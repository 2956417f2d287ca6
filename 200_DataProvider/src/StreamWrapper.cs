/*
 * Wraps a System.IO.Stream, in-memory by default, behind virtual read, write, seek and close
 * methods that subclasses can override. Reads return -1 instead of 0 at end of stream, and
 * implicit conversions let a Stream and a wrapper stand in for each other.
 */
using System.IO;

namespace DataProvider {
	/// <summary>
	/// General wrapper around a filestream or some sort or possibly a buffer.
	/// </summary>
	internal class StreamWrapper {
	  /// <summary>
    /// The stream being wrapped
    /// </summary>
    protected internal Stream stream;

	  internal StreamWrapper(Stream stream) {
	    this.stream=stream;
	  }

	  internal StreamWrapper() : this(new MemoryStream()) {}

    /// <summary>
    /// Both conversions map null to null; converting a Stream creates a new wrapper each time.
    /// </summary>
    public static implicit operator Stream(StreamWrapper wrapper) {
      return wrapper!=null ? wrapper.stream : null;
    }
    public static implicit operator StreamWrapper(Stream stream) {
      return stream==null ? null : new StreamWrapper(stream);
    }

    /// <summary>
    /// Returns whether this file's pointer can be moved.
    /// </summary>
		public virtual bool CanSeek() {
			return stream.CanSeek;
		}


		public virtual int RemainingLength() {
			// The long difference is masked to its low 31 bits so the int is never negative;
			// 2^31+5 remaining bytes gives 5.
			return (int)(stream.Length-stream.Position & 0x7fffffff);
		}
		
		public virtual long SeekRelative(long bytes) {
		  long cur=stream.Position;
			long n = stream.Seek(bytes, SeekOrigin.Current);
			// Reports how far the position actually moved, taken from the position Seek returns.
			long skipped=n-cur;
			return skipped;
		}
		
     public virtual int ReadNextByte() {
       int nextByte=stream.ReadByte();
       return nextByte;
     }
	  
   	public virtual int ReadBuffer(byte[] b) {
   		return ReadInto(b, 0, b.Length);
    }


    public virtual int ReadInto(byte[] b, int offset, int length) {
      int n=stream.Read(b, offset, length);
      // Zero from Stream.Read becomes -1, the end marker that callers such as
      // BufferedStreamWrapper test for.
      int read=n==0 ? -1 : n;
      return read;
    }

		public virtual long GetPosition() {
			return stream.Position;
		}
		
		
    public virtual void SetPosition(long position) {
    	stream.Position=(position);
    }
		
		
    public virtual long GetLength() {
		  return stream.Length;
		}
    



    public virtual void Write(string str) {
      Write(StringHelper.rZ(str));
    }
  	
  	/// <summary>
  	/// Only the low byte is written, so 0x1FF writes 0xFF.
  	/// </summary>
  	public virtual void Write(int b) {
      stream.WriteByte((byte)b);
  	}
  	
		public virtual void Write(long b) {
      stream.WriteByte((byte)b);
		}
			
		public virtual void Write(char c) {
      stream.WriteByte((byte)c);
		}
			
    public virtual void WriteRange(byte[] b, int offset, int length) {
      stream.Write(b, offset, length);
    }

    public virtual void Write(byte[] b)	{
      WriteRange(b, 0, b.Length);
    }

	  public virtual byte[] ToArray2() {
      // Returns null unless the stream is a MemoryStream.
      byte[] bytes=stream is MemoryStream ? ((MemoryStream)stream).ToArray() : null;
      return bytes;
	  }
	
		public virtual void CloseStream() {
			if (stream != null) {
				stream.Close();
			}
		}

    public virtual void FlushStream() {
      stream.Flush();
    }
    
    
    public virtual byte[] ReadAllBytes() {
  		// A MemoryStream yields its whole contents whatever its position; other streams are read
  		// from the current position to the end in 16 KB chunks.
  		if (stream is MemoryStream) { return ((MemoryStream)stream).ToArray();  }
      using (var bos=new MemoryStream()) {
  				byte[] buffer = new byte[16384];
  				int idx;
  				while ((idx = stream.Read(buffer, 0, buffer.Length)) > 0) {
  					bos.Write(buffer, 0, idx);
  				}
  				return bos.ToArray();
      }
    }   
	}
}
