/*
 * Collects every xmldsig Signature element from the input as standalone XML text. FindSignatures
 * resets state and runs the input through the base filter, which calls HandleEvent for each parse
 * event. HandleEvent starts buffering on a Signature start tag, appends each event's text while
 * inside, and on the matching end event stores the buffered XML together with GetOutputFile(). The
 * start tag is rebuilt by BuildStartTag with ancestor namespace declarations added, so the
 * extracted copy still carries the namespaces it used in context.
 */
using Microsoft.Win32;

namespace QueryRewriting {
	internal sealed class SignatureElementFinder : XmlNamespaceFilter {
		/// <summary>
		/// True between a Signature start event and its end event; while set, each event's text
		/// goes into signatureBuffer.
		/// </summary>
		private bool inSignature;

		/// <summary>
		/// signatures and signaturePaths are appended together, so entry i of one matches entry i
		/// of the other.
		/// </summary>
		private StringList signatures = new StringList();

		private StringList signaturePaths = new StringList();

		private TextBuffer signatureBuffer = new TextBuffer();

		public SignatureElementFinder() : base(null, new object()) {
		}

		public void FindSignatures(StringList foundSignatures, StringList foundPaths) {
			this.Y("Finding all signature elements.");
			signatureBuffer.v();
			signatures.B();
			signaturePaths.B();
			inSignature = false;
			// The caller's lists are cleared too, so they end up holding only this run's results.
			foundSignatures.B();
			foundPaths.B();
			Ox(0, 0);
			((XmlNamespaceFilter)this).ProcessInputs();
			Ox(100, 0);
			this.Y(OE("{0} signature elements found.", signatures.k()));
			for (int index = 0; index < signatures.k(); index++) {
				foundSignatures.j(signatures.E(index));
				foundPaths.j(signaturePaths.E(index));
				((ProcessorBase)this).W(OE("Signature {0}:", index));
				((ProcessorBase)this).W(signatures.E(index));
			}
			this.Y("Finished finding signature elements.");
		}

		protected internal override void HandleEvent(int eventType, string text, string localName, string qualifiedName, string namespaceUri) {
			this.OM(StringHelper.qI(text).Length, 0);
			// Event type 2 is handled as an end tag and 1 as a start tag; the end check comes
			// first so the closing text is appended before the element is recorded.
			bool notSignatureEnd = eventType != 2 || !this.IsPathMatch(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			TextBuffer startTag;
			if (!notSignatureEnd) {
				inSignature = false;
				signatureBuffer.B(text);
				signatures.j(signatureBuffer.L());
				signaturePaths.j(this.GetOutputFile());
				signatureBuffer.v();
			} else {
				bool outside = !inSignature;
				if (!outside) {
					signatureBuffer.B(text);
				} else {
					bool notStart = !(eventType == 1);
					if (!notStart) {
						bool isSignature = this.IsPathMatch(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#");
						if (isSignature) {
							inSignature = true;
							startTag = new TextBuffer();
							((ProcessorBase)this).W("Found Signature element, starting to normalize");
							this.BuildStartTag(qualifiedName, startTag);
							// The rebuilt tag is used in place of the start event's own text,
							// which is why that text is not appended here.
							signatureBuffer.B(startTag.L());
							((ProcessorBase)this).W("Normalize succeeded.");
							((ProcessorBase)this).t(ON("Signature value with ancestor namespace: {0}", startTag.L()));
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the current element's start tag as its own namespace declarations, then ancestor
		/// declarations valued by FindPrefix, then its attributes, e.g. &lt;ds:Signature
		/// xmlns:ds="..." Id="s1"&gt;.
		/// </summary>
		private void BuildStartTag(string name, TextBuffer tag) {
			StringList attributeNames = new StringList();
			StringList attributeValues = new StringList();
			StringList namespaceNames = new StringList();
			StringList namespaceValues = new StringList();
			StringList ancestorNames = new StringList();
			StringList ancestorValues = new StringList();
			XmlElementFrame frame = this.GetInputXml();
			frame.F(attributeNames);
			frame.L(namespaceNames);
			this.AddNamespacesToNodes(ancestorNames);
			for (int index = 0; index < ancestorNames.k(); index++) {
				ancestorValues.j(this.FindPrefix(ancestorNames.E(index), false));
			}
			TextBuffer value;
			// Values are appended in the same order as names, with "" when frame.t finds nothing,
			// keeping both lists index-aligned for AppendAttributes.
			for (int index = 0; index < attributeNames.k(); index++) {
				value = new TextBuffer();
				bool found = frame.t(attributeNames.E(index), value);
				if (found) {
					attributeValues.j(value.L());
				} else {
					attributeValues.j("");
				}
			}
			for (int index = 0; index < namespaceNames.k(); index++) {
				value = new TextBuffer();
				bool found = frame.P(namespaceNames.E(index), value);
				if (found) {
					namespaceValues.j(value.L());
				} else {
					namespaceValues.j("");
				}
			}
			tag.B("<");
			tag.B(name);
			this.AppendAttributes(namespaceNames, namespaceValues, tag);
			this.AppendAttributes(ancestorNames, ancestorValues, tag);
			this.AppendAttributes(attributeNames, attributeValues, tag);
			tag.B(">");
		}

		/// <summary>
		/// Entries with an empty name are skipped; each value is written between double quotes as
		/// given.
		/// </summary>
		private void AppendAttributes(StringList names, StringList values, TextBuffer output) {
			for (int index = 0; index < names.k(); index++) {
				bool empty = ProcessorBase.z(names.E(index), "");
				if (!empty) {
					output.B(" ");
					output.B(names.E(index));
					output.B("=\"");
					output.B(values.E(index));
					output.B("\"");
				}
			}
		}
	}
}
