/*
 * Keeps a static table of request field formats, plus helpers for text conversion and for starting
 * a packet. Within each request type, the format for a field repeats the previous field's format
 * and adds one letter. For example, terminalmodes, the sixth pty-req field, maps to a six-letter
 * format.
 */
using System.Collections;

namespace NetSuiteConnector
{
	internal sealed class RequestCodec : ChannelDefaults
	{
		private static Hashtable requestFormats;


		/// <summary>
		/// Runs once before any member of the type is used, so the table is filled first.
		/// </summary>
		static RequestCodec()
		{
			requestFormats = new Hashtable();

			DictionaryHelper.J(requestFormats, "pty-req:terminaltype", "%s");
			DictionaryHelper.J(requestFormats, "pty-req:terminalwidthcharacters", "%s,i");
			DictionaryHelper.J(requestFormats, "pty-req:terminalheightrows", "%s,i,i");
			DictionaryHelper.J(requestFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
			DictionaryHelper.J(requestFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
			DictionaryHelper.J(requestFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
			DictionaryHelper.J(requestFormats, "x11-req:singleconnection", "%f");
			DictionaryHelper.J(requestFormats, "x11-req:x11authprotocol", "%f,s");
			DictionaryHelper.J(requestFormats, "x11-req:x11authcookie", "%f,s,s");
			DictionaryHelper.J(requestFormats, "x11-req:x11screennumber", "%f,s,s,i");
			DictionaryHelper.J(requestFormats, "env:variablename", "%s");
			DictionaryHelper.J(requestFormats, "env:variablevalue", "%s,s");
			DictionaryHelper.J(requestFormats, "exec:command", "%s");
			DictionaryHelper.J(requestFormats, "exit-status:status", "%i");
			DictionaryHelper.J(requestFormats, "exit-signal:signalName", "%s");
			DictionaryHelper.J(requestFormats, "exit-signal:coreDumped", "%s,f");
			DictionaryHelper.J(requestFormats, "exit-signal:errorMessage", "%s,f,s");
			DictionaryHelper.J(requestFormats, "exit-signal:language", "%s,f,s,s");
			DictionaryHelper.J(requestFormats, "subsystem:subsystem", "%s");
			DictionaryHelper.J(requestFormats, "xon-xoff:clientcando", "%f");
			DictionaryHelper.J(requestFormats, "signal:signalname", "%s");
		}

		public RequestCodec()
		{

		}

		public static string DecodeText(byte[] a)
		{
			string b;


			// Hands the bytes and 8 to EdiText.b and the result to EdiText.ek; EncodeText runs
			// EdiText.et and then EdiText.A with the same 8.
			b = EdiText.ek(EdiText.b(8, a));

			return b;
		}

		public static byte[] EncodeText(string a)
		{
			byte[] b;


			b = EdiText.A(8, EdiText.et(a));

			return b;
		}

		public static ByteStream BuildPacket(byte a)
		{
			ByteStream b;
			ByteStream c;


			// Each packet gets Yi(0) and O(0), in that order, before the byte a.
			b = new ByteStream();

			b.Yi(0);
			b.O(0);
			b.C(a);

			c = b;

			return c;
		}
	}
}
