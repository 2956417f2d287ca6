/*
 * Parses a MIME document from a file, a byte array or a stream into a root part plus a list of
 * parts, recording each part's offsets and lengths, and writes the root and its parts back out
 * with generated headers and boundaries. All work goes through RunActionCore, which lets one
 * action run at a time by tracking currentAction. It records the finished action in lastAction so
 * that EncodePart can later reopen the same source and decode one part's byte range on demand.
 * Header fields and progress percentages go to an optional IPartListener, and settings are read
 * and written through GetOption.
 */
using System;
using System.Globalization;

namespace DataProvider
{
	internal class MimeDocument : ComponentBase
	{
		#region Private Variables

		// Action codes
		private const int ActionProcessFile = 1;
		/// <summary>
		/// Action codes passed to RunAction; the public Process/Write/Clear methods pass the
		/// matching literals directly.
		/// </summary>
		private const int ActionProcessMemory = 2;
		private const int ActionWriteFile = 3;
		private const int ActionWriteMemory = 4;
		private const int ActionClear = 5;
		private const int ActionProcessStream = 6;
		private const int ActionWriteStream = 7;

		// Part encodings
		private const int EncodingQuotedPrintable = 1;
		/// <summary>
		/// Values compared against part.p(); quoted-printable and base64 are handled when decoding
		/// and writing, UUEncode only when decoding in EncodePart.
		/// </summary>
		private const int EncodingBase64 = 2;
		private const int EncodingUUEncode = 5;

		// Internal use
		private BerBuffer encoder = null;
		/// <summary>
		/// Zero while idle; RunActionCore sets it to the running action code and resets it in its
		/// finally block, and ParseStream reads it to detect stream input.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Code of the most recently finished action; EncodePart uses it to choose how to reopen
		/// the source, and GetContentBytes uses it to decide whether to decode.
		/// </summary>
		private int lastAction = 0;
		/// <summary>
		/// Prepended to the random text when BuildHeaders generates a missing boundary.
		/// </summary>
		private string boundaryPrefix = "boundary";
		/// <summary>
		/// Upper bound on parts read by ParseStream; -1 removes the limit.
		/// </summary>
		private int maxParts = 100;
		private bool dontQuoteBoundary = false;
		private bool includeHeaders = false;
		private bool allowBlankLine = false;
		/// <summary>
		/// Header text that ReadHeaders parses next; process actions fill it from the root name,
		/// and ParseStream replaces it for each part.
		/// </summary>
		private byte[] headerBytes = ByteConstants.DefaultKey;
		/// <summary>
		/// Root content captured before parsing, because ClearParts replaces the root part;
		/// EncodePart rebuilds the file name or memory buffer from it.
		/// </summary>
		private byte[] savedContent = ByteConstants.DefaultKey;
		/// <summary>
		/// Sum of part sizes plus one, set by WriteDocument and used by WritePartData to split
		/// progress; the extra one keeps the divisor above zero.
		/// </summary>
		private long totalSize = 0;
		/// <summary>
		/// Running start percentage for the next part's progress window during writing.
		/// </summary>
		private int progress = 0;
		private bool dontFoldHeaders = false;
		private bool ignoreInvalidQPEncoding = false;
		/// <summary>
		/// When true, WriteDocument emits HeaderDelimiter before the first boundary line.
		/// </summary>
		private bool leadingBlankLine = true;
		private string tempFilePath = "";

		// Internally exposed variables
		private ItemList parts = new ItemList();
		private MimePart rootPart = null;
		private StreamWrapper inputStream = null;
		private StreamWrapper outputStream = null;
		private IPartListener listener = null;
		private bool requireVersionHeader = false;
		private bool autoJapaneseCharset = false;
		private bool allowMissingBoundary = false;
		private bool sanitizeFilename = false;
		/// <summary>
		/// Semicolon-separated entries of the form charset:replacement, checked by ReadHeaders
		/// against each part's charset.
		/// </summary>
		private String alternateCharsetNames = "";
		#endregion

		#region Class
		/// <summary>
		/// Keeps the callback only if it implements IPartListener; otherwise part and progress
		/// events are dropped.
		/// </summary>
		public MimeDocument(object callback, object owner):base(owner)
		{
			// Save the in call object as a CallBack
			if (callback is IPartListener)
			{
				this.listener = (IPartListener)callback;
			}
			// Initialize the document
			this.Initialize();
		}
		#endregion
		#region Init
		/// <summary>
		/// Restores every setting to its default and creates a new root part through the virtual
		/// CreatePart, so the document starts with no parts.
		/// </summary>
		private void Initialize()
		{
			// Internal
			this.encoder = new BerBuffer(null, new Object());
			this.currentAction = 0;
			this.lastAction = 0;
			this.boundaryPrefix = "boundary";
			this.maxParts = 100;
			this.dontQuoteBoundary = false;
			this.includeHeaders = false;
			this.allowBlankLine = false;
			this.headerBytes = ByteConstants.DefaultKey;
			this.savedContent = ByteConstants.DefaultKey;
			this.totalSize = 0;
			this.progress = 0;
			this.dontFoldHeaders = false;
			this.ignoreInvalidQPEncoding = false;
			this.leadingBlankLine = true;
			this.tempFilePath = "";

			// Externally exposed
			this.parts = new ItemList();
			this.inputStream = null;
			this.outputStream = null;
			this.requireVersionHeader = false;
			this.autoJapaneseCharset = false;
			this.allowMissingBoundary = false;
			this.sanitizeFilename = false;
			this.rootPart = this.CreatePart();
		}
		#endregion
		#region Exposed Properties
		public void SetDontFoldHeaders(bool value)
		{
			this.dontFoldHeaders = value;
		}
		public bool GetDontFoldHeaders()
		{
			bool result = this.dontFoldHeaders;
			return result;
		}
		public bool GetAutoJapaneseCharset()
		{
			bool result = this.autoJapaneseCharset;
			return result;
		}
		public void SetAutoJapaneseCharset(bool value)
		{
			this.autoJapaneseCharset = value;
		}
		public bool GetAllowMissingBoundary()
		{
			bool result = this.allowMissingBoundary;
			return result;
		}
		public void SetAllowMissingBoundary(bool value)
		{
			this.allowMissingBoundary = value;
		}
		public bool GetSanitizeFilename()
		{
			bool result = this.sanitizeFilename;
			return result;
		}
		public void SetSanitizeFilename(bool value)
		{
			this.sanitizeFilename = value;
		}
		#endregion
		#region Property method overrides
		/// <summary>
		/// Each key reads its value as a string when the entry is a bare key, and otherwise stores
		/// the entry's value; unknown keys fall through to the base class. FoldHeaders is the
		/// inverse view of DontFoldHeaders, so setting FoldHeaders to true stores false in
		/// dontFoldHeaders. BodyOffset, PartsOffset and PartsLength are read-only and report the
		/// root's fxb and a part's fxc and fxd.
		/// </summary>
		protected internal override string GetOption(ConfigEntry entry)
		{
			string result = "";
			MimePart part;
			if (entry.KeyIs("TempFilePath")) { if (entry.IsBareKey()) { result = (this.GetTempFilePath()); } else { this.SetTempFilePath(entry.GetValue()); } }
			else if(entry.KeyIs("MaxParts")) { if (entry.IsBareKey()) { result = ("" + this.GetMaxParts()); } else { this.SetMaxParts(entry.GetInt()); } }
			else if(entry.KeyIs("IncludeHeaders")) { if (entry.IsBareKey()) { result = ("" + this.includeHeaders); } else { this.includeHeaders = entry.GetBoolean(); } }
			else if(entry.KeyIs("RequireVersionHeader")) { if (entry.IsBareKey()) { result = ("" + this.requireVersionHeader); } else { this.requireVersionHeader = entry.GetBoolean(); } }
			else if(entry.KeyIs("DontFoldHeaders")) { if (entry.IsBareKey()) { result = ("" + this.GetDontFoldHeaders()); } else { this.SetDontFoldHeaders(entry.GetBoolean()); } }
			else if(entry.KeyIs("FoldHeaders")) { if (entry.IsBareKey()) { result = ("" + !this.GetDontFoldHeaders()); } else { this.SetDontFoldHeaders(!entry.GetBoolean()); } }
			else if(entry.KeyIs("DontQuoteBoundary")) { if (entry.IsBareKey()) { result = ("" + this.GetDontQuoteBoundary()); } else { this.SetDontQuoteBoundary(entry.GetBoolean()); } }
			else if(entry.KeyIs("AllowBlankLineBeforeHeaders")) { if (entry.IsBareKey()) { result = ("" + this.GetAllowBlankLine()); } else { this.SetAllowBlankLine(entry.GetBoolean()); } }
			else if(entry.KeyIs("IgnoreInvalidQPEncoding")) { if (entry.IsBareKey()) { result = ("" + this.ignoreInvalidQPEncoding); } else { this.ignoreInvalidQPEncoding = entry.GetBoolean(); } }
			else if(entry.KeyIs("AutoJapaneseCharset")) { if (entry.IsBareKey()) { result = ("" + this.GetAutoJapaneseCharset()); } else { this.SetAutoJapaneseCharset(entry.GetBoolean()); } }
			else if(entry.KeyIs("AllowMissingBoundary")) { if (entry.IsBareKey()) { result = ("" + this.GetAllowMissingBoundary()); } else { this.SetAllowMissingBoundary(entry.GetBoolean()); } }
			else if(entry.KeyIs("SanitizeFilename")) { if (entry.IsBareKey()) { result = ("" + this.GetSanitizeFilename()); } else { this.SetSanitizeFilename(entry.GetBoolean()); } }
			else if(entry.KeyIs("AlternateCharsetNames")) { if (entry.IsBareKey()) { result = (this.alternateCharsetNames); } else { this.alternateCharsetNames = entry.GetRawValue(); } }
			else if((entry.KeyIs("BodyOffset") && entry.IsBareKey())) {
				if (this.rootPart != null) { result = ("" + this.rootPart.fxb); } else { result = ""; }
			}
			else if((entry.KeyIs("PartsOffset") && entry.IsBareKey())) {
				// GetPart throws ArchiveException 202 for an index outside the list, so a bad
				// index propagates instead of yielding an empty result.
				part = this.GetPart(entry.ParseIndex());
				if (part != null) { result = ("" + part.fxc); } else { result = ""; }
			}
			else if((entry.KeyIs("PartsLength") && entry.IsBareKey())) {
				part = this.GetPart(entry.ParseIndex());
				if (part != null) { result = ("" + part.fxd); } else { result = ""; }
			}
			else
			{
				result = base.GetOption(entry);
			}
			return result;
		}
		#endregion
		#region Form methods
		/// <summary>
		/// Shrinking below the current count truncates the list, so with 5 parts SetMaxParts(3)
		/// keeps the first 3; -1 never truncates.
		/// </summary>
		public void SetMaxParts(int value)
		{
			this.maxParts = value;
			if (this.parts.Count > value && value != -1) { this.parts.Resize(value); }
		}
		public int GetMaxParts()
		{
			int result = this.maxParts;
			return result;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Replacing the root part discards its headers and content as well, so RunActionCore
		/// restores the saved root content right after calling this.
		/// </summary>
		public void ClearParts()
		{
			// Remove all MIMEParts
			this.parts.Clear();

			// Reset the body part
			this.rootPart = this.CreatePart();
		}
		/// <summary>
		/// Throws through GetPart when the index is out of range.
		/// </summary>
		public byte[] GetPartBytes(int index)
		{
			// Get the desired part, make sure it is valid
			byte[] data = this.GetPart(index).qq();
			return data;
		}
		public void ProcessFile()
		{
			this.RunAction(1);
		}
		public void ProcessMemory()
		{
			this.RunAction(2);
		}
		public void WriteToFile()
		{
			this.RunAction(3);
		}
		public void SaveToMemory()
		{
			this.RunAction(4);
		}
		/// <summary>
		/// Stores the stream as the output target and runs action 7, which writes the document into
		/// it; RunActionCore closes this stream when done.
		/// </summary>
		public void ProcessStream(StreamWrapper stream)
		{
			this.outputStream = stream;
			this.RunAction(7);
		}
		public void ClearDocument()
		{
			this.RunAction(5);
		}
		public void SetTempFilePath(String value)
		{
			this.tempFilePath = StringHelper.C(value);
		}
		public String GetTempFilePath()
		{
			String result = this.tempFilePath;
			return result;
		}
		#endregion
		#region Body MIMEPart methods
		/// <summary>
		/// Returns the body MIMEPart's boundary.
		/// </summary>
		public String GetBoundary()
		{
			String result = this.rootPart.g();
			return result;
		}
		/// <summary>
		/// Sets the body MIMEPart's boundary.
		/// </summary>
		public void SetBoundary(String value)
		{
			this.rootPart.s(value);
		}
		/// <summary>
		/// Sets the body MIMEPart's content type.
		/// </summary>
		public void SetContentType(String value)
		{
			// Returns early when the type is unchanged; value must not be null, since Equals is
			// called on it.
			if (value.Equals(this.rootPart.s())) { return; } else { this.rootPart.F(value); }
		}
		/// <summary>
		/// Sets the body MIMEPart's content encoding.
		/// </summary>
		public void SetContentEncoding(String value)
		{
			// Same early return as SetContentType, comparing against the current encoding; value
			// must not be null.
			if (value.Equals(this.rootPart.d())) { return; } else { this.rootPart.q(value); }
		}
		/// <summary>
		/// Returns the body MIMEPart's data.
		/// </summary>
		public byte[] GetContentBytes()
		{
			// After a process action the root body is decoded from the saved source through
			// EncodePart into memory, and an ArchiveException during that yields
			// ByteConstants.DefaultKey. After a write or clear action, fwx is returned as stored,
			// for example the output of SaveToMemory.
			byte[] data;
			if (this.lastAction == ActionProcessMemory || this.lastAction == ActionProcessFile)
			{
				try
				{
					this.EncodePart(this.rootPart, false);
					data = this.rootPart.fwx;
				}
				catch (ArchiveException)
				{
					data = ByteConstants.DefaultKey;
				}
			}
			else
			{
				data = this.rootPart.fwx;
			}
			return data;
		}
		/// <summary>
		/// Sets the body MIMEPart's data.
		/// </summary>
		public void SetContentBytes(byte[] value)
		{
			// A null value is replaced with ByteConstants.DefaultKey.
			this.rootPart.fwx = ((value != null) ? value : ByteConstants.DefaultKey);
		}
		/// <summary>
		/// Returns a collection of the body MIMEPart's headers.
		/// </summary>
		public ItemList GetRootHeaders()
		{
			ItemList headers = this.rootPart.o();
			return headers;
		}
		/// <summary>
		/// Returns a string containing the headers of the body MIMEPart.
		/// </summary>
		public String GetRootName()
		{
			String result = this.rootPart.v();
			return result;
		}
		/// <summary>
		/// Sets the headers of the body MIMEPart.  The specified string should
		/// not include a trailing blank line.
		/// </summary>
		public void SetRootName(String value)
		{
			this.rootPart.Ox(value);
		}
		public bool GetDontQuoteBoundary()
		{
			bool result = this.dontQuoteBoundary;
			return result;
		}
		public void SetDontQuoteBoundary(bool value)
		{
			this.dontQuoteBoundary = value;
		}
		public bool GetAllowBlankLine()
		{
			bool result = this.allowBlankLine;
			return result;
		}
		public void SetAllowBlankLine(bool value)
		{
			this.allowBlankLine = value;
		}
		public ItemList GetPartList()
		{
			ItemList result = this.parts;
			return result;
		}
		#endregion
		/// <summary>
		/// Parses headerBytes into fields, converts each field's text, reports every field to
		/// OnPartReady, and then hands the fields to the part. Finally it applies any alternate
		/// charset name configured for the part's charset.
		/// </summary>
		private void ReadHeaders(MimePart part)
		{
			// Read the headers
			String headerText = this.J.B(this.headerBytes);

			ItemList fields = new ItemList();
			HeaderBlock.ParseHeaders(fields, headerText);

			// Text conversion runs over all fields before any are reported, so listeners see
			// converted text.
			for (int j = 0; j < fields.Count; j++)
			{
				FtpCommand field = (FtpCommand) fields[j];
				field.SetText(this.J.H(field.GetText()));
			}

			// Parts are added after their headers are read, so a part reports the index it will
			// take. The root part reports -1.
			int partIndex = this.parts.Count;
			if (part == this.rootPart) { partIndex = -1; }

			for (int j = 0; j < fields.Count; j++)
			{
				FtpCommand field = (FtpCommand) fields[j];
				this.OnPartReady(partIndex, field.IsEnabled(), StringHelper.rZ(field.GetText()));
			}

			part.A(fields, true, (part == this.rootPart));
			String charset = part.Zw();
			// The Contains test is a cheap filter; the loop below still requires an entry to start
			// with the charset. For example, charset iso-8859-1 matches the entry
			// "x-iso-8859-1:..." in Contains but not in StartsWith.
			if (this.alternateCharsetNames.Length > 0 && charset.Length > 0 && this.alternateCharsetNames.ToLower(CultureInfo.InvariantCulture).Contains(charset.ToLower(CultureInfo.InvariantCulture) + ":"))
			{
				String[] names = StringHelper.yJ(this.alternateCharsetNames, ";", true);
				for (int j = 0; j < names.Length; j++)
				{
					if (names[j].ToLower(CultureInfo.InvariantCulture).StartsWith(charset.ToLower(CultureInfo.InvariantCulture) + ":", StringComparison.Ordinal))
					{
						// Passes the text after "charset:" to sI, once for each matching entry.
						part.sI(StringHelper.ss(names[j], charset.Length + 1));
					}
				}
			}
		}

		#region MIMEPart access
		/// <summary>
		/// The only bounds check for the index-based part methods below; out-of-range indexes throw
		/// ArchiveException 202.
		/// </summary>
		public MimePart GetPart(int index)
		{
			if (index < 0 || index >= this.parts.Count)
			{
				throw new ArchiveException(202, "MIMEPart index was outside the bounds of the array.");
			}
			MimePart part = (MimePart) this.parts[index];
			return part;
		}
		public void SetPartContentId(int index, String value)
		{
			this.GetPart(index).H(value);
		}
		public void SetPartEncoding(int index, String value)
		{
			this.GetPart(index).F(value);
		}
		public void SetPartDisposition(int index, String value)
		{
			this.GetPart(index).q(value);
		}
		public void SetPartCharset(int index, String value)
		{
			this.GetPart(index).j(value);
		}
		public void SetPartLength(int index, int value)
		{
			this.GetPart(index).z(value);
		}
		/// <summary>
		/// Reopens the input of the last process action and wraps it in a PartReader over the range
		/// given by part.fxb and part.t. It then decodes by the part's encoding into a temporary
		/// file or memory. If the last action was not a process action, no source is opened.
		/// </summary>
		public void EncodePart(MimePart part, bool toFile)
		{
			StreamWrapper source = null;
			int remaining = 0;
			bool closeSource = true;
			FileHandle tempFile = null;
			try
			{
				switch (this.lastAction)
				{
					case ActionProcessFile:
						try
						{
							String fileName;
							if (this.J.p().Length > 0)
							{
								fileName = StringHelper.sT(this.savedContent, this.J.p());
							}
							else
							{
								fileName = StringHelper.rf(this.savedContent);
							}
							// The file name is rebuilt from savedContent in the same way
							// RunActionCore built it when the file was parsed.
							source = new ProgressWriteStream(new FileReadStream(fileName));
						}
						catch (System.IO.IOException)
						{
							throw new ArchiveException(303, "Could not open file \"" + StringHelper.rf(this.rootPart.fwx) + "\".");
						}
						break;
					case ActionProcessMemory:
						source = new BufferStream(this.savedContent);
						break;
					case ActionProcessStream:
						// The caller's stream is reused rather than reopened. Its remaining length
						// is recorded so the finally block can restore its position, and
						// closeSource is false so the reader leaves it open.
						source = this.inputStream;
						try
						{
							remaining = this.inputStream.RemainingLength();
						}
						catch (System.IO.IOException) { }
						closeSource = false;
						break;
				}

				this.encoder.gmj = new PartReader(source, part.fxb, part.t, closeSource);
				if (toFile)
				{
					try
					{
						tempFile = FileHandle.d(this.tempFilePath);
						this.encoder.L = new ProgressStream2(new FileWriteStream(tempFile));
					}
					catch (System.IO.IOException)
					{
						throw new ArchiveException(306, "Could not create temporary file.");
					}
				}
				else
				{
					this.encoder.L = new MemoryOutputStream();
				}

				try
				{
					switch (part.p())
					{
						case EncodingQuotedPrintable:
							this.encoder.Kj(this.ignoreInvalidQPEncoding);
							break;
						case EncodingBase64:
							this.encoder.bDV();
							break;
						// UUEncoded data is decoded only when part.t is positive; otherwise
						// nothing is written.
						case EncodingUUEncode:
							if (part.t > 0)
							{
								this.encoder.bef();
								this.encoder.bDJ();
							}
							break;
						default:
							// Unencoded parts are copied in 64 KiB chunks until ReadBuffer returns
							// zero.
							byte[] buffer = new byte[65536];
							int count;
							while ((count = this.encoder.gmj.ReadBuffer(buffer)) > 0)
							{
								this.encoder.L.WriteRange(buffer, 0, count);
							}
							break;
					}
				}
				catch (System.IO.IOException)
				{
					throw new ArchiveException(304, "Could not write to file.");
				}

				// The result goes either to the part through OT with the temporary file's rP
				// value, or into fwx as the in-memory bytes.
				if (toFile)
				{
					part.OT(tempFile.rP());
				}
				else
				{
					part.fwx = ((MemoryOutputStream) this.encoder.L).x();
				}
			}
			finally
			{
				// The reader is closed except for stream input, and the output is always closed.
				// For stream input the position is moved back by the bytes consumed: if 500 bytes
				// remained before and 200 after, SeekRelative gets -300.
				if (this.encoder.gmj != null && ActionProcessStream != this.lastAction)
				{
					try
					{
						this.encoder.gmj.CloseStream();
					} catch(System.IO.IOException) { }
				}
				if (this.encoder.L != null)
				{
					try
					{
						this.encoder.L.CloseStream();
					} catch(System.IO.IOException) { }
				}
				if (ActionProcessStream == this.lastAction && this.inputStream != null)
				{
					try
					{
						this.inputStream.SeekRelative(this.inputStream.RemainingLength() - remaining);
					} catch(System.IO.IOException) { }
				}
				// Clearing these leaves the shared encoder free for the next EncodePart or
				// WritePartData call.
				this.encoder.gmj = null;
				this.encoder.L = null;
			}
		}
		public void SetPartFileName(int index, String value)
		{
			this.GetPart(index).OT(value);
		}
		#endregion

		#region Read Methods
		/// <summary>
		/// Slices rootPart.fwx at the part's fxb offset for part.t bytes; both values are narrowed
		/// to int.
		/// </summary>
		public byte[] ExtractPartBytes(int index)
		{
			MimePart part = this.GetPart(index);
			byte[] data = StringHelper.yV(this.rootPart.fwx, (int)part.fxb, (int)part.t);
			return data;
		}

		public void SetPartBytes(int index, byte[] data)
		{
			this.GetPart(index).Om(data);
		}
		#endregion
		#region MIMEPart methods
		/// <summary>
		/// Sets the MIMEPart's headers.  The specified string should
		/// not include a trailing blank line.
		/// </summary>
		public void SetPartPath(int index, String value)
		{
			this.GetPart(index).Ox(value);
		}
		public int GetPartSize(int index)
		{
			int size = this.GetPart(index).ql();
			return size;
		}
		/// <summary>
		/// Returns the number of parts in the collection
		/// </summary>
		public int GetPartCount()
		{
			return this.parts.Count;
		}
		#endregion
		#region Reading Support Methods
		/// <summary>
		/// Wraps the input for progress over 0 to 100 percent, reads the root headers, and then
		/// either treats the rest as one part or splits it at each boundary line. For each part it
		/// records fxc as the header start, fxb as the body start, and t and fxd as lengths.
		/// </summary>
		internal void ParseStream(StreamWrapper stream, long length)
		{
			ProgressStream progressStream = new ProgressStream(stream, length, 0, 100, this, base.P);
			MimeReader reader = new MimeReader(progressStream, ByteConstants.HeaderTerminator);

			// An empty headerBytes means no header text came from the root name, so the root
			// headers are read from the stream itself.
			if (this.headerBytes.Length == 0)
			{
				ByteBuffer buffer = new ByteBuffer();
				buffer.AssignBytes(reader.g());
				buffer.Append(ByteConstants.HeaderDelimiter);
				this.headerBytes = buffer.ToArray();
			}

			this.ReadHeaders(this.rootPart);

			// Parenthesized comments are removed before comparing, so "1.0 (generated)" passes. A
			// missing MIME-Version header leaves version empty and throws ArchiveException 281.
			if (this.requireVersionHeader)
			{
				ItemList headers = this.rootPart.o();
				String version = "";
				for (int j = 0; j < headers.Count; j++)
				{
					FtpCommand field = (FtpCommand) headers[j];
					if (field.VerbMatches("MIME-Version"))
					{
						version = field.GetText();
						version = PatternMatcher.ReplaceMatch(version, "(\\([^\\)]*\\))", "").Trim();
						break;
					}
				}
				if (!version.Equals("1.0"))
				{
					throw new ArchiveException(281, "Unknown MIME Version.");
				}
			}

			this.rootPart.fxb = reader.n();
			this.rootPart.fxc = reader.n();

			// Without a boundary the whole input after the headers becomes a single part: for
			// length 1000 and fxb 120, t is 880. The root itself is then added to parts.
			if (this.GetBoundary().Length == 0)
			{
				this.rootPart.t = length - this.rootPart.fxb;
				this.rootPart.fxd = length - this.rootPart.fxc;
				this.parts.Add(this.rootPart);
			} else {

				reader.U(true);
				reader.r(StringHelper.rZ("--" + this.GetBoundary()));

				reader.g(this.J);

				// Scans to the first "--" plus boundary; the root body length excludes the
				// boundary length plus 2. With boundary "abc" that subtracts 5.
				this.rootPart.t = reader.n() - this.rootPart.fxb - (this.GetBoundary().Length + 2);

				String boundaryLine = "--" + this.GetBoundary();
				// Part lengths subtract boundaryLine.Length + 2; with boundary "abc" this is 7.
				int boundaryLength = (boundaryLine.Length +2);

				while (this.maxParts == -1 || this.parts.Count < this.maxParts)
				{
					reader.U(false);
					reader.r(ByteConstants.HeaderTerminator);

					long partOffset = reader.n();
					byte[] data = reader.g();
					// With AllowBlankLineBeforeHeaders, one empty line is skipped. A following
					// non-closing line is prefixed with HeaderDelimiter so the prefix check below
					// strips it like any other header start.
					if (data.Length == 0 && this.GetAllowBlankLine())
					{
						data = reader.g();
						if (data.Length > 0 && !ByteBuffer.HasPrefix(data, StringHelper.rZ("--"))) {
							if (!ByteBuffer.HasPrefix(data, ByteConstants.HeaderDelimiter)) {
								ByteBuffer prefixed = new ByteBuffer(ByteConstants.HeaderDelimiter);
								prefixed.Append(data);
								data = prefixed.ToArray();
							}
						}
					}

					// A line beginning with "--" right after a boundary ends the loop, before a
					// part is created.
					if(ByteBuffer.HasPrefix(data, StringHelper.rZ("--"))) { break; }

					MimePart part = this.CreateNextPart();
					// The first two bytes are dropped from the header text and partOffset moves
					// forward by 2 to match. Data without the delimiter prefix gives the part
					// ByteConstants.DefaultKey as its header text.
					if(ByteBuffer.HasPrefix(data, ByteConstants.HeaderDelimiter))
					{
						ByteBuffer buffer = new ByteBuffer();
						buffer.Assign(data, 2, (data.Length - 2));
						buffer.Append(ByteConstants.HeaderDelimiter);
						partOffset += 2;
						this.headerBytes = buffer.ToArray();
					} else {
						this.headerBytes = ByteConstants.DefaultKey;
					}
					this.ReadHeaders(part);

					part.fxc = partOffset;
					part.fxb = reader.n();

					reader.U(true);
					reader.r(StringHelper.wr(boundaryLine));
					// If no further boundary is found, the part runs to the end of the input and
					// parsing stops. Without AllowMissingBoundary this throws ArchiveException
					// 282.
					if(!reader.m())
					{
						if(!this.GetAllowMissingBoundary())
						{
							throw new ArchiveException(282, "No MIME-boundary found.");
						}

						part.t = reader.n() - part.fxb;
						part.fxd = reader.n() - part.fxc;
						this.AddPart(part);
						break;
					}

					part.t = reader.n() - part.fxb - boundaryLength;
					part.fxd = reader.n() - part.fxc - boundaryLength;
					this.AddPart(part);
				}
			}

			// currentAction is set before parsing starts, so this sees stream input; only that
			// input is repositioned. An IOException from repositioning is wrapped in an
			// ArchiveException.
			if (this.currentAction == ActionProcessStream)
			{
				try
				{
					stream.SeekRelative(-reader.I());
				}
				catch (System.IO.IOException ex)
				{
					throw new ArchiveException(ex);
				}
			}
		}

		/// <summary>
		/// Returns a new instance of MimePart for the body.
		/// </summary>
		protected internal virtual MimePart CreatePart()
		{
			MimePart part = new MimePart(false, this);
			return part;
		}

		/// <summary>
		/// Returns a new instance of MimePart.
		/// </summary>
		protected internal virtual MimePart CreateNextPart()
		{
			MimePart part = new MimePart(false, this);
			return part;
		}
		#endregion

		#region Other Internal methods
		internal void SetBoundaryPrefix(String value)
		{
			this.boundaryPrefix = value;
		}

		/// <summary>
		/// Builds CRLF-terminated header lines for a part. For the root it first fills in a random
		/// boundary, the content type multipart/mixed and a leading MIME-Version 1.0 header when
		/// these are missing. These changes stay on the root part, so later calls reuse the same
		/// boundary.
		/// </summary>
		private String BuildHeaders(MimePart part)
		{
			// Perform boundary checking and generation
			if (part == this.rootPart)
			{
				if (this.GetBoundary().Length == 0)
				{
					this.SetBoundary(this.boundaryPrefix + StringHelper.rG(StringHelper.q(1, StringHelper.wA(random.Next()))));
				}
			}
			if (part == this.rootPart && part.s().Equals(""))
			{
				part.F("multipart/mixed");
			}

			TextBuilder2 builder = new TextBuilder2();
			ItemList headers = part.o();

			if (part == this.rootPart)
			{
				ItemList rootHeaders = part.o();
				if (!HeaderBlock.ContainsField(rootHeaders, "MIME-Version"))
				{
					rootHeaders.InsertItem(new FtpCommand("MIME-Version", "1.0"), 0);
				}
			}

			for (int j = 0; j < headers.Count; j++)
			{
				FtpCommand field = (FtpCommand) headers[j];

				String name = field.IsEnabled() + ": ";

				// Header text is folded at width 70; DontFoldHeaders passes Int32.MaxValue, so
				// lines are not folded.
				if (!this.dontFoldHeaders)
				{
					builder.byu(this.J.U(name, field.GetText(), 70));
				}
				else
				{
					builder.byu(this.J.U(name, field.GetText(), Int32.MaxValue));
				}

				builder.byu("\r\n");
			}

			String result = builder.d();

			return result;
		}
		private void WritePart(StreamWrapper output, int index)
		{
			this.WritePartData(output, this.GetPart(index));
		}
		/// <summary>
		/// Reads a part's data from the stream returned by qi() if there is one, else from the file
		/// named by x(), else from fwx. It writes that data encoded to output and advances the
		/// shared progress window.
		/// </summary>
		private void WritePartData(StreamWrapper output, MimePart part)
		{
			StreamWrapper source;
			if (part.qi() != null)
			{
				source = part.qi();
			}
			else if (!StringHelper.yC(part.x()))
			{
				try
				{
					source = new ProgressWriteStream(new FileReadStream(part.x()));
				}
				catch (System.IO.IOException)
				{
					throw new ArchiveException(4, "Could not open file \"" + part.x() + "\" for read.");
				}
			}
			else
			{
				source = new BufferStream(part.fwx);
			}

			int size = part.ql();
			// Each part gets a share of 100 percent in proportion to its size; the long multiply
			// keeps size * 100 from overflowing. With totalSize 1001, a 300-byte part gets 29, so
			// the window runs from 0 to 29.
			int share = (int)(((long)size * 100) / this.totalSize);
			this.encoder.gmj = new ProgressStream(source, size, this.progress, (this.progress + share), this, base.P);
			this.encoder.L = output;

			this.progress += share;

			try
			{
				switch (part.p())
				{
					case EncodingQuotedPrintable:
						this.encoder.bDk();
						break;
					case EncodingBase64:
						this.encoder.bDD();
						break;
					default:
						// Parts without a handled encoding are copied raw in 20000-byte chunks.
						byte[] buffer = new byte[20000];
						int count;
						while ((count = this.encoder.gmj.ReadBuffer(buffer)) > 0)
						{
							this.encoder.L.WriteRange(buffer, 0, count);
						}
						break;
				}
			}
			catch (System.IO.IOException)
			{
				throw new ArchiveException(304, "Could not write to file.");
			}
			finally
			{
				// Closing the ProgressStream wrapper also closes its source, including a stream
				// taken from qi(). The output is left open for the next part.
				if (this.encoder.gmj != null)
				{
					try
					{
						this.encoder.gmj.CloseStream();
					} catch(System.IO.IOException) { }
				}
				this.encoder.gmj = null;
				this.encoder.L = null;
			}
		}
		#endregion

		#region Write Methods
		internal void SetLeadingBlankLine(bool value)
		{
			this.leadingBlankLine = value;
		}

		/// <summary>
		/// Any exception from writing becomes ArchiveException 304.
		/// </summary>
		private static void WriteBytes(StreamWrapper output, byte[] data)
		{
			MimeDocument.WriteBytes(output, data, 0, data.Length);
		}
		private static void WriteBytes(StreamWrapper output, byte[] data, int offset, int count)
		{
			try
			{
				output.WriteRange(data, offset, count);
			}
			catch (Exception e)
			{
				throw new ArchiveException(e, 304, "Could not write to file.");
			}
		}
		/// <summary>
		/// Writes the root headers when IncludeHeaders is set. Then, if there are parts, writes the
		/// opening boundary and, for each part, its headers and body followed by another boundary
		/// line. A final "--\r\n" turns the last boundary into the closing marker.
		/// </summary>
		private void WriteDocument(StreamWrapper output)
		{
			// Runs even when the headers are not written, because it generates the boundary used
			// below.
			String headers = this.BuildHeaders(this.rootPart);

			if (this.includeHeaders)
			{
				MimeDocument.WriteBytes(output, StringHelper.wr(headers));
			}

			if (this.parts.Count > 0)
			{
				if (this.leadingBlankLine)
				{
					MimeDocument.WriteBytes(output, ByteConstants.HeaderDelimiter);
				}

				byte[] boundaryLine = StringHelper.wr("--" + this.GetBoundary());
				MimeDocument.WriteBytes(output, boundaryLine);

				this.progress = 0;

				// Starting at 1 keeps the division in WritePartData from using zero when every
				// part is empty.
				this.totalSize = 1;
				for (int j = 0; j < this.parts.Count; j++)
				{
					this.totalSize += this.GetPartSize(j);
				}

				for (int j = 0; j < this.parts.Count; j++)
				{
					MimePart part = this.GetPart(j);

					MimeDocument.WriteBytes(output, ByteConstants.HeaderDelimiter);
					MimeDocument.WriteBytes(output, StringHelper.wr(this.BuildHeaders(part)));
					MimeDocument.WriteBytes(output, ByteConstants.HeaderDelimiter);
					this.WritePart(output, j);
					MimeDocument.WriteBytes(output, ByteConstants.HeaderDelimiter);
					MimeDocument.WriteBytes(output, boundaryLine);
				}

				MimeDocument.WriteBytes(output, StringHelper.wr("--\r\n"));
			}
		}

		#endregion
		#region Internal methods
		public void RunAction(int action) { this.RunActionCore(action); }
		/// <summary>
		/// The lock only guards the check and set of currentAction, so a second call made while an
		/// action runs throws ArchiveException 284 and does not wait. The action itself runs
		/// outside the lock.
		/// </summary>
		private void RunActionCore(int action)
		{
			StreamWrapper input = null;
			StreamWrapper output = null;
			String fileName;
			lock (base.P)
			{
				// This can't run in parallel with itself
				if (this.currentAction != 0)
				{
					throw new ArchiveException(284, "Busy performing current action.");
				}
				this.currentAction = action;
			}

			try
			{
				switch (action)
				{
					case ActionProcessFile:
						// The root content is the file name here. The file is opened before
						// ClearParts, so a failed open leaves existing parts intact.
						this.savedContent = this.rootPart.fwx;

						if (this.J.p().Length > 0)
						{
							this.headerBytes = StringHelper.sk(this.GetRootName(), this.J.p());
							fileName = StringHelper.sT(this.savedContent, this.J.p());
						}
						else
						{
							this.headerBytes = StringHelper.rZ(this.GetRootName());
							fileName = StringHelper.rf(this.savedContent);
						}

						input = new ProgressWriteStream(new FileReadStream(fileName));
						this.ClearParts();
						// ClearParts replaced the root part, so its content is restored for later
						// EncodePart and error messages.
						this.rootPart.fwx = this.savedContent;

						this.ParseStream(input, new FileHandle(fileName).s());
						break;
					case ActionProcessMemory:
						this.savedContent = this.rootPart.fwx;

						if (this.J.p().Length > 0)
						{
							this.headerBytes = StringHelper.sk(this.GetRootName(), this.J.p());
						} else {
							this.headerBytes = StringHelper.rZ(this.GetRootName());
						}

						input = new BufferStream(this.rootPart.fwx);
						this.ClearParts();
						this.rootPart.fwx = this.savedContent;

						this.ParseStream(input, (long) this.savedContent.Length);
						break;
					case ActionProcessStream:
						this.savedContent = this.rootPart.fwx;

						if (this.J.p().Length > 0)
						{
							this.headerBytes = StringHelper.sk(this.GetRootName(), this.J.p());
						} else {
							this.headerBytes = StringHelper.rZ(this.GetRootName());
						}

						input = this.inputStream;

						this.ClearParts();
						this.rootPart.fwx = this.savedContent;

						this.ParseStream(input, (long) input.RemainingLength());

						break;
					case ActionWriteFile:
						// The output file name comes from the root content, as it does for
						// ProcessFile.
						output = new ProgressStream2(new FileWriteStream(StringHelper.rf(this.rootPart.fwx)));

						this.WriteDocument(output);

						break;
					case ActionWriteMemory:
						output = new MemoryOutputStream();
						this.WriteDocument(output);
						// The written document replaces the root content, where GetContentBytes
						// returns it.
						this.rootPart.fwx = ((MemoryOutputStream) output).x();
						break;
					case ActionWriteStream:
						output = this.outputStream;

						this.WriteDocument(output);
						break;
					case ActionClear:
						this.ClearParts();
						break;
				}
			}
			catch (System.IO.IOException)
			{
				throw new ArchiveException(303, "Could not open file.");
			}
			// Make sure we close the FileStream if opened
			finally
			{
				// Caller-owned stream input stays open; output is always closed, including a
				// stream passed to ProcessStream.
				if (input != null && ActionProcessStream != action)
				{
					try {
						input.CloseStream();
					} catch(System.IO.IOException) {}
				}
				if (output != null)
				{
					try {
						output.CloseStream();
					} catch(System.IO.IOException) {}
				}
				input = null;
				output = null;
				// Runs on failure as well, so a failed action still becomes lastAction and the
				// document is no longer busy.
				this.lastAction = action;
				this.currentAction = 0;
			}
		}

		#endregion
		#region Event Overloads
		public virtual void OnPartReady(int index, String name, byte[] value)
		{
			if (this.listener != null)
			{
				this.listener.Qc(index, name, value);
			}
		}
		public virtual void OnProgress(int percent)
		{
			if (this.listener != null)
			{
				this.listener.bef(percent);
			}
		}
		/// <summary>
		/// ParseStream calls this for each part found after a boundary; the no-boundary case adds
		/// the root to the list directly.
		/// </summary>
		public virtual void AddPart(MimePart part)
		{
			this.parts.Add(part);
		}
		#endregion

		/// <summary>
		/// Shared by all instances for boundary generation in BuildHeaders.
		/// </summary>
		private static Random random = new Random();
	}
}
