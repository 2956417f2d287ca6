/*
 * Builds an RSS document from a channel element and a list of item nodes, and returns it as text
 * from cached bytes in documentBytes. GetPullRefToMessageId runs Serialize again only when the
 * changed flag or some item's IsModified flag is set, so any setter that alters the output must
 * raise one of them. delete sends that text as post data through the base class and keeps the
 * transferred reply as the new document. processConfigOption handles a few named settings and
 * passes the rest to the base class, and the raise and On callbacks forward to an RssEventSink
 * when the owner is one.
 */
using System;
using System.Collections;

namespace ConnectionProperties
{
    // RSS Component Class
    internal sealed class RssFeed : HttpRequestClient, IRssOutput, IDocumentWriter
    {
        /// <summary>
        /// Indexed by version: 0 writes no version attribute, and 1 to 3 give the text placed in
        /// version="..." on the rss element; SetVersion keeps the index within 0 to 3.
        /// </summary>
        static private string[] versionNames = new string[] 
        {
            "",
            "0.91",
            "0.92",
            "2.0"
        };
        
        static private int[] versionValues = new int[] { 0, 1, 2, 4 };
        
        /// <summary>
        /// The channel element; Serialize writes the items between its start and end tags.
        /// </summary>
        private RssChannel channel = new RssChannel();
        
        // I: Namespace list 
        private ObjectList namespaces = new ObjectList();
        // I: Item list 
        private ObjectList items = new ObjectList();
        
        // I: Max number of items.
        private int maxItems = -1;
        
        /// <summary>
        /// reset sets this to 3, so a freshly reset feed declares version 2.0.
        /// </summary>
        private int version = 0;
        /// <summary>
        /// When non-empty it is written verbatim in place of the default XML declaration; the
        /// XMLProlog option and AddProcessingInstruction change it.
        /// </summary>
        private string xmlProlog = "";
        
        /// <summary>
        /// Cached output returned by GetPullRefToMessageId; Serialize refreshes it, delete replaces
        /// it with the transferred data, and a serialization error replaces it with text built from
        /// the exception.
        /// </summary>
        private byte[] documentBytes = ConfigurableBase.EmptyBytes;
        
        /// <summary>
        /// Raised by SetVersion and the XMLProlog option and cleared by Serialize and reset;
        /// together with the item IsModified flags it decides whether output is rebuilt.
        /// </summary>
        private bool changed = false;
        
        // M: Table that contains list of RSS XML elements and their attributes.
        static private System.Collections.Hashtable channelElements;
        
        // M: Table that contains list of RSS 0.91 XML item elements and their attributes.
        static private System.Collections.Hashtable items091Elements; 
        
        // M: Table that contains list of RSS 0.92 XML item elements and their attributes.
        static private System.Collections.Hashtable items092Elements; 
        
        // M: Table that contains list of RSS 2.00 XML item elements and their attributes.
        static private System.Collections.Hashtable items20Elements;

        SoapDocument document = null;
        FeedIndex feedIndex = null;
        
        private bool checkContentType = true;
        private RssEventSink eventSink = null;
        public int ValueFormat = 0;
        
        /// <summary>
        /// Fills the static element tables once for the type; each entry maps an element name to an
        /// ElementRule of two flag numbers, and the channel table uses image/ and textInput/ keys
        /// that match the paths RssChannel reads.
        /// </summary>
        static RssFeed()
        {
            channelElements = new System.Collections.Hashtable();
            items091Elements = new System.Collections.Hashtable();
            items092Elements = new System.Collections.Hashtable();
            items20Elements = new System.Collections.Hashtable();
            
            SystemUtil.SyncSet(channelElements, "title", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "link", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "description", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "language", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "copyright", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "managingEditor", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "webMaster", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "pubDate", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "lastBuildDate", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "docs", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "ttl", new ElementRule(4, 0));
            SystemUtil.SyncSet(channelElements, "generator", new ElementRule(4, 0));
            SystemUtil.SyncSet(channelElements, "rating", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "skipHours", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "skipDays", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "category", new ElementRule(4, 0));
            SystemUtil.SyncSet(channelElements, "cloud", new ElementRule(2, 0));
            
            SystemUtil.SyncSet(channelElements, "image/description", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "image/url", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "image/title", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "image/link", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "image/width", new ElementRule(1, 0));
            SystemUtil.SyncSet(channelElements, "image/height", new ElementRule(1, 0));
            
            SystemUtil.SyncSet(channelElements, "textInput/title", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "textInput/description", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "textInput/name", new ElementRule(1, 1));
            SystemUtil.SyncSet(channelElements, "textInput/link", new ElementRule(1, 1));
            
            //
            // 2.0 item elements
            //
            SystemUtil.SyncSet(items20Elements, "title", new ElementRule(1, 1));
            SystemUtil.SyncSet(items20Elements, "description", new ElementRule(1, 1));
            SystemUtil.SyncSet(items20Elements, "link", new ElementRule(1, 0));
            SystemUtil.SyncSet(items20Elements, "author", new ElementRule(4, 0));
            SystemUtil.SyncSet(items20Elements, "comments", new ElementRule(4, 0));
            SystemUtil.SyncSet(items20Elements, "pubDate", new ElementRule(4, 0));
            SystemUtil.SyncSet(items20Elements, "source", new ElementRule(2, 0));
            SystemUtil.SyncSet(items20Elements, "category", new ElementRule(2, 0));
            SystemUtil.SyncSet(items20Elements, "guid", new ElementRule(4, 0));
            SystemUtil.SyncSet(items20Elements, "enclosure", new ElementRule(2, 0));
            
         }
        
        public RssFeed(object owner, object context) : base (owner, context)
        {						
		    // Events are forwarded only when the owner is an RssEventSink; otherwise every raise
		    // and On callback here does nothing.
		    if (owner is RssEventSink)
                this.eventSink = (RssEventSink)owner;

            setTransferredDataLimit(0L);
            
		    // document and feedIndex must exist before reset runs, since reset calls methods on
		    // both.
		    document = new SoapDocument(this, context);
            Config.Q("UTF-8");
            feedIndex = new FeedIndex(this, context);

            // A PgpException from reset is swallowed so that construction still completes.
            try
            {
                reset();
            }
            catch (PgpException)
            {
            }
        }
        
        /// <summary>
        /// Disposes the owned document and index objects when they are present, then runs the base
        /// cleanup.
        /// </summary>
        public override void dispose(bool force)
        {
            if (document != null)
                document.Dispose();
            if (feedIndex != null)
                feedIndex.Dispose();
            
            base.dispose(force);
        }
        
        // M: Gets Document RSS XML string.
		public string GetPullRefToMessageId()
		{
			// Output is rebuilt only when something is marked as changed; otherwise the cached
			// bytes from the last serialization or transfer are returned.
			if (HasChanges())
			{
			    try
			    {
				    Serialize();
			    }
			    catch (PgpException ex)
			    {
			        // On failure the cached bytes come from StringUtil.nx applied to ex.N();
			        // because Serialize clears changed only at its end, the next call tries again.
			        documentBytes = StringUtil.nx(ex.N()); 
			    }
			}
			
			return Config.T(documentBytes);
		}

        // M: Returns true if there exists a node that has been changed in the RSS Document.
        private bool HasChanges()
        {
            // Changes exist when the feed-level flag is set or any item is marked modified; the
            // channel's own IsModified flag is not consulted.
            if (changed)
                return true;
            
            for (int i = 0; i < items.Count; i++)
            {
                if (GetItem(i).IsModified)
                    return true;
            }
            
            return false;
        }
        
        // Method: Set RSS Version
        public void SetVersion(int version)
        {
            // Only indexes 0 to 3 are accepted, matching versionNames; 3 later yields
            // version="2.0".
            if (version < 0 || version > 3)
                throw new PgpException(230, "Invalid RSS version.");
            
            this.version = version;
            changed = true;
        }
       
        public XmlAttribute GetNamespace(int i)
        {
            // Bounds-checks i and, when the slot is still null, calls namespaces.R with a new
            // XmlAttribute and i before the entry is cast and returned.
            EnsureNamespace(i);
            
            return (XmlAttribute)namespaces[i];
        }
        
        internal void EnsureNamespace(int i)
        {
            if (i < 0 || i >= namespaces.Count)
                throw new PgpException(232, "Invalid array index.");
            
            if (namespaces[i] == null)
                namespaces.R(new XmlAttribute(), i);
        }
        
        private void CheckItemIndex(int i)
        {
            // Valid indexes run from 0 to Count-1; anything else raises PgpException 232.
            if (i < 0 || i >= items.Count)
                throw new PgpException(232, "Invalid array index.");
        }
        
        private RssNode GetItem(int i)
        {
            CheckItemIndex(i);
            
            return (RssNode)items[i];
        }
        
        public void SetValueFormat(int val)
        {
            // Only 0 and 1 are accepted; Serialize passes this value as each modified item's
            // EscapeMode, so 0 escapes item values and 1 writes them raw.
            if (val == 0 || val == 1)
                ValueFormat = val;
            else
                throw new PgpException(202, "Invalid value for ValueFormat.");
        }
        
        public int GetPullAgreementRef()
        {
            return ValueFormat;
        }

        /// <summary>
        /// Each handled key follows one pattern: a name-only entry returns the current value as
        /// text, otherwise the value is stored and an empty string is returned; unknown keys go to
        /// the base class.
        /// </summary>
        protected internal override string processConfigOption(SettingEntry arg)
        {
            // checking specific properties
            if (arg.MatchesKey("ValueFormat"))
            {
                if (arg.IsNameOnly())
                    return GetPullAgreementRef()+"";

                SetValueFormat(arg.GetInteger());
            }
            else if (arg.MatchesKey("GetPropertyCount"))
            {
                // Returns, as text, how many children of the addressed node have the given name;
                // for example item[2]/category counts the category children of the second item.
                return GetPropertyValue(arg.GetValueAsString());
            }
            else if (arg.MatchesKey("MaxItems"))
            {
                if (arg.IsNameOnly())
                    return maxItems+"";

                // The integer is stored as given, with -1 as the starting value.
                maxItems = arg.GetInteger();
            }
            else if (arg.MatchesKey("XMLProlog"))
            {
                if (arg.IsNameOnly())
                    return xmlProlog;

                xmlProlog = arg.GetValue();
                // The prolog is part of the output, so the document is marked for reserialization.
                changed = true;
            }
            else if (arg.MatchesKey("ItemAdditionalData") && !arg.IsNameOnly())
            {
                int index = arg.GetIndex();
                // An out-of-range index is ignored here rather than raising an error as GetItem
                // would.
                if (index >= 0 && index < items.Count)
                    ((RssNode)items[index]).y(arg.GetValue());
            }
            else if (arg.MatchesKey("CheckContentType"))
            {
                if (arg.IsNameOnly())
                    return checkContentType+"";

                checkContentType = arg.GetBool();
            }
            else
                return base.processConfigOption(arg);
            
            return "";
        }
        
        private string GetPropertyValue(string p)
        {
            // item[2]@title - item 2's attribute title.
            string[] parts = SplitPropertyPath(p);

            RssElement node = FindNode(parts[0]);
            // Only the component and element name take part; the attribute part after '@' does not
            // affect the count, and FindNode raises PgpException for an unknown component.
            string val = node.CountMatching(parts[1]);

            return val;
        }
        
        // Method: Extracts component name, property name and attribute name from string p and returns it in a string array.
        private string[] SplitPropertyPath(string p)
        {
            string[] r = new string[3];
            
            int i = p.IndexOf("/", System.StringComparison.Ordinal);
            
            // A path with no '/' or with '/' as its first character defaults to the channel and
            // keeps p whole; otherwise the text on each side of the first '/' is taken by wt and
            // DB.
            if (i <= 0)
            {
                r[0] = "channel";
                i = 0;
            }
            else if (i > 0)
            {
                r[0] = StringUtil.wt(p, 0, i);
                p = StringUtil.DB(p, i + 1); // skip />
            }

            i = p.IndexOf("@", System.StringComparison.Ordinal);
            
            // Without an '@', the whole remainder is the element name and the attribute part is
            // left empty.
            if (i < 0)
            {
                r[1] = p;
                r[2] = "";
            }
            else
            {
                r[1] = StringUtil.wt(p, 0, i);
                r[2] = StringUtil.DB(p, i + 1); // skip @
            }
            
            return r;
        }

        // Method: Import rss xml string p into this document.
        public override void delete(string p)
        {
            // Sends the current serialized feed as post data, then replaces the cached document
            // with what the transfer returned; the changed flag is left as it was.
            setPostData(Config.a(this.GetPullRefToMessageId()));

            base.delete(p);
            
            documentBytes = StringUtil.T(getTransferredData());
        }
        
        public override void reset()
        {
            // RssChannel.Reset also puts back its default generator and docs children after
            // clearing.
            channel.Reset();
            
            items.Clear();
            
            documentBytes = ConfigurableBase.EmptyBytes;
            version = 3;
            
            namespaces.Clear();
            document.Yft();
            document.sV(true);
            xmlProlog = "";
            // With changed false and no items, GetPullRefToMessageId returns the empty bytes
            // without serializing until a setter raises a flag.
            changed = false;
            
            SetValueFormat(0);
            feedIndex.c();
        }

        private RssElement FindNode(string n)
        {
            // When DP matches n against "channel", the channel itself is the node.
            if (StringUtil.DP(n, "channel"))
                return (RssElement)channel;

            // item[1]
            if (!n.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("item", System.StringComparison.Ordinal))
                throw new PgpException(233, "Invalid property name (" + n + ").");

            // Item names must start with item, ignoring case; n equal to "item", or one with no
            // ']' after position 4, leaves i at -1 and raises the array index error.
            int i = -1;
             
            if (n.Length > 4)
            {
                // what is character at 5th position?
                if (n[4] != '[')
                    throw new PgpException(233, "Invalid property name (" + n + ").");
                
                i = n.IndexOf("]", 4, System.StringComparison.Ordinal);
            }

            
            // The bracket number counts from 1 because one is subtracted after parsing, so item[2]
            // selects items[1].
            if (i > -1)
            {
                // retrieve property from item i
                i = int.Parse(StringUtil.wt(n, 5, i)) - 1;
                
            }
            else
                throw new PgpException(232, "Invalid array index.");
                
            return (RssElement)items[i];
        }

        // Method: Serialize XML
        private void Serialize()
        {
            // Version 0 leaves the rss start tag with no version attribute; version 3 gives
            // version="2.0".
            string ver = version != 0 ? ("version=\"" + versionNames[version] + "\"") : "";
            
            // set generator name to something generic before saving
            if (channel.GetGenerator().Equals(""))
                channel.SetGenerator("IPWorks Version 7.0 RSS Component");
                        
            TextBuilder sb = new TextBuilder();

            
            // A custom prolog replaces the default declaration and gets a trailing CRLF when it
            // lacks one.
            if (xmlProlog != null && xmlProlog.Length > 0)
            {
                sb.YIA(xmlProlog);

                if (!xmlProlog.EndsWith("\r\n", System.StringComparison.Ordinal))
                {
                    sb.YIA("\r\n");
                }
            }
            else
            {
                sb.YIA("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            }

            sb.YIA("<rss " + ver);
            // Each namespace adds xmlns, then ':' and ns.R() when ns.R() is non-empty, then ns.U()
            // in quotes.
            for (int i = 0; i < namespaces.Count; i++)
            {
                XmlAttribute ns = GetNamespace(i);
                sb.YIA(" xmlns");
                
                if (ns.R().Length > 0)
                {
                    sb.YIA(":");
                    sb.YIA(ns.R());
                }
                
                sb.YIA("=\"");
                sb.YIA(ns.U());
                sb.YIA("\"");
            }
            
            sb.YIA(">\r\n");
            
            // The channel's start tag and children come first; children with image/ or textInput/
            // names emit nothing there, which is why WriteImage and WriteTextInput write those
            // blocks separately.
            channel.WriteStart(sb);
                        channel.WriteChildren(sb);
            channel.WriteImage(sb);
            channel.WriteTextInput(sb);
            
            for (int i = 0; i < items.Count; i++)
            {
                // An unmodified item is emitted as its stored value text verbatim, without
                // escaping, rather than being rebuilt from its child elements.
                if (!GetItem(i).IsModified)
                {
                    sb.YIA(GetItem(i).GetValue());
                    continue;
                }
                
                ((RssElement)items[i]).SetEscapeMode(GetPullAgreementRef());
                ((RssElement)items[i]).Write(sb);
            }
        
            
            // The channel end tag comes after all items, so the items are nested inside channel.
            channel.WriteEnd(sb);
            
            sb.YIA("</rss>\r\n");
            
            documentBytes = StringUtil.nx(sb.g());
            
            // Cleared only after a complete build, so an exception thrown earlier leaves the flag
            // set.
            changed = false;
        }
        
        public override void raiseStatusEvent(int code, string text)
        {
            // Each raise method forwards to the sink when one exists and otherwise does nothing.
            if (eventSink != null)
                eventSink.ue(code, text);
        }

        public override void raiseHeaderEvent(string field, int index, string value, string extra)
        {
            if (eventSink != null)
                eventSink.Gd(field, index, value);
        }
        
        public override void raiseErrorEvent(int code, string description)
        {
            if (eventSink != null)
                eventSink.uJ(code, description);
        }
        
        public override void raiseStartTransfer(int direction)
        {
            if (eventSink != null)
                eventSink.YYp(direction);
        }
        
        public override void raiseTransferData(int direction, long bytesTransferred, byte[] data)
        {
            // The third argument comes from eta[direction].g(bytesTransferred), so eta needs an
            // entry for every direction value passed in.
            if (eventSink != null)
                eventSink.Wn(direction, bytesTransferred, eta[direction].g(bytesTransferred), data);
        }

        public override void raiseEndTransfer(int direction)
        {
            if (eventSink != null)
                eventSink.YYG(direction);
        }

        public override void raiseFailure(int code, string description)
        {
            if (eventSink != null)
                eventSink.uz(code, description);
        }
        
        public override void raiseHeaderLog(string field, string value)
        {
            if (eventSink != null)
                eventSink.uB(field, value);
        }
        
        public override void raiseRedirectEvent(string location, bool[] accept)
        {
            if (eventSink != null)
                eventSink.uV(location, accept);
        }

        public override void raiseCookieEvent(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (eventSink != null)
                eventSink.z(name, value, expires, domain, path, secure);
        }

        public override void ForwardNamedValue(string name, int index, string value)
        {
            if (eventSink != null)
                eventSink.Gq(name, index, value);
        }
        
        public override void raiseLogEvent(int level, string message, string logType)
        {
            if (eventSink != null)
                eventSink.Gk(level, message, logType);
        }

        public void OnAttribute(string name, string value)
        {
            if (eventSink != null)
                eventSink.dm(name, value);
        }
        
        public void OnElement(int index, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9)
        {
            if (eventSink != null)
                eventSink.G(index, value1, value2, value3, value4, value5, value6, value7, value8, value9);
        }

        /// <summary>
        /// The document callbacks from here on have empty bodies, so those parse events are
        /// dropped.
        /// </summary>
        public void OnDocumentStart(string name)
        {
        }

        public void OnDocumentEnd(string name)
        {
        }

        public void OnDocType(string name, string publicId, string systemId, bool flag)
        {
        }

        public void OnEntityReference(string name)
        {
        }

        public void OnElementStart(string name, string[] attributes)
        {
        }

        public void OnElementEnd(string name)
        {
        }

        public void OnEvdeFen(string text)
        {
        }

        public void AddProcessingInstruction(string text)
        {
            // Adds each processing instruction as its own line of the prolog, which Serialize
            // writes in place of the default declaration; changed is not raised here.
            xmlProlog = xmlProlog + "<?" + text + "?>\r\n";
        }

        public void OnNotation(string name, string value)
        {
        }

        public void OnUnparsedEntity(string name, string publicId, string systemId, bool flag)
        {
        }

        public void OnComment(string text, string extra)
        {
        }
    }
}
