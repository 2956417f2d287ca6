/*
 * Runs the client side of a SCRAM exchange in three calls on one instance: n builds the first
 * message, K answers the server challenge with a proof, and Q checks the server's final signature.
 * The nonce, the growing auth message and the salted password are kept in fields between calls, so
 * the calls must come in that order and each instance serves one exchange. Subclasses supply the
 * hash and keyed hash, and u maps a mechanism name to a subclass.
 */
using System;
using System.Security.Cryptography;

namespace frp200W
{
	internal abstract class JbR
	{
		private string gs2Header = "n,,";

		private string clientFirstFormat = "n={0},r={1}";

		private string encodingName;

		private string clientFinalFormat = "c={0},r={1}";

		private string proofFormat = "p={0}";

		private byte[] saltedPassword;

		private string clientNonce;

		/// <summary>
		/// Collects client-first-bare, server-first and client-final-without-proof, separated by
		/// commas. Both the proof and the server signature are computed over this text.
		/// </summary>
		private PHR authMessage = new PHR();

		public abstract string RW();

		protected internal abstract byte[] Uk(byte[] p0);

		protected internal abstract byte[] Oh(byte[] p0, byte[] p1);

		public static JbR u(string mechanism, string encoding)
		{
			if (PHE.c(mechanism, "SCRAM-SHA-256"))
			{
				return new JbM(encoding);
			}
			throw new Exception("Not supported SCRAM");
		}

		protected internal JbR(string encoding)
		{
			this.encodingName = encoding;
		}

		private byte[] GetPasswordBytes(string password)
		{
			byte[] result = this.p(password);
			return result;
		}

		private string EscapeUserName(string user)
		{
			if (user == null)
			{
				user = "";
			}
			// "=" is escaped before "," so the "=" of "=2C" is not escaped again.
			user = user.Replace("=", "=3D");
			// For example, "a=b,c" becomes "a=3Db=2Cc".
			user = user.Replace(",", "=2C");
			string result = user;
			return result;
		}

		private byte[] Xor(byte[] target, byte[] other)
		{
			// Changes target in place over its own length, so other must be at least as long.
			for (int i = 0; i < target.Length; i++)
			{
				target[i] ^= other[i];
			}
			return target;
		}

		private byte[] SaltPassword(byte[] password, byte[] salt, int iterations)
		{
			// Iterates the keyed hash over the salt followed by the block index 0,0,0,1, and
			// XOR-folds each round's output into a 32-byte result. For example, two iterations
			// give U1 xor U2, where U1 = Oh(password, salt+0001) and U2 = Oh(password, U1).
			byte[] block = JyW.rg(salt, new byte[]
			{
				0,
				0,
				0,
				1
			});
			byte[] result = new byte[32];
			for (int i = 1; i <= iterations; i++)
			{
				block = this.Oh(password, block);
				result = this.Xor(result, block);
			}
			return result;
		}

		private string ComputeClientProof(int iterations, string password, string salt)
		{
			// The salted password is kept because ComputeServerSignature needs it later, when Q
			// runs.
			this.saltedPassword = this.SaltPassword(this.GetPasswordBytes(password), bV.lx(salt), iterations);
			byte[] clientKey = this.Oh(this.saltedPassword, this.p("Client Key"));
			byte[] storedKey = this.Uk(clientKey);
			byte[] message = this.p(this.authMessage.ToString());
			byte[] clientSignature = this.Oh(storedKey, message);
			// Xor reuses clientKey's array as the proof.
			byte[] proof = this.Xor(clientKey, clientSignature);
			string result = bV.lV(proof);
			return result;
		}

		private string ComputeServerSignature()
		{
			byte[] serverKey = this.Oh(this.saltedPassword, this.p("Server Key"));
			byte[] signature = this.Oh(serverKey, this.p(this.authMessage.ToString()));
			string result = bV.lV(signature);
			return result;
		}

		private string GetClientNonce()
		{
			// The nonce is created once and cached, so K checks the server's combined nonce
			// against the same value that n sent.
			if (this.clientNonce == null)
			{
				// Yields between 3 and 31 random bytes: the value is taken mod 32, made
				// non-negative, and raised to at least 3.
				int length = (int)PSM.n() % 32;
				if (length < 0)
				{
					length = -length;
				}
				if (length < 3)
				{
					length = 3;
				}
				byte[] nonce = new byte[length];
				using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
				{
					generator.GetBytes(nonce);
				}
				this.clientNonce = bV.lV(nonce);
			}
			return this.clientNonce;
		}

		protected internal byte[] p(string text)
		{
			byte[] result;
			try
			{
				result = System.Text.Encoding.GetEncoding(this.encodingName).GetBytes(text);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		protected internal string H(byte[] data)
		{
			string result = System.Text.Encoding.GetEncoding(this.encodingName).GetString(data);
			return result;
		}

		private PUT<string, string> ParseAttributes(string message)
		{
			PUT<string, string> attributes = new PUT<string, string>();
			string[] parts = bV.Ku(message, ",");
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				// Each part has the form k=value. The first character is the key, and the text
				// from index 2 on is the value.
				string key = PHE.Y(part, 0, 1);
				string value = PHE.j(part, 2);
				attributes.Y(key, value);
			}
			return attributes;
		}

		public byte[] n(string user)
		{
			user = this.EscapeUserName(user);
			string nonce = this.GetClientNonce();
			PHR message = new PHR(this.gs2Header);
			string bare = bV.vx(this.clientFirstFormat, new string[]
			{
				user,
				nonce
			});
			message.vR(bare);
			// Only the bare part, without the gs2 header, goes into the auth message.
			this.authMessage.vR(bare).vR(",");
			byte[] result = this.p(message.ToString());
			return result;
		}

		public byte[] K(byte[] serverFirst, string password)
		{
			string serverMessage = this.H(serverFirst);
			PUT<string, string> attributes = this.ParseAttributes(serverMessage);
			this.authMessage.vR(serverMessage).vR(",");
			string nonce = this.GetClientNonce();
			string combinedNonce = attributes.p("r");
			// The server's nonce must extend the client's nonce, or the exchange is aborted.
			if (!combinedNonce.StartsWith(nonce))
			{
				throw new Exception("Broken SASL messaging");
			}
			int iterations = int.Parse(attributes.p("i"));
			string channelBinding = bV.ls(this.gs2Header);
			string finalWithoutProof = bV.vx(this.clientFinalFormat, new string[]
			{
				channelBinding,
				combinedNonce
			});
			// This must be appended before ComputeClientProof runs, because the proof is taken
			// over the whole auth message.
			this.authMessage.vR(finalWithoutProof);
			string proof = this.ComputeClientProof(iterations, password, attributes.p("s"));
			PHR message = new PHR();
			message.vR(finalWithoutProof);
			message.vR(",");
			message.vR(bV.vx(this.proofFormat, new string[]
			{
				proof
			}));
			byte[] result = this.p(message.ToString());
			return result;
		}

		public void Q(byte[] serverFinal)
		{
			PUT<string, string> attributes = this.ParseAttributes(this.H(serverFinal));
			// An e attribute carries a server error, which is thrown with that text.
			if (attributes.ContainsKey("e"))
			{
				throw new Exception(attributes.p("e"));
			}
			string signature = attributes.p("v");
			string expected = this.ComputeServerSignature();
			// A missing signature, or one that differs from the expected value, rejects the
			// server.
			if (bV.yb(signature) || !bV.KL(signature, expected))
			{
				throw new Exception("Cannot authenticate server");
			}
		}
	}
}
