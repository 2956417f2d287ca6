/*
 * Implements HASHBYTES. The first argument names the algorithm and is matched case-insensitively;
 * the second supplies the data. A string is converted to bytes through jj.Su, and a byte array is
 * used as is. The lower-cased name is mapped to an algorithm name, which is passed with the data
 * to De.rk, and that result is returned. A second argument of any other type throws, and an
 * unrecognised algorithm name falls through to null.
 */
using System;

namespace ue240u
{
    internal class NrF : Clr
    {
        public NrF()
            : base("HASHBYTES", 1, 2, 2)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);

            if (X(args[0]) || X(args[1]))
            {
                return null;
            }

            // ToLower uses the current culture, and only the lower-cased form is compared below,
            // so "SHA2_256" selects SHA-256 just as "sha2_256" does.
            string type = args[0].ToString().ToLower();
            if (args[1] is string || args[1] is byte[])
            {
                byte[] data = null;
                if (args[1] is string)
                {
                    data = jj.Su((string)args[1]);
                }
                else if (args[1] is byte[])
                {
                    data = (byte[])args[1];
                }

                // Eight names are recognised: md5, sha1, sha2_256, sha2_512, sha3_224, sha3_256,
                // sha3_384 and sha3_512.
                if (type.Equals("md5"))
                {
                    return De.rk("MD5", data);
                }
                else if (type.Equals("sha1"))
                {
                    return De.rk("SHA-1", data);
                }
                else if (type.Equals("sha2_256"))
                {
                    return De.rk("SHA-256", data);
                }
                else if (type.Equals("sha2_512"))
                {
                    return De.rk("SHA-512", data);
                }
                else if (type.Equals("sha3_224"))
                {
                    return De.rk("SHA3-224", data);
                }
                else if (type.Equals("sha3_256"))
                {
                    return De.rk("SHA3-256", data);
                }
                else if (type.Equals("sha3_384"))
                {
                    return De.rk("SHA3-384", data);
                }
                else if (type.Equals("sha3_512"))
                {
                    return De.rk("SHA3-512", data);
                }

            }
            else
            {
                // The type check runs before the algorithm name is looked at, so a bad data type
                // throws even when the name is unknown.
                throw Nro.X("Function", Nro.e("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted."));
            }
            // Reached only when the data type was accepted but the name matched none of the
            // branches, for example "sha2_384".
            return null;
        }

    }
}
