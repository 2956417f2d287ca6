/*
 * A thin wrapper over a System.IO.Stream whose virtual read, write, flush and close members
 * subclasses override to redirect data. The parameterless constructor backs the wrapper with an
 * in-memory stream. Implicit conversions let a Col and a Stream stand in for each other, with null
 * mapping to null.
 */
using System;
using System.Web;
using System.Security;
using System.IO;
namespace dlo150p {
  /// <summary>
  /// Wraps a stream of bytes.
  /// </summary>
  class Col { // To access a data stream
    protected internal System.IO.Stream M;

    internal
    Col(System.IO.Stream stream)
    { M = stream; }       
    
    internal         Col()
      // throws CodedException
    : this(new System.IO.MemoryStream())
      {}

    public static implicit operator System.IO.Stream(Col value)
      {
	System.IO.Stream d = value != null ? value.M : null;
	return d;
      }

    public static implicit operator Col(System.IO.Stream value)
      {
	Col d = value == null ? null : new Col(value);
	return d;
      }

    public virtual
    Boolean bT()
      // throws CodedException
      {
	Boolean d = M.CanSeek;
	return d;
      }
    
    public virtual
    Int32 bx()
      // throws CodedException
      {
	// Returns the bytes left after the current position: Length 100 and Position 30 give 70. The
	// stream must report its length and position.
	Int32 d = (Int32)((M.Length - M.Position) & 268435455);
	return d;
      }
    
    public virtual
    Int64 jj(Int64 offset)
      // throws CodedException
    {
	// Seeks relative to the current position and returns the new absolute position.
	Int64 d = M.Seek(offset, System.IO.SeekOrigin.Current);
	return d;
      }
    
    public virtual
    Int32 bH()
      // throws CodedException
    {
      Int32 d = M.ReadByte();
      return d;
    }
    
    public virtual
    Int32 jM(byte[] buffer)
      // throws CodedException
      {
	Int32 d = VG(buffer, 0, buffer.Length);
	return d;
      }
    
    public virtual
    Int32 VG(byte[] buffer, Int32 offset, Int32 count)
      // throws CodedException
      {
	Int32 d1 = M.Read(buffer, offset, count);
	// A read that returns 0 is reported as -1, so callers loop until they see -1. A count of 0
	// also yields -1.
	Int32 d = ((d1 == 0) ? -1 : d1);
	return d;
      }
    
    public virtual
    void jE(String value)
      // throws CodedException;
    { jE(Cuo.A(value)); }

    public virtual
    void jE(Int32 value)
      // throws CodedException;
    {
      // Only the low byte is written, so 321 writes 65. The Int64 and Char overloads truncate the
      // same way.
      M.WriteByte((byte)value);
    }

    public virtual
    void jE(Int64 value)
      // throws CodedException;
    {
      M.WriteByte((byte)value);
    }

    public virtual
    void jE(Char value)
      // throws CodedException;
    {
      M.WriteByte((byte)value);
    }

    public virtual
    void Vb(byte[] buffer, Int32 offset, Int32 count)
      // throws CodedException;
    {
      M.Write(buffer, offset, count);
    }

    public virtual
    void jE(byte[] buffer)
      // throws CodedException;
    {
      Vb(buffer, 0, buffer.Length);
    }

    public virtual
    byte[] S()
      // throws CodedException
    {
      // Only an in-memory stream can hand back its contents. Any other stream yields null.
      byte[] d = (M is System.IO.MemoryStream) ? ((System.IO.MemoryStream)M).ToArray() : null;
      return d;
    }

    public virtual
    void bq()
      // throws CodedException
    {
      if (M != null) {
	M.Close();
      }
    }

    public virtual
    void bN()
      // throws CodedException
    {
      M.Flush();
    }
  }
} // namespace dlo150p
