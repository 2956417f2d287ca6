using System.IO;

namespace alviNor
{
	/// <summary>
	/// <para>The local file used as source or target of a data transfer.</para>
	/// </summary>
	internal sealed class ALi : AHg
	{
		/// <summary>
		/// The random access file behind this stream.
		/// </summary>
		private Fsi file = null;
		/// <summary>
		/// Opens or creates the file. 
		/// </summary>
		/// <param name="path">The path of the file. </param>
		/// <param name="append">True to keep an existing file, false to recreate it. </param>
		public ALi(string path, bool append)
		{
			// Three outcomes: a missing file is created empty, an existing file is recreated when
			// append is false, or kept when append is true.
			tQF info = new tQF(path);
			bool exists = info.h();
			if (!exists)
			{
				exists = info.C();
				if (!exists)
				{
					throw new System.IO.IOException("Failed to create file.");
				}
				file = new Fsi(path, "rw");
				return;
			}
			// Existing file: with append false it is deleted and recreated so no old bytes remain
			// past the new data.
			exists = append;
			if (!exists)
			{
				exists = info.Y();
				if (!exists)
				{
					throw new System.IO.IOException("Failed to delete old file.");
				}
				exists = info.C();
				if (!exists)
				{
					throw new System.IO.IOException("Failed to create file.");
				}
				file = new Fsi(path, "rw");
				return;
			}
			// Append keeps the existing contents; h(e()) truncates to the current size before any
			// write.
			file = new Fsi(path, "rw");
			h(e());
		}
		/// <summary>
		/// Writes a byte to the file. 
		/// </summary>
		/// <param name="value">The byte to write. </param>
		public override void Sr(int value)
		{
			ALi self = this;
			byte[] buffer = new byte[1];
			// Only the low eight bits are kept, so 256 is written as 0 and -1 as 255.
			buffer[0] = (byte)(value & 255);
			self.by(buffer, 0, 1);
		}
		/// <summary>
		/// Writes bytes to the file. 
		/// </summary>
		/// <param name="buffer">The buffer that contains bytes to be written. </param>
		/// <param name="offset">The index of the first byte to write. </param>
		/// <param name="count">The number of bytes to write. </param>
		public override void by(byte[] buffer, int offset, int count)
		{
			bool open = !(file == null);
			if (!open)
			{
				throw new System.IO.IOException("The file is closed.");
			}
			file.u(buffer, offset, count);
		}
		/// <summary>
		/// Flushes and closes the file. 
		/// </summary>
		public override void vNd()
		{
			// Closing twice is harmless; later writes throw because the file reference is cleared.
			bool closed = file == null;
			if (!closed)
			{
				file.Y();
				file = null;
			}
		}
		/// <summary>
		/// Truncates the file with a specified size.
		/// </summary>
		/// <param name="size">The file size to truncate. </param>
		public void h(long size)
		{
			bool open = !(file == null);
			if (!open)
			{
				throw new System.IO.IOException("The file is closed.");
			}
			file.V(size);
		}
		/// <summary>
		/// Gets the file size. 
		/// </summary>
		/// <returns>Returns the file size.</returns>
		public long e()
		{
			long size;
			bool open = !(file == null);
			if (!open)
			{
				throw new System.IO.IOException("The file is closed.");
			}
			size = file.w();
			return size;
		}
	}
}
