/*
 * Builds Digest-style authentication replies from a server challenge. The first non-empty
 * ParseChallenge call reads realm, nonce, opaque, algorithm, qop and charset, and may create a
 * client nonce; the second call reads only rspauth. ComputeResponse then hashes the user, realm
 * and password together with those stored values into a comma-separated directive string. Every
 * hash goes through one static BerBuffer, so each digest or MAC runs its calls on that buffer
 * under a lock on it. ParseChallenge must run before ComputeResponse, because the response reads
 * the realm, nonce, qop and client nonce set by the first phase.
 */
#pragma warning disable

namespace DataProvider
{
        using System;

	/// <summary>
	/// This class provides the ability to sign requests and validate
	/// responses that utilize the Digest authentication protocol as defined in
	/// RFC 2617.
	/// </summary>
        internal sealed class DigestAuthenticator : DigestAuthBase
        {
		/// <summary>
		/// Phase counter: at 1 the next ParseChallenge stores the challenge fields, and at 2 it
		/// stores rspauth. It rises after each non-empty call, so a third call parses its input but
		/// stores nothing.
		/// </summary>
		private int phaseNumber_Renamed = 1;

		/// <summary>
		/// Separator byte placed between the fields of every hashed string and between the hashes
		/// in the final response.
		/// </summary>
		private static byte[] COLON = new byte[]{(byte)58};

		private string @method = "AUTHENTICATE";
		private string digestUri = "";
		private string realm = "";
		private string nonce = "";
		private string opaque = "";
		private string algorithm = "MD5";
		private string qop = "";
		private string clientNonce = "";
		private string charset = "utf-8";
		/// <summary>
		/// Shared by all instances and created once in the static constructor. Its calls keep state
		/// between them, so callers must hold its lock for a whole sequence.
		/// </summary>
		private static BerBuffer hashFunc = null;
		/// <summary>
		/// Nonce count. SetChallenge resets it to 1, and each ComputeResponse post-increments it,
		/// so successive responses use 1, 2, 3 and so on.
		/// </summary>
		private int nc = 1;
		/// <summary>
		/// Added to the A2 string only when qop is auth-int or auth-conf.
		/// </summary>
		private string hashedEntityBody = "00000000000000000000000000000000";
		private string rspauth = "";

		static DigestAuthenticator()
		{
			hashFunc = new BerBuffer(null, new object());
			hashFunc.KL(false);
		}

		private static string makeTextDigestHexString(int algtype, string preHash, string encoding)
		{
			byte[] enc = StringHelper.sk(preHash, encoding);
			string @string = makeDigestHexString(algtype, enc, encoding);
			return @string;
		}

		private static string makeDigestHexString(int algtype, byte[] buf, string encoding)
		{
			buf = makeDigest(algtype, buf);
			string @string = StringHelper.sT(buf, encoding);
			return @string;
		}

		/// <summary>
		/// Uses the Enter(ref tookLock) pattern so that Exit runs only if the lock was actually
		/// taken. Another thread's calls must not interleave with this select, feed and finish
		/// sequence on the shared buffer.
		/// </summary>
		private static byte[] makeDigest(int algtype, byte[] buf)
		{
			bool tookLock = false;
			byte[] b;

			BerBuffer aj = hashFunc;
			try
			{
				System.Threading.Monitor.Enter(aj,ref tookLock);

				hashFunc.m(algtype); // index of hash function
				hashFunc.I(buf);
				hashFunc.Ky(1); // 1 for digest, 2 for mac
				b = hashFunc.beJ();
			} finally {
				if (tookLock)
					System.Threading.Monitor.Exit(aj);
			}

			return b;
		}

		private static string makeMacHexString(int algtype, byte[] buf, string encoding)
		{
			buf = makeMac(algtype, buf);
			string @string = StringHelper.sT(buf, encoding);
			return @string;
		}

		/// <summary>
		/// Same locking rule as makeDigest; the lock statement holds hashFunc across all four
		/// calls.
		/// </summary>
		private static byte[] makeMac(int algtype, byte[] buf)
		{
			byte[] b;

			lock (hashFunc) {
				hashFunc.m(algtype); // index of hash function
				hashFunc.C(buf);
				hashFunc.Ky(2); // 1 for digest, 2 for mac
				b = hashFunc.beM();
			}

			return b;
		}

		private static byte[] encodeHash(byte[] buf)
		{
			byte[] hash = makeMac(8, buf);
			return hash;
		}

		private static byte[] computeMac(int algtype, byte[] b)
		{
			byte[] buf = makeMac(algtype, b);
			return buf;
		}


		public string GetServerAuth()
		{
			string serverAuth = this.rspauth;
			return serverAuth;
		}

		/// <summary>
		/// Stores the value as the client nonce and restarts the count at 1. A value starting with
		/// "*" is kept by ParseChallenge, and ComputeResponse strips the "*" before use.
		/// </summary>
		public void SetChallenge(string digest)
		{
			this.clientNonce = digest;
			this.nc = 1;
		}

		public void SetDigestUri(string @string)
		{
			this.digestUri = @string;
		}

		public void ParseChallenge(string @string)
		{
			// Empty input returns early without advancing the phase.
			if (@string.Length == 0)
			{
				return;
			}

			// When base.V is set, the incoming text is replaced by its hex digest under that
			// algorithm before the directives are parsed.
			if (base.V != -1)
			{
				@string = makeTextDigestHexString(base.V, @string, this.charset);
			}

			ItemList directive = MlstFact.ParseFactsDelimited(@string, ',');
			if (this.phaseNumber_Renamed == 1)
			{
				this.charset = MlstFact.FindFactValue(directive, "charset");
				this.qop = MlstFact.FindFactValue(directive, "qop");
				this.algorithm = MlstFact.FindFactValue(directive, "algorithm");
				// A missing algorithm directive falls back to "MD5".
				if (this.algorithm.Length == 0)
				{
					this.algorithm = "MD5";
				}
				this.realm = MlstFact.FindFactValue(directive, "realm");
				this.nonce = MlstFact.FindFactValue(directive, "nonce");
				this.opaque = MlstFact.FindFactValue(directive, "opaque");

				// qop can contain multiple quality of protection operations
				// like auth and auth-int; the first of these two is used.
				if (this.qop.Length > 0)
				{
					string[] qops = StringHelper.yJ(this.qop, ",", true);
					this.qop = "";
					// If no entry is exactly "auth" or "auth-int", qop stays empty here, and the
					// check below may still set it to "auth".
					for (int i = 0; i < qops.Length;
					++i)
					{
						if ((qops[i].Equals("auth")) || (qops[i].Equals("auth-int")))
						{
							this.qop = qops[i];
							break;
						}
					}
				}

				// For example, a challenge with no qop and algorithm "MD5-sess" lowercases to
				// "md5-sess" and gets qop "auth". A non-MD5 algorithm with no usable qop leaves
				// qop empty and skips creating a client nonce.
				if ((this.qop.Length == 0) && algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", System.StringComparison.Ordinal))
				{
					this.qop = "auth";
				}

				// generate a client nonce unless a "*" token was given
				if ((this.qop.Length > 0) && !clientNonce.StartsWith("*", System.StringComparison.Ordinal))
				{
					// The challenge fields plus the current UTC milliseconds are MAC'd and
					// hex-encoded, so parsing the same challenge twice gives different client
					// nonces. SetChallenge also resets nc.
					ByteBuffer response = new ByteBuffer();
					response.WithEncoding(this.charset);
					response.AppendText(this.qop);
					response.AppendText(this.algorithm);
					response.AppendText(this.realm);
					response.AppendText(this.nonce);
					response.AppendText(this.opaque);
					response.AppendLong(IoUtil.UtcNowMillis());

					SetChallenge(makeMacHexString(1, computeMac(6, response.ToArray()), this.charset));
				}
			}
			else if (this.phaseNumber_Renamed == 2)
			{
				this.rspauth = MlstFact.FindFactValue(directive, "rspauth");
			}

			this.phaseNumber_Renamed++;
		}

		public override string ComputeResponse(string user, string pwd, string value)
		{
			// A leading "*" is removed, so "*abc" is used as "abc".
			string hexNC = clientNonce;
			if (hexNC.StartsWith("*", System.StringComparison.Ordinal)) // initial token
			{
				hexNC = StringHelper.ss(hexNC, 1);
			}

			// Post-increment: this response uses the current count, and the next call uses one
			// more.
			byte[] cnonce = makeMac(8, StringHelper.sb(nc++, 4));

			// algtype stays -1 unless the algorithm starts with MD5 in any case; for example,
			// "md5-sess" gives 6.
			int algtype = -1;
			if (this.algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", System.StringComparison.Ordinal))
			{
				algtype = 6;
			}

			ByteBuffer prehash = new ByteBuffer();
			prehash.WithEncoding(this.charset);

			prehash.AppendText(user);
			prehash.Append(COLON);
			prehash.AppendText(realm);
			prehash.Append(COLON);
			prehash.AppendText(pwd);

			// For md5-sess, A1 becomes MAC(user:realm:pwd) followed by :nonce:hexNC and an
			// optional :value. For any other algorithm, A1 stays user:realm:pwd.
			if (StringHelper.sj(this.algorithm, "md5-sess"))
			{
				prehash.AssignBytes(computeMac(algtype, prehash.ToArray()));
				prehash.Append(COLON);
				prehash.AppendText(nonce);
				prehash.Append(COLON);
				prehash.AppendText(hexNC);

				if ((value != null) && (value.Length > 0))
				{
					prehash.Append(COLON);
					prehash.AppendText(value);
				}
			}

			// The buffer is reused below, and AssignText replaces its contents, so A1 must be
			// copied out first.
			byte[] a1 = prehash.ToArray();

			prehash.AssignText(method);
			prehash.Append(COLON);
			prehash.AppendText(this.digestUri);

			if (StringHelper.sj(this.qop, "auth-int") || StringHelper.sj(this.qop, "auth-conf"))
			{
				prehash.Append(COLON);
				prehash.AppendText(hashedEntityBody);
			}

			byte[] a2 = prehash.ToArray();

			// Response input is H(A1):nonce:cnonce:hexNC:qop:H(A2), where each H is computeMac
			// followed by encodeHash.
			prehash.AssignBytes(encodeHash(computeMac(algtype, a1)));
			prehash.Append(COLON);
			prehash.AppendText(this.nonce);
			prehash.Append(COLON);
			prehash.Append(cnonce);
			prehash.Append(COLON);
			prehash.AppendText(hexNC);
			prehash.Append(COLON);
			prehash.AppendText(this.qop);
			prehash.Append(COLON);
			prehash.Append(encodeHash(computeMac(algtype, a2)));

			byte[] bb = encodeHash(computeMac(algtype, prehash.ToArray()));

			// The directive list is built in the same buffer. qop and digest-uri are written only
			// when they are non-empty.
			prehash.AssignText("username=\"" + user + "\"");
			prehash.AppendText(",realm=\"" + realm + "\"");
			prehash.AppendText(",nonce=\"" + this.nonce + "\"");
			prehash.AppendText(",cnonce=\"" + hexNC + "\"");
			prehash.AppendText(",nc=").Append(cnonce);

			if (this.qop.Length > 0)
			{
				prehash.AppendText(",qop=" + this.qop);
			}

			if (this.digestUri.Length > 0)
			{
				prehash.AppendText(",digest-uri=\"" + this.digestUri + "\"");
			}

			prehash.AppendText(",response=").Append(bb);
			prehash.AppendText(",charset=" + this.charset);

			// When base.V is set, the whole directive string is replaced by its MAC before being
			// returned.
			if (base.V != -1)
			{
				prehash.AssignBytes(makeMac(base.V, prehash.ToArray()));
			}

			string @string = prehash.GetString();
			string session = @string;

			return session;
		}
	}
}
