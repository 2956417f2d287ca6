using System;
using System.IO;

namespace QueryRewriting
{
	/// <summary>
	/// A stream which reads or writes an OS file.
	/// </summary>
	internal sealed class LocalFileStream : CipherStream
	{
		/// <summary>
		/// The opened OS file.
		/// </summary>
		private DiskStream file = null;

		/// <summary>
		/// Construct a LocalFileStream object.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="append">If an existing file is kept and written from its end.</param>
		/// <exception cref="IOException">if an I/O error occurs</exception>
		public LocalFileStream(String fileName, bool append)
		{
			// check the old file first
			ExpiryParser f = new ExpiryParser(fileName);
			// When no file exists a new one is created, so append on a missing file starts from
			// offset zero.
			if(!f.Exists())
			{
				// no old file, create a new one
				if(! f.CreateNewFile())
				{
					throw new IOException("Failed to create file.");
				}
				file = new DiskStream(fileName, "rw");
			}
			else
			{
				// Without append an existing file is deleted and recreated, so any earlier
				// contents are lost even if the transfer later fails.
				if(!append)
				{
					// delete the old file and create a new one
					if(! f.Delete())
					{
						// Throwing here leaves the object without an open file; no half-built
						// stream is returned.
						throw new IOException("Failed to delete old file.");
					}
					if(! f.CreateNewFile())
					{
						throw new IOException("Failed to create file.");
					}
					file = new DiskStream(fileName, "rw");
				}
				else
				{
					// use the old file and move to its end
					file = new DiskStream(fileName, "rw");
					// Appending relies on positioning the pointer at the current length, so
					// resumed data lands right after the existing bytes.
					SeekTo(GetFileLength());
				}
			}
		}

		/// <summary>
		/// Writes the specified byte to this file at the current file pointer.
		/// </summary>
		/// <param name="b">an unsigned byte value to be written.</param>
		/// <exception cref="IOException">if an I/O error occurs.</exception>
		public override void WriteByte(int b)
		{
			// Only the low eight bits are kept, so 0x1FF is written as 0xFF.
			Write(new byte[]{ (byte)(b & 0xff) }, 0, 1);
		}

		/// <summary>
		/// Writes data to this file.
		/// </summary>
		/// <param name="data">data to be written.</param>
		/// <param name="posInData">the position in the data to be written from.</param>
		/// <param name="length">The length of data to be written.</param>
		/// <exception cref="IOException">if an I/O error occurs.</exception>
		public override void Write(byte[] data, int posInData, int length)
		{
			if(file == null)
			{
				// The file field is null only after Close, so every operation after closing fails
				// with this exception.
				throw new IOException("The file is closed.");
			}
			file.Write(data, posInData, length);
		}

		/// <summary>
		/// Releases any system resources associated with the file. 
		/// </summary>
		/// <exception cref="IOException">If an I/O error occurs</exception>
		public override void Close()
		{
			if(file != null)
			{
				file.Close();
				// Clearing the field makes a second Close a no-op.
				file = null;
			}
		}

		/// <summary>
		/// Sets the file pointer to the specified value.
		/// </summary>
		/// <param name="position">the file pointer to set, offset from the beginning of the file.</param>
		/// <exception cref="IOException">if an I/O error occurs.</exception>
		public void SeekTo(long position)
		{
			if(file == null)
			{
				throw new IOException("The file is closed.");
			}
			file.Seek(position);
		}

		/// <summary>
		/// Returns the length of the file.
		/// </summary>
		/// <returns>the offset of the end from the beginning of the file.</returns>
		/// <exception cref="IOException">if any I/O error occurs.</exception>
		public long GetFileLength()
		{
			long tail;
			if(file == null)
			{
				throw new IOException("The file is closed.");
			}
			tail = file.GetLength();
			return tail;
		}

	} // class LocalFileStream
}
