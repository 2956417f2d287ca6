/*
 * Wraps one NativeSession behind paired get/set methods. Each public member forwards to the
 * wrapped session or to an object obtained from it (Uy, bP, pu, UJ or UM). Setters and actions
 * turn any EdiException into a ClientException, while plain getters call straight through and
 * convert nothing. Each enumerated setting has an int accessor plus a Name accessor that maps
 * between the number and an upper-case label. The constructor builds the native session and pushes
 * starting values, Dispose releases it, and the Forward* methods pass their arguments on to an
 * optional EventListener.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Keeps a single NativeSession for its whole life. It derives from SessionBase2 and implements
	/// ISecureClient and IDisposable, so callers dispose it to release that session.
	/// </summary>
	internal class ProtocolSession : SessionBase2, ISecureClient, IDisposable
	{
		/// <summary>
		/// The wrapped session, assigned in the constructor and nulled by Dispose. Nothing except
		/// Dispose checks it for null, so any other call made after disposal throws
		/// NullReferenceException. That exception is not converted to ClientException.
		/// </summary>
		private NativeSession nativeSession = null;
		/// <summary>
		/// Optional receiver for the Forward* relays. It is assigned only in the constructor, and
		/// when it is null every relayed event is dropped.
		/// </summary>
		private EventListener eventListener = null;

		/// <summary>
		/// Takes no listener, and the owner falls through to this instance by way of the chained
		/// constructors below.
		/// </summary>
		public ProtocolSession() : this(null)
		{
		}

		/// <summary>
		/// Passes a null owner on, so the three-argument constructor substitutes this instance as
		/// owner.
		/// </summary>
		public ProtocolSession(EventListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// Main constructor. The listener is stored before any native call is made.
		/// </summary>
		public ProtocolSession(EventListener listener, object owner)
		{
			// This is assigned outside the try, so the listener is kept even when native setup
			// fails.
			eventListener = listener;
			// The try covers both creation and setup. If any step throws EdiException, the
			// exception is caught and discarded and the remaining steps are skipped. If the
			// NativeSession constructor itself fails, nativeSession stays null even though this
			// object still constructs.
			try
			{
				// The native session receives this wrapper plus an owner, and a null owner is
				// replaced by this. For example, new ProtocolSession(l) ends in
				// NativeSession(this, this), while passing an owner o gives NativeSession(this,
				// o).
				nativeSession = new NativeSession(this, owner == null ? this : owner);
				// Starting values follow in a fixed order. Each call is the one a public setter
				// below makes: Ox for Host, b for Username, dWz(string) for Password, OO for
				// AuthMethod, Ou for TunnelMode, dWE for CertificateSubject, K for
				// CertificatePath, V for CertificatePassword, dWv(string) for ReferrerUrl, t for
				// ResponseHeaders, su for TlsVersionMode, ddE for RetryCount, OB for MaxBytes, jS
				// for ClientVersion, dWp for Locale and U for LastRequest.
				nativeSession.Ox("");
				nativeSession.b("");
				nativeSession.dWz("");
				// Zero is the code AuthMethodName reports as BASIC. The zero on the next line is
				// TunnelMode's NEVER.
				nativeSession.OO(0);
				nativeSession.Ou(0);
				nativeSession.dWE("");
				nativeSession.K("");
				nativeSession.V("");
				nativeSession.dWv("");
				// This is the only setup call that gets a non-empty string. It goes through the
				// same t call that ResponseHeaders(string) uses.
				nativeSession.t("http://schemas.xmlsoap.org/soap/encoding/");
				// Zero is the TlsVersionMode code labelled AUTOMATIC. The 60 on the next line goes
				// through the RetryCount setter's call, and the 0L after it through the MaxBytes
				// setter's call.
				nativeSession.su(0);
				nativeSession.ddE(60);
				nativeSession.OB(0L);
				nativeSession.jS("");
				nativeSession.dWp("");
				nativeSession.U("");
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Releases the native session at most once. The field is nulled after disposal, so a
		/// second Dispose sees null and does nothing.
		/// </summary>
		public void Dispose()
		{
			bool tmpVarSession = nativeSession == null;
			if (!tmpVarSession)
			{
				nativeSession.Dispose();
				nativeSession = null;
			}
		}

		public virtual string Host()
		{
			// Reads from the native session with no translation. A value given to Host(string) and
			// the constructor's empty string both arrive through the Ox call.
			string __dmp__result = nativeSession.bU();
			return __dmp__result;
		}

		/// <summary>
		/// Pattern used by every setter and action below: forward the value, and rethrow any
		/// EdiException as a ClientException built from it.
		/// </summary>
		public virtual void Host(string value)
		{
			try
			{
				nativeSession.Ox(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string Username()
		{
			string __dmp__result = nativeSession.dWY();
			return __dmp__result;
		}

		public virtual void Username(string value)
		{
			try
			{
				nativeSession.b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The getter reads through vQ, while the setter and the constructor write through
		/// dWz(string).
		/// </summary>
		public virtual string Password()
		{
			string __dmp__result = nativeSession.vQ();
			return __dmp__result;
		}

		public virtual void Password(string value)
		{
			try
			{
				nativeSession.dWz(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Raw numeric code with no mapping. AuthMethodName turns it into a label.
		/// </summary>
		public virtual int AuthMethod()
		{
			int __dmp__result = nativeSession.bQ();
			return __dmp__result;
		}

		/// <summary>
		/// Maps the code to a label: 0 BASIC, 1 DIGEST, 2 PROPRIETARY, 3 NONE, 4 NTLM, 5 NEGOTIATE,
		/// 6 OAUTH. Any other code throws an EdiException, which the catch turns into a
		/// ClientException; for example, a stored 7 surfaces with the text "The Enum value '7' is
		/// invalid." AuthMethod() is called inside the try, so an EdiException from the read itself
		/// is also wrapped here, unlike a direct AuthMethod() call.
		/// </summary>
		public virtual string AuthMethodName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = AuthMethod();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "BASIC";
						break;
					case 1:
						__dmp__result = "DIGEST";
						break;
					case 2:
						__dmp__result = "PROPRIETARY";
						break;
					case 3:
						__dmp__result = "NONE";
						break;
					case 4:
						__dmp__result = "NTLM";
						break;
					case 5:
						__dmp__result = "NEGOTIATE";
						break;
					case 6:
						__dmp__result = "OAUTH";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		/// <summary>
		/// No range check is made here, so any int is forwarded to OO. AuthMethodName() rejects
		/// codes outside 0 to 6 when it reads them back.
		/// </summary>
		public virtual void AuthMethod(int value)
		{
			try
			{
				nativeSession.OO(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Inverse of AuthMethodName. Null is rejected first because value.ToUpper() on null would
		/// throw NullReferenceException, which the EdiException catch does not handle. Labels are
		/// matched after ToUpper, which follows the current culture, so "ntlm" and "Ntlm" both
		/// store 4. An unknown label leaves as a ClientException.
		/// </summary>
		public virtual void AuthMethodName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "BASIC":
						AuthMethod(0);
						break;
					case "DIGEST":
						AuthMethod(1);
						break;
					case "PROPRIETARY":
						AuthMethod(2);
						break;
					case "NONE":
						AuthMethod(3);
						break;
					case "NTLM":
						AuthMethod(4);
						break;
					case "NEGOTIATE":
						AuthMethod(5);
						break;
					case "OAUTH":
						AuthMethod(6);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual bool UseSsl()
		{
			bool __dmp__result = nativeSession.po();
			return __dmp__result;
		}

		/// <summary>
		/// Forwards to dWd. The constructor does not set this value.
		/// </summary>
		public virtual void UseSsl(bool value)
		{
			try
			{
				nativeSession.dWd(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string Realm()
		{
			string __dmp__result = nativeSession.vN();
			return __dmp__result;
		}

		/// <summary>
		/// Realm is writable and is left unset by the constructor.
		/// </summary>
		public virtual void Realm(string value)
		{
			try
			{
				nativeSession.dWo(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Each indexed parameter accessor fetches the RO() collection again and casts the element
		/// at index to AttributeItem. An element of another type raises InvalidCastException. Index
		/// checking is left to the collection's indexer, and the getters have no try, so nothing
		/// they throw is wrapped.
		/// </summary>
		public virtual string GetParameterName(int index)
		{
			string __dmp__result = ((AttributeItem) nativeSession.RO()[index]).P();
			return __dmp__result;
		}

		public virtual string GetParameterValue(int index)
		{
			string __dmp__result = ((AttributeItem) nativeSession.RO()[index]).s();
			return __dmp__result;
		}

		public virtual string GetParameterKind(int index)
		{
			string __dmp__result = ((AttributeItem) nativeSession.RO()[index]).A();
			return __dmp__result;
		}

		/// <summary>
		/// Only the parameter value and description can be written. Name, kind, flag and enabled
		/// state are read-only through this class.
		/// </summary>
		public virtual void SetParameterValue(int index, string value)
		{
			try
			{
				((AttributeItem) nativeSession.RO()[index]).U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string GetParameterFlag(int index)
		{
			string __dmp__result = ((AttributeItem) nativeSession.RO()[index]).G();
			return __dmp__result;
		}

		/// <summary>
		/// Reads the O() flag of the AttributeItem at index.
		/// </summary>
		public virtual bool IsParameterEnabled(int index)
		{
			bool __dmp__result = ((AttributeItem) nativeSession.RO()[index]).O();
			return __dmp__result;
		}

		public virtual string GetParameterDescription(int index)
		{
			string __dmp__result = ((AttributeItem) nativeSession.RO()[index]).n();
			return __dmp__result;
		}

		public virtual void SetParameterDescription(int index, string value)
		{
			try
			{
				((AttributeItem) nativeSession.RO()[index]).r(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// ServerBanner, LocalAddress and RemoteAddress are read-only reports with no setter in
		/// this class.
		/// </summary>
		public virtual string ServerBanner()
		{
			string __dmp__result = nativeSession.dio();
			return __dmp__result;
		}

		public virtual string LocalAddress()
		{
			string __dmp__result = nativeSession.dia();
			return __dmp__result;
		}

		public virtual string RemoteAddress()
		{
			string __dmp__result = nativeSession.diF();
			return __dmp__result;
		}

		/// <summary>
		/// Passes a new ResetRequest to wR, and no other method here calls wR.
		/// </summary>
		public virtual void ClearRequests()
		{
			try
			{
				nativeSession.wR(new ResetRequest());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns true when Uy() is null. Every Proxy* accessor below dereferences Uy() without a
		/// check, so on a missing object they throw NullReferenceException rather than
		/// ClientException. Call this first.
		/// </summary>
		public virtual bool IsProxyMissing()
		{
			try
			{
				return nativeSession.Uy() == null;
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual bool ProxyAuthEnabled()
		{
			// Reads Uy().M(). If IsProxyMissing() is true, this throws NullReferenceException.
			bool __dmp__result = nativeSession.Uy().M();
			return __dmp__result;
		}

		public virtual void ProxyAuthEnabled(bool value)
		{
			try
			{
				nativeSession.Uy().D(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int ProxyType()
		{
			int __dmp__result = nativeSession.Uy().K();
			return __dmp__result;
		}

		/// <summary>
		/// Codes are 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5 and 10 SOCKS4A. The numbering jumps, so 4
		/// through 9 are rejected like any other unlisted code.
		/// </summary>
		public virtual string ProxyTypeName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = ProxyType();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "NONE";
						break;
					case 1:
						__dmp__result = "TUNNEL";
						break;
					case 2:
						__dmp__result = "SOCKS4";
						break;
					case 3:
						__dmp__result = "SOCKS5";
						break;
					case 10:
						__dmp__result = "SOCKS4A";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		/// <summary>
		/// No range check is made here. A value such as 4 is forwarded to Uy().K, but
		/// ProxyTypeName() would reject it on read.
		/// </summary>
		public virtual void ProxyType(int value)
		{
			try
			{
				nativeSession.Uy().K(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Case-insensitive inverse of ProxyTypeName. For example, "socks4a" upper-cases to SOCKS4A
		/// and stores 10, not 4.
		/// </summary>
		public virtual void ProxyTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "NONE":
						ProxyType(0);
						break;
					case "TUNNEL":
						ProxyType(1);
						break;
					case "SOCKS4":
						ProxyType(2);
						break;
					case "SOCKS5":
						ProxyType(3);
						break;
					case "SOCKS4A":
						ProxyType(10);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ProxyServer()
		{
			string __dmp__result = nativeSession.Uy().f();
			return __dmp__result;
		}

		public virtual void ProxyServer(string value)
		{
			try
			{
				nativeSession.Uy().n(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ProxyUser()
		{
			string __dmp__result = nativeSession.Uy().L();
			return __dmp__result;
		}

		public virtual void ProxyUser(string value)
		{
			try
			{
				nativeSession.Uy().G(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The port is an int forwarded to Uy().c with no range check in this class.
		/// </summary>
		public virtual int ProxyPort()
		{
			int __dmp__result = nativeSession.Uy().t();
			return __dmp__result;
		}

		public virtual void ProxyPort(int value)
		{
			try
			{
				nativeSession.Uy().c(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ProxyPassword()
		{
			string __dmp__result = nativeSession.Uy().b();
			return __dmp__result;
		}

		public virtual void ProxyPassword(string value)
		{
			try
			{
				nativeSession.Uy().I(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int TunnelMode()
		{
			int __dmp__result = nativeSession.Rn();
			return __dmp__result;
		}

		/// <summary>
		/// Codes are 0 NEVER, which is the constructor's starting value, 1 ALWAYS and 2
		/// SAME_SCHEME.
		/// </summary>
		public virtual string TunnelModeName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = TunnelMode();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "NEVER";
						break;
					case 1:
						__dmp__result = "ALWAYS";
						break;
					case 2:
						__dmp__result = "SAME_SCHEME";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void TunnelMode(int value)
		{
			try
			{
				nativeSession.Ou(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Only the three labels above are accepted, matched case-insensitively. For example,
		/// "same_scheme" stores 2, while "SAME SCHEME" with a space is rejected.
		/// </summary>
		public virtual void TunnelModeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "NEVER":
						TunnelMode(0);
						break;
					case "ALWAYS":
						TunnelMode(1);
						break;
					case "SAME_SCHEME":
						TunnelMode(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Read-only here, since no method of this class writes this value.
		/// </summary>
		public virtual bool AcceptAnyCertificate()
		{
			bool __dmp__result = nativeSession.bT();
			return __dmp__result;
		}

		public virtual string CertificateStore()
		{
			string __dmp__result = nativeSession.bf();
			return __dmp__result;
		}

		public virtual void CertificateStore(string value)
		{
			try
			{
				nativeSession.Oa(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CertificateSubject()
		{
			string __dmp__result = nativeSession.vh();
			return __dmp__result;
		}

		/// <summary>
		/// This is the same dWE call the constructor made with an empty string.
		/// </summary>
		public virtual void CertificateSubject(string value)
		{
			try
			{
				nativeSession.dWE(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CertificateIssuer()
		{
			string __dmp__result = nativeSession.pY();
			return __dmp__result;
		}

		public virtual void CertificateIssuer(string value)
		{
			try
			{
				nativeSession.ddv(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CertificatePath()
		{
			string __dmp__result = nativeSession.dWa();
			return __dmp__result;
		}

		public virtual void CertificatePath(string value)
		{
			try
			{
				nativeSession.K(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CertificatePassword()
		{
			string __dmp__result = nativeSession.dWF();
			return __dmp__result;
		}

		public virtual void CertificatePassword(string value)
		{
			try
			{
				nativeSession.V(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Custom header entries come from the argument-less dWv() list and are cast to
		/// NamespaceDeclaration. The one-argument dWv(string) is a different overload, the one
		/// ReferrerUrl(string) and the constructor call.
		/// </summary>
		public virtual string CustomHeaderName(int index)
		{
			string __dmp__result = ((NamespaceDeclaration) nativeSession.dWv()[index]).U();
			return __dmp__result;
		}

		public virtual void CustomHeaderName(int index, string value)
		{
			try
			{
				((NamespaceDeclaration) nativeSession.dWv()[index]).r(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CustomHeaderValue(int index)
		{
			string __dmp__result = ((NamespaceDeclaration) nativeSession.dWv()[index]).D();
			return __dmp__result;
		}

		public virtual void CustomHeaderValue(int index, string value)
		{
			try
			{
				((NamespaceDeclaration) nativeSession.dWv()[index]).G(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string RequestLabel()
		{
			string __dmp__result = nativeSession.vC();
			return __dmp__result;
		}

		public virtual void RequestLabel(string value)
		{
			try
			{
				nativeSession.dim(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Extra field entries come from the argument-less dWz() list and are cast to FieldEntry.
		/// dWz(string) is instead the call the Password setter makes.
		/// </summary>
		public virtual string ExtraFieldName(int index)
		{
			string __dmp__result = ((FieldEntry) nativeSession.dWz()[index]).dWJ();
			return __dmp__result;
		}

		public virtual void ExtraFieldName(int index, string value)
		{
			try
			{
				((FieldEntry) nativeSession.dWz()[index]).U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ExtraFieldValue(int index)
		{
			string __dmp__result = ((FieldEntry) nativeSession.dWz()[index]).dWE();
			return __dmp__result;
		}

		public virtual void ExtraFieldValue(int index, string value)
		{
			try
			{
				((FieldEntry) nativeSession.dWz()[index]).A(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ExtraFieldKind(int index)
		{
			string __dmp__result = ((FieldEntry) nativeSession.dWz()[index]).dWu();
			return __dmp__result;
		}

		public virtual void ExtraFieldKind(int index, string value)
		{
			try
			{
				((FieldEntry) nativeSession.dWz()[index]).b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Cookie entries come from the RG() list and are cast to AttachmentItem. Both name and
		/// value are writable, each through its own index.
		/// </summary>
		public virtual string CookieName(int index)
		{
			string __dmp__result = ((AttachmentItem) nativeSession.RG()[index]).G();
			return __dmp__result;
		}

		public virtual void CookieName(int index, string value)
		{
			try
			{
				((AttachmentItem) nativeSession.RG()[index]).A(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string CookieValue(int index)
		{
			string __dmp__result = ((AttachmentItem) nativeSession.RG()[index]).r();
			return __dmp__result;
		}

		public virtual void CookieValue(int index, string value)
		{
			try
			{
				((AttachmentItem) nativeSession.RG()[index]).b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ReferrerUrl()
		{
			string __dmp__result = nativeSession.vu();
			return __dmp__result;
		}

		/// <summary>
		/// Forwards to dWv(string), not to the dWv() list that holds custom headers.
		/// </summary>
		public virtual void ReferrerUrl(string value)
		{
			try
			{
				nativeSession.dWv(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ContentType()
		{
			string __dmp__result = nativeSession.bi();
			return __dmp__result;
		}

		public virtual void ContentType(string value)
		{
			try
			{
				nativeSession.Ok(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Passes an argument-less AuthorizationEntry to jP, the same call both AddHeader overloads
		/// make with filled entries.
		/// </summary>
		public virtual void ClearHeaders()
		{
			try
			{
				nativeSession.jP(new AuthorizationEntry());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The arguments go to the AuthorizationEntry constructor in the order given. The
		/// four-argument form below adds the user and password.
		/// </summary>
		public virtual void AddHeader(string ProxyAddress, int ProxyPort)
		{
			try
			{
				nativeSession.jP(new AuthorizationEntry(ProxyAddress, ProxyPort));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddHeader(string ProxyAddress, int ProxyPort, string ProxyUser, string ProxyPassword)
		{
			try
			{
				nativeSession.jP(new AuthorizationEntry(ProxyAddress, ProxyPort, ProxyUser, ProxyPassword));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns true when bP() is null. Every Body* member dereferences bP() without a check, so
		/// test this first.
		/// </summary>
		public virtual bool IsBodyMissing()
		{
			try
			{
				return nativeSession.bP() == null;
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int BodyType()
		{
			int __dmp__result = nativeSession.bP().n();
			return __dmp__result;
		}

		/// <summary>
		/// Uses the same labels as AuthMethodName for 0 to 5, but has no case 6. A code of 6 is
		/// therefore rejected here even though AuthMethodName accepts it.
		/// </summary>
		public virtual string BodyTypeName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = BodyType();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "BASIC";
						break;
					case 1:
						__dmp__result = "DIGEST";
						break;
					case 2:
						__dmp__result = "PROPRIETARY";
						break;
					case 3:
						__dmp__result = "NONE";
						break;
					case 4:
						__dmp__result = "NTLM";
						break;
					case 5:
						__dmp__result = "NEGOTIATE";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		/// <summary>
		/// No range check is made here; the value goes straight to bP().U.
		/// </summary>
		public virtual void BodyType(int value)
		{
			try
			{
				nativeSession.bP().U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// For example, "Digest" upper-cases to DIGEST and stores 1. "OAUTH" is rejected here,
		/// although AuthMethodName(string) accepts it.
		/// </summary>
		public virtual void BodyTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "BASIC":
						BodyType(0);
						break;
					case "DIGEST":
						BodyType(1);
						break;
					case "PROPRIETARY":
						BodyType(2);
						break;
					case "NONE":
						BodyType(3);
						break;
					case "NTLM":
						BodyType(4);
						break;
					case "NEGOTIATE":
						BodyType(5);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual bool BodyCompressed()
		{
			bool __dmp__result = nativeSession.bP().w();
			return __dmp__result;
		}

		public virtual void BodyCompressed(bool value)
		{
			try
			{
				nativeSession.bP().q(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string BodyText()
		{
			string __dmp__result = nativeSession.bP().X();
			return __dmp__result;
		}

		public virtual void BodyText(string value)
		{
			try
			{
				nativeSession.bP().K(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// BodyLength is an int, unlike MaxBytes, which is a long.
		/// </summary>
		public virtual int BodyLength()
		{
			int __dmp__result = nativeSession.bP().U();
			return __dmp__result;
		}

		public virtual void BodyLength(int value)
		{
			try
			{
				nativeSession.bP().s(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string BodyFileName()
		{
			string __dmp__result = nativeSession.bP().K();
			return __dmp__result;
		}

		public virtual void BodyFileName(string value)
		{
			try
			{
				nativeSession.bP().H(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int BodyEncoding()
		{
			int __dmp__result = nativeSession.bP().t();
			return __dmp__result;
		}

		/// <summary>
		/// Codes are 0 AUTOMATIC, 1 ALWAYS, 2 NEVER and 3 TUNNEL. Anything else becomes a
		/// ClientException.
		/// </summary>
		public virtual string BodyEncodingName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = BodyEncoding();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "AUTOMATIC";
						break;
					case 1:
						__dmp__result = "ALWAYS";
						break;
					case 2:
						__dmp__result = "NEVER";
						break;
					case 3:
						__dmp__result = "TUNNEL";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void BodyEncoding(int value)
		{
			try
			{
				nativeSession.bP().M(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Matched case-insensitively against the four labels above. For example, "never" stores 2.
		/// </summary>
		public virtual void BodyEncodingName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "AUTOMATIC":
						BodyEncoding(0);
						break;
					case "ALWAYS":
						BodyEncoding(1);
						break;
					case "NEVER":
						BodyEncoding(2);
						break;
					case "TUNNEL":
						BodyEncoding(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string BodyMime()
		{
			string __dmp__result = nativeSession.bP().O();
			return __dmp__result;
		}

		public virtual void BodyMime(string value)
		{
			try
			{
				nativeSession.bP().b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string DownloadPath()
		{
			string __dmp__result = nativeSession.bY();
			return __dmp__result;
		}

		public virtual void DownloadPath(string value)
		{
			try
			{
				nativeSession.Or(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Read-only, with no matching setter in this class.
		/// </summary>
		public virtual string ResponseStatus()
		{
			string __dmp__result = nativeSession.dim();
			return __dmp__result;
		}

		public virtual string ResponseHeaders()
		{
			string __dmp__result = nativeSession.did();
			return __dmp__result;
		}

		/// <summary>
		/// Forwards to t(string), the same call the constructor made with its fixed string.
		/// </summary>
		public virtual void ResponseHeaders(string value)
		{
			try
			{
				nativeSession.t(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ResponseBodyText()
		{
			string __dmp__result = nativeSession.diW();
			return __dmp__result;
		}

		/// <summary>
		/// The response body text is writable here through G(string).
		/// </summary>
		public virtual void ResponseBodyText(string value)
		{
			try
			{
				nativeSession.G(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ResponseEncoding()
		{
			string __dmp__result = nativeSession.dii();
			return __dmp__result;
		}

		public virtual void ResponseEncoding(string value)
		{
			try
			{
				nativeSession.q(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Sends an argument-less KeyMaterial through ddY, the call every AddAttachment overload
		/// makes with a filled one.
		/// </summary>
		public virtual void ClearAttachments()
		{
			try
			{
				nativeSession.ddY(new KeyMaterial());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddAttachment(string Data)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Data));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The array is cloned before it is handed over, so later changes to the caller's array do
		/// not reach the copy that was passed. A null array passes through as null because of the
		/// ?. operator.
		/// </summary>
		public virtual void AddAttachment(byte[] Data)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial((byte[]) Data?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The string overloads differ only in arity. Four arguments build a KeyMaterial from type,
		/// name, file name and content type, and five add one more string.
		/// </summary>
		public virtual void AddAttachment(int Type, string Name, string FileName, string ContentType)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, Name, FileName, ContentType));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddAttachment(int Type, string Name, string Files, string ContentType, string ContentTypes)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, Name, Files, ContentType, ContentTypes));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Each byte[] argument is cloned separately; in the overloads from here on that means
		/// Name, Content or both.
		/// </summary>
		public virtual void AddAttachment(int Type, string Name, string FileName, byte[] Content)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, Name, FileName, (byte[]) Content?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddAttachment(int Type, byte[] Name, string FileName, string ContentType)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, (byte[]) Name?.Clone(), FileName, ContentType));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddAttachment(int Type, byte[] Name, string Files, string ContentType, string ContentTypes)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, (byte[]) Name?.Clone(), Files, ContentType, ContentTypes));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddAttachment(int Type, byte[] Name, string FileName, byte[] Content)
		{
			try
			{
				nativeSession.ddY(new KeyMaterial(Type, (byte[]) Name?.Clone(), FileName, (byte[]) Content?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns true when pu() is null. Every Attachment* accessor below goes through pu()
		/// without a check, so call this first.
		/// </summary>
		public virtual bool IsAttachmentMissing()
		{
			try
			{
				return nativeSession.pu() == null;
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The Attachment, Embed and Signature groups call the same member set on pu(), UJ() and
		/// UM() respectively (dWW, ddu, K, dWi, dWm, y and so on). A change to one group's mapping
		/// therefore has a counterpart in the other two.
		/// </summary>
		public virtual string AttachmentName()
		{
			string __dmp__result = nativeSession.pu().dWW();
			return __dmp__result;
		}

		public virtual byte[] AttachmentData()
		{
			byte[] __dmp__result = nativeSession.pu().ddu();
			return __dmp__result;
		}

		/// <summary>
		/// Clones the array before the K call, and null stays null.
		/// </summary>
		public virtual void AttachmentData(byte[] value)
		{
			try
			{
				nativeSession.pu().K((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Passes the array and both bounds to ByteConverter.BQ, then stores the result through the
		/// same K call as the whole-array form. No clone is made in this method.
		/// </summary>
		public virtual void AttachmentData(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.pu().K(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The string form is converted by ByteConverter.sQ before the same K call.
		/// </summary>
		public virtual void AttachmentData(string value)
		{
			try
			{
				nativeSession.pu().K(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentType()
		{
			string __dmp__result = nativeSession.pu().dWi();
			return __dmp__result;
		}

		public virtual string AttachmentPath()
		{
			string __dmp__result = nativeSession.pu().dWm();
			return __dmp__result;
		}

		public virtual void AttachmentPath(string value)
		{
			try
			{
				nativeSession.pu().y(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentCharset()
		{
			string __dmp__result = nativeSession.pu().dih();
			return __dmp__result;
		}

		public virtual string AttachmentUrl()
		{
			string __dmp__result = nativeSession.pu().dik();
			return __dmp__result;
		}

		public virtual string AttachmentDescription()
		{
			string __dmp__result = nativeSession.pu().diR();
			return __dmp__result;
		}

		public virtual string AttachmentId()
		{
			string __dmp__result = nativeSession.pu().dWR();
			return __dmp__result;
		}

		public virtual string AttachmentLabel()
		{
			string __dmp__result = nativeSession.pu().dWB();
			return __dmp__result;
		}

		public virtual bool AttachmentInline()
		{
			bool __dmp__result = nativeSession.pu().dWS();
			return __dmp__result;
		}

		public virtual string AttachmentMime()
		{
			string __dmp__result = nativeSession.pu().dWl();
			return __dmp__result;
		}

		public virtual string AttachmentFooter()
		{
			string __dmp__result = nativeSession.pu().dWN();
			return __dmp__result;
		}

		public virtual string AttachmentNote()
		{
			string __dmp__result = nativeSession.pu().dWx();
			return __dmp__result;
		}

		public virtual void AttachmentNote(string value)
		{
			try
			{
				nativeSession.pu().j(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// AttachmentIndex is read-only, while AttachmentOrder below can also be written.
		/// </summary>
		public virtual int AttachmentIndex()
		{
			int __dmp__result = nativeSession.pu().dWY();
			return __dmp__result;
		}

		public virtual string AttachmentSubject()
		{
			string __dmp__result = nativeSession.pu().dWa();
			return __dmp__result;
		}

		public virtual string AttachmentBody()
		{
			string __dmp__result = nativeSession.pu().dWF();
			return __dmp__result;
		}

		public virtual byte[] AttachmentBytes()
		{
			byte[] __dmp__result = nativeSession.pu().ddS();
			return __dmp__result;
		}

		/// <summary>
		/// The Bytes setters mirror the Data setters, including the clone, but go through H rather
		/// than K.
		/// </summary>
		public virtual void AttachmentBytes(byte[] value)
		{
			try
			{
				nativeSession.pu().H((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AttachmentBytes(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.pu().H(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AttachmentBytes(string value)
		{
			try
			{
				nativeSession.pu().H(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentSource()
		{
			string __dmp__result = nativeSession.pu().ddB();
			return __dmp__result;
		}

		public virtual void AttachmentSource(string value)
		{
			try
			{
				nativeSession.pu().X(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int AttachmentKind()
		{
			int __dmp__result = nativeSession.pu().ddN();
			return __dmp__result;
		}

		/// <summary>
		/// Codes 0 through 23 map to the labels in the order listed, and 99 maps to AUTO. Codes 24
		/// through 98 fall to the default branch and become a ClientException. EmbedKindName and
		/// SignatureKindName repeat this table.
		/// </summary>
		public virtual string AttachmentKindName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = AttachmentKind();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "USER";
						break;
					case 1:
						__dmp__result = "MACHINE";
						break;
					case 2:
						__dmp__result = "PFXFILE";
						break;
					case 3:
						__dmp__result = "PFXBLOB";
						break;
					case 4:
						__dmp__result = "JKSFILE";
						break;
					case 5:
						__dmp__result = "JKSBLOB";
						break;
					case 6:
						__dmp__result = "PEMKEY_FILE";
						break;
					case 7:
						__dmp__result = "PEMKEY_BLOB";
						break;
					case 8:
						__dmp__result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						__dmp__result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						__dmp__result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						__dmp__result = "P7BFILE";
						break;
					case 12:
						__dmp__result = "P7BBLOB";
						break;
					case 13:
						__dmp__result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						__dmp__result = "PPKFILE";
						break;
					case 15:
						__dmp__result = "PPKBLOB";
						break;
					case 16:
						__dmp__result = "XMLFILE";
						break;
					case 17:
						__dmp__result = "XMLBLOB";
						break;
					case 18:
						__dmp__result = "JWKFILE";
						break;
					case 19:
						__dmp__result = "JWKBLOB";
						break;
					case 20:
						__dmp__result = "SECURITY_KEY";
						break;
					case 21:
						__dmp__result = "BCFKSFILE";
						break;
					case 22:
						__dmp__result = "BCFKSBLOB";
						break;
					case 23:
						__dmp__result = "PKCS11";
						break;
					case 99:
						__dmp__result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void AttachmentKind(int value)
		{
			try
			{
				nativeSession.pu().n(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Inverse table. For example, "pemkey_file" becomes PEMKEY_FILE and stores 6, and "auto"
		/// stores 99. Labels keep their underscores, so "PEMKEY FILE" with a space is rejected.
		/// </summary>
		public virtual void AttachmentKindName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "USER":
						AttachmentKind(0);
						break;
					case "MACHINE":
						AttachmentKind(1);
						break;
					case "PFXFILE":
						AttachmentKind(2);
						break;
					case "PFXBLOB":
						AttachmentKind(3);
						break;
					case "JKSFILE":
						AttachmentKind(4);
						break;
					case "JKSBLOB":
						AttachmentKind(5);
						break;
					case "PEMKEY_FILE":
						AttachmentKind(6);
						break;
					case "PEMKEY_BLOB":
						AttachmentKind(7);
						break;
					case "PUBLIC_KEY_FILE":
						AttachmentKind(8);
						break;
					case "PUBLIC_KEY_BLOB":
						AttachmentKind(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						AttachmentKind(10);
						break;
					case "P7BFILE":
						AttachmentKind(11);
						break;
					case "P7BBLOB":
						AttachmentKind(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						AttachmentKind(13);
						break;
					case "PPKFILE":
						AttachmentKind(14);
						break;
					case "PPKBLOB":
						AttachmentKind(15);
						break;
					case "XMLFILE":
						AttachmentKind(16);
						break;
					case "XMLBLOB":
						AttachmentKind(17);
						break;
					case "JWKFILE":
						AttachmentKind(18);
						break;
					case "JWKBLOB":
						AttachmentKind(19);
						break;
					case "SECURITY_KEY":
						AttachmentKind(20);
						break;
					case "BCFKSFILE":
						AttachmentKind(21);
						break;
					case "BCFKSBLOB":
						AttachmentKind(22);
						break;
					case "PKCS11":
						AttachmentKind(23);
						break;
					case "AUTO":
						AttachmentKind(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentTitle()
		{
			string __dmp__result = nativeSession.pu().dWh();
			return __dmp__result;
		}

		public virtual void AttachmentTitle(string value)
		{
			try
			{
				nativeSession.pu().U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentHeader()
		{
			string __dmp__result = nativeSession.pu().dda();
			return __dmp__result;
		}

		public virtual string AttachmentFileName()
		{
			string __dmp__result = nativeSession.pu().dWo();
			return __dmp__result;
		}

		public virtual string AttachmentFileExtension()
		{
			string __dmp__result = nativeSession.pu().dWp();
			return __dmp__result;
		}

		public virtual string AttachmentContentId()
		{
			string __dmp__result = nativeSession.pu().dWv();
			return __dmp__result;
		}

		public virtual string AttachmentAlias()
		{
			string __dmp__result = nativeSession.pu().dWz();
			return __dmp__result;
		}

		public virtual void AttachmentAlias(string value)
		{
			try
			{
				nativeSession.pu().b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int AttachmentOrder()
		{
			int __dmp__result = nativeSession.pu().dim();
			return __dmp__result;
		}

		/// <summary>
		/// The order value goes through nV, while the getter reads dim on the same object.
		/// </summary>
		public virtual void AttachmentOrder(int value)
		{
			try
			{
				nativeSession.pu().nV(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string AttachmentTag()
		{
			string __dmp__result = nativeSession.pu().did();
			return __dmp__result;
		}

		/// <summary>
		/// The embed list works like the attachment list but goes through nativeSession.sQ, and
		/// clearing sends an argument-less KeyMaterial. This sQ belongs to the session and is a
		/// different method from ByteConverter.sQ used by the byte setters.
		/// </summary>
		public virtual void ClearEmbeds()
		{
			try
			{
				nativeSession.sQ(new KeyMaterial());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The single-argument overloads take either a string or a byte array, and the byte array
		/// is cloned first.
		/// </summary>
		public virtual void AddEmbed(string SSLCertStore)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStore));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(byte[] SSLCertStoreB)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial((byte[]) SSLCertStoreB?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// String forms with four and five arguments. The variants that follow swap in byte[] for
		/// the store, the subject or both, and clone each one.
		/// </summary>
		public virtual void AddEmbed(int SSLCertStoreType, string SSLCertStore, string SSLCertStorePassword,
			string SSLCertSubject)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, SSLCertStore, SSLCertStorePassword, SSLCertSubject));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(int SSLCertStoreType, string SSLCertStore, string SSLCertStorePassword, string SSLCertSubject,
			string SSLCertEncoding)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, SSLCertStore, SSLCertStorePassword, SSLCertSubject, SSLCertEncoding));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(int SSLCertStoreType, string SSLCertStore, string SSLCertStorePassword,
			byte[] SSLCertSubject)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, SSLCertStore, SSLCertStorePassword, (byte[]) SSLCertSubject?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(int SSLCertStoreType, byte[] SSLCertStore, string SSLCertStorePassword,
			string SSLCertSubject)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, (byte[]) SSLCertStore?.Clone(), SSLCertStorePassword, SSLCertSubject));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(int SSLCertStoreType, byte[] SSLCertStore, string SSLCertStorePassword, string SSLCertSubject,
			string SSLCertEncoding)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, (byte[]) SSLCertStore?.Clone(), SSLCertStorePassword, SSLCertSubject,
					SSLCertEncoding));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void AddEmbed(int SSLCertStoreType, byte[] SSLCertStore, string SSLCertStorePassword,
			byte[] SSLCertSubject)
		{
			try
			{
				nativeSession.sQ(new KeyMaterial(SSLCertStoreType, (byte[]) SSLCertStore?.Clone(), SSLCertStorePassword,
					(byte[]) SSLCertSubject?.Clone()));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns true when UJ() is null. Every Embed* accessor dereferences UJ() without a check,
		/// so call this first.
		/// </summary>
		public virtual bool IsEmbedMissing()
		{
			try
			{
				return nativeSession.UJ() == null;
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedName()
		{
			string __dmp__result = nativeSession.UJ().dWW();
			return __dmp__result;
		}

		public virtual byte[] EmbedData()
		{
			byte[] __dmp__result = nativeSession.UJ().ddu();
			return __dmp__result;
		}

		public virtual void EmbedData(byte[] value)
		{
			try
			{
				nativeSession.UJ().K((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Takes the same path as AttachmentData's range form, but writes through UJ().K.
		/// </summary>
		public virtual void EmbedData(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.UJ().K(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void EmbedData(string value)
		{
			try
			{
				nativeSession.UJ().K(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedType()
		{
			string __dmp__result = nativeSession.UJ().dWi();
			return __dmp__result;
		}

		public virtual string EmbedPath()
		{
			string __dmp__result = nativeSession.UJ().dWm();
			return __dmp__result;
		}

		public virtual void EmbedPath(string value)
		{
			try
			{
				nativeSession.UJ().y(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedCharset()
		{
			string __dmp__result = nativeSession.UJ().dih();
			return __dmp__result;
		}

		public virtual string EmbedUrl()
		{
			string __dmp__result = nativeSession.UJ().dik();
			return __dmp__result;
		}

		public virtual string EmbedDescription()
		{
			string __dmp__result = nativeSession.UJ().diR();
			return __dmp__result;
		}

		public virtual string EmbedId()
		{
			string __dmp__result = nativeSession.UJ().dWR();
			return __dmp__result;
		}

		public virtual string EmbedLabel()
		{
			string __dmp__result = nativeSession.UJ().dWB();
			return __dmp__result;
		}

		public virtual bool EmbedInline()
		{
			bool __dmp__result = nativeSession.UJ().dWS();
			return __dmp__result;
		}

		public virtual string EmbedMime()
		{
			string __dmp__result = nativeSession.UJ().dWl();
			return __dmp__result;
		}

		public virtual string EmbedFooter()
		{
			string __dmp__result = nativeSession.UJ().dWN();
			return __dmp__result;
		}

		public virtual string EmbedNote()
		{
			string __dmp__result = nativeSession.UJ().dWx();
			return __dmp__result;
		}

		public virtual void EmbedNote(string value)
		{
			try
			{
				nativeSession.UJ().j(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int EmbedIndex()
		{
			int __dmp__result = nativeSession.UJ().dWY();
			return __dmp__result;
		}

		public virtual string EmbedSubject()
		{
			string __dmp__result = nativeSession.UJ().dWa();
			return __dmp__result;
		}

		public virtual string EmbedBody()
		{
			string __dmp__result = nativeSession.UJ().dWF();
			return __dmp__result;
		}

		public virtual byte[] EmbedBytes()
		{
			byte[] __dmp__result = nativeSession.UJ().ddS();
			return __dmp__result;
		}

		public virtual void EmbedBytes(byte[] value)
		{
			try
			{
				nativeSession.UJ().H((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void EmbedBytes(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.UJ().H(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void EmbedBytes(string value)
		{
			try
			{
				nativeSession.UJ().H(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedSource()
		{
			string __dmp__result = nativeSession.UJ().ddB();
			return __dmp__result;
		}

		public virtual void EmbedSource(string value)
		{
			try
			{
				nativeSession.UJ().X(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int EmbedKind()
		{
			int __dmp__result = nativeSession.UJ().ddN();
			return __dmp__result;
		}

		/// <summary>
		/// Uses the same table as AttachmentKindName: 0 through 23 in order, plus 99 for AUTO.
		/// </summary>
		public virtual string EmbedKindName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = EmbedKind();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "USER";
						break;
					case 1:
						__dmp__result = "MACHINE";
						break;
					case 2:
						__dmp__result = "PFXFILE";
						break;
					case 3:
						__dmp__result = "PFXBLOB";
						break;
					case 4:
						__dmp__result = "JKSFILE";
						break;
					case 5:
						__dmp__result = "JKSBLOB";
						break;
					case 6:
						__dmp__result = "PEMKEY_FILE";
						break;
					case 7:
						__dmp__result = "PEMKEY_BLOB";
						break;
					case 8:
						__dmp__result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						__dmp__result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						__dmp__result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						__dmp__result = "P7BFILE";
						break;
					case 12:
						__dmp__result = "P7BBLOB";
						break;
					case 13:
						__dmp__result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						__dmp__result = "PPKFILE";
						break;
					case 15:
						__dmp__result = "PPKBLOB";
						break;
					case 16:
						__dmp__result = "XMLFILE";
						break;
					case 17:
						__dmp__result = "XMLBLOB";
						break;
					case 18:
						__dmp__result = "JWKFILE";
						break;
					case 19:
						__dmp__result = "JWKBLOB";
						break;
					case 20:
						__dmp__result = "SECURITY_KEY";
						break;
					case 21:
						__dmp__result = "BCFKSFILE";
						break;
					case 22:
						__dmp__result = "BCFKSBLOB";
						break;
					case 23:
						__dmp__result = "PKCS11";
						break;
					case 99:
						__dmp__result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void EmbedKind(int value)
		{
			try
			{
				nativeSession.UJ().n(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Case-insensitive inverse. For example, "jwkblob" stores 19, and any label not in the
		/// table becomes a ClientException.
		/// </summary>
		public virtual void EmbedKindName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "USER":
						EmbedKind(0);
						break;
					case "MACHINE":
						EmbedKind(1);
						break;
					case "PFXFILE":
						EmbedKind(2);
						break;
					case "PFXBLOB":
						EmbedKind(3);
						break;
					case "JKSFILE":
						EmbedKind(4);
						break;
					case "JKSBLOB":
						EmbedKind(5);
						break;
					case "PEMKEY_FILE":
						EmbedKind(6);
						break;
					case "PEMKEY_BLOB":
						EmbedKind(7);
						break;
					case "PUBLIC_KEY_FILE":
						EmbedKind(8);
						break;
					case "PUBLIC_KEY_BLOB":
						EmbedKind(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						EmbedKind(10);
						break;
					case "P7BFILE":
						EmbedKind(11);
						break;
					case "P7BBLOB":
						EmbedKind(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						EmbedKind(13);
						break;
					case "PPKFILE":
						EmbedKind(14);
						break;
					case "PPKBLOB":
						EmbedKind(15);
						break;
					case "XMLFILE":
						EmbedKind(16);
						break;
					case "XMLBLOB":
						EmbedKind(17);
						break;
					case "JWKFILE":
						EmbedKind(18);
						break;
					case "JWKBLOB":
						EmbedKind(19);
						break;
					case "SECURITY_KEY":
						EmbedKind(20);
						break;
					case "BCFKSFILE":
						EmbedKind(21);
						break;
					case "BCFKSBLOB":
						EmbedKind(22);
						break;
					case "PKCS11":
						EmbedKind(23);
						break;
					case "AUTO":
						EmbedKind(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedTitle()
		{
			string __dmp__result = nativeSession.UJ().dWh();
			return __dmp__result;
		}

		public virtual void EmbedTitle(string value)
		{
			try
			{
				nativeSession.UJ().U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedHeader()
		{
			string __dmp__result = nativeSession.UJ().dda();
			return __dmp__result;
		}

		public virtual string EmbedFileName()
		{
			string __dmp__result = nativeSession.UJ().dWo();
			return __dmp__result;
		}

		public virtual string EmbedFileExtension()
		{
			string __dmp__result = nativeSession.UJ().dWp();
			return __dmp__result;
		}

		public virtual string EmbedContentId()
		{
			string __dmp__result = nativeSession.UJ().dWv();
			return __dmp__result;
		}

		public virtual string EmbedAlias()
		{
			string __dmp__result = nativeSession.UJ().dWz();
			return __dmp__result;
		}

		public virtual void EmbedAlias(string value)
		{
			try
			{
				nativeSession.UJ().b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int EmbedOrder()
		{
			int __dmp__result = nativeSession.UJ().dim();
			return __dmp__result;
		}

		public virtual void EmbedOrder(int value)
		{
			try
			{
				nativeSession.UJ().nV(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string EmbedTag()
		{
			string __dmp__result = nativeSession.UJ().did();
			return __dmp__result;
		}

		public virtual int TlsVersionMode()
		{
			int __dmp__result = nativeSession.Uw();
			return __dmp__result;
		}

		/// <summary>
		/// Codes are 0 AUTOMATIC, which is the constructor's starting value, 1 PLATFORM and 2
		/// INTERNAL.
		/// </summary>
		public virtual string TlsVersionModeName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = TlsVersionMode();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "AUTOMATIC";
						break;
					case 1:
						__dmp__result = "PLATFORM";
						break;
					case 2:
						__dmp__result = "INTERNAL";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void TlsVersionMode(int value)
		{
			try
			{
				nativeSession.su(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// For example, "Platform" upper-cases to PLATFORM and stores 1 through su.
		/// </summary>
		public virtual void TlsVersionModeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "AUTOMATIC":
						TlsVersionMode(0);
						break;
					case "PLATFORM":
						TlsVersionMode(1);
						break;
					case "INTERNAL":
						TlsVersionMode(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns true when UM() is null. Every Signature* accessor dereferences UM() without a
		/// check.
		/// </summary>
		public virtual bool IsSignatureMissing()
		{
			try
			{
				return nativeSession.UM() == null;
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureName()
		{
			string __dmp__result = nativeSession.UM().dWW();
			return __dmp__result;
		}

		/// <summary>
		/// In this group the ddu and K pair is exposed as SignatureBytes and the ddS and H pair as
		/// SignatureRawBytes. These match AttachmentData and AttachmentBytes in the other groups.
		/// </summary>
		public virtual byte[] SignatureBytes()
		{
			byte[] __dmp__result = nativeSession.UM().ddu();
			return __dmp__result;
		}

		public virtual void SignatureBytes(byte[] value)
		{
			try
			{
				nativeSession.UM().K((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SignatureBytes(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.UM().K(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SignatureBytes(string value)
		{
			try
			{
				nativeSession.UM().K(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureType()
		{
			string __dmp__result = nativeSession.UM().dWi();
			return __dmp__result;
		}

		public virtual string SignaturePath()
		{
			string __dmp__result = nativeSession.UM().dWm();
			return __dmp__result;
		}

		public virtual void SignaturePath(string value)
		{
			try
			{
				nativeSession.UM().y(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureCharset()
		{
			string __dmp__result = nativeSession.UM().dih();
			return __dmp__result;
		}

		public virtual string SignatureUrl()
		{
			string __dmp__result = nativeSession.UM().dik();
			return __dmp__result;
		}

		public virtual string SignatureDescription()
		{
			string __dmp__result = nativeSession.UM().diR();
			return __dmp__result;
		}

		public virtual string SignatureId()
		{
			string __dmp__result = nativeSession.UM().dWR();
			return __dmp__result;
		}

		public virtual string SignatureLabel()
		{
			string __dmp__result = nativeSession.UM().dWB();
			return __dmp__result;
		}

		public virtual bool SignatureInline()
		{
			bool __dmp__result = nativeSession.UM().dWS();
			return __dmp__result;
		}

		public virtual string SignatureMime()
		{
			string __dmp__result = nativeSession.UM().dWl();
			return __dmp__result;
		}

		public virtual string SignatureFooter()
		{
			string __dmp__result = nativeSession.UM().dWN();
			return __dmp__result;
		}

		public virtual string SignatureNote()
		{
			string __dmp__result = nativeSession.UM().dWx();
			return __dmp__result;
		}

		public virtual void SignatureNote(string value)
		{
			try
			{
				nativeSession.UM().j(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int SignatureIndex()
		{
			int __dmp__result = nativeSession.UM().dWY();
			return __dmp__result;
		}

		public virtual string SignatureSubject()
		{
			string __dmp__result = nativeSession.UM().dWa();
			return __dmp__result;
		}

		public virtual string SignatureBody()
		{
			string __dmp__result = nativeSession.UM().dWF();
			return __dmp__result;
		}

		public virtual byte[] SignatureRawBytes()
		{
			byte[] __dmp__result = nativeSession.UM().ddS();
			return __dmp__result;
		}

		/// <summary>
		/// Clones the array and writes it through UM().H, like AttachmentBytes(byte[]).
		/// </summary>
		public virtual void SignatureRawBytes(byte[] value)
		{
			try
			{
				nativeSession.UM().H((byte[]) value?.Clone());
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SignatureRawBytes(byte[] value, int valueLo, int valueHi)
		{
			try
			{
				nativeSession.UM().H(ByteConverter.BQ(value, valueLo, valueHi));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SignatureRawBytes(string value)
		{
			try
			{
				nativeSession.UM().H(ByteConverter.sQ(value));
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureSource()
		{
			string __dmp__result = nativeSession.UM().ddB();
			return __dmp__result;
		}

		public virtual void SignatureSource(string value)
		{
			try
			{
				nativeSession.UM().X(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int SignatureKind()
		{
			int __dmp__result = nativeSession.UM().ddN();
			return __dmp__result;
		}

		public virtual string SignatureKindName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = SignatureKind();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "USER";
						break;
					case 1:
						__dmp__result = "MACHINE";
						break;
					case 2:
						__dmp__result = "PFXFILE";
						break;
					case 3:
						__dmp__result = "PFXBLOB";
						break;
					case 4:
						__dmp__result = "JKSFILE";
						break;
					case 5:
						__dmp__result = "JKSBLOB";
						break;
					case 6:
						__dmp__result = "PEMKEY_FILE";
						break;
					case 7:
						__dmp__result = "PEMKEY_BLOB";
						break;
					case 8:
						__dmp__result = "PUBLIC_KEY_FILE";
						break;
					case 9:
						__dmp__result = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						__dmp__result = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						__dmp__result = "P7BFILE";
						break;
					case 12:
						__dmp__result = "P7BBLOB";
						break;
					case 13:
						__dmp__result = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						__dmp__result = "PPKFILE";
						break;
					case 15:
						__dmp__result = "PPKBLOB";
						break;
					case 16:
						__dmp__result = "XMLFILE";
						break;
					case 17:
						__dmp__result = "XMLBLOB";
						break;
					case 18:
						__dmp__result = "JWKFILE";
						break;
					case 19:
						__dmp__result = "JWKBLOB";
						break;
					case 20:
						__dmp__result = "SECURITY_KEY";
						break;
					case 21:
						__dmp__result = "BCFKSFILE";
						break;
					case 22:
						__dmp__result = "BCFKSBLOB";
						break;
					case 23:
						__dmp__result = "PKCS11";
						break;
					case 99:
						__dmp__result = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void SignatureKind(int value)
		{
			try
			{
				nativeSession.UM().n(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Uses the same label table as the other two kind setters. For example, "pkcs11" stores
		/// 23.
		/// </summary>
		public virtual void SignatureKindName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "USER":
						SignatureKind(0);
						break;
					case "MACHINE":
						SignatureKind(1);
						break;
					case "PFXFILE":
						SignatureKind(2);
						break;
					case "PFXBLOB":
						SignatureKind(3);
						break;
					case "JKSFILE":
						SignatureKind(4);
						break;
					case "JKSBLOB":
						SignatureKind(5);
						break;
					case "PEMKEY_FILE":
						SignatureKind(6);
						break;
					case "PEMKEY_BLOB":
						SignatureKind(7);
						break;
					case "PUBLIC_KEY_FILE":
						SignatureKind(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SignatureKind(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SignatureKind(10);
						break;
					case "P7BFILE":
						SignatureKind(11);
						break;
					case "P7BBLOB":
						SignatureKind(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SignatureKind(13);
						break;
					case "PPKFILE":
						SignatureKind(14);
						break;
					case "PPKBLOB":
						SignatureKind(15);
						break;
					case "XMLFILE":
						SignatureKind(16);
						break;
					case "XMLBLOB":
						SignatureKind(17);
						break;
					case "JWKFILE":
						SignatureKind(18);
						break;
					case "JWKBLOB":
						SignatureKind(19);
						break;
					case "SECURITY_KEY":
						SignatureKind(20);
						break;
					case "BCFKSFILE":
						SignatureKind(21);
						break;
					case "BCFKSBLOB":
						SignatureKind(22);
						break;
					case "PKCS11":
						SignatureKind(23);
						break;
					case "AUTO":
						SignatureKind(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureTitle()
		{
			string __dmp__result = nativeSession.UM().dWh();
			return __dmp__result;
		}

		public virtual void SignatureTitle(string value)
		{
			try
			{
				nativeSession.UM().U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureHeader()
		{
			string __dmp__result = nativeSession.UM().dda();
			return __dmp__result;
		}

		public virtual string SignatureFileName()
		{
			string __dmp__result = nativeSession.UM().dWo();
			return __dmp__result;
		}

		public virtual string SignatureFileExtension()
		{
			string __dmp__result = nativeSession.UM().dWp();
			return __dmp__result;
		}

		public virtual string SignatureContentId()
		{
			string __dmp__result = nativeSession.UM().dWv();
			return __dmp__result;
		}

		public virtual string SignatureAlias()
		{
			string __dmp__result = nativeSession.UM().dWz();
			return __dmp__result;
		}

		public virtual void SignatureAlias(string value)
		{
			try
			{
				nativeSession.UM().b(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int SignatureOrder()
		{
			int __dmp__result = nativeSession.UM().dim();
			return __dmp__result;
		}

		public virtual void SignatureOrder(int value)
		{
			try
			{
				nativeSession.UM().nV(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string SignatureTag()
		{
			string __dmp__result = nativeSession.UM().did();
			return __dmp__result;
		}

		/// <summary>
		/// Read-only, since no method of this class writes the log path.
		/// </summary>
		public virtual string LogPath()
		{
			string __dmp__result = nativeSession.bz();
			return __dmp__result;
		}

		/// <summary>
		/// The constructor seeds this value with 60 through ddE, the same call RetryCount(int)
		/// makes.
		/// </summary>
		public virtual int RetryCount()
		{
			int __dmp__result = nativeSession.pd();
			return __dmp__result;
		}

		public virtual void RetryCount(int value)
		{
			try
			{
				nativeSession.ddE(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Returns the array from RU() as it comes; unlike the byte setters, this method clones
		/// nothing.
		/// </summary>
		public virtual byte[] ReceivedBytes()
		{
			byte[] __dmp__result = nativeSession.RU();
			return __dmp__result;
		}

		/// <summary>
		/// A long-valued limit. The constructor passes 0L through OB, the call this setter uses.
		/// </summary>
		public virtual long MaxBytes()
		{
			long __dmp__result = nativeSession.RP();
			return __dmp__result;
		}

		public virtual void MaxBytes(long value)
		{
			try
			{
				nativeSession.OB(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// ServerVersion is read-only. ClientVersion below is writable through jS, which the
		/// constructor also calls with an empty string.
		/// </summary>
		public virtual string ServerVersion()
		{
			string __dmp__result = nativeSession.Rs();
			return __dmp__result;
		}

		public virtual string ClientVersion()
		{
			string __dmp__result = nativeSession.bx();
			return __dmp__result;
		}

		public virtual void ClientVersion(string value)
		{
			try
			{
				nativeSession.jS(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string HostKeyFingerprint()
		{
			string __dmp__result = nativeSession.vE();
			return __dmp__result;
		}

		/// <summary>
		/// Write-only here, with no getter exposed. The constructor sends an empty string through
		/// the same dWp call.
		/// </summary>
		public virtual void Locale(string value)
		{
			try
			{
				nativeSession.dWp(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual int OutputFormat()
		{
			int __dmp__result = nativeSession.dig();
			return __dmp__result;
		}

		/// <summary>
		/// Codes are 0 TEXT, 1 XML and 2 FULL_XML. Writes go through L.
		/// </summary>
		public virtual string OutputFormatName()
		{
			int nativeResult;
			string __dmp__result;
			try
			{
				nativeResult = OutputFormat();
				switch (nativeResult)
				{
					case 0:
						__dmp__result = "TEXT";
						break;
					case 1:
						__dmp__result = "XML";
						break;
					case 2:
						__dmp__result = "FULL_XML";
						break;
					default:
						throw new EdiException("The Enum value '" + nativeResult + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}

			return __dmp__result;
		}

		public virtual void OutputFormat(int value)
		{
			try
			{
				nativeSession.L(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void OutputFormatName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (value.ToUpper())
				{
					case "TEXT":
						OutputFormat(0);
						break;
					case "XML":
						OutputFormat(1);
						break;
					case "FULL_XML":
						OutputFormat(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Read-only indexed view of the dih() entries, each cast to ElementAttribute.
		/// nativeSession.dih() is a different call from the pu().dih() that AttachmentCharset uses.
		/// </summary>
		public virtual string RecordAddress(int index)
		{
			string __dmp__result = ((ElementAttribute) nativeSession.dih()[index]).A();
			return __dmp__result;
		}

		public virtual string RecordName(int index)
		{
			string __dmp__result = ((ElementAttribute) nativeSession.dih()[index]).b();
			return __dmp__result;
		}

		public virtual string RecordType(int index)
		{
			string __dmp__result = ((ElementAttribute) nativeSession.dih()[index]).U();
			return __dmp__result;
		}

		public virtual string RecordTtl(int index)
		{
			string __dmp__result = ((ElementAttribute) nativeSession.dih()[index]).M();
			return __dmp__result;
		}

		/// <summary>
		/// The dik() entries are cast to FeedNode. As with the other lists, the list is fetched on
		/// each call and index checking is left to its indexer.
		/// </summary>
		public virtual string EntryName(int index)
		{
			string __dmp__result = ((FeedNode) nativeSession.dik()[index]).U();
			return __dmp__result;
		}

		public virtual string EntryValue(int index)
		{
			string __dmp__result = ((FeedNode) nativeSession.dik()[index]).G();
			return __dmp__result;
		}

		public virtual string EntryFlag(int index)
		{
			string __dmp__result = ((FeedNode) nativeSession.dik()[index]).X();
			return __dmp__result;
		}

		public virtual string EntryStatus(int index)
		{
			string __dmp__result = ((FeedNode) nativeSession.dik()[index]).vs();
			return __dmp__result;
		}

		/// <summary>
		/// LastError, LastWarning, LastRequest and LastResponse read straight from the session
		/// without wrapping.
		/// </summary>
		public virtual string LastError()
		{
			string __dmp__result = nativeSession.diR();
			return __dmp__result;
		}

		public virtual string LastWarning()
		{
			string __dmp__result = nativeSession.diT();
			return __dmp__result;
		}

		public virtual string LastRequest()
		{
			string __dmp__result = nativeSession.dil();
			return __dmp__result;
		}

		public virtual string LastResponse()
		{
			string __dmp__result = nativeSession.diS();
			return __dmp__result;
		}

		/// <summary>
		/// Setter paired with LastRequest(). The constructor passes an empty string through the
		/// same U call.
		/// </summary>
		public virtual void LastRequest(string value)
		{
			try
			{
				nativeSession.U(value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string Cookies()
		{
			string __dmp__result = nativeSession.diB();
			return __dmp__result;
		}

		public virtual string Referer()
		{
			string __dmp__result = nativeSession.diN();
			return __dmp__result;
		}

		/// <summary>
		/// The three SetCustomOption variants forward the same key and value to three different
		/// native calls: Ba, j and q.
		/// </summary>
		public virtual void SetCustomOption3(string Key, string Value)
		{
			try
			{
				nativeSession.Ba(Key, Value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SetCustomOption(string Key, string Value)
		{
			try
			{
				nativeSession.j(Key, Value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void SetCustomOption2(string Key, string Value)
		{
			try
			{
				nativeSession.q(Key, Value);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Reads through A(Key). Unlike the plain getters, it wraps EdiException as
		/// ClientException.
		/// </summary>
		public virtual string GetCustomOption(string Key)
		{
			try
			{
				return nativeSession.A(Key);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// The action methods from here on take no data or a single string and follow the setter
		/// pattern of wrapping EdiException.
		/// </summary>
		public virtual void Reset()
		{
			try
			{
				nativeSession.dWu();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string ReadValue(string SSLCertStore)
		{
			try
			{
				return nativeSession.ddB(SSLCertStore);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Flush()
		{
			try
			{
				nativeSession.ph();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Refresh()
		{
			try
			{
				nativeSession.dWC();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// HasOption and ContainsKey both take a parameter named SSLCertStore but forward it to
		/// different calls, D and s.
		/// </summary>
		public virtual bool HasOption(string SSLCertStore)
		{
			try
			{
				return nativeSession.D(SSLCertStore);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Commit()
		{
			try
			{
				nativeSession.pi();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Rollback()
		{
			try
			{
				nativeSession.pR();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Stop()
		{
			try
			{
				nativeSession.dWJ();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual void Cancel()
		{
			try
			{
				nativeSession.dWx();
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual bool ContainsKey(string SSLCertStore)
		{
			try
			{
				return nativeSession.s(SSLCertStore);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		public virtual string Lookup(string Key)
		{
			try
			{
				return nativeSession.f(Key);
			}
			catch (EdiException r)
			{
				throw new ClientException(r);
			}
		}

		/// <summary>
		/// Each Forward* method checks the listener for null and otherwise calls one EventListener
		/// method with the same arguments in the same order. None of them has a try, so anything
		/// the listener throws reaches the caller unchanged.
		/// </summary>
		public virtual void ForwardProgress(int stateConn, string descriptionConn)
		{
			bool tmpVarStateConn = eventListener == null;
			if (!tmpVarStateConn)
			{
				eventListener.m(stateConn, descriptionConn);
			}
		}

		public virtual void ForwardLog(string changedItem, int paramsAffected, string name)
		{
			bool tmpVarChangedItem = eventListener == null;
			if (!tmpVarChangedItem)
			{
				eventListener.m(changedItem, paramsAffected, name);
			}
		}

		/// <summary>
		/// Uses the two-argument overload of d; ForwardResult and ForwardLine pick other overloads
		/// of d by arity.
		/// </summary>
		public virtual void ForwardError(int location, string redirectURL)
		{
			bool tmpVarLocation = eventListener == null;
			if (!tmpVarLocation)
			{
				eventListener.d(location, redirectURL);
			}
		}

		public virtual void ForwardStatus(int code)
		{
			bool tmpVarCode = eventListener == null;
			if (!tmpVarCode)
			{
				eventListener.m(code);
			}
		}

		public virtual void ForwardData(int respCode, string respStatus)
		{
			bool tmpVarRespCode = eventListener == null;
			if (!tmpVarRespCode)
			{
				eventListener.W(respCode, respStatus);
			}
		}

		public virtual void ForwardWarning(string header, string value)
		{
			bool tmpVarHeader = eventListener == null;
			if (!tmpVarHeader)
			{
				eventListener.i(header, value);
			}
		}

		public virtual void ForwardResult(int location, string header, string value)
		{
			bool tmpVarLocation = eventListener == null;
			if (!tmpVarLocation)
			{
				eventListener.d(location, header, value);
			}
		}

		/// <summary>
		/// The bool[] is passed by reference, not cloned, so the listener can change elements that
		/// the caller then reads.
		/// </summary>
		public virtual void ForwardFlags(string certEncoded, bool[] valid)
		{
			bool tmpVarCertEncoded = eventListener == null;
			if (!tmpVarCertEncoded)
			{
				eventListener.g(certEncoded, valid);
			}
		}

		/// <summary>
		/// The listener's m is overloaded. The 2-, 3-, 1-, 6- and 5-argument relays all call m, and
		/// the argument list chooses the overload.
		/// </summary>
		public virtual void ForwardTransfer(string certEncoded, string certIssuer, string certSubject, string certFingerprint,
			string certFingerprintSHA1, bool valid)
		{
			bool tmpVarCertEncoded = eventListener == null;
			if (!tmpVarCertEncoded)
			{
				eventListener.m(certEncoded, certIssuer, certSubject, certFingerprint, certFingerprintSHA1, valid);
			}
		}

		/// <summary>
		/// The byte[] and bool[] arguments go to the listener as the same references the caller
		/// passed.
		/// </summary>
		public virtual void ForwardSend(byte[] certEncodedB, string certIssuer, string certSubject, string certFingerprint,
			bool[] valid)
		{
			bool tmpVarCertEncodedB = eventListener == null;
			if (!tmpVarCertEncodedB)
			{
				eventListener.m(certEncodedB, certIssuer, certSubject, certFingerprint, valid);
			}
		}

		public virtual void ForwardLine(string connEvent)
		{
			bool tmpVarConnEvent = eventListener == null;
			if (!tmpVarConnEvent)
			{
				eventListener.d(connEvent);
			}
		}

		public virtual void ForwardCode(int direction)
		{
			bool tmpVarDirection = eventListener == null;
			if (!tmpVarDirection)
			{
				eventListener.W(direction);
			}
		}

		public virtual void ForwardPayload(string item, int percentDone, string statusInfo)
		{
			bool tmpVarItem = eventListener == null;
			if (!tmpVarItem)
			{
				eventListener.W(item, percentDone, statusInfo);
			}
		}

		/// <summary>
		/// bytesTransferred is a long, so counts above the int range reach the listener intact.
		/// </summary>
		public virtual void ForwardCount(int direction, long bytesTransferred, int percentDone)
		{
			bool tmpVarDirection = eventListener == null;
			if (!tmpVarDirection)
			{
				eventListener.i(direction, bytesTransferred, percentDone);
			}
		}
	}
}
