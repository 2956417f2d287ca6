/*
 * Converts between single characters that each carry both a digit and a sign, and the plain digit
 * and sign, in three alphabets. Scheme A treats '0'-'9', 'A'-'I' and '{' as positive and 'J'-'R'
 * and '}' as negative. Scheme B treats 'P'-'Y' as positive and 'p'-'y' as negative, and scheme C
 * treats 'A'-'I' and '@' as negative. Decoding takes two calls, a Mark call for '+' or '-' and a
 * MapCharToDigit call for the digit, while the Encode calls rebuild one character from a sign flag
 * and a digit. ByteStreamWriter turns integers in either byte order, floats and encoded or
 * fixed-width strings into bytes passed to a ByteBuffer, and raises IOException when that fails.
 * ProviderSettings holds static type maps and default options and chains four processors,
 * DataTypeCatalog lists nine type definitions, and RefCounter and Platform are small helpers.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Text;
using System.IO;

namespace App.Networking
{
	internal sealed class CharCodec
	{
	/// <summary>
	/// Any character outside both lists, such as lowercase letters or a space, falls through to
	/// '+'. For example, 'L' gives '-' and 'C' gives '+'.
	/// </summary>
	public static char MarkValidCharA (char a)
		{
			char b; if (a == '1' || a == 'A' || a == '2' || a == 'B' || a == '3' || a == 'C' || a == '4' || a == 'D' || a == '5' || a == 'E' || a == '6' || a == 'F' || a == '7' || a == 'G' || a == '8' || a == 'H' || a == '9' || a == 'I' || a == '0' || a == '{') { b = '+'; } else if (a == 'J' || a == 'K' || a == 'L' || a == 'M' || a == 'N' || a == 'O' || a == 'P' || a == 'Q' || a == 'R' || a == '}') { b = '-'; } else { b = '+'; }
			return b;
		}
	/// <summary>
	/// Three characters reach each digit d: d itself, the d-th letter from 'A' and the d-th letter
	/// from 'J'. Zero is reached by '0', '{' and '}'. An unknown character gives '0', so the sign
	/// must come from MarkValidCharA. For example, 'M' gives '4' here and '-' there, which reads as
	/// -4.
	/// </summary>
	public static char MapCharToDigitA (char a)
		{
			char b; if (a == '1' || a == 'A' || a == 'J') { b = '1'; } else if (a == '2' || a == 'B' || a == 'K') { b = '2'; } else if (a == '3' || a == 'C' || a == 'L') { b = '3'; } else if (a == '4' || a == 'D' || a == 'M') { b = '4'; } else if (a == '5' || a == 'E' || a == 'N') { b = '5'; } else if (a == '6' || a == 'F' || a == 'O') { b = '6'; } else if (a == '7' || a == 'G' || a == 'P') { b = '7'; } else if (a == '8' || a == 'H' || a == 'Q') { b = '8'; } else if (a == '9' || a == 'I' || a == 'R') { b = '9'; } else if (a == '0' || a == '{' || a == '}') { b = '0'; } else { b = '0'; }
			return b;
		}
	/// <summary>
	/// Uppercase 'P'-'Y' and plain digits count as positive and lowercase 'p'-'y' as negative.
	/// Anything else falls through to '+'.
	/// </summary>
	public static char MarkValidCharB (char a)
		{
			char b; if (a == '1' || a == 'Q' || a == '2' || a == 'R' || a == '3' || a == 'S' || a == '4' || a == 'T' || a == '5' || a == 'U' || a == '6' || a == 'V' || a == '7' || a == 'W' || a == '8' || a == 'X' || a == '9' || a == 'Y' || a == '0' || a == 'P') { b = '+'; } else if (a == 'q' || a == 'r' || a == 's' || a == 't' || a == 'u' || a == 'v' || a == 'w' || a == 'x' || a == 'y' || a == 'p') { b = '-'; } else { b = '+'; }
			return b;
		}
	/// <summary>
	/// 'P' and 'p' stand for zero, and 'Q'-'Y' or 'q'-'y' stand for 1-9. For example, 'u' gives '5'
	/// here and '-' from MarkValidCharB.
	/// </summary>
	public static char MapCharToDigitB (char a)
		{
			char b; if (a == '1' || a == 'Q' || a == 'q') { b = '1'; } else if (a == '2' || a == 'R' || a == 'r') { b = '2'; } else if (a == '3' || a == 'S' || a == 's') { b = '3'; } else if (a == '4' || a == 'T' || a == 't') { b = '4'; } else if (a == '5' || a == 'U' || a == 'u') { b = '5'; } else if (a == '6' || a == 'V' || a == 'v') { b = '6'; } else if (a == '7' || a == 'W' || a == 'w') { b = '7'; } else if (a == '8' || a == 'X' || a == 'x') { b = '8'; } else if (a == '9' || a == 'Y' || a == 'y') { b = '9'; } else if (a == '0' || a == 'P' || a == 'p') { b = '0'; } else { b = '0'; }
			return b;
		}
	public static char MarkValidCharC (char a)
		{
			char b;
			// Only 'A'-'I' and '@' are negative here, while MarkValidCharA reads 'A'-'I' as
			// positive. The scheme letter therefore has to match the one used to encode the
			// character.
			if (a == '1' || a == '2' || a == '3' || a == '4' || a == '5' || a == '6' || a == '7' || a == '8' || a == '9' || a == '0') { b = '+'; } else if (a == 'A' || a == 'B' || a == 'C' || a == 'D' || a == 'E' || a == 'F' || a == 'G' || a == 'H' || a == 'I' || a == '@') { b = '-'; } else { b = '+'; }
			return b;
		}
	public static char MapCharToDigitC (char a)
		{
			// '@' gives zero and 'A'-'I' give 1-9. For example, 'G' gives '7'.
			char b; if (a == '1' || a == 'A') { b = '1'; } else if (a == '2' || a == 'B') { b = '2'; } else if (a == '3' || a == 'C') { b = '3'; } else if (a == '4' || a == 'D') { b = '4'; } else if (a == '5' || a == 'E') { b = '5'; } else if (a == '6' || a == 'F') { b = '6'; } else if (a == '7' || a == 'G') { b = '7'; } else if (a == '8' || a == 'H') { b = '8'; } else if (a == '9' || a == 'I') { b = '9'; } else if (a == '0' || a == '@') { b = '0'; } else { b = '0'; }
			return b;
		}
	public static char MarkSign (char a)
		{
			char b;
			// Compares the character's low byte with 43 ('+') and 45 ('-'). Any other byte yields
			// '+'.
			if ((byte)a == 43) { b = '+'; } else if ((byte)a == 45) { b = '-'; } else { b = '+'; }
			return b;
		}
	/// <summary>
	/// The D variants forward straight to the C variants, so D and C decode and encode the same
	/// way.
	/// </summary>
	public static char MarkValidCharD (char a)
		{
			char b = CharCodec.MarkValidCharC (a);
			return b;
		}
	public static char MapCharToDigitD (char a)
		{
			char a2 = CharCodec.MapCharToDigitC (a);
			return a2;
		}
	/// <summary>
	/// Forwards to MarkSign, so '+' and '-' come back unchanged and anything else becomes '+'.
	/// </summary>
	public static char MarkSignAlt (char a)
		{
			char a2 = CharCodec.MarkSign (a);
			return a2;
		}
	/// <summary>
	/// Inverse of the A decoding. A positive value keeps the plain digit, and a negative one turns
	/// 1-9 into 'J'-'R' and 0 into '}'. The negative output therefore decodes back as negative in
	/// MarkValidCharA, which treats 'J'-'R' and '}' as negative. A non-digit input gives '0' in
	/// both branches.
	/// </summary>
	public static char EncodeCharA (bool a, char c)
		{
			char rg;
			if (a) { if (c == '1') { rg = '1'; } else if (c == '2') { rg = '2'; } else if (c == '3') { rg = '3'; } else if (c == '4') { rg = '4'; } else if (c == '5') { rg = '5'; } else if (c == '6') { rg = '6'; } else if (c == '7') { rg = '7'; } else if (c == '8') { rg = '8'; } else if (c == '9') { rg = '9'; } else if (c == '0') { rg = '0'; } else { rg = '0'; } } else { if (c == '1') { rg = 'J'; } else if (c == '2') { rg = 'K'; } else if (c == '3') { rg = 'L'; } else if (c == '4') { rg = 'M'; } else if (c == '5') { rg = 'N'; } else if (c == '6') { rg = 'O'; } else if (c == '7') { rg = 'P'; } else if (c == '8') { rg = 'Q'; } else if (c == '9') { rg = 'R'; } else if (c == '0') { rg = '}'; } else { rg = '0'; } }
			return rg;
		}
	/// <summary>
	/// Negative 1-9 become 'q'-'y' and negative 0 becomes 'p'. A positive value stays a plain
	/// digit, which MarkValidCharB also reads as positive. A non-digit input gives '0'.
	/// </summary>
	public static char EncodeCharB (bool a, char c)
		{
			char rg;
			if (a) { if (c == '1') { rg = '1'; } else if (c == '2') { rg = '2'; } else if (c == '3') { rg = '3'; } else if (c == '4') { rg = '4'; } else if (c == '5') { rg = '5'; } else if (c == '6') { rg = '6'; } else if (c == '7') { rg = '7'; } else if (c == '8') { rg = '8'; } else if (c == '9') { rg = '9'; } else if (c == '0') { rg = '0'; } else { rg = '0'; } } else { if (c == '1') { rg = 'q'; } else if (c == '2') { rg = 'r'; } else if (c == '3') { rg = 's'; } else if (c == '4') { rg = 't'; } else if (c == '5') { rg = 'u'; } else if (c == '6') { rg = 'v'; } else if (c == '7') { rg = 'w'; } else if (c == '8') { rg = 'x'; } else if (c == '9') { rg = 'y'; } else if (c == '0') { rg = 'p'; } else { rg = '0'; } }
			return rg;
		}
	/// <summary>
	/// Negative 1-9 become 'A'-'I' and negative 0 becomes '@', and a non-digit gives '0' for either
	/// sign. For example, EncodeCharC(false, '3') gives 'C', which MapCharToDigitC and
	/// MarkValidCharC read back as '3' and '-'.
	/// </summary>
	public static char EncodeCharC (bool a, char c)
		{
			char rg;
			if (a) { if (c == '1') { rg = '1'; } else if (c == '2') { rg = '2'; } else if (c == '3') { rg = '3'; } else if (c == '4') { rg = '4'; } else if (c == '5') { rg = '5'; } else if (c == '6') { rg = '6'; } else if (c == '7') { rg = '7'; } else if (c == '8') { rg = '8'; } else if (c == '9') { rg = '9'; } else if (c == '0') { rg = '0'; } else { rg = '0'; } } else { if (c == '1') { rg = 'A'; } else if (c == '2') { rg = 'B'; } else if (c == '3') { rg = 'C'; } else if (c == '4') { rg = 'D'; } else if (c == '5') { rg = 'E'; } else if (c == '6') { rg = 'F'; } else if (c == '7') { rg = 'G'; } else if (c == '8') { rg = 'H'; } else if (c == '9') { rg = 'I'; } else if (c == '0') { rg = '@'; } else { rg = '0'; } }
			return rg;
		}
	/// <summary>
	/// True gives '+' and false gives '-', and MarkSign reads both back unchanged.
	/// </summary>
	public static char FlagToSignChar (bool a)
		{
			char b;
			if (a) { b = '+'; } else { b = '-'; }
			return b;
		}
	public static char EncodeCharD (bool a, char c)
		{
			char a2 = CharCodec.EncodeCharC (a, c);
			return a2;
		}
	public static char FlagToSign (bool a)
		{
			char a2 = CharCodec.FlagToSignChar (a);
			return a2;
		}
	}
	
	/// <summary>
	/// Pairs a counter with a lock object. Increment and Decrement change count without taking any
	/// lock on syncRoot themselves.
	/// </summary>
	internal sealed class RefCounter
	{
	public object GetSyncRoot ()
		{
			object rg = this.syncRoot;
			return rg;
		}
	public int GetCount ()
		{
			int rg = this.count;
			return rg;
		}
	public void Increment ()
		{
			this.count++;
		}
	public void Decrement ()
		{
			this.count--;
		}
	/// <summary>
	/// Created once per instance, so GetSyncRoot returns the same object on every call.
	/// </summary>
	private object syncRoot = new object ();
	private int count = 0;
	}
	
	internal class Platform
	{
	public static bool Is64BitProcess ()
		{
			bool rg;
			// Any pointer size other than 4 bytes counts as 64-bit.
			if (IntPtr.Size != 4) { rg = true; } else { rg = false; }
			return rg;
		}
	}
	
	internal class ByteStreamWriter:
		WriterBase
	{
	/// <summary>
	/// Every write method ends in WriteBytes, which hands the bytes to this buffer. GetBuffer reads
	/// them back out of it.
	/// </summary>
	private ByteBuffer buffer;
	public ByteStreamWriter ()
		{
			this.buffer = new ByteBuffer ();
		}
	public void WriteByte (int a)
		{
			byte[] ba = new byte[1];
			// Only the low 8 bits are kept, so WriteByte(0x1FF) writes 0xFF.
			ba [0] = (byte)(0xff & a);
			this.WriteBytes (ba);
		}
	/// <summary>
	/// Writes the least significant byte first, so 0x1234 becomes 34 12. Bits above the sixteenth
	/// are dropped.
	/// </summary>
	public void WriteInt16 (int a)
		{
			byte[] ba = new byte[2];
			ba [0] = (byte)(0xff & a);
			ba [1] = (byte)(0xff & (a >> 8));
			this.WriteBytes (ba);
		}
	/// <summary>
	/// Little-endian in three bytes, so 0x123456 becomes 56 34 12.
	/// </summary>
	public void WriteInt24 (int a)
		{
			byte[] ba = new byte[3];
			ba [0] = (byte)(0xff & a);
			ba [1] = (byte)(0xff & (a >> 8));
			ba [2] = (byte)(0xff & (a >> 16));
			this.WriteBytes (ba);
		}
	public void WriteInt32 (int a)
		{
			byte[] ba = new byte[4];
			ba [0] = (byte)(0xff & a);
			ba [1] = (byte)(0xff & (a >> 8));
			ba [2] = (byte)(0xff & (a >> 16));
			ba [3] = (byte)(0xff & (a >> 24));
			this.WriteBytes (ba);
		}
	/// <summary>
	/// The shifts work on a long, so all eight bytes carry data. 0x0102030405060708 becomes 08 07
	/// ... 01.
	/// </summary>
	public void WriteInt64 (long a)
		{
			byte[] ba = new byte[8];
			ba [0] = (byte)(0xff & a);
			ba [1] = (byte)(0xff & (a >> 8));
			ba [2] = (byte)(0xff & (a >> 16));
			ba [3] = (byte)(0xff & (a >> 24));
			ba [4] = (byte)(0xff & (a >> 32));
			ba [5] = (byte)(0xff & (a >> 40));
			ba [6] = (byte)(0xff & (a >> 48));
			ba [7] = (byte)(0xff & (a >> 56));
			this.WriteBytes (ba);
		}
	/// <summary>
	/// Writes the float's raw 4 bytes through WriteSingleRaw, and WriteDouble writes 8 bytes the
	/// same way.
	/// </summary>
	public void WriteSingle (float a)
		{
			this.WriteSingleRaw (a);
		}
	public void WriteDouble (double a)
		{
			this.WriteDoubleRaw (a);
		}
	/// <summary>
	/// Writes the most significant byte first, so 0x1234 becomes 12 34.
	/// </summary>
	public void WriteInt16BigEndian (int a)
		{
			byte[] ba = new byte[2];
			ba [1] = (byte)(0xff & a);
			ba [0] = (byte)(0xff & (a >> 8));
			this.WriteBytes (ba);
		}
	public void WriteInt24BigEndian (int a)
		{
			byte[] ba = new byte[3];
			ba [2] = (byte)(0xff & a);
			ba [1] = (byte)(0xff & (a >> 8));
			ba [0] = (byte)(0xff & (a >> 16));
			this.WriteBytes (ba);
		}
	/// <summary>
	/// Big-endian in four bytes, so 0x01020304 becomes 01 02 03 04.
	/// </summary>
	public void WriteInt32BigEndian (int a)
		{
			byte[] ba = new byte[4];
			ba [3] = (byte)(0xff & a);
			ba [2] = (byte)(0xff & (a >> 8));
			ba [1] = (byte)(0xff & (a >> 16));
			ba [0] = (byte)(0xff & (a >> 24));
			this.WriteBytes (ba);
		}
	public void WriteInt64BigEndian (long a)
		{
			byte[] ba = new byte[8];
			ba [7] = (byte)(0xff & a);
			ba [6] = (byte)(0xff & (a >> 8));
			ba [5] = (byte)(0xff & (a >> 16));
			ba [4] = (byte)(0xff & (a >> 24));
			ba [3] = (byte)(0xff & (a >> 32));
			ba [2] = (byte)(0xff & (a >> 40));
			ba [1] = (byte)(0xff & (a >> 48));
			ba [0] = (byte)(0xff & (a >> 56));
			this.WriteBytes (ba);
		}
	public void WriteSingleSkipped (float a)
		{
		}
	public void WriteDoubleSkipped (double a)
		{
		}
	public void WriteBytes (byte[] a)
		{
			// An IOException from the buffer comes back out through ThrowWriteError as a new
			// IOException with the same message. Other exception types pass through untouched.
			try {
				this.buffer.YI (a);
			} catch (IOException e) {
				this.ThrowWriteError (e);
			}
		}
	/// <summary>
	/// Returns the number of bytes written, which depends on the encoding. For example,
	/// Encoding.Unicode gives 2 bytes per UTF-16 unit, so "AB" returns 4.
	/// </summary>
	public int WriteEncodedString (string a, Encoding b)
		{
			byte[] ba = ByteStreamWriter.GetEncodedBytes (a, b);
			this.WriteBytes (ba);
			int rg = ba.Length;
			return rg;
		}
	/// <summary>
	/// Writes exactly b bytes of space-padded ASCII. A value longer than b is cut to fit the
	/// padding array.
	/// </summary>
	public void WritePaddedAscii (string a, int b)
		{
			// The b spaces, once encoded, make the fixed-size target array, and the value's bytes
			// overwrite it from index 0. For example, "AB" with b = 5 writes "AB" followed by
			// three spaces.
			EscapeBuilder py = new EscapeBuilder ();
			for (int i = 0; i < b; i++)
			py.CV (" ");
			byte[] ba = ByteStreamWriter.GetEncodedBytes (py.ToString (), ByteStreamWriter.AsciiEncoding);
			byte[] ba2 = ByteStreamWriter.GetEncodedBytes (a, ByteStreamWriter.AsciiEncoding);
			ArrayCopier.V (ba2, 0, ba, 0, Math.Min (ba2.Length, ba.Length));
			this.WriteBytes (ba);
		}
	public void WriteAscii (string a)
		{
			byte[] ba = ByteStreamWriter.GetEncodedBytes (a, ByteStreamWriter.AsciiEncoding);
			this.WriteBytes (ba);
		}
	/// <summary>
	/// Works the same as WritePaddedAscii but in UTF-16, so it writes 2*b bytes. For example, "A"
	/// with b = 3 writes 41 00 20 00 20 00.
	/// </summary>
	public void WritePaddedUnicode (string a, int b)
		{
			EscapeBuilder py = new EscapeBuilder ();
			for (int i = 0; i < b; i++)
			py.CV (" ");
			byte[] ba = ByteStreamWriter.GetEncodedBytes (py.ToString (), ByteStreamWriter.UnicodeEncoding);
			byte[] ba2 = ByteStreamWriter.GetEncodedBytes (a, ByteStreamWriter.UnicodeEncoding);
			ArrayCopier.V (ba2, 0, ba, 0, Math.Min (ba2.Length, ba.Length));
			this.WriteBytes (ba);
		}
	public void WriteUnicode (string a)
		{
			byte[] ba = ByteStreamWriter.GetEncodedBytes (a, ByteStreamWriter.UnicodeEncoding);
			this.WriteBytes (ba);
		}
	public void WriteSingleRaw (float a)
		{
			// BitConverter uses the machine's own byte order, and the four bytes are copied in
			// that order without reordering.
			byte[] ba = System.BitConverter.GetBytes ((float)a);
			byte[] ba2 = new byte[4];
			ba2 [0] = ba [0];
			ba2 [1] = ba [1];
			ba2 [2] = ba [2];
			ba2 [3] = ba [3];
			this.WriteBytes (ba2);
		}
	/// <summary>
	/// Copies the eight BitConverter bytes in the machine's byte order, as WriteSingleRaw does.
	/// </summary>
	public void WriteDoubleRaw (double a)
		{
			byte[] ba = System.BitConverter.GetBytes ((double)a);
			byte[] ba2 = new byte[8];
			ba2 [0] = ba [0];
			ba2 [1] = ba [1];
			ba2 [2] = ba [2];
			ba2 [3] = ba [3];
			ba2 [4] = ba [4];
			ba2 [5] = ba [5];
			ba2 [6] = ba [6];
			ba2 [7] = ba [7];
			this.WriteBytes (ba2);
		}
	public byte[] GetBuffer ()
		{
			byte[] rg = this.buffer.b ();
			return rg;
		}
	private void ThrowWriteError (System.Exception ex)
		{
			string s;
			// A non-null exception passes its message on, and a null one gets a generic message.
			// This method throws in every case.
			if (ex != null) {
				s = "";
				s = ex.Message;
				throw new IOException (s);
			}
			throw new IOException ("Can't write bytes to the stream.");
		}
	public static byte[] GetEncodedBytes (string s, Encoding enc)
		{
			byte[] rg;
			// A null string returns null instead of throwing. Any failure inside the encoder is
			// rethrown as an IOException.
			if (s == null) {
				rg = null;
			} else {
				try {
					rg = enc.GetBytes (s);
				} catch (Exception e) {
					throw new IOException (ExceptionFormatter.w (e));
				}
			}
			return rg;
		}
	/// <summary>
	/// Encoding.ASCII replaces characters above 127 with '?' by default, so those characters come
	/// out as '?' bytes.
	/// </summary>
	public static readonly Encoding AsciiEncoding = Encoding.ASCII;
	/// <summary>
	/// Encoding.Unicode is UTF-16 little-endian, so each UTF-16 unit takes two bytes with the low
	/// byte first.
	/// </summary>
	public static readonly Encoding UnicodeEncoding = Encoding.Unicode;
	}
	
	internal class ProviderSettings
	{
	public static MessageMap<string, Type> TypesByName = new MessageMap<string, Type> ();
	public static MessageMap<string, Type> TypesByAlias = new MessageMap<string, Type> ();
	public static OptionMap DefaultOptions = new OptionMap ();
	/// <summary>
	/// Builds the chain from the inside out. The schema provider is innermost, each next processor
	/// wraps the previous one, and FinalProcessor, the outermost, is what the caller gets.
	/// </summary>
	public static IProcessor BuildPipeline (BtrieveConnection2 a, ProcessingOptions b)
		{
			IProcessor rg = new BtrieveSchemaProvider (a);
			IProcessor wrapped = new WrapperProcessor (a, rg);
			IProcessor middle = new TXT (a, wrapped);
			IProcessor last = new FinalProcessor (a, middle);
			IProcessor result = last;
			return result;
		}
	/// <summary>
	/// Runs once before any static member is first used and fills DefaultOptions. Two options get a
	/// double-quote string and one gets the DataTypeCatalog type.
	/// </summary>
	static ProviderSettings ()
		{
			ProviderSettings.DefaultOptions.U (ConnectionOption.o, false);
			ProviderSettings.DefaultOptions.U (ConnectionOption.n, false);
			ProviderSettings.DefaultOptions.U (ConnectionOption.f, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.g, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.F, ResourceLookup.y ("+ExpandAsterisk"));
			ProviderSettings.DefaultOptions.U (ConnectionOption.t, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.i, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.W, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.b, "\"");
			ProviderSettings.DefaultOptions.U (ConnectionOption.e, "\"");
			ProviderSettings.DefaultOptions.U (ConnectionOption.B, true);
			ProviderSettings.DefaultOptions.U (ConnectionOption.A, false);
			ProviderSettings.DefaultOptions.U (ConnectionOption.j, typeof (DataTypeCatalog));
		}
	}
	
	
	internal class DataTypeCatalog : TypeInfoBase
	{
	public override TypeDefinition[] GetTypeDefinitions ()
		{
			// Builds a new array on each call, so a caller that changes it does not affect later
			// calls. The char and date/time types pass a single quote as their fourth and fifth
			// arguments, while the numeric types pass null there.
			TypeDefinition[] rg = new TypeDefinition[9] {
				new TypeDefinition ("int", 11, 10, (string)null, (string)null, (string)null, 1, false, 2, false, false, false, "int", 0, 0, null, 10),
				new TypeDefinition ("decimal", 7, 38, (string)null, (string)null, (string)null, 1, false, 2, false, false, false, "decimal", 0, 38, null, 10),
				new TypeDefinition ("bit", 3, 1, (string)null, (string)null, (string)null, 1, false, 2, null, false, null, "bit", 0, 0, null, null),
				new TypeDefinition ("bigint", 12, 19, (string)null, (string)null, (string)null, 1, false, 2, false, false, false, "bigint", 0, 0, null, 10),
				new TypeDefinition ("char", 16, 1, "'", "'", (string)null, 1, false, 3, null, false, null, "char", null, null, null, null),
				new TypeDefinition ("varchar", 16, 8000, "'", "'", (string)null, 1, false, 3, null, false, null, "varchar", null, null, null, null),
				new TypeDefinition ("date", 5, 10, "'", "'", (string)null, 1, false, 3, null, false, null, "date", null, 0, 1, null),
				new TypeDefinition ("datetime", 6, 27, "'", "'", (string)null, 1, false, 3, null, false, null, "datetime", 0, 7, 3, null),
				new TypeDefinition ("time", 17, 16, "'", "'", (string)null, 1, false, 3, null, false, null, "time", 0, 7, 0, null)
			};
			return rg;
		}
	}
	
}
