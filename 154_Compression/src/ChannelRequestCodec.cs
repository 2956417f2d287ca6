/*
 * Builds a fixed table of format strings for SSH channel request fields and offers small text and
 * message helpers. The static constructor runs once before first use and keys each entry as
 * "request:field". Within one request, each later field's format repeats the earlier one and
 * appends one more code, so the last field's entry describes the whole payload. DecodeText and
 * EncodeText are inverse conversions through ArrayUtilities, and CreateByteMessage builds a short
 * buffer around one byte.
 */
using System.Collections;

#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	internal sealed class ChannelRequestCodec : DefaultBytes {
		#region declarations

		/// <summary>
		/// Static, so one table serves every use; it is filled once, in the static constructor.
		/// </summary>
		static Hashtable requestFormats;

		#endregion

		#region constructors

		static ChannelRequestCodec() {
			requestFormats = new Hashtable();
			// Example of the growth: terminaltype is "%s", terminalwidthcharacters adds ",i" to
			// give "%s,i", and terminalmodes ends at "%s,i,i,i,i,s".
			EdiHashLookup.Put(requestFormats, "pty-req:terminaltype", "%s");
			EdiHashLookup.Put(requestFormats, "pty-req:terminalwidthcharacters", "%s,i");
			EdiHashLookup.Put(requestFormats, "pty-req:terminalheightrows", "%s,i,i");
			EdiHashLookup.Put(requestFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
			EdiHashLookup.Put(requestFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
			EdiHashLookup.Put(requestFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
			EdiHashLookup.Put(requestFormats, "x11-req:singleconnection", "%f");
			EdiHashLookup.Put(requestFormats, "x11-req:x11authprotocol", "%f,s");
			EdiHashLookup.Put(requestFormats, "x11-req:x11authcookie", "%f,s,s");
			EdiHashLookup.Put(requestFormats, "x11-req:x11screennumber", "%f,s,s,i");
			EdiHashLookup.Put(requestFormats, "env:variablename", "%s");
			EdiHashLookup.Put(requestFormats, "env:variablevalue", "%s,s");
			EdiHashLookup.Put(requestFormats, "exec:command", "%s");
			EdiHashLookup.Put(requestFormats, "exit-status:status", "%i");
			EdiHashLookup.Put(requestFormats, "exit-signal:signalName", "%s");
			EdiHashLookup.Put(requestFormats, "exit-signal:coreDumped", "%s,f");
			EdiHashLookup.Put(requestFormats, "exit-signal:errorMessage", "%s,f,s");
			EdiHashLookup.Put(requestFormats, "exit-signal:language", "%s,f,s,s");
			EdiHashLookup.Put(requestFormats, "subsystem:subsystem", "%s");
			EdiHashLookup.Put(requestFormats, "xon-xoff:clientcando", "%f");
			EdiHashLookup.Put(requestFormats, "signal:signalname", "%s");
		}

		#endregion

		#region methods

		public static string DecodeText(byte[] data) {
			// Converts the bytes to chars with ArrayUtilities.Decode and then to a string;
			// EncodeText runs the same steps in reverse.
			return ArrayUtilities.FromChars(ArrayUtilities.Decode(8, data));
		}

		public static byte[] EncodeText(string text) {
			return ArrayUtilities.Encode(8, ArrayUtilities.ToChars(text));
		}

		public static ByteBuffer CreateByteMessage(byte value) {
			// Writes a type of 0 and an int of 0 ahead of the given byte, in that order; the
			// caller gets the buffer back for further writes.
			ByteBuffer buffer = new ByteBuffer();
			buffer.WriteType(0);
			buffer.WriteInt(0);
			buffer.WriteByte(value);
			return buffer;
		}

		#endregion
	}
}
