/*
 * Wraps one native RSA key handle as an AsymmetricAlgorithm and keeps a cached RSAParameters copy
 * of its numbers. A key enters in one of three ways: w imports a blob built from supplied
 * parameters, x takes the private key of a certificate, and H generates a new key. Each of them
 * first hands any existing keyHandle to REX.U. ExportKey reads the blob back from the handle into
 * the cache, so s and x refresh keyParameters once a key is set. La, LX and Ln size their output
 * with a first call that passes no buffer and then fill it with a second call, while S only
 * reports whether a zero status came back.
 */
using System;
using System.Security;
using System.Text;
using System.Security.Cryptography;
namespace fn240G
{
    internal sealed class RPJ : AsymmetricAlgorithm  , ROb{
        /// <summary>
        /// Forwards to w, so the same blob building and replacement of any current handle apply.
        /// </summary>
        public void kr(RSAParameters parameters)
        {
            this.w(parameters);
        }
        /// <summary>
        /// Returns the cached parameters as last stored by w, x, s or ExportKey without querying
        /// the handle. RSAParameters is a struct, so the caller gets its own copy of the fields,
        /// but the byte arrays stay shared.
        /// </summary>
        public RSAParameters WC()
        {
            var result = this.keyParameters;
            return result;
        }
        /// <summary>
        /// Same as s with private parameters requested: when no handle exists, H first generates a
        /// key whose Length comes from flag.
        /// </summary>
        public RSAParameters kf(int flag)
        {
            var result = this.s(flag, true);
            return result;
        }
        /// <summary>
        /// Hands the handle to REX.U if one is held and nulls every array in the cached parameters.
        /// A later WC then returns an empty set, and La, LX, Ln and S throw until a new key is
        /// loaded.
        /// </summary>
        public void Wf()
        {
            if (this.keyHandle != IntPtr.Zero)
            {
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            this.keyParameters.D = null;
            this.keyParameters.DP = null;
            this.keyParameters.DQ = null;
            this.keyParameters.Exponent = null;
            this.keyParameters.InverseQ = null;
            this.keyParameters.Modulus = null;
            this.keyParameters.P = null;
            this.keyParameters.Q = null;
        }
        /// <summary>
        /// Builds a key blob from parameters and imports it as the new keyHandle. The cache is
        /// stored and passed to Rgb.lc before any field is read, so the blob is built from what
        /// Rgb.lc leaves. Modulus and Exponent must be non-null because their lengths are read in
        /// every case.
        /// </summary>
        public void w(RSAParameters parameters)
        {
            uint status = 0;
            this.keyParameters = parameters;
            Rgb.lc(ref this.keyParameters);
            IntPtr providerHandle = IntPtr.Zero;
            byte[] bytes;
            string blobType;
            if (this.keyHandle != IntPtr.Zero)
            {
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            // The provider handle opened with REX.e serves only this import. Once the import
            // starts, the finally block below passes it back to REX.U even if the import throws.
            status = REX.U(out providerHandle, REX.e, 0);
            if (status != 0U)
            {
                this.CheckStatus(status);
            }
            // The layout depends on which fields are present. If P and Q are set but any of DP,
            // DQ, InverseQ or D is missing or empty, RED.W is used with type RED.E. If P or Q is
            // missing, RED.erk is used with RED.B. Otherwise every field is set and RED.y is used
            // with RED.s.
            if (this.keyParameters.P != null && this.keyParameters.P.Length > 0 && this.keyParameters.Q != null && this.keyParameters.Q.Length > 0 && (this.keyParameters.DP == null || this.keyParameters.DP.Length <= 0 || this.keyParameters.DQ == null || this.keyParameters.DQ.Length <= 0 || this.keyParameters.InverseQ == null || this.keyParameters.InverseQ.Length <= 0 || this.keyParameters.D == null || this.keyParameters.D.Length <= 0))
            {
                bytes = RED.W;
                blobType = RED.E;
            }
            else if (this.keyParameters.P == null || this.keyParameters.P.Length <= 0 || this.keyParameters.Q == null || this.keyParameters.Q.Length <= 0)
            {
                bytes = RED.erk;
                blobType = RED.B;
            }
            else
            {
                bytes = RED.y;
                blobType = RED.s;
            }
            // The bit length comes from the modulus byte count: a 256-byte modulus gives 256 << 3
            // = 2048.
            int bitLength = this.keyParameters.Modulus.Length << 3;
            // The header order is marker, bit length, exponent length, modulus length, then the P
            // and Q lengths, each number passed through ARH.Ht with width 4. ExportKey reads this
            // same order back.
            ARw blob = new ARw();
            blob.e(bytes);
            blob.e(ARH.Ht(bitLength, 4));
            blob.e(ARH.Ht(this.keyParameters.Exponent.Length, 4));
            blob.e(ARH.Ht(this.keyParameters.Modulus.Length, 4));
            // The marker is compared by reference, which works because bytes was assigned one of
            // these same RED arrays above. Layouts without primes get two 4-byte zero fields, so
            // the header is the same size in every case.
            if (bytes == RED.W || bytes == RED.y)
            {
                blob.e(ARH.Ht(this.keyParameters.P.Length, 4));
                blob.e(ARH.Ht(this.keyParameters.Q.Length, 4));
            }
            else
            {
                blob.e(new byte[4]);
                blob.e(new byte[4]);
            }
            // Values follow the header in the order their lengths appear. DP, DQ, InverseQ and D
            // are added, in the order ExportKey expects, only for the RED.y layout.
            blob.e(this.keyParameters.Exponent);
            blob.e(this.keyParameters.Modulus);
            if (bytes == RED.W || bytes == RED.y)
            {
                blob.e(this.keyParameters.P);
                blob.e(this.keyParameters.Q);
                if (bytes == RED.y)
                {
                    blob.e(this.keyParameters.DP);
                    blob.e(this.keyParameters.DQ);
                    blob.e(this.keyParameters.InverseQ);
                    blob.e(this.keyParameters.D);
                }
            }
            try
            {
                // The import writes the new handle straight into keyHandle. A non-zero status goes
                // to CheckStatus, which throws ORS.
                status = REX.c(providerHandle, IntPtr.Zero, blobType, IntPtr.Zero, out this.keyHandle, blob.N(), blob.m(), 0);
                if (status != 0U)
                {
                    this.CheckStatus(status);
                }
            }
            finally
            {
                REX.U(ref providerHandle);
            }
        }
        /// <summary>
        /// Loads the private key tied to cert and then fills the cached parameters from it.
        /// cspProviderName must be non-null because its Length is read; when it is non-empty, it is
        /// stored on the key after loading.
        /// </summary>
        public void x(nint cert, string cspProviderName)
        {
            nint privateKeyHandle = IntPtr.Zero;
            nint providerHandle = IntPtr.Zero;
            int keySpec = 0;
            bool free = false;
            uint status = 0;
            if (this.keyHandle != IntPtr.Zero)
            {
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            // REz.o fills privateKeyHandle, keySpec and free. A false return throws ORS before
            // keyHandle is set, so the object is left with no key.
            if (!REz.o(cert, 65536, IntPtr.Zero, ref privateKeyHandle, ref keySpec, ref free))
            {
                throw new ORS("Inner Error: Cannot acquire this non-exportable private key");
            }
            // With keySpec -1 the acquired handle becomes keyHandle unchanged. Values 1 and 2 go
            // through REX.l below, and any other value throws.
            if (keySpec == -1)
            {
                this.keyHandle = privateKeyHandle;
            }
            else
            {
                if (keySpec != 2 && keySpec != 1)
                {
                    throw new ORS("Inner Error: Unsupported private key handle");
                }
                // The converted handle is written straight into keyHandle. privateKeyHandle is
                // then released with REz.R when free is set, because only the converted handle is kept.
                status = REX.l(ref providerHandle, ref this.keyHandle, privateKeyHandle, IntPtr.Zero, keySpec, 0);
                if (status != 0U)
                {
                    this.CheckStatus(status);
                }
                if (free)
                {
                    REz.R(privateKeyHandle, 0U);
                }
            }
            if (cspProviderName.Length > 0)
            {
                // The name is encoded as UTF-16 with a trailing null character, so a 5-character
                // name gives 12 bytes. It is then passed to REX.U with property REX.Q.
                byte[] bytes = Encoding.Unicode.GetBytes(cspProviderName + "\0");
                status = REX.U(this.keyHandle, REX.Q, bytes, bytes.Length, 0U);
                if (status != 0U)
                {
                    this.CheckStatus(status);
                }
            }
            // The private layout is tried first. If that throws ORS, the public layout is tried,
            // so a key that refuses the private export still yields Modulus and Exponent. A second
            // failure propagates as ORS.
            try
            {
                this.ExportKey(true, ref this.keyParameters);
            }
            catch (ORS)
            {
                try
                {
                    this.ExportKey(false, ref this.keyParameters);
                }
                catch (ORS ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Returns the key's numbers, generating a key through H first when none is held. ExportKey
        /// overwrites the cache on every call, so WC afterwards returns the same values.
        /// </summary>
        public RSAParameters s(int flag, bool includePrivateParameters)
        {
            if (this.keyHandle == IntPtr.Zero)
                this.H(flag);
            this.ExportKey(includePrivateParameters, ref this.keyParameters);
            var result = this.keyParameters;
            return result;
        }
        /// <summary>
        /// Reads the key from keyHandle as RSAFULLPRIVATEBLOB or RSAPUBLICBLOB and splits the blob
        /// into a new RSAParameters written to parameters. The first call passes no buffer, and the
        /// length it sets in cbResult sizes the buffer for the second call.
        /// </summary>
        private void ExportKey(bool private_key, ref RSAParameters parameters)
        {
            uint status = 0;
            int cbResult = 0;
            string tszBlobType = private_key ? "RSAFULLPRIVATEBLOB" : "RSAPUBLICBLOB";
            status = REX.U(this.keyHandle, IntPtr.Zero, tszBlobType, IntPtr.Zero, null, 0, out cbResult, 0);
            if (status != 0U)
            {
                this.CheckStatus(status);
            }
            byte[] buf = new byte[cbResult];
            status = REX.U(this.keyHandle, IntPtr.Zero, tszBlobType, IntPtr.Zero, buf, buf.Length, out cbResult, 0);
            if (status != 0U)
            {
                this.CheckStatus(status);
            }
            parameters = new RSAParameters();
            string blobType = "";
            int offset = 0;
            // The bytes at offset 0 are tested with ARw.e for 4 bytes against RED.y, RED.W and
            // RED.erk in turn. When none matches, blobType stays empty and only Exponent and
            // Modulus are read.
            if (ARw.e(buf, 0, RED.y, offset, 4))
            {
                blobType = RED.s;
            }
            else if (ARw.e(buf, 0, RED.W, offset, 4))
            {
                blobType = RED.E;
            }
            else if (ARw.e(buf, 0, RED.erk, offset, 4))
            {
                blobType = RED.B;
            }
            offset += 4;
            // Lengths are read by ARH.lw as 4-byte fields at offsets 4, 8 and 12. For the prime
            // layouts, the P and Q lengths follow at offsets 16 and 20; otherwise those 8 bytes
            // are skipped, so values always start at offset 24.
            int bitLength = (int)ARH.lw(buf, offset, 4);
            offset += 4;
            int exponentLength = (int)ARH.lw(buf, offset, 4);
            offset += 4;
            int modulusLength = (int)ARH.lw(buf, offset, 4);
            offset += 4;
            int primeLength = 0;
            int primeQLength = 0;
            if (blobType == RED.s || blobType == RED.E)
            {
                primeLength = (int)ARH.lw(buf, offset, 4);
                offset += 4;
                primeQLength = (int)ARH.lw(buf, offset, 4);
                offset += 4;
            }
            else
            {
                offset += 8;
            }
            // Example: for a 3-byte exponent and a 256-byte modulus, Exponent is copied from
            // offset 24 and Modulus from offset 27.
            parameters.Exponent = new byte[exponentLength];
            System.Array.Copy(buf, offset, parameters.Exponent, 0, exponentLength);
            offset += exponentLength;
            parameters.Modulus = new byte[modulusLength];
            System.Array.Copy(buf, offset, parameters.Modulus, 0, modulusLength);
            offset += modulusLength;
            if (blobType == RED.s || blobType == RED.E)
            {
                parameters.P = new byte[primeLength];
                System.Array.Copy(buf, offset, parameters.P, 0, primeLength);
                offset += primeLength;
                parameters.Q = new byte[primeQLength];
                System.Array.Copy(buf, offset, parameters.Q, 0, primeQLength);
                offset += primeQLength;
                if (blobType == RED.s)
                {
                    // DP and InverseQ take P's length, DQ takes Q's length, and D takes the
                    // modulus length, matching the order w writes them.
                    parameters.DP = new byte[primeLength];
                    System.Array.Copy(buf, offset, parameters.DP, 0, primeLength);
                    offset += primeLength;
                    parameters.DQ = new byte[primeQLength];
                    System.Array.Copy(buf, offset, parameters.DQ, 0, primeQLength);
                    offset += primeQLength;
                    parameters.InverseQ = new byte[primeLength];
                    System.Array.Copy(buf, offset, parameters.InverseQ, 0, primeLength);
                    offset += primeLength;
                    parameters.D = new byte[modulusLength];
                    System.Array.Copy(buf, offset, parameters.D, 0, modulusLength);
                }
            }
        }
        /// <summary>
        /// Generates a new key on a freshly opened provider. The key is created with AlgorithmId,
        /// its "Export Policy" is set from REX.g, and "Length" is set from flag only when flag is
        /// positive. The final REX.U(keyHandle, 0) call runs only after those properties are set.
        /// </summary>
        public void H(int flag)
        {
            uint status = 0;
            IntPtr providerHandle = IntPtr.Zero;
            if (this.keyHandle != IntPtr.Zero)
                REX.U(ref this.keyHandle);
            try
            {
                status = REX.U(out providerHandle, REX.e, 0);
                if (status != 0U)
                    this.CheckStatus(status);
                string algorithmId = RPJ.AlgorithmId;
                status = REX.U(providerHandle, out this.keyHandle, algorithmId, null, 0, 0);
                if (status != 0U)
                    this.CheckStatus(status);
                byte[] exportPolicy = BitConverter.GetBytes(REX.g);
                status = REX.U(this.keyHandle, "Export Policy", exportPolicy, exportPolicy.Length, 2147483648U);
                if (status != 0U)
                    this.CheckStatus(status);
                if (flag > 0)
                {
                    // flag is written as its 4 BitConverter bytes, so 2048 is stored as a 4-byte
                    // integer in machine byte order.
                    byte[] keyLength = BitConverter.GetBytes(flag);
                    status = REX.U(this.keyHandle, "Length", keyLength, keyLength.Length, 0U);
                    if (status != 0U)
                        this.CheckStatus(status);
                }
                status = REX.U(this.keyHandle, 0);
                if (status != 0U)
                {
                    this.CheckStatus(status);
                }
            }
            finally
            {
                // The provider handle goes back to REX.U whether creation succeeded or not, while
                // keyHandle is kept.
                REX.U(ref providerHandle);
            }
        }
        /// <summary>
        /// Transforms data with the current key. The first call passes a null buffer and length 0,
        /// and a second call fills a buffer of pdwDataLen bytes. The result keeps that first size,
        /// with no trimming. When encryption is true, tweak must be non-null because its Length is
        /// read.
        /// </summary>
        public byte[] La(byte[] data, bool encryption, byte[] tweak, string hash_alg_name, string certHash)
        {
            byte[] buffer = (byte[])null;
            int pdwDataLen = 0;
            uint status = 0;
            if (this.keyHandle == IntPtr.Zero)
                throw new ORS("Specified RSA keys are invalid.");
            if (encryption)
            {
                // The RED.hh record carries the hash name chosen by x, so "sha256" becomes
                // "SHA256", plus tweak and its length.
                RED.hh pPaddingInfo = new RED.hh();
                pPaddingInfo.G = this.x(hash_alg_name);
                pPaddingInfo.X = tweak;
                pPaddingInfo.u = tweak.Length;
                status = REX.d(this.keyHandle, data, data.Length, ref pPaddingInfo, (byte[])null, 0, out pdwDataLen, REX.h);
                if (status != 0U)
                    this.CheckStatus(status);
                buffer = new byte[pdwDataLen];
                status = REX.d(this.keyHandle, data, data.Length, ref pPaddingInfo, buffer, buffer.Length, out pdwDataLen, REX.h);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            else
            {
                // This path passes no padding record and uses flag REX.Y instead of REX.h.
                status = REX.l(this.keyHandle, data, data.Length, IntPtr.Zero, (byte[])null, 0, out pdwDataLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
                buffer = new byte[pdwDataLen];
                status = REX.l(this.keyHandle, data, data.Length, IntPtr.Zero, buffer, buffer.Length, out pdwDataLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            byte[] result = buffer;
            return result;
        }
        /// <summary>
        /// Uses the same two-call sizing and padding choices as La, but through REX.q and REX.n.
        /// </summary>
        public byte[] LX(byte[] data, bool encryption, byte[] tweak, string hash_alg_name, string certHash)
        {
            byte[] buffer = (byte[])null;
            int pdwDataLen = 0;
            uint status = 0;
            if (this.keyHandle == IntPtr.Zero)
                throw new ORS("Specified RSA keys are invalid.");
            if (encryption)
            {
                RED.hh pPaddingInfo = new RED.hh();
                pPaddingInfo.G = this.x(hash_alg_name);
                pPaddingInfo.X = tweak;
                pPaddingInfo.u = tweak.Length;
                status = REX.q(this.keyHandle, data, data.Length, ref pPaddingInfo, (byte[])null, 0, out pdwDataLen, REX.h);
                if (status != 0U)
                    this.CheckStatus(status);
                buffer = new byte[pdwDataLen];
                status = REX.q(this.keyHandle, data, data.Length, ref pPaddingInfo, buffer, buffer.Length, out pdwDataLen, REX.h);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            else
            {
                status = REX.n(this.keyHandle, data, data.Length, IntPtr.Zero, (byte[])null, 0, out pdwDataLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
                buffer = new byte[pdwDataLen];
                status = REX.n(this.keyHandle, data, data.Length, IntPtr.Zero, buffer, buffer.Length, out pdwDataLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            // When the second call reports fewer bytes than the first, the buffer is cut to
            // pdwDataLen, so callers see only the bytes written.
            if (pdwDataLen < buffer.Length)
                Array.Resize(ref buffer, pdwDataLen);
            byte[] result = buffer;
            return result;
        }
        /// <summary>
        /// Signs data, passed unchanged to REX.w or REX.y, and returns a signature sized by a first
        /// call with a null buffer. Throws ORS when no key is loaded.
        /// </summary>
        public byte[] Ln(byte[] data, string hashAlg, bool pss_padding, string certHash, int pss_saltlen)
        {
            byte[] signature = (byte[])null;
            uint status = 0;
            int pdwSigLen = 0;
            if (this.keyHandle == IntPtr.Zero)
                throw new ORS("Specified RSA keys are invalid.");
            byte[] bytes;
            if (pss_padding)
            {
                RED.hL phPSSPaddingInfo = new RED.hL();
                // A salt length of -1 is replaced by the length of data, so 32 bytes of data give
                // a 32-byte salt.
                if (pss_saltlen == -1)
                {
                    pss_saltlen = data.Length;
                }
                phPSSPaddingInfo.c = pss_saltlen;
                phPSSPaddingInfo.a = this.x(hashAlg);
                status = REX.w(this.keyHandle, ref phPSSPaddingInfo, data, data.Length, (byte[])null, 0, out pdwSigLen, REX.R);
                if (status != 0U)
                    this.CheckStatus(status);
                signature = new byte[pdwSigLen];
                status = REX.w(this.keyHandle, ref phPSSPaddingInfo, data, data.Length, signature, signature.Length, out pdwSigLen, REX.R);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            else
            {
                // Without PSS, only the hash name from x goes into the RED.hI record, and flag
                // REX.Y is used.
                RED.hI phBCRYPT_ALG_IDPaddingInfo = new RED.hI();
                phBCRYPT_ALG_IDPaddingInfo.Q = this.x(hashAlg);
                status = REX.y(this.keyHandle, ref phBCRYPT_ALG_IDPaddingInfo, data, data.Length, (byte[])null, 0, out pdwSigLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
                signature = new byte[pdwSigLen];
                status = REX.y(this.keyHandle, ref phBCRYPT_ALG_IDPaddingInfo, data, data.Length, signature, signature.Length, out pdwSigLen, REX.Y);
                if (status != 0U)
                    this.CheckStatus(status);
            }
            bytes = signature;
            return bytes;
        }
        /// <summary>
        /// Checks signature against data using the same padding and salt rules as Ln. Any non-zero
        /// status, whatever its cause, yields false instead of an exception; only a missing key
        /// throws.
        /// </summary>
        public bool S(byte[] signature, byte[] data, string hashAlg, bool pss_padding, string certHash, int pss_saltlen, bool FIPS_PUBKEY_COMPLAI_MODE)
        {
            uint status = 0;
            if (this.keyHandle == IntPtr.Zero)
                throw new ORS("Specified ECC keys are invalid.");
            if (pss_padding)
            {
                RED.hL phPSSPaddingInfo = new RED.hL();
                if (pss_saltlen == -1)
                {
                    pss_saltlen = data.Length;
                }
                phPSSPaddingInfo.c = pss_saltlen;
                phPSSPaddingInfo.a = this.x(hashAlg);
                status = REX.P(this.keyHandle, ref phPSSPaddingInfo, data, data.Length, signature, signature.Length, REX.R);
            }
            else
            {
                RED.hI phBCRYPT_ALG_IDPaddingInfo = new RED.hI();
                phBCRYPT_ALG_IDPaddingInfo.Q = this.x(hashAlg);
                status = REX.G(this.keyHandle, ref phBCRYPT_ALG_IDPaddingInfo, data, data.Length, signature, signature.Length, REX.Y);
            }
            bool verified = status == 0U;
            return verified;
        }
        /// <summary>
        /// Maps a hash name to the name placed in padding records. When ARH.dc(oid) is true the
        /// result is SHA1. Otherwise matching uses ToUpper, so "sha384" gives "SHA384", while RAW
        /// and any unlisted name both give an empty string.
        /// </summary>
        public string x(string oid)
        {
            string name;
            if (ARH.dc(oid))
            {
                name = "SHA1";
            }
            else
            {
                oid = oid.ToUpper();
                if (oid.Equals("SHA1"))
                {
                    name = "SHA1";
                }
                else if (oid.Equals("SHA256"))
                {
                    name = "SHA256";
                }
                else if (oid.Equals("SHA384"))
                {
                    name = "SHA384";
                }
                else if (oid.Equals("SHA512"))
                {
                    name = "SHA512";
                }
                else if (oid.Equals("RAW"))
                {
                    name = "";
                }
                else if (oid.Equals("MD2"))
                {
                    name = "MD2";
                }
                else if (oid.Equals("MD4"))
                {
                    name = "MD4";
                }
                else if (oid.Equals("MD5"))
                {
                    name = "MD5";
                }
                else
                {
                    name = "";
                }
            }
            string result = name;
            return result;
        }
        /// <summary>
        /// Turns a non-zero status into ORS. Four known codes get fixed messages, and any other
        /// code is shown in lowercase hex, so 255 becomes "Inner Error: 0xff".
        /// </summary>
        private void CheckStatus(uint errcode)
        {
            if ((long)errcode == 0L) return;
            if ((long)errcode == 2148073510L)
                throw new ORS("Inner Error: The supplied handle is invalid.");
            if ((long)errcode == 2148073512L)
                throw new ORS("Inner Error: The buffer supplied to a function was too small.");
            if ((long)errcode == 2148073513L)
                throw new ORS("Inner Error: The requested operation is not supported.");
            if ((long)errcode == 2148073511L)
                throw new ORS("Inner Error: The parameter is incorrect.");
            throw new ORS("Inner Error: 0x" + Convert.ToString((long)errcode, 16));
        }
        /// <summary>
        /// Only the native key handle is released here; the cached parameters are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.keyHandle != IntPtr.Zero)
            {
                REX.U(ref this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Reports "RSA" as the signature algorithm; the key exchange algorithm below is null.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                var result = "RSA";
                return result;
            }
        }
        public override string KeyExchangeAlgorithm
        {
            get
            {
                var result = (string)null;
                return result;
            }
        }
        /// <summary>
        /// XML import and export do nothing: FromXmlString ignores its input, and ToXmlString
        /// returns an empty string whatever the flag.
        /// </summary>
        public override void FromXmlString(string xmlstring) { }
        override public string ToXmlString(bool includePrivateParameters)
        {
            var result = "";
            return result;
        }
        /// <summary>
        /// Zero means no key is loaded. La, LX, Ln and S throw while it is zero, and s generates a
        /// key through H instead.
        /// </summary>
        private IntPtr keyHandle = IntPtr.Zero;
        /// <summary>
        /// Holds the last parameters set or exported; w, x and s overwrite it.
        /// </summary>
        private RSAParameters keyParameters = new RSAParameters();
        /// <summary>
        /// Algorithm identifier that H passes when creating a key.
        /// </summary>
        private static string AlgorithmId = "RSA";
    }
}
