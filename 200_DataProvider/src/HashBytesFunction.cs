using System;

namespace DataProvider
{
    /// <summary>
    /// HASHBYTES(algorithm, data) hashes a string or a byte array with the named algorithm. The
    /// algorithm name is case-insensitive.
    /// </summary>
    internal class HashBytesFunction : ScalarFunction
    {

        /// <summary>
        /// Name of the MD5 hash algorithm.
        /// </summary>
        private const string MD5 = "md5";

        /// <summary>
        /// Name of the SHA1 hash algorithm.
        /// </summary>
        private const string SHA1 = "sha1";

        /// <summary>
        /// Name of the SHA2 256 hash algorithm.
        /// </summary>
        private const string SHA2 = "sha2_256";

        /// <summary>
        /// Name of the SHA2 512 hash algorithm.
        /// </summary>
        private const string SHA2_512 = "sha2_512";

        /// <summary>
        /// Name of the SHA3 224 hash algorithm.
        /// </summary>
        private const string SHA3_224 = "sha3_224";

        /// <summary>
        /// Name of the SHA3 256 hash algorithm.
        /// </summary>
        private const string SHA3_256 = "sha3_256";

        /// <summary>
        /// Name of the SHA3 384 hash algorithm.
        /// </summary>
        private const string SHA3_384 = "sha3_384";

        /// <summary>
        /// Name of the SHA3 512 hash algorithm.
        /// </summary>
        private const string SHA3_512 = "sha3_512";

        /// <summary>
        /// Constructor.
        /// </summary>
        public HashBytesFunction() : base("HASHBYTES", 1, 2, 2) {}


        /// <see cref="ScalarFunction.Evaluate"/>
        public override Object Evaluate(FormulaContext context, object[] parameters)
        {
            ValidateArguments(parameters);

            // If either the algorithm or the data is null, the result is null before any type
            // check.
            if (IsTrueValue(parameters[0]) || IsTrueValue(parameters[1])) return null;
            // The name is lower-cased so that it can match the lower-case constants above.
            string hashType = parameters[0].ToString().ToLower();


            if (parameters[1] is string || parameters[1] is byte[])
            {
                byte[] data = null;
                // Strings are turned into bytes by StringUtil.xI before hashing, so the encoding
                // that call uses decides the hash of text input.
                if (parameters[1] is string) data = StringUtil.xI((string)parameters[1]);
                else if (parameters[1] is byte[]) data = (byte[])parameters[1];

                // Each SQL-level name is mapped to the algorithm name that
                // ConnectionHelper.ComputeHash expects.
                if (hashType.Equals(MD5)) return ConnectionHelper.ComputeHash("MD5", data);
                else if (hashType.Equals(SHA1)) return ConnectionHelper.ComputeHash("SHA-1", data);
                else if (hashType.Equals(SHA2)) return ConnectionHelper.ComputeHash("SHA-256", data);
                else if (hashType.Equals(SHA2_512)) return ConnectionHelper.ComputeHash("SHA-512", data);
                else if (hashType.Equals(SHA3_224)) return ConnectionHelper.ComputeHash("SHA3-224", data);
                else if (hashType.Equals(SHA3_256)) return ConnectionHelper.ComputeHash("SHA3-256", data);
                else if (hashType.Equals(SHA3_384)) return ConnectionHelper.ComputeHash("SHA3-384", data);
                else if (hashType.Equals(SHA3_512)) return ConnectionHelper.ComputeHash("SHA3-512", data);

            }
            else throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted."));

            // An unrecognised algorithm name with valid data returns null rather than raising an
            // error.
            return null;
        }

    }
}
