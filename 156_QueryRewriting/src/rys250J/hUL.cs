/*
 * Holds the parts of one XML-DSig Signature element and converts them to and from its XML text in
 * E. T parses E with an hhA parser into n, D, x, u and w, fills the reference list kks through
 * ParseReferences, and passes the parser to kkt. l works the other way: it writes a ds:Signature
 * element from those fields and kks, then stores it back into E. r restores the defaults.
 * pathBuffer is scratch space shared by GetChildLocalName and BuildIndexedPath.
 */
using System;

namespace rys250J
{
	/// <summary>
	/// Provides XML signing functionality
	/// </summary>
	internal sealed class hUL : hjW
	{
		/// <summary>
		/// When set, the enveloped-signature transform is not added and the ds prefix is dropped from the generated element
		/// </summary>
		public bool Y;
		/// <summary>
		/// Scratch buffer for GetChildLocalName and BuildIndexedPath; each call rebuilds it from
		/// its own input.
		/// </summary>
		private hXc pathBuffer = new hXc();
		/// <summary>
		/// As the trace in T shows, n holds the signature Id, D the canonicalization method, u the
		/// signature method and w the signature value.
		/// </summary>
		public hXc n = new hXc();
		public hXc D = new hXc();
		public hXc u = new hXc();
		public hXc w = new hXc();
		/// <summary>
		/// E holds the Signature element text: T reads it and l overwrites it.
		/// </summary>
		public hXc E = new hXc();
		public hXc K = new hXc();
		/// <summary>
		/// x receives the PrefixList of the CanonicalizationMethod's InclusiveNamespaces.
		/// </summary>
		public hXc x = new hXc();
		/// <summary>
		/// Holds hUc references, built by ParseReferences and written out by l.
		/// </summary>
		public eLF kks = new eLF();
		public hUd kkt = new hUd();

		/// <summary>
		/// constructor
		/// </summary>
		public hUL()
		{
			this.nDD();
		}

		/// <summary>
		/// Resets the component
		/// </summary>
		public override void nDD()
		{
			this.r(false);
		}

		/// <summary>
		/// Passing keepKeyInfo true leaves kkt untouched, so key settings survive the reset. D and
		/// u are given "C14N" and "RSA-SHA1", and Y goes back to false.
		/// </summary>
		public void r(bool keepKeyInfo)
		{
			this.n.c();
			this.D.c("C14N");
			this.u.c("RSA-SHA1");
			this.w.c();
			this.E.c();
			this.kks.Clear();
			this.x.c();
			if (!keepKeyInfo)
			{
				this.kkt.nDD();
			}
			this.Y = false;
		}

		/// <summary>
		/// Parses Signature element from the XML data
		/// </summary>
		public void T(hjn owner, eLA certificate)
		{
			hhA parser = new hhA(null, new object());
			this.e("Parsing signature element:");
			this.e(this.E.V());
			parser.VH(true);
			// E must already hold the Signature text. Every path below starts at /Signature, so
			// the root element must have that name.
			parser.nKK(this.E.V());
			this.s(parser, "/Signature", "id", this.n);
			this.s(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.D);
			this.s(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", this.x);
			this.s(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.u);
			this.d(parser, "/Signature/SignatureValue", this.w);
			this.ParseReferences(parser);
			// The values read for D and u are passed through r and O, with the same field as the
			// target.
			this.r(this.D.V(), this.D);
			this.O(this.u.V(), this.u);
			this.e("Finished parsing signature element:");
			this.e(this.WW("SignatureId            =", this.n.V()));
			this.e(this.WW("CanonicalizationMethod =", this.D.V()));
			this.e(this.WW("SignatureMethod        =", this.u.V()));
			this.e(this.WW("SignatureValue         =", this.w.V()));
			this.G();
			// The last argument is false only for HMAC-SHA1, which is the one method that hUn
			// signs with a key instead of a certificate.
			this.kkt.T(owner, parser, this.E.V(), "/Signature", certificate, !hjW.b(this.u.V(), "HMAC-SHA1"));
			this.e("Parsing signature element end");
		}

		/// <summary>
		/// Generates the Signature element XML data bases on the current configuration
		/// </summary>
		public void l()
		{
			// Rebuilds E entirely from the fields. An Id attribute is added only when n.q() is
			// positive, and kkt.d is told whether w.q() is positive.
			hXc xml = new hXc();
			hXc idAttribute = new hXc();
			hXc canonicalizationUri = new hXc();
			hXc signatureMethodUri = new hXc();
			hXc keyInfoXml = new hXc();
			if (this.n.q() > 0)
			{
				idAttribute.c(this.WD("Id=\"{0}\"", this.n.V()));
			}
			this.M(this.D.V(), canonicalizationUri);
			this.c(this.u.V(), signatureMethodUri);
			this.kkt.d(keyInfoXml, this.w.q() > 0);
			xml.G(this.h("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.V(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.G("<ds:SignedInfo>");
			xml.G(this.WD("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalizationUri.V()));
			xml.G(this.WD("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethodUri.V()));
			int referenceIndex = 0;
			while (referenceIndex < this.kks.Count)
			{
				hUc reference = (hUc)this.kks[referenceIndex];
				XWr transforms = new XWr();
				XWr prefixLists = new XWr();
				hXc digestMethodUri = new hXc();
				// Each reference keeps its transforms and prefix lists as comma-joined strings
				// built by ParseReferences. They are split here, and each transform name is
				// replaced in place by the URI that i gives it.
				this.i(reference.b(), ",", transforms);
				this.e(reference.y(), ",", prefixLists);
				int transformIndex = 0;
				while (transformIndex < transforms.l())
				{
					hXc transformUri = new hXc();
					this.i(transforms.P(transformIndex), transformUri);
					transforms.c(transformIndex, transformUri.V());
					transformIndex++;
				}
				this.N(reference.e(), digestMethodUri);
				// A non-empty URI gets a "#" in front unless reference.i() is true. An empty one
				// produces URI="", which in XML-DSig refers to the whole document.
				if (this.V(reference.P()) > 0)
				{
					if (reference.i())
					{
						xml.G(this.WD("<ds:Reference URI=\"{0}\">", reference.P()));
					}
					else
					{
						xml.G(this.WD("<ds:Reference URI=\"#{0}\">", reference.P()));
					}
				}
				else
				{
					xml.G("<ds:Reference URI=\"\">");
				}
				xml.G("<ds:Transforms>");
				// Unless Y is set, the enveloped-signature transform always comes first, and any
				// enveloped-signature entry in the list is skipped below so it is never written
				// twice.
				if (!this.Y)
				{
					xml.G(this.WD("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				for (int t = 0; t < transforms.l(); t++)
				{
					if (hjW.b(transforms.P(t), "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
					{
						continue;
					}
					xml.G(this.WD("<ds:Transform Algorithm=\"{0}\">", transforms.P(t)));
					// Prefix lists are matched to transforms by index only when the two counts are
					// equal. Otherwise no InclusiveNamespaces element is written for any
					// transform.
					if (transforms.l() == prefixLists.l())
					{
						hXc prefixList = new hXc();
						prefixList.c(prefixLists.P(t));
						prefixList.k();
						// An entry that is empty after k produces no InclusiveNamespaces element.
						if (prefixList.q() > 0)
						{
							xml.G(this.WD("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.P(t)));
						}
					}
					xml.G("</ds:Transform>");
				}
				xml.G("</ds:Transforms>");
				xml.G(this.WD("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethodUri.V()));
				xml.G(this.WD("<ds:DigestValue>{0}</ds:DigestValue>", reference.F()));
				xml.G("</ds:Reference>");
				referenceIndex++;
			}
			xml.G("</ds:SignedInfo>");
			xml.G(this.WD("<ds:SignatureValue>{0}</ds:SignatureValue>", this.w.V()));
			xml.G(keyInfoXml.V());
			xml.G("</ds:Signature>");
			this.E.c(xml.V());
			if (this.Y)
			{
				// With Y set, the ds prefix is removed only after the whole text is built, so the
				// building code above always writes ds: names.
				this.E.ff("xmlns:ds", "xmlns");
				this.E.ff("ds:", "");
			}
		}

		/// <summary>
		/// Traces all references in the parsed Signature element
		/// </summary>
		public void G()
		{
			this.e(this.WK("{0} references in the signature:", this.kks.Count));
			int index = 0;
			while (index < this.kks.Count)
			{
				hUc reference = (hUc)this.kks[index];
				this.e(this.WK("Reference {0}:", index));
				this.e(this.WW("XMLElement      =", reference.c()));
				this.e(this.WW("URI             =", reference.P()));
				this.e(this.WW("DigestAlgorithm =", reference.e()));
				this.e(this.WW("DigestValue     =", reference.F()));
				this.e(this.WW("Transforms      =", reference.b()));
				index++;
			}
		}

		private void ParseReferences(hhA parser)
		{
			string signedInfoPath = "/Signature/SignedInfo";
			// When SignedInfo is absent, no references are added.
			if (parser.Vi(signedInfoPath))
			{
				parser.VZ(signedInfoPath);
				int childCount = parser.VV();
				for (int childIndex = 0; childIndex < childCount; childIndex++)
				{
					// The parser is pointed back at SignedInfo on every pass, because the reads in
					// the loop body point it at deeper paths.
					parser.VZ(signedInfoPath);
					// Children such as CanonicalizationMethod and SignatureMethod are skipped by
					// their local name. The position index still counts them when paths are built.
					if (!hjW.b(this.GetChildLocalName(parser, childIndex), "Reference"))
					{
						continue;
					}
					hUc reference = new hUc();
					hXc referencePath = new hXc();
					hXc uri = new hXc();
					hXc digestMethod = new hXc();
					hXc digestValue = new hXc();
					hXc transformList = new hXc();
					hXc prefixLists = new hXc();
					hXc transformAlgorithm = new hXc();
					hXc prefixList = new hXc();
					// Paths are positional. For example, the third child gives
					// "/Signature/SignedInfo/[3]".
					referencePath.c(this.BuildIndexedPath(signedInfoPath, "/", childIndex));
					this.s(parser, referencePath.V(), "URI", uri);
					this.s(parser, this.WW(referencePath.V(), "/DigestMethod"), "Algorithm", digestMethod);
					this.d(parser, this.WW(referencePath.V(), "/DigestValue"), digestValue);
					this.q(digestMethod.V(), digestMethod);
					string transformsPath = this.WW(referencePath.V(), "/Transforms");
					if (parser.Vi(transformsPath))
					{
						parser.VZ(transformsPath);
						int transformCount = parser.VV();
						for (int transformIndex = 0; transformIndex < transformCount; transformIndex++)
						{
							parser.VZ(this.WW(referencePath.V(), "/Transforms"));
							if (!hjW.b(this.GetChildLocalName(parser, transformIndex), "Transform"))
							{
								continue;
							}
							hXc transformPath = new hXc();
							transformPath.c(this.BuildIndexedPath(referencePath.V(), "/Transforms/", transformIndex));
							parser.VZ(transformPath.V());
							this.s(parser, transformPath.V(), "Algorithm", transformAlgorithm);
							this.W(transformAlgorithm.V(), transformAlgorithm);
							// Each Transform adds one entry to both transformList and prefixLists.
							// The PrefixList entry is empty when none is found, which keeps the
							// two comma lists aligned for l.
							if (transformIndex > 0)
							{
								transformList.G(",");
								prefixLists.G(",");
							}
							transformList.G(transformAlgorithm.V());
							transformPath.G("/InclusiveNamespaces");
							prefixList.c();
							this.s(parser, transformPath.V(), "PrefixList", prefixList);
							prefixLists.G(prefixList.V());
						}
					}
					reference.W(uri.V());
					reference.A(digestMethod.V());
					reference.j(digestValue.V());
					reference.s(transformList.V());
					reference.d(prefixLists.V());
					this.kks.Add(reference);
				}
			}
		}

		/// <summary>
		/// Reads the name of the index-th child of the parser's current node and keeps only the
		/// text after the colon found by Le. For example, "ds:Reference" gives "Reference"; a name
		/// without a colon comes back whole.
		/// </summary>
		private string GetChildLocalName(hhA parser, int index)
		{
			hXV node = (hXV)parser.eq()[index];
			this.pathBuffer.c(node.c());
			int colonPos = this.pathBuffer.Le(":");
			if (colonPos >= 0)
			{
				this.pathBuffer.q(colonPos + 1);
			}
			string result = this.pathBuffer.V();
			return result;
		}

		/// <summary>
		/// Turns the zero-based loop index into a one-based position. For example,
		/// ("/Signature/SignedInfo", "/", 2) gives "/Signature/SignedInfo/[3]".
		/// </summary>
		private string BuildIndexedPath(string basePath, string separator, int index)
		{
			this.pathBuffer.c(basePath);
			this.pathBuffer.G(separator);
			this.pathBuffer.G("[");
			this.pathBuffer.i(index + 1);
			this.pathBuffer.G("]");
			string result = this.pathBuffer.V();
			return result;
		}
	} // End of Class hUL
} // End of Namespace
