/*
 * Holds one XML signature as parsed fields and converts between those fields and signature XML.
 * ParseSignature reads signatureXml with an XPath reader into the id, canonicalization and
 * signature methods, signature value, key info and a list of SignatureReference entries.
 * BuildSignatureXml goes the other way, writing a ds-prefixed Signature from the fields and
 * storing it back in signatureXml. Reference transforms and their InclusiveNamespaces prefix lists
 * travel as two comma-joined strings whose positions correspond, and both directions depend on
 * that pairing.
 */
using System;
using Microsoft.Win32;

namespace QueryRewriting {
	internal sealed class SignatureProcessor2 : ProcessorBase {
		/// <summary>
		/// When false, BuildSignatureXml adds an enveloped-signature transform to every reference;
		/// when true, it omits that transform and post-processes the ds prefix.
		/// </summary>
		public bool hasEnvelope;

		/// <summary>
		/// Scratch buffer shared by GetLocalName and BuildIndexedPath; each copies its result out
		/// as a string before returning, so a later call does not alter an earlier result.
		/// </summary>
		private TextBuffer pathBuffer = new TextBuffer();

		public TextBuffer signatureId = new TextBuffer();

		public TextBuffer canonicalizationMethod = new TextBuffer();

		public TextBuffer signatureMethod = new TextBuffer();

		public TextBuffer signatureValue = new TextBuffer();

		public TextBuffer signatureXml = new TextBuffer();

		public TextBuffer digestBuffer = new TextBuffer();

		public TextBuffer inclusivePrefixList = new TextBuffer();

		public AssertionList referenceList = new AssertionList();

		/// <summary>
		/// Parses and writes the KeyInfo part; ResetFields(true) leaves its state untouched.
		/// </summary>
		public KeyInfoProcessor signatureVerifier = new KeyInfoProcessor();

		public SignatureProcessor2() {
			ResetParser();
		}

		public override void ResetParser() {
			this.ResetFields(false);
		}

		/// <summary>
		/// After a reset the canonicalization method is C14N and the signature method is RSA-SHA1,
		/// which is what BuildSignatureXml writes if nothing else is set.
		/// </summary>
		public void ResetFields(bool keepKeyInfo) {
			this.signatureId.v();
			canonicalizationMethod.k("C14N");
			this.signatureMethod.k("RSA-SHA1");
			this.signatureValue.v();
			this.signatureXml.v();
			this.referenceList.Clear();
			this.inclusivePrefixList.v();
			bool keep = keepKeyInfo;
			if (!keep) {
				this.signatureVerifier.Reset();
			}
			this.hasEnvelope = false;
		}

		/// <summary>
		/// signatureXml must hold the Signature element before this call; references are appended
		/// to referenceList, which only ResetFields clears.
		/// </summary>
		public void ParseSignature(XmlTransformTask task, CertificateFingerprint certificate) {
			XPathXmlReader reader = new XPathXmlReader(null, new object());
			W("Parsing signature element:");
			W(this.signatureXml.L());
			reader.ul(true);
			reader.VnK(this.signatureXml.L());
			this.u(reader, "/Signature", "id", this.signatureId);
			this.u(reader, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.canonicalizationMethod);
			this.u(reader, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", this.inclusivePrefixList);
			this.u(reader, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.signatureMethod);
			this.G(reader, "/Signature/SignatureValue", this.signatureValue);
			this.ParseReferences(reader);
			this.j(this.canonicalizationMethod.L(), this.canonicalizationMethod);
			this.D(this.signatureMethod.L(), this.signatureMethod);
			W("Finished parsing signature element:");
			W(this.Oj("SignatureId            =", this.signatureId.L()));
			W(this.Oj("CanonicalizationMethod =", this.canonicalizationMethod.L()));
			W(this.Oj("SignatureMethod        =", this.signatureMethod.L()));
			W(this.Oj("SignatureValue         =", this.signatureValue.L()));
			this.LogReferences();
			// The last argument is true for every signature method except HMAC-SHA1.
			this.signatureVerifier.ParseKeyInfo(task, reader, this.signatureXml.L(), "/Signature", certificate, !ProcessorBase.z(this.signatureMethod.L(), "HMAC-SHA1"));
			W("Parsing signature element end");
		}

		public void BuildSignatureXml() {
			TextBuffer xml = new TextBuffer();
			TextBuffer idAttribute = new TextBuffer();
			TextBuffer canonicalizationUri = new TextBuffer();
			TextBuffer signatureMethodUri = new TextBuffer();
			TextBuffer keyInfoXml = new TextBuffer();
			// The Id attribute is emitted only when signatureId is non-empty.
			bool hasId = this.signatureId.q() > 0;
			if (hasId) {
				idAttribute.k(ON("Id=\"{0}\"", this.signatureId.L()));
			}
			this.x(this.canonicalizationMethod.L(), canonicalizationUri);
			this.M(this.signatureMethod.L(), signatureMethodUri);
			// The second argument tells WriteKeyInfo whether a signature value is present.
			this.signatureVerifier.WriteKeyInfo(keyInfoXml, this.signatureValue.q() > 0);
			xml.B(this.D("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.L(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.B("<ds:SignedInfo>");
			xml.B(ON("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalizationUri.L()));
			xml.B(ON("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethodUri.L()));
			int index;
			for (index = 0; index < this.referenceList.Count; index++) {
				SignatureReference reference = (SignatureReference)this.referenceList[index];
				StringList transforms = new StringList();
				StringList prefixLists = new StringList();
				TextBuffer digestMethodUri = new TextBuffer();
				// The comma-joined strings built by ParseReferences are handed with "," to N and
				// t, filling transforms and prefixLists; later steps pair them by index.
				this.N(reference.GetCanonicalizationMethod(), ",", transforms);
				this.t(reference.GetInclusiveNamespaces(), ",", prefixLists);
				// Each transform entry is overwritten in place with what E produces for it,
				// keeping its position.
				for (int transformIndex = 0; transformIndex < transforms.k(); transformIndex++) {
					TextBuffer transformUri = new TextBuffer();
					this.E(transforms.E(transformIndex), transformUri);
					transforms.s(transformIndex, transformUri.L());
				}
				this.A(reference.GetDigestMethod(), digestMethodUri);
				// URI form: an empty id gives URI="", a processed reference writes its id
				// unchanged, and any other reference gets a leading #, e.g. id body1 becomes
				// #body1.
				bool hasUri = this.A(reference.GetId()) > 0;
				if (!hasUri) {
					xml.B("<ds:Reference URI=\"\">");
				} else {
					bool notProcessed = !reference.IsProcessed();
					if (!notProcessed) {
						xml.B(ON("<ds:Reference URI=\"{0}\">", reference.GetId()));
					} else {
						xml.B(ON("<ds:Reference URI=\"#{0}\">", reference.GetId()));
					}
				}
				xml.B("<ds:Transforms>");
				// Without an envelope the enveloped-signature transform is written first, and the
				// loop below skips any copy of it in the list, so it appears once.
				bool flag = !hasEnvelope;
				if (flag) {
					xml.B(ON("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				for (int transformIndex = 0; transformIndex < transforms.k(); transformIndex++) {
					flag = ProcessorBase.z(transforms.E(transformIndex), "http://www.w3.org/2000/09/xmldsig#enveloped-signature");
					if (!flag) {
						xml.B(ON("<ds:Transform Algorithm=\"{0}\">", transforms.E(transformIndex)));
						// A prefix list is attached only when both lists have the same length and
						// this transform's entry is non-empty.
						flag = transforms.k() == prefixLists.k();
						if (flag) {
							TextBuffer prefixList = new TextBuffer();
							prefixList.k(prefixLists.E(transformIndex));
							prefixList.k();
							flag = prefixList.q() > 0;
							if (flag) {
								xml.B(ON("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.E(transformIndex)));
							}
						}
						xml.B("</ds:Transform>");
					}
				}
				xml.B("</ds:Transforms>");
				xml.B(ON("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethodUri.L()));
				xml.B(ON("<ds:DigestValue>{0}</ds:DigestValue>", reference.GetDigestValue()));
				xml.B("</ds:Reference>");
			}
			xml.B("</ds:SignedInfo>");
			xml.B(ON("<ds:SignatureValue>{0}</ds:SignatureValue>", this.signatureValue.L()));
			xml.B(keyInfoXml.L());
			xml.B("</ds:Signature>");
			this.signatureXml.k(xml.L());
			// With an envelope, the stored text goes through two t calls on "xmlns:ds" and "ds:"
			// after it is built.
			bool plain = !hasEnvelope;
			if (!plain) {
				this.signatureXml.t("xmlns:ds", "xmlns");
				this.signatureXml.t("ds:", "");
			}
		}

		public void LogReferences() {
			W(OE("{0} references in the signature:", referenceList.Count));
			for (int index = 0; index < referenceList.Count; index++) {
				SignatureReference reference = (SignatureReference)referenceList[index];
				W(OE("Reference {0}:", index));
				W(this.Oj("XMLElement      =", reference.GetXPath()));
				W(this.Oj("URI             =", reference.GetId()));
				W(this.Oj("DigestAlgorithm =", reference.GetDigestMethod()));
				W(this.Oj("DigestValue     =", reference.GetDigestValue()));
				W(this.Oj("Transforms      =", reference.GetCanonicalizationMethod()));
			}
		}

		/// <summary>
		/// Walks the children of SignedInfo by position and builds a SignatureReference for each
		/// child whose local name is Reference; other children are skipped.
		/// </summary>
		private void ParseReferences(XPathXmlReader reader) {
			string signedInfoPath = "/Signature/SignedInfo";
			bool exists = reader.uu(signedInfoPath);
			if (exists) {
				reader.ux(signedInfoPath);
				int childCount = reader.My();
				for (int childIndex = 0; childIndex < childCount; childIndex++) {
					// ux(signedInfoPath) is repeated at the top of every pass, before GetLocalName
					// reads the child at childIndex, since calls later in the pass use other
					// paths.
					reader.ux(signedInfoPath);
					bool isReference = ProcessorBase.z(this.GetLocalName(reader, childIndex), "Reference");
					if (isReference) {
						SignatureReference reference = new SignatureReference();
						TextBuffer referencePath = new TextBuffer();
						TextBuffer uri = new TextBuffer();
						TextBuffer digestMethodName = new TextBuffer();
						TextBuffer digestValue = new TextBuffer();
						TextBuffer transformList = new TextBuffer();
						TextBuffer algorithm = new TextBuffer();
						TextBuffer prefixLists = new TextBuffer();
						TextBuffer prefixList = new TextBuffer();
						referencePath.k(this.BuildIndexedPath(signedInfoPath, "/", childIndex));
						this.u(reader, referencePath.L(), "URI", uri);
						this.u(reader, this.Oj(referencePath.L(), "/DigestMethod"), "Algorithm", digestMethodName);
						this.G(reader, this.Oj(referencePath.L(), "/DigestValue"), digestValue);
						this.i(digestMethodName.L(), digestMethodName);
						string transformsPath = this.Oj(referencePath.L(), "/Transforms");
						bool hasTransforms = reader.uu(transformsPath);
						if (hasTransforms) {
							reader.ux(transformsPath);
							int transformCount = reader.My();
							for (int transformIndex = 0; transformIndex < transformCount; transformIndex++) {
								reader.ux(this.Oj(referencePath.L(), "/Transforms"));
								bool isTransform = ProcessorBase.z(this.GetLocalName(reader, transformIndex), "Transform");
								if (isTransform) {
									TextBuffer transformPath = new TextBuffer();
									transformPath.k(this.BuildIndexedPath(referencePath.L(), "/Transforms/", transformIndex));
									reader.ux(transformPath.L());
									this.u(reader, transformPath.L(), "Algorithm", algorithm);
									this.G(algorithm.L(), algorithm);
									// For each position after the first, a comma goes into both
									// strings, so a transform without a PrefixList still holds its
									// slot, e.g. two transforms where only the second has
									// PrefixList "ds" give ",ds".
									bool first = transformIndex <= 0;
									if (!first) {
										transformList.B(",");
										prefixLists.B(",");
									}
									transformList.B(algorithm.L());
									transformPath.B("/InclusiveNamespaces");
									prefixList.v();
									this.u(reader, transformPath.L(), "PrefixList", prefixList);
									prefixLists.B(prefixList.L());
								}
							}
						}
						reference.SetId(uri.L());
						reference.SetDigestMethod(digestMethodName.L());
						reference.SetDigestValue(digestValue.L());
						reference.SetCanonicalizationMethod(transformList.L());
						reference.SetInclusiveNamespaces(prefixLists.L());
						this.referenceList.Add(reference);
					}
				}
			}
		}

		/// <summary>
		/// Yields the node's name with the part through colon cut off when colon is non-negative,
		/// so ds:Reference and Reference both compare equal to "Reference".
		/// </summary>
		private string GetLocalName(XPathXmlReader reader, int index) {
			XmlElementNode node = (XmlElementNode)reader.Mk()[index];
			pathBuffer.k(node.s());
			int colon = pathBuffer.IF(":");
			bool noPrefix = colon < 0;
			if (!noPrefix) {
				pathBuffer.h(colon + 1);
			}
			string name;
			name = pathBuffer.L();
			return name;
		}

		/// <summary>
		/// Builds a 1-based indexed path from a 0-based loop index: ("/Signature/SignedInfo", "/",
		/// 2) gives "/Signature/SignedInfo/[3]".
		/// </summary>
		private string BuildIndexedPath(string basePath, string separator, int index) {
			pathBuffer.k(basePath);
			pathBuffer.B(separator);
			pathBuffer.B("[");
			pathBuffer.N(index + 1);
			pathBuffer.B("]");
			string path = pathBuffer.L();
			return path;
		}

	}
}
