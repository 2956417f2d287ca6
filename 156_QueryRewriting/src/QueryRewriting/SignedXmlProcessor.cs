/*
 * Holds one XML signature in two forms, the markup in SignedXmlText and the parsed fields, and
 * converts between them. LoadSignature reads SignedXmlText with a DavXmlReader into the id, the
 * canonicalization and signature method names, the signature value, the References list of
 * SignatureReference objects and, through SignatureVerifier, the key info. BuildSignatureXml goes
 * the other way, writing a ds-prefixed Signature element from the same fields back into
 * SignedXmlText. ResetSignatureState must run before an instance is reused, because LoadSignature
 * adds to References rather than replacing it. The private helpers share pathBuffer, so each one
 * returns a string before the buffer is written again.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SignedXmlProcessor : CipherProcessorBase
	{
		private TextBuilder2 pathBuffer = new TextBuilder2 ();
		/// <summary>
		/// These public fields are the shared state that both LoadSignature and BuildSignatureXml
		/// read and write; callers set them directly.
		/// </summary>
		public bool IsEnvelopedSignature = false;
		public TextBuilder2 SignatureId = new TextBuilder2 ();
		public TextBuilder2 CanonicalizationAlgorithm = new TextBuilder2 ();
		public TextBuilder2 SignatureAlgorithm = new TextBuilder2 ();
		public TextBuilder2 SignatureValueText = new TextBuilder2 ();
		public TextBuilder2 SignedXmlText = new TextBuilder2 ();
		public TextBuilder2 KeyInfoText = new TextBuilder2 ();
		public TextBuilder2 InclusivePrefixList = new TextBuilder2 ();
		public ObjectList2 References = new ObjectList2 ();
		public KeyInfoProcessor SignatureVerifier = new KeyInfoProcessor ();
		public SignedXmlProcessor ()
		{
			// Reset runs here so a new instance starts with the default method names C14N and
			// RSA-SHA1.
			this.Reset ();
		}
		public override void Reset() {
			ResetSignatureState (false);
		}
		/// <summary>
		/// Passing keepKeyInfo as true leaves SignatureVerifier untouched, so key info loaded
		/// earlier survives. Every other field returns to its default, and IsEnvelopedSignature
		/// becomes false.
		/// </summary>
		public void ResetSignatureState(bool keepKeyInfo) {
			SignatureId.c ();
			CanonicalizationAlgorithm.V ("C14N");
			this.SignatureAlgorithm.V ("RSA-SHA1");
			this.SignatureValueText.c ();
			SignedXmlText.c ();
			References.Clear ();
			InclusivePrefixList.c ();
			if (!keepKeyInfo) {
				this.SignatureVerifier.ResetState ();
			}
			IsEnvelopedSignature = false;
		}
		/// <summary>
		/// SignedXmlText must hold the Signature markup before this call. ParseKeyInfo runs last so
		/// it sees the signature method already read; its final argument is false only for
		/// HMAC-SHA1.
		/// </summary>
		public void LoadSignature(ParseContext context, Certificate certificate) {
			DavXmlReader reader = new DavXmlReader (null, new object ());
			this.l("Parsing signature element:");
			this.l(SignedXmlText.b ());
			reader.qm (true);
			reader.duf (SignedXmlText.b ());
			this.t (reader, "/Signature", "id", SignatureId);
			this.t (reader, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", CanonicalizationAlgorithm);
			this.t (reader, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", InclusivePrefixList);
			this.t (reader, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.SignatureAlgorithm);
			this.E (reader, "/Signature/SignatureValue", this.SignatureValueText);
			ParseReferences (reader);
			this.c (CanonicalizationAlgorithm.b (), CanonicalizationAlgorithm);
			this.t (this.SignatureAlgorithm.b (), this.SignatureAlgorithm);
			this.l("Finished parsing signature element:");
			this.l(NN ("SignatureId            =", SignatureId.b ()));
			this.l(NN ("CanonicalizationMethod =", CanonicalizationAlgorithm.b ()));
			this.l(NN ("SignatureMethod        =", this.SignatureAlgorithm.b ()));
			this.l(NN ("SignatureValue         =", this.SignatureValueText.b ()));
			this.LogReferences ();
			this.SignatureVerifier.ParseKeyInfo (context, reader, SignedXmlText.b (), "/Signature", certificate, !CipherProcessorBase.l (this.SignatureAlgorithm.b (), "HMAC-SHA1"));
			this.l ("Parsing signature element end");
		}
		/// <summary>
		/// The element is built from scratch in a local buffer and only replaces SignedXmlText at
		/// the end, so an exception part way leaves the previous markup in place.
		/// </summary>
		public void BuildSignatureXml() {
			TextBuilder2 xml = new TextBuilder2 ();
			TextBuilder2 idAttribute = new TextBuilder2 ();
			TextBuilder2 canonicalizationUri = new TextBuilder2 ();
			TextBuilder2 signatureMethodUri = new TextBuilder2 ();
			TextBuilder2 keyInfoXml = new TextBuilder2 ();
			if (SignatureId.S () > 0) {
				idAttribute.V (Ne ("Id=\"{0}\"", SignatureId.b ()));
			}
			O (CanonicalizationAlgorithm.b (), canonicalizationUri);
			X (this.SignatureAlgorithm.b (), signatureMethodUri);
			// Key info is built before any output is written, so BuildKeyInfo can be told whether
			// a signature value already exists.
			this.SignatureVerifier.BuildKeyInfo (keyInfoXml, (this.SignatureValueText.S () > 0));
			xml.R (O ("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.b (), "http://www.w3.org/2000/09/xmldsig#"));
			xml.R ("<ds:SignedInfo>");
			xml.R (Ne ("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalizationUri.b ()));
			xml.R (Ne ("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethodUri.b ()));
			for (int referenceIndex = 0; referenceIndex < References.Count; referenceIndex++) {
				SignatureReference reference = (SignatureReference)References[referenceIndex];
				StringList3 transforms = new StringList3 ();
				StringList3 prefixLists = new StringList3 ();
				TextBuilder2 digestUri = new TextBuilder2 ();
				// A reference stores its transforms and prefix lists as comma-joined strings. They
				// are split here so that entry i of prefixLists belongs to transform i.
				this.F (reference.J (), ",", transforms);
				this.G (reference.k (), ",", prefixLists);
				for (int transformIndex = 0; transformIndex < transforms.X (); transformIndex++) {
					TextBuilder2 transformUri = new TextBuilder2 ();
					// Each transform name is replaced in place by the text produced from it, so
					// the loop below writes the converted form.
					Y (transforms.c (transformIndex), transformUri);
					transforms.D (transformIndex, transformUri.b ());
				}
				this.b (reference.F (), digestUri);
				// There are three URI forms: a reference whose c() is true is written as stored,
				// any other non-empty URI gets a leading '#', and an empty one gives URI="".
				if (W (reference.W ()) > 0) {
					if (reference.c ()) {
						xml.R (Ne ("<ds:Reference URI=\"{0}\">", reference.W ()));
					} else {
						xml.R (Ne ("<ds:Reference URI=\"#{0}\">", reference.W ()));
					}
				} else {
					xml.R("<ds:Reference URI=\"\">");
				}
				xml.R("<ds:Transforms>");
				// The enveloped-signature transform is written first when IsEnvelopedSignature is
				// false. Any enveloped-signature entry in the reference's own list is skipped, so
				// it appears at most once per reference.
				if (!IsEnvelopedSignature) {
					xml.R (Ne ("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				for (int index = 0; index < transforms.X (); index++) {
					if (!CipherProcessorBase.l (transforms.c (index), "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
						xml.R (Ne ("<ds:Transform Algorithm=\"{0}\">", transforms.c (index)));
						// A prefix list is written only when both lists have the same count, so it
						// can never attach to the wrong transform. It is also written only when it
						// is non-empty after prefixList.E().
						if (transforms.X () == prefixLists.X ()) {
							TextBuilder2 prefixList = new TextBuilder2 ();
							prefixList.V (prefixLists.c (index));
							prefixList.E ();
							if (prefixList.S () > 0) {
								xml.R (Ne ("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.c (index)));
							}
						}
						xml.R("</ds:Transform>");
					}
				}
				xml.R("</ds:Transforms>");
				xml.R (Ne ("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestUri.b ()));
				xml.R (Ne ("<ds:DigestValue>{0}</ds:DigestValue>", reference.U ()));
				xml.R("</ds:Reference>");
			}
			xml.R("</ds:SignedInfo>");
			xml.R (Ne ("<ds:SignatureValue>{0}</ds:SignatureValue>", this.SignatureValueText.b ()));
			xml.R(keyInfoXml.b ());
			xml.R("</ds:Signature>");
			SignedXmlText.V (xml.b ());
			// With IsEnvelopedSignature set, the ds declaration and the ds: prefix in the finished
			// text are passed to SignedXmlText.A with unprefixed replacements.
			if (IsEnvelopedSignature) {
				SignedXmlText.A ("xmlns:ds", "xmlns");
				SignedXmlText.A ("ds:", "");
			}
		}
		public void LogReferences() {
			this.l (Nm ("{0} references in the signature:", References.Count));
			for (int index = 0; index < References.Count; index++) {
				SignatureReference reference = (SignatureReference)References[index];
				this.l (Nm ("Reference {0}:", index));
				this.l (NN ("XMLElement      =", reference.p ()));
				this.l (NN ("URI             =", reference.W ()));
				this.l (NN ("DigestAlgorithm =", reference.F ()));
				this.l (NN ("DigestValue     =", reference.U ()));
				this.l (NN ("Transforms      =", reference.J ()));
			}
		}
		/// <summary>
		/// Walks the children of SignedInfo by position and keeps those whose local name is
		/// Reference. For each one it reads the URI, digest method, digest value and Transform
		/// children into a new SignatureReference, which is appended to References.
		/// </summary>
		private void ParseReferences(DavXmlReader reader) {
			string signedInfoPath = "/Signature/SignedInfo";
			if (reader.qh (signedInfoPath)) {
				reader.qR (signedInfoPath);
				int childCount = reader.nA ();
				for (int childIndex = 0; childIndex < childCount; childIndex++) {
					reader.qR (signedInfoPath);
					if (CipherProcessorBase.l (GetChildLocalName (reader, childIndex), "Reference")) {
						SignatureReference reference = new SignatureReference ();
						TextBuilder2 referencePath = new TextBuilder2 ();
						TextBuilder2 uri = new TextBuilder2 ();
						TextBuilder2 digestMethod = new TextBuilder2 ();
						TextBuilder2 digestValue = new TextBuilder2 ();
						TextBuilder2 transforms = new TextBuilder2 ();
						TextBuilder2 prefixLists = new TextBuilder2 ();
						TextBuilder2 transformAlgorithm = new TextBuilder2 ();
						TextBuilder2 prefixList = new TextBuilder2 ();
						// Example: childIndex 0 gives /Signature/SignedInfo/[1], the 1-based
						// position form used by every path below.
						referencePath.V (BuildIndexedPath (signedInfoPath, "/", childIndex));
						this.t (reader, referencePath.b (), "URI", uri);
						this.t (reader, NN (referencePath.b (), "/DigestMethod"), "Algorithm", digestMethod);
						this.E (reader, NN (referencePath.b (), "/DigestValue"), digestValue);
						R (digestMethod.b (), digestMethod);
						string transformsPath = NN (referencePath.b (), "/Transforms");
						if (reader.qh (transformsPath)) {
							reader.qR (transformsPath);
							int transformCount = reader.nA ();
							for (int transformIndex = 0; transformIndex < transformCount; transformIndex++) {
								reader.qR(NN(referencePath.b (), "/Transforms"));
								if (CipherProcessorBase.l (GetChildLocalName (reader, transformIndex), "Transform")) {
									TextBuilder2 transformPath = new TextBuilder2 ();
									transformPath.V (BuildIndexedPath (referencePath.b (), "/Transforms/", transformIndex));
									reader.qR (transformPath.b ());
									this.t (reader, transformPath.b (), "Algorithm", transformAlgorithm);
									N (transformAlgorithm.b(), transformAlgorithm);
									// Commas are added to both strings together, so transforms and
									// prefixLists keep equal entry counts. A transform without
									// InclusiveNamespaces still adds an empty prefix entry,
									// because prefixList.c() runs before each lookup.
									if (transformIndex > 0) {
										transforms.R (",");
										prefixLists.R (",");
									}
									transforms.R (transformAlgorithm.b ());
									transformPath.R("/InclusiveNamespaces");
									prefixList.c ();
									this.t (reader, transformPath.b (), "PrefixList", prefixList);
									prefixLists.R (prefixList.b ());
								}
							}
						}
						reference.m (uri.b ());
						reference.D (digestMethod.b ());
						reference.S (digestValue.b ());
						reference.N (transforms.b ());
						reference.A (prefixLists.b ());
						References.Add (reference);
					}
				}
			}
		}
		/// <summary>
		/// Keeps only the part of the element name after the first colon; for example, ds:Reference
		/// gives Reference, and a name with no colon is returned whole.
		/// </summary>
		private string GetChildLocalName(DavXmlReader reader, int index) {
			XmlElement element = (XmlElement)reader.YI ()[index];
			pathBuffer.V (element.G ());
			int colonIndex = pathBuffer.yO (":");
			if (colonIndex >= 0) {
				pathBuffer.Z (colonIndex + 1);
			}
			string result = pathBuffer.b ();
			return result;
		}
		/// <summary>
		/// Example: basePath /Signature/SignedInfo/[1] with separator /Transforms/ and index 2
		/// gives /Signature/SignedInfo/[1]/Transforms/[3].
		/// </summary>
		private string BuildIndexedPath(string basePath, string separator, int index) {
			pathBuffer.V (basePath);
			pathBuffer.R (separator);
			pathBuffer.R ("[");
			pathBuffer.J (index + 1);
			pathBuffer.R ("]");
			string result = pathBuffer.b ();
			return result;
		}
	}
}
