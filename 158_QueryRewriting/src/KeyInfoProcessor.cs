/*
 * Reads and writes an XML Signature KeyInfo element. ParseKeyInfo loads the XML into the reader
 * and rejects PGPData. It then reads id, KeyName, the RetrievalMethod attributes, X509Data and
 * KeyValue content, the X509Certificate entries and the transform names. When a
 * CertificateFingerprint is given, it loads X509Data, or else KeyValue, into it. WriteKeyInfo
 * rebuilds the element from these fields, or writes the cached oaepParams text instead when that
 * is set.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	///	The KeyInfoProcessor class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class KeyInfoProcessor : ProcessorBase
	{
		public TextBuffer id = new TextBuffer();
		public TextBuffer keyName = new TextBuffer();
		public TextBuffer keyValue = new TextBuffer();
		public TextBuffer x509Data = new TextBuffer();
		public TextBuffer retrievalType = new TextBuffer();
		public TextBuffer retrievalUri = new TextBuffer();
		public TextBuffer transforms = new TextBuffer();
		public TextBuffer oaepParams = new TextBuffer();
		public TextBuffer extraContent = new TextBuffer();
		public bool certificateParsed;
		public StringList certificates = new StringList();
		
		public KeyInfoProcessor() : base()
		{
			this.Reset();
		}
		
		/// <summary>
		/// extraContent is not cleared here and keeps its text across Reset.
		/// </summary>
		public override void Reset()
		{
			this.id.v();
			this.keyName.v();
			this.keyValue.v();
			this.x509Data.v();
			this.retrievalType.v();
			this.retrievalUri.v();
			this.transforms.v();
			this.oaepParams.v();
			this.certificates.B();
			this.certificateParsed = false;
		}
		
		public void ParseKeyInfo(XmlTransformTask task, XPathXmlReader reader, string xml, string basePath, CertificateFingerprint certificate, bool requireCertificate)
		{
			((ProcessorBase)this).W("Parsing KeyInfo element:");
			((ProcessorBase)this).W(xml);
			
			reader.ul(true);
			reader.VnK(xml);
			
			// PGPData throws As4Exception 602 before any field is read.
			bool check = reader.uu(((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/PGPData"));
			if (check)
			{
				throw new As4Exception(602, "PGPData format is not supported.");
			}
			((ProcessorBase)this).W("Parsing KeyInfo attribute: /KeyInfo: id");
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo"), "id", this.id);
			((ProcessorBase)this).W("Parsing KeyInfo text: /KeyInfo/KeyName");
			((ProcessorBase)this).G(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/KeyName"), this.keyName);
			((ProcessorBase)this).W("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: URI");
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "URI", this.retrievalUri);
			((ProcessorBase)this).W("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: Type");
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "Type", this.retrievalType);
			((ProcessorBase)this).W("Parsing KeyInfo content: /KeyInfo/X509Data");
			((ProcessorBase)this).x(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/X509Data"), this.x509Data);
			((ProcessorBase)this).W("Parsing KeyInfo content: /KeyInfo/KeyValue");
			((ProcessorBase)this).x(reader, ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/KeyValue"), this.keyValue);
			
			// The wrapped X509Data is the form that WriteKeyInfo writes and that is loaded into
			// the certificate below.
			check = this.x509Data.q() > 0;
			if (check)
			{
				string wrapped = ((ProcessorBase)this).ON("<X509Data>{0}</X509Data>", this.x509Data.L());
				this.x509Data.k(wrapped);
			}
			
			((ProcessorBase)this).W("Parsing KeyInfo: Resetting X509 Certificates Begin");
			this.certificates.B();
			((ProcessorBase)this).W("Parsing KeyInfo: Resetting X509 Certificates Finish");
			
			string path = ((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/X509Data/X509Certificate");
			
			// Certificates are visited at positions [1], [2] and so on until the reader finds
			// nothing at the next position. Each one found is added to certificates.
			check = reader.uu(path);
			if (check)
			{
				int index = 1;
				path = ((ProcessorBase)this).v("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				((ProcessorBase)this).W("Parsing KeyInfo/X509Data/X509Certificate: Parsing and Appending X509 Certificates Begin");
				while (reader.uu(path))
				{
					reader.ux(path);
					this.certificates.j(reader.jE());
					index++;
					path = ((ProcessorBase)this).v("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				}
				((ProcessorBase)this).W("Parsing KeyInfo/X509Data/X509Certificate: Parsing and Appending X509 Certificates Finish");
			}
			
			// Stays -1 when there is no Transforms element, so the loop below does not run.
			int transformCount = -1;
			
			check = reader.uu(((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
			if (check)
			{
				reader.ux(((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
				transformCount = reader.My();
			}
			
			TextBuffer transformPath = new TextBuffer();
			transformPath.k(((ProcessorBase)this).D("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
			int baseLength = transformPath.q();
			
			((ProcessorBase)this).W("Parsing KeyInfo/RetrievalMethod/Transforms: Parsing and Appending RetrievalMethodTransforms Begin");
			for (int index = 0; index < transformCount; index++)
			{
				// baseLength marks the end of the Transforms path, and each pass adds /[n] for the
				// n-th child, counting from 1.
				transformPath.JF(baseLength);
				transformPath.B(((ProcessorBase)this).OE("/[{0}]", index + 1));
				reader.ux(transformPath.L());
				string algorithmUri = reader.OF("Algorithm");
				TextBuffer transformName = new TextBuffer();
				((ProcessorBase)this).E(algorithmUri, transformName);
				// Transform names are joined with commas, so two transforms give "first,second".
				check = this.transforms.q() > 0;
				if (check)
				{
					this.transforms.B(",");
				}
				this.transforms.B(transformName.L());
			}
			((ProcessorBase)this).W("Parsing KeyInfo/RetrievalMethod/Transforms: Parsing and Appending RetrievalMethodTransforms Finish");
			
			// A certificate is loaded only when one is supplied. X509Data is preferred over
			// KeyValue.
			check = certificate != null;
			if (check)
			{
				check = this.x509Data.q() <= 0 && !(this.keyValue.q() > 0);
				if (!check)
				{
					TextBuffer certificateContent = new TextBuffer();
					check = this.x509Data.q() > 0;
					if (check)
					{
						((ProcessorBase)this).W("Parsing KeyInfo: Appending X509Data to Certificate Content");
						certificateContent.B(this.x509Data.L());
					}
					else
					{
						((ProcessorBase)this).W("Parsing KeyInfo: Appending KeyValue to Certificate Content");
						certificateContent.B(this.keyValue.L());
					}
					// A load failure reports error 611 through the task when there is one, sets
					// certificateParsed to false and returns.
					try
					{
						((ProcessorBase)this).W("Parsing KeyInfo: Setting Store to ParseCert");
						byte[] certificateBytes = StringHelper.qL(certificateContent.L());
						certificate.k(certificateBytes);
						((ProcessorBase)this).W("Parsing KeyInfo: Setting StoreType to ParseCert");
						certificate.t(17);
						((ProcessorBase)this).W("Parsing KeyInfo: Setting Subject to ParseCert");
						certificate.i("*");
					}
					catch (Exception ex)
					{
						check = task != null;
						if (check)
						{
							task.OnError(611, "Failed to parse certificate: " + As4Exception.t(ex));
						}
						this.certificateParsed = false;
						return;
					}
					this.certificateParsed = true;
				}
				else
				{
					// With neither X509Data nor KeyValue, error 611 is reported only when
					// requireCertificate is true. Otherwise certificateParsed keeps its previous
					// value.
					check = !requireCertificate;
					if (!check)
					{
						check = task != null;
						if (check)
						{
							task.OnError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
						}
						this.certificateParsed = false;
					}
				}
			}
		}
		
		/// <summary>
		/// When oaepParams holds text, only that text is written. If clearCached is true it is then
		/// cleared, so the next call builds the element from the fields.
		/// </summary>
		public void WriteKeyInfo(TextBuffer output, bool clearCached)
		{
			bool check = this.oaepParams.q() > 0;
			if (check)
			{
				output.IE(this.oaepParams);
				check = !clearCached;
				if (!check)
				{
					this.oaepParams.v();
				}
				return;
			}
			
			TextBuffer prefix = new TextBuffer();
			TextBuffer suffix = new TextBuffer();
			TextBuffer content = new TextBuffer();
			
			// With an Id, the opening tag goes into content and prefix stays empty; without one,
			// it goes into prefix. So an Id alone still produces a KeyInfo element, while no
			// fields at all write nothing.
			check = this.id.q() > 0;
			if (check)
			{
				content.B(((ProcessorBase)this).D("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", this.id.L()));
			}
			else
			{
				prefix.B(((ProcessorBase)this).ON("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
			}
			
			check = this.keyName.q() > 0;
			if (check)
			{
				content.B(((ProcessorBase)this).ON("<KeyName>{0}</KeyName>", this.keyName.L()));
			}
			
			check = this.keyValue.q() > 0;
			if (check)
			{
				content.B(((ProcessorBase)this).ON("<KeyValue>{0}</KeyValue>", this.keyValue.L()));
			}
			
			// RetrievalMethod is self-closing unless transforms are stored. A Transforms element
			// is written only when N yields at least one name.
			check = this.retrievalUri.q() > 0 || this.retrievalType.q() > 0 || this.transforms.q() > 0;
			if (check)
			{
				content.B("<RetrievalMethod");
				
				check = this.retrievalUri.q() > 0;
				if (check)
				{
					content.B(((ProcessorBase)this).ON(" URI=\"{0}\"", this.retrievalUri.L()));
				}
				check = this.retrievalType.q() > 0;
				if (check)
				{
					content.B(((ProcessorBase)this).ON(" Type=\"{0}\"", this.retrievalType.L()));
				}
				
				check = this.transforms.q() > 0;
				if (check)
				{
					content.B(">");
					StringList transformList = new StringList();
					((ProcessorBase)this).N(this.transforms.L(), "", transformList);
					
					check = transformList.k() > 0;
					if (check)
					{
						content.B("<Transforms>");
						
						for (int index = 0; index < transformList.k(); index++)
						{
							TextBuffer transformUri = new TextBuffer();
							((ProcessorBase)this).E(transformList.E(index), transformUri);
							// Each stored name goes back through E, and the result is written as
							// the Algorithm attribute.
							content.B(((ProcessorBase)this).ON("<Transform Algorithm=\"{0}\"></Transform>", transformUri.L()));
						}
						
						content.B("</Transforms>");
					}
					
					content.B("</RetrievalMethod>");
				}
				else
				{
					content.B("/>");
				}
			}
			
			check = this.x509Data.q() > 0;
			if (check)
			{
				content.B(this.x509Data.L());
			}
			
			check = this.extraContent.q() > 0;
			if (check)
			{
				content.B(this.extraContent.L());
			}
			
			suffix.B("</KeyInfo>");
			
			check = content.q() > 0;
			if (check)
			{
				output.B(prefix.L());
				output.B(content.L());
				output.B(suffix.L());
			}
		}
	} // class KeyInfoProcessor
} // namespace QueryRewriting
