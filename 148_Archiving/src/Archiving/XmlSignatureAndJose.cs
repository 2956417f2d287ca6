/*
 * Streams XML through transformers to add or check XML signatures, and keeps JWE header state with
 * the base64url and hex helpers it relies on. SignatureElementAppender passes every element
 * through to an output sink. When it reaches the element chosen by an XPath, it computes the
 * signature value over the SignedInfo text and writes the Signature element before or after that
 * element. ReferenceDigestProcessor writes nothing: it feeds each element's raw text to every
 * non-excluded XmlReference, whose DigestPipe applies that reference's transforms and yields a
 * digest once FlushOutput sends the final chunk. The digests are then either compared with the
 * values already held in the references or stored in them. JweHeader keeps algorithm names as
 * integer codes and turns its fields into header entries, using JoseEncodingHelper for encoding
 * and EC key JSON.
 */
namespace Archiving {
	/// <summary>
	/// Writes the incoming XML unchanged to an IDataValueAccessor and inserts the signed Signature
	/// element at one matched position; AppendSignature must be called to run it, and it throws if
	/// no element matched.
	/// </summary>
	internal sealed class SignatureElementAppender : XmlTransformerBase {

		private IDataValueAccessor output;

		private XmlSignatureProcessor2 signature;

		private KeyMaterial keyMaterial;

		/// <summary>
		/// Set on the first match, so at most one Signature element is written per run;
		/// ProcessElement stops looking once it is true, and AppendSignature uses it afterwards to
		/// detect an XPath that matched nothing.
		/// </summary>
		private bool signatureAppended;

		private TextBuffer xpath = new TextBuffer();

		/// <summary>
		/// 0 writes the Signature element before the matched element and 1 after it; these are the
		/// only two values ProcessElement acts on.
		/// </summary>
		private int insertPosition;

		private ByteBuffer keyData = new ByteBuffer();

		/// <summary>
		/// Both flags are not used here except to be handed unchanged to
		/// SignatureValueCalculator.ComputeSignatureValue.
		/// </summary>
		private bool firstC14nFlag;

		private bool secondC14nFlag;

		/// <summary>
		/// Defaults used until AppendSignature overwrites every field: no match yet, flags false
		/// and true, empty key data, insert position 0.
		/// </summary>
		public SignatureElementAppender() : base(null, new object()) {
			this.signatureAppended = false;
			this.firstC14nFlag = false;
			this.secondC14nFlag = true;
			this.keyData.dSm();
			this.insertPosition = 0;
		}

		/// <summary>
		/// Stores the signing inputs, runs the whole document through the transformer with G, and
		/// fails with code 608 when no element matched the XPath. Progress is reported as 0 before
		/// the run and 100 after it, and ComputeSignature reports 40 and 80 in between.
		/// </summary>
		public void AppendSignature(IDataValueAccessor output, string xpath, int insertPosition, bool firstC14nFlag, bool secondC14nFlag, XmlSignatureProcessor2 signature, KeyMaterial keyMaterial, ByteBuffer keyData) {
			this.output = output;
			this.keyMaterial = keyMaterial;
			this.signature = signature;
			this.signatureAppended = false;
			this.insertPosition = insertPosition;
			this.firstC14nFlag = firstC14nFlag;
			this.secondC14nFlag = secondC14nFlag;
			// The key bytes are copied into this object's own buffer through b, so the caller's
			// ByteBuffer is only read here.
			this.keyData.b(keyData.dlv(), keyData.dSd());
			this.q(xpath);
			((TraceWriterBase)this).P(2);
			// ProcessElement compares against this stored copy; an empty value or "/" selects the
			// root case rather than an XPath match.
			this.xpath.dRo(xpath);
			((TraceWriterBase)this).w("Starting to append Signature XML element.");
			((TraceWriterBase)this).e(((TraceWriterBase)this).ee("XPath: {0}", xpath));
			this.eA(0, 0);
			((TraceWriterBase)this).G();
			this.eA(100, 0);
			((TraceWriterBase)this).w("Append of Signature XML element done.");
			// Any run that never reached the target element ends here, after output for the whole
			// document has already been written.
			bool dcj = this.signatureAppended;
			if (dcj == false) {
				throw new EdiException(608, "Invalid SignatureXPath value.");
			}
		}

		/// <summary>
		/// Called once per node during G. Until the signature has been appended, it checks whether
		/// this node is the insertion point and, if so, writes the Signature element around it; all
		/// other nodes go straight to the base implementation.
		/// </summary>
		protected internal override void ProcessElement(int nodeType, string rawText, string name, string namespaceUri, string prefix) {
			this.eU(ByteConverter.sg(rawText).Length, 0);
			bool dcj = this.signatureAppended;
			if (dcj == false) {
				// False only when the stored XPath is empty or equals "/", which leads to the root
				// case below; any other XPath goes to the else branch and relies on the
				// NamespaceNormalizer match.
				dcj = (this.xpath.j() != 0 && !this.xpath.dTW("/"));
				if (dcj == false) {
					// Root case: only a node of type 2 for which n() returns 1 qualifies, and the
					// Signature text is written first, before control falls through to the base
					// call at the end, so it precedes that node.
					dcj = (nodeType != 2 || !(this.n() == 1));
					if (dcj == false) {
						this.signatureAppended = true;
						((TraceWriterBase)this).e("XPath found, appending signature element.");
						this.ComputeSignature();
						((TraceWriterBase)this).e(((TraceWriterBase)this).ee("Signature element: {0}", this.signature.signedInfoXml.y()));
						// ComputeSignature must run first, because signedInfoXml is read again
						// only after BuildSignatureXml has run inside it.
						this.WriteOutput(0, this.signature.signedInfoXml.y());
					}
				} else {
					dcj = (nodeType == 2);
					if (dcj == true) {
						// For a non-root XPath, a node of type 2 counts as the match only when the
						// normalizer's D() returns true.
						NamespaceNormalizer normalizer = this.c();
						dcj = normalizer.D();
						if (dcj == true) {
							this.signatureAppended = true;
							((TraceWriterBase)this).e("XPath found, appending signature element.");
							this.ComputeSignature();
							((TraceWriterBase)this).e(((TraceWriterBase)this).ee("Signature element: {0}", this.signature.signedInfoXml.y()));
							// Example: insertPosition 0 writes the Signature text and then the
							// element, while 1 writes the element and then the Signature text; the
							// return skips the base call at the end so the element is not written
							// twice.
							dcj = (this.insertPosition == 0);
							if (dcj == true) {
								this.WriteOutput(0, this.signature.signedInfoXml.y());
								base.ProcessElement(nodeType, rawText, name, namespaceUri, prefix);
							} else {
								dcj = (this.insertPosition == 1);
								if (dcj == true) {
									base.ProcessElement(nodeType, rawText, name, namespaceUri, prefix);
									this.WriteOutput(0, this.signature.signedInfoXml.y());
								}
							}
							return;
						}
					}
				}
			}
			base.ProcessElement(nodeType, rawText, name, namespaceUri, prefix);
		}

		/// <summary>
		/// Builds the text to be signed from signedInfoXml, asks SignatureValueCalculator for the
		/// value, stores it in the signature and rebuilds the signature XML. It must run before
		/// signedInfoXml is written out, because the text written is read only after
		/// BuildSignatureXml.
		/// </summary>
		private void ComputeSignature() {
			StringList prefixes = new StringList();
			TextBuffer document = new TextBuffer();
			NamespaceNormalizer normalizer = this.c();
			this.eA(40, 0);
			// Prefixes come from both this transformer and the normalizer. When any are present,
			// SignedInfo is wrapped in a doc element that declares them, so the calculator sees
			// the namespace declarations in scope at the insertion point.
			this.f(prefixes);
			normalizer.c(prefixes);
			bool dcj = prefixes.r() > 0;
			if (dcj == true) {
				document.dRu("<doc ");
				int index = 0;
				for (; index < prefixes.r(); index++) {
					string prefix = prefixes.dCh(index);
					string namespaceUri = this.n(prefix, true);
					// Example: a prefix p whose URI from n(p, true) is u adds p="u" followed by a
					// space, giving a document such as <doc p="u" >SignedInfo</doc>.
					document.dRu(this.K("{0}=\"{1}\" ", prefix, namespaceUri));
				}
				document.dRu(">");
				document.dRu(this.signature.signedInfoXml.y());
				document.dRu("</doc>");
			} else {
				document.dRu(this.signature.signedInfoXml.y());
			}
			TextBuffer signatureValue = new TextBuffer();
			SignatureValueCalculator calculator = new SignatureValueCalculator();
			XmlDocumentNode node = ((TraceWriterBase)this).V();
			// The node's dhi() state is saved and dlz is set false while the calculator holds the
			// node, then restored afterwards. With no node, nothing is saved or restored.
			bool previousState = false;
			dcj = (node != null);
			if (dcj == true) {
				previousState = node.dhi();
				node.dlz(false);
			}
			calculator.K(node);
			// The result is appended to signatureValue, which is copied into
			// signature.signatureValue before BuildSignatureXml uses it.
			calculator.ComputeSignatureValue(document.y(), this.signature.canonicalizationAlgorithm.y(), this.firstC14nFlag, this.secondC14nFlag, this.signature.signatureAlgorithm.y(), this.keyMaterial, this.keyData, signatureValue);
			this.signature.signatureValue.dRo(signatureValue.y());
			this.signature.BuildSignatureXml();
			this.eA(80, 0);
			dcj = (node != null);
			if (dcj == true) {
				node.dlz(previousState);
			}
		}

		/// <summary>
		/// Flushes the base transformer first and then the external sink, so text still buffered in
		/// the base reaches the sink before it is flushed.
		/// </summary>
		protected internal override void FlushOutput() {
			base.FlushOutput();
			this.output.FlushOutput();
		}

		/// <summary>
		/// Sends all output, both passed-through nodes and the Signature text, straight to the sink
		/// given to AppendSignature.
		/// </summary>
		protected internal override void WriteOutput(int kind, string text) {
			this.output.WriteOutput(kind, text);
		}

	}

	/// <summary>
	/// Computes the digest of each reference in an XmlSignatureProcessor2 by streaming the document
	/// once, then either checks or stores the digests. It writes no output of its own, since
	/// ProcessElement never calls the base implementation.
	/// </summary>
	internal sealed class ReferenceDigestProcessor : XmlTransformerBase {

		private XmlSignatureProcessor2 signature;

		/// <summary>
		/// Holds the digest each reference had before verification, indexed like referenceList.
		/// Excluded references are stored too, which keeps the indexes aligned.
		/// </summary>
		private StringList expectedDigests = new StringList();

		public ReferenceDigestProcessor() : base(null, new object()) {
		}

		/// <summary>
		/// Saves each reference's current digest, clears it, and prepares the pipe with verifying
		/// set to true. After the run, each non-excluded reference's new digest must equal its
		/// saved value, or code 603 is thrown.
		/// </summary>
		public void VerifyDigests(XmlSignatureProcessor2 signature, bool firstC14nFlag, bool secondC14nFlag) {
			this.signature = signature;
			this.expectedDigests.y();
			int index = 0;
			for (; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				this.expectedDigests.dCR(reference.GetDigestValue());
				// The digest is cleared because AddData stores a new value only when its pipe
				// processed some bytes; a reference that saw no data keeps an empty digest, which
				// the error branch below reports as a missing element.
				reference.SetDigestValue("");
				reference.ApplyTransforms(((TraceWriterBase)this).V(), true, firstC14nFlag, secondC14nFlag);
			}
			this.eA(0, 0);
			((TraceWriterBase)this).G();
			this.eA(100, 0);
			TextBuffer expected = new TextBuffer();
			for (index = 0; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				bool dcj = reference.IsExcluded();
				if (dcj == true) {
					continue;
				}
				expected.dRo(this.expectedDigests.dCh(index));
				dcj = expected.dTW(reference.GetDigestValue());
				if (dcj == false) {
					TextBuffer message = new TextBuffer();
					// A digest for which b returns 0 is reported as an element not found; any
					// other mismatch is reported with the expected and actual values.
					dcj = (((AuthenticatorBase)this).b(reference.GetDigestValue()) == 0);
					if (dcj == true) {
						message.dRo("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
						message.JA("{0}", reference.GetTypeUri());
						message.JA("{1}", reference.GetUri());
					} else {
						message.dRo("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
						message.JA("{0}", reference.GetTypeUri());
						message.JA("{1}", expected.y());
						message.JA("{2}", reference.GetDigestValue());
					}
					((TraceWriterBase)this).w(this.eq("Error matching digest {0} value:", index));
					((TraceWriterBase)this).w(message.y());
					throw new EdiException(603, message.y());
				}
			}
		}

		/// <summary>
		/// Same pipeline with verifying set to false, which makes ApplyTransforms skip ENVELOPED
		/// transforms. Every non-excluded reference must end with a non-empty digest, otherwise
		/// code 603 names the URI that yielded no data.
		/// </summary>
		public void CalculateDigests(XmlSignatureProcessor2 signature, bool firstC14nFlag, bool secondC14nFlag) {
			this.signature = signature;
			for (int index = 0; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				reference.SetDigestValue("");
				reference.ApplyTransforms(((TraceWriterBase)this).V(), false, firstC14nFlag, secondC14nFlag);
			}
			this.eA(0, 0);
			((TraceWriterBase)this).G();
			this.eA(100, 0);
			TextBuffer empty = new TextBuffer();
			for (int index = 0; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				bool dcj = reference.IsExcluded();
				if (dcj == true) {
					continue;
				}
				// Compares the digest with an empty buffer. A digest still equal to "" means
				// AddData never stored one, because the reference's pipe processed zero bytes.
				dcj = !empty.dTW(reference.GetDigestValue());
				if (dcj == false) {
					TextBuffer message = new TextBuffer();
					message.dRo("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					message.JA("{0}", reference.GetTypeUri());
					message.JA("{1}", reference.GetUri());
					throw new EdiException(603, message.y());
				}
			}
		}

		/// <summary>
		/// Every node's raw text goes to all non-excluded references, each of which filters it
		/// through its own transforms in DigestPipe. The base is never called, so nothing reaches
		/// the output.
		/// </summary>
		protected internal override void ProcessElement(int nodeType, string rawText, string name, string namespaceUri, string prefix) {
			this.eU(ByteConverter.sg(rawText).Length, 0);
			for (int index = 0; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				bool dcj = reference.IsExcluded();
				if (dcj == true) {
					continue;
				}
				reference.AddData(rawText, false);
			}
		}

		/// <summary>
		/// Sends an empty final chunk to each non-excluded reference, which is what makes AddData
		/// store the finished digest, and then flushes the base.
		/// </summary>
		protected internal override void FlushOutput() {
			for (int index = 0; index < this.signature.referenceList.Count; index++) {
				XmlReference reference = (XmlReference)this.signature.referenceList[index];
				bool dcj = reference.IsExcluded();
				if (dcj == true) {
					continue;
				}
				reference.AddData("", true);
			}
			base.FlushOutput();
		}

	}

	/// <summary>
	/// Holds one signature reference (URI, type, digest method and value, a comma-separated
	/// transform list and inclusive namespaces) and owns the DigestPipe that turns streamed text
	/// into its digest.
	/// </summary>
	internal sealed class XmlReference : System.ICloneable {

		private bool excluded;

		/// <summary>
		/// Rebuilds the digest pipeline for one pass. Each listed transform becomes a stage, a
		/// final C14N stage is always appended, and a URI selection is added when no real transform
		/// was given. Must be called before AddData receives the pass's data.
		/// </summary>
		public void ApplyTransforms(XmlDocumentNode document, bool verifying, bool firstC14nFlag, bool secondC14nFlag) {
			StringList transformList = new StringList();
			StringList namespaceList = new StringList();
			this.digestPipe.dig();
			this.digestPipe.K(document);
			this.digestPipe.SetBytesProcessed(0L);
			this.digestPipe.SetDigestMethod(this.GetDigestMethod());
			// Transforms and inclusive namespaces are split on commas and matched by index, so the
			// namespace entry for the transform at position i is namespaceList entry i.
			this.digestPipe.U(this.GetTransforms(), ",", transformList);
			this.digestPipe.w(this.GetInclusiveNamespaces(), ",", namespaceList);
			bool hasTransform = false;
			bool lastEnveloped = false;
			bool dcj;
			for (int index = 0; index < transformList.r(); index++) {
				// ENVELOPED adds the q("Signature", 1) stage only while verifying; while signing
				// it is skipped, but it still counts as the most recent transform.
				dcj = TraceWriterBase.s("ENVELOPED", transformList.dCh(index));
				if (dcj == true) {
					lastEnveloped = true;
					dcj = verifying;
					if (dcj == true) {
						this.digestPipe.q("Signature", 1);
					} else {
						continue;
					}
				} else {
					lastEnveloped = false;
					hasTransform = true;
					this.digestPipe.O(transformList.dCh(index), this.GetUri(), firstC14nFlag, secondC14nFlag, namespaceList.dCh(index));
				}
			}
			// When ENVELOPED is the last listed transform, the first flag is forced true for the
			// closing C14N stage. Example: "C14N,ENVELOPED" adds C14N and then the final C14N with
			// the flag true.
			dcj = lastEnveloped;
			if (dcj == true) {
				firstC14nFlag = true;
			}
			this.digestPipe.O("C14N", "", firstC14nFlag, secondC14nFlag, "");
			// Only ENVELOPED entries seen, or none at all, means no O stage selected this
			// reference's URI, so q(uri, 0) is added. Example: "ENVELOPED" while signing gives
			// only the final C14N plus q(uri, 0).
			dcj = hasTransform;
			if (dcj == false) {
				this.digestPipe.q(this.GetUri(), 0);
			}
		}

		private TextBuffer uri = new TextBuffer();

		private TextBuffer typeUri = new TextBuffer();

		private TextBuffer digestMethod = new TextBuffer();

		private TextBuffer digestValue = new TextBuffer();

		private TextBuffer transforms = new TextBuffer();

		private TextBuffer inclusiveNamespaces = new TextBuffer();

		private DigestPipe digestPipe = new DigestPipe();

		/// <summary>
		/// Reset runs first, so inclusiveNamespaces starts empty and excluded false before the
		/// given values are stored.
		/// </summary>
		public XmlReference(string uri, string typeUri, string digestMethod, string digestValue, string transforms) {
			this.Reset();
			this.uri.dRo(uri);
			this.typeUri.dRo(typeUri);
			this.digestMethod.dRo(digestMethod);
			this.digestValue.dRo(digestValue);
			this.transforms.dRo(transforms);
		}

		public XmlReference() {
			this.Reset();
		}

		/// <summary>
		/// Defaults: URI "/", digest method SHA1, transforms "C14N", and empty type, digest value
		/// and inclusive namespaces.
		/// </summary>
		public void Reset() {
			this.uri.dRo("/");
			this.typeUri.D();
			this.digestMethod.dRo("SHA1");
			this.digestValue.D();
			this.transforms.dRo("C14N");
			this.inclusiveNamespaces.D();
			this.excluded = false;
		}

		/// <summary>
		/// Forwards one chunk to the pipe. On the final call, the digest is stored only when the
		/// pipe processed more than zero bytes; otherwise the previous digest value stays.
		/// </summary>
		public void AddData(string data, bool final) {
			this.digestPipe.f(data, final);
			bool dcj = final;
			if (dcj == true) {
				dcj = this.digestPipe.GetBytesProcessed() <= 0L;
				if (dcj == false) {
					this.SetDigestValue(((C14nBase)this.digestPipe).b());
				}
			}
		}

		public string GetUri() {
			string result = this.uri.y();
			return result;
		}

		public string GetTypeUri() {
			string result = this.typeUri.y();
			return result;
		}

		public string GetDigestMethod() {
			string result = this.digestMethod.y();
			return result;
		}

		public string GetDigestValue() {
			string result = this.digestValue.y();
			return result;
		}

		public string GetTransforms() {
			string result = this.transforms.y();
			return result;
		}

		public string GetInclusiveNamespaces() {
			string result = this.inclusiveNamespaces.y();
			return result;
		}

		public bool IsExcluded() {
			bool result = this.excluded;
			return result;
		}

		public void SetUri(string value) {
			this.uri.dRo(value);
		}

		public void SetTypeUri(string value) {
			this.typeUri.dRo(value);
		}

		public void SetDigestMethod(string value) {
			this.digestMethod.dRo(value);
		}

		public void SetDigestValue(string value) {
			this.digestValue.dRo(value);
		}

		public void SetTransforms(string value) {
			this.transforms.dRo(value);
		}

		public void SetInclusiveNamespaces(string value) {
			this.inclusiveNamespaces.dRo(value);
		}

		/// <summary>
		/// Copies the text fields into a new instance. The clone gets its own DigestPipe, and its
		/// excluded flag is false through the constructor's Reset.
		/// </summary>
		public object Clone() {
			XmlReference clone = new XmlReference(this.uri.y(), this.typeUri.y(), this.digestMethod.y(), this.digestValue.y(), this.GetTransforms());
			clone.SetInclusiveNamespaces(this.GetInclusiveNamespaces());
			object result = clone;
			return result;
		}

	}

	/// <summary>
	/// Static helpers for JOSE data: base64 and base64url conversions through Base64Codec, hex and
	/// character checks, digest names, and stream copying. Failures are reported as EdiException
	/// codes.
	/// </summary>
	internal sealed class JoseEncodingHelper {

		public static int ReadBlock(byte[] data, int offset, int count) {
			int result = ByteConverter.BF(data, offset, count);
			return result;
		}

		public static void AppendInt32(TextBuffer output, int value) {
			output.dRC(IntegerConverter.xZ(value));
		}

		/// <summary>
		/// Removes leading elements one at a time with dTo(1) while the buffer is non-empty and
		/// dTa(0) is zero; an all-zero buffer ends empty.
		/// </summary>
		public static void TrimLeadingZeros(TextBuffer buffer) {
			for (; (buffer.j() > 0 && buffer.dTa(0) == 0); buffer.dTo(1)) {
				;
			}
		}

		/// <summary>
		/// Throws code 501 naming the feature whenever AuthenticatorBase.eeh is set.
		/// </summary>
		public static void RequireNonFips(string feature) {
			bool dcj = AuthenticatorBase.eeh;
			if (dcj == true) {
				throw new EdiException(501, feature + " is not supported in FIPS mode.");
			}
		}

		public static bool IsValidEncoding(string value) {
			FileHelper helper = new FileHelper(value);
			bool result = helper.G();
			return result;
		}

		/// <summary>
		/// Codes outside 0 to 8 return an empty string.
		/// </summary>
		public static string GetDigestName(int digest) {
			string name = "";
			switch (digest) {
			case 0:
				name = "SHA1";
				break;
			case 1:
				name = "SHA224";
				break;
			case 2:
				name = "SHA256";
				break;
			case 3:
				name = "SHA384";
				break;
			case 4:
				name = "SHA512";
				break;
			case 5:
				name = "RIPEMD160";
				break;
			case 6:
				name = "MD2";
				break;
			case 7:
				name = "MD5";
				break;
			case 8:
				name = "MD5SHA1";
				break;
			}
			return name;
		}

		public static void AppendHash(byte[] data, int length, TextBuffer output) {
			output.dRo(ByteConverter.sI(ByteConverter.e(8, data, 0, length, true)));
		}

		/// <summary>
		/// True only for ASCII letters and digits. Example: 'q' passes the first range, while '-'
		/// fails all three ranges and gives false.
		/// </summary>
		public static bool IsAlphanumeric(char ch) {
			bool result;
			if ((result = (ch < 'a' || ch > 'z')) == false) {
				result = true;
			} else {
				if ((result = (ch < 'A' || ch > 'Z')) == false) {
					result = true;
				} else {
					if ((result = (ch < '0' || ch > '9')) == false) {
						result = true;
					} else {
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Text of odd length is ignored and nothing is appended.
		/// </summary>
		public static void AppendHexBytes(string hex, TextBuffer output) {
			bool dcj = (hex.Length % 2 == 0);
			if (dcj == false) {
				return;
			}
			output.dRC(ByteConverter.aW(8, ByteConverter.sQ(hex)));
		}

		/// <summary>
		/// True for even-length text made only of hex digits in either case; an empty string counts
		/// as valid.
		/// </summary>
		public static bool IsHexString(string text) {
			bool result;
			bool dcj = (text.Length % 2 == 0);
			if (dcj == false) {
				result = false;
			} else {
				int length = text.Length;
				int index = 0;
				for (; index < length; index++) {
					char ch = text[index];
					dcj = (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F') || (ch >= '0' && ch <= '9');
					if (dcj == false) {
						return false;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns false when the buffer, after e() and w(), passes dTh("-----BEGIN"), and true
		/// otherwise.
		/// </summary>
		public static bool IsPemText(string text) {
			TextBuffer buffer = new TextBuffer();
			buffer.dRo(text);
			buffer.e();
			buffer.w();
			bool result;
			bool dcj = buffer.dTh("-----BEGIN");
			if (dcj == true) {
				result = false;
			} else {
				result = true;
			}
			return result;
		}

		public static void AppendBase64Encoded(byte[] data, int offset, int count, TextBuffer output) {
			output.dRC(ByteConverter.r(8, data, offset, count));
		}

		public static void AppendBase64UrlDecoded(string text, TextBuffer output) {
			byte[] data = ByteConverter.sQ(text);
			JoseEncodingHelper.DecodeBase64UrlBytes(data, 0, data.Length, output);
		}

		/// <summary>
		/// Runs Base64Codec with format 14 and mode 2 over the byte range. An EdiException from of
		/// is discarded, so whatever q() holds is appended, possibly nothing.
		/// </summary>
		public static void DecodeBase64UrlBytes(byte[] data, int offset, int count, TextBuffer output) {
			Base64Codec codec = new Base64Codec(null, new object());
			codec.Km(false);
			codec.KD(false);
			codec.G(data, offset, count);
			codec.f(14);
			try {
				codec.of(2);
			} catch (EdiException) {
				// ignored
			}
			output.dRC(codec.q());
		}

		public static void AppendBase64UrlEncoded(string text, TextBuffer output) {
			byte[] data = ByteConverter.sQ(text);
			JoseEncodingHelper.EncodeWithFormat(data, 0, data.Length, 14, output);
		}

		/// <summary>
		/// Rejects any character outside the base64url alphabet with code 502 before converting.
		/// </summary>
		public static void AppendCheckedBase64Url(string text, TextBuffer output) {
			bool valid = JoseEncodingHelper.IsBase64UrlString(text);
			if (valid == false) {
				throw new EdiException(502, "Invalid character in base64url string.");
			}
			JoseEncodingHelper.AppendBase64UrlEncoded(text, output);
		}

		/// <summary>
		/// As in DecodeBase64UrlBytes, a codec error is swallowed and f()'s current result is
		/// appended.
		/// </summary>
		public static void EncodeWithFormat(byte[] data, int offset, int count, int format, TextBuffer output) {
			Base64Codec codec = new Base64Codec(null, new object());
			codec.r(data, offset, count);
			codec.f(format);
			try {
				codec.of(1);
			} catch (EdiException) {
				// ignored
			}
			output.dRC(codec.f());
		}

		/// <summary>
		/// Accepts only letters, digits, '-' and '_', so '=' padding fails. Null and empty text
		/// both return true.
		/// </summary>
		public static bool IsBase64UrlString(string text) {
			int length = ((text == null) ? 0 : text.Length);
			int index = 0;
			for (; index < length; index++) {
				char ch = text[index];
				bool valid = (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '-' || ch == '_';
				bool dcj = valid;
				if (dcj == false) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Maps the public encoding number to a Base64Codec format: 1 to 1, 2 to 8, 3 to 14, and
		/// anything else to -1.
		/// </summary>
		private static int GetCodecFormat(int encoding) {
			int format;
			bool dcj = (encoding == 1);
			if (dcj == true) {
				format = 1;
			} else {
				dcj = (encoding == 2);
				if (dcj == true) {
					format = 8;
				} else {
					dcj = (encoding == 3);
					if (dcj == true) {
						format = 14;
					} else {
						format = -1;
					}
				}
			}
			return format;
		}

		public static void ReEncodeBuffer(ByteBuffer source, int encoding, ByteBuffer target) {
			target.dCl(JoseEncodingHelper.EncodeBuffer(encoding, source.dlv(), 0, source.dSd()));
		}

		/// <summary>
		/// Encoding 0 bypasses the codec and returns ByteConverter.BQ of the range. Other encodings
		/// throw 500 unless GetCodecFormat knows them, and unlike the helpers above, errors from of
		/// are not caught.
		/// </summary>
		public static byte[] EncodeBuffer(int encoding, byte[] data, int offset, int count) {
			byte[] result = null;
			bool dcj = (encoding == 0);
			if (dcj == true) {
				result = ByteConverter.BQ(data, offset, count);
			} else {
				int format = JoseEncodingHelper.GetCodecFormat(encoding);
				dcj = (format == -1);
				if (dcj == true) {
					throw new EdiException(500, "Unsupported encoding format.");
				}
				Base64Codec codec = new Base64Codec(null, new object());
				codec.r(data, offset, count);
				codec.f(format);
				codec.of(1);
				result = codec.f();
			}
			return result;
		}

		/// <summary>
		/// Mirror of EncodeBuffer using mode 2 and q(). KD(true) is set here, while
		/// DecodeBase64UrlBytes sets it false.
		/// </summary>
		public static byte[] DecodeBuffer(int encoding, byte[] data, int offset, int count) {
			byte[] result = null;
			bool dcj = (encoding == 0);
			if (dcj == true) {
				result = ByteConverter.BQ(data, offset, count);
			} else {
				int format = JoseEncodingHelper.GetCodecFormat(encoding);
				dcj = (format == -1);
				if (dcj == true) {
					throw new EdiException(500, "Unsupported encoding format.");
				}
				Base64Codec codec = new Base64Codec(null, new object());
				codec.KD(true);
				codec.G(data, offset, count);
				codec.f(format);
				codec.of(2);
				result = codec.q();
			}
			return result;
		}

		public static long ParseLongValue(string value) {
			FileHelper helper = new FileHelper(value);
			long result = helper.I();
			return result;
		}

		/// <summary>
		/// Reads in 256 KiB chunks until dgC returns zero or less, appending each chunk. An
		/// IOException becomes code 104 with its text.
		/// </summary>
		public static void CopyStreamTo(NativeStream stream, TextBuffer output) {
			int read = 0;
			byte[] buffer = new byte[262144];
			try {
				for (; (read = stream.dgC(buffer)) > 0; output.w(buffer, read)) {
					;
				}
			} catch (System.IO.IOException ex) {
				throw new EdiException(104, "An I/O exception has occurred: " + EdiException.j(ex));
			}
		}

	}

	/// <summary>
	/// JWE header state. Algorithm and encryption names are kept as integer codes, and
	/// AddHeaderEntries turns the set fields into name, value and type entries for the base header.
	/// </summary>
	internal sealed class JweHeader : JoseHeaderBase {

		/// <summary>
		/// Code from ParseKeyAlgorithm: 0 to 16 follow the table in GetKeyAlgorithmName, and -1
		/// means an unrecognised name.
		/// </summary>
		private int keyAlgorithm;

		private TextBuffer zip = new TextBuffer();

		private TextBuffer apu = new TextBuffer();

		private TextBuffer apv = new TextBuffer();

		private EcKeyParameters epk = new EcKeyParameters();

		/// <summary>
		/// Code from ParseEncryption: 0 to 5 follow GetEncryptionName, and -1 means unrecognised.
		/// </summary>
		private int encryption;

		private int p2c;

		private ByteBuffer p2s = new ByteBuffer();

		/// <summary>
		/// Only Reset assigns this here; GetKeySize uses it only when it is positive.
		/// </summary>
		private int keySize;

		public JweHeader() {
			this.Reset();
		}

		public int GetKeyAlgorithmCode() {
			int result = this.keyAlgorithm;
			return result;
		}

		/// <summary>
		/// Returns the algorithm name for keyAlgorithm, or "" when the code has no name (for
		/// example -1).
		/// </summary>
		public string ClearPemLines() {
			string result = JweHeader.GetKeyAlgorithmName(this.keyAlgorithm);
			return result;
		}

		public void SetKeyAlgorithmCode(int value) {
			this.keyAlgorithm = value;
		}

		public void SetJwk(string value) {
			this.keyAlgorithm = JweHeader.ParseKeyAlgorithm(value);
		}

		public void SetZip(string value) {
			this.zip.dRo(value);
		}

		public string GetZip() {
			string result = this.zip.y();
			return result;
		}

		/// <summary>
		/// Stores the value into apu, converting it when it carries a [b64] marker; see
		/// ParsePrefixedValue.
		/// </summary>
		public void SetX5ThumbprintEncoded(string value) {
			JweHeader.ParsePrefixedValue(value, this.apu);
		}

		public void AppendApu(byte[] value) {
			this.apu.dRp(value);
		}

		/// <summary>
		/// Returns the raw bytes held in apu.
		/// </summary>
		public byte[] MatchesExpectedHashes() {
			byte[] result = this.apu.P();
			return result;
		}

		public string GetApu() {
			string result = this.apu.y();
			return result;
		}

		public void SetApv(string value) {
			JweHeader.ParsePrefixedValue(value, this.apv);
		}

		public void AppendApv(byte[] value) {
			this.apv.dRp(value);
		}

		/// <summary>
		/// Returns the raw bytes held in apv.
		/// </summary>
		public byte[] GetAuthTag() {
			byte[] result = this.apv.P();
			return result;
		}

		public string GetApv() {
			string result = this.apv.y();
			return result;
		}

		public void SetEpk(JsonWebKey value) {
			JweHeader.ReadEcJwk(value, this.epk);
		}

		public void SetEpkParameters(EcKeyParameters value) {
			this.epk.t(value);
		}

		public void WriteEpk(TextBuffer output) {
			JweHeader.WriteEcJwk(this.epk, output);
		}

		public EcKeyParameters GetEpkParameters() {
			EcKeyParameters result = this.epk;
			return result;
		}

		/// <summary>
		/// Stores the bytes in p2s, which AddHeaderEntries writes as the "p2s" entry; GetKeyId
		/// returns the same bytes.
		/// </summary>
		public void SetAuthTag(byte[] value) {
			this.p2s.dCl(value);
		}

		public byte[] GetKeyId() {
			byte[] result = this.p2s.dlv();
			return result;
		}

		public void SetP2c(int value) {
			this.p2c = value;
		}

		public int GetP2c() {
			int result = this.p2c;
			return result;
		}

		public void SetEncryption(string value) {
			this.SetEncryptionCode(JweHeader.ParseEncryption(value));
		}

		public void SetEncryptionCode(int value) {
			this.encryption = value;
		}

		public int GetEncryptionCode() {
			int result = this.encryption;
			return result;
		}

		public string GetEncryption() {
			string result = JweHeader.GetEncryptionName(this.encryption);
			return result;
		}

		/// <summary>
		/// Calls the base Reset first, then clears every field here to empty or 0, so the default
		/// algorithm and encryption are both code 0 rather than "unset".
		/// </summary>
		public override void Reset() {
			base.Reset();
			this.zip.D();
			this.apu.D();
			this.apv.D();
			this.epk.w();
			this.p2s.dSm();
			this.p2c = 0;
			this.keyAlgorithm = 0;
			this.encryption = 0;
			this.keySize = 0;
		}

		/// <summary>
		/// Example: keySize 0 with encryption 2 (A256CBC-HS512) returns 64, while a positive
		/// keySize is returned as is.
		/// </summary>
		public int GetKeySize() {
			int result = ((this.keySize > 0) ? this.keySize : this.GetInitVector());
			return result;
		}

		/// <summary>
		/// Byte length by encryption code. Codes 0, 1 and 2 give 32, 48 and 64; codes 3, 4 and 5
		/// give 16, 24 and 32; any other code, including -1, gives 16.
		/// </summary>
		public int GetInitVector() {
			int result;
			switch (this.encryption) {
			case 0:
				result = 32;
				break;
			case 1:
				result = 48;
				break;
			case 2:
				result = 64;
				break;
			case 3:
				result = 16;
				break;
			case 4:
				result = 24;
				break;
			case 5:
				result = 32;
				break;
			default:
				result = 16;
				break;
			}
			return result;
		}

		/// <summary>
		/// True for the three PBES2 codes 14, 15 and 16.
		/// </summary>
		public bool GetPemLines() {
			bool result = (this.keyAlgorithm == 14 || this.keyAlgorithm == 15 || this.keyAlgorithm == 16);
			return result;
		}

		public bool IsDirectAlgorithm() {
			bool result = (this.keyAlgorithm == 6);
			return result;
		}

		public bool IsRsaAlgorithm() {
			bool result = (this.keyAlgorithm == 0 || this.keyAlgorithm == 1 || this.keyAlgorithm == 2);
			return result;
		}

		public bool IsEcdhAlgorithm() {
			bool result = (this.keyAlgorithm == 7 || this.keyAlgorithm == 8 || this.keyAlgorithm == 9 || this.keyAlgorithm == 10);
			return result;
		}

		public bool IsAesKeyWrap() {
			bool result = (this.keyAlgorithm == 3 || this.keyAlgorithm == 4 || this.keyAlgorithm == 5);
			return result;
		}

		public bool IsAesGcmKeyWrap() {
			bool result = (this.keyAlgorithm == 11 || this.keyAlgorithm == 12 || this.keyAlgorithm == 13);
			return result;
		}

		public bool IsUnknownAlgorithm() {
			bool result = (this.keyAlgorithm == -1);
			return result;
		}

		public bool IsGcmEncryption() {
			bool result = (this.encryption == 3 || this.encryption == 4 || this.encryption == 5);
			return result;
		}

		public bool IsCbcHmacEncryption() {
			bool result = (this.encryption == 0 || this.encryption == 1 || this.encryption == 2);
			return result;
		}

		public bool IsUnknownEncryption() {
			bool result = (this.encryption == -1);
			return result;
		}

		/// <summary>
		/// Always adds "alg", even when its name is empty. Other entries are added only when set:
		/// enc when wM rejects the name, zip and apu and apv when non-empty, epk unless P() reports
		/// it empty, p2c when positive, and p2s when it has bytes. Byte fields are converted
		/// through DecodeBase64UrlBytes, and epk is written as EC JWK text.
		/// </summary>
		protected internal override void AddHeaderEntries(ObjectList entries) {
			TextBuffer buffer = new TextBuffer();
			JoseHeaderBase.AddHeaderParameter(entries, "alg", this.ClearPemLines(), 2);
			string enc = this.GetEncryption();
			bool empty = ByteConverter.wM(enc);
			if (empty == false) {
				JoseHeaderBase.AddHeaderParameter(entries, "enc", enc, 2);
			}
			empty = this.zip.j() <= 0;
			if (empty == false) {
				JoseHeaderBase.AddHeaderParameter(entries, "zip", this.zip.y(), 2);
			}
			empty = this.epk.P();
			if (empty == false) {
				buffer.D();
				this.WriteEpk(buffer);
				JoseHeaderBase.AddHeaderParameter(entries, "epk", buffer.y(), 0);
			}
			empty = this.apu.j() <= 0;
			if (empty == false) {
				buffer.D();
				JoseEncodingHelper.DecodeBase64UrlBytes(this.apu.P(), 0, this.apu.j(), buffer);
				JoseHeaderBase.AddHeaderParameter(entries, "apu", buffer.y(), 2);
			}
			empty = this.apv.j() <= 0;
			if (empty == false) {
				buffer.D();
				JoseEncodingHelper.DecodeBase64UrlBytes(this.apv.P(), 0, this.apv.j(), buffer);
				JoseHeaderBase.AddHeaderParameter(entries, "apv", buffer.y(), 2);
			}
			empty = this.p2c <= 0;
			if (empty == false) {
				buffer.D();
				buffer.dRJ(this.p2c);
				JoseHeaderBase.AddHeaderParameter(entries, "p2c", buffer.y(), 3);
			}
			empty = this.p2s.dSd() <= 0;
			if (empty == false) {
				buffer.D();
				JoseEncodingHelper.DecodeBase64UrlBytes(this.p2s.dlv(), 0, this.p2s.dSd(), buffer);
				JoseHeaderBase.AddHeaderParameter(entries, "p2s", buffer.y(), 2);
			}
		}

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares the TextBuffer, ByteBuffer and
		/// EcKeyParameters instances with the original, so changing one changes both.
		/// </summary>
		public override object Clone() {
			object result = this.MemberwiseClone();
			return result;
		}

		/// <summary>
		/// Writes an EC key as a JSON object with kty "EC", crv, x and y, adding d only when
		/// key.y() is false. Curve codes 0, 1, 2 and 10 map to P-256, P-384, P-521 and secp256k1;
		/// any other code throws 101.
		/// </summary>
		public static void WriteEcJwk(EcKeyParameters key, TextBuffer output) {
			int curve = key.K();
			string curveName = null;
			JsonWebKey jwk = null;
			TextBuffer buffer = null;
			byte[] x, y, d;
			bool dcj;
			if (curve == 0) {
				curveName = "P-256";
			} else {
				if (curve == 1) {
					curveName = "P-384";
				} else {
					if (curve == 2) {
						curveName = "P-521";
					} else {
						if (curve == 10) {
							curveName = "secp256k1";
						} else {
							throw new EdiException(101, "Invalid EC curve.");
						}
					}
				}
			}
			jwk = new JsonWebKey(null, new object());
			jwk.xD();
			jwk.y("kty", "EC", 2);
			jwk.y("crv", curveName, 2);
			buffer = new TextBuffer();
			x = key.n();
			JoseEncodingHelper.DecodeBase64UrlBytes(x, 0, x.Length, buffer);
			jwk.y("x", buffer.y(), 2);
			y = key.H();
			buffer.D();
			JoseEncodingHelper.DecodeBase64UrlBytes(y, 0, y.Length, buffer);
			jwk.y("y", buffer.y(), 2);
			dcj = key.y();
			if (dcj == false) {
				d = key.V();
				buffer.D();
				JoseEncodingHelper.DecodeBase64UrlBytes(d, 0, d.Length, buffer);
				jwk.y("d", buffer.y(), 2);
			}
			jwk.Bc();
			output.dRu(jwk.n());
		}

		/// <summary>
		/// Walks the JWK's children in order by path, first "[1]" and then "../[2]", "../[3]" and
		/// so on, until dku finds none or kty is not "EC". It fills curve, x, y and d into key,
		/// then moves the JWK back to the path saved at the start.
		/// </summary>
		public static void ReadEcJwk(JsonWebKey jwk, EcKeyParameters key) {
			TextBuffer savedPath = new TextBuffer();
			savedPath.dRo(jwk.xn());
			bool found;
			TextBuffer decoded = new TextBuffer();
			TextBuffer path = new TextBuffer();
			int position = 1;
			TextBuffer name = new TextBuffer();
			TextBuffer value = new TextBuffer();
			path.dRo("[1]");
			for (found = jwk.dku(path.y()); found == true; found = jwk.dku(path.y())) {
				position++;
				name.dRo(jwk.P());
				value.dRo(jwk.xf());
				bool dcj = name.dTW("kty");
				if (dcj == true) {
					dcj = value.dTW("EC");
					if (dcj == false) {
						break;
					}
				} else {
					dcj = name.dTW("crv");
					if (dcj == true) {
						dcj = value.dTW("P-256");
						if (dcj == true) {
							key.I(0);
						} else {
							dcj = value.dTW("P-384");
							if (dcj == true) {
								key.I(1);
							} else {
								dcj = value.dTW("P-521");
								if (dcj == true) {
									key.I(2);
								} else {
									dcj = value.dTW("secp256k1");
									// An unrecognised crv value leaves the key's curve unchanged.
									if (dcj == true) {
										key.I(10);
									}
								}
							}
						}
					} else {
						dcj = name.dTW("x");
						if (dcj == true) {
							decoded.D();
							JoseEncodingHelper.AppendBase64UrlEncoded(value.y(), decoded);
							key.f(decoded.P(), 0, decoded.j());
						} else {
							dcj = name.dTW("y");
							if (dcj == true) {
								decoded.D();
								JoseEncodingHelper.AppendBase64UrlEncoded(value.y(), decoded);
								key.L(decoded.P(), 0, decoded.j());
							} else {
								dcj = name.dTW("d");
								if (dcj == true) {
									decoded.D();
									JoseEncodingHelper.AppendBase64UrlEncoded(value.y(), decoded);
									key.q(decoded.P(), 0, decoded.j());
								}
							}
						}
					}
				}
				path.dRo("../[");
				path.dRJ(position);
				path.dRz(']');
			}
			jwk.dkg(savedPath.y());
			value.A();
			decoded.A();
		}

		/// <summary>
		/// Names are compared in table order; any name matching none of them gives -1.
		/// </summary>
		private static int ParseKeyAlgorithm(string name) {
			TextBuffer buffer = new TextBuffer();
			buffer.dRo(name);
			int code;
			bool dcj = buffer.dTW("RSA1_5");
			if (dcj == true) {
				code = 0;
			} else {
				dcj = buffer.dTW("RSA-OAEP");
				if (dcj == true) {
					code = 1;
				} else {
					dcj = buffer.dTW("RSA-OAEP-256");
					if (dcj == true) {
						code = 2;
					} else {
						dcj = buffer.dTW("A128KW");
						if (dcj == true) {
							code = 3;
						} else {
							dcj = buffer.dTW("A192KW");
							if (dcj == true) {
								code = 4;
							} else {
								dcj = buffer.dTW("A256KW");
								if (dcj == true) {
									code = 5;
								} else {
									dcj = buffer.dTW("dir");
									if (dcj == true) {
										code = 6;
									} else {
										dcj = buffer.dTW("ECDH-ES");
										if (dcj == true) {
											code = 7;
										} else {
											dcj = buffer.dTW("ECDH-ES+A128KW");
											if (dcj == true) {
												code = 8;
											} else {
												dcj = buffer.dTW("ECDH-ES+A192KW");
												if (dcj == true) {
													code = 9;
												} else {
													dcj = buffer.dTW("ECDH-ES+A256KW");
													if (dcj == true) {
														code = 10;
													} else {
														dcj = buffer.dTW("A128GCMKW");
														if (dcj == true) {
															code = 11;
														} else {
															dcj = buffer.dTW("A192GCMKW");
															if (dcj == true) {
																code = 12;
															} else {
																dcj = buffer.dTW("A256GCMKW");
																if (dcj == true) {
																	code = 13;
																} else {
																	dcj = buffer.dTW("PBES2-HS256+A128KW");
																	if (dcj == true) {
																		code = 14;
																	} else {
																		dcj = buffer.dTW("PBES2-HS384+A192KW");
																		if (dcj == true) {
																			code = 15;
																		} else {
																			dcj = buffer.dTW("PBES2-HS512+A256KW");
																			if (dcj == true) {
																				code = 16;
																			} else {
																				code = -1;
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return code;
		}

		private static string GetKeyAlgorithmName(int code) {
			string name = "";
			switch (code) {
			case 0:
				name = "RSA1_5";
				break;
			case 1:
				name = "RSA-OAEP";
				break;
			case 2:
				name = "RSA-OAEP-256";
				break;
			case 3:
				name = "A128KW";
				break;
			case 4:
				name = "A192KW";
				break;
			case 5:
				name = "A256KW";
				break;
			case 6:
				name = "dir";
				break;
			case 7:
				name = "ECDH-ES";
				break;
			case 8:
				name = "ECDH-ES+A128KW";
				break;
			case 9:
				name = "ECDH-ES+A192KW";
				break;
			case 10:
				name = "ECDH-ES+A256KW";
				break;
			case 11:
				name = "A128GCMKW";
				break;
			case 12:
				name = "A192GCMKW";
				break;
			case 13:
				name = "A256GCMKW";
				break;
			case 14:
				name = "PBES2-HS256+A128KW";
				break;
			case 15:
				name = "PBES2-HS384+A192KW";
				break;
			case 16:
				name = "PBES2-HS512+A256KW";
				break;
			}
			return name;
		}

		/// <summary>
		/// Any name matching none of the six gives -1, which GetEncryptionName turns back into "".
		/// </summary>
		private static int ParseEncryption(string name) {
			TextBuffer buffer = new TextBuffer();
			buffer.dRo(name);
			int code;
			bool dcj = buffer.dTW("A128CBC-HS256");
			if (dcj == true) {
				code = 0;
			} else {
				dcj = buffer.dTW("A192CBC-HS384");
				if (dcj == true) {
					code = 1;
				} else {
					dcj = buffer.dTW("A256CBC-HS512");
					if (dcj == true) {
						code = 2;
					} else {
						dcj = buffer.dTW("A128GCM");
						if (dcj == true) {
							code = 3;
						} else {
							dcj = buffer.dTW("A192GCM");
							if (dcj == true) {
								code = 4;
							} else {
								dcj = buffer.dTW("A256GCM");
								if (dcj == true) {
									code = 5;
								} else {
									code = -1;
								}
							}
						}
					}
				}
			}
			return code;
		}

		private static string GetEncryptionName(int code) {
			string name = "";
			switch (code) {
			case 0:
				name = "A128CBC-HS256";
				break;
			case 1:
				name = "A192CBC-HS384";
				break;
			case 2:
				name = "A256CBC-HS512";
				break;
			case 3:
				name = "A128GCM";
				break;
			case 4:
				name = "A192GCM";
				break;
			case 5:
				name = "A256GCM";
				break;
			}
			return name;
		}

		/// <summary>
		/// When the text passes dTh for "[b64]" or "[B64]", the five-character marker is removed
		/// with dTx(5) and the rest is converted with AppendBase64UrlEncoded into the target. Other
		/// text is stored as given.
		/// </summary>
		private static void ParsePrefixedValue(string value, TextBuffer target) {
			target.dRo(value);
			bool dcj = target.dTh("[b64]") || target.dTh("[B64]");
			if (dcj == true) {
				TextBuffer encoded = new TextBuffer();
				encoded.dRo(target.dTx(5));
				target.D();
				JoseEncodingHelper.AppendBase64UrlEncoded(encoded.y(), target);
			}
		}

	}

}
