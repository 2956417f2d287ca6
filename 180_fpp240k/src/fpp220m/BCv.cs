using System;
using System.Security.Cryptography;
using System.Text;
namespace fpp220m
{
    internal abstract class BCv
    {
        private string nonce;
        /// <summary>
        /// Collects the bare client-first part, the server-first message and the client-final part
        /// without proof, joined by commas. Both the proof and the server signature are computed
        /// over it.
        /// </summary>
        private Xrd authMessage = new Xrd();
        private string gs2Header = "n,,";
        private string clientFirstFormat = "n={0},r={1}";
        private string clientFinalFormat = "c={0},r={1}";
        private string proofFormat = "p={0}";
        private string encodingName;
        private byte[] saltedPassword;

        public abstract string di();
        private byte[] GetPasswordBytes(string password)
        {
            byte[] bytes = this.E(password);
            return bytes;
        }
        private string EscapeUserName(string userName)
        {
            if (userName == null)
            {
                userName = "";
            }
            // The = sign is replaced first so that the = added by =2C is not escaped again; for
            // example, a,b=c becomes a=2Cb=3Dc.
            userName = userName.Replace("=", "=3D");
            userName = userName.Replace(",", "=2C");
            return userName;
        }
        /// <summary>
        /// Changes target in place and returns it. mask must be at least as long as target.
        /// </summary>
        private byte[] Xor(byte[] target, byte[] mask)
        {
            for (int index = 0; index < target.Length; index++)
            {
                target[index] ^= mask[index];
            }
            return target;
        }
        /// <summary>
        /// Derives the salted password as a single PBKDF2-style block. U1 = Ki(password, salt
        /// followed by 00 00 00 01), each later U is Ki of the one before, and all of them are
        /// XORed into a 32-byte result. Ki must therefore return at least 32 bytes.
        /// </summary>
        private byte[] SaltPassword(byte[] password, byte[] salt, int iterations)
        {
            byte[] block = salt;
            block = Sav.mA(block, new byte[]
			{
				0,
				0,
				0,
				1
			});
            byte[] result = new byte[32];
            for (int iteration = 1; iteration <= iterations; iteration++)
            {
                block = this.Ki(password, block);
                result = this.Xor(result, block);
            }
            return result;
        }
        /// <summary>
        /// Computes ClientKey = Ki(salted, "Client Key"), StoredKey = lm(ClientKey), signature =
        /// Ki(StoredKey, authMessage) and proof = ClientKey XOR signature, then encodes the proof
        /// with ve.uq. It stores the salted password for the server check. authMessage must be
        /// complete before this runs.
        /// </summary>
        private string ComputeClientProof(int iterations, string password, string salt) 
		{
            this.saltedPassword = this.SaltPassword(GetPasswordBytes(password), ve.Rm(salt), iterations);
            byte[] clientKey = this.Ki(this.saltedPassword, this.E("Client Key"));
            byte[] storedKey = this.lm(clientKey);
            byte[] message = this.E(this.authMessage.ToString());
            byte[] clientSignature = this.Ki(storedKey, message);
            // Xor overwrites clientKey, which is not used again.
            byte[] proof = this.Xor(clientKey, clientSignature);
            string encoded = ve.uq(proof);
            return encoded;
        }
        /// <summary>
        /// Uses the salted password stored by ComputeClientProof, so it only gives a meaningful
        /// result after p.
        /// </summary>
        private string ComputeServerSignature()
        {
            byte[] serverKey = this.Ki(this.saltedPassword, this.E("Server Key"));
            byte[] signature = this.Ki(serverKey, this.E(this.authMessage.ToString()));
            string encoded = ve.uq(signature);
            return encoded;
        }
        private string GetNonce()
        {
            // The nonce is created once, then reused by s and by p's check against the server
            // nonce.
            if (this.nonce == null)
            {
                // Xno.R() is reduced modulo 32, made non-negative and raised to at least 3, which
                // gives a nonce of 3 to 31 random bytes.
                int length = (int)Xno.R() % 32;
                if (length < 0)
                {
                    length = -length;
                }
                if (length < 3)
                {
                    length = 3;
                }
                byte[] array = new byte[length];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(array);
                }
                this.nonce = ve.uq(array);
            }
            return this.nonce;
        }
        protected internal byte[] E(string text)
        {
            byte[] result;
            try
            {
                result = Encoding.GetEncoding(this.encodingName).GetBytes(text);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return result;
        }
        protected internal string U(byte[] data)
        {
            string @string = Encoding.GetEncoding(this.encodingName).GetString(data);
            string result = @string;
            return result;
        }
        private XKu<string, string> ParseAttributes(string message)
        {
            XKu<string, string> attributes = new XKu<string, string>();
            // Keys each comma-separated item by its first character and takes the value from index
            // 2 onward, so r=abc gives r mapped to abc.
            string[] array = ve.XJ(message, ",");
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                string key = Xrg.j(text, 0, 1);
                string value = Xrg.Q(text, 2);
                attributes.qS(key, value);
            }
            return attributes;
        }
        public byte[] s(string userName)
        {
            userName = EscapeUserName(userName);
            string clientNonce = GetNonce();
            Xrd xrd = new Xrd(this.gs2Header);
            // The sent message starts with the gs2 header n,, but authMessage gets only the part
            // after it, followed by a comma.
            xrd.Nx(ve.Xw(clientFirstFormat, new string[]
			{
				userName,
				clientNonce
			}));
            this.authMessage.Nx(ve.Xw(clientFirstFormat, new string[]
			{
				userName,
				clientNonce
			})).Nx(",");
            byte[] result = E(xrd.ToString());
            return result;
        }
        public byte[] p(byte[] serverFirst, string password)
        {
            string message = U(serverFirst);
            XKu<string, string> attributes = ParseAttributes(message);
            this.authMessage.Nx(message).Nx(",");
            string clientNonce = GetNonce();
            string serverNonce = attributes.G("r");
            // The server nonce must extend the client nonce; otherwise the exchange stops before
            // any key work.
            if (!serverNonce.StartsWith(clientNonce))
            {
                throw new System.Exception("Broken SASL messaging");
            }
            // int.Parse throws on an iteration count that is not a number.
            int iterations = int.Parse(attributes.G("i"));
            // The c= value is derived from the gs2 header through ve.uT.
            string channelBinding = ve.uT(this.gs2Header);
            string finalWithoutProof = ve.Xw(this.clientFinalFormat, new string[]
			{
				channelBinding,
				serverNonce
			});
            // authMessage must include this final part before ComputeClientProof runs on the
            // following lines.
            this.authMessage.Nx(finalWithoutProof);
            string proof = ve.Xw(this.proofFormat, new string[]
			{
				ComputeClientProof(iterations, password, attributes.G("s"))
			});
            Xrd xrd = new Xrd();
            xrd.Nx(finalWithoutProof).Nx(",").Nx(proof);
            byte[] result = E(xrd.ToString());
            return result;
        }
        public void I(byte[] serverFinal)
        {
            XKu<string, string> attributes = ParseAttributes(U(serverFinal));
            // An e attribute means the server rejected the exchange, and its value becomes the
            // exception text.
            if (attributes.ContainsKey("e"))
            {
                throw new System.Exception(attributes.G("e"));
            }
            string verifier = attributes.G("v");
            string expected = ComputeServerSignature();
            // The server is rejected when ve.gF(verifier) is true or when ve.kR finds it different
            // from the expected signature.
            if (ve.gF(verifier) || !ve.kR(verifier, expected))
            {
                throw new System.Exception("Cannot authenticate server");
            }
        }
        public static BCv k(string mechanism, string encoding)
        {
            BCv result;
            // Only SCRAM-SHA-256 is handled; any other name throws.
            if(Xrg.v(mechanism, "SCRAM-SHA-256"))
            {
                result = new BCg(encoding);
            }
            else
            {
                throw new System.Exception("Not supported SCRAM");
            }
            return result;
        }
        protected internal BCv(string encoding)
        {
            encodingName = encoding;
        }
		protected internal abstract byte[] lm(byte[] p0);
        protected internal abstract byte[] Ki(byte[] p0, byte[] p1);
    }
}
