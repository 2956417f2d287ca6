/*
 * Builds a tree of EDI schema objects from a schema file. BuildSchema loads the file into a fresh
 * SchemaRegistry through SchemaFileReader, copies the standard, agency and release onto the root,
 * then hands the registry's top-level nodes to AddNodes. AddNodes recurses: nodes with children
 * become GroupNode loops, and leaf nodes become EdiSchemaGroup segments whose elements come from
 * the registry's group table. AddElements and CreateComposite expand each element by its repeat
 * count, and CreateElement maps the type text to a numeric data type and attaches any code list.
 * usedNames is passed to every EdiHelper.UniqueName call and is never cleared, so it gathers names
 * across all BuildSchema calls on one instance.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SchemaBuilder : KeyBase
	{
		private const int TypeString = 3;
		private const int TypeDecimal = 4;
		private const int TypeDate = 5;
		private const int TypeTime = 6;

		public EdiComponentBase BuildSchema(string path)
		{
			SchemaRegistry registry = new SchemaRegistry();
			SchemaFileReader reader = new SchemaFileReader(registry);
			reader.LoadSchema(path);
			EdiComponentBase schema = new EdiComponentBase();
			// Only the two known standard values set a standard; any other value leaves it unset.
			// SchemaRegistry.version starts at 0, which equals StandardX12, so a schema whose Meta
			// never set a version is treated as X12.
			switch (registry.GetVersion())
			{
				case SchemaRegistry.StandardEdifact:
					schema.SetStandard("EFACT");
					break;
				case SchemaRegistry.StandardX12:
					schema.SetStandard("X12");
					break;
			}
			schema.SetAgency(registry.GetAgency());
			schema.SetText(registry.GetRelease());
			this.AddNodes((SchemaNode3) schema, registry, registry.GetTopLevelNodes());
			EdiComponentBase result = schema;
			return result;
		}

		private void AddNodes(SchemaNode3 target, SchemaRegistry registry, ObjectList nodes)
		{
			for (int index = 0; index < nodes.Count; index++)
			{
				SchemaNode2 node = (SchemaNode2) nodes[index];
				if (node.HasChildren())
				{
					GroupNode group = new GroupNode();
					// A loop's name comes from its first leaf's effective name plus "Loop". For
					// example, a group whose first segment is named N1 yields "N1Loop", which is
					// then passed through UniqueName.
					group.SetName(EdiHelper.UniqueName(usedNames, node.GetEffectiveName() + "Loop", true));
					group.SetMinOccurs(node.GetMinOccurs());
					group.SetMaxOccurs(node.GetMaxOccurs());
					this.AddNodes((SchemaNode3) group, registry, node.GetChildren());
					target.AddChild(group);
				}
				else
				{
					EdiSchemaGroup segment = new EdiSchemaGroup();
					segment.SetMinOccurs(node.GetMinOccurs());
					segment.SetMaxOccurs(node.GetMaxOccurs());
					// For a leaf node, the effective name is its node name, falling back to its
					// ref name.
					segment.SetSegmentId(node.GetEffectiveName());
					segment.SetName(EdiHelper.UniqueName(usedNames, node.GetElementName(), false));
					// The segment's element layout is looked up by ref name in the groups table,
					// not the segments table. When nothing is registered under that name, the
					// segment is added with no elements and no text.
					SchemaNode2 definition = registry.FindGroup(node.GetRefName());
					if (definition != null)
					{
						segment.SetText(definition.GetCodeListName());
						this.AddElements(segment, registry, definition.GetChildren());
					}
					target.AddChild(segment);
				}
			}
		}

		private void AddElements(EdiSchemaGroup segment, SchemaRegistry registry, ObjectList elements)
		{
			// position runs across all elements and all their repeats. For example, element A with
			// repeat 1 followed by element B with repeat 3 gives positions 1, 2, 3, 4.
			int position = 0;
			int index = 0;
			for (; index < elements.Count; index++)
			{
				SchemaNode2 element = (SchemaNode2) elements[index];
				SchemaNode2 definition = element;
				if (!EdiHelper.IsNullOrEmpty(element.GetRefName()))
				{
					// An element with a ref uses the shared definition from the segments table; an
					// element without one is its own definition.
					definition = registry.FindSegment(element.GetRefName());
				}
				EdiComponent component = null;
				// A repeat count of 0 adds nothing, and a count of 3 adds three separate
				// components from the same definition.
				for (int repeat = 0; repeat < element.GetRepeatCount(); repeat++)
				{
					if (definition.HasChildren())
					{
						component = this.CreateComposite(element, definition, registry, segment.GetTag(), ++position);
					}
					else
					{
						component = this.CreateElement(element, definition, registry, segment.GetTag(), ++position);
					}
					// The code list name is taken from the definition rather than from the
					// referencing element.
					component.SetCodeListName(definition.GetCodeListName());
					segment.AddElement(component);
				}
			}
		}

		private ICompositeField CreateComposite(SchemaNode2 element, SchemaNode2 definition, SchemaRegistry registry, string tag, int position)
		{
			ICompositeField composite = new ICompositeField();
			// A single occurrence keeps the element's own name. Repeated occurrences are named
			// from the tag and position instead, so each copy gets its own name.
			if (element.GetRepeatCount() <= 1)
			{
				composite.SetName(element.GetElementName());
			}
			else
			{
				composite.SetName(EdiHelper.IndexedName(tag, position));
			}
			composite.SetMinOccurs(element.GetMinOccurs());
			composite.SetMaxOccurs(element.GetMaxOccurs());
			// Numbering restarts at 0 inside each composite, and the composite's name serves as
			// the tag for indexed component names.
			int componentPosition = 0;
			ObjectList components = definition.GetChildren();
			for (int index = 0; index < components.Count; index++)
			{
				SchemaNode2 component = (SchemaNode2) components[index];
				SchemaNode2 componentDefinition = component;
				if (!EdiHelper.IsNullOrEmpty(component.GetRefName()))
				{
					componentDefinition = registry.FindSegment(component.GetRefName());
				}
				for (int repeat = 0; repeat < component.GetRepeatCount(); repeat++)
				{
					EdiRepeatable field = this.CreateElement(component, componentDefinition, registry, composite.GetName(), ++componentPosition);
					composite.AddElement(field);
				}
			}
			ICompositeField result = composite;
			return result;
		}

		private EdiRepeatable CreateElement(SchemaNode2 element, SchemaNode2 definition, SchemaRegistry registry, string tag, int position)
		{
			EdiRepeatable field = new EdiRepeatable();
			if (element.GetRepeatCount() <= 1)
			{
				field.SetName(element.GetElementName());
			}
			else
			{
				field.SetName(EdiHelper.IndexedName(tag, position));
			}
			field.SetMinOccurs(element.GetMinOccurs());
			field.SetMaxOccurs(element.GetMaxOccurs());
			// Count and depth come from the definition, so an element with no explicit definition
			// uses the SchemaNode2 defaults of 0 and 1.
			field.SetCount(definition.GetCount());
			field.SetDepth(definition.GetDepth());
			field.SetDataType(this.MapDataType(definition.GetValueText()));
			// Code lists are looked up by the definition's node name. With no match, the field
			// keeps no code list.
			ObjectList codes = registry.FindCodeList(definition.GetNodeName());
			if (codes != null)
			{
				field.SetCodeList(codes);
			}
			EdiRepeatable result = field;
			return result;
		}

		private int MapDataType(string typeName)
		{
			// The match is case-insensitive through ToLower. For example, "Decimal" gives
			// TypeDecimal (4), and any unlisted type name falls back to TypeString (3).
			typeName = EdiHelper.ToLower(typeName);
			int result;
			if (typeName.Equals("string"))
			{
				result = TypeString;
			}
			else if (typeName.Equals("decimal"))
			{
				result = TypeDecimal;
			}
			else if (typeName.Equals("time"))
			{
				result = TypeTime;
			}
			else if (typeName.Equals("date"))
			{
				result = TypeDate;
			}
			else
			{
				result = TypeString;
			}
			return result;
		}

		private System.Collections.Hashtable usedNames = new System.Collections.Hashtable();
	}
}
