/*
 * Stores a signature header's version, signature type, hash and public-key algorithms and a nested
 * flag, and serializes them in one of two layouts chosen by version. Version 3 carries a key ID.
 * Version 6 carries a salt, whose length must match the hash algorithm, and a 32-octet
 * fingerprint. ReadBody accepts only versions 3 and 6, but WriteBody uses the version 6 layout for
 * any version other than 3. Setters call Y only when the new value differs from the stored one,
 * and each getter calls k first.
 */
using System;

namespace QueryRewriting
{
	internal sealed class OnePassSignaturePacket : Failure {
		private int nVersion;
		private int nSigType;
		private int nPubKeyAlg;
		private int nHashAlg;
		private bool bNested;
		private TextBuffer bufKeyId = new TextBuffer();
		private ByteBuffer bufSalt = new ByteBuffer();
		private TextBuffer bufFingerprint = new TextBuffer();

		//Construct
		public OnePassSignaturePacket() {
			// These defaults select the version 3 layout, so a key ID must be set before
			// WriteBody, or it throws 114.
			k(4);
			nVersion = 3;
			nSigType = 0;
			nPubKeyAlg = 1;
			nHashAlg = 2;
			bNested = false;
		}

		//Properties
		public int GetVersion() {
			k();
			int nAns = nVersion;
			return nAns;
		}
		public void SetVersion(int pnVersion) {
			if (this.nVersion != pnVersion) {
				this.nVersion = pnVersion;
				Y();
			}
		}
		public int GetSignatureType() {
			k();
			int nAns = nSigType;
			return nAns;
		}
		/// <summary>
		/// Signature type.
		/// </summary>
		public void SetSignatureType(int pnSigType) {
			if (this.nSigType != pnSigType) {
				this.nSigType = pnSigType;
				Y();
			}
		}
		public int GetPublicKeyAlgorithm() {
			k();
			int nAns = nPubKeyAlg;
			return nAns;
		}
		/// <summary>
		/// Public-key algorithm.
		/// </summary>
		public void SetPublicKeyAlgorithm(int pnPubKeyAlg) {
			if (this.nPubKeyAlg != pnPubKeyAlg) {
				this.nPubKeyAlg = pnPubKeyAlg;
				Y();
			}
		}
		public int GetHashAlgorithm() {
			k();
			int nAns = nHashAlg;
			return nAns;
		}
		/// <summary>
		/// Hash algorithm.
		/// </summary>
		public void SetHashAlgorithm(int pnHashAlg) {
			if (this.nHashAlg != pnHashAlg) {
				this.nHashAlg = pnHashAlg;
				Y();
			}
		}
		public byte[] GetKeyId() {
			k();
			byte[] byteAns = bufKeyId.M();
			return byteAns;
		}	
		/// <summary>
		/// 8 octets of the issuer's key ID.
		/// </summary>
		public void SetKeyId(byte[] pbByteValue, int pnValueLen) {
			// Equal content is skipped, so setting the same ID again does not call Y.
			if (!bufKeyId.E(pbByteValue, pnValueLen)) {
				bufKeyId.k(pbByteValue, pnValueLen);
				Y();
			}					
		}
		/// <summary>
		/// Fingerprint
		/// </summary>
		public void SetFingerprint(byte[] pbByteValue, int pnValueLen) {
			if (!bufFingerprint.E(pbByteValue, pnValueLen)) {
				bufFingerprint.k(pbByteValue, pnValueLen);
				Y();
			}
		}
		public byte[] GetSalt() {
			k();
			byte[] byteAns = bufSalt.u();
			return byteAns;
		}
		/// <summary>
		/// Salt
		/// </summary>
		public void SetSalt(byte[] pbByteStream, int pnValueLen) {
            if (!bufSalt.i(pbByteStream, pnValueLen))
            {
                bufSalt.G(pbByteStream, pnValueLen);
                Y();
            }
		}
		public bool IsNested() {
			k();
			bool bAns = bNested;
			return bAns;
		}
		/// <summary>
		/// 0 for a nested signature; non-zero for the last one-pass
		/// </summary>
		public void SetNested(bool pbNested) {
			if (bNested != pbNested) {
				bNested = pbNested;
				Y();
			}			
		}

		//Overrides
		protected internal override void WriteBody(TextBuffer pBuffer) {
			Failure.v(pBuffer, nVersion, 1);
			Failure.v(pBuffer, nSigType, 1);
			Failure.v(pBuffer, nHashAlg, 1);
			Failure.v(pBuffer, nPubKeyAlg, 1);
			if (nVersion == 3) {
				//8 octets of the issuer's key ID.
				if (bufKeyId.q() <= 0) {
					throw new As4Exception(114, CryptoUtil.iK(114));	
				}
				Failure.N(pBuffer, bufKeyId.M(), bufKeyId.q());
			} else {//V6
				// A stored salt of the wrong length, for example none yet, is reset and passed to
				// CryptoUtil.x with the required length before its length byte and bytes are
				// written.
				int nSaltLength = CryptoUtil.ix(nHashAlg);
				if (bufSalt.D() != nSaltLength) {
					bufSalt.G();
					CryptoUtil.x(bufSalt, nSaltLength);
				}
				Failure.v(pBuffer, nSaltLength, 1);
				pBuffer.F(bufSalt.u(), nSaltLength);
				// The fingerprint must be exactly 32 bytes and has no default, so SetFingerprint
				// must be called before a version 6 write.
				if (bufFingerprint.q() != 0x20) {//32 octets
					throw new As4Exception(114, CryptoUtil.iK(114));	
				}
				pBuffer.F(bufFingerprint.M(), bufFingerprint.q());
			}
			// The flag is stored inverted: a nested packet writes 0, and the last one writes 1.
			Failure.v(pBuffer, (bNested) ? 0 : 1, 1);
		}
	    protected internal override void ReadBody() {
			nVersion = base.F(1);
			if (nVersion != 3 && nVersion != 6) {
				throw new As4Exception(108, "Unsupport version of One-Pass Signature Packet.");
			}
			nSigType = base.F(1);
			nHashAlg = base.F(1);
			nPubKeyAlg = base.F(1);
			if (nVersion == 6) {
				int nBufSaltLength = base.F(1);
				// The salt length byte is checked against the hash algorithm before any salt is
				// read, so a mismatch throws 105 without consuming the salt.
				if (CryptoUtil.ix(nHashAlg) != nBufSaltLength) {
					throw new As4Exception(105, "Invalid packet. The salt size MUST match the value defined for the hash algorithm.");
				}
				bufSalt.G();
				r(bufSalt, nBufSaltLength);
				bufFingerprint.v();
				base.s(bufFingerprint, 32);
			} else {
				bufKeyId.v();
				j(bufKeyId);
			}
			// Reverse of WriteBody: a 0 byte means nested, and any other value means last.
			bNested = (base.F(1) == 0);
		}

		public override string ToString() {
			base.ToString();
			M.B("\r\n\tVersion: ");
			M.N(GetVersion());
			M.B("\r\n\tSignature Type: ");
			M.N(GetSignatureType());
			M.B(", ");
			M.B(CryptoUtil.iB(GetSignatureType()));
			M.B("\r\n\tHash Algorithm: ");
			M.B(CryptoUtil.NV(GetHashAlgorithm()));
			M.B("\r\n\tPublic-key Algorithm: ");
			M.B(CryptoUtil.NG(GetPublicKeyAlgorithm()));
			if (nVersion == 3) {
				M.B("\r\n\tKeyId: ");
				// Exactly 8 key ID bytes are printed, whatever length is stored.
				CryptoUtil.iS(GetKeyId(), 8, M);
			} else {
				M.B("\r\n\tSalt: ");
				CryptoUtil.iS(bufSalt.u(), bufSalt.D(), M);
				M.B("\r\n\tFingerprint: ");
				CryptoUtil.iS(bufFingerprint.M(), bufFingerprint.q(), M);
			}
			M.B("\r\n\tNested: ");
			M.B((IsNested()) ? "True" : "False");
			string sAns;
			sAns = M.L();
			return sAns;
		}
		public static byte[] GenerateSalt(int pnHashAlgo)
		{
			// Uses the same hash-to-salt-length lookup that WriteBody and ReadBody enforce, so the
			// result fits SetSalt.
			int nSaltSize = CryptoUtil.ix(pnHashAlgo);
			byte[] ans = Platform.HG(nSaltSize);
			return ans;
		}
	}
}
