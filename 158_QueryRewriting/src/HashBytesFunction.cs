/*
 * Implements the HASHBYTES scalar function. After the shared argument-count check, it lowercases
 * the first argument as an algorithm token. The second argument becomes a byte array, used as
 * given or built through StringUtil.hc when it is text. The token selects one of eight standard
 * algorithm names, which is passed with the bytes to DataTypeConverter.fp, and that result is
 * returned. An unknown token yields null, and any content that is neither string nor byte array
 * raises a function error.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression HASHBYTES implementation.</summary>
    internal class HashBytesFunction : ScalarFunctionBase
    {
        public HashBytesFunction()
            : base("HASHBYTES", 1, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            // If IsValidArgument is true for either argument, the call returns null before either
            // value is read.
            if (this.IsValidArgument(args[0]) || this.IsValidArgument(args[1]))
            {
                return null;
            }

            // Matching below is exact after lowercasing, so "SHA2_256" selects SHA-256 while
            // "sha256" matches nothing and falls through to the final null.
            string algorithm = args[0].ToString().ToLower();

            if ((args[1] is string || args[1] is byte[]))
            {
                byte[] hashContent = null;
                if (args[1] is string)
                {
                    hashContent = StringUtil.hc((string)args[1]);
                }
                else if (args[1] is byte[])
                {
                    hashContent = (byte[])args[1];
                }

                if (algorithm.Equals("md5"))
                {
                    return DataTypeConverter.fp("MD5", hashContent);
                }

                if (algorithm.Equals("sha1"))
                {
                    return DataTypeConverter.fp("SHA-1", hashContent);
                }

                if (algorithm.Equals("sha2_256"))
                {
                    return DataTypeConverter.fp("SHA-256", hashContent);
                }

                if (algorithm.Equals("sha2_512"))
                {
                    return DataTypeConverter.fp("SHA-512", hashContent);
                }

                if (algorithm.Equals("sha3_224"))
                {
                    return DataTypeConverter.fp("SHA3-224", hashContent);
                }

                if (algorithm.Equals("sha3_256"))
                {
                    return DataTypeConverter.fp("SHA3-256", hashContent);
                }

                if (algorithm.Equals("sha3_384"))
                {
                    return DataTypeConverter.fp("SHA3-384", hashContent);
                }

                if (algorithm.Equals("sha3_512"))
                {
                    return DataTypeConverter.fp("SHA3-512", hashContent);
                }
            }
            else
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': The parameter is not valid. Only string or binary inputs are accepted.", this.GetName());
            }

            return null;
        }
    }
}
