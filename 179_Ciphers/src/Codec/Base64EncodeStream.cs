/*
 * Pulls marked fields out of a character stream and manages the input and output streams around
 * that parsing. ReadChunk refills a shared InputBuffer, and ReadLine scans each chunk for three
 * markers in turn. ReadLine stores the text between the first two markers in cachePath and returns
 * the text up to the third marker as options.Label. OpenFile or OpenStream sets OutputStream, and
 * CloseStreams releases both streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro.core;
using MelmeTro.core.j2cs;
using ZalroRex;


namespace Codec
{
	internal sealed partial class Base64EncodeStream : ConfigSettings
	{
	/// <summary>
	/// Moves the c characters that start at index b to the front of InputBuffer, then reads enough
	/// to fill it to 63 characters. For example, b=58 and c=5 keeps characters 58 to 62 and reads
	/// up to 58 more.
	/// </summary>
	private string ReadChunk(int b, int c)
	{
	    int index;
	    SystemUtils.CopyArray(InputBuffer, b, InputBuffer, 0, c);
		index = InputStream.Read(InputBuffer, c, 63 - c);
		// A -1 count is treated as zero characters read, so only the carried characters are
		// converted.
		if (index == -1)
		{
		    index = 0;
		}
		
		IEnumerable<char> ascii = DataConverter.ToChars(InputBuffer, 0, index + c);

		return ascii as string;
	}

	/// <summary>
	/// Runs as a state machine: state 1 looks for the opening marker, state 2 reads the cached
	/// path, and state 3 collects the body until its terminator.
	/// </summary>
	internal string ReadLine()
	{
	    ByteBuffer obj = null;
		int state = 1;
		int t;
		int c;
	    string str = this.ReadChunk(0, 0);

		while (true)
		{
			switch (state)
			{
				case 1:
					t = StringEquality.IndexOf<string, string>(str, BlockTransformer.DecodeString(208580339, null, 27, 0), 890, 847);
					if (t == -1)
					{
						// Keeps the last 5 characters so that a marker split across two reads can
						// still be found. If only those 5 come back, nothing new was read and
						// parsing fails.
						str = this.ReadChunk(Block120.GetLength<string>(str, 327, 340) - 5, 5);
						if (Block120.GetLength<string>(str, 86, 69) == 5)
						{
							throw new DecodeException(1, AssemblyLoader.DecodeString(127056777, 4, null));
						}
						break;
					}

					state = 2;
					c = Block120.GetLength<string>(str, 745, 762) - (t + 6);
					str = this.ReadChunk(t + 6, c);
					break;

				case 2:
					t = StringEquality.IndexOf<string, string>(str, BlockTransformer.DecodeString(208579614, null, 29, 3), 89, 108);
					if (t == -1)
					{
						state = 1;
						break;
					}

					// The text before the marker becomes cachePath, and the scan continues just
					// after the marker.
					this.cachePath = Converter.GetSubstring(str, 0, t);
					state = 3;
					c = Block120.GetLength<string>(str, 868, 887) - (t + 1);
					obj = new ByteBuffer();
					str = this.ReadChunk(t + 1, c);
					break;

				case 3:
					t = StringEquality.IndexOf<string, string>(str, NodeWriter.DecryptString(typeof(PathHelper.TextKey), 0, 2032559117, '\u0007'), 609, 596);
					if (t == -1)
					{
						// Appends all but the last character and carries that one forward. A chunk
						// of exactly one character means the input ended before the terminator.
						c = Block120.GetLength<string>(str, 749, 766);
						obj.Append(Converter.GetSubstring(str, 0, c - 1));
						str = this.ReadChunk(c - 1, 1);
						if (str.Length == 1)
						{
							throw new DecodeException(1, AssemblyLoader.DecodeString(127056780, 1, null));
						}
						break;
					}

					c = Block120.GetLength<string>(str, 321, 338) - (t + 1);
					this.ReadChunk(t + 1, c);
					// If another marker ends right at the terminator, t steps back so that its
					// character is left out of the result.
					if (StringEquality.IndexOf<string, string>(str, BlockTransformer.DecodeString(208576561, null, 23, 6), 359, 338) + 1 == t)
					{
						t--;
					}

					str = StreamWriter.JoinStrings<string, string>(DecodeException.ToText<object>(obj, 'Ǻ', 'Ʀ'), Converter.GetSubstring(str, 0, t), 756, 662) as string;
					// Appends to an existing Label that ends with SettingsStore.logPath, and
					// otherwise replaces it.
					if (RoleGuard.EndsWithText<string, string>(this.options.Label, SettingsStore.logPath, 60, '\u0010'))
					{
						this.options.Label = StreamWriter.JoinStrings<string, string>(this.options.Label, str, 43, 73) as string;
					}
					else
					{
						this.options.Label = str;
					}
					return this.options.Label;
			}
		}
	}

	/// <summary>
	/// Refuses an existing file unless options.IsComplete is set. A failed open gives error code 4
	/// if the file exists, otherwise code 3.
	/// </summary>
	private void OpenFile(string b)
	{
	    JavaFile c = new JavaFile(b);
		if (!this.options.IsComplete && c.Exists())
		{
		    throw new DecodeException(8, CodecProcessor.ConcatText<string, string, string>(AssemblyLoader.DecodeSecondary('~', 695925578, 2, 13), b, ConstantLookup.DecodeString(6, 824810546, 31), 409, 423));
		}
		if (!c.Exists())
		{
			c.CreateNewFile();
		}
		try
		{
			OutputStream = new FileWriterStream(b);
		}
		catch (IOException)
		{
			if (c.Exists())
			{
				throw new DecodeException(4, CodecProcessor.ConcatText<string, string, string>(ConfigSetting.DecodeString(4, 233230773, typeof(ServerOptionsForm.StringKey)), b, BlockTransformer.DecodeString(208580170, null, 20, 8), 740, 730));
			}
			throw new DecodeException(3, string.Concat(NodeWriter.DecryptString(typeof(PathHelper.MessageKey), 5, 2032559116, 'Ï'), b, BlockTransformer.DecodeString(208580167, null, 27, 5)));
		}
	}

	private void OpenStream(string b)
	{
		OutputStream = new SizeLimitedFileStream(b, startOffset, this.options.IsComplete);
	}

	/// <summary>
	/// Each stream is closed only when its option flag is set, but both references are cleared in
	/// every case.
	/// </summary>
	private void CloseStreams()
	{
	    object e;
		try
		{
			if (this.options.IsClosed && InputStream != null)
			{
				InputStream.Close();
			}
		}
		catch (IOException c)
		{
			e = c;
		}

		try
		{
			if (this.options.IsFlushed && OutputStream != null)
			{
				OutputStream.Close();
			}
		}
		catch (IOException d)
		{
			e = d;
		}

		InputStream = null;
		OutputStream = null;
	}

	public void Seek(int b)
	{
		this.SetPosition(b);
	}
}
}
