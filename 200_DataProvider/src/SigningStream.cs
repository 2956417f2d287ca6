/*
 * Streams a CMS SignedData message around content read from a hashing source. The constructor
 * builds the envelope once with a zero-filled digest to get the header. Refill then emits that
 * header, followed by the source data in chunks that are each wrapped as an octet string. When the
 * source is exhausted, Refill takes the real digest from the source, rebuilds the envelope and
 * emits its trailer. The state field drives this order: 0 for header, 1 for content, 4 for
 * finished.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DataProvider;
using Sgn = DataProvider.SignedMimeStream;

namespace DataProvider
{
	internal sealed class SigningStream : StreamWrapper
	{
		private bool chainS, durObS, notDetached, attrS;
		private MicHashingStream source = null;
		private int hashId = 0;
		private int tsType = 0;
		private string signatureOid = "1.2.840.113549.1.7.1";
		private bool addTimeStamp = false;
		private int bufferLength = 0;
		private byte[] buffer = null;
		private byte[] header = null;
		private byte[] trailer = null;
		private int bufferPosition = 0;
		private int state = 0;
		private ItemList certificates = null;
		private Logger logger = null;

		internal SigningStream(
			MicHashingStream source,
			bool chainS,
			bool durObS,
			bool attrS,
			int hashId,
			ItemList cs,
			bool notDetached,
			bool addTimeStamp,
			int tsType,
			string signatureOid,
			Logger logger
		)
		{
			this.source = source;
			this.chainS = chainS;
			this.durObS = durObS;
			this.attrS = attrS;
			this.hashId = hashId;
			this.certificates = cs;
			this.notDetached = notDetached;
			this.addTimeStamp = addTimeStamp;
			this.tsType = tsType;
			this.signatureOid = signatureOid;
			this.logger = logger;
			byte[] hash = null;
			// hashId only sets the placeholder's length, so 1 gives 20 bytes and 4 gives 32; any
			// other id, including 0, leaves it null.
			if (hashId == 1) {
				hash = new byte[20];
			} else if (hashId == 2) {
				hash = new byte[16];
			} else if (hashId == 4) {
				hash = new byte[32];
			} else if (hashId == 5) {
				hash = new byte[48];
			} else if (hashId == 6) {
				hash = new byte[64];
			} else if (hashId == 3) {
				hash = new byte[28];
			}
			// Only the header from this first build is streamed; the trailer is replaced once the
			// real digest is known.
			this.BuildEnvelope(hash);
		}

		public override int ReadNextByte()
		{
			if (bufferPosition >= bufferLength)
			{
				this.Refill();
				if (bufferLength == 0)
				{
					return -1;
				}
			}
			int r = buffer[bufferPosition++];
			return r;
		}

		public override int ReadBuffer(byte[] target)
		{
			int r = this.ReadInto(target, 0, target.Length);
			return r;
		}

		/// <summary>
		/// Loops over Refill so that one call can span the header, content chunks and trailer; at
		/// the end it returns what was read, which is 0 rather than -1 if nothing remained.
		/// </summary>
		public override int ReadInto(byte[] target, int offset, int count)
		{
			var read = 0;
			while (read < count)
			{
				if (bufferPosition >= bufferLength)
				{
					this.Refill();
				}
				if (bufferLength <= 0)
				{
					break;
				}
				var n = Math.Min(count - read, bufferLength - bufferPosition);
				IoUtil.CopyRange(buffer, bufferPosition, target, offset + read, n);
				read += n;
				bufferPosition += n;
			}
			var r = read;
			return r;
		}

		public override int RemainingLength()
		{
			// Counts buffered bytes plus the source's remaining bytes; it leaves out octet-string
			// headers and the trailer not yet built, and a negative sum gives 0.
			int n = bufferLength - bufferPosition + source.RemainingLength();
			int r = n > 0 ? n : 0;
			return r;
		}

		public override void CloseStream()
		{
			source.CloseStream();
		}

		private void Refill()
		{
			bufferLength = bufferPosition = 0;
			// In state 4 no case matches, so bufferLength stays 0 and readers see the end of data.
			switch (state)
			{
			case 0:
				buffer = StringHelper.q(header);
				bufferLength = buffer.Length;
				state = 1;
				break;
			case 1:
			case 3:
				if (state == 1)
				{
					buffer = new byte[65536];
					bufferLength = source.ReadBuffer(buffer);
					if (bufferLength > 0)
					{
						// At most 6 header bytes fit in front of the chunk; a full 65536-byte read
						// gets 04 83 01 00 00, which is five bytes.
						byte[] temp = new byte[bufferLength + 6];
						int ne = SigningStream.WriteOctetStringHeader(temp, bufferLength);
						IoUtil.CopyRange(buffer, 0, temp, ne, bufferLength);
						buffer = temp;
						bufferLength += ne;
						break;
					}
					state = 3;
				}
				byte[] digest = null;
				// With hashId 0, no digest is requested and the envelope is built with null.
				if (hashId != 0)
				{
					digest = source.GetDigest();
				}
				this.BuildEnvelope(digest);
				buffer = StringHelper.q(trailer);
				bufferLength = buffer.Length;
				state = 4;
				SigningStream.Log(this.logger,1,"Signing complete","INFO");
				break;
			}
		}

		private void BuildEnvelope(byte[] digest)
		{
			// A header already exists only on the second build, and BuildSignedData uses this flag
			// to log the signing certificates instead of the hash algorithm.
			var onlyEncap = (header != null);
			EncodedBlob q = SigningStream.BuildSignedData(null, digest, chainS, durObS, attrS, hashId, this.certificates, notDetached, addTimeStamp, tsType, signatureOid, onlyEncap, this.logger);
			header = StringHelper.yV(q.I, 0, q.p);
			trailer = StringHelper.yV(q.I, q.p, q.I.Length - q.p);
		}

		private static EncodedBlob BuildSignedData(
			byte[] content,
			byte[] hashBytes,
			bool chainS,
			bool durObS,
			bool attrS,
			int hashId,
			ItemList certs,
			bool notDetached,
			bool addTimeStamp,
			int tsType,
			string signatureOid,
			bool onlyEncapCertAndCRL,
			Logger logger
		)
		{
			DigestAlgorithmIdentifier2 hai = Sgn.GetDigestAlgorithm(hashId);
			SignedData signedData = new SignedData();
			signedData.Version.I = 1;
			signedData.DigestAlgorithms.E(hai);
			signedData.ContentInfo.ContentTypeField.fsl = signatureOid;
			// BuildEnvelope always passes null here, so the data itself is not placed in the
			// envelope; it is streamed between the header and trailer instead.
			if(content==null){
				signedData.ContentInfo.ContentField.k = new BerOctetStream();
				}
			else{
				signedData.ContentInfo.ContentField.k = new BerPrimitive(content);
				}
			signedData.ContentInfo.ContentField.U(true);
			signedData.Certificates.U(durObS);
			if (!onlyEncapCertAndCRL)
			{
				SigningStream.Log(logger,1,"Using signature hash algorithm: "+hai.S.fsl+" ("+DigestHelper.r(hai.S.fsl)+")","SIGN");
			}
			ExtendedCertificatesAndCertificates chain = new ExtendedCertificatesAndCertificates();
			for(int i=0;i<certs.Count;i++){
				CertStoreSettings certificate=(CertStoreSettings)certs[i];
				if (onlyEncapCertAndCRL)
				{
					SigningStream.Log(logger,1,"Signing with certificate \"" + CertificateChainValidator2.NormalizeDn(certificate.XW()) + "\"","SIGN");
				}
				SignerInfo2 signerInfo = Sgn.GetCertificateIdentifier(certificate);
				// With durObS set, each signer's chain certificates are gathered and replace the
				// certificate set after the loop.
				if (durObS)
				{
					Sgn.AddChainCertificates(chain,certificate,signerInfo,attrS);
				}
				signedData.SignerInfos.E(Sgn.BuildSignerInfo(hashBytes,hai,chainS,signerInfo,certificate,notDetached,addTimeStamp,tsType,""));
				}
			if (durObS)
			{
				signedData.Certificates = chain;
			}
			SignedMimeVerifier.LogCertificates(logger,"SIGN",signedData);
			SignedMimeVerifier.LogSignerInfos(logger,"SIGN",signedData);
			ContentInfoDecoder sgnData = new ContentInfoDecoder();
			sgnData.ContentTypeField.fsl = "1.2.840.113549.1.7.2";
			sgnData.ContentField.k = signedData;
			EncodedBlob r = sgnData.E();
			return r;
		}

		private static int WriteOctetStringHeader(byte[] target, int length)
		{
			int pos = 0; target[pos++] = 4;
			// Uses the short form below 128. Otherwise it writes 0x80 plus the count of length
			// bytes, then those bytes big-endian, so 300 gives 04 82 01 2C.
			if (length < 128)
			{
				target[pos++] = (byte)length;
			}
			else
			{
				int byteCount = 0;
				for (int i = 0; i < 4; i++)
				{
					if ((length >> (8 * i)) != 0)
					{
						byteCount = i + 1;
					}
				}
				target[pos++] = (byte)(byteCount | 0x80);
				int remaining = byteCount;
				while (remaining-- > 0)
				{
					target[pos++] = (byte)((length >> (remaining * 8)) & 0xFF);
				}
			}
			int r = pos;
			return r;
		}

		private static void Log(Logger logger, int level, string message, string category)
		{
			// Writes only when a logger is given, its bVZ() value is at least level, and bVS() is
			// true.
			if (logger != null && logger.bVZ() >= level && logger.bVS())
			{
				logger.hN(level, message, category);
			}
		}
	}
}
