/*
 * Models EDI-style schema trees, reads and writes an XML delivery header, and holds plain value
 * records for MIME parts, errors, party roles and name/value pairs. SchemaNode3 nodes carry a
 * name, value, description and occurrence bounds. CompositeSchemaNode nests them, counts their
 * leaves, compares them deeply and turns them into an XML element tree. RnifDocumentBase parses a
 * header under a lock: ValidateContent copies fields into TextBuilder buffers, and BuildDocument
 * writes those buffers back out as indented XML through shared element helpers. The other classes
 * are mostly getters and setters around their fields.
 */
using System;
using System.Data;
using System.Net.Security;
using System.Security;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using com = System.Text.RegularExpressions;
using gce = System.Collections.Generic;
namespace DataProvider
{
  /// <summary>
  /// Base of the schema tree. GetKind tells node types apart, and kind 2 marks a composite.
  /// CountLeafNodes is supplied by each subclass.
  /// </summary>
  internal abstract class SchemaNode3 : BaseComponent
  {
    /// <summary>
    /// Both bounds start at 1, so a new node is required and occurs once until changed.
    /// </summary>
    public SchemaNode3()
    {
      this.minOccurs = 1;
      this.maxOccurs = 1;
    }

    /// <summary>
    /// Puts the node back into the state of a new one. The strings become empty rather than null,
    /// which EqualsNode relies on because it calls Equals on this node's own fields.
    /// </summary>
    public virtual void Reset()
    {
      this.minOccurs = 1;
      this.maxOccurs = 1;
      this.description = "";
      this.name = "";
      this.value = "";
    }

    public int GetMaxOccurs()
    {
      int result = this.maxOccurs;
      return result;
    }

    public void SetMaxOccurs(int count)
    {
      this.maxOccurs = count;
    }

    public int GetMinOccurs()
    {
      int result = this.minOccurs;
      return result;
    }

    public void SetMinOccurs(int count)
    {
      this.minOccurs = count;
    }

    public string GetName()
    {
      string result = this.name;
      return result;
    }

    public void SetName(string text)
    {
      this.name = text;
    }

    public string GetValue()
    {
      string result = this.value;
      return result;
    }

    public void SetValue(string text)
    {
      this.value = text;
    }

    public string GetDescription()
    {
      string result = this.description;
      return result;
    }

    public void SetDescription(string text)
    {
      this.description = text;
    }

    /// <summary>
    /// Returns true when minOccurs is 0 or below. AddNamedElement sets 0 for optional elements, so
    /// minOccurs 0 gives true and the default 1 gives false.
    /// </summary>
    public bool GetPath()
    {
      bool result = this.GetMinOccurs() <= 0;
      return result;
    }

    public abstract int GetKind();

    /// <summary>
    /// Compares name, value, both bounds and description. It does not compare kinds; the composite
    /// override adds that check. This node's strings must be non-null, because Equals is called on
    /// them.
    /// </summary>
    public virtual bool EqualsNode(SchemaNode3 other)
    {
      bool result = this.name.Equals(other.name) && this.value.Equals(other.value) && this.minOccurs == other.minOccurs && this.maxOccurs == other.maxOccurs && this.description.Equals(other.description);
      return result;
    }

    /// <summary>
    /// 2 is the kind that CompositeSchemaNode returns.
    /// </summary>
    public bool IsComposite()
    {
      bool result = this.GetKind() == 2;
      return result;
    }

    public abstract int CountLeafNodes();

    /// <summary>
    /// The base node has no XML form and returns null. CompositeSchemaNode adds whatever each child
    /// returns here.
    /// </summary>
    public virtual ElementDefinition BuildXmlElement()
    {
      ElementDefinition result = null;
      return result;
    }

    /// <summary>
    /// Copies the base state first, then the five node fields, reading the bounds through their
    /// getters.
    /// </summary>
    public virtual void CopyFrom(SchemaNode3 other)
    {
      base.CopyFrom(other);
      this.name = other.name;
      this.value = other.value;
      this.description = other.description;
      this.minOccurs = other.GetMinOccurs();
      this.maxOccurs = other.GetMaxOccurs();
    }

    private string name = "";

    private string value = "";

    private string description = "";

    private int minOccurs;

    private int maxOccurs;
  }

  /// <summary>
  /// Node with an ordered list of child schema nodes and a separate list of Component parts.
  /// Children count toward leaves, equality and the XML output; parts are only written and added to
  /// the XML.
  /// </summary>
  internal sealed class CompositeSchemaNode : SchemaNode3
  {
    public override int GetKind()
    {
      int result = 2;
      return result;
    }

    /// <summary>
    /// Adds up the leaf counts of all children recursively. The composite itself adds nothing, and
    /// an empty composite returns 0.
    /// </summary>
    public override int CountLeafNodes()
    {
      int num = 0;
      for (int i = 0; i < this.children.Count; i++)
      {
        SchemaNode3 child = (SchemaNode3)this.children[i];
        num += child.CountLeafNodes();
      }
      int result = num;
      return result;
    }

    /// <summary>
    /// Returns the child count. Inside this class a call to GetValue() resolves to this method, not
    /// to the base string getter.
    /// </summary>
    public int GetValue()
    {
      int count = this.children.Count;
      return count;
    }

    /// <summary>
    /// An index at or past the child count returns null instead of throwing.
    /// </summary>
    public SchemaNode3 GetChild(int index)
    {
      SchemaNode3 result = (index < this.children.Count) ? ((SchemaNode3)this.children[index]) : null;
      return result;
    }

    public void AddChild(SchemaNode3 child)
    {
      this.children.Add(child);
    }

    public void AddElement(int dataType, int minLength, int maxOccurs, bool optional)
    {
      this.AddNamedElement(dataType, minLength, maxOccurs, optional, "");
    }

    /// <summary>
    /// The new child's name is this node's name, a dot, and its 1-based position. The name is built
    /// before the child is added, so a composite named "N1" with two children names the new one
    /// "N1.3". minOccurs stays 1 unless optional is true, which sets it to 0.
    /// </summary>
    public void AddNamedElement(int dataType, int minLength, int maxOccurs, bool optional, string description)
    {
      SimpleNode element = new SimpleNode();
      element.SetName(string.Concat(new object[]
      {
        this.GetName(),
        '.',
        this.GetValue() + 1
      }));
      element.SetDataType(dataType);
      element.SetMinLength(minLength);
      element.SetMaxOccurs(maxOccurs);
      element.SetDescription(description);
      if (optional)
      {
        element.SetMinOccurs(0);
      }
      this.AddChild(element);
    }

    public void AddPart(Component part)
    {
      this.parts.Add(part);
    }

    public void SetParts(ItemList list)
    {
      this.parts = list;
    }

    /// <summary>
    /// Passes every argument unchanged to each part's Write, in list order. Child schema nodes are
    /// not written here.
    /// </summary>
    public void WriteParts(NullEdiFilter filter, int depth, string path, int line, int column, int options, ErrorSink errorSink)
    {
      for (int i = 0; i < this.parts.Count; i++)
      {
        Component part = (Component)this.parts[i];
        part.Write(filter, depth, path, line, column, options, errorSink);
      }
    }

    /// <summary>
    /// Equal only if the other node is kind 2, the base fields match, the child counts match, and
    /// each pair of children has the same kind and is EqualsNode-equal. The kind check runs first,
    /// so the cast below only happens for kind-2 nodes.
    /// </summary>
    public override bool EqualsNode(SchemaNode3 other)
    {
      bool result = other.GetKind() == 2 && base.EqualsNode(other);
      bool flag = result;
      if (flag)
      {
        CompositeSchemaNode otherComposite = (CompositeSchemaNode)other;
        ItemList list = this.children;
        ItemList otherList = otherComposite.children;
        // A null child list is treated as empty, so two composites with no children compare equal
        // on their lists.
        bool flag2 = list == null;
        if (flag2)
        {
          list = new ItemList();
        }
        bool flag3 = otherList == null;
        if (flag3)
        {
          otherList = new ItemList();
        }
        bool flag4 = list.Count == otherList.Count;
        if (flag4)
        {
          for (int i = 0; i < list.Count; i++)
          {
            SchemaNode3 node = (SchemaNode3)list[i];
            SchemaNode3 otherNode = (SchemaNode3)otherList[i];
            bool flag5 = node.GetKind() != otherNode.GetKind() || !node.EqualsNode(otherNode);
            if (flag5)
            {
              result = false;
              break;
            }
          }
        }
        else
        {
          result = false;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds a "cde" element with name, minOccurs and maxOccurs attributes. Each child's element
    /// is appended first, then the GetIsDirectory result of each part, in list order.
    /// </summary>
    public override ElementDefinition BuildXmlElement()
    {
      ItemList attributes = new ItemList();
      attributes.Add(NodeFactory.CreateAttribute("name", this.GetName()));
      attributes.Add(NodeFactory.CreateIntAttribute("minOccurs", this.GetMinOccurs()));
      attributes.Add(NodeFactory.CreateIntAttribute("maxOccurs", this.GetMaxOccurs()));
      ElementDefinition element = NodeFactory.CreateNode("cde", attributes, "");
      for (int i = 0; i < this.GetValue(); i++)
      {
        SchemaNode3 child = this.GetChild(i);
        element.AddChild(child.BuildXmlElement());
      }
      for (int i = 0; i < this.parts.Count; i++)
      {
        Component part = (Component)this.parts[i];
        element.AddChild(part.GetIsDirectory());
      }
      ElementDefinition result = element;
      return result;
    }

    /// <summary>
    /// This is an overload, not an override. A call through a SchemaNode3-typed reference runs the
    /// base version, which leaves both lists alone. Here both lists are cleared first, so this
    /// node's entries are replaced, not merged.
    /// </summary>
    public void CopyFrom(CompositeSchemaNode other)
    {
      base.CopyFrom(other);
      this.children.Clear();
      this.parts.Clear();
      for (int i = 0; i < other.children.Count; i++)
      {
        this.children.Add(other.children[i]);
      }
      for (int i = 0; i < other.parts.Count; i++)
      {
        this.parts.Add(other.parts[i]);
      }
    }

    private ItemList children = new ItemList();

    private ItemList parts = new ItemList();
  }

  /// <summary>
  /// XML header parser and writer. StartProcessing feeds text to the MarkupParser base and calls
  /// ValidateContent to fill field buffers. BuildDocument turns the buffers back into XML with the
  /// Write* helpers. headerName is used only in error messages for missing fields.
  /// </summary>
  internal abstract class RnifDocumentBase : MarkupParser
  {
    public RnifDocumentBase(object owner, string headerName) : base(null, owner)
    {
      this.headerName = headerName;
    }

    protected internal abstract string BuildDocument();

    protected internal virtual void OnBeforeWrite()
    {
    }

    protected internal abstract void ValidateContent();

    /// <summary>
    /// Returns the version after checking it. Only 0 and 1 pass, and the field starts at 1.
    /// </summary>
    protected internal int GetDisableEntityEvent()
    {
      this.ValidateVersion();
      int result = this.version;
      return result;
    }

    private void ValidateVersion()
    {
      // Any value outside 0..1 raises ArchiveException 3004.
      bool flag = this.version < 0 || this.version >= 2;
      if (flag)
      {
        throw new ArchiveException(3004, "Invalid RNIF version value.");
      }
    }

    /// <summary>
    /// Runs under the SyncRoot lock. Closes any previous document, turns on DOM building, records
    /// and parses the text, then has ValidateContent read the fields. hasContent is cleared last,
    /// so values read from the input do not count as caller-set. WriteText sets the flag again.
    /// </summary>
    public void StartProcessing(string text, bool reset)
    {
      object obj = this.SyncRoot;
      bool flag = false;
      try
      {
        // The ref flag records whether the lock was taken, so finally releases it only in that
        // case.
        Monitor.Enter(obj, ref flag);
        this.CloseDocument();
        this.SetBuildDom(true);
        this.currentTag = text;
        this.AppendText(text);
        this.ValidateContent();
        bool flag2 = reset;
        if (flag2)
        {
          this.ResetState();
        }
        this.hasContent = false;
      }
      finally
      {
        bool flag3 = flag;
        if (flag3)
        {
          Monitor.Exit(obj);
        }
      }
    }

    /// <summary>
    /// When the path is present, it is passed to ValidateXPath and the method returns true. A
    /// missing optional path returns false. A missing required path throws ArchiveException 3007,
    /// for example: Delivery header is missing the required field "domain". The lock is released in
    /// finally on every path.
    /// </summary>
    protected internal bool TryReadField(string path, bool required)
    {
      object obj = this.SyncRoot;
      bool result;
      bool flag = false;
      try
      {
        Monitor.Enter(obj, ref flag);
        bool flag2 = this.IsNodeAvailable(path);
        if (flag2)
        {
          this.ValidateXPath(path);
          result = true;
          return result;
        }
        bool flag3 = !required;
        if (flag3)
        {
          result = false;
          return result;
        }
        string text = this.headerName + " header is missing the required field \"" + path + "\".";
        throw new ArchiveException(3007, text);
      }
      finally
      {
        bool flag4 = flag;
        if (flag4)
        {
          Monitor.Exit(obj);
        }
      }
    }

    protected internal void WriteField(TextBuilder target, string path, bool required)
    {
      // Found fields give the node content and optional missing ones give an empty string. A
      // required missing field throws before the target changes.
      target.SetText(this.TryReadField(path, required) ? this.GetNodeContent() : "");
    }

    /// <summary>
    /// After reading the field, also requires returnPath to exist. ValidateContent and ReadPartner
    /// pass ".." or "../.." here.
    /// </summary>
    protected internal void WriteFieldWithCheck(TextBuilder target, string path, string returnPath, bool required)
    {
      this.WriteField(target, path, required);
      this.TryReadField(returnPath, true);
    }

    /// <summary>
    /// Only writes made through this method set hasContent. Field reads in WriteField call SetText
    /// directly.
    /// </summary>
    protected internal void WriteText(TextBuilder target, string text)
    {
      target.SetText(text);
      this.hasContent = true;
    }

    protected internal void WriteBoolean(TextBuilder target, bool flag)
    {
      this.WriteText(target, flag ? "Yes" : "No");
    }

    protected internal void WriteStartElement(TextBuilder output, string tag, int indent, bool newLine)
    {
      this.WriteStartElementWithAttribute(output, tag, "", indent, newLine);
    }

    /// <summary>
    /// Indents two spaces per level. Attributes follow a single space only when non-empty, and CRLF
    /// follows '&gt;' when newLine is set. For example, indent 2, tag "Value", no attributes and no
    /// newline give "    &lt;Value&gt;".
    /// </summary>
    protected internal void WriteStartElementWithAttribute(TextBuilder output, string tag, string attributes, int indent, bool newLine)
    {
      for (int i = 0; i < indent; i++)
      {
        output.Append("  ");
      }
      output.Append("<" + tag);
      bool flag = this.GetLength(attributes) > 0;
      if (flag)
      {
        output.Append(" " + attributes);
      }
      output.Append(">" + (newLine ? "\r\n" : ""));
    }

    protected internal void WriteEndElement(TextBuilder output, string tag, int indent)
    {
      // The end tag gets a trailing CRLF only when indent is above 0, so the root's closing tag at
      // level 0 ends the text without one.
      this.WriteEndTag(output, tag, indent, indent > 0);
    }

    protected internal void WriteEndTag(TextBuilder output, string tag, int indent, bool newLine)
    {
      for (int i = 0; i < indent; i++)
      {
        output.Append("  ");
      }
      output.Append("</" + tag + ">");
      bool flag = newLine;
      if (flag)
      {
        output.Append("\r\n");
      }
    }

    protected internal void WriteChildElement(TextBuilder output, string tag, TextBuilder content, int indent)
    {
      this.WriteElement(output, tag, content.GetText(), indent);
    }

    protected internal void WriteElement(TextBuilder output, string tag, string content, int indent)
    {
      this.WriteSimpleElement(output, tag, "", content, indent);
    }

    /// <summary>
    /// Content is XML-escaped with SecurityElement.Escape. The end tag is written with indent 0 so
    /// it stays on the same line, followed by CRLF. At indent 3 the result is "
    /// &lt;tag&gt;text&lt;/tag&gt;" and a line break.
    /// </summary>
    protected internal void WriteSimpleElement(TextBuilder output, string tag, string attributes, string content, int indent)
    {
      this.WriteStartElementWithAttribute(output, tag, attributes, indent, false);
      output.Append(SecurityElement.Escape(content));
      this.WriteEndTag(output, tag, 0, true);
    }

    protected internal void WriteNestedElement(TextBuilder output, string outerTag, string innerTag, TextBuilder content, int indent)
    {
      this.WriteComplexElement(output, outerTag, innerTag, "", content, indent);
    }

    /// <summary>
    /// Writes the outer start tag on its own line, the inner element one level deeper on a single
    /// line, then the outer end tag back at the outer level.
    /// </summary>
    protected internal void WriteComplexElement(TextBuilder output, string outerTag, string innerTag, string attributes, TextBuilder content, int indent)
    {
      this.WriteStartElement(output, outerTag, indent, true);
      this.WriteSimpleElement(output, innerTag, attributes, content.GetText(), indent + 1);
      this.WriteEndElement(output, outerTag, indent);
    }

    /// <summary>
    /// Holds the text most recently passed to StartProcessing.
    /// </summary>
    protected internal string currentTag = "";

    /// <summary>
    /// True once WriteText has run since the last StartProcessing call.
    /// </summary>
    protected internal bool hasContent = false;

    private string headerName = "";

    /// <summary>
    /// Starts at 1; ValidateVersion accepts only 0 or 1.
    /// </summary>
    private int version = 1;
  }

  /// <summary>
  /// Header document with ten TextBuilder fields. ValidateContent fills them from parsed XML, the
  /// setters fill them directly, and BuildDocument writes them in a fixed element order.
  /// </summary>
  internal sealed class DeliveryHeaderDocument : RnifDocumentBase
  {
    /// <summary>
    /// Defaults are loaded as soon as the document is constructed.
    /// </summary>
    public DeliveryHeaderDocument(object owner) : base(owner, "Delivery")
    {
      this.GetPreserveWhitespace();
    }

    /// <summary>
    /// Loads defaults: secure transport "Yes", both domains "DUNS", and every other field empty. An
    /// ArchiveException raised while setting these is swallowed, and ResetState runs whether or not
    /// one was raised.
    /// </summary>
    protected internal void GetPreserveWhitespace()
    {
      try
      {
        this.SetTreatEntityAsText(true);
        this.SetTimestamp("");
        this.SetReceiverId("DUNS");
        this.AddNamespace("");
        this.SetReceiverLocation("");
        this.Ignore("DUNS");
        this.SetSenderGlobal("");
        this.SetSenderLocation("");
        this.SetTrackingId("");
      }
      catch (ArchiveException)
      {
      }
      finally
      {
        this.ResetState();
      }
    }

    /// <summary>
    /// Both domains are forced to "DUNS" before writing, replacing any value set earlier. The XML
    /// declaration and DOCTYPE are written only while includeHeader is true; it starts true.
    /// </summary>
    protected internal override string BuildDocument()
    {
      TextBuilder output = new TextBuilder();
      this.WriteText(this.receiverDomain, "DUNS");
      this.WriteText(this.senderDomain, "DUNS");
      bool flag = this.includeHeader;
      if (flag)
      {
        output.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
        output.Append("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
      }
      this.WriteStartElement(output, "DeliveryHeader", 0, true);
      this.WriteNestedElement(output, "isSecureTransportRequired", "AffirmationIndicator", this.secureTransport, 2);
      this.WriteNestedElement(output, "messageDateTime", "DateTimeStamp", this.timestamp, 1);
      this.WritePartner("messageReceiverIdentification", output, this.receiverDomain, this.receiverGlobalId, this.receiverLocation);
      this.WritePartner("messageSenderIdentification", output, this.senderDomain, this.senderGlobalId, this.senderLocation);
      this.WriteNestedElement(output, "messageTrackingID", "InstanceIdentifier", this.trackingId, 1);
      this.WriteEndElement(output, "DeliveryHeader", 0);
      return output.GetText();
    }

    /// <summary>
    /// Writes one partner block. The domain element is written only for a non-empty domain, and
    /// BuildDocument has just set both domains to "DUNS". freeFormText supplies the attribute
    /// string of the inner FreeFormText tag. GlobalBusinessIdentifier is always written, and
    /// locationID only when a location is set.
    /// </summary>
    private void WritePartner(string tag, TextBuilder output, TextBuilder domain, TextBuilder globalId, TextBuilder location)
    {
      this.WriteStartElement(output, tag, 1, true);
      this.WriteStartElement(output, "PartnerIdentification", 2, true);
      bool flag = domain.GetLength() > 0;
      if (flag)
      {
        this.WriteComplexElement(output, "domain", "FreeFormText", this.freeFormText.GetText(), domain, 3);
      }
      this.WriteChildElement(output, "GlobalBusinessIdentifier", globalId, 3);
      flag = location.GetLength() > 0;
      if (flag)
      {
        this.WriteNestedElement(output, "locationID", "Value", location, 3);
      }
      this.WriteEndElement(output, "PartnerIdentification", 2);
      this.WriteEndElement(output, tag, 1);
    }

    /// <summary>
    /// Reads the fields in document order, because ReadPartner uses relative paths after its first
    /// call. A domain other than "DUNS" for either partner throws ArchiveException 3008.
    /// </summary>
    protected internal override void ValidateContent()
    {
      this.WriteField(this.secureTransport, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
      this.WriteFieldWithCheck(this.timestamp, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
      this.ReadPartner("messageReceiverIdentification", this.receiverDomain, this.receiverGlobalId, this.receiverLocation);
      bool flag = this.receiverDomain.Matches("DUNS");
      if (!flag)
      {
        throw new ArchiveException(3008, "Unknown value for message receiver domain.");
      }
      this.ReadPartner("messageSenderIdentification", this.senderDomain, this.senderGlobalId, this.senderLocation);
      flag = this.senderDomain.Matches("DUNS");
      if (!flag)
      {
        throw new ArchiveException(3008, "Unknown value for message sender domain.");
      }
      this.WriteField(this.trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
    }

    /// <summary>
    /// The domain and locationID blocks are optional. A missing domain defaults to "DUNS", and a
    /// missing location leaves the buffer unchanged. GlobalBusinessIdentifier and the final "../.."
    /// are required and throw ArchiveException 3007 if absent.
    /// </summary>
    private void ReadPartner(string tag, TextBuilder domain, TextBuilder globalId, TextBuilder location)
    {
      this.TryReadField(tag + "/PartnerIdentification", true);
      bool flag = this.TryReadField("domain", false);
      if (flag)
      {
        this.WriteFieldWithCheck(domain, "FreeFormText/", "../..", true);
      }
      else
      {
        domain.SetText("DUNS");
      }
      this.WriteFieldWithCheck(globalId, "GlobalBusinessIdentifier", "..", true);
      flag = this.TryReadField("locationID", false);
      if (flag)
      {
        this.WriteFieldWithCheck(location, "Value/", "../..", true);
      }
      this.TryReadField("../..", true);
    }

    /// <summary>
    /// The stored text becomes the attribute string of each FreeFormText element written by
    /// WritePartner.
    /// </summary>
    public void SetFreeFormText(string text)
    {
      this.WriteText(this.freeFormText, text);
    }

    public void SetIncludeHeader(bool include)
    {
      this.includeHeader = include;
    }

    public void SetTimestamp(string text)
    {
      this.WriteText(this.timestamp, text);
    }

    /// <summary>
    /// Despite its name, this stores the receiver's global identifier.
    /// </summary>
    public void AddNamespace(string text)
    {
      this.WriteText(this.receiverGlobalId, text);
    }

    public void SetReceiverId(string text)
    {
      this.WriteText(this.receiverDomain, text);
    }

    public void SetReceiverLocation(string text)
    {
      this.WriteText(this.receiverLocation, text);
    }

    public void SetSenderGlobal(string text)
    {
      this.WriteText(this.senderGlobalId, text);
    }

    /// <summary>
    /// Stores the sender domain, although BuildDocument overwrites it with "DUNS".
    /// </summary>
    public void Ignore(string text)
    {
      this.WriteText(this.senderDomain, text);
    }

    public void SetSenderLocation(string text)
    {
      this.WriteText(this.senderLocation, text);
    }

    public void SetTrackingId(string text)
    {
      this.WriteText(this.trackingId, text);
    }

    /// <summary>
    /// Stores "Yes" or "No" as the secure transport indicator.
    /// </summary>
    public void SetTreatEntityAsText(bool required)
    {
      this.WriteBoolean(this.secureTransport, required);
    }

    private TextBuilder freeFormText = new TextBuilder();

    private TextBuilder secureTransport = new TextBuilder();

    private TextBuilder timestamp = new TextBuilder();

    private TextBuilder receiverDomain = new TextBuilder();

    private TextBuilder receiverGlobalId = new TextBuilder();

    private TextBuilder receiverLocation = new TextBuilder();

    private TextBuilder senderDomain = new TextBuilder();

    private TextBuilder senderGlobalId = new TextBuilder();

    private TextBuilder senderLocation = new TextBuilder();

    private TextBuilder trackingId = new TextBuilder();

    private bool includeHeader = true;
  }

  /// <summary>
  /// Settings for one MIME part, with defaults of content type application/edi-x12 and file name
  /// rfc1767.edi. Most setters also turn enabled back on.
  /// </summary>
  internal sealed class MimePart3 : BaseComponent
  {
    public MimePart3()
    {
    }

    public void SetContent(byte[] data)
    {
      this.SetEnabled(true);
      this.content = data;
    }

    /// <summary>
    /// Parses the value into facts and keeps the value of a "charset" key; if several are present,
    /// the last one wins. When none is present, the earlier charset stays.
    /// </summary>
    public void SetContentType(string type)
    {
      this.SetEnabled(true);
      this.contentType = type;
      ItemList facts = MlstFact.ParseFacts(type);
      for (int i = 0; i < facts.Count; i++)
      {
        MlstFact fact = (MlstFact)facts[i];
        bool flag = fact.KeyMatches("charset");
        if (flag)
        {
          this.charset = fact.GetValue();
        }
      }
    }

    public string GetAddress()
    {
      string result = this.address;
      return result;
    }

    public void SetAddress(string text)
    {
      this.address = text;
    }

    public string GetMimeVersion()
    {
      string result = this.mimeVersion;
      return result;
    }

    public void SetMimeVersion(string text)
    {
      this.SetEnabled(true);
      this.mimeVersion = text;
    }

    /// <summary>
    /// Stores the path as the content type header and takes the file name from it through
    /// FileHandle. SetRawContentType stores text without touching the file name.
    /// </summary>
    public void SetContentTypeHeader(string path)
    {
      this.SetEnabled(true);
      this.contentTypeHeader = path;
      this.ParseFileName(new FileHandle(path).GetFileName());
    }

    public void SetRawContentType(string text)
    {
      this.SetEnabled(true);
      this.contentTypeHeader = text;
    }

    public void SetContentDescription(string text)
    {
      this.SetEnabled(true);
      this.contentDescription = text;
    }

    public StreamWrapper GetPath()
    {
      StreamWrapper result = this.stream;
      return result;
    }

    /// <summary>
    /// Returns the file name, not a flag.
    /// </summary>
    public string IsEnabled()
    {
      string result = this.fileName;
      return result;
    }

    /// <summary>
    /// Strips leading and trailing double quotes, so "\"a.edi\"" becomes a.edi. For a name made
    /// only of quotes, start and end meet and the slice range is empty. A null or empty name leaves
    /// fileName unchanged but still enables the part.
    /// </summary>
    public void ParseFileName(string name)
    {
      this.SetEnabled(true);
      bool flag = name != null && !name.Equals("");
      if (flag)
      {
        int start = 0;
        int end = name.Length;
        while (start < name.Length && name[start] == '"')
        {
          start++;
        }
        while (end > start && name[end - 1] == '"')
        {
          end--;
        }
        this.fileName = StringHelper.Slice(name, start, end);
      }
    }

    public override string GetCharset()
    {
      string result = this.charset;
      return result;
    }

    public string GetDisposition()
    {
      string result = this.disposition;
      return result;
    }

    public void SetDisposition(string text)
    {
      this.SetEnabled(true);
      this.disposition = text;
    }

    public void AddExtension(NameValuePair3 extension)
    {
      this.SetEnabled(true);
      this.extensions.Add(extension);
    }

    public void SetEnabled(bool value)
    {
      this.enabled = value;
    }

    public bool IsEnabled2()
    {
      bool result = this.enabled;
      return result;
    }

    private byte[] content = EnvironmentInfo.EmptyBytes;

    private string contentType = "application/edi-x12";

    private string contentTypeHeader = "";

    private string fileName = "rfc1767.edi";

    private string contentDescription = "";

    private string charset = null;

    private string disposition = null;

    private string mimeVersion = "";

    private bool enabled = true;

    private string address = "";

    private StreamWrapper sourceStream = null;

    private StreamWrapper stream = null;

    private bool ownsStream = false;

    protected internal ItemList extensions = new ItemList();
  }

  /// <summary>
  /// Error record whose ToString gives a one-line summary. The component field defaults to
  /// "Communication", the protocol to "ebms", and recoverable to true.
  /// </summary>
  internal sealed class ErrorDetail : BaseComponent
  {
    public ErrorDetail()
    {
    }

    public ErrorDetail(string errorCode, int severity, string origin, string shortDescription)
    {
      this.errorCode = errorCode;
      this.severity = severity;
      this.origin = origin;
      this.shortDescription = shortDescription;
    }

    public void SetComponent(string text)
    {
      this.component = text;
    }

    /// <summary>
    /// Returns the error code, not a flag.
    /// </summary>
    public string IsEnabled()
    {
      string result = this.errorCode;
      return result;
    }

    public void SetErrorCode(string text)
    {
      this.errorCode = text;
    }

    public string GetDescription()
    {
      string result = this.description;
      return result;
    }

    public void SetDescription(string text)
    {
      this.description = text;
    }

    public void SetOrigin(string text)
    {
      this.origin = text;
    }

    public void SetProtocol(string text)
    {
      this.protocol = text;
    }

    public string GetHint()
    {
      string result = this.hint;
      return result;
    }

    public void SetHint(string text)
    {
      this.hint = text;
    }

    public int GetSeverity()
    {
      int result = this.severity;
      return result;
    }

    public void SetSeverity(int value)
    {
      this.severity = value;
    }

    public string GetShortDescription()
    {
      string result = this.shortDescription;
      return result;
    }

    public void SetShortDescription(string text)
    {
      this.shortDescription = text;
    }

    public void SetRecoverable(bool value)
    {
      this.recoverable = value;
    }

    /// <summary>
    /// The error code and severity name always appear. Short description and description are added
    /// only when non-empty. With code E1 and only a description d, the result is "errorCode: E1,
    /// severity: &lt;name&gt;, Description: d".
    /// </summary>
    public override string ToString()
    {
      string text = "errorCode: ";
      text += this.IsEnabled();
      text += ", severity: ";
      text += EdiComponent.GetSeverityName(this.GetSeverity());
      bool flag = !StringHelper.IsNullOrEmpty(this.GetShortDescription());
      if (flag)
      {
        text += ", ShortDescription: ";
        text += this.GetShortDescription();
      }
      flag = !StringHelper.IsNullOrEmpty(this.GetDescription());
      if (flag)
      {
        text += ", Description: ";
        text += this.GetDescription();
      }
      return text;
    }

    private string errorCode = "";

    private string description = "";

    private string shortDescription = "";

    private string origin = "";

    private string component = "Communication";

    private string protocol = "ebms";

    private string hint = "";

    private int severity = 0;

    private bool recoverable = true;
  }

  /// <summary>
  /// Keeps names and values in two parallel lists that AddPair and RemoveAt keep aligned index by
  /// index.
  /// </summary>
  internal sealed class PartyRoleList : BaseComponent
  {
    public PartyRoleList()
    {
    }

    /// <summary>
    /// Builds the namespace from a fixed base followed by "initiator" or "responder".
    /// </summary>
    public PartyRoleList(bool initiator)
    {
      this.namespaceUri = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
      this.namespaceUri += (initiator ? "initiator" : "responder");
    }

    /// <summary>
    /// Returns the first name, or "" when the list is empty. GetPath does the same for the first
    /// value.
    /// </summary>
    public string GetText()
    {
      bool flag = this.names.Count > 0;
      string result;
      if (flag)
      {
        result = (string)this.names[0];
      }
      else
      {
        result = "";
      }
      return result;
    }

    public void AddPair(string name, string value)
    {
      this.names.Add(name);
      this.values.Add(value);
    }

    public string GetPath()
    {
      bool flag = this.values.Count > 0;
      string result;
      if (flag)
      {
        result = (string)this.values[0];
      }
      else
      {
        result = "";
      }
      return result;
    }

    public string GetNamespaceUri()
    {
      string result = this.namespaceUri;
      return result;
    }

    public void SetNamespaceUri(string uri)
    {
      this.namespaceUri = uri;
    }

    public int GetCount()
    {
      int count = this.names.Count;
      return count;
    }

    public void RemoveAt(int index)
    {
      this.names.RemoveAtIndex(index);
      this.values.RemoveAtIndex(index);
    }

    /// <summary>
    /// An out-of-range index gives "" here and in GetValue. SetName and SetValue ignore
    /// out-of-range indexes.
    /// </summary>
    public string GetName(int index)
    {
      bool flag = index >= 0 && index < this.names.Count;
      string result;
      if (flag)
      {
        result = (string)this.names[index];
      }
      else
      {
        result = "";
      }
      return result;
    }

    public void SetName(int index, string name)
    {
      bool flag = index >= 0 && index < this.names.Count;
      if (flag)
      {
        this.names.SetAt(name, index);
      }
    }

    public string GetValue(int index)
    {
      bool flag = index >= 0 && index < this.values.Count;
      string result;
      if (flag)
      {
        result = (string)this.values[index];
      }
      else
      {
        result = "";
      }
      return result;
    }

    public void SetValue(int index, string value)
    {
      bool flag = index >= 0 && index < this.values.Count;
      if (flag)
      {
        this.values.SetAt(value, index);
      }
    }

    /// <summary>
    /// Also empties the namespace URI, including one set by the constructor.
    /// </summary>
    public void Clear()
    {
      this.names.Clear();
      this.values.Clear();
      this.namespaceUri = "";
    }

    private ItemList names = new ItemList();

    private ItemList values = new ItemList();

    private string namespaceUri = "";
  }

  /// <summary>
  /// Scoped name/value pair. GetText returns the name and GetIsDirectory returns the value.
  /// </summary>
  internal sealed class NameValuePair3 : BaseComponent
  {
    public NameValuePair3()
    {
    }

    public NameValuePair3(string name, string value) : this(name, value, "")
    {
    }

    public NameValuePair3(string name, string value, string scope)
    {
      this.name = name;
      this.value = value;
      this.scope = scope;
    }

    public string GetText()
    {
      string result = this.name;
      return result;
    }

    public string GetScope()
    {
      string result = this.scope;
      return result;
    }

    public string GetIsDirectory()
    {
      string result = this.value;
      return result;
    }

    /// <summary>
    /// Formats as {[scope]name=value}, so ("a", "1", "s") gives "{[s]a=1}" and the two-argument
    /// form gives "{[]a=1}".
    /// </summary>
    public override string ToString()
    {
      string result = string.Concat(new string[]
      {
        "{[",
        this.scope,
        "]",
        this.name,
        "=",
        this.value,
        "}"
      });
      return result;
    }

    private string name = "";

    private string value = "";

    private string scope = "";
  }

  internal sealed class StringPair : BaseComponent
  {
    public StringPair()
    {
    }

    public void SetPrimaryValue(string text)
    {
      this.primaryValue = text;
    }

    public void SetSecondaryValue(string text)
    {
      this.secondaryValue = text;
    }

    public void Clear()
    {
      this.primaryValue = "";
      this.secondaryValue = "";
    }

    /// <summary>
    /// True only when both values are null or empty.
    /// </summary>
    public bool IsEmpty()
    {
      bool result = StringHelper.IsNullOrEmpty(this.primaryValue) && StringHelper.IsNullOrEmpty(this.secondaryValue);
      return result;
    }

    private string primaryValue = "";

    private string secondaryValue = "";
  }

  /// <summary>
  /// MimePart with text constructors. The shorter ones chain to the three-argument form with empty
  /// strings.
  /// </summary>
  internal sealed class TransportEndpoint : MimePart
  {
    public TransportEndpoint(bool isResponse, MimeDocument document) : base(isResponse, document)
    {
    }

    public TransportEndpoint() : this("", "", "")
    {
    }

    public TransportEndpoint(string contentType) : this(contentType, "", "")
    {
    }

    /// <summary>
    /// Sets the charset only when it is non-empty. It must not be null, because its Length is read.
    /// </summary>
    public TransportEndpoint(string contentType, string charset, string text)
    {
      this.SetContentType(contentType);
      bool flag = charset.Length > 0;
      if (flag)
      {
        this.SetCharset(charset);
      }
      this.SetText(text);
    }

    /// <summary>
    /// Returns the stream given by GetContentStream.
    /// </summary>
    public StreamWrapper GetTransport()
    {
      StreamWrapper result = this.GetContentStream();
      return result;
    }
  }
}
