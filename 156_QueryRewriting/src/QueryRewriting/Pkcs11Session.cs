/*
 * Loads a PKCS#11 module at run time, binds its C_ entry points to delegates and drives a token
 * through them: slot discovery, session and login, object search and signing. SetDllPath reloads
 * the module (Reset, then InitializeLibrary); a caller then selects a slot, logs in (which opens
 * the session), lists keys into the certificates list and signs with the private key handle stored
 * in the chosen entry. Each Certificate entry wraps an exported property table holding the library
 * path, slot id, slot and token descriptors, key id, PEM text and object handles.
 * RestoreCertificate checks that table against the live token before reusing it. Unmanaged buffers
 * for templates, mechanisms and info structures are allocated per call and freed in finally
 * blocks, and an optional background thread polls for slot events and reports them to the codec
 * and the slotChanged handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace QueryRewriting
{
    /// <summary>
    /// Keeps a single library handle, a single session handle and a single selected slot in its
    /// fields, so every public operation acts on whatever SetDllPath, SelectSlot and Login last
    /// established.
    /// </summary>
    internal sealed class Pkcs11Session : ClientBase
    {
        //PKCS#11 return values
        private const int CKR_OK = 0x00000000;
        /// <summary>
        /// C_WaitForSlotEvent returns this in non-blocking mode when nothing has changed;
        /// WatchSlotEvents sleeps on it instead of treating it as an error.
        /// </summary>
        private const int CKR_NO_EVENT = 0x00000008;
        /// <summary>
        /// Login and Sign accept this alongside CKR_OK, because CheckResult would otherwise turn it
        /// into an exception.
        /// </summary>
        private const int CKR_USER_ALREADY_LOGGED_IN = 0x00000100;
        /// <summary>
        /// InitializeLibrary accepts this as success, so a module that is already initialized in
        /// the process still loads.
        /// </summary>
        private const int CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x00000191;

        //PKCS#11 object classes
        private const int CKO_CERTIFICATE = 1;
        private const int CKO_PUBLIC_KEY = 2;
        private const int CKO_PRIVATE_KEY = 3;
        /// <summary>
        /// Only the listMode 0 branch of LoadKeys searches for this class.
        /// </summary>
        private const int CKO_SECRET_KEY = 4;

        //PKCS#11 attribute types
        private const int CKA_CLASS = 0x000;
        private const int CKA_TOKEN = 0x001;
        private const int CKA_LABEL = 0x003;
        private const int CKA_VALUE = 0x011;
        private const int CKA_CERTIFICATE_TYPE = 0x080;
        private const int CKA_KEY_TYPE = 0x100;
        private const int CKA_SUBJECT = 0x101;
        private const int CKA_ID = 0x102;
        private const int CKA_MODULUS = 0x120;
        private const int CKA_PUBLIC_EXPONENT = 0x122;
        private const int CKA_EC_PARAMS = 0x180;
        private const int CKA_EC_POINT = 0x181;
        /// <summary>
        /// Sign reads this attribute after C_SignInit to decide whether a context-specific login is
        /// needed before C_Sign.
        /// </summary>
        private const int CKA_ALWAYS_AUTHENTICATE = 0x202;

        //PKCS#11 key types
        private const int CKK_RSA = 0;
        private const int CKK_EC = 3;

        //PKCS#11 user types
        private const int CKU_USER = 1;
        /// <summary>
        /// Used for the second login that Sign performs when the key has CKA_ALWAYS_AUTHENTICATE
        /// set.
        /// </summary>
        private const int CKU_CONTEXT_SPECIFIC = 2;

        //PKCS#11 flags
        private const int CKF_RW_SESSION = 2;
        /// <summary>
        /// Login ORs this with CKF_RW_SESSION, so sessions are opened with flags 4 | 2 = 6.
        /// </summary>
        private const int CKF_SERIAL_SESSION = 4;
        /// <summary>
        /// Passed to C_WaitForSlotEvent so each call returns at once and the polling loop can check
        /// stopPolling between calls.
        /// </summary>
        private const int CKF_DONT_BLOCK = 1;
        /// <summary>
        /// Tested against the slot flags from C_GetSlotInfo; the two flags below are tested in
        /// Login against the token flags that LoadSlotList stores in SlotEntry.
        /// </summary>
        private const long CKF_REMOVABLE_DEVICE = 2;
        private const long CKF_LOGIN_REQUIRED = 4;
        private const long CKF_PROTECTED_AUTHENTICATION_PATH = 0x100;

        /// <summary>
        /// Default signing mechanism; ClearState puts mechanismType back to this value.
        /// </summary>
        private const int CKM_RSA_PKCS = 1;
        /// <summary>
        /// Written as a one-byte CK_BBOOL value for CKA_TOKEN in search templates, and compared
        /// with the first byte of CKA_ALWAYS_AUTHENTICATE in Sign.
        /// </summary>
        private const int CK_TRUE = 1;

        /// <summary>
        /// Store type given to each Certificate constructed here; RestoreFromEntry relies on
        /// IsPkcs11Store to accept such entries.
        /// </summary>
        private const int Pkcs11StoreType = 20;

        /// <summary>
        /// Slot id -1 means no slot is selected; SelectSlot maps any negative number to it and
        /// Login refuses to proceed while it is set.
        /// </summary>
        private static readonly IntPtr InvalidSlot = new IntPtr(-1);

        /// <summary>
        /// These kernel32 imports are reached only through LoadNativeLibrary, GetFunction and
        /// FreeNativeLibrary, which throw before calling them when CryptoSettings.IsWindows is
        /// false.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        //Internal Structures:
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Mechanism
        {
            /// <summary>
            /// Mirrors the native mechanism structure with Pack = 1; CreateMechanism fills
            /// Parameter with an AllocHGlobal copy that Sign frees in its finally block.
            /// </summary>
            public Int32 Type;
            public IntPtr Parameter;
            public Int32 ParameterLength;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct VersionInfo
        {
            /// <summary>
            /// Each version part is a one-element array, so FillSlotInfo and RestoreCertificate
            /// read element [0] of Major and Minor to build a two-byte [major, minor] value.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public Byte[] Major;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public Byte[] Minor;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokenInfo
        {
            /// <summary>
            /// The text fields are fixed-size and padded with spaces; LoadSlotList trims the spaces
            /// after converting them to strings.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] Label;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] ManufacturerId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] Model;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] SerialNumber;
            /// <summary>
            /// Login tests these token flags, copied into SlotEntry by LoadSlotList, for
            /// CKF_LOGIN_REQUIRED and CKF_PROTECTED_AUTHENTICATION_PATH.
            /// </summary>
            public Int32 Flags;
            public Int32 MaxSessionCount;
            public Int32 SessionCount;
            public Int32 MaxRwSessionCount;
            public Int32 RwSessionCount;
            public Int32 MaxPinLength;
            public Int32 MinPinLength;
            public IntPtr TotalPublicMemory;
            public IntPtr FreePublicMemory;
            public IntPtr TotalPrivateMemory;
            public IntPtr FreePrivateMemory;
            public VersionInfo HardwareVersion;
            public VersionInfo FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] UtcTime;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct AttributeTemplate
        {
            /// <summary>
            /// GetAttributes passes an array of these to the library twice: first with zero
            /// pointers so the library reports each ValueLength, then with buffers of that size so
            /// it fills in the values.
            /// </summary>
            public Int32 Type;
            public IntPtr ValuePointer;
            public Int32 ValueLength;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SlotInfo
        {
            /// <summary>
            /// Slot description and manufacturer are fixed-size byte fields; FillSlotInfo stores
            /// them raw and RestoreCertificate compares them byte for byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] Description;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] ManufacturerId;
            public Int32 Flags;
            public VersionInfo HardwareVersion;
            public VersionInfo FirmwareVersion;
        }

        //PKCS#11 C functions delegates
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 InitializeDelegate(IntPtr initArgs);//C_Initialize
        /// <summary>
        /// Each delegate field stays null until InitializeLibrary binds it and is set back to null
        /// by Reset.
        /// </summary>
        private InitializeDelegate initialize = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 FinalizeDelegate(IntPtr reserved);//C_Finalize
        private FinalizeDelegate finalize = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GetSlotListDelegate(bool tokenPresent, UInt32[] slotList, ref IntPtr count);//C_GetSlotList
        private GetSlotListDelegate getSlotList = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GetSlotInfoDelegate(IntPtr slot, IntPtr info);//C_GetSlotInfo
        private GetSlotInfoDelegate getSlotInfo = null;

        /// <summary>
        /// Login passes null for this callback, so the library is given no notification function.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 NotifyCallbackDelegate(UInt32 session, UInt32 eventType, IntPtr application);//CK_NOTIFY

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 OpenSessionDelegate(IntPtr slot, IntPtr flags, IntPtr application, NotifyCallbackDelegate notify, ref IntPtr session);//C_OpenSession
        private OpenSessionDelegate openSession = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 CloseSessionDelegate(IntPtr session);//C_CloseSession
        private CloseSessionDelegate closeSession = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 LoginDelegate(IntPtr session, IntPtr userType, string pin, IntPtr pinLength);//C_Login
        private LoginDelegate login = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 LogoutDelegate(IntPtr session);//C_Logout
        private LogoutDelegate logout = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 FindObjectsInitDelegate(IntPtr session, IntPtr template, IntPtr count);//C_FindObjectsInit
        private FindObjectsInitDelegate findObjectsInit = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 FindObjectsDelegate(IntPtr session, IntPtr[] objects, IntPtr maxCount, ref IntPtr count);//C_FindObjects
        private FindObjectsDelegate findObjects = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 FindObjectsFinalDelegate(IntPtr session);//C_FindObjectsFinal
        private FindObjectsFinalDelegate findObjectsFinal = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GetAttributeValueDelegate(IntPtr session, IntPtr objectHandle, IntPtr template, IntPtr count);//C_GetAttributeValue
        private GetAttributeValueDelegate getAttributeValue = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GetTokenInfoDelegate(IntPtr slot, IntPtr info);//C_GetTokenInfo
        private GetTokenInfoDelegate getTokenInfo = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 SignInitDelegate(IntPtr session, IntPtr mechanism, IntPtr key);//C_SignInit
        private SignInitDelegate signInit = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 SignDelegate(IntPtr session, Byte[] data, IntPtr dataLength, IntPtr signature, ref IntPtr signatureLength);//C_Sign
        private SignDelegate sign = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 VerifyInitDelegate(IntPtr session, IntPtr mechanism, IntPtr key);//C_VerifyInit
        private VerifyInitDelegate verifyInit = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 VerifyDelegate(IntPtr session, Byte[] data, IntPtr dataLength, Byte[] signature, IntPtr signatureLength);//C_Verify
        private VerifyDelegate verify = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 EncryptInitDelegate(IntPtr session, IntPtr mechanism, IntPtr key);//C_EncryptInit
        private EncryptInitDelegate encryptInit = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 EncryptDelegate(IntPtr session, Byte[] data, IntPtr dataLength, IntPtr output, ref IntPtr outputLength);//C_Encrypt
        private EncryptDelegate encrypt = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 DecryptInitDelegate(IntPtr session, IntPtr mechanism, IntPtr key);//C_DecryptInit
        private DecryptInitDelegate decryptInit = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 DecryptDelegate(IntPtr session, Byte[] data, IntPtr dataLength, IntPtr output, ref IntPtr outputLength);//C_Decrypt
        private DecryptDelegate decrypt = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 SignEncryptUpdateDelegate(IntPtr session, Byte[] data, IntPtr dataLength, IntPtr output, ref IntPtr outputLength);//C_SignEncryptUpdate
        private SignEncryptUpdateDelegate signEncryptUpdate = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 DecryptVerifyUpdateDelegate(IntPtr session, Byte[] data, IntPtr dataLength, IntPtr output, ref IntPtr outputLength);//C_DecryptVerifyUpdate
        private DecryptVerifyUpdateDelegate decryptVerifyUpdate = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GenerateKeyDelegate(IntPtr session, IntPtr mechanism, IntPtr template, IntPtr count, ref IntPtr key);//C_GenerateKey
        private GenerateKeyDelegate generateKey = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 GenerateKeyPairDelegate(IntPtr session, IntPtr mechanism, IntPtr publicTemplate, IntPtr publicCount, IntPtr privateTemplate, IntPtr privateCount, ref IntPtr publicKey, ref IntPtr privateKey);//C_GenerateKeyPair
        private GenerateKeyPairDelegate generateKeyPair = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 WrapKeyDelegate(IntPtr session, IntPtr mechanism, IntPtr wrappingKey, IntPtr key, IntPtr wrappedKey, ref IntPtr wrappedKeyLength);//C_WrapKey
        private WrapKeyDelegate wrapKey = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 UnwrapKeyDelegate(IntPtr session, IntPtr mechanism, IntPtr unwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLength, IntPtr template, IntPtr count, ref IntPtr key);//C_UnwrapKey
        private UnwrapKeyDelegate unwrapKey = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 DestroyObjectDelegate(IntPtr session, IntPtr objectHandle);//C_DestroyObject
        private DestroyObjectDelegate destroyObject = null;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 WaitForSlotEventDelegate(IntPtr flags, ref UInt32 slot, IntPtr reserved);//C_WaitForSlotEvent
        private WaitForSlotEventDelegate waitForSlotEvent = null;

        //variables
        private EventHandler<SlotEventArgs> slotChanged;
        /// <summary>
        /// An empty path means no module is loaded; EnsureDllPath rejects calls while it is empty,
        /// and InitializeLibrary resets it to "" when loading fails.
        /// </summary>
        private string dllPath = "";
        /// <summary>
        /// Holds the PIN given to the last successful Login; Sign reuses it for the
        /// context-specific login, and ExportSlotInfo and the Certificate constructors receive it.
        /// </summary>
        private string pin = "";
        private IntPtr libraryHandle = IntPtr.Zero;
        private Boolean loggedIn = false;
        /// <summary>
        /// Zero means no session is open; Reset and Logout close a non-zero handle and set it back
        /// to zero.
        /// </summary>
        private IntPtr sessionHandle = IntPtr.Zero;
        private IntPtr slotId = InvalidSlot;
        private IntPtr userType = new IntPtr(CKU_USER);
        private int mechanismType = CKM_RSA_PKCS;
        /// <summary>
        /// keyId and keyLength are read and written here only through ReadAttribute.
        /// </summary>
        private Byte[] keyId = CryptoSettings.Empty;
        private int keyLength = -1;
        private Byte[] algorithmParameter = CryptoSettings.Empty;
        private Byte[] dataToSign = CryptoSettings.Empty;
        private Byte[] signature = CryptoSettings.Empty;
        /// <summary>
        /// Index into certificates of the key used by Sign; -1 means none, and RestoreCertificate
        /// sets it to 0 after it rebuilds the list with one entry.
        /// </summary>
        private int currentKey = -1;
        private Thread pollingThread = null;
        /// <summary>
        /// SetPolling sets this to end WatchSlotEvents, joins the thread and then clears it, so a
        /// later SetPolling(true) starts a running loop.
        /// </summary>
        private Boolean stopPolling = false;
        /// <summary>
        /// LoadKeys branches on this: 0 lists secret keys and certificates, 1 lists private keys
        /// with their certificates; with any other value LoadKeys just clears the list.
        /// </summary>
        private int listMode = 0;
        /// <summary>
        /// Entries built by LoadKeys, LoadSlotCertificates and RestoreCertificate; Sign picks the
        /// entry at currentKey and reads its private key handle.
        /// </summary>
        private ObjectList2 certificates = new ObjectList2();
        private List<SlotEntry> slots = new List<SlotEntry>();
        /// <summary>
        /// Optional sink for slot, key and error notifications; every Notify method and ReportError
        /// does nothing while it is null.
        /// </summary>
        private IBufferCodec codec = null;

        //
        public Pkcs11Session(Object codec, Object owner)
            : base(owner)
        {
            // A codec that does not implement IBufferCodec is ignored and leaves the field null,
            // so no notifications are delivered.
            if (codec is IBufferCodec)
            {
                this.codec = (IBufferCodec)codec;
            }
        }
        //
        public static Boolean UseLongPointers()
        {
            // Returns false, so ToHandleBytes produces four-byte values.
            Boolean useLong = false;
            return useLong;
        }
        //
        public static Byte[] ToHandleBytes(int value)
        {
            // Since UseLongPointers is false, a value such as CKO_PRIVATE_KEY (3) becomes the four
            // bytes of an Int32 in machine byte order, which is the form the CKA_CLASS search
            // templates use.
            Byte[] bytes = UseLongPointers() ? BitConverter.GetBytes((long)value) : BitConverter.GetBytes(value);
            return bytes;
        }
        //
        public void SetDllPath(string path)
        {
            // Setting a path reloads the module, and InitializeLibrary begins with Reset, so any
            // open session, login and listed entries are dropped.
            this.dllPath = path;
            InitializeLibrary();
        }
        //
        public string GetDllPath()
        {
            string path = this.dllPath;
            return path;
        }
        //
        public void SelectSlot(int slot)
        {
            // ClearState wipes the PIN, login flag, current key and listed entries first; a
            // negative slot number is then stored as InvalidSlot.
            ClearState();
            slotId = slot < 0 ? InvalidSlot : new IntPtr(slot);
        }
        //
        public void SetDataToSign(Byte[] data)
        {
            // The array is kept as given, and Sign passes it to C_Sign together with its Length.
            dataToSign = data;
        }
        //
        public Byte[] GetSignature()
        {
            Byte[] result = signature;
            return result;
        }
        //
        public void SetMechanismType(int type)
        {
            mechanismType = type;
        }
        //
        public Boolean IsLoggedIn()
        {
            Boolean result = loggedIn;
            return result;
        }
        //
        public void SetPolling(Boolean enabled)
        {
            // Asking for the state that is already in effect returns at once, so a repeated call
            // neither starts a second thread nor joins a missing one.
            if (enabled == this.IsPolling())
            {
                return;
            }
            if (enabled)
            {
                // Requires a loaded module before starting, because the thread calls
                // waitForSlotEvent and getSlotList straight away.
                this.EnsureDllPath();
                this.pollingThread = new Thread(new ThreadStart(this.WatchSlotEvents));
                // A background thread does not keep the process alive on its own.
                this.pollingThread.IsBackground = true;
                this.pollingThread.Start();
            }
            else
            {
                // Join waits until the loop sees the flag, which happens after the current
                // non-blocking wait returns or after its 200 ms sleep ends.
                stopPolling = true;
                this.pollingThread.Join();
                stopPolling = false;
                this.pollingThread = null;
            }
        }
        //
        public Boolean IsPolling()
        {
            // Polling counts as active whenever a thread object is held, whether or not that
            // thread is still running.
            Boolean result = this.pollingThread != null;
            return result;
        }
        //
        public List<SlotEntry> GetSlots()
        {
            // Returns the live list that LoadSlotList clears and refills, not a copy.
            List<SlotEntry> result = slots;
            return result;
        }
        //
        public ObjectList2 GetKeyObjects()
        {
            // Returns the live list, so a later LoadKeys or ClearState changes what the caller
            // holds.
            ObjectList2 result = certificates;
            return result;
        }
        //
        public void SetAlgorithmParameter(Byte[] parameter)
        {
            algorithmParameter = parameter;
        }
        //
        public void Reset()//Internal dispose
        {
            // Polling is stopped first, so the watcher thread never calls through a cleared
            // delegate or into an unloaded module.
            SetPolling(false);
            // Every bound delegate is set back to null; closeSession is kept until the session
            // below has been closed.
            initialize = null;
            getSlotList = null;
            getSlotInfo = null;
            openSession = null;
            login = null;
            logout = null;
            findObjectsInit = null;
            findObjects = null;
            findObjectsFinal = null;
            getAttributeValue = null;
            getTokenInfo = null;
            signInit = null;
            sign = null;
            verifyInit = null;
            verify = null;
            encryptInit = null;
            encrypt = null;
            decryptInit = null;
            decrypt = null;
            signEncryptUpdate = null;
            decryptVerifyUpdate = null;
            generateKeyPair = null;
            wrapKey = null;
            unwrapKey = null;
            destroyObject = null;
            // Login, slot, user type, listed entries and buffers go back to their starting values,
            // matching what ClearState does for the shared fields.
            loggedIn = false;
            slotId = InvalidSlot;
            userType = new IntPtr(CKU_USER);
            certificates.Clear();
            dataToSign = CryptoSettings.Empty;
            signature = CryptoSettings.Empty;
            keyId = CryptoSettings.Empty;
            this.currentKey = -1;
            // The session is closed through closeSession while it is still bound, and only then is
            // the delegate cleared.
            if (sessionHandle != IntPtr.Zero && closeSession != null)
            {
                closeSession(sessionHandle);
            }
            sessionHandle = IntPtr.Zero;
            closeSession = null;
            finalize = null;
            // FreeNativeLibrary throws when CryptoSettings.IsWindows is false; the empty catch
            // swallows that and any other error so Reset always ends with libraryHandle cleared.
            if (libraryHandle != IntPtr.Zero)
            {
                try
                {
                    FreeNativeLibrary(libraryHandle);
                }
                catch (Exception)
                {
                }
            }
            libraryHandle = IntPtr.Zero;
        }
        //
        protected internal override string ReadAttribute(ConfigReader reader)
        {
            // Each named attribute is read as hex (or a decimal integer) when reader.IsGet is
            // true, and otherwise parsed from reader.GetValue; after a set the method falls
            // through and returns "".
            if (reader.IsAttribute("AlgorithmParameter"))
            {
                if (reader.IsGet())
                {
                    return StringHelper2.ToHex(algorithmParameter);
                }
                algorithmParameter = StringHelper2.FromHex(reader.GetValue());
            }
            else if (reader.IsAttribute("KeyId"))
            {
                if (reader.IsGet())
                {
                    return StringHelper2.ToHex(keyId);
                }
                keyId = StringHelper2.FromHex(reader.GetValue());
            }
            else if (reader.IsAttribute("KeyLength"))
            {
                if (reader.IsGet())
                {
                    // Concatenating with "" turns the int into its decimal text, for example -1
                    // becomes "-1".
                    return keyLength + "";
                }
                keyLength = reader.GetIntValue();
            }
            else if (reader.IsAttribute("ListMode"))
            {
                if (reader.IsGet())
                {
                    return listMode + "";
                }
                listMode = reader.GetIntValue();
            }
            else
            {
                // Names not handled here are passed to the base class, whose result is returned
                // unchanged.
                return base.ReadAttribute(reader);
            }
            return "";
        }
        //
        public void Login(string pin)
        {
            // Returns early when already logged in, even if a different PIN is given; a new PIN
            // takes effect only after Logout or SelectSlot.
            EnsureDllPath();
            if (loggedIn)
            {
                return;
            }
            // SelectSlot must come first, since it sets slotId.
            if (slotId == InvalidSlot)
            {
                throw new PgpException(202, "Please set the slot id first");
            }
            // The slot list is loaded on demand; LoadSlotList throws when no slot has a token
            // present.
            if (slots.Count == 0)
            {
                LoadSlotList();
            }

            SlotEntry slot = null;
            // Linear search for the SlotEntry whose SlotId equals the selected slot; its flags
            // decide below whether a PIN is needed.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].SlotId == slotId.ToInt32())
                {
                    slot = slots[i];
                    break;
                }
            }
            if (slot == null)
            {
                throw new PgpException(202, "The specified slot id is not found.");
            }

            // Opens a serial read/write session on the selected slot; the handle is written
            // straight into sessionHandle through the ref argument.
            int result = openSession(slotId, new IntPtr(CKF_SERIAL_SESSION | CKF_RW_SESSION), IntPtr.Zero, null, ref sessionHandle);
            CheckResult(result, "C_OpenSession");
            // slot.Flags holds the token flags from C_GetTokenInfo, so this tests whether the
            // token itself requires a login.
            Boolean loginRequired = (slot.Flags & CKF_LOGIN_REQUIRED) > 0;
            // A login is attempted when the token requires one or a PIN was given; otherwise the
            // session stays open without a login and loggedIn is still set to true below.
            if (loginRequired || !string.IsNullOrEmpty(pin))
            {
                if (string.IsNullOrEmpty(pin))
                {
                    // With no PIN, the first attempt passes a null PIN of length 0, which is the
                    // form a token with a protected authentication path expects.
                    result = login(sessionHandle, userType, null, new IntPtr(0));
                    if (result != CKR_OK && result != CKR_USER_ALREADY_LOGGED_IN)
                    {
                        // When that first attempt fails and the token has no protected
                        // authentication path, one more attempt is made with the same empty PIN
                        // value and length 0.
                        Boolean protectedPath = (slot.Flags & CKF_PROTECTED_AUTHENTICATION_PATH) > 0;
                        if (!protectedPath)
                        {
                            result = login(sessionHandle, userType, pin, new IntPtr(0));
                        }
                    }
                }
                else
                {
                    // The length passed is pin.Length, the number of characters in the managed
                    // string.
                    result = login(sessionHandle, userType, pin, new IntPtr(pin.Length));
                }
                // On a failed login the session is closed and its handle cleared before
                // CheckResult throws, so no open session is left behind.
                if (result != CKR_OK && result != CKR_USER_ALREADY_LOGGED_IN)
                {
                    closeSession(sessionHandle);
                    sessionHandle = IntPtr.Zero;
                    CheckResult(result, "C_Login");
                }
            }
            // The PIN is remembered only after success, for Sign's context-specific login and for
            // exported entries.
            loggedIn = true;
            this.pin = pin;
        }
        //
        public void Logout()
        {
            EnsureDllPath();
            if (!loggedIn)
            {
                throw new PgpException(202, "Please login first");
            }
            // Logout, then close, each checked; if C_Logout fails, CheckResult throws before the
            // session is closed and loggedIn stays true.
            int result = logout(sessionHandle);
            CheckResult(result, "C_Logout");
            result = closeSession(sessionHandle);
            CheckResult(result, "C_CloseSession");
            sessionHandle = IntPtr.Zero;
            // ClearState also sets the slot back to InvalidSlot, so SelectSlot is needed again
            // before the next Login.
            ClearState();
        }
        //
        public void LoadSlotList()
        {
            EnsureDllPath();
            // The list is cleared first, so a failure partway through leaves it empty or partly
            // filled.
            slots.Clear();
            IntPtr countPointer = IntPtr.Zero;
            uint[] slotList = null;
            // First call with a null array asks only for the number of slots that have a token
            // present; the count arrives in countPointer.
            int result = getSlotList(true, null, ref countPointer);
            CheckResult(result, "C_GetSlotList");
            int count = (int)countPointer;
            slotList = new uint[count];
            // Second call fills an array of the size from the first call; countPointer is updated
            // again, but the loop uses the first count.
            result = getSlotList(true, slotList, ref countPointer);
            CheckResult(result, "C_GetSlotList");
            // Zero slots with a token present ends the scan with an exception rather than an empty
            // list.
            if (!(count > 0))
            {
                throw new PgpException(900, "Cannot connect to token, verify a token is present.");
            }
            for (int i = 0; i < count; i++)
            {
                IntPtr infoPointer = IntPtr.Zero;
                try
                {
                    // One SlotInfo-sized unmanaged buffer per slot, released in the finally block
                    // even when a call fails.
                    infoPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(SlotInfo)));
                    result = getSlotInfo(new IntPtr((long)slotList[i]), infoPointer);
                    CheckResult(result, "C_GetSlotInfo");
                    // Token info is optional: a failure leaves default values, whose byte arrays
                    // are null and whose Flags is 0, hence the null checks below.
                    TokenInfo tokenInfo = default(TokenInfo);
                    try
                    {
                        tokenInfo = GetTokenInfo((int)slotList[i]);
                    }
                    catch (Exception)
                    {
                    }
                    SlotInfo slotInfo = (SlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(infoPointer, typeof(SlotInfo));
                    // Fixed-size fields are converted to text and stripped of their padding
                    // spaces.
                    string description = StringHelper2.Trim(StringHelper2.GetString(slotInfo.Description), new char[] { ' ' });
                    string manufacturer = StringHelper2.Trim(StringHelper2.GetString(slotInfo.ManufacturerId), new char[] { ' ' });
                    long slotFlags = slotInfo.Flags;
                    string tokenLabel;
                    if (tokenInfo.Label != null)
                        tokenLabel = StringHelper2.Trim(StringHelper2.GetString(tokenInfo.Label), new char[] { ' ' });
                    else
                        tokenLabel = "";
                    string tokenModel;
                    if (tokenInfo.Model != null)
                        tokenModel = StringHelper2.Trim(StringHelper2.GetString(tokenInfo.Model), new char[] { ' ' });
                    else
                        tokenModel = "";
                    string serialNumber;
                    if (tokenInfo.SerialNumber != null)
                        serialNumber = StringHelper2.Trim(StringHelper2.GetString(tokenInfo.SerialNumber), new char[] { ' ' });
                    else
                        serialNumber = "";
                    long tokenFlags = tokenInfo.Flags;
                    // Removability comes from the slot flags, while the stored entry keeps the
                    // token flags used later by Login.
                    Boolean removable = (slotFlags & CKF_REMOVABLE_DEVICE) != 0L;
                    // The codec hears about the slot before it is added to the list.
                    NotifySlotFound((int)slotList[i], description, manufacturer, removable, tokenLabel, tokenModel, serialNumber);
                    slots.Add(new SlotEntry((int)slotList[i], description, manufacturer, removable, tokenLabel, tokenModel, serialNumber, tokenFlags));
                }
                finally
                {
                    if (infoPointer != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(infoPointer);
                    }
                }
            }
        }
        //
        public void LoadKeys()
        {
            EnsureDllPath();
            // Object searches run on the logged-in session, so Login must have succeeded first.
            if (!loggedIn)
            {
                throw new PgpException(202, "Please login first.");
            }
            // Previous entries are dropped before the list is refilled.
            certificates.Clear();
            if (listMode == 0)
            {
                AttributeTemplate[] secretKeyTemplate = null;
                try
                {
                    // Searches for token-resident secret keys: a CKA_CLASS value of four bytes and
                    // a one-byte CKA_TOKEN value of CK_TRUE.
                    secretKeyTemplate = new AttributeTemplate[] { CreateAttribute(CKA_CLASS, ToHandleBytes(CKO_SECRET_KEY)), CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE }) };
                    ulong[] secretKeys = FindObjects(secretKeyTemplate);
                    // Attribute positions are fixed by this array: 0 class, 1 key type, 2 id, 3
                    // label, 4 value, and the indexes below depend on that order.
                    int[] secretKeyTypes = new int[] { CKA_CLASS, CKA_KEY_TYPE, CKA_ID, CKA_LABEL, CKA_VALUE };
                    for (int i = 0; i < secretKeys.Length; i++)
                    {
                        AttributeTemplate[] attributes = null;
                        try
                        {
                            attributes = GetAttributes(secretKeys[i], secretKeyTypes);
                            // The key type is read as a four-byte integer from the buffer
                            // GetAttributes allocated.
                            int keyType = System.Runtime.InteropServices.Marshal.ReadInt32(attributes[1].ValuePointer);
                            byte[] id = new byte[attributes[2].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[2].ValuePointer, id, 0, attributes[2].ValueLength);
                            byte[] label = new byte[attributes[3].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[3].ValuePointer, label, 0, attributes[3].ValueLength);
                            // If the second attribute call reports a negative length for the
                            // value, Math.Max turns it into an empty array so the copy moves
                            // nothing.
                            byte[] value = new byte[Math.Max(attributes[4].ValueLength, 0)];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[4].ValuePointer, value, 0, value.Length);
                            // Secret keys are reported to the codec with index -1 and are not
                            // added to certificates, so Sign cannot select them.
                            NotifyKeyFound(id, StringHelper2.GetString(label), value, "SecretKey", keyType, -1);
                        }
                        finally
                        {
                            if (attributes != null)
                            {
                                FreeTemplate(attributes);
                            }
                        }
                    }
                }
                finally
                {
                    if (secretKeyTemplate != null)
                    {
                        FreeTemplate(secretKeyTemplate);
                    }
                }

                AttributeTemplate[] certificateTemplate = null;
                try
                {
                    // Second pass: token-resident certificates.
                    certificateTemplate = new AttributeTemplate[] { CreateAttribute(CKA_CLASS, ToHandleBytes(CKO_CERTIFICATE)), CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE }) };
                    ulong[] certificateHandles = FindObjects(certificateTemplate);
                    // Positions: 0 class, 1 certificate type, 2 id, 3 label, 4 subject, 5 value.
                    int[] certificateTypes = new int[] { CKA_CLASS, CKA_CERTIFICATE_TYPE, CKA_ID, CKA_LABEL, CKA_SUBJECT, CKA_VALUE };
                    for (int i = 0; i < certificateHandles.Length; i++)
                    {
                        AttributeTemplate[] attributes = null;
                        try
                        {
                            attributes = GetAttributes(certificateHandles[i], certificateTypes);
                            // A certificate with no id, no label and no subject is skipped, since
                            // FindKeyByClass would have nothing to match its private key on.
                            if (!(attributes[2].ValueLength > 0 || attributes[3].ValueLength > 0 || attributes[4].ValueLength > 0))
                            {
                                continue;
                            }
                            int certificateType = System.Runtime.InteropServices.Marshal.ReadInt32(attributes[1].ValuePointer);
                            byte[] id = new byte[attributes[2].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[2].ValuePointer, id, 0, attributes[2].ValueLength);
                            byte[] label = new byte[attributes[3].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[3].ValuePointer, label, 0, attributes[3].ValueLength);
                            string labelText = StringHelper2.GetString(label);
                            byte[] subject = new byte[attributes[4].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[4].ValuePointer, subject, 0, subject.Length);
                            byte[] value = new byte[attributes[5].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[5].ValuePointer, value, 0, value.Length);
                            string certificatePem = StringHelper2.GetString(StringHelper2.ToPem(value, "CERTIFICATE"));
                            // The matching private key is looked up by id, then subject, then
                            // label; 0 means none was found, and Sign later rejects such an entry.
                            ulong privateKeyHandle = FindKeyByClass(id, subject, label, true);
                            // These properties are what RestoreCertificate checks and
                            // GetPrivateKeyHandle reads; ExportSlotInfo adds the library path and
                            // the slot and token descriptors to the same table.
                            Hashtable properties = new Hashtable();
                            DictionaryHelper.Set(properties, "PKCS11_PUBLIC_KEY_PEM", certificatePem);
                            DictionaryHelper.Set(properties, "PKCS11_CERT_NAME", labelText);
                            DictionaryHelper.Set(properties, "PKCS11_KEY_ID", id);
                            DictionaryHelper.Set(properties, "PKCS11_CERT_SUBJECT", subject);
                            DictionaryHelper.Set(properties, "PKCS11_PRIVATE_KEY_HANDLE", privateKeyHandle);
                            DictionaryHelper.Set(properties, "PKCS11_PUBLIC_KEY_HANDLE", certificateHandles[i]);
                            // The entry wraps the exported property store, the session PIN and
                            // "*".
                            Certificate certificate = new Certificate(Pkcs11StoreType, ExportSlotInfo(properties), this.pin, "*");
                            certificates.Add(certificate);
                            // The index reported is the new entry's position in certificates,
                            // which is the value currentKey must hold to sign with it.
                            NotifyKeyFound(id, labelText, StringHelper2.GetBytes(certificatePem), "PublicKey", certificateType, certificates.Count - 1);
                        }
                        finally
                        {
                            if (attributes != null)
                            {
                                FreeTemplate(attributes);
                            }
                        }
                    }
                }
                finally
                {
                    if (certificateTemplate != null)
                    {
                        FreeTemplate(certificateTemplate);
                    }
                }
            }
            else if (listMode == 1)
            {
                // Private-key-first listing: each token private key is paired with a certificate
                // found on the token or, failing that, one supplied by the codec.
                AttributeTemplate[] privateKeyTemplate = null;
                Hashtable slotInfo = null;
                try
                {
                    privateKeyTemplate = new AttributeTemplate[] { CreateAttribute(CKA_CLASS, ToHandleBytes(CKO_PRIVATE_KEY)), CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE }) };
                    ulong[] privateKeys = FindObjects(privateKeyTemplate);
                    // Positions: 0 class, 1 id, 2 label, 3 subject, 4 key type.
                    int[] privateKeyTypes = new int[] { CKA_CLASS, CKA_ID, CKA_LABEL, CKA_SUBJECT, CKA_KEY_TYPE };
                    for (int i = 0; i < privateKeys.Length; i++)
                    {
                        AttributeTemplate[] attributes = null;
                        try
                        {
                            attributes = GetAttributes(privateKeys[i], privateKeyTypes);
                            // A key with no id, label or subject is skipped, since there would be
                            // nothing to search for a certificate with.
                            if (!(attributes[1].ValueLength > 0 || attributes[2].ValueLength > 0 || attributes[3].ValueLength > 0))
                            {
                                continue;
                            }
                            byte[] id = new byte[attributes[1].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[1].ValuePointer, id, 0, attributes[1].ValueLength);
                            byte[] label = new byte[attributes[2].ValueLength];
                            System.Runtime.InteropServices.Marshal.Copy(attributes[2].ValuePointer, label, 0, attributes[2].ValueLength);
                            string labelText = StringHelper2.GetString(label);
                            // subject stays null when empty, which makes FindObject skip its
                            // subject search.
                            byte[] subject = null;
                            if (attributes[3].ValueLength > 0)
                            {
                                subject = new byte[attributes[3].ValueLength];
                                System.Runtime.InteropServices.Marshal.Copy(attributes[3].ValuePointer, subject, 0, subject.Length);
                            }
                            int keyType = -1;
                            // The key type is read only when exactly four bytes came back;
                            // otherwise it stays -1.
                            if (attributes[4].ValueLength == 4)
                            {
                                keyType = System.Runtime.InteropServices.Marshal.ReadInt32(attributes[4].ValuePointer);
                            }
                            string certificatePem = "";
                            int certificateType = 0;
                            // Looks for the certificate by id, then subject, then label; 0 means
                            // the token holds none for this key.
                            ulong certificateHandle = FindCertificateHandle(id, subject, label);
                            if (certificateHandle != 0)
                            {
                                // The key's attributes are freed and replaced by the
                                // certificate's, whose positions are 0 type, 1 id, 2 label, 3
                                // subject, 4 value; the finally block frees the new set.
                                FreeTemplate(attributes);
                                attributes = GetAttributes(certificateHandle, new int[] { CKA_CERTIFICATE_TYPE, CKA_ID, CKA_LABEL, CKA_SUBJECT, CKA_VALUE });
                                // A certificate without a value is skipped; the continue still
                                // runs the finally block.
                                if (!(attributes[4].ValueLength > 0))
                                {
                                    continue;
                                }
                                certificateType = System.Runtime.InteropServices.Marshal.ReadInt32(attributes[0].ValuePointer);
                                // A non-empty certificate label or subject replaces the one taken
                                // from the key.
                                if (attributes[2].ValueLength > 0)
                                {
                                    label = new byte[attributes[2].ValueLength];
                                    System.Runtime.InteropServices.Marshal.Copy(attributes[2].ValuePointer, label, 0, attributes[2].ValueLength);
                                    labelText = StringHelper2.GetString(label);
                                }
                                if (attributes[3].ValueLength > 0)
                                {
                                    subject = new byte[attributes[3].ValueLength];
                                    System.Runtime.InteropServices.Marshal.Copy(attributes[3].ValuePointer, subject, 0, subject.Length);
                                }
                                byte[] value = new byte[attributes[4].ValueLength];
                                System.Runtime.InteropServices.Marshal.Copy(attributes[4].ValuePointer, value, 0, value.Length);
                                certificatePem = StringHelper2.GetString(StringHelper2.ToPem(value, "CERTIFICATE"));
                            }
                            else
                            {
                                // When the token has no certificate for the key, the slot property
                                // table is built once and shared for the rest of the loop.
                                if (slotInfo == null)
                                {
                                    slotInfo = new Hashtable();
                                    FillSlotInfo(slotInfo);
                                }
                                byte[] certificateData = null;
                                // The codec may fill certificateData through the ref argument;
                                // with no codec it stays null and the key is skipped.
                                NotifyCertificateLookup(id, labelText, subject, keyType, slotInfo, ref certificateData);
                                if (certificateData == null || certificateData.Length == 0)
                                {
                                    continue;
                                }
                                certificatePem = StringHelper2.GetString(StringHelper2.ToPem(certificateData, "CERTIFICATE"));
                            }

                            Hashtable properties = new Hashtable();
                            DictionaryHelper.Set(properties, "PKCS11_PUBLIC_KEY_PEM", certificatePem);
                            DictionaryHelper.Set(properties, "PKCS11_CERT_NAME", labelText);
                            DictionaryHelper.Set(properties, "PKCS11_KEY_ID", id);
                            DictionaryHelper.Set(properties, "PKCS11_CERT_SUBJECT", subject);
                            DictionaryHelper.Set(properties, "PKCS11_PRIVATE_KEY_HANDLE", privateKeys[i]);
                            // certificateHandle is 0 here when the certificate came from the codec
                            // rather than from the token.
                            DictionaryHelper.Set(properties, "PKCS11_PUBLIC_KEY_HANDLE", certificateHandle);
                            Certificate certificate = new Certificate(Pkcs11StoreType, ExportSlotInfo(properties), this.pin, "*");
                            certificates.Add(certificate);
                            NotifyKeyFound(id, labelText, StringHelper2.GetBytes(certificatePem), "PublicKey", certificateType, certificates.Count - 1);
                        }
                        finally
                        {
                            if (attributes != null)
                            {
                                FreeTemplate(attributes);
                            }
                        }
                    }
                }
                finally
                {
                    if (privateKeyTemplate != null)
                    {
                        FreeTemplate(privateKeyTemplate);
                    }
                }
            }
        }
        //
        public void LoadSlotCertificates(string libraryPath, string slot, string pin)
        {
            // Reset drops any earlier library and state; SetDllPath below runs Reset again as part
            // of loading.
            this.Reset();
            Exception firstError = null;
            Boolean anyLogin = false;
            ObjectList2 allCertificates = new ObjectList2();

            this.SetDllPath(libraryPath);
            LoadSlotList();

            // An empty slot string means every listed slot; otherwise int.Parse turns it into the
            // one slot id to use.
            int requestedSlot = (slot.Length > 0) ? int.Parse(slot) : -1;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slot.Length > 0 && requestedSlot != slots[i].SlotId)
                {
                    continue;
                }
                try
                {
                    // Per slot: select it, log in, list keys, and copy the entries into the
                    // running result before Logout clears them.
                    SelectSlot(slots[i].SlotId);
                    Login(pin);
                    // Set as soon as one login succeeds, so a later LoadKeys failure is recorded
                    // but not rethrown at the end.
                    anyLogin = true;
                    LoadKeys();
                    // The entries are copied now because Logout's ClearState empties certificates.
                    allCertificates.AddRange(certificates);
                }
                catch (Exception ex)
                {
                    if (firstError == null)
                    {
                        firstError = ex;
                    }
                }
                finally
                {
                    // Logout is attempted in the finally block and its errors are swallowed, so
                    // one slot's failure does not stop the loop.
                    if (IsLoggedIn())
                    {
                        try
                        {
                            Logout();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // The first recorded error is rethrown only when no slot could be logged into.
            if (!anyLogin && firstError != null)
            {
                throw firstError;
            }

            // The combined entries become the current list; currentKey stays -1 from ClearState.
            certificates = allCertificates;
        }
        //
        public void FillSlotInfo(Hashtable properties)
        {
            // Writes into the caller's table: library path, the slot id as an int, then the raw
            // slot and token descriptors.
            DictionaryHelper.Set(properties, "PKCS11_DLL_PATH", this.dllPath);
            DictionaryHelper.Set(properties, "PKCS11_SLOT_ID", (int)slotId);
            IntPtr infoPointer = IntPtr.Zero;
            try
            {
                infoPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(SlotInfo)));
                // Uses the currently selected slot; a token info failure is swallowed and its null
                // arrays are stored as they are.
                CheckResult(getSlotInfo(slotId, infoPointer), "C_GetSlotInfo");
                SlotInfo slotInfo = (SlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(infoPointer, typeof(SlotInfo));
                TokenInfo tokenInfo = default(TokenInfo);
                try
                {
                    tokenInfo = GetTokenInfo((int)slotId);
                }
                catch (Exception)
                {
                }
                DictionaryHelper.Set(properties, "PKCS11_SLOT_DESC", slotInfo.Description);
                DictionaryHelper.Set(properties, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
                // Versions are stored as two-byte arrays [major, minor], the form
                // RestoreCertificate compares against.
                DictionaryHelper.Set(properties, "PKCS11_HARDWARE_VERSION", new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
                DictionaryHelper.Set(properties, "PKCS11_FIRMWARE_VERSION", new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
                DictionaryHelper.Set(properties, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
                DictionaryHelper.Set(properties, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
                DictionaryHelper.Set(properties, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
                DictionaryHelper.Set(properties, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
            }
            finally
            {
                if (infoPointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(infoPointer);
                }
            }
        }
        //
        public string ExportSlotInfo(Hashtable properties)
        {
            // Adds the slot properties to the caller's table, then exports the table through
            // SecurityKeyContainer under the session PIN; the result is the store data that each
            // Certificate entry wraps.
            FillSlotInfo(properties);
            SecurityKeyContainer container = new SecurityKeyContainer();
            container.Properties = properties;
            string store = container.Export(this.pin);
            return store;
        }
        //
        public void RestoreCertificate(Hashtable properties, string pin)
        {
            IntPtr infoPointer = IntPtr.Zero;
            Exception error = null;
            try
            {
                try
                {
                    // Reloads the module from the stored path, which resets all current state,
                    // then selects the stored slot and logs in with the PIN given.
                    this.SetDllPath((string)DictionaryHelper.Get(properties, "PKCS11_DLL_PATH"));
                    // The stored slot id is unboxed as an int, matching the int that FillSlotInfo
                    // stores.
                    SelectSlot((int)DictionaryHelper.Get(properties, "PKCS11_SLOT_ID"));
                    Login(pin);
                    // Slot descriptors are read fresh from the token so they can be compared with
                    // the stored ones.
                    infoPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(SlotInfo)));
                    CheckResult(getSlotInfo(slotId, infoPointer), "C_GetSlotInfo");
                    SlotInfo slotInfo = (SlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(infoPointer, typeof(SlotInfo));
                    TokenInfo tokenInfo = default(TokenInfo);
                    try
                    {
                        // A token info failure is recorded in error but not thrown; the token
                        // comparison below then runs against null arrays.
                        tokenInfo = GetTokenInfo((int)slotId);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }

                    // All four stored slot descriptors must match the live slot byte for byte.
                    Boolean consistent = StringHelper2.AreEqual(slotInfo.Description, (byte[])DictionaryHelper.Get(properties, "PKCS11_SLOT_DESC"))
                        && StringHelper2.AreEqual(slotInfo.ManufacturerId, (byte[])DictionaryHelper.Get(properties, "PKCS11_MANUFACTURER_ID"))
                        && StringHelper2.AreEqual(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])DictionaryHelper.Get(properties, "PKCS11_HARDWARE_VERSION"))
                        && StringHelper2.AreEqual(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])DictionaryHelper.Get(properties, "PKCS11_FIRMWARE_VERSION"));
                    if (!consistent)
                    {
                        throw new PgpException(202, "Slot is not consistent");
                    }
                    // All four stored token descriptors must also match.
                    consistent = StringHelper2.AreEqual(tokenInfo.Label, (byte[])DictionaryHelper.Get(properties, "PKCS11_TOKEN_LABEL"))
                        && StringHelper2.AreEqual(tokenInfo.ManufacturerId, (byte[])DictionaryHelper.Get(properties, "PKCS11_TOKEN_MANUFACTURER_ID"))
                        && StringHelper2.AreEqual(tokenInfo.Model, (byte[])DictionaryHelper.Get(properties, "PKCS11_TOKEN_MODEL"))
                        && StringHelper2.AreEqual(tokenInfo.SerialNumber, (byte[])DictionaryHelper.Get(properties, "PKCS11_SERIAL_NUMBER"));
                    if (!consistent)
                    {
                        throw new PgpException(202, "Token is not consistent");
                    }

                    byte[] id = (byte[])DictionaryHelper.Get(properties, "PKCS11_KEY_ID");
                    string certificateName = (string)DictionaryHelper.Get(properties, "PKCS11_CERT_NAME");
                    // The subject is optional in the stored table and defaults to an empty array.
                    byte[] subject = DictionaryHelper.ContainsKey(properties, "PKCS11_CERT_SUBJECT") ? (byte[])DictionaryHelper.Get(properties, "PKCS11_CERT_SUBJECT") : new byte[0];
                    string storedPem = (string)DictionaryHelper.Get(properties, "PKCS11_PUBLIC_KEY_PEM");
                    // The PEM derived from the token for this id (certificate first, public key
                    // otherwise) must equal the stored PEM string exactly.
                    string tokenPem = GetPublicKeyPemById(id);
                    if (!storedPem.Equals(tokenPem))
                    {
                        throw new PgpException(202, "Invalid PKCS#11 certificate store");
                    }
                    this.currentKey = -1;
                    // FindKeyPair fills position 0 with the public key handle and position 1 with
                    // the private key handle.
                    ulong[] keyHandles = new ulong[2];
                    FindKeyPair(id, subject, StringHelper2.GetBytes(certificateName), keyHandles);
                    // A public key must be found; the private handle may be 0, in which case Sign
                    // throws later.
                    if (keyHandles[0] != 0)
                    {
                        // The list is replaced by this single refreshed entry, carrying the
                        // current handles, and it becomes the current key.
                        certificates.Clear();
                        DictionaryHelper.Set(properties, "PKCS11_PUBLIC_KEY_HANDLE", keyHandles[0]);
                        DictionaryHelper.Set(properties, "PKCS11_PRIVATE_KEY_HANDLE", keyHandles[1]);
                        Certificate certificate = new Certificate(Pkcs11StoreType, ExportSlotInfo(properties), pin, "*");
                        certificates.Add(certificate);
                        this.currentKey = 0;
                    }
                    if (!(this.currentKey >= 0))
                    {
                        throw new PgpException(202, "No matched found");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the block, including the checks above, is rethrown as one
                    // exception whose message starts with "Failed to load certificate: ".
                    error = ex;
                    throw new PgpException(202, "Failed to load certificate: " + PgpException.GetMessage(error));
                }
            }
            finally
            {
                // The slot info buffer is freed whether the restore succeeded or not.
                if (infoPointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(infoPointer);
                }
            }
        }
        //
        public void RestoreFromEntry(Certificate certificate)
        {
            // Only entries whose store is a PKCS#11 store are accepted; their stored properties
            // and password are passed to RestoreCertificate.
            if (!certificate.IsPkcs11Store())
            {
                throw new PgpException(202, "Cannot load a non-PKCS#11 certificate");
            }
            this.RestoreCertificate(certificate.GetStoreProperties(), certificate.GetStorePassword());
        }
        //
        public void Sign()
        {
            EnsureDllPath();
            if (!loggedIn)
            {
                throw new PgpException(202, "Please login first.");
            }
            if (!(this.currentKey >= 0))
            {
                throw new PgpException(202, "No key is selected for the sign operation");
            }
            // The previous signature is cleared first, so a failed call leaves GetSignature
            // returning an empty array.
            signature = CryptoSettings.Empty;
            // Throws when currentKey is past the end of the list or the entry holds a private key
            // handle of 0.
            ulong keyHandle = GetPrivateKeyHandle(this.currentKey);
            IntPtr key = new IntPtr((long)keyHandle);
            Mechanism mechanism = default(Mechanism);
            IntPtr mechanismPointer = IntPtr.Zero;
            IntPtr signatureBuffer = IntPtr.Zero;
            try
            {
                // The mechanism and its optional parameter are copied into unmanaged memory for
                // C_SignInit and freed in the finally block.
                mechanism = CreateMechanism(mechanismType, algorithmParameter);
                mechanismPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mechanism)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(mechanism, mechanismPointer, false);
                // C_SignInit comes before the context-specific login, since that login applies to
                // the operation just started.
                int result = signInit(sessionHandle, mechanismPointer, key);
                CheckResult(result, "C_SignInit");
                Boolean alwaysAuthenticate = false;
                AttributeTemplate[] attributes = null;
                try
                {
                    // A failure to read CKA_ALWAYS_AUTHENTICATE is swallowed and treated as false.
                    attributes = GetAttributes(keyHandle, new int[] { CKA_ALWAYS_AUTHENTICATE });
                    alwaysAuthenticate = System.Runtime.InteropServices.Marshal.ReadByte(attributes[0].ValuePointer) == CK_TRUE;
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (attributes != null)
                    {
                        FreeTemplate(attributes);
                    }
                }
                if (alwaysAuthenticate)
                {
                    // Logs in again as the context-specific user with the stored PIN;
                    // CKR_USER_ALREADY_LOGGED_IN is accepted, any other failure throws.
                    result = login(sessionHandle, new IntPtr(CKU_CONTEXT_SPECIFIC), this.pin, new IntPtr(this.pin.Length));
                    if (result != CKR_OK && result != CKR_USER_ALREADY_LOGGED_IN)
                    {
                        CheckResult(result, "C_Login");
                    }
                }
                IntPtr signatureLength = IntPtr.Zero;
                // Length query: a zero output pointer makes C_Sign report the signature size in
                // signatureLength.
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), IntPtr.Zero, ref signatureLength);
                CheckResult(result, "C_Sign");
                // SizeOf(Byte) is 1, so the buffer is exactly signatureLength bytes; for a
                // 2048-bit RSA key that is 256.
                signatureBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Byte)) * (int)signatureLength);
                // The second call writes the signature and updates signatureLength to the number
                // of bytes actually produced.
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), signatureBuffer, ref signatureLength);
                CheckResult(result, "C_Sign");
                signature = new Byte[(int)signatureLength];
                System.Runtime.InteropServices.Marshal.Copy(signatureBuffer, signature, 0, (int)signatureLength);
            }
            finally
            {
                // The mechanism parameter, the mechanism block and the signature buffer are freed
                // separately, each only if it was allocated.
                if (mechanism.Parameter != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(mechanism.Parameter);
                }
                if (mechanismPointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(mechanismPointer);
                }
                if (signatureBuffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(signatureBuffer);
                }
            }
        }
        //
        public void NotifySlotFound(int slot, string description, string manufacturer, bool removable, string tokenLabel, string tokenModel, string serialNumber)
        {
            // Forwards the slot details to the codec.
            if (codec != null)
            {
                codec.EncodeBufferRecord(slot, description, manufacturer, removable, tokenLabel, tokenModel, serialNumber);
            }
        }
        //
        public void RaiseSlotChanged(int slot, int state)
        {
            // The codec gets the raw state; the slotChanged handler gets IsInserted, which is true
            // when state is 0.
            if (codec != null)
            {
                codec.SetBufferCount(slot, state);
            }
            if (slotChanged != null)
            {
                SlotEventArgs args = new SlotEventArgs();
                args.SlotId = slot;
                args.IsInserted = state == 0;
                slotChanged.Invoke(this, args);
            }
        }
        //
        public override void ReportError(int code, string message)
        {
            // Errors are forwarded to the codec as a code and message; nothing happens without a
            // codec.
            if (codec != null)
            {
                codec.SetBufferTag(code, message);
            }
        }
        //
        public void NotifyKeyFound(byte[] id, string label, byte[] data, string keyKind, int keyType, int index)
        {
            // Forwards a listed key to the codec; index is -1 for secret keys and the certificates
            // position otherwise.
            if (codec != null)
            {
                codec.EncodeBufferBlock(id, label, data, keyKind, keyType, index);
            }
        }
        //
        public void NotifyCertificateLookup(byte[] id, string label, byte[] subject, int keyType, Hashtable slotInfo, ref byte[] certificate)
        {
            // Lets the codec supply certificate bytes through the ref argument when the token
            // holds none for a private key.
            if (codec != null)
            {
                codec.DecodeBufferBlock(id, label, subject, keyType, slotInfo, ref certificate);
            }
        }

        //
        private TokenInfo GetTokenInfo(int slot)
        {
            // Allocates a TokenInfo-sized buffer, calls C_GetTokenInfo, copies the result into a
            // managed struct and frees the buffer; a failing call throws through CheckResult,
            // which most callers catch.
            TokenInfo info = default(TokenInfo);
            IntPtr infoPointer = IntPtr.Zero;
            try
            {
                infoPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(TokenInfo)));
                int result = getTokenInfo(new IntPtr(slot), infoPointer);
                CheckResult(result, "C_GetTokenInfo");
                info = (TokenInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(infoPointer, typeof(TokenInfo));
            }
            finally
            {
                if (infoPointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(infoPointer);
                }
            }
            return info;
        }
        //
        public override void OnConnectionChanged(Boolean closing)
        {
            // A closing connection tears down the library, session and state through Reset.
            if (closing)
            {
                Reset();
            }
        }
        //
        private void WatchSlotEvents()
        {
            UInt32 eventSlot = 0;
            // Each pass checks stopPolling first, so SetPolling(false) ends the loop at the next
            // pass.
            while (!stopPolling)
            {
                // Non-blocking wait: CKR_NO_EVENT sleeps 200 ms; any result other than
                // CKR_NO_EVENT or CKR_OK loops straight back without sleeping.
                int result = waitForSlotEvent(new IntPtr(CKF_DONT_BLOCK), ref eventSlot, IntPtr.Zero);
                if (result == CKR_NO_EVENT)
                {
                    Thread.Sleep(200);
                }
                else if (result == CKR_OK)
                {
                    IntPtr countPointer = IntPtr.Zero;
                    // Counts all slots, with or without a token; a count of zero skips the event
                    // without raising it.
                    getSlotList(false, null, ref countPointer);
                    if (countPointer == IntPtr.Zero)
                    {
                        continue;
                    }
                    uint[] slotList = new uint[(int)countPointer];
                    // Lists the slots that have a token present, using an array sized by the first
                    // count; countPointer is updated to the number returned.
                    getSlotList(true, slotList, ref countPointer);
                    Boolean present = false;
                    for (int i = 0; i < (int)countPointer; i++)
                    {
                        if (slotList[i] == eventSlot)
                        {
                            present = true;
                            break;
                        }
                    }
                    // State 0 when the event slot still has a token present, 1 when it does not.
                    RaiseSlotChanged((int)eventSlot, present ? 0 : 1);
                }
            }
        }
        //
        private IntPtr LoadNativeLibrary(string path)
        {
            // On other platforms loading fails with the same message used when LoadLibrary returns
            // zero.
            if (!CryptoSettings.IsWindows())
            {
                throw new PgpException(0, "Failed to load PKCS11 library (" + path + ").");
            }
            // LoadLibrary returns zero on failure; InitializeLibrary checks for it.
            IntPtr handle = LoadLibrary(path);
            return handle;
        }
        //
        private IntPtr GetFunction(IntPtr library, string name)
        {
            if (!CryptoSettings.IsWindows())
            {
                throw new PgpException(0, "Failed to load PKCS11 function (" + name + ").");
            }
            // GetProcAddress returns zero for a missing export; InitializeLibrary turns that into
            // an error naming the function.
            IntPtr function = GetProcAddress(library, name);
            return function;
        }
        //
        private void FreeNativeLibrary(IntPtr library)
        {
            if (!CryptoSettings.IsWindows())
            {
                throw new PgpException(0, "Failed to free PKCS11 library.");
            }
            // The Boolean result of FreeLibrary is not checked.
            FreeLibrary(library);
        }
        //
        private void InitializeLibrary()
        {
            // Reset runs first so polling stops, any session closes and any previous module is
            // freed before a new one is loaded.
            this.Reset();
            // An empty path leaves the object reset with no module loaded.
            if (StringHelper2.IsNullOrEmpty(this.dllPath))
            {
                return;
            }
            try
            {
                libraryHandle = this.LoadNativeLibrary(this.dllPath);
                if (libraryHandle == IntPtr.Zero)
                {
                    throw new PgpException(0, "Failed to load PKCS11 library (" + this.dllPath + ").");
                }
                IntPtr function;
                // Every export is required: a missing one throws, and the catch below unloads the
                // module.
                function = this.GetFunction(libraryHandle, "C_Initialize");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Initialize function.");
                }
                initialize = (InitializeDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(InitializeDelegate));
                function = this.GetFunction(libraryHandle, "C_Finalize");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Finalize function.");
                }
                finalize = (FinalizeDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(FinalizeDelegate));
                function = this.GetFunction(libraryHandle, "C_GetSlotList");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GetSlotList function.");
                }
                getSlotList = (GetSlotListDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GetSlotListDelegate));
                function = this.GetFunction(libraryHandle, "C_GetSlotInfo");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GetSlotInfo function.");
                }
                getSlotInfo = (GetSlotInfoDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GetSlotInfoDelegate));
                function = this.GetFunction(libraryHandle, "C_OpenSession");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_OpenSession function.");
                }
                openSession = (OpenSessionDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(OpenSessionDelegate));
                function = this.GetFunction(libraryHandle, "C_CloseSession");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_CloseSession function.");
                }
                closeSession = (CloseSessionDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(CloseSessionDelegate));
                function = this.GetFunction(libraryHandle, "C_Login");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Login function.");
                }
                login = (LoginDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(LoginDelegate));
                function = this.GetFunction(libraryHandle, "C_Logout");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Logout function.");
                }
                logout = (LogoutDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(LogoutDelegate));
                function = this.GetFunction(libraryHandle, "C_FindObjectsInit");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_FindObjectsInit function.");
                }
                findObjectsInit = (FindObjectsInitDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(FindObjectsInitDelegate));
                function = this.GetFunction(libraryHandle, "C_FindObjects");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_FindObjects function.");
                }
                findObjects = (FindObjectsDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(FindObjectsDelegate));
                function = this.GetFunction(libraryHandle, "C_FindObjectsFinal");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_FindObjectsFinal function.");
                }
                findObjectsFinal = (FindObjectsFinalDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(FindObjectsFinalDelegate));
                function = this.GetFunction(libraryHandle, "C_GetAttributeValue");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GetAttributeValue function.");
                }
                getAttributeValue = (GetAttributeValueDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GetAttributeValueDelegate));
                function = this.GetFunction(libraryHandle, "C_GetTokenInfo");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GetTokenInfo function.");
                }
                getTokenInfo = (GetTokenInfoDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GetTokenInfoDelegate));
                function = this.GetFunction(libraryHandle, "C_SignInit");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_SignInit function.");
                }
                signInit = (SignInitDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(SignInitDelegate));
                function = this.GetFunction(libraryHandle, "C_Sign");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Sign function.");
                }
                sign = (SignDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(SignDelegate));
                function = this.GetFunction(libraryHandle, "C_VerifyInit");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_VerifyInit function.");
                }
                verifyInit = (VerifyInitDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(VerifyInitDelegate));
                function = this.GetFunction(libraryHandle, "C_Verify");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Verify function.");
                }
                verify = (VerifyDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(VerifyDelegate));
                function = this.GetFunction(libraryHandle, "C_EncryptInit");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_EncryptInit function.");
                }
                encryptInit = (EncryptInitDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(EncryptInitDelegate));
                function = this.GetFunction(libraryHandle, "C_Encrypt");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Encrypt function.");
                }
                encrypt = (EncryptDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(EncryptDelegate));
                function = this.GetFunction(libraryHandle, "C_DecryptInit");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_DecryptInit function.");
                }
                decryptInit = (DecryptInitDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(DecryptInitDelegate));
                function = this.GetFunction(libraryHandle, "C_Decrypt");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_Decrypt function.");
                }
                decrypt = (DecryptDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(DecryptDelegate));
                function = this.GetFunction(libraryHandle, "C_SignEncryptUpdate");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_SignEncryptUpdate function.");
                }
                signEncryptUpdate = (SignEncryptUpdateDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(SignEncryptUpdateDelegate));
                function = this.GetFunction(libraryHandle, "C_DecryptVerifyUpdate");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_DecryptVerifyUpdate function.");
                }
                decryptVerifyUpdate = (DecryptVerifyUpdateDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(DecryptVerifyUpdateDelegate));
                function = this.GetFunction(libraryHandle, "C_GenerateKey");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GenerateKey function.");
                }
                generateKey = (GenerateKeyDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GenerateKeyDelegate));
                function = this.GetFunction(libraryHandle, "C_GenerateKeyPair");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_GenerateKeyPair function.");
                }
                generateKeyPair = (GenerateKeyPairDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(GenerateKeyPairDelegate));
                function = this.GetFunction(libraryHandle, "C_WrapKey");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_WrapKey function.");
                }
                wrapKey = (WrapKeyDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(WrapKeyDelegate));
                function = this.GetFunction(libraryHandle, "C_UnwrapKey");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_UnwrapKey function.");
                }
                unwrapKey = (UnwrapKeyDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(UnwrapKeyDelegate));
                function = this.GetFunction(libraryHandle, "C_DestroyObject");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_DestroyObject function.");
                }
                destroyObject = (DestroyObjectDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(DestroyObjectDelegate));
                function = this.GetFunction(libraryHandle, "C_WaitForSlotEvent");
                if (function == IntPtr.Zero)
                {
                    throw new PgpException(202, "Invalid library: Cannot load C_WaitForSlotEvent function.");
                }
                waitForSlotEvent = (WaitForSlotEventDelegate)Marshal.GetDelegateForFunctionPointer(function, typeof(WaitForSlotEventDelegate));
                // C_Initialize is called with null arguments only after all exports are bound.
                int result = initialize(IntPtr.Zero);
                // CKR_CRYPTOKI_ALREADY_INITIALIZED counts as success; any other non-zero code
                // throws with the raw number in the message.
                if (!(result == CKR_OK || result == CKR_CRYPTOKI_ALREADY_INITIALIZED))
                {
                    throw new PgpException(900, "Failed to initialize the PKCS#11 library, ErrorCode: " + result);
                }
            }
            catch (Exception ex)
            {
                // On any failure the path is cleared so EnsureDllPath rejects later calls, the
                // module is freed and the error is rethrown wrapped in a PgpException.
                this.dllPath = "";
                if (libraryHandle != IntPtr.Zero)
                {
                    FreeNativeLibrary(libraryHandle);
                    libraryHandle = IntPtr.Zero;
                }
                throw new PgpException(ex);
            }
        }
        //
        private void EnsureDllPath()
        {
            // Guards each public operation that needs bound delegates; InitializeLibrary clears
            // the path when loading fails, so this also rejects a failed load.
            if (StringHelper2.IsNullOrEmpty(this.dllPath))
            {
                throw new PgpException(202, "Please set DllPath first.");
            }
        }
        //
        private void CheckResult(int result, string functionName)
        {
            // Maps a return code to its PKCS#11 name; 0 returns, and any other code throws with
            // the function name, for example 0xA0 from C_Login gives "Failed to call function
            // C_Login: CKR_PIN_INCORRECT(0x000000A0)".
            string message = "Failed to call function " + functionName + ": ";
            switch (result)
            {
                case 0x00000000:
                    return;
                case 0x00000001:
                    message += "CKR_CANCEL(0x00000001)";
                    break;
                case 0x00000002:
                    message += "CKR_HOST_MEMORY(0x00000002)";
                    break;
                case 0x00000003:
                    message += "CKR_SLOT_ID_INVALID(0x00000003)";
                    break;
                case 0x00000005:
                    message += "CKR_GENERAL_ERROR(0x00000005)";
                    break;
                case 0x00000006:
                    message += "CKR_FUNCTION_FAILED(0x00000006)";
                    break;
                case 0x00000007:
                    message += "CKR_ARGUMENTS_BAD(0x00000007)";
                    break;
                case 0x00000008:
                    message += "CKR_NO_EVENT(0x00000008)";
                    break;
                case 0x00000009:
                    message += "CKR_NEED_TO_CREATE_THREADS(0x00000009)";
                    break;
                case 0x0000000A:
                    message += "CKR_CANT_LOCK(0x0000000A)";
                    break;
                case 0x00000010:
                    message += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)";
                    break;
                case 0x00000011:
                    message += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)";
                    break;
                case 0x00000012:
                    message += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)";
                    break;
                case 0x00000013:
                    message += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)";
                    break;
                case 0x00000020:
                    message += "CKR_DATA_INVALID(0x00000020)";
                    break;
                case 0x00000021:
                    message += "CKR_DATA_LEN_RANGE(0x00000021)";
                    break;
                case 0x00000030:
                    message += "CKR_DEVICE_ERROR(0x00000030)";
                    break;
                case 0x00000031:
                    message += "CKR_DEVICE_MEMORY(0x00000031)";
                    break;
                case 0x00000032:
                    message += "CKR_DEVICE_REMOVED(0x00000032)";
                    break;
                case 0x00000040:
                    message += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)";
                    break;
                case 0x00000041:
                    message += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)";
                    break;
                case 0x00000050:
                    message += "CKR_FUNCTION_CANCELED(0x00000050)";
                    break;
                case 0x00000051:
                    message += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)";
                    break;
                case 0x00000054:
                    message += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)";
                    break;
                case 0x00000060:
                    message += "CKR_KEY_HANDLE_INVALID(0x00000060)";
                    break;
                case 0x00000062:
                    message += "CKR_KEY_SIZE_RANGE(0x00000062)";
                    break;
                case 0x00000063:
                    message += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)";
                    break;
                case 0x00000064:
                    message += "CKR_KEY_NOT_NEEDED(0x00000064)";
                    break;
                case 0x00000065:
                    message += "CKR_KEY_CHANGED(0x00000065)";
                    break;
                case 0x00000066:
                    message += "CKR_KEY_NEEDED(0x00000066)";
                    break;
                case 0x00000067:
                    message += "CKR_KEY_INDIGESTIBLE(0x00000067)";
                    break;
                case 0x00000068:
                    message += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)";
                    break;
                case 0x00000069:
                    message += "CKR_KEY_NOT_WRAPPABLE(0x00000069)";
                    break;
                case 0x0000006A:
                    message += "CKR_KEY_UNEXTRACTABLE(0x0000006A)";
                    break;
                case 0x00000070:
                    message += "CKR_MECHANISM_INVALID(0x00000070)";
                    break;
                case 0x00000071:
                    message += "CKR_MECHANISM_PARAM_INVALID(0x00000071)";
                    break;
                case 0x00000082:
                    message += "CKR_OBJECT_HANDLE_INVALID(0x00000082)";
                    break;
                case 0x00000090:
                    message += "CKR_OPERATION_ACTIVE(0x00000090)";
                    break;
                case 0x00000091:
                    message += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)";
                    break;
                case 0x000000A0:
                    message += "CKR_PIN_INCORRECT(0x000000A0)";
                    break;
                case 0x000000A1:
                    message += "CKR_PIN_INVALID(0x000000A1)";
                    break;
                case 0x000000A2:
                    message += "CKR_PIN_LEN_RANGE(0x000000A2)";
                    break;
                case 0x000000A3:
                    message += "CKR_PIN_EXPIRED(0x000000A3)";
                    break;
                case 0x000000A4:
                    message += "CKR_PIN_LOCKED(0x000000A4)";
                    break;
                case 0x000000B0:
                    message += "CKR_SESSION_CLOSED(0x000000B0)";
                    break;
                case 0x000000B1:
                    message += "CKR_SESSION_COUNT(0x000000B1)";
                    break;
                case 0x000000B3:
                    message += "CKR_SESSION_HANDLE_INVALID(0x000000B3)";
                    break;
                case 0x000000B4:
                    message += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)";
                    break;
                case 0x000000B5:
                    message += "CKR_SESSION_READ_ONLY(0x000000B5)";
                    break;
                case 0x000000B6:
                    message += "CKR_SESSION_EXISTS(0x000000B6)";
                    break;
                case 0x000000B7:
                    message += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)";
                    break;
                case 0x000000B8:
                    message += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)";
                    break;
                case 0x000000C0:
                    message += "CKR_SIGNATURE_INVALID(0x000000C0)";
                    break;
                case 0x000000C1:
                    message += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)";
                    break;
                case 0x000000D0:
                    message += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)";
                    break;
                case 0x000000D1:
                    message += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)";
                    break;
                case 0x000000E0:
                    message += "CKR_TOKEN_NOT_PRESENT(0x000000E0)";
                    break;
                case 0x000000E1:
                    message += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)";
                    break;
                case 0x000000E2:
                    message += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)";
                    break;
                case 0x000000F0:
                    message += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)";
                    break;
                case 0x000000F1:
                    message += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)";
                    break;
                case 0x000000F2:
                    message += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)";
                    break;
                // CKR_USER_ALREADY_LOGGED_IN also throws here, which is why Login and Sign filter
                // it out before calling CheckResult.
                case 0x00000100:
                    message += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)";
                    break;
                case 0x00000101:
                    message += "CKR_USER_NOT_LOGGED_IN(0x00000101)";
                    break;
                case 0x00000102:
                    message += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)";
                    break;
                case 0x00000103:
                    message += "CKR_USER_TYPE_INVALID(0x00000103)";
                    break;
                case 0x00000104:
                    message += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)";
                    break;
                case 0x00000105:
                    message += "CKR_USER_TOO_MANY_TYPES(0x00000105)";
                    break;
                case 0x00000110:
                    message += "CKR_WRAPPED_KEY_INVALID(0x00000110)";
                    break;
                case 0x00000112:
                    message += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)";
                    break;
                case 0x00000113:
                    message += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)";
                    break;
                case 0x00000114:
                    message += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)";
                    break;
                case 0x00000115:
                    message += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)";
                    break;
                case 0x00000120:
                    message += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)";
                    break;
                case 0x00000121:
                    message += "CKR_RANDOM_NO_RNG(0x00000121)";
                    break;
                case 0x00000130:
                    message += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)";
                    break;
                case 0x00000150:
                    message += "CKR_BUFFER_TOO_SMALL(0x00000150)";
                    break;
                case 0x00000160:
                    message += "CKR_SAVED_STATE_INVALID(0x00000160)";
                    break;
                case 0x00000170:
                    message += "CKR_INFORMATION_SENSITIVE(0x00000170)";
                    break;
                case 0x00000180:
                    message += "CKR_STATE_UNSAVEABLE(0x00000180)";
                    break;
                case 0x00000190:
                    message += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)";
                    break;
                case 0x00000191:
                    message += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)";
                    break;
                case 0x000001A0:
                    message += "CKR_MUTEX_BAD(0x000001A0)";
                    break;
                case 0x000001A1:
                    message += "CKR_MUTEX_NOT_LOCKED(0x000001A1)";
                    break;
                case 0x000001B0:
                    message += "CKR_NEW_PIN_MODE(0x000001B0)";
                    break;
                case 0x000001B1:
                    message += "CKR_NEXT_OTP(0x000001B1)";
                    break;
                case 0x00000200:
                    message += "CKR_FUNCTION_REJECTED(0x00000200)";
                    break;
                default:
                    // Codes not listed are reported as vendor-defined with eight hex digits, for
                    // example 0x80000001 gives "CKR_VENDOR_DEFINED(0x80000001)".
                    message += "CKR_VENDOR_DEFINED(0x" + result.ToString("X8") + ")";
                    break;
            }
            throw new PgpException(900, message);
        }
        //
        private void ClearState()
        {
            // Clears per-session values and listed entries but leaves the session handle, the
            // loaded library and the slots list alone.
            this.pin = "";
            loggedIn = false;
            this.currentKey = -1;
            slotId = InvalidSlot;
            mechanismType = CKM_RSA_PKCS;
            keyId = CryptoSettings.Empty;
            keyLength = -1;
            algorithmParameter = CryptoSettings.Empty;
            dataToSign = CryptoSettings.Empty;
            signature = CryptoSettings.Empty;
            certificates.Clear();
        }
        //
        private AttributeTemplate CreateAttribute(int type, Byte[] value)
        {
            // A non-empty value is copied into its own AllocHGlobal buffer, which the caller
            // frees; a null or empty value gives a zero pointer and length 0, the form
            // GetAttributes uses to ask for lengths.
            AttributeTemplate attribute = default(AttributeTemplate);
            attribute.Type = type;
            if (value != null && value.Length > 0)
            {
                attribute.ValueLength = value.Length;
                attribute.ValuePointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(value.Length);
                System.Runtime.InteropServices.Marshal.Copy(value, 0, attribute.ValuePointer, value.Length);
            }
            else
            {
                attribute.ValueLength = 0;
                attribute.ValuePointer = IntPtr.Zero;
            }
            return attribute;
        }
        //
        private IntPtr MarshalTemplate(AttributeTemplate[] template)
        {
            // Packs the structs into one contiguous block; with Pack = 1 on a 64-bit process each
            // entry is 4 + 8 + 4 = 16 bytes, so three entries take 48 bytes and entry 2 starts at
            // offset 32.
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(AttributeTemplate)) * template.Length);
            long address = buffer.ToInt64();
            for (int i = 0; i < template.Length; i++)
            {
                IntPtr item = new IntPtr(address + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(AttributeTemplate)));
                // The copied struct shares the caller's ValuePointer, so the caller frees the
                // returned block and FreeTemplate frees the value buffers separately.
                System.Runtime.InteropServices.Marshal.StructureToPtr(template[i], item, false);
            }
            return buffer;
        }
        //
        private void FreeTemplate(AttributeTemplate[] template)
        {
            // Frees each value buffer and zeroes its pointer in the array, so a second
            // FreeTemplate on the same array skips them.
            for (int i = 0; i < template.Length; i++)
            {
                if (template[i].ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(template[i].ValuePointer);
                }
                template[i].ValuePointer = IntPtr.Zero;
            }
        }
        //
        private AttributeTemplate[] UnmarshalTemplate(IntPtr buffer, int count)
        {
            // Reads the structs back from the block, using the same per-entry stride as
            // MarshalTemplate, to pick up the lengths and pointers the library wrote.
            AttributeTemplate[] template = new AttributeTemplate[count];
            long address = buffer.ToInt64();
            for (int i = 0; i < count; i++)
            {
                IntPtr item = new IntPtr(address + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(AttributeTemplate)));
                template[i] = (AttributeTemplate)System.Runtime.InteropServices.Marshal.PtrToStructure(item, typeof(AttributeTemplate));
            }
            return template;
        }
        //
        private AttributeTemplate[] GetAttributes(UInt64 objectHandle, int[] types)
        {
            IntPtr buffer = IntPtr.Zero;
            AttributeTemplate[] template = null;
            try
            {
                template = new AttributeTemplate[types.Length];
                for (int i = 0; i < template.Length; i++)
                {
                    // Zero pointers make the first C_GetAttributeValue call report only the length
                    // of each attribute.
                    template[i] = CreateAttribute(types[i], null);
                }
                IntPtr handle = new IntPtr((long)objectHandle);
                IntPtr count = new IntPtr(template.Length);
                buffer = MarshalTemplate(template);
                // First call: for a label "key1", its entry's ValueLength comes back as 4.
                int result = getAttributeValue(sessionHandle, handle, buffer, count);
                // 17 is CKR_ATTRIBUTE_SENSITIVE: the other attributes are still returned, and a
                // sensitive one reports an unavailable (negative) length.
                if (result != 17)
                {
                    CheckResult(result, "C_GetAttributeValue");
                }
                AttributeTemplate[] lengths = UnmarshalTemplate(buffer, template.Length);
                for (int j = 0; j < template.Length; j++)
                {
                    // Each reported length is copied into the template so the matching buffer can
                    // be allocated, for example 4 bytes for "key1".
                    template[j].ValueLength = lengths[j].ValueLength;
                    if (template[j].ValueLength < 0)
                    {
                        // A negative length is replaced by a 16-byte buffer, so the second call
                        // still has somewhere to write.
                        template[j].ValueLength = 16;
                    }
                    // These buffers belong to the template and are shared by the returned array,
                    // so the caller frees them through FreeTemplate on the result.
                    template[j].ValuePointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(template[j].ValueLength);
                }
                // The length-query block is freed and the template is marshalled again with the
                // new buffers.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
                buffer = MarshalTemplate(template);
                result = getAttributeValue(sessionHandle, handle, buffer, count);
                if (result != 17)
                {
                    CheckResult(result, "C_GetAttributeValue");
                }
                // The returned structs carry the lengths written by the second call, which may
                // differ from the allocated sizes.
                AttributeTemplate[] values = UnmarshalTemplate(buffer, template.Length);
                return values;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
        }
        //
        private Mechanism CreateMechanism(int type, Byte[] parameter)
        {
            // A non-empty parameter is copied into unmanaged memory that the caller frees;
            // otherwise the parameter pointer is zero and its length 0.
            Mechanism mechanism = default(Mechanism);
            mechanism.Type = type;
            if (parameter != null && parameter.Length > 0)
            {
                mechanism.Parameter = System.Runtime.InteropServices.Marshal.AllocHGlobal(parameter.Length);
                System.Runtime.InteropServices.Marshal.Copy(parameter, 0, mechanism.Parameter, parameter.Length);
                mechanism.ParameterLength = parameter.Length;
            }
            else
            {
                mechanism.Parameter = IntPtr.Zero;
                mechanism.ParameterLength = 0;
            }
            return mechanism;
        }
        //
        private UInt64[] FindObjects(AttributeTemplate[] template)
        {
            List<UInt64> handles = new List<UInt64>();
            int result = 0;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = MarshalTemplate(template);
                // The marshalled block is freed as soon as C_FindObjectsInit returns; the
                // attribute value buffers stay owned by the caller.
                result = findObjectsInit(sessionHandle, buffer, new IntPtr(template.Length));
                CheckResult(result, "C_FindObjectsInit");
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
            // Handles are fetched one at a time through a one-element array.
            IntPtr[] found = new IntPtr[] { IntPtr.Zero };
            IntPtr foundCount = IntPtr.Zero;
            IntPtr maxCount = new IntPtr(1);
            while (true)
            {
                result = findObjects(sessionHandle, found, maxCount, ref foundCount);
                // The loop stops at the first call that does not return exactly one handle with
                // CKR_OK, so a failing call ends the search like an empty batch.
                if (!(result == CKR_OK && (long)foundCount == 1))
                {
                    break;
                }
                handles.Add((UInt64)(long)found[0]);
            }
            // C_FindObjectsFinal runs after the loop ends and is checked.
            result = findObjectsFinal(sessionHandle);
            CheckResult(result, "C_FindObjectsFinal");
            return handles.ToArray();
        }
        //
        private string FindCertificatePem(Byte[] id)
        {
            string empty = "";
            AttributeTemplate[] template = null;
            try
            {
                // Searches token certificates by id and turns the CKA_VALUE of the first match
                // into PEM; "" is returned when none matches.
                AttributeTemplate classAttribute = CreateAttribute(CKA_CLASS, ToHandleBytes(CKO_CERTIFICATE));
                AttributeTemplate tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE });
                AttributeTemplate idAttribute = CreateAttribute(CKA_ID, id);
                template = new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute };
                UInt64[] handles = FindObjects(template);
                if (handles.Length > 0)
                {
                    AttributeTemplate[] values = null;
                    try
                    {
                        values = GetAttributes(handles[0], new int[] { CKA_VALUE });
                        Byte[] value = new byte[values[0].ValueLength];
                        System.Runtime.InteropServices.Marshal.Copy(values[0].ValuePointer, value, 0, value.Length);
                        return StringHelper2.GetString(StringHelper2.ToPem(value, "CERTIFICATE"));
                    }
                    finally
                    {
                        if (values != null)
                        {
                            FreeTemplate(values);
                        }
                    }
                }
            }
            finally
            {
                if (template != null)
                {
                    FreeTemplate(template);
                }
            }
            return empty;
        }
        //
        private string FindPublicKeyPem(Byte[] id)
        {
            // Returns "" when no token public key has this id; otherwise the key type is read from
            // the object because -1 is passed.
            ulong handle = FindKeyHandle(id, false);
            string pem;
            if (handle == 0)
            {
                pem = "";
            }
            else
            {
                pem = GetPublicKeyPem(handle, -1);
            }
            return pem;
        }
        //
        private ulong FindKeyHandle(Byte[] id, Boolean isPrivate)
        {
            AttributeTemplate[] template = null;
            ulong handle;
            try
            {
                // Returns the first token key of the requested class with this id, or 0 when there
                // is none.
                AttributeTemplate classAttribute = CreateAttribute(CKA_CLASS, ToHandleBytes(isPrivate ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY));
                AttributeTemplate tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE });
                AttributeTemplate idAttribute = CreateAttribute(CKA_ID, id);
                template = new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute };
                UInt64[] handles = FindObjects(template);
                handle = (ulong)(handles.Length > 0 ? (long)handles[0] : 0L);
            }
            finally
            {
                if (template != null)
                {
                    FreeTemplate(template);
                }
            }
            return handle;
        }
        //
        private ulong FindObject(Byte[] objectClass, Byte[] id, Byte[] subject, Byte[] label)
        {
            AttributeTemplate classAttribute = default(AttributeTemplate);
            AttributeTemplate tokenAttribute = default(AttributeTemplate);
            AttributeTemplate idAttribute = default(AttributeTemplate);
            AttributeTemplate subjectAttribute = default(AttributeTemplate);
            AttributeTemplate labelAttribute = default(AttributeTemplate);
            try
            {
                // Tries three searches in order, each with class and token: by id, then by subject
                // when one is given, then by label; the first search with a match wins.
                classAttribute = CreateAttribute(CKA_CLASS, objectClass);
                tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { CK_TRUE });
                idAttribute = CreateAttribute(CKA_ID, id);
                labelAttribute = CreateAttribute(CKA_LABEL, label);
                UInt64[] handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
                if (subject != null)
                {
                    subjectAttribute = CreateAttribute(CKA_SUBJECT, subject);
                    handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, subjectAttribute });
                    if (handles.Length > 0)
                    {
                        return handles[0];
                    }
                }
                // The label search runs even when label is empty, using a zero pointer and length
                // 0 for CKA_LABEL.
                handles = FindObjects(new AttributeTemplate[] { classAttribute, tokenAttribute, labelAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
            }
            finally
            {
                // Each value buffer is freed here instead of through FreeTemplate, since the five
                // attributes are separate structs and the subject one exists only when a subject
                // was given.
                if (classAttribute.ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(classAttribute.ValuePointer);
                }
                if (tokenAttribute.ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(tokenAttribute.ValuePointer);
                }
                if (idAttribute.ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(idAttribute.ValuePointer);
                }
                if (subjectAttribute.ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(subjectAttribute.ValuePointer);
                }
                if (labelAttribute.ValuePointer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(labelAttribute.ValuePointer);
                }
            }
            return 0;
        }
        //
        private ulong FindKeyByClass(Byte[] id, Byte[] subject, Byte[] label, Boolean isPrivate)
        {
            // Same id, subject, label fallback as FindObject, restricted to private or public key
            // objects.
            Byte[] objectClass = ToHandleBytes(isPrivate ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY);
            ulong handle = FindObject(objectClass, id, subject, label);
            return handle;
        }
        //
        private void FindKeyPair(Byte[] id, Byte[] subject, Byte[] label, ulong[] handles)
        {
            // Anything other than a two-element array is ignored and left untouched.
            if (!(handles != null && handles.Length == 2))
            {
                return;
            }
            // Position 0 receives the public key handle and position 1 the private key handle;
            // either may be 0.
            handles[0] = FindKeyByClass(id, subject, label, false);
            handles[1] = FindKeyByClass(id, subject, label, true);
        }
        //
        private ulong FindCertificateHandle(Byte[] id, Byte[] subject, Byte[] label)
        {
            // Same id, subject, label fallback, restricted to certificate objects.
            Byte[] objectClass = ToHandleBytes(CKO_CERTIFICATE);
            ulong handle = FindObject(objectClass, id, subject, label);
            return handle;
        }
        //
        private string GetPublicKeyPem(ulong keyHandle, int keyType)
        {
            string pem;
            // A negative key type means it is read from the object's CKA_KEY_TYPE attribute first.
            if (keyType < 0)
            {
                AttributeTemplate[] typeAttributes = null;
                try
                {
                    typeAttributes = GetAttributes(keyHandle, new int[] { CKA_KEY_TYPE });
                    keyType = System.Runtime.InteropServices.Marshal.ReadInt32(typeAttributes[0].ValuePointer);
                }
                finally
                {
                    if (typeAttributes != null)
                    {
                        FreeTemplate(typeAttributes);
                    }
                }
            }
            if (keyType == CKK_RSA)
            {
                AttributeTemplate[] rsaAttributes = null;
                try
                {
                    // RSA public keys are rebuilt from the modulus and public exponent bytes and
                    // formatted as PEM through KeyFormatter.
                    rsaAttributes = GetAttributes(keyHandle, new int[] { CKA_MODULUS, CKA_PUBLIC_EXPONENT });
                    RSAParameters parameters = default(RSAParameters);
                    parameters.Modulus = new byte[rsaAttributes[0].ValueLength];
                    System.Runtime.InteropServices.Marshal.Copy(rsaAttributes[0].ValuePointer, parameters.Modulus, 0, parameters.Modulus.Length);
                    parameters.Exponent = new byte[rsaAttributes[1].ValueLength];
                    System.Runtime.InteropServices.Marshal.Copy(rsaAttributes[1].ValuePointer, parameters.Exponent, 0, parameters.Exponent.Length);
                    RandomSource.NormalizeRsaParameters(ref parameters);
                    pem = KeyFormatter.RsaPublicKeyToPem(parameters);
                }
                finally
                {
                    if (rsaAttributes != null)
                    {
                        FreeTemplate(rsaAttributes);
                    }
                }
            }
            else if (keyType == CKK_EC)
            {
                AttributeTemplate[] ecAttributes = null;
                EcKey ecKey = new EcKey();
                try
                {
                    // EC parameters come from CKA_EC_PARAMS: a first tag of 48 is parsed as an
                    // algorithm structure and resolved to a curve, any other tag is read as an
                    // object identifier.
                    ecAttributes = GetAttributes(keyHandle, new int[] { CKA_EC_PARAMS, CKA_EC_POINT });
                    Byte[] data = new byte[ecAttributes[0].ValueLength];
                    System.Runtime.InteropServices.Marshal.Copy(ecAttributes[0].ValuePointer, data, 0, data.Length);
                    Asn1Validator reader = new Asn1Validator(data);
                    reader.Read();
                    if (reader.GetTag() == 48)
                    {
                        AlgorithmIdentifier algorithm = KeyFormatter.ParseEcKeyInfo(reader.GetValue());
                        ecKey.Curve = CurveIdResolver.Resolve(algorithm);
                    }
                    else
                    {
                        ecKey.SetCurve(reader.GetObjectId());
                    }
                    data = new byte[ecAttributes[1].ValueLength];
                    System.Runtime.InteropServices.Marshal.Copy(ecAttributes[1].ValuePointer, data, 0, data.Length);
                    // CKA_EC_POINT is read as one DER element and its contents are taken as the
                    // public point.
                    reader = new Asn1Validator(data);
                    reader.Read();
                    ecKey.SetPublicPoint(reader.GetValue());
                    pem = KeyFormatter.EcPublicKeyToPem(ecKey, true);
                }
                finally
                {
                    if (ecAttributes != null)
                    {
                        FreeTemplate(ecAttributes);
                    }
                }
            }
            else
            {
                // Key types other than RSA and EC yield "".
                pem = "";
            }
            return pem;
        }
        //
        private string GetPublicKeyPemById(Byte[] id)
        {
            string pem;
            // A null or empty id yields "" without any search.
            if (id == null || id.Length == 0)
            {
                pem = "";
            }
            else
            {
                // A certificate with this id wins; otherwise the public key with this id is
                // formatted, and "" results when neither exists.
                string certificatePem = FindCertificatePem(id);
                if (!StringHelper2.IsNullOrEmpty(certificatePem))
                {
                    pem = certificatePem;
                }
                else
                {
                    pem = FindPublicKeyPem(id);
                }
            }
            return pem;
        }
        //
        private ulong GetPrivateKeyHandle(int index)
        {
            // Only the upper bound is checked here; Sign has already ruled out a negative index.
            if (index >= certificates.Size())
            {
                throw new PgpException(202, "CurrentKey is out of the Certificate's boundary");
            }
            Certificate certificate = (Certificate)certificates.GetAt(index);
            // The handle is unboxed as a ulong, the type LoadKeys and RestoreCertificate store; 0
            // means no private key was found, and that entry cannot sign.
            ulong handle = (ulong)DictionaryHelper.Get(certificate.GetStoreProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (handle == 0)
            {
                throw new PgpException(202, "No private key is available for the current key");
            }
            return handle;
        }
    }
}
