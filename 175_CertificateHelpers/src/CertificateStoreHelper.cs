/*
 * Reads fields from raw CERT_CONTEXT pointers (subject and issuer text, encoded bytes, public key,
 * extensions), adds certificates to a store, locates one certificate in a store, opens a store
 * from an in-memory blob with a password, and fills a SchannelCredential for
 * SecurityBase.AcquireCredentialsHandle. All members are static and share no state; stores and
 * certificates arrive and leave as IntPtr values that are cast to CERT_CONTEXT pointers, and the
 * lookups return a context pointer or throw NSSystemException. Store scans repeatedly call
 * CryptApi.P with the previously returned context until it returns zero. MatchesSubjectPattern and
 * MapOidToName work only on strings, and FindCertificate uses the former for its subject scan.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace CertificateHelpers
{
    /// <summary>
    /// Holds no fields, so its methods can be called in any order; every pointer argument is
    /// dereferenced without a null check unless a method says otherwise.
    /// </summary>
    sealed class CertificateStoreHelper
    {
        /// <summary>
        /// Reads the subject of the certificate into a 1001-char buffer and returns the text up to
        /// the first null char, or "" when CryptApi.N returns zero. The pointer must reference a
        /// valid CERT_CONTEXT whose pCertInfo is set.
        /// </summary>
        internal unsafe static String GetSubject(IntPtr certificate)
        {
            CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
            string subject = "";
            // A new char array starts zeroed, so new string(text) stops at the first null char
            // even when fewer than 1001 chars were written; buffer.Length (1001) is passed as the
            // size argument.
            char[] buffer = new char[1001];
            fixed (char* text = buffer)
            {
                if (((CryptApi.N((*context).dwCertEncodingType, ref (*(*context).pCertInfo).Subject, 536870915u, text, buffer.Length)) != 0))
                {
                    subject = new string(text);
                }
            }
            return subject;
        }
        /// <summary>
        /// Same steps as GetSubject, but reads pCertInfo-&gt;Issuer; the 1001-char buffer and the
        /// "" fallback on a zero result are the same.
        /// </summary>
        internal unsafe static String GetIssuer(IntPtr certificate)
        {
            CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
            string issuer = "";
            char[] buffer = new char[1001];
            fixed (char* text = buffer)
            {
                if (((CryptApi.N((*context).dwCertEncodingType, ref (*(*context).pCertInfo).Issuer, 536870915u, text, buffer.Length)) != 0))
                {
                    issuer = new string(text);
                }
            }
            return issuer;
        }
        /// <summary>
        /// Copies cbCertEncoded bytes from pbCertEncoded into a new managed array. Unlike
        /// GetSubject, a zero pointer is checked and yields an empty array instead of a
        /// dereference.
        /// </summary>
        internal unsafe static byte[] GetEncodedCertificate(IntPtr certificate)
        {
            CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
            byte[] encoded = new byte[0];
            if (((System.IntPtr) context) != System.IntPtr.Zero)
            {
                encoded = new byte[(*context).cbCertEncoded];
                // The array is pinned so its address stays fixed while MemoryCopier.Q receives it
                // together with the source pointer and the byte count.
                fixed (byte* target = encoded)
                {
                    MemoryCopier.Q(target, (*context).pbCertEncoded, encoded.Length);
                }
            }
            return encoded;
        }
        /// <summary>
        /// Passes store, context and disposition unchanged to CryptApi.o. A false result throws
        /// NSSystemException whose text ends with ErrorMessages.n applied to ErrorMessages.H();
        /// nothing is returned on success.
        /// </summary>
        internal unsafe static void AddCertificateToStore(IntPtr store, IntPtr certificate, int disposition)
        {
            CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
            if ((!(CryptApi.o(store, context, disposition, null))))
            {
                string message = "Can't add certificate to store: " + ErrorMessages.n(ErrorMessages.H());
                throw new NSSystemException(message);
            }
        }
        /// <summary>
        /// The incoming value of certificate seeds the context pointer that CryptApi.A receives by
        /// ref, along with the encoded bytes, their length, the value 65537 and disposition.
        /// </summary>
        internal unsafe static void AddEncodedCertificate(IntPtr store, byte[] encoded, int disposition, ref IntPtr certificate)
        {
            CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
            // Pinning keeps the bytes in place for the whole A call; an empty array pins to a null
            // pointer with length 0, and a null array throws NullReferenceException at
            // encoded.Length.
            fixed (byte* data = encoded)
            {
                if ((!(CryptApi.A(store, 65537, data, encoded.Length, disposition, ref context))))
                {
                    throw new NSSystemException("Can\'t add certificate to store.");
                }
            }
            // Written back only after A succeeds, so when the method throws, the caller's
            // certificate keeps its original value.
            certificate = (IntPtr) (void*) context;
        }
        /// <summary>
        /// With a non-empty subject the search has three stages: a lookup through a blob filled by
        /// CryptApi.e, then a case-insensitive scan with MatchesSubjectPattern, then a direct
        /// lookup with the raw subject text (or, for "*", the first certificate, optionally one
        /// having property 6). The encoded bytes are used only when subject is null or empty. If
        /// neither is given, or every stage finds nothing, NSSystemException is thrown; otherwise
        /// the matched context pointer is returned.
        /// </summary>
        internal unsafe static IntPtr FindCertificate(IntPtr store, String subject, byte[] encoded, bool requirePrivateKey)
        {
            CERT_CONTEXT *found = null;
            if ((!(subject == null || (!(subject.Length > 0)))))
            {
                char[] nameBuffer = new char[2001];
                nameBuffer[0] = '\x0000';
                fixed (char* namePtr = nameBuffer)
                {
                    CRYPT_BLOB encodedName;
                    // cbData starts at 2000 and goes by ref to CryptApi.e together with the pinned
                    // buffer address, so e may change it before the blob is handed to P.
                    encodedName.cbData = 2000;
                    encodedName.pbData = (IntPtr) (void*) namePtr;
                    CryptApi.e(65537, subject, 2, IntPtr.Zero, encodedName.pbData, ref encodedName.cbData, IntPtr.Zero);
                    // The lookup stays inside the fixed block because pbData points into
                    // nameBuffer; outside it the GC could move the array and leave pbData pointing
                    // at stale memory.
                    found = CryptApi.P(store, 65537, 0, 131079, (IntPtr) (void*) &encodedName, null);
                }
                if (((System.IntPtr) found) == System.IntPtr.Zero)
                {
                    // Both sides are lower-cased (the pattern here, each candidate below) with
                    // culture-sensitive ToLower, so the scan ignores case.
                    String pattern = subject.ToLower();
                    CERT_CONTEXT *previous = found;
                    // Each call passes the last returned context as previous, starting from the
                    // null found. On a match the break leaves found pointing at it; after the last
                    // certificate P returns zero and found ends as zero.
                    while (((System.IntPtr) (found = CryptApi.P(store, 65537, 0, 0, System.IntPtr.Zero, previous))) != System.IntPtr.Zero)
                    {
                        char[] subjectBuffer = new char[1001];
                        subjectBuffer[0] = '\x0000';
                        fixed (char* subjectPtr = subjectBuffer)
                        {
                            // A certificate whose name can't be read becomes "", which can match
                            // only a pattern that reduces to "" in MatchesSubjectPattern.
                            String candidate = CryptApi.N((*found).dwCertEncodingType, ref (*(*found).pCertInfo).Subject, 536870915u, subjectPtr, subjectBuffer.Length) != 0 ? new string(subjectPtr) : "";
                            candidate = candidate.ToLower();
                            if ((MatchesSubjectPattern(pattern, candidate)))
                            {
                                break;
                            }
                        }
                        // Updated only when the candidate did not match, so the next P call
                        // continues from this certificate.
                        previous = found;
                    }
                }
                // Reached only when both the blob lookup and the pattern scan found nothing.
                if (((System.IntPtr) found) == System.IntPtr.Zero)
                {
                    IntPtr issuerPtr = IntPtr.Zero;
                    // subject.Length > 0 already holds from the outer check, so this branch runs
                    // for every subject except "*".
                    if (subject.Length > 0 && ((!(subject.Equals("*")))))
                    {
                        // The subject is copied into a char array with an explicit trailing '\0'
                        // and pinned, so P receives a null-terminated UTF-16 string that stays in
                        // place for the call.
                        fixed (char* issuerChars = (subject + "\x0000").ToCharArray())
                        {
                            issuerPtr = (IntPtr) (void*) issuerChars;
                            found = CryptApi.P(store, 65537, 0, 524295, issuerPtr, null);
                        }
                    }
                    else if ((subject.Equals("*")))
                    {
                        // "*" gets here only when no lower-cased certificate name contains "*",
                        // because the pattern scan runs first; it then picks the first certificate
                        // in enumeration order.
                        CERT_CONTEXT *previous = found;
                        while ((((System.IntPtr) (found = CryptApi.P(store, 65537, 0, 0, issuerPtr, previous))) != System.IntPtr.Zero))
                        {
                            if (requirePrivateKey)
                            {
                                // propertySize starts at 0 for each certificate and the call
                                // passes no buffer, so only the reported size is inspected; a
                                // certificate for which no positive size comes back for property 6
                                // is skipped, and if none qualifies found ends at zero and the
                                // method throws.
                                int propertySize = 0;
                                WinSSL.CertGetCertificateContextProperty(((System.IntPtr) (void*) found), 6, System.IntPtr.Zero, ref propertySize);
                                if ((propertySize > 0))
                                {
                                    break;
                                }
                            }
                            else {
                                break;
                            }
                            previous = found;
                        }
                    }
                }
            }
            else if ((!(encoded == null || (!(encoded.Length > 0)))))
            {
                // Builds a context from the given bytes so its cbCertEncoded and pbCertEncoded can
                // be compared with each store certificate; matching is exact byte equality, so an
                // equivalent certificate with a different encoding does not match.
                CERT_CONTEXT *target = (CERT_CONTEXT*) WinSSL.CertCreateCertificateContext(65537, encoded, encoded.Length);
                CERT_CONTEXT *previous = found;
                while ((((System.IntPtr) (found = CryptApi.P(store, 65537, 0, 0, System.IntPtr.Zero, previous))) != System.IntPtr.Zero))
                {
                    // Lengths are compared first so the byte loop runs only on equal-sized
                    // encodings; the loop stops at the first differing byte. Example: {1,2,3}
                    // against {1,9,3} sets same to false at index 1, and the scan moves on to the
                    // next certificate.
                    if ((((*target).cbCertEncoded == (*found).cbCertEncoded)))
                    {
                        Boolean same = true;
                        for (Int32 index = 0; same && ((long) index) < ((long) ((*target).cbCertEncoded)); index++)
                        {
                            same = (*target).pbCertEncoded[index] == (*found).pbCertEncoded[index];
                        }
                        if ((same))
                        {
                            break;
                        }
                    }
                    previous = found;
                }
            }
            // found is still zero here when subject and encoded are both null or empty, or when
            // every stage failed.
            if ((((System.IntPtr) found) == System.IntPtr.Zero))
            {
                throw new NSSystemException("Cannot find specified certificate.");
            }
            return (IntPtr) (void*) found;
        }
        /// <summary>
        /// Walks every certificate in the store and returns the first whose issuer text and
        /// rendered serial both equal the arguments exactly. A null issuer or serialNumber never
        /// matches, so the walk ends and the method throws; a certificate whose issuer can't be
        /// read gets "" and matches only an empty issuer.
        /// </summary>
        internal unsafe static IntPtr FindCertificateBySerial(IntPtr store, String issuer, string serialNumber)
        {
            CERT_CONTEXT *found = null;
            CERT_CONTEXT *previous = found;
            while (((System.IntPtr) (found = CryptApi.P(store, 65537, 0, 0, System.IntPtr.Zero, previous))) != System.IntPtr.Zero)
            {
                string certIssuer = "";
                char[] buffer = new char[1001];
                fixed (char* text = buffer)
                {
                    if (0 != CryptApi.N((*found).dwCertEncodingType, ref (*(*found).pCertInfo).Issuer, 536870915u, text, buffer.Length))
                    {
                        certIssuer = new string(text);
                    }
                }
                string certSerial = "";
                {
                    // The serial is rendered from the last byte down to the first, two uppercase
                    // hex digits per byte, with no separators.
                    Byte* serialBytes = (Byte*) (*(*found).pCertInfo).SerialNumber.pbData;
                    Int32 remaining = (*(*found).pCertInfo).SerialNumber.cbData;
                    while (remaining > 0)
                    {
                        // Example: pbData {0x01, 0xAB} with cbData 2 gives "AB" at index 1, then
                        // "01" at index 0, so certSerial is "AB01"; a caller passing "01AB" or
                        // "ab01" gets no match.
                        certSerial += ((Byte) serialBytes[--remaining]).ToString("X2");
                    }
                }
                // String.Equals is ordinal and case-sensitive: "CN=X" and "cn=x" differ here,
                // unlike the lower-cased scan in FindCertificate.
                if ((certIssuer.Equals(issuer)) && certSerial.Equals(serialNumber))
                {
                    break;
                }
                previous = found;
            }
            if (((System.IntPtr) found) == System.IntPtr.Zero)
            {
                throw new NSSystemException("Cannot find specified certificate.");
            }
            return ((IntPtr) ((void*) found));
        }
        /// <summary>
        /// Copies PublicKey.cbData bytes starting at PublicKey.pbData into a new array; a count of
        /// 0 gives an empty array. pbData must still point at readable memory when this runs.
        /// </summary>
        internal unsafe static Byte[] GetPublicKeyBytes(CERT_PUBLIC_KEY_INFO keyInfo)
        {
            Byte[] key = new byte[keyInfo.PublicKey.cbData];
            fixed (byte* target = key)
            {
                MemoryCopier.Q(target, keyInfo.PublicKey.pbData, key.Length);
            }
            return key;
        }
        /// <summary>
        /// Copies the algorithm parameter bytes the same way; when Parameters.cbData is 0 the
        /// result is an empty array.
        /// </summary>
        internal unsafe static Byte[] GetKeyAlgorithmParameters(CERT_PUBLIC_KEY_INFO keyInfo)
        {
            Byte[] parameters = new byte[keyInfo.Algorithm.Parameters.cbData];
            fixed (byte* target = parameters)
            {
                Byte* source = (Byte*) keyInfo.Algorithm.Parameters.pbData;
                MemoryCopier.Q(target, source, parameters.Length);
            }
            return parameters;
        }
        /// <summary>
        /// Reads pszObjId as a null-terminated 8-bit string; the returned text can be passed to
        /// MapOidToName for a short name.
        /// </summary>
        internal unsafe static String GetExtensionOid(IntPtr extension)
        {
            CERT_EXTENSION *ext = (CERT_EXTENSION*) extension;
            String oid = new string((SByte*) (*ext).pszObjId);
            return oid;
        }
        /// <summary>
        /// Copies blob.cbData bytes of the extension's Value into a new array, returning them as
        /// stored with no decoding.
        /// </summary>
        internal unsafe static Byte[] GetExtensionValue(IntPtr extension)
        {
            CERT_EXTENSION *ext = (CERT_EXTENSION*) extension;
            CRYPT_BLOB blob = (*ext).Value;
            Byte[] value = new Byte[blob.cbData];
            fixed (Byte* target = value)
            {
                Byte* source = (Byte*) blob.pbData;
                MemoryCopier.Q(target, source, blob.cbData);
            }
            return value;
        }
        /// <summary>
        /// Returns fCritical exactly as stored in the extension.
        /// </summary>
        internal unsafe static bool IsExtensionCritical(IntPtr extension)
        {
            CERT_EXTENSION *ext = (CERT_EXTENSION*) extension;
            Boolean critical = (*ext).fCritical;
            return critical;
        }
        /// <summary>
        /// Each pass calls CryptApi.P with previous set to null, so every pass starts at the
        /// beginning of the store, and then hands that context to CryptApi.c; the loop ends only
        /// when P returns zero. When CryptApi.H succeeds for the value 2, the D and G strings, m,
        /// and P with 16 added from providerInfo are passed to CryptAcquireContext.
        /// </summary>
        internal unsafe static void DeleteKeyContainers(IntPtr store)
        {
            CryptContextParams providerInfo;
            CERT_CONTEXT *context = null;
            Int32 encoding = 65537;
            while (((System.IntPtr) (context = CryptApi.P(store, encoding, 0, 0, IntPtr.Zero, null))) != System.IntPtr.Zero)
            {
                // size is reset to 512 on every pass because H receives it by ref and may change
                // it; without the reset a later certificate would start from the previous
                // certificate's value.
                Int32 size = 512;
                IntPtr provider = IntPtr.Zero;
                // Only when H returns true are the providerInfo fields read, so for a certificate
                // where H fails, no acquire call is made before CryptApi.c.
                if ((CryptApi.H(context, 2, &providerInfo, ref size)))
                {
                    WinSSL.CryptAcquireContext.Invoke(ref provider, new String(providerInfo.D), new String(providerInfo.G), providerInfo.m, providerInfo.P | 16u);
                }
                // Runs for every context P returns, whether or not H succeeded.
                CryptApi.c(context);
            }
        }
        /// <summary>
        /// Builds a blob over the pinned data and calls OpenStoreFromBlob inside the fixed block,
        /// because the blob only points into data and the pin ends with the block. A null array
        /// throws NullReferenceException at data.Length; an empty one pins to a null pointer with
        /// length 0.
        /// </summary>
        internal unsafe static IntPtr OpenStoreFromBytes(Byte[] data, string password)
        {
            IntPtr store = IntPtr.Zero;
            fixed (Byte* dataPtr = data)
            {
                CRYPT_BLOB blob;
                blob.cbData = data.Length;
                blob.pbData = (IntPtr) (void*) dataPtr;
                store = OpenStoreFromBlob(blob, password);
            }
            return store;
        }
        /// <summary>
        /// Makes up to two calls to CryptApi.J. The first uses the password as given and flags 1.
        /// If it returns zero, an empty but non-null password is retried as null, while any other
        /// password, null included, is retried with 32 added to the flags. If the second call also
        /// returns zero, NSSystemException is thrown with ErrorMessages.w() appended; otherwise the
        /// nonzero store is returned. Example: password "" gives J(&amp;blob, "", 1), then
        /// J(&amp;blob, null, 1).
        /// </summary>
        internal unsafe static IntPtr OpenStoreFromBlob(CRYPT_BLOB blob, String password)
        {
            const UInt32 flags = 1u;
            // blob is a by-value parameter, a local on this method's stack, so its address can be
            // taken without pinning.
            IntPtr store = CryptApi.J(&blob, password, flags);
            if (((store == System.IntPtr.Zero)))
            {
                if ((password != null && password.Length == 0))
                {
                    store = CryptApi.J(&blob, null, flags);
                }
                else {
                    store = CryptApi.J(&blob, password, 32u | flags);
                }
            }
            if (((store == System.IntPtr.Zero)))
            {
                String message = "Cannot open certificate store: " + ErrorMessages.w();
                throw new NSSystemException(message);
            }
            return store;
        }
        /// <summary>
        /// Fills a SchannelCredential from the arguments, frees any passed-in handle, and calls
        /// SecurityBase.AcquireCredentialsHandle with packageName and the chosen direction. A
        /// nonzero status frees the new handle and throws; otherwise the new SecHandle is returned.
        /// The credential, the one-element certificate array and the algorithm list all live on
        /// this method's stack and are only valid during that call.
        /// </summary>
        internal unsafe static SecHandle AcquireCredentials(int credentialValue, bool isClient, bool useBothDirections, bool isServer, int credentialFlags, String cipherList, String packageName, IntPtr certificate, SecHandle credentials)
        {
            // Every field is set explicitly after default(...); s is fixed at 4 and l carries
            // credentialValue unchanged.
            SchannelCredential credential = default(SchannelCredential);
            credential.x = null;
            credential.W = 0u;
            credential.F = 0u;
            credential.y = 0u;
            credential.Q = 0;
            credential.L = 0u;
            credential.i = null;
            credential.I = null;
            credential.b = null;
            credential.q = 0u;
            credential.s = 4u;
            credential.l = credentialValue;
            UInt64 expiry;
            Int32 status;
            // A client always uses 2; a non-client uses 3 when useBothDirections is set, otherwise
            // 1. isServer does not affect direction, only u below.
            Int32 direction = 2;
            if ((!(isClient)))
            {
                if ((useBothDirections))
                {
                    direction = 3;
                }
                else {
                    direction = 1;
                }
            }
            // u is 16 when isServer is false and 64 when it is true, and gets 8 added whenever
            // direction is 2. So a client with isServer false ends with 24, and a client with
            // isServer true ends with 72.
            if ((!(isServer)))
            {
                credential.u = 16u;
            }
            else {
                credential.u = 64u;
            }
            if ((direction == 2))
            {
                credential.u = credential.u | 8u;
            }
            credential.adm = credentialFlags;
            // Any existing handle is freed before acquiring; the handle returned is always the new
            // SecHandle created below.
            if ((credentials != null))
            {
                SecurityBase.FreeCredentialsHandle(credentials);
                credentials = null;
            }
            if ((certificate != IntPtr.Zero))
            {
                CERT_CONTEXT *context = (CERT_CONTEXT*) certificate;
                CERT_CONTEXT** certificates = &context;
                if ((*((System.IntPtr*) certificates) != IntPtr.Zero))
                {
                    credential.W = 1u;
                    credential.I = certificates;
                }
            }
            String ciphers = cipherList;
            // An empty cipherList or "*" leaves y at 0 and b null; a null cipherList throws
            // NullReferenceException at Length.
            if ((!(ciphers.Length <= 0 || ciphers.Equals("*"))))
            {
                String[] parts = ciphers.Split(new Char[]{';'});
                ArrayList algorithms = new ArrayList();
                // The mode is chosen once for the whole string: if "CALG_" appears anywhere,
                // ignoring case, every part is looked up by name, so a hex part mixed in is
                // dropped. Example: "CALG_AES_128;660E" yields only 26126.
                bool byName = ciphers.ToUpper().IndexOf("CALG_") >= 0;
                for (int index = 0; index < parts.Length; index++)
                {
                    string part = parts[index];
                    if (!byName)
                    {
                        // In hex mode an optional lowercase "0x" prefix is stripped and the rest
                        // is parsed with NumberStyles.HexNumber, which allows surrounding
                        // whitespace. Example: "0x6610" gives 26128. "0X6610", or an empty part
                        // from a trailing ';', throws FormatException, and a value above FFFFFFFF
                        // throws OverflowException.
                        algorithms.Add(UInt32.Parse(part.StartsWith("0x") ? part.Substring(2) : part, NumberStyles.HexNumber));
                    }
                    else {
                        // In name mode parts are trimmed and upper-cased, so " calg_aes " matches
                        // CALG_AES; unknown names add nothing, duplicates are kept, and CALG_SHA
                        // and CALG_SHA1 both add 32772.
                        string name = part.Trim().ToUpper();
                        if (name.Equals("CALG_3DES"))
                        {
                            algorithms.Add(26115u);
                        }
                        else if (name.Equals("CALG_3DES_112"))
                        {
                            algorithms.Add(26121u);
                        }
                        else if (name.Equals("CALG_AES"))
                        {
                            algorithms.Add(26129u);
                        }
                        else if (name.Equals("CALG_AES_128"))
                        {
                            algorithms.Add(26126u);
                        }
                        else if (name.Equals("CALG_AES_192"))
                        {
                            algorithms.Add(26127u);
                        }
                        else if (name.Equals("CALG_AES_256"))
                        {
                            algorithms.Add(26128u);
                        }
                        else if (name.Equals("CALG_AGREEDKEY_ANY"))
                        {
                            algorithms.Add(43523u);
                        }
                        else if (name.Equals("CALG_CYLINK_MEK"))
                        {
                            algorithms.Add(26124u);
                        }
                        else if (name.Equals("CALG_DES"))
                        {
                            algorithms.Add(26113u);
                        }
                        else if (name.Equals("CALG_DESX"))
                        {
                            algorithms.Add(26116u);
                        }
                        else if (name.Equals("CALG_DH_EPHEM"))
                        {
                            algorithms.Add(43522u);
                        }
                        else if (name.Equals("CALG_DH_SF"))
                        {
                            algorithms.Add(43521u);
                        }
                        else if (name.Equals("CALG_DSS_SIGN"))
                        {
                            algorithms.Add(8704u);
                        }
                        else if (name.Equals("CALG_ECDH"))
                        {
                            algorithms.Add(43525u);
                        }
                        else if (name.Equals("CALG_ECDSA"))
                        {
                            algorithms.Add(8707u);
                        }
                        else if (name.Equals("CALG_ECMQV"))
                        {
                            algorithms.Add(40961u);
                        }
                        else if (name.Equals("CALG_HASH_REPLACE_OWF"))
                        {
                            algorithms.Add(32779u);
                        }
                        else if (name.Equals("CALG_HUGHES_MD5"))
                        {
                            algorithms.Add(40963u);
                        }
                        else if (name.Equals("CALG_HMAC"))
                        {
                            algorithms.Add(32777u);
                        }
                        else if (name.Equals("CALG_KEA_KEYX"))
                        {
                            algorithms.Add(43524u);
                        }
                        else if (name.Equals("CALG_MAC"))
                        {
                            algorithms.Add(32773u);
                        }
                        else if (name.Equals("CALG_MD2"))
                        {
                            algorithms.Add(32769u);
                        }
                        else if (name.Equals("CALG_MD4"))
                        {
                            algorithms.Add(32770u);
                        }
                        else if (name.Equals("CALG_MD5"))
                        {
                            algorithms.Add(32771u);
                        }
                        else if (name.Equals("CALG_NO_SIGN"))
                        {
                            algorithms.Add(8192u);
                        }
                        else if (name.Equals("CALG_OID_INFO_CNG_ONLY"))
                        {
                            algorithms.Add(4294967295u);
                        }
                        else if (name.Equals("CALG_OID_INFO_PARAMETERS"))
                        {
                            algorithms.Add(4294967294u);
                        }
                        else if (name.Equals("CALG_PCT1_MASTER"))
                        {
                            algorithms.Add(19460u);
                        }
                        else if (name.Equals("CALG_RC2"))
                        {
                            algorithms.Add(26114u);
                        }
                        else if (name.Equals("CALG_RC4"))
                        {
                            algorithms.Add(26625u);
                        }
                        else if (name.Equals("CALG_RC5"))
                        {
                            algorithms.Add(26125u);
                        }
                        else if (name.Equals("CALG_RSA_KEYX"))
                        {
                            algorithms.Add(41984u);
                        }
                        else if (name.Equals("CALG_RSA_SIGN"))
                        {
                            algorithms.Add(9216u);
                        }
                        else if (name.Equals("CALG_SCHANNEL_ENC_KEY"))
                        {
                            algorithms.Add(19463u);
                        }
                        else if (name.Equals("CALG_SCHANNEL_MAC_KEY"))
                        {
                            algorithms.Add(19459u);
                        }
                        else if (name.Equals("CALG_SCHANNEL_MASTER_HASH"))
                        {
                            algorithms.Add(19458u);
                        }
                        else if (name.Equals("CALG_SEAL"))
                        {
                            algorithms.Add(26626u);
                        }
                        else if (name.Equals("CALG_SHA"))
                        {
                            algorithms.Add(32772u);
                        }
                        else if (name.Equals("CALG_SHA1"))
                        {
                            algorithms.Add(32772u);
                        }
                        else if (name.Equals("CALG_SHA_256"))
                        {
                            algorithms.Add(32780u);
                        }
                        else if (name.Equals("CALG_SHA_384"))
                        {
                            algorithms.Add(32781u);
                        }
                        else if (name.Equals("CALG_SHA_512"))
                        {
                            algorithms.Add(32782u);
                        }
                        else if (name.Equals("CALG_SKIPJACK"))
                        {
                            algorithms.Add(26122u);
                        }
                        else if (name.Equals("CALG_SSL2_MASTER"))
                        {
                            algorithms.Add(19461u);
                        }
                        else if (name.Equals("CALG_SSL3_MASTER"))
                        {
                            algorithms.Add(19457u);
                        }
                        else if (name.Equals("CALG_SSL3_SHAMD5"))
                        {
                            algorithms.Add(32776u);
                        }
                        else if (name.Equals("CALG_TEK"))
                        {
                            algorithms.Add(26123u);
                        }
                        else if (name.Equals("CALG_TLS1_MASTER"))
                        {
                            algorithms.Add(19462u);
                        }
                        else if (name.Equals("CALG_TLS1PRF"))
                        {
                            algorithms.Add(32778u);
                        }
                    }
                }
                // The ArrayList holds boxed UInt32 values, both from UInt32.Parse and from the u
                // literals, so ToArray(typeof(UInt32)) can unbox all of them; y gets the count.
                UInt32[] algorithmIds = (UInt32[]) algorithms.ToArray(typeof(UInt32));
                credential.y = (UInt32) algorithmIds.Length;
                // stackalloc memory lives until this method returns, not just until this block
                // ends, so b still points at valid data when AcquireCredentialsHandle runs. If
                // every name is unknown, y is 0 and the allocation is empty.
                UInt32* algorithmPtr = stackalloc UInt32[algorithmIds.Length];
                for (int index = 0; index < algorithmIds.Length; index++)
                {
                    algorithmPtr[index] = algorithmIds[index];
                }
                credential.b = algorithmPtr;
            }
            credentials = new SecHandle();
            status = SecurityBase.AcquireCredentialsHandle(null, packageName, direction, null, (void*) &credential, 0, 0, credentials, (void*) &expiry);
            // A status of 0 is treated as success; any other value frees the new handle, drops the
            // reference and throws with ErrorMessages.n(status) appended.
            if ((status != 0))
            {
                if ((!(credentials == null)))
                {
                    SecurityBase.FreeCredentialsHandle(credentials);
                    credentials = null;
                }
                String message = "Could not acquire security credentials: " + ErrorMessages.n(status);
                throw new NSSystemException(message);
            }
            return credentials;
        }
        /// <summary>
        /// Compares oid by exact, case-sensitive equality against a fixed list of dotted OIDs.
        /// There is no prefix matching, so "1.2.840.113549.1.1.5" returns "RSA_SHA1RSA" while
        /// "1.2.840.113549.1.1.99" is returned unchanged. Because each test is exact, branch order
        /// does not affect the result. A null oid throws NullReferenceException on the first
        /// Equals.
        /// </summary>
        internal static String MapOidToName(string oid)
        {
            String name;
            if ((oid.Equals("1.2.840.113549")))
            {
                name = "RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1")))
            {
                name = "PKCS";
            }
            else if ((oid.Equals("1.2.840.113549.2")))
            {
                name = "RSA_HASH";
            }
            else if ((oid.Equals("1.2.840.113549.3")))
            {
                name = "RSA_ENCRYPT";
            }
            else if ((oid.Equals("1.2.840.113549.1.1")))
            {
                name = "PKCS_1";
            }
            else if ((oid.Equals("1.2.840.113549.1.2")))
            {
                name = "PKCS_2";
            }
            else if ((oid.Equals("1.2.840.113549.1.3")))
            {
                name = "PKCS_3";
            }
            else if ((oid.Equals("1.2.840.113549.1.4")))
            {
                name = "PKCS_4";
            }
            else if ((oid.Equals("1.2.840.113549.1.5")))
            {
                name = "PKCS_5";
            }
            else if ((oid.Equals("1.2.840.113549.1.6")))
            {
                name = "PKCS_6";
            }
            else if ((oid.Equals("1.2.840.113549.1.7")))
            {
                name = "PKCS_7";
            }
            else if ((oid.Equals("1.2.840.113549.1.8")))
            {
                name = "PKCS_8";
            }
            else if ((oid.Equals("1.2.840.113549.1.9")))
            {
                name = "PKCS_9";
            }
            else if ((oid.Equals("1.2.840.113549.1.10")))
            {
                name = "PKCS_10";
            }
            else if ((oid.Equals("1.2.840.113549.1.12")))
            {
                name = "PKCS_12";
            }
            else if ((oid.Equals("1.2.840.113549.2.2")))
            {
                name = "RSA_MD2";
            }
            else if ((oid.Equals("1.2.840.113549.2.4")))
            {
                name = "RSA_MD4";
            }
            else if ((oid.Equals("1.2.840.113549.2.5")))
            {
                name = "RSA_MD5";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.1")))
            {
                name = "RSA_RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.2")))
            {
                name = "RSA_MD2RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.3")))
            {
                name = "RSA_MD4RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.4")))
            {
                name = "RSA_MD5RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.5")))
            {
                name = "RSA_SHA1RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.6")))
            {
                name = "RSA_SETOAEP_RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.11")))
            {
                name = "RSA_SHA256RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.12")))
            {
                name = "RSA_SHA384RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.13")))
            {
                name = "RSA_SHA512RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.1.14")))
            {
                name = "RSA_SHA224RSA";
            }
            else if ((oid.Equals("1.2.840.113549.1.3.1")))
            {
                name = "RSA_DH";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.1")))
            {
                name = "RSA_data";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.2")))
            {
                name = "RSA_signedData";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.3")))
            {
                name = "RSA_envelopedData";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.4")))
            {
                name = "RSA_signEnvData";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.5")))
            {
                name = "RSA_digestedData";
            }
            else if ((oid.Equals("1.2.840.113549.1.7.6")))
            {
                name = "RSA_encryptedData";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.1")))
            {
                name = "RSA_emailAddr";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.2")))
            {
                name = "RSA_unstructName";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.3")))
            {
                name = "RSA_contentType";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.4")))
            {
                name = "RSA_messageDigest";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.5")))
            {
                name = "RSA_signingTime";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.6")))
            {
                name = "RSA_counterSign";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.7")))
            {
                name = "RSA_challengePwd";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.8")))
            {
                name = "RSA_unstructAddr";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.9")))
            {
                name = "RSA_extCertAttrs";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.15")))
            {
                name = "RSA_SMIMECapabilities";
            }
            else if ((oid.Equals("1.2.840.113549.1.9.15.1")))
            {
                name = "RSA_preferSignedData";
            }
            else if ((oid.Equals("1.2.840.113549.3.2")))
            {
                name = "RSA_RC2CBC";
            }
            else if ((oid.Equals("1.2.840.113549.3.4")))
            {
                name = "RSA_RC4";
            }
            else if ((oid.Equals("1.2.840.113549.3.7")))
            {
                name = "RSA_DES_EDE3_CBC";
            }
            else if ((oid.Equals("1.2.840.113549.3.9")))
            {
                name = "RSA_RC5_CBCPad";
            }
            else if ((oid.Equals("1.2.840.10046")))
            {
                name = "ANSI_x942";
            }
            else if ((oid.Equals("1.2.840.10046.2.1")))
            {
                name = "ANSI_x942_DH";
            }
            else if ((oid.Equals("1.2.840.10040")))
            {
                name = "X957";
            }
            else if ((oid.Equals("1.2.840.10040.4.1")))
            {
                name = "X957_DSA";
            }
            else if ((oid.Equals("1.2.840.10040.4.3")))
            {
                name = "DATA_STRUCTURE";
            }
            else if ((oid.Equals("2.5")))
            {
                name = "DS";
            }
            else if ((oid.Equals("2.5.8")))
            {
                name = "DSALG";
            }
            else if ((oid.Equals("2.5.8.1")))
            {
                name = "DSALG_CRPT";
            }
            else if ((oid.Equals("2.5.8.2")))
            {
                name = "DSALG_HASH";
            }
            else if ((oid.Equals("2.5.8.3")))
            {
                name = "DSALG_SIGN";
            }
            else if ((oid.Equals("2.5.8.1.1")))
            {
                name = "DSALG_RSA";
            }
            else if ((oid.Equals("1.3.14")))
            {
                name = "OIW";
            }
            else if ((oid.Equals("1.3.14.3.2")))
            {
                name = "OIWSEC";
            }
            else if ((oid.Equals("1.3.14.3.2.2")))
            {
                name = "OIWSEC_md4RSA";
            }
            else if ((oid.Equals("1.3.14.3.2.3")))
            {
                name = "OIWSEC_md5RSA";
            }
            else if ((oid.Equals("1.3.14.3.2.4")))
            {
                name = "OIWSEC_md4RSA2";
            }
            else if ((oid.Equals("1.3.14.3.2.6")))
            {
                name = "OIWSEC_desECB";
            }
            else if ((oid.Equals("1.3.14.3.2.7")))
            {
                name = "OIWSEC_desCBC";
            }
            else if ((oid.Equals("1.3.14.3.2.8")))
            {
                name = "OIWSEC_desOFB";
            }
            else if ((oid.Equals("1.3.14.3.2.9")))
            {
                name = "OIWSEC_desCFB";
            }
            else if ((oid.Equals("1.3.14.3.2.10")))
            {
                name = "OIWSEC_desMAC";
            }
            else if ((oid.Equals("1.3.14.3.2.11")))
            {
                name = "OIWSEC_rsaSign";
            }
            else if ((oid.Equals("1.3.14.3.2.12")))
            {
                name = "OIWSEC_dsa";
            }
            else if ((oid.Equals("1.3.14.3.2.13")))
            {
                name = "OIWSEC_shaDSA";
            }
            else if ((oid.Equals("1.3.14.3.2.14")))
            {
                name = "OIWSEC_mdc2RSA";
            }
            else if ((oid.Equals("1.3.14.3.2.15")))
            {
                name = "OIWSEC_shaRSA";
            }
            else if ((oid.Equals("1.3.14.3.2.16")))
            {
                name = "OIWSEC_dhCommMod";
            }
            else if ((oid.Equals("1.3.14.3.2.17")))
            {
                name = "OIWSEC_desEDE";
            }
            else if ((oid.Equals("1.3.14.3.2.18")))
            {
                name = "OIWSEC_sha";
            }
            else if ((oid.Equals("1.3.14.3.2.19")))
            {
                name = "OIWSEC_mdc2";
            }
            else if ((oid.Equals("1.3.14.3.2.20")))
            {
                name = "OIWSEC_dsaComm";
            }
            else if ((oid.Equals("1.3.14.3.2.21")))
            {
                name = "OIWSEC_dsaCommSHA";
            }
            else if ((oid.Equals("1.3.14.3.2.22")))
            {
                name = "OIWSEC_rsaXchg";
            }
            else if ((oid.Equals("1.3.14.3.2.23")))
            {
                name = "OIWSEC_keyHashSeal";
            }
            else if ((oid.Equals("1.3.14.3.2.24")))
            {
                name = "OIWSEC_md2RSASign";
            }
            else if ((oid.Equals("1.3.14.3.2.25")))
            {
                name = "OIWSEC_md5RSASign";
            }
            else if ((oid.Equals("1.3.14.3.2.26")))
            {
                name = "OIWSEC_sha1";
            }
            else if ((oid.Equals("1.3.14.3.2.27")))
            {
                name = "OIWSEC_dsaSHA1";
            }
            else if ((oid.Equals("1.3.14.3.2.28")))
            {
                name = "OIWSEC_dsaCommSHA1";
            }
            else if ((oid.Equals("1.3.14.3.2.29")))
            {
                name = "OIWSEC_sha1RSASign";
            }
            else if ((oid.Equals("1.3.14.7.2")))
            {
                name = "OIWDIR";
            }
            else if ((oid.Equals("1.3.14.7.2.1")))
            {
                name = "OIWDIR_CRPT";
            }
            else if ((oid.Equals("1.3.14.7.2.2")))
            {
                name = "OIWDIR_HASH";
            }
            else if ((oid.Equals("1.3.14.7.2.3")))
            {
                name = "OIWDIR_SIGN";
            }
            else if ((oid.Equals("1.3.14.7.2.2.1")))
            {
                name = "OIWDIR_md2";
            }
            else if ((oid.Equals("1.3.14.7.2.3.1")))
            {
                name = "OIWDIR_md2RSA";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1")))
            {
                name = "INFOSEC";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.1")))
            {
                name = "INFOSEC_sdnsSignature";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.2")))
            {
                name = "INFOSEC_mosaicSignature";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.3")))
            {
                name = "INFOSEC_sdnsConfidentiality";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.4")))
            {
                name = "INFOSEC_mosaicConfidentiality";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.5")))
            {
                name = "INFOSEC_sdnsIntegrity";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.6")))
            {
                name = "INFOSEC_mosaicIntegrity";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.7")))
            {
                name = "INFOSEC_sdnsTokenProtection";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.8")))
            {
                name = "INFOSEC_mosaicTokenProtection";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.9")))
            {
                name = "INFOSEC_sdnsKeyManagement";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.10")))
            {
                name = "INFOSEC_mosaicKeyManagement";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.11")))
            {
                name = "INFOSEC_sdnsKMandSig";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.12")))
            {
                name = "INFOSEC_mosaicKMandSig";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.13")))
            {
                name = "INFOSEC_SuiteASignature";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.14")))
            {
                name = "INFOSEC_SuiteAConfidentiality";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.15")))
            {
                name = "INFOSEC_SuiteAIntegrity";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.16")))
            {
                name = "INFOSEC_SuiteATokenProtection";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.17")))
            {
                name = "INFOSEC_SuiteAKeyManagement";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.18")))
            {
                name = "INFOSEC_SuiteAKMandSig";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.19")))
            {
                name = "INFOSEC_mosaicUpdatedSig";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.20")))
            {
                name = "INFOSEC_mosaicKMandUpdSig";
            }
            else if ((oid.Equals("2.16.840.1.101.2.1.1.21")))
            {
                name = "INFOSEC_mosaicUpdatedInteg";
            }
            else
            {
                // Any OID not in the list comes back as the input string itself, so the result is
                // never null for a non-null oid.
                name = oid;
            }
            return name;
        }
        /// <summary>
        /// Returns true if pattern occurs in subject as is, or if pattern's comma-separated parts,
        /// in reverse order and joined by ", ", occur in subject. FindCertificate lower-cases both
        /// strings first, so this method adds no case handling of its own.
        /// </summary>
        internal static bool MatchesSubjectPattern(String pattern, String subject)
        {
            if ((subject.IndexOf(pattern) >= 0))
            {
                return true;
            }
            else {
                // Each part is built at the front of reversed: position is the insertion index
                // within the current part, and an unquoted comma resets it to 0 and puts ", "
                // ahead of the text already built. Trace "cn=a, o=b": after "cn=a" reversed is
                // "cn=a"; the comma gives ", cn=a"; the space is skipped; "o=b" goes in at 0, 1
                // and 2, giving "o=b, cn=a".
                StringBuilder reversed = new StringBuilder();
                int position = 0;
                bool quoted = false;
                for (int index = 0; index < pattern.Length; index++)
                {
                    char ch = (char) pattern[index];
                    // Spaces are dropped only at the start of a part, so "cn=a ,o=b" keeps the
                    // space before the comma and becomes "o=b, cn=a ". A pattern made only of
                    // spaces reduces to "", which every subject contains, so it always matches.
                    if ((position == 0 && ch == ' '))
                    {
                        continue;
                    }
                    // Inside double quotes a comma is ordinary text; the quote chars themselves
                    // are copied and toggle the quoted state. Example: o="x, y",cn=a becomes cn=a,
                    // o="x, y".
                    if ((quoted || (!(ch == ','))))
                    {
                        if ((ch == '"'))
                        {
                            quoted = !quoted;
                        }
                        reversed.Insert(position++, ch);
                    }
                    else {
                        position = 0;
                        reversed.Insert(0, ", ");
                    }
                }
                // A plain substring test using String.IndexOf(string), which compares with the
                // current culture.
                return subject.IndexOf(reversed.ToString()) >= 0;
            }
        }
    }
}
