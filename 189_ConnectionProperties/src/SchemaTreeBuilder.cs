/*
 * Turns a schema file into an EdiLoop tree. BuildTree loads the file into a fresh SchemaContext
 * through SchemaLoader, then AddNodes walks the root nodes. Nodes with children become
 * LoopDefinition objects and recurse; leaves become SegmentDefinition objects whose elements come
 * from the definition their reference points to. AddElements, CreateComposite and CreateElement
 * expand repeats, number positions, and attach types and code lists.
 */
namespace ConnectionProperties
{
    using System;
    using System.Collections;

    internal sealed class SchemaTreeBuilder : CertificateItemBase
    {
        /// <summary>
        /// Passed to every MakeUniqueName call of this builder, including the calls made by later
        /// BuildTree calls on the same instance.
        /// </summary>
        private Hashtable usedNames = new Hashtable();

        public EdiLoop BuildTree(string fileName)
        {
            SchemaContext context = new SchemaContext();
            SchemaLoader loader = new SchemaLoader(context);

            loader.Load(fileName);

            EdiLoop root = new EdiLoop();

            // Standard 1 is named EFACT and 0 is named X12; any other value leaves the name unset.
            if (context.GetStandard() == 1)
            {
                root.SetStandardName("EFACT");
            }
            else if (context.GetStandard() == 0)
            {
                root.SetStandardName("X12");
            }

            root.SetName(context.GetMessageType());
            root.SetRelease(context.GetReleaseNumber());

            this.AddNodes(root, context, context.GetRootNodes());
            EdiLoop result = root;
            return result;
        }

        private void AddNodes(EdiNode parent, SchemaContext context, NodeList nodes)
        {
            int index = 0;
            while (index < nodes.Count)
            {
                SchemaNode2 node = (SchemaNode2)nodes[index];
                if (node.HasChildren() == true)
                {
                    LoopDefinition loop = new LoopDefinition();
                    // A loop is named from the node's value plus Loop, so a loop that starts with
                    // an LS segment asks for LSLoop. The loop is added to its parent only after
                    // its children are filled.
                    loop.SetName(EdiStrings.MakeUniqueName(usedNames, node.GetValue() + "Loop", true));
                    loop.SetMinOccurs(node.GetMinOccurs());
                    loop.SetMaxOccurs(node.GetMaxOccurs());
                    this.AddNodes(loop, context, node.GetChildren());
                    parent.AddChild(loop);
                }
                else
                {
                    SegmentDefinition segment = new SegmentDefinition();
                    segment.SetMinOccurs(node.GetMinOccurs());
                    segment.SetMaxOccurs(node.GetMaxOccurs());
                    segment.SetTag(node.GetValue());
                    // The tag comes from GetValue (tag, else reference), but the name comes from
                    // GetLookupKey (display name, then reference, then tag).
                    segment.SetName(EdiStrings.MakeUniqueName(usedNames, node.GetLookupKey(), false));
                    // The segment's reference is looked up among the element definitions. Without
                    // a match the segment gets no usage and no elements.
                    SchemaNode2 definition = context.FindElementDef(node.GetReference());
                    if (definition != null)
                    {
                        segment.SetUsage(definition.GetCode());
                        this.AddElements(segment, context, definition.GetChildren());
                    }
                    parent.AddChild(segment);
                }
                index = index + 1;
            }
        }

        private void AddElements(SegmentDefinition segment, SchemaContext context, NodeList nodes)
        {
            // Positions run across the whole segment and advance once per repeat. A node repeated
            // once followed by a node repeated three times gives position 1, then positions 2, 3
            // and 4.
            int position = 0;
            int index = 0;
            while (index < nodes.Count)
            {
                SchemaNode2 node = (SchemaNode2)nodes[index];
                SchemaNode2 definition = node;
                // A child with a reference takes its definition from the segment-definition table;
                // a child without one serves as its own definition.
                if (EdiStrings.IsEmpty(node.GetReference()) == false)
                {
                    definition = context.FindSegmentDef(node.GetReference());
                }
                SchemaNode element = null;
                int repeat = 0;
                while (repeat < node.GetRepeats())
                {
                    // A definition with children becomes a composite and any other becomes a
                    // simple element; both get the definition's code as their data type.
                    if (definition.HasChildren() == true)
                    {
                        element = this.CreateComposite(node, definition, context, segment.Tag(), ++position);
                    }
                    else
                    {
                        element = this.CreateElement(node, definition, context, segment.Tag(), ++position);
                    }
                    element.SetDataType(definition.GetCode());
                    segment.AddElement(element);
                    repeat++;
                }
                index++;
            }
        }

        private SchemaSequence CreateComposite(SchemaNode2 node, SchemaNode2 definition, SchemaContext context, string parentName, int position)
        {
            SchemaSequence composite = new SchemaSequence();
            // Repeated nodes are named from the parent name and position, because every copy would
            // otherwise get the same lookup key.
            if (node.GetRepeats() > 1)
            {
                composite.SetElementName(EdiStrings.BuildName(parentName, position));
            }
            else
            {
                composite.SetElementName(node.GetLookupKey());
            }
            composite.SetMinOccurs(node.GetMinOccurs());
            composite.SetMaxOccurs(node.GetMaxOccurs());

            // Child positions restart at 1 inside each composite and advance once per repeat, as
            // in AddElements.
            int childPosition = 0;
            NodeList children = definition.GetChildren();
            int index = 0;
            while (index < children.Count)
            {
                SchemaNode2 child = (SchemaNode2)children[index];
                SchemaNode2 childDefinition = child;
                if (EdiStrings.IsEmpty(child.GetReference()) == false)
                {
                    childDefinition = context.FindSegmentDef(child.GetReference());
                }
                int repeat = 0;
                while (repeat < child.GetRepeats())
                {
                    Element element = this.CreateElement(child, childDefinition, context, composite.GetElementName(), ++childPosition);
                    composite.AddChild(element);
                    repeat++;
                }
                index++;
            }
            SchemaSequence result = composite;
            return result;
        }

        private Element CreateElement(SchemaNode2 node, SchemaNode2 definition, SchemaContext context, string parentName, int position)
        {
            Element element = new Element();
            if (node.GetRepeats() > 1)
            {
                element.SetElementName(EdiStrings.BuildName(parentName, position));
            }
            else
            {
                element.SetElementName(node.GetLookupKey());
            }
            element.SetMinOccurs(node.GetMinOccurs());
            element.SetMaxOccurs(node.GetMaxOccurs());
            // Position, length, type and code list come from the definition; the name and
            // occurrence limits come from the referring node.
            element.SetPosition(definition.GetPosition());
            element.SetLength(definition.GetLength());
            element.SetType(this.ToTypeCode(definition.GetText()));
            NodeList codes = context.FindCodeList(definition.GetTag());
            if (codes != null)
            {
                element.SetCodeList(codes);
            }
            Element result = element;
            return result;
        }

        /// <summary>
        /// Maps string, decimal, date and time, in any case, to codes 3, 4, 5 and 6; any other name
        /// also gives 3.
        /// </summary>
        private int ToTypeCode(string typeName)
        {
            typeName = EdiStrings.ToLowerCase(typeName);
            int code;
            if (typeName.Equals("string") == true)
            {
                code = 3;
            }
            else if (typeName.Equals("decimal") == true)
            {
                code = 4;
            }
            else if (typeName.Equals("time") == true)
            {
                code = 6;
            }
            else if (typeName.Equals("date") == true)
            {
                code = 5;
            }
            else
            {
                code = 3;
            }
            return code;
        }

        public SchemaTreeBuilder()
        {
        }
    }
}
