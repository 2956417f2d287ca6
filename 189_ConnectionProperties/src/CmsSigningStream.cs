/*
 * Produces a CMS signed-data envelope as a readable byte stream, with content from an
 * MdnDigestStream placed between a header and a trailer. The constructor builds a first envelope
 * around a zero-filled placeholder digest and splits its encoding into prefix and suffix.
 * FillBuffer then steps through states: it emits that prefix, wraps each chunk read from the
 * digest stream in its own OCTET STRING header, and at the end of the content fetches the real
 * digest, rebuilds the envelope and emits only the new suffix. The prefix the reader receives is
 * always the one from the first build.
 */
using System;
namespace ConnectionProperties {
	internal sealed class CmsSigningStream : ByteStream{
		private bool signerFlag = false;
		private bool includeCertificates = false;
		private bool signerOptionA = false;
		private bool includeChain = false;
		private MdnDigestStream digestStream = null;
		private int hashAlgorithm = 0;
		private int signerParameter = 0;
		private string contentTypeOid = "1.2.840.113549.1.7.1";
		private bool signerOptionB = false;
		private int bufferLength = 0;
		private byte[] buffer = null;
		private byte[] prefix = null;
		private byte[] suffix = null;
		private int bufferPosition = 0;
		/// <summary>
		/// State 0 means the prefix is not yet emitted, 1 means content chunks are being streamed,
		/// and 4 means the suffix has been queued; the refill after 4 matches no case and leaves
		/// bufferLength at 0, which ends the stream.
		/// </summary>
		private int state = 0;
		private NodeList certificates = null;
		private ILogSink log = null;
		internal CmsSigningStream(MdnDigestStream digestStream, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, NodeList certificates, bool signerOptionA, bool signerOptionB, int signerParameter, string contentTypeOid, ILogSink log) {
			this.digestStream=digestStream;
			this.signerFlag=signerFlag;
			this.includeCertificates=includeCertificates;
			this.includeChain=includeChain;
			this.hashAlgorithm=hashAlgorithm;
			this.certificates=certificates;
			this.signerOptionA=signerOptionA;
			this.signerOptionB=signerOptionB;
			this.signerParameter=signerParameter;
			this.contentTypeOid=contentTypeOid;
			this.log=log;
			// Placeholder digest sized for the selected algorithm: code 1 gives 20 bytes, 2 gives
			// 16, 3 gives 28, 4 gives 32, 5 gives 48 and 6 gives 64; any other code leaves it
			// null.
			byte[] digest = null;
			if (hashAlgorithm == 1) {
				digest=new byte[20];
			} else {
				if (hashAlgorithm == 2) {
					digest=new byte[16];
				} else {
					if (hashAlgorithm == 4) {
						digest=new byte[32];
					} else {
						if (hashAlgorithm == 5) {
							digest=new byte[48];
						} else {
							if (hashAlgorithm == 6) {
								digest=new byte[64];
							} else {
								if (hashAlgorithm == 3) {
									digest=new byte[28];
								}
							}
						}
					}
				}
			}
			// First build: prefix is still null, so CreateSignedData runs with finalPass false and
			// logs the hash algorithm once.
			this.BuildEnvelope(digest);
		}
		public override int ReadByte() {
			int result;
			if (this.bufferPosition >= this.bufferLength) {
				this.FillBuffer();
				// A refill that yields nothing, which happens once the state is past 4, reports
				// end of stream as -1.
				if (this.bufferLength == 0) {
					result=-1;
					return result;
				}
			}
			byte[] data=this.buffer;
			int position=this.bufferPosition;
			this.bufferPosition=position + 1;
			result=((int)data[position]);
			return result;
		}
		public override int Read(byte[] data) {
			int result=this.Read(data, 0, data.Length);
			return result;
		}
		/// <summary>
		/// Keeps refilling until count bytes are copied or a refill comes back empty, so one call
		/// can span prefix, content and suffix; at the end it returns 0 rather than -1.
		/// </summary>
		public override int Read(byte[] data, int offset, int count) {
			int total = 0;
			while (total < count) {
				if (this.bufferPosition >= this.bufferLength) {
					this.FillBuffer();
				}
				if (this.bufferLength <= 0) {
					break;
				}
				int chunk=System.Math.Min(count - total, this.bufferLength - this.bufferPosition);
				ArrayUtil.xL(this.buffer, this.bufferPosition, data, offset + total, chunk);
				total=total + chunk;
				this.bufferPosition=this.bufferPosition + chunk;
			}
			int result=total;
			return result;
		}
		public override int Available() {
			// Counts only bytes already buffered plus what the digest stream reports; the suffix
			// is not built yet and is not included, and a negative sum clamps to 0.
			int remaining=this.bufferLength - this.bufferPosition + this.digestStream.Available();
			int result=((remaining > 0) ? remaining : 0);
			return result;
		}
		public override void Close() {
			this.digestStream.Close();
		}
		private void FillBuffer() {
			// Each refill starts from an empty buffer, so a state with no matching case leaves the
			// stream empty.
			this.bufferLength=(this.bufferPosition=0);
			switch (this.state) {
				case 0:
					this.buffer=StringUtil.p(this.prefix);
					this.bufferLength=this.buffer.Length;
					this.state=1;
					break;
				case 1:
				case 3:
				{
					if (this.state == 1) {
						// Content is pulled in chunks of up to 65536 bytes.
						this.buffer=new byte[65536];
						this.bufferLength=this.digestStream.Read(this.buffer);
						if (this.bufferLength > 0) {
							// The six spare bytes cover the largest header WriteOctetStringHeader
							// writes: the tag, a length-of-length byte and four length bytes. A
							// full 65536-byte chunk gets the five-byte header 04 83 01 00 00.
							byte[] wrapped=new byte[this.bufferLength + 6];
							int headerLength=CmsSigningStream.WriteOctetStringHeader(wrapped, this.bufferLength);
							ArrayUtil.xL(this.buffer, 0, wrapped, headerLength, this.bufferLength);
							this.buffer=wrapped;
							this.bufferLength=this.bufferLength + headerLength;
							break;
						}
						// Once the digest stream is exhausted, control falls through and finishes
						// the envelope in the same call.
						this.state=3;
					}
					byte[] digest=null;
					// When hashAlgorithm is 0, the rebuild gets a null digest.
					if (this.hashAlgorithm != 0) {
						digest=this.digestStream.GetDigest();
					}
					// Second build: prefix is now non-null, so finalPass is true and the
					// certificate names are logged. Only the new suffix, built from the real
					// digest, is emitted, because the prefix was already sent in state 0.
					this.BuildEnvelope(digest);
					this.buffer=StringUtil.p(this.suffix);
					this.bufferLength=this.buffer.Length;
					this.state=4;
					CmsSigningStream.Log(this.log, 1, "Signing complete", "INFO");
					break;
				}
			}
		}
		private void BuildEnvelope(byte[] digest) {
			// finalPass depends on whether an earlier build has set prefix, so the constructor's
			// call is the first pass and every later call is final.
			bool finalPass=!(this.prefix == null);
			IrK encoded = CmsSigningStream.CreateSignedData(null, digest, this.signerFlag, this.includeCertificates, this.includeChain, this.hashAlgorithm, this.certificates, this.signerOptionA, this.signerOptionB, this.signerParameter, this.contentTypeOid, finalPass, this.log);
			this.prefix=StringUtil.V(encoded.x, 0, encoded.I);
			this.suffix=StringUtil.V(encoded.x, encoded.I, encoded.x.Length - encoded.I);
		}
		/// <summary>
		/// BuildEnvelope passes null content, so the signed data carries an empty content
		/// placeholder. It gets one signer entry per certificate and an optional certificate set,
		/// and is then wrapped in a ContentInfo with the PKCS #7 signed-data type.
		/// </summary>
		private static IrK CreateSignedData(byte[] content, byte[] digest, bool signerFlag, bool includeCertificates, bool includeChain, int hashAlgorithm, NodeList certificates, bool signerOptionA, bool signerOptionB, int signerParameter, string contentTypeOid, bool finalPass, ILogSink log) {
			NgO hashInfo = NeA.F(hashAlgorithm);
			CmsSignerInfos signedData = new CmsSignerInfos();
			signedData.K.k=1;
			signedData.V.k(hashInfo);
			signedData.hbc.a.fhf=contentTypeOid;
			if (content == null) {
				signedData.hbc.k.H=new Ngc();
			} else {
				signedData.hbc.k.H=new Irj(content);
			}
			signedData.hbc.k.y(true);
			signedData.hbd.y(includeCertificates);
			if (!finalPass) {
				string[] parts = new string[5];
				parts[0]="Using signature hash algorithm: ";
				parts[1]=hashInfo.J.fhf;
				parts[2]=" (";
				parts[3]=DigestOidMap.e(hashInfo.J.fhf);
				parts[4]=")";
				CmsSigningStream.Log(log, 1, string.Concat(parts), "SIGN");
			}
			Nge certificateSet = new Nge();
			int index = 0;
			// Every item in certificates must be a CertificateEntry. An empty list yields no
			// signer entries, and each entry is built from the same digest.
			while (index < certificates.Count) {
				CertificateEntry certificate=(CertificateEntry)certificates[index];
				if (finalPass) {
					CmsSigningStream.Log(log, 1, "Signing with certificate \"" + CryptoFactory.nC(certificate.QS()) + "\"", "SIGN");
				}
				RecipientInfo signerId = NeA.r(certificate);
				if (includeCertificates) {
					NeA.G(certificateSet, certificate, signerId, includeChain);
				}
				signedData.w.k(NeA.G(digest, hashInfo, signerFlag, signerId, certificate, signerOptionA, signerOptionB, signerParameter, ""));
				index++;
			}
			// The collected certificate set replaces hbd only when certificates are included.
			if (includeCertificates) {
				signedData.hbd=certificateSet;
			}
			SignatureVerifier.F(log, "SIGN", signedData);
			SignatureVerifier.G(log, "SIGN", signedData);
			CmsDocument contentInfo = new CmsDocument();
			contentInfo.a.fhf="1.2.840.113549.1.7.2";
			contentInfo.k.H=signedData;
			IrK encoded = contentInfo.o();
			return encoded;
		}
		/// <summary>
		/// Writes the DER OCTET STRING tag 4 and then the length. Lengths below 128 use the short
		/// form; longer ones write 0x80 ORed with the number of length bytes, followed by those
		/// bytes big-endian. The return value is the header size. Example: 300 is 0x012C, so
		/// byteCount is 2, the header is 04 82 01 2C and 4 is returned.
		/// </summary>
		private static int WriteOctetStringHeader(byte[] header, int length) {
			int position = 0;
			int byteCount;
			header[position++]=4;
			if (length < 128) {
				header[position++]=((byte)length);
			} else {
				byteCount=0;
				int shift=0;
				while (shift < 4) {
					// byteCount ends as one more than the highest shift that still has a nonzero
					// byte.
					if (length >> 8 * shift != 0) {
						byteCount=shift + 1;
					}
					shift++;
				}
				header[position++]=((byte)(byteCount | 128));
				int remaining=byteCount;
				while (remaining > 0) {
					header[position++]=((byte)(length >> 8 * remaining - 8 & 255));
					remaining--;
				}
			}
			int result=position;
			return result;
		}
		private static void Log(ILogSink sink, int level, string message, string category) {
			// Writes only when a sink exists, sink.YqJ() is at least level and sink.YqY() is true.
			if (sink != null && sink.YqJ() >= level && sink.YqY()) {
				sink.IZ(level, message, category);
			}
		}
	}
}
