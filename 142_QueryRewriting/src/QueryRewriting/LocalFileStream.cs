using System.IO;


namespace QueryRewriting
{
	/// <summary>
	/// File stream for writing.
	/// </summary>
	internal sealed class LocalFileStream : OutputStream
	{
		/// <summary>
		/// The fstream.
		/// </summary>
		private RandomAccessFile file = null;
		/// <summary>
		/// Initializes a new instance of the LocalFileStream.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="append">True to append to an existing file, false to create a new file.</param>
		public LocalFileStream(string fileName, bool append)
		{
			// Opens the file so writes can start at an offset: with append it continues after the
			// current length, otherwise any old file is deleted and recreated empty, and a failure
			// at either step throws IOException.
			FileLocator locator = new FileLocator(fileName);
			bool ok = locator.L();
			if (ok == false)
			{
				ok = locator.GS();
				if (ok == false)
				{
					throw new IOException("Failed to create file.");
				}
				this.file = new RandomAccessFile(fileName, "rw");
			}
			else
			{
				ok = append;
				if (ok == false)
				{
					ok = locator.i();
					if (ok == false)
					{
						throw new IOException("Failed to delete old file.");
					}
					ok = locator.GS();
					if (ok == false)
					{
						throw new IOException("Failed to create file.");
					}
					this.file = new RandomAccessFile(fileName, "rw");
				}
				else
				{
					this.file = new RandomAccessFile(fileName, "rw");
					// GetPosition returns the file length, so this moves the pointer to the end
					// and new bytes follow the existing ones.
					SetPosition(GetPosition());
				}
			}
		}
		/// <summary>
		/// Closes this file.
		/// </summary>
		public override void Close()
		{
			// Calling Close more than once does nothing, because the handle is cleared after the
			// first close.
			bool isClosed = this.file == null;
			if (isClosed == false)
			{
				this.file.Close();
				this.file = null;
			}
		}
		/// <summary>
		/// Keeps only the low 8 bits, so 0x1FF is written as 0xFF.
		/// </summary>
		public override void WriteByte(int value)
		{
			LocalFileStream self = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)(value & 255);
			self.Write(buffer, 0, 1);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			bool isClosed = this.file == null;
			if (isClosed == true)
			{
				throw new IOException("The file is closed.");
			}
			this.file.WriteRange(buffer, offset, count);
		}
		/// <summary>
		/// Sets the file pointer offset.
		/// </summary>
		public void SetPosition(long position)
		{
			// Each member checks the handle first, so any use after Close throws IOException
			// instead of failing on a null reference.
			bool isClosed = this.file == null;
			if (isClosed == true)
			{
				throw new IOException("The file is closed.");
			}
			this.file.SetPosition(position);
		}
		/// <summary>
		/// Gets the length of this file.
		/// </summary>
		public long GetPosition()
		{
			// The name says position, but the value is the file length, not the current pointer.
			long result;
			bool isClosed = this.file == null;
			if (isClosed == true)
			{
				throw new IOException("The file is closed.");
			}
			result = this.file.GetLength();
			return result;
		}
	}
}
