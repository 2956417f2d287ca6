/*
 * Holds one Atom entry as a FeedNode tree and reads, writes, removes and serializes its fields
 * through short path strings. Each accessor passes a fixed path such as "author/email" or
 * "link@href" to ReadValue, SetValue or GetTypeCode; a segment with "@" names an attribute of that
 * element, and a path without one addresses the element's text. Setting a field to an empty string
 * goes to RemoveValue, which also prunes elements left empty. Text changes set xmlCurrent, and
 * GetXml rebuilds the XML through WriteTo, WriteElements and WriteContent only when that flag is
 * set or no cached text exists. Load replaces the tree with parsed XML and resets the cache.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// Atom Entry
    /// </summary>
    sealed class EntryDocument : ClaimBase
    {
        /// <summary>
        /// The convenience constructors fill title, then content, then link href. Each value must
        /// be non-null because SetValue reads its Length, and an empty string leaves that field
        /// absent.
        /// </summary>
        public EntryDocument(string val) : this(val, "", "")
        {
        }
        public EntryDocument(string val, string val0) : this(val, val0, "")
        {
        }
        /// <summary>
        /// Starts from a detached entry with no parent, position -1 and no cached XML, then applies
        /// the three setters in order.
        /// </summary>
        public EntryDocument(string val, string val0, string val1) : this(null, null, -1, "")
        {
            this.SetTitle(val);
            this.SetContent(val0);
            this.SetLinkHref(val1);
        }
        public EntryDocument() : this(null, null, -1, "")
        {
        }

        /// <summary>
        /// A null root is replaced by a fresh FeedNode built for an "entry" element with empty
        /// attribute lists, so element is never null after this constructor. index becomes
        /// position, which Load uses when it hands a reparsed tree to parentFeed. strXML must be
        /// non-null because its Length is read.
        /// </summary>
        public EntryDocument(FeedNode root, FeedNode parentFeed, int index, string strXML)
        {
            if (root == null)
			{
				root = new FeedNode(parentFeed, "", "entry", "", "entry", new ObjectList(), new ObjectList(), -1, -1);
			}
            this.element = root;
            this.parentFeed = parentFeed;
            this.position = index;
            // Non-empty XML is taken as the current serialized form, so GetXml returns it
            // unchanged until a mutation sets xmlCurrent. With empty text the flag stays true, and
            // the first GetXml builds the XML.
            if (strXML.Length > 0)
            {
                this.xmlCurrent = false;
            }
            this.xml = strXML;
        }

        public FeedNode GetElement()
        {
            FeedNode result = element;
            return result;
        }

        public void SetNamespaces(ObjectList Buf)
        {
            this.namespaces = Buf;
        }

        /// <summary>
        /// Scans the list linearly for the first ElementAttribute whose A() equals name under
        /// String.Equals, which is ordinal and case-sensitive. It returns null when nothing
        /// matches, including for an empty list. Every item must be an ElementAttribute, or the
        /// cast throws.
        /// </summary>
        protected internal ElementAttribute FindAttribute(ObjectList attributes, string name)
        {

            for (int i = 0; i < attributes.Count; i++)
            {
                if (((ElementAttribute)attributes[i]).A().Equals(name))
                {
                    return (ElementAttribute)attributes[i];
                }
            }
            return null;

        }

        /// <summary>
        /// Returns the numeric type held in a one-level "element@attr" path, or -1 when the element
        /// or the attribute is absent; the -1 lets the typed getters fall back to their stored
        /// default. Every caller in this class passes such a path. For "title@type" the "@" is at
        /// index 5, so ap receives 6 and Nd the range 0 to 5, and the lookup starts at the entry
        /// root.
        /// </summary>
        public int GetTypeCode(string dest)
        {
            FeedNode dstElement = element;
            string attrName = "";
            attrName = ByteConverter.ap(dest, dest.IndexOf("@", StringComparison.Ordinal) + 1);
            dest = ByteConverter.Nd(dest, 0, dest.IndexOf("@", StringComparison.Ordinal));
            dstElement = dstElement.oI(dest);
            // On the hit path FindAttribute runs twice: once as the guard and once to read M() for
            // ParseType.
            int result = (dstElement != null && this.FindAttribute(dstElement.d, attrName) != null) ? ParseType(this.FindAttribute(dstElement.d, attrName).M()) : -1;
            return result;
        }

        /// <summary>
        /// Walks the path from the entry root. It returns an attribute value when a segment carried
        /// "@", and otherwise the vs() of the element it reached. A missing step or a missing
        /// attribute yields an empty string rather than null, so callers cannot tell an absent
        /// field from an empty one.
        /// </summary>
        public string ReadValue(string dest)
        {
            string[] dests = ByteConverter.aC(dest, "/");
            FeedNode dstElement = element;
            string attrName = "";
            for (int i = 0; i < dests.Length; i++)
            {
                string n = dests[i];
                // The test is "> 0", so only an "@" that follows at least one name character marks
                // an attribute. For "category@term" the "@" is at index 8, so ap gets 9 and Nd the
                // range 0 to 8.
                if (n.IndexOf("@", StringComparison.Ordinal) > 0)
                {
                    attrName = ByteConverter.ap(n, n.IndexOf("@", StringComparison.Ordinal) + 1);
                    n = ByteConverter.Nd(n, 0, n.IndexOf("@", StringComparison.Ordinal));
                }
				dstElement = dstElement.oI(n);
                if (dstElement == null)
                {
                    return "";
                }
            }
            if (attrName.Length > 0)
            {
                return (this.FindAttribute(dstElement.d, attrName) == null) ? "" : this.FindAttribute(dstElement.d, attrName).M();
            }
            return dstElement.vs();
        }

        /// <summary>
        /// Each plain getter is a fixed path into ReadValue: "/" steps into a child element, and
        /// "@" reads an attribute of the last element.
        /// </summary>
        public string AuthorEmail()
        {
            string result = ReadValue("author/email");
            return result;
        }

        public string AuthorName()
        {
            string result = ReadValue("author/name");
            return result;
        }

        public string AuthorUri()
        {
            string result = ReadValue("author/uri");
            return result;
        }

        public string CategoryLabel()
        {
            string result = ReadValue("category@label");
            return result;
        }

        public string CategoryScheme()
        {
            string result = ReadValue("category@scheme");
            return result;
        }

        public string CategoryTerm()
        {
            string result = ReadValue("category@term");
            return result;
        }

        public string Content()
        {
            string result = ReadValue("content");
            return result;
        }

        /// <summary>
        /// The type getters prefer the type attribute stored in the tree. When GetTypeCode reports
        /// -1 they fall back to the matching field, which is 0 unless a Set*Type call changed it.
        /// </summary>
        public int ContentType()
        {
            int type = GetTypeCode("content@type");
            int result = (type == -1) ? contentType : type;
            return result;
        }

        public string ContributorEmail()
        {
            string result = ReadValue("contributor/email");
            return result;
        }

        public string ContributorName()
        {
            string result = ReadValue("contributor/name");
            return result;
        }

        public string ContributorUri()
        {
            string result = ReadValue("contributor/uri");
            return result;
        }

        public string Copyright()
        {
            string result = ReadValue("copyright");
            return result;
        }

        public string Created()
        {
            string result = ReadValue("created");
            return result;
        }

        public string Id()
        {
            string result = ReadValue("id");
            return result;
        }

        public string Issued()
        {
            string result = ReadValue("issued");
            return result;
        }

        public string LinkHref()
        {
            string result = ReadValue("link@href");
            return result;
        }

        public string LinkHreflang()
        {
            string result = ReadValue("link@hreflang");
            return result;
        }

        public string LinkLength()
        {
            string result = ReadValue("link@length");
            return result;
        }

        public string LinkRel()
        {
            string result = ReadValue("link@rel");
            return result;
        }

        public string LinkTitle()
        {
            string result = ReadValue("link@title");
            return result;
        }

        public string LinkType()
        {
            string result = ReadValue("link@type");
            return result;
        }

        public string Modified()
        {
            string result = ReadValue("modified");
            return result;
        }

        public string Published()
        {
            string result = ReadValue("published");
            return result;
        }

        public string Rights()
        {
            string result = ReadValue("rights");
            return result;
        }

        public int RightsType()
        {
            int type = GetTypeCode("rights@type");
            int result = (type == -1) ? rightsType : type;
            return result;
        }

        public string Source()
        {
            string result = ReadValue("source");
            return result;
        }

        public string Summary()
        {
            string result = ReadValue("summary");
            return result;
        }

        public int SummaryType()
        {
            int type = GetTypeCode("summary@type");
            int result = (type == -1) ? summaryType : type;
            return result;
        }

        public string Title()
        {
            string result = ReadValue("title");
            return result;
        }

        /// <summary>
        /// Uses the same fallback as the other type getters, with the condition written the other
        /// way round.
        /// </summary>
        public int TitleType()
        {
            int type = GetTypeCode("title@type");
            int result = (type != -1) ? type : titleType;
            return result;
        }

        public string Updated()
        {
            string result = ReadValue("updated");
            return result;
        }

        /// <summary>
        /// Each plain setter forwards a fixed path to SetValue. An empty string removes the field,
        /// along with any parents left empty, instead of storing an empty element, and null throws
        /// on Length.
        /// </summary>
        public void SetAuthorEmail(string val)
        {
            this.SetValue("author/email", val);
        }

        public void SetAuthorName(string val)
        {
            this.SetValue("author/name", val);
        }

        public void SetAuthorUri(string val)
        {
            this.SetValue("author/uri", val);
        }

        public void SetCategoryLabel(string val)
        {
            this.SetValue("category@label", val);
        }

        public void SetCategoryScheme(string val)
        {
            this.SetValue("category@scheme", val);
        }

        public void SetCategoryTerm(string val)
        {
            this.SetValue("category@term", val);
        }

        /// <summary>
        /// After the text is stored, the type attribute is written from ContentType(). That call
        /// reads an existing type attribute before the field, so an existing type survives a
        /// content change. When val is empty, SetTypeAttribute is told to remove, and it passes the
        /// element part of the path to f before its lookup.
        /// </summary>
        public void SetContent(string val)
        {
            this.SetValue("content", val);
            SetTypeAttribute("content@type", this.ContentType(), val.Length == 0);
        }

        /// <summary>
        /// Stores the default and writes the matching attribute at once. If no content element
        /// exists, SetTypeAttribute returns early and only the field changes, so the type is
        /// applied when content is set later.
        /// </summary>
        public void SetContentType(int val)
        {
            this.contentType = val;
            SetTypeAttribute("content@type", val, false);
        }

        public void SetContributorEmail(string val)
        {
            this.SetValue("contributor/email", val);
        }

        public void SetContributorName(string val)
        {
            this.SetValue("contributor/name", val);
        }

        public void SetContributorUri(string val)
        {
            this.SetValue("contributor/uri", val);
        }

        public void SetCopyright(string val)
        {
            this.SetValue("copyright", val);
        }

        public void SetCreated(string val)
        {
            this.SetValue("created", val);
        }

        public void SetId(string val)
        {
            this.SetValue("id", val);
        }

        public void SetIssued(string val)
        {
            this.SetValue("issued", val);
        }

        public void SetLinkHref(string val)
        {
            this.SetValue("link@href", val);
        }

        public void SetLinkHreflang(string val)
        {
            this.SetValue("link@hreflang", val);
        }

        public void SetLinkLength(string val)
        {
            this.SetValue("link@length", val);
        }

        public void SetLinkRel(string val)
        {
            this.SetValue("link@rel", val);
        }

        public void SetLinkTitle(string val)
        {
            this.SetValue("link@title", val);
        }

        public void SetLinkType(string val)
        {
            this.SetValue("link@type", val);
        }

        public void SetModified(string val)
        {
            this.SetValue("modified", val);
        }

        public void SetPublished(string val)
        {
            this.SetValue("published", val);
        }

        /// <summary>
        /// Follows the same pattern as SetContent, for the rights element and its type.
        /// </summary>
        public void SetRights(string val)
        {
            this.SetValue("rights", val);
            SetTypeAttribute("rights@type", this.RightsType(), val.Length == 0);
        }

        public void SetRightsType(int val)
        {
            this.rightsType = val;
            SetTypeAttribute("rights@type", val, false);
        }

        public void SetSource(string val)
        {
            this.SetValue("source", val);
        }

        /// <summary>
        /// Follows the same pattern as SetContent, for the summary element and its type.
        /// </summary>
        public void SetSummary(string val)
        {
            this.SetValue("summary", val);
            SetTypeAttribute("summary@type", this.SummaryType(), val.Length == 0);
        }

        public void SetSummaryType(int val)
        {
            this.summaryType = val;
            SetTypeAttribute("summary@type", val, false);
        }

        /// <summary>
        /// Follows the same pattern as SetContent; the constructors call this first, so the title's
        /// type is set from titleType when a title is given.
        /// </summary>
        public void SetTitle(string val)
        {
            this.SetValue("title", val);
            SetTypeAttribute("title@type", this.TitleType(), val.Length == 0);
        }

        public void SetTitleType(int val)
        {
            this.titleType = val;
            SetTypeAttribute("title@type", val, false);
        }

        public void SetUpdated(string val)
        {
            this.SetValue("updated", val);
        }

        /// <summary>
        /// Writes a type attribute for an "element@attr" path directly under the entry root,
        /// mapping the code through TypeName; a code outside 0 to 3 writes an empty string. When
        /// the element is absent it returns without touching attributes or xmlCurrent.
        /// </summary>
        private void SetTypeAttribute(string element, int value, bool remove)
        {
            FeedNode parent = this.element;
            string attrName = "";
            attrName = ByteConverter.ap(element, element.IndexOf("@", StringComparison.Ordinal) + 1);
            element = ByteConverter.Nd(element, 0, element.IndexOf("@", StringComparison.Ordinal));
            // When remove is set, f receives the element name before the lookup below; if the
            // lookup then finds nothing, the attribute step is skipped.
            if (remove)
            {
                this.element.f(element);
            }
            if (parent.oI(element) != null)
            {
                parent = parent.oI(element);
            }
            else
            {
                return;
            }
            ElementAttribute attr = null;
            attr = this.FindAttribute(parent.d, attrName);
            // An existing attribute is updated in place through i rather than added again, so
            // repeated calls do not add a second one.
            if (attr == null)
            {
                attr = new ElementAttribute(attrName, "", "", this.TypeName(value));
                parent.d.Add(attr);
            }
            else
            {
                attr.i = this.TypeName(value);
            }
            // The entry is marked dirty only after the attribute has been written.
            this.xmlCurrent = true;
        }

        /// <summary>
        /// Stores value at the path and creates missing elements along the way. An empty value is
        /// handed to RemoveValue, which is how the setters clear a field. value must be non-null.
        /// </summary>
        public void SetValue(string dest, string value)
        {
            if (value.Length == 0)
            {
                this.RemoveValue(dest);
            }
            else
            {
                string[] dests = ByteConverter.aC(dest, "/");
                FeedNode dstElement = element;
                string attrName = "";
                for (int i = 0; i < dests.Length; i++)
                {
                    string n = dests[i];
                    if (n.IndexOf("@", StringComparison.Ordinal) > 0)
                    {
                        attrName = ByteConverter.ap(n, n.IndexOf("@", StringComparison.Ordinal) + 1);
                        n = ByteConverter.Nd(n, 0, n.IndexOf("@", StringComparison.Ordinal));
                    }
                    // A missing segment is created with c("", n, Atom namespace) and added through
                    // X, then looked up again with oI, so dstElement ends on the node held in the
                    // tree. For "author/name" on an empty entry, both author and name are created.
                    if (dstElement.oI(n) != null)
                    {
                        dstElement = dstElement.oI(n);
                    }
                    else
                    {
                        FeedNode tmpE = new FeedNode();
                        tmpE.c("", n, "http://www.w3.org/2005/Atom/");
                        dstElement.X(tmpE);
                        dstElement = dstElement.oI(n);
                    }
                }
                // Creates the named attribute on the final element with value, or overwrites the
                // value of an existing one through i.
                if (attrName.Length > 0)
                {
                    ElementAttribute attr = null;
                    attr = this.FindAttribute(dstElement.d, attrName);
                    if (attr == null)
                    {
                        attr = new ElementAttribute(attrName, "", "", value);
                        dstElement.d.Add(attr);
                    }
                    else
                    {
                        attr.i = value;
                    }
                }
                else
                {
                    dstElement.oj(value);
                    this.xmlCurrent = true;
                }
            }
        }

        /// <summary>
        /// Walks the path without creating anything and returns unchanged if a step is missing; for
        /// an attribute path it removes that attribute, and returns early if it is absent. It then
        /// prunes upward at most dests.Length times. Each qualifying node is handed to A on the
        /// node that K() returns, and the walk continues from there.
        /// </summary>
        private void RemoveValue(string dest)
        {
            string[] dests = ByteConverter.aC(dest, "/");
            FeedNode dstElement = element;
            string attrName = "";
            for (int i = 0; i < dests.Length; i++)
            {
                string n = dests[i];
                if (n.IndexOf("@", StringComparison.Ordinal) > 0)
                {
                    attrName = ByteConverter.ap(n, n.IndexOf("@", StringComparison.Ordinal) + 1);
                    n = ByteConverter.Nd(n, 0, n.IndexOf("@", StringComparison.Ordinal));
                }
                if (dstElement.oI(n) != null)
                {
                    dstElement = dstElement.oI(n);
                }
                else
                {
                    return;
                }
            }
            if (attrName.Length > 0)
            {
                ElementAttribute attr = null;
                attr = this.FindAttribute(dstElement.d, attrName);
                if (attr == null)
                {
                    return;
                }
                dstElement.d.Remove(attr);
            }
            for (int i = dests.Length - 1; i >= 0; i--)
            {
                // A node qualifies when e() is 0 and it has no attributes or only "type"
                // attributes. This lets an element such as title, which carries only its type, be
                // pruned when its value is cleared.
                if (dstElement.e() == 0 && (dstElement.d.Count == 0 || this.HasOnlyTypeAttribute(dstElement.d)))
                {
                    FeedNode tmpE = dstElement;
                    dstElement = dstElement.K();
                    dstElement.A(tmpE);
                }
                else
                {
                    // The first node that still has children or other attributes stops the walk,
                    // so ancestors above it stay.
                    break;
                }
            }
            // This is set even when only pruning happened, so the next GetXml rebuilds.
            this.xmlCurrent = true;
        }

        /// <summary>
        /// Returns true for an empty list or for one whose attributes are all named "type"; a
        /// single other name makes it false. The loop does not stop early, which does not change
        /// the result.
        /// </summary>
        private bool HasOnlyTypeAttribute(ObjectList attributes)
        {
            bool ret = true;
            for (int i = 0; i < attributes.Count; i++)
            {
                if (!((ElementAttribute)attributes[i]).A().Equals("type"))
                {
                    ret = false;
                }
            }
            return ret;
        }
        /// <summary>
        /// These are the default type codes used when the tree has no type attribute; 0 maps to
        /// "text" in TypeName.
        /// </summary>
        private int contentType = 0;
        private int rightsType = 0;
        private int summaryType = 0;
        private int titleType = 0;

        /// <summary>
        /// Returns an empty string when there is no tree or e() reports 0 for it. Otherwise it
        /// rebuilds through WriteTo when the entry is dirty or no cached text exists, and caches
        /// the buffer's I(). It then clears the dirty flag, so later calls reuse the cache.
        /// </summary>
        public string GetXml()
        {
            if (element == null || element.e() == 0)
            {
                return "";
            }
            if (xmlCurrent || xml == null || xml.Length <= 0)
            {
                ArrayComparer buff = new ArrayComparer();
                WriteTo(buff);
                xml = buff.I();
            }
            xmlCurrent = false;
            return xml;
        }

        /// <summary>
        /// Parses strXML with a FeedParser bound to this entry and the Atom namespace, then adopts
        /// the parser's Y as the element tree and caches strXML as the current XML. When position
        /// is above -1, x.Y is first passed to parentFeed.K with that position, so an attached
        /// entry needs a non-null parentFeed.
        /// </summary>
        public void Load(string strXML)
        {
            FeedParser x = new FeedParser(this, new object());
            x.TA("http://www.w3.org/2005/Atom/");
            x.f(strXML, true, false);
            if (position > -1)
            {
                parentFeed.K(x.Y, position);
            }
            element = x.Y;
            this.xml = strXML;
            this.xmlCurrent = false;
        }

        /// <summary>
        /// A standalone entry (no parentFeed) starts with an XML declaration; an entry inside a
        /// feed gets one leading tab instead. Child elements are indented one tab deeper than the
        /// entry tag. A namespace declaration is written as " xmlns=" when its U() equals "xmlns"
        /// and as " xmlns:" plus U() otherwise, followed by the quoted D().
        /// </summary>
        public void WriteTo(ArrayComparer buffer)
        {
            string strings = "";
            if (parentFeed == null)
            {
                buffer.A("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            else
            {
                strings = "\t";
            }
            buffer.A("\r\n" + strings + "<entry");
            // namespaces must be non-null; after SetNamespaces(null) this loop throws.
            for (int i = 0; i < namespaces.Count; i++)
            {
                NamespaceDeclaration tmpAttr = (NamespaceDeclaration)namespaces[i];
                buffer.A(" xmlns");
                if (!tmpAttr.U().Equals("xmlns"))
                {
                    buffer.A(":");
                    buffer.A(tmpAttr.U());
                }
                buffer.A("=\"");
                buffer.A(tmpAttr.D());
                buffer.A("\"");
            }
            buffer.A(">");
            this.WriteElements(element, buffer, strings + "\t");
            buffer.A("\r\n" + strings + "</entry>");
        }

        /// <summary>
        /// Writes each child of element recursively, adding one tab of indentation per level. An
        /// attribute whose U() is non-empty is written as U():A(), and its value goes through
        /// Escape with quotes escaped. A child with no children and an empty vs() is self-closed. A
        /// child with children closes on its own indented line, and a text-only child gets its text
        /// from WriteContent with the closing tag on the same line.
        /// </summary>
        private void WriteElements(FeedNode element, ArrayComparer buffer, string strings)
        {
            for (int i = 0; i < element.e(); i++)
            {
                FeedNode tmpElement = element.oD(i);
                buffer.A("\r\n" + strings + "<" + tmpElement.U());
                for (int j = 0; j < tmpElement.d.Count; j++)
                {
                    ElementAttribute tmpAttr = (ElementAttribute)tmpElement.d[j];
                    string attrname = (tmpAttr.U().Length > 0) ? tmpAttr.U() + ":" + tmpAttr.A() : tmpAttr.A();
                    buffer.A(" " + attrname + "=\"" + Escape(tmpAttr.M(), true) + "\"");
                }
                if (tmpElement.e() == 0 && tmpElement.vs().Length == 0)
                {
                    buffer.A("/>");
                }
                else
                {
                    buffer.A(">");
                    if (tmpElement.e() > 0)
                    {
                        this.WriteElements(tmpElement, buffer, strings + "\t");
                        buffer.A("\r\n" + strings + "</" + tmpElement.U() + ">");
                    }
                    else if (tmpElement.vs().Length > 0)
                    {
                        this.WriteContent(tmpElement, buffer);
                        buffer.A("</" + tmpElement.U() + ">");
                    }
                }
            }
        }

        /// <summary>
        /// Without a type attribute, and for types 0 and 1, the text is escaped, so html content is
        /// written as escaped markup. Type 2 is emitted raw and wrapped in an XHTML div unless
        /// "div" occurs before the first "&gt;". Any other type, such as 3, is written unescaped.
        /// </summary>
        private void WriteContent(FeedNode parent, ArrayComparer buffer)
        {
            if (this.FindAttribute(parent.d, "type") == null)
            {
                buffer.A(Escape(parent.vs(), false));
                return;
            }
            string type = this.FindAttribute(parent.d, "type").M();
            switch (this.ParseType(type))
            {
                case 0:
                case 1:
                    buffer.A(Escape(parent.vs(), false));
                    break;
                case 2:
                    string tmpS = parent.vs();
                    // "<p>x</p>" contains no "div", so it is wrapped, while "<div>x</div>" has
                    // "div" at 1 and ">" at 4, so it is not. Text with no ">" gives -1, which is
                    // below any "div" index, so it is wrapped too.
                    if (tmpS.IndexOf("div", StringComparison.Ordinal) < 0 || tmpS.IndexOf(">", StringComparison.Ordinal) < tmpS.IndexOf("div", StringComparison.Ordinal))
                    {
                        tmpS = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + tmpS + "</div>";
                    }
                    buffer.A(tmpS);
                    break;
                default:
                    buffer.A(parent.vs());
                    break;
            }
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities. A double quote becomes &amp;quot; only when
        /// forValue is true, because attribute values are written inside double quotes and element
        /// text is not. All other characters pass through unchanged.
        /// </summary>
        private static string Escape(string s, bool forValue)
        {
            EscapingBuilder ret = new EscapingBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char aChar = s[i];
                switch (aChar)
                {
                    case '<':
                        ret.dCh("&lt;");
                        break;
                    case '>':
                        ret.dCh("&gt;");
                        break;
                    case '&':
                        ret.dCh("&amp;");
                        break;
                    case '"':
                        if (forValue)
                        {
                            ret.dCh("&quot;");
                        }
                        else
                        {
                            ret.dCh(aChar);
                        }
                        break;
                    default:
                        ret.dCh(aChar);
                        break;
                }
            }
            string result = ret.K();
            return result;
        }

        /// <summary>
        /// Maps type codes to Atom type strings. A code outside 0 to 3 gives an empty string, which
        /// SetTypeAttribute then writes as the attribute value.
        /// </summary>
        private string TypeName(int type)
        {
            string result;
            switch (type)
            {
                case 0:
                    result = "text";
                    break;
                case 1:
                    result = "html";
                    break;
                case 2:
                    result = "xhtml";
                    break;
                case 3:
                    result = "application/xml";
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts a type string back to a code by testing it with av against html, xhtml and
        /// application/xml, in that order. A string that none of these matches, "text" included,
        /// gives 0. These are the strings TypeName produces for codes 1 to 3.
        /// </summary>
        private int ParseType(string s)
        {
            int result;
            if (ByteConverter.av(s, "html"))
            {
                result = 1;
            }
            else if (ByteConverter.av(s, "xhtml"))
            {
                result = 2;
            }
            else if (ByteConverter.av(s, "application/xml"))
            {
                result = 3;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// -1 marks an entry with no place in a parent feed; Load calls parentFeed.K only when this
        /// is above -1.
        /// </summary>
        public int position = -1;

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares element, parentFeed and
        /// namespaces with the original, and edits through either one change the same tree.
        /// </summary>
        public override object Clone()
        {
            object result = this.MemberwiseClone();
            return result;
        }
        /// <summary>
        /// This is the root of the entry's element tree, and every path in this class starts here.
        /// </summary>
        protected internal FeedNode element = null;
        private FeedNode parentFeed = null;
        /// <summary>
        /// True means the cached xml is stale and GetXml must rebuild it.
        /// </summary>
        public bool xmlCurrent = true; //dirty flag
        /// <summary>
        /// Holds the last XML produced by GetXml or given to Load or the constructor.
        /// </summary>
        private string xml = "";
        private ObjectList namespaces = new ObjectList();
    }
}
