/*
 * Wraps a PKCS#11 library that is loaded at run time from a DLL path. LoadFunctions binds the
 * library's C_ exports to delegates and initializes it. After that, p() lists token-present slots,
 * Gf and Gy pick one slot and open a logged-in read-write session, and g() lists that token's
 * secret and public keys, reporting each to the listener and building a YCT entry for every public
 * key with an ID. s(path, pin) runs the whole sequence over every slot and keeps the combined
 * entries. One library, one session and one slot are held in fields at a time, so calls must
 * follow that order, and e() releases them in reverse; an optional background thread polls for
 * slot events and forwards them to a YaT listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Linq;

namespace zenrovik {
  /// <summary>
  /// State for the loaded library, the open session, the chosen slot and the key listing lives in
  /// instance fields shared by all methods and, for the delegates and stopWatching, by the
  /// slot-watcher thread.
  /// </summary>
  internal sealed class Yaw : CZg {
    /// <summary>
    /// Win32 loader calls used to map the PKCS#11 DLL and resolve its exports by name;
    /// LoadFunctions treats IntPtr.Zero from LoadLibrary as failure, and GetFunction does the same
    /// for GetProcAddress.
    /// </summary>
    [DllImport("kernel32", SetLastError = true)] internal static extern IntPtr LoadLibrary(string fileName);

    [DllImport("kernel32.dll", SetLastError = true)] internal static extern bool FreeLibrary(IntPtr module);

    [DllImport("kernel32.dll", SetLastError = true)] internal static extern IntPtr GetProcAddress(IntPtr module, string procName);

    /// <summary>
    /// Marks that no slot is chosen: Gf maps any negative slot to it, ResetSession and e() restore
    /// it, and Gy refuses to open a session while it is set.
    /// </summary>
    private static readonly IntPtr InvalidSlot = new IntPtr(-1);

    /// <summary>
    /// Delegates bound by LoadFunctions to the library's exports; until a library is loaded they
    /// are null, so the public methods guard their use with EnsureDllPath.
    /// </summary>
    private C_Initialize initializeFunc = null;

    private C_Finalize finalizeFunc = null;

    private C_GetSlotList getSlotListFunc = null;

    private C_GetSlotInfo getSlotInfoFunc = null;

    private C_OpenSession openSessionFunc = null;

    private C_CloseSession closeSessionFunc = null;

    private C_Login loginFunc = null;

    private C_Logout logoutFunc = null;

    private C_FindObjectsInit findObjectsInitFunc = null;

    private C_FindObjects findObjectsFunc = null;

    private C_FindObjectsFinal findObjectsFinalFunc = null;

    private C_GetAttributeValue getAttributeValueFunc = null;

    private C_GetTokenInfo getTokenInfoFunc = null;

    private C_SignInit signInitFunc = null;

    private C_Sign signFunc = null;

    private C_VerifyInit verifyInitFunc = null;

    private C_Verify verifyFunc = null;

    private C_EncryptInit encryptInitFunc = null;

    private C_Encrypt encryptFunc = null;

    private C_DecryptInit decryptInitFunc = null;

    private C_Decrypt decryptFunc = null;

    private C_SignEncryptUpdate signEncryptUpdateFunc = null;

    private C_DecryptVerifyUpdate decryptVerifyUpdateFunc = null;

    private C_GenerateKey generateKeyFunc = null;

    private C_GenerateKeyPair generateKeyPairFunc = null;

    private C_WrapKey wrapKeyFunc = null;

    private C_UnwrapKey unwrapKeyFunc = null;

    private C_DestroyObject destroyObjectFunc = null;

    private C_WaitForSlotEvent waitForSlotEventFunc = null;

    /// <summary>
    /// LoadFunctions clears this when loading fails, which makes EnsureDllPath reject later calls
    /// instead of letting them reach unbound delegates.
    /// </summary>
    private string dllPath = "";

    /// <summary>
    /// Stored by Gy only after C_Login succeeds, then handed to each YCT entry and to the writer in
    /// Gj; ResetSession clears it.
    /// </summary>
    private string pin = "";

    /// <summary>
    /// Module handle from LoadLibrary, released by e() or by LoadFunctions when loading fails.
    /// </summary>
    private IntPtr libraryHandle = IntPtr.Zero;

    private bool loggedIn = false;

    /// <summary>
    /// Zero means no session is open; e() closes a non-zero one before finalizing the library.
    /// </summary>
    private IntPtr sessionHandle = IntPtr.Zero;

    private IntPtr slotId = InvalidSlot;

    /// <summary>
    /// Passed to C_Login as the PKCS#11 user type; 1 is CKU_USER, the normal user rather than the
    /// security officer.
    /// </summary>
    private IntPtr userType = new IntPtr(1);

    private int mechanismMode = 1;

    /// <summary>
    /// keyId, keyLength and algorithmParameter are the values BX exposes under the setting names
    /// KeyId, KeyLength and AlgorithmParameter; ResetSession sets all three back to their initial
    /// values.
    /// </summary>
    private byte[] keyId = CZR.f;

    private int keyLength = -1;

    private byte[] algorithmParameter = CZR.f;

    private byte[] inputData = CZR.f;

    private byte[] outputData = CZR.f;

    private int keyIndex = -1;

    /// <summary>
    /// Non-null exactly while the watcher started by GL(true) is running, which is what Y()
    /// reports.
    /// </summary>
    private Thread slotEventThread = null;

    /// <summary>
    /// Set by GL(false) to end the WatchSlotEvents loop, which checks it once per iteration, and
    /// cleared again after the thread has been joined.
    /// </summary>
    private bool stopWatching = false;

    /// <summary>
    /// YCT entries built by g() for the current slot's public keys, in the order found; the index
    /// reported with each public key is its position here. s(path, pin) replaces this object with
    /// the collection gathered over all slots.
    /// </summary>
    private YCC certificates = new YCC();

    /// <summary>
    /// Slot ids from the last p(), stored as boxed ints and walked by s(path, pin).
    /// </summary>
    private YCC slotIds = new YCC();

    private YaT listener = null;

    /// <summary>
    /// settings go to the base class; owner is kept as the listener only when it is a YaT,
    /// otherwise every notification method below does nothing.
    /// </summary>
    public Yaw(object owner, object settings) : base(settings){
        bool u = !(owner is YaT);
        if (!u) {
          listener = (YaT)owner;
        }
    }

    /// <summary>
    /// Setting a path always goes through LoadFunctions, which calls e() first, so any earlier
    /// library, session, watcher and listing is released before the new DLL is loaded.
    /// </summary>
    public void Gk(string path) {
      dllPath = path;
      LoadFunctions();
    }

    /// <summary>
    /// ResetSession clears the login state, PIN and certificates before the new slot is stored; a
    /// negative slot leaves InvalidSlot, so a following Gy throws 202.
    /// </summary>
    public void Gf(int slot) {
      ResetSession();
      slotId = slot < 0 ? InvalidSlot : new IntPtr(slot);
    }

    public bool s() {
      bool result = loggedIn;
      return result;
    }

    /// <summary>
    /// Starts or stops the slot watcher; asking for the state it is already in does nothing.
    /// Starting needs a DLL path, and the thread is a background thread, so it does not keep the
    /// process alive. Stopping blocks in Join until WatchSlotEvents finishes its current
    /// C_WaitForSlotEvent call or 200 ms sleep and sees stopWatching.
    /// </summary>
    public void GL(bool enabled) {
      bool m = !(enabled == Y());
      if (!m) {
      }else {
        m = !enabled;
        if (!m) {
          EnsureDllPath();
          slotEventThread = new Thread(new ThreadStart(WatchSlotEvents));
          slotEventThread.IsBackground = true;
          slotEventThread.Start();
        }else {
          stopWatching = true;
          slotEventThread.Join();
          stopWatching = false;
          slotEventThread = null;
        }
      }
    }

    public bool Y() {
      bool result = !(slotEventThread == null);
      return result;
    }

    public YCC U() {
      YCC result = certificates;
      return result;
    }

    /// <summary>
    /// After the watcher stops, the order matters: the session is closed before C_Finalize, and
    /// C_Finalize runs before FreeLibrary, because the delegates point into the library and must
    /// not be called once it is unmapped. closeSessionFunc and finalizeFunc are cleared only after
    /// their last use. Return codes of C_CloseSession and C_Finalize are ignored and an exception
    /// from FreeLibrary is swallowed, so a failing step does not stop the rest of the teardown.
    /// </summary>
    public void e() {
      // The watcher is stopped first, because its thread keeps calling into the library.
      GL(false);
      initializeFunc = null;
      getSlotListFunc = null;
      getSlotInfoFunc = null;
      openSessionFunc = null;
      loginFunc = null;
      logoutFunc = null;
      findObjectsInitFunc = null;
      findObjectsFunc = null;
      findObjectsFinalFunc = null;
      getAttributeValueFunc = null;
      getTokenInfoFunc = null;
      signInitFunc = null;
      signFunc = null;
      verifyInitFunc = null;
      verifyFunc = null;
      encryptInitFunc = null;
      encryptFunc = null;
      decryptInitFunc = null;
      decryptFunc = null;
      signEncryptUpdateFunc = null;
      decryptVerifyUpdateFunc = null;
      generateKeyPairFunc = null;
      wrapKeyFunc = null;
      unwrapKeyFunc = null;
      destroyObjectFunc = null;
      loggedIn = false;
      slotId = InvalidSlot;
      userType = new IntPtr(1);
      certificates.Clear();
      inputData = CZR.f;
      outputData = CZR.f;
      keyId = CZR.f;
      keyIndex = -1;
      bool m = !(sessionHandle != IntPtr.Zero) || closeSessionFunc == null;
      if (!m) {
        closeSessionFunc.Invoke(sessionHandle);
      }
      closeSessionFunc = null;
      sessionHandle = IntPtr.Zero;
      m = finalizeFunc == null;
      if (!m) {
        finalizeFunc.Invoke(IntPtr.Zero);
      }
      finalizeFunc = null;
      m = !(libraryHandle != IntPtr.Zero);
      if (!m) {
        try{
          FreeLibrary(libraryHandle);
        } catch (Exception) {
        }
      }
      libraryHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Handles the settings named AlgorithmParameter, KeyId and KeyLength. Depending on
    /// setting.U(), each one either returns its current value as a string or stores a new value
    /// taken from the setting, in which case an empty string is returned. Any other name is passed
    /// to the base class.
    /// </summary>
    protected internal override string BX(YOZ setting) {
      bool u = !setting.t("AlgorithmParameter");
      if (!u) {
        u = !setting.U();
        if (!u) {
          return YRi.XF(algorithmParameter);
        }
        algorithmParameter = YRi.Xt(setting.p());
      }else {
        u = !setting.t("KeyId");
        if (!u) {
          u = !setting.U();
          if (!u) {
            return YRi.XF(keyId);
          }
          keyId = YRi.Xt(setting.p());
        }else {
          u = !setting.t("KeyLength");
          if (!u) {
            u = !setting.U();
            if (!u) {
              return String.Concat((object)keyLength);
            }
            keyLength = setting.A();
          }else {
            return base.BX(setting);
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Does nothing when already logged in. Otherwise it opens a session on slotId with flags 6,
    /// CKF_SERIAL_SESSION plus CKF_RW_SESSION, and logs in as userType. A result of 256,
    /// CKR_USER_ALREADY_LOGGED_IN, is accepted because PKCS#11 login state is shared by all
    /// sessions of one application on a token. On any other login error the new session is closed
    /// and sessionHandle zeroed before CheckResult throws, so loggedIn stays false with no open
    /// session.
    /// </summary>
    public void Gy(string userPin) {
      EnsureDllPath();
      int m;
      bool u = !loggedIn;
      if (!u) {
      }else {
        u = !(slotId == InvalidSlot);
        if (!u) {
          throw new YaP(202, "Please set the slot id first");
        }
        m = openSessionFunc.Invoke(slotId, new IntPtr(6), IntPtr.Zero, null, ref sessionHandle);
        CheckResult(m, "C_OpenSession");
        // The length passed is userPin.Length, a count of characters, for example 6 for a
        // six-character PIN.
        m = loginFunc.Invoke(sessionHandle, userType, userPin, new IntPtr(userPin.Length));
        u = m == 0 || m == 256;
        if (!u) {
          closeSessionFunc.Invoke(sessionHandle);
          sessionHandle = IntPtr.Zero;
          CheckResult(m, "C_Login");
        }
        loggedIn = true;
        pin = userPin;
      }
    }

    /// <summary>
    /// Requires a login. A failing C_Logout or C_CloseSession throws before anything is reset, so
    /// loggedIn stays true and sessionHandle keeps its value. On success the session is zeroed and
    /// ResetSession clears the PIN, slot and certificates.
    /// </summary>
    public void F() {
      EnsureDllPath();
      int result;
      bool m = loggedIn;
      if (!m) {
        throw new YaP(202, "Please login first");
      }
      result = logoutFunc.Invoke(sessionHandle);
      CheckResult(result, "C_Logout");
      result = closeSessionFunc.Invoke(sessionHandle);
      CheckResult(result, "C_CloseSession");
      sessionHandle = IntPtr.Zero;
      ResetSession();
    }

    /// <summary>
    /// Uses the two-call form of C_GetSlotList: a call with a null array only returns a count, and
    /// a second call fills the array. The first call passes tokenPresent false, counting every
    /// slot, and the second passes true, so the array is large enough and count is then lowered to
    /// the token-present slots. For example, if the library reports 3 and then 2, an array of 3 is
    /// allocated and only its first 2 entries are read. Each listed slot is reported through G and
    /// added to slotIds, and no token at all throws 900.
    /// </summary>
    public void p() {
      EnsureDllPath();
      slotIds.Clear();
      IntPtr count = IntPtr.Zero;
      uint[] slots = null;
      int result = getSlotListFunc.Invoke(false, null, ref count);
      CheckResult(result, "C_GetSlotList");
      int slotCount = (int)count;
      slots = new uint[slotCount];
      result = getSlotListFunc.Invoke(true, slots, ref count);
      CheckResult(result, "C_GetSlotList");
      slotCount = (int)count;

      bool hasSlots = slotCount > 0;
      if (!hasSlots) {
        throw new YaP(900, "Cannot connect to token, verify a token is present.");
      }
      for (int i = 0; i < slotCount; i++) {
        IntPtr buffer = IntPtr.Zero;
        try{
          buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
          result = getSlotInfoFunc.Invoke(new IntPtr((long)slots[i]), buffer);
          CheckResult(result, "C_GetSlotInfo");
          CkTokenInfo token = default(CkTokenInfo);
          // Token details are optional: if C_GetTokenInfo fails, the default struct keeps null
          // arrays, which the lines below turn into empty strings.
          try{
            token = GetTokenInfo((int)slots[i]);
          }catch (Exception) {
          }
          CkSlotInfo info = (CkSlotInfo)Marshal.PtrToStructure(buffer, typeof(CkSlotInfo));
          string description = YRi.YY(YRi.XK(info.SlotDescription), new char[] { ' ' });
          string manufacturer = YRi.YY(YRi.XK(info.ManufacturerId), new char[] { ' ' });
          long flags = info.Flags;
          string tokenLabel = token.Label == null ? "" : YRi.YY(YRi.XK(token.Label), new char[] { ' ' });
          string tokenModel = token.Model == null ? "" : YRi.YY(YRi.XK(token.Model), new char[] { ' ' });
          string serialNumber = token.SerialNumber == null ? "" : YRi.YY(YRi.XK(token.SerialNumber), new char[] { ' ' });
          // Bit 2 of the slot flags is CKF_REMOVABLE_DEVICE.
          bool removable = (flags & 2L) != 0L;
          G((int)slots[i], description, manufacturer, removable, tokenLabel, tokenModel, serialNumber);
          slotIds.Add((object)(int)slots[i]);
        }finally {
          bool empty = !(buffer != IntPtr.Zero);
          if (!empty) {
            Marshal.FreeHGlobal(buffer);
          }
        }
      }
    }

    /// <summary>
    /// Requires a login and clears certificates first, so it ends up holding only this slot's
    /// public-key entries. It runs two searches, each with a template of CKA_CLASS (type 0) and
    /// CKA_TOKEN (type 1) set to true: first class 4, CKO_SECRET_KEY, then class 2, CKO_PUBLIC_KEY.
    /// Each template owns unmanaged attribute values that its finally block frees, and each
    /// object's attribute values are freed after use.
    /// </summary>
    public void g() {
      EnsureDllPath();
      bool bp = loggedIn;
      if (!bp) {
        throw new YaP(202, "Please login first.");
      }
      certificates.Clear();
      CkAttribute[] secretTemplate = null;
      try{
        CkAttribute classAttribute = CreateAttribute(0, BitConverter.GetBytes(4));
        int tokenType = 1;
        byte[] trueValue = new byte[1];
        trueValue[0] = (byte)1;
        CkAttribute tokenAttribute = CreateAttribute(tokenType, trueValue);
        CkAttribute[] attributes = new CkAttribute[2];
        attributes[0] = classAttribute;
        attributes[1] = tokenAttribute;
        secretTemplate = attributes;
        ulong[] handles = FindObjects(secretTemplate);
        // Types read for each secret key: 0 CKA_CLASS, 256 CKA_KEY_TYPE, 258 CKA_ID, 3 CKA_LABEL
        // and 17 CKA_VALUE. Results come back in this order, so values[1] is the key type and
        // values[4] the key material.
        int[] types = new int[5];
        types[0] = 0;
        types[1] = 256;
        types[2] = 258;
        types[3] = 3;
        types[4] = 17;
        for (int index = 0; index < handles.Length; index++) {
          CkAttribute[] values = null;
          try{
            values = GetAttributeValues(handles[index], types);
            int keyType = Marshal.ReadInt32(values[1].Value);
            byte[] id = new byte[values[2].Length];
            Marshal.Copy(values[2].Value, id, 0, values[2].Length);
            byte[] label = new byte[values[3].Length];
            Marshal.Copy(values[3].Value, label, 0, values[3].Length);
            // After the second C_GetAttributeValue call, a sensitive value can again carry a
            // negative length, so it is clamped to 0 here and the key is still reported, with an
            // empty value.
            byte[] value = new byte[Math.Max(values[4].Length, 0)];
            Marshal.Copy(values[4].Value, value, 0, value.Length);
            // Secret keys get kind "SecretKey" and index -1 because no YCT entry is created for
            // them.
            Y(id, YRi.XK(label), value, "SecretKey", keyType, -1);
          }finally {
            bp = values == null;
            if (!bp) {
              FreeAttributes(values);
            }
          }
        }
      }finally {
        bp = secretTemplate == null;
        if (!bp) {
          FreeAttributes(secretTemplate);
        }
      }
      CkAttribute[] publicTemplate = null;
      try{
        CkAttribute classAttribute = CreateAttribute(0, BitConverter.GetBytes(2));
        int tokenType = 1;
        byte[] trueValue = new byte[1];
        trueValue[0] = (byte)1;
        CkAttribute tokenAttribute = CreateAttribute(tokenType, trueValue);
        CkAttribute[] attributes = new CkAttribute[2];
        attributes[0] = classAttribute;
        attributes[1] = tokenAttribute;
        publicTemplate = attributes;
        ulong[] handles = FindObjects(publicTemplate);
        // Same types as for secret keys, without CKA_VALUE: class, key type, ID and label.
        int[] types = new int[4];
        types[0] = 0;
        types[1] = 256;
        types[2] = 258;
        types[3] = 3;
        for (int index = 0; index < handles.Length; index++) {
          CkAttribute[] values = null;
          try{
            values = GetAttributeValues(handles[index], types);
            // Public keys without a CKA_ID are skipped, since the ID is what ties them to a
            // certificate and to the private key.
            bp = values[2].Length > 0;
            if (!bp) {
              continue;
            }
            int keyType = Marshal.ReadInt32(values[1].Value);
            byte[] id = new byte[values[2].Length];
            Marshal.Copy(values[2].Value, id, 0, values[2].Length);
            byte[] label = new byte[values[3].Length];
            Marshal.Copy(values[3].Value, label, 0, values[3].Length);
            string name = YRi.XK(label);
            // Prefers a certificate with the same ID and falls back to the public key's own
            // attributes; see GetPublicKeyPem.
            string publicKeyPem = GetPublicKeyPem(id);
            Hashtable properties = new Hashtable();
            YRX.e(properties, "PKCS11_PUBLIC_KEY_PEM", publicKeyPem);
            YRX.e(properties, "PKCS11_CERT_NAME", name);
            YRX.e(properties, "PKCS11_KEY_ID", id);
            // FindKey returns 0 when no private key with this ID is on the token, and that 0 is
            // what gets recorded.
            YRX.e(properties, "PKCS11_PRIVATE_KEY_HANDLE", (object)FindKey(id, true));
            YRX.e(properties, "PKCS11_PUBLIC_KEY_HANDLE", (object)handles[index]);
            // Gj adds slot and token details to properties before the string it returns is stored
            // in the entry, together with the login PIN.
            YCT certificate = new YCT(22, Gj(properties), pin, "*");
            certificates.Add((object)certificate);
            // The index is the position of the entry just added, for example 0 for the first
            // public key, which links the listener's record to certificates.
            Y(id, name, YRi.XQ(publicKeyPem), "PublicKey", keyType, certificates.Count - 1);
          }finally {
            bp = values == null;
            if (!bp) {
              FreeAttributes(values);
            }
          }
        }
      }finally {
        bp = publicTemplate == null;
        if (!bp) {
          FreeAttributes(publicTemplate);
        }
      }
    }

    /// <summary>
    /// Full scan over every slot with a token. e() and Gk reload the library, p() lists the slots,
    /// and then Gf, Gy and g() run for each slot in turn. An exception from p(), for example when
    /// no token is present, ends the call before the loop. Inside the loop, an exception for one
    /// slot, such as a wrong PIN or a failing export, is swallowed and the scan moves on. The
    /// finally block logs out whenever a login succeeded, so the next Gy opens a fresh session.
    /// Because g() clears certificates on each call, each slot's results are handed to found, which
    /// becomes certificates at the end.
    /// </summary>
    public void s(string path, string userPin) {
      e();
      YCC found = new YCC();
      Gk(path);
      p();
      for (int index = 0; index < slotIds.D(); index++) {
        try{
          Gf((int)slotIds.v(index));
          Gy(userPin);
          g();
          found.p(certificates);
        }catch (Exception) {
        }finally {
          bool notLoggedIn = !s();
          if (!notLoggedIn) {
            try{
              F();
            }catch (Exception) {
            }
          }
        }
      }
      certificates = found;
    }

    /// <summary>
    /// Needs a loaded library and a chosen slot, since C_GetSlotInfo on slotId throws on failure.
    /// It passes to YRX.e, under PKCS11_ keys, the DLL path, the slot id, the raw slot and token
    /// byte fields, and the hardware and firmware versions as two-byte major and minor arrays. It
    /// then sets the hashtable on a YCR writer and returns writer.N(pin). The token fields stay
    /// null when C_GetTokenInfo fails.
    /// </summary>
    public string Gj(Hashtable properties) {
      YRX.e(properties, "PKCS11_DLL_PATH", dllPath);
      YRX.e(properties, "PKCS11_SLOT_ID", (object)(int)slotId);
      IntPtr buffer = IntPtr.Zero;
      try{
        buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkSlotInfo)));
        CheckResult(getSlotInfoFunc.Invoke(slotId, buffer), "C_GetSlotInfo");
        CkSlotInfo info = (CkSlotInfo)Marshal.PtrToStructure(buffer, typeof(CkSlotInfo));
        CkTokenInfo token = default(CkTokenInfo);
        try{
          token = GetTokenInfo((int)slotId);
        }catch (Exception) {
        }
        YRX.e(properties, "PKCS11_SLOT_DESC", info.SlotDescription);
        YRX.e(properties, "PKCS11_MANUFACTURER_ID", info.ManufacturerId);
        YRX.e(properties, "PKCS11_HARDWARE_VERSION", new byte[] { info.HardwareVersion.Major[0], info.HardwareVersion.Minor[0] });
        YRX.e(properties, "PKCS11_FIRMWARE_VERSION", new byte[] { info.FirmwareVersion.Major[0], info.FirmwareVersion.Minor[0] });
        YRX.e(properties, "PKCS11_TOKEN_LABEL", token.Label);
        YRX.e(properties, "PKCS11_TOKEN_MANUFACTURER_ID", token.ManufacturerId);
        YRX.e(properties, "PKCS11_TOKEN_MODEL", token.Model);
        YRX.e(properties, "PKCS11_SERIAL_NUMBER", token.SerialNumber);
      }finally {
        bool empty = !(buffer != IntPtr.Zero);
        if (!empty) {
          Marshal.FreeHGlobal(buffer);
        }
      }
      YCR writer = new YCR();
      writer.eer = properties;
      string result = writer.N(pin);
      return result;
    }

    /// <summary>
    /// G, N, aX and Y below each forward to the matching listener method when a YaT was passed to
    /// the constructor, and otherwise do nothing.
    /// </summary>
    public void G(int slot, string description, string manufacturer, bool removable, string tokenLabel, string tokenModel, string serialNumber) {
      bool am = listener == null;
      if (!am) {
        listener.M(slot, description, manufacturer, removable, tokenLabel, tokenModel, serialNumber);
      }
    }

    /// <summary>
    /// Called from the watcher thread, so the listener's b runs on that background thread; state 0
    /// means the slot is still in the token-present list, 1 that it is not.
    /// </summary>
    public void N(int slot, int state) {
      bool u = listener == null;
      if (!u) {
        listener.b(slot, state);
      }
    }

    public override void aX(int code, string message) {
      bool u = listener == null;
      if (!u) {
        listener.p(code, message);
      }
    }

    public void Y(byte[] id, string label, byte[] value, string kind, int keyType, int index) {
      bool al = listener == null;
      if (!al) {
        listener.s(id, label, value, kind, keyType, index);
      }
    }

    /// <summary>
    /// Copies the slot's token information through a temporary unmanaged buffer that is freed even
    /// when CheckResult throws; the callers catch that exception and treat token details as
    /// optional.
    /// </summary>
    private CkTokenInfo GetTokenInfo(int slot) {
      CkTokenInfo info = default(CkTokenInfo);
      IntPtr buffer = IntPtr.Zero;
      try{
        buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkTokenInfo)));
        int result = getTokenInfoFunc.Invoke(new IntPtr(slot), buffer);
        CheckResult(result, "C_GetTokenInfo");
        info = (CkTokenInfo)Marshal.PtrToStructure(buffer, typeof(CkTokenInfo));
      }finally {
        bool empty = !(buffer != IntPtr.Zero);
        if (!empty) {
          Marshal.FreeHGlobal(buffer);
        }
      }
      CkTokenInfo z = info;
      return z;
    }

    /// <summary>
    /// Only the disposing path releases the library through e(); with disposing false nothing is
    /// done here.
    /// </summary>
    public override void Bn(bool disposing) {
      bool m = !disposing;
      if (!m) {
        e();
      }
    }

    /// <summary>
    /// Polls rather than blocks: flags 1 is CKF_DONT_BLOCK, so C_WaitForSlotEvent returns at once.
    /// A result of 8, CKR_NO_EVENT, leads to a 200 ms sleep. A result of 0 means slot holds a slot
    /// with an event, and the token-present list is read again to tell insertion from removal. Any
    /// other result loops again without sleeping. When no slot has a token, the event passes
    /// without a report.
    /// </summary>
    private void WatchSlotEvents() {
      uint slot = 0u;
      while (!stopWatching) {
        int result = waitForSlotEventFunc.Invoke(new IntPtr(1), ref slot, IntPtr.Zero);
        bool u = !(result == 8);
        if (!u) {
          Thread.Sleep(200);
        }else {
          u = !(result == 0);
          if (!u) {
            IntPtr count = IntPtr.Zero;
            getSlotListFunc.Invoke(false, null, ref count);
            u = !(count == IntPtr.Zero);
            if (!u) {
              continue;
            }
            uint[] slots = new uint[(int)count];
            getSlotListFunc.Invoke(true, slots, ref count);
            bool present = false;
            // For example, with slots 1 and 4 listed, an event for slot 4 reports state 0 and an
            // event for slot 2 reports state 1.
            for (int i = 0; i < (int)count; i++) {
              u = !(slots[i] == slot);
              if (!u) {
                present = true;
                break;
              }
            }
            N((int)slot, present ? 0 : 1);
          }
        }
      }
    }

    /// <summary>
    /// Calls e() first, so at most one library is loaded per instance. When YRi.Vu(dllPath) holds,
    /// the same test EnsureDllPath rejects, nothing is loaded. Every export listed is required: a
    /// missing one makes GetFunction throw, and the catch below wraps the error. C_Initialize gets
    /// null arguments, and 401, CKR_CRYPTOKI_ALREADY_INITIALIZED, is accepted so a library that is
    /// already initialized in the process can still be used.
    /// </summary>
    private void LoadFunctions() {
      e();
      bool y = !YRi.Vu(dllPath);
      if (!y) {
      }else {
        try{
          libraryHandle = LoadLibrary(dllPath);
          y = !(libraryHandle == IntPtr.Zero);
          if (!y) {
            throw new YaP(0, "Failed to load library.");
          }
          initializeFunc = GetFunction<C_Initialize>("C_Initialize");
          finalizeFunc = GetFunction<C_Finalize>("C_Finalize");
          getSlotListFunc = GetFunction<C_GetSlotList>("C_GetSlotList");
          getSlotInfoFunc = GetFunction<C_GetSlotInfo>("C_GetSlotInfo");
          openSessionFunc = GetFunction<C_OpenSession>("C_OpenSession");
          closeSessionFunc = GetFunction<C_CloseSession>("C_CloseSession");
          loginFunc = GetFunction<C_Login>("C_Login");
          logoutFunc = GetFunction<C_Logout>("C_Logout");
          findObjectsInitFunc = GetFunction<C_FindObjectsInit>("C_FindObjectsInit");
          findObjectsFunc = GetFunction<C_FindObjects>("C_FindObjects");
          findObjectsFinalFunc = GetFunction<C_FindObjectsFinal>("C_FindObjectsFinal");
          getAttributeValueFunc = GetFunction<C_GetAttributeValue>("C_GetAttributeValue");
          getTokenInfoFunc = GetFunction<C_GetTokenInfo>("C_GetTokenInfo");
          signInitFunc = GetFunction<C_SignInit>("C_SignInit");
          signFunc = GetFunction<C_Sign>("C_Sign");
          verifyInitFunc = GetFunction<C_VerifyInit>("C_VerifyInit");
          verifyFunc = GetFunction<C_Verify>("C_Verify");
          encryptInitFunc = GetFunction<C_EncryptInit>("C_EncryptInit");
          encryptFunc = GetFunction<C_Encrypt>("C_Encrypt");
          decryptInitFunc = GetFunction<C_DecryptInit>("C_DecryptInit");
          decryptFunc = GetFunction<C_Decrypt>("C_Decrypt");
          signEncryptUpdateFunc = GetFunction<C_SignEncryptUpdate>("C_SignEncryptUpdate");
          decryptVerifyUpdateFunc = GetFunction<C_DecryptVerifyUpdate>("C_DecryptVerifyUpdate");
          generateKeyFunc = GetFunction<C_GenerateKey>("C_GenerateKey");
          generateKeyPairFunc = GetFunction<C_GenerateKeyPair>("C_GenerateKeyPair");
          wrapKeyFunc = GetFunction<C_WrapKey>("C_WrapKey");
          unwrapKeyFunc = GetFunction<C_UnwrapKey>("C_UnwrapKey");
          destroyObjectFunc = GetFunction<C_DestroyObject>("C_DestroyObject");
          waitForSlotEventFunc = GetFunction<C_WaitForSlotEvent>("C_WaitForSlotEvent");
          int m = initializeFunc.Invoke(IntPtr.Zero);
          y = m == 0 || m == 401;
          if (!y) {
            throw new YaP(900, "Failed to initialize the PKCS#11 library, ErrroCode: " + m);
          }
        }catch (Exception ex) {
          dllPath = "";
          finalizeFunc = null;
          y = !(libraryHandle != IntPtr.Zero);
          if (!y) {
            FreeLibrary(libraryHandle);
            libraryHandle = IntPtr.Zero;
          }
          throw new YaP(ex);
        }
      }
    }

    /// <summary>
    /// Resolves an export by its exact name and wraps the pointer in a delegate of type T, throwing
    /// 202 with the export's name when it is missing.
    /// </summary>
    private T GetFunction<T>(string name) where T : class {
      IntPtr address = GetProcAddress(libraryHandle, name);
      bool found = !(address == IntPtr.Zero);
      if (!found) {
        throw new YaP(202, "Invalid library: Cannot load " + name + " function.");
      }
      return (T)(object)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
    }

    private void EnsureDllPath() {
      bool l = !YRi.Vu(dllPath);
      if (!l) {
        throw new YaP(202, "Please set DllPath first.");
      }
    }

    /// <summary>
    /// A non-zero code is turned into error 900 naming the function and the code. For example, 160
    /// from C_Login gives "Failed to call function C_Login: CKR_PIN_INCORRECT(0x000000A0)", and a
    /// code missing from GetErrorName is shown as CKR_VENDOR_DEFINED.
    /// </summary>
    private void CheckResult(int result, string function) {
      string message = "Failed to call function " + function + ": ";
      bool failed = result != 0;
      if (!failed) {
        return;
      }
      string name = GetErrorName(result);
      if (name == null) {
        name = "CKR_VENDOR_DEFINED";
      }
      message = message + name + "(0x" + result.ToString("X8") + ")";
      throw new YaP(900, message);
    }

    /// <summary>
    /// Maps PKCS#11 return codes to their CKR_ names for error messages; any code not listed gives
    /// null.
    /// </summary>
    private static string GetErrorName(int result) {
      switch (result) {
      case 1: return "CKR_CANCEL";
      case 2: return "CKR_HOST_MEMORY";
      case 3: return "CKR_SLOT_ID_INVALID";
      case 5: return "CKR_GENERAL_ERROR";
      case 6: return "CKR_FUNCTION_FAILED";
      case 7: return "CKR_ARGUMENTS_BAD";
      case 8: return "CKR_NO_EVENT";
      case 9: return "CKR_NEED_TO_CREATE_THREADS";
      case 10: return "CKR_CANT_LOCK";
      case 16: return "CKR_ATTRIBUTE_READ_ONLY";
      case 17: return "CKR_ATTRIBUTE_SENSITIVE";
      case 18: return "CKR_ATTRIBUTE_TYPE_INVALID";
      case 19: return "CKR_ATTRIBUTE_VALUE_INVALID";
      case 32: return "CKR_DATA_INVALID";
      case 33: return "CKR_DATA_LEN_RANGE";
      case 48: return "CKR_DEVICE_ERROR";
      case 49: return "CKR_DEVICE_MEMORY";
      case 50: return "CKR_DEVICE_REMOVED";
      case 64: return "CKR_ENCRYPTED_DATA_INVALID";
      case 65: return "CKR_ENCRYPTED_DATA_LEN_RANGE";
      case 80: return "CKR_FUNCTION_CANCELED";
      case 81: return "CKR_FUNCTION_NOT_PARALLEL";
      case 84: return "CKR_FUNCTION_NOT_SUPPORTED";
      case 96: return "CKR_KEY_HANDLE_INVALID";
      case 98: return "CKR_KEY_SIZE_RANGE";
      case 99: return "CKR_KEY_TYPE_INCONSISTENT";
      case 100: return "CKR_KEY_NOT_NEEDED";
      case 101: return "CKR_KEY_CHANGED";
      case 102: return "CKR_KEY_NEEDED";
      case 103: return "CKR_KEY_INDIGESTIBLE";
      case 104: return "CKR_KEY_FUNCTION_NOT_PERMITTED";
      case 105: return "CKR_KEY_NOT_WRAPPABLE";
      case 106: return "CKR_KEY_UNEXTRACTABLE";
      case 112: return "CKR_MECHANISM_INVALID";
      case 113: return "CKR_MECHANISM_PARAM_INVALID";
      case 130: return "CKR_OBJECT_HANDLE_INVALID";
      case 144: return "CKR_OPERATION_ACTIVE";
      case 145: return "CKR_OPERATION_NOT_INITIALIZED";
      case 160: return "CKR_PIN_INCORRECT";
      case 161: return "CKR_PIN_INVALID";
      case 162: return "CKR_PIN_LEN_RANGE";
      case 163: return "CKR_PIN_EXPIRED";
      case 164: return "CKR_PIN_LOCKED";
      case 176: return "CKR_SESSION_CLOSED";
      case 177: return "CKR_SESSION_COUNT";
      case 179: return "CKR_SESSION_HANDLE_INVALID";
      case 180: return "CKR_SESSION_PARALLEL_NOT_SUPPORTED";
      case 181: return "CKR_SESSION_READ_ONLY";
      case 182: return "CKR_SESSION_EXISTS";
      case 183: return "CKR_SESSION_READ_ONLY_EXISTS";
      case 184: return "CKR_SESSION_READ_WRITE_SO_EXISTS";
      case 192: return "CKR_SIGNATURE_INVALID";
      case 193: return "CKR_SIGNATURE_LEN_RANGE";
      case 208: return "CKR_TEMPLATE_INCOMPLETE";
      case 209: return "CKR_TEMPLATE_INCONSISTENT";
      case 224: return "CKR_TOKEN_NOT_PRESENT";
      case 225: return "CKR_TOKEN_NOT_RECOGNIZED";
      case 226: return "CKR_TOKEN_WRITE_PROTECTED";
      case 240: return "CKR_UNWRAPPING_KEY_HANDLE_INVALID";
      case 241: return "CKR_UNWRAPPING_KEY_SIZE_RANGE";
      case 242: return "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT";
      case 256: return "CKR_USER_ALREADY_LOGGED_IN";
      case 257: return "CKR_USER_NOT_LOGGED_IN";
      case 258: return "CKR_USER_PIN_NOT_INITIALIZED";
      case 259: return "CKR_USER_TYPE_INVALID";
      case 260: return "CKR_USER_ANOTHER_ALREADY_LOGGED_IN";
      case 261: return "CKR_USER_TOO_MANY_TYPES";
      case 272: return "CKR_WRAPPED_KEY_INVALID";
      case 274: return "CKR_WRAPPED_KEY_LEN_RANGE";
      case 275: return "CKR_WRAPPING_KEY_HANDLE_INVALID";
      case 276: return "CKR_WRAPPING_KEY_SIZE_RANGE";
      case 277: return "CKR_WRAPPING_KEY_TYPE_INCONSISTENT";
      case 288: return "CKR_RANDOM_SEED_NOT_SUPPORTED";
      case 289: return "CKR_RANDOM_NO_RNG";
      case 304: return "CKR_DOMAIN_PARAMS_INVALID";
      case 336: return "CKR_BUFFER_TOO_SMALL";
      case 352: return "CKR_SAVED_STATE_INVALID";
      case 368: return "CKR_INFORMATION_SENSITIVE";
      case 384: return "CKR_STATE_UNSAVEABLE";
      case 400: return "CKR_CRYPTOKI_NOT_INITIALIZED";
      case 401: return "CKR_CRYPTOKI_ALREADY_INITIALIZED";
      case 416: return "CKR_MUTEX_BAD";
      case 417: return "CKR_MUTEX_NOT_LOCKED";
      case 432: return "CKR_NEW_PIN_MODE";
      case 433: return "CKR_NEXT_OTP";
      case 512: return "CKR_FUNCTION_REJECTED";
      default: return null;
      }
    }

    /// <summary>
    /// Clears login and per-slot state but leaves sessionHandle and the library alone; F closes the
    /// session before calling this. certificates is cleared in place rather than replaced.
    /// </summary>
    private void ResetSession() {
      pin = "";
      loggedIn = false;
      keyIndex = -1;
      slotId = InvalidSlot;
      mechanismMode = 1;
      keyId = CZR.f;
      keyLength = -1;
      algorithmParameter = CZR.f;
      inputData = CZR.f;
      outputData = CZR.f;
      certificates.Clear();
    }

    /// <summary>
    /// Allocates an unmanaged copy of value owned by the returned struct, to be released through
    /// FreeAttributes. A null or empty value gives a zero pointer and length 0, which
    /// GetAttributeValues uses to ask the library for sizes only. Class values are built with
    /// BitConverter.GetBytes on an int, so they take 4 bytes in machine byte order.
    /// </summary>
    private CkAttribute CreateAttribute(int type, byte[] value) {
      CkAttribute attribute = default(CkAttribute);
      attribute.Type = type;
      CkAttribute y;
      bool z = value == null || !(value.Length > 0);
      if (!z) {
        attribute.Length = value.Length;
        attribute.Value = Marshal.AllocHGlobal(value.Length);
        Marshal.Copy(value, 0, attribute.Value, value.Length);
      }else {
        attribute.Length = 0;
        attribute.Value = IntPtr.Zero;
      }
      y = attribute;
      return y;
    }

    /// <summary>
    /// Packs the structs into one contiguous unmanaged array, the form C_FindObjectsInit and
    /// C_GetAttributeValue read. Only the Value pointers are copied, so the caller frees this block
    /// with FreeHGlobal and frees the values separately. With Pack = 1, a CkAttribute takes 4 + 8 +
    /// 4 = 16 bytes in a 64-bit process, so three attributes need 48 bytes.
    /// </summary>
    private IntPtr MarshalAttributes(CkAttribute[] attributes) {
      IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CkAttribute)) * attributes.Length);
      long address = buffer.ToInt64();
      for (int i = 0; i < attributes.Length; i++) {
        IntPtr item = new IntPtr(address + i * Marshal.SizeOf(typeof(CkAttribute)));
        Marshal.StructureToPtr(attributes[i], item, false);
      }
      IntPtr result = buffer;
      return result;
    }

    /// <summary>
    /// Frees each value and zeroes the pointer in the array element itself, so a second call on the
    /// same array frees nothing twice.
    /// </summary>
    private void FreeAttributes(CkAttribute[] attributes) {
      for (int i = 0; i < attributes.Length; i++) {
        bool u = !(attributes[i].Value != IntPtr.Zero);
        if (!u) {
          Marshal.FreeHGlobal(attributes[i].Value);
        }
        attributes[i].Value = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Reads count structs back from an array the library has filled, picking up the lengths and
    /// pointers it wrote.
    /// </summary>
    private CkAttribute[] ReadAttributes(IntPtr buffer, int count) {
      CkAttribute[] attributes = new CkAttribute[count];
      long address = buffer.ToInt64();
      for (int i = 0; i < count; i++) {
        IntPtr item = new IntPtr(address + i * Marshal.SizeOf(typeof(CkAttribute)));
        attributes[i] = (CkAttribute)Marshal.PtrToStructure(item, typeof(CkAttribute));
      }
      CkAttribute[] result = attributes;
      return result;
    }

    /// <summary>
    /// Makes two passes over C_GetAttributeValue. The first sends null values so the library only
    /// fills in lengths, and negative ones become 0. Buffers of those sizes are then allocated and
    /// the call is repeated to fill them. The returned structs share those buffers, so the caller
    /// must pass the result to FreeAttributes. For example, types 288 and 290 on a 2048-bit RSA key
    /// with exponent 65537 would give lengths 256 and 3.
    /// </summary>
    private CkAttribute[] GetAttributeValues(ulong handle, int[] types) {
      IntPtr buffer = IntPtr.Zero;
      CkAttribute[] attributes = null;
      CkAttribute[] result;
      try{
        attributes = new CkAttribute[types.Length];
        for (int i = 0; i < attributes.Length; i++) {
          attributes[i] = CreateAttribute(types[i], null);
        }
        IntPtr objectHandle = new IntPtr((long)handle);
        IntPtr count = new IntPtr(attributes.Length);
        buffer = MarshalAttributes(attributes);
        int rv = getAttributeValueFunc.Invoke(sessionHandle, objectHandle, buffer, count);
        // 17 is CKR_ATTRIBUTE_SENSITIVE: the other attributes are still returned, and a sensitive
        // one reports an unavailable (negative) length, read as empty.
        if (rv != 17) {
          CheckResult(rv, "C_GetAttributeValue");
        }
        CkAttribute[] sizes = ReadAttributes(buffer, attributes.Length);
        for (int i = 0; i < attributes.Length; i++) {
          attributes[i].Length = Math.Max(sizes[i].Length, 0);
          attributes[i].Value = Marshal.AllocHGlobal(attributes[i].Length);
        }
        // The first array block is rebuilt so the library sees the new Value pointers in the
        // memory it reads.
        Marshal.FreeHGlobal(buffer);
        buffer = IntPtr.Zero;
        buffer = MarshalAttributes(attributes);
        rv = getAttributeValueFunc.Invoke(sessionHandle, objectHandle, buffer, count);
        if (rv != 17) {
          CheckResult(rv, "C_GetAttributeValue");
        }
        result = ReadAttributes(buffer, attributes.Length);
      }finally {
        bool empty = !(buffer != IntPtr.Zero);
        if (!empty) {
          Marshal.FreeHGlobal(buffer);
          buffer = IntPtr.Zero;
        }
      }
      return result;
    }

    /// <summary>
    /// Runs one search: C_FindObjectsInit with the template, then C_FindObjects one handle per call
    /// until a call returns an error or no handle, then C_FindObjectsFinal. The marshaled template
    /// block is freed right after init, whether or not init succeeded, while the attribute values
    /// stay with the caller. An error from C_FindObjects just ends the list.
    /// </summary>
    private ulong[] FindObjects(CkAttribute[] template) {
      List<ulong> handles = new List<ulong>();
      int rv = 0;
      IntPtr buffer = IntPtr.Zero;
      try{
        buffer = MarshalAttributes(template);
        rv = findObjectsInitFunc.Invoke(sessionHandle, buffer, new IntPtr(template.Length));
        CheckResult(rv, "C_FindObjectsInit");
      }finally {
        bool empty = !(buffer != IntPtr.Zero);
        if (!empty) {
          Marshal.FreeHGlobal(buffer);
          buffer = IntPtr.Zero;
        }
      }
      IntPtr[] found = new IntPtr[1];
      found[0] = IntPtr.Zero;
      IntPtr foundCount = IntPtr.Zero;
      IntPtr maxCount = new IntPtr(1);
      while (true) {
        rv = findObjectsFunc.Invoke(sessionHandle, found, maxCount, ref foundCount);
        bool more = rv == 0 && (long)foundCount == 1L;
        if (!more) {
          break;
        }
        handles.Add((ulong)(long)found[0]);
      }
      rv = findObjectsFinalFunc.Invoke(sessionHandle);
      CheckResult(rv, "C_FindObjectsFinal");
      ulong[] result = handles.ToArray();
      return result;
    }

    /// <summary>
    /// Looks for a token certificate object (class 1, CKO_CERTIFICATE) with the given CKA_ID. For
    /// the first match only, it reads its CKA_VALUE bytes and passes them with the label
    /// "CERTIFICATE" to YRi.m, returning YRi.XK of that. No match gives an empty string.
    /// </summary>
    private string FindCertificate(byte[] id) {
      string result = "";
      CkAttribute[] template = null;
      try{
        CkAttribute classAttribute = CreateAttribute(0, BitConverter.GetBytes(1));
        int tokenType = 1;
        byte[] trueValue = new byte[1];
        trueValue[0] = (byte)1;
        CkAttribute tokenAttribute = CreateAttribute(tokenType, trueValue);
        CkAttribute idAttribute = CreateAttribute(258, id);
        CkAttribute[] attributes = new CkAttribute[3];
        attributes[0] = classAttribute;
        attributes[1] = tokenAttribute;
        attributes[2] = idAttribute;
        template = attributes;
        ulong[] handles = FindObjects(template);
        bool none = handles.Length <= 0;
        if (!none) {
          int[] types = new int[1];
          types[0] = 17;
          CkAttribute[] values = null;
          try{
            values = GetAttributeValues(handles[0], types);
            byte[] der = new byte[values[0].Length];
            Marshal.Copy(values[0].Value, der, 0, der.Length);
            result = YRi.XK(YRi.m(der, "CERTIFICATE"));
          }finally {
            none = values == null;
            if (!none) {
              FreeAttributes(values);
            }
          }
        }
      }finally {
        bool empty = template == null;
        if (!empty) {
          FreeAttributes(template);
        }
      }
      return result;
    }

    /// <summary>
    /// A handle of 0 from FindKey means no public key object has this ID and gives an empty string;
    /// passing -1 makes ExportPublicKey read the key type itself.
    /// </summary>
    private string FindPublicKey(byte[] id) {
      ulong handle = FindKey(id, false);
      string u;
      bool y = !(handle == 0ul);
      if (!y) {
        u = "";
      }else {
        u = ExportPublicKey(handle, -1);
      }
      return u;
    }

    /// <summary>
    /// Class 3 is CKO_PRIVATE_KEY and 2 is CKO_PUBLIC_KEY. With CKA_TOKEN true and the ID in the
    /// template, the first handle found is returned, or 0 when nothing matches, so callers treat 0
    /// as not found.
    /// </summary>
    private ulong FindKey(byte[] id, bool privateKey) {
      CkAttribute[] template = null;
      try{
        CkAttribute classAttribute = CreateAttribute(0, BitConverter.GetBytes(privateKey ? 3 : 2));
        int tokenType = 1;
        byte[] trueValue = new byte[1];
        trueValue[0] = (byte)1;
        CkAttribute tokenAttribute = CreateAttribute(tokenType, trueValue);
        CkAttribute idAttribute = CreateAttribute(258, id);
        CkAttribute[] attributes = new CkAttribute[3];
        attributes[0] = classAttribute;
        attributes[1] = tokenAttribute;
        attributes[2] = idAttribute;
        template = attributes;
        ulong[] handles = FindObjects(template);
        ulong handle = (ulong)(handles.Length > 0 ? (long)handles[0] : 0L);
        return handle;
      }finally {
        bool empty = template == null;
        if (!empty) {
          FreeAttributes(template);
        }
      }
    }

    /// <summary>
    /// A negative keyType makes it read CKA_KEY_TYPE first. Type 0, CKK_RSA, reads CKA_MODULUS and
    /// CKA_PUBLIC_EXPONENT into RSAParameters and passes them through Cgf.sL and YCk.Ei. Type 3,
    /// CKK_EC, reads CKA_EC_PARAMS and CKA_EC_POINT, parses each with a YCh reader into a Cgn, and
    /// returns YCk.bh of it. Any other type gives an empty string, and each branch frees its
    /// attribute buffers in finally.
    /// </summary>
    private string ExportPublicKey(ulong handle, int keyType) {
      int[] types = null;
      bool at = keyType >= 0;
      int[] av;
      string result;
      if (!at) {
        CkAttribute[] typeValues = null;
        try{
          av = new int[1];
          av[0] = 256;
          types = av;
          typeValues = GetAttributeValues(handle, types);
          keyType = Marshal.ReadInt32(typeValues[0].Value);
        }finally {
          at = typeValues == null;
          if (!at) {
            FreeAttributes(typeValues);
          }
        }
      }
      at = !(keyType == 0);
      if (!at) {
        av = new int[2];
        av[0] = 288;
        av[1] = 290;
        types = av;
        CkAttribute[] rsaValues = null;
        try{
          rsaValues = GetAttributeValues(handle, types);
          RSAParameters parameters = default(RSAParameters);
          parameters.Modulus = new byte[rsaValues[0].Length];
          Marshal.Copy(rsaValues[0].Value, parameters.Modulus, 0, parameters.Modulus.Length);
          parameters.Exponent = new byte[rsaValues[1].Length];
          Marshal.Copy(rsaValues[1].Value, parameters.Exponent, 0, parameters.Exponent.Length);
          Cgf.sL(ref parameters);
          result = YCk.Ei(parameters);
        }finally {
          at = rsaValues == null;
          if (!at) {
            FreeAttributes(rsaValues);
          }
        }
      }else {
        at = !(keyType == 3);
        if (!at) {
          av = new int[2];
          av[0] = 384;
          av[1] = 385;
          types = av;
          CkAttribute[] ecValues = null;
          Cgn ecKey = new Cgn();
          try{
            ecValues = GetAttributeValues(handle, types);
            byte[] data = new byte[ecValues[0].Length];
            Marshal.Copy(ecValues[0].Value, data, 0, data.Length);
            YCh reader = new YCh(data);
            reader.Xb();
            at = !(reader.s() == 48);
            if (!at) {
              CZk curve = YCk.Yi(reader.he());
              ecKey.c = YCQ.Q(curve);
            }else {
              ecKey.F(reader.hg());
            }
            data = new byte[ecValues[1].Length];
            Marshal.Copy(ecValues[1].Value, data, 0, data.Length);
            reader = new YCh(data);
            reader.Xb();
            ecKey.C(reader.he());
            result = YCk.bh(ecKey, true);
          }finally {
            at = ecValues == null;
            if (!at) {
              FreeAttributes(ecValues);
            }
          }
        }else {
          result = "";
        }
      }
      return result;
    }

    /// <summary>
    /// A null or empty ID gives an empty string. Otherwise the certificate search runs first, and
    /// its result is used unless YRi.Vu holds for it, in which case the public key object is
    /// exported instead.
    /// </summary>
    private string GetPublicKeyPem(byte[] id) {
      string m, u;
      bool y = id != null && id.Length != 0;
      if (!y) {
        u = "";
      }else {
        m = FindCertificate(id);
        y = YRi.Vu(m);
        if (!y) {
          u = m;
        }else {
          u = FindPublicKey(id);
        }
      }
      return u;
    }

    /// <summary>
    /// These delegates match the library's exports with the Cdecl convention. Most counts, handles
    /// and flags are IntPtr, while slot ids in C_GetSlotList and C_WaitForSlotEvent and the
    /// C_Notify arguments are uint.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GetSlotList(bool tokenPresent, uint[] slotList, ref IntPtr count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_EncryptInit(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Initialize(IntPtr initArgs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Finalize(IntPtr reserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Logout(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Verify(IntPtr session, byte[] data, IntPtr dataLength, byte[] signature, IntPtr signatureLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_CloseSession(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_FindObjectsInit(IntPtr session, IntPtr template, IntPtr count);

    /// <summary>
    /// Gy passes a null notify and a zero application pointer, so the library gets no callback for
    /// the session.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_OpenSession(IntPtr slot, IntPtr flags, IntPtr application, C_Notify notify, ref IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GetSlotInfo(IntPtr slot, IntPtr info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Notify(uint session, uint eventType, IntPtr application);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_FindObjectsFinal(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Sign(IntPtr session, byte[] data, IntPtr dataLength, IntPtr signature, ref IntPtr signatureLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Encrypt(IntPtr session, byte[] data, IntPtr dataLength, IntPtr encryptedData, ref IntPtr encryptedDataLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GetTokenInfo(IntPtr slot, IntPtr info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GetAttributeValue(IntPtr session, IntPtr handle, IntPtr template, IntPtr count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_VerifyInit(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_FindObjects(IntPtr session, IntPtr[] handles, IntPtr maxCount, ref IntPtr count);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Login(IntPtr session, IntPtr userType, string pin, IntPtr pinLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_SignInit(IntPtr session, IntPtr mechanism, IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_WaitForSlotEvent(IntPtr flags, ref uint slot, IntPtr reserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_UnwrapKey(IntPtr session, IntPtr mechanism, IntPtr unwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLength, IntPtr template, IntPtr attributeCount, ref IntPtr key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_Decrypt(IntPtr session, byte[] encryptedData, IntPtr encryptedDataLength, IntPtr data, ref IntPtr dataLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_DestroyObject(IntPtr session, IntPtr handle);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_DecryptVerifyUpdate(IntPtr session, byte[] encryptedPart, IntPtr encryptedPartLength, IntPtr part, ref IntPtr partLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GenerateKey(IntPtr session, IntPtr mechanism, IntPtr template, IntPtr count, ref IntPtr key);

    /// <summary>
    /// Layout of CK_SLOT_INFO with Pack = 1 and fixed-size byte arrays; Marshal.SizeOf gives 64 +
    /// 32 + 4 + 2 + 2 = 104 bytes, the size p() and Gj allocate before calling C_GetSlotInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkSlotInfo {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] SlotDescription;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ManufacturerId;

      /// <summary>
      /// p() tests bit 2 of this for a removable device.
      /// </summary>
      public int Flags;

      public CkVersion HardwareVersion;

      public CkVersion FirmwareVersion;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_SignEncryptUpdate(IntPtr session, byte[] part, IntPtr partLength, IntPtr encryptedPart, ref IntPtr encryptedPartLength);

    /// <summary>
    /// Two single-byte arrays, major then minor; readers take element 0 of each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkVersion {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)] public byte[] Major;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)] public byte[] Minor;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_GenerateKeyPair(IntPtr session, IntPtr mechanism, IntPtr publicTemplate, IntPtr publicCount, IntPtr privateTemplate, IntPtr privateCount, ref IntPtr publicKey, ref IntPtr privateKey);

    /// <summary>
    /// Layout of CK_ATTRIBUTE: type, pointer to the value, and its length. The library writes
    /// lengths back into Length and may write a negative one for an attribute it cannot return.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkAttribute {
      public int Type;

      public IntPtr Value;

      public int Length;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_WrapKey(IntPtr session, IntPtr mechanism, IntPtr wrappingKey, IntPtr key, IntPtr wrappedKey, ref IntPtr wrappedKeyLength);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int C_DecryptInit(IntPtr session, IntPtr mechanism, IntPtr key);

    /// <summary>
    /// Layout of CK_TOKEN_INFO with Pack = 1. In a 64-bit process Marshal.SizeOf gives 96 bytes of
    /// text fields, 11 × 8 for the counters, 4 for the versions and 16 for UtcTime, 204 in all.
    /// Only the four text fields are read, by p() and Gj.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CkTokenInfo {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] Label;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ManufacturerId;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Model;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] SerialNumber;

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

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] UtcTime;
    }
  }
}
