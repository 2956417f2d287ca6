/*
 * Wraps the Windows CNG API in bcrypt.dll. It holds the property names, algorithm identifiers,
 * blob type names and flag values that callers pass as arguments, declares the P/Invoke entry
 * points, and adds small helpers that turn a non-zero status into an ORS exception. EncryptData
 * and DecryptData run one authenticated-mode call through an AuthenticatedCipherModeInfo. That
 * struct's constructor copies the nonce, associated data and tag into unmanaged memory, which
 * Dispose must free afterwards. GetPropertyBytes and SetPropertyChecked wrap the property calls
 * for any handle the other entry points return.
 */
using System;
using System.Runtime.InteropServices;
namespace fn240G
{
    internal sealed class BCryptNative
    {
        /// <summary>
        /// Copied into AuthenticatedCipherModeInfo.Version by its constructor, so the native call
        /// can tell which layout of the struct it was given.
        /// </summary>
        public static int AuthModeInfoVersion = 1;

        /// <summary>
        /// Values set with the ChainingMode property name through SetPropertyChecked. SetProperty
        /// takes a byte array, so callers must first encode these as a null-terminated UTF-16
        /// string.
        /// </summary>
        public static string ChainModeCbc = "ChainingModeCBC";

        public static string ChainModeCcm = "ChainingModeCCM";

        public static string ChainModeCfb = "ChainingModeCFB";

        public static string ChainModeEcb = "ChainingModeECB";

        public static string ChainModeGcm = "ChainingModeGCM";

        /// <summary>
        /// Property names for GetPropertyBytes, SetPropertyValue and SetPropertyChecked; they reach
        /// the native call through the LPWStr marshalling of GetProperty and SetProperty.
        /// </summary>
        public static string AuthTagLength = "AuthTagLength";

        public static string BlockLength = "BlockLength";

        public static string ChainingMode = "ChainingMode";

        public static string IV = "IV";

        public static string KeyLength = "KeyLength";

        public static string ObjectLength = "ObjectLength";

        public static string MessageBlockLength = "MessageBlockLength";

        /// <summary>
        /// Four-byte header tags that mark the key-blob kind named by each field.
        /// </summary>
        public static byte[] RsaPublicMagic = new byte[] { 82, 83, 65, 49 };

        public static byte[] RsaPrivateMagic = new byte[] { 82, 83, 65, 50 };

        public static byte[] RsaFullPrivateMagic = new byte[] { 82, 83, 65, 51 };

        public static byte[] DsaPublicMagic = new byte[] { 68, 83, 80, 66 };

        public static byte[] DsaPrivateMagic = new byte[] { 68, 83, 80, 86 };

        public static byte[] DsaPublicMagicV2 = new byte[] { 68, 80, 66, 50 };

        public static byte[] DsaPrivateMagicV2 = new byte[] { 68, 80, 86, 50 };

        public static byte[] KeyDataBlobMagic = new byte[] { 75, 68, 66, 77 };

        public static byte[] DhParametersMagic = new byte[] { 68, 72, 80, 77 };

        public static byte[] DhPublicMagic = new byte[] { 68, 72, 80, 66 };

        public static byte[] DhPrivateMagic = new byte[] { 68, 72, 80, 86 };

        public static byte[] ZeroMagic = new byte[4];

        /// <summary>
        /// Hash selectors numbered from zero in the order SHA-1, SHA-256, SHA-512.
        /// </summary>
        public const int DsaHashSha1 = 0;

        public const int DsaHashSha256 = 1;

        public const int DsaHashSha512 = 2;

        /// <summary>
        /// Blob type names passed to ImportKeyPair, ImportKey and ExportKey to say which layout the
        /// byte buffer has.
        /// </summary>
        public static string KeyDataBlob = "KeyDataBlob";

        public static string RsaFullPrivateBlob = "RSAFULLPRIVATEBLOB";

        public static string RsaPrivateBlob = "RSAPRIVATEBLOB";

        public static string RsaPublicBlob = "RSAPUBLICBLOB";

        public static string DsaPrivateBlob = "DSAPRIVATEBLOB";

        public static string DsaPublicBlob = "DSAPUBLICBLOB";

        /// <summary>
        /// Algorithm identifier and DH parameter property name, used together with the DH blob
        /// names below.
        /// </summary>
        public static string DhAlgorithm = "DH";

        public static string DhParameters = "DHParameters";

        public static string DhPrivateBlob = "DHPRIVATEBLOB";

        public static string DhPublicBlob = "DHPUBLICBLOB";

        /// <summary>
        /// Key derivation function names for DeriveKey, whose parameters travel in a
        /// BufferDescriptor.
        /// </summary>
        public static string KdfTruncate = "TRUNCATE";

        public static string KdfHash = "HASH";

        public static string KdfHmac = "HMAC";

        public static string KdfTlsPrf = "TLS_PRF";

        /// <summary>
        /// Algorithm identifiers for OpenAlgorithmProvider. HashProviderCache compares incoming
        /// names against these with string equality to pick a cached handle.
        /// </summary>
        public static string Sha1 = "SHA1";

        public static string Sha256 = "SHA256";

        public static string Sha384 = "SHA384";

        public static string Sha512 = "SHA512";

        /// <summary>
        /// Property that reports a hash handle's digest size; GetPropertyBytes returns it as raw
        /// bytes that the caller must decode.
        /// </summary>
        public static string HashDigestLength = "HashDigestLength";

        /// <summary>
        /// Flags ORed into OpenAlgorithmProvider's last argument. HashProviderCache combines them,
        /// e.g. HmacFlag | HashReusableFlag = 8 | 32 = 40 when it asks for a reusable HMAC handle.
        /// </summary>
        public const int HmacFlag = 8;

        public const int HashReusableFlag = 32;

        /// <summary>
        /// Every import here returns a status where 0 means success. BCrypt has only wide-character
        /// entry points, so every string parameter is marshalled as UTF-16, either through
        /// CharSet.Unicode or an explicit LPWStr.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
        public static extern int OpenAlgorithmProvider(out IntPtr p0, string p1, string p2, int p3);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty")]
        public static extern int SetProperty(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p2, int p3, int p4);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateSymmetricKey")]
        public static extern int GenerateSymmetricKey(IntPtr p0, out IntPtr p1, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p2, int p3, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, int p6);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptImportKeyPair", CharSet = CharSet.Unicode)]
        public static extern int ImportKeyPair(IntPtr p0, IntPtr p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, ref IntPtr p3, byte[] p4, int p5, uint p6);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptSecretAgreement")]
        public static extern int SecretAgreement(IntPtr p0, IntPtr p1, ref IntPtr p2, uint p3);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDeriveKey", CharSet = CharSet.Unicode)]
        public static extern int DeriveKey(IntPtr p0, string p1, ref BufferDescriptor p2, byte[] p3, uint p4, out uint p5, uint p6);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroySecret", CharSet = CharSet.Unicode)]
        public static extern int DestroySecret(IntPtr p0);

        /// <summary>
        /// Each direction has two overloads. This one passes AuthenticatedCipherModeInfo by
        /// reference, so BCrypt can update it across the call. The IntPtr overload below takes a
        /// padding-info pointer, or IntPtr.Zero when there is none.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern int Encrypt(IntPtr p0, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, ref AuthenticatedCipherModeInfo p3, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p6, int p7, out int p8, int p9);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern int Decrypt(IntPtr p0, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, ref AuthenticatedCipherModeInfo p3, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p6, int p7, out int p8, int p9);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern int Encrypt(IntPtr p0, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, IntPtr p3, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p6, int p7, out int p8, int p9);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern int Decrypt(IntPtr p0, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, IntPtr p3, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p6, int p7, out int p8, int p9);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
        public static extern int CloseAlgorithmProvider(IntPtr p0, int p1);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
        public static extern int DestroyKey(IntPtr p0);

        /// <summary>
        /// ImportKey and GetProperty return uint rather than int, so callers compare their status
        /// against an unsigned zero.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey")]
        public static extern uint ImportKey(IntPtr p0, IntPtr p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, out IntPtr p3, IntPtr p4, int p5, byte[] p6, int p7, uint p8);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptCreateHash", CharSet = CharSet.Unicode)]
        public static extern int CreateHash(IntPtr p0, out IntPtr p1, IntPtr p2, int p3, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, int p6);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptHashData")]
        public static extern int HashData(IntPtr p0, [In][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, int p3);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptFinishHash")]
        internal static extern int FinishHash(IntPtr p0, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, int p3);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyHash")]
        public static extern int DestroyHash(IntPtr p0);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDuplicateHash")]
        public static extern int DuplicateHash(IntPtr p0, out IntPtr p1, [Out][MarshalAs(UnmanagedType.LPArray)] byte[] p2, int p3, int p4);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty")]
        public static extern uint GetProperty(IntPtr p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, byte[] p2, int p3, ref int p4, uint p5);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDeriveKeyPBKDF2")]
        public static extern int DeriveKeyPbkdf2(IntPtr p0, byte[] p1, int p2, byte[] p3, int p4, long p5, byte[] p6, int p7, int p8);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptGenerateKeyPair")]
        public static extern int GenerateKeyPair(IntPtr p0, out IntPtr p1, int p2, int p3);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptFinalizeKeyPair")]
        public static extern int FinalizeKeyPair(IntPtr p0, int p1);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptExportKey", CharSet = CharSet.Unicode)]
        public static extern int ExportKey(IntPtr p0, IntPtr p1, string p2, byte[] p3, int p4, out int p5, int p6);

        /// <summary>
        /// Encrypts input in a single call with flags 0 and returns only the bytes BCrypt reports
        /// as written. The output buffer is sized to the input length, so this fits modes where
        /// ciphertext is as long as plaintext. The iv array is marshalled in/out, so BCrypt may
        /// overwrite it. A null input or iv is passed with length 0.
        /// </summary>
        internal static byte[] EncryptData(IntPtr key, byte[] input, byte[] iv, ref AuthenticatedCipherModeInfo info)
        {
            byte[] output = new byte[input != null ? input.Length : 0];
            int written = 0;
            int status = Encrypt(key, input, input != null ? input.Length : 0, ref info, iv, iv != null ? iv.Length : 0, output, output.Length, out written, 0);
            // Any non-zero status is raised as ORS with code 1005 and the raw status in the
            // message, and nothing is returned.
            if(!(status == 0))
            {
                throw new ORS(1005, "Encrypt error:" + status);
            }
            // Trims to the reported count, e.g. 32 bytes allocated but 20 written yields a 20-byte
            // copy. When the counts match, the buffer is returned as is.
            if(!(written == output.Length))
            {
                byte[] trimmed = new byte[written];
                System.Buffer.BlockCopy(output, 0, trimmed, 0, trimmed.Length);
                output = trimmed;
            }
            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Mirror of EncryptData for the reverse direction. Any failing status is raised as ORS
        /// code 2001, and for authenticated modes that includes a tag that does not match.
        /// </summary>
        internal static byte[] DecryptData(IntPtr key, byte[] input, byte[] iv, ref AuthenticatedCipherModeInfo info)
        {
            byte[] output = new byte[input != null ? input.Length : 0];
            int written = 0;
            int status = Decrypt(key, input, input != null ? input.Length : 0, ref info, iv, iv != null ? iv.Length : 0, output, output.Length, out written, 0);
            if(!(status == 0))
            {
                throw new ORS(2001, "Cannot decrypt. error code:" + status);
            }
            if(!(written == output.Length))
            {
                byte[] trimmed = new byte[written];
                System.Buffer.BlockCopy(output, 0, trimmed, 0, trimmed.Length);
                output = trimmed;
            }
            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Uses two calls: the first passes a null buffer and only learns the size, and the second
        /// fills a buffer of exactly that size. Either failure throws ORS 1005, so a caller never
        /// gets a partly filled array.
        /// </summary>
        public static byte[] GetPropertyBytes(IntPtr handle, string property)
        {
            int size = 0;
            uint status = GetProperty(handle, property, null, 0, ref size, 0);
            if(!(status == 0))
            {
                throw new ORS(1005, string.Format("Cannot get size, ret_code code:{0}", status));
            }
            byte[] value = new byte[size];
            status = GetProperty(handle, property, value, value.Length, ref size, 0);
            if(!(status == 0))
            {
                throw new ORS(1005, string.Format("Cannot get property:{0}, ret_code code:{1}", property, status));
            }
            byte[] result = value;
            return result;
        }

        /// <summary>
        /// Returns the raw status instead of throwing, so the caller decides what to do. value must
        /// be non-null, because its Length is read before the native call.
        /// </summary>
        public static int SetPropertyValue(IntPtr handle, string property, byte[] value, int flags)
        {
            int status = SetProperty(handle, property, value, value.Length, flags);
            return status;
        }

        /// <summary>
        /// Throwing form of SetPropertyValue with flags 0. The message names the property but not
        /// the status code.
        /// </summary>
        public static void SetPropertyChecked(IntPtr handle, string property, byte[] value)
        {
            int status = SetPropertyValue(handle, property, value, 0);
            if(!(status == 0))
            {
                throw new ORS(1005, "Cannot set property:" + property);
            }
        }

        /// <summary>
        /// Managed mirrors of the native padding-info structs. Their field order and types must
        /// match the native layout, because NCryptNative passes them by reference to its sign,
        /// verify, encrypt and decrypt overloads.
        /// </summary>
        public struct Pkcs1PaddingInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AlgorithmId;
        }

        public struct PssPaddingInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AlgorithmId;

            public int SaltLength;
        }

        /// <summary>
        /// Header of a parameter list for DeriveKey: Count BufferItem entries starting at the
        /// unmanaged address in Buffers. The caller must allocate that memory and keep it alive for
        /// the call.
        /// </summary>
        public struct BufferDescriptor
        {
            public int Version;

            public int Count;

            public IntPtr Buffers;
        }

        public struct OaepPaddingInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AlgorithmId;

            /// <summary>
            /// Label is marshalled as a pointer to the array's bytes, so LabelLength must be set
            /// separately to the label's length.
            /// </summary>
            [MarshalAs(UnmanagedType.LPArray)]
            public byte[] Label;

            public int LabelLength;
        }

        /// <summary>
        /// One parameter in a BufferDescriptor list: Length bytes at Data, with Type identifying
        /// which parameter it is.
        /// </summary>
        public struct BufferItem
        {
            public int Length;

            public int Type;

            public IntPtr Data;
        }

        /// <summary>
        /// Managed form of the authenticated cipher info passed to Encrypt and Decrypt. Nonce,
        /// AuthData, Tag and MacContext point into unmanaged memory owned by this value, so Dispose
        /// must be called once the cipher calls are finished.
        /// </summary>
        public struct AuthenticatedCipherModeInfo : IDisposable
        {
            public int Size;

            public int Version;

            public IntPtr Nonce;

            public int NonceLength;

            public IntPtr AuthData;

            public int AuthDataLength;

            public IntPtr Tag;

            public int TagLength;

            /// <summary>
            /// Scratch buffer for the native side; it is allocated only together with a tag.
            /// </summary>
            public IntPtr MacContext;

            public int MacContextLength;

            /// <summary>
            /// The constructor leaves AadLength, DataLength and Flags at zero.
            /// </summary>
            public int AadLength;

            public long DataLength;

            public int Flags;

            /// <summary>
            /// Copies each non-null array into newly allocated unmanaged memory of the same length.
            /// A null argument leaves that pointer at IntPtr.Zero with length 0. The MacContext
            /// buffer of macContextLength bytes is allocated only when a tag is supplied, and its
            /// contents are not initialised.
            /// </summary>
            public AuthenticatedCipherModeInfo(byte[] nonce, byte[] authData, byte[] tag, int macContextLength)
            {
                // Clears every field first. A struct constructor must assign all fields, and the
                // pointers must start at IntPtr.Zero for the checks in Dispose to work.
                this = default;
                Version = AuthModeInfoVersion;
                // Size is the marshalled native size of this struct, because that is the size the
                // native side compares against.
                Size = Marshal.SizeOf(typeof(AuthenticatedCipherModeInfo));
                if(!(nonce == null))
                {
                    NonceLength = nonce.Length;
                    Nonce = Marshal.AllocHGlobal(NonceLength);
                    Marshal.Copy(nonce, 0, Nonce, NonceLength);
                }
                if(!(authData == null))
                {
                    AuthDataLength = authData.Length;
                    AuthData = Marshal.AllocHGlobal(AuthDataLength);
                    Marshal.Copy(authData, 0, AuthData, AuthDataLength);
                }
                if(!(tag == null))
                {
                    TagLength = tag.Length;
                    Tag = Marshal.AllocHGlobal(TagLength);
                    Marshal.Copy(tag, 0, Tag, TagLength);
                    MacContextLength = macContextLength;
                    MacContext = Marshal.AllocHGlobal(MacContextLength);
                }
            }

            /// <summary>
            /// Frees the previous tag buffer before replacing it, so the old buffer is not leaked.
            /// TagLength changes only when a new tag is given.
            /// </summary>
            public void SetTag(byte[] tag)
            {
                if(!(Tag == IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(Tag);
                    Tag = IntPtr.Zero;
                }
                if(!(tag == null))
                {
                    TagLength = tag.Length;
                    Tag = Marshal.AllocHGlobal(TagLength);
                    Marshal.Copy(tag, 0, Tag, TagLength);
                }
            }

            /// <summary>
            /// Frees each unmanaged buffer and then zeroes its pointer, so a second Dispose on the
            /// same value frees nothing.
            /// </summary>
            public void Dispose()
            {
                if(!(Nonce == IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(Nonce);
                    Nonce = IntPtr.Zero;
                }
                if(!(Tag == IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(Tag);
                    Tag = IntPtr.Zero;
                }
                if(!(AuthData == IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(AuthData);
                    AuthData = IntPtr.Zero;
                }
                if(!(MacContext == IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(MacContext);
                    MacContext = IntPtr.Zero;
                }
            }
        }
    }
}
