/*
 * Drives a PKCS#11 library loaded at run time from a DLL path. w loads the library and binds its
 * C_ functions to delegates, b lists slots, k picks one, v opens a session and logs in, L lists
 * keys and builds certificate entries, and Z signs dataToSign with the key selected by currentKey.
 * aW and s reopen a single key from a stored table after checking that the slot, token and public
 * key still match; f builds that table. One module, one session and one slot live in fields, so
 * these calls depend on that order, and H tears everything down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace dmp220p
{
    /// <summary>
    /// Settings this class does not handle fall through to base.et, and error reports reach the
    /// listener through the Yh override.
    /// </summary>
    internal sealed class CBC : WpK
    {

        /// <summary>
        /// Each delegate type mirrors one exported C_ function with the cdecl convention;
        /// LoadLibraryFunctions binds it from the module, and the int it returns is the PKCS#11
        /// return code that CheckResult turns into an exception.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CInitialize(IntPtr initArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CFinalize(IntPtr reserved);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGetSlotInfo(IntPtr slotId, IntPtr info);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGetSlotList(bool tokenPresent, uint[] slotList, ref IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CNotify(uint session, uint eventType, IntPtr application);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int COpenSession(IntPtr slotId, IntPtr flags, IntPtr application, CNotify notify, ref IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CLogout(IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CCloseSession(IntPtr session);
        /// <summary>
        /// The pin is marshaled as an ANSI C string, and the length passed with it is
        /// userPin.Length, the character count of the managed string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CLogin(IntPtr session, IntPtr userType, [MarshalAs(UnmanagedType.LPStr)] string pin, IntPtr pinLength);
        /// <summary>
        /// Packed with no padding, so on a 64-bit process the struct is 4 + 8 + 4 = 16 bytes;
        /// ToNativeArray and FromNativeArray use Marshal.SizeOf as the stride between entries.
        /// Value points to unmanaged memory from AllocHGlobal that FreeAttributes releases.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkAttribute
        {
            public int Type;
            public IntPtr Value;
            public int ValueLen;
        };
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGetAttributeValue(IntPtr session, IntPtr obj, IntPtr template, IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CFindObjects(IntPtr session, IntPtr[] objects, IntPtr maxCount, ref IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CDecryptInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CEncrypt(IntPtr session, byte[] data, IntPtr dataLength, IntPtr encrypted, ref IntPtr encryptedLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CFindObjectsFinal(IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CSign(IntPtr session, byte[] data, IntPtr dataLength, IntPtr signature, ref IntPtr signatureLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CSignEncryptUpdate(IntPtr session, byte[] part, IntPtr partLength, IntPtr encryptedPart, ref IntPtr encryptedPartLength);
        /// <summary>
        /// CreateMechanism fills this, and Z copies it to unmanaged memory for C_SignInit and frees
        /// Parameter afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkMechanism
        {
            public IntPtr Mechanism;
            public IntPtr Parameter;
            public IntPtr ParameterLen;
        };
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CSignInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CEncryptInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CVerifyInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CVerify(IntPtr session, byte[] data, IntPtr dataLength, byte[] signature, IntPtr signatureLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CFindObjectsInit(IntPtr session, IntPtr template, IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CDecrypt(IntPtr session, byte[] encrypted, IntPtr encryptedLength, IntPtr data, ref IntPtr dataLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGetTokenInfo(IntPtr slotId, IntPtr info);
        /// <summary>
        /// Filled by ReadTokenInfo from C_GetTokenInfo; the byte arrays are inline fixed-size
        /// fields, so Label takes 32 bytes and SerialNumber 16. b trims Label, Model and
        /// SerialNumber into text, while f and aW keep the raw arrays so they can compare them byte
        /// for byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkTokenInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Label;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ManufacturerId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Model;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SerialNumber;
            public IntPtr Flags;
            public IntPtr MaxSessionCount;
            public IntPtr SessionCount;
            public IntPtr MaxRwSessionCount;
            public IntPtr RwSessionCount;
            public IntPtr MaxPinLen;
            public IntPtr MinPinLen;
            public IntPtr TotalPublicMemory;
            public IntPtr FreePublicMemory;
            public IntPtr TotalPrivateMemory;
            public IntPtr FreePrivateMemory;
            public CkVersion HardwareVersion;
            public CkVersion FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] UtcTime;
        };
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGenerateKeyPair(IntPtr session, IntPtr mechanism, IntPtr publicTemplate, IntPtr publicCount, IntPtr privateTemplate, IntPtr privateCount, ref IntPtr publicKey, ref IntPtr privateKey);
        /// <summary>
        /// Major and Minor are one-byte inline arrays, so callers read element 0; f and aW join the
        /// two into an array such as {2, 1} for version 2.1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkVersion
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Major;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Minor;
        };
        /// <summary>
        /// b tests bit 2 of Flags, the removable-device flag in PKCS#11.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkSlotInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] SlotDescription;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ManufacturerId;
            public int Flags;
            public CkVersion HardwareVersion;
            public CkVersion FirmwareVersion;
        };
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CDecryptVerifyUpdate(IntPtr session, byte[] encryptedPart, IntPtr encryptedPartLength, IntPtr part, ref IntPtr partLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CGenerateKey(IntPtr session, IntPtr mechanism, IntPtr template, IntPtr count, ref IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CWrapKey(IntPtr session, IntPtr mechanism, IntPtr wrappingKey, IntPtr key, IntPtr wrappedKey, ref IntPtr wrappedKeyLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CUnwrapKey(IntPtr session, IntPtr mechanism, IntPtr unwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLength, IntPtr template, IntPtr count, ref IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CDestroyObject(IntPtr session, IntPtr obj);
        /// <summary>
        /// The slot argument receives the id of the slot that changed; MonitorSlots passes flag 1
        /// so the call returns immediately instead of blocking.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int CWaitForSlotEvent(IntPtr flags, ref UInt32 slot, IntPtr reserved);

        /// <summary>
        /// Windows loader imports; module holds the handle from LoadLibrary until H or a failed
        /// load passes it to FreeLibrary.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string path);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string procname);
        /// <summary>
        /// These stay null until LoadLibraryFunctions binds them, and H sets most of them back to
        /// null.
        /// </summary>
        private CInitialize initialize = null;
        private CFinalize finalize = null;
        private CGetSlotList getSlotList = null;
        private CGetSlotInfo getSlotInfo = null;
        private COpenSession openSession = null;
        private CCloseSession closeSession = null;
        private CLogin login = null;
        private CLogout logout = null;
        private CFindObjectsInit findObjectsInit = null;
        private CFindObjects findObjects = null;
        private CFindObjectsFinal findObjectsFinal = null;
        private CGetAttributeValue getAttributeValue = null;
        private CGetTokenInfo getTokenInfo = null;
        private CSignInit signInit = null;
        private CSign sign = null;
        private CVerifyInit verifyInit = null;
        private CVerify verify = null;
        private CEncryptInit encryptInit = null;
        private CEncrypt encrypt = null;
        private CDecryptInit decryptInit = null;
        private CDecrypt decrypt = null;
        private CSignEncryptUpdate signEncryptUpdate = null;
        private CDecryptVerifyUpdate decryptVerifyUpdate = null;
        private CGenerateKey generateKey = null;
        private CGenerateKeyPair generateKeyPair = null;
        private CWrapKey wrapKey = null;
        private CUnwrapKey unwrapKey = null;
        private CDestroyObject destroyObject = null;
        private CWaitForSlotEvent waitForSlotEvent = null;
        /// <summary>
        /// LoadLibraryFunctions clears this when a load fails, so CheckDllPath then rejects calls
        /// until w gets a path that loads.
        /// </summary>
        private string dllPath = "";
        /// <summary>
        /// Saved by a successful v; f passes it to WtJ.L, and L hands it to each WtW it builds.
        /// Reset empties it.
        /// </summary>
        private string pin = "";
        private IntPtr module = IntPtr.Zero;
        private bool loggedIn = false;
        /// <summary>
        /// Handle from C_OpenSession; H closes it only when it is nonzero, and v and P set it back
        /// to zero after closing.
        /// </summary>
        private IntPtr session = IntPtr.Zero;
        /// <summary>
        /// A value of -1 means no slot is chosen. k maps any negative argument to it, and v refuses
        /// to open a session while slotId equals it.
        /// </summary>
        private static readonly IntPtr NoSlot = new IntPtr(-1);
        private IntPtr slotId = NoSlot;
        /// <summary>
        /// Passed to C_Login; in PKCS#11, 1 is CKU_USER, the normal user.
        /// </summary>
        private IntPtr userType = new IntPtr(1);
        /// <summary>
        /// Mechanism type used by Z, set through H(Int32); Reset puts it back to 1, which is
        /// CKM_RSA_PKCS in PKCS#11.
        /// </summary>
        private Int32 mechanism = 1;
        private byte[] selectedKeyId = WpJ.h;
        private int keyLength = -1;
        /// <summary>
        /// Z sends this as the mechanism parameter; when it has no bytes, CreateMechanism passes a
        /// null parameter with length zero.
        /// </summary>
        private byte[] algorithmParameter = WpJ.h;
        /// <summary>
        /// Input for Z, set through X(byte[]); its length goes to C_Sign as a native-size integer.
        /// </summary>
        private byte[] dataToSign = WpJ.h;
        /// <summary>
        /// Z clears this before it signs, so after a failed Z, X() returns WpJ.h and not an older
        /// signature.
        /// </summary>
        private byte[] signature = WpJ.h;
        /// <summary>
        /// Index into certificates of the entry whose private key Z uses; -1 means none. aW sets it
        /// to 0 when it finds the stored key pair.
        /// </summary>
        private int currentKey = -1;
        /// <summary>
        /// Non-null only while the slot monitor runs, which is what f() reports.
        /// </summary>
        private Thread monitorThread = null;
        /// <summary>
        /// L(false) sets this, MonitorSlots checks it before each wait, and L resets it after Join
        /// so the monitor can be started again.
        /// </summary>
        private bool stopMonitor = false;
        /// <summary>
        /// Filled by L, ah and aW; Reset (and so k and P) and H clear it.
        /// </summary>
        private WQQ certificates = new WQQ();
        /// <summary>
        /// Slot ids from the last b call, in the library's order; ah walks this list.
        /// </summary>
        private WQQ slots = new WQQ();
        private CBu listener = null;

        /// <summary>
        /// A callback that is not a CBu leaves listener null, and the event methods n, aC, Yh and J
        /// then do nothing.
        /// </summary>
        public CBC(object callback, object owner)
            : base(owner)
        {
            if (callback is CBu)
            {
                listener = (CBu)callback;
            }
        }
        /// <summary>
        /// dllPath must be set first because LoadLibraryFunctions reads it. A path for which CKW.eZ
        /// is true only tears down the current library and loads nothing.
        /// </summary>
        public void w(string path)
        {
            dllPath = path;
            LoadLibraryFunctions();
        }
        /// <summary>
        /// Reset runs first because it also sets slotId to NoSlot. Choosing a slot therefore drops
        /// the login flag, pin, mechanism, signature and certificate list. For example, k(-5)
        /// leaves slotId at NoSlot, while k(3) stores IntPtr 3.
        /// </summary>
        public void k(int slot)
        {
            Reset();
            slotId = slot < 0 ? NoSlot : new IntPtr(slot);
        }
        public void X(byte[] data)
        {
            dataToSign = data;
        }
        public byte[] X()
        {
            byte[] result = signature;
            return result;
        }
        /// <summary>
        /// Call this after k and after v, since the Reset inside k and P puts the mechanism back to
        /// 1.
        /// </summary>
        public void H(Int32 value)
        {
            mechanism = value;
        }
        /// <summary>
        /// True from a successful v until P, k or H resets it.
        /// </summary>
        public bool y()
        {
            bool result = loggedIn;
            return result;
        }
        /// <summary>
        /// Asking for the state that already holds returns at once, so starting twice creates no
        /// second thread. Starting needs a library path because MonitorSlots calls waitForSlotEvent
        /// and getSlotList.
        /// </summary>
        public void L(bool monitor)
        {
            if (monitor == f())
            {
                return;
            }
            if (monitor)
            {
                CheckDllPath();
                monitorThread = new Thread(MonitorSlots);
                // As a background thread it does not keep the process alive if the monitor is
                // never stopped.
                monitorThread.IsBackground = true;
                monitorThread.Start();
            }
            else
            {
                stopMonitor = true;
                // The wait ends once MonitorSlots sees the flag; when no event is pending, the
                // thread sleeps 200 ms per round, so stopping takes about that long plus one call
                // into the library.
                monitorThread.Join();
                stopMonitor = false;
                monitorThread = null;
            }
        }
        public bool f()
        {
            bool result = monitorThread == null ? false : true;
            return result;
        }
        public WQQ w()
        {
            WQQ result = certificates;
            return result;
        }
        public void H()
        {
            // The slot monitor is stopped first, because that thread keeps calling into the
            // library.
            L(false);
            // Dropping these delegates means that calls through them after H fail until w loads a
            // library again.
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
            loggedIn = false;
            slotId = NoSlot;
            userType = new IntPtr(1);
            certificates.Clear();
            dataToSign = WpJ.h;
            signature = WpJ.h;
            selectedKeyId = WpJ.h;
            currentKey = -1;
            // closeSession and finalize are still bound here, so they run before FreeLibrary
            // unloads their code. Each is set to null after its call so that a second H skips it.
            if (session != IntPtr.Zero && closeSession != null)
            {
                closeSession(session);
            }
            closeSession = null;
            session = IntPtr.Zero;
            if (finalize != null)
            {
                finalize(IntPtr.Zero);
            }
            finalize = null;
            if (module != IntPtr.Zero)
            {
                try
                {
                    FreeLibrary(module);
                }
                catch (Exception) { }
            }
            module = IntPtr.Zero;
        }
        /// <summary>
        /// Handles three settings; any other setting name goes to the base class. When setting.U()
        /// is true, the current value is returned as text (byte arrays through CKW.ly, KeyLength
        /// through ToString). Otherwise, setting.y() is parsed with CKW.lv, or setting.f() is used
        /// for KeyLength, the value is stored, and an empty string is returned.
        /// </summary>
        protected internal override string et(CKh setting)
        {
            string result;
            if (setting.G("AlgorithmParameter"))
            {
                if (setting.U())
                {
                    result = CKW.ly(algorithmParameter);
                    return result;
                }
                algorithmParameter = CKW.lv(setting.y());
            }
            else if (setting.G("KeyId"))
            {
                if (setting.U())
                {
                    result = CKW.ly(selectedKeyId);
                    return result;
                }
                selectedKeyId = CKW.lv(setting.y());
            }
            else if (setting.G("KeyLength"))
            {
                if (setting.U())
                {
                    result = keyLength.ToString();
                    return result;
                }
                keyLength = setting.f();
            }
            else
            {
                result = base.et(setting);
                return result;
            }
            result = "";
            return result;
        }
        /// <summary>
        /// Needs a loaded library and a slot chosen with k. A second call while logged in returns
        /// without opening another session.
        /// </summary>
        public void v(string userPin)
        {
            CheckDllPath();
            if (loggedIn)
            {
                return;
            }
            if (NoSlot == slotId)
            {
                throw new CBa(202, "Please set the slot id first");
            }
            // Flags value 6 sets the serial-session and read/write bits of C_OpenSession. The
            // session handle is written into the field before login is tried; a failed login
            // closes it again.
            Int32 i = openSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref session);
            CheckResult(i, "C_OpenSession");
            // A return of 256 (0x100, CKR_USER_ALREADY_LOGGED_IN in CheckResult's table) counts as
            // success. Any other nonzero code closes the new session and throws through
            // CheckResult.
            i = login(session, userType, userPin, new IntPtr(userPin.Length));
            if (i != 0 && i != 256)
            {
                closeSession(session);
                session = IntPtr.Zero;
                CheckResult(i, "C_Login");
            }
            // The flag and the pin are set only after login succeeds, so a failed v leaves y()
            // false.
            loggedIn = true;
            pin = userPin;
        }
        /// <summary>
        /// Logs out, closes the session, then calls Reset. Reset also puts slotId back to NoSlot,
        /// so k must be called again before the next v.
        /// </summary>
        public void P()
        {
            CheckDllPath();
            if (!loggedIn)
            {
                throw new CBa(202, "Please login first");
            }
            Int32 i = logout(session);
            CheckResult(i, "C_Logout");
            i = closeSession(session);
            CheckResult(i, "C_CloseSession");
            session = IntPtr.Zero;
            Reset();
        }
        /// <summary>
        /// Rebuilds slots from scratch and raises n once for each slot that has a token, with that
        /// slot's text fields trimmed of spaces.
        /// </summary>
        public void b()
        {
            CheckDllPath();
            slots.Clear();
            IntPtr count = IntPtr.Zero;
            UInt32[] slotIdList = null;
            // The count comes from the list of all slots, but the buffer is filled from the
            // token-present list, which can be shorter; count is updated by the second call, and
            // the loop uses that updated count.
            Int32 j = getSlotList(false, null, ref count);
            CheckResult(j, "C_GetSlotList");
            Int32 s = (Int32)count;
            slotIdList = new UInt32[s];
            j = getSlotList(true, slotIdList, ref count);
            CheckResult(j, "C_GetSlotList");
            // s is the count of all slots, so this error means the library reports no slots at
            // all. When slots exist but none has a token, the second call sets count to 0 and the
            // loop does not run.
            if (s <= 0)
            {
                throw new CBa(900, "Cannot connect to token, verify a token is present.");
            }
            for (Int32 n = 0; n < (Int32)count; n++)
            {
                IntPtr sInfo = IntPtr.Zero;
                try
                {
                    // The buffer holds one CkSlotInfo; it is freed in the finally block even when
                    // C_GetSlotInfo throws and stops the whole listing.
                    sInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
                    j = getSlotInfo(new IntPtr((long)slotIdList[n]), sInfo);
                    CheckResult(j, "C_GetSlotInfo");
                    CkTokenInfo tInfo = new CkTokenInfo();
                    // A token-info failure is ignored: tInfo keeps its default, its arrays stay
                    // null, and label, model and serial become empty strings below.
                    try
                    {
                        tInfo = ReadTokenInfo((Int32)slotIdList[n]);
                    }
                    catch (Exception) { }
                    CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(sInfo, typeof(CkSlotInfo));
                    string description = CKW.Z(CKW.lZ(slotInfo.SlotDescription), new char[] { ' ' });
                    string manufacturer = CKW.Z(CKW.lZ(slotInfo.ManufacturerId), new char[] { ' ' });
                    long flags = slotInfo.Flags;
                    string label = tInfo.Label == null ? "" : CKW.Z(CKW.lZ(tInfo.Label), new char[] { ' ' });
                    string model = tInfo.Model == null ? "" : CKW.Z(CKW.lZ(tInfo.Model), new char[] { ' ' });
                    string serial = tInfo.SerialNumber == null ? "" : CKW.Z(CKW.lZ(tInfo.SerialNumber), new char[] { ' ' });
                    // For example, flags 0x7 has bit 2 set and gives true, while 0x5 gives false.
                    bool removable = ((flags & 2) == 0) ? false : true;
                    // The listener hears about the slot before it is added to slots, so an
                    // exception thrown by the listener leaves it out of the list.
                    this.n((Int32)slotIdList[n], description, manufacturer, removable, label, model, serial);
                    slots.Add((Int32)slotIdList[n]);
                }
                finally
                {
                    if (sInfo != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(sInfo);
                    }
                }
            }
        }
        /// <summary>
        /// Makes two searches in the logged-in session. First it finds secret keys, which are only
        /// reported through J. Then it finds public keys: each one with a CKA_ID becomes a WtW
        /// entry in certificates and is reported through J with that entry's index.
        /// </summary>
        public void L()
        {
            CheckDllPath();
            if (!loggedIn)
            {
                throw new CBa(202, "Please login first.");
            }
            certificates.Clear();
            CBC.CkAttribute[] tmpls = null;
            try
            {
                // Template: CKA_CLASS (0) = CKO_SECRET_KEY (4), as a 4-byte integer in machine
                // byte order, and CKA_TOKEN (1) = true, as the single byte 1. Both buffers are
                // freed in the outer finally.
                CBC.CkAttribute tmpl0 = CreateAttribute(0, BitConverter.GetBytes(4)), tmpl1 = CreateAttribute(1, new byte[] { 1 });
                CBC.CkAttribute[] keyTmpls = new CBC.CkAttribute[2] { tmpl0, tmpl1 };
                tmpls = keyTmpls;
                UInt64[] handles = FindObjectHandles(tmpls);
                // In PKCS#11 these are CKA_CLASS, CKA_KEY_TYPE, CKA_ID, CKA_LABEL and CKA_VALUE.
                // The indexes used below (1 for the key type, 2 for the id, and so on) depend on
                // this order.
                int[] attrTypes = new int[] { 0, 256, 258, 3, 17 };
                for (Int32 n = 0; n < handles.Length; n++)
                {
                    CBC.CkAttribute[] phy = null;
                    try
                    {
                        phy = GetAttributes(handles[n], attrTypes);
                        // Only the first 4 bytes of CKA_KEY_TYPE are read, as an int.
                        Int32 type = Marshal.ReadInt32(phy[1].Value);
                        byte[] keyId = new byte[phy[2].ValueLen];
                        Marshal.Copy(phy[2].Value, keyId, 0, phy[2].ValueLen);
                        byte[] keyLabel = new byte[phy[3].ValueLen];
                        Marshal.Copy(phy[3].Value, keyLabel, 0, phy[3].ValueLen);
                        // A sensitive CKA_VALUE comes back from GetAttributes with length 0, so
                        // keyValue is empty and the key is still reported.
                        byte[] keyValue = new byte[Math.Max(phy[4].ValueLen, 0)];
                        Marshal.Copy(phy[4].Value, keyValue, 0, keyValue.Length);
                        // The index -1 tells the listener that no certificate entry belongs to
                        // this key.
                        J(keyId, CKW.lZ(keyLabel), keyValue, "SecretKey", type, -1);
                    }
                    finally
                    {
                        if (phy != null)
                        {
                            FreeAttributes(phy);
                        }
                    }
                }
            }
            finally
            {
                if (tmpls != null)
                {
                    FreeAttributes(tmpls);
                }
            }
            CBC.CkAttribute[] pubTmpls = null;
            try
            {
                // Same template shape as above, with CKA_CLASS = CKO_PUBLIC_KEY (2).
                CBC.CkAttribute tmpl0 = CreateAttribute(0, BitConverter.GetBytes(2)), tmpl1 = CreateAttribute(1, new byte[] { 1 });
                CBC.CkAttribute[] keyTmpls = new CBC.CkAttribute[2] { tmpl0, tmpl1 };
                pubTmpls = keyTmpls;
                UInt64[] handles = FindObjectHandles(pubTmpls);
                // CKA_CLASS, CKA_KEY_TYPE, CKA_ID and CKA_LABEL; index 2 is the id that links the
                // public key to its certificate and private key.
                int[] attrTypes = new int[] { 0, 256, 258, 3 };
                for (Int32 n = 0; n < handles.Length; n++)
                {
                    CBC.CkAttribute[] phy = null;
                    try
                    {
                        phy = GetAttributes(handles[n], attrTypes);
                        // A public key without an id cannot be matched to a private key or a
                        // certificate, so it gets no entry; the continue still runs the finally
                        // that frees phy.
                        if (phy[2].ValueLen <= 0)
                        {
                            continue;
                        }
                        Int32 type = Marshal.ReadInt32(phy[1].Value);
                        byte[] keyId = new byte[phy[2].ValueLen];
                        Marshal.Copy(phy[2].Value, keyId, 0, phy[2].ValueLen);
                        byte[] pkName = new byte[phy[3].ValueLen];
                        Marshal.Copy(phy[3].Value, pkName, 0, phy[3].ValueLen);
                        string name = CKW.lZ(pkName);

                        // A certificate with the same id is preferred; otherwise the PEM is built
                        // from the public key itself, and it is an empty string if neither works.
                        string pk = GetKeyPem(keyId);
                        Hashtable tbl = new Hashtable();
                        CKu.R(tbl, "PKCS11_PUBLIC_KEY_PEM", pk);
                        CKu.R(tbl, "PKCS11_CERT_NAME", name);
                        CKu.R(tbl, "PKCS11_KEY_ID", keyId);
                        // FindKeyHandle returns 0 when no private key shares the id, and
                        // GetPrivateKeyHandle then refuses to sign with this entry.
                        CKu.R(tbl, "PKCS11_PRIVATE_KEY_HANDLE", FindKeyHandle(keyId, true));
                        CKu.R(tbl, "PKCS11_PUBLIC_KEY_HANDLE", handles[n]);
                        // f(tbl) also passes the dll path, slot id, and slot and token details
                        // into tbl before returning the WtJ.L string that goes into the WtW.
                        WtW certID = new WtW(22, f(tbl), pin, "*");
                        certificates.Add(certID);

                        // The index is the entry just added, so the listener can refer back to
                        // certificates with it.
                        J(keyId, name, CKW.ec(pk), "PublicKey", type, certificates.Count - 1);
                    }
                    finally
                    {
                        if (phy != null)
                        {
                            FreeAttributes(phy);
                        }
                    }
                }
            }
            finally
            {
                if (pubTmpls != null)
                {
                    FreeAttributes(pubTmpls);
                }
            }
        }
        /// <summary>
        /// Collects keys from every slot with a token, using one pin. It tears down and reloads the
        /// library, then for each slot selects it, logs in, lists keys and logs out. At the end,
        /// certificates holds the collected set instead of a single slot's entries.
        /// </summary>
        public void ah(string path, string userPin)
        {
            H();
            WQQ ak = new WQQ();
            w(path);
            b();
            for (Int32 n = 0; n < slots.c(); n++)
            {
                try
                {
                    k((int)slots.n(n));
                    v(userPin);
                    L();
                    // Gathered here while certificates still holds this slot's entries, since both
                    // P in the finally block and k for the next slot run Reset, which clears the
                    // list.
                    ak.G(certificates);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Logging out here keeps the next iteration's v from returning early because
                    // of the previous slot's login.
                    if (y())
                    {
                        try
                        {
                            P();
                        }
                        catch (Exception) { }
                    }
                }
            }
            certificates = ak;
        }
        /// <summary>
        /// Records in store the dll path and slot id, plus slot and token details: description,
        /// manufacturer, versions, label, model and serial. It then passes the table to WtJ with
        /// the saved pin and returns the string from wj.L. Needs a loaded library, because it
        /// queries the current slot.
        /// </summary>
        public string f(Hashtable store)
        {
            CKu.R(store, "PKCS11_DLL_PATH", dllPath);
            CKu.R(store, "PKCS11_SLOT_ID", (Int32)slotId);
            IntPtr info = IntPtr.Zero;
            try
            {
                info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
                CheckResult(getSlotInfo(slotId, info), "C_GetSlotInfo");
                CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(info, typeof(CkSlotInfo));
                CkTokenInfo tokenInfo = new CkTokenInfo();
                try
                {
                    tokenInfo = ReadTokenInfo((Int32)slotId);
                }
                catch (Exception) { }
                CKu.R(store, "PKCS11_SLOT_DESC", slotInfo.SlotDescription);
                CKu.R(store, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
                CKu.R(store, "PKCS11_HARDWARE_VERSION", new byte[2] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
                CKu.R(store, "PKCS11_FIRMWARE_VERSION", new byte[2] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
                CKu.R(store, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
                CKu.R(store, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
                CKu.R(store, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
                CKu.R(store, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
            }
            finally
            {
                if (info != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(info);
                }
            }
            WtJ wj = new WtJ();
            wj.F = store;
            string result = wj.L(pin);
            return result;
        }
        /// <summary>
        /// Reverses f. It loads the stored library, selects the stored slot and logs in, then
        /// rejects the table if the slot, the token or the public key PEM differ from what the
        /// token reports now. Only then does it rebuild a single certificate entry and set
        /// currentKey to 0. Every failure inside, including the checks' own CBa, is rethrown as one
        /// CBa 202 with a message that starts "Failed to load certificate:".
        /// </summary>
        public void aW(Hashtable store, string userPin)
        {
            IntPtr info = IntPtr.Zero;
            try
            {
                w((string)CKu.n(store, "PKCS11_DLL_PATH"));
                k((int)CKu.n(store, "PKCS11_SLOT_ID"));
                v(userPin);
                info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
                CheckResult(getSlotInfo(slotId, info), "C_GetSlotInfo");
                CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(info, typeof(CkSlotInfo));
                CkTokenInfo tokenInfo = new CkTokenInfo();
                try
                {
                    // A token-info failure leaves null arrays, so the token check below can
                    // compare the stored values against nulls.
                    tokenInfo = ReadTokenInfo((Int32)slotId);
                }
                catch (Exception) { }
                // The versions are compared as two-byte arrays built the same way f built them, so
                // the stored and current layouts match.
                if (
                        !CKW.U(slotInfo.SlotDescription, (byte[])CKu.n(store, "PKCS11_SLOT_DESC")) ||
                        !CKW.U(slotInfo.ManufacturerId, (byte[])CKu.n(store, "PKCS11_MANUFACTURER_ID")) ||
                        !CKW.U(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])CKu.n(store, "PKCS11_HARDWARE_VERSION")) ||
                        !CKW.U(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])CKu.n(store, "PKCS11_FIRMWARE_VERSION"))
                    )
                {
                    throw new CBa(202, "Slot is not consistent");
                }
                if (
                        !CKW.U(tokenInfo.Label, (byte[])CKu.n(store, "PKCS11_TOKEN_LABEL")) ||
                        !CKW.U(tokenInfo.ManufacturerId, (byte[])CKu.n(store, "PKCS11_TOKEN_MANUFACTURER_ID")) ||
                        !CKW.U(tokenInfo.Model, (byte[])CKu.n(store, "PKCS11_TOKEN_MODEL")) ||
                        !CKW.U(tokenInfo.SerialNumber, (byte[])CKu.n(store, "PKCS11_SERIAL_NUMBER"))
                    )
                {
                    throw new CBa(202, "Token is not consistent");
                }
                byte[] keyId = (byte[])CKu.n(store, "PKCS11_KEY_ID");
                string pk = (string)CKu.n(store, "PKCS11_PUBLIC_KEY_PEM");
                // GetKeyPem follows the same certificate-first rule that L used, so a token whose
                // certificate was added or removed since the table was made fails this check.
                string normalizedPK = GetKeyPem(keyId);
                if (!pk.Equals(normalizedPK))
                {
                    throw new CBa(202, "Invalid PKCS#11 certificate store");
                }
                currentKey = -1;
                // Element 0 receives the public key handle and element 1 the private one; either
                // is 0 when not found.
                UInt64[] publicAndPrivate = new UInt64[2];
                FindKeyPair(keyId, publicAndPrivate);
                if (publicAndPrivate[0] != 0)
                {
                    certificates.Clear();
                    // The handles found in this session replace the stored ones before f(store)
                    // builds the new WtW, so the entry and the table agree.
                    CKu.R(store, "PKCS11_PUBLIC_KEY_HANDLE", publicAndPrivate[0]);
                    CKu.R(store, "PKCS11_PRIVATE_KEY_HANDLE", publicAndPrivate[1]);
                    WtW certID = new WtW(22, f(store), userPin, "*");
                    certificates.Add(certID);
                    currentKey = 0;
                }
                // currentKey is still -1 here only when no public key with the stored id exists.
                if (currentKey < 0)
                {
                    throw new CBa(202, "No matched found");
                }
            }
            catch (Exception e)
            {
                throw new CBa(202, "Failed to load certificate: " + CBa.R(e));
            }
            finally
            {
                if (info != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(info);
                }
            }
        }
        /// <summary>
        /// certificate.OL() must be true; the table from certificate.X() and the pin from
        /// certificate.v() go to aW.
        /// </summary>
        public void s(WtW certificate)
        {
            if (!certificate.OL())
            {
                throw new CBa(202, "Cannot load a non-PKCS#11 certificate");
            }
            aW(certificate.X(), certificate.v());
        }
        /// <summary>
        /// Needs a loaded library, a login, and a selected key, which aW sets. The mechanism comes
        /// from H(Int32), its parameter from the AlgorithmParameter setting, and the data from
        /// X(byte[]). On success, the signature is stored for X().
        /// </summary>
        public void Z()
        {
            CheckDllPath();
            if (!loggedIn)
            {
                throw new CBa(202, "Please login first.");
            }
            if (currentKey < 0)
            {
                throw new CBa(202, "No key is selected for the sign operation");
            }
            signature = WpJ.h;
            // GetPrivateKeyHandle throws when currentKey is past the end of certificates or when
            // its entry has no private key handle.
            IntPtr hKey = new IntPtr((long)GetPrivateKeyHandle(currentKey));
            CBC.CkMechanism mech = new CBC.CkMechanism();
            IntPtr si = IntPtr.Zero, so = IntPtr.Zero;
            try
            {
                mech = CreateMechanism(mechanism, algorithmParameter);
                si = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkMechanism)));
                // The mechanism is copied to unmanaged memory because C_SignInit takes a pointer
                // to it.
                Marshal.StructureToPtr(mech, si, false);
                Int32 i = signInit(session, si, hKey);
                CheckResult(i, "C_SignInit");
                // C_Sign is called twice: first with a null buffer to learn the length, then with
                // a buffer of that size. In PKCS#11, the length query does not end the operation,
                // so the second call completes the same C_SignInit. For example, a 2048-bit RSA
                // key reports 256, and 256 bytes are allocated.
                IntPtr signatureLength = IntPtr.Zero;
                i = sign(session, dataToSign, new IntPtr(dataToSign.Length), IntPtr.Zero, ref signatureLength);
                CheckResult(i, "C_Sign");
                so = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(byte)) * (int)signatureLength);
                i = sign(session, dataToSign, new IntPtr(dataToSign.Length), so, ref signatureLength);
                CheckResult(i, "C_Sign");
                signature = new byte[(int)signatureLength];
                Marshal.Copy(so, signature, 0, (int)signatureLength);
            }
            finally
            {
                if (mech.Parameter != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mech.Parameter);
                }
                if (si != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(si);
                }
                if (so != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(so);
                }
            }
        }
        /// <summary>
        /// Raised by b for each slot it lists; forwarded to listener.Y when a listener is set.
        /// </summary>
        public void n(Int32 slot, string description, string manufacturer, bool removable, string label, string model, string serial)
        {
            if (listener != null)
            {
                listener.Y(slot, description, manufacturer, removable, label, model, serial);
            }
        }
        /// <summary>
        /// Raised from the monitor thread, so the listener runs on that thread; state 0 means a
        /// token is present and 1 means it is not.
        /// </summary>
        public void aC(Int32 slot, Int32 state)
        {
            if (listener != null)
            {
                listener.y(slot, state);
            }
        }
        public override void Yh(Int32 code, string message)
        {
            if (listener != null)
            {
                listener.a(code, message);
            }
        }
        /// <summary>
        /// Raised by L for each key it lists; index is -1 for secret keys, or the certificates
        /// position for public keys.
        /// </summary>
        public void J(byte[] keyId, string label, byte[] value, string kind, Int32 keyType, Int32 index)
        {
            if (listener != null)
            {
                listener.a(keyId, label, value, kind, keyType, index);
            }
        }
        /// <summary>
        /// Callers catch and ignore its exceptions, so a slot without a readable token still gets
        /// listed, with empty token fields.
        /// </summary>
        private CBC.CkTokenInfo ReadTokenInfo(Int32 slot)
        {
            CBC.CkTokenInfo tInfo = new CBC.CkTokenInfo();
            IntPtr info = IntPtr.Zero;
            try
            {
                info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkTokenInfo)));
                // The slot number is widened to a native-size integer, as C_GetTokenInfo expects.
                Int32 i = getTokenInfo(new IntPtr(slot), info);
                CheckResult(i, "C_GetTokenInfo");
                tInfo = (CkTokenInfo)Marshal.PtrToStructure(info, typeof(CkTokenInfo));
            }
            finally
            {
                if (info != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(info);
                }
            }
            return tInfo;
        }
        /// <summary>
        /// Only explicit disposal tears down the session and library; a finalizer-driven call with
        /// disposing false leaves them alone.
        /// </summary>
        public override void eN(bool disposing)
        {
            if (disposing)
            {
                H();
            }
        }
        /// <summary>
        /// Polls the library without blocking. A return of 8 (CKR_NO_EVENT) sleeps 200 ms, a return
        /// of 0 reports the changed slot, and any other code loops straight back to the next call.
        /// </summary>
        private void MonitorSlots()
        {
            UInt32 c = 0;
            while (!stopMonitor)
            {
                Int32 i = waitForSlotEvent(new IntPtr(1), ref c, IntPtr.Zero);
                if (i == 8)
                {
                    Thread.Sleep(200);
                }
                else if (i == 0)
                {
                    IntPtr num = IntPtr.Zero;
                    // The first call counts all slots and sizes the buffer; the second lists only
                    // slots with a token and updates num to that shorter count.
                    getSlotList(false, null, ref num);
                    // A library with no slots gives nothing to compare, so the event is dropped.
                    if (num == IntPtr.Zero)
                    {
                        continue;
                    }
                    UInt32[] idlist = new UInt32[(Int32)num];
                    getSlotList(true, idlist, ref num);
                    bool present = false;
                    for (Int32 n = 0; n < (Int32)num; n++)
                    {
                        if (idlist[n] == c)
                        {
                            present = true;
                            break;
                        }
                    }
                    // For example, an event on slot 2 with token list {0, 2} gives aC(2, 0); after
                    // the token is pulled, the list {0} gives aC(2, 1).
                    aC((Int32)c, present ? 0 : 1);
                }
            }
        }
        /// <summary>
        /// A missing export throws CBa 202 naming the function, and LoadLibraryFunctions turns that
        /// into a failed load.
        /// </summary>
        private T LoadFunction<T>(string name) where T : class
        {
            IntPtr ptr = GetProcAddress(module, name);
            if (ptr == IntPtr.Zero)
            {
                throw new CBa(202, "Invalid library: Cannot load " + name + " function.");
            }
            return Marshal.GetDelegateForFunctionPointer(ptr, typeof(T)) as T;
        }
        /// <summary>
        /// Tears down any current library first, so at most one module is loaded. It then resolves
        /// every listed C_ export and calls C_Initialize with null arguments. Any failure frees the
        /// new module and clears dllPath.
        /// </summary>
        private void LoadLibraryFunctions()
        {
            // H runs before the path check, so a path for which CKW.eZ is true unloads the
            // previous library and leaves nothing loaded.
            H();
            if (CKW.eZ(dllPath))
            {
                return;
            }
            try
            {
                module = LoadLibrary(dllPath);
                if (module == IntPtr.Zero)
                {
                    throw new CBa(0, "Failed to load library.");
                }
                initialize = LoadFunction<CInitialize>("C_Initialize");
                finalize = LoadFunction<CFinalize>("C_Finalize");
                getSlotList = LoadFunction<CGetSlotList>("C_GetSlotList");
                getSlotInfo = LoadFunction<CGetSlotInfo>("C_GetSlotInfo");
                openSession = LoadFunction<COpenSession>("C_OpenSession");
                closeSession = LoadFunction<CCloseSession>("C_CloseSession");
                login = LoadFunction<CLogin>("C_Login");
                logout = LoadFunction<CLogout>("C_Logout");
                findObjectsInit = LoadFunction<CFindObjectsInit>("C_FindObjectsInit");
                findObjects = LoadFunction<CFindObjects>("C_FindObjects");
                findObjectsFinal = LoadFunction<CFindObjectsFinal>("C_FindObjectsFinal");
                getAttributeValue = LoadFunction<CGetAttributeValue>("C_GetAttributeValue");
                getTokenInfo = LoadFunction<CGetTokenInfo>("C_GetTokenInfo");
                signInit = LoadFunction<CSignInit>("C_SignInit");
                sign = LoadFunction<CSign>("C_Sign");
                verifyInit = LoadFunction<CVerifyInit>("C_VerifyInit");
                verify = LoadFunction<CVerify>("C_Verify");
                encryptInit = LoadFunction<CEncryptInit>("C_EncryptInit");
                encrypt = LoadFunction<CEncrypt>("C_Encrypt");
                decryptInit = LoadFunction<CDecryptInit>("C_DecryptInit");
                decrypt = LoadFunction<CDecrypt>("C_Decrypt");
                signEncryptUpdate = LoadFunction<CSignEncryptUpdate>("C_SignEncryptUpdate");
                decryptVerifyUpdate = LoadFunction<CDecryptVerifyUpdate>("C_DecryptVerifyUpdate");
                generateKey = LoadFunction<CGenerateKey>("C_GenerateKey");
                generateKeyPair = LoadFunction<CGenerateKeyPair>("C_GenerateKeyPair");
                wrapKey = LoadFunction<CWrapKey>("C_WrapKey");
                unwrapKey = LoadFunction<CUnwrapKey>("C_UnwrapKey");
                destroyObject = LoadFunction<CDestroyObject>("C_DestroyObject");
                waitForSlotEvent = LoadFunction<CWaitForSlotEvent>("C_WaitForSlotEvent");
                // 401 (0x191, CKR_CRYPTOKI_ALREADY_INITIALIZED in CheckResult's table) is accepted
                // because it means the library was already initialized in this process and is
                // usable.
                int k = initialize(IntPtr.Zero);
                if (k != 0 && k != 401)
                {
                    throw new CBa(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + k);
                }
            }
            catch (Exception ex)
            {
                // finalize is set to null so that a later H does not call C_Finalize on a library
                // that failed to load; dllPath is cleared so that CheckDllPath rejects further
                // calls.
                dllPath = "";
                finalize = null;
                if (module != IntPtr.Zero)
                {
                    FreeLibrary(module);
                    module = IntPtr.Zero;
                }
                throw new CBa(ex);
            }
        }
        /// <summary>
        /// Throws CBa 202 when CKW.eZ reports true for dllPath; public entry points call it first.
        /// </summary>
        private void CheckDllPath()
        {
            if (CKW.eZ(dllPath))
            {
                throw new CBa(202, "Please set DllPath first.");
            }
        }
        /// <summary>
        /// Returns only on 0 (CKR_OK). Any other code throws CBa 900 with the function name and the
        /// code's PKCS#11 name and hex value, for example "Failed to call function C_Login:
        /// CKR_PIN_INCORRECT(0x000000A0)".
        /// </summary>
        private void CheckResult(int code, string function)
        {
            string ak = "Failed to call function " + function + ": ";
            switch (code)
            {
                case 0x00000000:
                    return;
                case 0x00000001:
                    ak += "CKR_CANCEL(0x00000001)";
                    break;
                case 0x00000002:
                    ak += "CKR_HOST_MEMORY(0x00000002)";
                    break;
                case 0x00000003:
                    ak += "CKR_SLOT_ID_INVALID(0x00000003)";
                    break;
                case 0x00000005:
                    ak += "CKR_GENERAL_ERROR(0x00000005)";
                    break;
                case 0x00000006:
                    ak += "CKR_FUNCTION_FAILED(0x00000006)";
                    break;
                case 0x00000007:
                    ak += "CKR_ARGUMENTS_BAD(0x00000007)";
                    break;
                case 0x00000008:
                    ak += "CKR_NO_EVENT(0x00000008)";
                    break;
                case 0x00000009:
                    ak += "CKR_NEED_TO_CREATE_THREADS(0x00000009)";
                    break;
                case 0x0000000A:
                    ak += "CKR_CANT_LOCK(0x0000000A)";
                    break;
                case 0x00000010:
                    ak += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)";
                    break;
                case 0x00000011:
                    ak += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)";
                    break;
                case 0x00000012:
                    ak += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)";
                    break;
                case 0x00000013:
                    ak += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)";
                    break;
                case 0x00000020:
                    ak += "CKR_DATA_INVALID(0x00000020)";
                    break;
                case 0x00000021:
                    ak += "CKR_DATA_LEN_RANGE(0x00000021)";
                    break;
                case 0x00000030:
                    ak += "CKR_DEVICE_ERROR(0x00000030)";
                    break;
                case 0x00000031:
                    ak += "CKR_DEVICE_MEMORY(0x00000031)";
                    break;
                case 0x00000032:
                    ak += "CKR_DEVICE_REMOVED(0x00000032)";
                    break;
                case 0x00000040:
                    ak += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)";
                    break;
                case 0x00000041:
                    ak += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)";
                    break;
                case 0x00000050:
                    ak += "CKR_FUNCTION_CANCELED(0x00000050)";
                    break;
                case 0x00000051:
                    ak += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)";
                    break;
                case 0x00000054:
                    ak += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)";
                    break;
                case 0x00000060:
                    ak += "CKR_KEY_HANDLE_INVALID(0x00000060)";
                    break;
                case 0x00000062:
                    ak += "CKR_KEY_SIZE_RANGE(0x00000062)";
                    break;
                case 0x00000063:
                    ak += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)";
                    break;
                case 0x00000064:
                    ak += "CKR_KEY_NOT_NEEDED(0x00000064)";
                    break;
                case 0x00000065:
                    ak += "CKR_KEY_CHANGED(0x00000065)";
                    break;
                case 0x00000066:
                    ak += "CKR_KEY_NEEDED(0x00000066)";
                    break;
                case 0x00000067:
                    ak += "CKR_KEY_INDIGESTIBLE(0x00000067)";
                    break;
                case 0x00000068:
                    ak += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)";
                    break;
                case 0x00000069:
                    ak += "CKR_KEY_NOT_WRAPPABLE(0x00000069)";
                    break;
                case 0x0000006A:
                    ak += "CKR_KEY_UNEXTRACTABLE(0x0000006A)";
                    break;
                case 0x00000070:
                    ak += "CKR_MECHANISM_INVALID(0x00000070)";
                    break;
                case 0x00000071:
                    ak += "CKR_MECHANISM_PARAM_INVALID(0x00000071)";
                    break;
                case 0x00000082:
                    ak += "CKR_OBJECT_HANDLE_INVALID(0x00000082)";
                    break;
                case 0x00000090:
                    ak += "CKR_OPERATION_ACTIVE(0x00000090)";
                    break;
                case 0x00000091:
                    ak += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)";
                    break;
                case 0x000000A0:
                    ak += "CKR_PIN_INCORRECT(0x000000A0)";
                    break;
                case 0x000000A1:
                    ak += "CKR_PIN_INVALID(0x000000A1)";
                    break;
                case 0x000000A2:
                    ak += "CKR_PIN_LEN_RANGE(0x000000A2)";
                    break;
                case 0x000000A3:
                    ak += "CKR_PIN_EXPIRED(0x000000A3)";
                    break;
                case 0x000000A4:
                    ak += "CKR_PIN_LOCKED(0x000000A4)";
                    break;
                case 0x000000B0:
                    ak += "CKR_SESSION_CLOSED(0x000000B0)";
                    break;
                case 0x000000B1:
                    ak += "CKR_SESSION_COUNT(0x000000B1)";
                    break;
                case 0x000000B3:
                    ak += "CKR_SESSION_HANDLE_INVALID(0x000000B3)";
                    break;
                case 0x000000B4:
                    ak += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)";
                    break;
                case 0x000000B5:
                    ak += "CKR_SESSION_READ_ONLY(0x000000B5)";
                    break;
                case 0x000000B6:
                    ak += "CKR_SESSION_EXISTS(0x000000B6)";
                    break;
                case 0x000000B7:
                    ak += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)";
                    break;
                case 0x000000B8:
                    ak += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)";
                    break;
                case 0x000000C0:
                    ak += "CKR_SIGNATURE_INVALID(0x000000C0)";
                    break;
                case 0x000000C1:
                    ak += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)";
                    break;
                case 0x000000D0:
                    ak += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)";
                    break;
                case 0x000000D1:
                    ak += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)";
                    break;
                case 0x000000E0:
                    ak += "CKR_TOKEN_NOT_PRESENT(0x000000E0)";
                    break;
                case 0x000000E1:
                    ak += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)";
                    break;
                case 0x000000E2:
                    ak += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)";
                    break;
                case 0x000000F0:
                    ak += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)";
                    break;
                case 0x000000F1:
                    ak += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)";
                    break;
                case 0x000000F2:
                    ak += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)";
                    break;
                case 0x00000100:
                    ak += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)";
                    break;
                case 0x00000101:
                    ak += "CKR_USER_NOT_LOGGED_IN(0x00000101)";
                    break;
                case 0x00000102:
                    ak += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)";
                    break;
                case 0x00000103:
                    ak += "CKR_USER_TYPE_INVALID(0x00000103)";
                    break;
                case 0x00000104:
                    ak += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)";
                    break;
                case 0x00000105:
                    ak += "CKR_USER_TOO_MANY_TYPES(0x00000105)";
                    break;
                case 0x00000110:
                    ak += "CKR_WRAPPED_KEY_INVALID(0x00000110)";
                    break;
                case 0x00000112:
                    ak += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)";
                    break;
                case 0x00000113:
                    ak += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)";
                    break;
                case 0x00000114:
                    ak += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)";
                    break;
                case 0x00000115:
                    ak += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)";
                    break;
                case 0x00000120:
                    ak += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)";
                    break;
                case 0x00000121:
                    ak += "CKR_RANDOM_NO_RNG(0x00000121)";
                    break;
                case 0x00000130:
                    ak += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)";
                    break;
                case 0x00000150:
                    ak += "CKR_BUFFER_TOO_SMALL(0x00000150)";
                    break;
                case 0x00000160:
                    ak += "CKR_SAVED_STATE_INVALID(0x00000160)";
                    break;
                case 0x00000170:
                    ak += "CKR_INFORMATION_SENSITIVE(0x00000170)";
                    break;
                case 0x00000180:
                    ak += "CKR_STATE_UNSAVEABLE(0x00000180)";
                    break;
                case 0x00000190:
                    ak += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)";
                    break;
                case 0x00000191:
                    ak += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)";
                    break;
                case 0x000001A0:
                    ak += "CKR_MUTEX_BAD(0x000001A0)";
                    break;
                case 0x000001A1:
                    ak += "CKR_MUTEX_NOT_LOCKED(0x000001A1)";
                    break;
                case 0x000001B0:
                    ak += "CKR_NEW_PIN_MODE(0x000001B0)";
                    break;
                case 0x000001B1:
                    ak += "CKR_NEXT_OTP(0x000001B1)";
                    break;
                case 0x00000200:
                    ak += "CKR_FUNCTION_REJECTED(0x00000200)";
                    break;
                // Codes not in the table, vendor or standard, take this label; for example 0x2A
                // gives "CKR_VENDOR_DEFINED(0x0000002A)".
                default:
                    ak += "CKR_VENDOR_DEFINED(0x" + code.ToString("X8") + ")";
                    break;
            }
            throw new CBa(900, ak);
        }
        /// <summary>
        /// Touches only managed state. The session handle, the library and the delegates are left
        /// as they are, so callers that hold a session close it themselves, as P does before
        /// calling this.
        /// </summary>
        private void Reset()
        {
            pin = "";
            loggedIn = false;
            currentKey = -1;
            slotId = NoSlot;
            mechanism = 1;
            selectedKeyId = WpJ.h;
            keyLength = -1;
            algorithmParameter = WpJ.h;
            dataToSign = WpJ.h;
            signature = WpJ.h;
            certificates.Clear();
        }
        /// <summary>
        /// Copies value into a new unmanaged buffer that the caller must release with
        /// FreeAttributes. A null or empty value gives a null pointer with length 0, which is how
        /// GetAttributes asks the library for lengths only.
        /// </summary>
        private CBC.CkAttribute CreateAttribute(int type, byte[] value)
        {
            CBC.CkAttribute tmpl = new CBC.CkAttribute();
            tmpl.Type = type;
            if (value != null && value.Length > 0)
            {
                tmpl.ValueLen = value.Length;
                tmpl.Value = Marshal.AllocHGlobal(value.Length);
                Marshal.Copy(value, 0, tmpl.Value, value.Length);
            }
            else
            {
                tmpl.ValueLen = 0;
                tmpl.Value = IntPtr.Zero;
            }
            return tmpl;
        }
        /// <summary>
        /// Lays the entries out back to back in one block; for example, three 16-byte entries take
        /// 48 bytes, with entry n at start + 16n. Only the pointers are written, so the Value
        /// buffers stay owned by the managed array, and the caller frees the block alone.
        /// </summary>
        private IntPtr ToNativeArray(CBC.CkAttribute[] attributes)
        {
            IntPtr list = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CBC.CkAttribute)) * attributes.Length);
            long start = list.ToInt64();
            for (Int32 n = 0; n < attributes.Length; ++n)
            {
                IntPtr item = new IntPtr(start + n * Marshal.SizeOf(typeof(CBC.CkAttribute)));
                Marshal.StructureToPtr(attributes[n], item, false);
            }
            return list;
        }
        /// <summary>
        /// Setting Value to zero in the array element means a second call skips entries that were
        /// already freed.
        /// </summary>
        private void FreeAttributes(CBC.CkAttribute[] attributes)
        {
            for (Int32 n = 0; n < attributes.Length; ++n)
            {
                if (attributes[n].Value != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(attributes[n].Value);
                }
                attributes[n].Value = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Reads count entries back with the same stride as ToNativeArray, picking up the lengths
        /// and pointers the library wrote.
        /// </summary>
        private CBC.CkAttribute[] FromNativeArray(IntPtr list, Int32 count)
        {
            CBC.CkAttribute[] result = new CBC.CkAttribute[count];
            long start = list.ToInt64();
            for (Int32 n = 0; n < count; ++n)
            {
                IntPtr item = new IntPtr(start + n * Marshal.SizeOf(typeof(CBC.CkAttribute)));
                result[n] = (CBC.CkAttribute)Marshal.PtrToStructure(item, typeof(CBC.CkAttribute));
            }
            return result;
        }

        /// <summary>
        /// Uses the two-call pattern of C_GetAttributeValue. The first call, with null buffers,
        /// returns each length; the second, with buffers of those sizes, fills them. The returned
        /// entries own the buffers, so the caller must pass them to FreeAttributes.
        /// </summary>
        private CBC.CkAttribute[] GetAttributes(UInt64 handle, Int32[] types)
        {
            IntPtr list = IntPtr.Zero;
            CBC.CkAttribute[] attributes = null;
            try
            {
                attributes = new CBC.CkAttribute[types.Length];
                for (Int32 n = 0; n < attributes.Length; n++)
                {
                    attributes[n] = CreateAttribute(types[n], null);
                }
                IntPtr obj = new IntPtr((long)handle);
                IntPtr count = new IntPtr(attributes.Length);
                list = ToNativeArray(attributes);
                Int32 i = getAttributeValue(session, obj, list, count);
                // 17 is CKR_ATTRIBUTE_SENSITIVE: the other attributes are still returned, and a
                // sensitive one reports an unavailable (negative) length, read as empty.
                if (i != 17)
                {
                    CheckResult(i, "C_GetAttributeValue");
                }
                CBC.CkAttribute[] existing = FromNativeArray(list, attributes.Length);
                for (Int32 n = 0; n < attributes.Length; n++)
                {
                    // A negative length, for example -1 for a sensitive CKA_VALUE, is clamped to
                    // 0, so that attribute ends up as an empty buffer.
                    attributes[n].ValueLen = Math.Max(existing[n].ValueLen, 0);
                    attributes[n].Value = Marshal.AllocHGlobal(attributes[n].ValueLen);
                }
                // The first native block is freed and rebuilt because its entries still carry the
                // null pointers from the length query.
                Marshal.FreeHGlobal(list);
                list = IntPtr.Zero;
                list = ToNativeArray(attributes);
                i = getAttributeValue(session, obj, list, count);
                if (i != 17)
                {
                    CheckResult(i, "C_GetAttributeValue");
                }
                // The entries read back keep the lengths the library wrote on the second call,
                // which can be smaller than the buffers allocated.
                attributes = FromNativeArray(list, attributes.Length);
            }
            finally
            {
                if (list != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(list);
                    list = IntPtr.Zero;
                }
            }
            return attributes;
        }
        /// <summary>
        /// Copies parameter into unmanaged memory that the caller must free; an empty or null
        /// parameter gives a null pointer and zero length.
        /// </summary>
        private CBC.CkMechanism CreateMechanism(Int32 type, byte[] parameter)
        {
            CBC.CkMechanism result = new CBC.CkMechanism();
            result.Mechanism = new IntPtr(type);
            if (parameter != null && parameter.Length > 0)
            {
                result.Parameter = Marshal.AllocHGlobal(parameter.Length);
                Marshal.Copy(parameter, 0, result.Parameter, parameter.Length);
                result.ParameterLen = new IntPtr(parameter.Length);
            }
            else
            {
                result.Parameter = IntPtr.Zero;
                result.ParameterLen = IntPtr.Zero;
            }
            return result;
        }
        /// <summary>
        /// Runs one object search in the current session and returns every handle that matches
        /// template. The template's Value buffers stay owned by the caller.
        /// </summary>
        private UInt64[] FindObjectHandles(CBC.CkAttribute[] template)
        {
            List<UInt64> handles = new List<UInt64>();
            IntPtr list = IntPtr.Zero;
            Int32 n = 0;
            try
            {
                list = ToNativeArray(template);
                n = findObjectsInit(session, list, new IntPtr(template.Length));
                // The native block is freed before the CheckResult that may throw, so a failed
                // C_FindObjectsInit leaks nothing.
                CheckResult(n, "C_FindObjectsInit");
            }
            finally
            {
                if (list != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(list);
                    list = IntPtr.Zero;
                }
            }
            // Handles are fetched one at a time through a one-element array with maxCount 1.
            IntPtr[] found = new IntPtr[] { IntPtr.Zero };
            IntPtr foundCount = IntPtr.Zero;
            IntPtr maxCount = new IntPtr(1);
            while (true)
            {
                n = findObjects(session, found, maxCount, ref foundCount);
                // The loop ends when C_FindObjects returns anything other than 0 or returns a
                // count other than 1. Its code is not passed to CheckResult, so a failing call
                // just ends the list with the handles gathered so far.
                if (!(n == 0 && (long)foundCount == 1))
                {
                    break;
                }
                handles.Add((UInt64)found[0].ToInt64());
            }
            // C_FindObjectsFinal ends the search so that the session can start the next one.
            n = findObjectsFinal(session);
            CheckResult(n, "C_FindObjectsFinal");
            return handles.ToArray();
        }
        /// <summary>
        /// Looks for a certificate whose CKA_ID equals keyId and returns text built from the first
        /// match's CKA_VALUE. It returns "" when no certificate matches.
        /// </summary>
        private string FindCertificatePem(byte[] keyId)
        {
            CBC.CkAttribute[] tmpls = null;
            try
            {
                // Template: CKA_CLASS = CKO_CERTIFICATE (1), CKA_TOKEN = true, and CKA_ID (258) =
                // keyId.
                CBC.CkAttribute cit = CreateAttribute(0, BitConverter.GetBytes(1)), sit = CreateAttribute(1, new byte[] { 1 }), vt = CreateAttribute(258, keyId);
                CBC.CkAttribute[] certTmpls = new CBC.CkAttribute[3] { cit, sit, vt };
                tmpls = certTmpls;
                UInt64[] handles = FindObjectHandles(tmpls);
                if (handles.Length > 0)
                {
                    int[] attrTypes = new int[] { 17 };
                    CBC.CkAttribute[] phy = null;
                    try
                    {
                        phy = GetAttributes(handles[0], attrTypes);
                        byte[] certValue = new byte[phy[0].ValueLen];
                        Marshal.Copy(phy[0].Value, certValue, 0, certValue.Length);
                        // The certificate bytes and the label "CERTIFICATE" go to CKW.T, and its
                        // result goes through CKW.lZ; the finally blocks still free both attribute
                        // sets after this return.
                        return CKW.lZ(CKW.T(certValue, "CERTIFICATE"));
                    }
                    finally
                    {
                        if (phy != null)
                        {
                            FreeAttributes(phy);
                        }
                    }
                }
            }
            finally
            {
                if (tmpls != null)
                {
                    FreeAttributes(tmpls);
                }
            }
            return "";
        }
        /// <summary>
        /// Returns "" when no public key with this id exists; otherwise GetPublicKeyPem reads the
        /// key type itself, because -1 is passed.
        /// </summary>
        private string FindPublicKeyPem(byte[] keyId)
        {
            UInt64 x = FindKeyHandle(keyId, false);
            if (x == 0)
            {
                return "";
            }
            return GetPublicKeyPem(x, -1);
        }
        /// <summary>
        /// Searches for an object with class CKO_PRIVATE_KEY (3) or CKO_PUBLIC_KEY (2), on the
        /// token, with CKA_ID equal to keyId. It returns the first handle, or 0 when none matches.
        /// </summary>
        private UInt64 FindKeyHandle(byte[] keyId, bool privateKey)
        {
            CBC.CkAttribute[] tmpls = null;
            try
            {
                CBC.CkAttribute ct, pkt, it;
                ct = CreateAttribute(0, BitConverter.GetBytes(privateKey ? 3 : 2));
                pkt = CreateAttribute(1, new byte[] { 1 });
                it = CreateAttribute(258, keyId);
                CBC.CkAttribute[] tmpl = new CBC.CkAttribute[3] { ct, pkt, it };
                tmpls = tmpl;
                UInt64[] handles = FindObjectHandles(tmpls);
                return (UInt64)(handles.Length > 0 ? handles[0] : 0);
            }
            finally
            {
                if (tmpls != null)
                {
                    FreeAttributes(tmpls);
                }
            }
        }
        /// <summary>
        /// Builds a PEM string from a public key object. A negative keyType makes it read
        /// CKA_KEY_TYPE first. Type 0 (CKK_RSA) and type 3 (CKK_EC) are handled; any other type
        /// returns "".
        /// </summary>
        private string GetPublicKeyPem(UInt64 handle, Int32 keyType)
        {
            int[] attrTypes = null;
            CBC.CkAttribute[] phy = null;
            if (keyType < 0)
            {
                try
                {
                    attrTypes = new int[] { 256 };
                    phy = GetAttributes(handle, attrTypes);
                    keyType = Marshal.ReadInt32(phy[0].Value);
                }
                finally
                {
                    if (phy != null)
                    {
                        FreeAttributes(phy);
                    }
                }
            }
            if (keyType == 0)
            {
                // CKA_MODULUS and CKA_PUBLIC_EXPONENT fill the RSAParameters, which go through
                // WrS.DP and then to WtC.cv.
                attrTypes = new int[2] { 288, 290 };
                CBC.CkAttribute[] attrs = null;
                try
                {
                    attrs = GetAttributes(handle, attrTypes);
                    RSAParameters pk = new RSAParameters();
                    pk.Modulus = new byte[attrs[0].ValueLen];
                    Marshal.Copy(attrs[0].Value, pk.Modulus, 0, pk.Modulus.Length);
                    pk.Exponent = new byte[attrs[1].ValueLen];
                    Marshal.Copy(attrs[1].Value, pk.Exponent, 0, pk.Exponent.Length);
                    WrS.DP(ref pk);
                    return WtC.cv(pk);
                }
                finally
                {
                    if (attrs != null)
                    {
                        FreeAttributes(attrs);
                    }
                }
            }
            if (keyType == 3)
            {
                // CKA_EC_PARAMS (384) and CKA_EC_POINT (385), read together in one GetAttributes
                // call.
                attrTypes = new int[] { 384, 385 };
                CBC.CkAttribute[] attrs = null;
                WrK pk = new WrK();
                try
                {
                    attrs = GetAttributes(handle, attrTypes);
                    byte[] data = new byte[attrs[0].ValueLen];
                    Marshal.Copy(attrs[0].Value, data, 0, data.Length);
                    WQN ds = new WQN(data);
                    ds.fl();
                    // The parameter bytes are handled in two ways: when ds.i() gives 0x30, they go
                    // through WtC.wR and Wte.H into pk.dea; otherwise, ds.li() goes to pk.P.
                    if (ds.i() == 0x30)
                    {
                        WpC pm = WtC.wR(ds.lM());
                        pk.dea = Wte.H(pm);
                    }
                    else
                    {
                        pk.P(ds.li());
                    }
                    // The point bytes get a fresh reader, and ds.lM() goes to pk.U before WtC.cN
                    // builds the text.
                    data = new byte[attrs[1].ValueLen];
                    Marshal.Copy(attrs[1].Value, data, 0, data.Length);
                    ds = new WQN(data);
                    ds.fl();
                    pk.U(ds.lM());
                    return WtC.cN(pk, true);
                }
                finally
                {
                    if (attrs != null)
                    {
                        FreeAttributes(attrs);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Returns "" for a null or empty id without searching. Otherwise, a certificate PEM is
        /// preferred, and the public key PEM is the fallback.
        /// </summary>
        private string GetKeyPem(byte[] keyId)
        {
            if (keyId == null || keyId.Length == 0)
            {
                return "";
            }
            string pem = FindCertificatePem(keyId);
            if (!CKW.eZ(pem))
            {
                return pem;
            }
            return FindPublicKeyPem(keyId);
        }
        /// <summary>
        /// Does nothing unless handles has exactly two elements; then element 0 gets the public key
        /// handle and element 1 the private one, with 0 for either one that is not found.
        /// </summary>
        private void FindKeyPair(byte[] keyId, UInt64[] handles)
        {
            if (handles == null || handles.Length != 2)
            {
                return;
            }
            handles[0] = FindKeyHandle(keyId, false);
            handles[1] = FindKeyHandle(keyId, true);
        }
        /// <summary>
        /// index is checked only against the upper bound; Z guarantees it is not negative. A zero
        /// handle means L or aW found no private key with the entry's id, so signing is refused.
        /// </summary>
        private UInt64 GetPrivateKeyHandle(Int32 index)
        {
            WtW ak;
            UInt64 handle;
            if (index >= certificates.c())
            {
                throw new CBa(202, "CurrentKey is out of the Certificate's boundary");
            }
            ak = (WtW)certificates.n(index);
            handle = (UInt64)CKu.n(ak.X(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (handle == 0)
            {
                throw new CBa(202, "No private key is available for the current key");
            }
            return handle;
        }

    }
}
