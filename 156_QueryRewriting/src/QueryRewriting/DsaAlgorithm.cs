/*
 * Forwards each IDsaKeyHolder call to one DsaImplementation instance and keeps a copy of the
 * parameters last given to SetParameters.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class DsaAlgorithm : IDsaKeyHolder
    {
        private DsaImplementation dsa = new DsaImplementation();
        private DSAParameters parameters = new DSAParameters();

        /// <summary>
        /// Replaces the instance before loading value, so no earlier state carries over.
        /// GetParameters returns this stored copy rather than reading dsa, and GetParametersFor
        /// leaves the copy unchanged.
        /// </summary>
        public void SetParameters(DSAParameters value)
        {
            dsa = new DsaImplementation();
            dsa.dPo(value);
            parameters = value;
        }

        public DSAParameters GetParameters()
        {
            DSAParameters result = parameters;
            return result;
        }

        public DSAParameters GetParametersFor(Int32 keySize)
        {
            dsa.KeySize = keySize;
            DSAParameters result = dsa.c(true, false);
            return result;
        }

        public void ClearKey()
        {
            dsa.k();
        }

        /// <summary>
        /// signatureFormat goes to dsa.k before dsa.R produces the signature, in that order.
        /// </summary>
        public Byte[] SignData(Byte[] data, String hashAlgorithm, Int32 signatureFormat)
        {
            dsa.k(signatureFormat);
            Byte[] signature = dsa.R(data, hashAlgorithm);
            return signature;
        }

        public Boolean VerifyData(Byte[] data, Byte[] signature, String hashAlgorithm)
        {
            Boolean valid = dsa.F(signature, hashAlgorithm, data);
            return valid;
        }
    }
}
