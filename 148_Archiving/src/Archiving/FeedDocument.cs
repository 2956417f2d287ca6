/*
 * Holds the feed-level part of an Atom document as a FeedNode tree rooted at a node given "feed",
 * and exposes its fields through short path strings. Getters go through ReadValue or GetTypeCode,
 * and setters through SetValue. SetValue creates missing elements, including indexed ones such as
 * "category[2]" through FindOrCreateElement, and sends empty values to RemoveValue. WriteXml
 * serializes the children of root in two passes, so entry elements follow all other children. Type
 * codes 0 to 2 map to text, html and xhtml.
 */
using System;

namespace Archiving
{
    sealed class FeedDocument : ClaimBase
    {
        /// <summary>
        /// These are the default type codes returned when the matching element lacks a type
        /// attribute.
        /// </summary>
        private int rightsType = 0;
        private int subtitleType = 0;
        private int titleType = 0;
        private FeedNode root = null;
        public bool IsChanged = false;

        /// <summary>
        /// root starts as a new FeedNode given "feed" through I, and SetRoot can replace it. Every
        /// read, write and serialization starts from root.
        /// </summary>
        public FeedDocument()
        {
            root = new FeedNode();
            root.I("feed");
        }

        public void SetRoot(FeedNode value)
        {
            root = value;
        }

        public FeedNode GetRoot()
        {
            FeedNode result = root;
            return result;
        }

        #region Interface
        /// <summary>
        /// Returns the first attribute whose A() equals name under ordinal comparison, or null.
        /// Every item must be an ElementAttribute.
        /// </summary>
        protected internal ElementAttribute FindAttribute(ObjectList attrs, string name)
        {

            for (int i = 0; i < attrs.Count; i++)
            {
                if (((ElementAttribute)attrs[i]).A().Equals(name))
                {
                    return (ElementAttribute)attrs[i];
                }
            }
            return null;

        }

        /// <summary>
        /// Reads a one-level "element@attr" type attribute from root and converts it with
        /// ParseType. It returns -1 when the element or the attribute is missing, so the typed
        /// getters use their field instead. For "subtitle@type" the "@" is at index 8, so ap gets 9
        /// and Nd the range 0 to 8.
        /// </summary>
        private int GetTypeCode(string dest)
        {
            FeedNode dstElement = root;
            string attrName = "";
            attrName = ByteConverter.ap(dest, dest.IndexOf("@", StringComparison.Ordinal) + 1);
            dest = ByteConverter.Nd(dest, 0, dest.IndexOf("@", StringComparison.Ordinal));
            dstElement = dstElement.oI(dest);
            int result = (dstElement != null && this.FindAttribute(dstElement.d, attrName) != null) ? ParseType(this.FindAttribute(dstElement.d, attrName).M()) : -1;
            return result;
        }

        /// <summary>
        /// Walks a path from root and returns the attribute value when a segment named one,
        /// otherwise the vs() of the element reached; a missing step or attribute gives an empty
        /// string. Besides "name@attr" segments, it accepts a bracketed selector before the
        /// attribute.
        /// </summary>
        protected internal string ReadValue(string dest)
        {
            string[] dests = ByteConverter.aC(dest, "/");
            FeedNode dstElement = root;
            string attrName = "";
            for (int i = 0; i < dests.Length; i++)
            {
                string n1 = dests[i];
                int attridx = n1.IndexOf("@", StringComparison.Ordinal);
                if (attridx > 0)
                {
                    // When "[" directly precedes the first "@", that "@" belongs to the selector,
                    // and the attribute name follows the next "@". In "link[@rel=x]@href" the
                    // first "@" is at 5 and the next at 12, so ap gets 13. The text before 12
                    // becomes a PathSegment built with "/", which s resolves from the current node
                    // when its n() holds.
                    if (ByteConverter.Nd(n1, attridx - 1, attridx) == "[")
                    {
                        if (n1.IndexOf("@", attridx + 1, StringComparison.Ordinal) > attridx)
                        {
                            attridx = n1.IndexOf("@", attridx + 1, StringComparison.Ordinal);
                            attrName = ByteConverter.ap(n1, attridx + 1);
                            n1 = ByteConverter.Nd(n1, 0, attridx);
                            PathSegment tmpE = new PathSegment(n1, "/");
                            if (tmpE.n() && dstElement != null)
                            {
                                dstElement = dstElement.s(tmpE, false);
                            }
                        }
                    }
                    else
                    {
                        // A plain "name@attr" segment: the attribute name is taken after the "@",
                        // and the element part before it is looked up with oI.
                        attrName = ByteConverter.ap(n1, attridx + 1);
                        n1 = ByteConverter.Nd(n1, 0, attridx);
                        dstElement = dstElement.oI(n1);
                    }
                }
                else
                {
                    dstElement = dstElement.oI(n1);
                }
                // A failed step ends the walk at once, so later segments are never looked up on
                // null.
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
        /// Each getter forwards a fixed path. None of them uses the bracketed form, which is
        /// reached only through direct ReadValue calls.
        /// </summary>
        public string AuthorEmail()
        {
            string result = this.ReadValue("author/email");
            return result;
        }

        public string AuthorName()
        {
            string result = this.ReadValue("author/name");
            return result;
        }

        public string AuthorUri()
        {
            string result = this.ReadValue("author/uri");
            return result;
        }

        public string CategoryLabel()
        {
            string result = this.ReadValue("category@label");
            return result;
        }

        public string CategoryScheme()
        {
            string result = this.ReadValue("category@scheme");
            return result;
        }

        public string CategoryTerm()
        {
            string result = this.ReadValue("category@term");
            return result;
        }

        public string ContributorEmail()
        {
            string result = this.ReadValue("contributor/email");
            return result;
        }

        public string ContributorName()
        {
            string result = this.ReadValue("contributor/name");
            return result;
        }

        public string ContributorUri()
        {
            string result = this.ReadValue("contributor/uri");
            return result;
        }

        public string Generator()
        {
            string result = this.ReadValue("generator");
            return result;
        }

        public string Icon()
        {
            string result = this.ReadValue("icon");
            return result;
        }

        public string Id()
        {
            string result = this.ReadValue("id");
            return result;
        }

        public string LinkHref()
        {
            string result = this.ReadValue("link@href");
            return result;
        }

        public string LinkHreflang()
        {
            string result = this.ReadValue("link@hreflang");
            return result;
        }

        public string LinkLength()
        {
            string result = this.ReadValue("link@length");
            return result;
        }

        public string LinkRel()
        {
            string result = this.ReadValue("link@rel");
            return result;
        }

        public string LinkTitle()
        {
            string result = this.ReadValue("link@title");
            return result;
        }

        public string LinkType()
        {
            string result = this.ReadValue("link@type");
            return result;
        }

        public string Logo()
        {
            string result = this.ReadValue("logo");
            return result;
        }

        public string Rights()
        {
            string result = this.ReadValue("rights");
            return result;
        }

        /// <summary>
        /// The typed getters keep the tree's type attribute and fall back to the field, 0 by
        /// default, when GetTypeCode gives -1.
        /// </summary>
        public int RightsType()
        {
            int type = GetTypeCode("rights@type");
            int result = (type == -1) ? this.rightsType : type;
            return result;
        }

        public string Subtitle()
        {
            string result = this.ReadValue("subtitle");
            return result;
        }

        public int SubtitleType()
        {
            int type = GetTypeCode("subtitle@type");
            int result = (type == -1) ? this.subtitleType : type;
            return result;
        }

        public string Title()
        {
            string result = this.ReadValue("title");
            return result;
        }

        public int TitleType()
        {
            int type = this.GetTypeCode("title@type");
            int result = (type != -1) ? type : this.titleType;
            return result;
        }

        public string Updated()
        {
            string result = this.ReadValue("updated");
            return result;
        }

        /// <summary>
        /// Each setter forwards a fixed path to SetValue. An empty value removes the field, and a
        /// null one throws on Length.
        /// </summary>
        public void SetAuthorEmail(string value)
        {
            this.SetValue("author/email", value);
        }

        public void SetAuthorName(string value)
        {
            this.SetValue("author/name", value);
        }

        public void SetAuthorUri(string value)
        {
            this.SetValue("author/uri", value);
        }

        public void SetCategoryLabel(string value)
        {
            this.SetValue("category@label", value);
        }

        public void SetCategoryScheme(string value)
        {
            this.SetValue("category@scheme", value);
        }

        public void SetCategoryTerm(string value)
        {
            this.SetValue("category@term", value);
        }

        public void SetContributorEmail(string value)
        {
            this.SetValue("contributor/email", value);
        }

        public void SetContributorName(string value)
        {
            this.SetValue("contributor/name", value);
        }

        public void SetContributorUri(string value)
        {
            this.SetValue("contributor/uri", value);
        }

        public void SetGenerator(string value)
        {
            this.SetValue("generator", value);
        }

        public void SetIcon(string value)
        {
            this.SetValue("icon", value);
        }

        public void SetId(string value)
        {
            this.SetValue("id", value);
        }

        public void SetLinkHref(string value)
        {
            this.SetValue("link@href", value);
        }

        public void SetLinkHreflang(string value)
        {
            this.SetValue("link@hreflang", value);
        }

        public void SetLinkLength(string value)
        {
            this.SetValue("link@length", value);
        }

        public void SetLinkRel(string value)
        {
            this.SetValue("link@rel", value);
        }

        public void SetLinkTitle(string value)
        {
            this.SetValue("link@title", value);
        }

        public void SetLinkType(string value)
        {
            this.SetValue("link@type", value);
        }

        public void SetLogo(string value)
        {
            this.SetValue("logo", value);
        }

        /// <summary>
        /// Stores the text, then writes the type attribute from RightsType(), which prefers an
        /// existing attribute over the field. An empty value also asks SetTypeAttribute to remove.
        /// </summary>
        public void SetRights(string value)
        {
            this.SetValue("rights", value);
            SetTypeAttribute("rights@type", this.RightsType(), value.Length == 0);
        }

        /// <summary>
        /// Stores the default and writes the attribute when a rights element exists. Otherwise only
        /// the field changes, and the next SetRights applies it.
        /// </summary>
        public void SetRightsType(int value)
        {
            this.rightsType = value;
            SetTypeAttribute("rights@type", value, false);
        }

        /// <summary>
        /// Follows the same pattern as SetRights, for the subtitle element and its type.
        /// </summary>
        public void SetSubtitle(string value)
        {
            this.SetValue("subtitle", value);
            SetTypeAttribute("subtitle@type", this.SubtitleType(), value.Length == 0);
        }

        public void SetSubtitleType(int value)
        {
            this.subtitleType = value;
            SetTypeAttribute("subtitle@type", value, false);
        }

        public void SetTitle(string value)
        {
            this.SetValue("title", value);
            SetTypeAttribute("title@type", this.TitleType(), value.Length == 0);
        }

        public void SetTitleType(int value)
        {
            this.titleType = value;
            SetTypeAttribute("title@type", value, false);
        }

        public void SetUpdated(string value)
        {
            this.SetValue("updated", value);

        }

        /// <summary>
        /// Creates or updates the type attribute of a direct child of root, mapping the code
        /// through TypeName, and returns without change when that child is absent. When remove is
        /// set, f receives the element name only if oI finds it first.
        /// </summary>
        private void SetTypeAttribute(string element, int value, bool remove)
        {
            FeedNode parent = root;
            string attrName = "";
            attrName = ByteConverter.ap(element, element.IndexOf("@", StringComparison.Ordinal) + 1);
            element = ByteConverter.Nd(element, 0, element.IndexOf("@", StringComparison.Ordinal));
            if (remove && root.oI(element) != null)
            {
                root.f(element);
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
            if (attr == null)
            {
                attr = new ElementAttribute(attrName, "", "", this.TypeName(value));
                parent.d.Add(attr);
            }
            else
            {
                attr.i = this.TypeName(value);
            }
        }

        /// <summary>
        /// Stores value at a path below root and creates missing segments; an empty value goes to
        /// RemoveValue. Segments are resolved by FindOrCreateElement, so an indexed name such as
        /// "link[2]" is created up to the requested position.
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
                FeedNode dstElement = root;
                string attrName = "";
                for (int i = 0; i < dests.Length; i++)
                {
                    string n = dests[i];
                    if (n.IndexOf("@", StringComparison.Ordinal) > 0)
                    {
                        attrName = ByteConverter.ap(n, n.IndexOf("@", StringComparison.Ordinal) + 1);
                        n = ByteConverter.Nd(n, 0, n.IndexOf("@", StringComparison.Ordinal));
                    }
                    // FindOrCreateElement runs twice here. The first call already adds missing
                    // indexed elements, so the second call finds them instead of adding more. For
                    // a plain name both calls only look it up, and a null result leads to the
                    // branch below.
                    if (this.FindOrCreateElement(n, dstElement) != null)
                    {
                        dstElement = this.FindOrCreateElement(n, dstElement);
                    }
                    else
                    {
                        // Creates the element in the Atom namespace for a plain name that is
                        // missing, and also when an index below 1 makes FindOrCreateElement return
                        // null.
                        FeedNode tmpE = new FeedNode();
                        tmpE.c("", n, "http://www.w3.org/2005/Atom/");
                        dstElement.X(tmpE);
                        dstElement = dstElement.oI(n);
                    }
                }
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
                }
            }
        }

        /// <summary>
        /// Walks the path without creating anything, and returns if a step or the named attribute
        /// is missing; otherwise it removes the attribute. It then prunes upward at most
        /// dests.Length times: each node with e() of 0 and no attributes at all is handed to A on
        /// the node that K() returns. A type attribute left on a node keeps it from being pruned.
        /// </summary>
        private void RemoveValue(string dest)
        {
            string[] dests = ByteConverter.aC(dest, "/");
            FeedNode dstElement = root;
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
                if (dstElement.e() == 0 && dstElement.d.Count == 0)
                {
                    FeedNode tmpE = dstElement;
                    dstElement = dstElement.K();
                    dstElement.A(tmpE);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Resolves one segment under parent. A name containing "[" selects the n-th child,
        /// counting from 1, for which r(tagName) holds. When there are fewer such children, it
        /// appends nodes with that tag and an empty namespace until the count reaches n, and
        /// returns the last one. For "category[3]" with one existing match, the count reaches 2,
        /// two nodes are added, and the second one added is returned.
        /// </summary>
        private FeedNode FindOrCreateElement(string ElementName, FeedNode parent)
        {
            if (ElementName.IndexOf("[", StringComparison.Ordinal) > -1)
            {
                string tagName = ByteConverter.Nd(ElementName, 0, ElementName.IndexOf("[", StringComparison.Ordinal));
                int tagNameCount = 1;
                // int.Parse receives Nd of the range from just after "[" to the last index, so for
                // "category[3]" Nd gets 9 and 10. A non-numeric index makes int.Parse throw
                // FormatException.
                int inx = int.Parse(ByteConverter.Nd(ElementName, ElementName.IndexOf("[", StringComparison.Ordinal) + 1, ElementName.Length - 1));
                bool getElement = false;
                for (int i = 0; i < parent.e(); i++)
                {
                    FeedNode tmpElement = parent.oD(i);
                    if (tmpElement.r(tagName))
                    {
                        if (tagNameCount == inx)
                        {
                            getElement = true;
                            parent = tmpElement;
                            break;
                        }
                        else
                        {
                            tagNameCount++;
                        }
                    }
                }
                if (!getElement)
                {
                    FeedNode tmpE = null;
                    for (int i = tagNameCount; i <= inx; i++)
                    {
                        tmpE = new FeedNode();
                        tmpE.c("", tagName, "");
                        parent.X(tmpE);
                    }
                    parent = tmpE;
                }
            }
            else
            {
                // A name without "[" is only looked up with oI and may yield null.
                parent = parent.oI(ElementName);
            }
            return parent;
        }

        /// <summary>
        /// Makes two passes over root's children: first every child whose U() av does not match
        /// with "entry", then only those it does match. Feed metadata therefore precedes entries
        /// whatever their order in the tree. Neither root's own tag nor an XML declaration is
        /// written here.
        /// </summary>
        public void WriteXml(ArrayComparer buffer)
        {
            this.WriteElements(root, buffer, "\t", false);
            this.WriteElements(root, buffer, "\t", true);
        }

        /// <summary>
        /// b selects the pass. The filter applies only to direct children of root, and b is passed
        /// down without further effect. Otherwise each level is written like the entry writer:
        /// attributes escaped as values, empty leaves self-closed, nested children on indented
        /// lines, and text through WriteContent.
        /// </summary>
        private void WriteElements(FeedNode element, ArrayComparer buffer, string strings, bool b)
        {
            for (int i = 0; i < element.e(); i++)
            {
                FeedNode tmpElement = element.oD(i);
                if (element == root && (!b) && ByteConverter.av("entry", tmpElement.U()))
                {
                    continue;
                }
                if (element == root && b && !ByteConverter.av("entry", tmpElement.U()))
                {
                    continue;
                }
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
                        this.WriteElements(tmpElement, buffer, strings + "\t", b);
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
        /// Follows the same rules as the entry writer, but ParseType here recognises only html and
        /// xhtml. Every other type string, application/xml included, therefore counts as 0 and is
        /// escaped.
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
                    // A missing ">" gives -1, which is below any "div" position, so such text is
                    // wrapped as well, while text that begins with "<div" is left as it is.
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
        /// Escapes &lt;, &gt; and &amp; as entities, and double quotes only for attribute values,
        /// which are written inside double quotes.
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
        /// Codes 0 to 2 map to text, html and xhtml; any other code, 3 included, gives an empty
        /// attribute value.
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
                default:
                    result = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Tests html before xhtml and falls back to 0 for anything unmatched, "text" included.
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
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Makes a shallow copy, so the clone shares root with the original.
        /// </summary>
        public override object Clone()
        {
            object result = this.MemberwiseClone();
            return result;
        }
        #endregion

    }
}
