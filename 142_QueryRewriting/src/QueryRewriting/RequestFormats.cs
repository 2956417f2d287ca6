/*
 * Pairs SSH channel request fields with format strings, keyed as the request type and field name
 * joined by a colon. Helpers convert between text and bytes through StringHelper2. Each format
 * lists the type letters of its own field and of every earlier field in the same request, so the
 * last letter belongs to the field itself.
 */
using System.Collections;
namespace QueryRewriting
{
	internal sealed class RequestFormats : EmptyBytes
	{
		/// <summary>
		/// Hashtable's default comparer is case-sensitive, so keys must be spelled exactly, for
		/// example "signalName" under exit-signal but "signalname" under signal.
		/// </summary>
		private static Hashtable formats;

		static RequestFormats()
		{
			RequestFormats.formats = new Hashtable();
			// pty-req grows to "%s,i,i,i,i,s": the terminal type, four numbers for the character
			// and pixel sizes, and then the modes.
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminaltype", "%s");
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminalwidthcharacters", "%s,i");
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminalheightrows", "%s,i,i");
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminalwidthpixels", "%s,i,i,i");
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
			global::ArrayHelper.L(RequestFormats.formats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
			global::ArrayHelper.L(RequestFormats.formats, "x11-req:singleconnection", "%f");
			global::ArrayHelper.L(RequestFormats.formats, "x11-req:x11authprotocol", "%f,s");
			global::ArrayHelper.L(RequestFormats.formats, "x11-req:x11authcookie", "%f,s,s");
			global::ArrayHelper.L(RequestFormats.formats, "x11-req:x11screennumber", "%f,s,s,i");
			global::ArrayHelper.L(RequestFormats.formats, "env:variablename", "%s");
			global::ArrayHelper.L(RequestFormats.formats, "env:variablevalue", "%s,s");
			global::ArrayHelper.L(RequestFormats.formats, "exec:command", "%s");
			global::ArrayHelper.L(RequestFormats.formats, "exit-status:status", "%i");
			global::ArrayHelper.L(RequestFormats.formats, "exit-signal:signalName", "%s");
			// errorMessage is the third exit-signal field, and TerminalChannelBase keeps the third
			// value it reads from an exit-signal request.
			global::ArrayHelper.L(RequestFormats.formats, "exit-signal:coreDumped", "%s,f");
			global::ArrayHelper.L(RequestFormats.formats, "exit-signal:errorMessage", "%s,f,s");
			global::ArrayHelper.L(RequestFormats.formats, "exit-signal:language", "%s,f,s,s");
			global::ArrayHelper.L(RequestFormats.formats, "subsystem:subsystem", "%s");
			global::ArrayHelper.L(RequestFormats.formats, "xon-xoff:clientcando", "%f");
			global::ArrayHelper.L(RequestFormats.formats, "signal:signalname", "%s");
		}

		/// <summary>
		/// Decode passes the bytes through StringHelper2.y with 8 and then io, and Encode runs the
		/// opposite order, iN and then Q with 8.
		/// </summary>
		public static string Decode(byte[] data)
		{
			string text = StringHelper2.io(StringHelper2.y(8, data));
			return text;
		}

		public static byte[] Encode(string text)
		{
			byte[] data = StringHelper2.Q(8, StringHelper2.iN(text));
			return data;
		}

		public static EncodeBuffer CreateByteMessage(byte value)
		{
			EncodeBuffer buffer = new EncodeBuffer();
			buffer.CK(0);
			buffer.j(0);
			buffer.CS(value);
			EncodeBuffer result = buffer;
			return result;
		}
	}
}
