/*
 * Keeps a static table, filled once by the static constructor, that maps "request:field" keys to
 * format strings, plus small helpers for string and packet conversion. Within one request type,
 * each field's format repeats the previous field's format and adds one item, so a key's format
 * covers every field up to and including that one. DecodeString and EncodeString each pass their
 * input through two StringUtil calls. CreateByteMessage builds a new SshPacket that carries one
 * type byte.
 */
namespace ConnectionProperties
{
	sealed class ChannelRequestFormats : ArrayDefaults
	{
		/// <summary>
		/// Written only in the static constructor through SyncSet. Hashtable compares string keys
		/// case-sensitively, so the mixed-case exit-signal keys must be looked up exactly as
		/// written.
		/// </summary>
		private static System.Collections.Hashtable requestFormats;
		static ChannelRequestFormats()
		{
			requestFormats = new System.Collections.Hashtable();
			// Worked example: terminaltype maps to "%s", width to "%s,i" and height to "%s,i,i",
			// so each step appends exactly one item to the previous key's format.
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminaltype", (System.Object) "%s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminalwidthcharacters", (System.Object) "%s,i");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminalheightrows", (System.Object) "%s,i,i");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminalwidthpixels", (System.Object) "%s,i,i,i");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminalheightpixels", (System.Object) "%s,i,i,i,i");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "pty-req:terminalmodes", (System.Object) "%s,i,i,i,i,s");
			// The x11-req chain starts from "%f" and grows to four items at x11screennumber.
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "x11-req:singleconnection", (System.Object) "%f");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "x11-req:x11authprotocol", (System.Object) "%f,s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "x11-req:x11authcookie", (System.Object) "%f,s,s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "x11-req:x11screennumber", (System.Object) "%f,s,s,i");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "env:variablename", (System.Object) "%s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "env:variablevalue", (System.Object) "%s,s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exec:command", (System.Object) "%s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exit-status:status", (System.Object) "%i");
			// The exit-signal keys grow from "%s" to "%s,f,s,s" over four fields.
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exit-signal:signalName", (System.Object) "%s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exit-signal:coreDumped", (System.Object) "%s,f");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exit-signal:errorMessage", (System.Object) "%s,f,s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "exit-signal:language", (System.Object) "%s,f,s,s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "subsystem:subsystem", (System.Object) "%s");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "xon-xoff:clientcando", (System.Object) "%f");
			SystemUtil.SyncSet((System.Collections.IDictionary) requestFormats, (System.Object) "signal:signalname", (System.Object) "%s");
		}

		/// <summary>
		/// Applies StringUtil.E with 8 to the bytes, then applies nM to that result.
		/// </summary>
		public static System.String DecodeString(byte[] Value)
		{
			System.String text;
			text = StringUtil.nM(StringUtil.E(8, Value));

			return text;
		}

		/// <summary>
		/// Applies nF to the text first, then StringUtil.c with 8, which is the reverse of
		/// DecodeString's call order.
		/// </summary>
		public static byte [] EncodeString(System.String Pattern)
		{
			byte [] B;
			B = StringUtil.c(8, StringUtil.nF(Pattern));

			return B;
		}

		/// <summary>
		/// tg(0) and j(0) are called on the new packet before Type is written with H, so the type
		/// byte comes after whatever those two calls set up.
		/// </summary>
		public static SshPacket CreateByteMessage(byte Type)
		{
			SshPacket Packet;
			Packet = new SshPacket();
			Packet.tg(0);
			Packet.j(0);
			Packet.H(Type);

			return Packet;
		}
	}
}
