/*
 * Declares the NCrypt key-storage entry points: opening a storage provider; creating, importing,
 * finalising, exporting and translating keys; encrypting, decrypting, signing and verifying with
 * them; and agreeing on secrets. The encrypt, decrypt, sign and verify calls each have overloads
 * that pass either a raw pointer or one of the BCryptNative padding structs by reference. Release
 * frees a handle that these calls return and zeroes the caller's variable. Every call returns an
 * unsigned status, with 0 meaning success.
 */
using System;
using System.Runtime.InteropServices;
namespace fn240G
{
    internal sealed class NCryptNative
    {
        /// <summary>
        /// Provider name passed to OpenStorageProvider to get software-held keys.
        /// </summary>
        public static string KeyStorageProvider = "Microsoft Software Key Storage Provider";

        /// <summary>
        /// Flag value passed in the last argument of the padded calls together with a
        /// Pkcs1PaddingInfo.
        /// </summary>
        public static int Pkcs1PaddingFlag = 2;

        /// <summary>
        /// Property name for SetProperty. Its value travels as a raw byte array, so the text
        /// encoding is up to the caller.
        /// </summary>
        public static string SmartCardPinProperty = "SmartCardPin";

        /// <summary>
        /// Export policy bits. Each is a distinct power of two, so they combine with OR, e.g.
        /// AllowExport | AllowPlaintextExport gives 3.
        /// </summary>
        public static int AllowExport = 1;

        public static int AllowPlaintextExport = 2;

        public static int AllowArchiving = 4;

        public static int AllowPlaintextArchiving = 8;

        /// <summary>
        /// String parameters are marshalled as UTF-16 through CharSet.Unicode, matching the
        /// wide-character NCrypt API.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
        public static extern uint OpenStorageProvider(out IntPtr p0, string p1, int p2);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
        public static extern uint CreatePersistedKey(IntPtr p0, out IntPtr p1, string p2, string p3, int p4, int p5);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
        public static extern uint SetProperty(IntPtr p0, string p1, byte[] p2, int p3, uint p4);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", CharSet = CharSet.Unicode)]
        public static extern uint FinalizeKey(IntPtr p0, int p1);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
        public static extern uint ExportKey(IntPtr p0, IntPtr p1, string p2, IntPtr p3, byte[] p4, int p5, out int p6, int p7);

        /// <summary>
        /// The IntPtr overloads take a padding-info pointer or IntPtr.Zero. The ref overloads pass
        /// an OAEP, PSS or PKCS #1 struct whose layout must match the native one.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", CharSet = CharSet.Unicode)]
        public static extern uint Encrypt(IntPtr p0, byte[] p1, int p2, IntPtr p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", CharSet = CharSet.Unicode)]
        public static extern uint Encrypt(IntPtr p0, byte[] p1, int p2, ref BCryptNative.OaepPaddingInfo p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptDecrypt", CharSet = CharSet.Unicode)]
        public static extern uint Decrypt(IntPtr p0, byte[] p1, int p2, IntPtr p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptDecrypt", CharSet = CharSet.Unicode)]
        public static extern uint Decrypt(IntPtr p0, byte[] p1, int p2, ref BCryptNative.OaepPaddingInfo p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
        public static extern uint SignHash(IntPtr p0, IntPtr p1, byte[] p2, int p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
        public static extern uint SignHash(IntPtr p0, ref BCryptNative.PssPaddingInfo p1, byte[] p2, int p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
        public static extern uint SignHash(IntPtr p0, ref BCryptNative.Pkcs1PaddingInfo p1, byte[] p2, int p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
        public static extern uint VerifySignature(IntPtr p0, IntPtr p1, byte[] p2, int p3, byte[] p4, int p5, int p6);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
        public static extern uint VerifySignature(IntPtr p0, ref BCryptNative.PssPaddingInfo p1, byte[] p2, int p3, byte[] p4, int p5, int p6);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
        public static extern uint VerifySignature(IntPtr p0, ref BCryptNative.Pkcs1PaddingInfo p1, byte[] p2, int p3, byte[] p4, int p5, int p6);

        /// <summary>
        /// The new key handle comes back through the out parameter; the caller owns it and frees it
        /// with Release.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
        public static extern uint ImportKey(IntPtr p0, IntPtr p1, string p2, IntPtr p3, out IntPtr p4, byte[] p5, int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSecretAgreement", CharSet = CharSet.Unicode)]
        public static extern uint SecretAgreement(IntPtr p0, IntPtr p1, out IntPtr p2, int p3);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptDeriveKey", CharSet = CharSet.Unicode)]
        public static extern uint DeriveKey(IntPtr p0, string p1, ref BufferDescriptor p2, byte[] p3, int p4, out int p5, int p6);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.Unicode)]
        public static extern uint FreeObject(IntPtr p0);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptTranslateHandle", CharSet = CharSet.Unicode)]
        public static extern uint TranslateHandle(ref IntPtr p0, ref IntPtr p1, IntPtr p2, IntPtr p3, int p4, int p5);

        /// <summary>
        /// Frees the object only when the handle is non-zero, then zeroes the caller's variable, so
        /// a second call does nothing. The status from FreeObject is discarded.
        /// </summary>
        public static void Release(ref IntPtr handle)
        {
            if(!(handle == IntPtr.Zero))
            {
                FreeObject(handle);
                handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same layout as BCryptNative's BufferItem and BufferDescriptor, declared here because
        /// NCrypt's DeriveKey signature names these types.
        /// </summary>
        public struct BufferItem
        {
            public int Length;

            public int Type;

            public IntPtr Data;
        }

        public struct BufferDescriptor
        {
            public int Version;

            public int Count;

            public IntPtr Buffers;
        }
    }
}
