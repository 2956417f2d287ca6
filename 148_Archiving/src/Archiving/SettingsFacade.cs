/*
 * Wraps one ConfigEngine in a flat API of indexed item accessors, proxy and authorization-rule
 * properties, four key-store slots and session settings, plus notification methods that forward to
 * an optional EventSink6. The constructor creates the engine and seeds a fixed set of session
 * values through the same engine calls that the setters use. Plain getters return engine values
 * directly and let exceptions pass unchanged. Setters, adders, the HasNo* checks and the *Name
 * translators turn EdiException into a ClientException built from it. Integer codes and upper-case
 * names are translated in paired switch tables. Dispose releases the engine, after which members
 * that go through it throw.
 */
using System;
namespace Archiving
{
	/// <summary>
	/// Owns the engine as its main state: the constructor creates it and Dispose releases it.
	/// Nearly every member dereferences that field without a null check, so the instance is only
	/// usable between a successful construction and Dispose.
	/// </summary>
	internal class SettingsFacade : BaseConfig, ISecureClient, IDisposable
	{
		/// <summary>
		/// Chains to the sink overload with a null sink, so the Notify* methods on an instance
		/// built this way do nothing.
		/// </summary>
		public SettingsFacade()
			: this((EventSink6)null)
		{
		}
		/// <summary>
		/// Chains with a null owner, which the main constructor replaces with this instance when it
		/// creates the engine.
		/// </summary>
		public SettingsFacade(EventSink6 sink)
			: this(sink, (object)null)
		{
		}
		/// <summary>
		/// Null before the engine is built and again after Dispose. Getters have no try block, and
		/// setters catch only EdiException, so a null here reaches callers as
		/// NullReferenceException rather than ClientException.
		/// </summary>
		private ConfigEngine engine = null;
		/// <summary>
		/// Callback target for the Notify* methods. It is assigned only in the constructor and
		/// checked for null on each notification, so a sink that starts null stays null for the
		/// life of the object.
		/// </summary>
		private EventSink6 eventSink = null;
		public SettingsFacade(EventSink6 sink, object owner)
		{
			// The sink is stored before the engine is created, so it is already in place while
			// ConfigEngine's constructor runs with this instance as an argument.
			eventSink = sink;
			// The try covers both creating the engine and seeding it. An EdiException from any
			// step is swallowed and the seed calls after it are skipped. If ConfigEngine's
			// constructor itself threw, engine stays null. Exception types other than EdiException
			// are not caught and leave the constructor.
			try
			{
				// When no owner is given, this instance fills both arguments; for example, new
				// SettingsFacade(sink) passes (this, this) to ConfigEngine.
				engine = new ConfigEngine(this, owner == null ? this : owner);
				// These calls match the setters further down: OO is SetAuthType's call, q is
				// SetSessionTag's, e is SetSessionAddress's, b is SetSessionLabel's and dWv is
				// SetSessionTitle's. A fresh instance therefore reports auth type 0, which
				// GetAuthTypeName maps to BASIC.
				engine.OO(0);
				engine.q("");
				engine.e("");
				engine.b("");
				engine.dWv("");
				// M, A, su and ddE are the calls made by SetSessionLimit, SetSessionTimeout,
				// SetSessionDefaultKind and SetSessionRetryCount. They give starting values of 0,
				// -1, 0 (named AUTOMATIC) and 60 respectively.
				engine.M(0);
				// X and U are the calls used by SetSessionOwner and SetSessionNote. O below is
				// SetSessionSecret's call, V is SetStoreLabel's and dWp is SetSessionHint's.
				engine.X("");
				engine.U("");
				engine.A(-1);
				engine.O("");
				engine.V("");
				engine.su(0);
				engine.ddE(60);
				engine.dWp("");
			}
			catch (EdiException)
			{
			}
		}
		public void Dispose()
		{
			// Dispose can be called more than once: once engine is cleared, the check makes later
			// calls return without doing anything. Clearing the field releases this object's
			// reference to the engine.
			bool isDisposed = engine == null;
			if (!isDisposed)
			{
				engine.Dispose();
				engine = null;
			}
		}
		/// <summary>
		/// Returns the raw code from engine.bQ without any wrapping, so an engine exception reaches
		/// the caller unchanged. GetAuthTypeName is the translated view of the same value.
		/// </summary>
		public virtual int GetAuthType()
		{
			int value = engine.bQ();
			return value;
		}
		public virtual string GetAuthTypeName()
		{
			int value;
			string name;
			try
			{
				// GetAuthType is virtual, so an override's value is what gets translated here. An
				// EdiException it raises is also converted by the catch below.
				value = GetAuthType();
				int kind = value;
				// Codes 0 to 6 have names; any other code raises EdiException, which the catch
				// turns into ClientException. Example: code 4 returns NTLM and code 6 returns
				// OAUTH.
				switch (kind)
				{
				case 0:
					name = "BASIC";
					break;
				case 1:
					name = "DIGEST";
					break;
				case 2:
					name = "PROPRIETARY";
					break;
				case 3:
					name = "NONE";
					break;
				case 4:
					name = "NTLM";
					break;
				case 5:
					name = "NEGOTIATE";
					break;
				case 6:
					name = "OAUTH";
					break;
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
				return name;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthType(int value)
		{
			try
			{
				// The code goes straight to engine.OO with no range check in this method. The
				// name-based setter below only produces the seven codes 0 to 6.
				engine.OO(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthTypeName(string value)
		{
			try
			{
				// A null name is rejected before ToUpper could dereference it. The EdiException
				// raised here is caught just below and rethrown as ClientException.
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching is done on the upper-cased input, so "Digest" and "digest" both select
				// code 1, and "oauth" selects 6.
				switch (value.ToUpper())
				{
				case "BASIC":
					SetAuthType(0);
					break;
				case "DIGEST":
					SetAuthType(1);
					break;
				case "PROPRIETARY":
					SetAuthType(2);
					break;
				case "NONE":
					SetAuthType(3);
					break;
				case "NTLM":
					SetAuthType(4);
					break;
				case "NEGOTIATE":
					SetAuthType(5);
					break;
				case "OAUTH":
					SetAuthType(6);
					break;
				default:
					// The error message quotes the caller's original spelling, not the upper-cased
					// form that was compared.
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemTitle(int index)
		{
			// Title, description and name read the second, third and first values of the
			// ValueHolder2 at engine.V()[index]. The cast throws InvalidCastException if that
			// element is another type, and these getters do not catch engine errors.
			string value = ((ValueHolder2)engine.V()[index]).GetSecondValue();
			return value;
		}
		/// <summary>
		/// Setters for the V() list write the matching value slot and wrap EdiException. The index
		/// goes to the list unchanged, so the valid range is whatever that list accepts.
		/// </summary>
		public virtual void SetItemTitle(int index, string value)
		{
			try
			{
				((ValueHolder2)engine.V()[index]).SetSecondValue(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemDescription(int index)
		{
			string value = ((ValueHolder2)engine.V()[index]).GetThirdValue();
			return value;
		}
		public virtual void SetItemDescription(int index, string value)
		{
			try
			{
				((ValueHolder2)engine.V()[index]).SetThirdValue(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemName(int index)
		{
			// Name is the first value slot; SetItemName below writes the same slot through
			// SetFirstValue.
			string value = ((ValueHolder2)engine.V()[index]).GetFirstValue();
			return value;
		}
		public virtual void SetItemName(int index, string value)
		{
			try
			{
				((ValueHolder2)engine.V()[index]).SetFirstValue(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual byte[] GetItemBytes(int index)
		{
			// Item bytes come from the ValueItem at engine.n()[index], which is a different list
			// from the V() list behind the title, description and name accessors. The array from
			// j() is returned as is; this method makes no copy.
			byte[] value = ((ValueItem)engine.n()[index]).j();
			return value;
		}
		public virtual string GetItemDecodedText(int index)
		{
			try
			{
				// Decodes the bytes that GetItemBytes would return, passing engine.ov() as the
				// second argument to TextCodec2.n. Unlike the plain getters, an EdiException from
				// either call becomes ClientException.
				return TextCodec2.n(((ValueItem)engine.n()[index]).j(), engine.ov());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The array is cloned before it is stored, so later changes to the caller's array do not
		/// reach the item. Null is passed through as null.
		/// </summary>
		public virtual void SetItemBytes(int index, byte[] value)
		{
			try
			{
				((ValueItem)engine.n()[index]).n((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The range form hands data, offset and length to ByteConverter.BQ and stores its result.
		/// This method does no cloning of its own.
		/// </summary>
		public virtual void SetItemBytesRange(int index, byte[] data, int offset, int length)
		{
			try
			{
				((ValueItem)engine.n()[index]).n(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The text is converted by ByteConverter.sQ and stored through the same n(byte[]) call as
		/// the byte setters, so GetItemBytes afterwards returns the converted form.
		/// </summary>
		public virtual void SetItemEncodedText(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).n(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The remaining item accessors share one pattern. The getter calls a parameterless member
		/// of the ValueItem and the setter calls a different one-argument member; for example, the
		/// value is read with O() and written with c(string).
		/// </summary>
		public virtual string GetItemValue(int index)
		{
			string value = ((ValueItem)engine.n()[index]).O();
			return value;
		}
		public virtual void SetItemValue(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The key is read with I() and written with b(string), both on the item at
		/// engine.n()[index].
		/// </summary>
		public virtual string GetItemKey(int index)
		{
			string value = ((ValueItem)engine.n()[index]).I();
			return value;
		}
		public virtual void SetItemKey(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The enabled flag uses c() and s(bool). The value setter above calls c(string), so the
		/// argument list decides which member runs.
		/// </summary>
		public virtual bool IsItemEnabled(int index)
		{
			bool value = ((ValueItem)engine.n()[index]).c();
			return value;
		}
		public virtual void SetItemEnabled(int index, bool value)
		{
			try
			{
				((ValueItem)engine.n()[index]).s(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The path pairs r() with L(string), and the host below pairs w() with K(string).
		/// </summary>
		public virtual string GetItemPath(int index)
		{
			string value = ((ValueItem)engine.n()[index]).r();
			return value;
		}
		public virtual void SetItemPath(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).L(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemHost(int index)
		{
			string value = ((ValueItem)engine.n()[index]).w();
			return value;
		}
		public virtual void SetItemHost(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).K(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The item port is a string read through G() and written through w(string), unlike
		/// GetProxyPort, which returns an int.
		/// </summary>
		public virtual string GetItemPort(int index)
		{
			string value = ((ValueItem)engine.n()[index]).G();
			return value;
		}
		public virtual void SetItemPort(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).w(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The user pairs V() with e(string). On the ValueItem these are separate from the
		/// engine-level V() and e(string) used elsewhere in this class.
		/// </summary>
		public virtual string GetItemUser(int index)
		{
			string value = ((ValueItem)engine.n()[index]).V();
			return value;
		}
		public virtual void SetItemUser(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).e(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Password, domain and realm round-trip as plain strings through H/A, q/t and P/U
		/// respectively, with no conversion in this class.
		/// </summary>
		public virtual string GetItemPassword(int index)
		{
			string value = ((ValueItem)engine.n()[index]).H();
			return value;
		}
		public virtual void SetItemPassword(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).A(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemDomain(int index)
		{
			string value = ((ValueItem)engine.n()[index]).q();
			return value;
		}
		public virtual void SetItemDomain(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).t(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetItemRealm(int index)
		{
			string value = ((ValueItem)engine.n()[index]).P();
			return value;
		}
		public virtual void SetItemRealm(int index, string value)
		{
			try
			{
				((ValueItem)engine.n()[index]).U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionTag()
		{
			// The session tag is read with engine.U() but written with engine.q(string). U(string)
			// is a separate call used by SetSessionNote, so getter and setter letters do not pair
			// up.
			string value = engine.U();
			return value;
		}
		public virtual void SetSessionTag(string value)
		{
			try
			{
				engine.q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ResetState()
		{
			try
			{
				// A new ResetRequest is created for each call and handed to engine.wR; this class
				// keeps no reference to it.
				engine.wR(new ResetRequest());
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual bool HasNoProxyConfig()
		{
			bool result;
			try
			{
				// Returns true when engine.Uy() gives null. Check this before the proxy accessors,
				// which dereference Uy() directly and throw NullReferenceException when it is
				// null.
				result = (engine.Uy() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual bool GetProxyEnabled()
		{
			// Proxy accessors all go through engine.Uy(). Their setters wrap EdiException and
			// their getters do not.
			bool value = engine.Uy().M();
			return value;
		}
		public virtual void SetProxyEnabled(bool value)
		{
			try
			{
				engine.Uy().D(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetProxyType()
		{
			int value = engine.Uy().K();
			return value;
		}
		public virtual string GetProxyTypeName()
		{
			int value;
			string result;
			try
			{
				value = GetProxyType();
				int num = value;
				// Proxy codes are not contiguous: 0 is NONE, 1 to 3 are TUNNEL, SOCKS4 and SOCKS5,
				// and SOCKS4A is 10. Codes 4 to 9 therefore raise the invalid-value error.
				// Example: 10 returns SOCKS4A.
				if (num != 0)
				{
					switch (num)
					{
					case 1:
						result = "TUNNEL";
						return result;
					case 2:
						result = "SOCKS4";
						return result;
					case 3:
						result = "SOCKS5";
						return result;
					case 10:
						result = "SOCKS4A";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
				result = "NONE";
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetProxyType(int value)
		{
			try
			{
				// The integer goes to the K(int) overload on the proxy object; K() without
				// arguments is the getter used by GetProxyType.
				engine.Uy().K(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetProxyTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// An if-chain is used here instead of a switch, but matching is still
				// case-insensitive. SOCKS4A maps back to 10, so SetProxyTypeName("socks4a")
				// followed by GetProxyTypeName() returns SOCKS4A.
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "NONE")
					{
						SetProxyType(0);
						return;
					}
					if (text == "TUNNEL")
					{
						SetProxyType(1);
						return;
					}
					if (text == "SOCKS4")
					{
						SetProxyType(2);
						return;
					}
					if (text == "SOCKS5")
					{
						SetProxyType(3);
						return;
					}
					if (text == "SOCKS4A")
					{
						SetProxyType(10);
						return;
					}
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyHost()
		{
			// The proxy host is read with f() and written with n(string). The key-store objects
			// use the same letters for other members, so the receiver decides what is reached.
			string value = engine.Uy().f();
			return value;
		}
		public virtual void SetProxyHost(string value)
		{
			try
			{
				engine.Uy().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyUser()
		{
			// The proxy user pairs L() with G(string), and the proxy password below pairs b() with
			// I(string).
			string value = engine.Uy().L();
			return value;
		}
		public virtual void SetProxyUser(string value)
		{
			try
			{
				engine.Uy().G(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetProxyPort()
		{
			// The proxy port is an int read by t() and written by c(int); this class checks no
			// range.
			int value = engine.Uy().t();
			return value;
		}
		public virtual void SetProxyPort(int value)
		{
			try
			{
				engine.Uy().c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyPassword()
		{
			string value = engine.Uy().b();
			return value;
		}
		public virtual void SetProxyPassword(string value)
		{
			try
			{
				engine.Uy().I(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionAddress()
		{
			// The session address reads engine.H() and writes through the one-argument engine.e,
			// which the constructor also calls during seeding.
			string value = engine.H();
			return value;
		}
		public virtual void SetSessionAddress(string value)
		{
			try
			{
				engine.e(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionLabel()
		{
			// The session label reads engine.X() and writes engine.b(string). The owner below uses
			// X(string), the one-argument form of the same letter.
			string value = engine.X();
			return value;
		}
		public virtual void SetSessionLabel(string value)
		{
			try
			{
				engine.b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionTitle()
		{
			// The title reads vu() and writes dWv(string). dWv also appears without arguments on
			// the key-store objects, where it backs the *Note getters.
			string value = engine.vu();
			return value;
		}
		public virtual void SetSessionTitle(string value)
		{
			try
			{
				engine.dWv(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSessionLimit()
		{
			// The session limit is an int read through engine.K(). The constructor's M(0) gives it
			// a starting value of 0.
			int value = engine.K();
			return value;
		}
		public virtual void SetSessionLimit(int value)
		{
			try
			{
				engine.M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionOwner()
		{
			// The owner is read with w() and written with X(string); the note below is read with
			// O() and written with U(string).
			string value = engine.w();
			return value;
		}
		public virtual void SetSessionOwner(string value)
		{
			try
			{
				engine.X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionNote()
		{
			string value = engine.O();
			return value;
		}
		public virtual void SetSessionNote(string value)
		{
			try
			{
				engine.U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSessionTimeout()
		{
			// The timeout is read through engine.t(). The constructor's A(-1) gives it a starting
			// value of -1.
			int value = engine.t();
			return value;
		}
		public virtual void SetSessionTimeout(int value)
		{
			try
			{
				engine.A(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionSecret()
		{
			// The secret is read with engine.P() and written with O(string). The parameterless O()
			// is the note getter, so the two must not be swapped.
			string value = engine.P();
			return value;
		}
		public virtual void SetSessionSecret(string value)
		{
			try
			{
				engine.O(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddEmptyAuthRule()
		{
			try
			{
				// Rules are added by passing a new AuthorizationEntry to engine.jP. The three
				// adders differ only in which constructor arguments they fill: none; name and
				// kind; or name, kind, user and password.
				engine.jP(new AuthorizationEntry());
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAuthRule(string name, int kind)
		{
			try
			{
				engine.jP(new AuthorizationEntry(name, kind));
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddAuthRuleFull(string name, int kind, string user, string password)
		{
			try
			{
				engine.jP(new AuthorizationEntry(name, kind, user, password));
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual bool HasNoAuthRule()
		{
			bool result;
			try
			{
				// True when engine.bP() returns null. The auth-rule accessors below dereference
				// bP() without checking, so a null there gives NullReferenceException.
				result = (engine.bP() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual int GetAuthRuleKind()
		{
			int value = engine.bP().n();
			return value;
		}
		public virtual string GetAuthRuleKindName()
		{
			int value;
			string result;
			try
			{
				value = GetAuthRuleKind();
				// Rule kinds cover 0 to 5 with the same names as the auth-type table, but that
				// table's code 6 (OAUTH) has no entry here. A rule kind of 6 therefore throws the
				// invalid-value error.
				switch (value)
				{
				case 0:
					result = "BASIC";
					return result;
				case 1:
					result = "DIGEST";
					return result;
				case 2:
					result = "PROPRIETARY";
					return result;
				case 3:
					result = "NONE";
					return result;
				case 4:
					result = "NTLM";
					return result;
				case 5:
					result = "NEGOTIATE";
					return result;
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthRuleKind(int value)
		{
			try
			{
				engine.bP().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthRuleKindName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Accepts the six rule-kind names regardless of case. "OAUTH" falls to the default
				// and fails here, although SetAuthTypeName accepts it.
				switch (value.ToUpper())
				{
				case "BASIC":
					SetAuthRuleKind(0);
					break;
				case "DIGEST":
					SetAuthRuleKind(1);
					break;
				case "PROPRIETARY":
					SetAuthRuleKind(2);
					break;
				case "NONE":
					SetAuthRuleKind(3);
					break;
				case "NTLM":
					SetAuthRuleKind(4);
					break;
				case "NEGOTIATE":
					SetAuthRuleKind(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool GetAuthRuleEnabled()
		{
			// The enabled flag is read with w() and written with q(bool); the text below pairs X()
			// with K(string).
			bool value = engine.bP().w();
			return value;
		}
		public virtual void SetAuthRuleEnabled(bool value)
		{
			try
			{
				engine.bP().q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetAuthRuleText()
		{
			string value = engine.bP().X();
			return value;
		}
		public virtual void SetAuthRuleText(string value)
		{
			try
			{
				engine.bP().K(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetAuthRuleCount()
		{
			// The count is read with U() and written with s(int). SetAuthRuleKind uses U(int), so
			// the one-argument U is not this property's setter.
			int value = engine.bP().U();
			return value;
		}
		public virtual void SetAuthRuleCount(int value)
		{
			try
			{
				engine.bP().s(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetAuthRuleName()
		{
			// The rule name pairs K() with H(string); K(string) above is the text setter on the
			// same object.
			string value = engine.bP().K();
			return value;
		}
		public virtual void SetAuthRuleName(string value)
		{
			try
			{
				engine.bP().H(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetAuthRuleLevel()
		{
			int value = engine.bP().t();
			return value;
		}
		public virtual string GetAuthRuleLevelName()
		{
			int value;
			string result;
			try
			{
				value = GetAuthRuleLevel();
				// Levels map 0 to AUTOMATIC, 1 to ALWAYS, 2 to NEVER and 3 to TUNNEL. The word
				// TUNNEL is also proxy code 1, so the same name stands for different codes in the
				// two tables.
				switch (value)
				{
				case 0:
					result = "AUTOMATIC";
					return result;
				case 1:
					result = "ALWAYS";
					return result;
				case 2:
					result = "NEVER";
					return result;
				case 3:
					result = "TUNNEL";
					return result;
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthRuleLevel(int value)
		{
			try
			{
				engine.bP().M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthRuleLevelName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Same if-chain form as SetProxyTypeName. "TUNNEL" here sets level 3, while the
				// proxy setter turns it into 1.
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "AUTOMATIC")
					{
						SetAuthRuleLevel(0);
						return;
					}
					if (text == "ALWAYS")
					{
						SetAuthRuleLevel(1);
						return;
					}
					if (text == "NEVER")
					{
						SetAuthRuleLevel(2);
						return;
					}
					if (text == "TUNNEL")
					{
						SetAuthRuleLevel(3);
						return;
					}
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetAuthRuleDetail()
		{
			// The detail string pairs O() with b(string) on the rule object.
			string value = engine.bP().O();
			return value;
		}
		public virtual void SetAuthRuleDetail(string value)
		{
			try
			{
				engine.bP().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddEmptyCertificate()
		{
			try
			{
				// Primary certificates are added through engine.j(KeyMaterial). The KeyMaterial
				// overloads take string or byte[] forms of the key and store data; byte arrays are
				// cloned first and null stays null.
				engine.j(new KeyMaterial());
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddCertificateFromString(string encoded)
		{
			try
			{
				// The single string is passed to KeyMaterial unchanged; the bytes form below
				// clones its array first.
				engine.j(new KeyMaterial(encoded));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateFromBytes(byte[] encoded)
		{
			try
			{
				engine.j(new KeyMaterial((encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntry(int storeType, string store, string password, string subject)
		{
			try
			{
				// The four AddCertificateEntry overloads are told apart by parameter types: (int,
				// string, string, string), (int, string, string, byte[]), (int, byte[], string,
				// string) and (int, byte[], string, byte[]). A bare null in the second position
				// makes a call ambiguous at compile time.
				engine.j(new KeyMaterial(storeType, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntryFull(int storeType, string publicKey, string store, string password, string subject)
		{
			try
			{
				// The Full variants take a fifth argument and exist in string and byte[] forms for
				// the second parameter.
				engine.j(new KeyMaterial(storeType, publicKey, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntry(int storeType, string publicKey, string store, byte[] encoded)
		{
			try
			{
				engine.j(new KeyMaterial(storeType, publicKey, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntry(int storeType, byte[] storeData, string password, string subject)
		{
			try
			{
				engine.j(new KeyMaterial(storeType, (storeData != null) ? ((byte[])storeData.Clone()) : null, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntryFull(int storeType, byte[] publicKey, string store, string password, string subject)
		{
			try
			{
				engine.j(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddCertificateEntry(int storeType, byte[] publicKey, string store, byte[] encoded)
		{
			try
			{
				// Both arrays are cloned independently, so the KeyMaterial holds neither of the
				// caller's arrays.
				engine.j(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasNoKeyStore()
		{
			bool result;
			try
			{
				// True when engine.f() is null. The primary key-store accessors below dereference
				// f() directly.
				result = (engine.f() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual string GetKeyStoreName()
		{
			// Four key-store slots are reached through engine.f(), pu(), UJ() and UM(). Each
			// slot's accessors call the same member names (dWW, ddu, K, dWi and so on), so the
			// groups behave alike apart from which object they reach.
			string value = engine.f().dWW();
			return value;
		}
		public virtual byte[] GetKeyStoreData()
		{
			// The data array is returned as the store object gives it. Only the setters clone.
			byte[] value = engine.f().ddu();
			return value;
		}
		public virtual void SetKeyStoreData(byte[] value)
		{
			try
			{
				// K receives a cloned array here, a BQ slice in the range form or the sQ
				// conversion of a string in the text form.
				engine.f().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreDataRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.f().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreText(string value)
		{
			try
			{
				engine.f().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStorePassword()
		{
			// Password, alias and the path, provider, format and location values come straight
			// from f() without wrapping.
			string value = engine.f().dWi();
			return value;
		}
		public virtual string GetKeyStoreAlias()
		{
			string value = engine.f().dWm();
			return value;
		}
		public virtual void SetKeyStoreAlias(string value)
		{
			try
			{
				engine.f().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreCertPath()
		{
			string value = engine.f().dih();
			return value;
		}
		public virtual string GetKeyStoreKeyPath()
		{
			string value = engine.f().dik();
			return value;
		}
		public virtual string GetKeyStoreProvider()
		{
			string value = engine.f().diR();
			return value;
		}
		public virtual string GetKeyStoreFormat()
		{
			string value = engine.f().dWR();
			return value;
		}
		public virtual string GetKeyStoreLocation()
		{
			string value = engine.f().dWB();
			return value;
		}
		public virtual bool GetKeyStoreExists()
		{
			// The exists flag is a bool read through dWS(); it is not wrapped, so it throws
			// NullReferenceException when f() is null.
			bool value = engine.f().dWS();
			return value;
		}
		public virtual string GetKeyStoreSubject()
		{
			string value = engine.f().dWl();
			return value;
		}
		public virtual string GetKeyStoreIssuer()
		{
			string value = engine.f().dWN();
			return value;
		}
		public virtual string GetKeyStoreSerial()
		{
			string value = engine.f().dWx();
			return value;
		}
		public virtual void SetKeyStoreSerial(string value)
		{
			try
			{
				// The serial is written with j(string) and read with dWx(). The version below is
				// an int read through dWY().
				engine.f().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreVersion()
		{
			int value = engine.f().dWY();
			return value;
		}
		public virtual string GetKeyStoreKeyName()
		{
			string value = engine.f().dWa();
			return value;
		}
		public virtual string GetKeyStoreTag()
		{
			string value = engine.f().dWF();
			return value;
		}
		public virtual byte[] GetKeyStoreBlob()
		{
			// Blob accessors use H(byte[]) and ddS() instead of K and ddu. The three setters
			// mirror the data setters: cloned array, BQ range and sQ text.
			byte[] value = engine.f().ddS();
			return value;
		}
		public virtual void SetKeyStoreBlob(byte[] value)
		{
			try
			{
				engine.f().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.f().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreBlobText(string value)
		{
			try
			{
				engine.f().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreSecret()
		{
			string value = engine.f().ddB();
			return value;
		}
		public virtual void SetKeyStoreSecret(string value)
		{
			try
			{
				// The secret is written with X(string) and read with ddB().
				engine.f().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreType()
		{
			int value = engine.f().ddN();
			return value;
		}
		public virtual string GetKeyStoreTypeName()
		{
			int value;
			string result;
			try
			{
				value = GetKeyStoreType();
				int num = value;
				// Store types run from 0 to 23, plus 99 for AUTO. The default branch checks 99
				// before throwing, so codes 24 to 98 and anything else fail. Example: 23 returns
				// PKCS11.
				switch (num)
				{
				case 0:
					result = "USER";
					return result;
				case 1:
					result = "MACHINE";
					return result;
				case 2:
					result = "PFXFILE";
					return result;
				case 3:
					result = "PFXBLOB";
					return result;
				case 4:
					result = "JKSFILE";
					return result;
				case 5:
					result = "JKSBLOB";
					return result;
				case 6:
					result = "PEMKEY_FILE";
					return result;
				case 7:
					result = "PEMKEY_BLOB";
					return result;
				case 8:
					result = "PUBLIC_KEY_FILE";
					return result;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					return result;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					return result;
				case 11:
					result = "P7BFILE";
					return result;
				case 12:
					result = "P7BBLOB";
					return result;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					return result;
				case 14:
					result = "PPKFILE";
					return result;
				case 15:
					result = "PPKBLOB";
					return result;
				case 16:
					result = "XMLFILE";
					return result;
				case 17:
					result = "XMLBLOB";
					return result;
				case 18:
					result = "JWKFILE";
					return result;
				case 19:
					result = "JWKBLOB";
					return result;
				case 20:
					result = "SECURITY_KEY";
					return result;
				case 21:
					result = "BCFKSFILE";
					return result;
				case 22:
					result = "BCFKSBLOB";
					return result;
				case 23:
					result = "PKCS11";
					return result;
				default:
					if (num == 99)
					{
						result = "AUTO";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreType(int value)
		{
			try
			{
				// The code goes to n(int) on f() with no range check here. The name setter below
				// produces only 0 to 23 and 99.
				engine.f().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Inverse of the table above. For example, "pfxfile" upper-cases to PFXFILE and
				// sets 2, and "auto" sets 99.
				switch (value.ToUpper())
				{
				case "USER":
					SetKeyStoreType(0);
					break;
				case "MACHINE":
					SetKeyStoreType(1);
					break;
				case "PFXFILE":
					SetKeyStoreType(2);
					break;
				case "PFXBLOB":
					SetKeyStoreType(3);
					break;
				case "JKSFILE":
					SetKeyStoreType(4);
					break;
				case "JKSBLOB":
					SetKeyStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetKeyStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetKeyStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetKeyStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetKeyStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetKeyStoreType(10);
					break;
				case "P7BFILE":
					SetKeyStoreType(11);
					break;
				case "P7BBLOB":
					SetKeyStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetKeyStoreType(13);
					break;
				case "PPKFILE":
					SetKeyStoreType(14);
					break;
				case "PPKBLOB":
					SetKeyStoreType(15);
					break;
				case "XMLFILE":
					SetKeyStoreType(16);
					break;
				case "XMLBLOB":
					SetKeyStoreType(17);
					break;
				case "JWKFILE":
					SetKeyStoreType(18);
					break;
				case "JWKBLOB":
					SetKeyStoreType(19);
					break;
				case "SECURITY_KEY":
					SetKeyStoreType(20);
					break;
				case "BCFKSFILE":
					SetKeyStoreType(21);
					break;
				case "BCFKSBLOB":
					SetKeyStoreType(22);
					break;
				case "PKCS11":
					SetKeyStoreType(23);
					break;
				case "AUTO":
					SetKeyStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreOwner()
		{
			// The owner pairs dWh() with U(string). Usage, scope, title, note and limit below are
			// read-only here except the title, which is written with b(string).
			string value = engine.f().dWh();
			return value;
		}
		public virtual void SetKeyStoreOwner(string value)
		{
			try
			{
				engine.f().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreUsage()
		{
			string value = engine.f().dda();
			return value;
		}
		public virtual string GetKeyStoreScope()
		{
			string value = engine.f().dWo();
			return value;
		}
		public virtual string GetKeyStoreTitle()
		{
			string value = engine.f().dWp();
			return value;
		}
		public virtual string GetKeyStoreNote()
		{
			string value = engine.f().dWv();
			return value;
		}
		public virtual string GetKeyStoreLimit()
		{
			string value = engine.f().dWz();
			return value;
		}
		public virtual void SetKeyStoreTitle(string value)
		{
			try
			{
				engine.f().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreCount()
		{
			// The count is an int read by dim() and written by nV(int).
			int value = engine.f().dim();
			return value;
		}
		public virtual void SetKeyStoreCount(int value)
		{
			try
			{
				engine.f().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreMode()
		{
			string value = engine.f().did();
			return value;
		}
		public virtual string GetStoreLabel()
		{
			// The store label lives on the engine itself, not on f(); the constructor seeds it
			// through V(string). engine.V() without arguments is the list used by the item title
			// accessors.
			string value = engine.y();
			return value;
		}
		public virtual void SetStoreLabel(string value)
		{
			try
			{
				engine.V(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddEmptyKeyRecord()
		{
			try
			{
				// Key records go to engine.ddY, which is a different call from the certificate
				// adders' j. They use the same KeyMaterial overloads and clone byte arrays the
				// same way.
				engine.ddY(new KeyMaterial());
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddKeyRecordFromString(string encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial(encoded));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecordFromBytes(byte[] encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial((encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecord(int storeType, string store, string password, string subject)
		{
			try
			{
				// The AddKeyRecord overloads follow the same parameter-type scheme as
				// AddCertificateEntry, so a bare null in the second position is ambiguous here as
				// well.
				engine.ddY(new KeyMaterial(storeType, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecordFull(int storeType, string publicKey, string store, string password, string subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType, publicKey, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecord(int storeType, string publicKey, string store, byte[] encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType, publicKey, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecord(int storeType, byte[] storeData, string password, string subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType, (storeData != null) ? ((byte[])storeData.Clone()) : null, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecordFull(int storeType, byte[] publicKey, string store, string password, string subject)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddKeyRecord(int storeType, byte[] publicKey, string store, byte[] encoded)
		{
			try
			{
				engine.ddY(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasNoSecondaryStore()
		{
			bool result;
			try
			{
				// True when engine.pu() is null. The secondary accessors dereference pu() without
				// a check.
				result = (engine.pu() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual string GetSecondaryName()
		{
			// The secondary group repeats the primary key-store accessors against engine.pu().
			// Member names match one for one; for example, GetSecondarySerial calls dWx() just as
			// GetKeyStoreSerial does.
			string value = engine.pu().dWW();
			return value;
		}
		public virtual byte[] GetSecondaryData()
		{
			byte[] value = engine.pu().ddu();
			return value;
		}
		public virtual void SetSecondaryData(byte[] value)
		{
			try
			{
				// Same cloning rule as SetKeyStoreData: a copy is stored, and null passes through.
				engine.pu().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryDataRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.pu().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryText(string value)
		{
			try
			{
				engine.pu().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryPassword()
		{
			string value = engine.pu().dWi();
			return value;
		}
		public virtual string GetSecondaryAlias()
		{
			string value = engine.pu().dWm();
			return value;
		}
		public virtual void SetSecondaryAlias(string value)
		{
			try
			{
				engine.pu().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryCertPath()
		{
			string value = engine.pu().dih();
			return value;
		}
		public virtual string GetSecondaryKeyPath()
		{
			string value = engine.pu().dik();
			return value;
		}
		public virtual string GetSecondaryProvider()
		{
			string value = engine.pu().diR();
			return value;
		}
		public virtual string GetSecondaryFormat()
		{
			string value = engine.pu().dWR();
			return value;
		}
		public virtual string GetSecondaryLocation()
		{
			string value = engine.pu().dWB();
			return value;
		}
		public virtual bool GetSecondaryExists()
		{
			bool value = engine.pu().dWS();
			return value;
		}
		public virtual string GetSecondarySubject()
		{
			string value = engine.pu().dWl();
			return value;
		}
		public virtual string GetSecondaryIssuer()
		{
			string value = engine.pu().dWN();
			return value;
		}
		public virtual string GetSecondarySerial()
		{
			string value = engine.pu().dWx();
			return value;
		}
		public virtual void SetSecondarySerial(string value)
		{
			try
			{
				engine.pu().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryVersion()
		{
			int value = engine.pu().dWY();
			return value;
		}
		public virtual string GetSecondaryKeyName()
		{
			string value = engine.pu().dWa();
			return value;
		}
		public virtual string GetSecondaryTag()
		{
			string value = engine.pu().dWF();
			return value;
		}
		public virtual byte[] GetSecondaryBlob()
		{
			byte[] value = engine.pu().ddS();
			return value;
		}
		public virtual void SetSecondaryBlob(byte[] value)
		{
			try
			{
				engine.pu().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.pu().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryBlobText(string value)
		{
			try
			{
				engine.pu().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondarySecret()
		{
			string value = engine.pu().ddB();
			return value;
		}
		public virtual void SetSecondarySecret(string value)
		{
			try
			{
				engine.pu().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryType()
		{
			int value = engine.pu().ddN();
			return value;
		}
		public virtual string GetSecondaryTypeName()
		{
			int value;
			string result;
			try
			{
				value = GetSecondaryType();
				int num = value;
				// Same code table as GetKeyStoreTypeName, applied to the value read from pu().
				switch (num)
				{
				case 0:
					result = "USER";
					return result;
				case 1:
					result = "MACHINE";
					return result;
				case 2:
					result = "PFXFILE";
					return result;
				case 3:
					result = "PFXBLOB";
					return result;
				case 4:
					result = "JKSFILE";
					return result;
				case 5:
					result = "JKSBLOB";
					return result;
				case 6:
					result = "PEMKEY_FILE";
					return result;
				case 7:
					result = "PEMKEY_BLOB";
					return result;
				case 8:
					result = "PUBLIC_KEY_FILE";
					return result;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					return result;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					return result;
				case 11:
					result = "P7BFILE";
					return result;
				case 12:
					result = "P7BBLOB";
					return result;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					return result;
				case 14:
					result = "PPKFILE";
					return result;
				case 15:
					result = "PPKBLOB";
					return result;
				case 16:
					result = "XMLFILE";
					return result;
				case 17:
					result = "XMLBLOB";
					return result;
				case 18:
					result = "JWKFILE";
					return result;
				case 19:
					result = "JWKBLOB";
					return result;
				case 20:
					result = "SECURITY_KEY";
					return result;
				case 21:
					result = "BCFKSFILE";
					return result;
				case 22:
					result = "BCFKSBLOB";
					return result;
				case 23:
					result = "PKCS11";
					return result;
				default:
					if (num == 99)
					{
						result = "AUTO";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryType(int value)
		{
			try
			{
				engine.pu().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Same name table as SetKeyStoreTypeName. Each case ends in SetSecondaryType, so
				// the code is stored on pu().
				switch (value.ToUpper())
				{
				case "USER":
					SetSecondaryType(0);
					break;
				case "MACHINE":
					SetSecondaryType(1);
					break;
				case "PFXFILE":
					SetSecondaryType(2);
					break;
				case "PFXBLOB":
					SetSecondaryType(3);
					break;
				case "JKSFILE":
					SetSecondaryType(4);
					break;
				case "JKSBLOB":
					SetSecondaryType(5);
					break;
				case "PEMKEY_FILE":
					SetSecondaryType(6);
					break;
				case "PEMKEY_BLOB":
					SetSecondaryType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSecondaryType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSecondaryType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSecondaryType(10);
					break;
				case "P7BFILE":
					SetSecondaryType(11);
					break;
				case "P7BBLOB":
					SetSecondaryType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSecondaryType(13);
					break;
				case "PPKFILE":
					SetSecondaryType(14);
					break;
				case "PPKBLOB":
					SetSecondaryType(15);
					break;
				case "XMLFILE":
					SetSecondaryType(16);
					break;
				case "XMLBLOB":
					SetSecondaryType(17);
					break;
				case "JWKFILE":
					SetSecondaryType(18);
					break;
				case "JWKBLOB":
					SetSecondaryType(19);
					break;
				case "SECURITY_KEY":
					SetSecondaryType(20);
					break;
				case "BCFKSFILE":
					SetSecondaryType(21);
					break;
				case "BCFKSBLOB":
					SetSecondaryType(22);
					break;
				case "PKCS11":
					SetSecondaryType(23);
					break;
				case "AUTO":
					SetSecondaryType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryOwner()
		{
			string value = engine.pu().dWh();
			return value;
		}
		public virtual void SetSecondaryOwner(string value)
		{
			try
			{
				engine.pu().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryUsage()
		{
			string value = engine.pu().dda();
			return value;
		}
		public virtual string GetSecondaryScope()
		{
			string value = engine.pu().dWo();
			return value;
		}
		public virtual string GetSecondaryTitle()
		{
			string value = engine.pu().dWp();
			return value;
		}
		public virtual string GetSecondaryNote()
		{
			string value = engine.pu().dWv();
			return value;
		}
		public virtual string GetSecondaryLimit()
		{
			string value = engine.pu().dWz();
			return value;
		}
		public virtual void SetSecondaryTitle(string value)
		{
			try
			{
				engine.pu().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryCount()
		{
			int value = engine.pu().dim();
			return value;
		}
		public virtual void SetSecondaryCount(int value)
		{
			try
			{
				engine.pu().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryMode()
		{
			string value = engine.pu().did();
			return value;
		}
		public virtual void AddEmptySecondaryCertificate()
		{
			try
			{
				// Secondary certificates are added through engine.sQ with the same KeyMaterial
				// overloads as the primary adders. ByteConverter.sQ, used by the text setters, is
				// a member of another type.
				engine.sQ(new KeyMaterial());
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void AddSecondaryCertificateFromString(string encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial(encoded));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateFromBytes(byte[] encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial((encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntry(int storeType, string store, string password, string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntryFull(int storeType, string publicKey, string store, string password, string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, publicKey, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntry(int storeType, string publicKey, string store, byte[] encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, publicKey, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntry(int storeType, byte[] storeData, string password, string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, (storeData != null) ? ((byte[])storeData.Clone()) : null, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntryFull(int storeType, byte[] publicKey, string store, string password, string subject)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AddSecondaryCertificateEntry(int storeType, byte[] publicKey, string store, byte[] encoded)
		{
			try
			{
				engine.sQ(new KeyMaterial(storeType, (publicKey != null) ? ((byte[])publicKey.Clone()) : null, store, (encoded != null) ? ((byte[])encoded.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasNoTertiaryStore()
		{
			bool result;
			try
			{
				// True when engine.UJ() is null. The tertiary accessors below reach UJ() without a
				// check.
				result = (engine.UJ() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual string GetTertiaryName()
		{
			// The tertiary accessors mirror the other slots against engine.UJ(), with the same
			// member names and cloning rules.
			string value = engine.UJ().dWW();
			return value;
		}
		public virtual byte[] GetTertiaryData()
		{
			byte[] value = engine.UJ().ddu();
			return value;
		}
		public virtual void SetTertiaryData(byte[] value)
		{
			try
			{
				engine.UJ().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryDataRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.UJ().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryText(string value)
		{
			try
			{
				engine.UJ().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryPassword()
		{
			string value = engine.UJ().dWi();
			return value;
		}
		public virtual string GetTertiaryAlias()
		{
			string value = engine.UJ().dWm();
			return value;
		}
		public virtual void SetTertiaryAlias(string value)
		{
			try
			{
				engine.UJ().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryCertPath()
		{
			string value = engine.UJ().dih();
			return value;
		}
		public virtual string GetTertiaryKeyPath()
		{
			string value = engine.UJ().dik();
			return value;
		}
		public virtual string GetTertiaryProvider()
		{
			string value = engine.UJ().diR();
			return value;
		}
		public virtual string GetTertiaryFormat()
		{
			string value = engine.UJ().dWR();
			return value;
		}
		public virtual string GetTertiaryLocation()
		{
			string value = engine.UJ().dWB();
			return value;
		}
		public virtual bool GetTertiaryExists()
		{
			bool value = engine.UJ().dWS();
			return value;
		}
		public virtual string GetTertiarySubject()
		{
			string value = engine.UJ().dWl();
			return value;
		}
		public virtual string GetTertiaryIssuer()
		{
			string value = engine.UJ().dWN();
			return value;
		}
		public virtual string GetTertiarySerial()
		{
			string value = engine.UJ().dWx();
			return value;
		}
		public virtual void SetTertiarySerial(string value)
		{
			try
			{
				engine.UJ().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryVersion()
		{
			int value = engine.UJ().dWY();
			return value;
		}
		public virtual string GetTertiaryKeyName()
		{
			string value = engine.UJ().dWa();
			return value;
		}
		public virtual string GetTertiaryTag()
		{
			string value = engine.UJ().dWF();
			return value;
		}
		public virtual byte[] GetTertiaryBlob()
		{
			byte[] value = engine.UJ().ddS();
			return value;
		}
		public virtual void SetTertiaryBlob(byte[] value)
		{
			try
			{
				engine.UJ().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.UJ().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryBlobText(string value)
		{
			try
			{
				engine.UJ().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiarySecret()
		{
			string value = engine.UJ().ddB();
			return value;
		}
		public virtual void SetTertiarySecret(string value)
		{
			try
			{
				engine.UJ().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryType()
		{
			int value = engine.UJ().ddN();
			return value;
		}
		public virtual string GetTertiaryTypeName()
		{
			int value;
			string result;
			try
			{
				// The this. qualifier makes no difference here; the call resolves to the same
				// virtual GetTertiaryType as an unqualified call would.
				value = this.GetTertiaryType();
				int num = value;
				switch (num)
				{
				case 0:
					result = "USER";
					return result;
				case 1:
					result = "MACHINE";
					return result;
				case 2:
					result = "PFXFILE";
					return result;
				case 3:
					result = "PFXBLOB";
					return result;
				case 4:
					result = "JKSFILE";
					return result;
				case 5:
					result = "JKSBLOB";
					return result;
				case 6:
					result = "PEMKEY_FILE";
					return result;
				case 7:
					result = "PEMKEY_BLOB";
					return result;
				case 8:
					result = "PUBLIC_KEY_FILE";
					return result;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					return result;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					return result;
				case 11:
					result = "P7BFILE";
					return result;
				case 12:
					result = "P7BBLOB";
					return result;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					return result;
				case 14:
					result = "PPKFILE";
					return result;
				case 15:
					result = "PPKBLOB";
					return result;
				case 16:
					result = "XMLFILE";
					return result;
				case 17:
					result = "XMLBLOB";
					return result;
				case 18:
					result = "JWKFILE";
					return result;
				case 19:
					result = "JWKBLOB";
					return result;
				case 20:
					result = "SECURITY_KEY";
					return result;
				case 21:
					result = "BCFKSFILE";
					return result;
				case 22:
					result = "BCFKSBLOB";
					return result;
				case 23:
					result = "PKCS11";
					return result;
				default:
					if (num == 99)
					{
						result = "AUTO";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryType(int value)
		{
			try
			{
				engine.UJ().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Same name table as the other slots, stored on UJ() through SetTertiaryType.
				switch (value.ToUpper())
				{
				case "USER":
					SetTertiaryType(0);
					break;
				case "MACHINE":
					SetTertiaryType(1);
					break;
				case "PFXFILE":
					SetTertiaryType(2);
					break;
				case "PFXBLOB":
					SetTertiaryType(3);
					break;
				case "JKSFILE":
					SetTertiaryType(4);
					break;
				case "JKSBLOB":
					SetTertiaryType(5);
					break;
				case "PEMKEY_FILE":
					SetTertiaryType(6);
					break;
				case "PEMKEY_BLOB":
					SetTertiaryType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetTertiaryType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetTertiaryType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetTertiaryType(10);
					break;
				case "P7BFILE":
					SetTertiaryType(11);
					break;
				case "P7BBLOB":
					SetTertiaryType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetTertiaryType(13);
					break;
				case "PPKFILE":
					SetTertiaryType(14);
					break;
				case "PPKBLOB":
					SetTertiaryType(15);
					break;
				case "XMLFILE":
					SetTertiaryType(16);
					break;
				case "XMLBLOB":
					SetTertiaryType(17);
					break;
				case "JWKFILE":
					SetTertiaryType(18);
					break;
				case "JWKBLOB":
					SetTertiaryType(19);
					break;
				case "SECURITY_KEY":
					SetTertiaryType(20);
					break;
				case "BCFKSFILE":
					SetTertiaryType(21);
					break;
				case "BCFKSBLOB":
					SetTertiaryType(22);
					break;
				case "PKCS11":
					SetTertiaryType(23);
					break;
				case "AUTO":
					SetTertiaryType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryOwner()
		{
			string value = engine.UJ().dWh();
			return value;
		}
		public virtual void SetTertiaryOwner(string value)
		{
			try
			{
				engine.UJ().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryUsage()
		{
			string value = engine.UJ().dda();
			return value;
		}
		public virtual string GetTertiaryScope()
		{
			string value = engine.UJ().dWo();
			return value;
		}
		public virtual string GetTertiaryTitle()
		{
			string value = engine.UJ().dWp();
			return value;
		}
		public virtual string GetTertiaryNote()
		{
			string value = engine.UJ().dWv();
			return value;
		}
		public virtual string GetTertiaryLimit()
		{
			string value = engine.UJ().dWz();
			return value;
		}
		public virtual void SetTertiaryTitle(string value)
		{
			try
			{
				engine.UJ().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryCount()
		{
			int value = engine.UJ().dim();
			return value;
		}
		public virtual void SetTertiaryCount(int value)
		{
			try
			{
				engine.UJ().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryMode()
		{
			string value = engine.UJ().did();
			return value;
		}
		public virtual int GetSessionDefaultKind()
		{
			// The default kind is read from engine.Uw() and written with su(int), which the
			// constructor calls with 0.
			int value = engine.Uw();
			return value;
		}
		public virtual string GetSessionDefaultKindName()
		{
			int value;
			string result;
			try
			{
				value = GetSessionDefaultKind();
				int num = value;
				// Only 0, 1 and 2 have names (AUTOMATIC, PLATFORM and INTERNAL). Because of the
				// constructor's su(0), a fresh instance reports AUTOMATIC.
				if (num != 0)
				{
					if (num == 1)
					{
						result = "PLATFORM";
						return result;
					}
					if (num == 2)
					{
						result = "INTERNAL";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
				else
				{
					result = "AUTOMATIC";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return result;
		}
		public virtual void SetSessionDefaultKind(int value)
		{
			try
			{
				engine.su(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSessionDefaultKindName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Names are matched after ToUpper; for example, "Platform" sets 1.
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "AUTOMATIC")
					{
						SetSessionDefaultKind(0);
						return;
					}
					if (text == "PLATFORM")
					{
						SetSessionDefaultKind(1);
						return;
					}
					if (text == "INTERNAL")
					{
						SetSessionDefaultKind(2);
						return;
					}
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasNoQuaternaryStore()
		{
			bool result;
			try
			{
				// True when engine.UM() is null. The quaternary accessors reach UM() without a
				// check.
				result = (engine.UM() == null);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual string GetQuaternaryName()
		{
			// The quaternary accessors repeat the same pattern against engine.UM().
			string value = engine.UM().dWW();
			return value;
		}
		public virtual byte[] GetQuaternaryData()
		{
			byte[] value = engine.UM().ddu();
			return value;
		}
		public virtual void SetQuaternaryData(byte[] value)
		{
			try
			{
				engine.UM().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryDataRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.UM().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryText(string value)
		{
			try
			{
				engine.UM().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternaryPassword()
		{
			string value = engine.UM().dWi();
			return value;
		}
		public virtual string GetQuaternaryAlias()
		{
			string value = engine.UM().dWm();
			return value;
		}
		public virtual void SetQuaternaryAlias(string value)
		{
			try
			{
				engine.UM().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternaryCertPath()
		{
			string value = engine.UM().dih();
			return value;
		}
		public virtual string GetQuaternaryKeyPath()
		{
			string value = engine.UM().dik();
			return value;
		}
		public virtual string GetQuaternaryProvider()
		{
			string value = engine.UM().diR();
			return value;
		}
		public virtual string GetQuaternaryFormat()
		{
			string value = engine.UM().dWR();
			return value;
		}
		public virtual string GetQuaternaryLocation()
		{
			string value = engine.UM().dWB();
			return value;
		}
		public virtual bool GetQuaternaryExists()
		{
			bool value = engine.UM().dWS();
			return value;
		}
		public virtual string GetQuaternarySubject()
		{
			string value = engine.UM().dWl();
			return value;
		}
		public virtual string GetQuaternaryIssuer()
		{
			string value = engine.UM().dWN();
			return value;
		}
		public virtual string GetQuaternarySerial()
		{
			string value = engine.UM().dWx();
			return value;
		}
		public virtual void SetQuaternarySerial(string value)
		{
			try
			{
				engine.UM().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetQuaternaryVersion()
		{
			int value = engine.UM().dWY();
			return value;
		}
		public virtual string GetQuaternaryKeyName()
		{
			string value = engine.UM().dWa();
			return value;
		}
		public virtual string GetQuaternaryTag()
		{
			string value = engine.UM().dWF();
			return value;
		}
		public virtual byte[] GetQuaternaryBlob()
		{
			byte[] value = engine.UM().ddS();
			return value;
		}
		public virtual void SetQuaternaryBlob(byte[] value)
		{
			try
			{
				engine.UM().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				engine.UM().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryBlobText(string value)
		{
			try
			{
				engine.UM().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternarySecret()
		{
			string value = engine.UM().ddB();
			return value;
		}
		public virtual void SetQuaternarySecret(string value)
		{
			try
			{
				engine.UM().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetQuaternaryType()
		{
			int value = engine.UM().ddN();
			return value;
		}
		public virtual string GetQuaternaryTypeName()
		{
			int value;
			string result;
			try
			{
				value = GetQuaternaryType();
				int num = value;
				// Same store-type table as the other slots, read from UM().
				switch (num)
				{
				case 0:
					result = "USER";
					return result;
				case 1:
					result = "MACHINE";
					return result;
				case 2:
					result = "PFXFILE";
					return result;
				case 3:
					result = "PFXBLOB";
					return result;
				case 4:
					result = "JKSFILE";
					return result;
				case 5:
					result = "JKSBLOB";
					return result;
				case 6:
					result = "PEMKEY_FILE";
					return result;
				case 7:
					result = "PEMKEY_BLOB";
					return result;
				case 8:
					result = "PUBLIC_KEY_FILE";
					return result;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					return result;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					return result;
				case 11:
					result = "P7BFILE";
					return result;
				case 12:
					result = "P7BBLOB";
					return result;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					return result;
				case 14:
					result = "PPKFILE";
					return result;
				case 15:
					result = "PPKBLOB";
					return result;
				case 16:
					result = "XMLFILE";
					return result;
				case 17:
					result = "XMLBLOB";
					return result;
				case 18:
					result = "JWKFILE";
					return result;
				case 19:
					result = "JWKBLOB";
					return result;
				case 20:
					result = "SECURITY_KEY";
					return result;
				case 21:
					result = "BCFKSFILE";
					return result;
				case 22:
					result = "BCFKSBLOB";
					return result;
				case 23:
					result = "PKCS11";
					return result;
				default:
					if (num == 99)
					{
						result = "AUTO";
						return result;
					}
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryType(int value)
		{
			try
			{
				engine.UM().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetQuaternaryTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Same name table again, stored on UM() through SetQuaternaryType.
				switch (value.ToUpper())
				{
				case "USER":
					SetQuaternaryType(0);
					break;
				case "MACHINE":
					SetQuaternaryType(1);
					break;
				case "PFXFILE":
					SetQuaternaryType(2);
					break;
				case "PFXBLOB":
					SetQuaternaryType(3);
					break;
				case "JKSFILE":
					SetQuaternaryType(4);
					break;
				case "JKSBLOB":
					SetQuaternaryType(5);
					break;
				case "PEMKEY_FILE":
					SetQuaternaryType(6);
					break;
				case "PEMKEY_BLOB":
					SetQuaternaryType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetQuaternaryType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetQuaternaryType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetQuaternaryType(10);
					break;
				case "P7BFILE":
					SetQuaternaryType(11);
					break;
				case "P7BBLOB":
					SetQuaternaryType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetQuaternaryType(13);
					break;
				case "PPKFILE":
					SetQuaternaryType(14);
					break;
				case "PPKBLOB":
					SetQuaternaryType(15);
					break;
				case "XMLFILE":
					SetQuaternaryType(16);
					break;
				case "XMLBLOB":
					SetQuaternaryType(17);
					break;
				case "JWKFILE":
					SetQuaternaryType(18);
					break;
				case "JWKBLOB":
					SetQuaternaryType(19);
					break;
				case "SECURITY_KEY":
					SetQuaternaryType(20);
					break;
				case "BCFKSFILE":
					SetQuaternaryType(21);
					break;
				case "BCFKSBLOB":
					SetQuaternaryType(22);
					break;
				case "PKCS11":
					SetQuaternaryType(23);
					break;
				case "AUTO":
					SetQuaternaryType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternaryOwner()
		{
			string value = engine.UM().dWh();
			return value;
		}
		public virtual void SetQuaternaryOwner(string value)
		{
			try
			{
				engine.UM().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternaryUsage()
		{
			string value = engine.UM().dda();
			return value;
		}
		public virtual string GetQuaternaryScope()
		{
			string value = engine.UM().dWo();
			return value;
		}
		public virtual string GetQuaternaryTitle()
		{
			string value = engine.UM().dWp();
			return value;
		}
		public virtual string GetQuaternaryNote()
		{
			string value = engine.UM().dWv();
			return value;
		}
		public virtual string GetQuaternaryLimit()
		{
			string value = engine.UM().dWz();
			return value;
		}
		public virtual void SetQuaternaryTitle(string value)
		{
			try
			{
				engine.UM().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetQuaternaryCount()
		{
			int value = engine.UM().dim();
			return value;
		}
		public virtual void SetQuaternaryCount(int value)
		{
			try
			{
				engine.UM().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetQuaternaryMode()
		{
			string value = engine.UM().did();
			return value;
		}
		public virtual int GetSessionRetryCount()
		{
			// The retry count reads pd() and writes ddE(int). The constructor's ddE(60) gives it a
			// starting value of 60.
			int value = engine.pd();
			return value;
		}
		public virtual void SetSessionRetryCount(int value)
		{
			try
			{
				engine.ddE(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionHint()
		{
			// The hint reads vE() and writes dWp(string), which the constructor also calls during
			// seeding.
			string value = engine.vE();
			return value;
		}
		public virtual void SetSessionHint(string value)
		{
			try
			{
				engine.dWp(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSessionEntryValue(string name)
		{
			string result;
			try
			{
				// Looks up a named entry through engine.ddB(name), with EdiException turned into
				// ClientException. ddB() without arguments is a different member on the key-store
				// objects.
				result = engine.ddB(name);
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
			return result;
		}
		public virtual void ClearSession()
		{
			try
			{
				// Calls engine.j() with no arguments. j(KeyMaterial) is the certificate adder, so
				// the argument list decides which member runs.
				engine.j();
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void SetSessionEntry(string name, string value)
		{
			try
			{
				// Writes a name and value pair through the two-argument engine.e, which is
				// separate from the e(string) used for the session address.
				engine.e(name, value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void FlushSession()
		{
			try
			{
				// Calls engine.pR and wraps EdiException. No field of this class changes.
				engine.pR();
			}
			catch (EdiException e)
			{
				throw new ClientException(e);
			}
		}
		public virtual void NotifyChangedText(string first, string second, string third)
		{
			// The Notify methods pass their arguments unchanged to the matching EventSink6 member
			// and do nothing when no sink was supplied. They never touch engine, so they still
			// work after Dispose.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.m(first, second, third);
			}
		}
		public virtual void NotifyChangedBytes(string first, string second, byte[] data)
		{
			// The byte array goes to eventSink.d as given, with no clone, unlike the byte setters
			// above.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.d(first, second, data);
			}
		}
		public virtual void NotifyIndexedValue(int index, string value)
		{
			// Index-carrying notifications go to j(int, string) here and to W(int, string, string)
			// in the next method.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.j(index, value);
			}
		}
		public virtual void NotifyIndexedPair(int index, string first, string second)
		{
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.W(index, first, second);
			}
		}
		public virtual void NotifyFullRecord(string first, string second, string third, string fourth, string fifth, string sixth)
		{
			// The six strings go to the six-argument m overload; NotifyChangedText uses the
			// three-argument m.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.m(first, second, third, fourth, fifth, sixth);
			}
		}
		public virtual void NotifyFlags(string text, bool[] flags)
		{
			// The flag array is passed by reference to eventSink.F, so the sink sees the caller's
			// array rather than a copy.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.F(text, flags);
			}
		}
		public virtual void NotifyEncodedRecord(string first, string second, string third, byte[] data)
		{
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.D(first, second, third, data);
			}
		}
		public virtual void NotifyBinaryFlags(byte[] data, string first, string second, string third, bool[] flags)
		{
			// Uses the five-argument e overload; NotifyText below calls e(string) with a single
			// string.
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.e(data, first, second, third, flags);
			}
		}
		public virtual void NotifyText(string text)
		{
			bool flag = eventSink != null;
			if (flag)
			{
				eventSink.e(text);
			}
		}
	}
}
