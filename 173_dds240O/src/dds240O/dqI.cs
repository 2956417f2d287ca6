using System;
using System.IO;

namespace dds240O{
/// <summary>
/// 
/// The <code>dqI</code> is a subclass of <code>dmg</code> that represents the data 
/// in an existing file.
/// 	
/// </summary>
///
/// <seealso cref="dmg">
/// 
/// </seealso>
sealed class dqI : dmg
{
    /// <summary>
    /// the opened local file.
    /// </summary>
    private WII file = null;

    /// <summary>
    /// create a <code>dqI</code> object which wrap a local file.
    /// </summary>
    /// <param name="fileName">
    /// name of the file.
    /// </param>
    /// <param name="append">
    /// true if the file is append to otherwise false.
    /// </param>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
    public dqI(System.String fileName, bool append) {
	IIB info = new IIB(fileName);
	// When the file does not exist it is created empty, so the append flag has no effect on a new
	// file.
	bool ok = info.k();
	if (!ok) {
		ok = info.J();
		if (!ok)
			throw new System.IO.IOException("Failed to create file.");
		this.file = new WII(fileName, "rw");
	} else {
		ok = append;
		// Without append an existing file is deleted and recreated, so old content never survives
		// a non-append open.
		if (!ok) {
			ok = info.R();
			if (!ok)
				throw new System.IO.IOException("Failed to delete old file.");

			ok = info.J();
			if (!ok)
				throw new System.IO.IOException("Failed to create file.");

			this.file = new WII(fileName, "rw");
		} else {
			// Opening with "rw" does not move to the end by itself; the seek to the current length
			// below is what makes writes append.
			this.file = new WII(fileName, "rw");
			//befor appending, postion the file to the end of file.
			this.g(this.d());
		}
	}
}

    /// <summary>
    /// close the local file.
    /// </summary>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
     public override void zq()
    {
// Closing twice is allowed; the second call finds the file null and does nothing.
bool closed = this.file == null;
if (!closed) {
	this.file.J();

	this.file = null;
}
    }

    /// <summary>
    /// Writes the specified byte to this file.
    /// @param byte	
    /// the byte to be written.
    /// </summary>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
     public override void fe(int b)
    {
    // Only the low 8 bits of the int are written, so 0x1FF is stored as 0xFF.
    this.DH(new byte[] { (byte)(b & 0xff) }, 0, 1);
    }

    /// <summary>
    /// Writes len bytes from the specified byte array starting at offset off to
    /// this file.
    /// </summary>
    /// <param name="data">
    /// the data.
    /// </param>
    /// <param name="offset">
    /// the start offset in the data.
    /// </param>
    /// <param name="length">
    /// the number of bytes that are written to this file.
    /// </param>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
    public override void DH(byte[] data, int offset, int length) {
	  // Writes after close throw instead of silently dropping data.
	  bool open = !(this.file == null);
	  if (!open) {
		throw new System.IO.IOException("The file is closed.");
	}

	this.file.d(data, offset, length);
}

    /// <summary>
    /// Move the file offset pointer to the specified "seek" position.
    /// </summary>
    /// <param name="position">
    /// offset position.
    /// </param>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
    public void g(long position) {
bool open = !(this.file == null);
if (!open) {
	throw new System.IO.IOException("The file is closed.");
}

this.file.Y(position);
}

    /// <summary>
    /// Get the current file offset pointer.
    /// </summary>
    /// <returns>
    /// the current file offset pointer.
    /// </returns>
    /// <exception>
    /// IOException if I/O error occurs.
    /// </exception>
  public long d() {
long position;
bool open = !(this.file == null);
	if (!open) {
		throw new System.IO.IOException("The file is closed.");
	}

	position = this.file.U();

	return position;
}
}
}
