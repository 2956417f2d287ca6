/*
 * Reads and writes text files that may be encrypted. A protected file starts with the
 * ProtectedHeader bytes, followed by data written through EncryptingStream; on reading, the header
 * is detected and the file is wrapped in a DecryptingStream. Level 0 uses PrimaryKey, level 1 uses
 * SecondaryKey, and level 2 means plain bytes with no header. The text helpers open and wrap a
 * stream, then read or write all the text through a StreamReader or StreamWriter, whose Close also
 * closes the wrapped stream.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
	internal class ProtectedFile
	{
		public static bool IsProtectedFile(string filePath)
		{
			ByteArrayValue source = null;
			try
			{
				source = new ByteSource(filePath);
				byte[] array = new byte[ProtectedFile.ProtectedHeader.Length];
				int num = 0;
				// Loops because one read may return fewer bytes than asked; a file shorter than
				// the header returns false.
				while (num < ProtectedFile.ProtectedHeader.Length)
				{
					int num2 = 0;
					try
					{
						num2 = source.R(array, num, ProtectedFile.ProtectedHeader.Length - num);
					}
					catch (Exception ex)
					{
						throw new WrappedException(ex);
					}
					if (num2 <= 0)
					{
						return false;
					}
					num += num2;
				}
				for (int i = 0; i < array.Length; i++)
				{
					if (ProtectedFile.ProtectedHeader[i] != array[i])
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception ex2)
			{
				throw new WrappedException(ex2);
			}
			finally
			{
				// Any exception from source.PN() during cleanup is ignored, so it cannot replace
				// the returned value or an exception already in flight.
				if (source != null)
				{
					try
					{
						source.PN();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private static Stream WrapForRead(Stream input, ProtectionSettings fileProtector, int protectionLevel)
		{
			// Levels 0 and 1 need a seekable stream to skip the header, and an unknown level also
			// seeks before the switch rejects it.
			if (protectionLevel != 2)
			{
				try
				{
					input.Seek((long)ProtectedFile.ProtectedHeader.Length, SeekOrigin.Begin);
				}
				catch (Exception inner)
				{
					throw new WrappedException(inner);
				}
			}
			Stream result;
			switch (protectionLevel)
			{
			case 0:
				result = new DecryptingStream(input, fileProtector.PrimaryKey);
				break;
			case 1:
				result = new DecryptingStream(input, fileProtector.SecondaryKey);
				break;
			case 2:
				result = input;
				break;
			default:
				throw new WrappedException("Invalid file protection level");
			}
			return result;
		}

		private static Stream WrapForWrite(Stream output, ProtectionSettings fileProtector, int protectionLevel)
		{
			// The header goes out before any encrypted bytes, at the offset WrapForRead later
			// skips.
			if (protectionLevel != 2)
			{
				try
				{
					output.Write(ProtectedFile.ProtectedHeader, 0, ProtectedFile.ProtectedHeader.Length);
				}
				catch (Exception inner)
				{
					throw new WrappedException(inner);
				}
			}
			Stream result;
			switch (protectionLevel)
			{
			case 0:
				result = new EncryptingStream(output, fileProtector.PrimaryKey);
				break;
			case 1:
				result = new EncryptingStream(output, fileProtector.SecondaryKey);
				break;
			case 2:
				result = output;
				break;
			default:
				throw new WrappedException("Invalid file protection level");
			}
			return result;
		}

		public static string ReadStreamText(Stream inputFileStream, string encoding)
		{
			StreamReader streamReader = null;
			string result;
			try
			{
				// A null or empty encoding leaves StreamReader on its default UTF-8 decoding with
				// byte order mark detection.
				if (!string.IsNullOrEmpty(encoding))
				{
					streamReader = new StreamReader(inputFileStream, Encoding.GetEncoding(encoding));
				}
				else
				{
					streamReader = new StreamReader(inputFileStream);
				}
				result = streamReader.ReadToEnd();
			}
			catch (Exception inner)
			{
				throw new WrappedException(inner);
			}
			finally
			{
				if (streamReader != null)
				{
					// Closing the reader also closes the wrapped stream and the file beneath it.
					streamReader.Close();
				}
			}
			return result;
		}

		public static void WriteStreamText(Stream output, string content, string encoding)
		{
			StreamWriter streamWriter = null;
			try
			{
				Encoding encoding2;
				if (!string.IsNullOrEmpty(encoding))
				{
					encoding2 = Encoding.GetEncoding(encoding);
					// Any UTF-8 encoding is swapped for one that emits no byte order mark, so no
					// BOM is written before the text.
					if (encoding2 is UTF8Encoding)
					{
						encoding2 = new UTF8Encoding(false);
					}
					streamWriter = new StreamWriter(output, encoding2);
				}
				else
				{
					streamWriter = new StreamWriter(output);
				}
				streamWriter.Write(content);
			}
			catch (Exception inner)
			{
				throw new WrappedException(inner);
			}
			finally
			{
				if (streamWriter != null)
				{
					// Closing the writer closes the wrapped stream, and for an EncryptingStream
					// that sends the final chunk, so the file is complete only after this call.
					streamWriter.Close();
				}
			}
		}

		public static Stream OpenRead(ProtectionSettings protectionUnit, string filePath, int protectionLevel)
		{
			Stream result;
			try
			{
				// Unprotected settings force level 2, and a file without the header is read as
				// plain text whatever level was asked for.
				if (!protectionUnit.IsProtected)
				{
					protectionLevel = 2;
				}
				if (ProtectedFile.IsProtectedFile(filePath))
				{
					// With the header present, level 2 is refused; under Default settings, for
					// example, every protected file throws here.
					if (protectionLevel == 2)
					{
						throw new WrappedException("Cannot read protected file in public mode");
					}
				}
				else
				{
					protectionLevel = 2;
				}
				filePath = StringUtil.I(filePath);
				FileStream input;
				try
				{
					input = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				catch (Exception ex)
				{
					throw new WrappedException("Unable to open file for read: " + StringUtil.jE(ex));
				}
				result = ProtectedFile.WrapForRead(input, protectionUnit, protectionLevel);
			}
			catch (CdcException)
			{
				throw;
			}
			catch (Exception ex2)
			{
				throw new WrappedException(ex2);
			}
			return result;
		}

		public static Stream OpenAppend(IDocumentEditor editor, string filePath, int protectionLevel, bool append)
		{
			Stream result;
			try
			{
				// Append is checked against the requested level before the settings can lower it,
				// so appending at level 0 or 1 throws even under unprotected settings.
				if (append && protectionLevel != 2)
				{
					throw new WrappedException("Cannot append to protected files");
				}
				ProtectionSettings settings = DbUtilities.GetFileUtil(editor);
				if (!settings.IsProtected)
				{
					protectionLevel = 2;
				}
				IStreamStore store = StringUtil.jr(editor);
				// Appending opens the store with mode "fw+" and otherwise "fw"; the third
				// OpenWrite argument is true only when not appending.
				string text = (append ? "fw+" : "fw");
				Stream input = store.OpenWrite(filePath, text, !append);
				result = ProtectedFile.WrapForWrite(input, settings, protectionLevel);
			}
			catch (CdcException)
			{
				throw;
			}
			catch (Exception inner)
			{
				throw new WrappedException(inner);
			}
			return result;
		}

		public static Stream OpenWrite(ProtectionSettings fileProtector, string filePath, int protectionLevel, bool append)
		{
			Stream result;
			try
			{
				if (append && protectionLevel != 2)
				{
					throw new WrappedException("Cannot append to protected files");
				}
				if (!fileProtector.IsProtected)
				{
					protectionLevel = 2;
				}
				filePath = StringUtil.I(filePath);
				FileMode mode;
				// FileMode.Create truncates an existing file, and FileShare.None keeps others out
				// while the stream is open.
				if (append)
				{
					mode = FileMode.Append;
				}
				else
				{
					mode = FileMode.Create;
				}
				FileStream fileStream = File.Open(filePath, mode, FileAccess.Write, FileShare.None);
				result = ProtectedFile.WrapForWrite(fileStream, fileProtector, protectionLevel);
			}
			catch (CdcException)
			{
				throw;
			}
			catch (Exception inner)
			{
				throw new WrappedException(inner);
			}
			return result;
		}

		public static string ReadTextWithEncoding(ProtectionSettings fileProtector, string filePath, int protectionLevel, string encoding)
		{
			return ProtectedFile.ReadStreamText(ProtectedFile.OpenRead(fileProtector, filePath, protectionLevel), encoding);
		}

		public static void WriteTextFile(IDocumentEditor editor, string content, string filePath, int protectionLevel, bool append, string encoding, bool appendNewLine)
		{
			// The newline is added only when both appendNewLine and append are true, so a fresh
			// write adds none.
			if (appendNewLine && append)
			{
				content += Environment.NewLine;
			}
			ProtectedFile.WriteStreamText(ProtectedFile.OpenAppend(editor, filePath, protectionLevel, append), content, encoding);
		}

		public static void WriteProtectedText(ProtectionSettings fileProtector, string content, string filePath, int protectionLevel, bool append, string encoding, bool appendNewLine)
		{
			if (appendNewLine && append)
			{
				content += Environment.NewLine;
			}
			ProtectedFile.WriteStreamText(ProtectedFile.OpenWrite(fileProtector, filePath, protectionLevel, append), content, encoding);
		}

		public static string ReadProtectedText(ProtectionSettings protectionUnit, string filePath, int protectionLevel)
		{
			return ProtectedFile.ReadTextWithEncoding(protectionUnit, filePath, protectionLevel, null);
		}

		public static void WriteUtf8Text(IDocumentEditor editor, string content, string filePath, int protectionLevel, bool append)
		{
			ProtectedFile.WriteTextFile(editor, content, filePath, protectionLevel, append, "utf-8", true);
		}

		public static void WriteUtf8ProtectedText(ProtectionSettings fileProtector, string content, string filePath, int protectionLevel, bool append)
		{
			ProtectedFile.WriteProtectedText(fileProtector, content, filePath, protectionLevel, append, "utf-8", true);
		}

		public static void WriteProtectedTextWithEncoding(ProtectionSettings fileProtector, string content, string filePath, int protectionLevel, bool append, string encoding)
		{
			ProtectedFile.WriteProtectedText(fileProtector, content, filePath, protectionLevel, append, encoding, true);
		}

		/// <summary>
		/// Follows the same chain as WriteUtf8ProtectedText; both end in WriteProtectedText with
		/// utf-8 and appendNewLine true.
		/// </summary>
		public static void WriteTextDefault(ProtectionSettings fileProtector, string content, string filePath, int protectionLevel, bool append)
		{
			ProtectedFile.WriteProtectedTextWithEncoding(fileProtector, content, filePath, protectionLevel, append, "utf-8");
		}

		/// <summary>
		/// Eight marker bytes, written before protected content and compared byte for byte by
		/// IsProtectedFile.
		/// </summary>
		public static byte[] ProtectedHeader = new byte[] { 0, 82, 83, 66, 69, 78, 67, 0 };
	}
}
