/*
 * Wraps a Windows X509Store and gives named operations over it: look up a certificate and copy its
 * details into an OiK, export private or public keys, build the issuer chain, add generated or
 * imported certificates, remove certificates, and sign a certificate request with a stored RSA
 * key. ug must run first because it opens the store that every other method reads. The store
 * password from ug is later used to load generated PFX data. The last d call leaves its subject,
 * data and OiK result in fields that tp and p read, so p needs d to have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using lanteren;

namespace lanteren
{
    /// <summary>
    /// Most lookups scan store.Certificates without stopping early, so when several certificates
    /// match, the last match in store order wins.
    /// </summary>
    internal sealed class Oyh : Onn, Oin
    {
        /// <summary>
        /// Holds the result of the latest d call. It stays null until d runs, and p reads it.
        /// </summary>
        private OiK certificateInfo = null;

        /// <summary>
        /// Opened by ug and released by tN. Methods that add certificates open and close it again
        /// around each write.
        /// </summary>
        private X509Store store = null;

        /// <summary>
        /// Subject of the latest d call. tp uses it as its filter, where "*" means every
        /// certificate, and p uses it for the issuer and the public-key lookup.
        /// </summary>
        private string subject = "";

        /// <summary>
        /// Store password from ug. It is passed to OOz.v when building PFX data and used again to
        /// load that data, with an empty string meaning no password.
        /// </summary>
        private string password = "";

        /// <summary>
        /// Data of the latest d call after Ong.k, used by p to find the matching public key.
        /// </summary>
        private byte[] certificateData = Onn.b;

        protected internal Oyh()
            : base(new object())
        {
        }

        /// <summary>
        /// When disposing is true, the store is closed before the base class cleans up. When it is
        /// false, the store is left alone.
        /// </summary>
        public override void xy(bool disposing)
        {
            if (disposing)
            {
                tN();
            }

            base.xy(disposing);
        }

        /// <summary>
        /// Location 0 selects CurrentUser, and any other value selects LocalMachine. Example:
        /// location 2 opens the LocalMachine store whose name comes from Ong.HB(storeName). The
        /// store is opened read-write so later Add and Remove calls work.
        /// </summary>
        public void ug(int location, byte[] storeName, string storePassword)
        {
            password = storePassword;

            store = new X509Store(Ong.HB(storeName), location == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
        }

        /// <summary>
        /// Safe to call twice, because the field is cleared after Close and a second call does
        /// nothing.
        /// </summary>
        public void tN()
        {
            if (store != null)
            {
                store.Close();
                store = null;
            }
        }

        /// <summary>
        /// Looks up by subject name or by data, leaving issuer and serial empty so d does not take
        /// its issuer/serial branch.
        /// </summary>
        public OiK gC(string subjectName, byte[] data)
        {
            OiK result = d("", "", subjectName, data);

            return (result);
        }

        /// <summary>
        /// Looks up by issuer and serial number. The subject is empty and the data is null, so only
        /// the first branch in d can match.
        /// </summary>
        public OiK gC(string issuer, string serialNumber)
        {
            OiK result = d(issuer, serialNumber, "", null);

            return (result);
        }

        /// <summary>
        /// Records the search inputs in fields, then scans every certificate. When both issuer and
        /// serial are given, only an exact match on both counts. Otherwise, an exact subject match,
        /// a partial OOz.a match while nothing has been found yet, or a data match through Ong.Ky
        /// all replace the current pick. Example: certificate A matches the subject exactly and a
        /// later certificate B matches the data, so B is returned. If nothing matches, a fresh
        /// empty OiK is returned.
        /// </summary>
        public OiK d(string issuer, string serialNumber, string subjectName, byte[] data)
        {
            X509Certificate2 found = null;
            
            subject = subjectName;

            certificateData = Ong.k(data);

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (issuer.Length > 0 && serialNumber.Length > 0)
                {
                    if (issuer.Equals(candidate.Issuer) &&
                        serialNumber.Equals(candidate.SerialNumber))
                    {
                        found = candidate;
                    }
                }
                else if (subjectName.Length > 0 &&
                    subjectName.Equals(candidate.Subject))
                {
                    found = candidate;
                }
                else if (found == null &&
                    subjectName.Length > 0 &&
                    OOz.a(subjectName, candidate.Subject))
                {
                    found = candidate;
                }
                else if (Ong.Ky(OOz.T(data), candidate.Export(X509ContentType.Cert)))
                {
                    found = candidate;
                }
            }

            // A new OiK is created on every call, so fields from an earlier search never carry
            // over.
            certificateInfo = new OiK();

            if (found == null)
            {
                return (certificateInfo);
            }

            certificateInfo.X(Ong.k(found.RawData));
            certificateInfo.L(o(found));
            certificateInfo.E(q(found));
            certificateInfo.h(c(found));
            // Issuer and subject are stored with their name parts in reverse order.
            certificateInfo.P(ReverseNameOrder(found.Issuer));
            certificateInfo.c(k(found));
            certificateInfo.k(P(found));
            certificateInfo.w(found.PublicKey.Key.KeySize);
            certificateInfo.n(found.SerialNumber);
            certificateInfo.F(w(found));
            certificateInfo.j(ReverseNameOrder(found.Subject));

            // The MD5, SHA1 and SHA256 fingerprints are computed over the full DER encoding of the
            // certificate.
            certificateInfo.s(OOz.Y("MD5", found.RawData));

            certificateInfo.LX(OOz.Y("SHA1", found.RawData));
            certificateInfo.LL(OOz.Y("SHA256", found.RawData));

            certificateInfo.LE(d(found));
            certificateInfo.Ly(found.FriendlyName);

            return (certificateInfo);
        }

        /// <summary>
        /// Splits on ", ", trims stray commas, and prepends each part. Example: "CN=a, O=b, C=US"
        /// becomes "CN=a" after the first part, then "O=b, CN=a", and finally "C=US, O=b, CN=a". An
        /// empty name gives "".
        /// </summary>
        private string ReverseNameOrder(string name)
        {
            string result = name;
            string[] parts;

            parts = result.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

            result = "";

            foreach (string part in parts)
            {
                result = (result.Length > 0 ? part.Trim(new char[] { ',' }) + ", " : part.Trim(new char[] { ',' })) + result;
            }

            return (result);
        }

        /// <summary>
        /// Removes every certificate whose friendly name or subject equals name exactly, not just
        /// the first one.
        /// </summary>
        public void tv(string name)
        {
            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    store.Remove(candidate);
                }
            }
        }

        /// <summary>
        /// Start of validity, formatted by OOv.n with a day-month-year plus 24-hour time pattern.
        /// </summary>
        protected internal string o(X509Certificate2 certificate)
        {
            string date = OOv.n(certificate.NotBefore, "dd-MMM-yyyy HH:mm:ss");

            return (date);
        }

        protected internal string q(X509Certificate2 certificate)
        {
            string date = OOv.n(certificate.NotAfter, "dd-MMM-yyyy HH:mm:ss");

            return (date);
        }

        /// <summary>
        /// Copies each extension as its OID value, raw bytes and critical flag, in the store's
        /// order. A certificate with no extensions gives an empty list.
        /// </summary>
        protected internal nRT c(X509Certificate2 certificate)
        {
            nRT result = new nRT();

            foreach (X509Extension extension in certificate.Extensions)
            {
                result.Add(new OOJ(extension.Oid.Value, extension.RawData, extension.Critical));
            }

            return (result);
        }

        /// <summary>
        /// Falls back to the subject when the friendly name is empty.
        /// </summary>
        protected internal string k(X509Certificate2 certificate)
        {
            string name = certificate.FriendlyName.Length > 0 ? certificate.FriendlyName : certificate.Subject;

            return (name);
        }

        /// <summary>
        /// Finds the last certificate whose friendly name or subject equals name. It exports the
        /// full private parameters, including private values, and encodes them with the
        /// key-algorithm identifier around the encoded key. It returns "" when no certificate
        /// matches or the key is neither RSA nor DSA.
        /// </summary>
        public string gg(string name, string keyPassword)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    found = candidate;
                }
            }

            if (found != null)
            {
                if (found.PrivateKey is RSA)
                {
                    RSAParameters parameters = ((RSA)found.PrivateKey).ExportParameters(true);
                    OsT rsaKey = new OsT();

                    // Version 0 is set on the inner RSA key structure.
                    rsaKey.E.x = 0;

                    rsaKey.N.ccv = new Osv(1, parameters.Modulus).V();
                    rsaKey.O.ccv = new Osv(1, parameters.Exponent).V();
                    rsaKey.d.ccv = new Osv(1, parameters.D).V();
                    rsaKey.i.ccv = new Osv(1, parameters.P).V();
                    rsaKey.T.ccv = new Osv(1, parameters.Q).V();
                    rsaKey.V.ccv = new Osv(1, parameters.DP).V();
                    rsaKey.Q.ccv = new Osv(1, parameters.DQ).V();
                    rsaKey.W.ccv = new Osv(1, parameters.InverseQ).V();
                    rsaKey.U.k = false;

                    ODm privateKeyInfo = new ODm();

                    privateKeyInfo.X.x = 0;
                    privateKeyInfo.a.S.E = "1.2.840.113549.1.1.1";
                    privateKeyInfo.cqe.ccv = rsaKey.o();
                    privateKeyInfo.cqf.k = false;

                    // The encoded structure is labelled "RSA PRIVATE KEY" by Ong.KO, and the
                    // result of Ong.HE is returned.
                    return (Ong.HE(Ong.KO(privateKeyInfo.o(), "RSA PRIVATE KEY")));
                }
                else if (found.PrivateKey is DSA)
                {
                    DSAParameters parameters = ((DSACryptoServiceProvider)found.PrivateKey).ExportParameters(true);
                    // The DSA domain values P, Q and G go into the algorithm parameters, while the
                    // private value X is encoded on its own as the key bytes.
                    OsQ dsaParameters = new OsQ();

                    dsaParameters.X.ccv = new Osv(1, parameters.P).V();
                    dsaParameters.J.ccv = new Osv(1, parameters.Q).V();
                    dsaParameters.K.ccv = new Osv(1, parameters.G).V();

                    Osc privateValue = new Osc();

                    privateValue.ccv = new Osv(1, parameters.X).V();

                    ODm privateKeyInfo = new ODm();

                    privateKeyInfo.X.x = 0;
                    privateKeyInfo.a.S.E = "1.2.840.10040.4.1";
                    privateKeyInfo.a.E.G(true);
                    privateKeyInfo.a.E = dsaParameters;
                    privateKeyInfo.cqe.ccv = privateValue.o();
                    privateKeyInfo.cqf.k = false;

                    return (Ong.HE(Ong.KO(privateKeyInfo.o(), "DSA PRIVATE KEY")));
                }
            }

            return ("");
        }

        /// <summary>
        /// True only when a certificate matches by friendly name or subject and it holds a private
        /// key. When no certificate matches, the result is false.
        /// </summary>
        public bool tf(string name)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    found = candidate;
                }
            }

            return (found != null ? found.HasPrivateKey : false);
        }

        /// <summary>
        /// Returns the CSP key container name of the matching certificate's public key, or "" when
        /// nothing matches.
        /// </summary>
        public string tN(string name)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    found = candidate;
                }
            }

            return (found != null ? ((ICspAsymmetricAlgorithm)found.PublicKey.Key).CspKeyContainerInfo.KeyContainerName : "");
        }

        /// <summary>
        /// Uses the same subject, partial-subject and key-bytes matching as d, comparing publicKey
        /// against the encoded key value. It then wraps the key in a subject-public-key structure.
        /// </summary>
        public string gK(string subjectName, byte[] publicKey)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (subjectName.Equals(candidate.Subject))
                {
                    found = candidate;
                }
                else if (found == null &&
                    OOz.a(subjectName, candidate.Subject))
                {
                    found = candidate;
                }
                else if (Ong.Ky(publicKey, candidate.PublicKey.EncodedKeyValue.RawData))
                {
                    found = candidate;
                }
            }

            if (found != null)
            {
                if (found.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1"))
                {
                    // The extra leading byte stays zero and acts as the DER BIT STRING unused-bits
                    // count. Example: a 270-byte key becomes 271 bytes that start with 0.
                    byte[] keyBytes = found.GetPublicKey(),
                        bitString = new byte[keyBytes.Length + 1];

                    Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);

                    OKs publicKeyInfo = new OKs();

                    publicKeyInfo.P.S.E = "1.2.840.113549.1.1.1";
                    publicKeyInfo.f.ccv = bitString;

                    return (Ong.HE(Ong.KO(publicKeyInfo.o(), "RSA PUBLIC KEY")));
                }
                else if (found.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1"))
                {
                    OOK keyParameters = new OOK();

                    // 0x30 is the DER SEQUENCE tag, placed around the certificate's encoded DSA
                    // parameters.
                    keyParameters.a(0x30);
                    keyParameters.o(found.PublicKey.EncodedParameters.RawData);

                    byte[] keyBytes = found.GetPublicKey(),
                        bitString = new byte[keyBytes.Length + 1];

                    Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);

                    OKs publicKeyInfo = new OKs();

                    publicKeyInfo.P.S.E = "1.2.840.10040.4.1";
                    publicKeyInfo.P.E.k = true;
                    publicKeyInfo.P.E.U = 0x30;
                    publicKeyInfo.P.E = keyParameters;
                    publicKeyInfo.f.ccv = bitString;

                    return (Ong.HE(Ong.KO(publicKeyInfo.o(), "DSA PUBLIC KEY")));
                }
            }

            return ("");
        }

        /// <summary>
        /// Maps the key algorithm OID to "RSA_RSA" or "X957_DSA". Any other algorithm gives "".
        /// </summary>
        protected internal string P(X509Certificate2 certificate)
        {
            string algorithm = certificate.GetKeyAlgorithm();

            return (algorithm.Equals("1.2.840.113549.1.1.1") ? "RSA_RSA" : (algorithm.Equals("1.2.840.10040.4.1") ? "X957_DSA" : ""));
        }

        protected internal string w(X509Certificate2 certificate)
        {
            string signatureAlgorithm = OOz.qJ(certificate.SignatureAlgorithm.Value);

            return (signatureAlgorithm);
        }

        /// <summary>
        /// Versions 1 to 3 map to "V1" to "V3". Any other value gives "".
        /// </summary>
        protected internal string d(X509Certificate2 certificate)
        {
            string version;

            switch (certificate.Version)
            {
                case 1: { version = "V1"; break; }
                case 2: { version = "V2"; break; }
                case 3: { version = "V3"; break; }
                default: { version = ""; break; }
            }

            return (version);
        }

        /// <summary>
        /// For each certificate in the store, passes the Ong.KO encoding, plus four values parsed
        /// from it by OOu, to target.q.
        /// </summary>
        public void tO(Osu target)
        {
            for (int index = 0; index < store.Certificates.Count; index++)
            {
                byte[] encoded = Ong.KO(store.Certificates[index].RawData, "CERTIFICATE");
                OOu parsed = new OOu(encoded);

                target.q(encoded, parsed.kV(), parsed.kJ(), parsed.ku(), parsed.kt());
            }
        }

        /// <summary>
        /// Uses the same friendly-name or subject match as gg, but returns a key object built by
        /// OyD from the private parameters instead of an encoded string. It returns null when
        /// nothing matches or the key is neither RSA nor DSA.
        /// </summary>
        public Oye gA(string name, string keyPassword)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    found = candidate;
                }
            }

            if (found != null)
            {
                if (found.PrivateKey is RSA)
                {
                    RSAParameters parameters = ((RSA)found.PrivateKey).ExportParameters(true);
                    Oyi keySpec = new OyA(new Osv(1, parameters.Modulus), new Osv(1, parameters.Exponent), new Osv(1, parameters.D), new Osv(1, parameters.P), new Osv(1, parameters.Q), new Osv(1, parameters.DP), new Osv(1, parameters.DQ), new Osv(1, parameters.InverseQ));
                    OyD keyFactory = OyD.Y("RSA");

                    return (keyFactory.iQ(keySpec));
                }
                else if (found.PrivateKey is DSA)
                {
                    DSAParameters parameters = ((DSA)found.PrivateKey).ExportParameters(true);
                    Oyi keySpec = new OyR(new Osv(1, parameters.X), new Osv(1, parameters.P), new Osv(1, parameters.Q), new Osv(1, parameters.G));
                    OyD keyFactory = OyD.Y("DSA");

                    return (keyFactory.iQ(keySpec));
                }
            }

            return (null);
        }

        /// <summary>
        /// Matches the way gK does. It builds a public key only when the certificate's key is an
        /// RSA or DSA CSP provider, and returns null otherwise.
        /// </summary>
        public Oym ge(string subjectName, byte[] publicKey)
        {
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (subjectName.Equals(candidate.Subject))
                {
                    found = candidate;
                }
                else if (found == null &&
                    OOz.a(subjectName, candidate.Subject))
                {
                    found = candidate;
                }
                else if (Ong.Ky(publicKey, candidate.PublicKey.EncodedKeyValue.RawData))
                {
                    found = candidate;
                }
            }

            if (found != null)
            {
                if (found.PublicKey.Key is RSACryptoServiceProvider)
                {
                    RSAParameters parameters = ((RSACryptoServiceProvider)found.PublicKey.Key).ExportParameters(false);
                    Osv Modulus = new Osv(1, parameters.Modulus);
                    Osv Exponent = new Osv(1, parameters.Exponent);
                    Oyi keySpec = new OyT(Modulus, Exponent);
                    OyD keyFactory = OyD.Y("RSA");

                    return (keyFactory.iJ(keySpec));
                }
                else if (found.PublicKey.Key is DSACryptoServiceProvider)
                {
                    DSAParameters parameters = ((DSACryptoServiceProvider)found.PublicKey.Key).ExportParameters(false);
                    Osv Y = new Osv(1, parameters.Y);
                    Osv P = new Osv(1, parameters.P);
                    Osv Q = new Osv(1, parameters.Q);
                    Osv G = new Osv(1, parameters.G);
                    Oyi keySpec = new Oyx(Y, P, Q, G);
                    OyD keyFactory = OyD.Y("DSA");

                    return (keyFactory.iJ(keySpec));
                }
            }

            return (null);
        }

        /// <summary>
        /// Always throws OnP with code 702.
        /// </summary>
        public nint ty()
        {
            throw (new OnP(702, "Functionality not available"));
        }

        public void tZ(nint handle)
        {
            throw (new OnP(702, "Functionality not available"));
        }

        /// <summary>
        /// Always returns -1.
        /// </summary>
        public int tf()
        {
            int result = -1;

            return (result);
        }

        /// <summary>
        /// Returns the matching certificate first, followed by its issuers in order. The array is
        /// empty when nothing matches.
        /// </summary>
        public OOu[] ty(string name)
        {
            nRT chain = new nRT();
            X509Certificate2 found = null;

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (name.Equals(candidate.FriendlyName) ||
                    name.Equals(candidate.Subject))
                {
                    found = candidate;
                }
            }

            if (found != null)
            {
                byte[] encoded = Ong.KO(found.RawData, "CERTIFICATE");

                chain.Add(new OOu(encoded));

                AddIssuerChain(found, chain);
            }

            return ((OOu[])chain.ToArray(typeof(OOu)));
        }

        /// <summary>
        /// Stops at a self-signed certificate, where subject equals issuer. It searches the
        /// current-user stores listed by Osu.M, then the local-machine stores listed by Osu.n. A
        /// candidate whose subject equals the issuer is added only if OOz.G accepts it, and the
        /// search then continues from that candidate. It returns after the first accepted issuer,
        /// so at most one issuer is added per level.
        /// </summary>
        private void AddIssuerChain(X509Certificate2 certificate, nRT chain)
        {
            string certificateSubject = certificate.Subject;
            string certificateIssuer = certificate.Issuer;

            if (certificateSubject.Equals(certificateIssuer))
            {
                return;
            }

            Osu storeList = new Osu(null, new object());
            string[] userStores = Ong.F(storeList.M(), "\r\n", true, false);

            for (int index = 0; index < userStores.Length; index++)
            {
                X509Store searchStore = new X509Store(userStores[index], StoreLocation.CurrentUser);

                searchStore.Open(OpenFlags.ReadOnly);

                foreach (X509Certificate2 candidate in searchStore.Certificates)
                {
                    if (certificateIssuer.Equals(candidate.Subject))
                    {
                        byte[] encoded = Ong.KO(candidate.RawData, "CERTIFICATE");

                        searchStore.Close();

                        if (OOz.G(certificate.RawData, encoded))
                        {
                            chain.Add(new OOu(encoded));

                            AddIssuerChain(candidate, chain);

                            return;
                        }
                    }
                }

                searchStore.Close();
            }

            string[] machineStores = Ong.F(storeList.n(), "\r\n", true, false);

            for (int index = 0; index < machineStores.Length; index++)
            {
                X509Store searchStore = new X509Store(machineStores[index], StoreLocation.LocalMachine);
                
                searchStore.Open(OpenFlags.ReadOnly);

                foreach (X509Certificate2 candidate in searchStore.Certificates)
                {
                    if (certificateIssuer.Equals(candidate.Subject))
                    {
                        byte[] encoded = Ong.KO(candidate.RawData, "CERTIFICATE");

                        searchStore.Close();

                        if (OOz.G(certificate.RawData, encoded))
                        {
                            chain.Add(new OOu(encoded));

                            AddIssuerChain(candidate, chain);

                            return;
                        }
                    }
                }
                
                searchStore.Close();
            }
        }

        /// <summary>
        /// Builds PFX data through OOz.v using the stored password, loads it as an exportable key
        /// persisted in the machine key set, and adds it to the store. An empty password is passed
        /// as null.
        /// </summary>
        public void J(string name, int kind, int keyLength, int days, OOu issuerCertificate, OiK details, nRT extensions, string label, int serial, string algorithm)
        {
            byte[] pfxData = OOz.v(name, kind, password, keyLength, days, issuerCertificate, details, extensions, serial, algorithm);

            X509Certificate2 certificate = null;

            if (password.Length > 0)
            {
                certificate = new X509Certificate2(pfxData, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            else
            {
                certificate = new X509Certificate2(pfxData, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }

            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Exports the last certificate whose subject passes the filter set by d ("*" matches every
        /// certificate) as PFX. An empty exportPassword is passed as null. If nothing passes, the
        /// result stays Onn.b.
        /// </summary>
        public byte[] tp(string exportPassword)
        {
            byte[] result = Onn.b;

            store.Open(OpenFlags.ReadWrite);

            foreach (X509Certificate2 candidate in store.Certificates)
            {
                if (subject.Equals("*") ||
                    OOz.a(subject, candidate.Subject))
                {
                    result = candidate.Export(X509ContentType.Pfx, exportPassword.Length == 0 ? null : exportPassword);
                }
            }

            store.Close();

            return (result);
        }

        /// <summary>
        /// Loads a PFX file with the same machine-set, exportable and persisted key flags as J, and
        /// adds it to the store.
        /// </summary>
        public void QA(string path, string pfxPassword, string targetPassword, int flags)
        {
            store.Open(OpenFlags.ReadWrite);

            X509Certificate2 certificate = new X509Certificate2(File.ReadAllBytes(path), pfxPassword.Length == 0 ? null : pfxPassword, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Does the same as J: builds PFX data through OOz.v, loads it with the stored password,
        /// and adds it to the store.
        /// </summary>
        public void Q(string name, int kind, int keyLength, int days, OOu issuerCertificate, OiK details, nRT extensions, string label, int serial, string algorithm)
        {
            byte[] pfxData = OOz.v(name, kind, password, keyLength, days, issuerCertificate, details, extensions, serial, algorithm);

            X509Certificate2 certificate = null;

            if (password.Length > 0)
            {
                certificate = new X509Certificate2(pfxData, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            else
            {
                certificate = new X509Certificate2(pfxData, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }

            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Builds a version-3 certificate from a parsed request, using the subject recorded by d as
        /// the issuer. It signs the result with the RSA key found for that subject and returns null
        /// when neither a private nor a public key is found.
        /// </summary>
        public string p(byte[] request, long serialNumber, int startDays, int validDays, string hashAlgorithm)
        {
            byte[] requestData = Ong.KK(request, "NEW CERTIFICATE REQUEST");
            Osx parsedRequest = new Osx();

            parsedRequest.o(requestData);

            OOW version = new OOW();

            // The value 2 encodes X.509 version 3, because the version field counts from zero.
            version.x = 2;

            OKW certificate = new OKW();

            certificate.T.f.W = version;
            certificate.T.i.ccv = new Osv(1, Ong.HR(serialNumber)).V();
            certificate.T.m.S.E = "1.2.840.113549.1.1.5";
            certificate.T.d.v = OOz.F(subject);

            // Validity starts startDays from the current UTC time and ends validDays after that
            // start. Example: startDays 0 and validDays 365 give a certificate valid from now
            // until 365 days later.
            certificate.T.g.w.C = OOz.h(DateTime.UtcNow.AddDays(startDays));
            certificate.T.g.G.C = OOz.h(DateTime.UtcNow.AddDays(startDays).AddDays(validDays));

            // The subject and public key bits come from the request, while the key algorithm is
            // set to the RSA OID.
            certificate.T.v = parsedRequest.A.l;
            certificate.T.cqg.P.S.E = "1.2.840.113549.1.1.1";
            certificate.T.cqg.f = parsedRequest.A.J.f;
            certificate.L.S.E = "1.2.840.113549.1.1.5";

            OKq attributes = parsedRequest.A.W;

            // Request attributes become the extensions field only when at least one attribute is
            // present.
            if (attributes != null &&
                attributes.E() > 0)
            {
                certificate.T.cqi.k = true;
                certificate.T.cqi.ccv = OOz.qY(attributes).o();
            }

            Oyy privateKey = (Oyy)gA(certificateInfo.s(), password);
            Oys publicKey = (Oys)ge(subject, certificateData);

            if (privateKey == null && publicKey == null)
            {
                return (null);
            }

            RSAParameters parameters = new RSAParameters();

            // Public values are filled in first. When a private key exists, the private-key values
            // then replace the modulus and fill in the rest.
            if (gK(subject, certificateData).Length > 0)
            {
                parameters.Modulus = ToBytes(publicKey.iJ());
                parameters.Exponent = ToBytes(publicKey.iQ());
            }

            if (tf(certificateInfo.s()))
            {
                parameters.Modulus = ToBytes(privateKey.iJ());
                parameters.D = ToBytes(privateKey.iS());

                if (privateKey is OyW)
                {
                    OyW crtKey = (OyW)privateKey;

                    parameters.Exponent = ToBytes(crtKey.iu());
                    parameters.P = ToBytes(crtKey.im());
                    parameters.Q = ToBytes(crtKey.iC());
                    parameters.DP = ToBytes(crtKey.ig());
                    parameters.DQ = ToBytes(crtKey.iA());
                    parameters.InverseQ = ToBytes(crtKey.iK());
                }
            }

            nzP signer = new nzP();

            signer.ImportParameters(parameters);

            // The encoded to-be-signed part is signed with the hash algorithm that nJc resolves
            // from hashAlgorithm.
            byte[] signature = signer.r(certificate.T.o(), nJc.I().xA(hashAlgorithm));

            // A signature whose first byte is nonzero gets a leading zero byte as the BIT STRING
            // unused-bits count. A null, empty or zero-leading signature is stored as is.
            if (signature != null &&
                signature.Length > 0 &&
                signature[0] != 0)
            {
                byte[] bitString = new byte[signature.Length + 1];

                nRs.U(signature, 0, bitString, 1, signature.Length);

                certificate.n.ccv = bitString;
            }
            else
            {
                certificate.n.ccv = signature;
            }

            return (Ong.HE(Ong.KO(certificate.o(), "CERTIFICATE")));
        }

        /// <summary>
        /// Attaches an existing CSP key container to a certificate and adds it to the store. Throws
        /// OnP 221 when the container is not accessible, and OnP 282 when Ong.HN does not accept
        /// the container name and the certificate's public blob differs from the container's.
        /// </summary>
        public void QK(byte[] certificateBytes, string containerName, string providerName, int keyNumber)
        {
            // OWB.k receives providerName by reference and returns the provider type used for both
            // CspParameters instances.
            uint providerType = OWB.k(ref providerName);
            CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType, providerName, containerName));

            if (!containerInfo.Accessible)
            {
                throw (new OnP(221, "Could not find key: a key with that name does not exist."));
            }

            CspParameters cspParameters = new CspParameters((int)providerType, providerName, containerName);

            cspParameters.KeyNumber = keyNumber;

            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParameters);
            byte[] certificateData = Ong.KK(certificateBytes, "CERTIFICATE");
            X509Certificate2 certificate = new X509Certificate2(certificateData);

            if (!Ong.HN(containerName))
            {
                if (!Ong.Ky((certificate.PublicKey.Key as RSACryptoServiceProvider).ExportCspBlob(false), rsaProvider.ExportCspBlob(false)))
                {
                    throw (new OnP(282, "The public key doesn't match!"));
                }
            }

            certificate.PrivateKey = rsaProvider;

            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Keeps a missing key component as null instead of calling V on it.
        /// </summary>
        private static byte[] ToBytes(Osv value)
        {
            return (value == null ? null : value.V());
        }
    }
}
