/*
 * Static helpers for certificate key material and trust checks. They turn a Certificate's key
 * objects into RSA, DSA, EC or EdDSA parameter objects and XML, build private-key-info structures,
 * decrypt and encrypt key data with password-derived keys, read files, and check a certificate
 * chain against trusted certificates. The export methods fetch a certificate's private and public
 * key objects and pass them to a matching Combine method, which returns null when neither is
 * present. Chain validation sets a status word to 32, runs at most one of three platform branches,
 * and succeeds only when the status ends at 0. Trusted lists are kept in the shared Cache, either
 * under a fixed name or per file path, and symmetric decryption runs under a lock on SyncRoot.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace QueryRewriting
{
    internal sealed partial class KeyFormatter
    {
        /// <summary>
        /// Returns true only for the eleven listed integer codes; every other value, including
        /// negatives, gives false.
        /// </summary>
        public static bool IsSupportedAlgorithm(int algorithm)
        {
            bool supported = algorithm == 99 || algorithm == 21 || algorithm == 4 || algorithm == 18 || algorithm == 11 || algorithm == 6 || algorithm == 2 || algorithm == 14 || algorithm == 8 || algorithm == 13 || algorithm == 16;
            return supported;
        }

        /// <summary>
        /// Parses text as an ASN.1 time and converts the result to UTC. The flag passed to
        /// ParseAsn1Time is true only for tag 23, the ASN.1 UTCTime tag, and false for any other
        /// tag, such as 24 for GeneralizedTime.
        /// </summary>
        public static DateTimeValue ReadKeyFile(int tag, string text)
        {
            DateTimeValue value = DateTimeValue.ParseAsn1Time(text, tag == 23).ToUtc();
            return value;
        }

        /// <summary>
        /// The text goes through X509Name.StringToDer, not through a PEM decoder, and the resulting
        /// DER bytes are handed to a new DerBuffer through b().
        /// </summary>
        public static DerBuffer FromPemString(string text)
        {
            DerBuffer buffer = new DerBuffer();
            buffer.b(X509Name.StringToDer(text));
            DerBuffer result = buffer;
            return result;
        }

        /// <summary>
        /// Same as EncodePem with option set to false.
        /// </summary>
        public static string ToPemString(DerBuffer buffer)
        {
            string text = EncodePem(buffer, false);
            return text;
        }

        /// <summary>
        /// Here option is the third argument of X509Name.DerToString and the second is fixed at
        /// false. EncodePemBytes and EncodeBufferPem put their option in the second position
        /// instead, so the three can give different text for the same bytes and flag.
        /// </summary>
        public static string EncodePem(DerBuffer buffer, bool option)
        {
            string text = X509Name.DerToString(buffer.A(), false, option);
            return text;
        }

        public static string EncodePemBytes(byte[] data, bool option)
        {
            string text = X509Name.DerToString(data, option, false);
            return text;
        }

        /// <summary>
        /// Same argument layout as EncodePemBytes; the bytes come from buffer.A().
        /// </summary>
        public static string EncodeBufferPem(DerBuffer buffer, bool option)
        {
            string text = X509Name.DerToString(buffer.A(), option, false);
            return text;
        }

        /// <summary>
        /// Chooses a decoding by ASN.1 string tag. Tag 30 is BMPString, whose content is UTF-16
        /// big-endian. Tag 12 is UTF8String and goes to aH. Any other tag falls through to
        /// StringHelper2.Uz.
        /// </summary>
        private static string DecodeEncodedValue(Asn1Object value)
        {
            string text;
            if (value.Tag == 30)
            {
                text = StringHelper2.GA(value.Content, "UTF-16BE");
            }
            else if (value.Tag == 12)
            {
                text = StringHelper2.aH(value.Content);
            }
            else
            {
                text = StringHelper2.Uz(value.Content);
            }

            return text;
        }

        /// <summary>
        /// tag is an output parameter, so the caller must pass an array of at least one element;
        /// element 0 receives 24 (GeneralizedTime) or 23 (UTCTime). Both strings are built with the
        /// invariant culture and a trailing Z, and only the one that matches the year is returned.
        /// Example: 2049-12-31 23:59:59 gives tag 23 and 491231235959Z, while 2050-01-01 00:00:00
        /// gives tag 24 and 20500101000000Z.
        /// </summary>
        public static string FormatUtcTime(DateTime time, int[] tag)
        {
            string utcTime = time.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
            string generalizedTime = time.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
            string result;
            if (time.Year >= 2050)
            {
                tag[0] = 24;
                result = generalizedTime;
            }
            else
            {
                tag[0] = 23;
                result = utcTime;
            }

            return result;
        }

        /// <summary>
        /// Passes publicOnly false, so the private part is included whenever the certificate keeps
        /// it.
        /// </summary>
        public static object ExportRsaParameters(Certificate certificate)
        {
            object parameters = BuildRsaParameters(certificate, false);
            return parameters;
        }

        /// <summary>
        /// With publicOnly true, kf() is never called. The object from kg() is dropped when jO() is
        /// empty, and the private object is dropped when jB() is false, so the combined result can
        /// be null, public only, private only or both. The casts run before these checks, so each
        /// fetched object must be of the cast type or null even if it is later dropped.
        /// </summary>
        public static object BuildRsaParameters(Certificate certificate, bool publicOnly)
        {
            IStatusSource privateKey = publicOnly ? null : (IStatusSource)certificate.kf();
            ITrailerSource publicKey = (ITrailerSource)certificate.kg();
            if (!(certificate.jO().Length > 0))
            {
                publicKey = null;
            }

            if (!certificate.jB())
            {
                privateKey = null;
            }

            object parameters = CombineRsaParameters(privateKey, publicKey);
            return parameters;
        }

        /// <summary>
        /// Returns a boxed RSAParameters, or null when both inputs are null. The public key is
        /// applied first, so when both are present the private key's value overwrites Modulus.
        /// Exponent, P, Q, DP, DQ and InverseQ come from the private key only when it also
        /// implements IDocumentSource. Otherwise Exponent keeps the public key's value, or stays
        /// null when there is no public key.
        /// </summary>
        public static object CombineRsaParameters(IStatusSource privateKey, ITrailerSource publicKey)
        {
            object result;
            if (privateKey == null && publicKey == null)
            {
                result = null;
            }
            else
            {
                RSAParameters parameters = default(RSAParameters);
                if (publicKey != null)
                {
                    parameters.Modulus = ToByteArray(publicKey.GetHeader());
                    parameters.Exponent = ToByteArray(publicKey.GetTrailer());
                }

                if (privateKey != null)
                {
                    parameters.Modulus = ToByteArray(privateKey.GetHeader());
                    parameters.D = ToByteArray(privateKey.GetState());
                    IDocumentSource fullKey = privateKey as IDocumentSource;
                    if (fullKey != null)
                    {
                        parameters.Exponent = ToByteArray(fullKey.GetTitle());
                        parameters.P = ToByteArray(fullKey.GetFooter());
                        parameters.Q = ToByteArray(fullKey.GetBody());
                        parameters.DP = ToByteArray(fullKey.GetNotes());
                        parameters.DQ = ToByteArray(fullKey.GetRows());
                        parameters.InverseQ = ToByteArray(fullKey.GetColumns());
                    }
                }

                result = parameters;
            }

            return result;
        }

        /// <summary>
        /// Works like BuildRsaParameters but has no publicOnly option. kf() is always read and kept
        /// only when jB() is true; the public object is kept only when jO() is non-empty.
        /// </summary>
        public static object ExportDsaParameters(Certificate certificate)
        {
            IReportSource privateKey = (IReportSource)certificate.kf();
            IEntrySource publicKey = (IEntrySource)certificate.kg();
            if (!(certificate.jO().Length > 0))
            {
                publicKey = null;
            }

            if (!certificate.jB())
            {
                privateKey = null;
            }

            object parameters = CombineDsaParameters(privateKey, publicKey);
            return parameters;
        }

        /// <summary>
        /// Y comes from the public key and X from the private key. P, Q and G are taken from the
        /// private key's details when a private key is present, otherwise from the public key's. If
        /// the chosen details are null, P, Q and G stay null. Both inputs null gives null rather
        /// than an empty structure.
        /// </summary>
        public static object CombineDsaParameters(IReportSource privateKey, IEntrySource publicKey)
        {
            object result;
            if (privateKey == null && publicKey == null)
            {
                result = null;
            }
            else
            {
                DSAParameters parameters = default(DSAParameters);
                IPartSource domain = null;
                if (publicKey != null)
                {
                    parameters.Y = ToByteArray(publicKey.GetEntries());
                    domain = publicKey.GetDetails();
                }

                if (privateKey != null)
                {
                    parameters.X = ToByteArray(privateKey.GetSummary());
                    domain = privateKey.GetDetails();
                }

                if (domain != null)
                {
                    parameters.P = ToByteArray(domain.GetFirst());
                    parameters.G = ToByteArray(domain.GetAlternate());
                    parameters.Q = ToByteArray(domain.GetSecond());
                }

                result = parameters;
            }

            return result;
        }

        public static object ExportEcParameters(Certificate certificate)
        {
            object parameters = BuildEcParameters(certificate, false);
            return parameters;
        }

        /// <summary>
        /// Follows BuildRsaParameters for EC keys: publicOnly skips kf(), and the same jO() and
        /// jB() tests drop the public or private object.
        /// </summary>
        public static object BuildEcParameters(Certificate certificate, bool publicOnly)
        {
            IReferenceSource privateKey = publicOnly ? null : (IReferenceSource)certificate.kf();
            IBlockSource publicKey = (IBlockSource)certificate.kg();
            if (!(certificate.jO().Length > 0))
            {
                publicKey = null;
            }

            if (!certificate.jB())
            {
                privateKey = null;
            }

            object parameters = CombineEcParameters(privateKey, publicKey);
            return parameters;
        }

        /// <summary>
        /// Returns an EcKey, or null when both inputs are null. The curve is resolved from the
        /// private key's algorithm first, and the public key's algorithm is consulted only when
        /// that gave -1. The private scalar and both public coordinates pass through EcKey.A with
        /// EcKey.F(curve), so all three use the one resolved curve. If an algorithm object was seen
        /// but the curve is still -1, PgpException 280 is thrown, and fzs is set only after that
        /// check passes.
        /// </summary>
        public static object CombineEcParameters(IReferenceSource privateKey, IBlockSource publicKey)
        {
            object result;
            if (privateKey == null && publicKey == null)
            {
                result = null;
            }
            else
            {
                EcKey key = new EcKey();
                AlgorithmIdentifier algorithm = null;
                int curve = -1;
                if (privateKey != null)
                {
                    algorithm = privateKey.GetSegment();
                    curve = CurveIdResolver.W(algorithm);
                    key.fzp = EcKey.A(ToByteArray(privateKey.GetReference()), EcKey.F(curve));
                }

                if (publicKey != null)
                {
                    algorithm = publicKey.GetSegment();
                    if (curve == -1)
                    {
                        curve = CurveIdResolver.W(algorithm);
                    }

                    key.fzq = EcKey.A(ToByteArray(publicKey.GetBlock().F()), EcKey.F(curve));
                    key.y = EcKey.A(ToByteArray(publicKey.GetBlock().c()), EcKey.F(curve));
                }

                if (algorithm != null)
                {
                    if (curve == -1)
                    {
                        throw new PgpException(280, "Error decoding key: Unsupported EC algorithm.");
                    }

                    key.fzs = curve;
                }

                result = key;
            }

            return result;
        }

        /// <summary>
        /// As in ExportDsaParameters, the casts run before the jO() and jB() checks.
        /// </summary>
        public static object ExportEdDsaParameters(Certificate certificate)
        {
            EdKeyBase privateKey = (EdKeyBase)certificate.kf();
            EdPublicKey publicKey = (EdPublicKey)certificate.kg();
            if (!(certificate.jO().Length > 0))
            {
                publicKey = null;
            }

            if (!certificate.jB())
            {
                privateKey = null;
            }

            object parameters = CombineEdDsaParameters(privateKey, publicKey);
            return parameters;
        }

        /// <summary>
        /// Same pattern as CombineEcParameters, but the curve comes from U() on the key's
        /// EdCurveInfo, and the key bytes are stored as returned, in j and Q. Here code 280 is
        /// thrown whenever at least one key is present and no curve resolves, with no test for an
        /// algorithm object.
        /// </summary>
        public static object CombineEdDsaParameters(EdKeyBase privateKey, EdPublicKey publicKey)
        {
            object result;
            if (privateKey == null && publicKey == null)
            {
                result = null;
            }
            else
            {
                EcKey key = new EcKey();
                EdCurveInfo curveInfo = null;
                int curve = -1;
                if (privateKey != null)
                {
                    curveInfo = privateKey.A();
                    curve = curveInfo.U();
                    key.j = privateKey.I();
                }

                if (publicKey != null)
                {
                    curveInfo = publicKey.I();
                    if (curve == -1)
                    {
                        curve = curveInfo.U();
                    }

                    key.Q = publicKey.A();
                }

                if (curve == -1)
                {
                    throw new PgpException(280, "Error decoding key: Unsupported EdDSA algorithm.");
                }

                key.fzs = curve;
                result = key;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string for a null certificate, for jE() values other than 1 and 2, and
        /// when the matching export gives null. The export always gathers the private part when it
        /// is available; includePrivate only decides which XML elements are written.
        /// </summary>
        public static string ExportKeyXml(Certificate certificate, bool includePrivate)
        {
            string result;
            if (certificate == null)
            {
                result = "";
            }
            else if (certificate.jE() == 1)
            {
                object rsaParameters = ExportRsaParameters(certificate);
                if (rsaParameters == null)
                {
                    result = "";
                }
                else
                {
                    RSAParameters parameters = (RSAParameters)rsaParameters;
                    result = RsaParametersToXml(parameters, includePrivate);
                }
            }
            else if (certificate.jE() == 2)
            {
                object dsaParameters = ExportDsaParameters(certificate);
                if (dsaParameters == null)
                {
                    result = "";
                }
                else
                {
                    DSAParameters parameters = (DSAParameters)dsaParameters;
                    result = DsaParametersToXml(parameters, includePrivate);
                }
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// parameters is passed by reference to RandomSource.CA before anything is written, so the
        /// XML holds the values as they stand after that call. The element order is Modulus and
        /// Exponent, then P, Q, DP, DQ, InverseQ and D when includePrivate is true. WriteXmlElement
        /// leaves out null or empty fields rather than writing empty elements.
        /// </summary>
        public static string RsaParametersToXml(RSAParameters parameters, bool includePrivate)
        {
            HeaderWriter writer = new HeaderWriter();
            RandomSource.CA(ref parameters);
            writer.dCL("<RSAKeyValue>");
            WriteXmlElement(writer, "Modulus", parameters.Modulus);
            WriteXmlElement(writer, "Exponent", parameters.Exponent);
            if (includePrivate)
            {
                WriteXmlElement(writer, "P", parameters.P);
                WriteXmlElement(writer, "Q", parameters.Q);
                WriteXmlElement(writer, "DP", parameters.DP);
                WriteXmlElement(writer, "DQ", parameters.DQ);
                WriteXmlElement(writer, "InverseQ", parameters.InverseQ);
                WriteXmlElement(writer, "D", parameters.D);
            }

            writer.dCL("</RSAKeyValue>");
            string result = writer.W();
            return result;
        }

        /// <summary>
        /// Same scheme for DSA. P, Q, G, Y and J are always written and X only with includePrivate,
        /// after RandomSource.Cl has received parameters by reference.
        /// </summary>
        public static string DsaParametersToXml(DSAParameters parameters, bool includePrivate)
        {
            RandomSource.Cl(ref parameters);
            HeaderWriter writer = new HeaderWriter();
            writer.dCL("<DSAKeyValue>");
            WriteXmlElement(writer, "P", parameters.P);
            WriteXmlElement(writer, "Q", parameters.Q);
            WriteXmlElement(writer, "G", parameters.G);
            WriteXmlElement(writer, "Y", parameters.Y);
            WriteXmlElement(writer, "J", parameters.J);
            if (includePrivate)
            {
                WriteXmlElement(writer, "X", parameters.X);
            }

            writer.dCL("</DSAKeyValue>");
            string result = writer.W();
            return result;
        }

        /// <summary>
        /// Writes the opening tag, the value converted by StringHelper2.G and then aU, and the
        /// closing tag as three separate dCL calls. A null or zero-length value writes nothing,
        /// which keeps absent key parts out of the XML.
        /// </summary>
        private static void WriteXmlElement(HeaderWriter writer, string name, byte[] value)
        {
            if (value != null && value.Length > 0)
            {
                writer.dCL("<" + name + ">");
                writer.dCL(StringHelper2.aU(StringHelper2.G(value, false)));
                writer.dCL("</" + name + ">");
            }
        }

        /// <summary>
        /// Maps a null number to null, so optional key parts become null parameter fields instead
        /// of throwing.
        /// </summary>
        private static byte[] ToByteArray(BigNumber value)
        {
            byte[] result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                result = value.l();
            }

            return result;
        }

        /// <summary>
        /// Any exception while opening or enumerating the store is swallowed, so the list holds
        /// whatever was copied before the failure, possibly nothing. Each entry is rebuilt from
        /// RawData rather than kept as an X509Certificate2. The store is closed in finally whenever
        /// it was constructed.
        /// </summary>
        private static List<Certificate> LoadCertificatesFromStore(string storeName, StoreLocation location)
        {
            X509Store store = null;
            List<Certificate> list = new List<Certificate>();
            try
            {
                try
                {
                    store = new X509Store(storeName, location);
                    store.Open(OpenFlags.ReadOnly);
                    X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        X509Certificate2 x509Certificate = enumerator.Current;
                        list.Add(new Certificate(x509Certificate.RawData));
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }

            return list;
        }

        /// <summary>
        /// The list is cached under one key whatever includeLocalMachine is, so the first call
        /// decides whether machine-wide certificates are included and later calls get that same
        /// list. When CryptoSettings.m() is true, an empty list is cached and no platform store is
        /// read.
        /// </summary>
        public static List<Certificate> GetIntermediateCertificates(bool includeLocalMachine)
        {
            List<Certificate> list = Cache.Fetch("WINDOWS_INTERMEDIATE_CAS");
            if (list == null)
            {
                list = new List<Certificate>();
                if (!CryptoSettings.m())
                {
                    list.AddRange(LoadCertificatesFromStore("CA", StoreLocation.CurrentUser));
                    if (includeLocalMachine)
                    {
                        list.AddRange(LoadCertificatesFromStore("CA", StoreLocation.LocalMachine));
                    }
                }

                Cache.Store("WINDOWS_INTERMEDIATE_CAS", list);
            }

            return list;
        }

        /// <summary>
        /// Same caching rule as GetIntermediateCertificates, using the Root stores and their own
        /// cache key.
        /// </summary>
        public static List<Certificate> GetTrustedRootCertificates(bool includeLocalMachine)
        {
            List<Certificate> list = Cache.Fetch("WINDOWS_TRUSTED_ROOT_CAS");
            if (list == null)
            {
                list = new List<Certificate>();
                if (!CryptoSettings.m())
                {
                    list.AddRange(LoadCertificatesFromStore("Root", StoreLocation.CurrentUser));
                    if (includeLocalMachine)
                    {
                        list.AddRange(LoadCertificatesFromStore("Root", StoreLocation.LocalMachine));
                    }
                }

                Cache.Store("WINDOWS_TRUSTED_ROOT_CAS", list);
            }

            return list;
        }

        /// <summary>
        /// The whole method runs under a lock on the shared cache object. paths is split on
        /// semicolons, and Cache.Evict receives the full array before any lookup. A path whose
        /// FileHandle.c() is false is skipped, and a cached list is reused as it is. Otherwise the
        /// path is loaded into a CertificateKeyStore, and each entry's certificate becomes a
        /// Certificate. A load failure is swallowed and nothing is cached for that path, so it is
        /// tried again on the next call.
        /// </summary>
        public static List<Certificate> LoadCertificatesCached(string paths)
        {
            ResponseCache cache = Cache;
            bool lockTaken = false;
            List<Certificate> result;
            try
            {
                Monitor.Enter(cache, ref lockTaken);
                List<Certificate> list = new List<Certificate>();
                string[] array = StringHelper2.I(paths, ";", true, false);
                Cache.Evict(array);
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    FileHandle file = new FileHandle(text);
                    if (!file.c())
                    {
                        continue;
                    }

                    List<Certificate> list2 = Cache.Fetch(text);
                    if (list2 != null)
                    {
                        list.AddRange(list2);
                        continue;
                    }

                    list2 = new List<Certificate>();
                    try
                    {
                        CertificateKeyStore keyStore = new CertificateKeyStore();
                        keyStore.LoadFromBase64(text);
                        ObjectList2 certificates = keyStore.GetCertificates();
                        for (int j = 0; j < certificates.W(); j++)
                        {
                            PrivateKeyInfo data = ((CertificateEntry)certificates.t(j)).Certificate;
                            Certificate item = new Certificate(data.D());
                            list2.Add(item);
                        }

                        Cache.Store(text, list2);
                        list.AddRange(list2);
                    }
                    catch (Exception)
                    {
                    }
                }

                result = list;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(cache);
                }
            }

            return result;
        }

        internal static int EvaluateClientTrust(byte[][] chain)
        {
            int result = CFLib.ClientTrustEvaluate(chain);
            return result;
        }

        internal static bool IsTrustFrameworkAvailable()
        {
            bool result = CFLib.IsCFAvailable();
            return result;
        }

        /// <summary>
        /// status and detail are left untouched when handle is zero. Otherwise the pointer from
        /// NativeCertApi.S is read into a NativeKeyInfo, whose D and M fields are copied out. That
        /// pointer is passed to NativeCertApi.t in finally whenever it is non-zero, even if reading
        /// throws.
        /// </summary>
        public static void ReadNativeKeyInfo(IntPtr handle, ref int status, ref int detail)
        {
            IntPtr intPtr = IntPtr.Zero;
            if (handle != IntPtr.Zero)
            {
                try
                {
                    intPtr = NativeCertApi.S(handle);
                    NativeCertApi.NativeKeyInfo info = NativeCertApi.k(intPtr);
                    status = info.D;
                    detail = info.M;
                }
                finally
                {
                    if (intPtr != IntPtr.Zero)
                    {
                        NativeCertApi.t(intPtr);
                    }
                }
            }
        }

        /// <summary>
        /// status[0] starts at 32, and the chain counts as valid only when it ends at 0. Only one
        /// branch can run: the first when CryptoSettings.N() is true, the second when
        /// CryptoSettings.m() is true, and the third on Unix when a trusted path is given.
        /// Otherwise 32 remains and the result is false. chain must hold at least one certificate,
        /// since its first or last element is read. A null status is replaced by a local array, so
        /// the caller sees only the return value.
        /// </summary>
        public static bool ValidateCertificateChain(Certificate[] chain, bool useSystemCheck, bool includeLocalMachine, string trustedCertificatesPath, int[] status, int[] detail)
        {
            if (status == null)
            {
                status = new int[1];
            }

            status[0] = 32;
            if (CryptoSettings.N())
            {
                if (useSystemCheck)
                {
                    if (detail == null)
                    {
                        detail = new int[1];
                    }

                    // status is reset to 0 and then overwritten from the native info, so any
                    // non-zero value reported there makes the chain invalid.
                    status[0] = 0;
                    ReadNativeKeyInfo(chain[0].kM(), ref status[0], ref detail[0]);
                }
                else
                {
                    // Only the last certificate of the chain is compared with the trusted roots.
                    List<Certificate> list = GetTrustedRootCertificates(includeLocalMachine);
                    MatchTrustedCertificate(chain[chain.Length - 1].LW(), list, status);
                }
            }
            else if (CryptoSettings.m())
            {
                if (IsTrustFrameworkAvailable())
                {
                    // The encoded bytes of every certificate are passed in chain order. Results 1
                    // and 4 are mapped to 0, and any other value is stored as it is.
                    byte[][] array = new byte[chain.Length][];
                    for (int i = 0; i < chain.Length; i++)
                    {
                        array[i] = chain[i].LW();
                    }

                    int trustResult = EvaluateClientTrust(array);
                    status[0] = (trustResult == 1 || trustResult == 4) ? 0 : trustResult;
                }
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                if (!StringHelper2.Ha(trustedCertificatesPath))
                {
                    List<Certificate> list = LoadCertificatesCached(trustedCertificatesPath);
                    MatchTrustedCertificate(chain[chain.Length - 1].LW(), list, status);
                }
            }

            bool valid = status[0] == 0;
            return valid;
        }

        /// <summary>
        /// On the first match, bit 32 of status[0] is cleared and the method returns. From the
        /// starting value set by ValidateCertificateChain, 32 &amp; -33 gives 0, which means
        /// success; with no match, status is unchanged. An exact byte comparison over the whole
        /// list is tried first. Only then is the certificate parsed, and each trusted entry whose
        /// jC() equals its js() is tried with VerifyCertificate. An exception there counts as a
        /// failed check, and the loop moves on.
        /// </summary>
        public static void MatchTrustedCertificate(byte[] encoded, List<Certificate> trusted, int[] status)
        {
            for (int i = 0; i < trusted.Count; i++)
            {
                byte[] rawData = trusted[i].LW();
                if (ByteBuffer2.Y(encoded, rawData))
                {
                    status[0] &= -33;
                    return;
                }
            }

            Certificate parsed = new Certificate(encoded);
            for (int i = 0; i < trusted.Count; i++)
            {
                if (parsed.js().Equals(trusted[i].jC()))
                {
                    bool verified = false;
                    try
                    {
                        verified = VerifyCertificate(encoded, trusted[i].LW());
                    }
                    catch (Exception)
                    {
                    }

                    if (verified)
                    {
                        status[0] &= -33;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The buffer size comes from FileHandle.I() at the time of the call, cast to int. A
        /// failure to open becomes PgpException 303 and a failed read becomes 305. The reader is
        /// closed in finally, and errors on close are ignored. If fewer bytes arrive than that
        /// size, 305 is thrown for an unexpected end of file instead of returning a short array.
        /// </summary>
        public static byte[] ReadFileBytes(string path)
        {
            FileReader reader = null;
            try
            {
                reader = new FileReader(path);
            }
            catch (IOException)
            {
                string message = "Could not open file (" + path + ").";
                throw new PgpException(303, message);
            }

            FileHandle file = new FileHandle(path);
            byte[] array = new byte[(int)file.I()];
            int read = 0;
            int offset = 0;
            try
            {
                try
                {
                    // Each read asks only for the space still free, so offset cannot pass
                    // array.Length.
                    while ((read = reader.uy(array, offset, array.Length - offset)) > 0 && offset < array.Length)
                    {
                        offset += read;
                    }
                }
                catch (IOException)
                {
                    throw new PgpException(305, "Could not read file contents (" + path + ").");
                }
            }
            finally
            {
                try
                {
                    reader.djr();
                }
                catch (IOException)
                {
                }
            }

            if (offset < array.Length)
            {
                string message2 = "Could not read file contents: Reached unexpected EOF (" + path + ").";
                throw new PgpException(305, message2);
            }

            return array;
        }

        /// <summary>
        /// Hashes data with the named algorithm through CryptoEngine.ComputeHash and turns the
        /// digest into text through StringHelper2.E and then Uz. Null or empty data gives an empty
        /// string, and so does a null digest.
        /// </summary>
        public static string DecryptToText(string algorithm, byte[] data)
        {
            string result;
            if (data == null || data.Length == 0)
            {
                result = "";
            }
            else
            {
                byte[] array = CryptoSettings.a;
                try
                {
                    array = CryptoEngine.ComputeHash(algorithm, data);
                    if (array == null)
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                }

                result = StringHelper2.Uz(StringHelper2.E(8, array, 0, array.Length));
            }

            return result;
        }

        /// <summary>
        /// When TryParsePemBlocks succeeds, the first element of the third list it filled is
        /// returned. Input that does not parse is returned as it is.
        /// </summary>
        protected internal static byte[] UnwrapPemData(byte[] data)
        {
            ObjectList2 list = new ObjectList2();
            ObjectList2 list2 = new ObjectList2();
            ObjectList2 list3 = new ObjectList2();
            byte[] result;
            if (TryParsePemBlocks(StringHelper2.aU(data), list, list2, list3))
            {
                result = (byte[])list3[0];
            }
            else
            {
                result = data;
            }

            return result;
        }

        public static byte[] EnsurePositiveBytes(byte[] data)
        {
            if (!StringHelper2.Uo(data))
            {
                data = StringHelper2.c(1, data);
            }

            byte[] result = data;
            return result;
        }

        /// <summary>
        /// Passes no hash name, zero iterations and no explicit IV, so the PBKDF1 path runs and the
        /// IV comes from zeroIv or salt.
        /// </summary>
        public static byte[] DecryptKeyData(byte[] data, string password, string algorithm, byte[] salt, bool zeroIv)
        {
            byte[] result = DecryptEncryptedData(data, password, algorithm, salt, zeroIv, null, 0, null);
            return result;
        }

        /// <summary>
        /// A null algorithm, or one matching "none", returns data unchanged. The exact names
        /// DES-EDE3-CBC, 3des-cbc and DES-EDE3-CFB select 3DES with a 24-byte key, and only
        /// DES-EDE3-CBC gets PKCS7 padding. AES-128-CBC and AES-256-CBC use 16- and 32-byte keys.
        /// DES-CBC and RC2-CBC derive 16 bytes that are split later. Any other name throws code 271
        /// before any key is derived.
        /// </summary>
        public static byte[] DecryptEncryptedData(byte[] data, string password, string algorithm, byte[] salt, bool zeroIv, string hashAlgorithm, int iterations, byte[] iv)
        {
            if (!(algorithm == null || StringHelper2.GM(algorithm, "none")))
            {
                CryptoEngine engine = new CryptoEngine();
                byte[] key = null;
                byte[] emptyIv = null;
                string cipher = "";
                int keyLength = 0;
                bool splitKey = false;
                PaddingMode paddingMode = PaddingMode.None;
                if (algorithm.Equals("DES-EDE3-CBC") || algorithm.Equals("3des-cbc") || algorithm.Equals("DES-EDE3-CFB"))
                {
                    cipher = "3des";
                    keyLength = 24;
                    if (algorithm.Equals("DES-EDE3-CBC"))
                    {
                        paddingMode = PaddingMode.PKCS7;
                    }
                }
                else if (StringHelper2.GM(algorithm, "AES-128-CBC"))
                {
                    cipher = "aes";
                    keyLength = 16;
                    paddingMode = PaddingMode.PKCS7;
                }
                else if (StringHelper2.GM(algorithm, "AES-256-CBC"))
                {
                    cipher = "aes";
                    keyLength = 32;
                    paddingMode = PaddingMode.PKCS7;
                }
                else if (StringHelper2.GM(algorithm, "DES-CBC") || StringHelper2.GM(algorithm, "RC2-CBC"))
                {
                    cipher = (StringHelper2.GM(algorithm, "DES-CBC") ? "des" : "rc2");
                    keyLength = 16;
                    paddingMode = PaddingMode.PKCS7;
                    splitKey = true;
                }
                else
                {
                    string message = "Cannot open certificate store: Unknown algorithm identifier \"" + algorithm + "\".";
                    throw new PgpException(271, message);
                }

                key = new byte[keyLength];
                if (zeroIv)
                {
                    emptyIv = new byte[8];
                }

                try
                {
                    // A hash name containing "hmac" selects PBKDF2 with the given iterations. Any
                    // other name, or none, falls back to PBKDF1, which is refused with code 9999
                    // when CryptoSettings.evv is true, and which uses only the first 8 bytes of a
                    // longer salt.
                    byte[] keySalt = salt;
                    if (!StringHelper2.Ha(hashAlgorithm) && hashAlgorithm.Contains("hmac"))
                    {
                        key = CryptoEngine.Pbkdf2Derive(hashAlgorithm, StringHelper2.aG(password), keySalt, iterations, key.Length);
                    }
                    else
                    {
                        if (CryptoSettings.evv)
                        {
                            throw new PgpException(9999, "PBKDF1 is not supported in FIPS mode");
                        }

                        if (salt != null && salt.Length > 8)
                        {
                            keySalt = StringHelper2.W(salt, 0, 8);
                        }

                        Pbkdf1Deriver deriver = new Pbkdf1Deriver();
                        if (hashAlgorithm != null)
                        {
                            deriver.S(hashAlgorithm);
                        }

                        deriver.c(password);
                        deriver.k(keySalt);
                        deriver.R(iterations, key, (byte[])null, zeroIv);
                    }

                    // IV precedence: first eight zero bytes or the salt, chosen by zeroIv; then a
                    // non-empty iv argument; last, for DES-CBC and RC2-CBC, bytes 8 to 15 of the
                    // derived key, with bytes 0 to 7 kept as the key. Example: derived bytes 0..15
                    // give key 0..7 and IV 8..15, whatever iv was passed.
                    byte[] cipherIv = zeroIv ? emptyIv : salt;
                    if (iv != null && iv.Length > 0)
                    {
                        cipherIv = iv;
                    }

                    if (splitKey)
                    {
                        cipherIv = StringHelper2.W(key, 8, 8);
                        key = StringHelper2.W(key, 0, 8);
                    }

                    // Cipher setup and decryption hold the lock on SyncRoot, so only one such
                    // operation runs at a time; the lock is released in finally only if it was
                    // taken.
                    bool lockTaken = false;
                    object syncRoot = SyncRoot;
                    try
                    {
                        Monitor.Enter(syncRoot, ref lockTaken);
                        // CFB is used only for names ending exactly in "CFB" (ordinal,
                        // case-sensitive); every other algorithm runs in CBC.
                        engine.InitSymmetric(cipher, key, cipherIv, true, g_EndsWithCfb(algorithm) ? CipherMode.CFB : CipherMode.CBC, paddingMode);
                        data = engine.DecryptAead(data, 0, data.Length, true);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(syncRoot);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The code 9999 refusal propagates unchanged. Every other failure is rewrapped
                    // as code 271, with the original exception kept as the inner one.
                    if (ex is PgpException && ((PgpException)ex).D() == 9999)
                    {
                        throw;
                    }

                    string message = "Cannot open certificate store: Could not decrypt data (" + PgpException.D(ex) + ").";
                    throw new PgpException(ex, 271, message);
                }
            }

            return data;
        }

        private static bool g_EndsWithCfb(string algorithm)
        {
            return algorithm.EndsWith("CFB", StringComparison.Ordinal);
        }

        /// <summary>
        /// Uses the same settings as DecryptKeyData: PBKDF1 with the salt cut to 8 bytes, iteration
        /// count 0, a 24-byte 3DES key, and CBC with PKCS7. The IV is eight zero bytes or the full
        /// salt. Any failure becomes PgpException 271 without the inner exception attached.
        /// </summary>
        public static byte[] EncryptWithTripleDes(byte[] data, string password, byte[] salt, bool zeroIv)
        {
            try
            {
                CryptoEngine engine = new CryptoEngine();
                byte[] key = new byte[24];
                Pbkdf1Deriver deriver = new Pbkdf1Deriver();
                deriver.c(password);
                if (salt != null && salt.Length > 8)
                {
                    deriver.k(StringHelper2.W(salt, 0, 8));
                }
                else
                {
                    deriver.k(salt);
                }

                deriver.R(0, key, (byte[])null, zeroIv);
                byte[] iv = zeroIv ? new byte[8] : salt;
                engine.InitSymmetric("3des", key, iv, false, CipherMode.CBC, PaddingMode.PKCS7);
                data = engine.EncryptAead(data, 0, data.Length, true);
            }
            catch (Exception ex)
            {
                string message = "Could not encrypt data (" + PgpException.D(ex) + ").";
                throw new PgpException(271, message);
            }

            byte[] result = data;
            return result;
        }

        /// <summary>
        /// A fresh 8-byte random salt serves as both the PBKDF1 salt and the CBC IV, because zeroIv
        /// is false. The salt is written into the DEK-Info header after DES-EDE3-CBC, so a reader
        /// can recover it and rebuild the key and IV. The headers end with a blank line that
        /// separates them from the body.
        /// </summary>
        public static byte[] EncryptPemWithPassword(byte[] data, string label, string password)
        {
            byte[] salt = CryptoEngine.RandomBytes(8);
            byte[] encrypted = EncryptWithTripleDes(data, password, salt, false);
            string headers = "Proc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC," + StringHelper2.aU(StringHelper2.O(8, salt, true)) + "\r\n\r\n";
            byte[] result = StringHelper2.l(encrypted, label, 5, 64, headers);
            return result;
        }

        /// <summary>
        /// Fills an RSA private key structure from the eight RSAParameters values, each passed
        /// through PrependZeroIfNegative. Its encoding then becomes the private key content of a
        /// PrivateKeyInfoReader labelled with the rsaEncryption OID 1.2.840.113549.1.1.1.
        /// </summary>
        private static PrivateKeyInfoReader BuildRsaPrivateKeyInfo(RSAParameters parameters)
        {
            RsaPrivateKeyStructure structure = new RsaPrivateKeyStructure();
            structure.o.i = 0;
            structure.b.Content = PrependZeroIfNegative(parameters.Modulus);
            structure.X.Content = PrependZeroIfNegative(parameters.Exponent);
            structure.u.Content = PrependZeroIfNegative(parameters.D);
            structure.A.Content = PrependZeroIfNegative(parameters.P);
            structure.t.Content = PrependZeroIfNegative(parameters.Q);
            structure.C.Content = PrependZeroIfNegative(parameters.DP);
            structure.f.Content = PrependZeroIfNegative(parameters.DQ);
            structure.v.Content = PrependZeroIfNegative(parameters.InverseQ);
            structure.U.Definite = false;
            PrivateKeyInfoReader info = new PrivateKeyInfoReader();
            info.U.i = 0;
            info.a.U.Oid = "1.2.840.113549.1.1.1";
            info.A.Content = structure.GetEncoded();
            info.i.Definite = true;
            PrivateKeyInfoReader result = info;
            return result;
        }

        /// <summary>
        /// The DSA domain values G, P and Q go into a DsaKeyStructure attached as info.a.D, next to
        /// the DSA OID 1.2.840.10040.4.1. Only X is encoded as the private key content; Y is not
        /// written.
        /// </summary>
        private static PrivateKeyInfoReader BuildDsaPrivateKeyInfo(DSAParameters parameters)
        {
            DsaKeyStructure structure = new DsaKeyStructure();
            structure.j.Content = PrependZeroIfNegative(parameters.G);
            structure.A.Content = PrependZeroIfNegative(parameters.P);
            structure.L.Content = PrependZeroIfNegative(parameters.Q);
            DsaPublicKeyStructure privateValue = new DsaPublicKeyStructure();
            privateValue.Content = PrependZeroIfNegative(parameters.X);
            PrivateKeyInfoReader info = new PrivateKeyInfoReader();
            info.U.i = 0;
            info.a.U.Oid = "1.2.840.10040.4.1";
            info.a.D = structure;
            info.A.Content = privateValue.GetEncoded();
            info.i.Definite = true;
            PrivateKeyInfoReader result = info;
            return result;
        }

        /// <summary>
        /// Two encodings. When key.yR(), key.m() or key.t() is true, the bytes in key.j are encoded
        /// directly and the OID comes from key.V(). In that case, when key.J() is true, the bytes
        /// of key.Q are added in info.t and info.U.i is set to 1. Otherwise fzp, sized through
        /// EcKey.F(key.c()), and the bytes from key.D(false) are encoded together, under OID
        /// 1.2.840.10045.2.1 with the curve OID from key.V() as its parameter.
        /// </summary>
        private static PrivateKeyInfoReader BuildEcPrivateKeyInfo(EcKey key)
        {
            PrivateKeyInfoReader info = new PrivateKeyInfoReader();
            info.U.i = 0;
            Asn1Validator encoder;
            if (key.yR() || key.m() || key.t())
            {
                encoder = new Asn1Validator();
                encoder.Ml(key.j);
                info.A.Content = encoder.qO();
                info.a.U.Oid = key.V();
                info.a.D.Definite = false;
                info.i.Definite = false;
                if (key.J())
                {
                    info.U.i = 1;
                    Asn1Validator publicEncoder = new Asn1Validator();
                    // The implicit BIT STRING content starts with the unused-bits byte.
                    byte[] publicBits = new byte[key.Q.Length + 1];
                    Array.Copy(key.Q, 0, publicBits, 1, key.Q.Length);
                    publicEncoder.l(publicBits, 129);
                    info.t = publicEncoder.qO();
                }
            }
            else
            {
                encoder = new Asn1Validator();
                encoder.qa();
                encoder.MD(1);
                byte[] array = EcKey.A(key.fzp, EcKey.F(key.c()));
                encoder.l(array, 4);
                byte[] array2 = key.D(false);
                encoder.jR(161);
                encoder.CW(array2, 3);
                encoder.qD();
                encoder.qh();
                info.A.Content = encoder.qO();
                Asn1ObjectIdentifier curve = new Asn1ObjectIdentifier();
                curve.Oid = key.V();
                info.a.U.Oid = "1.2.840.10045.2.1";
                info.a.D = curve;
                info.i.Definite = true;
            }

            return info;
        }

        /// <summary>
        /// An empty keyAlgorithm defaults to RSA, unless the issuer's jx() is X957_DSA,
        /// IdEcPublicKey or EdDSA, which map to DSA, ECDSA_P256 or Ed25519. The issuer is checked
        /// first, then encryption.G() with the same mapping. An explicit X957_DSA is renamed DSA,
        /// and other explicit names pass through unchanged. The generated key and the created
        /// certificate then go to BuildPfx, and its bytes are returned.
        /// </summary>
        public static byte[] BuildPrivateKeyBytes(string subject, int serialNumber, string password, int startOffset, int validity, Certificate issuer, EncryptionAlgorithm encryption, ObjectList2 extensions, int keySize, string signatureAlgorithm, string keyAlgorithm, string friendlyName, string option)
        {
            if (StringHelper2.Ha(keyAlgorithm))
            {
                keyAlgorithm = "RSA";
                if (issuer != null && issuer.jx().Equals("X957_DSA"))
                {
                    keyAlgorithm = "DSA";
                }
                else if (issuer != null && issuer.jx().Equals("IdEcPublicKey"))
                {
                    keyAlgorithm = "ECDSA_P256";
                }
                else if (issuer != null && issuer.jx().Equals("EdDSA"))
                {
                    keyAlgorithm = "Ed25519";
                }
                else if (encryption != null && encryption.G().Equals("X957_DSA"))
                {
                    keyAlgorithm = "DSA";
                }
                else if (encryption != null && encryption.G().Equals("IdEcPublicKey"))
                {
                    keyAlgorithm = "ECDSA_P256";
                }
                else if (encryption != null && encryption.G().Equals("EdDSA"))
                {
                    keyAlgorithm = "Ed25519";
                }
            }
            else if (StringHelper2.GM(keyAlgorithm, "X957_DSA"))
            {
                keyAlgorithm = "DSA";
            }

            AsymmetricKey key = BuildKeyFromAlgorithm(keyAlgorithm, keySize);
            global::Certificate certificate = CreateCertificate(key, subject, serialNumber, startOffset, validity, issuer, extensions, signatureAlgorithm);
            byte[] result = BuildPfx(certificate, password, key, issuer, friendlyName, option);
            return result;
        }
    }
}
