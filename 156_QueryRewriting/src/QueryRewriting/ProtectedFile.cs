namespace QueryRewriting
{
	/// <summary>
	/// File utilities to abstract things like file protection (encryption, etc.)
	/// </summary>
	internal class ProtectedFile
	{
		/// <summary> The file marker constant for protected files </summary>
		// RSBENC{0}
		public static byte[] ProtectionHeader = new byte[] {0, 82, 83, 66, 69, 78, 67, 0};
		private static object syncRoot = new object();

		/// <summary>
		/// Tests if a file is protected.
		/// </summary>
		public static bool HasMagicHeader(string path)
		{
			StreamAdapter fileStream = null;
			try
			{
				fileStream = new TestFileReader(path);
				byte[] markerBytes = new byte[ProtectionHeader.Length];
				int offset = 0;
				// ReadBlock can return fewer bytes than asked for, so reading goes on until all 8
				// bytes are in or the stream ends.
				while (offset < ProtectionHeader.Length)
				{
					int read;
					try
					{
						read = fileStream.ReadBlock(markerBytes, offset, ProtectionHeader.Length - offset);
					}
					catch (System.Exception e)
					{
						throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
					}
					if (read <= 0)
					{
						return false;
					}
					offset += read;
				}
				for (int i = 0; i < markerBytes.Length; i++)
				{
					if ((ProtectionHeader[i] != markerBytes[i]))
					{
						return false;
					}
				}
				return true;
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
			finally
			{
				if (fileStream != null)
				{
					try
					{
						// Errors raised while closing are swallowed so they do not hide the result
						// or the original error.
						fileStream.CloseStream();
					}
					catch (System.Exception)
					{
						// do nothing
					}
				}
			}
		}

		/// <summary>
		/// Creates an input stream based on the provided file protection and protection level (0 is full, 1 is block, 2 is none).
		/// </summary>
		private static System.IO.Stream WrapReadStream(System.IO.Stream stream, FileProtection file, int mode)
		{
			// In protected modes the cipher text starts after the header, so the stream is moved
			// past the 8 marker bytes before decryption.
			if ((mode != 2))
			{
				try
				{
					stream.Seek(ProtectionHeader.Length, System.IO.SeekOrigin.Begin);
				}
				catch (System.Exception e)
				{
					throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
				}
			}
			switch (mode)
			{
				case 0:
					return new DecryptingReadStream(stream, file.FullKey);
				case 1:
					return new DecryptingReadStream(stream, file.BlockKey);
				case 2:
					return stream;
				default:
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid file protection level", new object[0]);
			}
		}

		/// <summary>
		/// Creates an output stream based on the provided file protection and protection level (0 is full, 1 is block, 2 is
		/// none).
		/// </summary>
		/// <param name="stream">Underlying stream.</param>
		/// <param name="file">File protection.</param>
		/// <param name="mode">Protection level.</param>
		/// <returns> An output stream based on the provided file protection and protection level. </returns>
		private static System.IO.Stream WrapWriteStream(System.IO.Stream stream, FileProtection file, int mode)
		{
			if ((mode != 2))
			{
				try
				{
					// The header is written in clear text before any encrypted bytes, so
					// HasMagicHeader can recognize the file.
					stream.Write(ProtectionHeader, 0, ProtectionHeader.Length);
				}
				catch (System.Exception e)
				{
					throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
				}
			}
			switch (mode)
			{
				case 0:
					return new EncryptingWriteStream(stream, file.FullKey);
				case 1:
					return new EncryptingWriteStream(stream, file.BlockKey);
				case 2:
					return stream;
				default:
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid file protection level", new object[0]);
			}
		}

		/// <summary>
		/// Closing the reader also closes the stream that was passed in.
		/// </summary>
		public static string ReadAllText(System.IO.Stream stream, string encoding)
		{
			System.IO.StreamReader sr = null;
			try
			{
				if ((!string.IsNullOrEmpty(encoding)))
				{
					sr = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(encoding));
				}
				else
				{
					sr = new System.IO.StreamReader(stream);
				}
				string ret = sr.ReadToEnd();
				return ret;
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}
		}

		/// <summary>
		/// Writes out the provided text.
		/// </summary>
		/// <param name="stream"> Output stream </param>
		/// <param name="text"> Text to write. </param>
		/// <param name="encoding"> Encoding name </param>
		public static void WriteAllText(System.IO.Stream stream, string text, string encoding)
		{
			System.IO.StreamWriter sw = null;
			try
			{
				if ((!string.IsNullOrEmpty(encoding)))
				{
					System.Text.Encoding textEncoding = System.Text.Encoding.GetEncoding(encoding);
					// UTF-8 is written without a byte order mark, so appended text never puts a
					// BOM in the middle of the file.
					if ((textEncoding is System.Text.UTF8Encoding))
					{
						textEncoding = new System.Text.UTF8Encoding(false);
					}
					sw = new System.IO.StreamWriter(stream, textEncoding);
				}
				else
				{
					sw = new System.IO.StreamWriter(stream);
				}
				sw.Write(text);
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}
		}

		/// <summary>
		/// Returns an input stream for a given file.
		/// </summary>
		public static System.IO.Stream OpenProtectedRead(FileProtection file, string path, int mode)
		{
			try
			{
				// With protection disabled, the mode is forced to 2. A file that carries the
				// header then fails instead of being read as plain text.
				if ((file.IsEnabled == false))
				{
					mode = 2;
				}
				if (HasMagicHeader(path))
				{
					if ((mode == 2))
					{
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Cannot read protected file in public mode", new object[0]);
					}
				}
				else
				{
					// A file without the header is always read as plain text, whatever mode was
					// asked for.
					mode = 2;
				}
				path = StringUtil2.ResolvePath(path);
				System.IO.Stream fis;
				try
				{
					fis = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				}
				catch(System.Exception e)
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Unable to open file for read: " + StringUtil2.GetMessage(e), new object[0]);
				}
				return WrapReadStream(fis, file, mode);
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
		}

		/// <summary>
		/// Returns an output stream for a given path.
		/// </summary>
		/// <param name="layer">Parent layer of file path.</param>
		/// <param name="file">File name.</param>
		/// <param name="mode">Requested protection level.</param>
		/// <param name="append">Append to existing file.</param>
		/// <returns> An output stream for a given path. </returns>
		public static System.IO.Stream OpenWriteStream(RequestContext layer, string file, int mode, bool append)
		{
			try
			{
				// Encrypted files cannot be appended to, because each write starts a new header
				// and cipher stream.
				if (((append == true) 
							&& (mode != 2)))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Cannot append to protected files", new object[0]);
				}
				FileProtection diskFile = ColumnMapRewriter.GetFileProtection(layer);
                if ((diskFile.IsEnabled == false)) {
                    mode = 2;
                }
				IFileStreamService layerRanger = StringUtil2.GetFileService(layer);
				string openMode = append ? "fw+" : "fw";
				// Writing without append passes true, and append passes "fw+".
				System.IO.Stream stream = layerRanger.Open(file, openMode, (append == false));
				return WrapWriteStream(stream, diskFile, mode);
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
		}

		/// <summary>
		/// Returns an output stream for a given path.
		/// </summary>
		/// <param name="protection">The file protection information.</param>
		/// <param name="path">File path.</param>
		/// <param name="mode">Requested protection level.</param>
		/// <param name="append">Append to existing file.</param>
		/// <returns> An output stream for a given path. </returns>
		public static System.IO.Stream OpenFileStream(FileProtection protection, string path, int mode, bool append)
		{
			try
			{
				if (((append == true) 
							&& (mode != 2)))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Cannot append to protected files", new object[0]);
				}
				if ((protection.IsEnabled == false)) {
					mode = 2;
				}
				path = StringUtil2.ResolvePath(path);
				System.IO.FileMode writeMode;
				if (append == true)
				{
					writeMode = System.IO.FileMode.Append;
				}
				else
				{
					writeMode = System.IO.FileMode.Create;
				}
				// Create truncates an existing file; FileShare.None blocks other readers and
				// writers while the file is open.
				System.IO.Stream retVal = System.IO.File.Open(path, writeMode, System.IO.FileAccess.Write, System.IO.FileShare.None);
				return WrapWriteStream(retVal, protection, mode);
			}
			catch (System.Exception e)
			{
				throw ExceptionConverter.ConvertWithContext(e, ErrorCode.General);
			}
		}

		public static string ReadText(FileProtection file, string path, int mode, string encoding)
		{
			// The stream is closed by ReadAllText, which closes its reader.
			System.IO.Stream fis = OpenProtectedRead(file, path, mode);
			string data = ReadAllText(fis, encoding);
			return data;
		}

		public static void WriteTextFile(RequestContext layer, string text, string file, int mode, bool append, string encoding, bool newLine)
		{
			// A newline is added only when appending, so each appended call ends on its own line.
			if (((newLine == true) 
						&& (append == true)))
			{
				text += System.Environment.NewLine;
			}
			System.IO.Stream fos = OpenWriteStream(layer, file, mode, append);
			WriteAllText(fos, text, encoding);
		}

		public static void WriteTextProtected(FileProtection protection, string text, string path, int mode, bool append, string encoding, bool newLine)
		{
			if (((newLine == true) 
						&& (append == true)))
			{
				text += System.Environment.NewLine;
			}
			System.IO.Stream fos = OpenFileStream(protection, path, mode, append);
			WriteAllText(fos, text, encoding);
		}

		public static string ReadTextDefault(FileProtection file, string path, int mode)
		{
			string ret = ReadText(file, path, mode, null);
			return ret;
		}

		public static void WriteUtf8File(RequestContext layer, string text, string file, int mode, bool append)
		{
			WriteTextFile(layer, text, file, mode, append, "utf-8", true);
		}

		public static void WriteUtf8Protected(FileProtection protection, string text, string path, int mode, bool append)
		{
			WriteTextProtected(protection, text, path, mode, append, "utf-8", true);
		}

		public static void WriteTextWithEncoding(FileProtection protection, string text, string path, int mode, bool append, string encoding)
		{
			WriteTextProtected(protection, text, path, mode, append, encoding, true);
		}

		public static void WriteTextAsUtf8(FileProtection protection, string text, string path, int mode, bool append)
		{
			WriteTextWithEncoding(protection, text, path, mode, append, "utf-8");
		}
	}
}
