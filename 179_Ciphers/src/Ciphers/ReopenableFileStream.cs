/*
 * Reads a file as one byte stream or, when the path contains a marker, as a series of numbered
 * files read back to back. OpenFile closes any current stream, writes the reopen counter into the
 * run of '?' characters at the marker, opens that name and increments the counter. Read and
 * Available call OpenFile again with the template path whenever a numbered stream reports no bytes
 * left. The series ends when a later file cannot be opened, after which reads return -1.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelmeTro.core.j2cs;
namespace Ciphers
{
	internal sealed class ReopenableFileStream:CoreStream
	{
		private string fileName;

		private bool numbered;

		private ChaCha20Algorithm.StreamHolder holder = new ChaCha20Algorithm.StreamHolder();

		public ReopenableFileStream(string path)
		{
			fileName = StringTable.DecodeString(1115147799, 5, null);
			numbered = false;
			Ⴀ = 0;
			// The template path keeps its '?' run, so each reopen can build the next name from it.
			fileName = path;
			this.OpenFile(path);
		}

		private void OpenFile(string path)
		{
			try
			{
				if (holder.Stream != null)
				{
					holder.Stream.Close();
				}
			}
			catch (IOException)
			{
				throw new TextCodecException(304, StringTable.DecodeString(1115145335, 3, path) + path + Program.DecryptString(620696353, typeof(ExtendedProcessor), 1, path));
			}
			// Only a marker found past index 0 makes the stream numbered; otherwise the path is
			// opened as given.
			if (XteaCryptoTransform.IndexOfText(path, StringTable2.DecodeString(1617504614, typeof(GcmMode), 5), 679, 'ʽ') > 0)
			{
				numbered = true;
				int start = XteaCryptoTransform.IndexOfText(path, StringTable2.DecodeString(1617504611, typeof(NumericBinder), 0), 239, 'õ');
				int width = 0;
				for (int index = start; index < path.Length && PrivateKeyDecoder.ReadCharAt(path, index, 72, '\u0004') == '?'; index++)
				{
					width++;
				}
				string number = KeyStore.DecodeText<object>(Ⴀ, 830, 'ͱ');
				// The pad string is prepended until the number fills the '?' run; a number already
				// wider replaces the run whole.
				while (width > number.Length)
				{
					number = DirectoryScanner.ConcatPaths(StringTable.DecodeString(1115147789, 3, path), number, 'ɵ', 544);
				}
				path = Converter.GetSubstring(path, 0, start) + number + Converter.GetSubstring(path, start + width);
				Ⴀ++;
			}
			bool exists = new JavaFile(path).Exists();
			// Only the first file, with the counter still at most 1, must exist; a missing later
			// file ends the series below.
			if (Ⴀ <= 1 && !exists)
			{
				throw new TextCodecException(4, EncodedRecord.DecodeString(null, 2130589879, 1, 4) + path + CertificateSlot.ResolveString(9L, 1, 417223697));
			}
			try
			{
				holder.Stream = new FileReadStream(path);
			}
			catch (IOException)
			{
				if (Ⴀ <= 1)
				{
					throw new TextCodecException(4, ContextHolder.DecodeString(110438816, 2, typeof(TypeRefC)) + path + StringResolver.DecodeString(null, 3, null, 985241712));
				}
				// Dropping the stream, clearing numbered and undoing the increment ends the
				// series: Read then returns -1, Available returns 0, and no further reopen is
				// tried.
				holder.Stream = null;
				numbered = false;
				Ⴀ--;
			}
		}

		public override int Read()
		{
			if (numbered && Available() == 0)
			{
				this.OpenFile(fileName);
			}
			if (holder.Stream == null)
			{
				return -1;
			}
			return holder.Stream.Read();
		}

		public override int Read(byte[] buffer)
		{
			int result = Read(buffer, 0, buffer.Length);
			return result;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0)
			{
				throw new Exception();
			}
			if (count == 0)
			{
				return 0;
			}
			// The first byte is read outside the try, so its IOException reaches the caller; an
			// IOException after at least one byte is swallowed and the partial count is returned.
			int value = Read();
			if (value == -1)
			{
				return -1;
			}
			buffer[offset] = (byte)value;
			int read = 1;
			try
			{
				for (; read < count; read++)
				{
					value = Read();
					if (value == -1)
					{
						break;
					}
					buffer[offset + read] = (byte)value;
				}
			}
			catch (IOException)
			{
			}
			return read;
		}

		public override long Skip(long count)
		{
			long result = holder.Stream.Skip(count);
			return result;
		}

		public override int Available()
		{
			// A stream that is not numbered never reopens here.
			bool hasData = numbered ? holder.Stream.Available() != 0 : true;
			if (!hasData)
			{
				this.OpenFile(fileName);
			}
			if (holder.Stream == null)
			{
				return 0;
			}
			return holder.Stream.Available();
		}

		public override void Close()
		{
			if (holder.Stream != null)
			{
				holder.Stream.Close();
			}
		}

		public override bool MarkSupported()
		{
			bool result = holder.Stream.MarkSupported();
			return result;
		}

		public int GetReopenCount()
		{
			return Ⴀ;
		}

		[System.Security.SecuritySafeCritical]
		static ReopenableFileStream()
		{
			// Runs once, before the type is first used.
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static byte[] ExportCertificate<T0>(T0 certificate, X509ContentType contentType, short e, short h) where T0 : X509Certificate
		{
			return certificate.Export(contentType);
		}

		internal sealed class ListPair
		{
			internal IList PendingItems;

			internal IList ReadyItems;

			internal ListPair()
			{
			}
		}
	}
}
