/*
 * Streams an XML document through XmlNamespaceFilter, computes a signature when the event matching
 * a configured XPath arrives, and writes the finished signature element into the output at that
 * point. Append stores the writer, certificate, CRL and placement settings, then runs
 * ProcessInputs. HandleEvent watches for the match and calls ComputeSignature, and all text goes
 * to the external XmlStreamProcessor through the WriteEventText override. The signature XML is
 * rebuilt with the computed value before it is written, and Append fails if no match occurred.
 */
namespace QueryRewriting {
internal sealed class SignatureAppender : XmlNamespaceFilter {
	private XmlStreamProcessor xmlWriter;
	private SignatureProcessor2 signatureInfo;
	private CertificateFingerprint certificate;
	/// <summary>
	/// Set once the insertion point is seen; it stops a second signature and is checked by Append
	/// at the end.
	/// </summary>
	private bool xPathFound;
	/// <summary>
	/// 0 writes the signature before the matched event and 1 writes it after.
	/// </summary>
	private int placementType;
	private bool hasUpperLevelElement;
	private bool generateKeyInfo;
	private TextBuffer signatureXPath;
	private ByteBuffer crl;

	public SignatureAppender() : base(null, new object()) {
		xPathFound = false;
		hasUpperLevelElement = false;
		generateKeyInfo = true;
		signatureXPath = new TextBuffer();
		crl = new ByteBuffer();
		crl.G();
		placementType = 0;
	}

	/// <summary>
	/// xPathFound is cleared on every call, so a match from an earlier run cannot suppress this
	/// one.
	/// </summary>
	public void Append(XmlStreamProcessor p_XmlWriter, string p_SignatureXPath, int p_PlacementType, bool p_HasUpperLevelElement, bool p_DoGenerateKeyInfo,
		SignatureProcessor2 p_DSigInfo, CertificateFingerprint p_CurrentEntity, ByteBuffer p_Crl) {
		xmlWriter = p_XmlWriter;
		certificate = p_CurrentEntity;
		signatureInfo = p_DSigInfo;
		xPathFound = false;
		placementType = p_PlacementType;
		hasUpperLevelElement = p_HasUpperLevelElement;
		generateKeyInfo = p_DoGenerateKeyInfo;
		crl.G(p_Crl.u(), p_Crl.D());
		SetMatchers(p_SignatureXPath);

		SetMatchMode(2);

		signatureXPath.k(p_SignatureXPath);
		Y("Starting to append Signature XML element.");
		((ProcessorBase)this).W(ON("XPath: {0}", p_SignatureXPath));

		Ox(0, 0);
		ProcessInputs();
		Ox(100, 0);
		Y("Append of Signature XML element done.");

		bool hasXpath = xPathFound;

		// If no event matched during processing, no signature was written, and the call reports
		// code 608.
		if (!hasXpath)
			throw new As4Exception(608, "Invalid SignatureXPath value.");
	}

	protected internal override void HandleEvent(int p_ArgIdx, string p_ArgLocalName, string p_ArgNamespace, string p_ArgPrefix, string p_ArgValue) {

		OM(StringHelper.qI(p_ArgLocalName).Length, 0);

		if (!xPathFound) {
			// An empty or "/" XPath needs no matcher: the signature is written just before the
			// first event with index 2 from input 1, and that event is then forwarded by the base
			// call at the end.
			if (signatureXPath.q() == 0 || signatureXPath.z("/")) {
				if (p_ArgIdx == 2 && GetInputFile() == 1) {
					xPathFound = true;
					((ProcessorBase)this).W("XPath found, appending signature element.");
					ComputeSignature();
					((ProcessorBase)this).W(ON("Signature element: {0}", signatureInfo.signatureXml.L()));
					WriteEventText(0, signatureInfo.signatureXml.L());
				}
			}
			else {
				if (p_ArgIdx == 2) {
					XmlElementFrame node = GetInputXml();
					if (node.C()) {
						xPathFound = true;
						((ProcessorBase)this).W("XPath found, appending signature element.");
						ComputeSignature();
						((ProcessorBase)this).W(ON("Signature element: {0}", signatureInfo.signatureXml.L()));
						// Placement decides the order of the signature text and the forwarded
						// matched event.
						if (placementType == 0) {
							WriteEventText(0, signatureInfo.signatureXml.L());
							base.HandleEvent(p_ArgIdx, p_ArgLocalName, p_ArgNamespace, p_ArgPrefix, p_ArgValue);
						}
						else if (placementType == 1) {
							base.HandleEvent(p_ArgIdx, p_ArgLocalName, p_ArgNamespace, p_ArgPrefix, p_ArgValue);
							WriteEventText(0, signatureInfo.signatureXml.L());
						}

						// Returning skips the shared forward below, which the placement branches
						// have already done.
						return;
					}
				}
			}
		}

		base.HandleEvent(p_ArgIdx, p_ArgLocalName, p_ArgNamespace, p_ArgPrefix, p_ArgValue);
	}

	/// <summary>
	/// Signs the signature XML, first wrapped in a &lt;doc&gt; element that declares each prefix of
	/// the current node with its URI from FindPrefix whenever there are prefixes, so the fragment
	/// carries the namespaces in scope at the insertion point. Example: the prefixes a and b give
	/// &lt;doc a="uriA" b="uriB" &gt; around the signature.
	/// </summary>
	private void ComputeSignature() {
		StringList prefixes = new StringList();
		TextBuffer signedXml = new TextBuffer();

		XmlElementFrame node = GetInputXml();
		Ox(40, 0);

		AddNamespacesToNodes(prefixes);
		node.L(prefixes);

		if (prefixes.k() > 0) {
			signedXml.B("<doc ");

			for (int i = 0; i < prefixes.k(); ++i) {
				string prefix = prefixes.E(i);
				string namespaceUri = FindPrefix(prefix, true);

				signedXml.B(this.D("{0}=\"{1}\" ", prefix, namespaceUri));
			}

			signedXml.B(">");
			signedXml.B(signatureInfo.signatureXml.L());
			signedXml.B("</doc>");
		}
		else {
			signedXml.B(signatureInfo.signatureXml.L());
		}

		TextBuffer signatureValue = new TextBuffer();
		SignatureCalculator calculator = new SignatureCalculator();
		ITransformOutput output = this.W();
		bool previousState = false;

		// The output's VUT state is saved, switched to false through Vgl for the calculation, and
		// put back once the signature XML has been rebuilt.
		if (output != null) {
			previousState = output.VUT();
			output.Vgl(false);
		}

		calculator.L(output);
		calculator.CalculateSignatureValue(signedXml.L(), signatureInfo.canonicalizationMethod.L(), hasUpperLevelElement, generateKeyInfo,
			signatureInfo.signatureMethod.L(), certificate, crl, signatureValue);

		signatureInfo.signatureValue.k(signatureValue.L());

		// Rebuilds signatureXml with the new value; this is the text HandleEvent writes right
		// after this method returns.
		signatureInfo.BuildSignatureXml();
		Ox(80, 0);

		if (output != null) {
			output.Vgl(previousState);
		}
	}

	/// <summary>
	/// The base filter finishes first, then the external writer that received all the output.
	/// </summary>
	protected internal override void FinishOutput() {
		base.FinishOutput();
		xmlWriter.FinishOutput();
	}

	/// <summary>
	/// All output text is redirected to xmlWriter instead of the base filter's own output.
	/// </summary>
	protected internal override void WriteEventText(int p_TagNameIdx, string p_TagName) {
		xmlWriter.WriteEventText(p_TagNameIdx, p_TagName);
	}
}
}
