/*
 * Builds and parses two kinds of per-message tokens for a security context that a session object
 * (Xoy) and a per-message context (XoF) describe. XoK and its subclass XoD handle tokens made of
 * an Xom header, an XoT signing header, an 8-byte sequence field and a checksum, where the
 * checksum uses MD5 or an HMAC-MD5 scheme and XoD puts an 8-byte confounder and padding around the
 * payload. Xou and its subclass XoW handle tokens with a 16-byte Xov header, an optionally rotated
 * body and checksums that XoL computes for etypes 17 and 18. Each class has a build constructor
 * for outgoing data and a parse constructor for received bytes. The XoF context decides whether
 * the body goes to XoL for sealing or travels in clear with a checksum.
 */
using System;

namespace fpp230T
{
	internal abstract class XoK
	{
		public static byte[] g = new byte[8];

		/// <summary>
		/// Session that supplies the etype (m()), the checksum key (w()), the crypto helper (A())
		/// and the outgoing sequence number (k()).
		/// </summary>
		public Xoy L;

		/// <summary>
		/// Outgoing sequence number taken from session.k(); s() writes it into ejk, and only the
		/// build constructor sets it.
		/// </summary>
		protected int ejl;

		protected XoL n;

		public Xom S = null;

		public XoT a = null;

		public XoF eji = null;

		/// <summary>
		/// Token id passed by the caller of the build constructor; nothing in this file reads it
		/// back.
		/// </summary>
		public int ejj = 0;

		/// <summary>
		/// Checksum bytes: computed by s() when building, or read from the token when parsing; O()
		/// compares against it.
		/// </summary>
		public byte[] F = null;

		/// <summary>
		/// Eight-byte sequence field as written on the wire; it is produced from F and ejk, so it
		/// is only valid after F has been computed.
		/// </summary>
		public byte[] Q = null;

		/// <summary>
		/// Eight-byte sequence field in its recovered form: four bytes of sequence number followed
		/// by four filler bytes.
		/// </summary>
		public byte[] ejk = null;

		/// <summary>
		/// Copied from session.R() in the build constructor; when false, s() turns sealing off on
		/// the context before the signing header is created.
		/// </summary>
		private bool sealingEnabled = true;

		protected abstract int jv();

		/// <summary>
		/// Build constructor: it only records the session, context and sequence number, and a
		/// subclass must call s() to fill in a, F, ejk and Q.
		/// </summary>
		protected XoK(int tokenId, Xoy session, XoF context)
		{
			this.ejj = tokenId;
			this.eji = context;
			this.L = session;
			this.sealingEnabled = session.R();
			this.n = session.A();
			this.ejl = session.k();
		}

		/// <summary>
		/// Parse constructor: reads the Xom header, then the XoT signing header, then 8 bytes into
		/// Q, then the checksum into F, whose length comes from XoL.Q for the session's etype.
		/// </summary>
		protected XoK(byte[] token, Xoy session, XoF context)
		{
			this.eji = context;
			this.n = session.A();
			eKG reader = new eKG(token);
			this.S = new Xom(reader);
			if (!this.sealingEnabled)
			{
				context.E(false);
			}
			this.a = new XoT(reader, context);
			this.Q = reader.Sl(8);
			this.F = reader.Sl(XoL.Q(session.m()));
		}

		/// <summary>
		/// Serialises the header, the signing header, Q and F in that order; the Xom length covers
		/// the fixed part X() plus the subclass body jv().
		/// </summary>
		public void E(eKX writer)
		{
			Xom header = new Xom(this.X() + this.jv());
			// The signing header is rebuilt here from the current context rather than reusing the
			// parsed one.
			this.a = new XoT(513, this.eji, this.n);
			header.B(writer);
			this.a.J(writer);
			writer.SD(this.Q);
			writer.SD(this.F);
		}

		/// <summary>
		/// Fixed size after the Xom header: 16 bytes, made up of 8 for the signing header and 8 for
		/// Q, plus the checksum length for the etype. For example, a 12-byte checksum gives 28.
		/// </summary>
		protected int X()
		{
			int result = 16 + XoL.Q(this.L.m());
			return result;
		}

		/// <summary>
		/// Returns the sequence number held in the first four bytes of ejk; ejk must already have
		/// been filled by O() or s(). The eKp call that reads it depends on whether the etype is
		/// 23.
		/// </summary>
		public int t()
		{
			int sequence = 0;
			int result;
			if (this.L.m() == 23)
			{
				sequence = (int)eKp.w(this.ejk, 0);
			}
			else
			{
				sequence = eKp.X(this.ejk, 0);
			}
			result = sequence;
			return result;
		}

		/// <summary>
		/// Verifies a received token: it recomputes the checksum over the signing header,
		/// confounder, data and padding, throws if that differs from F, and then recovers ejk from
		/// Q using the checksum.
		/// </summary>
		protected bool O(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			byte[] checksum = this.ComputeChecksum(confounder, data, offset, length, padding);
			if (!XoL.k(checksum, this.F))
			{
				throw new System.ArgumentException("GSS Checksum verify failed.");
			}
			this.ejk = this.n.A(checksum, this.Q, 0, 8);
			// Returns true only when bytes 4 to 7 of the recovered sequence field are all 255; any
			// other filler counts as a corrupt sequence field.
			byte filler = 255;
			return !(this.ejk[4] != filler || this.ejk[5] != filler || this.ejk[6] != filler || this.ejk[7] != filler);
		}

		/// <summary>
		/// Signing step for outgoing tokens. The order matters: the signing header must exist
		/// before the checksum, and the checksum F must exist before Q, because Q is derived from F
		/// and ejk.
		/// </summary>
		protected void s(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			this.eji.s(0);
			if (!this.sealingEnabled)
			{
				this.eji.E(false);
			}
			this.a = new XoT(513, this.eji, this.n);
			this.F = this.ComputeChecksum(confounder, data, offset, length, padding);
			this.ejk = new byte[8];
			if (this.L.m() == 23)
			{
				eKe.G(this.ejk, 0, this.ejl);
			}
			else
			{
				eKe.m(this.ejk, 0, this.ejl);
			}
			this.Q = this.n.k(this.F, this.ejk, 0, 8);
		}

		/// <summary>
		/// Checksum input is the signing header's bytes, followed by the confounder when one is
		/// given. Data and padding go to ComputeChecksumByAlgorithm separately so they need not be
		/// copied again.
		/// </summary>
		private byte[] ComputeChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
		{
			byte[] headerBytes = this.a.ejh;
			byte[] prefix = confounder;
			byte[] combined = headerBytes;
			if (prefix != null)
			{
				combined = new byte[headerBytes.Length + prefix.Length];
				eGv.d(headerBytes, 0, combined, 0, headerBytes.Length);
				eGv.d(prefix, 0, combined, headerBytes.Length, prefix.Length);
			}
			return this.ComputeChecksumByAlgorithm(this.a.K, combined, padding, data, offset, length, this.a.l);
		}

		/// <summary>
		/// Picks the checksum scheme from the signing header's algorithm value. 0 hashes header,
		/// data and trailer with MD5. 512 and 1024 are rejected with their value shown through
		/// yW.Lb. 4352 uses ComputeRc4HmacChecksum and keeps the first 8 bytes. Any other value
		/// throws.
		/// </summary>
		private byte[] ComputeChecksumByAlgorithm(int algorithm, byte[] header, byte[] trailer, byte[] data, int offset, int length, int sealAlgorithm)
		{
			byte[] result;
			switch (algorithm)
			{
			case 0:
			{
				eKX writer = new eKX();
				writer.SD(header);
				writer.Wf(data, offset, length);
				if (trailer != null)
				{
					writer.SD(trailer);
				}
				data = Fe.c("MD5", writer.ap());
				length = data.Length;
				trailer = null;
				header = null;
				result = data;
				break;
			}
			case 512:
			case 1024:
			{
				eKX algorithmWriter = new eKX();
				algorithmWriter.SW(algorithm);
				throw new System.ArgumentException("Deprecate encrypt type. (SGN ALG [" + yW.Lb(algorithmWriter.ap()) + "])");
			}
			// The data is copied into one buffer only when a header or trailer has to be joined to
			// it; otherwise the caller's array is hashed in place from offset.
			case 4352:
			{
				int totalLength;
				int start;
				byte[] input;
				if (header == null && trailer == null)
				{
					input = data;
					totalLength = length;
					start = offset;
				}
				else
				{
					totalLength = ((header != null) ? header.Length : 0) + length + ((trailer != null) ? trailer.Length : 0);
					input = new byte[totalLength];
					int position = 0;
					if (header != null)
					{
						eGv.d(header, 0, input, 0, header.Length);
						position = header.Length;
					}
					eGv.d(data, offset, input, position, length);
					position += length;
					if (trailer != null)
					{
						eGv.d(trailer, 0, input, position, trailer.Length);
					}
					start = 0;
				}
				// Key usage is 23, or 15 when the seal algorithm is 257; MapKeyUsage then turns 23
				// into 13 before it is hashed.
				int keyUsage = 23;
				if (sealAlgorithm == 257)
				{
					keyUsage = 15;
				}
				byte[] digest = this.ComputeRc4HmacChecksum(this.L.w(), keyUsage, input, start, totalLength);
				byte[] checksum = new byte[8];
				eGv.d(digest, 0, checksum, 0, checksum.Length);
				result = checksum;
				break;
			}
			default:
				throw new System.ArgumentException("Unsupported signing algorithm: " + algorithm);
			}
			return result;
		}

		/// <summary>
		/// Two-stage HMAC-MD5. A signing key is derived by HMAC over the ASCII label "signaturekey"
		/// plus one trailing zero byte. Then MD5 is taken over the 4 usage bytes followed by the
		/// data, and that digest is HMACed with the signing key. The label array is one byte longer
		/// than the label and its last byte is never written, so it stays zero.
		/// </summary>
		private byte[] ComputeRc4HmacChecksum(byte[] key, int keyUsage, byte[] data, int offset, int length)
		{
			byte[] signingKey = null;
			try
			{
				byte[] label = yW.SH("signaturekey");
				byte[] labelWithNull = new byte[label.Length + 1];
				eGv.d(label, 0, labelWithNull, 0, label.Length);
				signingKey = Qh.MM("HMACMD5", key, labelWithNull);
			}
			catch (System.Exception innerException)
			{
				System.ArgumentException ex = new System.ArgumentException("Calculate rc4hmac Checkum Failed!", innerException);
				throw ex;
			}
			byte[] usageBytes = this.GetUsageBytes(keyUsage);
			eKX writer = new eKX();
			writer.SD(usageBytes);
			writer.Wf(data, offset, length);
			byte[] message = writer.ap();
			byte[] messageDigest = Fe.c("MD5", message);
			byte[] mac = Qh.MM("HMACMD5", signingKey, messageDigest);
			byte[] result;
			// A result longer than 16 bytes is cut to 16, and a shorter one is an error; callers
			// here keep only the first 8 bytes.
			if (mac.Length == 16)
			{
				result = mac;
			}
			else
			{
				if (mac.Length > 16)
				{
					byte[] truncated = new byte[16];
					eGv.d(mac, 0, truncated, 0, truncated.Length);
					result = truncated;
				}
				else
				{
					throw new System.ArgumentException(string.Concat(new object[]
					{
						"rc4hmac: checksum size too short: ",
						mac.Length,
						"; expecting : 16"
					}));
				}
			}
			return result;
		}

		/// <summary>
		/// Little-endian encoding of the mapped usage. For example, 13 becomes {13, 0, 0, 0}.
		/// </summary>
		private byte[] GetUsageBytes(int keyUsage)
		{
			int value = this.MapKeyUsage(keyUsage);
			byte[] bytes = new byte[4];
			bytes[0] = (byte)(value & 255);
			bytes[1] = (byte)(value >> 8 & 255);
			bytes[2] = (byte)(value >> 16 & 255);
			bytes[3] = (byte)(value >> 24 & 255);
			return bytes;
		}

		/// <summary>
		/// Remaps key usage: 3 and 9 become 8, 23 becomes 13, and all other values pass through
		/// unchanged.
		/// </summary>
		private int MapKeyUsage(int keyUsage)
		{
			int result;
			switch (keyUsage)
			{
			case 3:
				result = 8;
				break;
			case 9:
				result = 8;
				break;
			case 23:
				result = 13;
				break;
			default:
				result = keyUsage;
				break;
			}
			return result;
		}
	}

    internal class XoD : XoK
    {
        /// <summary>
        /// Build constructor: an 8-byte confounder from Fe.Q, then padding chosen for the payload
        /// length. The body length is 8 + length + padding, and signing runs last, once all inputs
        /// are set.
        /// </summary>
        public XoD(int tokenId, byte[] data, int offset, int length, Xoy session, XoF context) : base(tokenId, session, context)
        {
            this.e = Fe.Q(8);
            this.b = this.GetPadding(length);
            this.dataLength = this.e.Length + length + this.b.Length;
            this.dataOffset = offset;
            this.payloadLength = length;
            this.t = data;
            this.L = session;
            this.eji = context;
            this.s(this.e, this.t, offset, length, this.b);
        }

        /// <summary>
        /// Parse constructor: the body length is the Xom length minus the fixed part X(). The raw
        /// token is kept so that J() can find the body.
        /// </summary>
        public XoD(byte[] token, Xoy session, XoF context) : base(token, session, context)
        {
            this.L = session;
            this.eji = context;
            this.w = token;
            this.dataLength = this.S.Q() - this.X();
        }

        /// <summary>
        /// Unwraps a parsed token. It checks that the body is at least 8 bytes and fits inside the
        /// token. It then either passes the body to XoL (sealed) or reads the confounder, padding
        /// and data directly. Finally it verifies the checksum and sequence filler and returns only
        /// the payload.
        /// </summary>
        public byte[] J()
        {
            int dataStart = this.S.J() + this.X();
            if (this.dataLength < 8 || dataStart < 0 || dataStart > this.w.Length - this.dataLength)
            {
                throw new System.ArgumentException("Defective Wrap token length!");
            }
            byte[] buffer = new byte[this.dataLength];
            this.e = new byte[8];
            if (this.eji.t())
            {
                this.n.w(this, this.w, dataStart, this.dataLength, buffer, 0);
            }
            else
            {
                eGv.d(this.w, dataStart, this.e, 0, 8);
                // The last body byte gives the padding length. Values above 8 are reduced mod 8,
                // so 9 becomes 1, and the padding must still fit after the 8-byte confounder.
                int padLength = (int)this.w[dataStart + this.dataLength - 1];
                if (padLength < 0)
                {
                    padLength = 0;
                }
                if (padLength > 8)
                {
                    padLength %= 8;
                }
                if (this.dataLength - 8 - padLength < 0)
                {
                    throw new System.ArgumentException("Defective Wrap token padding!");
                }
                this.b = XoD.g[padLength];
                eGv.d(this.w, dataStart + 8, buffer, 0, this.dataLength - 8 - padLength);
            }
            // Padding is passed separately from the payload, so the data length excludes both the
            // confounder and the padding.
            bool valid = this.O(this.e, buffer, 0, this.dataLength - 8 - this.b.Length, this.b);
            if (!valid)
            {
                throw new System.ArgumentException("Corrupt checksum or sequence number in Wrap token");
            }
            byte[] payload = new byte[this.dataLength - this.e.Length - this.b.Length];
            eGv.d(buffer, 0, payload, 0, payload.Length);
            return payload;
        }

        public byte[] E()
        {
            eKX writer = new eKX();
            this.R(writer);
            byte[] result = writer.ap();
            return result;
        }

        /// <summary>
        /// Writes the header and then the body: in clear as confounder, payload and padding, or
        /// through XoL's T when the context is sealed.
        /// </summary>
        public void R(eKX writer)
        {
            this.E(writer);
            bool sealedData = this.eji.t();
            if (!sealedData)
            {
                writer.SD(this.e);
                writer.Wf(this.t, this.dataOffset, this.payloadLength);
                writer.SD(this.b);
            }
            else
            {
                this.n.T(this, this.e, this.t, this.dataOffset, this.payloadLength, this.b, writer);
            }
        }

        protected override int jv()
        {
            int result = this.dataLength;
            return result;
        }

        /// <summary>
        /// Padding length is always 1 when the etype is 23. Otherwise it is 8 - length % 8, which
        /// lies in 1..8. For example, length 13 gives 3 bytes {3,3,3}, and length 16 gives eight
        /// bytes of 8.
        /// </summary>
        private byte[] GetPadding(int length)
        {
            int padLength = 0;
            if (this.L.m() == 23)
            {
                padLength = 1;
            }
            else
            {
                padLength = length % 8;
                padLength = 8 - padLength;
            }
            byte[] result = XoD.g[padLength];
            return result;
        }

        /// <summary>
        /// Padding table: entry k holds k bytes, each equal to k, and entry 0 is null. Build and
        /// parse both index it by padding length.
        /// </summary>
        public static byte[][] g = new byte[][]
        {
            null,
            new byte[]
            {
                1
            },
            new byte[]
            {
                2,
                2
            },
            new byte[]
            {
                3,
                3,
                3
            },
            new byte[]
            {
                4,
                4,
                4,
                4
            },
            new byte[]
            {
                5,
                5,
                5,
                5,
                5
            },
            new byte[]
            {
                6,
                6,
                6,
                6,
                6,
                6
            },
            new byte[]
            {
                7,
                7,
                7,
                7,
                7,
                7,
                7
            },
            new byte[]
            {
                8,
                8,
                8,
                8,
                8,
                8,
                8,
                8
            }
        };

        /// <summary>
        /// Raw received token; it is set only by the parse constructor.
        /// </summary>
        public byte[] w = null;

        /// <summary>
        /// Caller's payload array for outgoing tokens; it is read from dataOffset for payloadLength
        /// bytes when serialising.
        /// </summary>
        public byte[] t = null;

        public byte[] e = null;

        public byte[] b = null;

        private int dataLength = 0;

        private int dataOffset = 0;

        private int payloadLength = 0;
    }

    /// <summary>
    /// The 16-byte header of the second token kind. The build constructor sets the token id, flags,
    /// filler and a sequence number at offset 12. The parse constructor validates those bytes and
    /// pushes values it reads into the owning Xou.
    /// </summary>
    internal class Xov
    {
        public int v;
        public byte[] g;

        public Xov(int tokenId, bool isSealed, Xou owner)
        {
            this.v = tokenId;
            this.g = new byte[16];
            eKe.N(this.g, 0, this.v);
            // Byte 2 carries the sealed bit (2); the acceptor bit (1) is left clear when building.
            int flags = isSealed ? 2 : 0;
            this.g[2] = (byte)flags;
            this.g[3] = byte.MaxValue;
            // For token 1284, bytes 4 to 7 start at zero and are later overwritten with the
            // checksum length. For 1028 they are all 255.
            if (this.v == 1284)
            {
                this.g[4] = 0;
                this.g[5] = 0;
                this.g[6] = 0;
                this.g[7] = 0;
            }
            else
            {
                if (this.v == 1028)
                {
                    for (int i = 4; i < 8; i++)
                    {
                        this.g[i] = byte.MaxValue;
                    }
                }
            }
            eKe.G(this.g, 12, owner.v);
        }

        /// <summary>
        /// Parsing requires the acceptor bit in byte 2 to be set. The sealed bit is honoured only
        /// for token 1284. For 1284 byte 3 must be 255, and bytes 4 and 6 supply owner.b and
        /// owner.n.
        /// </summary>
        public Xov(eKG reader, Xou owner)
        {
            this.g = reader.Sl(16);
            this.v = eKp.U(this.g, 0);
            int acceptorFlag = 1;
            int sentByAcceptor = (int)(this.g[2] & 1);
            if (sentByAcceptor != acceptorFlag)
            {
                throw new System.ArgumentException("GSS Wrap Token Acceptor Flag Error!");
            }
            int sealedFlag = (int)(this.g[2] & 2);
            if (sealedFlag == 2 && this.v == 1284)
            {
                // Side effect: the owner's context is switched to sealed or unsealed to match the
                // received flag, before Xou checks context.t().
                owner.ejp.E(true);
            }
            else
            {
                owner.ejp.E(false);
            }
            if (this.v == 1284)
            {
                if (((int)this.g[3] & 255) != 255)
                {
                    throw new System.ArgumentException("GSS Wrap Token Defective Token Filler!");
                }
                owner.b = (int)eKp.U(this.g, 4);
                owner.n = (int)eKp.U(this.g, 6);
            }
            owner.ejp.s(0);
            owner.v = (int)eKp.w(this.g, 12);
        }

        public void R(eKX writer)
        {
            writer.SD(this.g);
        }
    }

    /// <summary>
    /// State of the second token kind, shared with Xov and XoW. The header fills b (expected
    /// checksum length), n (rotation count) and v (sequence number); ejq holds the body, u the
    /// checksum, and x the key usage.
    /// </summary>
    internal class Xou
	{
		public Xoy Y;

        public XoL C;

        public int a;

        public int v;

		public byte[] ejq;

		public int H;

		public byte[] u;

		public XoF ejp = null;

		protected Xov K = null;

		public int x = 0;

		public int b = 0;

		public int n = 0;

		/// <summary>
		/// Build constructor: records the token id, session and crypto helper, and takes the
		/// sequence number from session.k(), which Xov writes at offset 12.
		/// </summary>
		public Xou(int tokenId, Xoy session, XoF context)
		{
			this.a = tokenId;
			this.Y = session;
			this.ejp = context;
            this.C = session.A();
			this.v = session.k();
		}

		/// <summary>
		/// Parse constructor: accepts only token 1284, with key usage 22. It reads H body bytes,
		/// undoes the rotation, and in clear mode takes the trailing checksum and requires its
		/// length to equal b.
		/// </summary>
		public Xou(byte[] token, Xoy session, XoF context)
		{
			this.Y = session;
			this.ejp = context;
            this.C = session.A();
			eKG reader = new eKG(token);
			this.K = new Xov(reader, this);
			this.a = this.K.v;
			if (this.a == 1284)
			{
				this.x = 22;
			}
			else
			{
				throw new System.ArgumentException(string.Concat(new object[]
				{
					"Unsupported Token (",
					this.a,
					")."
				}));
			}
			this.H = reader.aY();
			if (this.H <= 0 || this.H > token.Length)
			{
				throw new System.ArgumentException(string.Concat(Xoy.N(this.a), " : length incorrect!"));
			}
			this.ejq = reader.Sl(this.H);
			this.RotateData();
			if (!context.t())
			{
				int checksumLength = XoL.Q(session.m());
				if (checksumLength > this.H)
				{
					throw new System.ArgumentException(string.Concat(Xoy.N(this.a), " : length incorrect!"));
				}
				this.u = new byte[checksumLength];
				eGv.d(this.ejq, this.H - checksumLength, this.u, 0, checksumLength);
				if (checksumLength != this.b)
				{
					throw new System.ArgumentException(string.Concat(Xoy.N(this.a), " : EC incorrect!"));
				}
			}
		}

		/// <summary>
		/// Left-rotates the body by n mod H. For example, with H = 10 and n = 3 the result is bytes
		/// 3..9 followed by bytes 0..2. A rotation that is a multiple of H leaves the body as it
		/// is.
		/// </summary>
		private void RotateData()
		{
			if (this.n % this.H != 0)
			{
				this.n %= this.H;
				byte[] rotated = new byte[this.H];
				eGv.d(this.ejq, this.n, rotated, 0, this.H - this.n);
				eGv.d(this.ejq, 0, rotated, this.H - this.n, this.n);
				this.ejq = rotated;
			}
		}

		/// <summary>
		/// Verifies a clear body by recomputing the checksum with the parsed header and comparing
		/// it with u.
		/// </summary>
		protected bool m(byte[] data, int offset, int length)
		{
			byte[] checksum = this.ComputeTokenChecksum(data, offset, length);
			return XoL.k(checksum, this.u);
		}

		/// <summary>
		/// Builds the header for an outgoing token with key usage 24. In clear mode it computes the
		/// checksum and stores its length big-endian in bytes 4 and 5, so a length of 12 gives
		/// bytes 0 and 12.
		/// </summary>
		protected void m(byte[] data, int offset, int length, XoF context)
		{
			this.ejp.s(0);
			this.K = new Xov(this.a, context.t(), this);
			this.x = 24;
			if (!context.t())
			{
				this.u = this.ComputeTokenChecksum(data, offset, length);
				this.K.g[4] = (byte)(this.u.Length >> 8);
				this.K.g[5] = (byte)this.u.Length;
			}
		}

		private byte[] ComputeTokenChecksum(byte[] data, int offset, int length)
		{
			// For unsealed 1284 tokens, bytes 4 to 7 are zeroed before checksumming. This is why
			// the builder can write the length afterwards and the verifier gets the same input
			// from a received header.
			int sealedFlag = (int)(this.K.g[2] & 2);
			if (sealedFlag == 0 && this.a == 1284)
			{
				this.K.g[4] = (this.K.g[5] = (this.K.g[6] = (this.K.g[7] = 0)));
			}
			return this.ComputeChecksum(this.K.g, data, offset, length, this.x);
		}

		/// <summary>
		/// The checksum input is the data followed by the header, not the header first. Only etypes
		/// 17 and 18 are handled, and XoL.m computes the checksum with the session key.
		/// </summary>
		private byte[] ComputeChecksum(byte[] header, byte[] data, int offset, int length, int keyUsage)
		{
			int totalLength = ((header != null) ? header.Length : 0) + length;
			byte[] input = new byte[totalLength];
			eGv.d(data, offset, input, 0, length);
			if (header != null)
			{
				eGv.d(header, 0, input, length, header.Length);
			}
            byte[] result;
			switch (this.Y.m())
			{
			case 17:
			case 18:
				result = this.C.m(this.Y.w(), keyUsage, input, 0, totalLength);
				break;
			default:
				throw new System.ArgumentException("Unsupported etype: " + this.Y.m());
			}
			return result;
		}
	}

    internal class XoW : Xou
    {
        private byte[] confounder = null;

        /// <summary>
        /// Build constructor: a 16-byte confounder is prepared, and sealing is turned off when
        /// session.R() is false. The body is then either data followed by the checksum, or XoL's
        /// sealed output built from the confounder, header and data.
        /// </summary>
        public XoW(int tokenId, byte[] data, int offset, int length, Xoy session, XoF context) : base(tokenId, session, context)
        {
            this.confounder = Fe.Q(16);
            if (!session.R())
            {
                context.E(false);
            }
            this.m(data, offset, length, context);
            if (!context.t())
            {
                this.ejq = new byte[length + this.u.Length];
                eGv.d(data, offset, this.ejq, 0, length);
                eGv.d(this.u, 0, this.ejq, length, this.u.Length);
            }
            else
            {
                this.ejq = this.C.t(this.confounder, this.K.g, data, offset, length, this.x);
            }
        }

        public XoW(byte[] token, Xoy session, XoF context) : base(token, session, context)
        {
        }

        /// <summary>
        /// Returns the unwrapped payload, trimmed to the length that UnwrapInto reports.
        /// </summary>
        public byte[] F()
        {
            byte[] buffer = new byte[this.H];
            int length = this.UnwrapInto(buffer, 0);
            byte[] payload = new byte[length];
            eGv.d(buffer, 0, payload, 0, length);
            return payload;
        }

        public byte[] Q()
        {
            eKX writer = new eKX();
            this.s(writer);
            byte[] result = writer.ap();
            return result;
        }

        /// <summary>
        /// In sealed mode the body must hold at least 16 + 16 + checksum length bytes, and the
        /// payload is what remains; for example, H = 60 with a 12-byte checksum gives 16 bytes. In
        /// clear mode the payload is H minus the trailing checksum, and it is copied before the
        /// checksum is verified.
        /// </summary>
        private int UnwrapInto(byte[] output, int offset)
        {
            int result;
            if (this.ejp.t())
            {
                if (this.H < 16 + 16 + XoL.Q(this.Y.m()))
                {
                    throw new System.ArgumentException("Defective Wrap token length!");
                }
                this.C.R(this, this.ejq, 0, this.ejq.Length, output, offset, this.x);
                result = (this.H - 16 - 16 - XoL.Q(this.Y.m()));
            }
            else
            {
                int length = this.H - XoL.Q(this.Y.m());
                eGv.d(this.ejq, 0, output, offset, length);
                if (!this.m(output, offset, length))
                {
                    throw new System.ArgumentException("Corrupt checksum in Wrap token");
                }
                result = length;
            }
            return result;
        }

        /// <summary>
        /// Serialises the 16-byte header followed by the body exactly as held in ejq.
        /// </summary>
        public void s(eKX writer)
        {
            this.K.R(writer);
            writer.SD(this.ejq);
        }
    }
}
