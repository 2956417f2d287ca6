/*
 * Holds the key material for one encryption: a master key, a content key, an IV and a cached
 * wrapped key. Decoded key and IV text comes through JQ.PQ and is encoded back with JQ.Wz. A new
 * instance either generates a random 16-byte IV and a content key as long as the master key, or
 * loads those values from encoded strings or a metadata document. The wrapped key is computed from
 * the content key with an ECB/PKCS7 cipher keyed by the master key, then cached. The CBC methods
 * process data with that IV, using either the content key or the wrapped key. v builds the request
 * parameters that report the key size.
 */
namespace owo240q
{
    using Ruh = R;
    using Ruu = hm;
    using Oas = F;
    using mm = NBJ;
    using JQ = NBN;
    using mp = NBH;
    using RGc = nz;
    using Rmi = qK;

    internal class NBs
    {
        private byte[] masterKey;
        private byte[] iv;
        private byte[] wrappedKey;
        private byte[] contentKey;
        private int keySizeBits;

        public NBs(string encodedMasterKey)
        {
            masterKey = JQ.PQ(encodedMasterKey);
            // For example, a 32-byte master key gives 256.
            keySizeBits = masterKey.Length * 8;
            // In this constructor, wrappedKey stays null until b or D fills it.
            iv = hk.tF(16);
            contentKey = hk.tF(masterKey.Length);
        }

        public NBs(string encodedMasterKey, string encodedContentKey, string encodedIv)
        {
            masterKey = JQ.PQ(encodedMasterKey);
            keySizeBits = masterKey.Length * 8;
            iv = JQ.PQ(encodedIv);
            contentKey = JQ.PQ(encodedContentKey);
            wrappedKey = D();
        }

        public NBs(string encodedMasterKey, mp metadata)
        {
            masterKey = JQ.PQ(encodedMasterKey);
            keySizeBits = masterKey.Length * 8;
            // Each entry is read only when present. An algorithm other than AES_CBC, with letter
            // case ignored, throws. A document without key or IV entries leaves those fields null.
            if (metadata.P("/json/EncryptionAgent/EncryptionAlgorithm"))
            {
                metadata.e("/json/EncryptionAgent/EncryptionAlgorithm");
                var algorithm = metadata.J();
                if (!JQ.YY(algorithm, "AES_CBC", true))
                {
                    throw new fL("CoreException", JQ.Wg("The encrypt method '{0}' hasn't been supported yet.", algorithm));
                }
            }
            if (metadata.P("/json/WrappedContentKey/EncryptedKey"))
            {
                metadata.e("/json/WrappedContentKey/EncryptedKey");
                contentKey = JQ.PQ(metadata.J());
            }
            if (metadata.P("/json/ContentEncryptionIV"))
            {
                metadata.e("/json/ContentEncryptionIV");
                iv = JQ.PQ(metadata.J());
            }
            wrappedKey = D();
        }

        public string P()
        {
            var result = JQ.Wz(iv);
            return result;
        }

        /// <summary>
        /// Shares the wrappedKey cache with D, so whichever of the two runs first decides the
        /// cached bytes, and later calls only re-encode them.
        /// </summary>
        public string b()
        {
            Oas cipher;
            string result;

            if (wrappedKey == null)
            {
                cipher = new Oas();
                cipher.u("ecb");
                cipher.L("PKCS7");
                cipher.X(masterKey);
                cipher.P(contentKey);
                wrappedKey = cipher.b(contentKey, true);
            }
            result = JQ.Wz(wrappedKey);
            return result;
        }

        /// <summary>
        /// The constructors that load existing material call this method, so the cache is already
        /// filled when they finish.
        /// </summary>
        public byte[] D()
        {
            Oas cipher;
            byte[] result;

            if (wrappedKey == null)
            {
                cipher = new Oas();
                cipher.u("ecb");
                cipher.L("PKCS7");
                cipher.X(masterKey);
                cipher.P(contentKey);
                wrappedKey = cipher.P(contentKey, true);
            }
            result = wrappedKey;
            return result;
        }

        public int E()
        {
            var result = keySizeBits;
            return result;
        }

        /// <summary>
        /// Runs the whole buffer through a CBC/PKCS7 cipher keyed with contentKey and the stored
        /// IV, and finishes with J. m instead uses wrappedKey and finishes with o.
        /// </summary>
        public byte[] u(byte[] data)
        {
            Ruh output = new Ruh();
            Oas cipher = new Oas();
            cipher.u("cbc");
            cipher.L("PKCS7");
            cipher.X(contentKey);
            cipher.b(iv);
            cipher.a(data, 0, data.Length);
            cipher.v(output);
            cipher.J();
            var result = output.b();
            return result;
        }

        public pa m(pa input)
        {
            Ruh output = new Ruh();
            Oas cipher = new Oas();
            cipher.u("cbc");
            cipher.L("PKCS7");
            cipher.X(wrappedKey);
            cipher.b(iv);
            cipher.a(input.E(), 0, input.D());
            cipher.v(output);
            cipher.o();
            var result = new pa(output.b());
            return result;
        }

        /// <summary>
        /// Works like u, but takes its input from a qK source instead of a byte array.
        /// </summary>
        public byte[] J(Rmi input)
        {
            Ruh output = new Ruh();
            Oas cipher = new Oas();
            cipher.u("cbc");
            cipher.L("PKCS7");
            cipher.X(contentKey);
            cipher.b(iv);
            cipher.i(input);
            cipher.v(output);
            cipher.J();
            var result = output.b();
            return result;
        }

        /// <summary>
        /// queryId and smkId are added only when JQ.Wx returns false for the statement's values.
        /// keySize is always added. For example, a query id with a blank smk id and a 16-byte key
        /// gives queryId, &lt;id&gt;, keySize and 128.
        /// </summary>
        public static string v(NBs encryption, RGc statement)
        {
            Ruu values = new Ruu();

            if (!JQ.Wx(statement.xQ("_querystagequeryid")))
            {
                values.Add("queryId");
                values.Add(statement.xQ("_querystagequeryid"));
            }

            if (!JQ.Wx(statement.xQ("_querystagesmkid")))
            {
                values.Add("smkId");
                values.Add(statement.xQ("_querystagesmkid"));
            }

            values.Add("keySize");
            values.Add(encryption.E().ToString());
            var result = mm.o(values);
            return result;
        }
    }
}
