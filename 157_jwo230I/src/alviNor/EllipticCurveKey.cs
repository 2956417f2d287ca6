/*
 * Diffie-Hellman key agreement over elliptic curves, built on the base key class. The peer key
 * object holds the curve number, set through SetCurve, SetTlsCurve or SetPeerParameters, and the
 * local key pair is generated on that same curve. So one of those setters must run before
 * GenerateKeyPair. The shared secret is computed from the local and peer keys on each request
 * instead of being stored. The inherited big-integer setters do nothing here. Two static switches
 * translate between TLS curve ids and internal curve numbers.
 */
namespace alviNor {
    internal sealed class EllipticCurveKey : DiffieHellmanKey {

        /// <summary>
        /// Gets the local public key.
        /// </summary>
        /// <returns>Return the public key.</returns>
        public override byte[] GetPublicKey() {
            byte[] result;
            // When MY() reports true, the stored W bytes are returned as they are; otherwise the
            // key is encoded with e(false).
            bool flag = !localKey.MY();
            if (!flag) {
                result = localKey.W;
            } else {
                result = localKey.e(false);
            }
            return result;
        }

        /// <summary>
        /// Gets the public key.
        /// </summary>
        /// <returns>Return the public key.</returns>
        public override byte[] GetEncodedPublicKey() {
            // Unlike the base class, the key is not padded to keyBits / 8 bytes.
            byte[] result = GetPublicKey();
            return result;
        }

        /// <summary>
        /// Left empty because peer data enters through SetPeerPublicKeyBytes or SetPeerParameters,
        /// and the secret comes from GetSharedSecret.
        /// </summary>
        public override void SetPublicKey(Avi publicKey) {
        }

        public override void SetPeerPublicKey(Avi peerPublicKey) {
        }

        public override void ComputeSharedSecret() {
        }

        /// <summary>
        /// Generate the public and private keys.
        /// </summary>
        public override void GenerateKeyPair(int size) {
            // The size argument is ignored; the curve stored in peerKey decides the key size.
            GenerateCurveKeyPair();
        }

        /// <summary>
        /// Gets the common secret key.
        /// </summary>
        /// <returns>
        /// Returns the common secret key.
        /// </returns>
        public override byte[] GetSharedSecret() {
            // Nothing is cached, so every call derives the secret again from localKey and peerKey.
            byte[] result = ACC.cB(localKey, peerKey);
            return result;
        }

        /// <summary>
        /// Gets the TLS PreMasterSecret.
        /// </summary>
        /// <returns>Returns the PreMasterSecret as a byte-array.</returns>
        public override byte[] GetPreMasterSecret() {
            byte[] result = GetSharedSecret();
            return result;
        }

        /// <summary>
        /// Generates an ECDH key pair.
        /// </summary>
        public void GenerateCurveKeyPair() {
            // peerKey must already exist, because its faf value picks the curve for the new local
            // key.
            localKey = (ACL)ACC.JT(peerKey.faf);
        }

        public void SetLocalKey(ACL key) {
            localKey = key;
        }

        /// <summary>
        /// Sets the peer's public key.
        /// </summary>
        /// <param name="peerPublicKey">The peer's public key.</param>
        public override void SetPeerPublicKeyBytes(byte[] peerPublicKey) {
            // Sets keyBits from the received bytes. For example, a 65-byte key in the W branch
            // gives 520 bits. In the other branch the size comes from the length of y, or is 0
            // when y is null.
            bool flag = !peerKey.MY();
            if (!flag) {
                peerKey.W = peerPublicKey;
                keyBits = peerPublicKey.Length * 8;
            } else {
                peerKey.D(peerPublicKey);
                keyBits = peerKey.y == null ? 0 : peerKey.y.Length * 8;
            }
        }

        public void SetPeerParameters(ACL key) {
            // Creates peerKey if it is missing, so this method and SetCurve can be called in
            // either order.
            bool flag = !(peerKey == null);
            if (!flag) {
                peerKey = new ACL();
            }
            peerKey.C(key, false);
            keyBits = peerKey.j();
        }

        public void SetCurve(int curve) {
            bool flag = !(peerKey == null);
            if (!flag) {
                peerKey = new ACL();
            }
            peerKey.faf = curve;
        }

        public void SetTlsCurve(int tlsCurveId, bool remember) {
            int curve = FromTlsCurveId(tlsCurveId);
            SetCurve(curve);
            bool flag = !remember;
            if (!flag) {
                // requestedKeySize then holds the TLS curve id, not a bit count.
                requestedKeySize = tlsCurveId;
            }
        }

        public int GetTlsCurveId() {
            int result = ToTlsCurveId(peerKey.faf);
            return result;
        }

        /// <summary>
        /// Curves 3 and 5 both map to 29, and 4 and 6 both map to 30. So
        /// FromTlsCurveId(ToTlsCurveId(3)) returns 5, not 3.
        /// </summary>
        public static int ToTlsCurveId(int curve) {
            int result;
            int value = curve;
            switch (value) {
            case 0:
                result = 23;
                break;
            case 1:
                result = 24;
                break;
            case 2:
                result = 25;
                break;
            case 3:
            case 5:
                result = 29;
                break;
            case 4:
            case 6:
                result = 30;
                break;
            default:
                throw new Fsk("Unknown ECC curve algorithm.");
            }
            return result;
        }

        /// <summary>
        /// Any id other than 23, 24, 25, 29 or 30 throws Fsk.
        /// </summary>
        public static int FromTlsCurveId(int tlsCurveId) {
            int result;
            int value = tlsCurveId;
            switch (value) {
            case 23:
                result = 0;
                break;
            case 24:
                result = 1;
                break;
            case 25:
                result = 2;
                break;
            case 29:
                result = 5;
                break;
            case 30:
                result = 6;
                break;
            default:
                throw new Fsk("Unknown TLS ECC curve id.");
            }
            return result;
        }

        private ACL localKey = null;

        private ACL peerKey = null;

        public EllipticCurveKey() {
        }
    }
}
