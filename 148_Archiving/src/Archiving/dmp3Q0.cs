/*
 * Produces and parses XML Signature parts. SignatureValueCalculator canonicalizes SignedInfo from
 * the given XML, maps a signature method name to an RSA, DSA, ECDSA or HMAC signer, and writes the
 * signer's encoded result into a text buffer. XmlSignatureProcessor2 reads a Signature element
 * held in signedInfoXml into its id, algorithms, value and XmlReference list, and can write those
 * fields back out as ds:Signature markup. SignatureElementFinder walks a document's nodes and
 * collects the raw text of each Signature element, starting each with a start tag rebuilt to carry
 * namespaces.
 */
using System;

namespace Archiving
{
	internal sealed class SignatureValueCalculator : TraceWriterBase
	{
		/// <summary>
		/// Only SignedInfo is canonicalized, using canonicalizationMethod with the exclusive and
		/// withComments flags. The bytes of that canonical text are what gets signed, so any change
		/// to canonicalization changes the value. key serves the RSA, DSA and ECDSA branches;
		/// hmacKey serves only HMAC-SHA1.
		/// </summary>
		public void ComputeSignatureValue(string xml, string canonicalizationMethod, bool exclusive, bool withComments, string signatureMethod, KeyMaterial key, ByteBuffer hmacKey, TextBuffer result)
		{
			TextBuffer canonical = new TextBuffer();
			CryptoCore rsaSigner = new CryptoCore(null, new object());
			CryptoEngine dsaSigner = new CryptoEngine(null, new object());
			CertificateFactory ecdsaSigner = new CertificateFactory(null, new object());
			DigestEngine hmac = new DigestEngine(null, new object());
			C14nBase canonicalizer = new C14nBase();
			// kind selects the signer: 0 for RSA, 1 for DSA, 2 for HMAC and 3 for ECDSA. It stays
			// -1 only for an unsupported method, and that case throws error 602 before any
			// signing.
			int kind = -1;
			this.e("Starting to calculate signature value.");
			this.e(this.ee("Signature method: {0}", signatureMethod));
			canonicalizer.K(this.V());
			canonicalizer.O(canonicalizationMethod, "SignedInfo", exclusive, withComments, "");
			canonicalizer.f(xml, true);
			canonical.dRo(canonicalizer.b());
			if (TraceWriterBase.s(signatureMethod, "RSA-SHA256"))
			{
				// The codes given to M and D follow one order across RSA and ECDSA: SHA1 is 0,
				// SHA224 is 1, SHA256 is 2, SHA384 is 3 and SHA512 is 4. RSA-MD5 uses 7.
				rsaSigner.M(2);
				kind = 0;
			}
			else
			{
				if (TraceWriterBase.s(signatureMethod, "RSA-SHA1"))
				{
					rsaSigner.M(0);
					kind = 0;
				}
				else
				{
					if (TraceWriterBase.s(signatureMethod, "RSA-SHA224"))
					{
						rsaSigner.M(1);
						kind = 0;
					}
					else
					{
						if (TraceWriterBase.s(signatureMethod, "RSA-SHA384"))
						{
							rsaSigner.M(3);
							kind = 0;
						}
						else
						{
							if (TraceWriterBase.s(signatureMethod, "RSA-SHA512"))
							{
								rsaSigner.M(4);
								kind = 0;
							}
							else
							{
								if (TraceWriterBase.s(signatureMethod, "RSA-MD5"))
								{
									rsaSigner.M(7);
									kind = 0;
								}
								else
								{
									if (TraceWriterBase.s(signatureMethod, "DSA-SHA1"))
									{
										dsaSigner.q(0);
										kind = 1;
									}
									else
									{
										if (TraceWriterBase.s(signatureMethod, "ECDSA-SHA1"))
										{
											ecdsaSigner.D(0);
											kind = 3;
										}
										else
										{
											if (TraceWriterBase.s(signatureMethod, "ECDSA-SHA224"))
											{
												ecdsaSigner.D(1);
												kind = 3;
											}
											else
											{
												if (TraceWriterBase.s(signatureMethod, "ECDSA-SHA256"))
												{
													ecdsaSigner.D(2);
													kind = 3;
												}
												else
												{
													if (TraceWriterBase.s(signatureMethod, "ECDSA-SHA384"))
													{
														ecdsaSigner.D(3);
														kind = 3;
													}
													else
													{
														if (TraceWriterBase.s(signatureMethod, "ECDSA-SHA512"))
														{
															ecdsaSigner.D(4);
															kind = 3;
														}
														else
														{
															if (TraceWriterBase.s(signatureMethod, "HMAC-SHA1"))
															{
																kind = 2;
															}
															else
															{
																throw new EdiException(602, this.ee("Signature algorithm '{0}' is not supported.", signatureMethod));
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
			// All four branches sign this same byte form of the canonical text and pass their
			// output through ByteConverter.Yz and sk into result.
			byte[] data = ByteConverter.sg(canonical.y());
			if (kind == 0)
			{
				rsaSigner.xr(key);
				rsaSigner.O(data);
				rsaSigner.bk();
				result.dRo(ByteConverter.sk(ByteConverter.Yz(rsaSigner.D(), false)));
			}
			else
			{
				if (kind == 1)
				{
					dsaSigner.n(key);
					dsaSigner.H(data);
					dsaSigner.xr();
					result.dRo(ByteConverter.sk(ByteConverter.Yz(dsaSigner.r(), false)));
				}
				else
				{
					if (kind == 2)
					{
						// HMAC-SHA1 is set up with G(11). An empty hmacKey skips the b call, so no
						// key is supplied in that case.
						hmac.K(false);
						hmac.G(11);
						hmac.j(data);
						if (hmacKey.dSd() > 0)
						{
							hmac.b(hmacKey.dlv());
						}
						hmac.dRg();
						result.dRo(ByteConverter.sk(ByteConverter.Yz(hmac.dkz(), false)));
					}
					else
					{
						if (kind == 3)
						{
							ecdsaSigner.sl(key);
							ecdsaSigner.f(data);
							ecdsaSigner.HY();
							result.dRo(ByteConverter.sk(ByteConverter.Yz(ecdsaSigner.V(), false)));
						}
					}
				}
			}
			this.e(this.ee("Signature value: {0}", result.y()));
		}
	}
	internal sealed class XmlSignatureProcessor2 : TraceWriterBase
	{
		private TextBuffer pathBuffer = new TextBuffer();
		public TextBuffer signatureId = new TextBuffer();
		public TextBuffer canonicalizationAlgorithm = new TextBuffer();
		public TextBuffer signatureAlgorithm = new TextBuffer();
		public TextBuffer signatureValue = new TextBuffer();
		public TextBuffer signedInfoXml = new TextBuffer();
		public TextBuffer inclusiveNamespacesPrefixes = new TextBuffer();
		public bool skipEnvelopedTransform;
		public ObjectList referenceList = new ObjectList();
		public KeyInfoProcessor signatureValidator = new KeyInfoProcessor();
		public XmlSignatureProcessor2()
		{
			this.ResetState();
		}
		public override void ResetState()
		{
			this.ResetFields(false);
		}
		/// <summary>
		/// Restores the defaults C14N and RSA-SHA1 and empties the other fields. When keepKeyInfo
		/// is true, signatureValidator keeps its state.
		/// </summary>
		public void ResetFields(bool keepKeyInfo)
		{
			this.signatureId.D();
			this.canonicalizationAlgorithm.dRo("C14N");
			this.signatureAlgorithm.dRo("RSA-SHA1");
			this.signatureValue.D();
			this.signedInfoXml.D();
			this.referenceList.Clear();
			this.inclusiveNamespacesPrefixes.D();
			if (!keepKeyInfo)
			{
				this.signatureValidator.ResetState();
			}
			this.skipEnvelopedTransform = false;
		}
		/// <summary>
		/// signedInfoXml must already hold the whole Signature element, not just SignedInfo, since
		/// every path read starts at /Signature. The reads fill the fields, the algorithm names
		/// then pass through M and A, and the key info is handed to signatureValidator last. Its
		/// final argument is false only for HMAC-SHA1.
		/// </summary>
		public void ParseSignatureElement(IFlushable output, KeyMaterial key)
		{
			FeedParser parser = new FeedParser(null, new object());
			this.e("Parsing signature element:");
			this.e(this.signedInfoXml.y());
			parser.Ys(true);
			parser.dRR(this.signedInfoXml.y());
			this.r(parser, "/Signature", "id", this.signatureId);
			this.r(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.canonicalizationAlgorithm);
			this.r(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", this.inclusiveNamespacesPrefixes);
			this.r(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.signatureAlgorithm);
			this.M(parser, "/Signature/SignatureValue", this.signatureValue);
			this.ParseReferences(parser);
			this.M(this.canonicalizationAlgorithm.y(), this.canonicalizationAlgorithm);
			this.A(this.signatureAlgorithm.y(), this.signatureAlgorithm);
			this.e("Finished parsing signature element:");
			this.e(this.eb("SignatureId            =", this.signatureId.y()));
			this.e(this.eb("CanonicalizationMethod =", this.canonicalizationAlgorithm.y()));
			this.e(this.eb("SignatureMethod        =", this.signatureAlgorithm.y()));
			this.e(this.eb("SignatureValue         =", this.signatureValue.y()));
			this.LogReferences();
			this.signatureValidator.ParseKeyInfo(output, parser, this.signedInfoXml.y(), "/Signature", key, !TraceWriterBase.s(this.signatureAlgorithm.y(), "HMAC-SHA1"));
		}
		/// <summary>
		/// Writes the fields back out as a ds:Signature element and stores it in signedInfoXml,
		/// replacing whatever ParseSignatureElement read. KeyInfo is told whether a signature value
		/// is present.
		/// </summary>
		public void BuildSignatureXml()
		{
			TextBuffer xml = new TextBuffer();
			TextBuffer idAttribute = new TextBuffer();
			TextBuffer canonicalizationUri = new TextBuffer();
			TextBuffer signatureMethodUri = new TextBuffer();
			TextBuffer keyInfoXml = new TextBuffer();
			// The Id attribute is added only when signatureId is non-empty.
			if (this.signatureId.j() > 0)
			{
				idAttribute.dRo(this.ee("Id=\"{0}\"", this.signatureId.y()));
			}
			this.O(this.canonicalizationAlgorithm.y(), canonicalizationUri);
			this.V(this.signatureAlgorithm.y(), signatureMethodUri);
			this.signatureValidator.WriteKeyInfo(keyInfoXml, this.signatureValue.j() > 0);
			xml.dRu(this.K("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.y(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.dRu("<ds:SignedInfo>");
			xml.dRu(this.ee("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalizationUri.y()));
			xml.dRu(this.ee("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethodUri.y()));
			for (int i = 0; i < this.referenceList.Count; i++)
			{
				XmlReference reference = (XmlReference)this.referenceList[i];
				StringList transforms = new StringList();
				StringList prefixLists = new StringList();
				TextBuffer digestMethodUri = new TextBuffer();
				this.U(reference.GetTransforms(), ",", transforms);
				this.w(reference.GetInclusiveNamespaces(), ",", prefixLists);
				for (int j = 0; j < transforms.r(); j++)
				{
					TextBuffer transformUri = new TextBuffer();
					this.U(transforms.dCh(j), transformUri);
					transforms.e(j, transformUri.y());
				}
				this.X(reference.GetDigestMethod(), digestMethodUri);
				// A reference with a positive b result gets a URI attribute, prefixed with #
				// unless IsExcluded is true. Otherwise URI="" is written, which in XML Signature
				// refers to the whole document.
				if (((AuthenticatorBase)this).b(reference.GetTypeUri()) > 0)
				{
					if (reference.IsExcluded())
					{
						xml.dRu(this.ee("<ds:Reference URI=\"{0}\">", reference.GetTypeUri()));
					}
					else
					{
						xml.dRu(this.ee("<ds:Reference URI=\"#{0}\">", reference.GetTypeUri()));
					}
				}
				else
				{
					xml.dRu("<ds:Reference URI=\"\">");
				}
				xml.dRu("<ds:Transforms>");
				// The enveloped-signature transform is written first unless skipEnvelopedTransform
				// is set. Listed entries passing the s test against the same URI are skipped
				// below.
				if (!this.skipEnvelopedTransform)
				{
					xml.dRu(this.ee("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				for (int j = 0; j < transforms.r(); j++)
				{
					if (TraceWriterBase.s(transforms.dCh(j), "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
					{
						continue;
					}
					xml.dRu(this.ee("<ds:Transform Algorithm=\"{0}\">", transforms.dCh(j)));
					// Prefix lists are matched to transforms by position, so an entry is used only
					// when both lists have the same count and that entry is non-empty after e().
					if (transforms.r() == prefixLists.r())
					{
						TextBuffer prefixList = new TextBuffer();
						prefixList.dRo(prefixLists.dCh(j));
						prefixList.e();
						if (prefixList.j() > 0)
						{
							xml.dRu(this.ee("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.dCh(j)));
						}
					}
					xml.dRu("</ds:Transform>");
				}
				xml.dRu("</ds:Transforms>");
				xml.dRu(this.ee("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethodUri.y()));
				xml.dRu(this.ee("<ds:DigestValue>{0}</ds:DigestValue>", reference.GetDigestValue()));
				xml.dRu("</ds:Reference>");
			}
			xml.dRu("</ds:SignedInfo>");
			xml.dRu(this.ee("<ds:SignatureValue>{0}</ds:SignatureValue>", this.signatureValue.y()));
			xml.dRu(keyInfoXml.y());
			xml.dRu("</ds:Signature>");
			this.signedInfoXml.dRo(xml.y());
			if (this.skipEnvelopedTransform)
			{
				this.signedInfoXml.JA("xmlns:ds", "xmlns");
				this.signedInfoXml.JA("ds:", "");
			}
		}
		public void LogReferences()
		{
			this.e(this.eq("{0} references in the signature:", this.referenceList.Count));
			for (int i = 0; i < this.referenceList.Count; i++)
			{
				XmlReference reference = (XmlReference)this.referenceList[i];
				this.e(this.eq("Reference {0}:", i));
				this.e(this.eb("XMLElement      =", reference.GetUri()));
				this.e(this.eb("URI             =", reference.GetTypeUri()));
				this.e(this.eb("DigestAlgorithm =", reference.GetDigestMethod()));
				this.e(this.eb("DigestValue     =", reference.GetDigestValue()));
				this.e(this.eb("Transforms      =", reference.GetTransforms()));
			}
		}
		/// <summary>
		/// Walks the children of SignedInfo by index, keeps those whose local name is Reference,
		/// and builds one XmlReference for each. Transform algorithms and their PrefixList values
		/// are joined with commas into two parallel strings, with a PrefixList entry appended for
		/// every transform. Position j in both strings therefore refers to the same transform,
		/// which BuildSignatureXml relies on.
		/// </summary>
		private void ParseReferences(FeedParser parser)
		{
			string text = "/Signature/SignedInfo";
			if (parser.YO(text))
			{
				parser.YX(text);
				int count = parser.bq();
				for (int i = 0; i < count; i++)
				{
					parser.YX(text);
					if (!TraceWriterBase.s(this.GetLocalName(parser, i), "Reference"))
					{
						continue;
					}
					XmlReference reference = new XmlReference();
					TextBuffer referencePath = new TextBuffer();
					TextBuffer uri = new TextBuffer();
					TextBuffer digestMethod = new TextBuffer();
					TextBuffer digestValue = new TextBuffer();
					TextBuffer transforms = new TextBuffer();
					TextBuffer prefixLists = new TextBuffer();
					TextBuffer algorithm = new TextBuffer();
					TextBuffer prefixList = new TextBuffer();
					// Paths use 1-based positions, so child i = 2 becomes
					// "/Signature/SignedInfo/[3]".
					referencePath.dRo(this.BuildIndexedPath(text, "/", i));
					this.r(parser, referencePath.y(), "URI", uri);
					this.r(parser, this.eb(referencePath.y(), "/DigestMethod"), "Algorithm", digestMethod);
					this.M(parser, this.eb(referencePath.y(), "/DigestValue"), digestValue);
					this.b(digestMethod.y(), digestMethod);
					string transformsPath = this.eb(referencePath.y(), "/Transforms");
					if (parser.YO(transformsPath))
					{
						parser.YX(transformsPath);
						int transformCount = parser.bq();
						for (int j = 0; j < transformCount; j++)
						{
							parser.YX(this.eb(referencePath.y(), "/Transforms"));
							if (!TraceWriterBase.s(this.GetLocalName(parser, j), "Transform"))
							{
								continue;
							}
							TextBuffer transformPath = new TextBuffer();
							transformPath.dRo(this.BuildIndexedPath(referencePath.y(), "/Transforms/", j));
							parser.YX(transformPath.y());
							this.r(parser, transformPath.y(), "Algorithm", algorithm);
							this.e(algorithm.y(), algorithm);
							if (j > 0)
							{
								transforms.dRu(",");
								prefixLists.dRu(",");
							}
							transforms.dRu(algorithm.y());
							transformPath.dRu("/InclusiveNamespaces");
							prefixList.D();
							this.r(parser, transformPath.y(), "PrefixList", prefixList);
							prefixLists.dRu(prefixList.y());
						}
					}
					reference.SetTypeUri(uri.y());
					reference.SetDigestMethod(digestMethod.y());
					reference.SetDigestValue(digestValue.y());
					reference.SetTransforms(transforms.y());
					reference.SetInclusiveNamespaces(prefixLists.y());
					this.referenceList.Add(reference);
				}
			}
		}
		/// <summary>
		/// Returns the name of the index-th child node with any prefix up to the colon dropped. For
		/// example, "ds:Reference" gives "Reference", and a name without a colon is returned whole.
		/// </summary>
		private string GetLocalName(FeedParser parser, int index)
		{
			FeedNode node = (FeedNode)parser.bp()[index];
			this.pathBuffer.dRo(node.U());
			int colon = this.pathBuffer.dTR(":");
			if (colon >= 0)
			{
				this.pathBuffer.dTd(colon + 1);
			}
			string result = this.pathBuffer.y();
			return result;
		}
		/// <summary>
		/// Worked example: "/Signature/SignedInfo/[2]" with "/Transforms/" and index 0 gives
		/// "/Signature/SignedInfo/[2]/Transforms/[1]".
		/// </summary>
		private string BuildIndexedPath(string basePath, string separator, int index)
		{
			this.pathBuffer.dRo(basePath);
			this.pathBuffer.dRu(separator);
			this.pathBuffer.dRu("[");
			this.pathBuffer.dRJ(index + 1);
			this.pathBuffer.dRu("]");
			string result = this.pathBuffer.y();
			return result;
		}
	}
	internal sealed class SignatureElementFinder : XmlTransformerBase
	{
		private StringList signatures = new StringList();
		private TextBuffer currentSignature = new TextBuffer();
		private bool insideSignature;
		public SignatureElementFinder() : base (null , new object ())
		{
		}
		/// <summary>
		/// Clears the collected state and result before G() runs, so a finder can be reused. Each
		/// element found is then copied into result in the order collected.
		/// </summary>
		public void CollectSignatureElements(StringList result)
		{
			((TraceWriterBase)this).w("Finding all signature elements.");
			this.currentSignature.D();
			this.signatures.y();
			this.insideSignature = false;
			result.y();
			this.eA(0, 0);
			this.G();
			this.eA(100, 0);
			((TraceWriterBase)this).w(this.eq("{0} signature elements found.", this.signatures.r()));
			for (int i = 0; i < this.signatures.r(); i++)
			{
				result.dCR(this.signatures.dCh(i));
				this.e(this.eq("Signarue {0}:", i));
				this.e(this.signatures.dCh(i));
			}
			((TraceWriterBase)this).w("Finished finding signature elements.");
		}
		/// <summary>
		/// nodeType 1 on a Signature element in the XML Signature namespace starts capture;
		/// nodeType 2 on the same name ends it and stores the captured text. The end test runs
		/// first, so the first matching end closes a capture even when Signature elements are
		/// nested. While capturing, each node's raw text is appended unchanged.
		/// </summary>
		protected internal override void ProcessNode(int nodeType, string rawText, string prefix, string elementName, string namespaceUri)
		{
			this.eU(ByteConverter.sg(rawText).Length, 0);
			if (nodeType == 2 && this.V(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
			{
				this.insideSignature = false;
				this.currentSignature.dRu(rawText);
				this.signatures.dCR(this.currentSignature.y());
				this.currentSignature.D();
			}
			else
			{
				if (this.insideSignature)
				{
					this.currentSignature.dRu(rawText);
				}
				else
				{
					if (nodeType == 1)
					{
						if (this.V(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
						{
							this.insideSignature = true;
							TextBuffer startTag = new TextBuffer();
							this.e("Found Signature element, starting to normalize");
							// The start tag is rebuilt instead of copied from rawText, so the
							// stored element carries the declarations BuildStartTag collects.
							this.BuildStartTag(elementName, startTag);
							this.currentSignature.dRu(startTag.y());
							this.e("Normalize succeeded.");
							this.A(this.ee("Signature value with ancestor namespace: {0}", startTag.y()));
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes "&lt;name", then prefix declarations, then the element's own attributes, then
		/// namespace declarations, each as name="value". A name whose lookup fails gets an empty
		/// value, and AppendAttributes skips any entry with an empty name.
		/// </summary>
		private void BuildStartTag(string elementName, TextBuffer tag)
		{
			StringList namespaceNames = new StringList();
			StringList namespaceValues = new StringList();
			StringList prefixNames = new StringList();
			StringList prefixValues = new StringList();
			StringList attributeNames = new StringList();
			StringList attributeValues = new StringList();
			NamespaceNormalizer normalizer = this.c();
			normalizer.w(namespaceNames);
			normalizer.c(prefixNames);
			this.f(attributeNames);
			for (int i = 0; i < attributeNames.r(); i++)
			{
				attributeValues.dCR(this.n(attributeNames.dCh(i), false));
			}
			TextBuffer value = new TextBuffer();
			for (int i = 0; i < namespaceNames.r(); i++)
			{
				value.D();
				if (normalizer.K(namespaceNames.dCh(i), value))
				{
					namespaceValues.dCR(value.y());
				}
				else
				{
					namespaceValues.dCR("");
				}
			}
			for (int i = 0; i < prefixNames.r(); i++)
			{
				value.D();
				if (normalizer.w(prefixNames.dCh(i), value))
				{
					prefixValues.dCR(value.y());
				}
				else
				{
					prefixValues.dCR("");
				}
			}
			tag.dRu("<");
			tag.dRu(elementName);
			this.AppendAttributes(prefixNames, prefixValues, tag);
			this.AppendAttributes(attributeNames, attributeValues, tag);
			this.AppendAttributes(namespaceNames, namespaceValues, tag);
			tag.dRu(">");
		}
		private void AppendAttributes(StringList names, StringList values, TextBuffer tag)
		{
			int i = 0;
			while (i < names.r())
			{
				if (!TraceWriterBase.s(names.dCh(i), ""))
				{
					tag.dRu(" ");
					tag.dRu(names.dCh(i));
					tag.dRu("=\"");
					tag.dRu(values.dCh(i));
					tag.dRu("\"");
				}
				i++;
			}
		}
	}
}
