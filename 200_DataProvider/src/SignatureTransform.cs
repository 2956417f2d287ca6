/*
 * Adds signature settings to TransformBase's option handling and relays its log, message, write
 * and progress calls to the owner when the owner implements EventSink2. GetOption reads a setting
 * when the entry is a bare key and writes it otherwise, keeping the values in a SignatureData
 * object, and passes any other key to TransformBase. Reset returns the settings to their starting
 * state and switches the segment filter to mode 2, so no event is dropped.
 */
using System;

namespace DataProvider
{
    internal sealed class SignatureTransform : TransformBase
    {
        private SignatureData signature = new SignatureData();
        private int state;
        private int relationship;
        private StringList nameList = new StringList();
        private TextBuilder path = new TextBuilder();
        private bool processed;
        private TextBuffer buffer = new TextBuffer();
        private ItemList entries = new ItemList();
        /// <summary>
        /// Stays null when the owner is not an EventSink2, and every relay method below then does
        /// nothing.
        /// </summary>
        private EventSink2 eventSink = null;
        public SignatureTransform(Object owner, Object context)
            : base(owner, context)
        {
            if (owner is EventSink2)
            {
                eventSink = (EventSink2)owner;
            }
            // The SegmentParserBase and TransformBase constructors also call the virtual Reset, so
            // it has already run before eventSink is set; an ArchiveException from this call is
            // ignored.
            try
            {
                this.Reset();
            }
            catch (ArchiveException Ex)
            {
            }
            processed = false;
        }

        protected internal override string GetOption(ConfigEntry entry)
        {
            if (entry.KeyIs("SignatureID"))
            {
                if (entry.IsBareKey())
                {
                    // A bare SignatureID returns the text that SetSignatureId stores, which is
                    // what this class's GetPreserveWhitespace returns.
                    return this.GetPreserveWhitespace();
                }
                else
                {
                    this.SetSignatureId(entry.GetValue());
                }
            }
            else if (entry.KeyIs("SignatureXML"))
            {
                if (entry.IsBareKey())
                {
                    // A bare SignatureXML likewise returns the text that SetSignatureXml stores.
                    return this.GetNormalizeLineEndings();
                }
                else
                {
                    this.SetSignatureXml(entry.GetValue());
                }
            }
            else if (entry.KeyIs("KeyInfoXML"))
            {
                if (entry.IsBareKey())
                {
                    return signature.jal.T.E();
                }
                else
                {
                    signature.jal.T.C(entry.GetValue());
                }
            }
            else if (entry.KeyIs("KeyName"))
            {
                if (entry.IsBareKey())
                {
                    return signature.jal.O.E();
                }
                else
                {
                    signature.jal.O.C(entry.GetValue());
                }
            }
            else if (entry.KeyIs("SignatureRelationship"))
            {
                if (entry.IsBareKey())
                {
                    // The relationship is kept as an integer and read back as its decimal text;
                    // Reset sets it to 0.
                    return this.relationship.ToString();
                }
                else
                {
                    this.relationship = entry.GetInt();
                }
            }
            else if (entry.KeyIs("SignerCertCount") && entry.IsBareKey())
            {
                // Certificate count and entries are read-only: a non-bare SignerCertCount or
                // SignerCertEncoded fails its branch test and falls through to the later branches
                // and then to TransformBase.
                return this.signature.jal.P.Count().ToString();
            }
            else if (entry.KeyIs("SignerCertEncoded") && entry.IsBareKey())
            {
                int i = entry.ParseIndex();
                // An index outside 0 to count-1 returns empty text.
                if (i < 0 || i >= this.signature.jal.P.Count())
                {
                    return "";
                }
                return this.signature.jal.P.GetItem(i);
            }
            else if (entry.KeyIs("WSTrustXMLSig"))
            {
                if (entry.IsBareKey())
                {
                    return signature.jak.ToString();
                }
                else
                {
                    signature.jak = entry.GetBoolean();
                }

            }
            else
            {
                return base.GetOption(entry);
            }
            // Every write reaches this line and returns empty text.
            return "";
        }
        public override void OnLog(int code, string message)
        {
            if (eventSink != null)
                eventSink.LO(code, message);

        }
        public void NotifyWrite(string text, bool flag)
        {
            if (eventSink != null)
                eventSink.Li(text, flag);
        }
        public override void OnMessage(string message)
        {
            if (eventSink != null)
                eventSink.bQN(message);
        }
        public override void OnProgress(long position, int current, int total, bool[] cancel)
        {
            if (eventSink != null)
                eventSink.wX(position, current, total, cancel);
        }

        public String GetPreserveWhitespace()
        {
            String id = signature.b.E();
            return id;
        }
        public String GetNormalizeLineEndings()
        {
            String xml = signature.C.E();
            return xml;
        }
        public void SetSignatureId(String id)
        {
            signature.b.C(id);
        }
        public void SetSignatureXml(String xml)
        {
            signature.C.C(xml);
        }
        /// <summary>
        /// Creates any helper that is null, clears the name list and buffer, and resets the
        /// signature data through bDX and H(q()); mode 2 turns off event filtering in
        /// SegmentParserBase.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            state = 1;
            relationship = 0;
            if (signature == null)
            {
                signature = new SignatureData();
            }
            if (nameList == null)
            {
                nameList = new StringList();
            }
            if (buffer == null)
            {
                buffer = new TextBuffer();
            }
            if (path == null)
            {
                path = new TextBuilder();
            }
            nameList.Clear();
            buffer.Clear();
            this.SetMode(2);
            signature.bDX();
            signature.H(q());
            path.C("/");
        }
    }
}
