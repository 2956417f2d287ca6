/*
 * Drives a PKCS#11 (Cryptoki) library that is loaded at run time from a DLL path. Windows loader
 * calls resolve each C_ export into a Cdecl delegate, and the public methods use those delegates
 * to list slots, log in, list keys and certificates, reload a saved certificate and sign data.
 * State is shared through fields: LoadPkcs11Library sets the library handle and delegates, Login
 * sets the session and login flag, and LoadCertificate sets the certificates list and currentKey
 * that Sign reads. Calls must run in order: SetDllPath, a slot choice, Login, key listing or
 * LoadCertificate, then Sign. Results come back through output fields, owner callbacks and an
 * optional background slot monitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Pkcs11 {
  internal sealed class Pkcs11Manager : ComponentBase {
    private EventHandler<SlotStatusEventArgs> slotStatusChanged;

    /// <summary>
    /// These imports come from kernel32, so this class binds to Windows. LoadLibrary returns
    /// IntPtr.Zero on failure, and LoadPkcs11Library turns that into a DriverException naming the
    /// path.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "LoadLibrary", SetLastError = true)]
    internal static extern IntPtr NativeLoadLibrary(string path);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
    internal static extern bool NativeFreeLibrary(IntPtr module);

    /// <summary>
    /// Export names are marshaled as ANSI strings, the DllImport default. A null result means the
    /// export is missing, and LoadPkcs11Library reports that for each C_ function by name.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", SetLastError = true)]
    internal static extern IntPtr NativeGetProcAddress(IntPtr module, string name);

    /// <summary>
    /// Each delegate below is bound to one C_ export by LoadPkcs11Library and is null while no
    /// library is loaded. Most public methods call CheckDllPath first so they fail with a readable
    /// error instead of a null delegate call.
    /// </summary>
    private InitializeFunc initialize = null;
    private FinalizeFunc finalize = null;
    private GetSlotListFunc getSlotList = null;
    private GetSlotInfoFunc getSlotInfo = null;
    private OpenSessionFunc openSession = null;
    private CloseSessionFunc closeSession = null;
    private LoginFunc login = null;
    private LogoutFunc logout = null;
    private FindObjectsInitFunc findObjectsInit = null;
    private FindObjectsFunc findObjects = null;
    private FindObjectsFinalFunc findObjectsFinal = null;
    private GetAttributeValueFunc getAttributeValue = null;
    private GetTokenInfoFunc getTokenInfo = null;
    private SignInitFunc signInit = null;
    private SignFunc sign = null;
    private VerifyInitFunc verifyInit = null;
    private VerifyFunc verify = null;
    private EncryptInitFunc encryptInit = null;
    private EncryptFunc encrypt = null;
    private DecryptInitFunc decryptInit = null;
    private DecryptFunc decrypt = null;
    private SignEncryptUpdateFunc signEncryptUpdate = null;
    private DecryptVerifyUpdateFunc decryptVerifyUpdate = null;
    private GenerateKeyFunc generateKey = null;
    private GenerateKeyPairFunc generateKeyPair = null;
    private WrapKeyFunc wrapKey = null;
    private UnwrapKeyFunc unwrapKey = null;
    private DestroyObjectFunc destroyObject = null;
    private WaitForSlotEventFunc waitForSlotEvent = null;
    /// <summary>
    /// An empty value means no library is loaded. LoadPkcs11Library sets it back to empty when
    /// loading fails, so CheckDllPath then rejects later calls until a path loads.
    /// </summary>
    private string dllPath = "";
    /// <summary>
    /// Set only by a successful Login. EncodeCertificate uses it as the password for the encoded
    /// certificate, and ResetSession clears it.
    /// </summary>
    private string password = "";
    private IntPtr libraryHandle = IntPtr.Zero;
    private bool loggedIn = false;
    /// <summary>
    /// Handle returned by C_OpenSession. Every object search, attribute read and sign call passes
    /// it, so those steps need the session that Login opens.
    /// </summary>
    private IntPtr session = IntPtr.Zero;
    /// <summary>
    /// Holds InvalidHandle until SetSlotId chooses a slot. Login refuses to open a session while it
    /// holds that value, and ResetSession puts it back.
    /// </summary>
    private IntPtr slotId = InvalidHandle;
    /// <summary>
    /// Passed unchanged to C_Login as the user type. Reset restores this same value.
    /// </summary>
    private IntPtr userType = new IntPtr(1);
    /// <summary>
    /// Mechanism id that Sign hands to C_SignInit through CreateMechanism. SetMechanism changes it,
    /// and ResetSession sets it back to 1.
    /// </summary>
    private int mechanismType = 1;
    private byte[] keyId = ByteArrays.Empty;
    private int keyLength = -1;
    private byte[] algorithmParameter = ByteArrays.Empty;
    private byte[] inputData = ByteArrays.Empty;
    private byte[] outputData = ByteArrays.Empty;
    /// <summary>
    /// Index into certificates of the key Sign uses, where -1 means none. In this class only
    /// LoadCertificate sets it to a valid index, and only after a public key handle is found.
    /// </summary>
    private int currentKey = -1;
    private System.Threading.Thread monitorThread = null;
    /// <summary>
    /// Read on every pass of the MonitorSlots loop. Only SetMonitorSlots writes it, raising it just
    /// long enough for the thread to finish.
    /// </summary>
    private bool stopMonitor = false;
    /// <summary>
    /// Filled by ListKeys or LoadCertificate, and replaced as a whole by ListAllKeys. Logout and
    /// Reset clear it, so callers must read it before ending the session.
    /// </summary>
    private CertificateList certificates = new CertificateList();
    private List<SlotInfo> slots = new List<SlotInfo>();
    /// <summary>
    /// Receiver of the OnSlot, OnSlotStatus, OnError and OnKey callbacks. The Fire methods check it
    /// for null, so events are dropped when the constructor was given anything else.
    /// </summary>
    private Pkcs11Events owner = null;

    /// <summary>
    /// The first argument becomes the callback receiver only when it is a Pkcs11Events. The second
    /// argument goes straight to the base component.
    /// </summary>
    public Pkcs11Manager(object m, object v) : base(v) {
      if (m is Pkcs11Events) {
        owner = (Pkcs11Events)m;
      }
    }

    /// <summary>
    /// The library is loaded at once. LoadPkcs11Library runs Reset first, which stops the monitor,
    /// closes any session and unloads the previous library. An empty path therefore just unloads.
    /// </summary>
    public void SetDllPath(string m) {
      dllPath = m;
      LoadPkcs11Library();
    }

    public string GetDllPath() {
      string m = dllPath;
      return m;
    }

    /// <summary>
    /// ResetSession also sets slotId back to InvalidHandle, so the new value must be assigned after
    /// that call. Any negative number, for example -3, maps to InvalidHandle.
    /// </summary>
    public void SetSlotId(int m) {
      ResetSession();
      slotId = m < 0 ? InvalidHandle : new IntPtr(m);
    }

    /// <summary>
    /// The array is kept by reference, not copied, so changes the caller makes before Sign are what
    /// C_Sign receives.
    /// </summary>
    public void SetInputData(byte[] m) {
      inputData = m;
    }

    /// <summary>
    /// Returns the field's own array. Sign replaces it with an empty array before signing, so after
    /// a failed Sign this is empty.
    /// </summary>
    public byte[] GetOutputData() {
      byte[] m = outputData;
      return m;
    }

    public void SetMechanism(int m) {
      mechanismType = m;
    }

    public bool IsLoggedIn() {
      bool m = loggedIn;
      return m;
    }

    /// <summary>
    /// Asking for the state already in effect does nothing. Starting needs a loaded library,
    /// because the thread calls waitForSlotEvent at once.
    /// </summary>
    public void SetMonitorSlots(bool m) {
      if (m == IsMonitoringSlots()) return;
      if (m) {
        CheckDllPath();
        // The thread is a background thread, so it does not keep the process alive if the monitor
        // is never stopped.
        monitorThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.MonitorSlots));
        monitorThread.IsBackground = true;
        monitorThread.Start();
      } else {
        // The flag is raised, then Join waits until the loop sees it. The loop checks the flag
        // only between wait calls, so stopping takes as long as the current call plus any 200 ms
        // sleep.
        stopMonitor = true;
        monitorThread.Join();
        stopMonitor = false;
        monitorThread = null;
      }
    }

    public bool IsMonitoringSlots() {
      bool m = monitorThread != null;
      return m;
    }

    /// <summary>
    /// Returns the live list. The next ListSlots clears and refills it in place.
    /// </summary>
    public List<SlotInfo> GetSlots() {
      List<SlotInfo> m = slots;
      return m;
    }

    public CertificateList GetCertificates() {
      CertificateList m = certificates;
      return m;
    }

    public void Reset() {
      // Every function pointer is dropped before the module is unloaded, so nothing can call into
      // freed code through a stale delegate. Note that C_Finalize is never invoked here.
      // The monitor thread is stopped first, because that thread calls into the library through
      // waitForSlotEvent and getSlotList.
      SetMonitorSlots(false);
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
      // Only part of the per-session state is cleared here. Unlike ResetSession, Reset leaves
      // mechanismType, password, keyLength and algorithmParameter as they were.
      loggedIn = false;
      slotId = InvalidHandle;
      userType = new IntPtr(1);
      certificates.Clear();
      inputData = ByteArrays.Empty;
      outputData = ByteArrays.Empty;
      keyId = ByteArrays.Empty;
      currentKey = -1;
      // The session is closed while closeSession is still bound. Its return code is ignored, and
      // the handle is dropped even if closing fails.
      if (session != IntPtr.Zero && closeSession != null) {
        closeSession(session);
      }
      closeSession = null;
      session = IntPtr.Zero;
      finalize = null;
      // Errors from freeing the module are swallowed. The handle is zeroed in every case, so a
      // later Reset or load does not free it a second time.
      if (libraryHandle != IntPtr.Zero) {
        try {
          NativeFreeLibrary(libraryHandle);
        } catch (Exception) {
        }
      }
      libraryHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Handles three named settings; any other name goes to the base component. Get requests return
    /// hex text or a decimal number, and set requests return an empty string. For example, setting
    /// KeyId to "0A0B" stores the two bytes 0x0A and 0x0B.
    /// </summary>
    protected internal override string Config(ConfigRequest m) {
      if (m.IsName("AlgorithmParameter")) {
        if (m.IsGet()) return Util.ToHex(algorithmParameter);
        algorithmParameter = Util.FromHex(m.GetValue());
      } else if (m.IsName("KeyId")) {
        if (m.IsGet()) return Util.ToHex(keyId);
        keyId = Util.FromHex(m.GetValue());
      } else if (m.IsName("KeyLength")) {
        if (m.IsGet()) return keyLength.ToString();
        keyLength = m.GetIntValue();
      } else return base.Config(m);
      return "";
    }

    /// <summary>
    /// Does nothing if already logged in, so a second call with a different PIN is ignored. On
    /// success the PIN is kept in password for EncodeCertificate, and the session stays open until
    /// Logout or Reset.
    /// </summary>
    public void Login(string m) {
      CheckDllPath();
      if (loggedIn) return;
      if (slotId == InvalidHandle) throw new DriverException(202, "Please set the slot id first");
      // The new session handle is written straight into the session field through the ref
      // argument. A failure here throws before the login step runs.
      int er = openSession(slotId, new IntPtr(6), IntPtr.Zero, null, ref session);
      CheckResult(er, "C_OpenSession");
      // The PIN length passed is the string's character count.
      er = login(session, userType, m, new IntPtr(m.Length));
      // Codes 0x0 and 0x100 (CKR_USER_ALREADY_LOGGED_IN in CheckResult's table) are both accepted.
      // When the user is already logged in on the token, the session is therefore still usable.
      bool accepted = er == 0x00000000 || er == 0x00000100;
      if (!accepted) {
        // On a rejected PIN the new session is closed and cleared before CheckResult throws the
        // named error, so loggedIn stays false and no session is left open.
        closeSession(session);
        session = IntPtr.Zero;
        CheckResult(er, "C_Login");
      }
      loggedIn = true;
      password = m;
    }

    /// <summary>
    /// If C_Logout or C_CloseSession fails, the exception leaves loggedIn and session as they were.
    /// After success, ResetSession also clears the slot, the password and the certificates.
    /// </summary>
    public void Logout() {
      CheckDllPath();
      if (!loggedIn) throw new DriverException(202, "Please login first");
      int er = logout(session);
      CheckResult(er, "C_Logout");
      er = closeSession(session);
      CheckResult(er, "C_CloseSession");
      session = IntPtr.Zero;
      ResetSession();
    }

    /// <summary>
    /// Uses the two-call sizing pattern: a null buffer asks only for the count, then a second call
    /// fills an array of that size. Each slot produces one OnSlot callback and one SlotInfo in
    /// slots, in the order the library returns them.
    /// </summary>
    public void ListSlots() {
      CheckDllPath();
      slots.Clear();
      IntPtr slotCountPtr = IntPtr.Zero;
      uint[] slotIds = null;
      // The true argument limits the list to slots that have a token. The count comes back through
      // the ref IntPtr and is then cast to int.
      int er = getSlotList(true, null, ref slotCountPtr);
      CheckResult(er, "C_GetSlotList");
      int slotCount = (int)slotCountPtr;
      slotIds = new uint[slotCount];
      er = getSlotList(true, slotIds, ref slotCountPtr);
      CheckResult(er, "C_GetSlotList");
      // Zero slots is treated as no token attached. The check comes after both calls, so an empty
      // array is still requested first.
      if (slotCount <= 0) throw new DriverException(900, "Cannot connect to token, verify a token is present.");
      for (int i = 0; i < slotCount; i++) {
        IntPtr infoPtr = IntPtr.Zero;
        try {
          // Each slot gets its own unmanaged CkSlotInfo buffer, freed in the finally block even
          // when a call throws partway through.
          infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
          er = getSlotInfo(new IntPtr((long)slotIds[i]), infoPtr);
          CheckResult(er, "C_GetSlotInfo");
          // A token read failure is swallowed and leaves the default struct, whose byte arrays are
          // null. The label, model and serial lines below test for that and use empty strings.
          CkTokenInfo tokenInfo = default(CkTokenInfo);
          try {
            tokenInfo = GetTokenInfo((int)slotIds[i]);
          } catch (Exception) {
          }
          CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(infoPtr, typeof(CkSlotInfo));
          // The fixed-width text fields are padded with trailing blanks. Only trailing spaces are
          // removed, so a 64-byte description reading "Reader A" plus 56 spaces becomes "Reader
          // A".
          string slotDesc = Util.TrimEnd(Util.GetAscii(slotInfo.SlotDescription), new char[] { ' ' });
          string manufacturerId = Util.TrimEnd(Util.GetAscii(slotInfo.ManufacturerId), new char[] { ' ' });
          long flags = slotInfo.Flags;
          string tokenLabel = tokenInfo.Label == null ? "" : Util.TrimEnd(Util.GetAscii(tokenInfo.Label), new char[] { ' ' });
          string tokenModel = tokenInfo.Model == null ? "" : Util.TrimEnd(Util.GetAscii(tokenInfo.Model), new char[] { ' ' });
          string serialNumber = tokenInfo.SerialNumber == null ? "" : Util.TrimEnd(Util.GetAscii(tokenInfo.SerialNumber), new char[] { ' ' });
          // Bit 0x1 of the slot flags is the standard CKF_TOKEN_PRESENT.
          bool tokenPresent = (flags & 0x00000001L) != 0x00000000L;
          FireSlot((int)slotIds[i], slotDesc, manufacturerId, tokenPresent, tokenLabel, tokenModel, serialNumber);
          slots.Add(new SlotInfo((int)slotIds[i], slotDesc, manufacturerId, tokenPresent, tokenLabel, tokenModel, serialNumber));
        } finally {
          if (infoPtr != IntPtr.Zero) Marshal.FreeHGlobal(infoPtr);
        }
      }
    }

    /// <summary>
    /// Runs two object searches in the open session, each limited to token objects. The first
    /// reports secret keys through FireKey only. The second turns each certificate into a
    /// CertificateInfo in certificates and also reports it. Each template and each fetched
    /// attribute set is freed in its own finally block.
    /// </summary>
    public void ListKeys() {
      CheckDllPath();
      if (!loggedIn) throw new DriverException(202, "Please login first.");
      certificates.Clear();
      CkAttribute[] keyTemplate = null;
      try {
        // The class attribute is set to the 4-byte value 4 and the token attribute to one byte of
        // 1, so only token objects of class 4 match.
        CkAttribute classAttr = CreateAttribute(0, BitConverter.GetBytes(4));
        CkAttribute tokenAttr = CreateAttribute(1, new byte[] { 1 });
        keyTemplate = new CkAttribute[] { classAttr, tokenAttr };
        ulong[] keyHandles = FindObjects(keyTemplate);
        // Positions matter: after the read, index 1 is taken as the key type, 2 as the id, 3 as
        // the label and 4 as the value.
        int[] keyAttrTypes = new int[] { 0, 256, 258, 3, 17 };
        for (int i = 0; i < keyHandles.Length; i++) {
          CkAttribute[] values = null;
          try {
            values = GetAttributes(keyHandles[i], keyAttrTypes);
            int keyType = Marshal.ReadInt32(values[1].Value);
            byte[] id = new byte[values[2].ValueLength];
            Marshal.Copy(values[2].Value, id, 0, values[2].ValueLength);
            byte[] label = new byte[values[3].ValueLength];
            Marshal.Copy(values[3].Value, label, 0, values[3].ValueLength);
            // GetAttributes already clamps lengths to zero or more, so a value the token withholds
            // is reported as an empty array.
            byte[] value = new byte[Math.Max(values[4].ValueLength, 0)];
            Marshal.Copy(values[4].Value, value, 0, value.Length);
            // Secret keys are not added to certificates, so -1 is passed as the list index.
            FireKey(id, Util.GetAscii(label), value, "SecretKey", keyType, -1);
          } finally {
            if (values != null) FreeAttributes(values);
          }
        }
      } finally {
        if (keyTemplate != null) FreeAttributes(keyTemplate);
      }
      CkAttribute[] certTemplate = null;
      try {
        // The same search runs again with class value 1. Entries found here are the ones stored in
        // certificates.
        CkAttribute classAttr = CreateAttribute(0, BitConverter.GetBytes(1));
        CkAttribute tokenAttr = CreateAttribute(1, new byte[] { 1 });
        certTemplate = new CkAttribute[] { classAttr, tokenAttr };
        ulong[] certHandles = FindObjects(certTemplate);
        // Positions matter: after the read, index 1 is taken as the certificate type, 2 as the id,
        // 3 as the label, 4 as the subject and 5 as the DER value that becomes PEM.
        int[] certAttrTypes = new int[] { 0, 128, 258, 3, 257, 17 };
        for (int i = 0; i < certHandles.Length; i++) {
          CkAttribute[] values = null;
          try {
            values = GetAttributes(certHandles[i], certAttrTypes);
            // An object with an empty id, label and subject is skipped, because none of them could
            // be used to find its private key.
            if (!(values[2].ValueLength > 0 || values[3].ValueLength > 0 || values[4].ValueLength > 0)) continue;
            int certType = Marshal.ReadInt32(values[1].Value);
            byte[] id = new byte[values[2].ValueLength];
            Marshal.Copy(values[2].Value, id, 0, values[2].ValueLength);
            byte[] labelBytes = new byte[values[3].ValueLength];
            Marshal.Copy(values[3].Value, labelBytes, 0, values[3].ValueLength);
            string label = Util.GetAscii(labelBytes);
            byte[] subject = new byte[values[4].ValueLength];
            Marshal.Copy(values[4].Value, subject, 0, subject.Length);
            byte[] certValue = new byte[values[5].ValueLength];
            Marshal.Copy(values[5].Value, certValue, 0, certValue.Length);
            string certPem = Util.GetAscii(Util.ToPem(certValue, "CERTIFICATE"));
            // FindKey tries the id first, then the subject, then the label, and returns 0 when
            // none matches. A zero handle is stored anyway, and Sign rejects it later in
            // GetPrivateKeyHandle.
            ulong privateKeyHandle = FindKeyHandle(id, subject, labelBytes, true);
            Hashtable properties = new Hashtable();
            DictUtil.Put(properties, "PKCS11_PUBLIC_KEY_PEM", certPem);
            DictUtil.Put(properties, "PKCS11_CERT_NAME", label);
            DictUtil.Put(properties, "PKCS11_KEY_ID", id);
            DictUtil.Put(properties, "PKCS11_CERT_SUBJECT", subject);
            DictUtil.Put(properties, "PKCS11_PRIVATE_KEY_HANDLE", privateKeyHandle);
            DictUtil.Put(properties, "PKCS11_PUBLIC_KEY_HANDLE", certHandles[i]);
            // EncodeCertificate adds the library path, slot id and slot and token identity to the
            // property table before encoding it with the login PIN.
            CertificateInfo certificate = new CertificateInfo(20, EncodeCertificate(properties), password, "*");
            certificates.Add(certificate);
            // The index passed is the new entry's position in certificates. For example, the third
            // certificate added is reported with index 2.
            FireKey(id, label, Util.GetAsciiBytes(certPem), "PublicKey", certType, certificates.Count - 1);
          } finally {
            if (values != null) FreeAttributes(values);
          }
        }
      } finally {
        if (certTemplate != null) FreeAttributes(certTemplate);
      }
    }

    /// <summary>
    /// Reset runs first, so any earlier library, session and list are discarded. Each slot with a
    /// token is logged into with the same PIN, listed and logged out. A failing Login or ListKeys
    /// ends the loop, and its exception propagates after the logout attempt.
    /// </summary>
    public void ListAllKeys(string m, string v) {
      Reset();
      CertificateList allCertificates = new CertificateList();
      SetDllPath(m);
      ListSlots();
      for (int i = 0; i < slots.Count; i++) {
        try {
          SetSlotId(slots[i].SlotId);
          Login(v);
          ListKeys();
          // This must run before the finally block, because Logout clears certificates through
          // ResetSession.
          allCertificates.AddAll(certificates);
        } finally {
          if (IsLoggedIn()) {
            try {
              Logout();
            } catch (Exception) {
            }
          }
        }
      }
      // Each entry was encoded while its own slot was selected, so each carries the slot id it
      // came from. The manager itself is left logged out with no slot set.
      certificates = allCertificates;
    }

    /// <summary>
    /// Takes a snapshot of the current slot and token identity into the table, which
    /// LoadCertificate later compares byte for byte to detect a different reader or token. The
    /// table passed in is modified in place.
    /// </summary>
    public string EncodeCertificate(Hashtable m) {
      DictUtil.Put(m, "PKCS11_DLL_PATH", dllPath);
      // InvalidHandle casts to -1, so encoding with no slot selected stores -1.
      DictUtil.Put(m, "PKCS11_SLOT_ID", (int)slotId);
      IntPtr infoPtr = IntPtr.Zero;
      try {
        infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
        CheckResult(getSlotInfo(slotId, infoPtr), "C_GetSlotInfo");
        CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(infoPtr, typeof(CkSlotInfo));
        CkTokenInfo tokenInfo = default(CkTokenInfo);
        try {
          tokenInfo = GetTokenInfo((int)slotId);
        } catch (Exception) {
        }
        // The raw fixed-width byte arrays are stored, not trimmed strings, so the later comparison
        // includes the padding. Token fields are null when the token read failed.
        DictUtil.Put(m, "PKCS11_SLOT_DESC", slotInfo.SlotDescription);
        DictUtil.Put(m, "PKCS11_MANUFACTURER_ID", slotInfo.ManufacturerId);
        // Each CkVersion field is a one-byte array, so each version is stored as two bytes: major,
        // then minor.
        DictUtil.Put(m, "PKCS11_HARDWARE_VERSION", new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] });
        DictUtil.Put(m, "PKCS11_FIRMWARE_VERSION", new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] });
        DictUtil.Put(m, "PKCS11_TOKEN_LABEL", tokenInfo.Label);
        DictUtil.Put(m, "PKCS11_TOKEN_MANUFACTURER_ID", tokenInfo.ManufacturerId);
        DictUtil.Put(m, "PKCS11_TOKEN_MODEL", tokenInfo.Model);
        DictUtil.Put(m, "PKCS11_SERIAL_NUMBER", tokenInfo.SerialNumber);
      } finally {
        if (infoPtr != IntPtr.Zero) Marshal.FreeHGlobal(infoPtr);
      }
      CertificateEncoder encoder = new CertificateEncoder();
      encoder.Properties = m;
      return encoder.Encode(password);
    }

    /// <summary>
    /// Reloads the library, selects the slot and logs in from the stored properties. It then checks
    /// that the slot and token still match the stored identity and that the token's public PEM
    /// equals the stored one. Finally it locates the key pair and makes it the only entry in
    /// certificates, with currentKey 0.
    /// </summary>
    public void LoadCertificate(Hashtable m, string v) {
      IntPtr infoPtr = IntPtr.Zero;
      try {
        // SetDllPath runs Reset through LoadPkcs11Library, so any previous session, list and
        // monitor are dropped before this load.
        SetDllPath((string)DictUtil.Get(m, "PKCS11_DLL_PATH"));
        SetSlotId((int)DictUtil.Get(m, "PKCS11_SLOT_ID"));
        Login(v);
        infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
        CheckResult(getSlotInfo(slotId, infoPtr), "C_GetSlotInfo");
        CkSlotInfo slotInfo = (CkSlotInfo)Marshal.PtrToStructure(infoPtr, typeof(CkSlotInfo));
        CkTokenInfo tokenInfo = default(CkTokenInfo);
        try {
          tokenInfo = GetTokenInfo((int)slotId);
        } catch (Exception) {
        }
        // A single differing byte in the description, manufacturer or either version rejects the
        // certificate before any key lookup.
        bool slotConsistent = Util.BytesEqual(slotInfo.SlotDescription, (byte[])DictUtil.Get(m, "PKCS11_SLOT_DESC"))
          && Util.BytesEqual(slotInfo.ManufacturerId, (byte[])DictUtil.Get(m, "PKCS11_MANUFACTURER_ID"))
          && Util.BytesEqual(new byte[] { slotInfo.HardwareVersion.Major[0], slotInfo.HardwareVersion.Minor[0] }, (byte[])DictUtil.Get(m, "PKCS11_HARDWARE_VERSION"))
          && Util.BytesEqual(new byte[] { slotInfo.FirmwareVersion.Major[0], slotInfo.FirmwareVersion.Minor[0] }, (byte[])DictUtil.Get(m, "PKCS11_FIRMWARE_VERSION"));
        if (!slotConsistent) {
          throw new DriverException(202, "Slot is not consistent");
        }
        bool tokenConsistent = Util.BytesEqual(tokenInfo.Label, (byte[])DictUtil.Get(m, "PKCS11_TOKEN_LABEL"))
          && Util.BytesEqual(tokenInfo.ManufacturerId, (byte[])DictUtil.Get(m, "PKCS11_TOKEN_MANUFACTURER_ID"))
          && Util.BytesEqual(tokenInfo.Model, (byte[])DictUtil.Get(m, "PKCS11_TOKEN_MODEL"))
          && Util.BytesEqual(tokenInfo.SerialNumber, (byte[])DictUtil.Get(m, "PKCS11_SERIAL_NUMBER"));
        if (!tokenConsistent) {
          throw new DriverException(202, "Token is not consistent");
        }
        byte[] id = (byte[])DictUtil.Get(m, "PKCS11_KEY_ID");
        string certName = (string)DictUtil.Get(m, "PKCS11_CERT_NAME");
        byte[] subject = DictUtil.Contains(m, "PKCS11_CERT_SUBJECT") ? (byte[])DictUtil.Get(m, "PKCS11_CERT_SUBJECT") : new byte[0];
        string storedPem = (string)DictUtil.Get(m, "PKCS11_PUBLIC_KEY_PEM");
        // GetPublicPem prefers a certificate object with this id and falls back to a public key
        // object. The stored PEM must match the result exactly as a string.
        string tokenPem = GetPublicPem(id);
        if (!storedPem.Equals(tokenPem)) throw new DriverException(202, "Invalid PKCS#11 certificate store");
        currentKey = -1;
        // FindKeyPair fills index 0 with the public key handle and index 1 with the private key
        // handle, using 0 where no match is found.
        ulong[] keyHandles = new ulong[2];
        FindKeyPair(id, subject, Util.GetAsciiBytes(certName), keyHandles);
        // Only a public key match selects the entry. A missing private key still leaves 0 in the
        // table, which Sign reports through GetPrivateKeyHandle.
        if (keyHandles[0] != 0UL) {
          certificates.Clear();
          DictUtil.Put(m, "PKCS11_PUBLIC_KEY_HANDLE", keyHandles[0]);
          DictUtil.Put(m, "PKCS11_PRIVATE_KEY_HANDLE", keyHandles[1]);
          CertificateInfo certificate = new CertificateInfo(20, EncodeCertificate(m), v, "*");
          certificates.Add(certificate);
          currentKey = 0;
        }
        if (!(currentKey >= 0)) {
          throw new DriverException(202, "No matched found");
        }
      } catch (Exception ex) {
        // Every failure is wrapped with the same prefix, including the consistency errors thrown
        // above. The unmanaged slot buffer is freed in the finally block.
        throw new DriverException(202, "Failed to load certificate: " + DriverException.GetMessage(ex));
      } finally {
        if (infoPtr != IntPtr.Zero) Marshal.FreeHGlobal(infoPtr);
      }
    }

    /// <summary>
    /// Only certificates flagged as PKCS#11 are accepted. The stored property table and password
    /// are passed on unchanged.
    /// </summary>
    public void LoadCertificate(CertificateInfo m) {
      if (!m.IsPkcs11()) {
        throw new DriverException(202, "Cannot load a non-PKCS#11 certificate");
      }
      LoadCertificate(m.GetProperties(), m.GetPassword());
    }

    /// <summary>
    /// Needs a login and a selected key. Signs inputData with the private key handle of
    /// certificates[currentKey], using mechanismType and algorithmParameter, and places the result
    /// in outputData.
    /// </summary>
    public void Sign() {
      CheckDllPath();
      IntPtr keyHandle;
      CkMechanism mechanism;
      IntPtr mechanismPtr, signaturePtr;
      int er;
      IntPtr signatureLength;
      if (!loggedIn) {
        throw new DriverException(202, "Please login first.");
      }
      if (currentKey < 0) {
        throw new DriverException(202, "No key is selected for the sign operation");
      }
      // Cleared before any native call, so a failed sign never leaves the previous signature in
      // outputData.
      outputData = ByteArrays.Empty;
      keyHandle = new IntPtr((long)GetPrivateKeyHandle(currentKey));
      mechanism = default(CkMechanism);
      mechanismPtr = IntPtr.Zero;
      signaturePtr = IntPtr.Zero;
      try {
        // The mechanism struct is marshaled into its own unmanaged block. Its parameter bytes are
        // a separate allocation owned by the struct, and both are freed in the finally block.
        mechanism = CreateMechanism(mechanismType, algorithmParameter);
        mechanismPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkMechanism)));
        Marshal.StructureToPtr(mechanism, mechanismPtr, false);
        er = signInit(session, mechanismPtr, keyHandle);
        CheckResult(er, "C_SignInit");
        signatureLength = IntPtr.Zero;
        // The first C_Sign call has a null output buffer and only reports the needed length. For
        // example, a reported 256 gives a 256-byte buffer for the second call.
        er = sign(session, inputData, new IntPtr(inputData.Length), IntPtr.Zero, ref signatureLength);
        CheckResult(er, "C_Sign");
        signaturePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(byte)) * (int)signatureLength);
        er = sign(session, inputData, new IntPtr(inputData.Length), signaturePtr, ref signatureLength);
        CheckResult(er, "C_Sign");
        // The second call may write back a smaller length, so outputData is sized from the updated
        // value, not the first estimate.
        outputData = new byte[(int)signatureLength];
        Marshal.Copy(signaturePtr, outputData, 0, (int)signatureLength);
      } finally {
        if (mechanism.Parameter != IntPtr.Zero) Marshal.FreeHGlobal(mechanism.Parameter);
        if (mechanismPtr != IntPtr.Zero) Marshal.FreeHGlobal(mechanismPtr);
        if (signaturePtr != IntPtr.Zero) Marshal.FreeHGlobal(signaturePtr);
      }
    }

    public void FireSlot(int m, string v, string y, bool aa, string ad, string ag, string ai) {
      if (owner != null) owner.OnSlot(m, v, y, aa, ad, ag, ai);
    }

    /// <summary>
    /// Status 0 means the event slot had a token when the slot list was read. Both the owner
    /// callback and slotStatusChanged receive it, with TokenPresent true only for 0.
    /// </summary>
    public void FireSlotStatus(int m, int v) {
      if (owner != null) owner.OnSlotStatus(m, v);
      if (slotStatusChanged != null) {
        SlotStatusEventArgs args = new SlotStatusEventArgs();
        args.SlotId = m;
        args.TokenPresent = v == 0;
        slotStatusChanged(this, args);
      }
    }

    public override void FireError(int m, string v) {
      if (owner != null) owner.OnError(m, v);
    }

    /// <summary>
    /// The last argument is the certificates index for public keys and -1 for secret keys.
    /// </summary>
    public void FireKey(byte[] m, string v, byte[] y, string aa, int ad, int ag) {
      if (owner != null) owner.OnKey(m, v, y, aa, ad, ag);
    }

    /// <summary>
    /// Throws through CheckResult when the call fails. Every caller catches that and continues with
    /// the default struct.
    /// </summary>
    private CkTokenInfo GetTokenInfo(int m) {
      CkTokenInfo info = default(CkTokenInfo);
      IntPtr infoPtr = IntPtr.Zero;
      try {
        infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkTokenInfo)));
        int er = getTokenInfo(new IntPtr(m), infoPtr);
        CheckResult(er, "C_GetTokenInfo");
        info = (CkTokenInfo)Marshal.PtrToStructure(infoPtr, typeof(CkTokenInfo));
      } finally {
        if (infoPtr != IntPtr.Zero) Marshal.FreeHGlobal(infoPtr);
      }
      return info;
    }

    /// <summary>
    /// Only a true argument releases anything. Reset then stops the monitor, closes the session and
    /// unloads the library.
    /// </summary>
    public override void Release(bool m) {
      if (m) Reset();
    }

    /// <summary>
    /// Runs one pass of the monitor logic on the caller's thread. It returns -1 when the wait call
    /// reports anything but success or no slots are counted, 0 when the event slot is among the
    /// slots with a token, and 1 otherwise.
    /// </summary>
    public int CheckSlotEvent() {
      uint eventSlot = 0;
      int er = waitForSlotEvent(new IntPtr(0x00000001), ref eventSlot, IntPtr.Zero);
      if (er != 0x00000000) {
        return -1;
      }
      IntPtr slotCount = IntPtr.Zero;
      // The first call counts all slots, since its argument is false. The array is sized from that
      // count, then filled with the token-present slots only.
      getSlotList(false, null, ref slotCount);
      if (slotCount == IntPtr.Zero) return -1;
      uint[] slotIds = new uint[(int)slotCount];
      getSlotList(true, slotIds, ref slotCount);
      bool found = false;
      for (int i = 0; i < (int)slotCount; i++) {
        if (slotIds[i] == eventSlot) {
          found = true;
          break;
        }
      }
      return found ? 0 : 1;
    }

    /// <summary>
    /// Waits for slot events until stopMonitor is raised. For each event it checks whether the slot
    /// now has a token and raises FireSlotStatus. For example, with tokens in slots 0 and 2, an
    /// event on slot 1 is not found and reports status 1.
    /// </summary>
    private void MonitorSlots() {
      uint eventSlot = 0;
      while (!stopMonitor) {
        int er = waitForSlotEvent(new IntPtr(0x00000001), ref eventSlot, IntPtr.Zero);
        // 0x8 is CKR_NO_EVENT in CheckResult's table. A 200 ms sleep then keeps the loop from
        // spinning. Other error codes loop again at once.
        if (er == 0x00000008) {
          System.Threading.Thread.Sleep(200);
        } else if (er == 0x00000000) {
          IntPtr slotCount = IntPtr.Zero;
          getSlotList(false, null, ref slotCount);
          // When no slots are counted the event is dropped without a callback.
          if (slotCount == IntPtr.Zero) continue;
          uint[] slotIds = new uint[(int)slotCount];
          getSlotList(true, slotIds, ref slotCount);
          bool found = false;
          for (int i = 0; i < (int)slotCount; i++) {
            if (slotIds[i] == eventSlot) {
              found = true;
              break;
            }
          }
          FireSlotStatus((int)eventSlot, found ? 0 : 1);
        }
      }
    }

    /// <summary>
    /// Reset runs first, so any earlier module is unloaded before the new one loads. Every listed
    /// export must resolve or the load fails as a whole. C_Initialize runs only after all are
    /// bound.
    /// </summary>
    private void LoadPkcs11Library() {
      Reset();
      IntPtr func;
      int er;
      if (Util.IsNullOrEmpty(dllPath)) {
        return;
      }
      try {
        libraryHandle = NativeLoadLibrary(dllPath);
        if (libraryHandle == IntPtr.Zero) {
          throw new DriverException(0, "Failed to load PKCS11 library (" + dllPath + ").");
        }
        // Each export is resolved, checked for a null address, then wrapped as a Cdecl delegate of
        // the matching signature.
        func = NativeGetProcAddress(libraryHandle, "C_Initialize");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Initialize function."); }
        initialize = (InitializeFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(InitializeFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Finalize");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Finalize function."); }
        finalize = (FinalizeFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(FinalizeFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GetSlotList");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GetSlotList function."); }
        getSlotList = (GetSlotListFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GetSlotListFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GetSlotInfo");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GetSlotInfo function."); }
        getSlotInfo = (GetSlotInfoFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GetSlotInfoFunc));
        func = NativeGetProcAddress(libraryHandle, "C_OpenSession");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_OpenSession function."); }
        openSession = (OpenSessionFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(OpenSessionFunc));
        func = NativeGetProcAddress(libraryHandle, "C_CloseSession");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_CloseSession function."); }
        closeSession = (CloseSessionFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(CloseSessionFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Login");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Login function."); }
        login = (LoginFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(LoginFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Logout");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Logout function."); }
        logout = (LogoutFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(LogoutFunc));
        func = NativeGetProcAddress(libraryHandle, "C_FindObjectsInit");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_FindObjectsInit function."); }
        findObjectsInit = (FindObjectsInitFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(FindObjectsInitFunc));
        func = NativeGetProcAddress(libraryHandle, "C_FindObjects");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_FindObjects function."); }
        findObjects = (FindObjectsFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(FindObjectsFunc));
        func = NativeGetProcAddress(libraryHandle, "C_FindObjectsFinal");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_FindObjectsFinal function."); }
        findObjectsFinal = (FindObjectsFinalFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(FindObjectsFinalFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GetAttributeValue");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GetAttributeValue function."); }
        getAttributeValue = (GetAttributeValueFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GetAttributeValueFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GetTokenInfo");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GetTokenInfo function."); }
        getTokenInfo = (GetTokenInfoFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GetTokenInfoFunc));
        func = NativeGetProcAddress(libraryHandle, "C_SignInit");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_SignInit function."); }
        signInit = (SignInitFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(SignInitFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Sign");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Sign function."); }
        sign = (SignFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(SignFunc));
        func = NativeGetProcAddress(libraryHandle, "C_VerifyInit");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_VerifyInit function."); }
        verifyInit = (VerifyInitFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(VerifyInitFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Verify");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Verify function."); }
        verify = (VerifyFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(VerifyFunc));
        func = NativeGetProcAddress(libraryHandle, "C_EncryptInit");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_EncryptInit function."); }
        encryptInit = (EncryptInitFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(EncryptInitFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Encrypt");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Encrypt function."); }
        encrypt = (EncryptFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(EncryptFunc));
        func = NativeGetProcAddress(libraryHandle, "C_DecryptInit");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_DecryptInit function."); }
        decryptInit = (DecryptInitFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(DecryptInitFunc));
        func = NativeGetProcAddress(libraryHandle, "C_Decrypt");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_Decrypt function."); }
        decrypt = (DecryptFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(DecryptFunc));
        func = NativeGetProcAddress(libraryHandle, "C_SignEncryptUpdate");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_SignEncryptUpdate function."); }
        signEncryptUpdate = (SignEncryptUpdateFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(SignEncryptUpdateFunc));
        func = NativeGetProcAddress(libraryHandle, "C_DecryptVerifyUpdate");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_DecryptVerifyUpdate function."); }
        decryptVerifyUpdate = (DecryptVerifyUpdateFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(DecryptVerifyUpdateFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GenerateKey");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GenerateKey function."); }
        generateKey = (GenerateKeyFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GenerateKeyFunc));
        func = NativeGetProcAddress(libraryHandle, "C_GenerateKeyPair");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_GenerateKeyPair function."); }
        generateKeyPair = (GenerateKeyPairFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(GenerateKeyPairFunc));
        func = NativeGetProcAddress(libraryHandle, "C_WrapKey");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_WrapKey function."); }
        wrapKey = (WrapKeyFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(WrapKeyFunc));
        func = NativeGetProcAddress(libraryHandle, "C_UnwrapKey");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_UnwrapKey function."); }
        unwrapKey = (UnwrapKeyFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(UnwrapKeyFunc));
        func = NativeGetProcAddress(libraryHandle, "C_DestroyObject");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_DestroyObject function."); }
        destroyObject = (DestroyObjectFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(DestroyObjectFunc));
        func = NativeGetProcAddress(libraryHandle, "C_WaitForSlotEvent");
        if (func == IntPtr.Zero) { throw new DriverException(202, "Invalid library: Cannot load C_WaitForSlotEvent function."); }
        waitForSlotEvent = (WaitForSlotEventFunc)Marshal.GetDelegateForFunctionPointer(func, typeof(WaitForSlotEventFunc));
        // A null init argument is passed. 0x191, CKR_CRYPTOKI_ALREADY_INITIALIZED in CheckResult's
        // table, also counts as success, so a library already set up by the same process still
        // loads.
        er = initialize(IntPtr.Zero);
        if (er != 0x00000000 && er != 0x00000191) {
          throw new DriverException(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + er);
        }
      } catch (Exception ex) {
        // The path is cleared and the module freed before rethrowing, so CheckDllPath blocks later
        // calls.
        dllPath = "";
        if (libraryHandle != IntPtr.Zero) {
          NativeFreeLibrary(libraryHandle);
          libraryHandle = IntPtr.Zero;
        }
        throw new DriverException(ex);
      }
    }

    private void CheckDllPath() {
      if (Util.IsNullOrEmpty(dllPath)) { throw new DriverException(202, "Please set DllPath first."); }
    }

    /// <summary>
    /// Returns only for 0. Every other code throws DriverException 900 with the function name and
    /// the code's symbolic name.
    /// </summary>
    private void CheckResult(int m, string v) {
      string y = "Failed to call function " + v + ": ";
      switch (m) {
        case 0x00000000: return;
        case 0x00000001: y += "CKR_CANCEL(0x00000001)"; break;
        case 0x00000002: y += "CKR_HOST_MEMORY(0x00000002)"; break;
        case 0x00000003: y += "CKR_SLOT_ID_INVALID(0x00000003)"; break;
        case 0x00000005: y += "CKR_GENERAL_ERROR(0x00000005)"; break;
        case 0x00000006: y += "CKR_FUNCTION_FAILED(0x00000006)"; break;
        case 0x00000007: y += "CKR_ARGUMENTS_BAD(0x00000007)"; break;
        case 0x00000008: y += "CKR_NO_EVENT(0x00000008)"; break;
        case 0x00000009: y += "CKR_NEED_TO_CREATE_THREADS(0x00000009)"; break;
        case 0x0000000A: y += "CKR_CANT_LOCK(0x0000000A)"; break;
        case 0x00000010: y += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)"; break;
        case 0x00000011: y += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)"; break;
        case 0x00000012: y += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)"; break;
        case 0x00000013: y += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)"; break;
        case 0x00000020: y += "CKR_DATA_INVALID(0x00000020)"; break;
        case 0x00000021: y += "CKR_DATA_LEN_RANGE(0x00000021)"; break;
        case 0x00000030: y += "CKR_DEVICE_ERROR(0x00000030)"; break;
        case 0x00000031: y += "CKR_DEVICE_MEMORY(0x00000031)"; break;
        case 0x00000032: y += "CKR_DEVICE_REMOVED(0x00000032)"; break;
        case 0x00000040: y += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)"; break;
        case 0x00000041: y += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)"; break;
        case 0x00000050: y += "CKR_FUNCTION_CANCELED(0x00000050)"; break;
        case 0x00000051: y += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)"; break;
        case 0x00000054: y += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)"; break;
        case 0x00000060: y += "CKR_KEY_HANDLE_INVALID(0x00000060)"; break;
        case 0x00000062: y += "CKR_KEY_SIZE_RANGE(0x00000062)"; break;
        case 0x00000063: y += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)"; break;
        case 0x00000064: y += "CKR_KEY_NOT_NEEDED(0x00000064)"; break;
        case 0x00000065: y += "CKR_KEY_CHANGED(0x00000065)"; break;
        case 0x00000066: y += "CKR_KEY_NEEDED(0x00000066)"; break;
        case 0x00000067: y += "CKR_KEY_INDIGESTIBLE(0x00000067)"; break;
        case 0x00000068: y += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)"; break;
        case 0x00000069: y += "CKR_KEY_NOT_WRAPPABLE(0x00000069)"; break;
        case 0x0000006A: y += "CKR_KEY_UNEXTRACTABLE(0x0000006A)"; break;
        case 0x00000070: y += "CKR_MECHANISM_INVALID(0x00000070)"; break;
        case 0x00000071: y += "CKR_MECHANISM_PARAM_INVALID(0x00000071)"; break;
        case 0x00000082: y += "CKR_OBJECT_HANDLE_INVALID(0x00000082)"; break;
        case 0x00000090: y += "CKR_OPERATION_ACTIVE(0x00000090)"; break;
        case 0x00000091: y += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)"; break;
        case 0x000000A0: y += "CKR_PIN_INCORRECT(0x000000A0)"; break;
        case 0x000000A1: y += "CKR_PIN_INVALID(0x000000A1)"; break;
        case 0x000000A2: y += "CKR_PIN_LEN_RANGE(0x000000A2)"; break;
        case 0x000000A3: y += "CKR_PIN_EXPIRED(0x000000A3)"; break;
        case 0x000000A4: y += "CKR_PIN_LOCKED(0x000000A4)"; break;
        case 0x000000B0: y += "CKR_SESSION_CLOSED(0x000000B0)"; break;
        case 0x000000B1: y += "CKR_SESSION_COUNT(0x000000B1)"; break;
        case 0x000000B3: y += "CKR_SESSION_HANDLE_INVALID(0x000000B3)"; break;
        case 0x000000B4: y += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)"; break;
        case 0x000000B5: y += "CKR_SESSION_READ_ONLY(0x000000B5)"; break;
        case 0x000000B6: y += "CKR_SESSION_EXISTS(0x000000B6)"; break;
        case 0x000000B7: y += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)"; break;
        case 0x000000B8: y += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)"; break;
        case 0x000000C0: y += "CKR_SIGNATURE_INVALID(0x000000C0)"; break;
        case 0x000000C1: y += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)"; break;
        case 0x000000D0: y += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)"; break;
        case 0x000000D1: y += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)"; break;
        case 0x000000E0: y += "CKR_TOKEN_NOT_PRESENT(0x000000E0)"; break;
        case 0x000000E1: y += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)"; break;
        case 0x000000E2: y += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)"; break;
        case 0x000000F0: y += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)"; break;
        case 0x000000F1: y += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)"; break;
        case 0x000000F2: y += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)"; break;
        case 0x00000100: y += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)"; break;
        case 0x00000101: y += "CKR_USER_NOT_LOGGED_IN(0x00000101)"; break;
        case 0x00000102: y += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)"; break;
        case 0x00000103: y += "CKR_USER_TYPE_INVALID(0x00000103)"; break;
        case 0x00000104: y += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)"; break;
        case 0x00000105: y += "CKR_USER_TOO_MANY_TYPES(0x00000105)"; break;
        case 0x00000110: y += "CKR_WRAPPED_KEY_INVALID(0x00000110)"; break;
        case 0x00000112: y += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)"; break;
        case 0x00000113: y += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)"; break;
        case 0x00000114: y += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)"; break;
        case 0x00000115: y += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)"; break;
        case 0x00000120: y += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)"; break;
        case 0x00000121: y += "CKR_RANDOM_NO_RNG(0x00000121)"; break;
        case 0x00000130: y += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)"; break;
        case 0x00000150: y += "CKR_BUFFER_TOO_SMALL(0x00000150)"; break;
        case 0x00000160: y += "CKR_SAVED_STATE_INVALID(0x00000160)"; break;
        case 0x00000170: y += "CKR_INFORMATION_SENSITIVE(0x00000170)"; break;
        case 0x00000180: y += "CKR_STATE_UNSAVEABLE(0x00000180)"; break;
        case 0x00000190: y += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)"; break;
        case 0x00000191: y += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)"; break;
        case 0x000001A0: y += "CKR_MUTEX_BAD(0x000001A0)"; break;
        case 0x000001A1: y += "CKR_MUTEX_NOT_LOCKED(0x000001A1)"; break;
        case 0x000001B0: y += "CKR_NEW_PIN_MODE(0x000001B0)"; break;
        case 0x000001B1: y += "CKR_NEXT_OTP(0x000001B1)"; break;
        case 0x00000200: y += "CKR_FUNCTION_REJECTED(0x00000200)"; break;
        // Codes outside the table are shown as eight hex digits. A negative int prints in two's
        // complement, so -1 appears as CKR_VENDOR_DEFINED(0xFFFFFFFF).
        default: y = y + "CKR_VENDOR_DEFINED(0x" + m.ToString("X8") + ")"; break;
      }
      throw new DriverException(900, y);
    }

    /// <summary>
    /// Clears login and per-operation state but leaves the session handle and delegates alone.
    /// Logout closes the session before calling this, and SetSlotId sets a new slot right after it.
    /// </summary>
    private void ResetSession() {
      password = "";
      loggedIn = false;
      currentKey = -1;
      slotId = InvalidHandle;
      mechanismType = 1;
      keyId = ByteArrays.Empty;
      keyLength = -1;
      algorithmParameter = ByteArrays.Empty;
      inputData = ByteArrays.Empty;
      outputData = ByteArrays.Empty;
      certificates.Clear();
    }

    /// <summary>
    /// The bytes are copied into a new unmanaged buffer that the caller must free, through
    /// FreeAttributes or directly. Null or empty input gives a zero pointer and zero length, which
    /// GetAttributes uses to ask only for sizes.
    /// </summary>
    private CkAttribute CreateAttribute(int m, byte[] v) {
      CkAttribute y = default(CkAttribute);
      y.Type = m;
      if (v != null && v.Length > 0) {
        y.ValueLength = v.Length;
        y.Value = Marshal.AllocHGlobal(v.Length);
        Marshal.Copy(v, 0, y.Value, v.Length);
      } else {
        y.ValueLength = 0;
        y.Value = IntPtr.Zero;
      }
      return y;
    }

    /// <summary>
    /// Packs the structs into one contiguous unmanaged block. On a 64-bit process the packed struct
    /// is 4 + 8 + 4 = 16 bytes, so element 2 starts 32 bytes past the base. Only pointers are
    /// copied, so the value buffers stay owned by the array.
    /// </summary>
    private IntPtr ToNativeArray(CkAttribute[] m) {
      IntPtr nativePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkAttribute)) * m.Length);
      long y = nativePtr.ToInt64();
      for (int i = 0; i < m.Length; i++) {
        IntPtr item = new IntPtr(y + i * Marshal.SizeOf(typeof(CkAttribute)));
        Marshal.StructureToPtr(m[i], item, false);
      }
      return nativePtr;
    }

    /// <summary>
    /// Frees each value buffer and zeroes its pointer in the array, so a second call on the same
    /// array frees nothing twice.
    /// </summary>
    private void FreeAttributes(CkAttribute[] m) {
      for (int i = 0; i < m.Length; i++) {
        if (m[i].Value != IntPtr.Zero) Marshal.FreeHGlobal(m[i].Value);
        m[i].Value = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Reads the structs back from a block that ToNativeArray filled. The Value pointers point to
    /// the same buffers that were written, so no new value memory is created.
    /// </summary>
    private CkAttribute[] FromNativeArray(IntPtr m, int v) {
      CkAttribute[] y = new CkAttribute[v];
      long aa = m.ToInt64();
      for (int i = 0; i < v; i++) {
        IntPtr item = new IntPtr(aa + i * Marshal.SizeOf(typeof(CkAttribute)));
        y[i] = (CkAttribute)Marshal.PtrToStructure(item, typeof(CkAttribute));
      }
      return y;
    }

    /// <summary>
    /// Reads the requested attributes of one object in two passes. The first passes null buffers so
    /// the library reports each length. The second passes buffers of those sizes. The caller owns
    /// the returned array's buffers and must free them with FreeAttributes.
    /// </summary>
    private CkAttribute[] GetAttributes(ulong m, int[] v) {
      IntPtr nativePtr = IntPtr.Zero;
      CkAttribute[] attrs = null;
      try {
        attrs = new CkAttribute[v.Length];
        for (int i = 0; i < attrs.Length; i++) {
          attrs[i] = CreateAttribute(v[i], null);
        }
        IntPtr objectHandle = new IntPtr((long)m);
        IntPtr attrCount = new IntPtr(attrs.Length);
        nativePtr = ToNativeArray(attrs);
        int er = getAttributeValue(session, objectHandle, nativePtr, attrCount);
        // 17 is CKR_ATTRIBUTE_SENSITIVE: the other attributes are still returned, and a sensitive
        // one reports an unavailable (negative) length, read as empty.
        if (er != 17) CheckResult(er, "C_GetAttributeValue");
        CkAttribute[] sized = FromNativeArray(nativePtr, attrs.Length);
        for (int i = 0; i < attrs.Length; i++) {
          // Negative lengths become 0. For example, reported lengths 4, 16 and -1 give buffers of
          // 4, 16 and 0 bytes.
          attrs[i].ValueLength = Math.Max(sized[i].ValueLength, 0);
          attrs[i].Value = Marshal.AllocHGlobal(attrs[i].ValueLength);
        }
        // The sizing block is freed and rebuilt because it still holds the null Value pointers
        // from the first pass.
        Marshal.FreeHGlobal(nativePtr);
        nativePtr = IntPtr.Zero;
        nativePtr = ToNativeArray(attrs);
        er = getAttributeValue(session, objectHandle, nativePtr, attrCount);
        if (er != 17) CheckResult(er, "C_GetAttributeValue");
        // The array returned reuses the buffers allocated above, with the lengths the second pass
        // wrote back.
        return FromNativeArray(nativePtr, attrs.Length);
      } finally {
        if (nativePtr != IntPtr.Zero) {
          Marshal.FreeHGlobal(nativePtr);
          nativePtr = IntPtr.Zero;
        }
      }
    }

    /// <summary>
    /// The parameter bytes are copied into unmanaged memory the caller must free. Sign releases
    /// them through Parameter. Empty parameters give a zero pointer and zero length.
    /// </summary>
    private CkMechanism CreateMechanism(int m, byte[] v) {
      CkMechanism y = default(CkMechanism);
      y.Mechanism = new IntPtr(m);
      if (v != null && v.Length > 0) {
        y.Parameter = Marshal.AllocHGlobal(v.Length);
        Marshal.Copy(v, 0, y.Parameter, v.Length);
        y.ParameterLength = new IntPtr(v.Length);
      } else {
        y.Parameter = IntPtr.Zero;
        y.ParameterLength = IntPtr.Zero;
      }
      return y;
    }

    /// <summary>
    /// Fetches matching handles one at a time until a call fails or returns no object. A failure
    /// inside the loop only ends the list. For example, three matches give three calls that return
    /// 1 and a fourth that returns 0, so the array has three handles.
    /// </summary>
    private ulong[] FindObjects(CkAttribute[] m) {
      List<ulong> handles = new List<ulong>();
      int er = 0;
      IntPtr nativeTemplate = IntPtr.Zero;
      try {
        // The template block is freed as soon as the init call returns, whether or not it
        // succeeded. The attribute value buffers stay with the caller.
        nativeTemplate = ToNativeArray(m);
        er = findObjectsInit(session, nativeTemplate, new IntPtr(m.Length));
        CheckResult(er, "C_FindObjectsInit");
      } finally {
        if (nativeTemplate != IntPtr.Zero) {
          Marshal.FreeHGlobal(nativeTemplate);
          nativeTemplate = IntPtr.Zero;
        }
      }
      IntPtr[] found = new IntPtr[] { IntPtr.Zero };
      IntPtr foundCount = IntPtr.Zero;
      IntPtr maxCount = new IntPtr(1);
      while (true) {
        er = findObjects(session, found, maxCount, ref foundCount);
        bool more = er == 0x00000000 && (long)foundCount == 1L;
        if (!more) {
          break;
        }
        handles.Add((ulong)(long)found[0]);
      }
      // The search is always finalized once the init call succeeds. A finalize error throws, and
      // the handles collected are then lost.
      er = findObjectsFinal(session);
      CheckResult(er, "C_FindObjectsFinal");
      return handles.ToArray();
    }

    /// <summary>
    /// Looks up the first token object of class 1 with the given id and returns its value attribute
    /// as a PEM certificate. It returns an empty string when nothing matches.
    /// </summary>
    private string GetCertificatePem(byte[] m) {
      string v = "";
      CkAttribute[] template = null;
      try {
        CkAttribute classAttr = CreateAttribute(0, BitConverter.GetBytes(1));
        CkAttribute tokenAttr = CreateAttribute(1, new byte[] { 1 });
        CkAttribute idAttr = CreateAttribute(258, m);
        template = new CkAttribute[] { classAttr, tokenAttr, idAttr };
        ulong[] handles = FindObjects(template);
        if (handles.Length > 0) {
          CkAttribute[] values = null;
          try {
            values = GetAttributes(handles[0], new int[] { 17 });
            byte[] certValue = new byte[values[0].ValueLength];
            Marshal.Copy(values[0].Value, certValue, 0, certValue.Length);
            return Util.GetAscii(Util.ToPem(certValue, "CERTIFICATE"));
          } finally {
            if (values != null) FreeAttributes(values);
          }
        }
      } finally {
        if (template != null) FreeAttributes(template);
      }
      return v;
    }

    /// <summary>
    /// Returns an empty string when no public key object with that id exists. The key type is then
    /// read from the object itself because -1 is passed.
    /// </summary>
    private string GetPublicKeyPemById(byte[] m) {
      ulong v = FindKeyById(m, false);
      return v == 0UL ? "" : GetPublicKeyPem(v, -1);
    }

    /// <summary>
    /// True searches the class value that FindKeyPair stores as the private key handle (3). False
    /// searches class 2. The first match is returned, or 0 when there is none.
    /// </summary>
    private ulong FindKeyById(byte[] m, bool v) {
      CkAttribute[] template = null;
      try {
        CkAttribute classAttr = CreateAttribute(0, BitConverter.GetBytes(v ? 3 : 2));
        CkAttribute tokenAttr = CreateAttribute(1, new byte[] { 1 });
        CkAttribute idAttr = CreateAttribute(258, m);
        template = new CkAttribute[] { classAttr, tokenAttr, idAttr };
        ulong[] handles = FindObjects(template);
        return handles.Length > 0 ? handles[0] : 0UL;
      } finally {
        if (template != null) FreeAttributes(template);
      }
    }

    /// <summary>
    /// All five attributes are built up front and each is freed in the finally block. The searches
    /// run in order by id, then subject, then label, and stop at the first search with a hit.
    /// </summary>
    private ulong FindKey(byte[] m, byte[] v, byte[] y, byte[] aa) {
      CkAttribute classAttr = default(CkAttribute), tokenAttr = default(CkAttribute), idAttr = default(CkAttribute), subjectAttr = default(CkAttribute), labelAttr = default(CkAttribute);
      try {
        classAttr = CreateAttribute(0, m);
        tokenAttr = CreateAttribute(1, new byte[] { 1 });
        idAttr = CreateAttribute(258, v);
        subjectAttr = CreateAttribute(257, y);
        labelAttr = CreateAttribute(3, aa);
        ulong[] handles = FindObjects(new CkAttribute[] { classAttr, tokenAttr, idAttr });
        if (handles.Length > 0) return handles[0];
        handles = FindObjects(new CkAttribute[] { classAttr, tokenAttr, subjectAttr });
        if (handles.Length > 0) return handles[0];
        handles = FindObjects(new CkAttribute[] { classAttr, tokenAttr, labelAttr });
        if (handles.Length > 0) return handles[0];
      } finally {
        if (classAttr.Value != IntPtr.Zero) Marshal.FreeHGlobal(classAttr.Value);
        if (tokenAttr.Value != IntPtr.Zero) Marshal.FreeHGlobal(tokenAttr.Value);
        if (idAttr.Value != IntPtr.Zero) Marshal.FreeHGlobal(idAttr.Value);
        if (subjectAttr.Value != IntPtr.Zero) Marshal.FreeHGlobal(subjectAttr.Value);
        if (labelAttr.Value != IntPtr.Zero) Marshal.FreeHGlobal(labelAttr.Value);
      }
      return 0UL;
    }

    /// <summary>
    /// Argument order changes here: the id, subject and label become the second to fourth arguments
    /// of FindKey, after the class bytes.
    /// </summary>
    private ulong FindKeyHandle(byte[] m, byte[] v, byte[] y, bool aa) {
      byte[] keyClass = BitConverter.GetBytes(aa ? 3 : 2);
      ulong handle = FindKey(keyClass, m, v, y);
      return handle;
    }

    /// <summary>
    /// An array that is null or not exactly two long is left untouched without an error. Callers
    /// read zeros in that case only if they set them beforehand.
    /// </summary>
    private void FindKeyPair(byte[] m, byte[] v, byte[] y, ulong[] aa) {
      if (aa == null || aa.Length != 2) return;
      aa[0] = FindKeyHandle(m, v, y, false);
      aa[1] = FindKeyHandle(m, v, y, true);
    }

    /// <summary>
    /// Builds a PEM public key from an object's key attributes. A negative key type is first read
    /// from the object. Type 0 is decoded as RSA and type 3 as an elliptic-curve key, and any other
    /// type gives an empty string.
    /// </summary>
    private string GetPublicKeyPem(ulong m, int v) {
      int[] attrTypes = null;
      string pem;
      if (v < 0) {
        CkAttribute[] keyTypeAttr = null;
        try {
          attrTypes = new int[] { 256 };
          keyTypeAttr = GetAttributes(m, attrTypes);
          v = Marshal.ReadInt32(keyTypeAttr[0].Value);
        } finally {
          if (keyTypeAttr != null) FreeAttributes(keyTypeAttr);
        }
      }
      if (v == 0) {
        // The first requested attribute fills the modulus and the second the exponent.
        // RsaUtil.Normalize runs on both before they are encoded.
        attrTypes = new int[] { 288, 290 };
        CkAttribute[] values = null;
        try {
          values = GetAttributes(m, attrTypes);
          RSAParameters rsaParameters = default(RSAParameters);
          rsaParameters.Modulus = new byte[values[0].ValueLength];
          Marshal.Copy(values[0].Value, rsaParameters.Modulus, 0, rsaParameters.Modulus.Length);
          rsaParameters.Exponent = new byte[values[1].ValueLength];
          Marshal.Copy(values[1].Value, rsaParameters.Exponent, 0, rsaParameters.Exponent.Length);
          RsaUtil.Normalize(ref rsaParameters);
          pem = KeyEncoder.RsaToPem(rsaParameters);
        } finally {
          if (values != null) FreeAttributes(values);
        }
      } else if (v == 3) {
        // The first attribute holds DER-encoded curve data and the second a DER-wrapped point, so
        // each is unwrapped with DerReader.
        attrTypes = new int[] { 384, 385 };
        CkAttribute[] values = null;
        EccPublicKey eccKey = new EccPublicKey();
        try {
          values = GetAttributes(m, attrTypes);
          byte[] der = new byte[values[0].ValueLength];
          Marshal.Copy(values[0].Value, der, 0, der.Length);
          DerReader reader = new DerReader(der);
          reader.Read();
          // Tag 48 is the DER SEQUENCE tag. A SEQUENCE is parsed as explicit domain parameters,
          // and any other tag is read as a curve OID value.
          if (reader.GetTag() == 48) {
            EcDomainParameters domainParameters = KeyEncoder.ParseEcParameters(reader.GetContent());
            eccKey.Curve = EcCurve.FromParameters(domainParameters);
          } else {
            eccKey.SetCurveOid(reader.GetValue());
          }
          der = new byte[values[1].ValueLength];
          Marshal.Copy(values[1].Value, der, 0, der.Length);
          reader = new DerReader(der);
          reader.Read();
          eccKey.SetPoint(reader.GetContent());
          pem = KeyEncoder.EccToPem(eccKey, true);
        } finally {
          if (values != null) FreeAttributes(values);
        }
      } else {
        pem = "";
      }
      return pem;
    }

    /// <summary>
    /// Returns an empty string for a null or empty id. Otherwise a matching certificate PEM wins
    /// over a public key PEM with the same id.
    /// </summary>
    private string GetPublicPem(byte[] m) {
      if (m == null || m.Length == 0) return "";
      string v = GetCertificatePem(m);
      if (!Util.IsNullOrEmpty(v)) return v;
      return GetPublicKeyPemById(m);
    }

    /// <summary>
    /// Only the upper bound is checked here, because Sign already rejects negative indexes. A
    /// stored handle of 0 means no private key was found and is rejected.
    /// </summary>
    private ulong GetPrivateKeyHandle(int m) {
      if (m >= certificates.Size()) {
        throw new DriverException(202, "CurrentKey is out of the Certificate's boundary");
      }
      CertificateInfo v = (CertificateInfo)certificates.Get(m);
      ulong y = (ulong)DictUtil.Get(v.GetProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
      if (y == 0UL) {
        throw new DriverException(202, "No private key is available for the current key");
      }
      return y;
    }

    /// <summary>
    /// Shared sentinel for no slot. It prints as -1 when cast to int for the encoded certificate.
    /// </summary>
    private static readonly IntPtr InvalidHandle = new IntPtr(-1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int WrapKeyFunc(IntPtr session, IntPtr mechanism, IntPtr wrappingKey, IntPtr key, IntPtr wrappedKey, ref IntPtr wrappedKeyLength);

    /// <summary>
    /// Each version part is a one-byte array. Readers take element 0 of Major and Minor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkVersion {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public byte[] Major;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public byte[] Minor;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int UnwrapKeyFunc(IntPtr session, IntPtr mechanism, IntPtr unwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLength, IntPtr template, IntPtr attributeCount, ref IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptVerifyUpdateFunc(IntPtr session, byte[] encryptedPart, IntPtr encryptedPartLength, IntPtr part, ref IntPtr partLength);

    /// <summary>
    /// Sequential and byte-packed, matching the order in which the library writes the slot info.
    /// The text fields are fixed width and blank padded, which is why callers trim trailing spaces.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkSlotInfo {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] SlotDescription;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public byte[] ManufacturerId;
      public int Flags;
      public CkVersion HardwareVersion;
      public CkVersion FirmwareVersion;
    }

    /// <summary>
    /// The slot of the event comes back through the ref argument. The monitor passes flag value 1
    /// and a null reserved pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int WaitForSlotEventFunc(IntPtr flags, ref uint slot, IntPtr reserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GenerateKeyPairFunc(IntPtr session, IntPtr mechanism, IntPtr publicKeyTemplate, IntPtr publicKeyAttributeCount, IntPtr privateKeyTemplate, IntPtr privateKeyAttributeCount, ref IntPtr publicKey, ref IntPtr privateKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignEncryptUpdateFunc(IntPtr session, byte[] part, IntPtr partLength, IntPtr encryptedPart, ref IntPtr encryptedPartLength);

    /// <summary>
    /// Parameter points to unmanaged bytes made by CreateMechanism, and ParameterLength holds their
    /// count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkMechanism {
      public IntPtr Mechanism;
      public IntPtr Parameter;
      public IntPtr ParameterLength;
    }

    /// <summary>
    /// Field order and fixed array sizes mirror the token info layout the library writes. Only
    /// Label, ManufacturerId, Model and SerialNumber are read in this class.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkTokenInfo {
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
      public byte[] UtcTime;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GenerateKeyFunc(IntPtr session, IntPtr mechanism, IntPtr template, IntPtr attributeCount, ref IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DestroyObjectFunc(IntPtr session, IntPtr obj);

    /// <summary>
    /// Value points to an unmanaged buffer of ValueLength bytes. A negative length reported by the
    /// library is treated as unavailable and clamped to 0 by GetAttributes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkAttribute {
      public int Type;
      public IntPtr Value;
      public int ValueLength;
    }

    /// <summary>
    /// Login passes null for this callback, so the library gets no notification function.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NotifyFunc(uint session, uint eventType, IntPtr application);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int OpenSessionFunc(IntPtr slot, IntPtr flags, IntPtr application, NotifyFunc notify, ref IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int EncryptInitFunc(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int InitializeFunc(IntPtr initArgs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignInitFunc(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int CloseSessionFunc(IntPtr session);

    /// <summary>
    /// A null array asks only for the slot count, returned through count. With an array, count on
    /// return is the number of entries written.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetSlotListFunc(bool tokenPresent, uint[] slotList, ref IntPtr count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int EncryptFunc(IntPtr session, byte[] data, IntPtr dataLength, IntPtr encryptedData, ref IntPtr encryptedDataLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsInitFunc(IntPtr session, IntPtr template, IntPtr attributeCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int LogoutFunc(IntPtr session);

    /// <summary>
    /// The PIN string is marshaled as a pointer argument, with its length passed separately as
    /// pinLength.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int LoginFunc(IntPtr session, IntPtr userType, string pin, IntPtr pinLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsFinalFunc(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FinalizeFunc(IntPtr reserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SignFunc(IntPtr session, byte[] data, IntPtr dataLength, IntPtr signature, ref IntPtr signatureLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetAttributeValueFunc(IntPtr session, IntPtr obj, IntPtr template, IntPtr attributeCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int VerifyFunc(IntPtr session, byte[] data, IntPtr dataLength, byte[] signature, IntPtr signatureLength);

    /// <summary>
    /// FindObjects passes a one-element array and a maximum of 1, so each call returns at most one
    /// handle, written to objects[0].
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int FindObjectsFunc(IntPtr session, IntPtr[] objects, IntPtr maxObjectCount, ref IntPtr objectCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetSlotInfoFunc(IntPtr slot, IntPtr info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int VerifyInitFunc(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptInitFunc(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetTokenInfoFunc(IntPtr slot, IntPtr info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DecryptFunc(IntPtr session, byte[] encryptedData, IntPtr encryptedDataLength, IntPtr data, ref IntPtr dataLength);
  }
}
