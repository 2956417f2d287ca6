/*
 * Wraps one FileClient in a flat API of getters, setters and action methods, and relays
 * notification calls to an optional TNV owner. The constructor builds the client with this object,
 * or a supplied wrapper, as its arguments and then applies default settings. Every later member
 * goes through that one client field, so none of them may run after Dispose. Setters, actions and
 * name lookups catch EdiException and rethrow it as ClientException, while plain getters return
 * the client's value without a try. Enum-like settings come as an integer id plus an uppercase
 * name, and the name methods translate through fixed switch tables onto the id methods.
 */
using System;
using System.Data.Common;
using System.IO;
using System.ComponentModel;
using EvdeFen.ODBCm.MySQL;

namespace Archiving {
	internal class SessionFacade2 : IFileEventSink, IBlobRequestTarget, ISecureClient, IDisposable {


		/// <summary>
		/// With no arguments both owner and wrapper are null, so the Notify methods do nothing and
		/// the client is given this object as its second argument.
		/// </summary>
		public SessionFacade2() : this(null) {}
		/// <summary>
		/// Passing null for the wrapper object makes the full constructor hand this object to
		/// FileClient twice.
		/// </summary>
		public SessionFacade2(TNV connection) : this(connection, null) {}


		/// <summary>
		/// Set by the constructor and cleared by Dispose; every accessor dereferences it without a
		/// null check.
		/// </summary>
		private FileClient client = null;
		/// <summary>
		/// Target of every Notify method; a null owner turns those methods into no-ops.
		/// </summary>
		private TNV owner = null;


		/// <summary>
		/// The owner is stored before the client is built, so it is already set if FileClient calls
		/// back into this object during construction.
		/// </summary>
		public SessionFacade2(TNV connection, object wrapperObject) {
			owner = connection;

			// An EdiException from FileClient's constructor or from any default step is caught and
			// dropped, so the object is still built. The defaults after the failing step are not
			// applied, and if construction itself failed, client stays null.
			try {
				// The first argument is always this object; the second is the wrapper when one is
				// given and this object otherwise.
				client = new FileClient(this, ((wrapperObject == null) ? this : wrapperObject));
				// Set default values for properties
				client.j(0);
				// The empty string goes through the same call SetRemoteAddress uses, and the j(0)
				// before it is the call SetEncryptionAlgorithmId(0) makes, which the name table
				// calls AES.
				client.w("");
				((BlobClientCore) client).V(false);
				// This is the call SetHandlingModeId(0) makes, AUTOMATIC in that table; the
				// V(false) before it matches SetFlagEnabled(false).
				client.su(0);
				// The same call SetBufferSize makes, so the buffer size begins at 60 unless a
				// later setter changes it.
				client.ddE(60);
			} catch (EdiException) {}
		}

		/// <summary>
		/// Safe to call twice because the field is nulled after the first dispose; any other member
		/// called afterwards dereferences null.
		/// </summary>
		public void Dispose() {
			if (client != null) {
				client.Dispose();
				client = null;
			}
		}
		/// <summary>
		/// Reads the no-argument AccessKey overload; SendText writes the one-argument overload of
		/// the same member.
		/// </summary>
		public virtual string GetSessionText() {
			string result = client.AccessKey();
			return result;
		}
		/// <summary>
		/// Passes value to the AccessKey setter overload, the member GetSessionText reads back.
		/// </summary>
		public virtual void SendText(string value) {
			try {
				client.AccessKey(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the no-argument Account overload; SetInitialText writes the one-argument form.
		/// </summary>
		public virtual string GetReceivedText() {
			string result = client.Account();
			return result;
		}
		public virtual void SetInitialText(string value) {
			try {
				client.Account(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reaches s() through the ChannelCore view of the client; no EdiException wrapping is
		/// applied here.
		/// </summary>
		public virtual int GetStatusCode() {
			int result = ((ChannelCore) client).s();
			return result;
		}
		/// <summary>
		/// Raw id that GetEncryptionAlgorithmName translates; it is read through the BlobClientCore
		/// view, while the setter writes with client.j.
		/// </summary>
		public virtual int GetEncryptionAlgorithmId() {
			int result = ((BlobClientCore) client).zd();
			return result;
		}
		/// <summary>
		/// Maps the id through a fixed table, for example 8 gives "TRIPLE_DES". Any id outside 0 to
		/// 12 throws EdiException inside the same try, so callers see it as ClientException, as
		/// they do for an EdiException from the id read itself.
		/// </summary>
		public virtual string GetEncryptionAlgorithmName() {
			int id;
			string result;
			try {
				id = this.GetEncryptionAlgorithmId();
				switch (id) {
					case 0:
						result = "AES";
						break;
					case 1:
						result = "BLOWFISH";
						break;
					case 2:
						result = "CAST";
						break;
					case 3:
						result = "DES";
						break;
					case 4:
						result = "IDEA";
						break;
					case 5:
						result = "RC2";
						break;
					case 6:
						result = "RC4";
						break;
					case 7:
						result = "TEA";
						break;
					case 8:
						result = "TRIPLE_DES";
						break;
					case 9:
						result = "TWOFISH";
						break;
					case 10:
						result = "RIJNDAEL";
						break;
					case 11:
						result = "CHA_CHA";
						break;
					case 12:
						result = "XSALSA_20";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		/// <summary>
		/// Any int reaches client.j here; only the name methods check the 0 to 12 range.
		/// </summary>
		public virtual void SetEncryptionAlgorithmId(int value) {
			try {
				client.j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Matching is done on value.ToUpper(), so "Twofish" becomes "TWOFISH" and selects id 9.
		/// This table must stay the exact inverse of the one in GetEncryptionAlgorithmName.
		/// </summary>
		public virtual void SetEncryptionAlgorithmName(string value) {
			try {
				// Checked first because ToUpper on null would throw NullReferenceException, which
				// the EdiException catch would not convert.
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "AES":
						this.SetEncryptionAlgorithmId(0);
						break;
					case "BLOWFISH":
						this.SetEncryptionAlgorithmId(1);
						break;
					case "CAST":
						this.SetEncryptionAlgorithmId(2);
						break;
					case "DES":
						this.SetEncryptionAlgorithmId(3);
						break;
					case "IDEA":
						this.SetEncryptionAlgorithmId(4);
						break;
					case "RC2":
						this.SetEncryptionAlgorithmId(5);
						break;
					case "RC4":
						this.SetEncryptionAlgorithmId(6);
						break;
					case "TEA":
						this.SetEncryptionAlgorithmId(7);
						break;
					case "TRIPLE_DES":
						this.SetEncryptionAlgorithmId(8);
						break;
					case "TWOFISH":
						this.SetEncryptionAlgorithmId(9);
						break;
					case "RIJNDAEL":
						this.SetEncryptionAlgorithmId(10);
						break;
					case "CHA_CHA":
						this.SetEncryptionAlgorithmId(11);
						break;
					case "XSALSA_20":
						this.SetEncryptionAlgorithmId(12);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read through the BlobClientCore view with zg; SetLabel writes with client.c.
		/// </summary>
		public virtual string GetLabel() {
			string result = ((BlobClientCore) client).zg();
			return result;
		}
		public virtual void SetLabel(string value) {
			try {
				client.c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Its whole effect is one wR call with a fresh ResetRequest; this is separate from
		/// ProcessBuffer, which calls client.Reset.
		/// </summary>
		public virtual void ApplyDefaultOptions() {
			try {
				client.wR(new ResetRequest());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The proxy members below dereference Uy() without a null check, so this is the way to
		/// test for the proxy object before using them.
		/// </summary>
		public virtual bool IsProxyAbsent() {
			try {
				return client.Uy() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// A null proxy object gives NullReferenceException here, which is not converted to
		/// ClientException.
		/// </summary>
		public virtual bool IsProxyEnabled() {
			bool result = client.Uy().M();
			return result;
		}
		public virtual void SetProxyEnabled(bool value) {
			try {
				client.Uy().D(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// GetProxyTypeName translates this id; the valid ids are not contiguous.
		/// </summary>
		public virtual int GetProxyTypeId() {
			int result = client.Uy().K();
			return result;
		}
		/// <summary>
		/// Ids 0 to 3 map to NONE, TUNNEL, SOCKS4 and SOCKS5, then SOCKS4A is 10; ids 4 to 9 or
		/// above 10 end as ClientException.
		/// </summary>
		public virtual string GetProxyTypeName() {
			int id;
			string result;
			try {
				id = this.GetProxyTypeId();
				switch (id) {
					case 0:
						result = "NONE";
						break;
					case 1:
						result = "TUNNEL";
						break;
					case 2:
						result = "SOCKS4";
						break;
					case 3:
						result = "SOCKS5";
						break;
					case 10:
						result = "SOCKS4A";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		/// <summary>
		/// Writes the id with K(value); the getter reads the no-argument K overload.
		/// </summary>
		public virtual void SetProxyTypeId(int value) {
			try {
				client.Uy().K(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Case-insensitive, so "socks4a" sets id 10; anything not in the table throws EdiException
		/// and leaves the stored id unchanged.
		/// </summary>
		public virtual void SetProxyTypeName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "NONE":
						this.SetProxyTypeId(0);
						break;
					case "TUNNEL":
						this.SetProxyTypeId(1);
						break;
					case "SOCKS4":
						this.SetProxyTypeId(2);
						break;
					case "SOCKS5":
						this.SetProxyTypeId(3);
						break;
					case "SOCKS4A":
						this.SetProxyTypeId(10);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Like every proxy accessor, this reads from the object Uy() returns at call time.
		/// </summary>
		public virtual string GetProxyHost() {
			string result = client.Uy().f();
			return result;
		}
		/// <summary>
		/// Only EdiException is converted here; a null proxy object still raises
		/// NullReferenceException from inside the try.
		/// </summary>
		public virtual void SetProxyHost(string value) {
			try {
				client.Uy().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyUser() {
			string result = client.Uy().L();
			return result;
		}
		public virtual void SetProxyUser(string value) {
			try {
				client.Uy().G(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The port is kept as an int; no range check is made in this class.
		/// </summary>
		public virtual int GetProxyPort() {
			int result = client.Uy().t();
			return result;
		}
		/// <summary>
		/// Any int is forwarded; the port setter is c(value), while the getter is t().
		/// </summary>
		public virtual void SetProxyPort(int value) {
			try {
				client.Uy().c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyPassword() {
			string result = client.Uy().b();
			return result;
		}
		public virtual void SetProxyPassword(string value) {
			try {
				client.Uy().I(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads bT(); the result is not cached, so each call asks the client again.
		/// </summary>
		public virtual bool IsSessionOpen() {
			bool result = client.bT();
			return result;
		}
		/// <summary>
		/// Read through the BlobClientCore view with zk.
		/// </summary>
		public virtual string GetStatusMessage() {
			string result = ((BlobClientCore) client).zk();
			return result;
		}
		/// <summary>
		/// The constructor makes this same call with an empty string as its default.
		/// </summary>
		public virtual void SetRemoteAddress(string value) {
			try {
				client.w(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read with pY; the setter writes with w.
		/// </summary>
		public virtual string GetRemoteAddress() {
			string result = client.pY();
			return result;
		}
		/// <summary>
		/// Writes via ddv; this class has no matching getter for it.
		/// </summary>
		public virtual void SetRemoteDirectory(string value) {
			try {
				client.ddv(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The index selects an element of Metadata(), which is cast to TextPair; an element of
		/// another type throws InvalidCastException, and the left text serves as the entry name.
		/// </summary>
		public virtual string GetEntryName(int index) {
			string result = ((TextPair) client.Metadata()[index]).GetLeftText();
			return result;
		}
		/// <summary>
		/// The cast and indexing sit inside the try, but only EdiException is converted; a cast or
		/// index failure passes through as is.
		/// </summary>
		public virtual void SetEntryName(int index, string value) {
			try {
				((TextPair) client.Metadata()[index]).SetLeftText(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The right text of the same TextPair whose left text GetEntryName returns.
		/// </summary>
		public virtual string GetEntryValue(int index) {
			string result = ((TextPair) client.Metadata()[index]).GetRightText();
			return result;
		}

		public virtual void SetEntryValue(int index, string value) {
			try {
				((TextPair) client.Metadata()[index]).SetRightText(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both directions use the HeaderText overloads of the client.
		/// </summary>
		public virtual string GetWorkingDirectory() {
			string result = client.HeaderText();
			return result;
		}
		public virtual void SetWorkingDirectory(string value) {
			try {
				client.HeaderText(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The constructor sets this through V(false), so it reads false unless changed.
		/// </summary>
		public virtual bool IsFlagEnabled() {
			bool result = ((BlobClientCore) client).zl();
			return result;
		}

		public virtual void SetFlagEnabled(bool value) {
			try {
				((BlobClientCore) client).V(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Elements of RG() are cast to AttachmentItem; the name comes from G and the value from r.
		/// </summary>
		public virtual string GetAttributeName(int index) {
			string result = ((AttachmentItem) client.RG()[index]).G();
			return result;
		}
		/// <summary>
		/// Writes the name with A, while SetAttributeValue writes with b on the same element type.
		/// </summary>
		public virtual void SetAttributeName(int index, string value) {
			try {
				((AttachmentItem) client.RG()[index]).A(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetAttributeValue(int index) {
			string result = ((AttachmentItem) client.RG()[index]).r();
			return result;
		}
		public virtual void SetAttributeValue(int index, string value) {
			try {
				((AttachmentItem) client.RG()[index]).b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both directions use the client's Prefix overloads.
		/// </summary>
		public virtual string GetLocalPath() {
			string result = client.Prefix();
			return result;
		}
		public virtual void SetLocalPath(string value) {
			try {
				client.Prefix(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default-constructed AuthorizationEntry to jP; the two overloads below pass more
		/// fields to the same call.
		/// </summary>
		public virtual void AddAttribute() {
			try {
				client.jP(new AuthorizationEntry());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes name and value into AuthorizationEntry's two-argument constructor before calling
		/// jP.
		/// </summary>
		public virtual void AddNamedAttribute(string name, int value) {
			try {
				client.jP(new AuthorizationEntry(name, value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The four-argument constructor of AuthorizationEntry gets all fields before jP sees them.
		/// </summary>
		public virtual void AddAttributeFull(string name, int value, string first, string second) {
			try {
				client.jP(new AuthorizationEntry(name, value, first, second));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The authentication members below dereference bP() directly, so check this first.
		/// </summary>
		public virtual bool IsAuthAbsent() {
			try {
				return client.bP() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// GetAuthenticationName turns this id into its name.
		/// </summary>
		public virtual int GetAuthenticationId() {
			int result = client.bP().n();
			return result;
		}
		/// <summary>
		/// The table starts at BASIC for 0, and NONE is 3, not 0; ids above 5 or below 0 end as
		/// ClientException.
		/// </summary>
		public virtual string GetAuthenticationName() {
			int id;
			string result;
			try {
				id = this.GetAuthenticationId();
				switch (id) {
					case 0:
						result = "BASIC";
						break;
					case 1:
						result = "DIGEST";
						break;
					case 2:
						result = "PROPRIETARY";
						break;
					case 3:
						result = "NONE";
						break;
					case 4:
						result = "NTLM";
						break;
					case 5:
						result = "NEGOTIATE";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		/// <summary>
		/// Written with U(value), while the getter reads n().
		/// </summary>
		public virtual void SetAuthenticationId(int value) {
			try {
				client.bP().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "ntlm" becomes "NTLM" and sets id 4; null or unknown names raise
		/// ClientException before anything is written.
		/// </summary>
		public virtual void SetAuthenticationName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "BASIC":
						this.SetAuthenticationId(0);
						break;
					case "DIGEST":
						this.SetAuthenticationId(1);
						break;
					case "PROPRIETARY":
						this.SetAuthenticationId(2);
						break;
					case "NONE":
						this.SetAuthenticationId(3);
						break;
					case "NTLM":
						this.SetAuthenticationId(4);
						break;
					case "NEGOTIATE":
						this.SetAuthenticationId(5);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read with w; the setter uses q.
		/// </summary>
		public virtual bool IsAuthenticationEnabled() {
			bool result = client.bP().w();
			return result;
		}
		public virtual void SetAuthenticationEnabled(bool value) {
			try {
				client.bP().q(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetAuthenticationUser() {
			string result = client.bP().X();
			return result;
		}
		public virtual void SetAuthenticationUser(string value) {
			try {
				client.bP().K(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The timeout is an int read with U; the setter writes it with s.
		/// </summary>
		public virtual int GetAuthenticationTimeout() {
			int result = client.bP().U();
			return result;
		}
		public virtual void SetAuthenticationTimeout(int value) {
			try {
				client.bP().s(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read with K on the authentication object; the setter writes with H.
		/// </summary>
		public virtual string GetAuthenticationPassword() {
			string result = client.bP().K();
			return result;
		}
		public virtual void SetAuthenticationPassword(string value) {
			try {
				client.bP().H(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Lives on the authentication object bP(), not on the proxy object.
		/// </summary>
		public virtual int GetTunnelingModeId() {
			int result = client.bP().t();
			return result;
		}
		/// <summary>
		/// Its TUNNEL is id 3, while the proxy type table uses 1 for TUNNEL; each table is
		/// separate.
		/// </summary>
		public virtual string GetTunnelingModeName() {
			int id;
			string result;
			try {
				id = this.GetTunnelingModeId();
				switch (id) {
					case 0:
						result = "AUTOMATIC";
						break;
					case 1:
						result = "ALWAYS";
						break;
					case 2:
						result = "NEVER";
						break;
					case 3:
						result = "TUNNEL";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetTunnelingModeId(int value) {
			try {
				client.bP().M(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "never" sets id 2; the check and lookup match the other name setters.
		/// </summary>
		public virtual void SetTunnelingModeName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "AUTOMATIC":
						this.SetTunnelingModeId(0);
						break;
					case "ALWAYS":
						this.SetTunnelingModeId(1);
						break;
					case "NEVER":
						this.SetTunnelingModeId(2);
						break;
					case "TUNNEL":
						this.SetTunnelingModeId(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read with O; the setter writes with b.
		/// </summary>
		public virtual string GetAuthenticationRealm() {
			string result = client.bP().O();
			return result;
		}
		public virtual void SetAuthenticationRealm(string value) {
			try {
				client.bP().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Elements of SasParams() are cast to HeaderEntry; the name is read with f and written
		/// with c.
		/// </summary>
		public virtual string GetParameterName(int index) {
			string result = ((HeaderEntry) client.SasParams()[index]).f();
			return result;
		}
		public virtual void SetParameterName(int index, string value) {
			try {
				((HeaderEntry) client.SasParams()[index]).c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The value is read with b and written with n on the same HeaderEntry.
		/// </summary>
		public virtual string GetParameterValue(int index) {
			string result = ((HeaderEntry) client.SasParams()[index]).b();
			return result;
		}
		public virtual void SetParameterValue(int index, string value) {
			try {
				((HeaderEntry) client.SasParams()[index]).n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the element's GetStart value from Ranges() at this index.
		/// </summary>
		public virtual long GetOffsetAt(int index) {
			long result = ((RangeState) client.Ranges()[index]).GetStart();
			return result;
		}
		/// <summary>
		/// Returns GetEnd unchanged, with no subtraction: for a range stored with start 100 and end
		/// 199 this gives 199, not 100.
		/// </summary>
		public virtual long GetLengthAt(int index) {
			long result = ((RangeState) client.Ranges()[index]).GetEnd();
			return result;
		}
		/// <summary>
		/// Returns the array from Content() as the client gives it.
		/// </summary>
		public virtual byte[] GetPayload() {
			byte[] result = client.Content();
			return result;
		}
		/// <summary>
		/// The caller's array is passed to Content as is; the key store setters clone theirs first.
		/// </summary>
		public virtual void SetPayload(byte[] value) {
			try {
				client.Content(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The array, offset and length go to ByteConverter.BQ, and its result is what Content
		/// receives.
		/// </summary>
		public virtual void SetPayloadSegment(byte[] value, int offset, int length) {
			try {
				client.Content(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The text is converted by TextCodec2.V together with client.ov() before reaching Content.
		/// </summary>
		public virtual void SetPayloadText(string value) {
			try {
				client.Content(TextCodec2.V(value, client.ov()));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both directions use the client's Marker overloads.
		/// </summary>
		public virtual string GetDataText() {
			string result = client.Marker();
			return result;
		}
		public virtual void SetDataText(string value) {
			try {
				client.Marker(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each GetXxxAt method below reads one field of the ExportState at the same index of
		/// Files(); this one returns GetNameText.
		/// </summary>
		public virtual string GetIssuerAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetNameText();
			return result;
		}
		/// <summary>
		/// Returns GetValueText of the element.
		/// </summary>
		public virtual string GetSubjectAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetValueText();
			return result;
		}
		/// <summary>
		/// Returns GetTypeText of the element.
		/// </summary>
		public virtual string GetSerialAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetTypeText();
			return result;
		}
		/// <summary>
		/// Returns GetPrefixText of the element.
		/// </summary>
		public virtual string GetNotBeforeAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetPrefixText();
			return result;
		}
		/// <summary>
		/// Returns GetNamespaceText of the element.
		/// </summary>
		public virtual string GetNotAfterAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetNamespaceText();
			return result;
		}
		/// <summary>
		/// Returns GetLocalText of the element.
		/// </summary>
		public virtual string GetThumbprintAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetLocalText();
			return result;
		}
		/// <summary>
		/// Returns GetBaseUriText of the element.
		/// </summary>
		public virtual string GetAlgorithmAt(int index) {
			string result = ((ExportState) client.Files()[index]).GetBaseUriText();
			return result;
		}
		/// <summary>
		/// A long, taken from GetRevision.
		/// </summary>
		public virtual long GetValidityAt(int index) {
			long result = ((ExportState) client.Files()[index]).GetRevision();
			return result;
		}
		/// <summary>
		/// An int, taken from GetDepth.
		/// </summary>
		public virtual int GetVersionAt(int index) {
			int result = ((ExportState) client.Files()[index]).GetDepth();
			return result;
		}
		/// <summary>
		/// Both directions use the client's ShareName overloads.
		/// </summary>
		public virtual string GetMessage() {
			string result = client.ShareName();
			return result;
		}
		public virtual void SetMessage(string value) {
			try {
				client.ShareName(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both directions use the client's ShareMarker overloads.
		/// </summary>
		public virtual string GetBufferedText() {
			string result = client.ShareMarker();
			return result;
		}
		public virtual void SetBufferedText(string value) {
			try {
				client.ShareMarker(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Elements of Shares() are cast to ElementState; this returns GetKeyText.
		/// </summary>
		public virtual string GetFirstNameAt(int index) {
			string result = ((ElementState) client.Shares()[index]).GetKeyText();
			return result;
		}
		/// <summary>
		/// Returns GetValueText of the same element.
		/// </summary>
		public virtual string GetSecondNameAt(int index) {
			string result = ((ElementState) client.Shares()[index]).GetValueText();
			return result;
		}
		/// <summary>
		/// Returns GetTagText of the element.
		/// </summary>
		public virtual string GetCommentAt(int index) {
			string result = ((ElementState) client.Shares()[index]).GetTagText();
			return result;
		}
		/// <summary>
		/// An int from GetIndex of the element.
		/// </summary>
		public virtual int GetPriorityAt(int index) {
			int result = ((ElementState) client.Shares()[index]).GetIndex();
			return result;
		}
		/// <summary>
		/// An int from GetPosition of the element.
		/// </summary>
		public virtual int GetWeightAt(int index) {
			int result = ((ElementState) client.Shares()[index]).GetPosition();
			return result;
		}
		/// <summary>
		/// All AddRecord overloads build a KeyMaterial and pass it to ddY; this one uses the
		/// no-argument constructor.
		/// </summary>
		public virtual void AddRecord() {
			try {
				client.ddY(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The single string goes to KeyMaterial's one-string constructor.
		/// </summary>
		public virtual void AddRecordText(string value) {
			try {
				client.ddY(new KeyMaterial(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The array is cloned so later changes by the caller do not reach the KeyMaterial; null
		/// passes through as null.
		/// </summary>
		public virtual void AddRecordBytes(byte[] value) {
			try {
				client.ddY(new KeyMaterial((value != null) ? (byte[]) value.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Kind and three strings go straight into the KeyMaterial constructor; no check is made on
		/// kind.
		/// </summary>
		public virtual void AddRecordFields(int kind, string first, string second, string third) {
			try {
				client.ddY(new KeyMaterial(kind, first, second, third));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Adds a fifth string, tag, to the same constructor shape.
		/// </summary>
		public virtual void AddRecordFieldsTagged(int kind, string first, string second, string third, string tag) {
			try {
				client.ddY(new KeyMaterial(kind, first, second, third, tag));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Only the third argument is an array, and only it is cloned.
		/// </summary>
		public virtual void AddRecordFieldsBytes(int kind, string first, string second, byte[] third) {
			try {
				client.ddY(new KeyMaterial(kind, first, second, (third != null) ? (byte[]) third.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Here the first argument is the array that gets cloned.
		/// </summary>
		public virtual void AddRecordFieldsLeadBytes(int kind, byte[] first, string second, string third) {
			try {
				client.ddY(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, third));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones the leading array and passes the tag as a fifth argument.
		/// </summary>
		public virtual void AddRecordFieldsLeadTagged(int kind, byte[] first, string second, string third, string tag) {
			try {
				client.ddY(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, third, tag));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned separately, and each may be null on its own.
		/// </summary>
		public virtual void AddRecordFieldsAllBytes(int kind, byte[] first, string second, byte[] third) {
			try {
				client.ddY(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, (third != null) ? (byte[]) third.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The key store members below dereference pu() directly, so this check comes first.
		/// </summary>
		public virtual bool IsKeyStoreAbsent() {
			try {
				return client.pu() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The key store, certificate store and private key store groups use the same member names
		/// on the objects from pu(), UJ() and UM().
		/// </summary>
		public virtual string GetKeyStoreName() {
			string result = client.pu().dWW();
			return result;
		}
		/// <summary>
		/// Returns ddu(); SetKeyStoreData writes the matching value with K.
		/// </summary>
		public virtual byte[] GetKeyStoreData() {
			byte[] result = client.pu().ddu();
			return result;
		}
		/// <summary>
		/// Clones the array before K sees it, so the caller may reuse its buffer.
		/// </summary>
		public virtual void SetKeyStoreData(byte[] value) {
			try {
				client.pu().K((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives the result of ByteConverter.BQ on the array, offset and length.
		/// </summary>
		public virtual void SetKeyStoreDataSegment(byte[] value, int offset, int length) {
			try {
				client.pu().K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives ByteConverter.sQ(value), so text and byte input end up in the same setter.
		/// </summary>
		public virtual void SetKeyStoreDataText(string value) {
			try {
				client.pu().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreAlias() {
			string result = client.pu().dWi();
			return result;
		}
		public virtual string GetKeyStorePassword() {
			string result = client.pu().dWm();
			return result;
		}
		/// <summary>
		/// Written with y; the getter reads dWm.
		/// </summary>
		public virtual void SetKeyStorePassword(string value) {
			try {
				client.pu().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreComment() {
			string result = client.pu().dih();
			return result;
		}
		public virtual string GetKeyStoreAuthority() {
			string result = client.pu().dik();
			return result;
		}
		public virtual string GetKeyStoreFingerprint() {
			string result = client.pu().diR();
			return result;
		}
		public virtual string GetKeyStoreIssuer() {
			string result = client.pu().dWR();
			return result;
		}
		public virtual string GetKeyStoreSubjectKey() {
			string result = client.pu().dWB();
			return result;
		}
		public virtual bool IsKeyStoreLocked() {
			bool result = client.pu().dWS();
			return result;
		}
		public virtual string GetKeyStoreLocation() {
			string result = client.pu().dWl();
			return result;
		}
		public virtual string GetKeyStoreUsage() {
			string result = client.pu().dWN();
			return result;
		}
		public virtual string GetKeyStoreAlgorithm() {
			string result = client.pu().dWx();
			return result;
		}
		/// <summary>
		/// Written with j; the getter reads dWx.
		/// </summary>
		public virtual void SetKeyStoreAlgorithm(string value) {
			try {
				client.pu().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreSize() {
			int result = client.pu().dWY();
			return result;
		}
		public virtual string GetKeyStoreFormat() {
			string result = client.pu().dWa();
			return result;
		}
		public virtual string GetKeyStoreEncoding() {
			string result = client.pu().dWF();
			return result;
		}
		/// <summary>
		/// Separate from the data value: ddS reads it and H writes it, while data uses ddu and K.
		/// </summary>
		public virtual byte[] GetKeyStorePayload() {
			byte[] result = client.pu().ddS();
			return result;
		}
		/// <summary>
		/// Cloned like SetKeyStoreData, but sent to H.
		/// </summary>
		public virtual void SetKeyStorePayload(byte[] value) {
			try {
				client.pu().H((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// H receives ByteConverter.BQ applied to the array, offset and length.
		/// </summary>
		public virtual void SetKeyStorePayloadSegment(byte[] value, int offset, int length) {
			try {
				client.pu().H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// H receives ByteConverter.sQ(value).
		/// </summary>
		public virtual void SetKeyStorePayloadText(string value) {
			try {
				client.pu().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreContainer() {
			string result = client.pu().ddB();
			return result;
		}
		/// <summary>
		/// Written with X; the getter reads ddB.
		/// </summary>
		public virtual void SetKeyStoreContainer(string value) {
			try {
				client.pu().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// GetKeyStoreKindName translates this id.
		/// </summary>
		public virtual int GetKeyStoreKindId() {
			int result = client.pu().ddN();
			return result;
		}

		/// <summary>
		/// Ids 0 to 23 are contiguous and 99 means AUTO; 24 to 98 and all other ids end as
		/// ClientException.
		/// </summary>
		public virtual string GetKeyStoreKindName() {
			int id;
			string result;
			try {
				id = this.GetKeyStoreKindId();
				switch (id) {
					case 0:
						result = "USER";
						break;
					case 1:
						result = "MACHINE";
						break;
					case 2:
						result = "PFXFILE";
						break;
					case 3:
						result = "PFXBLOB";
						break;
					case 4:
						result = "JKSFILE";
						break;
					case 5:
						result = "JKSBLOB";
						break;
					case 6:
						result = "PEMKEY_FILE";
						break;
					case 7:
						result = "PEMKEY_BLOB";
						break;
					case 8:
						result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						result = "P7BFILE";
						break;
					case 12:
						result = "P7BBLOB";
						break;
					case 13:
						result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						result = "PPKFILE";
						break;
					case 15:
						result = "PPKBLOB";
						break;
					case 16:
						result = "XMLFILE";
						break;
					case 17:
						result = "XMLBLOB";
						break;
					case 18:
						result = "JWKFILE";
						break;
					case 19:
						result = "JWKBLOB";
						break;
					case 20:
						result = "SECURITY_KEY";
						break;
					case 21:
						result = "BCFKSFILE";
						break;
					case 22:
						result = "BCFKSBLOB";
						break;
					case 23:
						result = "PKCS11";
						break;
					case 99:
						result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		/// <summary>
		/// Any int reaches n(value); only the name setter limits it to the table.
		/// </summary>
		public virtual void SetKeyStoreKindId(int value) {
			try {
				client.pu().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "Pkcs11" becomes "PKCS11" and sets 23, and "auto" sets 99; this table must
		/// stay the inverse of the getter table.
		/// </summary>
		public virtual void SetKeyStoreKindName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						this.SetKeyStoreKindId(0);
						break;
					case "MACHINE":
						this.SetKeyStoreKindId(1);
						break;
					case "PFXFILE":
						this.SetKeyStoreKindId(2);
						break;
					case "PFXBLOB":
						this.SetKeyStoreKindId(3);
						break;
					case "JKSFILE":
						this.SetKeyStoreKindId(4);
						break;
					case "JKSBLOB":
						this.SetKeyStoreKindId(5);
						break;
					case "PEMKEY_FILE":
						this.SetKeyStoreKindId(6);
						break;
					case "PEMKEY_BLOB":
						this.SetKeyStoreKindId(7);
						break;
					case "PUBLIC_KEY_FILE":
						this.SetKeyStoreKindId(8);
						break;
					case "PUBLIC_KEY_BLOB":
						this.SetKeyStoreKindId(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.SetKeyStoreKindId(10);
						break;
					case "P7BFILE":
						this.SetKeyStoreKindId(11);
						break;
					case "P7BBLOB":
						this.SetKeyStoreKindId(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.SetKeyStoreKindId(13);
						break;
					case "PPKFILE":
						this.SetKeyStoreKindId(14);
						break;
					case "PPKBLOB":
						this.SetKeyStoreKindId(15);
						break;
					case "XMLFILE":
						this.SetKeyStoreKindId(16);
						break;
					case "XMLBLOB":
						this.SetKeyStoreKindId(17);
						break;
					case "JWKFILE":
						this.SetKeyStoreKindId(18);
						break;
					case "JWKBLOB":
						this.SetKeyStoreKindId(19);
						break;
					case "SECURITY_KEY":
						this.SetKeyStoreKindId(20);
						break;
					case "BCFKSFILE":
						this.SetKeyStoreKindId(21);
						break;
					case "BCFKSBLOB":
						this.SetKeyStoreKindId(22);
						break;
					case "PKCS11":
						this.SetKeyStoreKindId(23);
						break;
					case "AUTO":
						this.SetKeyStoreKindId(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreSource() {
			string result = client.pu().dWh();
			return result;
		}
		/// <summary>
		/// Written with U; the getter reads dWh.
		/// </summary>
		public virtual void SetKeyStoreSource(string value) {
			try {
				client.pu().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreUri() {
			string result = client.pu().dda();
			return result;
		}
		public virtual string GetKeyStoreHost() {
			string result = client.pu().dWo();
			return result;
		}
		public virtual string GetKeyStoreLabel() {
			string result = client.pu().dWp();
			return result;
		}
		public virtual string GetKeyStoreFlags() {
			string result = client.pu().dWv();
			return result;
		}
		public virtual string GetKeyStoreVersion() {
			string result = client.pu().dWz();
			return result;
		}
		/// <summary>
		/// Written with b; GetKeyStoreLabel reads dWp.
		/// </summary>
		public virtual void SetKeyStoreLabel(string value) {
			try {
				client.pu().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreCount() {
			int result = client.pu().dim();
			return result;
		}
		/// <summary>
		/// Written with nV; the getter reads dim.
		/// </summary>
		public virtual void SetKeyStoreCount(int value) {
			try {
				client.pu().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreTag() {
			string result = client.pu().did();
			return result;
		}
		/// <summary>
		/// Same overload set as AddRecord, but each KeyMaterial goes to sQ instead of ddY.
		/// </summary>
		public virtual void AddSecureRecord() {
			try {
				client.sQ(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecureRecordText(string value) {
			try {
				client.sQ(new KeyMaterial(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Cloned before use, as in AddRecordBytes.
		/// </summary>
		public virtual void AddSecureRecordBytes(byte[] value) {
			try {
				client.sQ(new KeyMaterial((value != null) ? (byte[]) value.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecureRecordFields(int kind, string first, string second, string third) {
			try {
				client.sQ(new KeyMaterial(kind, first, second, third));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecureRecordFieldsTagged(int kind, string first, string second, string third, string tag) {
			try {
				client.sQ(new KeyMaterial(kind, first, second, third, tag));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Only the trailing array is cloned.
		/// </summary>
		public virtual void AddSecureRecordFieldsBytes(int kind, string first, string second, byte[] third) {
			try {
				client.sQ(new KeyMaterial(kind, first, second, (third != null) ? (byte[]) third.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Only the leading array is cloned.
		/// </summary>
		public virtual void AddSecureRecordFieldsLeadBytes(int kind, byte[] first, string second, string third) {
			try {
				client.sQ(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, third));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecureRecordFieldsLeadTagged(int kind, byte[] first, string second, string third, string tag) {
			try {
				client.sQ(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, third, tag));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned, and each may be null.
		/// </summary>
		public virtual void AddSecureRecordFieldsAllBytes(int kind, byte[] first, string second, byte[] third) {
			try {
				client.sQ(new KeyMaterial(kind, (first != null) ? (byte[]) first.Clone() : null, second, (third != null) ? (byte[]) third.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The certificate store members below dereference UJ() without a null check.
		/// </summary>
		public virtual bool IsCertificateStoreAbsent() {
			try {
				return client.UJ() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateStoreName() {
			string result = client.UJ().dWW();
			return result;
		}
		public virtual byte[] GetCertificateStoreData() {
			byte[] result = client.UJ().ddu();
			return result;
		}
		/// <summary>
		/// Cloned before K sees it, as in the key store group.
		/// </summary>
		public virtual void SetCertificateStoreData(byte[] value) {
			try {
				client.UJ().K((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives ByteConverter.BQ applied to the array, offset and length.
		/// </summary>
		public virtual void SetCertificateStoreDataSegment(byte[] value, int offset, int length) {
			try {
				client.UJ().K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives ByteConverter.sQ(value).
		/// </summary>
		public virtual void SetCertificateStoreDataText(string value) {
			try {
				client.UJ().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateStoreAlias() {
			string result = client.UJ().dWi();
			return result;
		}

		public virtual string GetCertificateStorePassword() {
			string result = client.UJ().dWm();
			return result;
		}

		public virtual void SetCertificateStorePassword(string value) {
			try {
				client.UJ().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateStoreComment() {
			string result = client.UJ().dih();
			return result;
		}

		public virtual string GetCertificateStoreAuthority() {
			string result = client.UJ().dik();
			return result;
		}

		public virtual string GetCertificateStoreFingerprint() {
			string result = client.UJ().diR();
			return result;
		}
		public virtual string GetCertificateStoreIssuer() {
			string result = client.UJ().dWR();
			return result;
		}
		public virtual string GetCertificateStoreSubjectKey() {
			string result = client.UJ().dWB();
			return result;
		}
		public virtual bool IsCertificateStoreLocked() {
			bool result = client.UJ().dWS();
			return result;
		}
		public virtual string GetCertificateStoreLocation() {
			string result = client.UJ().dWl();
			return result;
		}
		public virtual string GetCertificateStoreUsage() {
			string result = client.UJ().dWN();
			return result;
		}
		public virtual string GetCertificateStoreAlgorithm() {
			string result = client.UJ().dWx();
			return result;
		}

		public virtual void SetCertificateStoreAlgorithm(string value) {
			try {
				client.UJ().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetCertificateStoreSize() {
			int result = client.UJ().dWY();
			return result;
		}

		public virtual string GetCertificateStoreFormat() {
			string result = client.UJ().dWa();
			return result;
		}

		public virtual string GetCertificateStoreEncoding() {
			string result = client.UJ().dWF();
			return result;
		}

		public virtual byte[] GetCertificateStorePayload() {
			byte[] result = client.UJ().ddS();
			return result;
		}

		/// <summary>
		/// Payload goes to H and data goes to K, the same split as in the key store.
		/// </summary>
		public virtual void SetCertificateStorePayload(byte[] value) {
			try {
				client.UJ().H((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateStorePayloadSegment(byte[] value, int offset, int length) {
			try {
				client.UJ().H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateStorePayloadText(string value) {
			try {
				client.UJ().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateStoreContainer() {
			string result = client.UJ().ddB();
			return result;
		}

		public virtual void SetCertificateStoreContainer(string value) {
			try {
				client.UJ().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetCertificateStoreKindId() {
			int result = client.UJ().ddN();
			return result;
		}

		/// <summary>
		/// Same 0 to 23 plus 99 table as the key store; the three copies must change together.
		/// </summary>
		public virtual string GetCertificateStoreKindName() {
			int id;
			string result;
			try {
				id = this.GetCertificateStoreKindId();
				switch (id) {
					case 0:
						result = "USER";
						break;
					case 1:
						result = "MACHINE";
						break;
					case 2:
						result = "PFXFILE";
						break;
					case 3:
						result = "PFXBLOB";
						break;
					case 4:
						result = "JKSFILE";
						break;
					case 5:
						result = "JKSBLOB";
						break;
					case 6:
						result = "PEMKEY_FILE";
						break;
					case 7:
						result = "PEMKEY_BLOB";
						break;
					case 8:
						result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						result = "P7BFILE";
						break;
					case 12:
						result = "P7BBLOB";
						break;
					case 13:
						result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						result = "PPKFILE";
						break;
					case 15:
						result = "PPKBLOB";
						break;
					case 16:
						result = "XMLFILE";
						break;
					case 17:
						result = "XMLBLOB";
						break;
					case 18:
						result = "JWKFILE";
						break;
					case 19:
						result = "JWKBLOB";
						break;
					case 20:
						result = "SECURITY_KEY";
						break;
					case 21:
						result = "BCFKSFILE";
						break;
					case 22:
						result = "BCFKSBLOB";
						break;
					case 23:
						result = "PKCS11";
						break;
					case 99:
						result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetCertificateStoreKindId(int value) {
			try {
				client.UJ().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Its lookup is identical to SetKeyStoreKindName but writes through UJ().n.
		/// </summary>
		public virtual void SetCertificateStoreKindName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						this.SetCertificateStoreKindId(0);
						break;
					case "MACHINE":
						this.SetCertificateStoreKindId(1);
						break;
					case "PFXFILE":
						this.SetCertificateStoreKindId(2);
						break;
					case "PFXBLOB":
						this.SetCertificateStoreKindId(3);
						break;
					case "JKSFILE":
						this.SetCertificateStoreKindId(4);
						break;
					case "JKSBLOB":
						this.SetCertificateStoreKindId(5);
						break;
					case "PEMKEY_FILE":
						this.SetCertificateStoreKindId(6);
						break;
					case "PEMKEY_BLOB":
						this.SetCertificateStoreKindId(7);
						break;
					case "PUBLIC_KEY_FILE":
						this.SetCertificateStoreKindId(8);
						break;
					case "PUBLIC_KEY_BLOB":
						this.SetCertificateStoreKindId(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.SetCertificateStoreKindId(10);
						break;
					case "P7BFILE":
						this.SetCertificateStoreKindId(11);
						break;
					case "P7BBLOB":
						this.SetCertificateStoreKindId(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.SetCertificateStoreKindId(13);
						break;
					case "PPKFILE":
						this.SetCertificateStoreKindId(14);
						break;
					case "PPKBLOB":
						this.SetCertificateStoreKindId(15);
						break;
					case "XMLFILE":
						this.SetCertificateStoreKindId(16);
						break;
					case "XMLBLOB":
						this.SetCertificateStoreKindId(17);
						break;
					case "JWKFILE":
						this.SetCertificateStoreKindId(18);
						break;
					case "JWKBLOB":
						this.SetCertificateStoreKindId(19);
						break;
					case "SECURITY_KEY":
						this.SetCertificateStoreKindId(20);
						break;
					case "BCFKSFILE":
						this.SetCertificateStoreKindId(21);
						break;
					case "BCFKSBLOB":
						this.SetCertificateStoreKindId(22);
						break;
					case "PKCS11":
						this.SetCertificateStoreKindId(23);
						break;
					case "AUTO":
						this.SetCertificateStoreKindId(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateStoreSource() {
			string result = client.UJ().dWh();
			return result;
		}
		public virtual void SetCertificateStoreSource(string value) {
			try {
				client.UJ().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateStoreUri() {
			string result = client.UJ().dda();
			return result;
		}

		public virtual string GetCertificateStoreHost() {
			string result = client.UJ().dWo();
			return result;
		}

		public virtual string GetCertificateStoreLabel() {
			string result = client.UJ().dWp();
			return result;
		}
		public virtual string GetCertificateStoreFlags() {
			string result = client.UJ().dWv();
			return result;
		}
		public virtual string GetCertificateStoreVersion() {
			string result = client.UJ().dWz();
			return result;
		}

		public virtual void SetCertificateStoreLabel(string value) {
			try {
				client.UJ().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetCertificateStoreCount() {
			int result = client.UJ().dim();
			return result;
		}
		public virtual void SetCertificateStoreCount(int value) {
			try {
				client.UJ().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateStoreTag() {
			string result = client.UJ().did();
			return result;
		}
		/// <summary>
		/// Read with Uw; the setter writes with su, the call the constructor makes with 0.
		/// </summary>
		public virtual int GetHandlingModeId() {
			int result = client.Uw();
			return result;
		}
		/// <summary>
		/// 0, the constructor's setting, is AUTOMATIC; only 0 to 2 are valid.
		/// </summary>
		public virtual string GetHandlingModeName() {
			int id;
			string result;
			try {
				id = this.GetHandlingModeId();
				switch (id) {
					case 0:
						result = "AUTOMATIC";
						break;
					case 1:
						result = "PLATFORM";
						break;
					case 2:
						result = "INTERNAL";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetHandlingModeId(int value) {
			try {
				client.su(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "platform" sets 1; unknown names raise ClientException.
		/// </summary>
		public virtual void SetHandlingModeName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "AUTOMATIC":
						this.SetHandlingModeId(0);
						break;
					case "PLATFORM":
						this.SetHandlingModeId(1);
						break;
					case "INTERNAL":
						this.SetHandlingModeId(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The private key store members below dereference UM() without a null check.
		/// </summary>
		public virtual bool IsPrivateKeyStoreAbsent() {
			try {
				return client.UM() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreName() {
			string result = client.UM().dWW();
			return result;
		}
		public virtual byte[] GetPrivateKeyStoreData() {
			byte[] result = client.UM().ddu();
			return result;
		}
		/// <summary>
		/// Cloned before reaching K.
		/// </summary>
		public virtual void SetPrivateKeyStoreData(byte[] value) {
			try {
				client.UM().K((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives ByteConverter.BQ applied to the array, offset and length.
		/// </summary>
		public virtual void SetPrivateKeyStoreDataSegment(byte[] value, int offset, int length) {
			try {
				client.UM().K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// K receives ByteConverter.sQ(value).
		/// </summary>
		public virtual void SetPrivateKeyStoreDataText(string value) {
			try {
				client.UM().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreAlias() {
			string result = client.UM().dWi();
			return result;
		}
		public virtual string GetPrivateKeyStorePassword() {
			string result = client.UM().dWm();
			return result;
		}
		public virtual void SetPrivateKeyStorePassword(string value) {
			try {
				client.UM().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreComment() {
			string result = client.UM().dih();
			return result;
		}
		public virtual string GetPrivateKeyStoreAuthority() {
			string result = client.UM().dik();
			return result;
		}
		public virtual string GetPrivateKeyStoreFingerprint() {
			string result = client.UM().diR();
			return result;
		}
		public virtual string GetPrivateKeyStoreIssuer() {
			string result = client.UM().dWR();
			return result;
		}
		public virtual string GetPrivateKeyStoreSubjectKey() {
			string result = client.UM().dWB();
			return result;
		}
		public virtual bool IsPrivateKeyStoreLocked() {
			bool result = client.UM().dWS();
			return result;
		}
		public virtual string GetPrivateKeyStoreLocation() {
			string result = client.UM().dWl();
			return result;
		}
		public virtual string GetPrivateKeyStoreUsage() {
			string result = client.UM().dWN();
			return result;
		}
		public virtual string GetPrivateKeyStoreAlgorithm() {
			string result = client.UM().dWx();
			return result;
		}
		public virtual void SetPrivateKeyStoreAlgorithm(string value) {
			try {
				client.UM().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetPrivateKeyStoreSize() {
			int result = client.UM().dWY();
			return result;
		}
		public virtual string GetPrivateKeyStoreFormat() {
			string result = client.UM().dWa();
			return result;
		}
		public virtual string GetPrivateKeyStoreEncoding() {
			string result = client.UM().dWF();
			return result;
		}
		public virtual byte[] GetPrivateKeyStorePayload() {
			byte[] result = client.UM().ddS();
			return result;
		}
		/// <summary>
		/// Cloned before reaching H.
		/// </summary>
		public virtual void SetPrivateKeyStorePayload(byte[] value) {
			try {
				client.UM().H((value != null) ? (byte[]) value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetPrivateKeyStorePayloadSegment(byte[] value, int offset, int length) {
			try {
				client.UM().H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetPrivateKeyStorePayloadText(string value) {
			try {
				client.UM().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreContainer() {
			string result = client.UM().ddB();
			return result;
		}
		public virtual void SetPrivateKeyStoreContainer(string value) {
			try {
				client.UM().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetPrivateKeyStoreKindId() {
			int result = client.UM().ddN();
			return result;
		}
		/// <summary>
		/// Third copy of the store kind table; keep it in step with the other two.
		/// </summary>
		public virtual string GetPrivateKeyStoreKindName() {
			int id;
			string result;
			try {
				id = this.GetPrivateKeyStoreKindId();
				switch (id) {
					case 0:
						result = "USER";
						break;
					case 1:
						result = "MACHINE";
						break;
					case 2:
						result = "PFXFILE";
						break;
					case 3:
						result = "PFXBLOB";
						break;
					case 4:
						result = "JKSFILE";
						break;
					case 5:
						result = "JKSBLOB";
						break;
					case 6:
						result = "PEMKEY_FILE";
						break;
					case 7:
						result = "PEMKEY_BLOB";
						break;
					case 8:
						result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						result = "P7BFILE";
						break;
					case 12:
						result = "P7BBLOB";
						break;
					case 13:
						result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						result = "PPKFILE";
						break;
					case 15:
						result = "PPKBLOB";
						break;
					case 16:
						result = "XMLFILE";
						break;
					case 17:
						result = "XMLBLOB";
						break;
					case 18:
						result = "JWKFILE";
						break;
					case 19:
						result = "JWKBLOB";
						break;
					case 20:
						result = "SECURITY_KEY";
						break;
					case 21:
						result = "BCFKSFILE";
						break;
					case 22:
						result = "BCFKSBLOB";
						break;
					case 23:
						result = "PKCS11";
						break;
					case 99:
						result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + id + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetPrivateKeyStoreKindId(int value) {
			try {
				client.UM().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Writes through UM().n once the name is found in the table.
		/// </summary>
		public virtual void SetPrivateKeyStoreKindName(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						this.SetPrivateKeyStoreKindId(0);
						break;
					case "MACHINE":
						this.SetPrivateKeyStoreKindId(1);
						break;
					case "PFXFILE":
						this.SetPrivateKeyStoreKindId(2);
						break;
					case "PFXBLOB":
						this.SetPrivateKeyStoreKindId(3);
						break;
					case "JKSFILE":
						this.SetPrivateKeyStoreKindId(4);
						break;
					case "JKSBLOB":
						this.SetPrivateKeyStoreKindId(5);
						break;
					case "PEMKEY_FILE":
						this.SetPrivateKeyStoreKindId(6);
						break;
					case "PEMKEY_BLOB":
						this.SetPrivateKeyStoreKindId(7);
						break;
					case "PUBLIC_KEY_FILE":
						this.SetPrivateKeyStoreKindId(8);
						break;
					case "PUBLIC_KEY_BLOB":
						this.SetPrivateKeyStoreKindId(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.SetPrivateKeyStoreKindId(10);
						break;
					case "P7BFILE":
						this.SetPrivateKeyStoreKindId(11);
						break;
					case "P7BBLOB":
						this.SetPrivateKeyStoreKindId(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.SetPrivateKeyStoreKindId(13);
						break;
					case "PPKFILE":
						this.SetPrivateKeyStoreKindId(14);
						break;
					case "PPKBLOB":
						this.SetPrivateKeyStoreKindId(15);
						break;
					case "XMLFILE":
						this.SetPrivateKeyStoreKindId(16);
						break;
					case "XMLBLOB":
						this.SetPrivateKeyStoreKindId(17);
						break;
					case "JWKFILE":
						this.SetPrivateKeyStoreKindId(18);
						break;
					case "JWKBLOB":
						this.SetPrivateKeyStoreKindId(19);
						break;
					case "SECURITY_KEY":
						this.SetPrivateKeyStoreKindId(20);
						break;
					case "BCFKSFILE":
						this.SetPrivateKeyStoreKindId(21);
						break;
					case "BCFKSBLOB":
						this.SetPrivateKeyStoreKindId(22);
						break;
					case "PKCS11":
						this.SetPrivateKeyStoreKindId(23);
						break;
					case "AUTO":
						this.SetPrivateKeyStoreKindId(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreSource() {
			string result = client.UM().dWh();
			return result;
		}
		public virtual void SetPrivateKeyStoreSource(string value) {
			try {
				client.UM().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreUri() {
			string result = client.UM().dda();
			return result;
		}
		public virtual string GetPrivateKeyStoreHost() {
			string result = client.UM().dWo();
			return result;
		}
		public virtual string GetPrivateKeyStoreLabel() {
			string result = client.UM().dWp();
			return result;
		}
		public virtual string GetPrivateKeyStoreFlags() {
			string result = client.UM().dWv();
			return result;
		}
		public virtual string GetPrivateKeyStoreVersion() {
			string result = client.UM().dWz();
			return result;
		}
		public virtual void SetPrivateKeyStoreLabel(string value) {
			try {
				client.UM().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetPrivateKeyStoreCount() {
			int result = client.UM().dim();
			return result;
		}
		public virtual void SetPrivateKeyStoreCount(int value) {
			try {
				client.UM().nV(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPrivateKeyStoreTag() {
			string result = client.UM().did();
			return result;
		}
		/// <summary>
		/// A long read through the BlobClientCore view with zB; the setter writes with q.
		/// </summary>
		public virtual long GetTimeoutTicks() {
			long result = ((BlobClientCore) client).zB();
			return result;
		}
		public virtual void SetTimeoutTicks(long value) {
			try {
				client.q(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Starts at 60 from the constructor unless changed.
		/// </summary>
		public virtual int GetBufferSize() {
			int result = client.pd();
			return result;
		}
		public virtual void SetBufferSize(int value) {
			try {
				client.ddE(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the client's UseHttps value, which SetBufferingEnabled writes.
		/// </summary>
		public virtual bool IsBufferingEnabled() {
			bool result = client.UseHttps();
			return result;
		}
		public virtual void SetBufferingEnabled(bool value) {
			try {
				client.UseHttps(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Its whole effect is AbortCopy(first, second) on the client.
		/// </summary>
		public virtual void AddKeyValue(string first, string second) {
			try {
				client.AbortCopy(first, second);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls AddMetadata with the two strings.
		/// </summary>
		public virtual void AddKeyAlias(string first, string second) {
			try {
				client.AddMetadata(first, second);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls AddSasParam with the two strings.
		/// </summary>
		public virtual void AddKeyLink(string first, string second) {
			try {
				client.AddSasParam(first, second);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Path, start and end go unchanged to ClearRange.
		/// </summary>
		public virtual void SetReadRange(string path, long start, long end) {
			try {
				client.ClearRange(path, start, end);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string from ddB(value), a one-argument call distinct from the no-argument
		/// ddB on the store objects.
		/// </summary>
		public virtual string ReadTextValue(string value) {
			try {
				return client.ddB(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string that CopyFile gives for the three arguments.
		/// </summary>
		public virtual string FormatText(string first, string second, string third) {
			try {
				return client.CopyFile(first, second, third);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string from CreateFile(path, size).
		/// </summary>
		public virtual string FormatLongText(string path, long size) {
			try {
				return client.CreateFile(path, size);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string from CreateDirectory(value).
		/// </summary>
		public virtual string ResolveText(string value) {
			try {
				return client.CreateDirectory(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls CreateShare with no arguments.
		/// </summary>
		public virtual void ClearBuffer() {
			try {
				client.CreateShare();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The value goes to DeleteFile; nothing is returned.
		/// </summary>
		public virtual void SetBufferName(string value) {
			try {
				client.DeleteFile(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The value goes to DeleteDirectory.
		/// </summary>
		public virtual void SetBufferAlias(string value) {
			try {
				client.DeleteDirectory(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls DeleteShare with no arguments.
		/// </summary>
		public virtual void FlushBuffer() {
			try {
				client.DeleteShare();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The value goes to DownloadFile; this method returns no data itself.
		/// </summary>
		public virtual void OpenBuffer(string value) {
			try {
				client.DownloadFile(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls GetFileProperties with value and discards any return.
		/// </summary>
		public virtual void OpenBufferAlternate(string value) {
			try {
				client.GetFileProperties(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls GetDirectoryProperties with value.
		/// </summary>
		public virtual void CloseBuffer(string value) {
			try {
				client.GetDirectoryProperties(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string from GetSharedAccessSignature with the four arguments in order.
		/// </summary>
		public virtual string BuildText(string first, string second, string third, string fourth) {
			try {
				return client.GetSharedAccessSignature(first, second, third, fourth);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls ListFileRanges with value; no result is returned from this method.
		/// </summary>
		public virtual void ReleaseBuffer(string value) {
			try {
				client.ListFileRanges(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls GetShareStats with no arguments.
		/// </summary>
		public virtual void DrainBuffer() {
			try {
				client.GetShareStats();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls pi() with no arguments.
		/// </summary>
		public virtual void PauseBuffer() {
			try {
				client.pi();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls ListDirectory with value.
		/// </summary>
		public virtual void ResetBuffer(string value) {
			try {
				client.ListDirectory(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls ListShares with no arguments.
		/// </summary>
		public virtual void ClearAllBuffers() {
			try {
				client.ListShares();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Path and offset go to WriteRangeAtOffset.
		/// </summary>
		public virtual void SeekBuffer(string path, long offset) {
			try {
				client.WriteRangeAtOffset(path, offset);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls the client's Reset, which is not the wR(ResetRequest) call ApplyDefaultOptions
		/// makes.
		/// </summary>
		public virtual void ProcessBuffer() {
			try {
				client.Reset();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Path and size go to ResizeFile.
		/// </summary>
		public virtual void RewindBuffer(string path, long size) {
			try {
				client.ResizeFile(path, size);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The stream must be a NativeStream; any other Stream throws InvalidCastException, which
		/// is not converted.
		/// </summary>
		public virtual void WriteStream(Stream value) {
			try {
				client.Z((NativeStream) value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The int goes to SetShareQuota.
		/// </summary>
		public virtual void SkipBytes(int value) {
			try {
				client.SetShareQuota(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Like WriteStream, it casts to NativeStream but passes it to jl.
		/// </summary>
		public virtual void ReadStream(Stream value) {
			try {
				client.jl((NativeStream) value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Name and int go to SetMetadata.
		/// </summary>
		public virtual void SetNamedValue(string name, int value) {
			try {
				client.SetMetadata(name, value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the string from GetFileUri(value).
		/// </summary>
		public virtual string ExtractText(string value) {
			try {
				return client.GetFileUri(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each Notify method forwards its arguments to one owner member, and does nothing when no
		/// owner was given.
		/// </summary>
		public virtual void NotifyStatus(int status) {
			if (owner != null) {
				owner.D(status);
			}
		}
		public virtual void NotifyMessage(int code, string message) {
			if (owner != null) {
				owner.D(code, message);
			}
		}
		/// <summary>
		/// The flags array reaches the owner as the same reference, so writes by the owner are
		/// visible to the caller.
		/// </summary>
		public virtual void NotifyFlags(int first, int second, bool[] flags) {
			if (owner != null) {
				owner.D(first, second, flags);
			}
		}

		public virtual void NotifyPair(string first, string second) {
			if (owner != null) {
				owner.p(first, second);
			}
		}
		public virtual void NotifyTriple(int code, string first, string second) {
			if (owner != null) {
				owner.p(code, first, second);
			}
		}
		public virtual void NotifyRange(int code, long start, long end, int count) {
			if (owner != null) {
				owner.V(code, start, end, count);
			}
		}
		public virtual void NotifyDetailed(string first, string second, string third, int kind, string fourth, long size, string fifth) {
			if (owner != null) {
				owner.V(first, second, third, kind, fourth, size, fifth);
			}
		}
		public virtual void NotifyEntry(string first, string second, string third, int kind) {
			if (owner != null) {
				owner.n(first, second, third, kind);
			}
		}
		/// <summary>
		/// Data and flags are passed by reference, with no clone.
		/// </summary>
		public virtual void NotifyPayload(byte[] data, string first, string second, string third, bool[] flags) {
			if (owner != null) {
				owner.l(data, first, second, third, flags);
			}
		}
		public virtual void NotifyText(string text) {
			if (owner != null) {
				owner.p(text);
			}
		}
		public virtual void NotifyCode(int code) {
			if (owner != null) {
				owner.U(code);
			}
		}
		/// <summary>
		/// The data array is passed as is, together with the offset and length.
		/// </summary>
		public virtual void NotifyBlock(int code, long offset, int length, byte[] data) {
			if (owner != null) {
				owner.d(code, offset, length, data);
			}
		}
	}
}
