/*
 * Wraps one certificate taken from a store that is chosen by a numeric store type. Load picks a
 * WYE implementation for the type, opens it with KA and gets the certificate's WYH details from
 * uR. The accessors then read from that WYH object or from the store. The parameterless
 * constructor leaves store null and holds an empty WYH, so methods that need the store return
 * null, empty or zero defaults. Extensions and the key algorithm are worked out on first use and
 * kept in fields.
 */
using System;
namespace rro150C
{
    internal sealed class Certificate : WSN, WuQ
    {
        string[] WuQ.q()
        {
            // The four names follow the order of Load's first four parameters: type, store name,
            // password and subject.
            string[] names = new string[4];
            names[ 0 ] = "StoreType";
            names[ 1 ] = "Store";
            names[ 2 ] = "StorePassword";
            names[ 3 ] = "Subject";
            return names;
        }
        bool WuQ.I()
        {
            return true;
        }
        /// <summary>
        /// Starts as WSQ.M. Load replaces it, and GetEncoded fills it on demand whenever it is null
        /// or empty.
        /// </summary>
        byte[] encoded = WSQ.M;
        byte[] storeBytes = WSr.ll("MY");
        string keyPassword = "";
        string storePassword = "";
        string subject = "";
        /// <summary>
        /// -1 means not yet computed. GetKeyAlgorithm stores its first result here and reuses it.
        /// </summary>
        int keyAlgorithm = -1;
        int storeType = 0;
        WYH certificateInfo = null;
        WgM extensions = null;
        WYE store = null;
        bool isEmpty = false, isLoaded = false;
        public Certificate()
        {
            isEmpty = true;
            certificateInfo = new WYH();
        }
        /// <summary>
        /// this() runs first, so certificateInfo already holds an empty WYH when Load replaces it
        /// with the store's answer.
        /// </summary>
        public Certificate(int type, byte[] storeName, string password, string subjectName, byte[] encodedCertificate) : this()
        {
            isEmpty = false;
            this.Load(type, storeName, password, subjectName, encodedCertificate);
        }
        public Certificate(int type, byte[] storeName, string password, string subjectName) : this(type, storeName, password, subjectName, WSQ.M)
        {
        }
        public Certificate(byte[] storeName) : this(9, storeName, "", "*", WSQ.M)
        {
        }
        /// <summary>
        /// Records the arguments, picks a store class from the type, opens it and fetches the
        /// certificate details. An unsupported type throws before any store is opened.
        /// </summary>
        void Load(int type, byte[] storeName, string password, string subjectName, byte[] encodedCertificate)
        {
            this.storeType = type;
            storeBytes = WSr.p(storeName);
            storePassword = password;
            this.subject = subjectName;
            encoded = WSr.p(encodedCertificate);
            // The store password also serves as the key password that GetPrivateKey passes on.
            keyPassword = password;
            // Types 11 and 12 always get WYf. For any other type, a set WSt.cce flag selects Bdj.
            // Without that flag, 0 and 1 map to Bdc, 6 and above to WYP, and 2 and 3 to WYc. Types
            // 4, 5 and negative values throw WSH 271.
            if (type == 11 || type == 12)
            {
                store = new WYf();
            }
            else if (WSt.cce)
            {
                store = new Bdj();
            }
            else if (type == 0 || type == 1)
            {
                store = new Bdc();
            }
            else if (type >= 6)
            {
                store = new WYP();
                // For WYP types other than 6 and 8, a non-empty store name replaces the encoded
                // value set above with WSr.p(storeName).
                if (storeName.Length > 0 && type != 6 && type != 8)
                {
                    encoded = WSr.p(storeName);
                }
            }
            else if (type == 3 || type == 2)
            {
                store = new WYc();
            }
            else
            {
                throw new WSH(271, "Store type not supported.");
            }
            // The store is opened before uR is called. uR receives the encodedCertificate
            // argument, not the encoded field, which may have been replaced.
            store.KA(type, storeName, password);
            certificateInfo = store.uR(subjectName, encodedCertificate);
            isLoaded = true;
        }
        public WYE GetStore()
        {
            return store;
        }
        /// <summary>
        /// Returns null when there is no store. Any failure from BH is rethrown as WSH 274, with
        /// the cause's text from WSH.r appended.
        /// </summary>
        public Certificate[] GetChain()
        {
            if (store == null)
            {
                return null;
            }
            try
            {
                return store.BH(certificateInfo.Y());
            }
            catch (Exception ex)
            {
                throw new WSH(274, "Unable to retrieve certificate chain: " + WSH.r(ex));
            }
        }
        /// <summary>
        /// Built from the raw bytes and then cached. Type 10 keeps the raw bytes unchanged; other
        /// types pass non-empty raw bytes to WSr.z with the label "CERTIFICATE". Empty raw bytes
        /// leave encoded empty, so the next call tries again.
        /// </summary>
        public byte[] GetEncoded()
        {
            if (encoded == null || encoded.Length == 0)
            {
                byte[] raw = GetRawBytes();
                if (this.storeType == 10)
                {
                    encoded = raw;
                }
                else if (raw.Length > 0)
                {
                    encoded = WSr.z(raw, "CERTIFICATE");
                }
            }
            return encoded;
        }
        public byte[] GetRawBytes()
        {
            // Without certificate info this returns WSQ.M, the same value GetExtensionValue
            // returns when an extension is missing.
            if (certificateInfo == null)
            {
                return WSQ.M;
            }
            return certificateInfo.s();
        }
        /// <summary>
        /// Does a linear search of the cached extension list, and the first entry whose OID string
        /// equals oid wins. Returns WSQ.M when there is no list or no match. Each entry is cast to
        /// CertificateExtension, so any other element type throws InvalidCastException.
        /// </summary>
        public byte[] GetExtensionValue(string oid)
        {
            byte[] result = WSQ.M;
            if (this.extensions == null)
            {
                GetExtensions();
            }
            if (this.extensions != null)
            {
                for (int i = 0; i < this.extensions.Y(); i++)
                {
                    CertificateExtension extension = (CertificateExtension) this.extensions.l(i);
                    if (oid.Equals(extension.GetOid()))
                    {
                        result = extension.GetValue();
                        break;
                    }
                }
            }
            return result;
        }
        public WgM GetExtensions()
        {
            // The list is cached only when Q returns non-null. A null result, or missing
            // certificate info, makes the next call ask again.
            if (this.extensions == null && certificateInfo != null)
            {
                this.extensions = certificateInfo.Q();
            }
            return this.extensions;
        }
        public string GetAuthorityCommonName()
        {
            byte[] value = GetExtensionValue("2.5.29.35");
            if (value != null && value.Length > 0)
            {
                Asn1Codec reader = new Asn1Codec(value);
                reader.EnterElement();
                reader.ReadContents();
                reader.EnterElement();
                reader.EnterElement();
                reader.EnterElement();
                while (!reader.AtEnd())
                {
                    Asn1Codec attribute = new Asn1Codec(reader.ReadContents());
                    attribute.EnterElement();
                    if (attribute.ReadOidString().Equals("2.5.4.3"))
                    {
                        return WSr.U(attribute.ReadContents());
                    }
                }
            }
            return "";
        }
        public string GetEffectiveDate()
        {
            if (certificateInfo == null)
            {
                return "";
            }
            return certificateInfo.k();
        }
        public string GetExpirationDate()
        {
            if (certificateInfo == null)
            {
                return "";
            }
            return certificateInfo.d();
        }
        public int CheckValidity()
        {
            // The current time is formatted as "dd-MMM-yyyy HH:mm:ss" and parsed back. This sends
            // it through the same DateText.Parse, including the daylight-saving shift, as the two
            // certificate dates, and drops its fraction of a second. Returns -1 before the
            // effective date, 1 after the expiration date, and 0 otherwise; both boundary instants
            // count as valid. With no certificate info both dates are "", and Parse throws WSH
            // 202.
            DateTime now = DateText.Parse(DateText.FormatNow("dd-MMM-yyyy HH:mm:ss"));
            DateTime effective = DateText.Parse(this.GetEffectiveDate());
            DateTime expiration = DateText.Parse(this.GetExpirationDate());
            if (now.CompareTo(effective) < 0)
            {
                return -1;
            }
            if (now.CompareTo(expiration) > 0)
            {
                return 1;
            }
            return 0;
        }
        public string GetSubject()
        {
            if (certificateInfo == null)
            {
                // Falls back to the subject name the certificate was requested with.
                return this.subject;
            }
            return certificateInfo.b();
        }
        public string GetIssuer()
        {
            if (certificateInfo == null)
            {
                return "";
            }
            return certificateInfo.o();
        }
        public bool HasPrivateKey()
        {
            if (store == null)
            {
                return false;
            }
            // Needs certificateInfo as well as the store. It passes the same certificateInfo.Y()
            // argument that GetChain and GetPrivateKey use.
            return store.Bu(certificateInfo.Y());
        }
        public string GetKeyDescription()
        {
            if (store == null)
            {
                return "";
            }
            // Passes the encoded field, which Load may have taken from the store name rather than
            // from the certificate bytes.
            return store.uI(this.subject, encoded);
        }
        /// <summary>
        /// With no store it returns 0 and caches nothing. Otherwise the store's Lt() value is used
        /// unless it is -1. In that case the public key algorithm name decides: null or empty gives
        /// 0, "RSA_RSA" gives 1, "X957_DSA" gives 2, and any other name gives 255. The result stays
        /// in keyAlgorithm, so later calls skip both steps.
        /// </summary>
        public int GetKeyAlgorithm()
        {
            if (store == null)
            {
                return 0;
            }
            if (keyAlgorithm == -1)
            {
                keyAlgorithm = store.Lt();
                if (keyAlgorithm == -1)
                {
                    string name = GetPublicKeyAlgorithmName();
                    if (name == null || name.Length == 0)
                    {
                        keyAlgorithm = 0;
                    }
                    else if (name.Equals("RSA_RSA"))
                    {
                        keyAlgorithm = 1;
                    }
                    else if (name.Equals("X957_DSA"))
                    {
                        keyAlgorithm = 2;
                    }
                    else
                    {
                        keyAlgorithm = 255;
                    }
                }
            }
            return keyAlgorithm;
        }
        public string GetPublicKeyAlgorithmName()
        {
            if (certificateInfo == null)
            {
                return "";
            }
            return certificateInfo.h();
        }
        public string GetPublicKeyText()
        {
            if (certificateInfo == null)
            {
                return "";
            }
            return certificateInfo.p();
        }
        public BdH GetPrivateKey()
        {
            if (store == null)
            {
                return null;
            }
            // keyPassword equals the store password given to Load.
            return store.uy(certificateInfo.Y(), keyPassword);
        }
        public BdY GetKeyProvider()
        {
            if (store == null)
            {
                return null;
            }
            return store.uA(this.subject, encoded);
        }
        public IntPtr GetHandle()
        {
            if (store == null)
            {
                return IntPtr.Zero;
            }
            return store.LG();
        }
        public override object Clone()
        {
            // MemberwiseClone makes a shallow copy. The clone shares this object's store,
            // certificate info, extension list and byte arrays.
            return MemberwiseClone();
        }
        /// <summary>
        /// Parallel to KeyUsageNames: the flag at index i is the bit for the name at the same
        /// index, one bit per entry from 128 down to 1.
        /// </summary>
        protected internal static int[] KeyUsageFlags = new int[]{128, 64, 32, 16, 8, 4, 2, 1};
        protected internal static string[] KeyUsageNames = new string[]{"Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only"};
    }
}
