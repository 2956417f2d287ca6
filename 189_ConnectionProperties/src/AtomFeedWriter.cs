/*
 * AtomFeedWriter keeps the state of one Atom feed being built: a FeedInfo, an EntryList bound to
 * that FeedInfo's feed element, a current AtomEntry and two AtomXmlWriter instances. It also
 * forwards parser callbacks to an IAtomHandler when the source object implements one. The
 * constructor sets up the handler and both writers, then calls Reset, which rebuilds the feed
 * state and configures both writers the same way. ResolveAttributeValue handles the "MaxEntries"
 * request itself and passes every other request to the base class. Each On* override checks the
 * handler for null first, so for a source without a handler only OnText does anything, through its
 * base call.
 */
namespace ConnectionProperties {
//****************************************************
// A class for Atom client
//**************************************************
internal sealed class AtomFeedWriter : FeedWriterBase {
    /// <summary>
    /// Emptied on every Reset.
    /// </summary>
    private NodeList items = new NodeList();
    private FeedInfo feedInfo = new FeedInfo();
    /// <summary>
    /// Stays null until the constructor's Reset creates it from feedInfo's feed element, so entries
    /// added to the list are also attached to that element.
    /// </summary>
    private EntryList entryList = null;
    private AtomEntry currentEntry = new AtomEntry();
    private byte[] buffer = EmptyBytes.f;
    protected internal AtomXmlWriter contentWriter = null;
    protected internal AtomXmlWriter summaryWriter = null;
    private string feedId = "";
    private string baseUri = "";
    private string language = "";
    private string encoding = "";
    /// <summary>
    /// -1 until a MaxEntries request stores a value, so a read before any store returns "-1".
    /// </summary>
    private int maxEntries = -1;
    // MaxEntries attribute of feed
    private IAtomHandler handler = null;
    //************************************************
    // Constructor
    //************************************************
    public AtomFeedWriter(object source, object context) : base(source, context) {
        // When source does not implement IAtomHandler, handler stays null and every callback below
        // skips forwarding.
        bool notHandler = !(source is IAtomHandler);
        if (!notHandler) {
            handler = (IAtomHandler)source;
        }
        Qb(0L);
        // Both writers must exist before Reset runs, because Reset calls methods on each of them.
        contentWriter = new AtomXmlWriter(this, context);
        summaryWriter = new AtomXmlWriter(this, context);
        ((EmptyBytes)this).s.D("UTF-8");
        // An EdiException thrown by Reset is swallowed, so construction completes with whatever
        // state Reset had set before the throw.
        try {
            Reset();
        }
        catch (EdiException) {
        }
    }
    //************************************************************
    // Destructor
    //************************************************************
    public override void Dispose(bool disposing) {
        bool isNull = contentWriter == null;
        if (!isNull) {
            contentWriter.Dispose();
        }
        isNull = contentWriter == null;
        if (!isNull) {
            summaryWriter.Dispose();
        }
        base.Dispose(disposing);
    }
    //************************************************************
    // Reset
    //************************************************************
    public override void Reset() {
        // FeedInfo is replaced before EntryList so the new list is bound to the new feed element;
        // entries of the previous feed are not carried over.
        feedInfo = new FeedInfo();
        entryList = new EntryList(feedInfo.GetFeedElement());
        currentEntry = new AtomEntry();
        this.buffer = EmptyBytes.f;
        this.items.Clear();
        // Both writers receive the same sequence of calls, so after a Reset they are configured
        // alike.
        contentWriter.YYb();
        contentWriter.Hf(true);
        summaryWriter.YYb();
        summaryWriter.Hf(true);
        contentWriter.l("http://www.w3.org/2005/Atom");
        summaryWriter.l("http://www.w3.org/2005/Atom");
    }
    //************************************************************
    // Set encoding
    //************************************************************
    public override void SetEncoding(string value) {
        this.encoding = value;
    }
    // Get encoding
    public override string GetEncoding() {
        string mbReturn = this.encoding;
        return mbReturn;
    }
    // Set language
    public override void SetLanguage(string value) {
        // The value passed through StringUtil.l is what is stored, so GetLanguage returns that
        // value and not the raw argument.
        language = StringUtil.l(value);
    }
    // Get language
    public override string GetLanguage() {
        string mbReturn = language;
        return mbReturn;
    }
    public void SetBaseUri(string value) {
        baseUri = value;
    }
    public void SetFeedId(string value) {
        feedId = value;
    }
    // Get MaxEntries attribute of the feed
    protected internal override string ResolveAttributeValue(ChannelRequest request) {
        string result;
        // Only requests for which u("MaxEntries") is true take this branch.
        bool notMaxEntries = !request.u("MaxEntries");
        if (!notMaxEntries) {
            // When request.l() is false the request reads, returning maxEntries as text (for
            // example "-1"); otherwise it stores request.a() into maxEntries and returns an empty
            // string.
            bool isSet = !request.l();
            if (!isSet) {
                result = "" + maxEntries;
            }
            else {
                maxEntries = request.a();
                result = "";
            }
        }
        else {
            // Everything else
            result = base.ResolveAttributeValue(request);
        }
        return result;
    }
    public override void OnNamespaceDeclared(int index, string value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.bR(index, value);
        }
    }
    /// <summary>
    /// The extra argument is not forwarded; the handler receives only name, index and value.
    /// </summary>
    public override void OnElementStart(string name, int index, string value, string extra) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.sW(name, index, value);
        }
    }
    public override void OnText(int index, string value) {
        // Unlike the other callbacks, text also goes to the base class, and it goes there before
        // the handler sees it.
        base.OnText(index, value);
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.bZ(index, value);
        }
    }
    public override void OnNodeEnd(int index) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.YOO(index);
        }
    }
    public override void OnBinaryValue(int index, long offset, byte[] value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            // Between offset and value the handler receives a further argument computed from
            // ebi[index] at this offset.
            handler.xh(index, offset, ebi[index].e(offset), value);
        }
    }
    public override void OnSkip(int index) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.ZZ(index);
        }
    }
    public override void OnFieldText(int index, string value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.WO(index, value);
        }
    }
    public override void OnPair(string name, string value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.WY(name, value);
        }
    }
    public override void OnBoolArray(string name, bool[] values) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.WJ(name, values);
        }
    }
    public override void OnFullElement(string name, string prefix, string uri, string localName, string value, bool isEmpty) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.U(name, prefix, uri, localName, value, isEmpty);
        }
    }
    public override void OnNamedInt(string name, int number, string value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.sP(name, number, value);
        }
    }
    public override void OnIndexedPair(int index, string name, string value) {
        bool noHandler = handler == null;
        if (!noHandler) {
            handler.sv(index, name, value);
        }
    }
    private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
    private static string XmlnsPrefix = "xmlns";
}
}
