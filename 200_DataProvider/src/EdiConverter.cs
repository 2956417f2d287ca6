/*
 * Turns a schema file into an EdiReader tree. Convert fills a fresh SchemaRegistry through
 * SchemaLoader, picks the reader's syntax label and sets its tag and version from the registry,
 * then BuildNodes walks the registry's root nodes. Nodes with children become LoopElement objects
 * and recurse; leaf nodes become EdiNodeValue segments whose fields BuildFields expands, from the
 * referenced group definition, into simple or composite elements. Repeated elements are named from
 * the parent tag plus a running index, and every loop and segment name passes through one shared
 * uniqueNames table.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal sealed class EdiConverter : BaseComponent
    {
        public EdiReader Convert(String path)
        {
            SchemaRegistry registry = new SchemaRegistry();
            SchemaLoader loader = new SchemaLoader(registry);
            loader.LoadSchema(path);
            EdiReader reader = new EdiReader();
            // ApplyMeta stores 0 for an X12 agency and 1 for any other agency, so 1 selects
            // "EFACT" and 0 selects "X12"; any other value leaves T uncalled.
            switch (registry.IsEnabled())
            {
                case (1):
                    reader.T("EFACT");
                    break;
                case (0):
                    reader.T("X12");
                    break;
            }
            reader.SetTag(registry.GetMessageType());
            reader.d(registry.GetVersion());
            BuildNodes(reader, registry, registry.GetRootNodes());
            return reader;
        }
        /// <summary>
        /// Convert never clears this table, so names given to EdiHelpers.NextUniqueKey in one call
        /// stay in it for later calls on the same instance.
        /// </summary>
        private Hashtable uniqueNames = new Hashtable();
        /// <summary>
        /// Each node is added to parent only after its own children are built, so a loop or segment
        /// reaches its parent complete, in the order of nodes.
        /// </summary>
        private void BuildNodes(SchemaNode2 parent, SchemaRegistry registry, ItemList nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                SchemaNode node = (SchemaNode)nodes[i];
                if (node.GetPath())
                {
                    LoopElement loop = new LoopElement();
                    // ResolveName on a node with children takes its first child's name, so a loop
                    // opened by an LS segment is based on "LS" plus "Loop", that is "LSLoop",
                    // before NextUniqueKey is applied.
                    loop.SetName(EdiHelpers.NextUniqueKey(uniqueNames, node.ResolveName() + "Loop", true));
                    loop.SetMinOccurs(node.GetMinOccurs());
                    loop.SetMaxOccurs(node.GetMaxOccurs());
                    BuildNodes(loop, registry, node.GetChildren());
                    parent.AddChild(loop);
                }
                else
                {
                    EdiNodeValue segment = new EdiNodeValue();
                    segment.SetMinOccurs(node.GetMinOccurs());
                    segment.SetMaxOccurs(node.GetMaxOccurs());
                    segment.U(node.ResolveName());
                    segment.SetName(EdiHelpers.NextUniqueKey(uniqueNames, node.ResolveCode(), false));
                    // A leaf's reference name is looked up among groups; with no match the segment
                    // is added with no tag and no fields.
                    SchemaNode definition = registry.FindGroup(node.GetReferenceName());
                    if (definition != null)
                    {
                        segment.SetTag(definition.GetPath3());
                        BuildFields(segment, registry, definition.GetChildren());
                    }
                    parent.AddChild(segment);
                }
            }
        }
        private void BuildFields(EdiNodeValue segment, SchemaRegistry registry, ItemList fields)
        {
            // index counts across every field and every repeat of the segment and is not restarted
            // per field: a first field with two repeats takes 1 and 2, and the next field starts
            // at 3.
            int index = 0;
            for (int j = 0; j < fields.Count; j++)
            {
                SchemaNode field = (SchemaNode)fields[j];
                SchemaNode definition = field;
                // A field with a reference name takes its definition from the registry's segment
                // table; otherwise the field is its own definition. A repeat count of zero adds
                // nothing for it.
                if (EdiHelpers.IsEmpty(field.GetReferenceName()) == false)
                {
                    definition = registry.FindSegment(field.GetReferenceName());
                }
                SchemaNode3 element = null;
                for (int k = 0; k < field.GetRepeats(); k++)
                {
                    // A definition with children becomes a composite, otherwise a simple element;
                    // both take their description from the definition's GetPath3 value.
                    if (definition.GetPath())
                    {
                        element = BuildComposite(field, definition, registry, segment.DisplayTag(), ++index);
                    }
                    else
                    {
                        element = this.BuildSimple(field, definition, registry, segment.DisplayTag(), ++index);
                    }
                    element.SetDescription(definition.GetPath3());
                    segment.I(element);
                }
            }
        }
        private CompositeSchemaNode BuildComposite(SchemaNode field, SchemaNode definition, SchemaRegistry registry, String tag, int index)
        {
            CompositeSchemaNode composite = new CompositeSchemaNode();
            // Only a repeated field gets an indexed name, built by EdiHelpers.ConcatZeroPadded
            // from the segment tag and index; a single field keeps its ResolveCode value.
            if (field.GetRepeats() > 1)
            {
                composite.SetName(EdiHelpers.ConcatZeroPadded(tag, index));
            }
            else
            {
                composite.SetName(field.ResolveCode());
            }
            composite.SetMinOccurs(field.GetMinOccurs());
            composite.SetMaxOccurs(field.GetMaxOccurs());
            // count restarts for each composite and runs across all its parts and repeats, and the
            // indexed names of its simple elements use the composite's own name as prefix.
            int count = 0;
            ItemList parts = definition.GetChildren();
            for (int j = 0; j < parts.Count; j++)
            {
                SchemaNode part = (SchemaNode)parts[j];
                SchemaNode partDefinition = part;
                if (EdiHelpers.IsEmpty(part.GetReferenceName()) == false)
                {
                    partDefinition = registry.FindSegment(part.GetReferenceName());
                }
                for (int k = 0; k < part.GetRepeats(); k++)
                {
                    SimpleNode simple = this.BuildSimple(part, partDefinition, registry, composite.GetName(), ++count);
                    composite.AddChild(simple);
                }
            }
            return composite;
        }
        private SimpleNode BuildSimple(SchemaNode field, SchemaNode definition, SchemaRegistry registry, String tag, int index)
        {
            SimpleNode simple = new SimpleNode();
            if (field.GetRepeats() > 1)
            {
                simple.SetName(EdiHelpers.ConcatZeroPadded(tag, index));
            }
            else
            {
                simple.SetName(field.ResolveCode());
            }
            ((SchemaNode3)simple).SetMinOccurs(field.GetMinOccurs());
            ((SchemaNode3)simple).SetMaxOccurs(field.GetMaxOccurs());
            // The two casts above bind min and max to SchemaNode3's members with the field's
            // values; from here on the definition supplies ordinal, usage (through the uncast
            // SetMaxOccurs) and the data-type text read by IsEnabled.
            simple.W(definition.GetOrdinal());
            simple.SetMaxOccurs(definition.GetUsage());
            simple.m(GetDataType(definition.IsEnabled()));
            // Code lists are keyed by the definition's segment id, matching the Field Name under
            // which FieldValueHandler stores them; with no list, E is not called.
            ItemList codes = registry.FindFieldList(definition.GetSegmentId());
            if (codes != null)
            {
                simple.E(codes);
            }
            return simple;
        }
        /// <summary>
        /// Lower-cases the name first, so "Decimal" gives 4; "string" and any unlisted name such as
        /// "numeric" give 3, "date" gives 5 and "time" gives 6.
        /// </summary>
        private int GetDataType(String typeName)
        {
            typeName = EdiHelpers.ToLowerInvariant(typeName);
            int type;
            if (typeName.Equals("string") == true)
            {
                type = 3;
            }
            else if (typeName.Equals("decimal") == true)
            {
                type = 4;
            }
            else if (typeName.Equals("time") == true)
            {
                type = 6;
            }
            else if (typeName.Equals("date") == true)
            {
                type = 5;
            }
            else
            {
                type = 3;
            }
            return type;
        }
    }
}
