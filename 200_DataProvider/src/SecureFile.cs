/*
 * Reads and writes files that may be encrypted. A protected file starts with the ProtectionHeader
 * bytes in plain form, followed by ciphertext produced by EncryptingStream and read back by
 * DecryptingStream. The open methods settle a protection level (user key, machine key or none),
 * force none when the settings are unprotected, check the header on read, and then wrap the raw
 * stream. The read and write helpers close the stream they are handed, and closing is what writes
 * the final encrypted block. The same namespace also holds LIKE pattern parsing, expression nodes,
 * and value providers for decimal literals and result-set columns.
 */
using System;
using System.Text;

using System.Data;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider {
	/// <summary>
	/// Levels are the int constants below. In the open methods, DetailedException passes through
	/// unchanged and every other exception is wrapped in ParseException.
	/// </summary>
	internal class SecureFile {
		private const int UserProtection = 0;
		private const int MachineProtection = 1;
		private const int NoProtection = 2;
		/// <summary>
		/// Returns true only when the file's first bytes equal ProtectionHeader exactly; a file
		/// shorter than the header returns false. The read loop continues because one read may
		/// return fewer bytes than asked. The stream is always closed, and close errors are
		/// ignored.
		/// </summary>
		public static bool HasProtectionHeader(String path) {
			DataStream stream = null;
			try {
				stream = new FileBody(path);
				byte[] header = new byte[ProtectionHeader.Length];
				int offset = 0;
				while (offset < ProtectionHeader.Length) {
					int read;
					try { read = stream.U(header, offset, ProtectionHeader.Length - offset); }
					catch (Exception exc) { throw new ParseException(exc); }
					if (read <= 0) { return false; }
					offset += read;
				}
				for (int index = 0; index < header.Length; index++) {
					if (ProtectionHeader[index] != header[index]) { return false; }
				}
				return true;
			} catch (Exception exc) { throw new ParseException(exc); }
			finally { if (stream != null) { try { stream.Oe(); } catch (Exception) {} } }
		}
		/// <summary>
		/// For protected levels, it seeks past the header, so the raw stream must be seekable and
		/// decryption starts at the first ciphertext byte. Level NoProtection returns the stream
		/// unchanged, and any other level value throws.
		/// </summary>
		private static Stream WrapForRead(Stream stream, FileProtectionSettings settings, int level) {
			if (level != NoProtection) {
				try { stream.Seek(ProtectionHeader.Length, SeekOrigin.Begin); }
				catch (Exception exc) { throw new ParseException(exc); }
			}
			switch (level) {
				case UserProtection:
					return new DecryptingStream(stream, settings.UserKey);
				case MachineProtection:
					return new DecryptingStream(stream, settings.MachineKey);
				case NoProtection:
					return stream;
				default:
					throw new ParseException("Invalid file protection level");
			}
		}
		/// <summary>
		/// The header is written before wrapping, so it stays plain and only the bytes written
		/// afterwards go through the cipher.
		/// </summary>
		private static Stream WrapForWrite(Stream stream, FileProtectionSettings settings, int level) {
			if (level != NoProtection) {
				try { stream.Write(ProtectionHeader, 0, ProtectionHeader.Length); }
				catch (Exception exc) { throw new ParseException(exc); }
			}
			switch (level) {
				case UserProtection:
					return new EncryptingStream(stream, settings.UserKey);
				case MachineProtection:
					return new EncryptingStream(stream, settings.MachineKey);
				case NoProtection:
					return stream;
				default:
					throw new ParseException("Invalid file protection level");
			}
		}
		/// <summary>
		/// Uses the named encoding when one is given, otherwise StreamReader's default UTF-8 with
		/// byte-order-mark detection. Closing the reader also closes the passed stream.
		/// </summary>
		public static String ReadAllText(Stream stream, String encodingName) {
			StreamReader reader = null;
			try {
				if (string.IsNullOrEmpty(encodingName) == false) {
					reader = new StreamReader(stream, Encoding.GetEncoding(encodingName));
				} else {
					reader = new StreamReader(stream);
				}
				return reader.ReadToEnd();
			} catch (Exception exc) { throw new ParseException(exc); } finally {
				if (reader != null) { reader.Close(); }
			}
		}
		/// <summary>
		/// The stream is closed even when writing fails; for an EncryptingStream, this close is
		/// what encrypts and writes the last padded block.
		/// </summary>
		public static void WriteBytes(Stream stream, byte[] data, int offset, int count) {
			try {
				stream.Write(data, offset, count);
			} catch (Exception exc) {
				throw new ParseException(exc);
			} finally {
				try { stream.Close(); } catch (Exception) {}
			}
		}
		public static void WriteText(Stream stream, String text, String encodingName) {
			StreamWriter writer = null;
			try {
				if (string.IsNullOrEmpty(encodingName) == false) {
					Encoding encoding = Encoding.GetEncoding(encodingName);
					// A UTF-8 encoding is swapped for one that emits no byte-order mark, so
					// written text has no preamble. Closing the writer flushes it and closes the
					// stream, which completes encryption.
					if (encoding is UTF8Encoding) {
						encoding = new UTF8Encoding(false);
					}
					writer = new StreamWriter(stream, encoding);
				} else {
					writer = new StreamWriter(stream);
				}
				writer.Write(text);
			} catch (Exception exc) { throw new ParseException(exc); } finally {
				if (writer != null) { writer.Close(); }
			}
		}
		/// <summary>
		/// Level rules: unprotected settings force NoProtection; a file carrying the header is then
		/// refused; a file without the header is always read as plain, whatever level was asked.
		/// For example, with protected settings, level 0 and a headerless file, the file is read
		/// unencrypted.
		/// </summary>
		public static Stream OpenForRead(RequestContext context, String path, int level) {			
			try {
				FileProtectionSettings settings = ConnectionHelper.GetFileUtility(context);
				if (settings.IsProtected == false) { level = NoProtection; }
				if (SecureFile.HasProtectionHeader(path) == true) {
					if (level == NoProtection) {
						throw new ParseException("Cannot read protected file in public mode");
					}
				} else {
					level = NoProtection;
				}
				DocumentSource source = StringUtil.xE(context);
				// The raw stream is opened through the context's document source in "r" mode.
				Stream raw = source.RM(path, "r", false);
				Stream result = WrapForRead(raw, settings, level);
				return result;
			} catch (DetailedException) {
				throw;
			} catch (Exception exc) { throw new ParseException(exc); }
		}
		/// <summary>
		/// Same level rules as OpenForRead, but it opens the local path with File.Open, allowing
		/// other readers while the file is open.
		/// </summary>
		public static Stream OpenFileForRead(FileProtectionSettings settings, String path, int level) {
			try {
				Stream raw;
				if (settings.IsProtected == false) { level = NoProtection; }
				if (SecureFile.HasProtectionHeader(path) == true) {
					if (level == NoProtection) {
						throw new ParseException("Cannot read protected file in public mode");
					}
				} else {
					level = NoProtection;
				}
				path = StringUtil.x(path);
				try {
					raw = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				} catch (Exception exc) {
					// An open failure becomes a ParseException that carries the underlying
					// message.
					throw new ParseException("Unable to open file for read: " + StringUtil.xB(exc));
				}
				Stream result = WrapForRead(raw, settings, level);
				return result;
			} catch (DetailedException) {
				throw;
			} catch (Exception exc) { throw new ParseException(exc); }
		}
		public static Stream OpenForWrite(RequestContext context, String path, int level, bool append) {
			try {
				// Appending is refused for protected levels because WrapForWrite would start a
				// second header and a fresh cipher run after the existing ciphertext. The check
				// comes before the settings, so appending at level 0 throws even when protection
				// is off.
				if ((append == true) && (level != NoProtection)) {
					throw new ParseException("Cannot append to protected files");
				}
				FileProtectionSettings settings = ConnectionHelper.GetFileUtility(context);
				if (settings.IsProtected == false) { level = NoProtection; }
				DocumentSource source = StringUtil.xE(context);
				Stream raw = source.Rk(path, (append == true) ? "fw+" : "fw", !append);
				Stream result = WrapForWrite(raw, settings, level);
				return result;
			} catch (DetailedException) {
				throw;
			} catch (Exception exc) { throw new ParseException(exc); }
		}
		/// <summary>
		/// File-system variant: appending uses FileMode.Append, otherwise FileMode.Create truncates
		/// an existing file, and FileShare.None blocks other access while the file is written.
		/// </summary>
		public static Stream OpenFileForWrite(FileProtectionSettings settings, String path, int level, bool append) {
			try {				
				if ((append == true) && (level != NoProtection)) {
					throw new ParseException("Cannot append to protected files");
				}
				if (settings.IsProtected == false) { level = NoProtection; }
				path = StringUtil.x(path);
				Stream raw = File.Open(path, (append == true) ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.None);
				Stream result = WrapForWrite(raw, settings, level);
				return result;
			} catch (DetailedException) {
				throw;
			} catch (Exception exc) { throw new ParseException(exc); }
		}
		public static byte[] ReadAllBytes(RequestContext context, String path, int level) {
			// The opened stream is cast to DataStream before H reads it, so the stream returned by
			// OpenForRead must be of that type.
			byte[] data = StringUtil.H((DataStream) OpenForRead(context, path, level));
			return data;
		}
		public static String ReadAllTextProtected(FileProtectionSettings settings, String path, int level, String encodingName) {
			String text = ReadAllText(OpenFileForRead(settings, path, level), encodingName);
			return text;
		}
		public static void WriteAllBytes(RequestContext context, byte[] data, String path, int level, bool append, int offset, int count) {
			WriteBytes(OpenForWrite(context, path, level, append), data, offset, count);
		}
		/// <summary>
		/// A newline is added only when append and appendNewLine are both true; an overwrite never
		/// gets one.
		/// </summary>
		public static void WriteAllText(RequestContext context, String text, String path, int level, bool append, String encodingName, bool appendNewLine) {
			if ((appendNewLine == true) && (append == true)) {
				text += Environment.NewLine;
			}
			WriteText(OpenForWrite(context, path, level, append), text, encodingName);
		}
		public static void WriteAllTextWithSettings(FileProtectionSettings settings, String text, String path, int level, bool append, String encodingName, bool appendNewLine) {
			if ((appendNewLine == true) && (append == true)) {
				text += Environment.NewLine;
			}
			WriteText(OpenFileForWrite(settings, path, level, append), text, encodingName);
		}
		/// <summary>
		/// Always overwrites, and returns the wrapped stream for the caller to close, since the
		/// final encrypted block is written on close.
		/// </summary>
		public static Stream OpenStream(RequestContext context, String path, int level) {
			return OpenForWrite(context, path, level, false);
		}
		public static String ReadAllTextWithSettings(FileProtectionSettings settings, String path, int level) {
			return ReadAllTextProtected(settings, path, level, null);
		}
		/// <summary>
		/// Writes the whole array from offset 0 and overwrites the file; a null array fails on
		/// data.Length.
		/// </summary>
		public static void WriteAllBytesDefault(RequestContext context, byte[] data, String path, int level) {
			WriteAllBytes(context, data, path, level, false, 0, data.Length);
		}
		/// <summary>
		/// Asks for a trailing newline, which is added only when append is true.
		/// </summary>
		public static void WriteAllTextUtf8(RequestContext context, String text, String path, int level, bool append) {
			WriteAllText(context, text, path, level, append, "utf-8", true);
		}
		public static void WriteAllTextUtf8WithSettings(FileProtectionSettings settings, String text, String path, int level, bool append) {
			WriteAllTextWithSettings(settings, text, path, level, append, "utf-8", true);
		}
		public static void WriteAllTextEncoded(FileProtectionSettings settings, String text, String path, int level, bool append, String encodingName) {
			WriteAllTextWithSettings(settings, text, path, level, append, encodingName, true);
		}
		public static void WriteAllTextUtf8Settings(FileProtectionSettings settings, String text, String path, int level, bool append) {
			WriteAllTextEncoded(settings, text, path, level, append, "utf-8");
		}
		/// <summary>
		/// The marker's length sets how many bytes HasProtectionHeader compares and how far
		/// WrapForRead seeks before decrypting.
		/// </summary>
		public static byte[] ProtectionHeader = new byte[]{0x00, (byte) 'R', (byte) 'S', (byte) 'B', (byte) 'E', (byte) 'N', (byte) 'C', 0x00};
		private static Object syncRoot = new Object();
	}
	/// <summary>
	/// Decrypts a stream written by EncryptingStream. It uses the same cipher settings, reads
	/// ciphertext in 8192-byte chunks, decrypts each chunk, and hands out the plain bytes across
	/// Read calls, using position to track what is left of the current chunk.
	/// </summary>
	internal sealed class DecryptingStream : ReadStreamBase {
		protected internal SslKeyProvider cipher;
		private Stream source;
		private bool endOfStream;
		private byte[] buffer;
		private byte[] decrypted;
		private int bufferLength;
		private int position;
		public DecryptingStream(Stream stream, byte[] key) {
			this.source = stream;
			this.cipher = new SslKeyProvider();
			this.cipher.m("CBC");
			this.cipher.I("PKCS7");
			this.cipher.r(key);
			this.cipher.K("IncludeIV=true");
			this.buffer = new byte[8192];
		}
		/// <summary>
		/// Keeps reading until the buffer is full or the source ends, because one Read may return
		/// fewer bytes. The first empty read sets endOfStream.
		/// </summary>
		private void FillBuffer() {
			this.bufferLength = 0;
			while(this.bufferLength < buffer.Length) {
				int read = this.source.Read(this.buffer, this.bufferLength, this.buffer.Length - this.bufferLength);
				if (read <= 0) {
					this.endOfStream = true;
					break;
				}
				this.bufferLength += read;
			}
		}
		/// <summary>
		/// A short last chunk is copied into an array of exact size so the cipher sees only real
		/// bytes; endOfStream tells the cipher that this is the final call.
		/// </summary>
		private void DecryptBuffer() {
			if (this.bufferLength < buffer.Length) {
				byte[] chunk = new byte[this.bufferLength];
				Clock.U(buffer, 0, chunk, 0, this.bufferLength);
				this.decrypted = this.cipher.I(chunk, this.endOfStream);
			} else {
				this.decrypted = this.cipher.I(buffer, endOfStream);
			}
			this.position = 0;
		}
		/// <summary>
		/// First drains bytes left from the previous chunk, then fills and decrypts new chunks
		/// until count is met or the source ends. For example, count 100 with 30 bytes left: the 30
		/// are copied, a new chunk supplies 70 more, and position becomes 70 for the next call.
		/// </summary>
		public override int Read(byte[] target, int offset, int count) {
			if (count == 0) { return 0; }
			if (endOfStream == true && position == this.decrypted.Length) { return 0; }
			int total = 0;
			if (this.decrypted != null && position < this.decrypted.Length) {
				total = Math.Min(this.decrypted.Length - position, count - total);
				Clock.U(this.decrypted, position, target, offset, total);
				position += total;
			}
			while (total < count && endOfStream == false) {
				FillBuffer();
				DecryptBuffer();
				int copied = Math.Min(this.decrypted.Length, count - total);
				Clock.U(this.decrypted, 0, target, offset + total, copied);
				this.position = copied;
				total += copied;
			}
			return total;
		}
		public override void Close() {
			this.source.Close();
			base.Close();
		}
	}
	/// <summary>
	/// Encrypts everything written to it before it reaches the target. It gathers bytes in an
	/// 8192-byte buffer and encrypts each full buffer as a non-final block. Close encrypts whatever
	/// remains as the final, padded block, so the output is complete only after Close.
	/// </summary>
	internal sealed class EncryptingStream : Stream {
		private SslKeyProvider cipher;
		private Stream target;
		private byte[] buffer;
		private int count;
		private bool closed;
		public EncryptingStream(Stream stream, byte[] key) {
			this.target = stream;
			this.cipher = new SslKeyProvider();
			this.cipher.m("CBC");
			this.cipher.I("PKCS7");
			this.cipher.r(key);
			this.cipher.K("IncludeIV=true");
			this.buffer = new byte[8192];
			this.count = 0;
		}
		/// <summary>
		/// A partly filled buffer is passed as an exact-size copy; final selects the last cipher
		/// call. The count is reset afterwards so the buffer can be refilled.
		/// </summary>
		private void FlushBuffer(bool final) {
			byte[] encrypted, chunk;
			if (count < buffer.Length) {
				chunk = new byte[count];
				Clock.U(buffer, 0, chunk, 0, count);
				encrypted = cipher.W(chunk, final);
			} else {
				encrypted = cipher.W(buffer, final);
			}
			this.target.Write(encrypted, 0, encrypted.Length);
			this.count = 0;
		}
		/// <summary>
		/// A full buffer is encrypted only when more data arrives, so the last block always waits
		/// for Close. For example, writing exactly 8192 bytes and then closing encrypts them once,
		/// as the final block.
		/// </summary>
		public override void Write(byte[] data, int offset, int length) {
			int written = 0;
			while (written < length) {
				if (count == buffer.Length) { FlushBuffer(false); }
				int copied = Math.Min(this.buffer.Length - count, length - written);
				Clock.U(data, offset + written, buffer, this.count, copied);
				this.count += copied;
				written += copied;
			}
		}
		/// <summary>
		/// Encrypts the pending bytes as a non-final block even when the buffer is empty, then
		/// flushes the target.
		/// </summary>
		public override void Flush() {
			FlushBuffer(false);
			this.target.Flush();
		}
		public override void Close() {
			if (closed) { return; }
			// The closed flag makes Close run once, so the final block is never written twice.
			closed = true;
			FlushBuffer(true);
			this.target.Close();
			base.Close();
		}
		/// <summary>
		/// The stream is write-only and cannot seek; length, position, seeking and reading all
		/// throw.
		/// </summary>
		public override bool CanRead { get { bool result = false; return result; } }
		public override bool CanSeek { get { bool result = false; return result; } }
		public override bool CanWrite { get { bool result = true; return result; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long length) { throw new NotSupportedException(); }
		public override int Read(byte[] data, int offset, int length) { throw new NotSupportedException(); }
	}
	/// <summary>
	/// Classifies a LIKE pattern. Kind is 0 for no usable pattern or a lone wildcard, 1 for exact
	/// text, 2 for a trailing wildcard, 3 for a leading wildcard, 4 for both and 5 for a wildcard
	/// inside. Pattern keeps the unescaped text, and Literal is that text with the outer wildcards
	/// sliced off.
	/// </summary>
	internal class LikePattern {
		public readonly int Kind;
		public readonly String Literal;
		public readonly String Pattern;
		public readonly String Escape;
		public LikePattern(int type, String literal, String pattern, String escape) {
			this.Kind = type;
			this.Literal = literal;
			this.Pattern = pattern;
			this.Escape = escape;
		}
		/// <summary>
		/// Null text gives kind 0, and usePattern false treats the text as exact. Only an unescaped
		/// '%' counts as a wildcard; '_' stays an ordinary character. For example, "%abc%" gives
		/// kind 4, "abc%" kind 2 and "ab%c" kind 5.
		/// </summary>
		public static LikePattern Parse(String text, String escape, bool usePattern) {
			if (text == null) {
				return new LikePattern(0, null, null, escape);
			}
			if (usePattern == false) {
				return new LikePattern(1, text, text, escape);
			}
			PatternParser parser = new PatternParser(text);
			PatternChar[] chars = parser.Tokenize();
			String literal = parser.BuildLiteral();
			int count = chars.Length;
			if (chars == null || chars.Length == 0) {
				return new LikePattern(0, null, null, escape);
			}
			if (chars.Length == 1) {
				if (chars[0].IsWildcard() == true) {
					return new LikePattern(0, null, literal, escape);
				}
				return new LikePattern(1, literal, literal, escape);
			}
			int literalLength = literal.Length;
			bool leadingWildcard = chars[0].IsWildcard() && !chars[0].IsEscaped();
			bool trailingWildcard = chars[count - 1].IsWildcard() && !chars[count - 1].IsEscaped();
			bool innerWildcard = false;
			for (int index = 1; index < count - 1; ++index) {
				if (chars[index].IsWildcard() == true && !chars[index].IsEscaped()) {
					innerWildcard = true;
				}
			}
			// A wildcard anywhere between the first and last character takes precedence, even when
			// the ends are wildcards as well.
			if (innerWildcard == true) {
				return new LikePattern(5, literal, literal, escape);
			}
			String trimmed;
			if (leadingWildcard == true && trailingWildcard == true) {
				trimmed = StringSlicer.g(literal, 1, literalLength - 1);
				return new LikePattern(4, trimmed, literal, escape);
			}
			if (leadingWildcard == true) {
				trimmed = StringSlicer.g(literal, 1, literalLength);
				return new LikePattern(3, trimmed, literal, escape);
			}
			if (trailingWildcard == true) {
				trimmed = StringSlicer.g(literal, 0, literalLength - 1);
				return new LikePattern(2, trimmed, literal, escape);
			}
			return new LikePattern(1, literal, literal, escape);
		}
	}
	/// <summary>
	/// One character of a pattern, flagged as a wildcard when it is '%', and as escaped when the
	/// character before it was a backslash.
	/// </summary>
	internal sealed class PatternChar {
		private bool isWildcard;
		private bool isEscaped;
		private char character;
		public PatternChar(char c, bool wildcard, bool escaped) {
			this.character = c;
			this.isEscaped = escaped;
			this.isWildcard = wildcard;
		}
		public char GetChar() {
			char res = this.character;
			return res;
		}
		public bool IsEscaped() {
			bool res = this.isEscaped;
			return res;
		}
		public bool IsWildcard() {
			bool res = this.isWildcard;
			return res;
		}
	}
	/// <summary>
	/// Tokenize must run before BuildLiteral, which reads the token list it fills; BuildLiteral
	/// caches its result in literal.
	/// </summary>
	internal sealed class PatternParser {
		private String text;
		private int length;
		private int position;
		private RecordList2<PatternChar> chars;
		private String literal;
		public PatternParser(String c) {
			text = c;
			this.position = 0;
			this.length = c.Length;
			chars = new RecordList2<PatternChar>();
		}
		/// <summary>
		/// Each character is recorded once, taking its escape flag from the previous character. A
		/// second call reads nothing new, since position is already at the end, and returns the
		/// same list again.
		/// </summary>
		public PatternChar[] Tokenize() {
			bool previousEscape = false;
			bool wildcard, escape;
			while (this.position < this.length) {
				wildcard = false;
				escape = false;
				char current = this.text[this.position];
				if (current == '\\') {
					escape = true;
				} else if (current == '%') {
					wildcard = true;
				}
				this.chars.Add(new PatternChar(current, wildcard, previousEscape));
				previousEscape = escape;
				this.position++;
			}
			PatternChar[] result = this.chars.ToArray();
			return result;
		}
		/// <summary>
		/// Drops an unescaped backslash when the next character is one of % _ ^ [ ] or a backslash,
		/// and keeps every other character. For example, "a\%b" becomes "a%b". Returns null when
		/// nothing was tokenized.
		/// </summary>
		public String BuildLiteral() {
			if (this.literal == null) {
				if (this.chars == null || (this.chars.Length() == 0)) {
					return null;
				}
				SqlBuilder builder = new SqlBuilder();
				for (int index = 0; index < this.chars.Length(); ++index) {
					PatternChar current = this.chars.GetAt(index);
					char value = current.GetChar();
					if (current.GetChar() == '\\') {
						if (!current.IsEscaped() && index + 1 < this.chars.Length()) {
							PatternChar next = this.chars.GetAt(index + 1);
							char nextValue = next.GetChar();
							if (nextValue == '%' || nextValue == '_' || nextValue == '^' || nextValue == '[' || nextValue == ']' || nextValue == '\\') {
								continue;
							}
						}
					}
					builder.NM(value);
				}
				this.literal = builder.ToString();
			}
			return this.literal;
		}
	}
	internal partial class ExpressionNode {
		protected internal Object tag;
		private ConnectionSettings5 settings;
		private gk link;
		private RecordList2<ExpressionNode> children;
		internal ExpressionNode() {
		}
		public virtual int GetChildCount() {
			int count = children.Length();
			return count;
		}
		public virtual ExpressionNode GetChild(int i) {
			ExpressionNode child = children.GetAt(i);
			return child;
		}
		public virtual void AddChild(ExpressionNode child) {
			children.Add(child);
		}
		/// <summary>
		/// The clone shares the source's children list instead of copying it, so adding a child to
		/// either node shows in both.
		/// </summary>
		public virtual ExpressionNode Clone() {
			ExpressionNode res = new ExpressionNode();
			res.CopyFrom(this);
			return res;
		}
		protected internal void CopyFrom(ExpressionNode source) {
			this.tag = source.tag;
			this.settings = source.settings;
			this.link = source.link;
			this.tag = source.tag;
			this.children = source.children;
		}
	}
	internal abstract class NodeBuilder {
		private NodeOptions options;
		protected internal abstract int GetColumnIndex(QualifiedName name);
		protected internal abstract ExpressionNode CreateNode(QualifiedName name, int index);
		/// <summary>
		/// Options start with the separator "." named PERIOD, allowEmpty false, and no cache.
		/// </summary>
		public NodeBuilder() {
			options = new NodeOptions();
		}
		private sealed class NodeOptions {
			public String SeparatorName;
			public String Separator;
			public bool allowEmpty;
			public ConnectionProperties<string, int> Cache;
			public NodeOptions() {
				SeparatorName = "PERIOD";
				Separator = ".";
				allowEmpty = false;
				Cache = null;
			}
		}
	}
	internal class KeyComparer : DescriptorList<ColumnDescriptor3> {
		public KeyComparer(): base(new ColumnDescriptor3[0]) {
		}
		public ColumnDescriptor3[] GetKeys() {
			ColumnDescriptor3[] keys = this.p.B();
			return keys;
		}
		public override int DO(ColumnDescriptor3 first, ColumnDescriptor3 second) {
			int result = 0;
			return result;
		}
		protected internal override String wS(ColumnDescriptor3 item) {
			String result = null;
			return result;
		}
	}
	/// <summary>
	/// Supplies the value and column type of a literal; for type code 7, the precision and scale
	/// are taken from the number itself.
	/// </summary>
	internal sealed class DecimalTypeMapper : SchemaValueProvider {
		private const int DecimalTypeCode = 7;
		private readonly SqlValue value;
		private ColumnDescriptor2 column;
		private IValueConverter typedConverter;
		public DecimalTypeMapper(SqlValue literal) {
			this.value = literal;
		}
		/// <summary>
		/// A missing literal or a Null literal yields null. Typed literals use a ValueConverter2
		/// that is created once and reused; other kinds use the context's reader. Both convert the
		/// raw value to the column's type.
		/// </summary>
		public override Object GetValue(EngineContextBase context, ResultSet results) {
			if (this.value == null) {
				return null;
			}
			LiteralKind kind = value.GetKind();
			if (LiteralKind.Null == kind) {
				return null;
			}
			ColumnDescriptor2 descriptor = GetColumn(context);
			IValueConverter converter;
			if (LiteralKind.Typed == kind) {
				if (typedConverter == null) {
					typedConverter = new ValueConverter2();
				}
				converter = this.typedConverter;
			} else {
				converter = context.GetReader();
			}
			Object result = converter.ConvertTo(this.value.GetRawValue(), descriptor.cjl, -1, null);
			return result;
		}
		/// <summary>
		/// Computed once and cached. A literal that carries its own descriptor uses it. Otherwise
		/// DataTypeNames.q sizes the column from the type code, with precision and scale left null
		/// for other type codes.
		/// </summary>
		public override ColumnDescriptor2 GetColumn(EngineContextBase context) {
			if (this.column == null) {
				if (value.GetConverter() != null) {
					this.column = value.GetConverter();
				} else {
					int typeCode = value.GetTypeCode();
					String precisionText = null;
					String scaleText = null;
					if (typeCode == DecimalTypeCode) {
						if (value.GetRawValue() is String) {
							String text = (String) value.GetRawValue();
							if (StringUtil.vO(text) == false) {
								decimal number = context.GetWriter().ToDecimal(text, 0);
								int precision = CountDigits(number);
								// For string values, precision and scale are passed only when the
								// number has more than 15 digits; shorter numbers leave both null.
								if (precision > 15) {
									int scale = GetScale(number);
									if (precision < scale) {
										precision = scale;
									}
									precisionText = StringUtil.vx(precision);
									scaleText = StringUtil.vx(scale);
								}
							}
						} else if (value.GetRawValue() is decimal) {
							decimal number = (decimal) value.GetRawValue();
							int precision = CountDigits(number);
							int scale = GetScale(number);
							// Precision is raised to at least the scale. For example, 0.005 has
							// mantissa 5, giving 1 digit, and scale 3, so the precision becomes 3.
							if (precision < scale) {
								precision = scale;
							}
							precisionText = StringUtil.vx(precision);
							scaleText = StringUtil.vx(scale);
						}
					}
					int[] sizes = DataTypeNames.q(context.GetConnection(), typeCode, (String) null, precisionText, scaleText, false);
					this.column = new ColumnDescriptor2(typeCode, sizes[0], sizes[1], sizes[2]);
				}
			}
			return column;
		}
		public override bool ShouldSkip() { return true; }
		private static int GetScale(decimal number) {
			// The scale sits in bits 16 to 23 of the fourth element returned by Decimal.GetBits.
			int scale = (Decimal.GetBits(number)[3] >> 16) & 0xFF;
			return scale;
		}
		/// <summary>
		/// Counts the decimal digits of the 96-bit integer mantissa by repeated division by 10, and
		/// counts zero as one digit. For example, 123.45 has mantissa 12345, giving 5.
		/// </summary>
		private static int CountDigits(decimal number) {
			uint[] bits = (uint[]) (object) Decimal.GetBits(number);
			// Joins the three 32-bit words from high to low, scaling each by 2^32 per position.
			decimal mantissa = (decimal)bits[2] * 4294967296 * 4294967296 + (decimal)bits[1] * 4294967296 + bits[0];
			int digits = 0;
			if (number != (decimal)0) {
				decimal remaining = mantissa;
				while (remaining >= 1) {
					digits++;
					remaining /= 10;
				}
			} else {
				digits = 1;
			}
			return digits;
		}
		public static DecimalTypeMapper Instance = new DecimalTypeMapper(SqlValue.GetTrueValue());
	}
	/// <summary>
	/// Reads a referenced column from a result set. The first lookup caches both the ordinal and
	/// the type, so later calls assume the same column layout.
	/// </summary>
	internal class ColumnAccessor: SchemaValueProvider {
		protected internal readonly SqlNode columnRef;
		private int columnIndex = -1;
		protected internal ColumnDescriptor2 cachedType;
		private string lowerName;
		internal static byte[] cachedBytes;
		public ColumnAccessor(SqlNode node): base() {
			this.columnRef = node;
		}
		public override Object GetValue(EngineContextBase context, ResultSet results) {
			return results.Ve(FindColumnIndex(results.Rc()));
		}
		/// <summary>
		/// An unsigned column whose type code maps to a different standard code is resolved through
		/// the connection's metadata provider when there is one, and that result is returned
		/// without caching. Otherwise a descriptor built from the column's port, retry count, retry
		/// delay and pool size is cached.
		/// </summary>
		public override ColumnDescriptor2 GetColumn(EngineContextBase context) {
			if (this.cachedType == null) {
				ConnectionSettings5 column = context.FindColumn(this.columnRef);
				if (column == null) {
					throw ErrorFactory5.d("", "The column '{0}' was not found.", (columnRef.m()? this.columnRef.q() : this.columnRef.l()));
				}
				if (true == StringUtil.tF(column.ResolveName("IsUnsigned"), false)) {
					int typeCode = column.GetPort();
					int standardCode = TypeCodeMapper.MapToStandard(typeCode);
					if (standardCode != typeCode) {
						TypeDescriptorFactory factory = TypeDescriptorFactory.Default;
						Object connection = context.GetConnection();
						if (connection is ConnectionContext) {
							factory = ((ConnectionContext) connection).GetMetadataProvider();
						}
						return factory.ResolveWithPrecision(standardCode, -1, -1, -1);
					}
				}
				this.cachedType = new ColumnDescriptor2(column.GetPort(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize());
			}
			return this.cachedType;
		}
		public string GetLowerName() {
			if (this.lowerName == null) {
				this.lowerName = this.columnRef.q().ToLower();
			}
			return this.lowerName;
		}
		/// <summary>
		/// When the reference has a table, columns whose display name does not match its alias are
		/// skipped (if both names exist). The first column whose unit name matches is taken, and
		/// finding none throws.
		/// </summary>
		private int FindColumnIndex(ConnectionSettings5[] columns) {
			if (this.columnIndex == -1) {
				if (columns != null) {
					QualifiedName table = this.columnRef.Gk();
					String columnName = this.columnRef.l();
					for (int index = 0; index < columns.Length; index++) {
						ConnectionSettings5 column = columns[index];
						if (table != null) {
							String alias = table.GetAlias();
							if (alias != null && column.GetDisplayName() != null && false == StringUtil.tA(alias, column.GetDisplayName())) {
								continue;
							}
						}
						if (true == StringUtil.tA(columnName, column.GetUnitName())) {
							this.columnIndex = index;
							break;
						}
					}
				}
				if (this.columnIndex == -1) {
					throw ErrorFactory5.d("Formula", "Unable to find the '{0}' column in the ResultSet.", (columnRef.m()? this.columnRef.l() : this.columnRef.q()));
				}
			}
			return this.columnIndex;
		}
	}
}
