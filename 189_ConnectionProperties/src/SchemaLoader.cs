/*
 * Reads a schema XML file into a SchemaContext. Include elements pull in .segment files through
 * EdiDocumentHandler and .codelist files through FieldParser, and the Meta children set the
 * release and standard. Segment and Group elements build SchemaNode2 trees only inside a Group
 * named message or message_... . Groups are kept on a stack and attached to their parent, or added
 * as roots, when they close. LS and LE segments open and close a synthetic loop in the same way.
 */
namespace ConnectionProperties
{
    using System;

    internal sealed class SchemaLoader : AtomXmlWriter
    {
        private SchemaContext context;

        private string release;

        private string agency;

        private string version;

        /// <summary>
        /// Character data collected since the last start element; the Meta children read it when
        /// they close.
        /// </summary>
        private string text;

        private string schemaPath;

        /// <summary>
        /// -1 means outside the message group and 0 means inside it with no inner group open; each
        /// open Group or LS loop adds one.
        /// </summary>
        private int depth = -1;

        /// <summary>
        /// The node that ReadNodeAttributes writes into.
        /// </summary>
        private SchemaNode2 current = null;

        private EdiDocumentHandler segmentHandler;

        private FieldParser fieldParser;

        private NodeList stack = new NodeList();

        public SchemaLoader(SchemaContext schemaContext) : base(null, new object())
        {
            context = schemaContext;
            segmentHandler = new EdiDocumentHandler(schemaContext);
            fieldParser = new FieldParser(schemaContext);
            depth = -1;
            current = null;
        }

        /// <summary>
        /// Resets the state kept for each file before parsing. Included files are parsed as soon as
        /// their Include element is met, before the rest of this file.
        /// </summary>
        public void Load(string fileName)
        {
            depth = -1;
            current = null;
            release = null;
            agency = null;
            this.ResetState();
            this.SetValidation(false);
            stack.Clear();
            schemaPath = fileName;
            this.ParseFile(fileName);
        }

        private void IncludeFile(string href)
        {
            // The href is resolved against the directory of the schema file being loaded. Its
            // extension is compared in lower case, and any other extension is ignored.
            FileLocator file = new FileLocator(new FileLocator(schemaPath).GetDirectory(), href);
            string name = EdiStrings.ToLowerCase(href);
            if (name.EndsWith(".segment", System.StringComparison.Ordinal) == true)
            {
                segmentHandler.ParseDocument(file.GetPath());
            }
            else if (name.EndsWith(".codelist", System.StringComparison.Ordinal) == true)
            {
                fieldParser.ParseFieldDocument(file.GetPath());
            }
        }

        /// <summary>
        /// Requires agency and release from Meta. For X12 the release is read as an integer, one
        /// trailing zero is dropped by dividing by 10, and the result is padded with '0' to width
        /// 5, so 4010 becomes 401 and then 00401. For any other agency, version and release are
        /// joined with version first, and a null version adds nothing.
        /// </summary>
        private void ApplyMeta()
        {
            if (agency == null || release == null)
            {
                throw EdiStrings.CreateError("Schema file is missing required information in the <Meta> element.");
            }
            if (StringUtil.EqualsIgnoreCase(agency, "X12") == true)
            {
                context.SetStandard(0);
                int number = EdiStrings.ParseInt(release);
                if (release.EndsWith("0", System.StringComparison.Ordinal) == true)
                {
                    number /= 10;
                }
                release = EdiStrings.PadLeft(number, '0', 5);
                context.SetReleaseNumber(release);
            }
            else
            {
                context.SetStandard(1);
                release = version + release;
                context.SetReleaseNumber(release);
            }
        }

        /// <summary>
        /// Reads name, ref, minOccurs and maxOccurs into current and ignores other attributes.
        /// maxOccurs "unbounded" gives -1 and "5" gives 5.
        /// </summary>
        private void ReadNodeAttributes()
        {
            int index = 0;
            while (index < attributes.Count)
            {
                AttributeNode attribute = (AttributeNode)attributes[index];
                if (attribute.HasName("name") == true)
                {
                    current.SetTag(attribute.GetValue());
                }
                else if (attribute.HasName("ref") == true)
                {
                    current.SetReference(attribute.GetValue());
                }
                else if (attribute.HasName("minOccurs") == true)
                {
                    current.SetMinOccurs(EdiStrings.ParseInt(attribute.GetValue()));
                }
                else if (attribute.HasName("maxOccurs") == true)
                {
                    string value = attribute.GetValue();
                    if (StringUtil.EqualsIgnoreCase(value, "unbounded") == true)
                    {
                        current.SetMaxOccurs(-1);
                    }
                    else
                    {
                        current.SetMaxOccurs(EdiStrings.ParseInt(value));
                    }
                }
                index = index + 1;
            }
        }

        private void PushNode(SchemaNode2 node)
        {
            stack.Add(node);
        }

        private SchemaNode2 PeekNode()
        {
            SchemaNode2 node;
            if (stack.Count > 0)
            {
                node = (SchemaNode2)stack[stack.Count - 1];
            }
            else
            {
                node = null;
            }
            return node;
        }

        /// <summary>
        /// Returns null and leaves the stack alone when it is empty.
        /// </summary>
        private SchemaNode2 PopNode()
        {
            SchemaNode2 node = this.PeekNode();
            if (node != null)
            {
                stack.Truncate(stack.Count - 1);
            }
            SchemaNode2 result = node;
            return result;
        }

        public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool flag)
        {
            // Each start element clears the text buffer, so only text after the last opening tag
            // counts.
            this.text = "";
            if (StringUtil.EqualsIgnoreCase(localName, "Include") == true)
            {
                this.IncludeFile(this.GetAttribute("href"));
            }
            else if (depth >= 0)
            {
                if (StringUtil.EqualsIgnoreCase(localName, "Segment") == true)
                {
                    current = new SchemaNode2();
                    this.ReadNodeAttributes();
                    // An LS segment opens a synthetic loop, LSLoop1, which is pushed before LS is
                    // attached. LS therefore becomes the loop's first child and gives the loop its
                    // value through SchemaNode2.GetValue.
                    if (current.GetTag() != null && current.GetTag().Equals("LS"))
                    {
                        current.SetReference("LS");
                        SchemaNode2 loop = new SchemaNode2();
                        loop.SetTag("LSLoop1");
                        depth++;
                        this.PushNode(loop);
                    }
                    SchemaNode2 parent = this.PeekNode();
                    if (parent != null)
                    {
                        parent.AddChild(current);
                    }
                    else
                    {
                        context.AddRootNode(current);
                    }
                    // An LE segment is first attached inside the loop; then the loop is popped and
                    // attached to its own parent or to the roots, as a closing Group is.
                    if (current.GetTag() != null && current.GetTag().Equals("LE"))
                    {
                        current.SetReference("LE");
                        if ((depth = depth - 1) < 0)
                        {
                            return;
                        }

                        current = this.PopNode();
                        parent = this.PeekNode();
                        if (parent != null)
                        {
                            parent.AddChild(current);
                        }
                        else
                        {
                            context.AddRootNode(current);
                        }

                        current = null;
                    }
                }
                else if (StringUtil.EqualsIgnoreCase(localName, "Group") == true)
                {
                    // The group node is pushed before its attributes are read and joins its parent
                    // only when it closes.
                    depth++;
                    current = new SchemaNode2();
                    this.PushNode(current);
                    this.ReadNodeAttributes();
                }
            }
            else if (StringUtil.EqualsIgnoreCase(localName, "Group") == true)
            {
                // Only a group named message or message_..., in any case, starts collecting. It
                // resets depth and the stack but is not itself a node, so its direct children
                // become roots.
                string name = EdiStrings.ToLowerCase(this.GetAttribute("name"));
                if (name.Equals("message") || name.StartsWith("message_", System.StringComparison.Ordinal) == true)
                {
                    depth = 0;
                    stack.Clear();
                }
            }
        }

        public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool flag)
        {
            // Names are compared in lower case here, so the Meta child elements match in any case.
            qualifiedName = EdiStrings.ToLowerCase(qualifiedName);
            if (qualifiedName.Equals("release") == true)
            {
                release = this.text.Trim();
            }
            else if (qualifiedName.Equals("agency") == true)
            {
                agency = this.text.Trim();
            }
            else if (qualifiedName.Equals("version") == true)
            {
                version = this.text.Trim();
            }
            else if (qualifiedName.Equals("messagetype") == true)
            {
                context.SetMessageType(this.text.Trim());
            }
            else if (qualifiedName.Equals("meta") == true)
            {
                this.ApplyMeta();
            }
            else
            {
                if (depth >= 0)
                {
                    SchemaNode2 parent = null;
                    if (qualifiedName.Equals("group") == true)
                    {
                        // Closing the message group takes depth from 0 to -1 and returns without
                        // popping, because that group was never pushed.
                        if ((depth = depth - 1) < 0)
                        {
                            return;
                        }
                        current = this.PopNode();
                        parent = this.PeekNode();
                        if (parent != null)
                        {
                            parent.AddChild(current);
                        }
                        else
                        {
                            context.AddRootNode(current);
                        }
                        current = null;
                    }
                }
            }
        }

        public override void OnText(string value)
        {
            this.text = this.text + value;
        }
    }
}
