/*
 * Splits text into tokens separated by any character of a delimiter set and serves them through
 * JavaEnumeration. It can also return each delimiter as a one-character token. The constructor
 * stores the text in tq, its length in Ⴓ and the delimiters in tr, then caches the largest
 * delimiter character. HasRemainingToken saves the next token's start in nextPosition, and
 * ReadNextToken reuses it instead of skipping delimiters again.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using MelmeTro.core.j2cs;

namespace Codec {

	internal sealed class StringTokenEnumerator : JavaEnumeration {

		private int nextPosition;
		private bool returnDelimiters;
		private char maxDelimiter;

		/// <summary>
		/// The highest delimiter code is a cheap first filter, and a null tr leaves it at '\0'. For
		/// ",;" the maximum is ';' (59), so any character above 59 is a token character without
		/// searching tr.
		/// </summary>
		private void SetMaxDelimiter() {
			if (tr == null) {
				maxDelimiter = '\0';
				return;
			}
			char max = '\0';
			for (int index = 0; index < Block120.GetLength(tr, 452, 471); index++) {
				char ch = RegexPattern.GetCharAt(tr, index, 111, 84);
				if (max < ch) {
					max = ch;
				}
			}
			maxDelimiter = max;
		}

		private ListInserter.Marker marker = new ListInserter.Marker();

		internal StringTokenEnumerator(string text, string delimiters, bool returnDelims) {
			marker.Position = 0;
			this.nextPosition = -1;
			marker.IsDone = false;

			if (text == null) {
				text = StringResolver.Decode(6, typeof(Sha1Hasher), 2007796686, null);
			}
			this.tq = text;
			this.Ⴓ = Block120.GetLength(text, 835, 848);
			this.tr = delimiters;
			this.returnDelimiters = returnDelims;

			SetMaxDelimiter();
		}
		internal StringTokenEnumerator(string text, string delimiters) : this(text, delimiters, false) {
		}

		static StringTokenEnumerator() {
			PacketCodec.RegisterResourceResolver();
		}

		private int SkipDelimiters(int start) {
			if (tr == null) {
				throw new NullReferenceException();
			}
			int position = start;
			// When delimiters are returned as tokens, nothing is skipped.
			while (!returnDelimiters && position < Ⴓ) {
				char ch = RegexPattern.GetCharAt(tq, position, 787, 808);
				if (ch > maxDelimiter || ExtendedMainForm.IndexOfChar(tr, ch, 932, 903) < 0) {
					break;
				}
				position++;
			}
			return position;
		}

		private int ScanToken(int start) {
			int position = start;
			while (position < Ⴓ) {
				char ch = RegexPattern.GetCharAt(tq, position, 1012, 975);
				if (ch <= maxDelimiter && ExtendedMainForm.IndexOfChar(tr, ch, 507, 472) >= 0) {
					break;
				}
				position++;
			}
			// If start sits on a delimiter, the token would be empty, so that single delimiter
			// becomes the token instead.
			if (returnDelimiters && start == position) {
				char ch = RegexPattern.GetCharAt(tq, position, 915, 936);
				if (ch <= maxDelimiter && ExtendedMainForm.IndexOfChar(tr, ch, 978, 1009) >= 0) {
					position++;
				}
			}
			return position;
		}

		internal bool HasRemainingToken() {
			nextPosition = SkipDelimiters(marker.Position);
			return nextPosition < Ⴓ;
		}

		internal string ReadNextToken() {
			// The start saved by HasRemainingToken is used only when it is not -1 and IsDone is
			// false. Otherwise delimiters are skipped from the current position.
			marker.Position = nextPosition >= 0 && !marker.IsDone ? nextPosition : SkipDelimiters(marker.Position);
			marker.IsDone = false;

			nextPosition = -1;

			// Only delimiters remain here, so callers should check HasRemainingToken first.
			if (marker.Position >= Ⴓ) {
				throw new Exception();
			}

			int start = marker.Position;

			marker.Position = ScanToken(marker.Position);

			return (string)Block40.Substring(tq, start, marker.Position - start, 532, 535);
		}

		public override bool HasMoreElements() {
			bool e = HasRemainingToken();
			return e;
		}

		public override object NextElement() {
			object e = ReadNextToken();
			return e;
		}

		internal static void ApplyTextRenderingMode(bool useCompatible, char c, char e) {
			if ((c ^ e) - 63 == 0) {
				System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(useCompatible);
			}
		}

		internal static string FormatText<T0, T1, T2>(T1 format, T2 first, T0 second, short h, char i) where T1 : class {
			if ((i ^ h) - 92 != 0) {
				return null;
			}
			return string.Format(format as string, first, second);
		}

		internal static Oid ReadOid<T0>(T0 data, char c, int e) where T0 : AsnEncodedData {
			if ((e ^ c) - 126 != 0) {
				return null;
			}
			return data.Oid;
		}

	}
}
