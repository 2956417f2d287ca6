/*
 * Feeds incoming text to the base parser one character at a time while copying it into a buffer.
 * At element boundaries it passes the buffered text to the client: the stream header when the root
 * opens, each top-level child when it closes, and the stream end when the root closes. Without an
 * owner, no buffer is made and the client is never called.
 */
namespace ConnectionProperties {
	#pragma warning disable
	internal sealed class XmlStreamHandler: SoapDocument {
		private XmppClient client = null;
		private int depth = 0;
		private TextBuilder buffer = null;

		public XmlStreamHandler(XmppClient owner, object state) : base(null, state) {
			sB(false);
			client = owner;
			bool y = owner == null;
			if (!y) {
				buffer = new TextBuilder();
			}
		}

		/// <summary>
		/// Passing one character at a time lets ThrowPendingErrors raise any parse error as soon as
		/// it is set, and keeps the buffer in step with element events.
		/// </summary>
		public override void YmC(string text) {
			bool p = text == null || text.Length == 0;
			if (!p) {
				int index = 0;
				while (index < text.Length) {
					char c = text[index];
					p = buffer == null;
					if (!p) {
						buffer.YIA(c);
					}
					base.YmC(StringUtil.wt(text, index, index + 1));
					ThrowPendingErrors();
					index++;
				}
			}
		}

		/// <summary>
		/// Clears depth and the buffer before the base reset, so the next stream starts at the
		/// root.
		/// </summary>
		public override void YfI() {
			depth = 0;
			bool z = buffer == null;
			if (!z) {
				buffer.v(0);
			}
			base.YfI();
		}

		/// <summary>
		/// Returns the text gathered since the last take and empties the buffer.
		/// </summary>
		private string TakeText() {
			string text = buffer.g();
			buffer.v(0);
			return text;
		}

		/// <summary>
		/// A wrong root element only sets an error; the buffered header is still passed to the
		/// client.
		/// </summary>
		public override void nX(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			bool r = client != null;
			if (!r) {
			} else {
				bool atRoot = depth == 0;
				if (atRoot) {
					r = StringUtil.DP(localName, "stream") && StringUtil.DP(namespaceUri, "http://etherx.jabber.org/streams");
					if (!r) {
						string message = ("XML data is invalid: expected \"stream\" open tag but found \"" + localName) + "\".";
						SetError(new PgpException(603, message));
					}
					client.HandleStreamHeader(TakeText());
				}
				depth++;
			}
		}

		public override void ne(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			bool r = client != null;
			if (!r) {
			} else {
				depth--;
				bool atRoot = depth == 0;
				if (atRoot) {
					r = StringUtil.DP(localName, "stream") && StringUtil.DP(namespaceUri, "http://etherx.jabber.org/streams");
					if (!r) {
						string message = ("XML data is invalid: expected \"stream\" close tag but found \"" + localName) + "\".";
						SetError(new PgpException(603, message));
						// The error is cleared again when hya is true and the name is
						// "stream:stream".
						r = hya && StringUtil.DP(localName, "stream:stream");
						if (r) {
							SetError(null);
						}
					}
					client.HandleStreamEnd(TakeText());
				} else {
					// Depth 1 after the decrement means a direct child of the stream has closed.
					// Its full text goes to the client, while nested elements inside it are not
					// passed on separately.
					r = depth == 1;
					if (r) {
						client.HandleIncomingXml(TakeText());
					}
				}
			}
		}
	}
}
