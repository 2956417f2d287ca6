/*
 * Wraps a PKCS#11 library loaded at run time. SetLibraryPath loads the library, binds each needed
 * export to a delegate and calls C_Initialize, and later operations call through those delegates.
 * The expected order is library path, GetLabel to enumerate slots into devices, SetSlotId,
 * SetValueText to open a session and log in, ReadKeyObjects to collect secret keys and
 * certificates, then Logout; LoadTokens runs that sequence for each listed slot. Session handle,
 * slot, login flag and collected objects are shared fields, cleared by ResetState and by
 * GetThreadCulture, which also unloads the library. An optional background thread waits for slot
 * events and reports them to the sink and slotEventHandler.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
namespace QueryEngine
{
    internal sealed partial class Pkcs11Provider : ThreadedSession
    {
        /// <summary>
        /// Marker for no selected slot. SetSlotId stores it for negative input, and SetValueText
        /// refuses to log in while it is set.
        /// </summary>
        static readonly IntPtr s_invalidSlotId = new IntPtr((Int32)(-1));

        #region Windows API(ANSI) for P/Invoke
        /// <summary>
        /// Win32 loader entry points used to load the PKCS#11 library, resolve its exports by name
        /// and unload it; kernel32 exists only on Windows.
        /// </summary>
        [DllImport("kernel32", SetLastError=true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        internal static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", SetLastError=true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        internal static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", SetLastError=true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
        #endregion

        #region PKCS#11 function delegates
        /// <summary>
        /// Each delegate mirrors one PKCS#11 function with the Cdecl convention. Handles, counts
        /// and lengths are passed as IntPtr, so their width follows the process.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FinalizeDelegate(IntPtr reserved);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int InitializeDelegate(IntPtr pInitArgs);

        /// <summary>
        /// GetLabel and GetSlotState call this twice: first with a null array so only pulCount is
        /// written, then with an array of that size.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotListDelegate(bool tokenPresent, uint[] pSlotList, ref IntPtr pulCount);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotInfoDelegate(IntPtr slotId, IntPtr pInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetTokenInfoDelegate(IntPtr slotId, IntPtr pInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NotifyDelegate(uint hSession, uint eventType, IntPtr pApplication);

        /// <summary>
        /// SetValueText passes a null notify callback and receives the new session handle through
        /// phSession.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OpenSessionDelegate(IntPtr slotId, IntPtr flags, IntPtr pApplication, NotifyDelegate notify, ref IntPtr phSession);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CloseSessionDelegate(IntPtr hSession);

        /// <summary>
        /// SetValueText passes pin.Length as ulPinLen.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LoginDelegate(IntPtr hSession, IntPtr userType, string pPin, IntPtr ulPinLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LogoutDelegate(IntPtr hSession);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignDelegate(IntPtr hSession, [In()] byte[] pData, IntPtr ulDataLen, IntPtr pSignature, ref IntPtr pulSignatureLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyDelegate(IntPtr hSession, [In()] byte[] pData, IntPtr ulDataLen, byte[] pSignature, IntPtr ulSignatureLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsInitDelegate(IntPtr hSession, IntPtr pTemplate, IntPtr ulCount);

        /// <summary>
        /// FindObjectHandles passes a one-element array and a maximum of 1, so each call yields at
        /// most one handle.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsDelegate(IntPtr hSession, [In(), Out()] IntPtr[] phObiect, IntPtr ulMaxObjectCount, ref IntPtr pulObjectCount);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsFinalDelegate(IntPtr hSession);

        /// <summary>
        /// GetAttributeValues calls this twice on the same template: first to learn each value's
        /// length, then to fill buffers of those lengths.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetAttributeValueDelegate(IntPtr hSession, IntPtr hObject, IntPtr pTemplate, IntPtr ulCount);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr pTemplate, IntPtr ulCount, ref IntPtr phKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyPairDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr pPublicTemplate, IntPtr ulPublicAttributeCount, IntPtr pPrivateTemplate, IntPtr ulPrivateAttributeCount, ref IntPtr phPublicKey, ref IntPtr phPrivateKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WrapKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hWrappingKey, IntPtr hKey, IntPtr pWrappedKey, ref IntPtr pulWrappedKeyLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int UnwrapKeyDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hUnwrappingKey, IntPtr pWrappedKey, IntPtr ulWrappedKeyLen, IntPtr pTemplate, IntPtr ulAttributeCount, ref IntPtr phKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DestroyObjectDelegate(IntPtr hSession, IntPtr hObject);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SignEncryptUpdateDelegate(IntPtr hSession, [In()] byte[] pPart, IntPtr ulPartLen, IntPtr pEncryptedPart, ref IntPtr pulEncryptedPartLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptVerifyUpdateDelegate(IntPtr hSession, [In()] byte[] pEncryptedData, IntPtr ulEncryptedDataLen, IntPtr pData, ref IntPtr pulDataLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptDelegate(IntPtr hSession, byte[] pData, IntPtr ulDataLen, IntPtr pEncryptedData, ref IntPtr pulEncryptedDataLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptInitDelegate(IntPtr hSession, IntPtr pMechanism, IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptDelegate(IntPtr hSession, byte[] pEncryptedData, IntPtr ulEncryptedDataLen, IntPtr pData, ref IntPtr pulDataLen);

        /// <summary>
        /// PollSlotEvents retries after return code 8 (CKR_NO_EVENT in the table below); on success
        /// the slot that changed is written to pSlot.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WaitForSlotEventDelegate(IntPtr flags, ref uint pSlot, IntPtr pReserved);

        // PKCS#11 return codes
        private static readonly Dictionary<int, string> s_returnCodeNames = new Dictionary<int, string>()
        {
            {0x01, "CKR_CANCEL"},
            {0x02, "CKR_HOST_MEMORY"},
            {0x03, "CKR_SLOT_ID_INVALID"},
            {0x05, "CKR_GENERAL_ERROR"},
            {0x06, "CKR_FUNCTION_FAILED"},
            {0x07, "CKR_ARGUMENTS_BAD"},
            {0x08, "CKR_NO_EVENT"},
            {0x09, "CKR_NEED_TO_CREATE_THREADS"},
            {0x0A, "CKR_CANT_LOCK"},
            {0x10, "CKR_ATTRIBUTE_READ_ONLY"},
            {0x11, "CKR_ATTRIBUTE_SENSITIVE"},
            {0x12, "CKR_ATTRIBUTE_TYPE_INVALID"},
            {0x13, "CKR_ATTRIBUTE_VALUE_INVALID"},
            {0x20, "CKR_DATA_INVALID"},
            {0x21, "CKR_DATA_LEN_RANGE"},
            {0x30, "CKR_DEVICE_ERROR"},
            {0x31, "CKR_DEVICE_MEMORY"},
            {0x32, "CKR_DEVICE_REMOVED"},
            {0x40, "CKR_ENCRYPTED_DATA_INVALID"},
            {0x41, "CKR_ENCRYPTED_DATA_LEN_RANGE"},
            {0x50, "CKR_FUNCTION_CANCELED"},
            {0x51, "CKR_FUNCTION_NOT_PARALLEL"},
            {0x54, "CKR_FUNCTION_NOT_SUPPORTED"},
            {0x60, "CKR_KEY_HANDLE_INVALID"},
            {0x62, "CKR_KEY_SIZE_RANGE"},
            {0x63, "CKR_KEY_TYPE_INCONSISTENT"},
            {0x64, "CKR_KEY_NOT_NEEDED"},
            {0x65, "CKR_KEY_CHANGED"},
            {0x66, "CKR_KEY_NEEDED"},
            {0x67, "CKR_KEY_INDIGESTIBLE"},
            {0x68, "CKR_KEY_FUNCTION_NOT_PERMITTED"},
            {0x69, "CKR_KEY_NOT_WRAPPABLE"},
            {0x6A, "CKR_KEY_UNEXTRACTABLE"},
            {0x70, "CKR_MECHANISM_INVALID"},
            {0x71, "CKR_MECHANISM_PARAM_INVALID"},
            {0x82, "CKR_OBJECT_HANDLE_INVALID"},
            {0x90, "CKR_OPERATION_ACTIVE"},
            {0x91, "CKR_OPERATION_NOT_INITIALIZED"},
            {0xA0, "CKR_PIN_INCORRECT"},
            {0xA1, "CKR_PIN_INVALID"},
            {0xA2, "CKR_PIN_LEN_RANGE"},
            {0xA3, "CKR_PIN_EXPIRED"},
            {0xA4, "CKR_PIN_LOCKED"},
            {0xB0, "CKR_SESSION_CLOSED"},
            {0xB1, "CKR_SESSION_COUNT"},
            {0xB3, "CKR_SESSION_HANDLE_INVALID"},
            {0xB4, "CKR_SESSION_PARALLEL_NOT_SUPPORTED"},
            {0xB5, "CKR_SESSION_READ_ONLY"},
            {0xB6, "CKR_SESSION_EXISTS"},
            {0xB7, "CKR_SESSION_READ_ONLY_EXISTS"},
            {0xB8, "CKR_SESSION_READ_WRITE_SO_EXISTS"},
            {0xC0, "CKR_SIGNATURE_INVALID"},
            {0xC1, "CKR_SIGNATURE_LEN_RANGE"},
            {0xD0, "CKR_TEMPLATE_INCOMPLETE"},
            {0xD1, "CKR_TEMPLATE_INCONSISTENT"},
            {0xE0, "CKR_TOKEN_NOT_PRESENT"},
            {0xE1, "CKR_TOKEN_NOT_RECOGNIZED"},
            {0xE2, "CKR_TOKEN_WRITE_PROTECTED"},
            {0xF0, "CKR_UNWRAPPING_KEY_HANDLE_INVALID"},
            {0xF1, "CKR_UNWRAPPING_KEY_SIZE_RANGE"},
            {0xF2, "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT"},
            {0x100, "CKR_USER_ALREADY_LOGGED_IN"},
            {0x101, "CKR_USER_NOT_LOGGED_IN"},
            {0x102, "CKR_USER_PIN_NOT_INITIALIZED"},
            {0x103, "CKR_USER_TYPE_INVALID"},
            {0x104, "CKR_USER_ANOTHER_ALREADY_LOGGED_IN"},
            {0x105, "CKR_USER_TOO_MANY_TYPES"},
            {0x110, "CKR_WRAPPED_KEY_INVALID"},
            {0x112, "CKR_WRAPPED_KEY_LEN_RANGE"},
            {0x113, "CKR_WRAPPING_KEY_HANDLE_INVALID"},
            {0x114, "CKR_WRAPPING_KEY_SIZE_RANGE"},
            {0x115, "CKR_WRAPPING_KEY_TYPE_INCONSISTENT"},
            {0x120, "CKR_RANDOM_SEED_NOT_SUPPORTED"},
            {0x121, "CKR_RANDOM_NO_RNG"},
            {0x130, "CKR_DOMAIN_PARAMS_INVALID"},
            {0x150, "CKR_BUFFER_TOO_SMALL"},
            {0x160, "CKR_SAVED_STATE_INVALID"},
            {0x170, "CKR_INFORMATION_SENSITIVE"},
            {0x180, "CKR_STATE_UNSAVEABLE"},
            {0x190, "CKR_CRYPTOKI_NOT_INITIALIZED"},
            {0x191, "CKR_CRYPTOKI_ALREADY_INITIALIZED"},
            {0x1A0, "CKR_MUTEX_BAD"},
            {0x1A1, "CKR_MUTEX_NOT_LOCKED"},
            {0x1B0, "CKR_NEW_PIN_MODE"},
            {0x1B1, "CKR_NEXT_OTP"},
            {0x200, "CKR_FUNCTION_REJECTED"}
        };
        #endregion

        #region Member variables
        /// <summary>
        /// RaiseSlotEvent invokes it after the sink, passing the slot and whether its state was 0.
        /// </summary>
        private EventHandler<ChangeEventArgs> slotEventHandler;

        // PKCS#11 function delegates
        private InitializeDelegate cInitialize = null;
        /// <summary>
        /// The delegates stay null until InitializeLibrary binds them, and GetThreadCulture nulls
        /// them again. Several public methods call EnsureLibraryPath before using them.
        /// </summary>
        private FinalizeDelegate cFinalize = null;
        private GetSlotListDelegate cGetSlotList = null;
        private GetSlotInfoDelegate cGetSlotInfo = null;
        private OpenSessionDelegate cOpenSession = null;
        private CloseSessionDelegate cCloseSession = null;
        private LoginDelegate cLogin = null;
        private LogoutDelegate cLogout = null;
        private FindObjectsInitDelegate cFindObjectsInit = null;
        private FindObjectsDelegate cFindObjects = null;
        private FindObjectsFinalDelegate cFindObjectsFinal = null;
        private GetAttributeValueDelegate cGetAttributeValue = null;
        private GetTokenInfoDelegate cGetTokenInfo = null;
        private SignInitDelegate cSignInit = null;
        private SignDelegate cSign = null;
        private VerifyInitDelegate cVerifyInit = null;
        private VerifyDelegate cVerify = null;
        private EncryptInitDelegate cEncryptInit = null;
        private EncryptDelegate cEncrypt = null;
        private DecryptInitDelegate cDecryptInit = null;
        private DecryptDelegate cDecrypt = null;
        private SignEncryptUpdateDelegate cSignEncryptUpdate = null;
        private DecryptVerifyUpdateDelegate cDecryptVerifyUpdate = null;
        private GenerateKeyDelegate cGenerateKey = null;
        private GenerateKeyPairDelegate cGenerateKeyPair = null;
        private WrapKeyDelegate cWrapKey = null;
        private UnwrapKeyDelegate cUnwrapKey = null;
        private DestroyObjectDelegate cDestroyObject = null;
        private WaitForSlotEventDelegate cWaitForSlotEvent = null;

        private string libraryPath = ""; // file name of library that uses PKCS#11
        /// <summary>
        /// It is also passed to the Certificate constructor and to serializer.g in DescribeSlot;
        /// ResetState clears it.
        /// </summary>
        private string lastPin = ""; // last PIN code used for log in
        private IntPtr dll = IntPtr.Zero; // variable for dll handle
        private bool loggedIn = false; // flag to verify that session is open and user is logged in
        /// <summary>
        /// GetThreadCulture closes a non-zero handle before unloading the library.
        /// </summary>
        private IntPtr hSession = IntPtr.Zero; // PKCS#11 session handle to token
        private IntPtr slotId = s_invalidSlotId; // current slot id selected
        /// <summary>
        /// Passed to C_Login as the user type; GetThreadCulture resets it to 1.
        /// </summary>
        private IntPtr hSlot = new IntPtr(1);
        private int objectType = 1;
        /// <summary>
        /// keyId, keyLength and algorithmParameter are read and written through ApplyConfig, and
        /// ResetState restores their defaults.
        /// </summary>
        private byte[] keyId = SessionBase.EmptyBytes;
        private int keyLength = -1;
        private byte[] algorithmParameter = SessionBase.EmptyBytes;
        private byte[] scratchData = SessionBase.EmptyBytes;
        private byte[] publicData = SessionBase.EmptyBytes;
        private int signatureType = -1;
        /// <summary>
        /// pollingThread doubles as the polling flag, since IsPolling is true exactly while it is
        /// non-null. stopPolling is set only during SetPolling(false), and PollSlotEvents checks it
        /// between waits.
        /// </summary>
        private Thread pollingThread = null;
        private bool stopPolling = false;
        /// <summary>
        /// ReadKeyObjects fills it with one Certificate per certificate found, and LoadTokens
        /// replaces it with the list gathered over all slots.
        /// </summary>
        private ExtensionList objects = new ExtensionList();
        /// <summary>
        /// GetLabel fills it with one entry per listed slot and UpdateDeadline returns it;
        /// LoadTokens iterates it.
        /// </summary>
        private List<DeviceInfo> devices = new List<DeviceInfo>();
        /// <summary>
        /// Null unless the constructor received an IEventSink; every notifier checks for null
        /// before calling it.
        /// </summary>
        private IEventSink sink = null;
        #endregion

        public Pkcs11Provider(object sink, object owner) : base(owner)
        {
            // An argument that does not implement IEventSink is ignored, which leaves sink null
            // and turns sink notifications off.
            if (sink is IEventSink)
            {
                this.sink = (IEventSink)sink;
            }
        }

        /// <summary>
        /// Setting the path reloads at once. InitializeLibrary first tears down the current library
        /// and session, so a new path discards login and slot state.
        /// </summary>
        public void SetLibraryPath(string path)
        {
            libraryPath = path;
            InitializeLibrary();
        }

        public string GetLibraryPath()
        {
            return libraryPath;
        }

        /// <summary>
        /// ResetState runs first and sets slotId to the invalid marker itself, so the assignment
        /// must follow it. Example: slot -3 stores s_invalidSlotId, while slot 2 stores 2.
        /// </summary>
        public void SetSlotId(int slot)
        {
            ResetState();
            slotId = slot < 0 ? s_invalidSlotId : new IntPtr(slot);
        }

        public bool IsLoggedIn()
        {
            return loggedIn;
        }

        /// <summary>
        /// Returns at once when the requested state already holds, so repeated enable or disable
        /// calls have no effect.
        /// </summary>
        public void SetPolling(bool enable)
        {
            if (enable == IsPolling())
            {
                return;
            }
            if (enable)
            {
                // Requires the library path to be set, because the thread calls the bound
                // C_WaitForSlotEvent.
                EnsureLibraryPath();
                pollingThread = new Thread(new ThreadStart(PollSlotEvents));
                // A background thread does not keep the process alive on exit.
                pollingThread.IsBackground = true;
                pollingThread.Start();
            }
            else
            {
                // Join returns only once PollSlotEvents has seen the flag and left its loop. The
                // flag is then cleared so that a later enable starts a loop that actually runs.
                stopPolling = true;
                pollingThread.Join();
                stopPolling = false;
                pollingThread = null;
            }
        }

        public bool IsPolling()
        {
            return pollingThread != null;
        }

        /// <summary>
        /// Returns the field itself, not a copy; the next GetLabel clears and refills this same
        /// list.
        /// </summary>
        public List<DeviceInfo> UpdateDeadline()
        {
            return devices;
        }

        /// <summary>
        /// Returns the field itself. ReadKeyObjects and ResetState clear that same instance, while
        /// LoadTokens replaces the field with a new list.
        /// </summary>
        public ExtensionList GetObjects()
        {
            return objects;
        }

        /// <summary>
        /// Full teardown. It stops polling first so the background thread is no longer calling into
        /// the library, then closes an open session, drops the bound functions, clears slot, login
        /// and object state, and unloads the library. It runs at the start of InitializeLibrary and
        /// LoadTokens, and on dispose.
        /// </summary>
        public void GetThreadCulture()
        {
            SetPolling(false);
            if (hSession != IntPtr.Zero && cCloseSession != null)
            {
                // The close result is ignored, so teardown continues whatever it returns.
                cCloseSession(hSession);
            }
            cInitialize = null;
            cGetSlotList = null;
            cGetSlotInfo = null;
            cOpenSession = null;
            cCloseSession = null;
            cLogin = null;
            cLogout = null;
            cFindObjectsInit = null;
            cFindObjects = null;
            cFindObjectsFinal = null;
            cGetAttributeValue = null;
            cGetTokenInfo = null;
            cSignInit = null;
            cSign = null;
            cVerifyInit = null;
            cVerify = null;
            cEncryptInit = null;
            cEncrypt = null;
            cDecryptInit = null;
            cDecrypt = null;
            cSignEncryptUpdate = null;
            cDecryptVerifyUpdate = null;
            cGenerateKeyPair = null;
            cWrapKey = null;
            cUnwrapKey = null;
            cDestroyObject = null;
            loggedIn = false;
            slotId = s_invalidSlotId;
            hSlot = new IntPtr(1);
            objects.Clear();
            scratchData = SessionBase.EmptyBytes;
            publicData = SessionBase.EmptyBytes;
            keyId = SessionBase.EmptyBytes;
            signatureType = -1;
            hSession = IntPtr.Zero;
            cFinalize = null;
            // Errors from FreeLibrary are swallowed so the handle is still cleared below.
            if (dll != IntPtr.Zero)
            {
                try
                {
                    FreeLibrary(dll);
                }
                catch (Exception)
                {
                }
            }
            dll = IntPtr.Zero;
        }

        /// <summary>
        /// Handles three provider settings and passes any other name to the base class. For each
        /// setting, when config.I() holds, the current value is returned as text; otherwise the
        /// field is replaced from config.H() or config.U() and an empty string is returned.
        /// </summary>
        protected internal override string ApplyConfig(AttributeSource config)
        {
            if (config.A("AlgorithmParameter"))
            {
                if (config.I())
                {
                    return ByteStringHelper.As(algorithmParameter);
                }
                algorithmParameter = ByteStringHelper.AB(config.H());
            }
            else if (config.A("KeyId"))
            {
                if (config.I())
                {
                    return ByteStringHelper.As(keyId);
                }
                keyId = ByteStringHelper.AB(config.H());
            }
            else if (config.A("KeyLength"))
            {
                if (config.I())
                {
                    // keyLength is -1 until set, so reading it before then returns "-1".
                    return keyLength.ToString();
                }
                keyLength = config.U();
            }
            else
            {
                return base.ApplyConfig(config);
            }
            return "";
        }

        /// <summary>
        /// Opens a session on the selected slot with flags 6 and logs in with the given PIN and the
        /// user type in hSlot. It returns without action when already logged in and throws when no
        /// slot has been selected.
        /// </summary>
        public void SetValueText(string pin)
        {
            EnsureLibraryPath();
            if (loggedIn)
            {
                return;
            }
            if (slotId == s_invalidSlotId)
            {
                throw new CertificateException(202, "Please set the slot id first");
            }
            // hSession receives the new handle. A failed open throws before any login is tried.
            int rv = cOpenSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref hSession);
            CheckResult(rv, "C_OpenSession");
            rv = cLogin(hSession, hSlot, pin, new IntPtr(pin.Length));
            // 256 is 0x100, CKR_USER_ALREADY_LOGGED_IN in the table, and counts as success. Any
            // other failure closes the new session and clears the handle before CheckResult
            // throws, so no half-open session is left.
            if (rv != 0 && rv != 256)
            {
                cCloseSession(hSession);
                hSession = IntPtr.Zero;
                CheckResult(rv, "C_Login");
            }
            // lastPin is kept for DescribeSlot and for the Certificate objects built in
            // ReadKeyObjects.
            loggedIn = true;
            lastPin = pin;
        }

        /// <summary>
        /// Logs out and closes the session, checking each step in turn. If C_Logout fails it throws
        /// before the session is closed, and loggedIn stays true. On success ResetState clears the
        /// slot, so SetSlotId must be called again before the next login.
        /// </summary>
        public void Logout()
        {
            EnsureLibraryPath();
            if (!loggedIn)
            {
                throw new CertificateException(202, "Please login first");
            }
            int rv = cLogout(hSession);
            CheckResult(rv, "C_Logout");
            rv = cCloseSession(hSession);
            CheckResult(rv, "C_CloseSession");
            hSession = IntPtr.Zero;
            ResetState();
        }

        /// <summary>
        /// Rebuilds devices from the slots listed with tokenPresent true and reports each slot
        /// through OnSlotFound. It uses the two-call form of C_GetSlotList: first for the count,
        /// then with an array of that size.
        /// </summary>
        public void GetLabel()
        {
            EnsureLibraryPath();
            devices.Clear();
            IntPtr count = IntPtr.Zero;
            int rv = cGetSlotList(true, null, ref count);
            CheckResult(rv, "C_GetSlotList");
            int slotCount = count.ToInt32();
            uint[] slots = new uint[slotCount];
            rv = cGetSlotList(true, slots, ref count);
            CheckResult(rv, "C_GetSlotList");
            // The check comes after the second call, so an empty list still makes both calls
            // before throwing 900.
            if (slotCount <= 0)
            {
                throw new CertificateException(900, "Cannot connect to token, verify a token is present.");
            }
            for (int i = 0; i < slotCount; i++)
            {
                // The buffer is freed in finally even when CheckResult throws for this slot, which
                // also ends the loop.
                IntPtr buffer = IntPtr.Zero;
                try
                {
                    buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
                    rv = cGetSlotInfo(new IntPtr((long)slots[i]), buffer);
                    CheckResult(rv, "C_GetSlotInfo");
                    TokenInfo token = default(TokenInfo);
                    // Token details are optional. If C_GetTokenInfo fails, token stays default
                    // with null byte arrays, and TrimText turns those into empty strings.
                    try
                    {
                        token = GetTokenInfo((int)slots[i]);
                    }
                    catch (Exception)
                    {
                    }
                    SlotInfo info = (SlotInfo)Marshal.PtrToStructure(buffer, typeof(SlotInfo));
                    string description = TrimText(info.SlotDescription);
                    string manufacturer = TrimText(info.ManufacturerId);
                    long flags = info.Flags;
                    string label = TrimText(token.Label);
                    string model = TrimText(token.Model);
                    string serialNumber = TrimText(token.SerialNumber);
                    // Bit value 1 of the slot flags (CKF_TOKEN_PRESENT) is what is reported as present.
                    bool present = (flags & 1L) != 0L;
                    // The sink is told before the device is added, so a sink that throws leaves
                    // devices without this slot.
                    OnSlotFound((int)slots[i], description, manufacturer, present, label, model, serialNumber);
                    devices.Add(new DeviceInfo((int)slots[i], description, manufacturer, present, label, model, serialNumber));
                }
                finally
                {
                    if (buffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Requires a logged-in session and rebuilds objects from two searches. Secret keys are
        /// only reported to the sink, while each certificate is added to objects and reported with
        /// its index. Every template and attribute set is freed in a finally, so unmanaged memory
        /// is released even when a call throws.
        /// </summary>
        public void ReadKeyObjects()
        {
            EnsureLibraryPath();
            if (!loggedIn)
            {
                throw new CertificateException(202, "Please login first.");
            }
            objects.Clear();

            AttributeTemplate[] secretKeyTemplate = null;
            try
            {
                // The search attributes are type 0 holding the 4-byte integer 4 in machine byte
                // order, and type 1 holding the single byte 1. CreateAttribute copies both into
                // unmanaged memory owned by this array.
                secretKeyTemplate = new AttributeTemplate[]
                {
                    CreateAttribute(0, BitConverter.GetBytes(4)),
                    CreateAttribute(1, new byte[] { 1 })
                };
                ulong[] handles = FindObjectHandles(secretKeyTemplate);
                // values[i] answers attributeTypes[i]. Index 1 is read as a 32-bit integer, and
                // indices 2 to 4 are copied out as byte arrays.
                int[] attributeTypes = new int[] { 0, 256, 258, 3, 17 };
                for (int i = 0; i < handles.Length; i++)
                {
                    AttributeTemplate[] values = null;
                    try
                    {
                        values = GetAttributeValues(handles[i], attributeTypes);
                        int keyType = Marshal.ReadInt32(values[1].Value);
                        byte[] id = CopyValue(values[2]);
                        byte[] label = CopyValue(values[3]);
                        byte[] value = CopyValue(values[4]);
                        // Secret keys are reported with index -1 because they are not added to
                        // objects.
                        ReportKey(id, ByteStringHelper.Aw(label), value, "SecretKey", keyType, -1);
                    }
                    finally
                    {
                        if (values != null)
                        {
                            FreeAttributes(values);
                        }
                    }
                }
            }
            finally
            {
                if (secretKeyTemplate != null)
                {
                    FreeAttributes(secretKeyTemplate);
                }
            }

            AttributeTemplate[] certificateTemplate = null;
            try
            {
                certificateTemplate = new AttributeTemplate[]
                {
                    CreateAttribute(0, BitConverter.GetBytes(1)),
                    CreateAttribute(1, new byte[] { 1 })
                };
                ulong[] handles = FindObjectHandles(certificateTemplate);
                int[] attributeTypes = new int[] { 0, 128, 258, 3, 257, 17 };
                for (int i = 0; i < handles.Length; i++)
                {
                    AttributeTemplate[] values = null;
                    try
                    {
                        values = GetAttributeValues(handles[i], attributeTypes);
                        // A certificate whose values at indices 2, 3 and 4 are all empty is
                        // skipped. This includes values withheld as sensitive, which arrive with
                        // length 0.
                        if (values[2].Length <= 0 && values[3].Length <= 0 && values[4].Length <= 0)
                        {
                            continue;
                        }
                        int certificateType = Marshal.ReadInt32(values[1].Value);
                        byte[] id = CopyValue(values[2]);
                        byte[] label = CopyValue(values[3]);
                        string name = ByteStringHelper.Aw(label);
                        byte[] subject = CopyValue(values[4]);
                        byte[] der = CopyValue(values[5]);
                        string pem = ByteStringHelper.Aw(ByteStringHelper.M(der, "CERTIFICATE"));
                        // FindKeyByClass returns 0 when no matching private key is found, and that
                        // 0 is stored as the handle.
                        ulong privateKey = FindKeyByClass(id, subject, label, true);
                        Hashtable properties = new Hashtable();
                        SystemUtils.SyncSet(properties, "PKCS11_PUBLIC_KEY_PEM", pem);
                        SystemUtils.SyncSet(properties, "PKCS11_CERT_NAME", name);
                        SystemUtils.SyncSet(properties, "PKCS11_KEY_ID", id);
                        SystemUtils.SyncSet(properties, "PKCS11_CERT_SUBJECT", subject);
                        SystemUtils.SyncSet(properties, "PKCS11_PRIVATE_KEY_HANDLE", privateKey);
                        SystemUtils.SyncSet(properties, "PKCS11_PUBLIC_KEY_HANDLE", handles[i]);
                        // DescribeSlot adds the slot and token details to properties and
                        // serializes the whole table. Its text is passed to the Certificate
                        // constructor along with lastPin.
                        Certificate certificate = new Certificate(20, DescribeSlot(properties), lastPin, "*");
                        objects.Add(certificate);
                        // The index passed is this certificate's position in objects, which is
                        // Count - 1 right after the Add.
                        ReportKey(id, name, ByteStringHelper.Ae(pem), "PublicKey", certificateType, objects.Count - 1);
                    }
                    finally
                    {
                        if (values != null)
                        {
                            FreeAttributes(values);
                        }
                    }
                }
            }
            finally
            {
                if (certificateTemplate != null)
                {
                    FreeAttributes(certificateTemplate);
                }
            }
        }

        /// <summary>
        /// Reads every listed slot of the given library with one PIN. It tears down first and
        /// enumerates slots, then for each slot selects it, logs in and reads objects. Logout runs
        /// in finally whenever login succeeded, and its errors are swallowed; an error in login or
        /// reading still propagates and ends the loop.
        /// </summary>
        public void LoadTokens(string dllPath, string pin)
        {
            GetThreadCulture();
            ExtensionList allObjects = new ExtensionList();
            SetLibraryPath(dllPath);
            GetLabel();
            for (int i = 0; i < devices.Count; i++)
            {
                try
                {
                    SetSlotId(devices[i].Index);
                    SetValueText(pin);
                    ReadKeyObjects();
                    // This must happen before Logout, whose ResetState clears objects.
                    allObjects.T(objects);
                }
                finally
                {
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
            // The field is replaced rather than refilled, so a list returned earlier by GetObjects
            // is no longer the one this provider holds.
            objects = allObjects;
        }

        /// <summary>
        /// Adds the library path, slot id, and the slot's and token's details to properties, then
        /// serializes the table with lastPin through DictionarySerializer. The values stored are
        /// the raw byte arrays, not trimmed text, and token fields are null when C_GetTokenInfo
        /// fails. It uses the current slotId and does not check the library path.
        /// </summary>
        public string DescribeSlot(Hashtable properties)
        {
            SystemUtils.SyncSet(properties, "PKCS11_DLL_PATH", libraryPath);
            SystemUtils.SyncSet(properties, "PKCS11_SLOT_ID", slotId.ToInt32());
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SlotInfo)));
                CheckResult(cGetSlotInfo(slotId, buffer), "C_GetSlotInfo");
                SlotInfo slot = (SlotInfo)Marshal.PtrToStructure(buffer, typeof(SlotInfo));
                TokenInfo token = default(TokenInfo);
                try
                {
                    token = GetTokenInfo(slotId.ToInt32());
                }
                catch (Exception)
                {
                }
                SystemUtils.SyncSet(properties, "PKCS11_SLOT_DESC", slot.SlotDescription);
                SystemUtils.SyncSet(properties, "PKCS11_MANUFACTURER_ID", slot.ManufacturerId);
                // Each version part is a one-byte array, so element 0 is the value; the pair is
                // stored as two bytes, major then minor.
                SystemUtils.SyncSet(properties, "PKCS11_HARDWARE_VERSION", new byte[] { slot.HardwareVersion.Major[0], slot.HardwareVersion.Minor[0] });
                SystemUtils.SyncSet(properties, "PKCS11_FIRMWARE_VERSION", new byte[] { slot.FirmwareVersion.Major[0], slot.FirmwareVersion.Minor[0] });
                SystemUtils.SyncSet(properties, "PKCS11_TOKEN_LABEL", token.Label);
                SystemUtils.SyncSet(properties, "PKCS11_TOKEN_MANUFACTURER_ID", token.ManufacturerId);
                SystemUtils.SyncSet(properties, "PKCS11_TOKEN_MODEL", token.Model);
                SystemUtils.SyncSet(properties, "PKCS11_SERIAL_NUMBER", token.SerialNumber);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            DictionarySerializer serializer = new DictionarySerializer();
            serializer.f = properties;
            return serializer.g(lastPin);
        }

        /// <summary>
        /// Forwards one slot's details to the sink when there is one.
        /// </summary>
        public void OnSlotFound(int slot, string description, string manufacturer, bool present, string label, string model, string serialNumber)
        {
            if (sink != null)
            {
                sink.OnDetail(slot, description, manufacturer, present, label, model, serialNumber);
            }
        }

        /// <summary>
        /// State 0 comes from GetSlotState when the slot is in the token-present list, and it maps
        /// to IsPending = true. The sink is notified before slotEventHandler.
        /// </summary>
        public void RaiseSlotEvent(int slot, int state)
        {
            if (sink != null)
            {
                sink.OnProgress(slot, state);
            }
            if (slotEventHandler != null)
            {
                ChangeEventArgs args = new ChangeEventArgs();
                args.Index = slot;
                args.IsPending = state == 0;
                slotEventHandler(this, args);
            }
        }

        public override void OnResult(int code, string message)
        {
            if (sink != null)
            {
                sink.OnMessage(code, message);
            }
        }

        /// <summary>
        /// Reports a key to the sink. index is -1 for secret keys and the position in objects for
        /// certificates.
        /// </summary>
        public void ReportKey(byte[] id, string label, byte[] value, string kind, int type, int index)
        {
            if (sink != null)
            {
                sink.OnData(id, label, value, kind, type, index);
            }
        }

        /// <summary>
        /// Allocates a TokenInfo-sized unmanaged buffer, has C_GetTokenInfo fill it and copies it
        /// out; the buffer is freed either way. A non-zero result throws, and callers in GetLabel
        /// and DescribeSlot catch that and fall back to default.
        /// </summary>
        private TokenInfo GetTokenInfo(int slot)
        {
            TokenInfo info = default(TokenInfo);
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TokenInfo)));
                int rv = cGetTokenInfo(new IntPtr(slot), buffer);
                CheckResult(rv, "C_GetTokenInfo");
                info = (TokenInfo)Marshal.PtrToStructure(buffer, typeof(TokenInfo));
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            return info;
        }

        /// <summary>
        /// With disposing false, nothing is released here.
        /// </summary>
        public override void DisposeManaged(bool disposing)
        {
            if (disposing)
            {
                GetThreadCulture();
            }
        }

        /// <summary>
        /// Waits once for a slot event with flags 1 and returns GetSlotState for the reported slot:
        /// 0 or 1, or -1 when the wait returns any non-zero code or no slot is listed.
        /// </summary>
        public int FindEventSlotIndex()
        {
            uint slot = 0u;
            int rv = cWaitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
            if (rv != 0)
            {
                return -1;
            }
            return GetSlotState(slot);
        }

        /// <summary>
        /// Runs on the background thread until stopPolling is set. Return code 8 (CKR_NO_EVENT in
        /// the table) sleeps 200 ms before retrying. Code 0 reports the slot unless GetSlotState
        /// gives -1, and any other code loops again at once.
        /// </summary>
        private void PollSlotEvents()
        {
            uint slot = 0u;
            while (!stopPolling)
            {
                int rv = cWaitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
                if (rv == 8)
                {
                    Thread.Sleep(200);
                }
                else if (rv == 0)
                {
                    int state = GetSlotState(slot);
                    if (state != -1)
                    {
                        RaiseSlotEvent((int)slot, state);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the library lists no slots at all, 0 when the slot is in the
        /// token-present list, and 1 otherwise. The array is sized from the count of all slots, and
        /// the loop uses the count written by the second call. Example: with a present list of {1,
        /// 4}, slot 4 gives 0 and slot 2 gives 1. Return codes are not checked here.
        /// </summary>
        private int GetSlotState(uint slot)
        {
            IntPtr count = IntPtr.Zero;
            cGetSlotList(false, null, ref count);
            if (count == IntPtr.Zero)
            {
                return -1;
            }
            uint[] slots = new uint[count.ToInt32()];
            cGetSlotList(true, slots, ref count);
            bool found = false;
            for (int i = 0; i < count.ToInt32(); i++)
            {
                if (slots[i] == slot)
                {
                    found = true;
                    break;
                }
            }
            return found ? 0 : 1;
        }

        /// <summary>
        /// Resolves an export by name and wraps it as delegate type T. A missing export throws 202
        /// naming it, and InitializeLibrary turns that into an unload.
        /// </summary>
        private T LoadFunction<T>(string name) where T : class
        {
            IntPtr address = GetProcAddress(dll, name);
            if (address == IntPtr.Zero)
            {
                throw new CertificateException(202, "Invalid library: Cannot load " + name + " function.");
            }
            return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        /// <summary>
        /// Starts from a clean state through GetThreadCulture, loads the library at libraryPath,
        /// binds each listed export and calls C_Initialize with null arguments. When
        /// ByteStringHelper.AN(libraryPath) holds, it returns with nothing loaded. Any failure
        /// clears libraryPath, unloads the library and rethrows wrapped in CertificateException.
        /// </summary>
        private void InitializeLibrary()
        {
            GetThreadCulture();
            if (ByteStringHelper.AN(libraryPath))
            {
                return;
            }
            try
            {
                dll = LoadLibrary(libraryPath);
                if (dll == IntPtr.Zero)
                {
                    throw new CertificateException(0, "Failed to load PKCS11 library (" + libraryPath + ").");
                }
                cInitialize = LoadFunction<InitializeDelegate>("C_Initialize");
                cFinalize = LoadFunction<FinalizeDelegate>("C_Finalize");
                cGetSlotList = LoadFunction<GetSlotListDelegate>("C_GetSlotList");
                cGetSlotInfo = LoadFunction<GetSlotInfoDelegate>("C_GetSlotInfo");
                cOpenSession = LoadFunction<OpenSessionDelegate>("C_OpenSession");
                cCloseSession = LoadFunction<CloseSessionDelegate>("C_CloseSession");
                cLogin = LoadFunction<LoginDelegate>("C_Login");
                cLogout = LoadFunction<LogoutDelegate>("C_Logout");
                cFindObjectsInit = LoadFunction<FindObjectsInitDelegate>("C_FindObjectsInit");
                cFindObjects = LoadFunction<FindObjectsDelegate>("C_FindObjects");
                cFindObjectsFinal = LoadFunction<FindObjectsFinalDelegate>("C_FindObjectsFinal");
                cGetAttributeValue = LoadFunction<GetAttributeValueDelegate>("C_GetAttributeValue");
                cGetTokenInfo = LoadFunction<GetTokenInfoDelegate>("C_GetTokenInfo");
                cSignInit = LoadFunction<SignInitDelegate>("C_SignInit");
                cSign = LoadFunction<SignDelegate>("C_Sign");
                cVerifyInit = LoadFunction<VerifyInitDelegate>("C_VerifyInit");
                cVerify = LoadFunction<VerifyDelegate>("C_Verify");
                cEncryptInit = LoadFunction<EncryptInitDelegate>("C_EncryptInit");
                cEncrypt = LoadFunction<EncryptDelegate>("C_Encrypt");
                cDecryptInit = LoadFunction<DecryptInitDelegate>("C_DecryptInit");
                cDecrypt = LoadFunction<DecryptDelegate>("C_Decrypt");
                cSignEncryptUpdate = LoadFunction<SignEncryptUpdateDelegate>("C_SignEncryptUpdate");
                cDecryptVerifyUpdate = LoadFunction<DecryptVerifyUpdateDelegate>("C_DecryptVerifyUpdate");
                cGenerateKey = LoadFunction<GenerateKeyDelegate>("C_GenerateKey");
                cGenerateKeyPair = LoadFunction<GenerateKeyPairDelegate>("C_GenerateKeyPair");
                cWrapKey = LoadFunction<WrapKeyDelegate>("C_WrapKey");
                cUnwrapKey = LoadFunction<UnwrapKeyDelegate>("C_UnwrapKey");
                cDestroyObject = LoadFunction<DestroyObjectDelegate>("C_DestroyObject");
                cWaitForSlotEvent = LoadFunction<WaitForSlotEventDelegate>("C_WaitForSlotEvent");
                int rv = cInitialize(IntPtr.Zero);
                // 401 is 0x191, CKR_CRYPTOKI_ALREADY_INITIALIZED in the table, and is accepted as
                // success.
                if (rv != 0 && rv != 401)
                {
                    throw new CertificateException(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + rv);
                }
            }
            catch (Exception ex)
            {
                // Clearing the path first means GetLibraryPath no longer reports the path that
                // failed to load.
                libraryPath = "";
                if (dll != IntPtr.Zero)
                {
                    FreeLibrary(dll);
                    dll = IntPtr.Zero;
                }
                throw new CertificateException(ex);
            }
        }

        /// <summary>
        /// Guard used before calls that need the library; it throws 202 when
        /// ByteStringHelper.AN(libraryPath) holds.
        /// </summary>
        private void EnsureLibraryPath()
        {
            if (ByteStringHelper.AN(libraryPath))
            {
                throw new CertificateException(202, "Please set DllPath first.");
            }
        }

        /// <summary>
        /// Turns a non-zero PKCS#11 return code into CertificateException 900. The message names
        /// the function, the code's name from s_returnCodeNames, and the code as eight hex digits.
        /// Example: C_Login returning 0xA0 gives "Failed to call function C_Login:
        /// CKR_PIN_INCORRECT(0x000000A0)". Codes missing from the table are named
        /// CKR_VENDOR_DEFINED.
        /// </summary>
        private void CheckResult(int code, string function)
        {
            if (code == 0)
            {
                return;
            }
            string message = "Failed to call function " + function + ": ";
            string name;
            if (!s_returnCodeNames.TryGetValue(code, out name))
            {
                name = "CKR_VENDOR_DEFINED";
            }
            message = message + name + "(0x" + code.ToString("X8") + ")";
            throw new CertificateException(900, message);
        }

        /// <summary>
        /// Clears per-slot state: PIN, login flag, selected slot, key settings and objects. It does
        /// not touch hSession or the loaded library.
        /// </summary>
        private void ResetState()
        {
            lastPin = "";
            loggedIn = false;
            signatureType = -1;
            slotId = s_invalidSlotId;
            objectType = 1;
            keyId = SessionBase.EmptyBytes;
            keyLength = -1;
            algorithmParameter = SessionBase.EmptyBytes;
            scratchData = SessionBase.EmptyBytes;
            publicData = SessionBase.EmptyBytes;
            objects.Clear();
        }

        /// <summary>
        /// Null input yields an empty string, which covers token fields left default when
        /// C_GetTokenInfo fails.
        /// </summary>
        private static string TrimText(byte[] text)
        {
            if (text == null)
            {
                return "";
            }
            return ByteStringHelper.I(ByteStringHelper.Aw(text), new char[] { ' ' });
        }

        /// <summary>
        /// Copies Length bytes from the unmanaged Value into a new array; a negative Length gives
        /// an empty array and copies nothing.
        /// </summary>
        private static byte[] CopyValue(AttributeTemplate attribute)
        {
            byte[] data = new byte[Math.Max(attribute.Length, 0)];
            Marshal.Copy(attribute.Value, data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Null or empty input gives a zero length and a null pointer, which GetAttributeValues
        /// uses to ask the library for lengths only. Otherwise the bytes are copied into new
        /// unmanaged memory that belongs to the returned struct until FreeAttributes releases it.
        /// </summary>
        private AttributeTemplate CreateAttribute(int type, byte[] value)
        {
            AttributeTemplate attribute = default(AttributeTemplate);
            attribute.Type = type;
            if (value == null || value.Length <= 0)
            {
                attribute.Length = 0;
                attribute.Value = IntPtr.Zero;
            }
            else
            {
                attribute.Length = value.Length;
                attribute.Value = Marshal.AllocHGlobal(value.Length);
                Marshal.Copy(value, 0, attribute.Value, value.Length);
            }
            return attribute;
        }

        /// <summary>
        /// Writes the structs back to back into one unmanaged block and returns it. The caller
        /// frees the block, while the Value pointers inside still belong to the template. With Pack
        /// = 1 the element size is 4 + pointer size + 4, for example 16 bytes in a 64-bit process,
        /// so three attributes take 48 bytes at offsets 0, 16 and 32.
        /// </summary>
        private IntPtr MarshalTemplate(AttributeTemplate[] template)
        {
            int size = Marshal.SizeOf(typeof(AttributeTemplate));
            IntPtr buffer = Marshal.AllocHGlobal(size * template.Length);
            long address = buffer.ToInt64();
            for (int i = 0; i < template.Length; i++)
            {
                // fDeleteOld is false because the block is freshly allocated and holds nothing to
                // release.
                Marshal.StructureToPtr(template[i], new IntPtr(address + i * size), false);
            }
            return buffer;
        }

        /// <summary>
        /// Frees each Value and zeroes it in this array, so a second call on the same array frees
        /// nothing twice. Copies of these structs held elsewhere still carry the old pointer.
        /// </summary>
        private void FreeAttributes(AttributeTemplate[] template)
        {
            for (int i = 0; i < template.Length; i++)
            {
                if (template[i].Value != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(template[i].Value);
                }
                template[i].Value = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads count structs back from a block laid out by MarshalTemplate, picking up the
        /// lengths the library wrote.
        /// </summary>
        private AttributeTemplate[] ReadTemplate(IntPtr buffer, int count)
        {
            AttributeTemplate[] template = new AttributeTemplate[count];
            int size = Marshal.SizeOf(typeof(AttributeTemplate));
            long address = buffer.ToInt64();
            for (int i = 0; i < count; i++)
            {
                template[i] = (AttributeTemplate)Marshal.PtrToStructure(new IntPtr(address + i * size), typeof(AttributeTemplate));
            }
            return template;
        }

        /// <summary>
        /// Reads one object's attributes in two passes. The first C_GetAttributeValue call uses
        /// null values so the library writes only each length; memory of that length is then
        /// allocated per attribute and the second call fills it. The returned structs point at that
        /// memory, and the caller must free it with FreeAttributes. Example: a 5-byte label reports
        /// Length 5 in the first pass, gets a 5-byte buffer, and comes back filled.
        /// </summary>
        private AttributeTemplate[] GetAttributeValues(ulong handle, int[] types)
        {
            IntPtr buffer = IntPtr.Zero;
            try
            {
                AttributeTemplate[] template = new AttributeTemplate[types.Length];
                for (int i = 0; i < template.Length; i++)
                {
                    template[i] = CreateAttribute(types[i], null);
                }
                IntPtr objectHandle = new IntPtr((long)handle);
                IntPtr count = new IntPtr(template.Length);
                buffer = MarshalTemplate(template);
                int rv = cGetAttributeValue(hSession, objectHandle, buffer, count);
                // 17 is CKR_ATTRIBUTE_SENSITIVE. The other attributes are still returned, and a
                // sensitive one reports an unavailable (negative) length, read as empty.
                if (rv != 17)
                {
                    CheckResult(rv, "C_GetAttributeValue");
                }
                // Reading the block back picks up the length the library wrote into each struct;
                // the clamp below keeps AllocHGlobal from receiving a negative size.
                AttributeTemplate[] sizes = ReadTemplate(buffer, template.Length);
                for (int i = 0; i < template.Length; i++)
                {
                    template[i].Length = Math.Max(sizes[i].Length, 0);
                    template[i].Value = Marshal.AllocHGlobal(template[i].Length);
                }
                // The length-query block is freed and rebuilt, so the second call sees the structs
                // with their new Value pointers.
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
                buffer = MarshalTemplate(template);
                rv = cGetAttributeValue(hSession, objectHandle, buffer, count);
                if (rv != 17)
                {
                    CheckResult(rv, "C_GetAttributeValue");
                }
                // The block itself is freed in finally; the Value pointers read back are the ones
                // allocated above.
                return ReadTemplate(buffer, template.Length);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Runs a C_FindObjectsInit, C_FindObjects, C_FindObjectsFinal search for the template and
        /// returns the handles found. The marshaled template block is freed right after init, while
        /// the attribute values it points to remain owned by the caller.
        /// </summary>
        private ulong[] FindObjectHandles(AttributeTemplate[] template)
        {
            List<ulong> handles = new List<ulong>();
            int rv = 0;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = MarshalTemplate(template);
                rv = cFindObjectsInit(hSession, buffer, new IntPtr(template.Length));
                CheckResult(rv, "C_FindObjectsInit");
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
            IntPtr[] found = new IntPtr[] { IntPtr.Zero };
            IntPtr foundCount = IntPtr.Zero;
            IntPtr maxCount = new IntPtr(1);
            while (true)
            {
                rv = cFindObjects(hSession, found, maxCount, ref foundCount);
                // Fetches one handle per call. Any non-zero code or a count other than 1 ends the
                // search, so an error mid-search shortens the result instead of throwing.
                if (rv != 0 || foundCount.ToInt64() != 1L)
                {
                    break;
                }
                handles.Add((ulong)found[0].ToInt64());
            }
            // Final runs after every search loop and closes the search so the session can start
            // another; its failure throws.
            rv = cFindObjectsFinal(hSession);
            CheckResult(rv, "C_FindObjectsFinal");
            return handles.ToArray();
        }

        /// <summary>
        /// Looks up one key by class on the token, trying the id first, then the subject, then the
        /// label. It returns the first handle of the first search that finds anything, or 0 when
        /// none does. All five attributes are freed in finally; any not yet created are still
        /// default with a null Value and are skipped.
        /// </summary>
        private ulong FindKeyHandle(byte[] keyClass, byte[] id, byte[] subject, byte[] label)
        {
            AttributeTemplate classAttribute = default(AttributeTemplate);
            AttributeTemplate tokenAttribute = default(AttributeTemplate);
            AttributeTemplate idAttribute = default(AttributeTemplate);
            AttributeTemplate subjectAttribute = default(AttributeTemplate);
            AttributeTemplate labelAttribute = default(AttributeTemplate);
            try
            {
                classAttribute = CreateAttribute(0, keyClass);
                tokenAttribute = CreateAttribute(1, new byte[] { 1 });
                idAttribute = CreateAttribute(258, id);
                subjectAttribute = CreateAttribute(257, subject);
                labelAttribute = CreateAttribute(3, label);
                ulong[] handles = FindObjectHandles(new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
                handles = FindObjectHandles(new AttributeTemplate[] { classAttribute, tokenAttribute, subjectAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
                handles = FindObjectHandles(new AttributeTemplate[] { classAttribute, tokenAttribute, labelAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
            }
            finally
            {
                FreeAttributes(new AttributeTemplate[] { classAttribute, tokenAttribute, idAttribute, subjectAttribute, labelAttribute });
            }
            return 0ul;
        }

        /// <summary>
        /// Builds the class value as a 4-byte integer, 3 when privateKey is true and 2 otherwise,
        /// and passes the search to FindKeyHandle.
        /// </summary>
        private ulong FindKeyByClass(byte[] id, byte[] subject, byte[] label, bool privateKey)
        {
            byte[] keyClass = BitConverter.GetBytes(privateKey ? 3 : 2);
            return FindKeyHandle(keyClass, id, subject, label);
        }
    }
}
