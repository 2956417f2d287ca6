/*
 * Holds an elliptic-curve key pair as raw X, Y and private-scalar byte arrays, generating it
 * lazily on the first ExportParameters call. The default path asks Windows CNG for a new key in
 * the software key storage provider, exports it as an ECCPRIVATEBLOB and splits it with ParseBlob.
 * When useCng is false, GenerateKey builds the pair in managed code from an EccKeyContext instead.
 * ImportParameters fills the same fields, so a later export returns the imported material without
 * generating anything.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace QuickBooksAdapter
{
    internal sealed class CngEccKey : EccKeyBase
    {
        /// <summary>
        /// Curve selector: 0 maps to P-256, 1 to P-384 and 2 to P-521 in GetAlgorithmName, and the
        /// same value is written to EccKeyParameters.X on export and on the managed generation
        /// path.
        /// </summary>
        int curveId = 0;
        /// <summary>
        /// Chooses between GenerateWithCng (true, the constructor default) and the managed
        /// GenerateKey path in ExportParameters.
        /// </summary>
        bool useCng = true;
        /// <summary>
        /// Each ncrypt import returns a status where 0 means success, and every call site passes a
        /// non-zero status to ThrowOnError.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
        static extern uint NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptCreatePersistedKey(IntPtr provider, out IntPtr key, string algorithmId, string keyName, int legacyKeySpec, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
        static extern uint NCryptSetProperty(IntPtr handle, string propertyName, byte[] input, int inputSize, uint flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptFinalizeKey(IntPtr key, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.Unicode)]
        static extern uint NCryptFreeObject(IntPtr handle);

        /// <summary>
        /// These three arrays stay null until a key is generated or imported, and a null publicX is
        /// what triggers generation in ExportParameters.
        /// </summary>
        byte[] privateKey = null;
        byte[] publicX = null;
        byte[] publicY = null;
        /// <summary>
        /// Keeps the context from the managed generation path or from an import, so it can be
        /// reused rather than rebuilt.
        /// </summary>
        EccKeyContext keyContext = null;
        static public string HashAlgorithm = "HASH";
        static public string HmacAlgorithm = "HMAC";
        static public string TlsPrfAlgorithm = "TLS_PRF";
        static public string ConcatAlgorithm = "SP800_56A_CONCAT";
        static public int Zero = 0;
        static public int One = 1;
        static public int Two = 2;
        static public int Three = 3;
        static public int Four = 4;
        static public int Five = 5;
        static public int Eight = 8;
        static public int Nine = 9;
        static public int Ten = 10;
        static public int Eleven = 11;
        static public int Twelve = 12;
        static private string CurveP256 = "ECDSA_P256";
        static private string CurveP384 = "ECDSA_P384";
        static private string CurveP521 = "ECDSA_P521";

        bool defaultFlag = true;
        bool extraFlag = false;

        int offset = 0;
        int count = 0;
        int position = 0;

        PaddingMode padding = PaddingMode.PKCS7;

        int blockSize = 0;
        bool initialized = false;
        bool finalized = false;

        int keySize = 0;

        static private string StorageProviderName = "Microsoft Software Key Storage Provider";

        /// <summary>
        /// Written to the key's "Export Policy" property as a 4-byte integer from
        /// BitConverter.GetBytes, which lets GenerateWithCng export the private blob in plaintext.
        /// </summary>
        static private int AllowPlaintextExport = 2;

        static private byte[] emptyBytes = new byte[0];

        public CngEccKey()
        {
            curveId = 0;
            useCng = true;
        }

        /// <summary>
        /// The public coordinates are always returned, and the private scalar only when
        /// includePrivateParameters is true. The returned object holds references to this
        /// instance's arrays rather than copies.
        /// </summary>
        public override EccKeyParameters ExportParameters(bool includePrivateParameters)
        {
            bool b = this.publicX == null;
            if (b)
            {
                b = this.useCng;
                if (b)
                {
                    this.GenerateWithCng();
                }
                else
                {
                    // The managed path fills a temporary parameters object and then takes its
                    // coordinates, scalar and context as this key's state.
                    EccKeyParameters generated = new EccKeyParameters();
                    generated.X = this.curveId;
                    GenerateKey(generated);
                    this.publicX = generated.T;
                    this.publicY = generated.B;
                    this.privateKey = generated.q;
                    this.keyContext = generated.N;
                }
            }
            EccKeyParameters result = new EccKeyParameters();
            result.X = this.curveId;
            result.T = this.publicX;
            result.B = this.publicY;
            b = includePrivateParameters;
            if (b)
            {
                result.q = this.privateKey;
            }
            return result;
        }

        public override void ImportParameters(EccKeyParameters parameters)
        {
            // Both public coordinates must be present and must pass the NonZeroChecker test,
            // otherwise the import fails before any existing state is touched.
            if (parameters.T == null || new NonZeroChecker(1, parameters.T).h() == 0 || parameters.B == null || new NonZeroChecker(1, parameters.B).h() == 0)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            // Fresh arrays of the source lengths are allocated, so this key does not share arrays
            // with the caller's parameters object.
            this.publicX = new byte[parameters.T.Length];
            BufferCopy.d(parameters.T, 0, this.publicX, 0, this.publicX.Length);
            this.publicY = new byte[parameters.B.Length];
            BufferCopy.d(parameters.B, 0, this.publicY, 0, this.publicY.Length);
            // When no private scalar is supplied, any previously held privateKey is left in place.
            if (parameters.q != null)
            {
                this.privateKey = new byte[parameters.q.Length];
                BufferCopy.d(parameters.q, 0, this.privateKey, 0, this.privateKey.Length);
            }
            this.curveId = parameters.X;
            this.keyContext = parameters.N;
        }

        /// <summary>
        /// Expects an 8-byte header followed by equal-sized fields: X, Y and, for a private blob,
        /// the scalar. A blob shorter than four bytes fails with an index exception before any
        /// checks run.
        /// </summary>
        public void ParseBlob(byte[] blob)
        {
            // The parity of header byte 3 decides the layout: an even value means three fields, an
            // odd value means two.
            bool hasPrivateKey = blob[3] % 2 == 0;
            int partCount = hasPrivateKey ? 3 : 2;
            // Example: a 104-byte private P-256 blob gives (104 - 8) / 3 = 32 bytes per field, and
            // a 72-byte public blob gives (72 - 8) / 2 = 32.
            int fieldSize = (blob.Length - 8) / partCount;
            // Sizes under 32 bytes, which is below the smallest supported curve, are rejected.
            if (fieldSize < 32)
            {
                throw new CngException("Invalid CNGKey");
            }
            this.publicX = new byte[fieldSize];
            this.publicY = new byte[fieldSize];
            int offset = 8;
            BufferCopy.d(blob, offset, this.publicX, 0, this.publicX.Length);
            offset += fieldSize;
            BufferCopy.d(blob, offset, this.publicY, 0, this.publicY.Length);
            if (hasPrivateKey)
            {
                this.privateKey = new byte[fieldSize];
                offset += fieldSize;
                BufferCopy.d(blob, offset, this.privateKey, 0, this.privateKey.Length);
            }
        }
        /// <summary>
        /// Translates curveId into the CNG algorithm name used when the key is created, and any
        /// other id yields an empty name.
        /// </summary>
        private string GetAlgorithmName()
        {
            string result;
            if (this.curveId == 0)
            {
                result = CngEccKey.CurveP256;
            }
            else
            {
                if (this.curveId == 1)
                {
                    result = CngEccKey.CurveP384;
                }
                else
                {
                    if (this.curveId == 2)
                    {
                        result = CngEccKey.CurveP521;
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Opens the provider only when the handle is still zero, so callers must start from
        /// IntPtr.Zero to obtain a new handle.
        /// </summary>
        private void OpenProvider(ref IntPtr provider)
        {
            uint status = 0U;
            if (!provider.Equals(IntPtr.Zero))
            {
                return;
            }
            status = CngEccKey.NCryptOpenStorageProvider(out provider, CngEccKey.StorageProviderName, 0);
            if (status != 0U)
            {
                this.ThrowOnError(status);
            }
        }

        /// <summary>
        /// Status 0 returns quietly, and any other value throws a CngException. Three groups of
        /// codes get fixed messages, and the rest get their value in hex.
        /// </summary>
        private void ThrowOnError(uint status)
        {
            if (status == 0U)
            {
                return;
            }
            if (status == 2148073510U)
            {
                throw new CngException("Inner Error: The supplied handle is invalid.");
            }
            if (status == 2148073512U || status == 2148073513U)
            {
                throw new CngException("Inner Error: The buffer supplied to a function was too small.");
            }
            if (status == 2148073511U)
            {
                throw new CngException("Inner Error: The parameter is incorrect.");
            }
            // Casting through ulong to long keeps the value positive, so a status of 0x1234
            // produces "Inner Error: 0x1234" in lowercase hex.
            throw new CngException("Inner Error: 0x" + Convert.ToString((long)((ulong)status), 16));
        }

        /// <summary>
        /// Follows the create, set policy, finalize, export order. The export policy has to be in
        /// place before finalizing so that the plaintext export below is allowed.
        /// </summary>
        private void GenerateWithCng()
        {
            uint status = 0U;
            IntPtr providerHandle = IntPtr.Zero;
            IntPtr keyHandle = IntPtr.Zero;
            try
            {
                this.OpenProvider(ref providerHandle);
                // A null key name creates an unnamed key, and the algorithm name comes from
                // curveId.
                status = CngEccKey.NCryptCreatePersistedKey(providerHandle, out keyHandle, this.GetAlgorithmName(), null, 0, 0);
                if (status != 0U)
                {
                    this.ThrowOnError(status);
                }
                byte[] bytes = BitConverter.GetBytes(CngEccKey.AllowPlaintextExport);
                status = CngEccKey.NCryptSetProperty(keyHandle, "Export Policy", bytes, bytes.Length, 2147483648U);
                if (status != 0U)
                {
                    this.ThrowOnError(status);
                }
                status = CngEccKey.NCryptFinalizeKey(keyHandle, 0);
                if (status != 0U)
                {
                    this.ThrowOnError(status);
                    return;
                }
                int blobSize = 0;
                // The first export call passes no buffer only to learn the required blob size.
                status = CngEccKey.NCryptExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out blobSize, 0);
                if (status != 0U)
                {
                    this.ThrowOnError(status);
                }
                byte[] blob = new byte[blobSize];
                // The second call fills a buffer of that size and then hands it to ParseBlob to
                // set publicX, publicY and privateKey.
                status = CngEccKey.NCryptExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out blobSize, 0);
                if (status != 0U)
                {
                    this.ThrowOnError(status);
                }
                this.ParseBlob(blob);
            }
            finally
            {
                // Both handles are released even when a step throws, and FreeHandle ignores
                // handles that were never opened.
                this.FreeHandle(ref providerHandle);
                this.FreeHandle(ref keyHandle);
            }
        }

        private void FreeHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                CngEccKey.NCryptFreeObject(handle);
                // Zeroing through ref stops a second FreeHandle call from freeing the same handle
                // twice.
                handle = IntPtr.Zero;
            }
        }

        public override void FromXmlString(string xmlString)
        {
        }

        public override string ToXmlString(bool includePrivateParameters)
        {
            string text = "";
            return text;
        }

        public override string SignatureAlgorithm
        {
            get
            {
                string text = "ECDsa";
                return text;
            }
        }
        public override string KeyExchangeAlgorithm
        {
            get
            {
                string result = null;
                return result;
            }
        }

        ~CngEccKey()
        {
        }
        protected override void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Creates a context when none is given and re-targets it through t when q() differs from
        /// the requested curve id. It then draws a non-zero random scalar below the order and
        /// computes the public point with one of two ladder routines.
        /// </summary>
        static private void GenerateKey(EccKeyParameters parameters)
        {
            EccKeyContext context = parameters.N;
            bool flag = context == null;
            if (flag)
            {
                parameters.N = new EccKeyContext();
            }
            context = parameters.N;
            bool flag2 = context.q() != parameters.X;
            if (flag2)
            {
                context.t(parameters.X);
            }
            LargeNumber curveParam1 = new LargeNumber();
            LargeNumber curveParam2 = new LargeNumber();
            LargeNumber curveParam3 = new LargeNumber();
            LargeNumber curveParam4 = new LargeNumber();
            LargeNumber order = new LargeNumber();
            LargeNumber modulus = new LargeNumber();
            LargeNumber privateScalar = new LargeNumber();
            LargeNumber resultX = new LargeNumber();
            LargeNumber resultY = new LargeNumber();
            LargeNumber randomValue = new LargeNumber();
            // The byte arrays fya and W are loaded as the modulus and the order, and the four
            // curve parameters are prepared against that modulus by EccKeyContext.n.
            LargeNumber.CopyFromBytes(context.fya, 0, context.fya.Length, modulus);
            LargeNumber.CopyFromBytes(context.W, 0, context.W.Length, order);
            EccKeyContext.n(context.fyc, modulus, ref curveParam1);
            EccKeyContext.n(context.o, modulus, ref curveParam2);
            EccKeyContext.n(context.fyb, modulus, ref curveParam3);
            EccKeyContext.n(context.C, modulus, ref curveParam4);
            // Reducing the random value modulo the order and retrying on zero keeps the scalar
            // within 1 to order - 1.
            do
            {
                LargeNumber.FillRandom(randomValue, order.Length);
                LargeNumber.Remainder(randomValue, order, ref privateScalar);
            }
            while (LargeNumber.IsZero(privateScalar));
            // context.R selects between the two BinaryFieldArithmetic ladders, and any other value
            // throws "Unsupported field".
            bool flag3 = context.R == 24577;
            if (flag3)
            {
                BinaryFieldArithmetic.ScalarMultiplyLadder(curveParam1, curveParam2, modulus, curveParam3, privateScalar, context.l, ref resultX, ref resultY);
            }
            else
            {
                bool flag4 = context.R == 24578;
                if (flag4)
                {
                    BinaryFieldArithmetic.LadderInversionStep(curveParam1, curveParam2, curveParam3, curveParam4, modulus, privateScalar, context.l, ref resultX, ref resultY);
                }
                else
                {
                    throw new CryptographicException("Unsupported field");
                }
            }
            // The scalar and point coordinates are written back as big-endian bytes in q, T and B,
            // which is where ExportParameters reads them from.
            parameters.q = BinaryFieldArithmetic.ToMinimalBigEndianBytes(privateScalar);
            parameters.T = BinaryFieldArithmetic.ToMinimalBigEndianBytes(resultX);
            parameters.B = BinaryFieldArithmetic.ToMinimalBigEndianBytes(resultY);
        }
    }
}
