using System.IO;
namespace dds240O {
/// <summary>
/// 
/// The <code>dqF</code> is a subclass of <code>dmg</code> that represents the
/// data in memory.
/// 
/// </summary>
///
/// <seealso cref="dmg">
/// 
/// </seealso>
sealed class dqF : dmg
{
    /// <summary>
    /// the parent DI.
    /// </summary>
    private dqW owner = null;

    /// <summary>
    /// the memory area.
    /// </summary>
    private IkL buffer = null;

    /// <summary>
    /// create a <code>dqF</code> object which directly wrap the Source.
    /// </summary>
    /// <param name="parent">
    /// parent DI.
    /// </param>
    /// <param name="preload">
    /// if it is writable?
    /// </param>
    public dqF(dqW parent, bool preload) {
	owner = parent;

	buffer = new IkL();

bool skip = !preload;
if (!skip) {
	 // Preload copies the owner's current bytes so that later writes add to them rather than
	 // replace them.
	 byte[] arrytmp = parent.x();
	if (arrytmp != null && arrytmp.Length > 0) {
		buffer.DH(arrytmp, 0, arrytmp.Length);
	}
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
    public override void fe(int value) {
        // The cast keeps only the low 8 bits, the same as masking with 0xff.
        this.DH(new byte[] { (byte)value }, 0, 1);
    }
    /// <summary>
    /// Close the FileMemory. The data is send to the parent and the memory area freed.
    /// </summary>
     public override void zq()
    {
// A second close returns early, so the owner receives the data only once.
bool open = buffer != null;
if (!open) {
	return;
}

	// The buffer is flushed before its contents are handed to the owner, then it is closed and
	// dropped. Later writes throw.
	buffer.zW();

	owner.P(buffer.m());

	buffer.zq();

	buffer = null;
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
	bool open = !(buffer == null);
	if (!open) {
		throw new System.IO.IOException("The stream is closed.");
	}

	buffer.DH(data, offset, length);
}
}
}
