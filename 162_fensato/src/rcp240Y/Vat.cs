/*
 * Wraps a PKCS#11 module loaded at run time: LoadModule binds the module's C_ functions to
 * delegates, and the public methods use them in a fixed order: set the module path, enumerate or
 * select a slot, log in, read keys and certificates, sign with the selected key, then log out.
 * State shared across calls lives in fields: the library handle and delegates, one session handle
 * with its logged-in flag and PIN, the selected slot and key index, the data to sign and the last
 * signature, and the certificate list. Each certificate found on a token is stored, together with
 * the slot's and token's identifying fields, in a property table encoded by Ftq. A later call can
 * decode that table, confirm that the slot, token and certificate still match, and sign with the
 * key. An optional background thread polls for slot events and reports them to the listener and to
 * slotEvent, while native memory for templates, mechanisms and buffers is allocated per call and
 * freed in finally blocks.
 */
using rcp240Y;
using System;
using System.Runtime.InteropServices;

namespace rcp240Y
{
    /// <summary>
    /// One instance drives one loaded module, with one session and one selection held in the fields
    /// below. Most public methods need the earlier steps, loading the module, selecting a slot and
    /// logging in, to have already run on the same instance.
    /// </summary>
    sealed class Vat : Fld
    {
        /// <summary>
        /// Win32 loader calls: LoadModule loads the module and looks up each C_ entry point by
        /// name, and V frees the module again.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
        static internal extern IntPtr LoadLibrary(string fileName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        static internal extern Boolean FreeLibrary(IntPtr module);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
        static internal extern IntPtr GetProcAddress(IntPtr module, string procName);

        /// <summary>
        /// Attribute type codes from the PKCS#11 standard; they fill the Type field of CkAttribute
        /// in search templates and in GetAttributes requests.
        /// </summary>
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
        /// Object class values; each is turned into a four-byte array with BitConverter.GetBytes
        /// and sent as the CKA_CLASS value of a search template.
        /// </summary>
        private const int CKO_CERTIFICATE = 1;
        private const int CKO_PUBLIC_KEY = 2;
        private const int CKO_PRIVATE_KEY = 3;
        private const int CKO_SECRET_KEY = 4;

        /// <summary>
        /// Key type values compared with the integer read from CKA_KEY_TYPE in ExportPublicKey; any
        /// other key type produces an empty result there.
        /// </summary>
        private const int CKK_RSA = 0;
        private const int CKK_EC = 3;

        /// <summary>
        /// DER tag of an ASN.1 SEQUENCE, used in ExportPublicKey to tell apart the two forms
        /// CKA_EC_PARAMS can take.
        /// </summary>
        private const int ASN1_SEQUENCE = 0x30;

        /// <summary>
        /// State codes passed to L; only SlotEventPresent makes the event argument report a token
        /// as present.
        /// </summary>
        private const int SlotEventPresent = 0;
        private const int SlotEventAbsent = 1;

        /// <summary>
        /// Handler invoked by L with a VaO built from the slot and state. It runs on whichever
        /// thread calls L, which is the monitor thread for events found by MonitorSlots.
        /// </summary>
        private EventHandler<VaO> slotEvent;

        /// <summary>
        /// Delegates bound to the module's exports by LoadModule; they stay null until a module
        /// loads, and V clears them before the library is freed.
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
        /// Module path; empty means no module is loaded, which CheckDllPath turns into an
        /// exception. LoadModule resets it to empty when loading fails, so a non-empty value means
        /// the last load succeeded.
        /// </summary>
        private string dllPath = "";
        /// <summary>
        /// PIN of the current login, set by b only after C_Login succeeds and handed to Ftq and FtR
        /// when certificate entries are encoded; ResetSession clears it.
        /// </summary>
        private string currentPin = "";

        /// <summary>
        /// Module handle returned by LoadLibrary; IntPtr.Zero while nothing is loaded.
        /// </summary>
        private IntPtr libraryHandle = IntPtr.Zero;
        /// <summary>
        /// Marker for no selected slot: b refuses to open a session while slotId holds it, and
        /// V(int) stores it for any negative id.
        /// </summary>
        private static readonly IntPtr InvalidSlotId = new IntPtr(-1);
        private Boolean loggedIn = false;
        /// <summary>
        /// Handle of the single open session, or IntPtr.Zero; b fills it through C_OpenSession, and
        /// O and V close it.
        /// </summary>
        private IntPtr sessionHandle = IntPtr.Zero;

        private IntPtr slotId = InvalidSlotId;
        /// <summary>
        /// User type passed to C_Login; 1 is CKU_USER in PKCS#11, the normal user rather than the
        /// security officer.
        /// </summary>
        private IntPtr userType = new IntPtr(1);

        /// <summary>
        /// Mechanism R passes to C_SignInit, set by E and reset to 1 by ResetSession; in PKCS#11,
        /// mechanism 1 is CKM_RSA_PKCS.
        /// </summary>
        private int mechanismType = 1;
        /// <summary>
        /// Key settings exposed by name through ti as KeyId, KeyLength and AlgorithmParameter;
        /// algorithmParameter becomes the mechanism parameter in R.
        /// </summary>
        private byte[] keyId = Flw.M;
        private int keyLength = -1;
        private byte[] algorithmParameter = Flw.M;

        /// <summary>
        /// Input set by n and output read by L for R. R reassigns signature before signing, so a
        /// failed call does not leave the previous signature in place.
        /// </summary>
        private byte[] dataToSign = Flw.M;
        private byte[] signature = Flw.M;
        /// <summary>
        /// Index into certificates of the key R signs with; -1 means no key is selected, and only
        /// u(Hashtable, String) sets it, to 0.
        /// </summary>
        private int currentKey = -1;

        /// <summary>
        /// Background thread running MonitorSlots; a non-null value is what X reports as monitoring
        /// being on.
        /// </summary>
        private System.Threading.Thread monitorThread = null;

        /// <summary>
        /// Set by Y(false) to end the MonitorSlots loop, and cleared again once the thread has been
        /// joined.
        /// </summary>
        private Boolean stopMonitor = false;
        /// <summary>
        /// Certificate entries for the current token. W fills it, q(string, string, string)
        /// replaces the object, u(Hashtable, String) leaves a single entry, and ResetSession clears
        /// it.
        /// </summary>
        private Ftl certificates = new Ftl();

        /// <summary>
        /// Slots found by the most recent u() call, rebuilt from scratch on each call.
        /// </summary>
        private System.Collections.Generic.List<VaX> slots = new System.Collections.Generic.List<VaX>();
        /// <summary>
        /// Receiver of slot, error and object notifications. It stays null when the owner given to
        /// the constructor is not a Vai, and d, L, A and G then skip it.
        /// </summary>
        private Vai listener = null;


        /// <summary>
        /// The owner only matters when it is a Vai; parent goes to the Fld base constructor.
        /// </summary>
        public Vat(object owner, object parent)
            : base(parent)
        {
            if (owner is Vai)
            {
                listener = (Vai)owner;
            }
        }

        /// <summary>
        /// Setting the path always reloads the module. LoadModule first tears down any previous
        /// module and session, and on failure leaves dllPath empty.
        /// </summary>
        public void u(String path)
        {
            dllPath = path;
            LoadModule();
        }

        public String F()
        {
            String result = dllPath;
            return result;
        }

        /// <summary>
        /// Selecting a slot discards the login state, key selection and certificate list through
        /// ResetSession. ResetSession also resets slotId, so the new value is assigned afterwards.
        /// Any negative id leaves no slot selected.
        /// </summary>
        public void V(int id)
        {
            ResetSession();
            slotId = id < 0 ? InvalidSlotId : new IntPtr(id);
        }

        /// <summary>
        /// The array is kept by reference, not copied, so later changes by the caller reach R.
        /// </summary>
        public void n(byte[] data)
        {
            dataToSign = data;
        }

        public byte[] L()
        {
            byte[] result = signature;
            return result;
        }

        public void E(int mechanism)
        {
            mechanismType = mechanism;
        }

        public Boolean q()
        {
            Boolean result = loggedIn;
            return result;
        }

        /// <summary>
        /// Starts or stops the monitor thread; asking for the state already in effect, as X reports
        /// it, does nothing. Starting requires a loaded module because the thread calls the
        /// module's functions.
        /// </summary>
        public void Y(Boolean enable)
        {
            if (enable == X()) return;

            if(enable)
            {
                CheckDllPath();
                monitorThread = new System.Threading.Thread(this.MonitorSlots);
                // A background thread does not keep the process alive if monitoring is never
                // stopped.
                monitorThread.IsBackground = true;
                monitorThread.Start();
            }
            else
            {
                // Join blocks until the loop sees the flag, which can take one 200 ms sleep plus
                // one non-blocking C_WaitForSlotEvent call. The flag is then cleared so a later
                // start runs normally.
                stopMonitor = true;
                monitorThread.Join();
                stopMonitor = false;
                monitorThread = null;
            }
        }

        /// <summary>
        /// Monitoring counts as on from Y(true) until the thread has been joined in Y(false).
        /// </summary>
        public Boolean X()
        {
            Boolean result = monitorThread != null;
            return result;
        }

        /// <summary>
        /// Returns the live list, which the next u() call clears and refills.
        /// </summary>
        public System.Collections.Generic.List<VaX> I()
        {
            System.Collections.Generic.List<VaX> result = slots;
            return result;
        }

        /// <summary>
        /// Returns the current list object. q(string, string, string) replaces it with a new one,
        /// so a reference taken earlier no longer follows later changes.
        /// </summary>
        public Ftl S()
        {
            Ftl result = certificates;
            return result;
        }

        /// <summary>
        /// Full teardown: stops monitoring, drops the bound functions, clears the login and
        /// selection state, closes any open session and frees the library. LoadModule calls it
        /// before every load, and tH calls it on dispose.
        /// </summary>
        public void V()
        {
            // Stopping first waits for the monitor loop to finish its current poll before its
            // function pointers and the library go away.
            Y(false);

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

            // Login and selection fields are reset inline here rather than through ResetSession;
            // slotId returns to InvalidSlotId and userType to CKU_USER.
            loggedIn = false;

            slotId = InvalidSlotId;
            userType = new IntPtr(1);

            certificates.Clear();

            dataToSign = Flw.M;
            signature = Flw.M;

            keyId = Flw.M;
            currentKey = -1;

            // closeSession is kept until this point so that the session can still be closed. The
            // null check covers a teardown when no module was ever loaded.
            if (sessionHandle != IntPtr.Zero && closeSession != null)
            {
                closeSession(sessionHandle);
            }
            sessionHandle = IntPtr.Zero;
            closeSession = null;

            finalize = null;

            // Errors from FreeLibrary are ignored so the teardown always ends with a cleared
            // handle.
            if (libraryHandle != IntPtr.Zero)
            {
                try
                {
                    FreeLibrary(libraryHandle);
                }
                catch (Exception)
                {

                }
            }

            libraryHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Gives access to the three key settings by name. For each setting, when obj.q() is true
        /// the current value comes back as a string. Otherwise the value taken from obj is stored
        /// and an empty string is returned. Any other name goes to the base class.
        /// </summary>
        protected internal override string ti(eaG obj)
        {
            if(obj.X("AlgorithmParameter"))
            {
                if (obj.q())
                {
                    return eaC.DKA(algorithmParameter);
                }
                else
                {
                    algorithmParameter = eaC.DKm(obj.E());
                }
            }
            else if (obj.X("KeyId"))
            {
                if (obj.q())
                {
                    return eaC.DKA(keyId);
                }
                else
                {
                    keyId = eaC.DKm(obj.E());
                }
            }
            else if (obj.X("KeyLength"))
            {
                if (obj.q())
                {
                    // While no length has been set this yields "-1".
                    return "" + keyLength;
                }
                else
                {
                    keyLength = obj.u();
                }
            }
            else
            {
                return base.ti(obj);
            }

            return "";
        }

        /// <summary>
        /// Logs in on the selected slot by opening a session and then calling C_Login with the PIN.
        /// A call made while already logged in returns at once without checking the PIN. The slot
        /// must be chosen with V(int) first.
        /// </summary>
        public void b(string userPin)
        {
            CheckDllPath();

            if (loggedIn) return;

            if (slotId == InvalidSlotId)
            {
                throw new Vaw(202, "Please set the slot id first");
            }

            // The flags 6 | 4 evaluate to 6, which in PKCS#11 is CKF_RW_SESSION (2) together with
            // CKF_SERIAL_SESSION (4); no notify callback is passed.
            int result = openSession(slotId, new IntPtr(6 | 4), IntPtr.Zero, null, ref sessionHandle);
            CheckResult(result, "C_OpenSession");

            // The PIN length passed is its character count, wrapped in an IntPtr.
            result = login(sessionHandle, userType, userPin, new IntPtr(userPin.Length));

            // 0x100 is CKR_USER_ALREADY_LOGGED_IN and counts as success. Any other failure closes
            // the new session and clears its handle before CheckResult throws, so no session stays
            // open.
            if (result != 0 && result != 0x100)
            {
                closeSession(sessionHandle);
                sessionHandle = IntPtr.Zero;
                CheckResult(result, "C_Login");
            }

            // The PIN is kept only after a successful login, for encoding certificate entries
            // later.
            loggedIn = true;
            currentPin = userPin;
        }

        /// <summary>
        /// Logs out and closes the session, then clears the selection through ResetSession,
        /// including slotId; logging in again needs V(int) first.
        /// </summary>
        public void O()
        {
            CheckDllPath();

            if (!loggedIn)
            {
                // already logged out or not logged in before
                throw new Vaw(202, "Please login first");
            }

            // CheckResult throws on failure, so C_CloseSession and the reset only run after a
            // successful C_Logout.
            int result = logout(sessionHandle);
            CheckResult(result, "C_Logout");

            result = closeSession(sessionHandle);
            CheckResult(result, "C_CloseSession");

            sessionHandle = IntPtr.Zero;

            ResetSession();
        }

        /// <summary>
        /// Lists the slots that have a token present and records each one, notifying the listener
        /// through d as it goes. Throws when no such slot exists.
        /// </summary>
        public void u()
        {
            CheckDllPath();

            slots.Clear();

            IntPtr slotCount = IntPtr.Zero;
            uint[] slotIds = null;

            // Two-step list call: the first call uses a null array to learn the count, and the
            // second passes an array of that size. Passing true limits both calls to slots with a
            // token present.
            int result = getSlotList(true, null, ref slotCount);
            CheckResult(result, "C_GetSlotList");

            int count = (int)slotCount;
            slotIds = new uint[count];

            result = getSlotList(true, slotIds, ref slotCount);
            CheckResult(result, "C_GetSlotList");

            // The check comes after both list calls, so an empty list still makes the second call
            // with a zero-length array before the exception.
            if (count <= 0)
            {
                throw new Vaw(900, "Cannot connect to token, verify a token is present.");
            }

            for (int index = 0; index < count; index++)
            {
                IntPtr buffer = IntPtr.Zero;
                try
                {
                    // Each slot gets its own unmanaged CkSlotInfo buffer. It is freed in the
                    // finally even when C_GetSlotInfo fails and CheckResult throws, which ends the
                    // whole enumeration.
                    buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkSlotInfo)));
                    result = getSlotInfo(new IntPtr(slotIds[index]), buffer);
                    CheckResult(result, "C_GetSlotInfo");

                    // Token details are optional. If C_GetTokenInfo fails, the default struct
                    // keeps null arrays, and label, model and serial become empty strings below.
                    CkTokenInfo tokenInfo = new CkTokenInfo();
                    try
                    {
                        tokenInfo = ReadTokenInfo((int)slotIds[index]);
                    }
                    catch (Exception)
                    {

                    }

                    CkSlotInfo slotInfo = (CkSlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(CkSlotInfo));
                    // PKCS#11 fills these fixed-width fields with blank characters; each field is
                    // converted and then passed to eaC.yZ together with the blank.
                    String descr = eaC.yZ(eaC.DKH(slotInfo.SlotDescription), ' ');
                    String mfId = eaC.yZ(eaC.DKH(slotInfo.ManufacturerId), ' ');
                    long flags = slotInfo.Flags;
                    String label = tokenInfo.Label != null ? eaC.yZ(eaC.DKH(tokenInfo.Label), ' ') : "";
                    String model = tokenInfo.Model != null ? eaC.yZ(eaC.DKH(tokenInfo.Model), ' ') : "";
                    String serial = tokenInfo.SerialNumber != null ? eaC.yZ(eaC.DKH(tokenInfo.SerialNumber), ' ') : "";
                    // Bit 0x1 of the slot flags is CKF_TOKEN_PRESENT.
                    Boolean tokenPresent = (flags & 0x1) > 0;

                    // The listener hears about the slot before the slot is added to slots.
                    d((int)slotIds[index], descr, mfId, tokenPresent, label, model, serial);

                    slots.Add(new VaX((int)slotIds[index], descr, mfId, tokenPresent, label, model, serial));
                }
                finally
                {
                    if (buffer != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the token's secret keys and certificates, adding the certificates to certificates
        /// and reporting each object to the listener through G; requires a login. The list is
        /// cleared first, so afterwards it holds only this token's certificates.
        /// </summary>
        public void W()
        {
            CheckDllPath();

            if (!loggedIn)
            {
                throw new Vaw(202, "Please login first.");
            }

            certificates.Clear();

            Vat.CkAttribute[] template = null;

            // check the secret key objects
            Vat.CkAttribute classAttribute;
            Vat.CkAttribute tokenAttribute;
            try
            {
                // The template asks for class CKO_SECRET_KEY with CKA_TOKEN true, so objects that
                // exist only for the session are not returned.
                classAttribute = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_SECRET_KEY));
                tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { 1 }); // TRUE

                template = new Vat.CkAttribute[] { classAttribute, tokenAttribute };
                ulong[] handles = FindObjects(template);
                // The order here fixes the indexes read below: values[1] is the key type,
                // values[2] the id, values[3] the label and values[4] the key value.
                int[] types = new int[] {
                    CKA_CLASS,
                    CKA_KEY_TYPE,
                    CKA_ID,
                    CKA_LABEL,
                    CKA_VALUE
                };

                for (int index = 0; index < handles.Length; index++)
                {
                    Vat.CkAttribute[] values = null;
                    try
                    {
                        values = GetAttributes(handles[index], types);

                        // The first four bytes of CKA_KEY_TYPE are read as an int.
                        int keyType = System.Runtime.InteropServices.Marshal.ReadInt32(values[1].Value);
                        byte[] id = new byte[values[2].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[2].Value, id, 0, values[2].Length);
                        byte[] label = new byte[values[3].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[3].Value, label, 0, values[3].Length);
                        // A key value the token marks sensitive arrives from GetAttributes with
                        // length 0, so value is empty for such keys and nothing fails.
                        byte[] value = new byte[Math.Max(values[4].Length, 0)];
                        System.Runtime.InteropServices.Marshal.Copy(values[4].Value, value, 0, value.Length);

                        // The final -1 tells the listener that this object has no entry in
                        // certificates.
                        G(id, eaC.DKH(label), value, "SecretKey", keyType, -1);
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
                // FreeAttributes releases the class and token values made by CreateAttribute; new
                // ones are created for the certificate search.
                if (template != null)
                {
                    FreeAttributes(template);
                }
            }

            // Cleared so the second finally cannot free the first template again if creating the
            // new attributes throws.
            template = null;

            // check the certificate objects
            try
            {
                classAttribute = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_CERTIFICATE));
                tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { 1 }); // TRUE
                template = new Vat.CkAttribute[] { classAttribute, tokenAttribute };

                ulong[] handles = FindObjects(template);
                // Index layout: values[1] is the certificate type, values[2] the id, values[3] the
                // label, values[4] the subject and values[5] the DER value.
                int[] types = new int[] {
                    CKA_CLASS,
                    CKA_CERTIFICATE_TYPE,
                    CKA_ID,
                    CKA_LABEL,
                    CKA_SUBJECT,
                    CKA_VALUE
                };

                for (int index = 0; index < handles.Length; index++)
                {
                    Vat.CkAttribute[] values = null;
                    try
                    {
                        values = GetAttributes(handles[index], types);
                        // A certificate with no id, label or subject is skipped, since those are
                        // the three values FindKey searches by.
                        if (values[2].Length <= 0 && values[3].Length <= 0 && values[4].Length <= 0)
                        {
                            continue;
                        }

                        int certificateType = System.Runtime.InteropServices.Marshal.ReadInt32(values[1].Value);
                        byte[] id = new byte[values[2].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[2].Value, id, 0, values[2].Length);

                        byte[] labelBytes = new byte[values[3].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[3].Value, labelBytes, 0, values[3].Length);

                        String label = eaC.DKH(labelBytes);

                        byte[] subject = new byte[values[4].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[4].Value, subject, 0, subject.Length);

                        byte[] der = new byte[values[5].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[5].Value, der, 0, der.Length);
                        // The DER bytes are wrapped by eaC.yt under the CERTIFICATE label. This
                        // PEM text is what u(Hashtable, String) later compares with the token's
                        // current certificate.
                        String pem = eaC.DKH(eaC.yt(der, "CERTIFICATE"));

                        // Looks up the private key by id, then subject, then label. The result is
                        // 0 when none matches, and GetPrivateKeyHandle later refuses a 0 handle.
                        ulong privateKey = FindKey(id, subject, labelBytes, true);

                        // These properties, plus the slot and token fields that G(Hashtable) adds,
                        // are what u(Hashtable, String) uses to find and check this key again.
                        System.Collections.Hashtable properties = new System.Collections.Hashtable();
                        eaV.T(properties, "PKCS11_PUBLIC_KEY_PEM", pem);
                        eaV.T(properties, "PKCS11_CERT_NAME", label);
                        eaV.T(properties, "PKCS11_KEY_ID", id);
                        eaV.T(properties, "PKCS11_CERT_SUBJECT", subject);
                        eaV.T(properties, "PKCS11_PRIVATE_KEY_HANDLE", privateKey);
                        // This stores the certificate object's own handle; u(Hashtable, String)
                        // overwrites it with the handle that FindKeyPair finds.
                        eaV.T(properties, "PKCS11_PUBLIC_KEY_HANDLE", handles[index]);

                        // G(properties) also adds PKCS11_DLL_PATH, PKCS11_SLOT_ID and the slot and
                        // token fields to the same table before encoding it with currentPin.
                        FtR certificate = new FtR(20, G(properties), currentPin, "*");
                        certificates.Add(certificate);

                        // The index passed is this entry's position in certificates, and the data
                        // is the PEM text as bytes.
                        G(id, label, eaC.DKU(pem), "PublicKey", certificateType, certificates.Count - 1);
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
                if (template != null)
                {
                    FreeAttributes(template);
                }
            }
        }

        /// <summary>
        /// Collects certificates from every slot with a token, or only from the slot whose number
        /// is given as text, using one PIN for all of them. It loads the module afresh from path
        /// and leaves the session logged out at the end.
        /// </summary>
        public void q(string path, string slot, string userPin)
        {
            // V runs here, and runs again inside LoadModule through u(path), so nothing from an
            // earlier module survives.
            V();

            Ftl allCertificates = new Ftl();

            u(path);

            u();

            // An empty slot string means all slots; int.Parse throws on text that is not a number.
            // Example: slot "2" keeps only entries whose E equals 2.
            int selectedSlot = slot.Length > 0 ? int.Parse(slot) : -1;

            for (int index = 0; index < slots.Count; index++)
            {
                if (slot.Length > 0 && selectedSlot != slots[index].E) continue;

                try
                {
                    // V(int) resets the previous slot's state, so each slot starts without a login
                    // or certificates.
                    V(slots[index].E);

                    b(userPin);

                    W();

                    // The certificates are handed to allCertificates before the finally runs O,
                    // because O clears certificates through ResetSession.
                    allCertificates.R(certificates);
                }
                finally
                {
                    // Logout errors are swallowed so that an error from b or W is the one that
                    // propagates. Such an error also ends the loop, and certificates is then not
                    // replaced with allCertificates.
                    if (q())
                    {
                        try
                        {
                            O();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Reached only when every selected slot succeeded.
            certificates = allCertificates;
        }

        /// <summary>
        /// Adds the module path, slot id and the current slot's and token's identifying fields to
        /// properties, then returns the table encoded by Ftq with currentPin. Needs a loaded module
        /// and a selected slot. The stored fields are what u(Hashtable, String) checks the token
        /// against later.
        /// </summary>
        public string G(System.Collections.Hashtable properties)
        {
            eaV.T(properties, "PKCS11_DLL_PATH", dllPath);
            // (int)slotId is the numeric slot, or -1 while no slot is selected.
            eaV.T(properties, "PKCS11_SLOT_ID", (int)slotId);

            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkSlotInfo)));
                CheckResult(getSlotInfo(slotId, buffer), "C_GetSlotInfo");

                CkSlotInfo slotInfo = (CkSlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(CkSlotInfo));

                CkTokenInfo tokenInfo = new CkTokenInfo();
                try
                {
                    // When the token info cannot be read, the token fields are stored as the
                    // default struct's null arrays.
                    tokenInfo = ReadTokenInfo((int)slotId);
                }
                catch (Exception)
                {
                }

                eaV.T(properties, "PKCS11_SLOT_DESC", slotInfo.SlotDescription);
                eaV.T(properties, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
                // Only the major and minor bytes of each version are stored, as a two-byte array,
                // which is the same form u(Hashtable, String) rebuilds for the comparison.
                eaV.T(properties, "PKCS11_HARDWARE_VERSION", new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
                eaV.T(properties, "PKCS11_FIRMWARE_VERSION", new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
                eaV.T(properties, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
                eaV.T(properties, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
                eaV.T(properties, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
                eaV.T(properties, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }

            Ftq store = new Ftq();
            store.ezl = properties;
            String encoded = store.O(currentPin);

            return encoded;
        }

        /// <summary>
        /// Reloads a key from an encoded entry's properties. It loads the stored module, selects
        /// the stored slot and logs in with userPin. It then checks that slot, token and
        /// certificate still match what was stored, finds the key pair, and makes it the only
        /// certificate with currentKey 0 so R can sign. The session stays logged in on success, and
        /// every failure is rethrown with the "Failed to load certificate" prefix.
        /// </summary>
        public void u(System.Collections.Hashtable properties, String userPin)
        {
            IntPtr buffer = IntPtr.Zero;

            try
            {
                // Loading goes through LoadModule, which runs V and clears all earlier state,
                // certificates included.
                u((String)eaV.q(properties, "PKCS11_DLL_PATH"));

                V((int)eaV.q(properties, "PKCS11_SLOT_ID"));

                // b throws when PKCS11_SLOT_ID is negative, since V(int) then stores
                // InvalidSlotId.
                b(userPin);

                buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkSlotInfo)));
                CheckResult(getSlotInfo(slotId, buffer), "C_GetSlotInfo");

                CkSlotInfo slotInfo = (CkSlotInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(CkSlotInfo));

                CkTokenInfo tokenInfo = new CkTokenInfo();
                try
                {
                    tokenInfo = ReadTokenInfo((int)slotId);
                }
                catch (Exception)
                {

                }

                // Every byte of the slot description, manufacturer id and both versions must equal
                // the stored values; otherwise the slot is treated as a different one.
                if (!eaC.ys(slotInfo.SlotDescription, (byte[])eaV.q(properties, "PKCS11_SLOT_DESC")) ||
                    !eaC.ys(slotInfo.ManufacturerId, (byte[])eaV.q(properties, "PKCS11_MANUFACTURER_ID")) ||
                    !eaC.ys(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])eaV.q(properties, "PKCS11_HARDWARE_VERSION")) ||
                    !eaC.ys(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])eaV.q(properties, "PKCS11_FIRMWARE_VERSION")))
                {
                    throw new Vaw(202, "Slot is not consistent");
                }

                // The same field-by-field comparison is made for the token label, manufacturer id,
                // model and serial number.
                if (!eaC.ys(tokenInfo.Label, (byte[])eaV.q(properties, "PKCS11_TOKEN_LABEL")) ||
                    !eaC.ys(tokenInfo.ManufacturerId, (byte[])eaV.q(properties, "PKCS11_TOKEN_MANUFACTURER_ID")) ||
                    !eaC.ys(tokenInfo.Model, (byte[])eaV.q(properties, "PKCS11_TOKEN_MODEL")) ||
                    !eaC.ys(tokenInfo.SerialNumber, (byte[])eaV.q(properties, "PKCS11_SERIAL_NUMBER")))
                {
                    throw new Vaw(202, "Token is not consistent");
                }

                byte[] id = (byte[])eaV.q(properties, "PKCS11_KEY_ID");
                String name = (String)eaV.q(properties, "PKCS11_CERT_NAME");
                // When eaV.I reports no PKCS11_CERT_SUBJECT entry, an empty array is used for the
                // subject search.
                byte[] subj = eaV.I(properties, "PKCS11_CERT_SUBJECT") ? (byte[])eaV.q(properties, "PKCS11_CERT_SUBJECT") : new byte[0];
                String pubKeyPem = (String)eaV.q(properties, "PKCS11_PUBLIC_KEY_PEM");

                // check the certificate
                String pem = GetPublicKeyPem(id);
                // GetPublicKeyPem returns the certificate PEM for this id when such a certificate
                // exists, and otherwise the PEM of a public key with this id. The stored PEM must
                // equal whichever of these the token now yields.
                if (!pubKeyPem.Equals(pem))
                {
                    throw new Vaw(202, "Invalid PKCS#11 certificate store");
                }

                // find the key pair
                currentKey = -1;
                // FindKeyPair fills handles[0] with the public key and handles[1] with the private
                // key; it would leave an array of any other length untouched.
                ulong[] handles = new ulong[2];
                FindKeyPair(id, subj, eaC.DKU(name), handles);
                // Only a found public key counts as a match. The private handle is stored even
                // when it is 0, and R then fails in GetPrivateKeyHandle.
                if (handles[0] != 0)
                {
                    certificates.Clear();
                    eaV.T(properties, "PKCS11_PUBLIC_KEY_HANDLE", handles[0]);
                    eaV.T(properties, "PKCS11_PRIVATE_KEY_HANDLE", handles[1]);

                    // The rebuilt entry is encoded again with the updated handles, this time with
                    // userPin.
                    FtR certificate = new FtR(20, G(properties), userPin, "*");
                    certificates.Add(certificate);
                    currentKey = 0;
                }

                if (currentKey < 0)
                {
                    throw new Vaw(202, "No matched found");
                }
            }
            catch (Exception exc)
            {
                // Vaw errors raised inside the try, including the consistency errors, are wrapped
                // again here, so callers always see this message form.
                throw new Vaw(202, "Failed to load certificate: " + Vaw.R(exc));
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }
        }

        /// <summary>
        /// Accepts only entries for which certificate.en() is true; the entry's j() and X() values
        /// go to u(Hashtable, String).
        /// </summary>
        public void h(FtR certificate)
        {
            if (!certificate.en())
            {
                throw new Vaw(202, "Cannot load a non-PKCS#11 certificate");
            }

            u(certificate.j(), certificate.X());
        }

        /// <summary>
        /// Signs dataToSign with the private key of the entry at currentKey, using mechanismType
        /// and algorithmParameter, and leaves the result in signature. Requires a login and a
        /// selected key; in this class only u(Hashtable, String) or h selects one.
        /// </summary>
        public void R()
        {
            CheckDllPath();

            if (!loggedIn)
            {
                throw new Vaw(202, "Please login first.");
            }

            if (currentKey < 0)
            {
                throw new Vaw(202, "No key is selected for the sign operation");
            }

            signature = Flw.M;

            // Reads the private key handle stored in the selected entry's properties; this throws
            // when the index is past the end or the handle is 0.
            IntPtr key = new IntPtr((long)GetPrivateKeyHandle(currentKey));

            CkMechanism mechanism = new CkMechanism();
            IntPtr mechanismBuffer = IntPtr.Zero;
            IntPtr signatureBuffer = IntPtr.Zero;

            try
            {
                // The mechanism struct is copied into unmanaged memory because C_SignInit takes a
                // pointer to it. Its Parameter block is allocated separately and freed in the
                // finally.
                mechanism = CreateMechanism(mechanismType, algorithmParameter);
                mechanismBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkMechanism)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(mechanism, mechanismBuffer, false);

                int result = signInit(sessionHandle, mechanismBuffer, key);
                CheckResult(result, "C_SignInit");

                // Two-step C_Sign: a null output pointer asks only for the length, and the second
                // call writes the signature. Example: for a 2048-bit RSA key with CKM_RSA_PKCS the
                // first call reports 256 bytes.
                IntPtr slen = IntPtr.Zero;
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), IntPtr.Zero, ref slen);
                CheckResult(result, "C_Sign");

                signatureBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(byte)) * (int)slen);
                result = sign(sessionHandle, dataToSign, new IntPtr(dataToSign.Length), signatureBuffer, ref slen);
                CheckResult(result, "C_Sign");

                // slen is read after the second call, so the copy uses the length the module
                // reported for the finished signature.
                signature = new byte[(int)slen];
                System.Runtime.InteropServices.Marshal.Copy(signatureBuffer, signature, 0, (int)slen);
            }
            finally
            {
                // mechanism is the local copy that holds the Parameter pointer, so that block is
                // freed here even though the struct was also copied into mechanismBuffer.
                if (mechanism.Parameter != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(mechanism.Parameter);
                }

                if (mechanismBuffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(mechanismBuffer);
                }

                if (signatureBuffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(signatureBuffer);
                }
            }
        }

        /// <summary>
        /// Forwards one enumerated slot to the listener; u() calls it for each slot it lists.
        /// </summary>
        public void d(int slot, String description, String manufacturerId, Boolean tokenPresent, String label, String model, String serialNumber)
        {
            if (listener != null)
            {
                listener.i(slot, description, manufacturerId, tokenPresent, label, model, serialNumber);
            }
        }

        /// <summary>
        /// Reports a slot event to the listener first and then to slotEvent; args.g is true only
        /// for SlotEventPresent.
        /// </summary>
        public void L(int slot, int state)
        {
            if (listener != null)
            {
                listener.O(slot, state);
            }

            if (this.slotEvent != null)
            {
                VaO args = new VaO();
                args.x = slot;
                args.g = state == SlotEventPresent;

                this.slotEvent(this, args);
            }
        }

        /// <summary>
        /// Error reports from the base class go to the listener only.
        /// </summary>
        public override void A(int code, string message)
        {
            if (listener != null)
            {
                listener.R(code, message);
            }
        }

        /// <summary>
        /// Reports an object found by W: secret keys arrive with index -1, and certificates with
        /// their position in certificates.
        /// </summary>
        public void G(byte[] id, String name, byte[] data, String kind, int type, int index)
        {
            // handle the authentication event
            if (listener != null)
            {
                listener.x(id, name, data, kind, type, index);
            }
        }

        /// <summary>
        /// Reads a slot's token information into a CkTokenInfo and throws through CheckResult when
        /// the call fails. u(), G(Hashtable) and u(Hashtable, String) catch and ignore that
        /// failure.
        /// </summary>
        private CkTokenInfo ReadTokenInfo(int slot)
        {
            CkTokenInfo info = new CkTokenInfo();

            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkTokenInfo)));
                int result = getTokenInfo(new IntPtr(slot), buffer);
                CheckResult(result, "C_GetTokenInfo");

                info = (CkTokenInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(CkTokenInfo));
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }

            return info;
        }
        /// <summary>
        /// Only managed disposal tears the module down; when disposing is false nothing is released
        /// here.
        /// </summary>
        public override void tH(Boolean disposing)
        {
            if (disposing)
            {
                V();
            }
        }

        /// <summary>
        /// Makes one non-blocking check for a slot event. Returns -1 when no event is pending, the
        /// call fails, or the module reports no slots. Returns 0 when the event's slot has a token
        /// present and 1 when it does not. Example: slots 1, 2 and 3 exist, a token is in slot 2
        /// only, and the event is for slot 2; the present list is {2}, so the result is 0.
        /// </summary>
        public int M()
        {
            uint slot = 0;
            // Flag 1 is CKF_DONT_BLOCK in PKCS#11, so the call returns at once with CKR_NO_EVENT
            // when nothing has happened.
            int result = waitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
            if (result != 0)
            {
                return -1;
            }

            IntPtr count = IntPtr.Zero;
            // The first call counts all slots, with or without a token, to size the array.
            getSlotList(false, null, ref count);
            if (count == IntPtr.Zero)
            {
                return -1;
            }

            uint[] slotIds = new uint[(int)count];
            // The second call asks only for slots with a token and overwrites count with that
            // number, so the search below covers present slots only.
            getSlotList(true, slotIds, ref count);

            Boolean found = false;
            for (int index = 0; index < (int)count; index++)
            {
                if (slotIds[index] == slot)
                {
                    found = true;
                    break;
                }
            }

            // The return values match SlotEventPresent (0) and SlotEventAbsent (1).
            return found ? 0 : 1;
        }

        /// <summary>
        /// Body of the monitor thread: polls for slot events without blocking until stopMonitor is
        /// set, and calls L with the slot and whether it now holds a token, using the same
        /// present-slot test as M.
        /// </summary>
        private void MonitorSlots()
        {
            uint slot = 0;

            while (!stopMonitor)
            {
                int result = waitForSlotEvent(new IntPtr(1), ref slot, IntPtr.Zero);
                // CKR_NO_EVENT waits 200 ms before the next poll, about five polls a second while
                // idle; any result other than this and 0 polls again at once.
                if (result == 0x08) // CKR_NO_EVENT
                {
                    System.Threading.Thread.Sleep(200);
                }
                else if (result == 0)
                {
                    // On an event the slot list is read the same way as in M: first all slots for
                    // the count, then only slots with a token.
                    IntPtr count = IntPtr.Zero;
                    getSlotList(false, null, ref count);
                    if (count == IntPtr.Zero)
                    {
                        // When no slots are reported, the event is dropped without calling L.
                        continue;
                    }

                    uint[] slotIds = new uint[(int)count];
                    getSlotList(true, slotIds, ref count);

                    Boolean found = false;
                    for (int index = 0; index < (int)count; index++)
                    {
                        if (slotIds[index] == slot)
                        {
                            found = true;
                            break;
                        }
                    }

                    // L runs on this thread, so the listener and slotEvent handlers are called
                    // from the background thread.
                    L((int)slot, found ? SlotEventPresent : SlotEventAbsent);
                }
            }
        }

        /// <summary>
        /// Loads the module at dllPath, binds each C_ function listed below, then calls
        /// C_Initialize. Any failure clears dllPath, frees the library and rethrows wrapped in Vaw.
        /// </summary>
        private void LoadModule()
        {
            // Teardown comes first, so a reload never keeps delegates bound to a freed library.
            V();

            // When eaC.DKZ is true for the path, the method stops after teardown with no module
            // loaded, and later calls fail in CheckDllPath.
            if (eaC.DKZ(dllPath))
            {
                return;
            }

            try
            {
                libraryHandle = LoadLibrary(dllPath);
                if (libraryHandle == IntPtr.Zero)
                {
                    throw new Vaw(0, "Failed to load PKCS11 library (" + dllPath + ").");
                }

                // Each function must be exported; a missing one aborts the load with a message
                // that names it.
                IntPtr ptr = GetProcAddress(libraryHandle, "C_Initialize");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Initialize function.");
                }
                initialize = (CInitialize)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CInitialize));

                ptr = GetProcAddress(libraryHandle, "C_Finalize");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Finalize function.");
                }
                finalize = (CFinalize)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CFinalize));

                ptr = GetProcAddress(libraryHandle, "C_GetSlotList");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GetSlotList function.");
                }
                getSlotList = (CGetSlotList)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGetSlotList));

                ptr = GetProcAddress(libraryHandle, "C_GetSlotInfo");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GetSlotInfo function.");
                }
                getSlotInfo = (CGetSlotInfo)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGetSlotInfo));

                ptr = GetProcAddress(libraryHandle, "C_OpenSession");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_OpenSession function.");
                }
                openSession = (COpenSession)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(COpenSession));

                ptr = GetProcAddress(libraryHandle, "C_CloseSession");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_CloseSession function.");
                }
                closeSession = (CCloseSession)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CCloseSession));

                ptr = GetProcAddress(libraryHandle, "C_Login");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Login function.");
                }
                login = (CLogin)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CLogin));

                ptr = GetProcAddress(libraryHandle, "C_Logout");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Logout function.");
                }
                logout = (CLogout)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CLogout));

                ptr = GetProcAddress(libraryHandle, "C_FindObjectsInit");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_FindObjectsInit function.");
                }
                findObjectsInit = (CFindObjectsInit)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CFindObjectsInit));

                ptr = GetProcAddress(libraryHandle, "C_FindObjects");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_FindObjects function.");
                }
                findObjects = (CFindObjects)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CFindObjects));

                ptr = GetProcAddress(libraryHandle, "C_FindObjectsFinal");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_FindObjectsFinal function.");
                }
                findObjectsFinal = (CFindObjectsFinal)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CFindObjectsFinal));

                ptr = GetProcAddress(libraryHandle, "C_GetAttributeValue");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GetAttributeValue function.");
                }
                getAttributeValue = (CGetAttributeValue)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGetAttributeValue));

                ptr = GetProcAddress(libraryHandle, "C_GetTokenInfo");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GetTokenInfo function.");
                }
                getTokenInfo = (CGetTokenInfo)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGetTokenInfo));

                ptr = GetProcAddress(libraryHandle, "C_SignInit");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_SignInit function.");
                }
                signInit = (CSignInit)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CSignInit));

                ptr = GetProcAddress(libraryHandle, "C_Sign");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Sign function.");
                }
                sign = (CSign)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CSign));

                ptr = GetProcAddress(libraryHandle, "C_VerifyInit");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_VerifyInit function.");
                }
                verifyInit = (CVerifyInit)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CVerifyInit));

                ptr = GetProcAddress(libraryHandle, "C_Verify");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Verify function.");
                }
                verify = (CVerify)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CVerify));

                ptr = GetProcAddress(libraryHandle, "C_EncryptInit");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_EncryptInit function.");
                }
                encryptInit = (CEncryptInit)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CEncryptInit));

                ptr = GetProcAddress(libraryHandle, "C_Encrypt");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Encrypt function.");
                }
                encrypt = (CEncrypt)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CEncrypt));

                ptr = GetProcAddress(libraryHandle, "C_DecryptInit");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_DecryptInit function.");
                }
                decryptInit = (CDecryptInit)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CDecryptInit));

                ptr = GetProcAddress(libraryHandle, "C_Decrypt");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_Decrypt function.");
                }
                decrypt = (CDecrypt)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CDecrypt));

                ptr = GetProcAddress(libraryHandle, "C_SignEncryptUpdate");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_SignEncryptUpdate function.");
                }
                signEncryptUpdate = (CSignEncryptUpdate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CSignEncryptUpdate));

                ptr = GetProcAddress(libraryHandle, "C_DecryptVerifyUpdate");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_DecryptVerifyUpdate function.");
                }
                decryptVerifyUpdate = (CDecryptVerifyUpdate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CDecryptVerifyUpdate));

                ptr = GetProcAddress(libraryHandle, "C_GenerateKey");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GenerateKey function.");
                }
                generateKey = (CGenerateKey)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGenerateKey));

                ptr = GetProcAddress(libraryHandle, "C_GenerateKeyPair");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_GenerateKeyPair function.");
                }
                generateKeyPair = (CGenerateKeyPair)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CGenerateKeyPair));

                ptr = GetProcAddress(libraryHandle, "C_WrapKey");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_WrapKey function.");
                }
                wrapKey = (CWrapKey)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CWrapKey));

                ptr = GetProcAddress(libraryHandle, "C_UnwrapKey");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_UnwrapKey function.");
                }
                unwrapKey = (CUnwrapKey)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CUnwrapKey));

                ptr = GetProcAddress(libraryHandle, "C_DestroyObject");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_DestroyObject function.");
                }
                destroyObject = (CDestroyObject)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CDestroyObject));

                ptr = GetProcAddress(libraryHandle, "C_WaitForSlotEvent");
                if (ptr == IntPtr.Zero)
                {
                    throw new Vaw(202, "Invalid library: Cannot load C_WaitForSlotEvent function.");
                }
                waitForSlotEvent = (CWaitForSlotEvent)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(ptr, typeof(CWaitForSlotEvent));

                // The init args passed are null. 0x191 is CKR_CRYPTOKI_ALREADY_INITIALIZED and is
                // accepted, so a module already initialized in this process can still be used.
                int result = initialize(IntPtr.Zero);
                if (result != 0 && result != 0x191)
                {
                    throw new Vaw(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + result);
                }
            }
            catch (Exception ex)
            {
                // Clearing dllPath makes later calls fail in CheckDllPath.
                dllPath = "";

                if (libraryHandle != IntPtr.Zero)
                {
                    FreeLibrary(libraryHandle);
                    libraryHandle = IntPtr.Zero;
                }

                throw new Vaw(ex);
            }
        }

        /// <summary>
        /// Guard used by the public operations. It checks only the path, which holds a value only
        /// after a successful load.
        /// </summary>
        private void CheckDllPath()
        {
            if (eaC.DKZ(dllPath))
            {
                throw new Vaw(202, "Please set DllPath first.");
            }
        }

        /// <summary>
        /// Turns a PKCS#11 return value into an exception. 0 returns; every other value throws Vaw
        /// with code 900 and a message naming the function and the code. Known codes get their
        /// PKCS#11 name, and anything else is labelled vendor defined with the value in eight hex
        /// digits. Example: code 0xA0 from C_Login gives "Failed to call function C_Login:
        /// CKR_PIN_INCORRECT(0x000000A0)".
        /// </summary>
        private void CheckResult(int code, String function)
        {
            String message = "Failed to call function " + function + ": ";
            // The switch uses the unsigned value, so codes above 0x7FFFFFFF, which are negative as
            // int, fall to the default case.
            switch ((uint)code)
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

                // Example: 0x80000001 prints as CKR_VENDOR_DEFINED(0x80000001), because
                // int.ToString("X8") gives the two's-complement digits of a negative value.
                default:
                    message += "CKR_VENDOR_DEFINED(0x" + code.ToString("X8") + ")";
                    break;
            }

            throw new Vaw(900, message);
        }

        /// <summary>
        /// Clears the per-login state and the selection: PIN, login flag, key index, slot,
        /// mechanism, key settings, sign buffers and the certificate list. It does not close the
        /// session or touch the library; O closes the session before calling it.
        /// </summary>
        private void ResetSession()
        {
            currentPin = "";
            loggedIn = false;

            currentKey = -1;
            slotId = InvalidSlotId;
            mechanismType = 1;
            keyId = Flw.M;
            keyLength = -1;
            algorithmParameter = Flw.M;

            dataToSign = Flw.M;
            signature = Flw.M;

            certificates.Clear();
        }

        /// <summary>
        /// Builds one template entry with its value copied into unmanaged memory that the caller
        /// owns and releases with FreeAttributes or FreeHGlobal. A null or empty value gives a zero
        /// pointer and length 0, which GetAttributes also uses to ask for lengths. Example:
        /// BitConverter.GetBytes(CKO_CERTIFICATE) gives four bytes, so Length is 4.
        /// </summary>
        private CkAttribute CreateAttribute(int type, byte[] value)
        {
            CkAttribute attribute = new CkAttribute();
            attribute.Type = type;

            if (value != null && value.Length > 0)
            {
                attribute.Length = value.Length;
                attribute.Value = System.Runtime.InteropServices.Marshal.AllocHGlobal(value.Length);
                System.Runtime.InteropServices.Marshal.Copy(value, 0, attribute.Value, value.Length);
            }
            else
            {
                attribute.Length = 0;
                attribute.Value = IntPtr.Zero;
            }

            return attribute;
        }

        /// <summary>
        /// Lays the entries out back to back in one unmanaged block, each at its index times the
        /// struct size. The Value pointers are copied as numbers, so the block shares value buffers
        /// with the managed array; freeing the block with FreeHGlobal leaves those buffers
        /// allocated.
        /// </summary>
        private IntPtr MarshalAttributes(CkAttribute[] attributes)
        {
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkAttribute)) * attributes.Length);

            long address = buffer.ToInt64();
            for (int index = 0; index < attributes.Length; index++)
            {
                IntPtr item = new IntPtr(address + index * System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkAttribute)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(attributes[index], item, false);
            }

            return buffer;
        }

        /// <summary>
        /// Frees each value buffer and zeroes its pointer in the array itself, so a second call on
        /// the same array frees nothing twice. Any block made from the array by MarshalAttributes
        /// is freed separately.
        /// </summary>
        private void FreeAttributes(CkAttribute[] attributes)
        {
            for (int index = 0; index < attributes.Length; index++)
            {
                if (attributes[index].Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(attributes[index].Value);
                }

                attributes[index].Value = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads count entries back from a block written by MarshalAttributes, picking up the
        /// lengths and pointers the module wrote into it.
        /// </summary>
        private CkAttribute[] UnmarshalAttributes(IntPtr buffer, int count)
        {
            CkAttribute[] attributes = new CkAttribute[count];
            long address = buffer.ToInt64();
            for (int index = 0; index < count; index++)
            {
                IntPtr item = new IntPtr(address + index * System.Runtime.InteropServices.Marshal.SizeOf(typeof(CkAttribute)));
                attributes[index] = (CkAttribute)System.Runtime.InteropServices.Marshal.PtrToStructure(item, typeof(CkAttribute));
            }

            return attributes;
        }

        /// <summary>
        /// Reads several attributes of one object with the two-pass C_GetAttributeValue pattern.
        /// The first pass, with null values, only fills in lengths. Buffers of those sizes are then
        /// allocated, and the second pass copies the values in. The caller must free the returned
        /// entries' Value buffers with FreeAttributes.
        /// </summary>
        private CkAttribute[] GetAttributes(ulong handle, int[] types)
        {
            IntPtr buffer = IntPtr.Zero;
            CkAttribute[] attributes = null;

            try
            {
                attributes = new CkAttribute[types.Length];
                for (int index = 0; index < attributes.Length; index++)
                {
                    attributes[index] = CreateAttribute(types[index], null);
                }

                IntPtr objectHandle = new IntPtr((long)handle);
                // The same count is used for both calls.
                IntPtr count = new IntPtr(attributes.Length);

                buffer = MarshalAttributes(attributes);
                int result = getAttributeValue(sessionHandle, objectHandle, buffer, count);
                // 17 is CKR_ATTRIBUTE_SENSITIVE: the other attributes are still returned, and a
                // sensitive one reports an unavailable (negative) length, read as empty.
                if (result != 17)
                {
                    CheckResult(result, "C_GetAttributeValue");
                }

                CkAttribute[] lengths = UnmarshalAttributes(buffer, attributes.Length);

                for (int index = 0; index < attributes.Length; index++)
                {
                    // Example: an id reported as 20 bytes gets a 20-byte buffer, which the second
                    // call fills.
                    attributes[index].Length = Math.Max(lengths[index].Length, 0);
                    // A zero length gives a zero-byte allocation, and the copy for that attribute
                    // is then empty. An attribute the module cannot report gets a zero length.
                    attributes[index].Value = System.Runtime.InteropServices.Marshal.AllocHGlobal(attributes[index].Length);
                }

                // The first block is freed and rebuilt because its entries still hold null Value
                // pointers.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;

                buffer = MarshalAttributes(attributes);
                result = getAttributeValue(sessionHandle, objectHandle, buffer, count);
                if (result != 17)
                {
                    CheckResult(result, "C_GetAttributeValue");
                }

                // The entries are read back from the block, so they carry the lengths written by
                // the second call together with the buffers allocated above.
                return UnmarshalAttributes(buffer, attributes.Length);
            }
            finally
            {
                // Only the marshalled block is freed here; the value buffers belong to the caller.
                if (buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Builds a CK_MECHANISM for the given type with the parameter bytes copied into unmanaged
        /// memory; the caller frees Parameter. A null or empty parameter gives a null pointer with
        /// length 0.
        /// </summary>
        private CkMechanism CreateMechanism(int type, byte[] parameter)
        {
            CkMechanism mechanism = new CkMechanism();
            mechanism.Type = new IntPtr(type);
            if (parameter != null && parameter.Length > 0)
            {
                mechanism.Parameter = System.Runtime.InteropServices.Marshal.AllocHGlobal(parameter.Length);
                System.Runtime.InteropServices.Marshal.Copy(parameter, 0, mechanism.Parameter, parameter.Length);
                mechanism.ParameterLength = new IntPtr(parameter.Length);
            }
            else
            {
                mechanism.Parameter = IntPtr.Zero;
                mechanism.ParameterLength = IntPtr.Zero;
            }

            return mechanism;
        }

        /// <summary>
        /// Runs one find operation on the session. C_FindObjectsInit takes the template, then
        /// C_FindObjects returns one handle per call until a call returns no object or fails, and
        /// C_FindObjectsFinal ends the search. Returns the handles in the order found, possibly
        /// none; the template's value buffers stay with the caller.
        /// </summary>
        private ulong[] FindObjects(CkAttribute[] template)
        {
            System.Collections.Generic.List<ulong> handles = new System.Collections.Generic.List<ulong>();

            int result = 0;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                // The marshalled template is freed right after C_FindObjectsInit, because the
                // later calls do not take it.
                buffer = MarshalAttributes(template);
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

            IntPtr[] found = new IntPtr[] { IntPtr.Zero };
            IntPtr count = IntPtr.Zero;
            IntPtr maxCount = new IntPtr(1);
            while (true)
            {
                result = findObjects(sessionHandle, found, maxCount, ref count);
                // A non-zero result ends the loop without an exception, and the handles found so
                // far are returned.
                if (result != 0 || (long)count != 1)
                {
                    break;
                }

                handles.Add((ulong)(long)found[0]);
            }

            // C_FindObjectsFinal ends the find operation so that the session can start another,
            // which FindObject relies on for its successive searches.
            result = findObjectsFinal(sessionHandle);
            CheckResult(result, "C_FindObjectsFinal");

            ulong[] array = handles.ToArray();
            return array;
        }

        /// <summary>
        /// Returns the PEM text of the first token certificate whose CKA_ID equals id, or an empty
        /// string when none is found.
        /// </summary>
        private String FindCertificatePem(byte[] id)
        {
            String empty = "";
            CkAttribute[] template = null;

            try
            {
                CkAttribute classAttribute = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(CKO_CERTIFICATE));
                CkAttribute tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
                CkAttribute idAttribute = CreateAttribute(CKA_ID, id);

                template = new CkAttribute[] { classAttribute, tokenAttribute, idAttribute };
                ulong[] handles = FindObjects(template);

                if (handles.Length > 0)
                {
                    int[] types = new int[] { CKA_VALUE };
                    CkAttribute[] values = null;
                    try
                    {
                        values = GetAttributes(handles[0], types);

                        byte[] der = new byte[values[0].Length];
                        System.Runtime.InteropServices.Marshal.Copy(values[0].Value, der, 0, der.Length);
                        String pem = eaC.DKH(eaC.yt(der, "CERTIFICATE"));
                        return pem;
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
                if (template != null)
                {
                    FreeAttributes(template);
                }
            }

            return empty;
        }

        /// <summary>
        /// Returns the PEM of the first token public key with this id, with the key type read from
        /// the object, or an empty string when there is no such key.
        /// </summary>
        private String FindPublicKeyPem(byte[] id)
        {
            ulong handle = FindKeyById(id, false);
            if (handle == 0)
            {
                return "";
            }
            else
            {
                return ExportPublicKey(handle, -1);
            }
        }

        /// <summary>
        /// Returns the first token key of the requested class whose CKA_ID equals id, or 0 when
        /// none exists.
        /// </summary>
        private ulong FindKeyById(byte[] id, Boolean isPrivate)
        {
            CkAttribute[] template = null;

            try
            {
                CkAttribute classAttribute = CreateAttribute(CKA_CLASS, BitConverter.GetBytes(isPrivate ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY));
                CkAttribute tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
                CkAttribute idAttribute = CreateAttribute(CKA_ID, id);

                template = new CkAttribute[] { classAttribute, tokenAttribute, idAttribute };
                ulong[] handles = FindObjects(template);

                return handles.Length > 0 ? handles[0] : 0;
            }
            finally
            {
                if (template != null)
                {
                    FreeAttributes(template);
                }
            }
        }

        /// <summary>
        /// Looks for a token object of the given class by CKA_ID, then by CKA_SUBJECT, then by
        /// CKA_LABEL. It returns the first handle from the first search that finds anything, or 0.
        /// Each search uses only the class, the token flag and one of the three values.
        /// </summary>
        private ulong FindObject(byte[] classValue, byte[] id, byte[] subject, byte[] label)
        {
            // All five start with zero pointers, so the finally frees exactly those that
            // CreateAttribute managed to allocate.
            CkAttribute classAttribute = new CkAttribute(), tokenAttribute = new CkAttribute(), idAttribute = new CkAttribute(), subjectAttribute = new CkAttribute(), labelAttribute = new CkAttribute();
            classAttribute.Value = tokenAttribute.Value = idAttribute.Value = subjectAttribute.Value = labelAttribute.Value = IntPtr.Zero;

            try
            {
                classAttribute = CreateAttribute(CKA_CLASS, classValue);
                tokenAttribute = CreateAttribute(CKA_TOKEN, new byte[] { 1 });
                idAttribute = CreateAttribute(CKA_ID, id);
                subjectAttribute = CreateAttribute(CKA_SUBJECT, subject);
                labelAttribute = CreateAttribute(CKA_LABEL, label);

                // Example: a key whose id differs from the certificate's but whose subject matches
                // is missed by this search and found by the next.
                ulong[] handles = FindObjects(new CkAttribute[] { classAttribute, tokenAttribute, idAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }

                handles = FindObjects(new CkAttribute[] { classAttribute, tokenAttribute, subjectAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }

                handles = FindObjects(new CkAttribute[] { classAttribute, tokenAttribute, labelAttribute });
                if (handles.Length > 0)
                {
                    return handles[0];
                }
            }
            finally
            {
                // These structs are freed one by one rather than through FreeAttributes, because
                // they appear in three separate template arrays.
                if (classAttribute.Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(classAttribute.Value);
                }
                if (tokenAttribute.Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(tokenAttribute.Value);
                }
                if (idAttribute.Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(idAttribute.Value);
                }
                if (subjectAttribute.Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(subjectAttribute.Value);
                }
                if (labelAttribute.Value != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(labelAttribute.Value);
                }
            }

            return 0;
        }

        /// <summary>
        /// Finds a private or public key for a certificate by id, subject and label, in that order;
        /// returns 0 when nothing matches.
        /// </summary>
        private ulong FindKey(byte[] id, byte[] subject, byte[] label, Boolean isPrivate)
        {
            byte[] classValue = BitConverter.GetBytes(isPrivate ? CKO_PRIVATE_KEY : CKO_PUBLIC_KEY);
            ulong handle = FindObject(classValue, id, subject, label);
            return handle;
        }

        /// <summary>
        /// Fills a two-element array with the public key handle at index 0 and the private key
        /// handle at index 1, each 0 when missing; any other array is ignored.
        /// </summary>
        private void FindKeyPair(byte[] id, byte[] subject, byte[] label, ulong[] handles)
        {
            if (handles == null || handles.Length != 2)
            {
                return;
            }

            handles[0] = FindKey(id, subject, label, false);
            handles[1] = FindKey(id, subject, label, true);
        }

        /// <summary>
        /// Exports a public key as PEM text from its token attributes: RSA keys from modulus and
        /// exponent, EC keys from curve parameters and point. A negative keyType is first replaced
        /// by the value read from CKA_KEY_TYPE, and any other key type yields an empty string.
        /// </summary>
        private String ExportPublicKey(ulong handle, int keyType)
        {
            int[] types = null;

            if (keyType < 0)
            {
                CkAttribute[] values = null;
                try
                {
                    types = new int[] { CKA_KEY_TYPE };
                    values = GetAttributes(handle, types);
                    // The first four bytes of the attribute are read as an int.
                    keyType = System.Runtime.InteropServices.Marshal.ReadInt32(values[0].Value);
                }
                finally
                {
                    if (values != null)
                    {
                        FreeAttributes(values);
                    }
                }
            }

            if (keyType == CKK_RSA)
            {
                types = new int[] {
                    CKA_MODULUS,
                    CKA_PUBLIC_EXPONENT
                };

                CkAttribute[] values = null;
                try
                {
                    values = GetAttributes(handle, types);
                    System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();

                    // Modulus and exponent are copied as stored on the token, then passed through
                    // FVy.Xt before Ftw.tb produces the text.
                    parameters.Modulus = new byte[values[0].Length];
                    System.Runtime.InteropServices.Marshal.Copy(values[0].Value, parameters.Modulus, 0, parameters.Modulus.Length);

                    parameters.Exponent = new byte[values[1].Length];
                    System.Runtime.InteropServices.Marshal.Copy(values[1].Value, parameters.Exponent, 0, parameters.Exponent.Length);

                    FVy.Xt(ref parameters);

                    return Ftw.tb(parameters);
                }
                finally
                {
                    if (values != null)
                    {
                        FreeAttributes(values);
                    }
                }
            }
            else if (keyType == CKK_EC)
            {
                // elliptic curve key
                types = new int[] {
                    CKA_EC_PARAMS,
                    CKA_EC_POINT
                };

                CkAttribute[] values = null;
                FeH key = new FeH();
                try
                {
                    values = GetAttributes(handle, types);

                    // CKA_EC_PARAMS holds DER for either a named-curve object identifier or a
                    // SEQUENCE of explicit curve data; the value from reader.X() is compared with
                    // the SEQUENCE tag to pick the branch.
                    byte[] buffer = new byte[values[0].Length];
                    System.Runtime.InteropServices.Marshal.Copy(values[0].Value, buffer, 0, buffer.Length);
                    // read the curve parameters
                    Fmq reader = new Fmq(buffer);
                    reader.FO();
                    if (reader.X() == ASN1_SEQUENCE)
                    {
                        FwN curve = Ftw.xA(reader.FL());
                        key.eoq = FiK.S(curve);
                    }
                    else
                    {
                        key.Y(reader.FA());
                    }

                    // CKA_EC_POINT is also DER-encoded, so it is read through a new Fmq before
                    // being set on the key.
                    buffer = new byte[values[1].Length];
                    System.Runtime.InteropServices.Marshal.Copy(values[1].Value, buffer, 0, buffer.Length);
                    reader = new Fmq(buffer);
                    reader.FO();
                    key.L(reader.FL());

                    return Ftw.sN(key, true);
                }
                finally
                {
                    if (values != null)
                    {
                        FreeAttributes(values);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the PEM for an id, preferring a certificate and falling back to a public key.
        /// For a null or empty id it returns an empty string, so u(Hashtable, String) then matches
        /// only an empty stored PEM.
        /// </summary>
        private String GetPublicKeyPem(byte[] id)
        {
            if (id == null || id.Length == 0)
            {
                return "";
            }

            String pem = FindCertificatePem(id);
            if (!eaC.DKZ(pem))
            {
                return pem;
            }
            else
            {
                return FindPublicKeyPem(id);
            }
        }

        /// <summary>
        /// Returns the private key handle of the certificate entry at index, taken from its
        /// PKCS11_PRIVATE_KEY_HANDLE property. Throws when the index is past the end or no private
        /// key was found.
        /// </summary>
        private ulong GetPrivateKeyHandle(int index)
        {
            // Only the upper bound is checked here; R rejects currentKey < 0 before calling.
            if (index >= certificates.E())
            {
                throw new Vaw(202, "CurrentKey is out of the Certificate's boundary");
            }

            FtR certificate = (FtR)certificates.O(index);
            ulong handle = (ulong)eaV.q(certificate.j(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (handle == 0)
            {
                throw new Vaw(202, "No private key is available for the current key");
            }

            return handle;
        }



        /// <summary>
        /// Signatures of the module's functions, bound by LoadModule with the C calling convention;
        /// each returns the PKCS#11 result code as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CInitialize(IntPtr initArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CSign(IntPtr session, byte[] data, IntPtr dataLength, IntPtr signature, ref IntPtr signatureLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CCloseSession(IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CLogin(IntPtr session, IntPtr userType, string pin, IntPtr pinLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGetTokenInfo(IntPtr slot, IntPtr info);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CVerify(IntPtr session, byte[] data, IntPtr dataLength, byte[] signature, IntPtr signatureLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CFindObjects(IntPtr session, IntPtr[] objects, IntPtr maxCount, ref IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CFindObjectsInit(IntPtr session, IntPtr template, IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGetSlotList(bool tokenPresent, uint[] slots, ref IntPtr count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CEncryptInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CSignInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CFindObjectsFinal(IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGetAttributeValue(IntPtr session, IntPtr obj, IntPtr template, IntPtr count);
        /// <summary>
        /// Used only as the parameter type of C_OpenSession, where b passes null.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CNotify(uint session, uint eventType, IntPtr application);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CLogout(IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CVerifyInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CFinalize(IntPtr reserved);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int COpenSession(IntPtr slot, IntPtr flags, IntPtr application, CNotify notify, ref IntPtr session);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGetSlotInfo(IntPtr slot, IntPtr info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CUnwrapKey(IntPtr session, IntPtr mechanism, IntPtr unwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLength, IntPtr template, IntPtr attributeCount, ref IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CSignEncryptUpdate(IntPtr session, byte[] part, IntPtr partLength, IntPtr encryptedPart, ref IntPtr encryptedPartLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGenerateKeyPair(IntPtr session, IntPtr mechanism, IntPtr publicKeyTemplate, IntPtr publicKeyAttributeCount, IntPtr privateKeyTemplate, IntPtr privateKeyAttributeCount, ref IntPtr publicKey, ref IntPtr privateKey);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CDecryptVerifyUpdate(IntPtr session, byte[] encryptedPart, IntPtr encryptedPartLength, IntPtr part, ref IntPtr partLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CGenerateKey(IntPtr session, IntPtr mechanism, IntPtr template, IntPtr count, ref IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CDecryptInit(IntPtr session, IntPtr mechanism, IntPtr key);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CEncrypt(IntPtr session, byte[] data, IntPtr dataLength, IntPtr encryptedData, ref IntPtr encryptedDataLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CWaitForSlotEvent(IntPtr flags, ref uint slot, IntPtr reserved);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CWrapKey(IntPtr session, IntPtr mechanism, IntPtr wrappingKey, IntPtr key, IntPtr wrappedKey, ref IntPtr wrappedKeyLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CDestroyObject(IntPtr session, IntPtr obj);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CDecrypt(IntPtr session, byte[] encryptedData, IntPtr encryptedDataLength, IntPtr data, ref IntPtr dataLength);

        /// <summary>
        /// Native CK_SLOT_INFO layout, read with PtrToStructure from a buffer of Marshal.SizeOf
        /// bytes; the text fields are fixed at 64 and 32 bytes.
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
        }

        /// <summary>
        /// Native CK_TOKEN_INFO layout read by ReadTokenInfo; the counters are IntPtr so they take
        /// the platform's word size.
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
            public IntPtr MaxPinLength;
            public IntPtr MinPinLength;
            public IntPtr TotalPublicMemory;
            public IntPtr FreePublicMemory;
            public IntPtr TotalPrivateMemory;
            public IntPtr FreePrivateMemory;
            public CkVersion HardwareVersion;
            public CkVersion FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] UtcTime; // timestamp
        }

        /// <summary>
        /// CK_MECHANISM as passed to C_SignInit and filled by CreateMechanism.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkMechanism
        {
            public IntPtr Type;
            public IntPtr Parameter;
            public IntPtr ParameterLength;
        }

        /// <summary>
        /// CK_VERSION as two single-byte arrays; G(Hashtable) and u(Hashtable, String) use element
        /// 0 of each.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkVersion
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Major;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Minor;
        }

        /// <summary>
        /// CK_ATTRIBUTE entry for templates and attribute reads. Value points to a buffer of Length
        /// bytes, or is zero when only the length is being asked for.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CkAttribute
        {
            public int Type;
            public IntPtr Value;
            public int Length;
        }
    }
}
