/*
 * Follows the element nesting of an XML stream whose root must be a stream element, and hands the
 * text gathered between events to a StreamListener. Each text character is buffered and also
 * passed to the base parser one at a time. The buffer is drained into listener.mm when the root
 * opens, into listener.mn when a direct child of the root closes, and into listener.mJ when the
 * root closes. Without a listener, no buffer exists and depth is not tracked.
 */
using System.Runtime.CompilerServices;
using System.Xml.Schema;

namespace Compression
{
    internal sealed class XmlStreamParser : EdiParser
    {
        private StreamListener listener = null;
        private int depth = 0;
        private ModeListBuilder textBuffer = null;

        public XmlStreamParser(StreamListener listener, object name)
            : base(null, name)
        {
            lw(false);

            this.listener = listener;

            if (listener != null)
            {
                textBuffer = new ModeListBuilder();
            }
        }

        public override void OnText(string text)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }

            // Characters are forwarded singly, each followed by a call to l, so the base parser
            // sees one-character text events.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (textBuffer != null)
                {
                    textBuffer.qpR(c);
                }

                base.OnText(ArrayUtilities.k(text, i, i + 1));
                l();
            }
        }

        public override void OnReset()
        {
            // Clearing depth and buffer before the base reset lets a new stream start at depth 0
            // with no leftover text.
            depth = 0;

            if (textBuffer != null)
            {
                textBuffer.X(0);
            }

            base.OnReset();
        }

        private string TakeText()
        {
            string v = textBuffer.j();
            textBuffer.X(0);
            return v;
        }

        public override void OnStartElement(string localName, string qName, string namespaceURI, bool isEmptyElement)
        {
            if (listener != null)
            {
                if (depth == 0)
                {
                    // Compares qName with "stream" and localName with the streams namespace URI.
                    // On a mismatch the error is passed to SE, and the listener call below still
                    // runs if SE returns.
                    if (!ArrayUtilities.VQ(qName, "stream") || !ArrayUtilities.VQ(localName, "http://etherx.jabber.org/streams"))
                    {
                        string error = "XML data is invalid: expected \"stream\" open tag but found \"" + qName + "\".";
                        SE(new PgpException(603, error));
                    }

                    listener.mm(TakeText());
                }

                depth++;
            }
        }

        public override void OnEndElement(string localName, string qName, string namespaceURI, bool isEmptyElement)
        {
            if (listener != null)
            {
                // Depth falls before the check, so closing the root reaches 0 and closing one of
                // its direct children reaches 1.
                depth--;

                if (depth == 0)
                {
                    if (!ArrayUtilities.VQ(qName, "stream") || !ArrayUtilities.VQ(localName, "http://etherx.jabber.org/streams"))
                    {
                        string error = "XML data is invalid: expected \"stream\" close tag but found \"" + qName + "\".";
                        SE(new PgpException(603, error));
                        if (hhw && ArrayUtilities.VQ(qName, "stream:stream"))
                        {
                            SE(null);
                        }
                    }

                    listener.mJ(TakeText());
                }
                else if (depth == 1)
                {
                    listener.mn(TakeText());
                }
            }
        }
    }
}
