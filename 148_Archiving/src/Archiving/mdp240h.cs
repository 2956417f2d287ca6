/*
 * Holds three schema wrapper classes that only fix a numeric mode, a schema tree of segment, loop
 * and wildcard nodes, a MIME reader for disposition-notification replies, and an MLLP client that
 * frames and exchanges data blocks. SchemaNode objects are linked through AddChild, which sets
 * each child's parent, and they report occurrence problems to a ValidationSink or turn themselves
 * into FeedNode XML elements. MimeMessage does all its work in its decoding constructor: it
 * optionally decompresses the body, parses it, unwraps a multipart/signed first part, and then
 * pulls the text part, the disposition part and two header values out of it. MllpClient sends one
 * framed block per SendData call and, for version 2, waits until ProcessReceived sees a four-byte
 * ACK or NAK frame. Incoming bytes go through a four-state machine in ProcessReceived, and that
 * state is reset by CheckTimeout and OnDisconnected.
 */
using System;

namespace Archiving
{

/// <summary>
/// Reader specialisation whose only behaviour is to switch the inherited parse mode to 5 when it is
/// constructed.
/// </summary>
internal sealed class SegmentSchema : EdiReader2
{
	public SegmentSchema(object owner, object context) : base(owner, context)
	{
		SetParseMode(5);
	}

}

}
namespace Archiving
{

/// <summary>
/// Translator specialisation that pins the inherited component type to 4, both when it is
/// constructed and after every configuration reset.
/// </summary>
internal sealed class LoopSchema : EdiTranslator
{
	public LoopSchema(object owner, object context) : base(owner, context)
	{
		SetComponentType(4);
	}

	/// <summary>
	/// The base reset runs first and the component type is applied again afterwards, so a reset
	/// instance ends up with the same type as a freshly built one.
	/// </summary>
	public override void ResetConfiguration()
	{
		base.ResetConfiguration();
		SetComponentType(4);
	}

}

}
namespace Archiving
{

/// <summary>
/// Same pattern as SegmentSchema, but built on SegmentBase: the constructor only sets parse mode 5.
/// </summary>
internal sealed class SegmentSchemaRoot : SegmentBase
{
	public SegmentSchemaRoot(object owner, object context) : base(owner, context)
	{
		SetParseMode(5);
	}

}

}
namespace Archiving
{

using System;
using System.Collections.Generic;

/// <summary>
/// Node of the schema tree with an occurrence range, a numeric kind and an ordered child list. Kind
/// 1 is treated as a segment, kind 2 as a loop and kind 3 as a wildcard.
/// </summary>
internal class SchemaNode : ClaimBase
{

    /// <summary>
    /// Back link to the owning node, set by AddChild and null for a root or a node that has been
    /// Reset.
    /// </summary>
    private SchemaNode parent;

    /// <summary>
    /// Minimum and maximum occurrence counts; ValidateOccurrences treats a maximum of zero or less
    /// as having no upper limit.
    /// </summary>
    private int minOccurs;

    private int maxOccurs;

    /// <summary>
    /// Node kind checked by IsChildLoop (2), IsChildWildcard (3) and the error-code choices in
    /// ReportMissingRequired and ValidateOccurrences.
    /// </summary>
    private int nodeType;

    private bool marked;

    /// <summary>
    /// Starts at -1 and is only stored and returned here; no code in this class reads it for its
    /// own decisions.
    /// </summary>
    private int repeatIndex;

    /// <summary>
    /// Children keep their insertion order, and index-based accessors such as GetChild depend on
    /// that order.
    /// </summary>
    private IList<SchemaNode> children = new List<SchemaNode>();

    private string tagName = "";

    private string label = "";

    /// <summary>
    /// Defaults describe a required, non-repeating segment: kind 1, exactly one occurrence, no
    /// parent, unmarked, repeat index -1.
    /// </summary>
    public SchemaNode()
    {
        nodeType = 1;
        parent = null;
        this.minOccurs = 1;
        maxOccurs = 1;
        marked = false;
        repeatIndex = -1;
    }

    /// <summary>
    /// Restores the constructor defaults but takes the kind from the caller. It also empties the
    /// child list and both strings; the removed children keep their own parent links.
    /// </summary>
    public void Reset(int type)
    {
        children.Clear();
        tagName = "";
        label = "";
        parent = null;
        this.minOccurs = 1;
        maxOccurs = 1;
        marked = false;
        repeatIndex = -1;
        nodeType = type;
    }

    public int GetNodeType()
    {
        int result = nodeType;
        return result;
    }

    /// <summary>
    /// The base node has no name and returns an empty string, so the messages and ToString output
    /// of a plain SchemaNode show an empty name unless a subclass overrides this.
    /// </summary>
    public virtual string GetNodeName()
    {
        string result = "";
        return result;
    }

    public string GetTagName()
    {
        string result = tagName;
        return result;
    }

    public void SetTagName(string value)
    {
        tagName = value;
    }

    public int GetMinOccurs()
    {
        int result = this.minOccurs;
        return result;
    }

    public void SetMinOccurs(int value)
    {
        this.minOccurs = value;
    }

    public int GetMaxOccurs()
    {
        int result = maxOccurs;
        return result;
    }

    public void SetMaxOccurs(int value)
    {
        maxOccurs = value;
    }

    /// <summary>
    /// A minimum of zero or below makes the node optional; the default minimum of 1 makes it
    /// required.
    /// </summary>
    public bool IsOptional()
    {
        bool result = GetMinOccurs() <= 0;
        return result;
    }

    public bool IsMarked()
    {
        bool result = marked;
        return result;
    }

    public void SetMarked(bool value)
    {
        marked = value;
    }

    public int GetRepeatIndex()
    {
        int result = repeatIndex;
        return result;
    }

    public void SetRepeatIndex(int value)
    {
        repeatIndex = value;
    }

    public string GetLabel()
    {
        string result = label;
        return result;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public SchemaNode GetParent()
    {
        SchemaNode result = parent;
        return result;
    }

    protected internal void SetParent(SchemaNode value)
    {
        parent = value;
    }

    public int GetChildCount()
    {
        int result = children.Count;
        return result;
    }

    /// <summary>
    /// Sets the parent link before appending, so GetParent on the child points here as soon as it
    /// is in the list.
    /// </summary>
    public void AddChild(SchemaNode child)
    {
        child.SetParent(this);
        children.Add(child);
    }

    /// <summary>
    /// Uses the list indexer, so an index outside 0..GetChildCount()-1 throws rather than returning
    /// null.
    /// </summary>
    public SchemaNode GetChild(int index)
    {
        SchemaNode child = children[index];
        return child;
    }

    /// <summary>
    /// Unchecked casts: a child that is not of the requested subclass throws InvalidCastException,
    /// so callers test the kind first with IsChildLoop or IsChildWildcard.
    /// </summary>
    public ComplexElementDefinition GetChildAsLoop(int index)
    {
        ComplexElementDefinition child = (ComplexElementDefinition)(object)GetChild(index);
        return child;
    }

    public CompositeModelNode GetChildAsSegment(int index)
    {
        CompositeModelNode child = (CompositeModelNode)(object)GetChild(index);
        return child;
    }

    public WildcardNode GetChildAsWildcard(int index)
    {
        WildcardNode child = (WildcardNode)GetChild(index);
        return child;
    }

    /// <summary>
    /// The null test only covers a null child that was added to the list; an out-of-range index
    /// still throws inside GetChild.
    /// </summary>
    public bool IsChildLoop(int index)
    {
        SchemaNode child = GetChild(index);
        bool result = child != null && child.GetNodeType() == 2;
        return result;
    }

    public bool IsChildWildcard(int index)
    {
        SchemaNode child = GetChild(index);
        bool result = child != null && child.GetNodeType() == 3;
        return result;
    }

    /// <summary>
    /// Does nothing without a sink. Otherwise it builds a "required but not found" message and
    /// raises error 30 for a segment node (kind 1) or 31 for any other kind, passing along the
    /// position, segment text, line and column.
    /// </summary>
    public void ReportMissingRequired(ValidationSink sink, int position, string segment, int line, int column)
    {
        string message;
        bool test = sink is null;
        if (test)
        {
        }
        else
        {
            // Example: a loop whose tag name is "X" and whose node name is "ABC" gives "The loop X
            // with tag ABC is required, but was not found."; every kind other than 2 is worded as
            // a segment.
            message = "The " + (GetNodeType() == 2 ? "loop" : "segment") + " " + GetTagName() + " with tag " + GetNodeName() + " is required, but was not found.";
            test = EdiUtility.IsNullOrEmpty(segment);
            if (!test)
            {
                // The segment text is appended directly after the period, with no space in
                // between.
                message = message + "(Error processing segment: " + segment + ")";
            }
            test = GetNodeType() == 1;
            if (test)
            {
                sink.RaiseSegmentError(30, message, position, segment, "000", "3", "", 0, line, column);
            }
            else
            {
                sink.RaiseSegmentError(31, message, position, segment, "000", "I7", "", 0, line, column);
            }
        }
    }

    /// <summary>
    /// Reports at most one problem per call, and the maximum check wins over the minimum check. A
    /// maximum of zero or less turns the upper check off.
    /// </summary>
    public void ValidateOccurrences(ValidationSink sink, int count, int position, string segment, int line, int column)
    {
        string message;
        bool test = sink is null;
        if (test)
        {
        }
        else
        {
            message = (GetNodeType() == 2 ? "Loop" : "Segment") + " " + GetTagName();
            // The upper check fires only when count equals exactly max+1. With max 3, a count of 4
            // raises error 32, while 3 or 5 does not.
            test = GetMaxOccurs() > 0 && count == GetMaxOccurs() + 1;
            if (test)
            {
                message = message + " has more occurences that allowed by schema (" + GetMaxOccurs() + ")";
                sink.RaiseSegmentError(32, message, position, segment, "000", GetNodeType() == 2 ? "4" : "5", "", 0, line, column);
            }
            else
            {
                // The minimum is tested only when the maximum test did not fire. With min 2, a
                // count of 1 raises error 33, using a different code string for a loop than for a
                // segment.
                test = count < GetMinOccurs();
                if (test)
                {
                    message = message + " has fewer occurences that allowed by schema (" + GetMinOccurs() + ")";
                    sink.RaiseSegmentError(33, message, position, segment, "000", GetNodeType() == 2 ? "I7" : "I8", "", 0, line, column);
                }
            }
        }
    }

    /// <summary>
    /// Formats the node as name[min,max]; for example, an override returning "ABC" with min 0 and
    /// max 2 gives "ABC[0,2]".
    /// </summary>
    public override string ToString()
    {
        string result;
        result = GetNodeName() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
        return result;
    }

    /// <summary>
    /// The base node produces no element and returns null; subclasses that want to appear in the
    /// XML output override this.
    /// </summary>
    public virtual FeedNode BuildXmlElement()
    {
        FeedNode result = null;
        return result;
    }

    /// <summary>
    /// Adds each child's element in child order, so the XML output follows the same order as
    /// AddChild.
    /// </summary>
    protected internal void AppendXmlChildren(FeedNode element)
    {
        for (int index = 0; index < GetChildCount(); index++)
        {
            element.AddChild(GetChild(index).BuildXmlElement());
        }
    }
}

}
namespace Archiving
{

using System;
using System.Collections;

/// <summary>
/// Kind-3 node whose tag name is always "*". It takes its visible name from its first child and
/// writes itself to XML as a loop element.
/// </summary>
internal sealed class WildcardNode : SchemaNode
{
    public WildcardNode()
    {
        Reset(3);
        SetTagName("*");
    }

    /// <summary>
    /// The name comes from the first child. A wildcard first child is asked through its typed
    /// accessor, which can recurse down a chain of wildcards; any other first child is asked
    /// directly; with no children the name is "".
    /// </summary>
    public override string GetNodeName()
    {
        string result;
        // Example: a wildcard holding a wildcard that holds a node named "ABC" gives "ABC" through
        // two levels of this branch.
        bool test = GetChildCount() <= 0 || !IsChildWildcard(0);
        if (!test)
        {
            result = GetChildAsWildcard(0).GetNodeName();
        }
        else
        {
            test = GetChildCount() <= 0;
            if (!test)
            {
                result = GetChild(0).GetNodeName();
            }
            else
            {
                result = "";
            }
        }
        return result;
    }

    public override string ToString()
    {
        string result;
        // Same layout as the base ToString but wrapped in braces, for example "{ ABC[1,1] }".
        result = "{ " + GetNodeName() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
        return result;
    }

    /// <summary>
    /// Emits a "loop" element with name, minOccurs and maxOccurs attributes. The name attribute is
    /// the tag name "*", not the name borrowed from the child. Child elements are then appended in
    /// order.
    /// </summary>
    public override FeedNode BuildXmlElement()
    {
        ObjectList attributes = new ObjectList();
        attributes.Add(XmlFactory.CreateAttribute("name", GetTagName()));
        attributes.Add(XmlFactory.CreateNumericAttribute("minOccurs", GetMinOccurs()));
        attributes.Add(XmlFactory.CreateNumericAttribute("maxOccurs", GetMaxOccurs()));
        FeedNode element = XmlFactory.CreateElement("loop", attributes, "");
        AppendXmlChildren(element);
        FeedNode result = element;
        return result;
    }
}

}
namespace Archiving
{

using System;
using System.Collections;
using System.Text;

/// <summary>
/// Read-only view of a disposition-notification reply. It holds the raw headers and body, the first
/// text part, the disposition part, and values taken from the disposition part's headers.
/// </summary>
internal sealed class MimeMessage : ClaimBase
{

    /// <summary>
    /// Text of the first message/disposition-notification part; GetPlainText returns this field,
    /// and its lines are parsed as headers to fill receivedMic and originalMessageId.
    /// </summary>
    private string dispositionNotification = "";

    private string humanReadable = "";

    private string receivedMic = "";

    private string originalMessageId = "";

    /// <summary>
    /// Raw header text. After decoding it holds the headers as re-emitted by the parser, not
    /// necessarily the text that was passed in.
    /// </summary>
    private string contentTypeHeader = "";

    private byte[] bodyData = NewLine2.EmptyBytes;

    private string contentName = "";

    private bool isSigned = false;

    private string protocol = "";

    /// <summary>
    /// Parsed header entries that GetPartCount and the current-part accessors walk through
    /// headerIndex.
    /// </summary>
    private ObjectList headerList = new ObjectList();

    /// <summary>
    /// Cursor into headerList; any value outside 0..Count-1 makes the current-part getters return
    /// "".
    /// </summary>
    private int headerIndex = 0;

    public MimeMessage()
    {
    }

    /// <summary>
    /// Public entry point that always decodes: it delegates with decode set to true.
    /// </summary>
    public MimeMessage(string headers, byte[] body) : this(headers, body, true)
    {
    }

    /// <summary>
    /// With decode false the parse still runs; only the Content-Encoding decompression step is
    /// skipped.
    /// </summary>
    internal MimeMessage(string headers, byte[] body, bool decode)
    {
        ObjectList headerItems;
        AttachmentItem header;
        MemoryOutputStream output;
        MimeMessage2 message;
        string contentType;
        ObjectList parameters;
        ContentTypeParser parameter;
        MimePart part;
        ObjectList mdnHeaders;
        string messageId;
        int start, end;
        // Decompression is attempted only when decoding is requested, headers are present and a
        // Content-Encoding header exists.
        bool skip = !decode || ByteConverter.IsNullOrEmpty(headers);
        if (!skip)
        {
            headerItems = new ObjectList();
            MimeHeaderUtil.ParseHeaders(headerItems, headers);
            header = MimeHeaderUtil.FindHeader(headerItems, "Content-Encoding");
            skip = header == null;
            if (!skip)
            {
                output = new MemoryOutputStream();
                // If decompression fails, the original body and headers are kept unchanged and
                // parsing goes ahead on them.
                skip = !As2Sender2.DecompressGzip(body, header.GetValue(), output);
                if (!skip)
                {
                    body = output.ToArray();
                    // After a successful decompression the Content-Encoding header is removed and
                    // Content-Length is rewritten to the new size, so the re-formatted headers
                    // describe the plain body.
                    headerItems.RemoveItem(header);
                    header = MimeHeaderUtil.FindHeader(headerItems, "Content-Length");
                    skip = header == null;
                    if (!skip)
                    {
                        header.SetValue(body.Length + "");
                    }
                    headers = MimeHeaderUtil.FormatHeaders(headerItems);
                }
            }
        }
        contentTypeHeader = headers;
        bodyData = body;
        // The parser gets the possibly rewritten headers and body, and its own header output then
        // replaces contentTypeHeader.
        message = new MimeMessage2(null, new object());
        message.SetHeaders(contentTypeHeader);
        message.SetBody(bodyData);
        message.Parse();
        contentTypeHeader = message.GetHeaders();
        headerList.Clear();
        headerList.AddRange(message.GetHeaderList());
        // Signed is detected by a case-insensitive search for "multipart/signed" anywhere in the
        // header text, not just in the Content-Type value.
        isSigned = !(contentTypeHeader.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) == -1);
        skip = !isSigned;
        if (!skip)
        {
            protocol = "";
            headerItems = new ObjectList();
            MimeHeaderUtil.ParseHeaders(headerItems, contentTypeHeader);
            contentType = CmsEncoder.GetHeaderValue(headerItems, "Content-Type");
            // Keeps the text after the first ';'. If there is no ';', IndexOf returns -1, the
            // start becomes 0 and the whole value is parsed as parameters.
            contentType = ByteConverter.Substring(contentType, contentType.IndexOf(";", StringComparison.Ordinal) + 1);
            parameters = ContentTypeParser.ParseParameters(contentType);
            // Every parameter is scanned with no break, so if "protocol" appears more than once
            // the last value wins.
            for (int index = 0; index < parameters.Count; index++)
            {
                parameter = (ContentTypeParser)parameters[index];
                skip = !parameter.NameEquals("protocol");
                if (!skip)
                {
                    protocol = parameter.GetValue();
                }
            }
            // For a signed message the parser is reloaded with the first part's headers and body,
            // so the part loops below look inside the signed content instead of at the outer
            // signature envelope.
            message.DecodePart(0);
            part = message.GetPart(0);
            message.SetHeaders(part.GetHeaders());
            message.SetBody(part.GetBody());
            message.Parse();
        }
        // All parts are decoded before they are searched, so the body text read below is the
        // decoded form.
        for (int index = 0; index < message.GetParts().Count; index++)
        {
            message.DecodePart(index);
        }
        // Only the first part whose content type starts with "text/" is kept; any later text parts
        // are ignored.
        for (int index = 0; index < message.GetParts().Count; index++)
        {
            skip = !message.GetPart(index).GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal);
            if (!skip)
            {
                humanReadable = ByteConverter.ToText(message.GetPart(index).GetBody());
                break;
            }
        }
        // Only the first part whose type is exactly message/disposition-notification
        // (case-insensitive) is kept; without such a part the field stays "" and the header
        // lookups below work on empty text.
        for (int index = 0; index < message.GetParts().Count; index++)
        {
            skip = !message.GetPart(index).GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification");
            if (!skip)
            {
                dispositionNotification = ByteConverter.ToText(message.GetPart(index).GetBody());
                break;
            }
        }
        // The disposition text is parsed as a header block, which supplies the received MIC and
        // the original message ID.
        mdnHeaders = new ObjectList();
        MimeHeaderUtil.ParseHeaders(mdnHeaders, dispositionNotification);
        receivedMic = CmsEncoder.GetHeaderValue(mdnHeaders, "Received-Content-MIC");
        messageId = CmsEncoder.GetHeaderValue(mdnHeaders, "Original-Message-ID");
        start = 0;
        end = messageId.Length;
        // A leading '<' moves the start of the extracted message ID one character forward.
        skip = !messageId.StartsWith("<", StringComparison.Ordinal);
        if (!skip)
        {
            start++;
        }
        skip = !messageId.StartsWith("<", StringComparison.Ordinal);
        if (!skip)
        {
            end--;
        }
        originalMessageId = ByteConverter.Substring(messageId, start, end);
    }

    /// <summary>
    /// Builds the object from values already known and skips the MIME parse; only the header list
    /// is filled, from the supplied header text.
    /// </summary>
    public MimeMessage(string headers, byte[] body, string disposition, string readable, string mic)
    {
        contentTypeHeader = headers;
        bodyData = body;
        dispositionNotification = disposition;
        humanReadable = readable;
        receivedMic = mic;
        LoadHeaderList();
    }

    public string GetContentTypeHeader()
    {
        string result = contentTypeHeader;
        return result;
    }

    public void SetContentTypeHeader(string value)
    {
        contentTypeHeader = value;
    }

    public byte[] GetBody()
    {
        byte[] result = bodyData;
        return result;
    }

    public void SetBody(byte[] value)
    {
        bodyData = value;
    }

    /// <summary>
    /// Returns the disposition-notification text, not the human-readable part.
    /// </summary>
    public string GetPlainText()
    {
        string result = dispositionNotification;
        return result;
    }

    public string GetHumanReadable()
    {
        string result = humanReadable;
        return result;
    }

    public string GetOriginalMessageId()
    {
        string result = originalMessageId;
        return result;
    }

    public string GetReceivedMic()
    {
        string result = receivedMic;
        return result;
    }

    public bool IsMultipartSigned()
    {
        bool result = isSigned;
        return result;
    }

    public string GetProtocolType()
    {
        string result = protocol;
        return result;
    }

    public void SetContentName(string value)
    {
        contentName = value;
    }

    public string GetContentName()
    {
        string result = contentName;
        return result;
    }

    /// <summary>
    /// Counts parsed header entries, which is the range that SetPartIndex is meant to move through.
    /// </summary>
    public int GetPartCount()
    {
        int result = headerList.Count;
        return result;
    }

    public int GetPartIndex()
    {
        int result = headerIndex;
        return result;
    }

    public void SetPartIndex(int value)
    {
        headerIndex = value;
    }

    /// <summary>
    /// Returns the name of the header entry at the cursor, or "" when the cursor is out of range;
    /// GetCurrentPartBody does the same for the value.
    /// </summary>
    public string GetCurrentPartName()
    {
        string result;
        bool outOfRange = headerIndex < 0 || !(headerIndex < headerList.Count);
        if (!outOfRange)
        {
            result = ((AttachmentItem)headerList[headerIndex]).GetName();
        }
        else
        {
            result = "";
        }
        return result;
    }

    public string GetCurrentPartBody()
    {
        string result;
        bool outOfRange = headerIndex < 0 || !(headerIndex < headerList.Count);
        if (!outOfRange)
        {
            result = ((AttachmentItem)headerList[headerIndex]).GetValue();
        }
        else
        {
            result = "";
        }
        return result;
    }

    /// <summary>
    /// Always empties the list first, so an empty or null header string leaves no entries behind.
    /// </summary>
    private void LoadHeaderList()
    {
        headerList.Clear();
        bool empty = ByteConverter.IsNullOrEmpty(contentTypeHeader);
        if (empty)
        {
        }
        else
        {
            MimeHeaderUtil.ParseHeaders(headerList, contentTypeHeader);
        }
    }
}

}
namespace Archiving
{

using System;

/// <summary>
/// MLLP endpoint. SendData wraps each outgoing block in start-block, end-block and EOL bytes, and
/// ProcessReceived turns incoming bytes back into blocks. With version 2 every block is answered or
/// awaited with a four-byte ACK or NAK frame. Events are forwarded to the owner when that owner is
/// a ProxyBase.
/// </summary>
internal sealed class MllpClient : ChannelCore
{

    // Filename used to store incoming data from the remote host (if any).
    private string outputFile = "";

    // Data destination used to store incoming data from the remote host (if any).
    private NativeStream outputStream = null;

    // Data output stream used to store incoming data from the remote host.
    private ByteBuffer outputData = new ByteBuffer();

    /// <summary>
    /// File writer opened when a received block begins and OutputFile is set without an
    /// OutputStream. It is closed and nulled at the end of the block, after a write failure, on
    /// receive timeout and on disconnect.
    /// </summary>
    private NativeStream outputWriter = null;

    // Buffer holding a partially received commit acknowledgement.
    private ByteBuffer ackBuffer = new ByteBuffer();

    // Filename used to read outgoing data (if any).
    private string inputFile = "";

    // Data source used to read outgoing data (if any).
    private NativeStream inputStream = null;

    // Data to be sent if no outgoing data stream or filename are specified.
    private byte[] inputData = AuthenticatorBase.EmptyBytes;

    // Version of the MLLP protocol to be used.
    private int version = 2;

    /*
	 * MLLP control characters.
	 * 
	 * Start Block = 0x0B (VT [vertical tab])
	 * End Block = 0x1C (FS [file separator])
	 * EOL/CR = 0x0D (CR [carriage return])
	 * ACK = 0x06 (ACK [acknowledge])
	 * NAK = 0x15 (NAK [negative acknowledge])
	 */
    private byte startBlock = 11;

    private byte endBlock = 28;

    private byte eol = 13;

    private byte ack = 6;

    private byte nak = 21;

    /// <summary>
    /// Set only by ProcessReceived when a complete ACK or NAK frame arrives, and cleared at the
    /// start of each SendData; SendData's version 2 wait loop polls them.
    /// </summary>
    private bool ackReceived = false;

    private bool nakReceived = false;

    // State machine for receiving data from the remote host.
    private int state = 0;

    // Byte counter for the current incoming data transfer.
    private int bytesReceived = -1;

    /// <summary>
    /// Absolute time in milliseconds by which the current block must finish; -1 or 0 disables the
    /// check in CheckTimeout.
    /// </summary>
    private long receiveDeadline = -1;

    /// <summary>
    /// Per-chunk timeout in seconds taken from the ReceiveTimeout setting; 0 means OnDataReceived
    /// never sets a deadline.
    /// </summary>
    private int receiveTimeout = 0;

    /// <summary>
    /// Messages whose level is above this value are dropped; the default 1 keeps INFO (1) and drops
    /// VERBOSE (2), while 0 drops both.
    /// </summary>
    private int logLevel = 1;

    /// <summary>
    /// Text forms of the control bytes, returned when a setting is read; each is replaced with
    /// whatever string the setter supplied.
    /// </summary>
    private string startBlockText = "0x0B";

    private string endBlockText = "0x1C";

    private string eolText = "0x0D";

    private string ackText = "0x06";

    private string nakText = "0x15";

    /// <summary>
    /// Owner cast to ProxyBase, or null, in which case every On* and Notify* forward does nothing.
    /// </summary>
    private ProxyBase listener = null;

    /// <summary>
    /// The owner is kept as a listener only when it is a ProxyBase; any other owner means events go
    /// nowhere.
    /// </summary>
    public MllpClient(object owner, object context) : base(owner, context)
    {
        bool isListener = owner is ProxyBase;
        if (isListener)
        {
            listener = (ProxyBase)owner;
        }
    }

    public string GetOutputFile()
    {
        string result = outputFile;
        return result;
    }

    public void SetOutputFile(string value)
    {
        outputFile = value;
    }

    public NativeStream GetOutputStream()
    {
        NativeStream result = outputStream;
        return result;
    }

    public void SetOutputStream(NativeStream value)
    {
        outputStream = value;
    }

    public byte[] GetOutputData()
    {
        byte[] result = outputData.ToArray();
        return result;
    }

    public string GetInputFilePath()
    {
        string result = inputFile;
        return result;
    }

    public void SetInputFilePath(string value)
    {
        inputFile = value;
    }

    public NativeStream GetInputStream()
    {
        NativeStream result = inputStream;
        return result;
    }

    public void SetInputStream(NativeStream value)
    {
        inputStream = value;
    }

    public byte[] GetInputData()
    {
        byte[] result = inputData;
        return result;
    }

    public void SetInputData(byte[] value)
    {
        inputData = value;
    }

    public int GetProtocolVersion()
    {
        int result = version;
        return result;
    }

    /// <summary>
    /// Only 1 and 2 are accepted; anything else throws EdiException 202 and leaves the current
    /// version unchanged.
    /// </summary>
    public void SetProtocolVersion(int value)
    {
        bool valid = value == 1 || value == 2;
        if (!valid)
        {
            throw new EdiException(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
        }
        version = value;
    }

    public long GetReceiveDeadline()
    {
        long result = receiveDeadline;
        return result;
    }

    /// <summary>
    /// Converts a relative number of seconds into an absolute deadline; for example, 30 seconds
    /// gives now + 30000 ms.
    /// </summary>
    public void SetReceiveTimeout(long seconds)
    {
        receiveDeadline = TimeUtil.CurrentTimeMillis() + seconds * 1000L;
    }

    /// <summary>
    /// Each named setting is read when the item is a get, returning its text, and written
    /// otherwise; names not listed here go to the base class, and a successful set returns "".
    /// </summary>
    protected internal override string ApplySetting(ConfigItem item)
    {
        string result;
        bool test = !item.NameEquals("StartBlockChar");
        if (!test)
        {
            test = !item.IsGet();
            if (!test)
            {
                return startBlockText;
            }
            // Only the low 8 bits of the integer are kept; for example, 0x10B becomes 0x0B, while
            // the stored text keeps what the caller supplied.
            startBlock = (byte)(item.GetIntValue() & 255);
            startBlockText = item.GetStringValue();
        }
        else
        {
            test = !item.NameEquals("EndBlockChar");
            if (!test)
            {
                test = !item.IsGet();
                if (!test)
                {
                    return endBlockText;
                }
                endBlock = (byte)(item.GetIntValue() & 255);
                endBlockText = item.GetStringValue();
            }
            else
            {
                test = !item.NameEquals("EOLChar");
                if (!test)
                {
                    test = !item.IsGet();
                    if (!test)
                    {
                        return eolText;
                    }
                    eol = (byte)(item.GetIntValue() & 255);
                    eolText = item.GetStringValue();
                }
                else
                {
                    test = !item.NameEquals("ACKChar");
                    if (!test)
                    {
                        test = !item.IsGet();
                        if (!test)
                        {
                            return ackText;
                        }
                        ack = (byte)(item.GetIntValue() & 255);
                        ackText = item.GetStringValue();
                    }
                    else
                    {
                        test = !item.NameEquals("NAKChar");
                        if (!test)
                        {
                            test = !item.IsGet();
                            if (!test)
                            {
                                return nakText;
                            }
                            nak = (byte)(item.GetIntValue() & 255);
                            nakText = item.GetStringValue();
                        }
                        else
                        {
                            test = !item.NameEquals("ReceiveTimeout");
                            if (!test)
                            {
                                test = !item.IsGet();
                                if (!test)
                                {
                                    return (receiveTimeout) + "";
                                }
                                receiveTimeout = item.GetIntValue();
                            }
                            else
                            {
                                test = !item.NameEquals("LogLevel");
                                if (!test)
                                {
                                    test = !item.IsGet();
                                    if (!test)
                                    {
                                        return (logLevel) + "";
                                    }
                                    logLevel = item.GetIntValue();
                                }
                                else
                                {
                                    // Unknown setting names are handed to the base implementation
                                    // and its result is returned unchanged.
                                    return base.ApplySetting(item);
                                }
                            }
                        }
                    }
                }
            }
        }
        result = "";
        return result;
    }

    /// <summary>
    /// Returns the client to its default state: version 2, the default control bytes and their
    /// text, no input or output sources, an empty in-memory output, receive state 0, no deadline
    /// and log level 1.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        inputStream = null;
        inputFile = "";
        inputData = AuthenticatorBase.EmptyBytes;
        version = 2;
        startBlock = 11;
        endBlock = 28;
        eol = 13;
        ack = 6;
        nak = 21;
        ackReceived = false;
        nakReceived = false;
        startBlockText = "0x0B";
        endBlockText = "0x1C";
        eolText = "0x0D";
        ackText = "0x06";
        nakText = "0x15";
        outputStream = null;
        outputFile = "";
        outputData.Clear();
        state = 0;
        bytesReceived = -1;
        receiveTimeout = 0;
        receiveDeadline = -1;
        logLevel = 1;
    }

    public void AssignInputStream(NativeStream value)
    {
        SetInputStream(value);
    }

    public void AssignOutputStream(NativeStream value)
    {
        SetOutputStream(value);
    }

    /// <summary>
    /// Sends one framed block and, with version 2, blocks until the peer replies. It throws 1117
    /// when not connected, 1120 if the connection drops while waiting, and 670 on a NAK.
    /// </summary>
    public void SendData()
    {
        object lockObject = null;
        bool lockTaken = false;
        bool test = IsConnected();
        if (!test)
        {
            throw new EdiException(1117, "Action impossible while not connected.");
        }
        // The acknowledgement flags are cleared before framing, so a reply left over from an
        // earlier block is not mistaken for the answer to this one.
        ackReceived = nakReceived = false;
        lockTaken = false;
        try
        {
            // Holds the SyncRoot monitor for the whole send and wait, and the finally block
            // releases it only if it was actually taken.
            System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
            base.ResetTransfer();
            ackBuffer.Clear();
            LogInfo("Beginning outgoing data transfer.");
            // The frame is the start block, then the payload, then end block and EOL. The payload
            // source is chosen in order: the input stream if set, otherwise the input file if its
            // path is not empty, otherwise InputData.
            byte[] frame = new byte[1];
            frame[0] = startBlock;
            WriteBytes(frame);
            test = GetInputStream() != null;
            if (test)
            {
                LogVerbose("Sending data from the input stream.");
                WriteStream(GetInputStream());
            }
            else
            {
                test = GetInputFilePath().Length > 0;
                if (test)
                {
                    LogVerbose("Sending data from the input file \"" + GetInputFilePath() + "\".");
                    WriteFile(GetInputFilePath());
                }
                else
                {
                    LogVerbose("Sending data from InputData (" + (inputData.Length) + " bytes).");
                    WriteBytes(GetInputData());
                }
            }
            frame = new byte[2];
            frame[0] = endBlock;
            frame[1] = eol;
            WriteBytes(frame);
            test = !(version == 2);
            if (!test)
            {
                LogInfo("MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
                // Keeps pumping events until ProcessReceived records an ACK or a NAK. The
                // connection is checked on every pass, so a dropped link ends the wait with an
                // exception.
                while (!ackReceived && !nakReceived)
                {
                    test = IsConnected();
                    if (!test)
                    {
                        throw new EdiException(1120, "Connection dropped by remote host.");
                    }
                    base.ProcessEvents();
                }
                LogInfo(ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
                test = nakReceived;
                if (test)
                {
                    throw new EdiException(670, "Negative commit acknowledgement (NAK) received from server.");
                }
            }
            LogInfo("Sent data successfully.");
        }
        finally
        {
            test = !lockTaken;
            if (!test)
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
    }

    /// <summary>
    /// Runs the base check, then abandons a block whose deadline has passed. It raises error 671,
    /// returns to state 0, clears the deadline and closes any open output file, swallowing close
    /// errors.
    /// </summary>
    internal override void CheckTimeout(int interval)
    {
        base.CheckTimeout(interval);
        bool expired = GetReceiveDeadline() > 0 && TimeUtil.CurrentTimeMillis() > GetReceiveDeadline();
        if (!expired)
        {
        }
        else
        {
            OnError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
            // Resetting to state 0 drops the partial frame, clears the deadline and closes an
            // open output file.
            state = 0;
            receiveDeadline = -1;
            if (outputWriter != null)
            {
                try
                {
                    outputWriter.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    outputWriter = null;
                }
            }
        }
    }

    /// <summary>
    /// Each arriving chunk pushes the deadline out by ReceiveTimeout seconds before it is parsed.
    /// Any exception from parsing is reported rather than thrown back to the caller.
    /// </summary>
    public override void OnDataReceived(byte[] data, bool last)
    {
        try
        {
            bool hasTimeout = receiveTimeout > 0;
            if (hasTimeout)
            {
                SetReceiveTimeout(receiveTimeout);
            }
            ProcessReceived(data);
        }
        catch (Exception ex)
        {
            ReportException(ex);
        }
    }

    /// <summary>
    /// Parses a chunk that may hold part of a block, one block, or several. State 0 looks for a
    /// start block, state 1 decides between an ACK/NAK frame and data, state 2 copies data up to
    /// the end block, and state 3 expects the EOL. The state carries over to the next chunk.
    /// </summary>
    private void ProcessReceived(byte[] data)
    {
        LogVerbose("Receiving " + data.Length + " bytes of data.");
        int position = 0;
        while (position < data.Length)
        {
            int found;
            byte[] skipped, header;
            int length;
            byte[] chunk;
            bool[] accept;
            bool test;
            switch (state)
            {
                case 0:
                    // Have not yet received the start block character.

                    // Find the start block character.
                    found = IndexOf(data, startBlock, position);
                    test = found == position;
                    if (!test)
                    {
                        // Bytes before the start block, or the whole rest of the chunk if there is
                        // no start block, are reported as error 671 and discarded.
                        skipped = found < 0 ? ByteConverter.CopyRange(data, position, data.Length - position) : ByteConverter.CopyRange(data, position, found - position);
                        OnError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ByteConverter.ToHexString(skipped) + ").");

                        LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ByteConverter.ToHexString(skipped) + ").");
                        // Without a start block the rest of the chunk is dropped, the deadline is
                        // cleared and the method returns with the state still at 0.
                        test = found < 0;
                        if (test)
                        {
                            receiveDeadline = -1;
                            return;
                        }
                    }
                    LogVerbose("Received a start block character.");
                    bytesReceived = 0;

                    // Clear the received data stream; we've received a valid start block
                    // character and are about to receive data.
                    outputData.Clear();
                    // A new start block discards the previous block's in-memory output and any
                    // partial frame, so GetOutputData only holds the latest block received into
                    // memory.
                    ackBuffer.Clear();

                    // Stay on the start block character.
                    position = found;

                    // Switch state machine to the next state.
                    state = 1;
                    break;
                case 1:
                    // Detect version 2 acknowledgements in the first 4 characters (they
                    // should not appear at any other stage of the message).

                    // Check to see that we have enough data to test if we've received a
                    // commit acknowledgement (4 bytes from the current position).
                    test = ackBuffer.GetLength() + data.Length - position >= 4;
                    // Frame detection needs four bytes counted from the start block, including
                    // bytes buffered from earlier chunks; with fewer, the rest is buffered and
                    // parsing waits for the next chunk.
                    if (!test)
                    {
                        // We don't have enough data in this receive buffer to detect if we've
                        // received a commit acknowledgement.
                        ackBuffer.Append(ByteConverter.CopyRange(data, position, data.Length - position));
                        position = data.Length;
                    }
                    else
                    {
                        // We have enough data to detect if we've received a commit acknowledgement.
                        // If we've buffered a partial commit acknowledgement in ackBuffer then
                        // combine it with the data received now.
                        test = ackBuffer.GetLength() > 0;
                        if (!test)
                        {
                        }
                        else
                        {
                            ackBuffer.Append(ByteConverter.CopyRange(data, position, data.Length - position));
                            // The buffered and new bytes are joined and data is replaced by the
                            // joined array, so the later states keep parsing that array from
                            // position 0. For example, 0B 06 buffered followed by 1C 0D arriving
                            // forms one ACK frame.
                            data = ackBuffer.ToArray();

                            // Clear the partial commit acknowledgement from the buffer.
                            ackBuffer.Clear();
                            position = 0;
                        }
                        // The four bytes are compared with start+ACK+end+EOL and with
                        // start+NAK+end+EOL; a match records the reply, notifies the listener and
                        // goes back to state 0 after skipping the frame.
                        header = ByteConverter.CopyRange(data, position, 4);
                        test = !ByteConverter.AreEqual(header, GetAckBytes());
                        if (!test)
                        {
                            ackReceived = true;
                            state = 0;
                            NotifyCommitAck(true);
                            position += 4;
                        }
                        else
                        {
                            test = !ByteConverter.AreEqual(header, GetNakBytes());
                            if (!test)
                            {
                                nakReceived = true;
                                state = 0;
                                NotifyCommitAck(false);
                                position += 4;
                            }
                            else
                            {
                                // Not a commit acknowledgement; proceed by signaling receipt of
                                // a new data transfer, and moving ourselves to the next state.
                                NotifyFileStart();
                                // A file is opened only when no output stream is set and a file
                                // name is; a stream always takes priority.
                                test = GetOutputStream() == null && GetOutputFile().Length > 0;
                                if (!test)
                                {
                                }
                                else
                                {
                                    outputWriter = new EdiWriter(GetOutputFile());
                                }

                                // Move past the start block character.
                                position += 1;

                                // Switch state machine to the next state.
                                state = 2;
                            }
                        }
                    }
                    break;
                case 2:
                    // Have received the start block character but haven't yet received the
                    // end block character.

                    // Find the end block character.
                    found = IndexOf(data, endBlock, position);

                    // If the end block was not found, read to the end of the buffer. Either
                    // way, make note of the number of bytes.
                    length = found < 0 ? data.Length - position : found - position;

                    // Copy data to the output immediately.
                    chunk = ByteConverter.CopyRange(data, position, length);

                    // Increment the number of bytes we've written to the output so far.
                    bytesReceived += length;
                    // bytesReceived is the running total for this block, so the listener gets the
                    // cumulative count along with each chunk.
                    LogVerbose("Received " + length + " bytes of data.");
                    NotifyDataChunk(bytesReceived, chunk);

                    // Send the copied data to the output. If the end block was found,
                    // this also closes the output file.
                    WriteReceived(chunk, found >= 0);
                    // Without an end block the state stays at 2 and the next chunk continues the
                    // same block.
                    test = found < 0;
                    if (!test)
                    {
                        LogVerbose("Received an end block character.");

                        // Switch state machine to the next state.
                        state = 3;
                    }

                    // Move past the end block character, or if we didn't find the end
                    // character, just move along to the end of the buffer.
                    position = found >= 0 ? found + 1 : data.Length;
                    break;
                case 3:
                    // The accept flag is a one-element array, so the listener can change it inside
                    // NotifyCommitOutcome; it starts true and becomes false when the EOL is
                    // missing.
                    accept = new bool[]{true};
                    // Have received the start block and end block characters, and now we're
                    // waiting for the EOL character.

                    // Check for a trailing EOL character.
                    test = data[position] == eol;
                    // The while condition guarantees a byte at the position, so an end block that
                    // ends a chunk leaves this check for the next chunk. A non-EOL byte is not
                    // consumed and is scanned again in state 0.
                    if (!test)
                    {
                        OnError(671, "An EOL character was not received immediately after the end block character.");
                        LogInfo("An EOL character was not received immediately after the end block character.");
                        accept = new bool[1];
                    }
                    else
                    {
                        // Move past the EOL character.
                        LogVerbose("Received an EOL character.");
                        position++;
                    }

                    // Events that occur at the end of the transfer.
                    NotifyEndOfBlock();
                    test = !(version == 2);
                    if (!test)
                    {
                        // For MLLP version 2, must now send an acknowledgement by default.
                        NotifyCommitOutcome(accept);
                        // The reply follows the accept flag after the listener has had its say;
                        // for example, a missing EOL sends a NAK unless the listener sets the flag
                        // back to true.
                        test = accept[0];
                        byte[] reply;
                        if (test)
                        {
                            LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                            reply = new byte[]{startBlock, ack, endBlock, eol};
                            SendBytes(reply);
                        }
                        else
                        {
                            LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                            reply = new byte[]{startBlock, nak, endBlock, eol};
                            SendBytes(reply);
                        }
                    }
                    LogInfo("Received data successfully.");

                    // Switch state machine back to start state.
                    state = 0;
                    break;
            }
        }
        // The deadline stays armed only while a block is unfinished, so CheckTimeout can fire only
        // in the middle of a block.
        bool idle = state == 0;
        if (idle)
        {
            receiveDeadline = -1;
        }
    }

    // Write received data to the specified output file or output stream, or
    // if neither has been specified, store in memory.
    private void WriteReceived(byte[] data, bool close)
    {
        Exception error;
        // Output goes to the first one available: the output stream, otherwise the open file
        // writer, otherwise the in-memory buffer. Only the file writer is closed here, and only
        // when close is true or a write fails.
        bool test = GetOutputStream() != null;
        if (test)
        {
            LogInfo("Writing received data to the output stream.");
            GetOutputStream().Write(data);
        }
        else
        {
            test = outputWriter != null;
            if (test)
            {
                try
                {
                    LogInfo("Writing received data to the output file \"" + GetOutputFile() + "\".");
                    outputWriter.Write(data);
                }
                catch (Exception ex)
                {
                    error = ex;
                    try
                    {
                        outputWriter.Close();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        outputWriter = null;
                    }
                    // A failed file write closes and drops the writer and then rethrows; the
                    // finally below then sees a null writer and does nothing more.
                    throw error;
                }
                finally
                {
                    // Closing on the end block means the next block opens a new writer on the same
                    // OutputFile.
                    test = close && outputWriter != null;
                    if (test)
                    {
                        try
                        {
                            outputWriter.Close();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            outputWriter = null;
                        }
                    }
                }
            }
            else
            {
                LogInfo("Writing received data to OutputData.");
                outputData.Append(data);
            }
        }
    }

    /// <summary>
    /// Logs the connection, then forwards it to the listener if there is one.
    /// </summary>
    public override void OnConnected(int code, string description)
    {
        LogInfo("Remote host connected.");
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireConnected(code, description);
        }
    }

    public override void OnStatus(string address, int code, string description, string detail)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireConnectionStatus(address, code, description);
        }
    }

    /// <summary>
    /// Error reports from the parser and timeout go only to the listener; with no listener they are
    /// dropped.
    /// </summary>
    public override void OnError(int code, string description)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireError(code, description);
        }
    }

    /// <summary>
    /// A disconnect in the middle of a block closes any open output file with error 672, returns
    /// the parser to state 0 and clears the deadline before the listener is told.
    /// </summary>
    public override void OnDisconnected(int code, string description)
    {
        base.OnDisconnected(code, description);
        LogInfo("Remote host disconnected.");
        bool test = state == 0;
        if (!test)
        {
            test = outputWriter != null;
            if (test)
            {
                OnError(672, "A network interruption forced the closure of the file stream.");
                try
                {
                    outputWriter.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    outputWriter = null;
                }
            }
            state = 0;
            receiveDeadline = -1;
        }
        test = listener != null;
        if (test)
        {
            listener.FireDisconnected(code, description);
        }
    }

    public override void OnLog(int level, string message, string logType)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireLog(level, message, logType);
        }
    }

    /// <summary>
    /// Tells the listener whether the peer's reply was an ACK (true) or a NAK (false).
    /// </summary>
    public void NotifyCommitAck(bool positive)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireCommitAck(positive);
        }
    }

    /// <summary>
    /// Passes the mutable accept flag to the listener so it can decide the version 2 reply.
    /// </summary>
    public void NotifyCommitOutcome(bool[] accept)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireCommitDecision(accept);
        }
    }

    public void NotifyFileStart()
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireStartTransfer();
        }
    }

    /// <summary>
    /// count is the running byte total for the block and chunk is only the newest slice.
    /// </summary>
    public void NotifyDataChunk(long count, byte[] chunk)
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireTransfer(count, chunk);
        }
    }

    public void NotifyEndOfBlock()
    {
        bool hasListener = listener != null;
        if (hasListener)
        {
            listener.FireEndTransfer();
        }
    }

    // Returns the index of the first occurrence of a byte at or after the given
    // position, or -1 if it does not occur.
    private int IndexOf(byte[] data, byte value, int start)
    {
        // Null, an empty array or a start at or past the end all give -1, the same result as a
        // byte that does not occur.
        bool invalid = data is null || data.Length == 0 || start >= data.Length;
        if (invalid)
        {
            return -1;
        }
        for (int index = start; index < data.Length; index++)
        {
            if (data[index] == value)
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Built from the current control bytes, so changes made through ApplySetting also change which
    /// frames count as ACK or NAK.
    /// </summary>
    private byte[] GetAckBytes()
    {
        byte[] result = new byte[]{startBlock, ack, endBlock, eol};
        return result;
    }

    private byte[] GetNakBytes()
    {
        byte[] result = new byte[]{startBlock, nak, endBlock, eol};
        return result;
    }

    private void LogInfo(string message)
    {
        Log(1, message, "INFO");
    }

    private void LogVerbose(string message)
    {
        Log(2, message, "VERBOSE");
    }

    /// <summary>
    /// Every log message, INFO or VERBOSE, passes through this level check before it is forwarded
    /// to the listener through OnLog.
    /// </summary>
    private void Log(int level, string message, string logType)
    {
        bool suppressed = level > logLevel;
        if (suppressed)
        {
            return;
        }

        OnLog(level, message, logType);
    }
}

}
