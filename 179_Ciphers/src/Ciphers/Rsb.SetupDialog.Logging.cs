/*
 * Reads delimited records from a chunked text source and manages the file streams behind it.
 * ReadNextValue scans successive chunks for marker strings, stores the first field in fileMode and
 * joins the second into HeaderValue. OpenFile and OpenStream set OutputStream, and CloseStreams
 * releases both streams and clears them.
 */
namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		internal string ReadNextValue()
		{
			int index, length;
			MelmeTro.core.j2cs.ByteBuffer buffer;
			string text = (string)ReadChunk(0, 0);

			// If the marker is absent, the tail of the text is passed back to ReadChunk, so a
			// marker split across two reads can still match. A result of exactly five characters
			// means no new text arrived, so it throws.
			while ((index = XteaCryptoTransform.IndexOfText<string, string>(text, StringTable2.DecodeString(1617504464, typeof(MelmeTro.core.j2cs.Constant), 4), 938, 'ΰ')) == -1)
			{
				text = (string)ReadChunk(LengthHelper.GetLength<string>(text, 909, 932) - 5, 5);
				if (LengthHelper.GetLength<string>(text, 626, 603) == 5)
					throw new TextCodecException(1, CertificateSlot.ResolveString(0L, 0, 417224017));
			}
			// Parsing continues six characters past the marker's start.
			length = LengthHelper.GetLength<string>(text, 100, 77) - (index + 6);
			text = (string)ReadChunk(index + 6, length);

			index = XteaCryptoTransform.IndexOfText<string, string>(text, Program.DecryptString(620696470, typeof(IFolderProvider), 3, null), 901, 'Ο');
			if (index == -1)
				throw new TextCodecException(1, CertificateSlot.ResolveString(4L, 7, 417224022));
			// The text before the next marker becomes fileMode; if there is no such marker, code 1
			// is thrown.
			fileMode = MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, index);
			length = LengthHelper.GetLength<string>(text, 122, 83) - (index + 1);
			buffer = new MelmeTro.core.j2cs.ByteBuffer();
			text = (string)ReadChunk(index + 1, length);

			// Text is added to buffer until the closing marker appears. The last character is kept
			// for overlap, and a one-character read means the input ran out.
			while ((index = XteaCryptoTransform.IndexOfText<string, string>(text, ContextHolder.DecodeString(110438821, 3, typeof(Pattern)), 641, 'ʛ')) == -1)
			{
				int end = LengthHelper.GetLength<string>(text, 193, 232);
				buffer.Append(MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, end - 1));
				text = (string)ReadChunk(end - 1, 1);
				if (text.Length == 1)
					throw new TextCodecException(1, CertificateSlot.ResolveString(4L, 7, 417224022));
			}
			length = LengthHelper.GetLength<string>(text, 574, 535) - (index + 1);
			ReadChunk(index + 1, length);
			// When a second marker sits right before the closing one, index is lowered so that
			// character is left out of the value.
			if (XteaCryptoTransform.IndexOfText<string, string>(text, StringResolver.DecodeString(null, 8, null, 985241343), 276, 'Ď') + 1 == index)
				index--;
			text = DirectoryScanner.ConcatPaths<string, string>(ResourceBlob.ConvertToString<object>(buffer, '̽', 834), MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, index), 'Ƃ', 471);

			// The value is appended only when HeaderValue ends with DefaultSettingName; otherwise
			// it replaces HeaderValue.
			if (Matcher.EndsWithText<string, string>(HeaderValue, SettingNode.DefaultSettingName, 'ƽ', 462))
				HeaderValue = DirectoryScanner.ConcatPaths<string, string>(HeaderValue, text, '\u0012', 71);
			else
				HeaderValue = text;
			return HeaderValue;
		}

		void OpenFile(string path)
		{
			var file = new MelmeTro.core.j2cs.JavaFile(path);
			// Code 8 means the file exists and Overwrite is off.
			if (!contentHolder.Overwrite && file.Exists())
				throw new TextCodecException(8, ConfigWriter.ConcatThree<string, string, string>(EncodedRecord.DecodeString(null, 2130589886, 8, 4), path, ConfigWriter.DecodeString(1221376801, 8L, 8), 455, 'Ƽ'));
			if (!file.Exists())
				file.CanAccess();
			try
			{
				OutputStream = new FileWriteStream(path);
			}
			catch (System.IO.IOException)
			{
				// After an IOException, code 3 is thrown if the file still doesn't exist, and code
				// 4 otherwise.
				if (!file.Exists())
					throw new TextCodecException(3, string.Concat(CertificateSlot.ResolveString(10L, 8, 417223975), path, Program.DecryptString(620696353, typeof(DirectoryScanner), 1, null)));
				throw new TextCodecException(4, ConfigWriter.ConcatThree<string, string, string>(ContextHolder.DecodeString(110438823, 5, typeof(ZalroRex.ServerOptionsForm.SettingsHost)), path, Program.DecryptString(620696355, typeof(ChaCha20Decryptor), 3, null), 504, 'ƃ'));
			}
		}

		void OpenStream(string path)
		{
			OutputStream = new FileWriterStream(path, contentHolder.WriteMode, contentHolder.Overwrite);
		}

		void CloseStreams()
		{
			// Each stream is closed only when its flag is set, and IOException is ignored. Both
			// references are nulled in every case.
			try
			{
				if (isClosed && InputStream != null)
					InputStream.Close();
			}
			catch (System.IO.IOException)
			{
			}
			try
			{
				if (isDirty && OutputStream != null)
					OutputStream.Close();
			}
			catch (System.IO.IOException)
			{
			}
			InputStream = null;
			OutputStream = null;
		}

		public void Skip(int count)
		{
			ApplyMode(count);
		}
	}
}
