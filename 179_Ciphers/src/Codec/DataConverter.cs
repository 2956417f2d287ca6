/*
 * Static helpers that move data between byte arrays, integers and text. Encoding and decoding go
 * through a fresh Base64EncodeStream per call, configured by setters and then run, and an encoder
 * DecodeException becomes LineEndings.EmptyBytes in most callers. WrapBlock and ExtractBlock are
 * counterparts: the first frames a body between a generated header and footer, and the second
 * searches for those markers and returns the body, decoding it when it is not binary. The integer
 * helpers pack and unpack big-endian or little-endian byte runs. The charset helpers normalize an
 * encoding name before turning bytes into strings and back.
 */
namespace Codec
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Text;

	internal class DataConverter : LineEndings
	{
		/// <summary>
		/// Set once by the static constructor from resource text, converted by GetDefaultBytes so
		/// they match the platform-dependent byte form that WrapBlock uses.
		/// </summary>
		internal static byte[] HeaderBytes;

		internal static byte[] FooterBytes;

		internal static string[] Names;

		/// <summary>
		/// A null input yields the shared LineEndings.EmptyBytes rather than a new array; any other
		/// input gets a fresh copy of every byte.
		/// </summary>
		public static byte[] CopyBytes(byte[] data)
		{
			if (data == null)
			{
				return LineEndings.EmptyBytes;
			}
			return CopyRange(data, 0, data.Length);
		}

		/// <summary>
		/// Clamps the range instead of throwing. For a 10-byte array, offset 8 and length 5 becomes
		/// length 2, giving bytes 8 and 9. An offset of -3 becomes 0. An offset of 12 becomes 10,
		/// which cuts the length to 0 and returns an empty array.
		/// </summary>
		public static byte[] ReadRange(byte[] data, int offset, int length)
		{
			if (data == null)
			{
				return LineEndings.EmptyBytes;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			if (offset > data.Length)
			{
				offset = data.Length;
			}
			if (length < 0)
			{
				length = 0;
			}
			if (offset + length > data.Length)
			{
				length = data.Length - offset;
			}
			return CopyRange(data, offset, length);
		}

		/// <summary>
		/// Performs no bounds checks of its own, so callers must pass a range that fits inside
		/// data; ReadRange clamps before calling.
		/// </summary>
		private static byte[] CopyRange(byte[] data, int offset, int length)
		{
			byte[] result = new byte[length];
			StringEquality.BlockCopy(data, offset, result, 0, length);
			return result;
		}

		/// <summary>
		/// Reads the bytes as UTF-8 text and hands that text to ParseBytes; ExtractBlock uses it
		/// for block bodies that IsBinary judges to be text.
		/// </summary>
		internal static byte[] DecodeBytes(byte[] data)
		{
			return ParseBytes(DecodeUtf8String(data));
		}

		internal static byte[] ParseBytes(string text)
		{
			return CodecProcessor.LoadBytes<string>(text, 938, 915);
		}

		internal static byte[] EncodeBytes(byte[] data)
		{
			return Transform(data, true);
		}

		/// <summary>
		/// Encodes the whole array with the default line length of 76 from the EncodeRange overload
		/// below.
		/// </summary>
		internal static byte[] Transform(byte[] data, bool finished)
		{
			return EncodeRange(data, 0, data.Length, finished);
		}

		internal static string DecodeString(byte[] data)
		{
			return DecodeUtf8String(TransformRange(data, 0, data.Length));
		}

		internal static byte[] TransformRange(byte[] data, int offset, int length)
		{
			return EncodeRange(data, offset, length, true);
		}

		internal static byte[] EncodeRange(byte[] data, int offset, int length, bool finished)
		{
			return EncodeRange(data, offset, length, finished, 76);
		}

		/// <summary>
		/// Each call builds its own encoder, so no state is shared between calls. Failure and empty
		/// input both come back as LineEndings.EmptyBytes, and callers cannot tell them apart.
		/// </summary>
		internal static byte[] EncodeRange(byte[] data, int offset, int length, bool finished, int lineLength)
		{
			Base64EncodeStream encoder = new Base64EncodeStream(null, new object());
			encoder.SetFinished(finished);
			encoder.SetUpperCase(false);
			encoder.SetDecodedData(data, offset, length);
			encoder.SetFormat(1);
			encoder.SetMaxLineLength(lineLength);
			try
			{
				encoder.EncodeData();
			}
			catch (DecodeException)
			{
				return LineEndings.EmptyBytes;
			}
			return encoder.GetEncodedData();
		}

		internal static byte[] Decode(int format, byte[] data)
		{
			return Decode(format, data, 0, data.Length);
		}

		/// <summary>
		/// Mirrors EncodeRange. The format argument picks the encoding, and a DecodeException again
		/// yields LineEndings.EmptyBytes.
		/// </summary>
		internal static byte[] Decode(int format, byte[] data, int offset, int length)
		{
			Base64EncodeStream decoder = new Base64EncodeStream(null, new object());
			decoder.SetDecodeOption(false);
			decoder.SetEncodedData(data, offset, length);
			decoder.SetFormat(format);
			try
			{
				decoder.DecodeData();
			}
			catch (DecodeException)
			{
				return LineEndings.EmptyBytes;
			}
			return decoder.GetDecodedData();
		}

		public static string EncodeToString(int format, string text)
		{
			return DecodeUtf8String(Encode(format, GetUtf8Bytes(text)));
		}

		internal static byte[] Encode(int format, byte[] data)
		{
			return Encode(format, data, 0, data.Length, false);
		}

		internal static byte[] Encode(int format, byte[] data, int offset, int length)
		{
			return Encode(format, data, offset, length, false);
		}

		/// <summary>
		/// Unlike EncodeRange, sets no maximum line length and lets the caller pick the format and
		/// letter case.
		/// </summary>
		internal static byte[] Encode(int format, byte[] data, int offset, int length, bool upperCase)
		{
			Base64EncodeStream encoder = new Base64EncodeStream(null, new object());
			encoder.SetEncodeOption(false);
			encoder.SetUpperCase(upperCase);
			encoder.SetDecodedData(data, offset, length);
			encoder.SetFormat(format);
			try
			{
				encoder.EncodeData();
			}
			catch (DecodeException)
			{
				return LineEndings.EmptyBytes;
			}
			return encoder.GetEncodedData();
		}

		/// <summary>
		/// Assembles up to four bytes into an int. For bytes 0x12, 0x34 the big-endian path gives
		/// 0x1234 and the little-endian path gives 0x3412. Count should stay at most 4: C# masks
		/// int shift counts to five bits, so a fifth little-endian byte would be OR-ed into the low
		/// byte.
		/// </summary>
		internal static int ReadInt(byte[] data, int offset, int count, bool littleEndian)
		{
			int value = 0;
			if (littleEndian)
			{
				for (int i = 0; i < count; i++)
				{
					value |= (data[offset++] & 255) << 8 * i;
				}
			}
			else
			{
				while (count-- > 0)
				{
					value = value << 8 | data[offset++] & 255;
				}
			}
			return value;
		}

		internal static int ReadInt(byte[] data, int offset, int count)
		{
			return ReadInt(data, offset, count, false);
		}

		/// <summary>
		/// Any failure while parsing is rethrown as a DecodeException with code 202, and its
		/// message joins resource text with the original exception's message.
		/// </summary>
		internal static int ParseInteger(string text)
		{
			int value;
			try
			{
				value = CertificateEncoder.ParseInt<string>(ServiceStatusMonitor.TransformString<string>(text, 600, 'ɤ'), 26, 35);
			}
			catch (Exception ex)
			{
				string message = StreamWriter.JoinStrings<string, string>(ConstantLookup.GetText(3, 824811329, 6), DecodeException.GetMessage(ex), 613, 519);
				throw new DecodeException(202, message);
			}
			return value;
		}

		/// <summary>
		/// Drops high-order zero bytes, but always keeps at least one, and writes the rest lowest
		/// byte first. For 0x1234 the mask moves from 0xFF000000 to 0xFF00 before it matches, so
		/// length is 2 and the result is 0x34, 0x12. Zero gives one zero byte, and a negative value
		/// keeps all four bytes.
		/// </summary>
		internal static byte[] ToMinimalBytes(int value)
		{
			int length = 4;
			uint mask = 4278190080u;
			while (length > 1 && ((long)mask & value) == 0L)
			{
				length--;
				mask >>= 8;
			}
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = (byte)value;
				value >>= 8;
			}
			return result;
		}

		/// <summary>
		/// Fills from the end, so the result is big-endian: value 0x1234 with length 2 gives 0x12,
		/// 0x34. The length first passes through RegexPattern.MinOf with 4.
		/// </summary>
		internal static byte[] ToBigEndianBytes(int value, int length)
		{
			length = RegexPattern.MinOf(length, 4, 808, 787);
			byte[] result = new byte[length];
			int i = 0;
			while (i < length)
			{
				result[length - i++ - 1] = (byte)(value & 255);
				value >>= 8;
			}
			return result;
		}

		/// <summary>
		/// Defaults to five dashes; the overloads below fill in a separator from resource text and
		/// a line length of 72.
		/// </summary>
		internal static byte[] WrapBlock(byte[] data, string label)
		{
			return WrapBlock(data, label, 5);
		}

		internal static byte[] WrapBlock(byte[] data, string label, int dashCount)
		{
			return WrapBlock(data, label, dashCount, StringResolver.Decode(0, typeof(LabelResource), 2007796680, label));
		}

		internal static byte[] WrapBlock(byte[] data, string label, int dashCount, string separator)
		{
			return WrapBlock(data, label, dashCount, 72, separator);
		}

		/// <summary>
		/// Null or empty data yields LineEndings.EmptyBytes before any header text is built.
		/// </summary>
		internal static byte[] WrapBlock(byte[] data, string label, int dashCount, int lineLength, string separator)
		{
			if (data == null || data.Length == 0)
			{
				return LineEndings.EmptyBytes;
			}
			// An empty separator is replaced by resolved resource text. A non-empty separator gets
			// resource text appended unless it already ends with the text that EndsWithText checks
			// for.
			if (separator == null || Block120.GetLength<string>(separator, 1008, 995) <= 0)
			{
				separator = StringResolver.Decode(0, typeof(BlockCipher64), 2007796680, label);
			}
			else if (!RoleGuard.EndsWithText<string, string>(separator, BlockTransformer.DecodeString(208576567, null, 9, 0), 36, '\u0008'))
			{
				separator = StreamWriter.JoinStrings<string, string>(separator, BlockTransformer.DecodeString(208576566, null, 9, 1), 152, 250);
			}
			string dashes = StringResolver.Decode(4, typeof(MelmeTro.core.j2cs.JavaSortedMap<,>), 2007796684, null);
			string padding = StringResolver.Decode(6, typeof(Block11), 2007796686, separator);
			// Each dash beyond the resolved starting text adds one '-'. Each missing dash below
			// five adds one space to the padding, so the marker lines keep the same width:
			// dashCount 3 adds three dashes and two spaces, and 5 or more adds no padding.
			for (int i = 0; i < dashCount; i++)
			{
				dashes = TextResourceEntry.ConcatenateValues<object, object>(dashes, '-', 953, 952) as string;
			}
			for (int i = dashCount; i < 5; i++)
			{
				padding = TextResourceEntry.ConcatenateValues<object, object>(padding, ' ', 1010, 1011) as string;
			}
			string[] parts = new string[7];
			parts[0] = dashes;
			parts[1] = padding;
			parts[2] = NumberHelper.GetText(1, 1, 1108397956);
			parts[3] = ServiceStatusMonitor.TransformString<string>(label, 212, 'ï');
			parts[4] = padding;
			parts[5] = dashes;
			parts[6] = BlockTransformer.DecodeString(208576575, null, 10, 8);
			byte[] header = GetDefaultBytes(DialogHelper.JoinStrings(parts, 'ǚ', 499));
			parts = new string[7];
			parts[0] = dashes;
			parts[1] = padding;
			parts[2] = StringResolver.Decode(8, typeof(StreamBuffer), 2007795287, null);
			parts[3] = ServiceStatusMonitor.TransformString<string>(label, 539, 'Ƞ');
			parts[4] = padding;
			parts[5] = dashes;
			parts[6] = BlockTransformer.DecodeString(208576560, null, 7, 7);
			byte[] footer = GetDefaultBytes(DialogHelper.JoinStrings(parts, 'ƙ', 432));
			// Bytes that IsBinary flags are encoded in format 1 at the given line length before
			// framing; text bodies are inserted as they are. Unlike EncodeRange, a DecodeException
			// from this encoder reaches the caller.
			if (IsBinary(data))
			{
				Base64EncodeStream encoder = new Base64EncodeStream(null, new object());
				encoder.SetDecodedData(data, 0, data.Length);
				encoder.SetFormat(1);
				encoder.SetMaxLineLength(lineLength);
				encoder.EncodeData();
				data = encoder.GetEncodedData();
			}
			// A CR LF is inserted before the footer only when the body does not already end with
			// one, so the footer always starts on its own line.
			byte[] lineEnd = ByteAccumulator.EndsWith(data, LineEndings.CrLfBytes) ? LineEndings.EmptyBytes : LineEndings.CrLfBytes;
			return new ByteAccumulator().AppendBytes(header).AppendString(separator).AppendBytes(data).AppendBytes(lineEnd).AppendBytes(footer).ToArray();
		}

		/// <summary>
		/// Checks at most the first 5000 bytes for any value above 127. ASCII text returns false, a
		/// 0xC3 byte within the first 5000 returns true, and a high byte only at position 6000 goes
		/// unseen. UTF-8 text with non-ASCII characters counts as binary here.
		/// </summary>
		internal static bool IsBinary(byte[] data)
		{
			int limit = RegexPattern.MinOf(5000, data.Length, 479, 484);
			for (int i = 0; i < limit; i++)
			{
				if (data[i] > 127)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the body between header and footer. If the header is missing, the input is treated
		/// as a file path, and that file's contents replace the buffer's and are searched instead.
		/// </summary>
		internal static byte[] ExtractBlock(byte[] data, string label)
		{
			if (data == null || data.Length == 0)
			{
				return LineEndings.EmptyBytes;
			}
			// The header and footer are built from the label, then converted with GetDefaultBytes
			// so they match the byte form WrapBlock produces.
			byte[] header = GetDefaultBytes(CodecProcessor.ConcatText<string, string, string>(ErrorFormatter.GetText(4, 1143085377, label, 8), ServiceStatusMonitor.TransformString<string>(label, 229, 'Þ'), NodeWriter.DecryptString(typeof(CodecProcessor), 5, 2032559544, 'è'), 773, 827));
			byte[] footer = GetDefaultBytes(CodecProcessor.ConcatText<string, string, string>(MelmeTro.core.ConfigSetting.Ⴅ(3, 233233587, typeof(ProviderHandleA)), ServiceStatusMonitor.TransformString<string>(label, 933, 'Ξ'), NodeWriter.DecryptString(typeof(ExtendedBinding), 8, 2032559541, '¬'), 1019, 965));
			ByteAccumulator buffer = new ByteAccumulator();
			buffer.AppendBuffer(data);
			int start = buffer.FindFirst(header);
			if (start == -1)
			{
				// The bytes are read as UTF-8 to form the path. The file is read only when
				// file.ႠႠ() returns true; otherwise the second header search runs on the unchanged
				// buffer.
				MelmeTro.core.j2cs.JavaFile file = new MelmeTro.core.j2cs.JavaFile(DecodeUtf8String(data));
				if (file.ႠႠ())
				{
					try
					{
						FileReaderStream stream = new FileReaderStream(file);
						// The array is sized from file.ႠႤ(). The loop keeps reading until Read
						// returns zero, which also happens once the array is full and the
						// remaining count is zero.
						data = new byte[(int)file.ႠႤ()];
						int read;
						int offset = 0;
						while ((read = stream.Read(data, offset, data.Length - offset)) > 0)
						{
							offset += read;
						}
						stream.Close();
						// The file bytes are appended after the original input in the buffer, and
						// the header is then searched again.
						buffer.AppendBuffer(data);
					}
					catch (System.IO.IOException)
					{
						return LineEndings.EmptyBytes;
					}
				}
				start = buffer.FindFirst(header);
			}
			// Without a header the whole input is the body. With a header, the body starts right
			// after it: a 10-byte header at 0 followed by a footer at 50 yields bytes 10 to 49.
			if (start < 0)
			{
				start = 0;
			}
			else
			{
				start += header.Length;
			}
			int end = buffer.FindFrom(footer, start);
			// A missing footer (-1) or one found before start makes the body run to the end of
			// data; ReadRange clamps any remaining overshoot.
			if (end < start)
			{
				end = data.Length;
			}
			data = ReadRange(data, start, end - start);
			// Text bodies are decoded back to bytes through DecodeBytes; bodies that IsBinary
			// flags are returned unchanged.
			if (!IsBinary(data))
			{
				data = DecodeBytes(data);
			}
			return data;
		}

		/// <summary>
		/// Two nulls are equal, a single null or a length mismatch is not, and otherwise the first
		/// differing byte ends the scan.
		/// </summary>
		internal static bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			if (first == null || second == null || first.Length != second.Length)
			{
				return false;
			}
			for (int i = 0; i < first.Length; i++)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Any single character in delimiters ends a token. For "a, ,b" split on "," with trim set
		/// and includeEmpty clear, the result is "a", "b": the middle " " trims to empty and is
		/// dropped. A trailing delimiter produces no final empty token even when includeEmpty is
		/// set. Null or empty text gives an empty array.
		/// </summary>
		public static string[] Split(string text, string delimiters, bool trim, bool includeEmpty)
		{
			if (text == null || Block120.GetLength<string>(text, 429, 446) == 0)
			{
				return new string[0];
			}
			char[] chars = ScaleBase.ToCharArray<string>(text, 290, 'Ŷ');
			char[] separators = ScaleBase.ToCharArray<string>(delimiters, 865, '̵');
			MelmeTro.core.j2cs.JavaVector tokens = new MelmeTro.core.j2cs.JavaVector();
			int start = 0;
			for (int i = 0; i < chars.Length; i++)
			{
				for (int j = 0; j < separators.Length; j++)
				{
					if (chars[i] == separators[j])
					{
						int first = start;
						int last = i;
						// Trimming only narrows first and last within the current token and never
						// crosses start or the delimiter.
						if (trim)
						{
							while (first < last && EntryFactory.IsWhitespaceChar(chars[first], 372, 'ě'))
							{
								first++;
							}
							while (first < last && EntryFactory.IsWhitespaceChar(chars[last - 1], 645, '˪'))
							{
								last--;
							}
						}
						if (first != last || includeEmpty)
						{
							SignatureRequest.AddItem<ArrayList, object>(tokens, MelmeTro.core.j2cs.Converter.GetSubstring(text, first, last), 666, '˂');
						}
						start = i + 1;
						break;
					}
				}
			}
			// The text after the last delimiter is trimmed through
			// ServiceStatusMonitor.TransformString rather than the character loop above.
			if (start < Block120.GetLength<string>(text, 185, 170))
			{
				string token = MelmeTro.core.j2cs.Converter.GetSubstring(text, start);
				if (trim)
				{
					token = ServiceStatusMonitor.TransformString<string>(token, 258, 'ľ');
				}
				if (Block120.GetLength<string>(token, 385, 402) > 0 || includeEmpty)
				{
					tokens.Add(token);
				}
			}
			return (string[])tokens.ToArray(typeof(string));
		}

		/// <summary>
		/// By default empty tokens are dropped, and the plain overload below also skips trimming.
		/// </summary>
		public static string[] Split(string text, string delimiters, bool trim)
		{
			return Split(text, delimiters, trim, false);
		}

		public static string[] Split(string text, string delimiters)
		{
			return Split(text, delimiters, false);
		}

		public static string Capitalize(string text)
		{
			string first = MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, 1);
			return StreamWriter.JoinStrings<string, string>(ServiceStatusMonitor.TransformString<string>(first, 639, 'Ʉ'), MelmeTro.core.j2cs.Converter.GetSubstring(text, 1), 915, 1009);
		}

		/// <summary>
		/// Writes value as length big-endian bytes and encodes them in format 8; ToHexString below
		/// uses the same byte layout.
		/// </summary>
		internal static string EncodeLong(long value, int length)
		{
			byte[] bytes = WriteBytesLong(value, length);
			return DecodeUtf8String(Encode(8, bytes));
		}

		internal static string ToHexString(long value, int length, bool upperCase)
		{
			return DecodeUtf8String(Base64EncodeStream.ToHex(WriteBytesLong(value, length), upperCase));
		}

		public static char CharAt(MelmeTro.core.j2cs.ByteBuffer buffer, int index)
		{
			return buffer.CharAt(index);
		}

		/// <summary>
		/// Converts the end-exclusive index to a length: start 2 and end 5 read three characters.
		/// </summary>
		public static string Substring(MelmeTro.core.j2cs.ByteBuffer buffer, int start, int end)
		{
			return buffer.Substring(start, end - start);
		}

		public static string Substring(MelmeTro.core.j2cs.ByteBuffer buffer, int start)
		{
			return Substring(buffer, start, buffer.Length);
		}

		public static string Substring(string text, int start)
		{
			return AbstractRecord.SubstringFrom<string>(text, start, 21, 96);
		}

		public static string Substring(string text, int start, int end)
		{
			return Block40.Substring<string>(text, start, end - start, 1019, 1016);
		}

		public static bool EqualsIgnoreCase(string first, string second)
		{
			return CompareIgnoreCase(first, second) == 0;
		}

		/// <summary>
		/// The comparison is ordinal and case-insensitive, so it ignores culture rules;
		/// EqualsIgnoreCase treats a result of 0 as a match.
		/// </summary>
		public static int CompareIgnoreCase(string first, string second)
		{
			return UserImpersonator.CompareStrings<string, string>(first, second, StringComparison.OrdinalIgnoreCase, 'ʹ', 767);
		}

		/// <summary>
		/// A null or empty charset means UTF-8. Any other name is normalized before it is resolved,
		/// and any exception, including an unknown encoding, is rethrown as DecodeException.
		/// </summary>
		internal static string GetString(byte[] data, int offset, int length, string charset)
		{
			try
			{
				if (charset == null || Block120.GetLength<string>(charset, 368, 355) == 0)
				{
					return DecodeUtf8String(data, offset, length);
				}
				Encoding encoding = BlockEncoder.ResolveEncoding<string>(NormalizeCharset(charset), 'ʏ', 678);
				return ParserState.GetString<Encoding>(encoding, data, offset, length, '\u001D', 108);
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
		}

		/// <summary>
		/// The name, as transformed by ServiceStatusMonitor.TransformString, is checked against
		/// alias groups in order, and the first group that matches returns its canonical name. A
		/// name that matches none is returned exactly as passed, not transformed. Null or empty
		/// names come back unchanged.
		/// </summary>
		protected static string NormalizeCharset(string name)
		{
			if (IsNullOrEmpty(name))
			{
				return name;
			}
			string lower = ServiceStatusMonitor.TransformString<string>(name, 253, 'Ç');
			if (EqualityChecker.AreEqual<string, string>(lower, ErrorFormatter.GetText(12, 1143085375, name, 4), 551, 607))
			{
				return NumberHelper.GetText(12, 5, 1108396184);
			}
			if (EqualityChecker.AreEqual<string, string>(lower, NumberHelper.GetText(3, 0, 1108397970), 672, 728)
				|| EqualityChecker.AreEqual<string, string>(lower, ConstantLookup.GetText(6, 824811358, 17), 444, 452)
				|| EqualityChecker.AreEqual<string, string>(lower, StringResolver.Decode(0, typeof(SessionContext), 2007795286, name), 373, 269)
				|| EqualityChecker.AreEqual<string, string>(lower, NodeWriter.DecryptString(typeof(CharsetResource), 7, 2032559538, 'Å'), 995, 923)
				|| EqualityChecker.AreEqual<string, string>(lower, BlockTransformer.DecodeString(208580914, null, 12, 3), 956, 964)
				|| EqualityChecker.AreEqual<string, string>(lower, MelmeTro.core.ConfigSetting.Ⴅ(7, 233233595, typeof(ArgumentTag)), 909, 1013)
				|| EqualityChecker.AreEqual<string, string>(lower, ErrorFormatter.GetText(9, 1143085348, name, 0), 338, 298)
				|| EqualityChecker.AreEqual<string, string>(lower, CollectionVisitor.DecodeString(1539194555, 5, 8, 'Î'), 73, 49)
				|| EqualityChecker.AreEqual<string, string>(lower, AssemblyLoader.DecodeSecondary('\u0087', 695925532, 8, 11), 227, 155)
				|| EqualityChecker.AreEqual<string, string>(lower, NumberHelper.GetText(7, 5, 1108397969), 414, 486)
				|| EqualityChecker.AreEqual<string, string>(lower, AssemblyLoader.DecodeString(127056456, 6, null), 970, 946))
			{
				return CollectionVisitor.DecodeString(1539194552, 4, 7, '£');
			}
			if (EqualityChecker.AreEqual<string, string>(lower, ConstantLookup.GetText(5, 824811365, 27), 637, 517)
				|| EqualityChecker.AreEqual<string, string>(lower, StringResolver.Decode(6, typeof(RsaKeyBlock), 2007795302, null), 737, 665)
				|| EqualityChecker.AreEqual<string, string>(lower, NodeWriter.DecryptString(typeof(ConvertedItem), 7, 2032559566, 'Û'), 658, 746)
				|| EqualityChecker.AreEqual<string, string>(lower, BlockTransformer.DecodeString(208580922, null, 6, 2), 537, 609)
				|| EqualityChecker.AreEqual<string, string>(lower, MelmeTro.core.ConfigSetting.Ⴅ(1, 233233546, typeof(SymmetricCipher)), 37, 93)
				|| EqualityChecker.AreEqual<string, string>(lower, ErrorFormatter.GetText(8, 1143085357, null, 4), 989, 933)
				|| EqualityChecker.AreEqual<string, string>(lower, CollectionVisitor.DecodeString(1539194498, 15, 4, 'G'), 220, 164))
			{
				return BlockTransformer.DecodeString(208580910, null, 22, 7);
			}
			if (EqualityChecker.AreEqual<string, string>(lower, AssemblyLoader.DecodeSecondary('T', 695925509, 0, 13), 825, 833)
				|| EqualityChecker.AreEqual<string, string>(lower, NumberHelper.GetText(12, 0, 1108397990), 183, 207)
				|| EqualityChecker.AreEqual<string, string>(lower, AssemblyLoader.DecodeString(127056438, 7, null), 800, 856)
				|| EqualityChecker.AreEqual<string, string>(lower, ConstantLookup.GetText(4, 824811372, 15), 935, 991)
				|| EqualityChecker.AreEqual<string, string>(lower, StringResolver.Decode(1, typeof(Block40), 2007795321, name), 943, 983))
			{
				return NumberHelper.GetText(11, 8, 1108398014);
			}
			if (EqualityChecker.AreEqual<string, string>(lower, NodeWriter.DecryptString(typeof(ConfigWrapper), 1, 2032559582, 'è'), 942, 982)
				|| EqualityChecker.AreEqual<string, string>(lower, BlockTransformer.DecodeString(208580888, null, 31, 5), 604, 548)
				|| EqualityChecker.AreEqual<string, string>(lower, MelmeTro.core.ConfigSetting.Ⴅ(2, 233233554, typeof(TeaAlgorithm2)), 99, 27)
				|| EqualityChecker.AreEqual<string, string>(lower, ErrorFormatter.GetText(11, 1143085340, null, 4), 269, 373)
				|| EqualityChecker.AreEqual<string, string>(lower, CollectionVisitor.DecodeString(1539194524, 2, 6, '\u008D'), 12, 116))
			{
				return BlockTransformer.DecodeString(208580866, null, 31, 3);
			}
			if (lower.Equals(CollectionVisitor.DecodeString(1539194594, 1, 8, '~')))
			{
				return NumberHelper.GetText(15, 4, 1108396212);
			}
			if (lower.Equals(ErrorFormatter.GetText(8, 1143085322, name, 5)))
			{
				return StringResolver.Decode(0, typeof(RecordView), 2007795313, null);
			}
			if (lower.Equals(MelmeTro.core.ConfigSetting.Ⴅ(6, 233234278, typeof(ChunkDecoder)))
				|| lower.Equals(ErrorFormatter.GetText(11, 1143085566, name, 8)))
			{
				return NumberHelper.GetText(3, 8, 1108396181);
			}
			return name;
		}

		/// <summary>
		/// Any exception, including a DecodeException already raised by GetString, is wrapped in a
		/// new DecodeException.
		/// </summary>
		internal static string DecodeWithCharset(byte[] data, string charset)
		{
			string text;
			try
			{
				text = GetString(data, 0, data.Length, charset);
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
			return text;
		}

		internal static string DecodeUtf8String(byte[] data)
		{
			return DecodeUtf8String(data, 0, data.Length);
		}

		internal static Encoding GetUtf8Encoding()
		{
			return SecondaryCodec.ResolveEncoding(542, 639) as Encoding;
		}

		internal static string DecodeUtf8String(byte[] data, int offset, int length)
		{
			return ParserState.GetString<Encoding>(GetUtf8Encoding(), data, offset, length, 'C', 50);
		}

		internal static string DecodeDefault(byte[] data)
		{
			return DecodeDefault(data, 0, data.Length);
		}

		/// <summary>
		/// The charset name depends on whether the platform reports PlatformID.WinCE;
		/// GetDefaultBytes makes the same choice for encoding.
		/// </summary>
		internal static string DecodeDefault(byte[] data, int offset, int length)
		{
			if (Block120.GetPlatform<OperatingSystem>(BinaryConfigReader.GetOperatingSystem(60, 120), '̬', 841) == PlatformID.WinCE)
			{
				return GetString(data, offset, length, NumberHelper.GetText(length, 4, 1108396193));
			}
			return GetString(data, offset, length, NumberHelper.GetText(13, 0, 1108396208));
		}

		/// <summary>
		/// Only one trailing zero byte is removed: 0x41, 0x42, 0 decodes two bytes, and 0x41, 0, 0
		/// decodes 0x41, 0.
		/// </summary>
		internal static string DecodeNullTerminated(byte[] data)
		{
			if (data != null && data.Length > 0 && data[data.Length - 1] == 0)
			{
				return DecodeRaw(data, 0, data.Length - 1);
			}
			return DecodeRaw(data, 0, data.Length);
		}

		internal static string DecodeRaw(byte[] data, int offset, int length)
		{
			return ParserState.GetString<Encoding>(EncodingSource.GetEncoding(6, 17), data, offset, length, 'ȷ', 582);
		}

		/// <summary>
		/// Mirrors GetString: a null or empty charset means UTF-8, other names are normalized
		/// first, and any failure becomes a DecodeException.
		/// </summary>
		internal static byte[] GetBytes(string text, string charset)
		{
			try
			{
				if (charset == null || Block120.GetLength<string>(charset, 327, 340) == 0)
				{
					return GetUtf8Bytes(text);
				}
				return ClientBase.EncodeString<string, Encoding>(BlockEncoder.ResolveEncoding<string>(NormalizeCharset(charset), 'Η', 958), text, 'ρ', 995);
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
		}

		internal static byte[] GetUtf8Bytes(string text)
		{
			return ClientBase.EncodeString<string, Encoding>(GetUtf8Encoding(), text, 'ˋ', 745);
		}

		/// <summary>
		/// Used for the block header and footer, so WrapBlock and ExtractBlock produce matching
		/// marker bytes on the same platform.
		/// </summary>
		internal static byte[] GetDefaultBytes(string text)
		{
			if (Block120.GetPlatform<OperatingSystem>(BinaryConfigReader.GetOperatingSystem(128, 196), 'Ȟ', 635) == PlatformID.WinCE)
			{
				return GetBytes(text, NumberHelper.GetText(15, 0, 1108396197));
			}
			return GetBytes(text, NumberHelper.GetText(2, 5, 1108396213));
		}

		internal static byte[] GetRawBytes(string text)
		{
			return ClientBase.EncodeString<string, Encoding>(EncodingSource.GetEncoding(748, 763), text, 'Ȫ', 520);
		}

		internal static long ParseHexInt64(string text)
		{
			return MelmeTro.core.j2cs.JavaArrayList.Ⴈ<string>(text, NumberStyles.HexNumber, 'ʊ', 'ʗ');
		}

		internal static long ParseHexInt64Alt(string text)
		{
			return NameValuePair.ParseLong<string>(text, NumberStyles.HexNumber, 666, 716);
		}

		internal static char[] ToTerminatedChars(string text)
		{
			// Appends resolved resource text to the input before it is turned into a character
			// array.
			return ScaleBase.ToCharArray<string>(StreamWriter.JoinStrings<string, string>(text, StringResolver.Decode(3, typeof(RecordWriter), 2007795203, text), 306, 336), 69, '\u0011');
		}

		/// <summary>
		/// Big-endian through ReadInt64. Bytes past the end of the array are skipped rather than
		/// padded, so the two bytes 0x01, 0x02 give 258.
		/// </summary>
		public static int ReadInt32(byte[] data, int offset)
		{
			return (int)ReadInt64(data, offset, 4);
		}

		public static int ReadInt32Header(byte[] data)
		{
			return ReadInt32(data, 0);
		}

		/// <summary>
		/// Stops at count bytes or at the end of the array. With a count above 8, the earliest
		/// bytes are shifted out of the long.
		/// </summary>
		public static long ReadInt64(byte[] data, int offset, int count)
		{
			long value = 0L;
			while (count > 0 && offset < data.Length)
			{
				value = value << 8 | data[offset++] & 255;
				count--;
			}
			return value;
		}

		public static byte[] WriteInt32(int value)
		{
			return WriteBytesLong((long)value, 4);
		}

		public static byte[] WriteInt64(long value)
		{
			return WriteBytesLong(value, 8);
		}

		/// <summary>
		/// The value is truncated or zero-extended to the width: 0x0102 in 4 bytes gives 0, 0, 1,
		/// 2, and 0x12345678 in 2 bytes gives 0x56, 0x78.
		/// </summary>
		public static byte[] WriteBytesLong(long value, int length)
		{
			byte[] result = new byte[length];
			WriteBigEndian(value, result, 0, length);
			return result;
		}

		public static byte[] ToLittleEndianBytes(long value, int length)
		{
			byte[] result = new byte[length];
			WriteLittleEndian(value, result, 0, length);
			return result;
		}

		public static void WriteBigEndian(long value, byte[] buffer, int offset, int length)
		{
			for (int i = offset + length - 1; i >= offset; i--)
			{
				buffer[i] = (byte)(value & 255L);
				value >>= 8;
			}
		}

		/// <summary>
		/// Lowest byte first: 0x0102 in 4 bytes gives 2, 1, 0, 0.
		/// </summary>
		public static void WriteLittleEndian(long value, byte[] buffer, int offset, int length)
		{
			int end = offset + length;
			for (int i = offset; i < end; i++)
			{
				buffer[i] = (byte)(value & 255L);
				value >>= 8;
			}
		}

		/// <summary>
		/// The separator goes between parts, and resolved resource text follows the last part; an
		/// empty array gives an empty string.
		/// </summary>
		public static string Join(string[] parts, string separator)
		{
			MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
			for (int i = 0; i < parts.Length; i++)
			{
				buffer.Append(StreamWriter.JoinStrings<string, string>(parts[i], i < parts.Length - 1 ? separator : StringResolver.Decode(7, typeof(Sha224Digest), 2007796687, separator), 775, 869));
			}
			object text = DecodeException.BufferToString<object>(buffer, '˸', 'ʤ');
			return text as string;
		}

		public static bool IsNullOrEmpty(string text)
		{
			return text == null || Block120.GetLength<string>(text, 542, 525) <= 0;
		}

		/// <summary>
		/// The default Guid.ToString form is 36 characters with hyphens.
		/// </summary>
		public static string BuildVersionString()
		{
			Guid id = SecondaryCodec.CreateIdentifier(454, 461);
			return id.ToString();
		}

		public DataConverter()
		{
		}

		/// <summary>
		/// PacketCodec.RegisterResourceResolver is called first, ahead of every resource-text
		/// lookup in this constructor.
		/// </summary>
		static DataConverter()
		{
			PacketCodec.RegisterResourceResolver();
			HeaderBytes = GetDefaultBytes(NumberHelper.GetText(9, 4, 1108396242));
			FooterBytes = GetDefaultBytes(BlockTransformer.DecodeString(208580536, null, 18, 0));
			string[] names = new string[4];
			names[0] = NumberHelper.GetText(15, 6, 1108396219);
			names[1] = NumberHelper.GetText(10, 1, 1108396188);
			names[2] = ConstantLookup.GetText(1, 824811379, 28);
			names[3] = CollectionVisitor.DecodeString(1539194612, 5, 7, '\u009D');
			Names = names;
		}
	}
}
