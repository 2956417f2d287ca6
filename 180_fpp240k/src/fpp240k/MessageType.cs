/*
 * Represents a protocol message type as one code byte. It also holds two shared 256-entry name
 * tables, one for messages the client sends and one for messages the server sends. The static
 * constructor fills both tables once. Two tables are needed because letters such as E, S, D and C
 * name different messages in each direction.
 */
using System;

namespace fpp240k {
	internal abstract class MessageType : IComparable<MessageType> {
		static string encodingName = "UTF-8";

		/// <summary>
		/// Row 0 holds the frontend names and row 1 holds the backend names; slots that are never
		/// assigned stay null.
		/// </summary>
		protected internal static string[][] H = {
			new String[256],
			new String[256],
		};

		byte code;

		/// <summary>
		/// Returns 0 for null, empty or unencodable input, which is the same slot that names
		/// StartUp in row 0.
		/// </summary>
		static private byte FirstByte(String s) {

			if (s == null || s.Length == 0) {
				return 0;
			}

			try {
				return System.Text.Encoding.GetEncoding(encodingName).GetBytes(s)[0];
			} catch (Exception) {
				return 0;
			}
		}

		protected internal MessageType(String s) {
			code = FirstByte(s);
		}

		protected internal MessageType(byte c) {
			code = c;
		}

		static MessageType() {

			// frontend
			H[0][FirstByte("0")] = "(->) Nop(dummy)";
			// Byte 0 is not the digit "0" above (byte 48 in UTF-8), so this entry does not
			// overwrite Nop.
			H[0][0] = "(->) StartUp";
			H[0][FirstByte("Q")] = "(->) Query";
			H[0][FirstByte("P")] = "(->) Parse";
			H[0][FirstByte("p")] = "(->) Password";
			H[0][FirstByte("S")] = "(->) Sync";
			H[0][FirstByte("H")] = "(->) Flush";
			H[0][FirstByte("B")] = "(->) Bind";
			H[0][FirstByte("D")] = "(->) Describe";
			H[0][FirstByte("E")] = "(->) Execute";
			H[0][FirstByte("C")] = "(->) Close";
			H[0][FirstByte("d")] = "(->) CopyData";
			H[0][FirstByte("c")] = "(->) CopyDone";
			H[0][FirstByte("f")] = "(->) CopyFail";
			H[0][FirstByte("X")] = "(->) Terminate";
			H[0][FirstByte("i")] = "(->) AzureADTokenResponse";

			// backend
			H[1][FirstByte("E")] = "(<-) Error";
			H[1][FirstByte("R")] = "(<-) Authentication";
			H[1][FirstByte("S")] = "(<-) ParameterStatus";
			H[1][FirstByte("K")] = "(<-) BackendKey";
			H[1][FirstByte("n")] = "(<-) NoData";
			H[1][FirstByte("N")] = "(<-) NoticeResponse";
			H[1][FirstByte("I")] = "(<-) EmptyQuery";
			H[1][FirstByte("t")] = "(<-) ParameterDescription";
			H[1][FirstByte("T")] = "(<-) RowDescription";
			H[1][FirstByte("D")] = "(<-) DataRow";
			H[1][FirstByte("C")] = "(<-) CommandCompleted";
			H[1][FirstByte("Z")] = "(<-) ReadyForQuery";
			H[1][FirstByte("1")] = "(<-) ParseComplete";
			H[1][FirstByte("2")] = "(<-) BindComplete";
			H[1][FirstByte("3")] = "(<-) CloseComplete";
			H[1][FirstByte("s")] = "(<-) PortalSuspended";
			H[1][FirstByte("G")] = "(<-) CopyInResponse";
			H[1][FirstByte("z")] = "(<-) RedshiftSha256Authentication";
			H[1][FirstByte("k")] = "(<-) RedshiftCompressionMethodSet";
			H[1][FirstByte("m")] = "(<-) RedshiftCompressedData";
			H[1][1] = "(<-) SSLNegotiation";
		}

		public int CompareTo(MessageType other) {
			// The difference of two bytes lies in -255..255, so the subtraction cannot overflow,
			// and equal codes give 0.
			return code - other.code;
		}

		public bool Fr(MessageType other) {
			return CompareTo(other) == 0;
		}

		public bool FQ(byte c) {
			return code == c;
		}

		public byte f() {
			return code;
		}
	}
}
