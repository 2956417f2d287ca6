/*
 * Collects every Signature element in the XML-DSig namespace from the nodes it is handed, along
 * with a path for each one. r resets the state, runs the scan through j, and then copies what uv
 * gathered into the caller's two lists. uv is called once per node. A Signature start node sets
 * insideSignature and puts a rebuilt start tag (from BuildStartTag) into elementBuffer. Later
 * nodes add their raw text while the flag is set. A closing Signature node adds its text and
 * stores the finished element together with the value of k. The first closing Signature node
 * always ends the capture.
 */
namespace rys250J
{
	/// <summary>
	/// Provides signature locator functionality
	/// </summary>
	internal sealed class hUA : hjm
	{
		/// <summary>
		/// True from a Signature start tag until the next closing Signature node; while it is set,
		/// every node's raw text goes into elementBuffer.
		/// </summary>
		private bool insideSignature;
		/// <summary>
		/// uv fills signatureElements and signaturePaths together, so entry i of one belongs to
		/// entry i of the other.
		/// </summary>
		private XWr signatureElements = new XWr();
		private XWr signaturePaths = new XWr();
		private hXc elementBuffer = new hXc();

		/// <summary>
		/// Constructor
		/// </summary>
		public hUA() : base(null, new object())
		{
		}

		/// <summary>
		/// Collects all Signature elements and their locations from the source data
		/// </summary>
		public void r(XWr signatures, XWr paths)
		{
			this.M("Finding all signature elements.");
			this.elementBuffer.c();
			this.signatureElements.G();
			this.signaturePaths.G();
			this.insideSignature = false;
			signatures.G();
			paths.G();
			// WU gets 0 before the scan run by j and 100 after it, bracketing all the uv calls it
			// causes.
			this.WU(0, 0);
			this.j();
			this.WU(100, 0);
			this.M(this.WK("{0} signature elements found.", this.signatureElements.l()));
			int index = 0;
			// Copies each element and its path at the same index, so the caller's signatures and
			// paths lists stay paired.
			while (index < this.signatureElements.l())
			{
				signatures.F(this.signatureElements.P(index));
				paths.F(this.signaturePaths.P(index));
				((hjW)this).e(this.WK("Signarue {0}:", index));
				((hjW)this).e(this.signatureElements.P(index));
				index++;
			}
			this.M("Finished finding signature elements.");
		}

		protected internal override void uv(int nodeKind, string rawText, string nodePrefix, string elementName, string nodeNamespace)
		{
			// Every node reports the length of XYn.nHC(rawText) to Wr, whether or not it lies
			// inside a signature.
			this.Wr(XYn.nHC(rawText).Length, 0);
			// The closing check runs before the insideSignature branch so that the end tag's text
			// is added before the element is stored. Kind 2 is the closing node and kind 1 the
			// start node.
			if (nodeKind == 2 && b(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
			{
				this.insideSignature = false;
				this.elementBuffer.G(rawText);
				this.signatureElements.F(this.elementBuffer.V());
				this.signaturePaths.F(this.k());
				this.elementBuffer.c();
			}
			else if (this.insideSignature)
			{
				this.elementBuffer.G(rawText);
			}
			else if (nodeKind == 1)
			{
				if (b(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
				{
					// The start tag is rebuilt instead of copying rawText, so namespace
					// declarations inherited from ancestors are written into the captured element.
					this.insideSignature = true;
					hXc startTag = new hXc();
					((hjW)this).e("Found Signature element, starting to normalize");
					this.BuildStartTag(elementName, startTag);
					this.elementBuffer.G(startTag.V());
					((hjW)this).e("Normalize succeeded.");
					this.z(this.WD("Signature value with ancestor namespace: {0}", startTag.V()));
				}
			}
		}

		/// <summary>
		/// Writes "&lt;name", then namespace declarations from the scope V returns, then ancestor
		/// namespaces with values from c, then the element's own attributes, then "&gt;". Any name
		/// whose lookup fails gets an empty value, so values stay index-aligned with names.
		/// </summary>
		private void BuildStartTag(string elementName, hXc output)
		{
			XWr attributeNames = new XWr();
			XWr attributeValues = new XWr();
			XWr namespaceNames = new XWr();
			XWr namespaceValues = new XWr();
			XWr ancestorNamespaces = new XWr();
			XWr ancestorValues = new XWr();
			hSZ scope = this.V();
			scope.h(attributeNames);
			scope.A(namespaceNames);
			this.h(ancestorNamespaces);
			for (int index = 0; index < ancestorNamespaces.l(); index++)
			{
				ancestorValues.F(this.c(ancestorNamespaces.P(index), false));
			}
			hXc value = new hXc();
			for (int index = 0; index < attributeNames.l(); index++)
			{
				value.c();
				if (scope.P(attributeNames.P(index), value))
				{
					attributeValues.F(value.V());
				}
				else
				{
					attributeValues.F("");
				}
			}
			for (int index = 0; index < namespaceNames.l(); index++)
			{
				value.c();
				if (scope.i(namespaceNames.P(index), value))
				{
					namespaceValues.F(value.V());
				}
				else
				{
					namespaceValues.F("");
				}
			}
			output.G("<");
			output.G(elementName);
			this.AppendAttributes(namespaceNames, namespaceValues, output);
			this.AppendAttributes(ancestorNamespaces, ancestorValues, output);
			this.AppendAttributes(attributeNames, attributeValues, output);
			output.G(">");
		}

		private void AppendAttributes(XWr names, XWr values, hXc output)
		{
			for (int index = 0; index < names.l(); index++)
			{
				// Entries with an empty name are skipped together with their value, because both
				// lists share the same index.
				if (hjW.b(names.P(index), ""))
				{
					continue;
				}
				output.G(" ");
				output.G(names.P(index));
				output.G("=\"");
				output.G(values.P(index));
				output.G("\"");
			}
		}
	} // End of Class hUA
} // End of Namespace
