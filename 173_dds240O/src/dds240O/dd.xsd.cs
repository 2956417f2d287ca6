/*
 * Builds a WRC schema tree from partner-description XML. The text or stream is parsed with WtF,
 * and the parse starts from its root node gvy. The root's name, docType, specName and version
 * attributes are copied, and then its children are walked (first child T(), next sibling s()). seg
 * and loop nodes become segment and loop objects. Inside segments, relVal nodes become relation
 * objects, and sde and cde nodes become simple and composite fields. Integer attributes are
 * converted with WXH.m.
 */
using System;

namespace dds240O {
	/// <summary>
	/// Utility methods for working with XML DOM tree.
	/// </summary>
	internal sealed class WkR : dOt {

		/// <summary>
		/// Returns the partner description XML tree corresponding to a
		/// given XML String.
		/// </summary>
		/// <param name="xmlString">The XML String.</param>
		public WRC T(String xmlString) {
			// A plain WtF with no custom state is used only to parse. The tree is then read from
			// its gvy root.
			WtF handler= new WtF(null, new Object());
			handler.Ml(xmlString);
			return ParseRoot(handler.gvy);
		}

		/// <summary>
		/// Returns the partner description XML tree corresponding to the
		/// given InputStream.
		/// </summary>
		/// <param name="inputStream">The input stream containing the partner
		/// description XML.
		/// </param>
		public WRC C(dmg inputStream) {
			WtF handler= new WtF(null, new Object());
			handler.Mo(inputStream);
			return ParseRoot(handler.gvy);
		}

		/// <summary>
		/// Maps an XML node into the partner_info's root node.
		/// </summary>
		/// <param name="node">The Node corresponding to the partner_info's root node.</param>
		private WRC ParseRoot(Wtn node) {
			WRC rootTag= new WRC();
			rootTag.a(GetAttribute(node, "name"));
			rootTag.T(GetAttribute(node, "docType"));
			rootTag.C(GetAttribute(node, "specName"));
			rootTag.U(GetAttribute(node, "version"));
			Wtn nextNode= node.T();
			// Each child goes through ParseNode. Tags other than seg and loop give null, and that
			// null is still passed to rootTag.d.
			while (nextNode != null) {
				rootTag.d(ParseNode(nextNode));
				nextNode= nextNode.s();
			}
			return rootTag;
		}

		/// <summary>
		/// Parser for nodes of "seg" or "loop" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WjF ParseNode(Wtn node) {
			String tagName= node.B();
			if ("seg".Equals(tagName)) {
				return ParseSegment(node);
			}
			else if ("loop".Equals(tagName)) {
				return ParseLoop(node);
			}
			return null;
		}

		/// <summary>
		/// Parser for nodes of "seg" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WjF ParseSegment(Wtn node) {
			WRk tag= new WRk();
			((WjF)tag).a(GetAttribute(node, "name"));
			tag.a(GetAttribute(node, "tag"));
			tag.n(GetIntAttribute(node, "minOccurs"));
			tag.l(GetIntAttribute(node, "maxOccurs"));
			Wtn nextNode= node.T();
			while (nextNode != null) {
				// relVal children become relations on the segment. Every other child goes to
				// ParseField, which returns null for tags other than sde and cde.
				if ("relVal".Equals(nextNode.B())) {
					tag.E(ParseRelVal(nextNode));
				} else {
					tag.l(ParseField(nextNode));
				}
				nextNode= nextNode.s();
			}
			return tag;
		}

		/// <summary>
		/// Parser for nodes of "relVal" element type inside a Segment.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WBF ParseRelVal(Wtn node) {
			WBF tag= new WBF();
			// valType is an integer attribute. The qualifier, when present and not empty, is added
			// first, and then each subject. So a qualifier of Q with subjects of 1,3 adds Q, 1 and
			// 3 in that order.
			tag.l(GetIntAttribute(node, "valType"));
			String qualifier= GetAttribute(node, "qualifier");
			if (qualifier != null && qualifier.Length > 0) {
				tag.k(qualifier);
			}
			String subjectList= GetAttribute(node, "subjects");
			// The subjects string is split with IIH on ',' and each piece is added in order.
			IIH st= new IIH(subjectList, ",");
			while (st.m()) {
				tag.k(st.d());
			}
			return tag;
		}

		/// <summary>
		/// Parser for nodes of "sde" or "cde" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WFR ParseField(Wtn node) {
			String tagName= node.B();
			if ("sde".Equals(tagName)) {
				return ParseSimpleElement(node);
			} else if ("cde".Equals(tagName)) {
				return ParseComposite(node);
			}
			return null;
		}

		/// <summary>
		/// Parser for nodes of "sde" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WBX ParseSimpleElement(Wtn node) {
			WBX tag= new WBX();
			tag.m(GetAttribute(node, "name"));
			// Every numeric attribute goes through WXH.m, including type, occurrence bounds and
			// lengths. enum is kept as text.
			tag.T(GetIntAttribute(node, "type"));
			tag.Y(GetIntAttribute(node, "minOccurs"));
			tag.P(GetIntAttribute(node, "maxOccurs"));
			tag.d(GetIntAttribute(node, "minLen"));
			tag.v(GetIntAttribute(node, "maxLen"));
			tag.s(GetAttribute(node, "enum"));
			return tag;
		}

		/// <summary>
		/// Parser for nodes of "cde" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WFm ParseComposite(Wtn node) {
			WFm tag= new WFm();
			tag.m(GetAttribute(node, "name"));
			tag.Y(GetIntAttribute(node, "minOccurs"));
			tag.P(GetIntAttribute(node, "maxOccurs"));
			Wtn nextNode= node.T();
			while (nextNode != null) {
				// A composite takes relVal children as relations and treats every other child as a
				// simple element. Nested composites are not expected here.
				if ("relVal".Equals(nextNode.B())) {
					tag.g(ParseRelVal(nextNode));
				} else {
					tag.E(ParseSimpleElement(nextNode));
				}
				nextNode= nextNode.s();
			}
			return tag;
		}
		/// <summary>
		/// Parser for nodes of "loop" element type.
		/// </summary>
		/// <param name="node">The XML node to parse.</param>
		private WjF ParseLoop(Wtn node) {
			WBk tag= new WBk();
			tag.a(GetAttribute(node, "name"));
			tag.n(GetIntAttribute(node, "minOccurs"));
			tag.l(GetIntAttribute(node, "maxOccurs"));
			Wtn nextNode= node.T();
			while (nextNode != null) {
				// Loops can nest loops and segments to any depth, because each child goes back
				// through ParseNode.
				tag.d(ParseNode(nextNode));
				nextNode= nextNode.s();
			}
			return tag;
		}

		/// <summary>
		/// Returns the value of the given attribute.
		/// </summary>
		/// <param name="node">The node to check for the attribute.</param>
		/// <param name="attributeName">The attribute to return.</param>
		private String GetAttribute(Wtn node, String attributeName) {
			// Returns the value of the first attribute whose name matches exactly and
			// case-sensitively, or null when there is none.
			dRs attributes= node.a;
			for (int i= 0; i < attributes.Count; i++) {
				WtU attribute= (WtU)attributes[i];
				if (attribute.F().Equals(attributeName)) {
					return attribute.C();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the value of the given attribute as an integer.
		/// </summary>
		/// <param name="node">The node to check for the attribute.</param>
		/// <param name="attributeName">The attribute to return.</param>
		private int GetIntAttribute(Wtn node, String attributeName) {
			// A missing attribute reaches WXH.m as null.
			int value= WXH.m(GetAttribute(node, attributeName));
			return value;
		}
	}
}
