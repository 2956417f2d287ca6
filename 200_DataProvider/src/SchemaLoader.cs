/*
 * Parses a message schema file through MarkupParser callbacks and fills a SchemaRegistry. Meta
 * child elements collect agency, release, version and message type, and the closing Meta tag turns
 * them into the registry's syntax and version. Include elements pass .segment files to a
 * SchemaBuilder and .codelist files to a FieldValueHandler, both bound to the same registry. Nodes
 * are collected only once a Group named "message" or "message_…" opens; from then on a stack of
 * open groups, tracked by depth, builds a SchemaNode tree whose top-level entries become the
 * registry's root nodes.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal sealed class SchemaLoader : MarkupParser
    {
        private SchemaRegistry registry;
        private String release;
        private string agency;
        private string version;
        private string text;
        private string schemaPath;
        private SchemaBuilder segmentLoader;
        /// <summary>
        /// Nesting level inside the message group: -1 means none is open, 0 is the message group
        /// itself, and each nested Group or LS bracket adds one.
        /// </summary>
        private int depth;
        private SchemaNode current;
        private FieldValueHandler fieldLoader;
        /// <summary>
        /// Open Group nodes and synthetic LS loops; the top entry is the parent of newly read
        /// segments.
        /// </summary>
        private ItemList stack = new ItemList();

        public SchemaLoader(SchemaRegistry schemaRegistry)
            : base(null, new Object())
        {
            registry = schemaRegistry;
            segmentLoader = new SchemaBuilder(schemaRegistry);
            fieldLoader = new FieldValueHandler(schemaRegistry);
            depth = -1;
            current = null;
        }
        /// <summary>
        /// Resets depth, the node stack and the agency and release values so a loader can be
        /// reused; schemaPath is kept so LoadInclude can resolve include names against it.
        /// </summary>
        public void LoadSchema(String path)
        {
            depth = -1;
            current = null;
            release = null;
            agency = null;
            CloseDocument();
            SetBuildDom(false);
            stack.Clear();
            schemaPath = path;
            ParseFile(path);
        }


        /// <summary>
        /// The include name is combined with schemaPath through FileHandle; the extension test uses
        /// the lower-cased name, so "A.SEGMENT" counts as a segment file, and other extensions are
        /// ignored.
        /// </summary>
        void LoadInclude(string fileName)
        {
            FileHandle file = new FileHandle(new FileHandle(schemaPath).x(), fileName);
            string path = file.rP();
            string extension = EdiHelpers.ToLowerInvariant(fileName);
            if (extension.EndsWith(".segment", StringComparison.Ordinal))
            {
                segmentLoader.Reset(path);
            }
            else
            {
                if (extension.EndsWith(".codelist", StringComparison.Ordinal))
                {
                    fieldLoader.Load(path);
                }
            }
        }
        private void ApplyMeta()
        {
            // Agency and release are required; version is not, since a null version concatenates
            // as empty text in the non-X12 branch.
            if ((agency == null) || (release == null))
            {
                throw EdiHelpers.ValidationError("Schema file is missing required information in the <Meta> element.");
            }
            if (StringHelper.sj(agency, "X12") == true)
            {
                registry.SetSyntax(0);
                // X12 releases are normalised: if ParseInt yields 4010 for "004010", the trailing
                // "0" divides it to 401, which EdiHelpers.PadNumber then pads with '0' to width 5.
                int number = EdiHelpers.ParseInt(release);
                if (release.EndsWith("0", StringComparison.Ordinal))
                {
                    number /= 10;
                }
                release = EdiHelpers.PadNumber(number, '0', 5);
                registry.SetVersion(release);
            }
            else
            {
                registry.SetSyntax(1);
                // Any other agency prefixes the release with the Version text, so version "D" and
                // release "96A" give "D96A".
                release = version + release;
                registry.SetVersion(release);
            }
        }
        /// <summary>
        /// Writes the current element's attributes into current, which must already be set; unknown
        /// attributes are skipped and missing ones keep SchemaNode's defaults of 1 for both
        /// occurrence limits.
        /// </summary>
        private void ReadNodeAttributes()
        {
            int i;
            for (i = 0; i < attributes.Count; i++)
            {
                XmlAttribute attribute = attributes[i];
                String val;
                if (attribute.MatchesName("name") == true)
                {
                    current.SetSegmentId(attribute.GetValue());
                }
                else if (attribute.MatchesName("ref") == true)
                {
                    current.SetReferenceName(attribute.GetValue());
                }
                else if (attribute.MatchesName("minOccurs") == true)
                {
                    current.SetMinOccurs(EdiHelpers.ParseInt(attribute.GetValue()));
                }
                else if (attribute.MatchesName("maxOccurs") == true)
                {
                    val = attribute.GetValue();
                    // "unbounded" is stored as -1.
                    if (StringHelper.sj(val, "unbounded") == true)
                    {
                        current.SetMaxOccurs(-1);
                    }
                    else
                    {
                        current.SetMaxOccurs(EdiHelpers.ParseInt(val));
                    }
                }
            }
        }
        private void PushNode(SchemaNode node)
        {
            stack.Add(node);
        }
        private SchemaNode PeekNode()
        {
            if (stack.Count > 0)
            {
                return (SchemaNode)stack[stack.Count - 1];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns null and leaves the stack unchanged when it is empty.
        /// </summary>
        private SchemaNode PopNode()
        {
            var node = PeekNode();
            if (node != null)
            {
                stack.Resize(stack.Count - 1);
            }
            return node;
        }
        public override void OnStartElement(string prefix, string name, string namespaceUri, bool empty)
        {
            // text is reset at every start tag and appended by OnTextNode, so an end tag sees only
            // the text after the last start tag, which fits leaf elements such as Release.
            text = "";
            if (StringHelper.sj(name, "Include") == true)
            {
                String href = GetAttributeValue("href");
                LoadInclude(href);
            }
            else
            {
                // Outside a message group only Include and the opening message Group are acted on;
                // other elements are skipped.
                if (depth >= 0)
                {
                    if (StringHelper.sj(name, "Segment") == true)
                    {
                        current = new SchemaNode();
                        ReadNodeAttributes();
                        // An LS segment opens a synthetic loop node with segment id "LSLoop1"; the
                        // loop is pushed before LS is attached, so LS becomes the loop's first
                        // child and following segments go into the loop.
                        if ((current.GetSegmentId() != null) && (current.GetSegmentId().Equals("LS") == true))
                        {
                            current.SetReferenceName("LS");
                            SchemaNode loop = new SchemaNode();
                            loop.SetSegmentId("LSLoop1");
                            depth++;
                            PushNode(loop);
                        }
                        SchemaNode other = PeekNode();
                        if (other != null)
                        {
                            other.AddChild(current);
                        }
                        else
                        {
                            registry.AddRootNode(current);
                        }
                        // An LE segment is first added to the loop and then closes it: the loop is
                        // popped and attached to the enclosing group, or to the root list when no
                        // group is open, as a closing Group tag does.
                        if ((current.GetSegmentId() != null) && (current.GetSegmentId().Equals("LE") == true))
                        {
                            current.SetReferenceName("LE");
                            if ((--depth) >= 0)
                            {
                                current = PopNode();
                                other = PeekNode();
                                if (other != null)
                                {
                                    other.AddChild(current);
                                }
                                else
                                {
                                    registry.AddRootNode(current);
                                }
                                current = null;
                            }
                        }
                    }
                    else if (StringHelper.sj(name, "Group") == true)
                    {
                        // A group is pushed at its start but attached to its parent only at its
                        // end tag, so the parent receives it with all its children in place.
                        depth++;
                        current = new SchemaNode();
                        PushNode(current);
                        ReadNodeAttributes();
                    }
                }
                else if (StringHelper.sj(name, "Group") == true)
                {
                    string groupName = EdiHelpers.ToLowerInvariant(GetAttributeValue("name"));
                    // Group names are compared lower-cased, so "Message" and "MESSAGE_A" both
                    // start collection.
                    if ((groupName.Equals("message") == true) || (groupName.StartsWith("message_", StringComparison.Ordinal) == true))
                    {
                        depth = 0;
                        stack.Clear();
                    }
                }
            }
        }
        public override void OnEndElementTag(string prefix, string namespaceUri, string name, bool empty)
        {
            // End tag names are lower-cased, so "Release" and "RELEASE" are handled alike.
            name = EdiHelpers.ToLowerInvariant(name);
            if (name.Equals("release") == true)
            {
                release = text.Trim();
            }
            else if (name.Equals("agency") == true)
            {
                agency = text.Trim();
            }
            else if (name.Equals("version") == true)
            {
                version = text.Trim();
            }
            else if (name.Equals("messagetype") == true)
            {
                registry.SetMessageType(text.Trim());
            }
            else if (name.Equals("meta") == true)
            {
                ApplyMeta();
            }
            else
            {
                if (depth >= 0)
                {
                    SchemaNode parent = null;
                    if (name.Equals("group") == true)
                    {
                        // Closing the message group takes depth from 0 to -1, so it is never
                        // popped and collection stops; a group directly inside it drops depth to
                        // 0, is popped, and with no group left on the stack becomes a root node.
                        if ((--depth) >= 0)
                        {
                            current = PopNode();
                            parent = PeekNode();
                            if (parent != null)
                            {
                                parent.AddChild(current);
                            }
                            else
                            {
                                registry.AddRootNode(current);
                            }
                            current = null;
                        }
                    }
                }
            }
        }
        public override void OnTextNode(String value)
        {
            text += value;
        }
    }
}
