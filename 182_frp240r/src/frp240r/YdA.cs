/*
 * Runs the client side of a SCRAM login: Y builds the first message, V checks the server nonce and
 * answers with a proof, and E checks the server's final signature. The three must be called in
 * that order on one instance, because they share the cached client nonce, the growing auth message
 * and the salted password that V stores for E. Subclasses supply the hash, the HMAC and the
 * mechanism name, and d picks the subclass from the mechanism string.
 */
using System;
using System.Security.Cryptography;

namespace frp240r {
	abstract class YdA
	{
		// Fields
		string charset;
		string gs2Header = "n,,";
		string clientFirstFormat = "n={0},r={1}", clientFinalFormat = "c={0},r={1}", proofFormat = "p={0}";		
		/// <summary>
		/// Collects client-first-bare, the server-first message and the client-final message
		/// without proof, joined by commas; both signatures are computed over it.
		/// </summary>
		OKc authMessage = new OKc();
		string clientNonceValue;
		byte[] saltedPassword;
		
		// Constructors
		protected internal YdA(string charset)
		{
			this.charset = charset;
		}

		// Methods
		public abstract string eX();

		protected internal abstract byte[] vl(byte[] valueParam);

		protected internal abstract byte[] br(byte[] key, byte[] data);

		public static YdA d(string mechanism, string charset) {
			if (OKV.B(mechanism, "SCRAM-SHA-256")) {
				YdA instance = new YdX(charset);
				return instance;
			}
			throw new Exception("Not supported SCRAM");
		}

		private byte[] encodePassword(string password) {
			byte[] bytes = a(password);
			return bytes;
		}

		private string escapeUserName(string userName) {
			if (userName == null) {
				userName = "";
			}
			// '=' is escaped before ',' so that the '=' added for commas is not escaped again:
			// "a=b,c" becomes "a=3Db=2Cc".
			userName = userName.Replace("=", "=3D");
			userName = userName.Replace(",", "=2C");
			return userName;
		}

		/// <summary>
		/// Changes target in place and returns it. Its length sets how many bytes are combined, so
		/// other must be at least as long.
		/// </summary>
		private byte[] xor(byte[] target, byte[] other) {
			int i = 0;
			while (i < target.Length) {
				target[i] ^= other[i];
				i++;
			}
			byte[] instance = target;
			return instance;
		}

		private byte[] saltPassword(byte[] btsPass, byte[] saltBytes, int iter) {
			byte[] initialSalt = saltBytes;
			// The trailer is a four-byte big-endian 1, and the accumulator starts as 32 zero
			// bytes, the size of a SHA-256 HMAC result. Each round feeds the previous HMAC result
			// back in as data and XORs it into the accumulator.
			byte[] cUi, cUiPrev, trailer = new byte[4];
			trailer[3] = 1;

			cUi = VXc.ca(initialSalt, trailer);
			cUiPrev = new byte[32];
			for (int i = 1; i <= iter; i++) {
				cUi = this.br(btsPass, cUi);
				cUiPrev = xor(cUiPrev, cUi);				
			}
			byte[] instance = cUiPrev;
			return instance;
		}

		string clientProof(int iter, string password, string saltBase64) {
			// The salted password is stored here for serverSignature. The client key is hashed
			// into the stored key, and the auth message is signed with that key. The proof is the
			// client key XORed with that signature, which overwrites clientKeyArr.
			saltedPassword = saltPassword(encodePassword(password), cJ.WN(saltBase64), iter);
			byte[] clientKeyArr = this.br(saltedPassword, a("Client Key"));
			byte[] storedKeyArr = vl(clientKeyArr);
			byte[] authMessageArr = a(authMessage.ToString());
			byte[] cSigArr = this.br(storedKeyArr, authMessageArr);
			byte[] proofArr = xor(clientKeyArr, cSigArr);
			string proofBase64 = cJ.WT(proofArr);
			return proofBase64;
		}

		private string serverSignature() {
			byte[] serverKeyArr = this.br(saltedPassword, a("Server Key"));
			byte[] serverSigArr = this.br(serverKeyArr, a(authMessage.ToString()));
			string sigBase64 = cJ.WT(serverSigArr);
			return sigBase64;
		}

		private string clientNonce() {
			if (clientNonceValue == null) {
				// The length is the remainder of OHr.u() by 32, made positive and raised to at
				// least 3, so 3 to 31 random bytes. The encoded value is cached so that V checks
				// against the nonce Y sent.
				int len = (int)OHr.u() % 32;
				if (len < 0) {
					len = -len;
				}
				if (len < 3) {
					len = 3;
				}
				byte[] bytes = new byte[len];
				using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
					random.GetBytes(bytes);
				}
				clientNonceValue = cJ.WT(bytes);
			}
			return clientNonceValue;
		}

		protected internal byte[] a(string str)
		{
			try {
				return System.Text.Encoding.GetEncoding(charset).GetBytes(str);
			} catch (Exception)	{
				throw;
			}
		}

		protected internal string j(byte[] bts)
		{
			string instance = System.Text.Encoding.GetEncoding(charset).GetString(bts);
			return instance;
		}

		/// <summary>
		/// Each comma-separated item such as r=abc is stored under its first character, with the
		/// text from index 2 on as its value.
		/// </summary>
		private TNV<string, string> parseAttributes(string message) {
			TNV<string, string> attributes = new TNV<string, string>();
			string[] arr = cJ.vN(message, ",");
			string key, value;
			foreach (string item in arr) {
				key = OKV.Y(item, 0, 1);
				value = OKV.u(item, 2);
				attributes.u(key, value);
			}
			return attributes;
		}

		public byte[] Y(string userName) {
			userName = escapeUserName(userName);
			string nonce = clientNonce();
			OKc message = new OKc(gs2Header);
			string firstBare = cJ.WX(clientFirstFormat, new string[] { userName, nonce });
			message.NH(firstBare);
			authMessage.NH(firstBare).NH(",");
			byte[] result = a(message.ToString());
			return result;
		}

		public byte[] V(byte[] serverFirst, string password) {
			string serverMessage = j(serverFirst);
			TNV<string, string> attributes = parseAttributes(serverMessage);
			authMessage.NH(serverMessage).NH(",");
			string nonce = clientNonce();
			string serverNonce = attributes.t("r");
			// The server nonce must extend the client nonce; the full server nonce is echoed in
			// the final message.
			if (!serverNonce.StartsWith(nonce)) {
				throw new Exception("Broken SASL messaging");
			}
			int iterations = int.Parse(attributes.t("i"));
			string binding = cJ.WX(gs2Header);
			string finalWithoutProof = cJ.WX(clientFinalFormat, new string[] { binding, serverNonce });
			authMessage.NH(finalWithoutProof);
			string proof = clientProof(iterations, password, attributes.t("s"));
			OKc message = new OKc();
			message.NH(finalWithoutProof);
			message.NH(",").NH(cJ.WX(proofFormat, new string[] { proof }));
			byte[] result = a(message.ToString());
			return result;
		}

		public void E(byte[] serverFinal) {
			TNV<string, string> attributes = parseAttributes(j(serverFinal));
			if (attributes.ContainsKey("e")) {
				throw new Exception(attributes.t("e"));
			}
			string verifier = attributes.t("v");
			string expected = serverSignature();
			// E must follow V, because serverSignature uses the salted password and the full auth
			// message built there.
			if (cJ.vm(verifier) || !cJ.DE(verifier, expected)) {
				throw new Exception("Cannot authenticate server");
			}
		}
	}
} // namespace
