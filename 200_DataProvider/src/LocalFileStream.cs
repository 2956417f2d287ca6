namespace DataProvider;

/// <summary>
/// Stream that writes to a local file through a FileSink; after CloseStream every write or seek
/// throws IOException.
/// </summary>
internal sealed class LocalFileStream : StreamWrapper {
	private FileSink sink = null;

	///<summary>
	/// Constructs a file object with the specified file name. 
	/// A file is opened for read and write mode. 
	/// arg1: name of a file to be opened
	/// arg2: if true, appends data at the end of the file
	///</summary>
	public LocalFileStream(string fileName, bool append) {
		FileHandle file = new FileHandle(fileName);
		bool exists = file.H();
		// A missing file is created first, an existing one is recreated unless append is true, so
		// writes start at offset zero except when appending.
		if (!exists) {
			exists = file.ra();
			if (!exists) {
				throw new System.IO.IOException("Failed to create file.");
			}
			this.sink = new FileSink(fileName, "rw");
		}
		else if (!append) {
			exists = file.j();
			if (!exists) {
				throw new System.IO.IOException("Failed to delete old file.");
			}
			exists = file.ra();
			if (!exists) {
				throw new System.IO.IOException("Failed to create file.");
			}
			this.sink = new FileSink(fileName, "rw");
		}
		else {
			this.sink = new FileSink(fileName, "rw");
			// When appending, the sink is moved to the position GetPosition2 reports so new bytes
			// follow the existing content.
			SeekTo(GetPosition2());
		}
	}

	public override void Write(int aByte) {
		// Only the low eight bits are kept, so 0x1FF is written as 0xFF.
		this.WriteRange(new byte[] { (byte)(aByte & 0xFF) }, 0, 1);
	}

	public override void WriteRange(byte[] bytes, int off, int len) {
		if (this.sink == null)
			throw new System.IO.IOException("The file is closed.");
		this.sink.m(bytes, off, len);
	}

	/// <summary>
	/// Calling it twice is harmless because the sink is cleared after the first close.
	/// </summary>
	public override void CloseStream() {
		if (this.sink != null) {
			this.sink.bVu();
			this.sink = null;
		}
	}

	public void SeekTo(long position) {
		if (this.sink == null)
			throw new System.IO.IOException("The file is closed.");
		this.sink.p(position);
	}

	public long GetPosition2() {
		if (this.sink == null)
			throw new System.IO.IOException("The file is closed.");
		return this.sink.bVe();
	}
}
