/*
 * Reads and writes the fields of a KeyInfo element. ParseKeyInfo pulls the key name, retrieval
 * method with its transforms, X509Data, KeyValue and each certificate from a parser at a given
 * base path, and can load key data into a KeyMaterial. WriteKeyInfo rebuilds the element from the
 * same fields, or emits RawKeyInfo as it stands when that is set. TransformChain holds the
 * transform algorithms joined by commas, which WriteKeyInfo splits apart again.
 */
using System;

namespace Archiving {
	/// <summary>
	/// KeyInfo
	/// </summary>
	internal sealed class KeyInfoProcessor : TraceWriterBase {
		public KeyInfoProcessor() {
			dig();
		}
		
		public override void dig() {
			KeyInfoId.D();
			KeyName.D();
			KeyValue.D();
			X509Data.D();
			RetrievalType.D();
			RetrievalUri.D();
			TransformChain.D();
			RawKeyInfo.D();
			Certificates.y();
			
			CertificateParsed = false;
		}                         
				
		public void ParseKeyInfo(IFlushable listener, FeedParser parser, string xml, string basePath, KeyMaterial key, bool required) {
			e("Parsing KeyInfo element:");
			e(xml);
			
			parser.Ys(true);
			parser.dRR(xml);

			// PGPData is rejected with error 602 before any field is read.
			if (parser.YO(K("{0}{1}", basePath, "/KeyInfo/PGPData"))) {
				throw new EdiException(602, "PGPData format is not supported.");
			}
			
			r(parser, K("{0}{1}", basePath, "/KeyInfo"), "id", KeyInfoId);
			M(parser, K("{0}{1}", basePath, "/KeyInfo/KeyName"), KeyName);
			r(parser, K("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "URI", this.RetrievalUri);
			r(parser, K("{0}{1}", basePath, "/KeyInfo/RetrievalMethod"), "Type", this.RetrievalType);
			this.b(parser, K("{0}{1}", basePath, "/KeyInfo/X509Data"), X509Data);
			this.b(parser, K("{0}{1}", basePath, "/KeyInfo/KeyValue"), KeyValue);
			// X509Data is stored wrapped in its own element, so the same text serves as key input
			// and as output for WriteKeyInfo.
			if(X509Data.j()>0)
			{
				X509Data.dRo(ee("<X509Data>{0}</X509Data>", X509Data.y()));
			}			
			Certificates.y();

			String certPath;
			
			certPath = K("{0}{1}", basePath, "/KeyInfo/X509Data/X509Certificate");
			// Certificates are read by 1-based index until a position is absent. With two
			// certificates, [1] and [2] are taken and [3] ends the loop.
			if(parser.YO(certPath)) {
				int index = 1;
				certPath = V("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				
				while(parser.YO(certPath)) {
					parser.YX(certPath);
					Certificates.dCR(parser.bU());
					index++;
					certPath = V("{0}{1}[{2}]", basePath, "/KeyInfo/X509Data/X509Certificate", index);
				}
			}
			
			// Stays -1 when there is no Transforms element, so the loop below runs zero times.
			int transformCount=-1;
			if(parser.YO(K("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"))) {
				parser.YX(K("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
				transformCount = parser.bq();
			}

			TextBuffer transformPath= new TextBuffer();
			transformPath.dRo(K("{0}{1}", basePath, "/KeyInfo/RetrievalMethod/Transforms"));
			int basePathLength = transformPath.j();

			int i; 
			string algorithm;
			TextBuffer normalized;
			for(i=0; i<transformCount; i++) {
				// transformPath is cut back to the Transforms path on each turn before the index
				// is appended, giving .../Transforms/[1] and then .../Transforms/[2] rather than a
				// growing path.
				transformPath.dTF(basePathLength);
				transformPath.dRu(eq("/[{0}]", i + 1));
				parser.YX(transformPath.y());
				algorithm = parser.TG("Algorithm");
				normalized = new TextBuffer();
				U(algorithm, normalized);
				// Commas separate entries, and WriteKeyInfo splits on the same character.
				if(TransformChain.j() > 0) {
					TransformChain.dRu(",");
				}
				TransformChain.dRu(normalized.y());
			}
			
			// Key data is loaded only when a KeyMaterial is passed. X509Data takes precedence over
			// KeyValue when both are present.
			if (key != null) {
				if ((X509Data.j() > 0) || (KeyValue.j() > 0)) {
					TextBuffer keyXml = new TextBuffer();
					if (X509Data.j() > 0) {
						keyXml.dRu(X509Data.y());
					}
					else {
						keyXml.dRu(KeyValue.y());
					}
				
					try {
						key.H(ByteConverter.sQ(keyXml.y()));
						key.n(17);
						key.U("*");
					}
					catch (System.Exception ex) {
						if (listener != null) {
							listener.l(611, "Failed to parse certificate: " + EdiException.j(ex));
						}
						CertificateParsed = false;
						return;
					}
					
					CertificateParsed = true;
				}
				else {
					// Absent key data is reported only when required is set; otherwise
					// CertificateParsed keeps its value.
					if (required) {
						if (listener != null) {
							listener.l(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
						}
						CertificateParsed = false;
					}
				}
			}
		}
		
		public void WriteKeyInfo(TextBuffer target, bool clearRaw) {
			// RawKeyInfo, when set, is written verbatim and the built form is skipped; clearRaw
			// empties it afterwards.
			if (this.RawKeyInfo.j() > 0) {
				target.dTN(this.RawKeyInfo);
				if (clearRaw) {
					this.RawKeyInfo.D();
				}

				return;
			}

			TextBuffer header= new TextBuffer();
			TextBuffer footer= new TextBuffer();
			TextBuffer body= new TextBuffer();

			// With an Id, the opening tag goes into body; without one, it goes into header. Output
			// depends on body being non-empty. So an Id alone still yields an element, while no Id
			// and no fields write nothing.
			if (KeyInfoId.j() > 0) {
				body.dRu(K("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", KeyInfoId.y()));
			}
			else {
				header.dRu(ee("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
			}

			if (KeyName.j() > 0) {
				body.dRu(ee("<KeyName>{0}</KeyName>", KeyName.y()));
			}
			if(KeyValue.j()>0) {
				body.dRu(ee("<KeyValue>{0}</KeyValue>", KeyValue.y()));
			}
			if(RetrievalUri.j()>0 || this.RetrievalType.j() > 0 || TransformChain.j()>0) {
				body.dRu("<RetrievalMethod");
				if(RetrievalUri.j() > 0) {
					body.dRu(ee(" URI=\"{0}\"", RetrievalUri.y()));
				}
				if(this.RetrievalType.j() > 0) {
					body.dRu(ee(" Type=\"{0}\"", this.RetrievalType.y()));
				}
				// Without transforms, the RetrievalMethod element is closed as an empty tag.
				if(TransformChain.j() > 0) {
					body.dRu(">");
					StringList transforms = new StringList();
					this.U(TransformChain.y(), ",", transforms);
					if(transforms.r() > 0) {
						body.dRu("<Transforms>");
						for(int i = 0; i < transforms.r(); i++) {
							TextBuffer transform = new TextBuffer();
							this.U(transforms.dCh(i), transform);
							body.dRu(ee("<Transform Algorithm=\"{0}\"></Transform>", transform.y()));
						}
						body.dRu("</Transforms>");
					}
					body.dRu("</RetrievalMethod>");
				}
				else {
					body.dRu("/>");
				}
			}
			if(X509Data.j() > 0) {
				body.dRu(X509Data.y());
			}
			if(ExtraKeyInfo.j() > 0) {
				body.dRu(ExtraKeyInfo.y());
			}
			footer.dRu("</KeyInfo>");

			if(body.j() > 0) {
				target.dRu(header.y());
				target.dRu(body.y());
				target.dRu(footer.y());
			}
		}
		
		public TextBuffer KeyInfoId= new TextBuffer();
		public TextBuffer KeyName= new TextBuffer();
		public TextBuffer KeyValue= new TextBuffer();
		public TextBuffer X509Data= new TextBuffer();
		public TextBuffer RetrievalType= new TextBuffer();
		public TextBuffer RetrievalUri= new TextBuffer();
		public TextBuffer TransformChain= new TextBuffer();
		public TextBuffer RawKeyInfo= new TextBuffer();
		public TextBuffer ExtraKeyInfo= new TextBuffer();
		public bool CertificateParsed = false;
		public StringList Certificates= new StringList();
	}
}
