/*
 * Turns a parsed definition file into a WRC schema tree. F loads the definitions with Wke.v and
 * copies the standard, document type and version onto the root. It then walks the WkA record tree:
 * AddStructure handles the root record and AddRecord recurses into the rest. Each record is
 * resolved to its Wks segment by tag, and that segment's elements become simple (WBX) or composite
 * (WFm) fields. Records that have children are wrapped in WBk loop nodes. Element names are
 * produced through WXH.m with ElementMap, which lives on this instance and so is shared across
 * every call made on it.
 */
using System;
using System.Collections;
using dds240O;

namespace dds240O {
	/// <summary>
	/// Utility methods for converting a "dd" definition file
	/// into an XML Schema tree.
	/// </summary>
	internal sealed class Wkn : dOt {

		/// <summary>
		/// Converts a "dd" definition file to an XSD schema.
		/// </summary>
		/// <param name="ddFile">The "dd" definition file.</param>
		public WRC F(String ddFile) {
			Wkq recordDefs= Wke.v(ddFile);
			WRC schema= new WRC();
			// Standard 1 is labelled EFACT and 0 is labelled X12. Any other value leaves the
			// specification name unset.
			switch (recordDefs.k()) {
			    case 1:
				    schema.C("EFACT");
				    break;
			    case 0:
				    schema.C("X12");
				    break;
			}
			schema.T(recordDefs.g());
			schema.U(recordDefs.d());
			schema.a(schema.n() + "_" + schema.l() + "_" + schema.a());
			AddStructure((WjF)schema, recordDefs, recordDefs.F());
			return schema;
		}

		/// <summary>
		/// Recursively creates a set of elements for a given
		/// ddFile and a root element, creating its children.
		/// </summary>
		/// <param name="node">The Node instance to add children to.</param>
		/// <param name="recordDefs">The set of record definitions.</param>
		/// <param name="recordDef">The set of record definitions for a given element.</param>
		private void AddStructure(WjF node, Wkq recordDefs, WkA recordDef) {
			WRk schemaTag= new WRk();
			((WjF)schemaTag).a(WXH.m(ElementMap, recordDef.g(), false));
			// The root segment takes its tag and its MIN/MAX bounds from the root record. It is
			// never wrapped in a loop, even though it has children.
			schemaTag.a(recordDef.g());
			schemaTag.n(recordDef.a());
			schemaTag.l(recordDef.T());
			// Every record tag must exist in the records file's table, otherwise conversion stops
			// with an error naming the tag.
			Wks segment= recordDefs.g(recordDef.g());
			if (segment == null) {
				throw WXH.E("Could not find segment " + recordDef.g());
			}
			ForElements(schemaTag, segment);
			node.d((WjF)schemaTag);
			dRs children= recordDef.m();
			// The root's children are added to node as siblings of the root segment, not nested
			// inside it. The first Count-1 children and then the last one are all passed to
			// AddRecord in order.
			for (int i= 0; i < children.Count - 1; i++) {
				WkA subLoop= (WkA)children[i];
				this.AddRecord(node, recordDefs, subLoop);
			}
			WkA last= (WkA)children[children.Count - 1];
			this.AddRecord(node, recordDefs, last);
		}

		/// <summary>
		/// Recursively considers a record def and adds it and
		/// its children to the structure.
		/// </summary>
		/// <param name="node">The Node instance to add children to.</param>
		/// <param name="recordDefs">The set of record definitions.</param>
		/// <param name="recordDef">The set of record definitions for a given element.</param>
		private void AddRecord(WjF node, Wkq recordDefs, WkA recordDef) {
			WRk segment= new WRk();
			segment.n(recordDef.a());
			segment.l(recordDef.T());
			segment.a(recordDef.g());
			((WjF)segment).a(WXH.m(ElementMap, recordDef.g(), false));

			// A record with children becomes a loop named tag plus Loop, carrying the record's
			// bounds. For example, N1 with MIN 0 and MAX 200 gives loop N1Loop 0..200. The N1
			// segment inside it is fixed at 1..1, and the children follow it within the loop.
			if (recordDef.d()) {
				// It's a loop
				WBk loop= new WBk();
				loop.a(WXH.m(ElementMap, recordDef.g() + "Loop", true));
				loop.l(recordDef.T());
				loop.n(recordDef.a());
				segment.n(1);
				segment.l(1);
				node.d((WjF)loop);
				// From here on the segment and all children are added to the loop instead of the
				// caller's node.
				node= loop;
			}
			Wks st= recordDefs.g(recordDef.g());
			if (st == null) {
				throw WXH.E("Could not find segment " + recordDef.g());
			}
			ForElements(segment, st);
			node.d((WjF)segment);

			if (recordDef.d()) {
				dRs children= recordDef.m();
				for (int i= 0; i < children.Count; i++) {
					WkA subLoop= (WkA)children[i];
					this.AddRecord(node, recordDefs, subLoop);
				}
			}
		}

		/// <summary>
		/// Composes the elements for a given "segment" as supplied from
		/// its dd_file parts.
		/// </summary>
		/// <param name="segment">The Node instance to add children to.</param>
		/// <param name="segmentDef">The set of "elements" that comprise the specific segment.</param>
		private void ForElements(WRk segment, Wks segmentDef) {
			dRs elements= segmentDef.B();
			for (int i= 0; i < elements.Count; i++) {
				WkU field= (WkU)elements[i];
				// Elements whose name WXH.m matches against BOTSID are left out of the schema.
				if (WXH.m("BOTSID", field.F())) {
					continue;
				}
				WFR fieldTag;
				if (field.R()) {
					fieldTag= MakeComposite(field);
				} else {
					fieldTag= this.MakeComponent(field);
				}
				segment.l(fieldTag);
			}
		}

		/// <summary>
		/// Makes a "composite" element from the set of given dd_file parameters.
		/// </summary>
		/// <param name="composite">The "composite" to make an XML Schema element from.</param>
		private WFm MakeComposite(WkU composite) {
			WFm node= new WFm();
			node.m(FormatFieldName(composite.F()));
			node.Y(this.UsageToOccurrence(composite.a()));
			dRs components= composite.x();
			for (int i= 0; i < components.Count; i++) {
				WkU component= (WkU)components[i];
				WBX field= this.MakeComponent(component);
				// Component names are overwritten with a value derived from the composite's name
				// and a 1-based position. The first component gets index 1, the second index 2,
				// and so on.
				field.m(WXH.v(node.h(), i + 1));
				node.E(field);
			}
			return node;
		}

		/// <summary>
		/// Makes a "component" element from the set of given dd_file parameters.
		/// </summary>
		/// <param name="component">The "component" to make an XML Schema element from.</param>
		private WBX MakeComponent(WkU component) {
			WBX node= new WBX();
			node.m(FormatFieldName(component.F()));
			node.d(component.n());
			node.v(component.l());
			// The data-type string is converted by WXH.a into the field's type.
			node.T(WXH.a(component.k()));
			node.Y(this.UsageToOccurrence(component.a()));
			return node;
		}

		/// <summary>
		/// Replaces '#'s in the element names since these
		/// are not valid XML tag characters.
		/// </summary>
		/// <param name="name">The name of the element to reformat.</param>
		private String FormatFieldName(String name) {
			// Each '#' becomes '_'. For example, A#1 becomes A_1. No other characters are changed.
			String result= name.Replace('#', '_');
			return result;
		}

		/// <summary>
		/// Converts a CHAR descriptor to an int value.
		/// </summary>
		/// <param name="charValue">The char value to assign a value to.</param>
		private int UsageToOccurrence(char charValue) {
            // Only the usage 'M' gives 1. Every other character, including the default '\0', gives
            // 0.
            if (charValue == 'M') {
                return 1;
            }

            return 0;
		}

		/// <summary>
		/// The map of IDs to what their element names will be in
		/// the schema.
		/// </summary>
		private Hashtable ElementMap= new Hashtable();
	}
}
