/*
 * Reads a file in blocks of up to 10000 characters and passes each character to WriteChar, the
 * same path that SetStringValue uses for in-memory strings. It also navigates a tree of NodeCursor
 * entries by a tokenized path. FindEntry2 picks the starting node and walks the path, and
 * TryResolve moves Current there and refreshes ErrorList, Items and currentName together. The
 * character tests classify whitespace and XML-style name characters.
 */
namespace Ciphers {
	using System;
	using System.Collections;
	using System.IO;
	using MelmeTro.core.j2cs;
	internal sealed partial class FeedParser : ConfigurationBase {
		public void ProcessText(String b) {
			TextReader c = null;
			try {
				c = ObjectHelpers.OpenTextReader(new FileReadStream(b));
				char[] e = new char[10000];
				int h = 0;
				int i;
				// The hasFlag check happens only between blocks, so a block already read is still
				// fed completely; a read result of zero or less ends the input.
				while (!hasFlag) {
					h = ParameterBlobReader.ReadBlock<TextReader>(c, e, 0, e.Length, 'Ó', 183);
					if (h <= 0) {
						break;
					}
					for (i = 0; i < h; i++) {
						WriteChar(e[i]);
					}
				}
				// Pending errors are raised only after all input is consumed, and before any
				// default entry is chosen.
				ThrowPendingError();
				// When the input never set a segment, a default entry is selected so navigation
				// has a starting point.
				if (CurrentSegment == null) {
					this.SelectEntry(EncodedRecord.DecodeString(null, 2130587905, 3, 5));
				}
			} catch (IOException ex) {
				throw new TextCodecException(ex, 303, DirectoryScanner.ConcatPaths<String, String>(ConfigWriter.DecodeString(1221375709, 4L, 0), TextCodecException.FormatMessage(ex), 'Ơ', 501));
			} finally {
				if (c != null) {
					try {
						// Close failures are swallowed so they cannot replace an exception already
						// leaving the try block.
						ChainedStage.CloseReader<TextReader>(c, 467, 'Ǿ');
					} catch (IOException) {
					}
				}
			}
		}
		public void Reset() {
			ResetState2();
		}
		public void EnableBuffering(bool b) {
			// Passing false drops the buffer, which makes IsBuffering return false.
			Buffer = b ? new ByteBuffer(65536) : null;
		}
		public bool IsBuffering() {
			return Buffer != null;
		}
		internal void AddRegistration(String b, String c, String e, String h) {
			Compressor.AppendToList<ArrayList, object>(ErrorList, new ItemInfo(b, c, e, h), 'ò', 133);
		}
		public int GetItemCount() {
			return Items.Size();
		}
		public void SetActive(bool b) {
			hasParent = b;
			if (b) {
				reader.Finished = true;
			}
		}
		public void SetStringValue(String b) {
			int c = b.Length;
			int e = 0;
			while (e < c) {
				WriteChar(b[e]);
				e++;
			}
		}
		public void ResetState2() {
			// Binding is tried with no path before the base state is cleared and the name is
			// reset.
			this.TryBind(null);
			ResetState();
			currentName = StringTable.DecodeString(1115147795, 1, null);
		}
		public String GetCurrentName() {
			String b = StringTable.DecodeString(1115147802, 8, null);
			if (Current != null) {
				b = ResourceBlob.ConvertToString<object>(Current.buffer, 'o', 16);
			}
			return b;
		}
		public bool TryBind(String b) {
			// A null path passes this check; other paths pass only if they equal one of two fixed
			// values.
			if (b != null && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147794, 0, null), 237, 'ç') && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147781, 2, b), 725, '˟')) {
				return false;
			}
			if (CurrentSegment == null) {
				return false;
			}
			return this.FindEntry2(b) != null;
		}
		public NodeCursor FindEntry2(String b) {
			bool c = false;
			// A path starting with the marker is taken from CurrentSegment with its first
			// character dropped; any other path starts at Current when one is set.
			if (TextMatcher.TextMatch<String, String>(b, EncodedRecord.DecodeString(null, 2130587910, 4, 7), 546, 631)) {
				c = true;
				b = Converter.GetSubstring(b, 1);
			}
			NodeCursor e = null;
			if (!c && Current != null) {
				e = Current;
			} else {
				e = CurrentSegment;
			}
			TokenEnumerator h = new TokenEnumerator(b, EncodedRecord.DecodeString(null, 2130587905, 3, 2));
			// An empty path skips navigation and returns the starting node itself.
			if (h.HasMoreTokens() && e != null) {
				e = e.Navigate(h, c);
			}
			return e;
		}
		public void SelectEntry(String b) {
			if (b != null && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147795, 1, b), 509, 'Ƿ') && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147776, 7, b), 952, 'β') && !this.TryResolve(b)) {
				throw new TextCodecException(207, Program.DecryptString(620699155, typeof(ႨႠႠ), 0, null));
			}
		}
		public bool TryResolve(String b) {
			NodeCursor c = null;
			if (b != null && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147797, 7, b), 78, 'D') && !PrimeSieve.StringEquals<String, String>(b, StringTable.DecodeString(1115147782, 1, b), 996, 'Ϯ')) {
				return false;
			}
			if (CurrentSegment == null) {
				throw new TextCodecException(210, StringTable.DecodeString(1115145363, 7, null));
			}
			// Every related field changes only on success; a failed lookup leaves the previous
			// selection intact.
			if ((c = this.FindEntry2(b)) != null) {
				Current = c;
				ErrorList = Current.Segments;
				Items = Current.Children;
				if (isEnabled) {
					b = c.Render();
				}
				currentName = b;
			}
			bool e = c != null;
			return e;
		}
		protected internal bool IsWhitespace(char b) {
			bool c = false;
			// The value 12 is form feed; characters listed in headerText also count as whitespace.
			if (b == ' ' || b == '\t' || b == '\n' || b == '\r' || b == 12 || CryptoUtil.IndexOfChar<String>(headerText, b, 'F', 81) != -1) {
				c = true;
			}
			return c;
		}
		protected internal bool IsXmlNameChar(char b) {
			bool c = false;
			// The value 183 is the middle dot, 768 to 879 are combining diacritical marks, and
			// 8255 to 8256 are connector ties; characters in reader.Name are also accepted.
			if (this.IsNameChar(b) || b == '-' || b == '.' || b >= '0' && b <= '9' || b == 183 || b >= 768 && b <= 879 || b >= 8255 && b <= 8256 || CryptoUtil.IndexOfChar<String>(reader.Name, b, '΄', 915) != -1) {
				c = true;
			}
			return c;
		}
	}
}
