/*
 * Holds the key material for staged file encryption: a master key, a file key and an IV, with
 * CBC-mode transforms of data. The first constructor draws a random IV of 16 bytes and a random
 * file key as long as the master key. The other two constructors take the file key and IV either
 * as strings or from JSON metadata. Both of those then derive convertedKey through B. The static
 * methods build the JSON bodies that describe the key size and the wrapped key.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal class hpO
    {
        private Byte[] masterKey;
        private Byte[] iv;

        private Byte[] convertedKey;
        private Byte[] fileKey;
        private Int32 keySize;

        public hpO(String masterKey)
        {
            this.masterKey = OK.px(masterKey);
            // keySize is measured in bits. For example, a 32-byte master key gives 256.
            this.keySize = this.masterKey.Length * 8;
            this.iv = mp.lq(16);
            this.fileKey = mp.lq(this.masterKey.Length);
        }
        public hpO(String masterKey, String encryptedKey, String iv)
        {
            this.masterKey = OK.px(masterKey);
            this.keySize = this.masterKey.Length * 8;
            this.iv = OK.px(iv);
            this.fileKey = OK.px(encryptedKey);
            this.convertedKey = this.B();
        }
        public hpO(String masterKey, rT metadata)
        {
            this.masterKey = OK.px(masterKey);
            this.keySize = this.masterKey.Length * 8;
            // Only an algorithm that passes the OK.KB comparison with AES_CBC is accepted. A
            // missing algorithm entry is not checked at all.
            if (metadata.c("/json/EncryptionAgent/EncryptionAlgorithm"))
            {
                metadata.S("/json/EncryptionAgent/EncryptionAlgorithm");
                String algorithm = metadata.J();
                if (OK.KB(algorithm, "AES_CBC", true) == false)
                {
                    throw new IT("CoreException", OK.pW("The encrypt method '{0}' hasn't been supported yet.", new String[] { algorithm }));
                }
            }
            if (metadata.c("/json/WrappedContentKey/EncryptedKey"))
            {
                metadata.S("/json/WrappedContentKey/EncryptedKey");
                this.fileKey = OK.px(metadata.J());
            }
            if (metadata.c("/json/ContentEncryptionIV"))
            {
                metadata.S("/json/ContentEncryptionIV");
                this.iv = OK.px(metadata.J());
            }
            // If the metadata lacked the key or IV path, the matching field is still null when B
            // runs.
            this.convertedKey = this.B();
        }

        public String K()
        {
            String item = OK.pW(this.iv);
            return item;
        }

        /// <summary>
        /// Transforms the file key in ECB mode with PKCS7 padding under the master key and caches
        /// the outcome in convertedKey. Because of the cache, O and B share one stored value, and
        /// whichever of them runs first decides it.
        /// </summary>
        public String O()
        {
            if (this.convertedKey == null)
            {
                JOd cipher = new JOd();
                cipher.D("ecb");
                cipher.e("PKCS7");
                cipher.K(this.masterKey);
                cipher.H(this.fileKey);
                this.convertedKey = cipher.G(this.fileKey, true);
            }
            String item = OK.pW(this.convertedKey);
            return item;
        }

        /// <summary>
        /// Computes the same cached key as O but with the cipher's e call, and returns the bytes
        /// instead of a string.
        /// </summary>
        public Byte[] B()
        {
            if (this.convertedKey == null)
            {
                JOd cipher = new JOd();
                cipher.D("ecb");
                cipher.e("PKCS7");
                cipher.K(this.masterKey);
                cipher.H(this.fileKey);
                this.convertedKey = cipher.e(this.fileKey, true);
            }
            Byte[] item = this.convertedKey;
            return item;
        }

        public Int32 W()
        {
            Int32 item = this.keySize;
            return item;
        }

        /// <summary>
        /// Runs the data through CBC with PKCS7 padding, keyed by fileKey and the IV, and returns
        /// the output as a new TV.
        /// </summary>
        public TV K(TV data)
        {
            hhA output = new hhA();
            JOd cipher = new JOd();
            cipher.D("cbc");
            cipher.e("PKCS7");

            cipher.K(this.fileKey);
            cipher.J(this.iv);

            cipher.S(data.N(), 0, data.x());
            cipher.R(output);
            cipher.H();

            TV item = new TV(output.G());
            return item;
        }

        /// <summary>
        /// Runs the same CBC setup but keyed by convertedKey. hUU uses this on downloaded S3 data
        /// and reports the result as Decrypted.
        /// </summary>
        public TV O(TV data)
        {
            hhA output = new hhA();
            JOd cipher = new JOd();
            cipher.D("cbc");
            cipher.e("PKCS7");
            cipher.K(this.convertedKey);
            cipher.J(this.iv);
            cipher.S(data.N(), 0, data.x());
            cipher.R(output);
            cipher.S();
            TV item = new TV(output.G());
            return item;
        }

        /// <summary>
        /// The body alternates names and values. queryId and smkId are included only when the
        /// settings hold them, and keySize is always sent.
        /// </summary>
        public static String K(hpO encryption, heX settings)
        {
            hhJ body = new hhJ();
            if (OK.ip(settings.kL("_querystagequeryid")) == false)
            {
                body.Add("queryId");
                body.Add(settings.kL("_querystagequeryid"));
            }
            if (OK.ip(settings.kL("_querystagesmkid")) == false)
            {
                body.Add("smkId");
                body.Add(settings.kL("_querystagesmkid"));
            }
            body.Add("keySize");
            body.Add("" + encryption.W());
            String item = hph.x(body);
            return item;
        }

        /// <summary>
        /// Builds the metadata document whose WrappedContentKey/EncryptedKey and
        /// ContentEncryptionIV paths match the ones the metadata constructor reads. Calling
        /// encryption.O here fills its cached converted key.
        /// </summary>
        public static String B(hpO encryption)
        {
            hhJ body = new hhJ();
            body.Add("EncryptionMode");
            body.Add("FullBlob");
            hhJ wrappedKey = new hhJ();
            wrappedKey.Add("KeyId");
            wrappedKey.Add("symmKey1");
            wrappedKey.Add("EncryptedKey");
            wrappedKey.Add(encryption.O());
            wrappedKey.Add("Algorithm");
            wrappedKey.Add("AES_CBC_256");
            body.Add("WrappedContentKey");
            body.Add(wrappedKey);

            hhJ agent = new hhJ();
            agent.Add("Protocol");
            agent.Add("1.0");
            agent.Add("EncryptionAlgorithm");
            agent.Add("AES_CBC_256");
            body.Add("EncryptionAgent");
            body.Add(agent);
            body.Add("ContentEncryptionIV");
            body.Add(encryption.K());
            hhJ wrapping = new hhJ();
            wrapping.Add("EncryptionLibrary");
            wrapping.Add("Java 5.3.0");
            body.Add("KeyWrappingMetadata");
            body.Add(wrapping);

            String item = hph.x(body);
            return item;
        }
    }
}
