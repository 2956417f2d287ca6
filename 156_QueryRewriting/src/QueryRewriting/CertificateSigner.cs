/*
 * Produces and checks signatures, and runs RSA encryption and decryption, for a certificate or a
 * bare AsymmetricKey. Each call is routed to one of three back ends: a PKCS#11 session, a
 * CryptoEngine bound to the native handle from certificate.kM(), or a CryptoEngine loaded with the
 * key's own parameters. The public Sign and Verify methods are thin wrappers that fix flags and
 * call SignCertificateCore, SignKeyCore or VerifyCertificateCore, and the certificate core falls
 * through to the key core when the handle path is not chosen. Inside each core the key kind is
 * tested in a fixed order, and the hashData flag decides whether data is hashed here first.
 * Signing failures surface as PgpException, while verification turns every exception into false.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class CertificateSigner
    {
        /// <summary>
        /// Default signing: PSS off, DigestInfo wrapping on, signatureFormat 0 and hashing done
        /// here, so data is the whole message rather than a digest.
        /// </summary>
        public static Byte[] SignData(Certificate certificate, Byte[] data, String hashAlgorithm)
        {
            Byte[] signature = SignCertificateCore(certificate, data, hashAlgorithm, false, true, 0, true);
            return signature;
        }

        /// <summary>
        /// Same as SignData, but the caller picks padding, DigestInfo wrapping and signatureFormat;
        /// data is still hashed here.
        /// </summary>
        public static Byte[] SignWithPadding(Certificate certificate, Byte[] data, String hashAlgorithm, Boolean usePss, Boolean wrapDigestInfo, Int32 signatureFormat)
        {
            Byte[] signature = SignCertificateCore(certificate, data, hashAlgorithm, usePss, wrapDigestInfo, signatureFormat, true);
            return signature;
        }

        /// <summary>
        /// Skips every certificate check and both the PKCS#11 and handle paths, so the key itself
        /// must be non-null with key.S() true or SignKeyCore throws.
        /// </summary>
        public static Byte[] SignWithKey(AsymmetricKey key, Byte[] data, String hashAlgorithm, Boolean usePss, Boolean wrapDigestInfo, Int32 signatureFormat)
        {
            Byte[] signature = SignKeyCore(key, data, hashAlgorithm, usePss, wrapDigestInfo, signatureFormat, true);
            return signature;
        }

        /// <summary>
        /// Passes hashData false, so data must already be the digest. A certificate whose ku() is
        /// true always throws here, because the PKCS#11 branch requires hashData.
        /// </summary>
        public static Byte[] SignRawData(Certificate certificate, Byte[] data, String hashAlgorithm, Boolean usePss, Boolean wrapDigestInfo, Int32 signatureFormat)
        {
            Byte[] signature = SignCertificateCore(certificate, data, hashAlgorithm, usePss, wrapDigestInfo, signatureFormat, false);
            return signature;
        }

        /// <summary>
        /// Chooses the back end in a fixed order. certificate.jB() must be true; then ku() true
        /// sends the call to SignPkcs11; otherwise the key from Y().Nf() is signed either through
        /// the native handle or by SignKeyCore.
        /// </summary>
        private static Byte[] SignCertificateCore(Certificate certificate, Byte[] data, String hashAlgorithm, Boolean usePss, Boolean wrapDigestInfo, Int32 signatureFormat, Boolean hashData)
        {
            AsymmetricKey key;
            CryptoEngine engine;
            Byte[] signature;

            // Nothing is checked before this call, so a null certificate throws
            // NullReferenceException here rather than PgpException.
            Boolean flag = certificate.jB();

            if (!flag)
            {
                throw new PgpException("" + "Signing Error: Cannot get the private key from the certificate.");
            }

            // Upper-cased once here so that the case-sensitive name comparisons in SignPkcs11 also
            // match input such as "sha256".
            hashAlgorithm = hashAlgorithm.ToUpper(CultureInfo.InvariantCulture);
            flag = !certificate.ku();

            // PKCS#11 path: only hashed, DigestInfo-wrapped signing is accepted. SignRawData, and
            // SignWithPadding with wrapDigestInfo false, fail here before any session is opened.
            if (!flag)
            {
                flag = wrapDigestInfo;

                if (!flag)
                {
                    throw new PgpException("" + "Signing Error: PKCS#11 RSA implementation requires wrapping DigestInfo.");
                }

                flag = hashData;

                if (!flag)
                {
                    throw new PgpException("" + "Signing Error: Hashed data is not supported in PKCS#11.");
                }

                // usePss and signatureFormat are passed on; wrapDigestInfo and hashData were only
                // checked and are not forwarded.
                signature = SignPkcs11(certificate, data, hashAlgorithm, usePss, signatureFormat);
            }
            else
            {
                key = certificate.Y().Nf();

                // The handle path is taken only when all three conditions hold: key.S() is false,
                // CryptoSettings.N() is true and kM() is non-zero. For example, S() false, N()
                // true and a non-zero handle make flag false, so signing goes through the handle.
                // S() true on its own sends the call to SignKeyCore.
                flag = key.S() || !CryptoSettings.N() || certificate.kM() == IntPtr.Zero;

                if (!flag)
                {
                    engine = new CryptoEngine();
                    flag = !key.c();

                    if (!flag)
                    {
                        // wrapDigestInfo is not forwarded on this path, because SignWithOptions
                        // takes no such argument, so both values of the flag lead to the same
                        // call.
                        engine.InitRsaFromHandle(certificate.kM());
                        flag = !hashData;

                        if (!flag)
                        {
                            data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                        }

                        signature = engine.SignWithOptions(data, hashAlgorithm, usePss, hashAlgorithm, -1);
                    }
                    else
                    {
                        flag = !key.Y();

                        if (!flag)
                        {
                            engine.InitEdDsaFromHandle(certificate.kM());
                            flag = !hashData;

                            if (!flag)
                            {
                                data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                            }

                            // signatureFormat is forwarded unchanged, as in the matching
                            // SignKeyCore branch.
                            signature = engine.EdSignWithContext(data, signatureFormat);
                        }
                        else
                        {
                            // Only keys whose c() or Y() is true are handled through a native
                            // handle. A key matching neither throws here instead of falling back
                            // to SignKeyCore.
                            throw new PgpException("" + "Unsupported non-exportable private key algorithm.");
                        }
                    }
                }
                else
                {
                    // Keys sent here also face the key.S() and SHA1 checks in SignKeyCore, which
                    // the handle path skips.
                    signature = SignKeyCore(key, data, hashAlgorithm, usePss, wrapDigestInfo, signatureFormat, hashData);
                }
            }

            return signature;
        }

        /// <summary>
        /// Signs with the key's own parameters after two preconditions: key non-null with S() true,
        /// and the SHA1 rule below. Key kinds are tried in the order c, k, Y, J, and the first true
        /// one decides the branch.
        /// </summary>
        private static Byte[] SignKeyCore(AsymmetricKey key, Byte[] data, String hashAlgorithm, Boolean usePss, Boolean wrapDigestInfo, Int32 signatureFormat, Boolean hashData)
        {
            CryptoEngine engine;
            Byte[] signature;

            Boolean flag = key != null && key.S();

            if (!flag)
            {
                throw new PgpException("" + "Signing Error: Cannot get the private key from the certificate.");
            }

            // SHA1 is refused only when IsSha1Allowed() is false, key.J() is false and the
            // upper-cased name is exactly "SHA1". For example, a key whose J() is true may use
            // SHA1 even when SHA1 is disallowed.
            flag = CryptoEngine.IsSha1Allowed() || key.J() || !hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1");

            if (!flag)
            {
                throw new PgpException("" + "Signing Error: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
            }

            engine = new CryptoEngine();

            // A CryptographicException from the engine is rewrapped as PgpException. A
            // PgpException thrown inside the try is not caught and passes through unchanged.
            try
            {
                flag = !key.c();

                if (!flag)
                {
                    engine.InitRsaParameters(key.gnv);
                    flag = !hashData;

                    if (!flag)
                    {
                        data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                    }

                    // The RSA branch takes usePss and wrapDigestInfo, passes hashAlgorithm twice
                    // and -1, and ignores signatureFormat.
                    signature = engine.SignCore(data, hashAlgorithm, usePss, hashAlgorithm, -1, wrapDigestInfo);
                }
                else
                {
                    flag = !key.k();

                    if (!flag)
                    {
                        engine.InitDsa(key.t);
                        flag = !hashData;

                        if (!flag)
                        {
                            data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                        }

                        // signatureFormat reaches the DSA signer here, unlike in the RSA branch.
                        signature = engine.SignDsaCore(data, hashAlgorithm, signatureFormat);
                    }
                    else
                    {
                        flag = !key.Y();

                        if (!flag)
                        {
                            engine.InitEdDsa(key.p);
                            flag = !hashData;

                            if (!flag)
                            {
                                data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                            }

                            signature = engine.EdSignWithContext(data, signatureFormat);
                        }
                        else
                        {
                            // J() branch: hashData must be true, yet data goes to EdSignPrehash
                            // unhashed. Here the flag only decides whether the call is allowed,
                            // not whether this method hashes.
                            flag = !key.J();

                            if (!flag)
                            {
                                flag = hashData;

                                if (!flag)
                                {
                                    throw new PgpException("Signing Error: Hashed data is not supported with EdDSA.");
                                }

                                engine.InitEdDsa(key.gnw);
                                signature = engine.EdSignPrehash(data);
                            }
                            else
                            {
                                // Reached when none of c, k, Y or J is true for the key.
                                throw new PgpException("" + "Unsupported private key algorithm.");
                            }
                        }
                    }
                }
            }
            catch (CryptographicException exception)
            {
                throw new PgpException(exception);
            }

            return signature;
        }

        /// <summary>
        /// Signs through a new PKCS#11 session restored from the certificate. certificate.jE()
        /// picks the path: 1 uses a mechanism chosen from hashAlgorithm, plus a parameter block
        /// when usePss is set; 3 hashes locally and signs the digest with mechanism 4161; any other
        /// value throws. Names are compared case-sensitively against upper-case forms, so direct
        /// callers must upper-case them as SignCertificateCore does.
        /// </summary>
        public static Byte[] SignPkcs11(Certificate certificate, Byte[] data, String hashAlgorithm, Boolean usePss, Int32 signatureFormat)
        {
            Pkcs11Session session = new Pkcs11Session(null, new object());
            Byte[] signature;

            try
            {
                session.RestoreFromEntry(certificate);
                Boolean flag = certificate.jE() == 1;

                if (flag)
                {
                    // Data is set unhashed on this path, whereas the jE() == 3 path runs
                    // CryptoEngine.ComputeHash before SetDataToSign.
                    session.SetDataToSign(data);
                    flag = !usePss;

                    if (!flag)
                    {
                        // Each accepted hash name sets three values together: the session
                        // mechanism type, hashMechanism and maskGenerator. MD5 is accepted only on
                        // the non-PSS branch below.
                        Int32 hashMechanism = 0;
                        Int32 maskGenerator = 0;
                        flag = !hashAlgorithm.Equals("SHA1");

                        if (!flag)
                        {
                            hashMechanism = 544;
                            maskGenerator = 1;
                            session.SetMechanismType(14);
                        }
                        else
                        {
                            flag = !hashAlgorithm.Equals("SHA224");

                            if (!flag)
                            {
                                hashMechanism = 597;
                                maskGenerator = 5;
                                session.SetMechanismType(71);
                            }
                            else
                            {
                                flag = !hashAlgorithm.Equals("SHA256");

                                if (!flag)
                                {
                                    hashMechanism = 592;
                                    maskGenerator = 2;
                                    session.SetMechanismType(67);
                                }
                                else
                                {
                                    flag = !hashAlgorithm.Equals("SHA384");

                                    if (!flag)
                                    {
                                        hashMechanism = 608;
                                        maskGenerator = 3;
                                        session.SetMechanismType(68);
                                    }
                                    else
                                    {
                                        flag = !hashAlgorithm.Equals("SHA512");

                                        if (!flag)
                                        {
                                            hashMechanism = 624;
                                            maskGenerator = 4;
                                            session.SetMechanismType(69);
                                        }
                                        else
                                        {
                                            throw new PgpException("" + "Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                                        }
                                    }
                                }
                            }
                        }

                        // The salt length equals the output size that CryptoEngine.HashOutputSize
                        // returns for the same name.
                        Int32 saltLength = CryptoEngine.HashOutputSize(hashAlgorithm);
                        // The block holds hashMechanism, maskGenerator and saltLength in that
                        // order. Its field width follows UseLongPointers(): 8 bytes each in 24
                        // bytes, otherwise 4 bytes each in 12. For example, with long pointers the
                        // three fields start at offsets 0, 8 and 16.
                        flag = !Pkcs11Session.UseLongPointers();

                        if (!flag)
                        {
                            Byte[] longParameters = new Byte[24];
                            Array.Copy(Pkcs11Session.ToHandleBytes(hashMechanism), 0, longParameters, 0, 8);
                            Array.Copy(Pkcs11Session.ToHandleBytes(maskGenerator), 0, longParameters, 8, 8);
                            Array.Copy(Pkcs11Session.ToHandleBytes(saltLength), 0, longParameters, 16, 8);
                            session.SetAlgorithmParameter(longParameters);
                        }
                        else
                        {
                            Byte[] shortParameters = new Byte[12];
                            Array.Copy(Pkcs11Session.ToHandleBytes(hashMechanism), 0, shortParameters, 0, 4);
                            Array.Copy(Pkcs11Session.ToHandleBytes(maskGenerator), 0, shortParameters, 4, 4);
                            Array.Copy(Pkcs11Session.ToHandleBytes(saltLength), 0, shortParameters, 8, 4);
                            session.SetAlgorithmParameter(shortParameters);
                        }
                    }
                    else
                    {
                        // Without PSS only the mechanism type is set, and no parameter block is
                        // passed to the session.
                        flag = !hashAlgorithm.Equals("SHA1");

                        if (!flag)
                        {
                            session.SetMechanismType(6);
                        }
                        else
                        {
                            flag = !hashAlgorithm.Equals("SHA224");

                            if (!flag)
                            {
                                session.SetMechanismType(70);
                            }
                            else
                            {
                                flag = !hashAlgorithm.Equals("SHA256");

                                if (!flag)
                                {
                                    session.SetMechanismType(64);
                                }
                                else
                                {
                                    flag = !hashAlgorithm.Equals("SHA384");

                                    if (!flag)
                                    {
                                        session.SetMechanismType(65);
                                    }
                                    else
                                    {
                                        flag = !hashAlgorithm.Equals("SHA512");

                                        if (!flag)
                                        {
                                            session.SetMechanismType(66);
                                        }
                                        else
                                        {
                                            flag = !hashAlgorithm.Equals("MD5");

                                            if (!flag)
                                            {
                                                session.SetMechanismType(5);
                                            }
                                            else
                                            {
                                                throw new PgpException("" + "Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sign runs only after the data, the mechanism and any parameter block are
                    // set, and GetSignature then reads its result.
                    session.Sign();
                    signature = session.GetSignature();
                }
                else
                {
                    flag = !(certificate.jE() == 3);

                    if (!flag)
                    {
                        // jE() == 3 path: hashing always happens here, usePss is ignored, and the
                        // mechanism is 4161 whatever the hash name.
                        Byte[] hash = CryptoEngine.ComputeHash(hashAlgorithm, data);
                        session.SetMechanismType(4161);
                        session.SetDataToSign(hash);
                        session.Sign();
                        // signatureFormat 1 passes the session signature through EcKey.MI; any
                        // other value returns it unchanged.
                        flag = !(signatureFormat == 1);

                        if (!flag)
                        {
                            signature = EcKey.MI(session.GetSignature());
                        }
                        else
                        {
                            signature = session.GetSignature();
                        }
                    }
                    else
                    {
                        throw new PgpException("" + "Signing Error: Cannot sign with this key algorithm: " + certificate.jx() + " in PKCS#11.");
                    }
                }
            }
            finally
            {
                // Runs on success and on every throw, so the session is logged out if logged in
                // and then reset before the result or exception leaves.
                Boolean flag = !session.IsLoggedIn();

                if (!flag)
                {
                    session.Logout();
                }

                session.Reset();
                session = null;
            }

            return signature;
        }

        /// <summary>
        /// Verification wrapper with PSS off, option -1, DigestInfo wrapping on and hashing done
        /// here.
        /// </summary>
        public static Boolean VerifyData(Certificate certificate, Byte[] signature, Byte[] data, String hashAlgorithm)
        {
            Boolean valid = VerifyCertificateCore(certificate, signature, data, hashAlgorithm, false, -1, true, true);
            return valid;
        }

        public static Boolean VerifyWithPadding(Certificate certificate, Byte[] signature, Byte[] data, String hashAlgorithm, Boolean usePss, Int32 option, Boolean wrapDigestInfo)
        {
            Boolean valid = VerifyCertificateCore(certificate, signature, data, hashAlgorithm, usePss, option, wrapDigestInfo, true);
            return valid;
        }

        /// <summary>
        /// hashData false: data is taken as an already computed digest.
        /// </summary>
        public static Boolean VerifyRawData(Certificate certificate, Byte[] signature, Byte[] data, String hashAlgorithm, Boolean usePss, Int32 option, Boolean wrapDigestInfo)
        {
            Boolean valid = VerifyCertificateCore(certificate, signature, data, hashAlgorithm, usePss, option, wrapDigestInfo, false);
            return valid;
        }

        /// <summary>
        /// Any exception, including one from certificate.Y().Nf() or a null certificate, yields
        /// false. A caller therefore cannot tell a bad signature from a failed key lookup.
        /// </summary>
        private static Boolean VerifyCertificateCore(Certificate certificate, Byte[] signature, Byte[] data, String hashAlgorithm, Boolean usePss, Int32 option, Boolean wrapDigestInfo, Boolean hashData)
        {
            AsymmetricKey key;
            Boolean valid;

            try
            {
                key = certificate.Y().Nf();
                valid = VerifyKeyCore(key, signature, data, hashAlgorithm, usePss, option, wrapDigestInfo, hashData);
            }
            catch (Exception)
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Tests key kinds in the order c, k, Y, J like SignKeyCore, but without the S() and SHA1
        /// checks. A key matching none of them leaves valid false, and option and wrapDigestInfo
        /// reach only the RSA branch.
        /// </summary>
        private static Boolean VerifyKeyCore(AsymmetricKey key, Byte[] signature, Byte[] data, String hashAlgorithm, Boolean usePss, Int32 option, Boolean wrapDigestInfo, Boolean hashData)
        {
            CryptoEngine engine = new CryptoEngine();

            Boolean valid = false;

            try
            {
                Boolean flag = !key.c();

                if (!flag)
                {
                    engine.InitRsaParameters(key.gnv);
                    flag = !hashData;

                    if (!flag)
                    {
                        data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                    }

                    valid = engine.VerifyCore(signature, data, hashAlgorithm, usePss, hashAlgorithm, option, wrapDigestInfo);
                }
                else
                {
                    flag = !key.k();

                    if (!flag)
                    {
                        engine.InitDsa(key.t);
                        flag = !hashData;

                        if (!flag)
                        {
                            data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                        }

                        valid = engine.VerifyDsa(signature, data, hashAlgorithm);
                    }
                    else
                    {
                        flag = !key.Y();

                        if (!flag)
                        {
                            flag = !hashData;

                            if (!flag)
                            {
                                data = CryptoEngine.ComputeHash(hashAlgorithm, data);
                            }

                            engine.InitEdDsa(key.p);
                            valid = engine.EdVerify(data, signature);
                        }
                        else
                        {
                            // J() branch: with hashData false the result is false without touching
                            // the engine, matching the throw in SignKeyCore. With hashData true,
                            // data goes unhashed to EdVerifyWithContext.
                            flag = !key.J();

                            if (!flag)
                            {
                                flag = hashData;

                                if (!flag)
                                {
                                    valid = false;
                                }
                                else
                                {
                                    engine.InitEdDsa(key.gnw);
                                    valid = engine.EdVerifyWithContext(data, signature);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Encrypts with the key's RSA parameters. A key whose c() is false throws before any
        /// engine is created, and a CryptographicException is rewrapped as PgpException.
        /// </summary>
        public static Byte[] EncryptData(Certificate certificate, Byte[] data)
        {
            AsymmetricKey key = certificate.Y().Nf();
            Boolean flag = key.c();

            if (!flag)
            {
                throw new PgpException("" + "Public Key Encryption only supported with RSA certificates");
            }

            CryptoEngine engine = new CryptoEngine();

            try
            {
                engine.InitRsaParameters(key.gnv);
                Byte[] result = engine.RsaEncrypt(data);
                return result;
            }
            catch (CryptographicException exception)
            {
                throw new PgpException(exception);
            }
        }

        /// <summary>
        /// Calls RsaDecrypt on data after the same c() check. The engine is bound to kM() under the
        /// same three-part condition as SignCertificateCore's handle path, otherwise to key.gnv;
        /// the early return skips the parameter path.
        /// </summary>
        public static Byte[] EncryptPkcs11Data(Certificate certificate, Byte[] data)
        {
            AsymmetricKey key = certificate.Y().Nf();
            Boolean flag = key.c();

            if (!flag)
            {
                throw new PgpException("" + "Public Key Encryption only supported with RSA certificates");
            }

            CryptoEngine engine = new CryptoEngine();

            try
            {
                // With S() false, N() true and a non-zero handle, flag is false and the handle
                // branch runs.
                flag = key.S() || !CryptoSettings.N() || certificate.kM() == IntPtr.Zero;

                if (!flag)
                {
                    engine.InitRsaFromHandle(certificate.kM());
                    Byte[] handleResult = engine.RsaDecrypt(data);
                    return handleResult;
                }

                engine.InitRsaParameters(key.gnv);
                Byte[] result = engine.RsaDecrypt(data);
                return result;
            }
            catch (CryptographicException exception)
            {
                throw new PgpException(exception);
            }
        }
    }
}
