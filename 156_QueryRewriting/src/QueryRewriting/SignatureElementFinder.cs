/*
 * Captures the full markup of every XML Signature element seen while a document is parsed,
 * together with one path value per signature. FindSignatureElements clears its state and the
 * caller's lists, runs the parse through the XmlParser G call, and then copies out what was
 * captured. OnElement is invoked for each event during that run. A Signature start event begins
 * capture with a start tag rebuilt by BuildStartTag, later events are appended as they come, and
 * the matching end event stores the text and its path. The insideSignature flag and the
 * currentSignature buffer are shared across OnElement calls, so they only mean something during
 * one FindSignatureElements run.
 */
namespace QueryRewriting
{
	internal sealed class SignatureElementFinder : XmlProcessorBase
	{
		private bool insideSignature = false;
		/// <summary>
		/// signatures and signaturePaths are parallel lists: entry i of each describes the same
		/// Signature element.
		/// </summary>
		private StringList3 signatures = new StringList3();
		private StringList3 signaturePaths = new StringList3();
		private TextBuilder2 currentSignature = new TextBuilder2();
		public SignatureElementFinder () : base(null, new object ())
		{
		}
		public void FindSignatureElements(StringList3 signatureElements, StringList3 elementPaths) {
			X ("Finding all signature elements.");
			this.currentSignature.c ();
			signatures.t ();
			signaturePaths.t ();
			this.insideSignature = false;
			// The caller's lists are cleared as well, so results replace earlier content rather
			// than adding to it.
			signatureElements.t ();
			elementPaths.t ();
			Nt (0, 0);
			((XmlParser)this).G ();
			Nt (100, 0);
			X (Nm ("{0} signature elements found.", signatures.X ()));
			// Entries are copied in the order their end tags were seen, which keeps the two caller
			// lists aligned by index.
			for (int index = 0; index < signatures.X (); index++) {
				signatureElements.F (signatures.c (index));
				elementPaths.F (signaturePaths.c (index));
				l(Nm ("Signature {0}:", index));
				l(signatures.c (index));
			}
			X ("Finished finding signature elements.");
		}
		protected internal override void OnElement(int eventType, string text, string namespaceUri, string qualifiedName, string localName) {
			NY (StringHelper2.aY (text).Length, 0);
			// The end-tag test runs before the insideSignature test. In the other order the
			// closing tag would be appended as ordinary text and capture would never stop. A
			// nested Signature start tag is therefore appended as plain text, and the first
			// Signature end tag closes capture.
			if (eventType == 2 && k (qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				this.insideSignature = false;
				this.currentSignature.R (text);
				signatures.F (this.currentSignature.b ());
				signaturePaths.F (this.F ());
				this.currentSignature.c ();
			} else if (this.insideSignature) {
				this.currentSignature.R(text);
			} else if (eventType == 1 && k(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				this.insideSignature = true;
				TextBuilder2 startTag = new TextBuilder2 ();
				l("Found Signature element, starting to normalize");
				// The raw start-tag text of this event is not appended; the rebuilt tag is written
				// in its place.
				BuildStartTag (qualifiedName, startTag);
				this.currentSignature.R (startTag.b ());
				l("Normalize succeeded.");
				this.H (Ne ("Signature value with ancestor namespace: {0}", startTag.b ()));
			}
		}
		private void BuildStartTag(string elementName, TextBuilder2 output) {
			StringList3 attributeNames = new StringList3();
			StringList3 attributeValues = new StringList3();
			StringList3 namespaceNames = new StringList3();
			StringList3 namespaceValues = new StringList3 ();
			StringList3 ancestorNamespaces = new StringList3 ();
			StringList3 ancestorValues = new StringList3 ();
			XmlCurrentNode node = this.G ();
			node.l (attributeNames);
			node.k (namespaceNames);
			I (ancestorNamespaces);
			for (int index = 0; index < ancestorNamespaces.X (); index++) {
				ancestorValues.F (this.H (ancestorNamespaces.c (index), false));
			}
			TextBuilder2 value = new TextBuilder2 ();
			for (int index = 0; index < attributeNames.X (); index++) {
				value.c ();
				// A failed lookup stores an empty value, so attributeValues stays index-aligned
				// with attributeNames; the namespace loop below does the same.
				if (node.t (attributeNames.c (index), value)) {
					attributeValues.F (value.b ());
				} else {
					attributeValues.F ("");
				}
			}
			for (int index = 0; index < namespaceNames.X (); index++) {
				value.c ();
				if (node.E (namespaceNames.c (index), value)) {
					namespaceValues.F (value.b ());
				} else {
					namespaceValues.F ("");
				}
			}
			// The order is namespace declarations, then the ancestorNamespaces pairs, then
			// attributes. Example: elementName ds:Signature with no namespaces and one attribute
			// Id with value s1 yields <ds:Signature Id="s1">.
			output.R ("<");
			output.R (elementName);
			AppendAttributes (namespaceNames, namespaceValues, output);
			AppendAttributes (ancestorNamespaces, ancestorValues, output);
			AppendAttributes (attributeNames, attributeValues, output);
			output.R (">");
		}
		private void AppendAttributes(StringList3 names, StringList3 values, TextBuilder2 output) {
			for (int index = 0; index < names.X (); index++) {
				if (!CipherProcessorBase.l (names.c (index), "")) {
					output.R (" ");
					output.R (names.c (index));
					output.R ("=\"");
					output.R (values.c (index));
					output.R ("\"");
				}
			}
		}
	}
}
