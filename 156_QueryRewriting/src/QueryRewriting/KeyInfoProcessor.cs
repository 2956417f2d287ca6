/*
 * Reads the children of a KeyInfo element into text fields and can load the key material into a
 * Certificate; BuildKeyInfo writes those fields back out as a KeyInfo element in the XML Signature
 * namespace. ParseKeyInfo works under a rootPath given by the caller, so the same code serves
 * KeyInfo inside EncryptedData, EncryptedKey or other roots. BuildKeyInfo uses CachedKeyInfo, when
 * present, instead of rebuilding.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class KeyInfoProcessor : CipherProcessorBase
	{
		/// <summary>
		/// Set only by ParseKeyInfo's certificate step; ResetState puts it back to false.
		/// </summary>
		public bool CertificateLoaded;
		public TextBuilder2 KeyInfoId = new TextBuilder2();
		public TextBuilder2 KeyName = new TextBuilder2();
		public TextBuilder2 KeyValue = new TextBuilder2();
		public TextBuilder2 X509Data = new TextBuilder2();
		public TextBuilder2 RetrievalType = new TextBuilder2();
		public TextBuilder2 RetrievalUri = new TextBuilder2();
		public TextBuilder2 TransformAlgorithms = new TextBuilder2();
		public TextBuilder2 CachedKeyInfo = new TextBuilder2();
		public TextBuilder2 CustomContent = new TextBuilder2();
		public StringList3 Certificates = new StringList3();

		public KeyInfoProcessor()
		{
			this.ResetState();
		}

		public override void ResetState()
		{
			this.KeyInfoId.c();
			this.KeyName.c();
			this.KeyValue.c();
			this.X509Data.c();
			this.RetrievalType.c();
			this.RetrievalUri.c();
			this.TransformAlgorithms.c();
			this.CachedKeyInfo.c();
			this.Certificates.t();
			this.CertificateLoaded = false;
		}

		public void ParseKeyInfo(ParseContext context, DavXmlReader reader, string xml, string rootPath, Certificate certificate, bool requireCertificate)
		{
			this.l("Parsing KeyInfo element:");
			this.l(xml);
			reader.qm(true);
			reader.duf(xml);
			// PGPData under the KeyInfo stops the parse with PgpException 602 before any field is
			// read.
			if (reader.qh(O("{0}{1}", rootPath, "/KeyInfo/PGPData")))
				throw new PgpException(602, "PGPData format is not supported.");
			this.l("Parsing KeyInfo attribute: /KeyInfo: id");
			this.t(reader, O("{0}{1}", rootPath, "/KeyInfo"), "id", this.KeyInfoId);
			this.l("Parsing KeyInfo text: /KeyInfo/KeyName");
			this.E(reader, O("{0}{1}", rootPath, "/KeyInfo/KeyName"), this.KeyName);
			this.l("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: URI");
			this.t(reader, O("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod"), "URI", this.RetrievalUri);
			this.l("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: Type");
			this.t(reader, O("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod"), "Type", this.RetrievalType);
			this.l("Parsing KeyInfo content: /KeyInfo/X509Data");
			this.X(reader, O("{0}{1}", rootPath, "/KeyInfo/X509Data"), this.X509Data);
			this.l("Parsing KeyInfo content: /KeyInfo/KeyValue");
			this.X(reader, O("{0}{1}", rootPath, "/KeyInfo/KeyValue"), this.KeyValue);
			// The X509Data content is wrapped back in an X509Data element, which BuildKeyInfo
			// later writes out as it stands.
			if (this.X509Data.S() > 0)
				this.X509Data.V(Ne("<X509Data>{0}</X509Data>", this.X509Data.b()));
			this.l("Parsing KeyInfo: Resetting X509 Certificates Begin");
			this.Certificates.t();
			this.l("Parsing KeyInfo: Resetting X509 Certificates Finish");
			// Certificates is rebuilt on each parse. Positions start at [1], and the loop stops at
			// the first index the reader does not find, so a gap ends the list.
			string certificatePath = O("{0}{1}", rootPath, "/KeyInfo/X509Data/X509Certificate");
			if (reader.qh(certificatePath))
			{
				int index = 1;
				string path = W("{0}{1}[{2}]", rootPath, "/KeyInfo/X509Data/X509Certificate", index);
				this.l("Parsing KeyInfo/X509Data/X509Certificate: Parsing and Appending X509 Certificates Begin");
				while (reader.qh(path))
				{
					reader.qR(path);
					this.Certificates.F(reader.nW());
					++index;
					path = W("{0}{1}[{2}]", rootPath, "/KeyInfo/X509Data/X509Certificate", index);
				}
				this.l("Parsing KeyInfo/X509Data/X509Certificate: Parsing and Appending X509 Certificates Finish");
			}
			// transformCount stays -1 when there is no Transforms element, and the loop below then
			// runs zero times.
			int transformCount = -1;
			if (reader.qh(O("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms")))
			{
				reader.qR(O("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms"));
				transformCount = reader.nA();
			}
			TextBuilder2 transformPath = new TextBuilder2();
			transformPath.V(O("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms"));
			int basePathLength = transformPath.S();
			this.l("Parsing KeyInfo/RetrievalMethod/Transforms: Parsing and Appending RetrievalMethodTransforms Begin");
			for (int index = 0; index < transformCount; ++index)
			{
				// Each pass starts again from the Transforms path recorded by basePathLength and
				// adds the one-based step /[index + 1].
				transformPath.RJ(basePathLength);
				transformPath.R(Nm("/[{0}]", index + 1));
				reader.qR(transformPath.b());
				string algorithmUri = reader.TS("Algorithm");
				TextBuilder2 transformName = new TextBuilder2();
				this.Y(algorithmUri, transformName);
				// TransformAlgorithms becomes a comma-joined list of the names Y() gives for each
				// Algorithm URI; BuildKeyInfo splits it on the same comma.
				if (this.TransformAlgorithms.S() > 0)
					this.TransformAlgorithms.R(",");
				this.TransformAlgorithms.R(transformName.b());
			}
			this.l("Parsing KeyInfo/RetrievalMethod/Transforms: Parsing and Appending RetrievalMethodTransforms Finish");
			// When no certificate is passed, nothing is loaded and CertificateLoaded is left
			// untouched.
			if (certificate != null)
			{
				if (this.X509Data.S() > 0 || this.KeyValue.S() > 0)
				{
					TextBuilder2 content = new TextBuilder2();
					// X509Data wins over KeyValue when both are present; only one of them goes to
					// the certificate.
					if (this.X509Data.S() > 0)
					{
						this.l("Parsing KeyInfo: Appending X509Data to Certificate Content");
						content.R(this.X509Data.b());
					}
					else
					{
						this.l("Parsing KeyInfo: Appending KeyValue to Certificate Content");
						content.R(this.KeyValue.b());
					}
					try
					{
						this.l("Parsing KeyInfo: Setting Store to ParseCert");
						certificate.A(StringHelper2.aG(content.b()));
						this.l("Parsing KeyInfo: Setting StoreType to ParseCert");
						certificate.I(17);
						this.l("Parsing KeyInfo: Setting Subject to ParseCert");
						certificate.U("*");
					}
					catch (Exception ex)
					{
						// A load failure is reported as error 611 through the context, when one is
						// given. It also clears CertificateLoaded and ends the method, so the
						// success flag below is never set.
						if (context != null)
							context.s(611, "Failed to parse certificate: " + PgpException.D(ex));
						this.CertificateLoaded = false;
						return;
					}
					this.CertificateLoaded = true;
				}
				else
				{
					// When neither X509Data nor KeyValue is present, the method reports and clears
					// the flag only if requireCertificate is true; otherwise it returns with
					// CertificateLoaded unchanged.
					if (!requireCertificate)
						return;
					if (context != null)
						context.s(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
					this.CertificateLoaded = false;
				}
			}
		}

		public void BuildKeyInfo(TextBuilder2 output, bool clearCache)
		{
			// A cached KeyInfo is written as it stands and kept for the next call, unless
			// clearCache is true, in which case it is used once and emptied.
			if (this.CachedKeyInfo.S() > 0)
			{
				output.ym(this.CachedKeyInfo);
				if (!clearCache)
					return;
				this.CachedKeyInfo.c();
			}
			else
			{
				TextBuilder2 opening = new TextBuilder2();
				TextBuilder2 closing = new TextBuilder2();
				TextBuilder2 content = new TextBuilder2();
				if (this.KeyInfoId.S() > 0)
				{
					content.R(O("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", this.KeyInfoId.b()));
				}
				else
				{
					opening.R(Ne("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
				}
				if (this.KeyName.S() > 0)
					content.R(Ne("<KeyName>{0}</KeyName>", this.KeyName.b()));
				if (this.KeyValue.S() > 0)
					content.R(Ne("<KeyValue>{0}</KeyValue>", this.KeyValue.b()));
				// RetrievalMethod is written when any of URI, Type or transforms is set. With no
				// transforms it closes itself with "/>"; otherwise it gets a Transforms list and
				// an explicit end tag.
				if (this.RetrievalUri.S() > 0 || this.RetrievalType.S() > 0 || this.TransformAlgorithms.S() > 0)
				{
					content.R("<RetrievalMethod");
					if (this.RetrievalUri.S() > 0)
						content.R(Ne(" URI=\"{0}\"", this.RetrievalUri.b()));
					if (this.RetrievalType.S() > 0)
						content.R(Ne(" Type=\"{0}\"", this.RetrievalType.b()));
					if (this.TransformAlgorithms.S() > 0)
					{
						content.R(">");
						StringList3 transforms = new StringList3();
						this.F(this.TransformAlgorithms.b(), ",", transforms);
						if (transforms.X() > 0)
						{
							content.R("<Transforms>");
							for (int index = 0; index < transforms.X(); ++index)
							{
								TextBuilder2 algorithmUri = new TextBuilder2();
								// Y() is applied to each stored transform name to produce the
								// Algorithm attribute value.
								this.Y(transforms.c(index), algorithmUri);
								content.R(Ne("<Transform Algorithm=\"{0}\"></Transform>", algorithmUri.b()));
							}
							content.R("</Transforms>");
						}
						content.R("</RetrievalMethod>");
					}
					else
						content.R("/>");
				}
				if (this.X509Data.S() > 0)
					content.R(this.X509Data.b());
				if (this.CustomContent.S() > 0)
					content.R(this.CustomContent.b());
				closing.R("</KeyInfo>");
				// When no child content was built, the method writes nothing, not even an empty
				// KeyInfo.
				if (content.S() <= 0)
					return;
				output.R(opening.b());
				output.R(content.b());
				output.R(closing.b());
			}
		}
	}
}
