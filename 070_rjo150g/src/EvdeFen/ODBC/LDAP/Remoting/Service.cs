/*
 * Builds XML text from XPath-style assignments, gathers element values whose paths match
 * registered XPaths, wraps a result table object in named getters, and parses strings into numbers
 * and booleans. XPathXmlBuilder.AddXPath walks or grows a list of XmlElementNode roots one step at
 * a time through a current cursor that is reset after every call. ToString then serializes those
 * roots by calling each root's recursive Write. XPathValueCollector keeps the path of the open
 * element in currentPath, with G removing what r added, so the two must be called in nested pairs;
 * text is collected only while a matching element is open, and each finished value is filed under
 * its path. Errors are raised as XHa, which AddXPath wraps in Xoa, while StringParser and
 * ColumnSpec stand alone.
 */
using System;

namespace EvdeFen.ODBC.LDAP.Remoting
{
    /// <summary>
    /// An element with a name, optional character data, attributes kept as two parallel lists, and
    /// an ordered child list; Write turns it and its subtree into indented XML text, and
    /// XPathXmlBuilder builds trees of these nodes.
    /// </summary>
    internal class XmlElementNode
    {
        private string name;
        /// <summary>
        /// Reserved for character data
        /// </summary>
        private string text;
        /// <summary>
        /// Parallel to attributeValues: the constructor and AddAttribute add to both lists
        /// together, so entry i of one belongs with entry i of the other, and Write reads them by
        /// the same index.
        /// </summary>
        private Xms attributeNames;
        private Xms attributeValues;
        private Xms children;
        /// <summary>
        /// Passes null for the attribute name, so value becomes the element text rather than an
        /// attribute.
        /// </summary>
        public XmlElementNode(string name, string value)
            : this(name, value, null, null)
        {
        }
        public XmlElementNode(string name, string value, string attributeName, Xms childNodes)
        {
            // A name rejected by SetName throws XHa before any list is created.
            SetName(name);
            // The fields carry no initializers, so inside a constructor this check finds them null
            // and both attribute lists are created.
            bool isNew = attributeNames == null;
            if (isNew)
            {
                attributeNames = new Xms();
                attributeValues = new Xms();
            }
            // With an attribute name present, value is stored as that attribute and the text is
            // set to the empty string; otherwise value becomes the text. Example: ("Item", "5",
            // "id", null) gives an Item carrying id with value 5 and no text, while ("Item", "5",
            // null, null) gives an Item whose text is 5.
            bool noAttribute = Xor.Xk(attributeName);
            if (!noAttribute)
            {
                attributeNames.Add(attributeName);
                attributeValues.Add(value);
                SetText("");
            }
            else
            {
                SetText(value);
            }
            bool noChildren = childNodes == null;
            if (noChildren)
            {
                children = new Xms();
            }
            else
            {
                // The caller's list is kept by reference, so later additions made through either
                // side are seen by both.
                children = childNodes;
            }
        }
        public string GetName()
        {
            string result = name;
            return result;
        }
        public void SetName(string value)
        {
            // Throws XHa when Xor.Xk reports true for the name, leaving the previous name
            // unchanged; the constructor relies on this to reject nameless elements.
            bool valid = !Xor.Xk(value);
            if (valid)
            {
                name = value;
            }
            else
            {
                throw new XHa("XmlNode Error", "You must specify an element name.");
            }
        }
        public string GetText()
        {
            string result = text;
            return result;
        }
        /// <summary>
        /// Encoded character data for the 
        ///  element in XML format.
        /// </summary>
        public string GetEncodedText()
        {
            string result;
            // Text for which Xor.Xk reports true is returned unchanged; all other text goes
            // through Xor.XG before Write emits it.
            bool isEmpty = Xor.Xk(text);
            if (isEmpty)
            {
                result = text;
            }
            else
            {
                result = Xor.XG(text);
            }
            return result;
        }
        public void SetText(string value)
        {
            // Values for which Xor.Xk reports true are stored as the empty string instead of as
            // given.
            bool isEmpty = Xor.Xk(value);
            if (isEmpty)
            {
                text = "";
            }
            else
            {
                text = value;
            }
        }
        public Xms GetAttributeNames()
        {
            Xms result = attributeNames;
            return result;
        }
        public Xms GetChildren()
        {
            Xms result = children;
            return result;
        }
        public XmlElementNode GetChild(int index)
        {
            // Casts whatever children.K returns for the index; because the child list can come
            // from the constructor argument, an item of another type fails here with
            // InvalidCastException.
            XmlElementNode child = (XmlElementNode)children.K(
                index);
            return child;
        }
        public void AddChild(XmlElementNode child)
        {
            // Adds to the same list GetChildren returns, which may be the list handed to the
            // constructor.
            GetChildren().Add(child);
        }
        /// <summary>
        /// Adds a new attribute to the node.
        /// </summary>
        public void AddAttribute(string attributeName, string value)
        {
            // Names for which Xor.Xk reports true are ignored, so the two parallel lists either
            // both grow or neither does. A repeated name adds another entry rather than replacing
            // the existing one.
            bool isEmpty = Xor.Xk(attributeName);
            if (!isEmpty)
            {
                attributeNames.Add(attributeName);
                attributeValues.Add(value);
            }
        }
        /// <summary>
        /// Writes the node and its children to the writer.
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="writer"></param>
        public void Write(string indent, Xra writer)
        {
            // A line break is written before the opening tag only when writer.P() is above zero,
            // so whether an element starts on a new line depends on what the writer already holds.
            bool flag = writer.P() > 0;
            if (flag)
            {
                writer.pW("\r\n");
            }
            writer.pW(indent).pW("<");
            // The reserved name ~empty~ suppresses the name in both tags, producing <> and </>
            // around the content.
            flag = GetName().Equals("~empty~");
            if (!flag)
            {
                writer.pW(GetName());
            }
            // Each attribute is written as a space, the name, =, and the value in double quotes;
            // the name is written as given, and only values for which Xor.Xk reports false go
            // through Xor.XG.
            for (int index = 0; index < GetAttributeNames().f(); index++)
            {
                string attributeName = (string)attributeNames.K(index);
                string attributeValue = (string)attributeValues.K(index);
                flag = Xor.Xk(attributeValue);
                if (!flag)
                {
                    attributeValue = Xor.XG(attributeValue);
                }
                writer.pW(" ").pW(attributeName).pW("=");
                writer.pW("\"").pW(attributeValue).pW("\"");
            }
            writer.pW(">");
            // Elements with children ignore their own text. Children are written two spaces
            // deeper, and the closing tag goes on its own line at this element's indent. Example:
            // a with child b holding y gives <a>, then "  <b>y</b>", then </a>, each on its own
            // line.
            flag = GetChildren().f() > 0;
            if (flag)
            {
                for (int index = 0; index < GetChildren().f(); index++)
                {
                    GetChild(index).Write(indent + "  ", writer);
                }
                writer.pW("\r\n").pW(indent).pW("</");
                flag = GetName().Equals("~empty~");
                if (!flag)
                {
                    writer.pW(GetName());
                }
                writer.pW(">");
            }
            else
            {
                // Leaf elements put their encoded text and closing tag on the same line as the
                // opening tag.
                writer.pW(GetEncodedText());
                writer.pW("</");
                flag = GetName().Equals("~empty~");
                if (!flag)
                {
                    writer.pW(GetName());
                }
                writer.pW(">");
            }
        }
    }
    /// <summary>
    /// Accumulates a forest of XmlElementNode roots from successive AddXPath calls and serializes
    /// them in ToString; current is a cursor that AddXPath moves down the tree step by step and
    /// clears afterwards.
    /// </summary>
    internal class XPathXmlBuilder
    {
        private Xms roots;
        private XmlElementNode current;
        /// <summary>
        /// Default true: ToString writes an XML declaration before the roots.
        /// </summary>
        private bool includeDeclaration = true;
        /// <summary>
        /// When true, AddXPath takes the Row branches below, which group values as Row children
        /// instead of padding repeated elements.
        /// </summary>
        private bool includeMetadata = false;
        public XPathXmlBuilder()
        {
            roots = new Xms();
        }
        /// <summary>
        /// Adds a value to the XML document at the given XPath.
        /// </summary>
        /// <param name="xpath">The XPath related to your data.  ex: Sql_Operation/Data</param>
        /// <param name="value">The data you wish to assign to the XPath.</param>
        public void AddXPath(string xpath, string value)
        {
            // Each non-empty step is split into an element name, a zero-based index from a [n]
            // predicate (0 when absent), and an attribute name after @. The first step is resolved
            // among the roots and later steps among current's children, with filler elements
            // created so that the requested index exists. Example: on an empty builder, Root/Item
            // followed by Root/Item[1] yields one Root with two Item children.
            try
            {
                string[] steps = Xor.b(xpath, false, '/');
                for (int stepIndex = 0; stepIndex < steps.Length; stepIndex++)
                {
                    string step = steps[stepIndex];
                    // Empty steps are skipped without moving current.
                    bool flag = step.Equals("");
                    if (flag)
                    {
                        continue;
                    }
                    string elementName = GetElementName(step);
                    int index = 0;
                    flag = step.IndexOf('[') > -1;
                    if (flag)
                    {
                        index = GetIndex(step);
                    }
                    string attributeName = GetAttributeName(step);
                    flag = current == null;
                    if (flag)
                    {
                        // A root is reused when its name matches and its position equals the
                        // index. In metadata mode, a root whose first child is named Row is also
                        // reused, whatever its name.
                        for (int rootIndex = 0; rootIndex < roots.f(); rootIndex++)
                        {
                            XmlElementNode root = (XmlElementNode)roots.K(
                                rootIndex);
                            flag = (root.GetName().Equals(elementName) && index == rootIndex)
                                ||
                            (includeMetadata && root.GetChildren().f() > 0 && root.GetChild(0)
                                    .GetName().Equals("Row"));
                            if (flag)
                            {
                                current = root;
                                break;
                            }
                        }
                        //add the missing repeated blocks
                        while (!includeMetadata && roots.f()
                                 < index)
                        {
                            // Without metadata, empty roots named after the step are added while
                            // the root count is below the index. Example: Root[2] on a builder
                            // with no roots adds two placeholders, and the new root then lands
                            // third.
                            roots.Add(new XmlElementNode(
                                    elementName, "", "", null));
                        }
                        flag = current == null;
                        if (flag)
                        {
                            // No root matched, so a new root is created carrying the value (as
                            // text, or as the attribute when the step names one). It becomes
                            // current for the next step.
                            current = new XmlElementNode(elementName, value, attributeName, null);
                            roots.Add(current);
                        }
                        else
                        {
                            // An existing root reached by an attribute step gets the attribute
                            // added.
                            flag = !Xor.Xk(attributeName);
                            if (flag)
                            {
                                //Set the attribute
                                current.AddAttribute(attributeName, value);
                            }
                            else
                            {
                                // In metadata mode, a later index under a root whose first child
                                // is Row adds a new Row holding the value and moves into it.
                                flag = includeMetadata && index > 0 && current.GetChildren().f() > 0
                                    && current.GetChild(0).GetName().Equals("Row");
                                if (flag)
                                {
                                    XmlElementNode row = new XmlElementNode("Row", value, attributeName, null);
                                    current.AddChild(row);
                                    current = row;
                                }
                            }
                        }
                    }
                    else
                    {
                        bool found = false;
                        int matchCount = -1;
                        int matchPosition = -1;
                        // Counts children with the step's name until the count reaches the index,
                        // so matchPosition ends at the index-th match (zero-based), or at the last
                        // match when there are fewer. Example: children Item, Note, Item with
                        // index 1 stop with matchCount 1 and matchPosition 2.
                        for (int childIndex = 0; matchCount < index && childIndex < current.GetChildren().f(); childIndex++)
                        {
                            flag = current.GetChild(childIndex).GetName().Equals(elementName);
                            if (flag)
                            {
                                found = true;
                                matchCount++;
                                matchPosition = childIndex;
                            }
                        }

                        flag = !found;
                        if (flag)
                        {
                            flag = includeMetadata;
                            if (flag)
                            {
                                // Metadata special case: a Row step whose index equals the root
                                // count turns each root named like current into a Row child of the
                                // first root, counting each as a match. Afterwards roots.U(1) is
                                // called.
                                flag = roots.f() == index && elementName.Equals("Row");
                                if (flag)
                                {
                                    for (int rootIndex = 0; rootIndex < roots.f(); rootIndex++)
                                    {
                                        XmlElementNode root = (XmlElementNode)roots.K(rootIndex);
                                        flag = root.GetName().Equals(current.GetName());
                                        if (flag)
                                        {
                                            XmlElementNode row = new XmlElementNode("Row", root.GetText());
                                            ((XmlElementNode)roots.K(0)).AddChild(row);
                                            matchCount++;
                                        }
                                    }
                                    roots.U(1);
                                }
                            }
                            // Pads with empty siblings so the new node lands at the requested
                            // zero-based position. Example: with no existing Item and index 2,
                            // matchCount goes from -1 to 1 as two fillers are added, and the node
                            // becomes the third Item.
                            while (matchCount < index - 1)
                            {
                                XmlElementNode filler = new XmlElementNode(elementName, "", "", null);
                                current.AddChild(filler);
                                matchCount++;
                            }
                            // The value goes to the text when the step has no attribute and to the
                            // attribute otherwise. AddAttribute is called either way and ignores a
                            // name for which Xor.Xk reports true.
                            XmlElementNode node = new XmlElementNode(elementName, Xor.Xk(attributeName) ? value : "", null, null);
                            node.AddAttribute(attributeName, !Xor.Xk(attributeName) ? value : "");
                            current.AddChild(node);
                            current = node;
                        }
                        else
                        {
                            flag = matchCount == index;
                            if (flag)
                            {
                                // Only the last step writes the value, replacing the matched
                                // element's text or adding an attribute to it; earlier matched
                                // steps only move the cursor down.
                                flag = stepIndex == steps.Length - 1;
                                if (flag)
                                {
                                    current = current.GetChild(matchPosition);
                                    flag = Xor.Xk(attributeName);
                                    if (flag)
                                    {
                                        current.SetText(value);
                                    }
                                    else
                                    {
                                        current.AddAttribute(attributeName, value);
                                    }
                                }
                                else
                                {
                                    //Now check children
                                    current = current.GetChild(matchPosition);
                                }
                            }
                            else
                            {
                                flag = matchCount < index;
                                if (flag)
                                {
                                    // In metadata mode, a Row step with too few matches always
                                    // adds a new Row, and the cursor moves into it unless this is
                                    // the last step.
                                    flag = includeMetadata && elementName.Equals("Row");
                                    if (flag)
                                    {
                                        XmlElementNode node = new XmlElementNode(elementName, value, attributeName, null);
                                        current.AddChild(node);
                                        flag = stepIndex != steps.Length - 1;
                                        if (flag)
                                        {
                                            current = node;
                                        }
                                    }
                                    else
                                    {
                                        // Metadata case where the first child itself holds Row
                                        // children: the value becomes a new Row under the last
                                        // matched element, and that Row becomes current.
                                        flag = includeMetadata && index > 0 && current.GetChild(0).GetChildren().f() > 0 && current.GetChild(0).GetChild(0).GetName().Equals("Row");
                                        if (flag)
                                        {
                                            current = current.GetChild(matchPosition);
                                            XmlElementNode row = new XmlElementNode("Row", value, attributeName, null);
                                            current.AddChild(row);
                                            current = row;
                                        }
                                        else
                                        {
                                            // Fewer matches than the index: empty siblings fill
                                            // the gap so the new node becomes the index-th.
                                            // Example: one Item exists and Item[3] is asked for,
                                            // so matchCount 0 rises to 2 through two fillers, and
                                            // the node is the fourth Item.
                                            while (matchCount < index - 1)
                                            {
                                                XmlElementNode filler = new XmlElementNode(elementName, "", "", null);
                                                current.AddChild(filler);
                                                matchCount++;
                                            }
                                            XmlElementNode node = new XmlElementNode(elementName, value, attributeName, null);
                                            current.AddChild(node);
                                            current = node;
                                        }
                                    }
                                }
                                else
                                {
                                    throw new XHa("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                }
                            }
                        }
                    }
                }
                // Clearing current makes the next call start again from the roots. The finally
                // block repeats this so that a thrown error does not leave the cursor mid-tree.
                current = null;
            }
            catch (XHa error)
            {
                // Errors raised as XHa, including GetIndex failures, leave this method wrapped in
                // Xoa, with the text from error.g() after a fixed prefix. Other exception types
                // pass through unwrapped.
                throw new Xoa("Error adding XPath: " + error.g());
            }
            finally
            {
                current = null;
            }
        }
        /// <summary>
        /// Returns the attribute name of a path step.
        /// </summary>
        /// <param name="step">The node name.</param>
        private string GetAttributeName(string step)
        {
            // Without '@' the step has no attribute and the empty string is returned. Otherwise
            // everything past the first '@' is handed to Xry.a.
            int position = step.IndexOf('@');
            string result;
            bool found = position != -1;
            if (found)
            {
                result = Xry.a(step, position + 1);
            }
            else
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Returns the index given in the predicate of a path step.
        /// </summary>
        /// <param name="step">The name of the node.</param>
        private int GetIndex(string step)
        {
            // Only the first '[' and the first ']' are used, and if either is missing the text
            // stays 0. Any failure from Xor.XN becomes XHa naming the step, which AddXPath then
            // wraps.
            int start = step.IndexOf('[');
            int end = step.IndexOf(']');
            string indexText = "0";
            int result;
            bool found = start >= 0 && end >= 0;
            if (found)
            {
                indexText = Xry.P(step, start + 1, end);
            }
            try
            {
                result = Xor.XN(indexText);
            }
            catch (System.Exception )
            {
                throw new XHa("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + step);
            }
            return result;
        }
        /// <summary>
        /// Strips off any predicate
        /// </summary>
        /// <param name="step">The node name.</param>
        private string GetElementName(string step)
        {
            // '[' is checked before '@', so a step containing both is cut at the bracket. Without
            // a bracket it is cut at '@', and a plain step is returned whole.
            int bracket = step.IndexOf('[');
            int at;
            string result;
            bool found = bracket >= 0;
            if (found)
            {
                result = Xry.P(step, 0, bracket);
            }
            else
            {
                found = step.IndexOf('@') >= 0;
                if (found)
                {
                    at = step.IndexOf('@');
                    result = Xry.P(step, 0, at);
                }
                else
                {
                    result = step;
                }
            }
            return result;
        }
        /// <summary>
        /// Sets whether to return an XML version or not.
        /// </summary>
        public void SetIncludeDeclaration(bool value)
        {
            includeDeclaration = value;
        }
        /// <summary>
        /// Allows the XML document to be filled out a bit more with column metadata.
        /// </summary>
        public void SetIncludeMetadata(bool value)
        {
            includeMetadata = value;
        }
        /// <summary>
        /// The ToString method of XML creates the final XML string.
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // The declaration, if enabled, is written before the roots. Each root is then written
            // at zero indent in list order, and Write decides from writer.P() whether a line break
            // comes before it.
            Xra writer = new Xra();
            string result;
            bool flag = includeDeclaration;
            if (flag)
            {
                writer.pW("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            for (int index = 0; index < roots.f(); index++)
            {
                ((XmlElementNode)roots.K(index)).Write("", writer);
            }
            result = writer.ToString();
            return result;
        }
    }
    /// <summary>
    /// Tracks the slash-separated path of the open element in currentPath. While capturing, it
    /// collects text passed to Le and bytes passed to WB into currentValue, and files the finished
    /// value under its path in values.
    /// </summary>
    internal class XPathValueCollector : Ba
    {
        protected internal Xra currentPath = new Xra();
        protected internal Xra currentValue = new Xra();
        protected internal bool capturing = false;
        protected internal Xra errors = new Xra();
        private Xma<string> xpaths = new Xma<string>();
        /// <summary>
        /// Maps a path to every value captured for it, in the order the values were finished; a
        /// path seen again adds to its existing list.
        /// </summary>
        private XmQ<string, Xma<string>> values = new XmQ<string, Xma<string>>();
        /// <summary>
        /// Passed together with the bytes to Xor.AQ in WB.
        /// </summary>
        private string encoding = "utf-8";
        public XPathValueCollector() 
        {
        }
        public virtual void r(string uri, string tagName, string qualifiedName, bool isEmpty)
        {
            // The tag, stripped of any prefix, is added to currentPath as /tag. Capturing turns on
            // when Xry.K reports a match between any registered xpath and the new path; it is
            // never turned off here.
            tagName = StripNamespace(tagName);
            currentPath.pW("/").pW(tagName);
            string path = currentPath.ToString();
            foreach (string xpath in xpaths)
            {
                bool matches = Xry.K(xpath, path);
                if (matches)
                {
                    capturing = true;
                    break;
                }
            }
        }
        public virtual void G(string uri, string tagName, string qualifiedName, bool isEmpty)
        {
            // The prefix is stripped here as in r, so the length removed below matches what r
            // added.
            tagName = StripNamespace(tagName);
            // When capturing, the value is filed under the path before this tag is removed, and
            // capturing and currentValue are reset even if storing fails. Capturing therefore ends
            // at the next G call for any element, and the value is filed under that element's
            // path.
            bool flag = capturing;
            if (flag)
            {
                try
                {
                    string path = currentPath.ToString();
                    bool known;
                    known = values.ContainsKey(path);
                    if (known)
                    {
                        values.I(path).Add(currentValue.ToString());
                    }
                    else
                    {
                        Xma<string> list = new Xma<string>();
                        list.Add(currentValue.ToString());
                        values.d(path, list);
                    }
                }
                finally
                {
                    capturing = false;
                    currentValue = new Xra();
                }
            }
            // Removes what r added for this tag, namely the slash plus the stripped name. For tag
            // b, the length passed to X is P() minus 2.
            int length = currentPath.P() - (tagName.Length + 1);
            currentPath.X(length);
        }
        /// <summary>
        /// Appends an array of bytes to the value being collected.
        /// </summary>
        /// <param name="data">The data being written.</param>
        public void WB(byte[] data)
        {
            // Bytes are ignored unless capturing. An Xoa raised while converting them is recorded
            // in errors instead of propagating, and nothing is added to the value for that chunk.
            bool flag = capturing;
            if (flag)
            {
                try
                {
                    currentValue.pW(Xor.XQ(Xor.AQ(data, encoding)));
                }
                catch (Xoa error)
                {
                    this.errors.pW(Xor.Ek(error));
                }
            }
        }

        public void WN(string text)
        {
        }

        public void WF(string text)
        {
        }

        public void Yc(int index, string text)
        {
        }

        public void Yz(string name, string[] items)
        {
        }

        public void WV(string text)
        {
        }

        public void Wc(string text)
        {
        }

        public void Wz(string text)
        {
        }

        /// <summary>
        /// Appends text to the value being collected.
        /// </summary>
        public void Le(string name, string text)
        {
            // Text arriving outside a matched element is dropped.
            bool flag = capturing;
            if (flag)
            {
                currentValue.pW(text);
            }
        }

        public void LY(string name, string text)
        {
        }

        /// <summary>
        /// Removes namespaces from tag names...
        /// 
        /// </summary>
        /// <param name="tagName"/>
        /// <returns/>
        protected internal string StripNamespace(string tagName)
        {
            // Only the first colon counts, and the part past it is handed to Xry.a; a tag without
            // a colon is returned as is.
            int position = tagName.IndexOf(':');
            string result;
            bool found = position > -1;
            if (found)
            {
                result = Xry.a(tagName, position + 1);
            }
            else
            {
                result = tagName;
            }
            return result;
        }
    }
    /// <summary>
    /// Exposes named getters over the object held in table, each casting it to Be and returning
    /// what the corresponding member gives, with no caching or checks of its own.
    /// </summary>
    internal class ResultTableReader
    {
        /// <summary>
        /// Every method casts this field, so a table of another type fails with
        /// InvalidCastException and a null table with NullReferenceException.
        /// </summary>
        protected internal object table;
        /// <summary>
        /// Public, static and not readonly, so any code can change the value seen by all users.
        /// </summary>
        public static string PathSeparator = "/";
        private string[] names = null;
        private bool initialized = false;
        private string namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";
        /// <summary>
        /// Only derived classes and code in the same assembly can create an instance, and table has
        /// to be assigned before any getter is called.
        /// </summary>
        protected internal ResultTableReader()
        {
        }
        public virtual int GetRowCount()
        {
            int result;
            result = ((Be) table).y();
            return result;
        }
        public virtual string GetColumnTableName(int index)
        {
            string result;
            result = ((Be) table).v(index);
            return result;
        }
        public virtual string GetColumnName(int index)
        {
            string result;
            result = ((Be) table).d(index);
            return result;
        }
        public virtual string GetColumnType(int index)
        {
            string result;
            result = ((Be) table).f(index);
            return result;
        }
        public virtual string GetColumnSsisType(int index)
        {
            string result;
            result = ((Be) table).K(index);
            return result;
        }
        public virtual int GetColumnCount()
        {
            int result;
            result = ((Be) table).q();
            return result;
        }
        public virtual string GetColumnFieldName(int index)
        {
            string result;
            result = ((Be) table).n(index);
            return result;
        }
        public virtual string GetColumnAlias(int index)
        {
            string result;
            result = ((Be) table).I(index);
            return result;
        }
        public virtual string GetColumnRefName(int index)
        {
            string result;
            result = ((Be) table).w(index);
            return result;
        }
        public virtual string GetColumnUpdateName(int index)
        {
            string result;
            result = ((Be) table).b(index);
            return result;
        }
        public virtual string GetMoreRows()
        {
            string result;
            result = ((Be) table).a();
            return result;
        }
        public virtual string GetErrorMessage()
        {
            string result;
            result = ((Be) table).P();
            return result;
        }
        public virtual string GetMessages()
        {
            string result;
            result = ((Be) table).l();
            return result;
        }
        public virtual string GetOutput()
        {
            string result;
            result = ((Be) table).s();
            return result;
        }
        public virtual void SetScriptPath(string scriptPath)
        {
            ((Be) table).E(scriptPath);
        }
        /// <summary>
        /// This method is used to determine wether an XPath exists in a document.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public virtual bool HasXPath(string xpath)
        {
            bool result;
            // The query text is HasXPath= followed by the xpath, passed to the table's s. The
            // reply is converted to a bool by Xor.Ak, with false as the second argument.
            result = Xor.Ak(((Be) table).s("HasXPath=" + xpath), false);
            return result;
        }
        public virtual string GetElementKind()
        {
            string result;
            result = ((Be) table).H();
            return result;
        }
        public virtual string GetDataType()
        {
            string result;
            result = ((Be) table).b();
            return result;
        }
        public virtual string GetScript()
        {
            string result;
            result = ((Be) table).I();
            return result;
        }
        public virtual string GetColumnXPath(int index)
        {
            string result;
            result = ((Be) table).l(index);
            return result;
        }
        public virtual int GetPosition()
        {
            int result;
            result = ((Be) table).O();
            return result;
        }
        public virtual string GetColumnNodeName(int index)
        {
            string result;
            result = ((Be) table).H(index);
            return result;
        }
    }
    internal class TextConstants
    {
        /// <summary>
        /// Platform-dependent line break, unlike the fixed \r\n that XmlElementNode.Write emits.
        /// </summary>
        public static string LineBreak = System.Environment.NewLine;
    }
    internal class AsciiText
    {
        public AsciiText()
        {
        }
        private static readonly System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
    }
    internal class HelperA
    {
        public HelperA()
        {
        }
    }
    internal class HelperB
    {
        public HelperB()
        {
        }
    }
    internal class HelperC
    {
        public HelperC()
        {
        }
    }
    internal class HelperD
    {
        public HelperD()
        {
        }
    }
    internal class SimpleQueryTokenizer
    {
        private string separator = "=";
        private string value = "";

        internal SimpleQueryTokenizer()
        {
        }
    }
    /// <summary>
    /// Holds script execution settings around a connection that starts as null, so Close and
    /// SetProperty throw NullReferenceException until a connection is assigned.
    /// </summary>
    internal class ScriptFactory
    {
        protected Xmn parameters = new Xmn();
        protected Xmn attributes = new Xmn();
        protected string columnFilter = "*";
        protected string resourceName = null;
        protected string resourceType = null;
        protected XHy connection = null;
        protected byte[] data = null;
        private Xmn settings = new Xmn();
        private string currentStatement = "";
        private string scriptPath = "";
        private System.Exception lastError = null;
        private bool buffered = true;
        private bool cacheEnabled = true;
        protected bool executed = false;
        protected int rowIndex = 0;
        private XvX context = null;
        private ResultTableReader reader = null;
        private System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
        public ScriptFactory()
        {
        }
        protected virtual void Close()
        {
            // Forwards straight to the connection, with no state of its own changed.
            connection.iW();
        }
        protected virtual void SetProperty(string name, string value)
        {
            connection.Do(name, value);
        }
    }
    /// <summary>
    /// Static converters that trim string input and report failures as XHa, with the offending text
    /// in the message.
    /// </summary>
    internal class StringParser
    {
        public StringParser()
        {
        }
        /// <summary>
        /// Parses an integer from a string
        /// </summary>
        public static int ParseInt(string text)
        {
            int result;
            // Null gives 0 rather than an error. Other text is trimmed first, so " 42 " gives 42,
            // while "4.2", "", or a number beyond the int range throws XHa.
            bool isNull = text == null;
            if (isNull)
            {
                result = 0;
            }
            else
            {
                try
                {
                    result = int.Parse(text.Trim());
                }
                catch (System.Exception)
                {
                    throw new XHa("mirorel:StrFormat", "Error parsing integer value [" + text + "]");
                }
            }
            return result;
        }
        /// <summary>
        /// Parses a long from a string
        /// </summary>
        public static long ParseLong(string text)
        {
            long result;
            // Same rules as ParseInt over the long range: null is 0, surrounding spaces are
            // ignored, and anything long.Parse rejects becomes XHa.
            bool isNull = text == null;
            if (isNull)
            {
                result = 0;
            }
            else
            {
                try
                {
                    result = long.Parse(text.Trim());
                }
                catch (System.Exception)
                {
                    throw new XHa("mirorel:StrFormat", "Error parsing long value [" + text + "]");
                }
            }
            return result;
        }
        /// <summary>
        /// Parses bool from a string
        /// </summary>
        public static bool ParseBool(string text)
        {
            bool result;
            // Null or empty gives false. Otherwise the trimmed text matches yes, true, no and
            // false case-insensitively, and 1 and 0 exactly. Example: " Yes " is true and "0" is
            // false, while whitespace-only text trims to empty, matches nothing and throws XHa.
            bool flag = text == null || text.Length == 0;
            if (flag)
            {
                result = false;
            }
            else
            {
                text = text.Trim();
                flag = text.Equals("1") || text.ToLower()
                    .Equals("yes") || text.ToLower().Equals("true");
                if (flag)
                {
                    result = true;
                }
                else
                {
                    flag = 
                        text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false");
                    if (flag)
                    {
                        result = false;
                    }
                    else
                    {
                        throw new XHa("mirorel:StrFormat", "Error parsing boolean value [" + text + "]");
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Pairs a column name with an alias and an optional list of constraint strings, which is
    /// created on the first AddConstraint.
    /// </summary>
    internal sealed class ColumnSpec
    {
        /// <summary>
        /// Name of column
        /// </summary>
        protected internal string name;
        /// <summary>
        /// Alias of column or empty string ""
        /// </summary>
        protected internal string alias;
        /// <summary>
        /// List of column specific constraints
        /// </summary>
        protected internal Xms constraints;
        /// <summary>
        /// Empty name and empty alias, the latter meaning no alias.
        /// </summary>
        public ColumnSpec()
            : this("", "")
        {
        }
        /// <summary>
        /// Contructor for column to specifiy field/alias name pairing.
        /// </summary>
        /// <param name="name">field name</param>
        /// <param name="alias">alias name, empty string means no alias exists</param>
        public ColumnSpec(string name, string alias)
        {
            this.name = name;
            this.alias = alias;
        }
        /// <summary>
        /// Return column name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            string result = name;
            return result;
        }
        /// <summary>
        /// Return column alias
        /// </summary>
        /// <returns></returns>
        public string GetAlias()
        {
            string result = alias;
            return result;
        }
        /// <summary>
        /// Add a "column specific" contraint
        /// </summary>
        /// <param name="constraint"></param>
        public void AddConstraint(string constraint)
        {
            // The list is created lazily, so a spec with no constraints keeps a null list, which
            // HasConstraint treats as no match.
            bool isNull = constraints == null;
            if (isNull)
            {
                constraints = new Xms();
            }
            constraints.Add(constraint);
        }
        /// <summary>
        /// Check if constraint exists that matches
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        public bool HasConstraint(string constraint)
        {
            //test if specified column constraint matches at least 1 existing column specific constraint
            //if so, this will retrieve success for this constraint.
            bool found = false;
            // Returns false for a null list or a null argument, and skips null entries. It stops
            // at the first entry for which Xry.K(constraint, existing) is true.
            bool flag = constraints == null || constraint == null;
            if (!flag)
            {
                for (int index = 0; index < constraints.f(); index++)
                {
                    string existing = (string)constraints.K(index);
                    flag = existing != null && Xry.K(constraint, existing);
                    if (flag)
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
    }
}
