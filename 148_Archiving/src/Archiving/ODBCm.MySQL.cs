/*
 * Wraps one SshEngine instance, held in impl, behind a flat set of virtual members. Setters pass
 * values to impl, or to the objects returned by its Uy(), e() and TU() calls, and getters read
 * them back. Event methods relay engine callbacks to an optional ISshEventSink. The constructor
 * seeds impl with defaults through the same engine calls the public setters use, so a changed
 * default and its setter should stay in step. Setters and action methods rethrow EdiException
 * wrapped in ClientException, while the simple value getters let engine exceptions pass unchanged.
 * Several int settings have string forms that convert names to numbers and back through fixed
 * switch tables.
 */
using System;
using System.Management;

namespace Archiving {
  //////////////////////////////////////////////////////////////////
  // SecureShellClient
  //////////////////////////////////////////////////////////////////

  internal class SecureShellClient : SecureShellClientBase, ISessionOptions, IDisposable {

    /// <summary>
    /// Chains with a null sink and a null owner. Every event method then finds Events null and
    /// drops the callback without a call.
    /// </summary>
    public SecureShellClient() : this(null) { }
    /// <summary>
    /// Supplies a sink but no owner, so the three-argument constructor passes this as the engine's
    /// owner.
    /// </summary>
    public SecureShellClient(ISshEventSink events) : this(events, null) { }

    //////////////////////////////////////////////////////////////////
    // LOCAL
    //////////////////////////////////////////////////////////////////
    private SshEngine impl = null;
    /// <summary>
    /// Optional receiver for the event methods below. It is set once in the constructor and checked
    /// for null before each forward, so a client built without a sink can still run.
    /// </summary>
    private ISshEventSink Events = null;

    /// <summary>
    /// Stores the sink first, so it is already in place when the engine is created. It then creates
    /// the engine and applies a fixed set of defaults in order.
    /// </summary>
    public SecureShellClient(ISshEventSink events, object owner) {
      Events = events;
      // An EdiException from any step ends the setup at that step and is not passed to the caller.
      // Defaults after the failing call are then not applied, and those settings keep whatever the
      // engine holds.
      try {
        // The engine receives this client, and also an owner object. When owner is null the client
        // itself is the owner, so the engine always gets a non-null owner.
        impl = new SshEngine(this, (owner == null) ? this : owner);
        // This is the same engine call that t(int) makes, so this default matches t(0). dSQ reads
        // the value back through impl.pa().
        impl.ddz((int)(0));
        // This is the same engine call that WJi(int) makes. In WJi's string table, 2 is
        // "PASSWORD", so this default matches WJi("PASSWORD").
        impl.X(2);
        ((ClientContext)impl).w(@"none,zlib");
        // A comma-separated list of cipher names, passed through the same impl.M call that KK
        // uses. Changing this list changes the default that KK would otherwise replace.
        impl.M(@"aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        ((ClientContext)impl).A(@"");
        // Same call as KS. The engine starts with an empty string here until KS sets another
        // value.
        impl.H(@"");
        ((ClientContext)impl).e((int)(22));
        // Same call as KD, seeded with an empty string until KD sets another value.
        impl.I("");
        // Same call as KY, so this default matches KY(60). dQg reads the current value through
        // impl.pd().
        impl.ddE((int)(60));
      } catch (EdiException) {
      }
    }

    /// <summary>
    /// Releases the engine once.
    /// </summary>
    public void Dispose() {
      if (impl != null) {
        impl.Dispose();
        // Clearing the field makes a second Dispose call skip the engine, so the engine is
        // disposed at most once.
        impl = null;
      }
    }

    //////////////////////////////////////////////////////////////////
    // EVENTS
    //////////////////////////////////////////////////////////////////
    public virtual void xo(int code, string _message) {
      // The event methods below share one pattern: each forwards its arguments unchanged to one
      // sink method when a sink exists, and returns without effect otherwise. Overriding one in a
      // subclass replaces that forward.
      if (Events != null) {
        Events.X(code, _message);
      }
    }

    /// <summary>
    /// Forwards a host, a port and a message together to the sink's P method.
    /// </summary>
    public virtual void Sa(string PortFwdRemoteHost, int PortFwdRemotePort, string msg) {
      if (Events != null) {
        Events.P(PortFwdRemoteHost, PortFwdRemotePort, msg);
      }
    }

    /// <summary>
    /// Same two-argument shape as xo, but it forwards to the sink's n method instead of X.
    /// </summary>
    public virtual void xp(int code, string _message) {
      if (Events != null) {
        Events.n(code, _message);
      }
    }

    /// <summary>
    /// Forwards to the sink's two-argument Y. The seven-argument Y overload is reached only from o.
    /// </summary>
    public virtual void xv(int errorcode, string s) {
      if (Events != null) {
        Events.Y(errorcode, s);
      }
    }

    /// <summary>
    /// Forwards to the three-argument N. dEx reaches a different N overload that takes a string
    /// array.
    /// </summary>
    public virtual void Sx(int errorcode, string errorstate, string s) {
      if (Events != null) {
        Events.N(errorcode, errorstate, s);
      }
    }

    /// <summary>
    /// The array reference is passed on as is, so the sink sees the caller's array itself.
    /// </summary>
    public virtual void dEx(string[] lines) {
      if (Events != null) {
        Events.N(lines);
      }
    }

    /// <summary>
    /// Passes the prompts array and the echo flag through without change to the sink's v method.
    /// </summary>
    public virtual void ip(string username, string instructions, string lang, string[] prompts, bool echo) {
      if (Events != null) {
        Events.v(username, instructions, lang, prompts, echo);
      }
    }

    /// <summary>
    /// Relays all seven values to the sink's seven-argument Y in the same order. The byte array and
    /// the bool array are passed by reference, without Clone.
    /// </summary>
    public virtual void o(byte[] message, string lang, string protocolname, string passwd, string keyboard_interactive, string instruction, bool[] prompt_echo) {
      if (Events != null) {
        Events.Y(message, lang, protocolname, passwd, keyboard_interactive, instruction, prompt_echo);
      }
    }

    /// <summary>
    /// Forwards a single string to the sink's C method.
    /// </summary>
    public virtual void dEJ(string text) {
      if (Events != null) {
        Events.C(text);
      }
    }

    /// <summary>
    /// Received bytes go to the sink's y method, and bytes to be sent, in dEa below, go to its j
    /// method. Both arrays are forwarded without Clone.
    /// </summary>
    public virtual void dEY(byte[] data_received) {
      if (Events != null) {
        Events.y(data_received);
      }
    }

    public virtual void dEa(byte[] data_to_send) {
      if (Events != null) {
        Events.j(data_to_send);
      }
    }

    //////////////////////////////////////////////////////////////////
    // PUBLIC
    //////////////////////////////////////////////////////////////////

    public virtual string dlz() {
      // The simple getters in this class share this shape. They have no try block, so an
      // EdiException from the engine reaches the caller unwrapped, unlike from the setters.
      string result = impl.dTE();
      return result;
    }

    /// <summary>
    /// The setters share this shape. An EdiException from the engine is caught and rethrown as a
    /// ClientException built from it, so callers of setters only need to handle ClientException.
    /// </summary>
    public virtual void K(string value) {
      try {
        impl.n(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool dSm() {
      // Reads through impl.po(); the matching setter D writes through impl.dWd.
      bool result = impl.po();
      return result;
    }

    public virtual void D(bool value) {
      try {
        // D and dSm form a getter and setter pair on the engine's po and dWd calls.
        impl.dWd(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSd() {
      string result = impl.dTa();
      return result;
    }

    public virtual int dSW() {
      int result = impl.dTY();
      return result;
    }

    public virtual void dSi() {
      try {
        // A new ResetRequest object is built for each call, so no request instance is shared
        // between calls.
        impl.wR(new ResetRequest());
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool dSg() {
      try {
        // True when the engine has no Uy() object. The Uy-based members that follow call Uy() and
        // use the result directly, so dSg is the check to make before using them.
        return impl.Uy() == null;
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool dSh() {
      // Calls a method on the result of Uy() with no null test of its own.
      bool result = impl.Uy().M();
      return result;
    }

    public virtual void r(bool value) {
      try {
        // Writes through Uy().D. dSh reads the value back through Uy().M().
        impl.Uy().D(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dSk() {
      // Numeric form of the value that dSR names. It is read from Uy().K(), and WCv(int) writes it
      // through Uy().K(int).
      int result = impl.Uy().K();
      return result;
    }

    public virtual string dSR() {
      string result = null;

      try {
        // Turns the number into a name. For example, 3 gives "SOCKS5" and 10 gives "SOCKS4A"; 4
        // through 9 have no name and reach the default branch.
        int n = (int)dSk();
        switch (n) {
          case 0: {
              result = "NONE";
              break;
            }
          case 1: {
              result = "TUNNEL";
              break;
            }
          case 2: {
              result = "SOCKS4";
              break;
            }
          case 3: {
              result = "SOCKS5";
              break;
            }
          case 10: {
              result = "SOCKS4A";
              break;
            }
          default:
            // This exception is caught by the catch just below, so an unknown number reaches the
            // caller as a ClientException, not as an EdiException.
            throw new EdiException("The Enum value '" + n + "' is invalid.");
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }

      return result;
    }

    public virtual void WCv(int valueN) {
      try {
        // No range check is made here, so any int is forwarded. Only the string overload limits
        // input to its five names.
        impl.Uy().K(valueN);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WCv(string valueS) {
      try {
        // The null test comes before ToUpper, so a null argument is reported as an EdiException
        // that is rewrapped as a ClientException.
        if (valueS == null) {
          throw new EdiException("The Enum string value can't be null.");
        }
        // Matching is case-insensitive. For example, "socks4a" becomes "SOCKS4A", which calls
        // WCv(10) and stores 10 through Uy().K.
        switch (valueS.ToUpper()) {
          case "NONE": {
              WCv(0);
              break;
            }
          case "TUNNEL": {
              WCv(1);
              break;
            }
          case "SOCKS4": {
              WCv(2);
              break;
            }
          case "SOCKS5": {
              WCv(3);
              break;
            }
          case "SOCKS4A": {
              WCv(10);
              break;
            }
          default: {
              // Any name outside the five cases, including an empty string, ends here and surfaces
              // as a ClientException.
              throw new EdiException("The Enum string value '" + valueS + "' is invalid.");
            }
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dST() {
      // dST and L read and write one Uy() string pair, through f() and n(string).
      string result = impl.Uy().f();
      return result;
    }

    public virtual void L(string value) {
      try {
        impl.Uy().n(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSl() {
      // dSl reads through Uy().L(); its setter w writes through Uy().G.
      string result = impl.Uy().L();
      return result;
    }

    public virtual void w(string value) {
      try {
        impl.Uy().G(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dSS() {
      // dSS reads through Uy().t(); n(int) writes through Uy().c.
      int result = impl.Uy().t();
      return result;
    }

    public virtual void n(int value) {
      try {
        impl.Uy().c(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSB() {
      // dSB reads through Uy().b(); M(string) writes through Uy().I.
      string result = impl.Uy().b();
      return result;
    }

    public virtual void M(string value) {
      try {
        impl.Uy().I(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSN() {
      // Reads from the engine itself, not from Uy(); H(string) writes through impl.ddv.
      string result = impl.pY();
      return result;
    }

    public virtual void H(string value) {
      try {
        impl.ddv(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dSQ() {
      // Reads back the value that t(int) and the constructor's first default set through ddz.
      int result = impl.pa();
      return result;
    }

    public virtual void t(int value) {
      try {
        impl.ddz(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dSE() {
      try {
        // Passes an empty KeyMaterial to impl.w. The overloads that follow pass KeyMaterial built
        // from a password or from storage details.
        impl.w(new KeyMaterial());
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WCz(string pass) {
      try {
        impl.w(new KeyMaterial(pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WCz(byte[] pass) {
      try {
        // The password array is cloned, so later changes to the caller's array do not reach the
        // KeyMaterial. A null array stays null.
        impl.w(new KeyMaterial((pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// In the BN overloads the caller gives a storage type, location, name and password. The Rx
    /// overloads add a separate storagePassword before the final pass argument.
    /// </summary>
    public virtual void BN(int storageType, string storageLocation, string storageName, string pass) {
      try {
        impl.w(new KeyMaterial(storageType, storageLocation, storageName, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Rx(int storageType, string storageLocation, string storageName, string storagePassword, string pass) {
      try {
        impl.w(new KeyMaterial(storageType, storageLocation, storageName, storagePassword, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BN(int storageType, string storageLocation, string storageName, byte[] pass) {
      try {
        impl.w(new KeyMaterial(storageType, storageLocation, storageName, (pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BN(int storageType, byte[] storageLocation, string storageName, string pass) {
      try {
        // A storage location given as bytes is cloned, like the password arrays, before it is
        // handed to KeyMaterial.
        impl.w(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Rx(int storageType, byte[] storageLocation, string storageName, string storagePassword, string pass) {
      try {
        impl.w(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, storagePassword, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BN(int storageType, byte[] storageLocation, string storageName, byte[] pass) {
      try {
        // Both arrays are cloned independently, so either may be null without affecting the other.
        impl.w(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, (pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool dSu() {
      try {
        // True when impl.e() returns null. The e()-based getters and setters below dereference e()
        // directly, so this is the check to make first.
        return impl.e() == null;
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSC() {
      // Same unchecked e() access as the other members in this group.
      string result = impl.e().dWW();
      return result;
    }

    public virtual byte[] dSJ() {
      byte[] result = impl.e().ddu();
      return result;
    }

    public virtual void WJm(byte[] value) {
      try {
        // Clones the array before storing it, the same way the KeyMaterial overloads do.
        impl.e().K((value != null) ? (byte[])value.Clone() : null);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void O(byte[] value, int valueOfs, int valueCount) {
      try {
        // Stores the result of ByteConverter.BQ for the given offset and count in the same slot as
        // WJm(byte[]). No Clone call is made on this path.
        impl.e().K((byte[])ByteConverter.BQ(value, valueOfs, valueCount));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJm(string value) {
      try {
        // The string form goes through ByteConverter.sQ and then into the same e().K slot as the
        // byte overloads.
        impl.e().K((byte[])ByteConverter.sQ(value));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSx() {
      string result = impl.e().dWi();
      return result;
    }

    public virtual string dSY() {
      string result = impl.e().dWm();
      return result;
    }

    public virtual void O(string value) {
      try {
        // O(string) writes through e().y; dSY reads through e().dWm().
        impl.e().y(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dSa() {
      string result = impl.e().dih();
      return result;
    }

    public virtual string dSF() {
      string result = impl.e().dik();
      return result;
    }

    public virtual string dSo() {
      string result = impl.e().diR();
      return result;
    }

    public virtual string dSp() {
      string result = impl.e().dWR();
      return result;
    }

    public virtual string dSv() {
      string result = impl.e().dWB();
      return result;
    }

    public virtual bool dSz() {
      bool result = impl.e().dWS();
      return result;
    }

    public virtual string dBm() {
      string result = impl.e().dWl();
      return result;
    }

    public virtual string dBd() {
      string result = impl.e().dWN();
      return result;
    }

    public virtual string dBW() {
      string result = impl.e().dWx();
      return result;
    }

    public virtual void gK(string value) {
      try {
        // gK writes through e().j; dBW reads through e().dWx().
        impl.e().j(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dBi() {
      int result = impl.e().dWY();
      return result;
    }

    public virtual string dBg() {
      string result = impl.e().dWa();
      return result;
    }

    public virtual string dBh() {
      string result = impl.e().dWF();
      return result;
    }

    public virtual byte[] dBk() {
      byte[] result = impl.e().ddS();
      return result;
    }

    public virtual void WJd(byte[] value) {
      try {
        // Second byte slot of e(), set through H. dBk reads it through ddS(). The array overload
        // clones its input; the other two overloads below do not call Clone.
        impl.e().H((value != null) ? (byte[])value.Clone() : null);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void H(byte[] value, int valueOfs, int valueCount) {
      try {
        impl.e().H((byte[])ByteConverter.BQ(value, valueOfs, valueCount));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJd(string value) {
      try {
        impl.e().H((byte[])ByteConverter.sQ(value));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBR() {
      string result = impl.e().ddB();
      return result;
    }

    public virtual void gD(string value) {
      try {
        // gD writes through e().X; dBR reads through e().ddB().
        impl.e().X(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dBT() {
      // Numeric form of the value that dBl names, read from e().ddN(). WJW(int) writes it through
      // e().n.
      int result = impl.e().ddN();
      return result;
    }

    public virtual string dBl() {
      string result = null;

      try {
        // Names 0 through 23 one by one and 99 as "AUTO". For example, 2 gives "PFXFILE"; 24
        // through 98 reach the default branch and surface as a ClientException.
        int n = (int)dBT();
        switch (n) {
          case 0: {
              result = "USER";
              break;
            }
          case 1: {
              result = "MACHINE";
              break;
            }
          case 2: {
              result = "PFXFILE";
              break;
            }
          case 3: {
              result = "PFXBLOB";
              break;
            }
          case 4: {
              result = "JKSFILE";
              break;
            }
          case 5: {
              result = "JKSBLOB";
              break;
            }
          case 6: {
              result = "PEMKEY_FILE";
              break;
            }
          case 7: {
              result = "PEMKEY_BLOB";
              break;
            }
          case 8: {
              result = "PUBLIC_KEY_FILE";
              break;
            }
          case 9: {
              result = "PUBLIC_KEY_BLOB";
              break;
            }
          case 10: {
              result = "SSHPUBLIC_KEY_BLOB";
              break;
            }
          case 11: {
              result = "P7BFILE";
              break;
            }
          case 12: {
              result = "P7BBLOB";
              break;
            }
          case 13: {
              result = "SSHPUBLIC_KEY_FILE";
              break;
            }
          case 14: {
              result = "PPKFILE";
              break;
            }
          case 15: {
              result = "PPKBLOB";
              break;
            }
          case 16: {
              result = "XMLFILE";
              break;
            }
          case 17: {
              result = "XMLBLOB";
              break;
            }
          case 18: {
              result = "JWKFILE";
              break;
            }
          case 19: {
              result = "JWKBLOB";
              break;
            }
          case 20: {
              result = "SECURITY_KEY";
              break;
            }
          case 21: {
              result = "BCFKSFILE";
              break;
            }
          case 22: {
              result = "BCFKSBLOB";
              break;
            }
          case 23: {
              result = "PKCS11";
              break;
            }
          case 99: {
              result = "AUTO";
              break;
            }
          default:
            throw new EdiException("The Enum value '" + n + "' is invalid.");
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }

      return result;
    }

    public virtual void WJW(int valueN) {
      try {
        // Forwards any int unchecked. Only the string overload restricts input to the 25 named
        // values.
        impl.e().n(valueN);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJW(string valueS) {
      try {
        if (valueS == null) {
          throw new EdiException("The Enum string value can't be null.");
        }
        // Case-insensitive lookup that mirrors dBl's table. For example, "pemkey_file" becomes
        // "PEMKEY_FILE" and calls WJW(6).
        switch (valueS.ToUpper()) {
          case "USER": {
              this.WJW(0);
              break;
            }
          case "MACHINE": {
              this.WJW(1);
              break;
            }
          case "PFXFILE": {
              this.WJW(2);
              break;
            }
          case "PFXBLOB": {
              this.WJW(3);
              break;
            }
          case "JKSFILE": {
              this.WJW(4);
              break;
            }
          case "JKSBLOB": {
              this.WJW(5);
              break;
            }
          case "PEMKEY_FILE": {
              this.WJW(6);
              break;
            }
          case "PEMKEY_BLOB": {
              this.WJW(7);
              break;
            }
          case "PUBLIC_KEY_FILE": {
              this.WJW(8);
              break;
            }
          case "PUBLIC_KEY_BLOB": {
              this.WJW(9);
              break;
            }
          case "SSHPUBLIC_KEY_BLOB": {
              this.WJW(10);
              break;
            }
          case "P7BFILE": {
              this.WJW(11);
              break;
            }
          case "P7BBLOB": {
              this.WJW(12);
              break;
            }
          case "SSHPUBLIC_KEY_FILE": {
              this.WJW(13);
              break;
            }
          case "PPKFILE": {
              this.WJW(14);
              break;
            }
          case "PPKBLOB": {
              this.WJW(15);
              break;
            }
          case "XMLFILE": {
              this.WJW(16);
              break;
            }
          case "XMLBLOB": {
              this.WJW(17);
              break;
            }
          case "JWKFILE": {
              this.WJW(18);
              break;
            }
          case "JWKBLOB": {
              this.WJW(19);
              break;
            }
          case "SECURITY_KEY": {
              this.WJW(20);
              break;
            }
          case "BCFKSFILE": {
              this.WJW(21);
              break;
            }
          case "BCFKSBLOB": {
              this.WJW(22);
              break;
            }
          case "PKCS11": {
              this.WJW(23);
              break;
            }
          case "AUTO": {
              this.WJW(99);
              break;
            }
          default: {
              throw new EdiException("The Enum string value '" + valueS + "' is invalid.");
            }
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBS() {
      string result = impl.e().dWh();
      return result;
    }

    public virtual void gr(string value) {
      try {
        // gr writes through e().U; dBS reads through e().dWh().
        impl.e().U(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBB() {
      string result = impl.e().dda();
      return result;
    }

    public virtual string dBN() {
      string result = impl.e().dWo();
      return result;
    }

    public virtual string dBQ() {
      string result = impl.e().dWp();
      return result;
    }

    public virtual string dBE() {
      string result = impl.e().dWv();
      return result;
    }

    public virtual string dBu() {
      string result = impl.e().dWz();
      return result;
    }

    public virtual void gL(string value) {
      try {
        // gL writes through e().b.
        impl.e().b(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dBC() {
      // dBC reads through e().dim(); gw writes the int through e().nV.
      int result = impl.e().dim();
      return result;
    }

    public virtual void gw(int value) {
      try {
        impl.e().nV(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBJ() {
      string result = impl.e().did();
      return result;
    }

    public virtual int dBx() {
      // Reads the numeric value through impl.Nf(). The setter WJi writes through impl.X, the same
      // call the constructor uses with 2.
      int result = impl.Nf();
      return result;
    }

    public virtual string dBY() {
      string result = null;

      try {
        // Names 0 through 7. For example, 4 gives "KEYBOARD_INTERACTIVE"; 8 or a negative number
        // throws and is rewrapped as a ClientException.
        int n = (int)dBx();
        switch (n) {
          case 0: {
              result = "NONE";
              break;
            }
          case 1: {
              result = "MULTI_FACTOR";
              break;
            }
          case 2: {
              result = "PASSWORD";
              break;
            }
          case 3: {
              result = "PUBLIC_KEY";
              break;
            }
          case 4: {
              result = "KEYBOARD_INTERACTIVE";
              break;
            }
          case 5: {
              result = "GSSAPIWITH_MIC";
              break;
            }
          case 6: {
              result = "CUSTOM";
              break;
            }
          case 7: {
              result = "GSSAPIKEYEX";
              break;
            }
          default:
            throw new EdiException("The Enum value '" + n + "' is invalid.");
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }

      return result;
    }

    public virtual void WJi(int valueN) {
      try {
        // Forwards any int unchecked to impl.X.
        impl.X(valueN);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJi(string valueS) {
      try {
        if (valueS == null) {
          throw new EdiException("The Enum string value can't be null.");
        }
        // Case-insensitive. For example, "public_key" becomes "PUBLIC_KEY" and calls WJi(3).
        switch (valueS.ToUpper()) {
          case "NONE": {
              this.WJi(0);
              break;
            }
          case "MULTI_FACTOR": {
              this.WJi(1);
              break;
            }
          case "PASSWORD": {
              this.WJi(2);
              break;
            }
          case "PUBLIC_KEY": {
              this.WJi(3);
              break;
            }
          case "KEYBOARD_INTERACTIVE": {
              this.WJi(4);
              break;
            }
          case "GSSAPIWITH_MIC": {
              this.WJi(5);
              break;
            }
          case "CUSTOM": {
              this.WJi(6);
              break;
            }
          case "GSSAPIKEYEX": {
              this.WJi(7);
              break;
            }
          default: {
              throw new EdiException("The Enum string value '" + valueS + "' is invalid.");
            }
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dBa() {
      try {
        // Mirrors dSE, but it passes the KeyMaterial to impl.Iy instead of impl.w. The overloads
        // below mirror WCz, BN and Rx with the same cloning of byte arrays.
        impl.Iy(new KeyMaterial());
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJg(string pass) {
      try {
        impl.Iy(new KeyMaterial(pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJg(byte[] pass) {
      try {
        impl.Iy(new KeyMaterial((pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// The BQ overloads take four arguments and the RY overloads take five, the extra one being
    /// storagePassword. This matches the BN and Rx split used for impl.w.
    /// </summary>
    public virtual void BQ(int storageType, string storageLocation, string storageName, string pass) {
      try {
        impl.Iy(new KeyMaterial(storageType, storageLocation, storageName, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void RY(int storageType, string storageLocation, string storageName, string storagePassword, string pass) {
      try {
        impl.Iy(new KeyMaterial(storageType, storageLocation, storageName, storagePassword, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BQ(int storageType, string storageLocation, string storageName, byte[] pass) {
      try {
        impl.Iy(new KeyMaterial(storageType, storageLocation, storageName, (pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BQ(int storageType, byte[] storageLocation, string storageName, string pass) {
      try {
        impl.Iy(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void RY(int storageType, byte[] storageLocation, string storageName, string storagePassword, string pass) {
      try {
        impl.Iy(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, storagePassword, pass));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void BQ(int storageType, byte[] storageLocation, string storageName, byte[] pass) {
      try {
        // Both byte arrays are cloned before the KeyMaterial is built, as in the BN overload that
        // takes two arrays.
        impl.Iy(new KeyMaterial(storageType, (storageLocation != null) ? (byte[])storageLocation.Clone() : null, storageName, (pass != null) ? (byte[])pass.Clone() : null));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual bool dBF() {
      try {
        // True when impl.TU() returns null. The TU()-based members below use TU() with no null
        // check of their own.
        return impl.TU() == null;
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBo() {
      // This TU() group uses the same member set as the e() group above, reading and writing
      // through the object TU() returns.
      string result = impl.TU().dWW();
      return result;
    }

    public virtual byte[] dBp() {
      byte[] result = impl.TU().ddu();
      return result;
    }

    public virtual void WJh(byte[] value) {
      try {
        // Clones the array, matching WJm(byte[]) for the e() group.
        impl.TU().K((value != null) ? (byte[])value.Clone() : null);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void G(byte[] value, int valueOfs, int valueCount) {
      try {
        // Stores the result of ByteConverter.BQ without a Clone call, like O(byte[], int, int).
        impl.TU().K((byte[])ByteConverter.BQ(value, valueOfs, valueCount));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJh(string value) {
      try {
        impl.TU().K((byte[])ByteConverter.sQ(value));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dBv() {
      string result = impl.TU().dWi();
      return result;
    }

    public virtual string dBz() {
      string result = impl.TU().dWm();
      return result;
    }

    public virtual void gn(string value) {
      try {
        impl.TU().y(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNm() {
      string result = impl.TU().dih();
      return result;
    }

    public virtual string dNd() {
      string result = impl.TU().dik();
      return result;
    }

    public virtual string dNW() {
      string result = impl.TU().diR();
      return result;
    }

    public virtual string dNi() {
      string result = impl.TU().dWR();
      return result;
    }

    public virtual string dNg() {
      string result = impl.TU().dWB();
      return result;
    }

    public virtual bool dNh() {
      bool result = impl.TU().dWS();
      return result;
    }

    public virtual string dNk() {
      string result = impl.TU().dWl();
      return result;
    }

    public virtual string dNR() {
      string result = impl.TU().dWN();
      return result;
    }

    public virtual string dNT() {
      string result = impl.TU().dWx();
      return result;
    }

    public virtual void gM(string value) {
      try {
        impl.TU().j(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dNl() {
      int result = impl.TU().dWY();
      return result;
    }

    public virtual string dNS() {
      string result = impl.TU().dWa();
      return result;
    }

    public virtual string dNB() {
      string result = impl.TU().dWF();
      return result;
    }

    public virtual byte[] dNN() {
      byte[] result = impl.TU().ddS();
      return result;
    }

    public virtual void WJk(byte[] value) {
      try {
        // Second byte slot of TU(), set through H; dNN reads it through ddS().
        impl.TU().H((value != null) ? (byte[])value.Clone() : null);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void q(byte[] value, int valueOfs, int valueCount) {
      try {
        impl.TU().H((byte[])ByteConverter.BQ(value, valueOfs, valueCount));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJk(string value) {
      try {
        impl.TU().H((byte[])ByteConverter.sQ(value));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNQ() {
      string result = impl.TU().ddB();
      return result;
    }

    public virtual void gH(string value) {
      try {
        impl.TU().X(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dNE() {
      int result = impl.TU().ddN();
      return result;
    }

    public virtual string dNu() {
      string result = null;

      try {
        // Same 25-entry table as dBl, but it reads from TU().ddN(). For example, 23 gives
        // "PKCS11".
        int n = (int)dNE();
        switch (n) {
          case 0: {
              result = "USER";
              break;
            }
          case 1: {
              result = "MACHINE";
              break;
            }
          case 2: {
              result = "PFXFILE";
              break;
            }
          case 3: {
              result = "PFXBLOB";
              break;
            }
          case 4: {
              result = "JKSFILE";
              break;
            }
          case 5: {
              result = "JKSBLOB";
              break;
            }
          case 6: {
              result = "PEMKEY_FILE";
              break;
            }
          case 7: {
              result = "PEMKEY_BLOB";
              break;
            }
          case 8: {
              result = "PUBLIC_KEY_FILE";
              break;
            }
          case 9: {
              result = "PUBLIC_KEY_BLOB";
              break;
            }
          case 10: {
              result = "SSHPUBLIC_KEY_BLOB";
              break;
            }
          case 11: {
              result = "P7BFILE";
              break;
            }
          case 12: {
              result = "P7BBLOB";
              break;
            }
          case 13: {
              result = "SSHPUBLIC_KEY_FILE";
              break;
            }
          case 14: {
              result = "PPKFILE";
              break;
            }
          case 15: {
              result = "PPKBLOB";
              break;
            }
          case 16: {
              result = "XMLFILE";
              break;
            }
          case 17: {
              result = "XMLBLOB";
              break;
            }
          case 18: {
              result = "JWKFILE";
              break;
            }
          case 19: {
              result = "JWKBLOB";
              break;
            }
          case 20: {
              result = "SECURITY_KEY";
              break;
            }
          case 21: {
              result = "BCFKSFILE";
              break;
            }
          case 22: {
              result = "BCFKSBLOB";
              break;
            }
          case 23: {
              result = "PKCS11";
              break;
            }
          case 99: {
              result = "AUTO";
              break;
            }
          default:
            throw new EdiException("The Enum value '" + n + "' is invalid.");
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }

      return result;
    }

    public virtual void WJR(int valueN) {
      try {
        // Forwards any int unchecked to TU().n.
        impl.TU().n(valueN);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void WJR(string valueS) {
      try {
        if (valueS == null) {
          throw new EdiException("The Enum string value can't be null.");
        }
        // Case-insensitive, mirroring dNu. For example, "auto" becomes "AUTO" and calls WJR(99).
        switch (valueS.ToUpper()) {
          case "USER": {
              WJR(0);
              break;
            }
          case "MACHINE": {
              WJR(1);
              break;
            }
          case "PFXFILE": {
              WJR(2);
              break;
            }
          case "PFXBLOB": {
              WJR(3);
              break;
            }
          case "JKSFILE": {
              WJR(4);
              break;
            }
          case "JKSBLOB": {
              WJR(5);
              break;
            }
          case "PEMKEY_FILE": {
              WJR(6);
              break;
            }
          case "PEMKEY_BLOB": {
              WJR(7);
              break;
            }
          case "PUBLIC_KEY_FILE": {
              WJR(8);
              break;
            }
          case "PUBLIC_KEY_BLOB": {
              WJR(9);
              break;
            }
          case "SSHPUBLIC_KEY_BLOB": {
              WJR(10);
              break;
            }
          case "P7BFILE": {
              WJR(11);
              break;
            }
          case "P7BBLOB": {
              WJR(12);
              break;
            }
          case "SSHPUBLIC_KEY_FILE": {
              WJR(13);
              break;
            }
          case "PPKFILE": {
              WJR(14);
              break;
            }
          case "PPKBLOB": {
              WJR(15);
              break;
            }
          case "XMLFILE": {
              WJR(16);
              break;
            }
          case "XMLBLOB": {
              WJR(17);
              break;
            }
          case "JWKFILE": {
              WJR(18);
              break;
            }
          case "JWKBLOB": {
              WJR(19);
              break;
            }
          case "SECURITY_KEY": {
              WJR(20);
              break;
            }
          case "BCFKSFILE": {
              WJR(21);
              break;
            }
          case "BCFKSBLOB": {
              WJR(22);
              break;
            }
          case "PKCS11": {
              WJR(23);
              break;
            }
          case "AUTO": {
              WJR(99);
              break;
            }
          default: {
              throw new EdiException("The Enum string value '" + valueS + "' is invalid.");
            }
        }
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNC() {
      string result = impl.TU().dWh();
      return result;
    }

    public virtual void gt(string value) {
      try {
        impl.TU().U(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNJ() {
      string result = impl.TU().dda();
      return result;
    }

    public virtual string dNx() {
      string result = impl.TU().dWo();
      return result;
    }

    public virtual string dNY() {
      string result = impl.TU().dWp();
      return result;
    }

    public virtual string dNa() {
      string result = impl.TU().dWv();
      return result;
    }

    public virtual string dNF() {
      string result = impl.TU().dWz();
      return result;
    }

    public virtual void gO(string value) {
      try {
        impl.TU().b(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dNo() {
      int result = impl.TU().dim();
      return result;
    }

    public virtual void Ka(int value) {
      try {
        // Writes the int through TU().nV; dNo reads it through TU().dim().
        impl.TU().nV(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNp() {
      string result = impl.TU().did();
      return result;
    }

    public virtual string dNv() {
      // Reads straight from the engine, with no cast to ClientContext.
      string result = impl.n();
      return result;
    }

    /// <summary>
    /// Writes through the ClientContext cast, the same call the constructor makes with "none,zlib".
    /// </summary>
    public virtual void Kg(string value) {
      try {
        ((ClientContext)impl).w(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dNz() {
      string result = ((ClientContext)impl).c();
      return result;
    }

    public virtual void KK(string value) {
      try {
        // Same engine call that receives the constructor's cipher list.
        impl.M(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dQm() {
      string result = ((ClientContext)impl).M();
      return result;
    }

    /// <summary>
    /// Same call as the constructor's A(""), reached through the ClientContext cast.
    /// </summary>
    public virtual void KQ(string value) {
      try {
        ((ClientContext)impl).A(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dQd() {
      string result = impl.P();
      return result;
    }

    /// <summary>
    /// Same call as the constructor's H("").
    /// </summary>
    public virtual void KS(string value) {
      try {
        impl.H(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dQW() {
      // Reads an int through the ClientContext cast; Kx writes through the cast's e(int), as the
      // constructor does with 22.
      int result = ((ClientContext)impl).H();
      return result;
    }

    public virtual void Kx(int value) {
      try {
        ((ClientContext)impl).e(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string dQi() {
      string result = impl.M();
      return result;
    }

    /// <summary>
    /// Same call as the constructor's I("").
    /// </summary>
    public virtual void KD(string value) {
      try {
        impl.I(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Kr(byte[] value) {
      try {
        // The array goes to impl.e without Clone, unlike the e()- and TU()-group byte setters.
        impl.e(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void e(byte[] value, int valueOfs, int valueCount) {
      try {
        // Stores the result of ByteConverter.BQ for the given offset and count through the same
        // impl.e(byte[]) call as Kr.
        impl.e((byte[])ByteConverter.BQ(value, valueOfs, valueCount));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Kp(string value) {
      try {
        // Converts the string with TextCodec2.V, using impl.ov() as its second argument, and
        // stores the bytes through impl.e like Kr.
        impl.e(TextCodec2.V(value, impl.ov()));
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual int dQg() {
      int result = impl.pd();
      return result;
    }

    public virtual void KY(int value) {
      try {
        // Same call as the constructor's ddE(60); dQg reads the value back through impl.pd().
        impl.ddE(value);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string KE(string data) {
      try {
        // From here to the end, each method forwards its arguments to one engine call and returns
        // that result unchanged. Only an EdiException is converted, rethrown as a ClientException.
        return impl.ddB(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual byte[] Ku(string data) {
      try {
        return impl.IM(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dQh() {
      try {
        // Takes no arguments and returns nothing; any outcome is left in the engine's state.
        impl.ph();
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string KL(byte[] data) {
      try {
        // Returns the engine's string result for the given bytes as is.
        return impl.Ip(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Ki(string data) {
      try {
        impl.dEk(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual string FE(byte[] key, string data) {
      try {
        // FE and Fu pass the same key and data to the engine. FE returns the string from impl.w,
        // and Fu returns the bytes from impl.j.
        return impl.w(key, data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual byte[] Fu(byte[] key, string data) {
      try {
        return impl.j(key, data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dQk() {
      try {
        impl.pi();
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dQR() {
      try {
        impl.pR();
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Kw(byte[] data) {
      try {
        // Kw passes its array to impl.ddF and Kn passes its array to impl.K; neither calls Clone.
        impl.ddF(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void Kn(byte[] data) {
      try {
        impl.K(data);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void KB(string type) {
      try {
        impl.w(type);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual byte[] U(byte[] key, string data, string encoding) {
      try {
        // Passes an explicit encoding name alongside the key and data, and returns the engine's
        // byte result.
        return impl.G(key, data, encoding);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void dQT() {
      try {
        impl.dTN();
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }

    public virtual void FC(string username, int sshAuthenticationType) {
      try {
        // The int is forwarded as is. Unlike WJi(string), no table limits it to named values.
        impl.r(username, sshAuthenticationType);
      } catch (EdiException ex) {
        throw new ClientException(ex);
      }
    }
  }
}
