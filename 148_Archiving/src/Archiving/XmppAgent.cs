/*
 * Exposes a messaging client's settings and operations as pairs of get and set methods over one
 * core object, with a callback listener for events. Calls flow one way into the `core` field,
 * which is built in the constructor and released by `Dispose`; events flow back through the
 * `Raise` methods to the optional `listener` field. Integer settings that have names get a second
 * pair of methods that map each code to an upper-case name and back, rejecting unknown values.
 * Setters and actions turn an `EdiException` into a `ClientException`, while most plain getters
 * let core exceptions pass unchanged. The expected order is: construct, configure, call actions
 * such as `Open` or `SendMessage`, then `Dispose`; after `Dispose` any member that touches the
 * core fails with a `NullReferenceException`.
 */
namespace Archiving {
	using System;
	using System.IO;

  /// <summary>
  /// Wraps one `XmppCore` instance and hands that core a reference back to this agent, so the agent
  /// is both the caller's front end and the object the core receives at construction. Apart from
  /// its constructors and `Dispose`, the class has three kinds of members. Accessors read or write
  /// a single core value. Action methods forward one call each. The `Raise` methods pass events on
  /// to the listener when one is set.
  /// </summary>
  internal class XmppAgent :XmppAgentBase, ISecureClient, IDisposable {

		#region Constructors and Destructors

		/// <summary>
		/// XmppAgent constructor.
		/// </summary>
		public XmppAgent()
		  : this((XmppEventListener) null) {
		  }

		/// <summary>
		/// XmppAgent constructor.
		/// </summary>
		/// <param name="val">A XmppEventListener subclass that implements the XmppEventListener interface.</param>
		public XmppAgent(XmppEventListener val)
		  : this(val, null) {
		  }

		/// <summary>
		/// XmppAgent constructor.
		/// </summary>
		/// <param name="val">A XmppEventListener subclass that implements the XmppEventListener interface.</param>
		public XmppAgent(XmppEventListener val, Object obj) {
		  // The listener is stored before the core is created. The parameterless constructor
		  // reaches this point with a null listener, and the one-argument constructor passes a
		  // null `obj`, so the `Raise` methods below must cope with a missing listener; each one
		  // does so with its own null check.
		  this.listener = val;

		  // These are the starting values for a new agent. They use the same core calls that the
		  // public setters further down make, so a later call to one of those setters replaces the
		  // value written here.
		  try {
		    // The second argument falls back to this agent when `obj` is null. For example, `new
		    // XmppAgent(listener)` gives the core `(this, this)`, while `new XmppAgent(listener,
		    // host)` gives it `(this, host)`.
		    this.core = new XmppCore(this, obj == null ? this : obj);
		    // This is the same call that `Jid(string)` makes, so this line sets the agent's
		    // starting Jid.
		    this.core.I("");
		    // This is the call `BindAddress(string)` makes, so a new agent starts with "*" as its
		    // bind address until the caller sets another.
		    this.core.xc("*");
		    // This is the call `ServerPort(int)` makes, so 5222 is the starting port until the
		    // caller sets another.
		    this.core.xV(5222);
		    // This line and the four after it use the same calls as the `ServerHost`, `Username`,
		    // `Password`, `Domain` and `Resource` setters, in that order.
		    this.core.xn("");
		    this.core.xe("");
		    this.core.dWE("");
		    this.core.xf("");
		    this.core.H("");
		    // This is the call `Locale(string)` makes, so the fixed text here is what a new agent
		    // starts with as its locale.
		    this.core.q("IPWorks XMPP Agent");
		    // This is the one-argument `f` call that `Version(string)` uses. `Resource()` calls a
		    // no-argument `f` on the core, which is a different overload.
		    this.core.f("");
		    // This is the call `SslProviderCode(int)` makes. Code 0 is the one that
		    // `SslProvider()` names "AUTOMATIC".
		    this.core.su(0);
		    // This is the call `TlsModeCode(int)` makes. Code 3 is the one that `TlsMode()` names
		    // "NONE", so a new agent starts in that TLS mode until changed.
		    this.core.sD(3);
		    // This is the call `Timeout(int)` makes, so 60 is the starting timeout value.
		    this.core.ddE(60);
		    // This line uses the call `TlsServerName(string)` makes, and the next line uses the
		    // call `Organization(string)` makes.
		    this.core.n("");
		    this.core.V("");
		  }
		  catch (EdiException) {
		    }
		}
		/// <summary>
		/// `Dispose` can be called more than once. The null check turns every call after the first
		/// into a no-op, because the field is cleared right after the core is disposed.
		/// </summary>
		public void Dispose() {
		  if (this.core != null) {
		    this.core.Dispose();
      // Clearing the field makes a second `Dispose` harmless. It also means any accessor or action
      // used after disposal dereferences null and throws a `NullReferenceException` rather than a
      // `ClientException`.
      this.core = null;
    }
  }

		#endregion

		#region Public Methods

		/// <summary>
		/// Plain getters like this one have no try block, so whatever the core throws reaches the
		/// caller unwrapped. The setters below catch `EdiException` and rewrap it.
		/// </summary>
		public virtual string Jid() {
		  String retVal = this.core.y();
		  return retVal;
		}

		/// <summary>
		/// Setter pattern used throughout the class: pass the value to the core, and if the core
		/// throws an `EdiException`, rethrow it as a `ClientException` that carries the original.
		/// Callers then handle one exception type for every configuration change.
		/// </summary>
		public virtual void Jid(String value) {
		  try {
		    this.core.I(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The bind address reads through `lX` while the setter writes through `xc`. Get and set
		/// use separate core calls throughout the class.
		/// </summary>
		public virtual string BindAddress() {
		  String retVal = this.core.lX();
		  return retVal;
		}

		public virtual void BindAddress(String value) {
		  try {
		    this.core.xc(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Each contact accessor looks up the core's `hs()` collection again on every call, indexes
		/// it, and casts the element to `XmppContact`. An element of another type makes the cast
		/// throw `InvalidCastException`, which is not wrapped.
		/// </summary>
		public virtual string ContactJid(int index) {
		  String retVal = ((XmppContact)this.core.hs()[index]).D();
		  return retVal;
		}

		/// <summary>
		/// The new Jid is written to the contact object stored in the collection, so the next
		/// `ContactJid(index)` call reads through the same object.
		/// </summary>
		public virtual void ContactJid(int index, String value) {
		  try {
		    ((XmppContact)this.core.hs()[index]).j(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Contact name, subscription and priority have only getters in this class. Only Jid and
		/// group can be changed through it.
		/// </summary>
		public virtual string ContactName(int index) {
		  String retVal = ((XmppContact)this.core.hs()[index]).U();
		  return retVal;
		}

		public virtual string ContactGroup(int index) {
		  String retVal = ((XmppContact)this.core.hs()[index]).w();
		  return retVal;
		}

		/// <summary>
		/// This writes the group on the contact at `index`. Only an `EdiException` raised by that
		/// write is converted. A failure while indexing or casting escapes as its own exception
		/// type.
		/// </summary>
		public virtual void ContactGroup(int index, String value) {
		  try {
		    ((XmppContact)this.core.hs()[index]).O(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ContactSubscription(int index) {
		  String retVal = ((XmppContact)this.core.hs()[index]).K();
		  return retVal;
		}

		/// <summary>
		/// Priority comes back as a raw int with no name mapping, unlike the coded settings further
		/// down.
		/// </summary>
		public virtual int ContactPriority(int index) {
		  int retVal = ((XmppContact)this.core.hs()[index]).s();
		  return retVal;
		}

		/// <summary>
		/// The active flag is read with `po` and written with `dWd`.
		/// </summary>
		public virtual bool Active() {
		  bool retVal = this.core.po();
		  return retVal;
		}

		/// <summary>
		/// Setting this flag passes the bool to the core in a single call. Any `EdiException` the
		/// core raises is wrapped.
		/// </summary>
		public virtual void Active(bool value) {
		  try {
		    this.core.dWd(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// A new `ResetRequest` is built on every call, so repeated `Start` calls never share a
		/// request object.
		/// </summary>
		public virtual void Start() {
		  try {
		    this.core.wR(new ResetRequest());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This is the guard for the proxy accessors below. They all dereference `Uy()` directly,
		/// so when this returns true, calling any of them throws a `NullReferenceException`.
		/// </summary>
		public virtual bool NoProxy() {
		  try {
		    return this.core.Uy() == null;
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This requires a proxy object from `Uy()`; check `NoProxy()` first.
		/// </summary>
		public virtual bool ProxyEnabled() {
		  bool retVal = this.core.Uy().M();
		  return retVal;
		}

		public virtual void ProxyEnabled(bool value) {
		  try {
		    this.core.Uy().D(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the raw code. `ProxyType()` turns it into a name, and unknown codes are
		/// only rejected there.
		/// </summary>
		public virtual int ProxyTypeCode() {
		  int retVal = this.core.Uy().K();
		  return retVal;
		}

		/// <summary>
		/// Accepted codes are 0, 1, 2, 3 and 10. Codes 4 through 9 have no name, so, for example,
		/// code 10 gives "SOCKS4A" and code 4 falls to the default branch.
		/// </summary>
		public virtual string ProxyType() {
		  try {
		    int code = this.ProxyTypeCode();

		    switch (code) {
		      case 0:
		      return "NONE";
		      case 1:
		      return "TUNNEL";
		      case 2:
		      return "SOCKS4";
		      case 3:
		      return "SOCKS5";
		      case 10:
		      return "SOCKS4A";
		      default:
		      // The exception thrown here is caught by this method's own catch and leaves as a
		      // `ClientException`. A caller therefore sees one exception type whether the core or
		      // the mapping failed.
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The int is passed through without a range check, so a code such as 4 can be stored here
		/// even though `ProxyType()` later refuses to name it.
		/// </summary>
		public virtual void ProxyTypeCode(int value) {
		  try {
		    this.core.Uy().K(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// A null name is rejected before `ToUpper`, which would otherwise throw a
		/// `NullReferenceException`. The null case instead leaves as a `ClientException` like any
		/// other invalid name.
		/// </summary>
		public virtual void ProxyType(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // Matching is done on the upper-cased text, so "socks5", "Socks5" and "SOCKS5" all
		    // store code 3.
		    switch (value.ToUpper()) {
		      case "NONE":
		      this.ProxyTypeCode(0);
		      break;
		      case "TUNNEL":
		      this.ProxyTypeCode(1);
		      break;
		      case "SOCKS4":
		      this.ProxyTypeCode(2);
		      break;
		      case "SOCKS5":
		      this.ProxyTypeCode(3);
		      break;
		      case "SOCKS4A":
		      this.ProxyTypeCode(10);
		      break;
		      default:
		      // The error message quotes the caller's original spelling, not the upper-cased form
		      // that was matched.
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The proxy server, user, port and password accessors all go through the object from
		/// `Uy()`. They share the `NoProxy()` precondition and are read and written independently
		/// of one another.
		/// </summary>
		public virtual string ProxyServer() {
		  string retVal = this.core.Uy().f();
		  return retVal;
		}

		public virtual void ProxyServer(String value) {
		  try {
		    this.core.Uy().n(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ProxyUser() {
		  string retVal = this.core.Uy().L();
		  return retVal;
		}

		public virtual void ProxyUser(string value) {
		  try {
		    this.core.Uy().G(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int ProxyPort() {
		  int retVal = this.core.Uy().t();
		  return retVal;
		}

		/// <summary>
		/// The port is forwarded as given; this method checks no range.
		/// </summary>
		public virtual void ProxyPort(int value) {
		  try {
		    this.core.Uy().c(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The password getter returns whatever string the proxy object holds, as the core supplies
		/// it.
		/// </summary>
		public virtual string ProxyPassword() {
		  string retVal = this.core.Uy().b();
		  return retVal;
		}

		public virtual void ProxyPassword(string value) {
		  try {
		    this.core.Uy().I(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The server port starts at the value the constructor passed to the same setter call.
		/// </summary>
		public virtual int ServerPort() {
		  int retVal = this.core.lG();
		  return retVal;
		}

		public virtual void ServerPort(int value) {
		  try {
		    this.core.xV(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Server host, username, password and domain each read and write one core value. None of
		/// them validates or combines its input in this class.
		/// </summary>
		public virtual string ServerHost() {
		  string retVal = this.core.lD();
		  return retVal;
		}

		public virtual void ServerHost(string value) {
		  try {
		    this.core.xn(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string Username() {
		  string retVal = this.core.hX();
		  return retVal;
		}

		public virtual void Username(string value) {
		  try {
		    this.core.xe(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string Password() {
		  string retVal = this.core.vh();
		  return retVal;
		}

		public virtual void Password(string value) {
		  try {
		    this.core.dWE(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Realm is not among the starting values the constructor writes, so its initial value
		/// comes from the core alone.
		/// </summary>
		public virtual string Realm() {
		  string retVal = this.core.pY();
		  return retVal;
		}

		public virtual void Realm(string value) {
		  try {
		    this.core.ddv(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Nickname and language, like realm, are not given starting values by the constructor.
		/// </summary>
		public virtual string Nickname() {
		  string retVal = this.core.lA();
		  return retVal;
		}

		public virtual void Nickname(string value) {
		  try {
		    this.core.xP(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string Domain() {
		  string retVal = this.core.lO();
		  return retVal;
		}

		public virtual void Domain(string value) {
		  try {
		    this.core.xf(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string Language() {
		  string retVal = this.core.ly();
		  return retVal;
		}

		public virtual void Language(string value) {
		  try {
		    this.core.xH(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Status message and status text are two separate values with separate core calls. Setting
		/// one does not change the other here.
		/// </summary>
		public virtual string StatusMessage() {
		  string retVal = this.core.lq();
		  return retVal;
		}

		public virtual void StatusMessage(string value) {
		  try {
		    this.core.xt(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string StatusText() {
		  string retVal = this.core.lt();
		  return retVal;
		}

		public virtual void StatusText(string value) {
		  try {
		    this.core.xI(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the raw message type code. `MessageType()` maps it to a name.
		/// </summary>
		public virtual int MessageTypeCode() {
		  int retVal = this.core.lf();
		  return retVal;
		}

		public virtual string MessageType() {
		  try {
		    int code = this.MessageTypeCode();

		    // Valid codes are 0 through 4, in order NORMAL, CHAT, GROUP_CHAT, HEADLINE and ERROR.
		    // For example, code 2 gives "GROUP_CHAT" and code 5 is rejected.
		    switch (code) {
		      case 0:
		      return "NORMAL";
		      case 1:
		      return "CHAT";
		      case 2:
		      return "GROUP_CHAT";
		      case 3:
		      return "HEADLINE";
		      case 4:
		      return "ERROR";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// No range check is done here. The value goes straight to `xq`.
		/// </summary>
		public virtual void MessageTypeCode(int value) {
		  try {
		    this.core.xq(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void MessageType(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // Name lookup is case-insensitive through `ToUpper`. For example, "group_chat" stores
		    // code 2. Spellings not in the list, such as "GROUPCHAT", are rejected.
		    switch (value.ToUpper()) {
		      case "NORMAL":
		      this.MessageTypeCode(0);
		      break;
		      case "CHAT":
		      this.MessageTypeCode(1);
		      break;
		      case "GROUP_CHAT":
		      this.MessageTypeCode(2);
		      break;
		      case "HEADLINE":
		      this.MessageTypeCode(3);
		      break;
		      case "ERROR":
		      this.MessageTypeCode(4);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Resource reads through the no-argument `f` and writes through `H`. The constructor's `H`
		/// call sets the starting value.
		/// </summary>
		public virtual string Resource() {
		  string retVal = this.core.f();
		  return retVal;
		}

		public virtual void Resource(string value) {
		  try {
		    this.core.H(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the raw presence code. `PresenceStatus()` maps it to a name.
		/// </summary>
		public virtual int PresenceStatusCode() {
		  int retVal = this.core.b();
		  return retVal;
		}

		public virtual string PresenceStatus() {
		  try {
		    int code = this.PresenceStatusCode();

		    // Valid codes are 0 through 4: OFFLINE, CHAT, AWAY, XA and DND. "CHAT" also names code
		    // 1 in the message type map, but the two settings are stored separately.
		    switch (code) {
		      case 0:
		      return "OFFLINE";
		      case 1:
		      return "CHAT";
		      case 2:
		      return "AWAY";
		      case 3:
		      return "XA";
		      case 4:
		      return "DND";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void PresenceStatusCode(int value) {
		  try {
		    this.core.P(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void PresenceStatus(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // For example, "dnd" becomes "DND" and stores code 4. A name used by another map, such
		    // as "NORMAL", is rejected here.
		    switch (value.ToUpper()) {
		      case "OFFLINE":
		      this.PresenceStatusCode(0);
		      break;
		      case "CHAT":
		      this.PresenceStatusCode(1);
		      break;
		      case "AWAY":
		      this.PresenceStatusCode(2);
		      break;
		      case "XA":
		      this.PresenceStatusCode(3);
		      break;
		      case "DND":
		      this.PresenceStatusCode(4);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The locale getter and setter both use an overload named `q`: no arguments to read, one
		/// string to write.
		/// </summary>
		public virtual string Locale() {
		  string retVal = this.core.q();
		  return retVal;
		}

		public virtual void Locale(string value) {
		  try {
		    this.core.q(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Version is read through `t` and written through the one-argument `f`.
		/// </summary>
		public virtual string Version() {
		  string retVal = this.core.t();
		  return retVal;
		}

		public virtual void Version(string value) {
		  try {
		    this.core.f(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Every `LoadCertificate` overload builds a fresh `KeyMaterial` from its arguments and
		/// hands it to `ddY`. This overload passes one built from no arguments.
		/// </summary>
		public virtual void LoadCertificate() {
		  try {
		    this.core.ddY(new KeyMaterial());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void LoadCertificate(String encoded) {
		  try {
		    this.core.ddY(new KeyMaterial(encoded));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The byte array is cloned before use, so changes the caller makes to `encoded` afterwards
		/// cannot reach the `KeyMaterial` passed on. A null array stays null instead of being
		/// cloned.
		/// </summary>
		public virtual void LoadCertificate(byte[] encoded) {
		  try {
		    this.core.ddY(new KeyMaterial(encoded == null ? (byte[])null : (byte[])encoded.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The store type is passed as a raw int. This overload does not apply the name-to-code
		/// mapping of the `StoreType(string)` setters.
		/// </summary>
		public virtual void LoadCertificate(int storeType, string store, string password, string subject) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store, password, subject));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This is the same as the four-argument string form, with an extra `configuration` string
		/// passed to the `KeyMaterial`.
		/// </summary>
		public virtual void LoadCertificate(int storeType, string store, string password, string subject, string configuration) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store, password, subject, configuration));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Only `subject` is cloned here, since it is the one byte array. The strings are passed as
		/// they are.
		/// </summary>
		public virtual void LoadCertificate(int storeType, string store, string password, byte[] subject) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store, password, subject == null ? (byte[])null : (byte[])subject.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Only the `store` bytes need a copy in this overload. A null store passes through as
		/// null.
		/// </summary>
		public virtual void LoadCertificate(int storeType, byte[] store, string password, string subject) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void LoadCertificate(int storeType, byte[] store, string password, string subject, string configuration) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject, configuration));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Both arrays are copied independently, and either one may be null.
		/// </summary>
		public virtual void LoadCertificate(int storeType, byte[] store, string password, byte[] subject) {
		  try {
		    this.core.ddY(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject == null ? (byte[])null : (byte[])subject.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This is the guard for every `SigningCertificate` accessor below. Each of them
		/// dereferences `pu()`, so a true result here means those calls would throw a
		/// `NullReferenceException`.
		/// </summary>
		public virtual bool SigningCertificateIsNull() {
		  try {
		    return this.core.pu() == null;
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Subject, issuer, thumbprint, serial number and the other read-only signing fields each
		/// make one call on the object from `pu()`, with no caching in this class.
		/// </summary>
		public virtual string SigningCertificateSubject() {
		  string retVal = this.core.pu().dWW();
		  return retVal;
		}

		/// <summary>
		/// This returns the array the core gives back. No copy is made here, unlike the setter,
		/// which clones its input.
		/// </summary>
		public virtual byte[] SigningCertificateData() {
		  byte[] retVal = this.core.pu().ddu();
		  return retVal;
		}

		/// <summary>
		/// The caller's array is cloned before it is stored, so later edits to `data` do not change
		/// the certificate data held by the core.
		/// </summary>
		public virtual void SigningCertificateData(byte[] data) {
		  try {
		    this.core.pu().K(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This overload passes `data`, `offset` and `length` through `ByteConverter.BQ` and stores
		/// the result. No bounds check is done in this class.
		/// </summary>
		public virtual void SigningCertificateData(byte[] data, int offset, int length) {
		  try {
		    this.core.pu().K(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The text form is converted with `ByteConverter.sQ` before being stored through the same
		/// `K` call the byte forms use.
		/// </summary>
		public virtual void SigningCertificateData(string text) {
		  try {
		    this.core.pu().K(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string SigningCertificateStore() {
		  string retVal = this.core.pu().dWi();
		  return retVal;
		}

		public virtual string SigningCertificateIssuer() {
		  string retVal = this.core.pu().dWm();
		  return retVal;
		}

		/// <summary>
		/// The store setter writes through `y`, while the getter above reads through `dWi`.
		/// </summary>
		public virtual void SigningCertificateStore(string value) {
		  try {
		    this.core.pu().y(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string SigningCertificatePassword() {
		  string retVal = this.core.pu().dih();
		  return retVal;
		}

		public virtual string SigningCertificateAlias() {
		  string retVal = this.core.pu().dik();
		  return retVal;
		}

		public virtual string SigningCertificateThumbprint() {
		  string retVal = this.core.pu().diR();
		  return retVal;
		}

		public virtual string SigningCertificateSerialNumber() {
		  string retVal = this.core.pu().dWR();
		  return retVal;
		}

		public virtual string SigningCertificateKeyContainer() {
		  string retVal = this.core.pu().dWB();
		  return retVal;
		}

		public virtual bool SigningCertificateHasPrivateKey() {
		  bool retVal = this.core.pu().dWS();
		  return retVal;
		}

		public virtual string SigningCertificateIssuerName() {
		  string retVal = this.core.pu().dWl();
		  return retVal;
		}

		public virtual string SigningCertificateNotBefore() {
		  string retVal = this.core.pu().dWN();
		  return retVal;
		}

		public virtual string SigningCertificateNotAfter() {
		  string retVal = this.core.pu().dWx();
		  return retVal;
		}

		/// <summary>
		/// This writes the signing certificate password. The getter above reads it back through
		/// `dih`.
		/// </summary>
		public virtual void SigningCertificatePassword(string value) {
		  try {
		    this.core.pu().j(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the key type as a raw int. This class defines no name map for it.
		/// </summary>
		public virtual int SigningCertificateKeyType() {
		  int retVal = this.core.pu().dWY();
		  return retVal;
		}

		public virtual string SigningCertificateKeyAlgorithm() {
		  string retVal = this.core.pu().dWa();
		  return retVal;
		}

		public virtual string SigningCertificateSignatureAlgorithm() {
		  string retVal = this.core.pu().dWF();
		  return retVal;
		}

		public virtual byte[] SigningCertificatePublicKey() {
		  byte[] retVal = this.core.pu().ddS();
		  return retVal;
		}

		/// <summary>
		/// This follows the same cloning rule as the data setter: copy non-null input, pass null
		/// through as null.
		/// </summary>
		public virtual void SigningCertificatePublicKey(byte[] data) {
		  try {
		    this.core.pu().H(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The offset and length form, like the one for certificate data, goes through
		/// `ByteConverter.BQ`.
		/// </summary>
		public virtual void SigningCertificatePublicKey(byte[] data, int offset, int length) {
		  try {
		    this.core.pu().H(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SigningCertificatePublicKey(string text) {
		  try {
		    this.core.pu().H(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string SigningCertificateFriendlyName() {
		  string retVal = this.core.pu().ddB();
		  return retVal;
		}

		public virtual void SigningCertificateFriendlyName(string value) {
		  try {
		    this.core.pu().X(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the raw store type code. The name form is `SigningCertificateStoreType()`.
		/// </summary>
		public virtual int SigningCertificateStoreTypeCode() {
		  int retVal = this.core.pu().ddN();
		  return retVal;
		}

		public virtual string SigningCertificateStoreType() {
		  try {
		    int code = this.SigningCertificateStoreTypeCode();

		    // Valid codes are 0 through 23, plus 99. Codes 24 through 98 and any negative code
		    // fall to the default branch. For example, 99 gives "AUTO" and 24 is rejected.
		    switch (code) {
		      case 0:
		      return "USER";
		      case 1:
		      return "MACHINE";
		      case 2:
		      return "PFXFILE";
		      case 3:
		      return "PFXBLOB";
		      case 4:
		      return "JKSFILE";
		      case 5:
		      return "JKSBLOB";
		      case 6:
		      return "PEMKEY_FILE";
		      case 7:
		      return "PEMKEY_BLOB";
		      case 8:
		      return "PUBLIC_KEY_FILE";
		      case 9:
		      return "PUBLIC_KEY_BLOB";
		      case 10:
		      return "SSHPUBLIC_KEY_BLOB";
		      case 11:
		      return "P7BFILE";
		      case 12:
		      return "P7BBLOB";
		      case 13:
		      return "SSHPUBLIC_KEY_FILE";
		      case 14:
		      return "PPKFILE";
		      case 15:
		      return "PPKBLOB";
		      case 16:
		      return "XMLFILE";
		      case 17:
		      return "XMLBLOB";
		      case 18:
		      return "JWKFILE";
		      case 19:
		      return "JWKBLOB";
		      case 20:
		      return "SECURITY_KEY";
		      case 21:
		      return "BCFKSFILE";
		      case 22:
		      return "BCFKSBLOB";
		      case 23:
		      return "PKCS11";
		      case 99:
		      return "AUTO";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Any int is accepted here, so 50 is stored even though the name getter would later reject
		/// it.
		/// </summary>
		public virtual void SigningCertificateStoreTypeCode(int value) {
		  try {
		    this.core.pu().n(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SigningCertificateStoreType(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // The match is on the upper-cased name. For example, "pfxfile" stores 2 and "auto"
		    // stores 99.
		    switch (value.ToUpper()) {
		      case "USER":
		      this.SigningCertificateStoreTypeCode(0);
		      break;
		      case "MACHINE":
		      this.SigningCertificateStoreTypeCode(1);
		      break;
		      case "PFXFILE":
		      this.SigningCertificateStoreTypeCode(2);
		      break;
		      case "PFXBLOB":
		      this.SigningCertificateStoreTypeCode(3);
		      break;
		      case "JKSFILE":
		      this.SigningCertificateStoreTypeCode(4);
		      break;
		      case "JKSBLOB":
		      this.SigningCertificateStoreTypeCode(5);
		      break;
		      case "PEMKEY_FILE":
		      this.SigningCertificateStoreTypeCode(6);
		      break;
		      case "PEMKEY_BLOB":
		      this.SigningCertificateStoreTypeCode(7);
		      break;
		      case "PUBLIC_KEY_FILE":
		      this.SigningCertificateStoreTypeCode(8);
		      break;
		      case "PUBLIC_KEY_BLOB":
		      this.SigningCertificateStoreTypeCode(9);
		      break;
		      case "SSHPUBLIC_KEY_BLOB":
		      this.SigningCertificateStoreTypeCode(10);
		      break;
		      case "P7BFILE":
		      this.SigningCertificateStoreTypeCode(11);
		      break;
		      case "P7BBLOB":
		      this.SigningCertificateStoreTypeCode(12);
		      break;
		      case "SSHPUBLIC_KEY_FILE":
		      this.SigningCertificateStoreTypeCode(13);
		      break;
		      case "PPKFILE":
		      this.SigningCertificateStoreTypeCode(14);
		      break;
		      case "PPKBLOB":
		      this.SigningCertificateStoreTypeCode(15);
		      break;
		      case "XMLFILE":
		      this.SigningCertificateStoreTypeCode(16);
		      break;
		      case "XMLBLOB":
		      this.SigningCertificateStoreTypeCode(17);
		      break;
		      case "JWKFILE":
		      this.SigningCertificateStoreTypeCode(18);
		      break;
		      case "JWKBLOB":
		      this.SigningCertificateStoreTypeCode(19);
		      break;
		      case "SECURITY_KEY":
		      this.SigningCertificateStoreTypeCode(20);
		      break;
		      case "BCFKSFILE":
		      this.SigningCertificateStoreTypeCode(21);
		      break;
		      case "BCFKSBLOB":
		      this.SigningCertificateStoreTypeCode(22);
		      break;
		      case "PKCS11":
		      this.SigningCertificateStoreTypeCode(23);
		      break;
		      case "AUTO":
		      this.SigningCertificateStoreTypeCode(99);
		      break;
		      default:
		      // An unknown name is reported with the caller's own spelling, then rewrapped by the
		      // catch below.
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// File path is one of the writable signing fields. Location, usage, purpose and version
		/// are read-only here.
		/// </summary>
		public virtual string SigningCertificateFilePath() {
		  string retVal = this.core.pu().dWh();
		  return retVal;
		}

		public virtual void SigningCertificateFilePath(string value) {
		  try {
		    this.core.pu().U(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string SigningCertificateLocation() {
		  string retVal = this.core.pu().dda();
		  return retVal;
		}

		public virtual string SigningCertificateUsage() {
		  string retVal = this.core.pu().dWo();
		  return retVal;
		}

		public virtual string SigningCertificatePurpose() {
		  string retVal = this.core.pu().dWp();
		  return retVal;
		}

		public virtual string SigningCertificateVersion() {
		  string retVal = this.core.pu().dWv();
		  return retVal;
		}

		/// <summary>
		/// Hash can be both read and written. It reads through `dWz` and writes through `b`.
		/// </summary>
		public virtual string SigningCertificateHash() {
		  string retVal = this.core.pu().dWz();
		  return retVal;
		}

		public virtual void SigningCertificateHash(string value) {
		  try {
		    this.core.pu().b(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Index reads through `dim` and writes through `nV`. This class checks no range on it.
		/// </summary>
		public virtual int SigningCertificateIndex() {
		  int retVal = this.core.pu().dim();
		  return retVal;
		}

		public virtual void SigningCertificateIndex(int value) {
		  try {
		    this.core.pu().nV(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string SigningCertificateName() {
		  string retVal = this.core.pu().did();
		  return retVal;
		}

		/// <summary>
		/// `ResetSigningCertificate` and the `SetSigningCertificate` overloads mirror the
		/// `LoadCertificate` overloads one for one, but they hand the `KeyMaterial` to `sQ` instead
		/// of `ddY`. This one passes material built from no arguments.
		/// </summary>
		public virtual void ResetSigningCertificate() {
		  try {
		    this.core.sQ(new KeyMaterial());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The string form gives `encoded` to `KeyMaterial` as it is. Only the byte array overloads
		/// make a copy.
		/// </summary>
		public virtual void SetSigningCertificate(String encoded) {
		  try {
		    this.core.sQ(new KeyMaterial(encoded));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SetSigningCertificate(byte[] encoded) {
		  try {
		    this.core.sQ(new KeyMaterial(encoded == null ? (byte[])null : (byte[])encoded.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The store type is a raw int, as in the matching `LoadCertificate` form.
		/// </summary>
		public virtual void SetSigningCertificate(int storeType, string store, string password, string subject) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store, password, subject));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SetSigningCertificate(int storeType, string store, string password, string subject, string configuration) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store, password, subject, configuration));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SetSigningCertificate(int storeType, string store, string password, byte[] subject) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store, password, subject == null ? (byte[])null : (byte[])subject.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SetSigningCertificate(int storeType, byte[] store, string password, string subject) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SetSigningCertificate(int storeType, byte[] store, string password, string subject, string configuration) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject, configuration));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Both arrays are copied before the `KeyMaterial` is built, so the caller's buffers stay
		/// independent of what `sQ` receives.
		/// </summary>
		public virtual void SetSigningCertificate(int storeType, byte[] store, string password, byte[] subject) {
		  try {
		    this.core.sQ(new KeyMaterial(storeType, store == null ? (byte[])null : (byte[])store.Clone(), password, subject == null ? (byte[])null : (byte[])subject.Clone()));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The encryption certificate group repeats the signing group member for member, but goes
		/// through `UJ()`. This check is the guard against the `NullReferenceException` the other
		/// `EncryptionCertificate` accessors would throw.
		/// </summary>
		public virtual bool EncryptionCertificateIsNull() {
		  try {
		    return this.core.UJ() == null;
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificateSubject() {
		  string retVal = this.core.UJ().dWW();
		  return retVal;
		}

		public virtual byte[] EncryptionCertificateData() {
		  byte[] retVal = this.core.UJ().ddu();
		  return retVal;
		}

		/// <summary>
		/// The caller's array is cloned before being stored, with null passed through. This matches
		/// `SigningCertificateData(byte[])`.
		/// </summary>
		public virtual void EncryptionCertificateData(byte[] data) {
		  try {
		    this.core.UJ().K(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The slice form is converted by `ByteConverter.BQ` and stored through the same `K` call
		/// as the whole-array form.
		/// </summary>
		public virtual void EncryptionCertificateData(byte[] data, int offset, int length) {
		  try {
		    this.core.UJ().K(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void EncryptionCertificateData(String text) {
		  try {
		    this.core.UJ().K(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificateStore() {
		  string retVal = this.core.UJ().dWi();
		  return retVal;
		}

		public virtual string EncryptionCertificateIssuer() {
		  string retVal = this.core.UJ().dWm();
		  return retVal;
		}

		public virtual void EncryptionCertificateStore(string value) {
		  try {
		    this.core.UJ().y(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificatePassword() {
		  string retVal = this.core.UJ().dih();
		  return retVal;
		}

		public virtual string EncryptionCertificateAlias() {
		  string retVal = this.core.UJ().dik();
		  return retVal;
		}

		public virtual string EncryptionCertificateThumbprint() {
		  string retVal = this.core.UJ().diR();
		  return retVal;
		}

		public virtual string EncryptionCertificateSerialNumber() {
		  string retVal = this.core.UJ().dWR();
		  return retVal;
		}

		public virtual string EncryptionCertificateKeyContainer() {
		  string retVal = this.core.UJ().dWB();
		  return retVal;
		}

		/// <summary>
		/// This reads the private key flag of the encryption certificate. The signing and client
		/// groups have their own copies of this flag.
		/// </summary>
		public virtual bool EncryptionCertificateHasPrivateKey() {
		  bool retVal = this.core.UJ().dWS();
		  return retVal;
		}

		public virtual string EncryptionCertificateIssuerName() {
		  string retVal = this.core.UJ().dWl();
		  return retVal;
		}

		public virtual string EncryptionCertificateNotBefore() {
		  string retVal = this.core.UJ().dWN();
		  return retVal;
		}

		public virtual string EncryptionCertificateNotAfter() {
		  string retVal = this.core.UJ().dWx();
		  return retVal;
		}

		public virtual void EncryptionCertificatePassword(string value) {
		  try {
		    this.core.UJ().j(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int EncryptionCertificateKeyType() {
		  int retVal = this.core.UJ().dWY();
		  return retVal;
		}

		public virtual string EncryptionCertificateKeyAlgorithm() {
		  string retVal = this.core.UJ().dWa();
		  return retVal;
		}

		public virtual string EncryptionCertificateSignatureAlgorithm() {
		  string retVal = this.core.UJ().dWF();
		  return retVal;
		}

		public virtual byte[] EncryptionCertificatePublicKey() {
		  byte[] retVal = this.core.UJ().ddS();
		  return retVal;
		}

		/// <summary>
		/// The public key bytes are copied before being stored, with null passed through as null.
		/// </summary>
		public virtual void EncryptionCertificatePublicKey(byte[] data) {
		  try {
		    this.core.UJ().H(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void EncryptionCertificatePublicKey(byte[] data, int offset, int length) {
		  try {
		    this.core.UJ().H(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void EncryptionCertificatePublicKey(string text) {
		  try {
		    this.core.UJ().H(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificateFriendlyName() {
		  string retVal = this.core.UJ().ddB();
		  return retVal;
		}

		public virtual void EncryptionCertificateFriendlyName(string value) {
		  try {
		    this.core.UJ().X(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int EncryptionCertificateStoreTypeCode() {
		  int retVal = this.core.UJ().ddN();
		  return retVal;
		}

		/// <summary>
		/// This uses the same 0 to 23 and 99 table as the signing certificate store type. It is
		/// kept as a separate copy, so a change to one table has to be repeated in the other two.
		/// </summary>
		public virtual string EncryptionCertificateStoreType() {
		  try {
		    int code = this.EncryptionCertificateStoreTypeCode();

		    switch (code) {
		      case 0:
		      return "USER";
		      case 1:
		      return "MACHINE";
		      case 2:
		      return "PFXFILE";
		      case 3:
		      return "PFXBLOB";
		      case 4:
		      return "JKSFILE";
		      case 5:
		      return "JKSBLOB";
		      case 6:
		      return "PEMKEY_FILE";
		      case 7:
		      return "PEMKEY_BLOB";
		      case 8:
		      return "PUBLIC_KEY_FILE";
		      case 9:
		      return "PUBLIC_KEY_BLOB";
		      case 10:
		      return "SSHPUBLIC_KEY_BLOB";
		      case 11:
		      return "P7BFILE";
		      case 12:
		      return "P7BBLOB";
		      case 13:
		      return "SSHPUBLIC_KEY_FILE";
		      case 14:
		      return "PPKFILE";
		      case 15:
		      return "PPKBLOB";
		      case 16:
		      return "XMLFILE";
		      case 17:
		      return "XMLBLOB";
		      case 18:
		      return "JWKFILE";
		      case 19:
		      return "JWKBLOB";
		      case 20:
		      return "SECURITY_KEY";
		      case 21:
		      return "BCFKSFILE";
		      case 22:
		      return "BCFKSBLOB";
		      case 23:
		      return "PKCS11";
		      case 99:
		      return "AUTO";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The raw code is not range-checked here. Only `EncryptionCertificateStoreType()` rejects
		/// codes outside the table.
		/// </summary>
		public virtual void EncryptionCertificateStoreTypeCode(int value) {
		  try {
		    this.core.UJ().n(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void EncryptionCertificateStoreType(string value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // For example, "jwkblob" stores 19, and "JWK" with no suffix is rejected.
		    switch (value.ToUpper()) {
		      case "USER":
		      this.EncryptionCertificateStoreTypeCode(0);
		      break;
		      case "MACHINE":
		      this.EncryptionCertificateStoreTypeCode(1);
		      break;
		      case "PFXFILE":
		      this.EncryptionCertificateStoreTypeCode(2);
		      break;
		      case "PFXBLOB":
		      this.EncryptionCertificateStoreTypeCode(3);
		      break;
		      case "JKSFILE":
		      this.EncryptionCertificateStoreTypeCode(4);
		      break;
		      case "JKSBLOB":
		      this.EncryptionCertificateStoreTypeCode(5);
		      break;
		      case "PEMKEY_FILE":
		      this.EncryptionCertificateStoreTypeCode(6);
		      break;
		      case "PEMKEY_BLOB":
		      this.EncryptionCertificateStoreTypeCode(7);
		      break;
		      case "PUBLIC_KEY_FILE":
		      this.EncryptionCertificateStoreTypeCode(8);
		      break;
		      case "PUBLIC_KEY_BLOB":
		      this.EncryptionCertificateStoreTypeCode(9);
		      break;
		      case "SSHPUBLIC_KEY_BLOB":
		      this.EncryptionCertificateStoreTypeCode(10);
		      break;
		      case "P7BFILE":
		      this.EncryptionCertificateStoreTypeCode(11);
		      break;
		      case "P7BBLOB":
		      this.EncryptionCertificateStoreTypeCode(12);
		      break;
		      case "SSHPUBLIC_KEY_FILE":
		      this.EncryptionCertificateStoreTypeCode(13);
		      break;
		      case "PPKFILE":
		      this.EncryptionCertificateStoreTypeCode(14);
		      break;
		      case "PPKBLOB":
		      this.EncryptionCertificateStoreTypeCode(15);
		      break;
		      case "XMLFILE":
		      this.EncryptionCertificateStoreTypeCode(16);
		      break;
		      case "XMLBLOB":
		      this.EncryptionCertificateStoreTypeCode(17);
		      break;
		      case "JWKFILE":
		      this.EncryptionCertificateStoreTypeCode(18);
		      break;
		      case "JWKBLOB":
		      this.EncryptionCertificateStoreTypeCode(19);
		      break;
		      case "SECURITY_KEY":
		      this.EncryptionCertificateStoreTypeCode(20);
		      break;
		      case "BCFKSFILE":
		      this.EncryptionCertificateStoreTypeCode(21);
		      break;
		      case "BCFKSBLOB":
		      this.EncryptionCertificateStoreTypeCode(22);
		      break;
		      case "PKCS11":
		      this.EncryptionCertificateStoreTypeCode(23);
		      break;
		      case "AUTO":
		      this.EncryptionCertificateStoreTypeCode(99);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// File path, hash and index are the writable encryption fields. The rest are read-only
		/// through `UJ()`.
		/// </summary>
		public virtual string EncryptionCertificateFilePath() {
		  string retVal = this.core.UJ().dWh();
		  return retVal;
		}

		public virtual void EncryptionCertificateFilePath(string value) {
		  try {
		    this.core.UJ().U(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificateLocation() {
		  string retVal = this.core.UJ().dda();
		  return retVal;
		}

		public virtual string EncryptionCertificateUsage() {
		  string retVal = this.core.UJ().dWo();
		  return retVal;
		}

		public virtual string EncryptionCertificatePurpose() {
		  string retVal = this.core.UJ().dWp();
		  return retVal;
		}

		public virtual string EncryptionCertificateVersion() {
		  string retVal = this.core.UJ().dWv();
		  return retVal;
		}

		public virtual string EncryptionCertificateHash() {
		  string retVal = this.core.UJ().dWz();
		  return retVal;
		}

		public virtual void EncryptionCertificateHash(string value) {
		  try {
		    this.core.UJ().b(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int EncryptionCertificateIndex() {
		  int retVal = this.core.UJ().dim();
		  return retVal;
		}

		public virtual void EncryptionCertificateIndex(int value) {
		  try {
		    this.core.UJ().nV(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string EncryptionCertificateName() {
		  string retVal = this.core.UJ().did();
		  return retVal;
		}

		/// <summary>
		/// The secure flag reads through `pI` and writes through `sa`.
		/// </summary>
		public virtual bool Secure() {
		  bool retVal = this.core.pI();
		  return retVal;
		}

		public virtual void Secure(bool value) {
		  try {
		    this.core.sa(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int SslProviderCode() {
		  int retVal = this.core.Uw();
		  return retVal;
		}

		/// <summary>
		/// Valid codes are 0, 1 and 2: AUTOMATIC, PLATFORM and INTERNAL. Code 0 is the value the
		/// constructor writes through `su`.
		/// </summary>
		public virtual string SslProvider() {
		  try {
		    int code = this.SslProviderCode();

		    switch (code) {
		      case 0:
		      return "AUTOMATIC";
		      case 1:
		      return "PLATFORM";
		      case 2:
		      return "INTERNAL";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Codes outside 0 to 2 are stored without complaint. Only the name getter rejects them.
		/// </summary>
		public virtual void SslProviderCode(int value) {
		  try {
		    this.core.su(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SslProvider(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // For example, "platform" stores 1. Any other name, including an empty one, reaches
		    // the default branch.
		    switch (value.ToUpper()) {
		      case "AUTOMATIC":
		      this.SslProviderCode(0);
		      break;
		      case "PLATFORM":
		      this.SslProviderCode(1);
		      break;
		      case "INTERNAL":
		      this.SslProviderCode(2);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The client certificate group is the third copy of the certificate members, going through
		/// `UM()`. Check this first, because every `ClientCertificate` accessor dereferences
		/// `UM()`.
		/// </summary>
		public virtual bool ClientCertificateIsNull() {
		  try {
		    return this.core.UM() == null;
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificateSubject() {
		  string retVal = this.core.UM().dWW();
		  return retVal;
		}

		public virtual byte[] ClientCertificateData() {
		  byte[] retVal = this.core.UM().ddu();
		  return retVal;
		}

		/// <summary>
		/// The array is cloned when non-null, so the caller can reuse the buffer after this call
		/// returns.
		/// </summary>
		public virtual void ClientCertificateData(byte[] data) {
		  try {
		    this.core.UM().K(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Offset and length are handled by `ByteConverter.BQ`. Nothing is checked here.
		/// </summary>
		public virtual void ClientCertificateData(byte[] data, int offset, int length) {
		  try {
		    this.core.UM().K(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void ClientCertificateData(String text) {
		  try {
		    this.core.UM().K(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificateStore() {
		  string retVal = this.core.UM().dWi();
		  return retVal;
		}

		public virtual string ClientCertificateIssuer() {
		  string retVal = this.core.UM().dWm();
		  return retVal;
		}

		public virtual void ClientCertificateStore(string value) {
		  try {
		    this.core.UM().y(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificatePassword() {
		  string retVal = this.core.UM().dih();
		  return retVal;
		}

		public virtual string ClientCertificateAlias() {
		  string retVal = this.core.UM().dik();
		  return retVal;
		}

		public virtual string ClientCertificateThumbprint() {
		  string retVal = this.core.UM().diR();
		  return retVal;
		}

		public virtual string ClientCertificateSerialNumber() {
		  string retVal = this.core.UM().dWR();
		  return retVal;
		}

		public virtual string ClientCertificateKeyContainer() {
		  string retVal = this.core.UM().dWB();
		  return retVal;
		}

		/// <summary>
		/// This reads whether the client certificate has a private key, through `dWS` on the object
		/// from `UM()`.
		/// </summary>
		public virtual bool ClientCertificateHasPrivateKey() {
		  bool retVal = this.core.UM().dWS();
		  return retVal;
		}

		public virtual string ClientCertificateIssuerName() {
		  string retVal = this.core.UM().dWl();
		  return retVal;
		}

		public virtual string ClientCertificateNotBefore() {
		  string retVal = this.core.UM().dWN();
		  return retVal;
		}

		public virtual string ClientCertificateNotAfter() {
		  string retVal = this.core.UM().dWx();
		  return retVal;
		}

		public virtual void ClientCertificatePassword(string value) {
		  try {
		    this.core.UM().j(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int ClientCertificateKeyType() {
		  int retVal = this.core.UM().dWY();
		  return retVal;
		}

		public virtual string ClientCertificateKeyAlgorithm() {
		  string retVal = this.core.UM().dWa();
		  return retVal;
		}

		public virtual string ClientCertificateSignatureAlgorithm() {
		  string retVal = this.core.UM().dWF();
		  return retVal;
		}

		public virtual byte[] ClientCertificatePublicKey() {
		  byte[] retVal = this.core.UM().ddS();
		  return retVal;
		}

		/// <summary>
		/// Public key bytes are copied before `H` receives them.
		/// </summary>
		public virtual void ClientCertificatePublicKey(byte[] data) {
		  try {
		    this.core.UM().H(data == null ? (byte[])null : (byte[])data.Clone());
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void ClientCertificatePublicKey(byte[] data, int offset, int length) {
		  try {
		    this.core.UM().H(ByteConverter.BQ(data, offset, length));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void ClientCertificatePublicKey(string text) {
		  try {
		    this.core.UM().H(ByteConverter.sQ(text));
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificateFriendlyName() {
		  string retVal = this.core.UM().ddB();
		  return retVal;
		}

		public virtual void ClientCertificateFriendlyName(string value) {
		  try {
		    this.core.UM().X(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int ClientCertificateStoreTypeCode() {
		  int retVal = this.core.UM().ddN();
		  return retVal;
		}

		/// <summary>
		/// This uses the same store type table as the other two certificate groups. For example,
		/// code 23 gives "PKCS11".
		/// </summary>
		public virtual string ClientCertificateStoreType() {
		  try {
		    int code = this.ClientCertificateStoreTypeCode();

		    switch (code) {
		      case 0:
		      return "USER";
		      case 1:
		      return "MACHINE";
		      case 2:
		      return "PFXFILE";
		      case 3:
		      return "PFXBLOB";
		      case 4:
		      return "JKSFILE";
		      case 5:
		      return "JKSBLOB";
		      case 6:
		      return "PEMKEY_FILE";
		      case 7:
		      return "PEMKEY_BLOB";
		      case 8:
		      return "PUBLIC_KEY_FILE";
		      case 9:
		      return "PUBLIC_KEY_BLOB";
		      case 10:
		      return "SSHPUBLIC_KEY_BLOB";
		      case 11:
		      return "P7BFILE";
		      case 12:
		      return "P7BBLOB";
		      case 13:
		      return "SSHPUBLIC_KEY_FILE";
		      case 14:
		      return "PPKFILE";
		      case 15:
		      return "PPKBLOB";
		      case 16:
		      return "XMLFILE";
		      case 17:
		      return "XMLBLOB";
		      case 18:
		      return "JWKFILE";
		      case 19:
		      return "JWKBLOB";
		      case 20:
		      return "SECURITY_KEY";
		      case 21:
		      return "BCFKSFILE";
		      case 22:
		      return "BCFKSBLOB";
		      case 23:
		      return "PKCS11";
		      case 99:
		      return "AUTO";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void ClientCertificateStoreTypeCode(int value) {
		  try {
		    this.core.UM().n(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void ClientCertificateStoreType(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // For example, "pemkey_file" stores 6. Names are matched whole, so "PEMKEY" alone is
		    // rejected.
		    switch (value.ToUpper()) {
		      case "USER":
		      this.ClientCertificateStoreTypeCode(0);
		      break;
		      case "MACHINE":
		      this.ClientCertificateStoreTypeCode(1);
		      break;
		      case "PFXFILE":
		      this.ClientCertificateStoreTypeCode(2);
		      break;
		      case "PFXBLOB":
		      this.ClientCertificateStoreTypeCode(3);
		      break;
		      case "JKSFILE":
		      this.ClientCertificateStoreTypeCode(4);
		      break;
		      case "JKSBLOB":
		      this.ClientCertificateStoreTypeCode(5);
		      break;
		      case "PEMKEY_FILE":
		      this.ClientCertificateStoreTypeCode(6);
		      break;
		      case "PEMKEY_BLOB":
		      this.ClientCertificateStoreTypeCode(7);
		      break;
		      case "PUBLIC_KEY_FILE":
		      this.ClientCertificateStoreTypeCode(8);
		      break;
		      case "PUBLIC_KEY_BLOB":
		      this.ClientCertificateStoreTypeCode(9);
		      break;
		      case "SSHPUBLIC_KEY_BLOB":
		      this.ClientCertificateStoreTypeCode(10);
		      break;
		      case "P7BFILE":
		      this.ClientCertificateStoreTypeCode(11);
		      break;
		      case "P7BBLOB":
		      this.ClientCertificateStoreTypeCode(12);
		      break;
		      case "SSHPUBLIC_KEY_FILE":
		      this.ClientCertificateStoreTypeCode(13);
		      break;
		      case "PPKFILE":
		      this.ClientCertificateStoreTypeCode(14);
		      break;
		      case "PPKBLOB":
		      this.ClientCertificateStoreTypeCode(15);
		      break;
		      case "XMLFILE":
		      this.ClientCertificateStoreTypeCode(16);
		      break;
		      case "XMLBLOB":
		      this.ClientCertificateStoreTypeCode(17);
		      break;
		      case "JWKFILE":
		      this.ClientCertificateStoreTypeCode(18);
		      break;
		      case "JWKBLOB":
		      this.ClientCertificateStoreTypeCode(19);
		      break;
		      case "SECURITY_KEY":
		      this.ClientCertificateStoreTypeCode(20);
		      break;
		      case "BCFKSFILE":
		      this.ClientCertificateStoreTypeCode(21);
		      break;
		      case "BCFKSBLOB":
		      this.ClientCertificateStoreTypeCode(22);
		      break;
		      case "PKCS11":
		      this.ClientCertificateStoreTypeCode(23);
		      break;
		      case "AUTO":
		      this.ClientCertificateStoreTypeCode(99);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// File path, hash and index are the writable client certificate fields. They go through
		/// `U`, `b` and `nV` like their counterparts in the other two groups.
		/// </summary>
		public virtual string ClientCertificateFilePath() {
		  string retVal = this.core.UM().dWh();
		  return retVal;
		}

		public virtual void ClientCertificateFilePath(string value) {
		  try {
		    this.core.UM().U(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificateLocation() {
		  string retVal = this.core.UM().dda();
		  return retVal;
		}

		public virtual string ClientCertificateUsage() {
		  string retVal = this.core.UM().dWo();
		  return retVal;
		}

		public virtual string ClientCertificatePurpose() {
		  string retVal = this.core.UM().dWp();
		  return retVal;
		}

		public virtual string ClientCertificateVersion() {
		  string retVal = this.core.UM().dWv();
		  return retVal;
		}

		public virtual string ClientCertificateHash() {
		  string retVal = this.core.UM().dWz();
		  return retVal;
		}

		public virtual void ClientCertificateHash(string value) {
		  try {
		    this.core.UM().b(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual int ClientCertificateIndex() {
		  int retVal = this.core.UM().dim();
		  return retVal;
		}

		public virtual void ClientCertificateIndex(int value) {
		  try {
		    this.core.UM().nV(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string ClientCertificateName() {
		  string retVal = this.core.UM().did();
		  return retVal;
		}

		/// <summary>
		/// This returns the raw TLS mode code. The constructor starts it at 3 through `sD`.
		/// </summary>
		public virtual int TlsModeCode() {
		  int retVal = this.core.py();
		  return retVal;
		}

		public virtual string TlsMode() {
		  try {
		    int code = this.TlsModeCode();

		    // Valid codes are 0 through 3: AUTOMATIC, IMPLICIT, EXPLICIT and NONE. For example,
		    // the constructor's 3 comes back here as "NONE".
		    switch (code) {
		      case 0:
		      return "AUTOMATIC";
		      case 1:
		      return "IMPLICIT";
		      case 2:
		      return "EXPLICIT";
		      case 3:
		      return "NONE";
		      default:
		      throw new EdiException("The Enum value '" + code + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Any int is passed to `sD` unchecked. Values outside 0 to 3 only fail when the name is
		/// requested.
		/// </summary>
		public virtual void TlsModeCode(int value) {
		  try {
		    this.core.sD(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void TlsMode(String value) {
		  try {
		    if (value == null) {
		      throw new EdiException("The Enum string value can't be null.");
		    }

		    // For example, "explicit" stores 2. "NONE" is the same name the proxy type map uses,
		    // but here it means code 3, not 0.
		    switch (value.ToUpper()) {
		      case "AUTOMATIC":
		      this.TlsModeCode(0);
		      break;
		      case "IMPLICIT":
		      this.TlsModeCode(1);
		      break;
		      case "EXPLICIT":
		      this.TlsModeCode(2);
		      break;
		      case "NONE":
		      this.TlsModeCode(3);
		      break;
		      default:
		      throw new EdiException("The Enum string value '" + value + "' is invalid.");
		    }
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Mechanism is a free string with no name table; it goes straight through `D`.
		/// </summary>
		public virtual string Mechanism() {
		  string retVal = this.core.Z();
		  return retVal;
		}

		public virtual void Mechanism(string value) {
		  try {
		    this.core.D(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The timeout is read through `pd` and written through `ddE`, the call the constructor
		/// uses to start it at 60.
		/// </summary>
		public virtual int Timeout() {
		  int retVal = this.core.pd();
		  return retVal;
		}

		public virtual void Timeout(int value) {
		  try {
		    this.core.ddE(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The TLS server name reads through `G` and writes through `n`.
		/// </summary>
		public virtual string TlsServerName() {
		  string retVal = this.core.G();
		  return retVal;
		}

		public virtual void TlsServerName(string value) {
		  try {
		    this.core.n(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Organization reads through `O` and writes through `V`. The constructor writes its
		/// starting value with the same `V` call.
		/// </summary>
		public virtual string Organization() {
		  string retVal = this.core.O();
		  return retVal;
		}

		public virtual void Organization(string value) {
		  try {
		    this.core.V(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Options are looked up in the collection returned by `X()` using an object key and cast
		/// to `XmppOption`. A wrong element type makes the cast throw, and that exception is not
		/// wrapped.
		/// </summary>
		public virtual string GetOption(object key) {
		  string retVal = ((XmppOption)this.core.X()[key]).H();
		  return retVal;
		}

		/// <summary>
		/// This writes the option itself through `K`. The separate value half is written by
		/// `SetOptionValue` through `I`.
		/// </summary>
		public virtual void SetOption(object key, String value) {
		  try {
		    ((XmppOption)this.core.X()[key]).K(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This reads the option's value half through `f`, which is separate from what `GetOption`
		/// reads through `H`.
		/// </summary>
		public virtual string GetOptionValue(object key) {
		  string retVal = ((XmppOption)this.core.X()[key]).f();
		  return retVal;
		}

		public virtual void SetOptionValue(object key, String value) {
		  try {
		    ((XmppOption)this.core.X()[key]).I(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Recipient, subject and text pass through unchanged in that order. `SendChat` below takes
		/// the same three arguments but uses a different core call.
		/// </summary>
		public virtual void SendMessage(string to, String subject, String text) {
		  try {
		    this.core.U(to, subject, text);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// `Subscribe` and `Unsubscribe` each forward one Jid. No local roster state is changed
		/// here.
		/// </summary>
		public virtual void Subscribe(string jid) {
		  try {
		    this.core.Bq(jid);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Unsubscribe(string jid) {
		  try {
		    this.core.Rc(jid);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The status code is forwarded as a raw int. It is not checked against the 0 to 4 presence
		/// table used by `PresenceStatus(string)`.
		/// </summary>
		public virtual void SetStatus(int status, String text) {
		  try {
		    this.core.Qi(status, text);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This returns the core's answer for `to` directly. Only an `EdiException` is converted.
		/// </summary>
		public virtual string Lookup(string to) {
		  try {
		    return this.core.ddB(to);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// `Disconnect`, `Reconnect`, `Open` and `Close` are each one forwarded call. This class
		/// tracks no connection state of its own between them.
		/// </summary>
		public virtual void Disconnect() {
		  try {
		    this.core.pJ();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SendPresence(string to, String text) {
		  try {
		    this.core.Nz(to, text);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Reconnect() {
		  try {
		    this.core.px();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Open() {
		  try {
		    this.core.ph();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Close() {
		  try {
		    this.core.pi();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// `Join` takes a Jid, while `Leave` and `Register` take a room string. Each forwards its
		/// argument unchanged.
		/// </summary>
		public virtual void Join(string jid) {
		  try {
		    this.core.RM(jid);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Leave(string room) {
		  try {
		    this.core.BM(room);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Register(string room) {
		  try {
		    this.core.Bn(room);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void SendChat(string to, String subject, String text) {
		  try {
		    this.core.w(to, subject, text);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// `Flush` and `Reset` take no arguments and wrap failures like every other action.
		/// </summary>
		public virtual void Flush() {
		  try {
		    this.core.pR();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Reset() {
		  try {
		    this.core.sh();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// `Verify`, `Import` and `Export` each pass a single string. `Export` is the only one of
		/// the three that returns the core's string result.
		/// </summary>
		public virtual void Verify(string value) {
		  try {
		    this.core.BI(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Import(string value) {
		  try {
		    this.core.dWi(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual string Export(string value) {
		  try {
		    return this.core.Bf(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The stream is cast to `NativeStream` before forwarding. Any other `Stream` subclass
		/// makes the cast throw `InvalidCastException`, which the catch does not convert.
		/// </summary>
		public virtual void LoadStream(Stream stream) {
		  try {
		    this.core.dWg((NativeStream)stream);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// This has the same cast requirement as `LoadStream`. `name` goes through with the stream
		/// to `Qg`.
		/// </summary>
		public virtual void SaveStream(Stream stream, String name) {
		  try {
		    this.core.Qg((NativeStream)stream, name);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// Both strings are forwarded as they are to `Qm`.
		/// </summary>
		public virtual void Authenticate(string user, String name) {
		  try {
		    this.core.Qm(user, name);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Bind(string value) {
		  try {
		    this.core.Bt(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Shutdown() {
		  try {
		    this.core.hA();
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		public virtual void Publish(string value) {
		  try {
		    this.core.BP(value);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The code and text go straight to `QW`, with no range check on the code.
		/// </summary>
		public virtual void Notify(int code, String text) {
		  try {
		    this.core.QW(code, text);
		  }
		  catch (EdiException ex) {
		    throw new ClientException(ex);
		  }
		}

		/// <summary>
		/// The `Raise` methods are this class's outbound side. Each one forwards its arguments to
		/// the listener given at construction, and does nothing when no listener was supplied, so
		/// events raised on an agent built with the parameterless constructor are dropped.
		/// </summary>
		public virtual void RaiseStatus(int status) {
		  if (this.listener != null) {
		    this.listener.e(status);
		  }
		}

		public virtual void RaiseResult(int code, string description) {
		  if (this.listener != null) {
		    this.listener.a(code, description);
		  }
		}

		/// <summary>
		/// All three values go to the listener in the order given. No filtering or translation
		/// happens here.
		/// </summary>
		public virtual void RaiseError(string source, int code, string description) {
		  if (this.listener != null) {
		    this.listener.C(source, code, description);
		  }
		}

		public virtual void RaiseData(int code, string data) {
		  if (this.listener != null) {
		    this.listener.g(code, data);
		  }
		}

		/// <summary>
		/// The bool flag is forwarded by value along with the code, sender and text.
		/// </summary>
		public virtual void RaiseReceived(int code, string from, string text, bool flag) {
		  if (this.listener != null) {
		    this.listener.q(code, from, text, flag);
		  }
		}

		public virtual void RaiseNotify(int code, string text) {
		  if (this.listener != null) {
		    this.listener.K(code, text);
		  }
		}

		/// <summary>
		/// `accept` is an array, so the listener receives the same array object. Whatever it writes
		/// into an element is visible to whoever called `RaiseRequest` once the call returns. With
		/// no listener, the array is left as passed in.
		/// </summary>
		public virtual void RaiseRequest(string from, string to, string id, string text, bool[] accept) {
		  if (this.listener != null) {
		    this.listener.j(from, to, id, text, accept);
		  }
		}

		/// <summary>
		/// The ten roster fields are forwarded in one call, in the same order as the parameters.
		/// </summary>
		public virtual void RaiseRoster(string jid, string name, string group, string subscription, int priority, string status, string text, string resource, string node, string extra) {
		  if (this.listener != null) {
		    this.listener.R(jid, name, group, subscription, priority, status, text, resource, node, extra);
		  }
		}

		public virtual void RaiseInfo(int code, string text) {
		  if (this.listener != null) {
		    this.listener.Q(code, text);
		  }
		}

		public virtual void RaiseSubscribe(string from, string name, string text, int code, string extra) {
		  if (this.listener != null) {
		    this.listener.M(from, name, text, code, extra);
		  }
		}

		/// <summary>
		/// `RaiseDone` carries no data. It shares the listener call name `Q` with `RaiseInfo` and
		/// `RaiseHandshake`, which differ only in their argument lists.
		/// </summary>
		public virtual void RaiseDone() {
		  if (this.listener != null) {
		    this.listener.Q();
		  }
		}

		/// <summary>
		/// The certificate bytes are passed without a copy, and the listener can answer through
		/// `accept` the same way as in `RaiseRequest`.
		/// </summary>
		public virtual void RaiseCertificate(byte[] certificate, string name, string issuer, string status, bool[] accept) {
		  if (this.listener != null) {
		    this.listener.d(certificate, name, issuer, status, accept);
		  }
		}

		public virtual void RaiseProgress(string text) {
		  if (this.listener != null) {
		    this.listener.p(text);
		  }
		}

		/// <summary>
		/// Session details, including the `values` array and the `long` size, go to the listener in
		/// one call. `accept` again lets the listener report a decision back.
		/// </summary>
		public virtual void RaiseSession(int code, string host, string user, string protocol, string cipher, string[] values, string text, long size, bool[] accept) {
		  if (this.listener != null) {
		    this.listener.A(code, host, user, protocol, cipher, values, text, size, accept);
		  }
		}

		/// <summary>
		/// The listener can set an element of `accept` to answer this authentication event. With no
		/// listener, the array keeps whatever the caller put in it.
		/// </summary>
		public virtual void RaiseAuth(string user, string mechanism, bool[] accept) {
		  if (this.listener != null) {
		    this.listener.P(user, mechanism, accept);
		  }
		}

		public virtual void RaiseConnected() {
		  if (this.listener != null) {
		    this.listener.l();
		  }
		}

		/// <summary>
		/// This forwards the handshake data as it is. The byte array and `accept` array are shared
		/// with the listener, not copied.
		/// </summary>
		public virtual void RaiseHandshake(int code, string host, string protocol, long size, int port, byte[] data, bool[] accept) {
		  if (this.listener != null) {
		    this.listener.Q(code, host, protocol, size, port, data, accept);
		  }
		}

		/// <summary>
		/// This field is set once in the constructor and set back to null by `Dispose`. Every
		/// accessor and action dereferences it, so it must be non-null for any member other than
		/// `Dispose` and the `Raise` methods to work.
		/// </summary>
		private XmppCore core = null;
		/// <summary>
		/// This field is assigned only in the constructor and may be null. The `Raise` methods are
		/// the only readers, and each checks for null before calling it.
		/// </summary>
		private XmppEventListener listener = null;

		#endregion

		}
				}
