/*
 * NodeList is an ArrayList with collection-style helpers, and EntryList extends it so that each
 * insert, add, remove or clear is also applied to an owner ElementNode. FeedInfo creates and holds
 * the feed element that an EntryList can be bound to. AtomEntry wraps one entry ElementNode and
 * reads, writes and removes values by slash-separated paths such as "category@term". It serialises
 * the entry as indented XML text and caches that text in rawXml, regenerating it only when
 * needsRebuild is set or the cache is empty. SetRawXml goes the other way, parsing text into a new
 * element and optionally placing it into the feed.
 */
namespace ConnectionProperties {
using System;
// An ArrayList extension to make it work like a VB collection
internal class NodeList : System.Collections.ArrayList {
    internal int CurrentCount() {
        int mbReturn = Count;
        return mbReturn;
    }
    /// <summary>
    /// Shrinking removes trailing items and growing appends nulls: with Count 5, size 2 removes
    /// indices 2 to 4, and size 7 appends two nulls. When size equals Count the grow branch runs
    /// but its loop adds nothing.
    /// </summary>
    internal void Truncate(int size) {
        bool grow = size >= Count;
        if (!grow) {
            RemoveRange(size, Count - size);
        }
        else {
            while (size > Count) {
                Add(null);
            }
        }
    }
    /// <summary>
    /// The argument order is (item, index); InsertAt takes (index, item) and routes through this
    /// virtual method, so a subclass override applies to both.
    /// </summary>
    internal virtual void InsertItem(object item, int index) {
        Insert(index, item);
    }
    internal virtual void Append(object item) {
        Add(item);
    }
    internal virtual void AppendAll(System.Collections.ICollection items) {
        AddRange(items);
    }
    internal virtual void InsertAt(int index, object item) {
        InsertItem(item, index);
    }
    internal virtual void SetItem(object item, int index) {
        this[index] = item;
    }
    internal bool IsEmpty() {
        bool mbReturn = Count == 0;
        return mbReturn;
    }
    internal object GetItem(int index) {
        object mbReturn = this[index];
        return mbReturn;
    }
    internal object GetItemAt(int index) {
        object mbReturn = this[index];
        return mbReturn;
    }
    /// <summary>
    /// Only the first matching item is removed; when the item is absent it returns false and the
    /// list is unchanged.
    /// </summary>
    internal virtual bool RemoveItem(object item) {
        int index = IndexOf(item);
        bool found = index != -1;
        if (found) {
            RemoveAt(IndexOf(item));
        }
        return found;
    }
    internal virtual void RemoveItemAt(int index) {
        RemoveAt(index);
    }
    public override String ToString() {
        string mbReturn = null;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append('[');
        for (int i = 0; i < Count; i++) {
            if (i > 0) {
                sb.Append(", ");
            }
            // Calls ToString on every element, so a null element, such as one appended by
            // Truncate, throws NullReferenceException.
            sb.Append(this[i].ToString());
        }
        sb.Append(']');
        mbReturn = sb.ToString();
        return mbReturn;
    }
    public NodeList() {
    }
    public NodeList(System.Collections.ICollection items) : base(items) {
    }
    public NodeList(int capacity) : base(capacity) {
    }
    /// <summary>
    /// The new list is built from this one, so it holds the same element references as the
    /// original.
    /// </summary>
    public override object Clone() {
        object mbReturn = new NodeList(this);
        return mbReturn;
    }
}
// A layer between an ElementNode and NodeList
internal sealed class EntryList : NodeList, System.ICloneable {
    internal ElementNode Owner;
    internal EntryList(ElementNode owner) {
        this.Owner = owner;
    }
    /// <summary>
    /// Scans indices below Owner.w() for the first whose Mu(i).i() equals "entry" and returns it,
    /// so a first match at index 2 gives 2. When nothing matches, the loop ends at len and 0 is
    /// returned instead.
    /// </summary>
    private int FirstEntryIndex() {
        int mbReturn = 0;
        int len = Owner.w();
        for (mbReturn = 0; mbReturn < len; mbReturn++) {
            if (Owner.Mu(mbReturn).i().Equals("entry")) {
                break;
            }
        }
        mbReturn = mbReturn == len ? 0 : mbReturn;
        return mbReturn;
    }
    /// <summary>
    /// List positions are offset by FirstEntryIndex: if the first match is at 2, list index 1 maps
    /// to Owner position 3. The item must be an AtomEntry, otherwise the cast throws
    /// InvalidCastException.
    /// </summary>
    public override void Insert(int index, object item) {
        int first = FirstEntryIndex();
        Owner.B(((AtomEntry)item).GetElement(), first + index);
        base.Insert(index, item);
    }
    /// <summary>
    /// The entry's element goes to Owner.C before the list add, keeping the list and the owner in
    /// step.
    /// </summary>
    public override int Add(object item) {
        Owner.C(((AtomEntry)item).GetElement());
        int mbReturn = base.Add(item);
        return mbReturn;
    }
    /// <summary>
    /// Calls Owner.j("entry") for as long as Owner.Mr("entry") is non-null, then empties the list
    /// itself.
    /// </summary>
    public override void Clear() {
        while (!(Owner.Mr("entry") == null)) {
            Owner.j("entry");
        }
        base.Clear();
    }
    internal override bool RemoveItem(object item) {
        Owner.z(((AtomEntry)item).GetElement());
        bool mbReturn = base.RemoveItem(item);
        return mbReturn;
    }
    /// <summary>
    /// Uses the same offset as Insert, so list index i corresponds to Owner position
    /// FirstEntryIndex() + i.
    /// </summary>
    internal override void RemoveItemAt(int index) {
        int first = FirstEntryIndex();
        Owner.Mk(first + index);
        base.RemoveItemAt(index);
    }
    internal override void InsertItem(object item, int index) {
        int first = FirstEntryIndex();
        Owner.B(((AtomEntry)item).GetElement(), first + index);
        base.InsertItem(item, index);
    }
}
//*******************************************************
// State about the subscription to persist
//*******************************************************
internal sealed class FeedInfo : CertificateItemBase {
    private int itemCount = 0;
    private int startIndex = 0;
    private int pageSize = 0;
    private int totalResults = 0;
    private ElementNode feedElement = null;
    public bool isDirty = false;
    public FeedInfo() {
        feedElement = new ElementNode();
        // The element is given "feed" through r before any EntryList can be bound to it.
        feedElement.r("feed");
    }
    public ElementNode GetFeedElement() {
        ElementNode mbReturn = feedElement;
        return mbReturn;
    }
    /// <summary>
    /// MemberwiseClone is a shallow copy, so a clone shares feedElement with the original.
    /// </summary>
    public override object Clone() {
        object mbReturn = null;
        mbReturn = MemberwiseClone();
        return mbReturn;
    }
}
//*********************************************************
// State about the item to persist
//*********************************************************
internal sealed class AtomEntry : CertificateItemBase {
    private int state = 0;
    private int flags = 0;
    private int revision = 0;
    private int orderIndex = 0;
    /// <summary>
    /// A value of -1 means no position; SetRawXml places parsed XML into the feed only when this is
    /// above -1.
    /// </summary>
    public int insertPosition = -1;
    // Index of this entry in the feed
    protected internal ElementNode elementNode = null;
    // the entry itself
    private ElementNode feedElement = null;
    // the feed
    public bool needsRebuild = true;
    // is data up to date?
    private string rawXml = "";
    // data in xml where applicable
    private NodeList namespaces = new NodeList();
    // namespace declarations written on the entry element
    public AtomEntry() : this(null, null, -1, "") {
    }
    /// <summary>
    /// A null element is replaced by a new ElementNode built with the given feed and "entry". A
    /// non-empty xml clears needsRebuild, so GetRawXml returns that text until a text value
    /// changes. The default constructor passes "", which keeps xml.Length from being called on
    /// null.
    /// </summary>
    public AtomEntry(ElementNode element, ElementNode feed, int position, string xml) {
        bool hasElement = !(element == null);
        if (!hasElement) {
            element = new ElementNode(feed, "", "entry", "", "entry", new NodeList(), new NodeList(),
                -1, -1);
        }
        elementNode = element;
        feedElement = feed;
        insertPosition = position;
        bool hasXml = xml.Length > 0;
        if (hasXml) {
            this.needsRebuild = false;
        }
        rawXml = xml;
    }
    public ElementNode GetElement() {
        ElementNode mbReturn = elementNode;
        return mbReturn;
    }
    /// <summary>
    /// Linear search that returns the first attribute whose a() equals name, or null when none
    /// does.
    /// </summary>
    protected internal AttributeNode FindAttribute(NodeList attributes, string name) {
        int index = 0;
        for (index = 0; index < attributes.Count; index++) {
            if (((AttributeNode)attributes[index]).a().Equals(name)) {
                return (AttributeNode)attributes[index];
            }
        }
        return null;
    }
    /// <summary>
    /// The path is split on "/" and each segment descends one level through Mr. A segment with "@"
    /// after its first character is split into an element and an attribute, so "category@term"
    /// gives segment "category" and attribute "term". A leading "@" is not treated this way because
    /// IndexOf must be greater than 0. Any missing element makes the method return "".
    /// </summary>
    public string GetValueByPath(string path) {
        string mbReturn = "";
        string[] segments = StringUtil.su(path, "/");
        ElementNode node = elementNode;
        string attributeName = "";
        int index = 0;
        string segment = null;
        while (index < segments.Length) {
            segment = segments[index];
            if (segment.IndexOf("@", StringComparison.Ordinal) > 0) {
                attributeName = StringUtil.AF(segment, segment.IndexOf("@", StringComparison.Ordinal) + 1);
                segment = StringUtil.k(segment, 0, segment.IndexOf("@", StringComparison.Ordinal));
            }
            node = node.Mr(segment);
            if (node == null) {
                return "";
            }
            index++;
        }
        // With an attribute, the result is its V() or "" when it is absent; without one, the
        // result is the final node's DD().
        if (attributeName.Length > 0) {
            if (this.FindAttribute(node.gwc, attributeName) == null) {
                mbReturn = "";
            }
            else {
                mbReturn = this.FindAttribute(node.gwc, attributeName).V();
            }
        }
        else {
            mbReturn = node.DD();
        }
        return mbReturn;
    }
    public string GetCategoryTerm() {
        string mbReturn = GetValueByPath("category@term");
        return mbReturn;
    }
    public string GetId() {
        string mbReturn = GetValueByPath("id");
        return mbReturn;
    }
    public string GetTitle() {
        string mbReturn = GetValueByPath("title");
        return mbReturn;
    }
    public void SetValueByPath(string path, string value) {
        // An empty value removes the path instead of storing an empty string.
        bool isEmpty = value.Length == 0;
        if (isEmpty) {
            RemoveValueByPath(path);
        }
        else {
            string[] segments = StringUtil.su(path, "/");
            ElementNode node = elementNode;
            string attributeName = "";
            int index = 0;
            for (index = 0; index < segments.Length; index++) {
                string segment = segments[index];
                if (segment.IndexOf("@", StringComparison.Ordinal) > 0) {
                    attributeName = StringUtil.AF(segment, segment.IndexOf("@", StringComparison.Ordinal) + 1);
                    segment = StringUtil.k(segment, 0, segment.IndexOf("@", StringComparison.Ordinal));
                }
                if (node.Mr(segment) != null) {
                    node = node.Mr(segment);
                }
                else {
                    // Each missing segment is created, appended through C and looked up again, so
                    // later segments descend into the new node.
                    ElementNode child = new ElementNode();
                    child.j("", segment, "http://www.w3.org/2005/Atom/");
                    node.C(child);
                    node = node.Mr(segment);
                }
            }
            if (attributeName.Length > 0) {
                AttributeNode attribute = null;
                attribute = this.FindAttribute(node.gwc, attributeName);
                if (attribute == null) {
                    attribute = new AttributeNode(attributeName, "", "", value);
                    node.gwc.Add(attribute);
                }
                else {
                    attribute.j = value;
                }
            }
            else {
                // Text changes set needsRebuild so the next GetRawXml regenerates the cached text.
                node.MG(value);
                this.needsRebuild = true;
            }
        }
    }
    /// <summary>
    /// Returns with no change when any segment is missing or the named attribute is absent.
    /// </summary>
    private void RemoveValueByPath(string path) {
        string[] segments = StringUtil.su(path, "/");
        ElementNode node = elementNode;
        string attributeName = "";
        int index = 0;
        for (index = 0; index < segments.Length; index++) {
            string segment = segments[index];
            if (segment.IndexOf("@", StringComparison.Ordinal) > 0) {
                attributeName = StringUtil.AF(segment, segment.IndexOf("@", StringComparison.Ordinal) + 1);
                segment = StringUtil.k(segment, 0, segment.IndexOf("@", StringComparison.Ordinal));
            }
            if (node.Mr(segment) != null) {
                node = node.Mr(segment);
            }
            else {
                return;
            }
        }
        if (attributeName.Length > 0) {
            AttributeNode attribute = null;
            attribute = this.FindAttribute(node.gwc, attributeName);
            if (attribute == null) {
                return;
            }
            node.gwc.Remove(attribute);
        }
        // Climbs at most segments.Length levels. At each level a node with w() == 0 and either no
        // attributes or only "type" attributes is passed to z on node.p(), and the walk stops at
        // the first node that does not qualify. For example, removing "category@term" from a
        // category with no other attributes also removes category.
        for (index = segments.Length - 1; index >= 0; index--) {
            if (node.w() == 0 && (node.gwc.Count == 0 || this.HasOnlyTypeAttributes(node.gwc))) {
                ElementNode child = node;
                node = node.p();
                node.z(child);
            }
            else {
                break;
            }
        }
        this.needsRebuild = true;
    }
    /// <summary>
    /// Returns true for an empty list as well; the caller checks Count == 0 before calling it.
    /// </summary>
    private bool HasOnlyTypeAttributes(NodeList attributes) {
        bool mbReturn = false;
        bool onlyType = true;
        int index = 0;
        for (index = 0; index < attributes.Count; index++) {
            if (!((AttributeNode)attributes[index]).a().Equals("type")) {
                onlyType = false;
            }
        }
        mbReturn = onlyType;
        return mbReturn;
    }
    public string GetRawXml() {
        string mbReturn = "";
        // Returns "" when there is no element or its w() is 0; otherwise regenerates through
        // WriteXml only if needsRebuild is set or the cache is empty.
        if (!(elementNode != null && elementNode.w() != 0)) {
            mbReturn = "";
        }
        else {
            if (this.needsRebuild || rawXml == null || rawXml.Length == 0) {
                ByteBuffer2 sb_2 = new ByteBuffer2();
                WriteXml(sb_2);
                rawXml = sb_2.C();
            }
            this.needsRebuild = false;
            mbReturn = rawXml;
        }
        return mbReturn;
    }
    /// <summary>
    /// The text is parsed by a fresh AtomXmlWriter and its g becomes this entry's element. When
    /// insertPosition is above -1, g is also passed to feedElement.V at that position, and the
    /// given xml becomes the cache.
    /// </summary>
    public void SetRawXml(string xml) {
        AtomXmlWriter writer = new AtomXmlWriter(this, new System.Object());
        writer.l("http://www.w3.org/2005/Atom/");
        writer.sv(xml, true, false);
        bool hasPosition = insertPosition > -1;
        if (hasPosition) {
            feedElement.V(writer.g, insertPosition);
        }
        elementNode = writer.g;
        rawXml = xml;
        this.needsRebuild = false;
    }
    public void WriteXml(ByteBuffer2 output) {
        string indent = "";
        int index;
        // A standalone entry, with no feed, gets an XML declaration and no indent; inside a feed
        // the entry is indented by one tab.
        if (feedElement == null) {
            output.B("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        }
        else {
            indent = "\t";
        }
        output.B("\r\n" + indent + "<entry");
        for (index = 0; index < namespaces.Count; index++) {
            NamespaceDecl declaration = (NamespaceDecl)namespaces[index];
            output.B(" ");
            // A declaration whose Q() equals "xmlns" is written as xmlns="N()", and any other as
            // xmlns:Q()="N()".
            if (!declaration.Q().Equals("xmlns")) {
                output.B("xmlns:");
                output.B(declaration.Q());
            }
            else {
                output.B("xmlns");
            }
            output.B("=\"");
            output.B(declaration.N());
            output.B("\"");
        }
        output.B(">");
        WriteChildren(elementNode, output, indent + "\t");
        output.B("\r\n" + indent + "</entry>");
    }
    /// <summary>
    /// Writes each child on a new line at the given indent, adding one tab per level of recursion.
    /// An attribute with a non-empty p() is written as p():a(). A child with no children and empty
    /// DD() self-closes. A child with children gets its closing tag on a new line, while a text
    /// child gets its closing tag straight after the text.
    /// </summary>
    private void WriteChildren(ElementNode parent, ByteBuffer2 output, string indent) {
        for (var i = 0; i < parent.w(); i++) {
            ElementNode child = parent.Mu(i);
            output.B("\r\n" + indent + "<" + child.i());
            for (var k = 0; k < child.gwc.Count; k++) {
                AttributeNode attribute = (AttributeNode)child.gwc[k];
                string name = attribute.p().Length > 0 ? attribute.p() + ":" + attribute.a() : attribute.a();
                output.B(" " + name + "=\"" + attribute.V() + "\"");
            }
            if (child.w() == 0 && child.DD().Length == 0) {
                output.B("/>");
            }
            else {
                output.B(">");
                if (child.w() > 0) {
                    this.WriteChildren(child, output, indent + "\t");
                    output.B("\r\n" + indent + "</" + child.i() + ">");
                }
                else if (child.DD().Length > 0) {
                    this.WriteContent(child, output);
                    output.B("</" + child.i() + ">");
                }
            }
        }
    }
    /// <summary>
    /// Without a type attribute, and for kinds 0 and 1, the text is escaped. Kind 2 is wrapped in
    /// an XHTML div unless the text contains "div" and its first "&gt;" comes after that "div". So
    /// "&lt;p&gt;x&lt;/p&gt;" is wrapped, while in "&lt;div&gt;x&lt;/div&gt;" "&gt;" is at 4 and
    /// "div" at 1, so it is not. Kind 3 is written unescaped.
    /// </summary>
    private void WriteContent(ElementNode element, ByteBuffer2 output) {
        string type;
        string text;
        if (this.FindAttribute(element.gwc, "type") == null) {
            output.B(EscapeText(element.DD(), false));
        }
        else {
            type = this.FindAttribute(element.gwc, "type").V();
            switch (this.GetContentKind(type)) {
                case 0:
                case 1:
                    output.B(EscapeText(element.DD(), false));
                    break;
                case 2:
                    text = element.DD();
                    if (text.IndexOf("div", StringComparison.Ordinal) < 0 ||
                        text.IndexOf(">", StringComparison.Ordinal) < text.IndexOf("div", StringComparison.Ordinal)) {
                        text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" +
                            text + "</div>";
                    }
                    output.B(text);
                    break;
                case 3:
                    output.B(element.DD());
                    break;
            }
        }
    }
    /// <summary>
    /// Replaces &lt;, &gt; and &amp;, and replaces quotes only when escapeQuotes is true; the only
    /// caller passes false, so quotes pass through unchanged.
    /// </summary>
    private static string EscapeText(string text, bool escapeQuotes) {
        string mbReturn = "";
        TextBuilder2 builder = new TextBuilder2();
        int i = 0;
        for (i = 0; i < text.Length; i++) {
            char ch = text[i];
            switch (ch) {
                case '<':
                    builder.YLb("&lt;");
                    break;
                case '>':
                    builder.YLb("&gt;");
                    break;
                case '&':
                    builder.YLb("&amp;");
                    break;
                case '"':
                    if (escapeQuotes) {
                        builder.YLb("&quot;");
                    }
                    else {
                        builder.YLb(ch);
                    }
                    break;
                case '=':
                default:
                    builder.YLb(ch);
                    break;
            }
        }
        mbReturn = builder.i();
        return mbReturn;
    }
    /// <summary>
    /// The checks run in the order html, xhtml, application/xml, the first StringUtil.Ai match
    /// wins, and no match gives 0.
    /// </summary>
    private int GetContentKind(string type) {
        int mbReturn = 0;
        if (StringUtil.Ai(type, "html")) {
            mbReturn = 1;
        }
        else if (StringUtil.Ai(type, "xhtml")) {
            mbReturn = 2;
        }
        else if (StringUtil.Ai(type, "application/xml")) {
            mbReturn = 3;
        }
        else {
            mbReturn = 0;
        }
        return mbReturn;
    }
    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares elementNode, feedElement and the namespaces
    /// list with the original.
    /// </summary>
    public override object Clone() {
        object mbReturn = MemberwiseClone();
        return mbReturn;
    }
}
}
