/*
 * Runs the client side of a SCRAM login. m builds the client-first message, R checks the
 * server-first reply and answers with the client proof, and G verifies the server signature in the
 * final reply. The calls must come in that order on one instance. authMessage collects the bare
 * client-first, server-first and client-final-without-proof texts that both signatures cover.
 * saltedPassword and the cached nonce are set by the earlier steps. Subclasses supply the hash
 * (Ke) and the keyed hash (DD), and the static G picks the subclass by mechanism name.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace fpp230T
{
    internal abstract class eQJ
    {
        private string encodingName;

        private byte[] saltedPassword;

        private string clientNonce;

        private string gs2Header = "n,,";

        private string clientFirstFormat = "n={0},r={1}";

        private string clientFinalFormat = "c={0},r={1}";

        private string proofFormat = "p={0}";

        private eeD authMessage = new eeD();

        public abstract string op();

        protected internal abstract byte[] Ke(byte[] data);

        protected internal abstract byte[] DD(byte[] key, byte[] data);

        public static eQJ G(string mechanism, string encodingName)
        {
            eQJ result;
            if (eeF.N(mechanism, "SCRAM-SHA-256"))
            {
                result = new eQb(encodingName);
            }
            else
            {
                // Only the name SCRAM-SHA-256, as compared by eeF.N, is accepted; any other name
                // throws.
                throw new Exception("Not supported SCRAM");
            }
            return result;
        }

        protected internal eQJ(string encodingName)
        {
            this.encodingName = encodingName;
            return;
        }

        private byte[] EncodePassword(string password)
        {
            byte[] result;
            result = this.J(password);
            return result;
        }

        private string EscapeUserName(string userName)
        {
            string result;
            if (userName == null)
            {
                userName = "";
            }
            // '=' is escaped before ',' so the '=' inside the later "=2C" is not escaped again:
            // "a=b,c" becomes "a=3Db=2Cc".
            userName = userName.Replace("=", "=3D");
            userName = userName.Replace(",", "=2C");
            result = userName;
            return result;
        }

        /// <summary>
        /// Changes target in place and returns that same array; mask must be at least as long as
        /// target.
        /// </summary>
        private byte[] Xor(byte[] target, byte[] mask)
        {
            byte[] result;
            int index;
            for (index = 0x00; index < target.Length; index++)
            {
                target[index] = (byte)(target[index] ^ mask[index]);
            }
            result = target;
            return result;
        }

        /// <summary>
        /// Iterated keyed hash: the first input combines the salt with block number 1 as the four
        /// bytes 00 00 00 01. Each round keys DD with the password on the previous output and XORs
        /// the result into a 32-byte accumulator, the SHA-256 output size.
        /// </summary>
        private byte[] Hi(byte[] password, byte[] salt, int iterations)
        {
            byte[] block;
            byte[] accumulated;
            int iteration;
            byte[] blockIndex;
            byte[] result;
            blockIndex = new byte[0x04];
            blockIndex[0x03] = 0x01;
            block = cFR.Bf(salt, blockIndex);
            accumulated = new byte[0x20];
            for (iteration = 0x01; iteration <= iterations; iteration++)
            {
                block = this.DD(password, block);
                accumulated = Xor(accumulated, block);
            }
            result = accumulated;
            return result;
        }

        private string ComputeClientProof(int iterations, string password, string salt)
        {
            byte[] clientKey;
            byte[] storedKey;
            byte[] message;
            byte[] clientSignature;
            byte[] proof;
            string result;
            // The salted password is kept in the field because G needs it later to compute the
            // server signature.
            this.saltedPassword = Hi(EncodePassword(password), yW.Sf(salt), iterations);
            clientKey = this.DD(this.saltedPassword, this.J("Client Key"));
            storedKey = this.Ke(clientKey);
            message = this.J(this.authMessage.ToString());
            clientSignature = this.DD(storedKey, message);
            // storedKey must be derived before this line, because Xor overwrites clientKey with
            // the proof.
            proof = Xor(clientKey, clientSignature);
            result = yW.Lz(proof);
            return result;
        }

        private string ComputeServerSignature()
        {
            byte[] serverKey;
            byte[] signature;
            string result;
            serverKey = this.DD(this.saltedPassword, this.J("Server Key"));
            signature = this.DD(serverKey, this.J(this.authMessage.ToString()));
            result = yW.Lz(signature);
            return result;
        }

        private string GetClientNonce()
        {
            int length;
            byte[] bytes;
            string result;
            if (this.clientNonce == null)
            {
                // Nonce length is a random value mod 32, made positive and raised to at least 3,
                // so it lies between 3 and 31 bytes. For example, 65 gives 1, which becomes 3. The
                // result is cached, so m and R use the same nonce.
                length = (int)eGv.U() % 0x20;
                if (length < 0x00)
                {
                    length = -length;
                }
                if (length < 0x03)
                {
                    length = 0x03;
                }
                bytes = new byte[length];
                using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                {
                    generator.GetBytes(bytes);
                }
                this.clientNonce = yW.Lz(bytes);
            }
            result = this.clientNonce;
            return result;
        }

        protected internal byte[] J(string text)
        {
            try
            {
                Encoding encoding;
                // Converts with the encoding named in the constructor; an unknown name makes
                // GetEncoding throw.
                encoding = Encoding.GetEncoding(this.encodingName);
                return encoding.GetBytes(text);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected internal string F(byte[] data)
        {
            Encoding encoding;
            string result;
            encoding = Encoding.GetEncoding(this.encodingName);
            result = encoding.GetString(data);
            return result;
        }

        private GKL<string, string> ParseAttributes(string message)
        {
            GKL<string, string> attributes;
            string[] items;
            string name;
            string value;
            GKL<string, string> result;
            attributes = new GKL<string, string>();
            items = yW.gn(message, ",");
            foreach (string item in items)
            {
                // Each comma-separated item yields a one-character name from position 0 and a
                // value from position 2, past the '='. The callers read r, s, i, v and e.
                name = eeF.Wf(item, 0x00, 0x01);
                value = eeF.O(item, 0x02);
                attributes.ug(name, value);
            }
            result = attributes;
            return result;
        }

        public byte[] m(string userName)
        {
            byte[] result;
            string nonce;
            eeD message;
            string bareMessage;
            userName = this.EscapeUserName(userName);
            nonce = this.GetClientNonce();
            message = new eeD(this.gs2Header);
            bareMessage = yW.IS(this.clientFirstFormat, new string[] { userName, nonce });
            message.CS(bareMessage);
            // Only the bare part goes into authMessage, followed by a comma; the message sent also
            // carries the "n,," header.
            this.authMessage.CS(bareMessage).CS(",");
            result = this.J(message.ToString());
            return result;
        }

        public byte[] R(byte[] serverFirst, string password)
        {
            string serverMessage;
            GKL<string, string> attributes;
            string nonce;
            string serverNonce;
            int iterations;
            string channelBinding;
            string withoutProof;
            string proof;
            eeD message;
            byte[] result;
            serverMessage = this.F(serverFirst);
            attributes = this.ParseAttributes(serverMessage);
            this.authMessage.CS(serverMessage).CS(",");
            nonce = this.GetClientNonce();
            serverNonce = attributes.A("r");
            // The server nonce must extend the client nonce; otherwise the exchange is aborted.
            if (!serverNonce.StartsWith(nonce))
            {
                throw new Exception("Broken SASL messaging");
            }
            // int.Parse throws if the server's iteration count is missing or not numeric.
            iterations = int.Parse(attributes.A("i"));
            // The c attribute carries the gs2 header as encoded by yW.LX.
            channelBinding = yW.LX(this.gs2Header);
            withoutProof = yW.IS(this.clientFinalFormat, new string[] { channelBinding, serverNonce });
            // Appended without a trailing comma; this completes authMessage before the proof is
            // computed over it.
            this.authMessage.CS(withoutProof);
            proof = this.ComputeClientProof(iterations, password, attributes.A("s"));
            message = new eeD();
            message.CS(withoutProof);
            message.CS(",").CS(yW.IS(this.proofFormat, new string[] { proof }));
            result = this.J(message.ToString());
            return result;
        }

        public void G(byte[] serverFinal)
        {
            string serverSignature;
            string expectedSignature;
            GKL<string, string> attributes = this.ParseAttributes(this.F(serverFinal));
            // An e attribute means the server reported an error, and its text becomes the
            // exception message.
            if (attributes.ContainsKey("e")) throw new Exception(attributes.A("e"));
            serverSignature = attributes.A("v");
            expectedSignature = this.ComputeServerSignature();
            // Fails when yW.LL holds for the received signature or when yW.Ma finds it different
            // from the locally computed one.
            if (yW.LL(serverSignature) || !yW.Ma(serverSignature, expectedSignature))
            {
                throw new Exception("Cannot authenticate server");
            }
            return;
        }
    }
}
