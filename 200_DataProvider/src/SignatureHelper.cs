using System;
using System.Security.Cryptography;

namespace DataProvider {
    /// <summary>
    /// Static helpers that sign and verify with the key held by a CertStoreSettings or a raw
    /// KeyStore. Signing throws ArchiveException on failure, while verification reports every
    /// failure as false.
    /// </summary>
    internal sealed class SignatureHelper
    {
        /// <summary>
        /// Signs the requested data using the specified signature method. The digest specified may be ignored or modified according to the specified certificate's key contents.
        /// </summary>
        /// <param name="cert">
        /// The <see cref="CertStoreSettings"/> object containing the private key to use in signing the data.
        /// </param>
        /// <param name="data">
        /// The data to hash and sign.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use. Can be null if the private key includes a preferred digest internally. The internal preference always takes precedence.
        /// </param>
        /// <returns>The signed data.</returns>
        public static byte[] SignData(CertStoreSettings cert, byte[] data, string digestName)
        {
            // Call the full function.
            byte[] results = Sign(cert, data, digestName, false, 0);

            // Return the results.
            return results;
        }

        /// <summary>
        /// Signs the requested data using the specified signature method. The digest specified may be ignored or modified according to the specified certificate's key contents.
        /// </summary>
        /// <param name="cert">
        /// The <see cref="CertStoreSettings"/> object containing the private key to use in signing the data.
        /// </param>
        /// <param name="data">
        /// The data to hash and sign.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use. Can be null if the private key includes a preferred digest internally. The internal preference always takes precedence.
        /// </param>
        /// <param name="considerFIPSCompliance">
        /// Whether or not to consider FIPS compliance when determining the hash algorithm to use.
        /// </param>
        /// <param name="saltLength">
        /// The salt length passed to the DSA and elliptic-curve signers when the key is used directly.
        /// </param>
        /// <returns>The signed data.</returns>
        public static byte[] Sign(CertStoreSettings cert, byte[] data, string digestName, bool considerFIPSCompliance, int saltLength)
        {
            // Make sure we got a certificate to work with.
            if (!cert.XE())
            {
                // Raised before the key is read, so a certificate without a private key never
                // reaches the key store.
                throw new ArchiveException("Signing Error: Cannot get the private key from the certificate.");
            }

            // Get the private key.
            KeyStore key = cert.H().Dp();

            // Check to see if the key has an internal preference for it's digest name.
            if (key.IsEcdsa())
            {
                // For elliptic-curve keys the digest is forced by the curve parameters, so the
                // caller's digestName is overwritten. Any other fkl value leaves the caller's
                // digest in place, which may be null.
                if (key.ecParameters.fkl == 0)
                {
                    digestName = "SHA256";
                }
                else if (key.ecParameters.fkl == 1)
                {
                    digestName = "SHA384";
                }
                else if (key.ecParameters.fkl == 2)
                {
                    digestName = "SHA512";
                }
            }

            // Filled by exactly one branch below, or the method throws before it is read.
            byte[] signature;

            // Check to see if we want to use unmanaged code.
            if (!key.HasKeyData() && ByteConstants.W() && cert.WW() != IntPtr.Zero)
            {
                // Create a native implementation providing this key as authoratitive for the signature process.
                CryptoFacade native = new CryptoFacade();

                // See if this is an RSA key.
                if (key.IsRsa())
                {

                    // Use the key handle to acquire the key then sign it.
                    native.ImportRsaHandle(cert.WW());

                    // Hash the data..
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // Sign the hash.
                    signature = native.RsaSignWithParams(dataHash, digestName, considerFIPSCompliance, digestName, -1);
                }
                // See if this is an elliptic-curve key.
                else if (key.IsEcdsa())
                {

                    // Use the key handle to acquire the key then sign it.
                    native.ImportEdDsaHandle(cert.WW());

                    // Hash the data..
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // Sign the hash.
                    signature = native.EdDsaSign(dataHash);
                }
                else
                {
                    // The handle path only supports RSA and elliptic-curve keys. A DSA or EdDSA
                    // key with no key data and a live handle ends here instead of falling back to
                    // SignWithKey.
                    throw new ArchiveException("Unsupported non-exportable private key algorithm.");
                }
            }
            else
            {
                // Perform the actual signing.
                signature = SignWithKey(key, data, digestName, considerFIPSCompliance, saltLength);
            }

            // Return the results.
            return signature;
        }

        /// <summary>
        /// Signs the requested data using the specified signature method. The digest specified may be ignored or modified according to the specified private key contents.
        /// </summary>
        /// <param name="key">
        /// The <see cref="KeyStore"/> object containing the private key to use in signing the data.
        /// </param>
        /// <param name="data">
        /// The data to hash and sign.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use.
        /// </param>
        /// <param name="considerFIPSCompliance">
        /// Whether or not to consider FIPS compliance when determining the hash algorithm to use.
        /// </param>
        /// <param name="saltLength">
        /// The salt length passed to the DSA and elliptic-curve signers. Ignored in other cases.
        /// </param>
        /// <returns>The signed data.</returns>
        public static byte[] SignWithKey(KeyStore key, byte[] data, string digestName, bool considerFIPSCompliance, int saltLength)
        {
            // Make sure we got a private key to work with.
            if (key == null || !key.HasKeyData())
            {
                // Checked up front so a key without private material fails with a clear message
                // rather than inside an engine.
                throw new ArchiveException("Signing Error: Cannot get the private key from the certificate.");
            }

            // Check to see if the key has an internal preference for it's digest name.
            if (key.IsEcdsa())
            {
                // Repeated here because SignWithKey is public and may be called without going
                // through Sign. This keeps the curve's digest authoritative on both paths.
                if (key.ecParameters.fkl == 0)
                {
                    digestName = "SHA256";
                }
                else if (key.ecParameters.fkl == 1)
                {
                    digestName = "SHA384";
                }
                else if (key.ecParameters.fkl == 2)
                {
                    digestName = "SHA512";
                }
            }

            // Create the implementation providing this key as authoratitive for the signature process.
            CryptoFacade provider = new CryptoFacade();

            // Only CryptographicException is rewrapped. ArchiveException and other exceptions from
            // the branches pass through unchanged.
            try
            {
                byte[] signature;

                // Check to see if we know how to do this natively.
                if (key.IsRsa())
                {
                    // The key must be imported before the hash is signed; the provider holds no
                    // key until then.
                    provider.ImportRsaParameters(key.rsaParameters);

                    // Hash the data..
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // Sign the hash.
                    signature = provider.RsaSignWithParams(dataHash, digestName, considerFIPSCompliance, digestName, -1);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsDsa())
                {
                    // saltLength reaches the DSA signer here; the RSA branch instead always passes
                    // -1.
                    provider.ImportDsaParameters(key.dsaParameters);

                    // Hash the data..
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // Sign the hash.
                    signature = provider.DsaSignWithParams(dataHash, digestName, saltLength);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsEcdsa())
                {
                    // The elliptic-curve key goes through the same import as EdDSA but is given
                    // the hash of the data. The EdDSA branch below signs the raw data instead.
                    provider.ImportEdDsaKey(key.ecParameters);

                    // Hash the data..
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // Sign the hash.
                    signature = provider.EdDsaSignWithContext(dataHash, saltLength);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsEdDsa())
                {
                    // EdDSA hashes internally, so the data is passed unhashed and digestName is
                    // not used.
                    provider.ImportEdDsaKey(key.edParameters);

                    // Sign the data.
                    signature = provider.ProcessEdDsaBlock(data);
                }
                // We don't know how to use this key.
                else
                {
                    // Also reached for a key that reports none of the four supported types.
                    throw new ArchiveException("Unsupported private key algorithm.");
                }

                // Return the results.
                return signature;
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // Rewrapped so callers see one exception type for engine failures.
                throw new ArchiveException(e);
            }
        }

        /// <summary>
        /// Verifies the specified signature against the provided data using the specified digest.
        /// </summary>
        /// <param name="cert">
        /// The <see cref="CertStoreSettings"/> object containing the public key to use in verifying the signature.
        /// </param>
        /// <param name="signature">
        /// The signature to verify the data against.
        /// </param>
        /// <param name="data">
        /// The data to hash and verify.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use in verifying the signature. Ignored if it does not apply to the provided key.
        /// </param>
        /// <returns>Whether or not the signature is valid for the sepecified data.</returns>
        public static bool Verify(CertStoreSettings cert, byte[] signature, byte[] data, string digestName)
        {
            // Call the "full" function.
            bool result = TryVerify(cert, signature, data, digestName, false);

            // Return the result.
            return result;
        }

        /// <summary>
        /// Verifies the specified signature against the provided data using the specified digest.
        /// </summary>
        /// <param name="cert">
        /// The <see cref="CertStoreSettings"/> object containing the public key to use in verifying the signature.
        /// </param>
        /// <param name="signature">
        /// The signature to verify the data against.
        /// </param>
        /// <param name="data">
        /// The data to hash and verify.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use in verifying the signature. Ignored if it does not apply to the provided key.
        /// </param>
        /// <param name="considerFIPSCompliance">
        /// Whether or not to consider FIPS compliance when determining the hash algorithm to use.
        /// </param>
        /// <returns>Whether or not the signature is valid for the specified data.</returns>
        public static bool TryVerify(CertStoreSettings cert, byte[] signature, byte[] data, string digestName, bool considerFIPSCompliance)
        {
            // Any exception, including a null certificate or a missing public key, becomes false
            // rather than propagating.
            try
            {
                // Get the public key from the certificate.
                KeyStore key = cert.H().Dp();

                // Call the managed version to verify the signature.
                return VerifyWithKey(key, signature, data, digestName, considerFIPSCompliance);
            }
            catch (Exception)
            {
                // Fall trough...
            }

            // Return false to indicate failure.
            return false;
        }

        /// <summary>
        /// Verifies the specified signature against the provided data using the specified digest.
        /// </summary>
        /// <param name="key">
        /// The <see cref="KeyStore"/> object containing the public key to use in verifying the signature.
        /// </param>
        /// <param name="signature">
        /// The signature to verify the data against.
        /// </param>
        /// <param name="data">
        /// The data to hash and verify.
        /// </param>
        /// <param name="digestName">
        /// The name of the digest to use in verifying the signature. Ignored if it does not apply to the provided key.
        /// </param>
        /// <param name="considerFIPSCompliance">
        /// Whether or not to consider FIPS compliance when determining the hash algorithm to use.
        /// </param>
        /// <returns>Whether or not the signature is valid for the specified data.</returns>
        public static bool VerifyWithKey(KeyStore key, byte[] signature, byte[] data, string digestName, bool considerFIPSCompliance)
        {
            // Check to see if the key has an internal preference for it's digest name.
            if (key.IsEcdsa())
            {
                // The curve-mandated digest must match the one used in SignWithKey, or signatures
                // made there never verify here.
                if (key.ecParameters.fkl == 0)
                {
                    digestName = "SHA256";
                }
                else if (key.ecParameters.fkl == 1)
                {
                    digestName = "SHA384";
                }
                else if (key.ecParameters.fkl == 2)
                {
                    digestName = "SHA512";
                }
            }

            // Create the implementation providing this key as authoratitive for the verification process.
            CryptoFacade provider = new CryptoFacade();

            // An unknown key type falls out of the branches to false, just as an exception does.
            try
            {
                // Check to see if we know how to do this natively.
                if (key.IsRsa())
                {
                    // Hash the data.
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // In this method the hash is computed before the key import, which is the
                    // reverse of the order in SignWithKey. Neither step depends on the other.
                    provider.ImportRsaParameters(key.rsaParameters);

                    // Verify the signature.
                    return provider.RsaVerifyWithParams(signature, dataHash, digestName, considerFIPSCompliance, digestName, -1, true);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsDsa())
                {
                    // Hash the data.
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // DsaVerifyHash receives the digest name, but no salt length is passed on
                    // verification.
                    provider.ImportDsaParameters(key.dsaParameters);

                    // Verify the signature.
                    return provider.DsaVerifyHash(signature, dataHash, digestName);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsEcdsa())
                {
                    // Hash the data.
                    byte[] dataHash = CryptoFacade.ComputeHashOneShot(digestName, data);

                    // The signature is passed after the hash here, while RSA and DSA take it
                    // first.
                    provider.ImportEdDsaKey(key.ecParameters);

                    // Verify the signature.
                    return provider.EdDsaVerify(dataHash, signature);
                }
                // Check to see if we know how to do this natively.
                else if (key.IsEdDsa())
                {
                    // The raw data is verified, matching the EdDSA signing branch, which also
                    // skips prehashing.
                    provider.ImportEdDsaKey(key.edParameters);

                    // Verify the signature.
                    return provider.VerifyEdDsaBlock(data, signature);
                }
            }
            catch (Exception)
            {
            }

            // Return false to indicate failure.
            return false;
        }
    }
}
