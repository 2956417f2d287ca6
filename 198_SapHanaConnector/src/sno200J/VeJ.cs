using System;

namespace sno200J {
    
    
    /// <summary>
    /// Has a function of the authentication of a DB connection.
    /// </summary>
    internal sealed class VeJ : global::sno200J.VeG {
        
        /// <summary>
        /// The client challenger.
        /// </summary>
        private byte[] clientChallenge;
        
        /// <summary>
        /// The server challenger.
        /// </summary>
        private byte[] serverChallenge;
        
        /// <summary>
        /// The server authenticator.
        /// </summary>
        private byte[] serverAuthenticator;
        
        /// <summary>
        /// The number of times the PBKDF2.
        /// </summary>
        private int iterations = 0;
        
        /// <summary>
        /// Whether PBKDF2.
        /// </summary>
        private readonly bool usePbkdf2;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeJ"/> class.
        /// </summary>
        /// <param name="usePbkdf2">Whether PBKDF2.</param>
        public VeJ(bool usePbkdf2) {
            this.usePbkdf2 = usePbkdf2;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeJ"/> class.
        /// </summary>
        public VeJ() : 
                this(false) {
        }
        
        /// <summary>
        /// Respond to an authentication challenge.
        /// </summary>
        /// <param name="challenge">The challenge data.</param>
        /// <returns>The response data.</returns>
        internal override byte[] dp(byte[] challenge) {
            // The client challenge is created once and reused, so the proof computed later matches
            // what was sent.
            if ((this.clientChallenge != null)) {
                return this.clientChallenge;
            }
            else {
                this.clientChallenge = new byte[64];
                global::sno200J.Rlc random = new global::sno200J.Rlc();
                // 64 random bytes are used as the client challenge.
                random.NextBytes(this.clientChallenge);
                return this.clientChallenge;
            }
        }
        
        /// <summary>
        /// Set up the response settings according to the data.
        /// </summary>
        /// <param name="data">The data.</param>
        internal override void de(global::sno200J.VVX data) {
            // Fields are taken in order: 0 is the server challenge, 1 is the server authenticator,
            // 2 is the iteration count. Extra fields are read and dropped.
            int count = global::sno200J.VFH.h(data);
            for (int index = 0; (index < count); index++) {
                int length = data.lC();
                byte[] field = data.IV(length);
                if ((index == 0)) {
                    this.serverChallenge = field;
                }
                if ((index == 1)) {
                    this.serverAuthenticator = field;
                }
                if ((index == 2)) {
                    this.iterations = global::sno200J.VVc.D(field, 0);
                }
            }
        }
        
        /// <summary>
        /// Gets the authentication method name.
        /// </summary>
        /// <returns>The authentication method name.</returns>
        internal override string VC() {
            if (this.usePbkdf2) {
                return "SCRAMPBKDF2SHA256";
            }
            else {
                return "SCRAMSHA256";
            }
        }
        
        /// <summary>
        /// Generate data to use in the response to challenge.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>The data.</returns>
        internal override byte[] dq(string password) {
            byte[] passwordBytes = global::sno200J.Nm.fb(password, "utf-8");
            int proofCount = 1;
            // With one proof the layout is 2 + 33 = 35 bytes: a count at offsets 0-1, a length
            // byte 32 at offset 2, and the proof at offsets 3-34.
            byte[] result = new byte[2 + (33 * proofCount)];
            global::sno200J.VFs.P(result, 0, proofCount);
            for (int index = 0; (index < proofCount); index++) {
                byte[] proof = global::sno200J.VeJ.T(this.serverChallenge, password, passwordBytes, this.clientChallenge, this.serverAuthenticator, this.usePbkdf2, this.iterations);
                result[2 + (index * 33)] = 32;
                // For index 0 the offset is 2 + 0 + 1 + 0 = 3, directly after the length byte.
                global::sno200J.RGl.f(((global::System.Array)(proof)), 0, ((global::System.Array)(result)), 2 + index + 1 + (index * 32), proof.Length);
            }
            return result;
        }
        
        /// <summary>
        /// Gets the response result.
        /// </summary>
        /// <returns>The response result.</returns>
        internal override byte[] VO() {
            return this.serverAuthenticator;
        }
        
        /// <summary>
        /// Retrieves the client proof.
        /// </summary>
        /// <param name="serverChallenge">The server challenger.</param>
        /// <param name="password">The password.</param>
        /// <param name="passwordBytes">The Bytes of password.</param>
        /// <param name="clientChallenge">The client challenger.</param>
        /// <param name="serverAuthenticator">The server authenticator.</param>
        /// <param name="usePbkdf2">Whether SCRAMPBKDF2SHA256.</param>
        /// <param name="iterations">The cost parameter of PBKDF2.</param>
        /// <returns>The client proof.</returns>
        protected internal static byte[] T(byte[] serverChallenge, string password, byte[] passwordBytes, byte[] clientChallenge, byte[] serverAuthenticator, bool usePbkdf2, int iterations) {
            global::sno200J.FNY digest = new global::sno200J.FNY();
            digest.P(2);
            digest.D(false);
            byte[] saltedPassword = null;
            // The salted password comes either from PBKDF2 over the server challenge, using the
            // received iteration count, or from an HMAC keyed by the password.
            if (usePbkdf2) {
                saltedPassword = global::sno200J.VeJ.Pbkdf2(serverChallenge, password, iterations, 256);
            }
            else {
                saltedPassword = global::sno200J.VeJ.HmacSha256(serverChallenge, passwordBytes, digest);
            }
            // Client key = hash(salted password). Stored key = hash(client key). The same digest
            // object is reused for each step.
            digest.h(saltedPassword);
            digest.m();
            byte[] clientKey = digest.W();
            digest.h(clientKey);
            digest.m();
            byte[] storedKey = digest.W();
            // The signed data is laid out in this order: server challenge, server authenticator,
            // client challenge. The copies below follow this order, not the order of the
            // parameters.
            byte[] toBeSigned = new byte[serverChallenge.Length + clientChallenge.Length + serverAuthenticator.Length];
            global::sno200J.RGl.f(((global::System.Array)(serverChallenge)), 0, ((global::System.Array)(toBeSigned)), 0, serverChallenge.Length);
            global::sno200J.RGl.f(((global::System.Array)(serverAuthenticator)), 0, ((global::System.Array)(toBeSigned)), serverChallenge.Length, serverAuthenticator.Length);
            global::sno200J.RGl.f(((global::System.Array)(clientChallenge)), 0, ((global::System.Array)(toBeSigned)), (serverChallenge.Length + serverAuthenticator.Length), clientChallenge.Length);
            byte[] clientSignature = global::sno200J.VeJ.HmacSha256(toBeSigned, storedKey, digest);
            byte[] clientProof = new byte[clientSignature.Length];
            // The proof is the signature XORed byte by byte with the client key, so the client key
            // must be at least as long as the signature.
            for (int index = (clientSignature.Length - 1); (index >= 0); index--) {
                clientProof[index] = ((byte)((clientSignature[index] ^ clientKey[index])));
            }
            return clientProof;
        }
        
        /// <summary>
        /// Retrieves the salted password using PBKDF2.
        /// </summary>
        /// <param name="salt">The server challenger.</param>
        /// <param name="password">The password.</param>
        /// <param name="iterations">The cost parameter.</param>
        /// <param name="keyLength">The length of the derived key.</param>
        /// <returns>
        /// The salted password which calculated with server challenger, password and cost parameter.
        /// </returns>
        private static byte[] Pbkdf2(byte[] salt, string password, int iterations, int keyLength) {
            global::sno200J.FNa generator = new global::sno200J.FNa();
            generator.G(2);
            generator.A(1);
            generator.f(keyLength);
            generator.u(salt);
            generator.v(password);
            generator.D(iterations);
            generator.R();
            byte[] derived = generator.u();
            return derived;
        }
        
        /// <summary>
        /// Hash-Based Message Authentication Code using SHA256.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="key">The key.</param>
        /// <param name="digest">The MessageDigestAlgorithms of SHA256.</param>
        /// <returns>The message authentication code.</returns>
        private static byte[] HmacSha256(byte[] message, byte[] key, global::sno200J.FNY digest) {
            // HMAC rule: a key longer than the 64-byte block is hashed first. A shorter key is
            // zero-padded, because the pads below are XORed only over its length.
            if ((key.Length > 64)) {
                digest.K(key);
                digest.m();
                key = digest.W();
            }
            byte[] innerPad = new byte[64];
            byte[] outerPad = new byte[64];
            for (int index = 0; (index < 64); index++) {
                // 54 and 92 are the standard HMAC inner and outer pad bytes.
                innerPad[index] = ((byte)(54));
                outerPad[index] = ((byte)(92));
            }
            for (int index = (key.Length - 1); (index >= 0); index--) {
                innerPad[index] = ((byte)((innerPad[index] ^ key[index])));
                outerPad[index] = ((byte)((outerPad[index] ^ key[index])));
            }
            byte[] buffer = new byte[message.Length + 64];
            global::sno200J.RGl.f(((global::System.Array)(innerPad)), 0, ((global::System.Array)(buffer)), 0, 64);
            global::sno200J.RGl.f(((global::System.Array)(message)), 0, ((global::System.Array)(buffer)), 64, message.Length);
            // Inner hash = H(inner pad + message). Result = H(outer pad + inner hash).
            digest.h(buffer);
            digest.m();
            message = digest.W();
            buffer = new byte[message.Length + 64];
            global::sno200J.RGl.f(((global::System.Array)(outerPad)), 0, ((global::System.Array)(buffer)), 0, 64);
            global::sno200J.RGl.f(((global::System.Array)(message)), 0, ((global::System.Array)(buffer)), 64, message.Length);
            digest.h(buffer);
            digest.m();
            return digest.W();
        }
    }
}
