/*
 * Presents one DriveService instance as a flat set of getters, setters and actions, and relays
 * events back out to an optional EventSink2. Nearly every member goes to _outConnection in one of
 * three ways: directly, through a nested settings object the service returns (about info, proxy,
 * credential, connection state, three key stores), or by index into one of its lists. Setters and
 * actions catch EdiException and rethrow it as ClientException, while most plain getters let
 * exceptions pass unchanged. Paired switch methods translate integer enum codes to and from fixed
 * uppercase names. The constructor seeds defaults, Dispose releases the service, and only the
 * Forward methods read the sink.
 */
using System;
using System.Security;
using System.IO;
using System.ComponentModel;
namespace Archiving
{
	/// <summary>
	/// Holds two connections that point in opposite directions: _outConnection receives every
	/// property read, write and action, and _inConnection receives the relayed events. Nested
	/// settings objects and list elements are never cached here. Each call fetches them again from
	/// the service, so this class keeps no state apart from the two fields.
	/// </summary>
	internal class ComponentFacade : ComponentBase, IBlobRequestTarget, ISecureClient, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and cleared only by Dispose, and nothing recreates it. After
		/// Dispose, or when the DriveService constructor itself threw, every member that
		/// dereferences it throws NullReferenceException, which the EdiException handlers do not
		/// catch.
		/// </summary>
		private DriveService _outConnection = null;
		/// <summary>
		/// May be null, because the parameterless constructor passes null. Each Forward method
		/// checks it on every call, so a null sink silently drops every event. Dispose leaves this
		/// field alone.
		/// </summary>
		private EventSink2 _inConnection = null;
		/// <summary>
		/// Chains to the one-argument constructor with a null sink, which chains again with a null
		/// second argument. The instance therefore has no event sink, and DriveService receives the
		/// facade itself in both argument positions.
		/// </summary>
		public ComponentFacade() : this(null)
		{
		}
		/// <summary>
		/// Keeps the given sink and lets the main constructor substitute the facade for the missing
		/// second argument.
		/// </summary>
		public ComponentFacade(EventSink2 inConnection) : this(inConnection, null)
		{
		}
		/// <summary>
		/// All initialisation happens here, because the other two constructors only chain into this
		/// one.
		/// </summary>
		public ComponentFacade(EventSink2 inConnection, object lockDisplay)
		{
			_inConnection = inConnection;
			// An EdiException from the DriveService constructor or from any default call below is
			// swallowed, so construction never fails because of it. If the constructor threw,
			// _outConnection stays null. If a later call threw, the defaults after it are simply
			// not applied, so the order of the calls decides which defaults survive a failure.
			try
			{
				// When lockDisplay is null the facade is passed in its place, so DriveService gets
				// a non-null second argument whatever the caller supplies.
				_outConnection = new DriveService(this, lockDisplay ?? this);
				// These defaults use the same service calls as the public setters. SetRootPath
				// matches SetPrimaryValue, j(0) matches SetEncryptionCode (code 0 is named AES by
				// GetEncryptionName), and w("") matches SetWorkingFolder. V(false) matches
				// SetSessionFlag, su(0) matches SetRuntimeMode (0 is AUTOMATIC), and ddE(60)
				// matches SetTimeoutSeconds.
				_outConnection.SetRootPath("");
				_outConnection.j(0);
				_outConnection.w("");
				_outConnection.V(false);
				_outConnection.su(0);
				_outConnection.ddE(60);
			}
			catch (EdiException)
			{
			}
		}
		/// <summary>
		/// Disposes the service once and then nulls the field, so a second Dispose does nothing.
		/// The sink is left in place, so Forward methods keep relaying after disposal while members
		/// backed by the service throw NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			if (_outConnection != null)
			{
				_outConnection.Dispose();
				_outConnection = null;
			}
		}
		/// <summary>
		/// The option getters below call GetAboutInfo again on every read and never check it for
		/// null, so callers test this first. A null result would make each of those getters throw
		/// NullReferenceException. Unlike them, this check wraps an EdiException from the service
		/// in ClientException.
		/// </summary>
		public virtual bool HasNoOptions()
		{
			try
			{
				return _outConnection.GetAboutInfo() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This getter and the seven after it each read one member of the current about-info
		/// object. They have no handler, so any exception from the service reaches the caller
		/// unwrapped.
		/// </summary>
		public virtual bool GetOptionFlag()
		{
			return _outConnection.GetAboutInfo().O();
		}
		public virtual long GetOptionCount()
		{
			return _outConnection.GetAboutInfo().I();
		}
		public virtual string GetOptionName()
		{
			return _outConnection.GetAboutInfo().c();
		}
		public virtual string GetOptionLabel()
		{
			return _outConnection.GetAboutInfo().r();
		}
		public virtual string GetOptionTitle()
		{
			return _outConnection.GetAboutInfo().w();
		}
		public virtual long GetOptionSize()
		{
			return _outConnection.GetAboutInfo().G();
		}
		public virtual long GetOptionLimit()
		{
			return _outConnection.GetAboutInfo().V();
		}
		public virtual long GetOptionBound()
		{
			return _outConnection.GetAboutInfo().H();
		}
		/// <summary>
		/// Reads through GetRootPath, the counterpart of the SetRootPath call that SetPrimaryValue
		/// makes and that the constructor seeds with an empty string.
		/// </summary>
		public virtual string GetPrimaryValue()
		{
			return _outConnection.GetRootPath();
		}
		/// <summary>
		/// Writes the root path. An EdiException, for instance for a value the service refuses,
		/// comes back as ClientException.
		/// </summary>
		public virtual void SetPrimaryValue(string value)
		{
			try
			{
				_outConnection.SetRootPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The getter and setter here reach different service members, GetParentName and
		/// SetChangesPageToken. Do not assume that a value written through SetSecondaryValue reads
		/// back through GetSecondaryValue.
		/// </summary>
		public virtual string GetSecondaryValue()
		{
			return _outConnection.GetParentName();
		}
		public virtual void SetSecondaryValue(string value)
		{
			try
			{
				_outConnection.SetChangesPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each channel accessor calls GetChangeResults again and casts the element at index to
		/// ChannelEntry. There is no range check and no handler, so a bad index or an element of
		/// another type throws straight to the caller. The channel accessors are read-only, and
		/// there is no setter for them here.
		/// </summary>
		public virtual bool GetChannelFlag(int index)
		{
			return ((ChannelEntry)_outConnection.GetChangeResults()[index]).U();
		}
		public virtual string GetChannelName(int index)
		{
			return ((ChannelEntry)_outConnection.GetChangeResults()[index]).w();
		}
		public virtual string GetChannelLabel(int index)
		{
			return ((ChannelEntry)_outConnection.GetChangeResults()[index]).K();
		}
		public virtual string GetChannelTag(int index)
		{
			return ((ChannelEntry)_outConnection.GetChangeResults()[index]).s();
		}
		public virtual int GetChannelCode(int index)
		{
			return ((ChannelEntry)_outConnection.GetChangeResults()[index]).H();
		}
		/// <summary>
		/// Like the secondary value, this pair is asymmetric: the getter returns ConfigureWriter()
		/// and the setter calls SetFilesPageToken. Trace each direction separately.
		/// </summary>
		public virtual string GetTargetHost()
		{
			return _outConnection.ConfigureWriter();
		}
		public virtual void SetTargetHost(string value)
		{
			try
			{
				_outConnection.SetFilesPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Primary rule accessors index into GetPendingFiles() and cast the element to RuleEntry.
		/// The list is fetched on every access, so an index is meaningful only while that list
		/// holds the same items. Getters pass every exception through. Setters wrap only
		/// EdiException, so an out-of-range index or a failed cast still escapes unwrapped.
		/// </summary>
		public virtual bool GetRuleFlag(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).w();
		}
		/// <summary>
		/// Writes through RuleEntry.j, the counterpart of w read by GetRuleFlag. The value goes
		/// straight to the element with no check here.
		/// </summary>
		public virtual void SetRuleFlag(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleName(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).f();
		}
		public virtual void SetRuleName(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleValue(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).c();
		}
		public virtual void SetRuleValue(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).G(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read-only in this class. Source, Url, Address, Path, Scope, Limit, Priority, Hidden and
		/// Comment also have getters without matching setters.
		/// </summary>
		public virtual string GetRuleAlias(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).H();
		}
		public virtual string GetRuleTarget(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).O();
		}
		public virtual void SetRuleTarget(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).O(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleSource(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).y();
		}
		/// <summary>
		/// The getter reads e() while SetRuleMode writes A(). Rule getters and setters use separate
		/// RuleEntry member names throughout, so a new setter must be paired by behaviour, not by
		/// name.
		/// </summary>
		public virtual string GetRuleMode(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).e();
		}
		public virtual void SetRuleMode(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).A(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleRealm(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).D();
		}
		public virtual void SetRuleRealm(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).L(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleDescription(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).r();
		}
		public virtual void SetRuleDescription(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).P(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Url, Address and Path read JA, Jw and Jf. The secondary rule set further down reads
		/// these same members under different names.
		/// </summary>
		public virtual string GetRuleUrl(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).JA();
		}
		public virtual string GetRuleAddress(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jw();
		}
		public virtual string GetRulePath(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jf();
		}
		public virtual string GetRuleHost(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jc();
		}
		public virtual void SetRuleHost(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRuleScope(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jy();
		}
		/// <summary>
		/// Returns a long, unlike the int priority and the string fields. The value is passed back
		/// exactly as RuleEntry.Jt returns it.
		/// </summary>
		public virtual long GetRuleLimit(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jt();
		}
		public virtual bool GetRuleEnabled(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).JO();
		}
		public virtual void SetRuleEnabled(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).Md(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool GetRuleRequired(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Je();
		}
		public virtual void SetRuleRequired(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetPendingFiles()[index]).Mu(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetRulePriority(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).JD();
		}
		public virtual bool GetRuleHidden(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).Jr();
		}
		public virtual string GetRuleComment(int index)
		{
			return ((RuleEntry)_outConnection.GetPendingFiles()[index]).wA();
		}
		/// <summary>
		/// Reads through the ChannelCore view of the service. The cast is checked at run time and
		/// sits outside any handler, so if it failed the caller would get InvalidCastException
		/// rather than ClientException.
		/// </summary>
		public virtual int GetBaseStatus()
		{
			return ((ChannelCore)_outConnection).s();
		}
		public virtual int GetEncryptionCode()
		{
			return _outConnection.zd();
		}
		/// <summary>
		/// Maps the code from GetEncryptionCode to a name, 0 to 12 in the order AES, BLOWFISH, CAST
		/// and so on to XSALSA_20. For example, 9 gives TWOFISH. Any other code, such as 13 or -1,
		/// raises EdiException with that number in the message, and the handler turns it into
		/// ClientException. Because the code read is inside the try, an EdiException from it is
		/// wrapped as well.
		/// </summary>
		public virtual string GetEncryptionName()
		{
			try
			{
				int iEncryptionMethod = GetEncryptionCode();
				switch (iEncryptionMethod)
				{
				case 0:
					return "AES";
				case 1:
					return "BLOWFISH";
				case 2:
					return "CAST";
				case 3:
					return "DES";
				case 4:
					return "IDEA";
				case 5:
					return "RC2";
				case 6:
					return "RC4";
				case 7:
					return "TEA";
				case 8:
					return "TRIPLE_DES";
				case 9:
					return "TWOFISH";
				case 10:
					return "RIJNDAEL";
				case 11:
					return "CHA_CHA";
				case 12:
					return "XSALSA_20";
				}
				throw new EdiException("The Enum value '" + iEncryptionMethod + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// No range check happens here, so this accepts any int. A code outside 0 to 12 that the
		/// service stores is reported only later, when GetEncryptionName fails to name it.
		/// </summary>
		public virtual void SetEncryptionCode(int iEncryptionMethod)
		{
			try
			{
				_outConnection.j(iEncryptionMethod);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// A null name is reported as EdiException, and hence ClientException, before ToUpper could
		/// throw NullReferenceException. On a match it delegates to SetEncryptionCode, so the same
		/// service call handles both the numeric and the named path.
		/// </summary>
		public virtual void SetEncryptionName(string EncryptionMethod)
		{
			try
			{
				if (EncryptionMethod == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching uses the uppercased text, so "blowfish", "Blowfish" and "BLOWFISH" all
				// select code 1. ToUpper follows the current culture, so letters whose uppercase
				// form changes with culture can affect the match.
				switch (EncryptionMethod.ToUpper())
				{
				case "AES":
					SetEncryptionCode(0);
					return;
				case "BLOWFISH":
					SetEncryptionCode(1);
					return;
				case "CAST":
					SetEncryptionCode(2);
					return;
				case "DES":
					SetEncryptionCode(3);
					return;
				case "IDEA":
					SetEncryptionCode(4);
					return;
				case "RC2":
					SetEncryptionCode(5);
					return;
				case "RC4":
					SetEncryptionCode(6);
					return;
				case "TEA":
					SetEncryptionCode(7);
					return;
				case "TRIPLE_DES":
					SetEncryptionCode(8);
					return;
				case "TWOFISH":
					SetEncryptionCode(9);
					return;
				case "RIJNDAEL":
					SetEncryptionCode(10);
					return;
				case "CHA_CHA":
					SetEncryptionCode(11);
					return;
				case "XSALSA_20":
					SetEncryptionCode(12);
					return;
				}
				// Reached for any string not in the table, including the empty string or padded
				// text such as " AES". The caller's text, not the uppercased copy, goes into the
				// message.
				throw new EdiException("The Enum string value '" + EncryptionMethod + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The getter reads zg() and the setter calls c(), so this pair also uses two separate
		/// service members.
		/// </summary>
		public virtual string GetSecretValue()
		{
			return _outConnection.zg();
		}
		public virtual void SetSecretValue(string value)
		{
			try
			{
				_outConnection.c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Builds a new ResetRequest on each call and hands it to the service. Nothing about the
		/// request is kept on this side.
		/// </summary>
		public virtual void SendRequest()
		{
			try
			{
				_outConnection.wR(new ResetRequest());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Guard for the proxy group. The proxy accessors below call Uy() again each time with no
		/// null check, so a null result here means those accessors throw NullReferenceException.
		/// </summary>
		public virtual bool HasNoProxySettings()
		{
			try
			{
				return _outConnection.Uy() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Proxy getters have no handler, while proxy setters wrap EdiException. All of them go
		/// through the object Uy() returns at the moment of the call.
		/// </summary>
		public virtual bool GetProxyFlag()
		{
			return _outConnection.Uy().M();
		}
		public virtual void SetProxyFlag(bool value)
		{
			try
			{
				_outConnection.Uy().D(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetProxyType()
		{
			return _outConnection.Uy().K();
		}
		/// <summary>
		/// The codes are not contiguous: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5 and 10 SOCKS4A. A
		/// stored 4 to 9, for example 4, ends in ClientException wrapping "The Enum value '4' is
		/// invalid."
		/// </summary>
		public virtual string GetProxyTypeName()
		{
			try
			{
				int iAuthState = GetProxyType();
				switch (iAuthState)
				{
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
				}
				throw new EdiException("The Enum value '" + iAuthState + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the raw code to the proxy object. Nothing here keeps it to the five codes
		/// GetProxyTypeName can name.
		/// </summary>
		public virtual void SetProxyType(int iAuthState)
		{
			try
			{
				_outConnection.Uy().K(iAuthState);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The input is uppercased first, so "socks4a" sets code 10, not 4. The names are distinct,
		/// so the order of the if checks does not change the result. Anything unmatched, including
		/// an empty string, falls through to the EdiException at the end.
		/// </summary>
		public virtual void SetProxyTypeName(string AuthState)
		{
			try
			{
				if (AuthState == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = AuthState.ToUpper();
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
				throw new EdiException("The Enum string value '" + AuthState + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyHost()
		{
			return _outConnection.Uy().f();
		}
		public virtual void SetProxyHost(string value)
		{
			try
			{
				_outConnection.Uy().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyUser()
		{
			return _outConnection.Uy().L();
		}
		public virtual void SetProxyUser(string value)
		{
			try
			{
				_outConnection.Uy().G(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the port as the proxy object holds it. SetProxyPort passes any int on without a
		/// range check here.
		/// </summary>
		public virtual int GetProxyPort()
		{
			return _outConnection.Uy().t();
		}
		public virtual void SetProxyPort(int value)
		{
			try
			{
				_outConnection.Uy().c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetProxyPassword()
		{
			return _outConnection.Uy().b();
		}
		public virtual void SetProxyPassword(string value)
		{
			try
			{
				_outConnection.Uy().I(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads bT() directly, with no handler and no nested object, so it depends only on
		/// _outConnection being set.
		/// </summary>
		public virtual bool GetConnectedFlag()
		{
			return _outConnection.bT();
		}
		/// <summary>
		/// The code is read and written through GetListResourcesScope and SetListResourcesScope, a
		/// matching pair.
		/// </summary>
		public virtual int GetAuthScope()
		{
			return _outConnection.GetListResourcesScope();
		}
		/// <summary>
		/// Maps 0 USER, 1 DOMAIN, 2 SHARED_DRIVE and 3 ALL_DRIVES. Any other stored value becomes
		/// ClientException.
		/// </summary>
		public virtual string GetAuthScopeName()
		{
			try
			{
				int iUrlType = GetAuthScope();
				switch (iUrlType)
				{
				case 0:
					return "USER";
				case 1:
					return "DOMAIN";
				case 2:
					return "SHARED_DRIVE";
				case 3:
					return "ALL_DRIVES";
				}
				throw new EdiException("The Enum value '" + iUrlType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetAuthScope(int value)
		{
			try
			{
				_outConnection.SetListResourcesScope(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// A null value throws EdiException before ToUpper, and "shared_drive" selects code 2. The
		/// hyphen-free, underscore form is the only spelling accepted.
		/// </summary>
		public virtual void SetAuthScopeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "USER")
					{
						SetAuthScope(0);
						return;
					}
					if (text == "DOMAIN")
					{
						SetAuthScope(1);
						return;
					}
					if (text == "SHARED_DRIVE")
					{
						SetAuthScope(2);
						return;
					}
					if (text == "ALL_DRIVES")
					{
						SetAuthScope(3);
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
		/// <summary>
		/// The constructor made the same w call with an empty string, so that empty string is the
		/// starting value written, unless the constructor's defaults stopped early.
		/// </summary>
		public virtual string GetWorkingFolder()
		{
			return _outConnection.zk();
		}
		public virtual void SetWorkingFolder(string value)
		{
			try
			{
				_outConnection.w(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The getter reads pY() and the setter calls ddv(). They are separate service members,
		/// with no check between them here.
		/// </summary>
		public virtual string GetTempFolder()
		{
			return _outConnection.pY();
		}
		public virtual void SetTempFolder(string value)
		{
			try
			{
				_outConnection.ddv(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Backed by GetStartPageToken and SetStartPageToken, so this getter and setter reach a
		/// matching pair of service members.
		/// </summary>
		public virtual string GetLogFolder()
		{
			return _outConnection.GetStartPageToken();
		}
		public virtual void SetLogFolder(string value)
		{
			try
			{
				_outConnection.SetStartPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Guard for the OAuth group. Every OAuth accessor below calls GetCredential() anew without
		/// a null check, so callers should see false here first.
		/// </summary>
		public virtual bool HasNoOAuthSettings()
		{
			try
			{
				return _outConnection.GetCredential() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// OAuth getters return what the credential object holds, unwrapped. The setters wrap
		/// EdiException. Client id, secret, redirect URI and scope each have a getter and setter
		/// reaching separate credential members.
		/// </summary>
		public virtual string GetOAuthClientId()
		{
			return _outConnection.GetCredential().j();
		}
		public virtual void SetOAuthClientId(string value)
		{
			try
			{
				_outConnection.GetCredential().V(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthClientSecret()
		{
			return _outConnection.GetCredential().O();
		}
		public virtual void SetOAuthClientSecret(string value)
		{
			try
			{
				_outConnection.GetCredential().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthRedirectUri()
		{
			return _outConnection.GetCredential().I();
		}
		public virtual void SetOAuthRedirectUri(string value)
		{
			try
			{
				_outConnection.GetCredential().r(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthScope()
		{
			return _outConnection.GetCredential().c();
		}
		public virtual void SetOAuthScope(string value)
		{
			try
			{
				_outConnection.GetCredential().G(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetOAuthFlowType()
		{
			return _outConnection.GetCredential().w();
		}
		/// <summary>
		/// Two codes only: 0 APPLICATION and 1 WEB. A stored 2 or above ends in ClientException.
		/// </summary>
		public virtual string GetOAuthFlowTypeName()
		{
			try
			{
				int iFlowType = GetOAuthFlowType();
				switch (iFlowType)
				{
				case 0:
					return "APPLICATION";
				case 1:
					return "WEB";
				}
				throw new EdiException("The Enum value '" + iFlowType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the code to the credential object unchecked, so only the name path limits it to 0
		/// or 1.
		/// </summary>
		public virtual void SetOAuthFlowType(int value)
		{
			try
			{
				_outConnection.GetCredential().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The null check comes before ToUpper, so null yields ClientException, not
		/// NullReferenceException. "web" selects 1.
		/// </summary>
		public virtual void SetOAuthFlowTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "APPLICATION")
					{
						SetOAuthFlowType(0);
						return;
					}
					if (text == "WEB")
					{
						SetOAuthFlowType(1);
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
		public virtual string GetOAuthAccessToken()
		{
			return _outConnection.GetCredential().r();
		}
		public virtual void SetOAuthAccessToken(string value)
		{
			try
			{
				_outConnection.GetCredential().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetOAuthGrantType()
		{
			return _outConnection.GetCredential().G();
		}
		/// <summary>
		/// Maps 0 AUTHORIZATION_CODE, 1 IMPLICIT, 2 PASSWORD and 3 CLIENT_CREDENTIALS, and throws
		/// for anything else.
		/// </summary>
		public virtual string GetOAuthGrantTypeName()
		{
			try
			{
				int iGrantType = GetOAuthGrantType();
				switch (iGrantType)
				{
				case 0:
					return "AUTHORIZATION_CODE";
				case 1:
					return "IMPLICIT";
				case 2:
					return "PASSWORD";
				case 3:
					return "CLIENT_CREDENTIALS";
				}
				throw new EdiException("The Enum value '" + iGrantType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetOAuthGrantType(int value)
		{
			try
			{
				_outConnection.GetCredential().O(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The uppercased text is compared in order, and "password" sets 2. SetOAuthGrantType does
		/// the actual write, so both paths end in the same credential call.
		/// </summary>
		public virtual void SetOAuthGrantTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "AUTHORIZATION_CODE")
					{
						SetOAuthGrantType(0);
						return;
					}
					if (text == "IMPLICIT")
					{
						SetOAuthGrantType(1);
						return;
					}
					if (text == "PASSWORD")
					{
						SetOAuthGrantType(2);
						return;
					}
					if (text == "CLIENT_CREDENTIALS")
					{
						SetOAuthGrantType(3);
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
		/// <summary>
		/// The refresh token, token value, authorization URL and token URL each have a getter and
		/// setter on the credential object, reaching separate members for each direction.
		/// </summary>
		public virtual string GetOAuthRefreshToken()
		{
			return _outConnection.GetCredential().V();
		}
		public virtual void SetOAuthRefreshToken(string value)
		{
			try
			{
				_outConnection.GetCredential().P(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthTokenValue()
		{
			return _outConnection.GetCredential().H();
		}
		public virtual void SetOAuthTokenValue(string value)
		{
			try
			{
				_outConnection.GetCredential().M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthAuthorizationUrl()
		{
			return _outConnection.GetCredential().q();
		}
		public virtual void SetOAuthAuthorizationUrl(string value)
		{
			try
			{
				_outConnection.GetCredential().s(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetOAuthTokenUrl()
		{
			return _outConnection.GetCredential().P();
		}
		public virtual void SetOAuthTokenUrl(string value)
		{
			try
			{
				_outConnection.GetCredential().q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read-only here, and the state comes from the credential object with no handler.
		/// </summary>
		public virtual string GetOAuthState()
		{
			return _outConnection.GetCredential().n();
		}
		/// <summary>
		/// The getter reads vC() and the setter calls dim(). The latter shares its name with the
		/// key-store member read by GetKeyStoreIndex but is called on the service, not on a
		/// key-store object.
		/// </summary>
		public virtual string GetSessionKey()
		{
			return _outConnection.vC();
		}
		public virtual void SetSessionKey(string value)
		{
			try
			{
				_outConnection.dim(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same V call the constructor makes with false, so the flag starts written as false.
		/// </summary>
		public virtual bool GetSessionFlag()
		{
			return _outConnection.zl();
		}
		public virtual void SetSessionFlag(bool value)
		{
			try
			{
				_outConnection.V(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Name entries come from the list returned by RG() and are cast to AttachmentItem. There
		/// is no range check here, and only the setter wraps EdiException.
		/// </summary>
		public virtual string GetNameEntry(int index)
		{
			return ((AttachmentItem)_outConnection.RG()[index]).G();
		}
		public virtual void SetNameEntry(int index, string value)
		{
			try
			{
				((AttachmentItem)_outConnection.RG()[index]).A(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetNameEntryAlias(int index)
		{
			return ((AttachmentItem)_outConnection.RG()[index]).r();
		}
		public virtual void SetNameEntryAlias(int index, string value)
		{
			try
			{
				((AttachmentItem)_outConnection.RG()[index]).b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The getter returns the string from IsJsonContent(), and the setter calls
		/// SetPermissionsPageToken. The two directions reach unrelated-looking members, so check
		/// both before relying on a round trip.
		/// </summary>
		public virtual string GetPrimaryName()
		{
			return _outConnection.IsJsonContent();
		}
		public virtual void SetPrimaryName(string value)
		{
			try
			{
				_outConnection.SetPermissionsPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Parameter accessors index into the list from GetCurrentName() and cast each element to
		/// ParameterEntry. Every parameter field has both a getter and a setter, unlike the rule
		/// and channel groups.
		/// </summary>
		public virtual bool GetParameterFlag(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).y();
		}
		public virtual void SetParameterFlag(int index, bool value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).O(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetParameterText(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).A();
		}
		public virtual void SetParameterText(int index, string value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).r(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetParameterLabel(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).n();
		}
		public virtual void SetParameterLabel(int index, string value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetParameterValue(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).G();
		}
		public virtual void SetParameterValue(int index, string value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).H(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Size, offset and length are ints passed through unchanged. No relation between them is
		/// checked here, so an offset plus length beyond size is left to ParameterEntry.
		/// </summary>
		public virtual int GetParameterSize(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).f();
		}
		public virtual void SetParameterSize(int index, int value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetParameterOffset(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).I();
		}
		public virtual void SetParameterOffset(int index, int value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetParameterLength(int index)
		{
			return ((ParameterEntry)_outConnection.GetCurrentName()[index]).V();
		}
		public virtual void SetParameterLength(int index, int value)
		{
			try
			{
				((ParameterEntry)_outConnection.GetCurrentName()[index]).f(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The three connect methods differ only in the AuthorizationEntry they build: no
		/// arguments, host and port, or host, port, user and password. Each hands it to jP, and
		/// arguments are not validated here, so a null host or a zero port reaches
		/// AuthorizationEntry as given.
		/// </summary>
		public virtual void Connect()
		{
			try
			{
				_outConnection.jP(new AuthorizationEntry());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ConnectToHost(string host, int port)
		{
			try
			{
				_outConnection.jP(new AuthorizationEntry(host, port));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ConnectWithCredentials(string host, int port, string user, string password)
		{
			try
			{
				_outConnection.jP(new AuthorizationEntry(host, port, user, password));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Guard for the connection-state group. Every connection accessor below calls bP() again
		/// without a null check.
		/// </summary>
		public virtual bool HasNoConnectionState()
		{
			try
			{
				return _outConnection.bP() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetConnectionMode()
		{
			return _outConnection.bP().n();
		}
		/// <summary>
		/// Maps 0 BASIC, 1 DIGEST, 2 PROPRIETARY, 3 NONE, 4 NTLM and 5 NEGOTIATE. NONE is 3 here
		/// but 0 in the proxy type table, so each enum keeps its own numbering and names must not
		/// be shared across tables.
		/// </summary>
		public virtual string GetConnectionModeName()
		{
			try
			{
				int iMode = GetConnectionMode();
				switch (iMode)
				{
				case 0:
					return "BASIC";
				case 1:
					return "DIGEST";
				case 2:
					return "PROPRIETARY";
				case 3:
					return "NONE";
				case 4:
					return "NTLM";
				case 5:
					return "NEGOTIATE";
				}
				throw new EdiException("The Enum value '" + iMode + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetConnectionMode(int value)
		{
			try
			{
				_outConnection.bP().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Uses a switch on the uppercased name. "ntlm" selects 4, and an unknown name throws
		/// before anything is written.
		/// </summary>
		public virtual void SetConnectionModeName(string value)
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
					SetConnectionMode(0);
					return;
				case "DIGEST":
					SetConnectionMode(1);
					return;
				case "PROPRIETARY":
					SetConnectionMode(2);
					return;
				case "NONE":
					SetConnectionMode(3);
					return;
				case "NTLM":
					SetConnectionMode(4);
					return;
				case "NEGOTIATE":
					SetConnectionMode(5);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool GetConnectionFlag()
		{
			return _outConnection.bP().w();
		}
		public virtual void SetConnectionFlag(bool value)
		{
			try
			{
				_outConnection.bP().q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetConnectionText()
		{
			return _outConnection.bP().X();
		}
		public virtual void SetConnectionText(string value)
		{
			try
			{
				_outConnection.bP().K(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetConnectionNumber()
		{
			return _outConnection.bP().U();
		}
		public virtual void SetConnectionNumber(int value)
		{
			try
			{
				_outConnection.bP().s(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetConnectionKey()
		{
			return _outConnection.bP().K();
		}
		public virtual void SetConnectionKey(string value)
		{
			try
			{
				_outConnection.bP().H(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetConnectionKind()
		{
			return _outConnection.bP().t();
		}
		/// <summary>
		/// Maps 0 AUTOMATIC, 1 ALWAYS, 2 NEVER and 3 TUNNEL. TUNNEL is 3 here and 1 in the proxy
		/// type table.
		/// </summary>
		public virtual string GetConnectionKindName()
		{
			try
			{
				int iKind = GetConnectionKind();
				switch (iKind)
				{
				case 0:
					return "AUTOMATIC";
				case 1:
					return "ALWAYS";
				case 2:
					return "NEVER";
				case 3:
					return "TUNNEL";
				}
				throw new EdiException("The Enum value '" + iKind + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetConnectionKind(int value)
		{
			try
			{
				_outConnection.bP().M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same null-then-uppercase pattern: "never" sets 2, and an unknown or empty name ends in
		/// ClientException without calling SetConnectionKind.
		/// </summary>
		public virtual void SetConnectionKindName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "AUTOMATIC")
					{
						SetConnectionKind(0);
						return;
					}
					if (text == "ALWAYS")
					{
						SetConnectionKind(1);
						return;
					}
					if (text == "NEVER")
					{
						SetConnectionKind(2);
						return;
					}
					if (text == "TUNNEL")
					{
						SetConnectionKind(3);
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
		public virtual string GetConnectionPath()
		{
			return _outConnection.bP().O();
		}
		public virtual void SetConnectionPath(string value)
		{
			try
			{
				_outConnection.bP().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Key/value accessors index into GetQueryClauses() and cast to HeaderEntry. The name and
		/// data fields are both writable.
		/// </summary>
		public virtual string GetKeyValueName(int index)
		{
			return ((HeaderEntry)_outConnection.GetQueryClauses()[index]).f();
		}
		public virtual void SetKeyValueName(int index, string value)
		{
			try
			{
				((HeaderEntry)_outConnection.GetQueryClauses()[index]).c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyValueData(int index)
		{
			return ((HeaderEntry)_outConnection.GetQueryClauses()[index]).b();
		}
		public virtual void SetKeyValueData(int index, string value)
		{
			try
			{
				((HeaderEntry)_outConnection.GetQueryClauses()[index]).n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns whatever GetMediaBytes yields, with no copy made in this class. The setter below
		/// likewise passes the caller's array without the Clone the key-store setters use.
		/// </summary>
		public virtual byte[] GetBinaryPayload()
		{
			return _outConnection.GetMediaBytes();
		}
		public virtual void SetBinaryPayload(byte[] value)
		{
			try
			{
				_outConnection.SetMediaBytes(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Hands the array, offset and count to ByteConverter.BQ and stores its result. No bounds
		/// are checked in this class, so a failure depends on BQ, and if it is not an EdiException
		/// it is not wrapped.
		/// </summary>
		public virtual void SetBinaryPayloadSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.SetMediaBytes(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Converts the string with TextCodec2.V, using a second argument that ov() reads from the
		/// service at call time, then stores the result through SetMediaBytes. The encoded and
		/// binary payload setters therefore write the same target.
		/// </summary>
		public virtual void SetEncodedPayload(string value)
		{
			try
			{
				_outConnection.SetMediaBytes(TextCodec2.V(value, _outConnection.ov()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Backed by GetNextPageToken and SetNextPageToken, a matching pair.
		/// </summary>
		public virtual string GetTextPayload()
		{
			return _outConnection.GetNextPageToken();
		}
		public virtual void SetTextPayload(string value)
		{
			try
			{
				_outConnection.SetNextPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The secondary rule set reads GetFileItems() instead of GetPendingFiles(), with the same
		/// RuleEntry cast and the same error pattern. Flag, name, value, alias and target use the
		/// same members as the primary set.
		/// </summary>
		public virtual bool GetSecondaryRuleFlag(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).w();
		}
		public virtual void SetSecondaryRuleFlag(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleName(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).f();
		}
		public virtual void SetSecondaryRuleName(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleValue(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).c();
		}
		public virtual void SetSecondaryRuleValue(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).G(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleAlias(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).H();
		}
		public virtual string GetSecondaryRuleTarget(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).O();
		}
		public virtual void SetSecondaryRuleTarget(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).O(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// From here to GetSecondaryRuleLabel each accessor uses the RuleEntry member that the
		/// primary set reaches under the previous name. GetSecondaryRuleMode reads y() like
		/// GetRuleSource, Realm reads e() like GetRuleMode, and Description uses D/L like the Realm
		/// pair. The chain runs through Url, Address, Path, Host and Scope to Label, which reads Jy
		/// like GetRuleScope. Count reads Jt like GetRuleLimit.
		/// </summary>
		public virtual string GetSecondaryRuleMode(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).y();
		}
		public virtual string GetSecondaryRuleRealm(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).e();
		}
		/// <summary>
		/// Writes through A(), the member SetRuleMode writes, while its getter above reads y(), so
		/// the mode pair here is not symmetric.
		/// </summary>
		public virtual void SetSecondaryRuleMode(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).A(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleDescription(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).D();
		}
		public virtual void SetSecondaryRuleDescription(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).L(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleUrl(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).r();
		}
		public virtual void SetSecondaryRuleUrl(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).P(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleAddress(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).JA();
		}
		public virtual string GetSecondaryRulePath(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jw();
		}
		public virtual string GetSecondaryRuleHost(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jf();
		}
		public virtual string GetSecondaryRuleScope(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jc();
		}
		public virtual void SetSecondaryRuleScope(int index, string value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryRuleLabel(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jy();
		}
		/// <summary>
		/// Returns a long from Jt, the member GetRuleLimit reads on the pending list.
		/// </summary>
		public virtual long GetSecondaryRuleCount(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jt();
		}
		public virtual bool GetSecondaryRuleEnabled(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).JO();
		}
		public virtual void SetSecondaryRuleEnabled(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).Md(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool GetSecondaryRuleRequired(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Je();
		}
		public virtual void SetSecondaryRuleRequired(int index, bool value)
		{
			try
			{
				((RuleEntry)_outConnection.GetFileItems()[index]).Mu(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryRulePriority(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).JD();
		}
		public virtual bool GetSecondaryRuleHidden(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).Jr();
		}
		public virtual string GetSecondaryRuleComment(int index)
		{
			return ((RuleEntry)_outConnection.GetFileItems()[index]).wA();
		}
		/// <summary>
		/// Backed by GetResumeUrl and SetResumeUrl. The two route members after it use
		/// GetSharedDriveId/SetSharedDriveId and GetSharedDrivesPageToken/SetSharedDrivesPageToken
		/// in the same way.
		/// </summary>
		public virtual string GetRouteValue()
		{
			return _outConnection.GetResumeUrl();
		}
		public virtual void SetRouteValue(string value)
		{
			try
			{
				_outConnection.SetResumeUrl(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRouteName()
		{
			return _outConnection.GetSharedDriveId();
		}
		public virtual void SetRouteName(string value)
		{
			try
			{
				_outConnection.SetSharedDriveId(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetRouteFilter()
		{
			return _outConnection.GetSharedDrivesPageToken();
		}
		public virtual void SetRouteFilter(string value)
		{
			try
			{
				_outConnection.SetSharedDrivesPageToken(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Forward entries come from GetSharedDriveItems() cast to ForwardEntry. They are read-only
		/// here, with no range check and no handler.
		/// </summary>
		public virtual int GetForwardPort(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).e();
		}
		public virtual string GetForwardHost(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).V();
		}
		public virtual bool GetForwardEnabled(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).A();
		}
		public virtual string GetForwardLabel(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).n();
		}
		public virtual string GetForwardTarget(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).c();
		}
		public virtual int GetForwardTimeout(int index)
		{
			return ((ForwardEntry)_outConnection.GetSharedDriveItems()[index]).r();
		}
		/// <summary>
		/// Every LoadKey overload builds a new KeyMaterial from its arguments and hands it to ddY.
		/// Byte-array arguments are cloned first, so later edits to the caller's array cannot reach
		/// the material, and a null array stays null. Strings need no copy because they are
		/// immutable.
		/// </summary>
		public virtual void LoadKeyEmpty()
		{
			try
			{
				_outConnection.ddY(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyText(string value)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyBytes(byte[] value)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the store type code, store, password and subject name straight to KeyMaterial. No
		/// code range is checked here.
		/// </summary>
		public virtual void LoadKeyDetailed(int iStoreType, string sStore, string sStorePassword, string schSubjectName)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, sStore, sStorePassword, schSubjectName));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Adds a fifth string argument to the detailed form. Otherwise it is identical.
		/// </summary>
		public virtual void LoadKeyFull(int iStoreType, string sStore, string sStorePassword, string schSubjectName, string sMachineNamePath)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, sStore, sStorePassword, schSubjectName, sMachineNamePath));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Only the last argument is a byte array here, so only it is cloned.
		/// </summary>
		public virtual void LoadKeyDetailedBinary(int iStoreType, string sStore, string sStorePassword, byte[] schSubjectName)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, sStore, sStorePassword, (schSubjectName != null) ? ((byte[])schSubjectName.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyBinaryPrimary(int iStoreType, byte[] sStore, string sStorePassword, string schSubjectName)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, schSubjectName));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyFullBinary(int iStoreType, byte[] sStore, string sStorePassword, string schSubjectName, string sMachineNamePath)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, schSubjectName, sMachineNamePath));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both byte-array arguments are cloned independently, each null-checked on its own, so
		/// either may be null.
		/// </summary>
		public virtual void LoadKeyBinaryPair(int iStoreType, byte[] sStore, string sStorePassword, byte[] schSubjectName)
		{
			try
			{
				_outConnection.ddY(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, (schSubjectName != null) ? ((byte[])schSubjectName.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Guard for the first key-store group. Every accessor below calls pu() again without a
		/// null check.
		/// </summary>
		public virtual bool HasNoKeyStore()
		{
			try
			{
				return _outConnection.pu() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Getters in this group return pu() members unwrapped. The byte-array getters return
		/// whatever pu() hands back, with no copy made here.
		/// </summary>
		public virtual string GetKeyStoreFile()
		{
			return _outConnection.pu().dWW();
		}
		public virtual byte[] GetKeyStoreBytes()
		{
			return _outConnection.pu().ddu();
		}
		/// <summary>
		/// Clones the array before storing, so the caller may reuse its buffer. The slice and text
		/// setters that follow end in the same K call, through ByteConverter.BQ and
		/// ByteConverter.sQ respectively.
		/// </summary>
		public virtual void SetKeyStoreBytes(byte[] value)
		{
			try
			{
				_outConnection.pu().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Unlike the whole-array setter above, no Clone is made in this class. Value, offset and
		/// count go to ByteConverter.BQ, whose result is stored.
		/// </summary>
		public virtual void SetKeyStoreBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.pu().K(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Converts the string with ByteConverter.sQ and stores it through K, the same target as
		/// the byte setters.
		/// </summary>
		public virtual void SetKeyStoreText(string value)
		{
			try
			{
				_outConnection.pu().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStorePassword()
		{
			return _outConnection.pu().dWi();
		}
		public virtual string GetKeyStoreAlias()
		{
			return _outConnection.pu().dWm();
		}
		public virtual void SetKeyStoreAlias(string value)
		{
			try
			{
				_outConnection.pu().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreSubject()
		{
			return _outConnection.pu().dih();
		}
		public virtual string GetKeyStoreThumbprint()
		{
			return _outConnection.pu().dik();
		}
		public virtual string GetKeyStoreIssuer()
		{
			return _outConnection.pu().diR();
		}
		public virtual string GetKeyStoreSerial()
		{
			return _outConnection.pu().dWR();
		}
		public virtual string GetKeyStoreFormat()
		{
			return _outConnection.pu().dWB();
		}
		public virtual bool GetKeyStoreFlag()
		{
			return _outConnection.pu().dWS();
		}
		public virtual string GetKeyStoreLabel()
		{
			return _outConnection.pu().dWl();
		}
		public virtual string GetKeyStoreTag()
		{
			return _outConnection.pu().dWN();
		}
		public virtual string GetKeyStoreOwner()
		{
			return _outConnection.pu().dWx();
		}
		public virtual void SetKeyStoreOwner(string value)
		{
			try
			{
				_outConnection.pu().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreCount()
		{
			return _outConnection.pu().dWY();
		}
		public virtual string GetKeyStoreSize()
		{
			return _outConnection.pu().dWa();
		}
		public virtual string GetKeyStoreExpiry()
		{
			return _outConnection.pu().dWF();
		}
		public virtual byte[] GetKeyStoreRawBytes()
		{
			return _outConnection.pu().ddS();
		}
		/// <summary>
		/// The raw-bytes setters mirror the K setters but write through H: clone for a whole array,
		/// BQ for a slice, sQ for text.
		/// </summary>
		public virtual void SetKeyStoreRawBytes(byte[] value)
		{
			try
			{
				_outConnection.pu().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreRawBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.pu().H(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreRawText(string value)
		{
			try
			{
				_outConnection.pu().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreBlob()
		{
			return _outConnection.pu().ddB();
		}
		/// <summary>
		/// The blob getter and setter use ddB() and X(), both on the object pu() returns.
		/// </summary>
		public virtual void SetKeyStoreBlob(string value)
		{
			try
			{
				_outConnection.pu().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreKind()
		{
			return _outConnection.pu().ddN();
		}
		/// <summary>
		/// Codes 0 to 23 map in order from USER to PKCS11, and 99 maps to AUTO. The gap 24 to 98 is
		/// invalid, so a stored 24 ends in ClientException.
		/// </summary>
		public virtual string GetKeyStoreKindName()
		{
			try
			{
				int iStoreType = GetKeyStoreKind();
				switch (iStoreType)
				{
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
				}
				throw new EdiException("The Enum value '" + iStoreType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyStoreKind(int value)
		{
			try
			{
				_outConnection.pu().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// "pkcs11" selects 23 and "auto" selects 99, so the name path can never produce a code in
		/// the 24 to 98 gap, while SetKeyStoreKind passes any int.
		/// </summary>
		public virtual void SetKeyStoreKindName(string value)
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
					SetKeyStoreKind(0);
					return;
				case "MACHINE":
					SetKeyStoreKind(1);
					return;
				case "PFXFILE":
					SetKeyStoreKind(2);
					return;
				case "PFXBLOB":
					SetKeyStoreKind(3);
					return;
				case "JKSFILE":
					SetKeyStoreKind(4);
					return;
				case "JKSBLOB":
					SetKeyStoreKind(5);
					return;
				case "PEMKEY_FILE":
					SetKeyStoreKind(6);
					return;
				case "PEMKEY_BLOB":
					SetKeyStoreKind(7);
					return;
				case "PUBLIC_KEY_FILE":
					SetKeyStoreKind(8);
					return;
				case "PUBLIC_KEY_BLOB":
					SetKeyStoreKind(9);
					return;
				case "SSHPUBLIC_KEY_BLOB":
					SetKeyStoreKind(10);
					return;
				case "P7BFILE":
					SetKeyStoreKind(11);
					return;
				case "P7BBLOB":
					SetKeyStoreKind(12);
					return;
				case "SSHPUBLIC_KEY_FILE":
					SetKeyStoreKind(13);
					return;
				case "PPKFILE":
					SetKeyStoreKind(14);
					return;
				case "PPKBLOB":
					SetKeyStoreKind(15);
					return;
				case "XMLFILE":
					SetKeyStoreKind(16);
					return;
				case "XMLBLOB":
					SetKeyStoreKind(17);
					return;
				case "JWKFILE":
					SetKeyStoreKind(18);
					return;
				case "JWKBLOB":
					SetKeyStoreKind(19);
					return;
				case "SECURITY_KEY":
					SetKeyStoreKind(20);
					return;
				case "BCFKSFILE":
					SetKeyStoreKind(21);
					return;
				case "BCFKSBLOB":
					SetKeyStoreKind(22);
					return;
				case "PKCS11":
					SetKeyStoreKind(23);
					return;
				case "AUTO":
					SetKeyStoreKind(99);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreSource()
		{
			return _outConnection.pu().dWh();
		}
		public virtual void SetKeyStoreSource(string value)
		{
			try
			{
				_outConnection.pu().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreNote()
		{
			return _outConnection.pu().dda();
		}
		public virtual string GetKeyStoreDescription()
		{
			return _outConnection.pu().dWo();
		}
		public virtual string GetKeyStoreSubjectName()
		{
			return _outConnection.pu().dWp();
		}
		public virtual string GetKeyStoreHash()
		{
			return _outConnection.pu().dWv();
		}
		public virtual string GetKeyStoreFingerprint()
		{
			return _outConnection.pu().dWz();
		}
		public virtual void SetKeyStoreFingerprint(string value)
		{
			try
			{
				_outConnection.pu().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetKeyStoreIndex()
		{
			return _outConnection.pu().dim();
		}
		/// <summary>
		/// Passes the index to nV on the key-store object. Nothing here keeps it within
		/// GetKeyStoreCount.
		/// </summary>
		public virtual void SetKeyStoreIndex(int value)
		{
			try
			{
				_outConnection.pu().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyStoreMeta()
		{
			return _outConnection.pu().did();
		}
		/// <summary>
		/// The LoadKeyStore overloads build the same KeyMaterial forms as the LoadKey overloads,
		/// with the same cloning, but hand them to the service's sQ instead of ddY. That sQ is the
		/// service's member, not ByteConverter.sQ.
		/// </summary>
		public virtual void LoadKeyStoreEmpty()
		{
			try
			{
				_outConnection.sQ(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreText(string value)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreBytes(byte[] value)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreDetailed(int iStoreType, string sStore, string sStorePassword, string schSubjectName)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, sStore, sStorePassword, schSubjectName));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreFull(int iStoreType, string sStore, string sStorePassword, string schSubjectName, string sMachineNamePath)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, sStore, sStorePassword, schSubjectName, sMachineNamePath));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreDetailedBinary(int iStoreType, string sStore, string sStorePassword, byte[] schSubjectName)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, sStore, sStorePassword, (schSubjectName != null) ? ((byte[])schSubjectName.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreBinaryPrimary(int iStoreType, byte[] sStore, string sStorePassword, string schSubjectName)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, schSubjectName));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreFullBinary(int iStoreType, byte[] sStore, string sStorePassword, string schSubjectName, string sMachineNamePath)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, schSubjectName, sMachineNamePath));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LoadKeyStoreBinaryPair(int iStoreType, byte[] sStore, string sStorePassword, byte[] schSubjectName)
		{
			try
			{
				_outConnection.sQ(new KeyMaterial(iStoreType, (sStore != null) ? ((byte[])sStore.Clone()) : null, sStorePassword, (schSubjectName != null) ? ((byte[])schSubjectName.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Guard for the second key-store group. Its accessors mirror the pu() group member for
		/// member but go through UJ().
		/// </summary>
		public virtual bool HasNoSecondaryKeyStore()
		{
			try
			{
				return _outConnection.UJ() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreFile()
		{
			return _outConnection.UJ().dWW();
		}
		public virtual byte[] GetSecondaryKeyStoreBytes()
		{
			return _outConnection.UJ().ddu();
		}
		public virtual void SetSecondaryKeyStoreBytes(byte[] value)
		{
			try
			{
				_outConnection.UJ().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same slice behaviour as the first group: no clone here, with the array handed to
		/// ByteConverter.BQ.
		/// </summary>
		public virtual void SetSecondaryKeyStoreBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.UJ().K(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryKeyStoreText(string value)
		{
			try
			{
				_outConnection.UJ().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStorePassword()
		{
			return _outConnection.UJ().dWi();
		}
		public virtual string GetSecondaryKeyStoreAlias()
		{
			return _outConnection.UJ().dWm();
		}
		public virtual void SetSecondaryKeyStoreAlias(string value)
		{
			try
			{
				_outConnection.UJ().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreSubject()
		{
			return _outConnection.UJ().dih();
		}
		public virtual string GetSecondaryKeyStoreThumbprint()
		{
			return _outConnection.UJ().dik();
		}
		public virtual string GetSecondaryKeyStoreIssuer()
		{
			return _outConnection.UJ().diR();
		}
		public virtual string GetSecondaryKeyStoreSerial()
		{
			return _outConnection.UJ().dWR();
		}
		public virtual string GetSecondaryKeyStoreFormat()
		{
			return _outConnection.UJ().dWB();
		}
		public virtual bool GetSecondaryKeyStoreFlag()
		{
			return _outConnection.UJ().dWS();
		}
		public virtual string GetSecondaryKeyStoreLabel()
		{
			return _outConnection.UJ().dWl();
		}
		public virtual string GetSecondaryKeyStoreTag()
		{
			return _outConnection.UJ().dWN();
		}
		public virtual string GetSecondaryKeyStoreOwner()
		{
			return _outConnection.UJ().dWx();
		}
		public virtual void SetSecondaryKeyStoreOwner(string value)
		{
			try
			{
				_outConnection.UJ().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryKeyStoreCount()
		{
			return _outConnection.UJ().dWY();
		}
		public virtual string GetSecondaryKeyStoreSize()
		{
			return _outConnection.UJ().dWa();
		}
		public virtual string GetSecondaryKeyStoreExpiry()
		{
			return _outConnection.UJ().dWF();
		}
		public virtual byte[] GetSecondaryKeyStoreRawBytes()
		{
			return _outConnection.UJ().ddS();
		}
		public virtual void SetSecondaryKeyStoreRawBytes(byte[] value)
		{
			try
			{
				_outConnection.UJ().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryKeyStoreRawBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.UJ().H(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryKeyStoreRawText(string value)
		{
			try
			{
				_outConnection.UJ().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreBlob()
		{
			return _outConnection.UJ().ddB();
		}
		public virtual void SetSecondaryKeyStoreBlob(string value)
		{
			try
			{
				_outConnection.UJ().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryKeyStoreKind()
		{
			return _outConnection.UJ().ddN();
		}
		/// <summary>
		/// Uses the same code table as GetKeyStoreKindName: 0 to 23 and 99, so 99 gives AUTO and 24
		/// throws.
		/// </summary>
		public virtual string GetSecondaryKeyStoreKindName()
		{
			try
			{
				int iStoreType = GetSecondaryKeyStoreKind();
				switch (iStoreType)
				{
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
				}
				throw new EdiException("The Enum value '" + iStoreType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetSecondaryKeyStoreKind(int value)
		{
			try
			{
				_outConnection.UJ().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same uppercase match as the first group. It writes through SetSecondaryKeyStoreKind, so
		/// UJ() must be non-null.
		/// </summary>
		public virtual void SetSecondaryKeyStoreKindName(string value)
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
					SetSecondaryKeyStoreKind(0);
					return;
				case "MACHINE":
					SetSecondaryKeyStoreKind(1);
					return;
				case "PFXFILE":
					SetSecondaryKeyStoreKind(2);
					return;
				case "PFXBLOB":
					SetSecondaryKeyStoreKind(3);
					return;
				case "JKSFILE":
					SetSecondaryKeyStoreKind(4);
					return;
				case "JKSBLOB":
					SetSecondaryKeyStoreKind(5);
					return;
				case "PEMKEY_FILE":
					SetSecondaryKeyStoreKind(6);
					return;
				case "PEMKEY_BLOB":
					SetSecondaryKeyStoreKind(7);
					return;
				case "PUBLIC_KEY_FILE":
					SetSecondaryKeyStoreKind(8);
					return;
				case "PUBLIC_KEY_BLOB":
					SetSecondaryKeyStoreKind(9);
					return;
				case "SSHPUBLIC_KEY_BLOB":
					SetSecondaryKeyStoreKind(10);
					return;
				case "P7BFILE":
					SetSecondaryKeyStoreKind(11);
					return;
				case "P7BBLOB":
					SetSecondaryKeyStoreKind(12);
					return;
				case "SSHPUBLIC_KEY_FILE":
					SetSecondaryKeyStoreKind(13);
					return;
				case "PPKFILE":
					SetSecondaryKeyStoreKind(14);
					return;
				case "PPKBLOB":
					SetSecondaryKeyStoreKind(15);
					return;
				case "XMLFILE":
					SetSecondaryKeyStoreKind(16);
					return;
				case "XMLBLOB":
					SetSecondaryKeyStoreKind(17);
					return;
				case "JWKFILE":
					SetSecondaryKeyStoreKind(18);
					return;
				case "JWKBLOB":
					SetSecondaryKeyStoreKind(19);
					return;
				case "SECURITY_KEY":
					SetSecondaryKeyStoreKind(20);
					return;
				case "BCFKSFILE":
					SetSecondaryKeyStoreKind(21);
					return;
				case "BCFKSBLOB":
					SetSecondaryKeyStoreKind(22);
					return;
				case "PKCS11":
					SetSecondaryKeyStoreKind(23);
					return;
				case "AUTO":
					SetSecondaryKeyStoreKind(99);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreSource()
		{
			return _outConnection.UJ().dWh();
		}
		public virtual void SetSecondaryKeyStoreSource(string value)
		{
			try
			{
				_outConnection.UJ().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreNote()
		{
			return _outConnection.UJ().dda();
		}
		public virtual string GetSecondaryKeyStoreDescription()
		{
			return _outConnection.UJ().dWo();
		}
		public virtual string GetSecondaryKeyStoreSubjectName()
		{
			return _outConnection.UJ().dWp();
		}
		public virtual string GetSecondaryKeyStoreHash()
		{
			return _outConnection.UJ().dWv();
		}
		public virtual string GetSecondaryKeyStoreFingerprint()
		{
			return _outConnection.UJ().dWz();
		}
		public virtual void SetSecondaryKeyStoreFingerprint(string value)
		{
			try
			{
				_outConnection.UJ().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetSecondaryKeyStoreIndex()
		{
			return _outConnection.UJ().dim();
		}
		public virtual void SetSecondaryKeyStoreIndex(int value)
		{
			try
			{
				_outConnection.UJ().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetSecondaryKeyStoreMeta()
		{
			return _outConnection.UJ().did();
		}
		/// <summary>
		/// Read through Uw() and written through su(), the call the constructor makes with 0.
		/// </summary>
		public virtual int GetRuntimeMode()
		{
			return _outConnection.Uw();
		}
		/// <summary>
		/// Maps 0 AUTOMATIC, 1 PLATFORM and 2 INTERNAL. The constructor's default 0 therefore reads
		/// as AUTOMATIC.
		/// </summary>
		public virtual string GetRuntimeModeName()
		{
			try
			{
				int iMode = GetRuntimeMode();
				switch (iMode)
				{
				case 0:
					return "AUTOMATIC";
				case 1:
					return "PLATFORM";
				case 2:
					return "INTERNAL";
				}
				throw new EdiException("The Enum value '" + iMode + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetRuntimeMode(int value)
		{
			try
			{
				_outConnection.su(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// "platform" sets 1, and null or unknown text raises EdiException, wrapped as
		/// ClientException.
		/// </summary>
		public virtual void SetRuntimeModeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text = value.ToUpper();
				if (text != null)
				{
					if (text == "AUTOMATIC")
					{
						SetRuntimeMode(0);
						return;
					}
					if (text == "PLATFORM")
					{
						SetRuntimeMode(1);
						return;
					}
					if (text == "INTERNAL")
					{
						SetRuntimeMode(2);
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
		/// <summary>
		/// Guard for the third key-store group, which mirrors the other two through UM().
		/// </summary>
		public virtual bool HasNoTertiaryKeyStore()
		{
			try
			{
				return _outConnection.UM() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreFile()
		{
			return _outConnection.UM().dWW();
		}
		public virtual byte[] GetTertiaryKeyStoreBytes()
		{
			return _outConnection.UM().ddu();
		}
		public virtual void SetTertiaryKeyStoreBytes(byte[] value)
		{
			try
			{
				_outConnection.UM().K((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryKeyStoreBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.UM().K(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryKeyStoreText(string value)
		{
			try
			{
				_outConnection.UM().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStorePassword()
		{
			return _outConnection.UM().dWi();
		}
		public virtual string GetTertiaryKeyStoreAlias()
		{
			return _outConnection.UM().dWm();
		}
		public virtual void SetTertiaryKeyStoreAlias(string value)
		{
			try
			{
				_outConnection.UM().y(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreSubject()
		{
			return _outConnection.UM().dih();
		}
		public virtual string GetTertiaryKeyStoreThumbprint()
		{
			return _outConnection.UM().dik();
		}
		public virtual string GetTertiaryKeyStoreIssuer()
		{
			return _outConnection.UM().diR();
		}
		public virtual string GetTertiaryKeyStoreSerial()
		{
			return _outConnection.UM().dWR();
		}
		public virtual string GetTertiaryKeyStoreFormat()
		{
			return _outConnection.UM().dWB();
		}
		public virtual bool GetTertiaryKeyStoreFlag()
		{
			return _outConnection.UM().dWS();
		}
		public virtual string GetTertiaryKeyStoreLabel()
		{
			return _outConnection.UM().dWl();
		}
		public virtual string GetTertiaryKeyStoreTag()
		{
			return _outConnection.UM().dWN();
		}
		public virtual string GetTertiaryKeyStoreOwner()
		{
			return _outConnection.UM().dWx();
		}
		public virtual void SetTertiaryKeyStoreOwner(string value)
		{
			try
			{
				_outConnection.UM().j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryKeyStoreCount()
		{
			return _outConnection.UM().dWY();
		}
		public virtual string GetTertiaryKeyStoreSize()
		{
			return _outConnection.UM().dWa();
		}
		public virtual string GetTertiaryKeyStoreExpiry()
		{
			return _outConnection.UM().dWF();
		}
		public virtual byte[] GetTertiaryKeyStoreRawBytes()
		{
			return _outConnection.UM().ddS();
		}
		public virtual void SetTertiaryKeyStoreRawBytes(byte[] value)
		{
			try
			{
				_outConnection.UM().H((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryKeyStoreRawBytesSlice(byte[] value, int offset, int count)
		{
			try
			{
				_outConnection.UM().H(ByteConverter.BQ(value, offset, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryKeyStoreRawText(string value)
		{
			try
			{
				_outConnection.UM().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreBlob()
		{
			return _outConnection.UM().ddB();
		}
		public virtual void SetTertiaryKeyStoreBlob(string value)
		{
			try
			{
				_outConnection.UM().X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryKeyStoreKind()
		{
			return _outConnection.UM().ddN();
		}
		/// <summary>
		/// Same code table again: 0 to 23 and 99, with anything else rejected.
		/// </summary>
		public virtual string GetTertiaryKeyStoreKindName()
		{
			try
			{
				int iStoreType = GetTertiaryKeyStoreKind();
				switch (iStoreType)
				{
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
				}
				throw new EdiException("The Enum value '" + iStoreType + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetTertiaryKeyStoreKind(int value)
		{
			try
			{
				_outConnection.UM().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same uppercase match, with the write going through SetTertiaryKeyStoreKind and so
		/// through UM().
		/// </summary>
		public virtual void SetTertiaryKeyStoreKindName(string value)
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
					SetTertiaryKeyStoreKind(0);
					return;
				case "MACHINE":
					SetTertiaryKeyStoreKind(1);
					return;
				case "PFXFILE":
					SetTertiaryKeyStoreKind(2);
					return;
				case "PFXBLOB":
					SetTertiaryKeyStoreKind(3);
					return;
				case "JKSFILE":
					SetTertiaryKeyStoreKind(4);
					return;
				case "JKSBLOB":
					SetTertiaryKeyStoreKind(5);
					return;
				case "PEMKEY_FILE":
					SetTertiaryKeyStoreKind(6);
					return;
				case "PEMKEY_BLOB":
					SetTertiaryKeyStoreKind(7);
					return;
				case "PUBLIC_KEY_FILE":
					SetTertiaryKeyStoreKind(8);
					return;
				case "PUBLIC_KEY_BLOB":
					SetTertiaryKeyStoreKind(9);
					return;
				case "SSHPUBLIC_KEY_BLOB":
					SetTertiaryKeyStoreKind(10);
					return;
				case "P7BFILE":
					SetTertiaryKeyStoreKind(11);
					return;
				case "P7BBLOB":
					SetTertiaryKeyStoreKind(12);
					return;
				case "SSHPUBLIC_KEY_FILE":
					SetTertiaryKeyStoreKind(13);
					return;
				case "PPKFILE":
					SetTertiaryKeyStoreKind(14);
					return;
				case "PPKBLOB":
					SetTertiaryKeyStoreKind(15);
					return;
				case "XMLFILE":
					SetTertiaryKeyStoreKind(16);
					return;
				case "XMLBLOB":
					SetTertiaryKeyStoreKind(17);
					return;
				case "JWKFILE":
					SetTertiaryKeyStoreKind(18);
					return;
				case "JWKBLOB":
					SetTertiaryKeyStoreKind(19);
					return;
				case "SECURITY_KEY":
					SetTertiaryKeyStoreKind(20);
					return;
				case "BCFKSFILE":
					SetTertiaryKeyStoreKind(21);
					return;
				case "BCFKSBLOB":
					SetTertiaryKeyStoreKind(22);
					return;
				case "PKCS11":
					SetTertiaryKeyStoreKind(23);
					return;
				case "AUTO":
					SetTertiaryKeyStoreKind(99);
					return;
				}
				throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreSource()
		{
			return _outConnection.UM().dWh();
		}
		public virtual void SetTertiaryKeyStoreSource(string value)
		{
			try
			{
				_outConnection.UM().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreNote()
		{
			return _outConnection.UM().dda();
		}
		public virtual string GetTertiaryKeyStoreDescription()
		{
			return _outConnection.UM().dWo();
		}
		public virtual string GetTertiaryKeyStoreSubjectName()
		{
			return _outConnection.UM().dWp();
		}
		public virtual string GetTertiaryKeyStoreHash()
		{
			return _outConnection.UM().dWv();
		}
		public virtual string GetTertiaryKeyStoreFingerprint()
		{
			return _outConnection.UM().dWz();
		}
		public virtual void SetTertiaryKeyStoreFingerprint(string value)
		{
			try
			{
				_outConnection.UM().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTertiaryKeyStoreIndex()
		{
			return _outConnection.UM().dim();
		}
		public virtual void SetTertiaryKeyStoreIndex(int value)
		{
			try
			{
				_outConnection.UM().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTertiaryKeyStoreMeta()
		{
			return _outConnection.UM().did();
		}
		/// <summary>
		/// The getter reads zB() and the setter calls q(long). There is no range check here.
		/// </summary>
		public virtual long GetLongSetting()
		{
			return _outConnection.zB();
		}
		public virtual void SetLongSetting(long value)
		{
			try
			{
				_outConnection.q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read through pd() and written through ddE. The constructor's ddE(60) makes 60 the
		/// starting value written.
		/// </summary>
		public virtual int GetTimeoutSeconds()
		{
			return _outConnection.pd();
		}
		public virtual void SetTimeoutSeconds(int value)
		{
			try
			{
				_outConnection.ddE(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The getter reads zN() and the setter calls P(bool).
		/// </summary>
		public virtual bool GetBoolSetting()
		{
			return _outConnection.zN();
		}
		public virtual void SetBoolSetting(bool value)
		{
			try
			{
				_outConnection.P(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both pair setters pass name and value straight on, the first to AddParents and the
		/// alternate to AddQueryClause. Neither checks for duplicates or nulls here.
		/// </summary>
		public virtual void SetOptionPair(string name, string value)
		{
			try
			{
				_outConnection.AddParents(name, value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetOptionPairAlt(string name, string value)
		{
			try
			{
				_outConnection.AddQueryClause(name, value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the string CreatePermission gives back, with the two int arguments passed
		/// through unchanged.
		/// </summary>
		public virtual string RunCommand(string name, int first, int second, string value)
		{
			try
			{
				return _outConnection.CreatePermission(name, first, second, value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls RefreshAuthorization. Like every action from here on, it wraps only EdiException,
		/// so a null _outConnection still throws NullReferenceException.
		/// </summary>
		public virtual void Reset()
		{
			try
			{
				_outConnection.RefreshAuthorization();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls P() through the EngineInfoProvider view of the service. The cast sits inside the
		/// try, but a failed cast is InvalidCastException and is not wrapped.
		/// </summary>
		public virtual void CloseChannel()
		{
			try
			{
				((EngineInfoProvider)_outConnection).P();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// From here the action methods each forward to one DriveService operation whose name
		/// differs from the facade's. ComposeText calls CreateFolder, ChangeDirectory calls
		/// DeleteFile and UploadFile calls DownloadFile. Trace behaviour by the callee, not the
		/// facade name.
		/// </summary>
		public virtual string LookupValue(string value)
		{
			try
			{
				return _outConnection.ddB(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns CopyFile's result for the three strings, in the same order.
		/// </summary>
		public virtual string ResolveValue(string first, string second, string third)
		{
			try
			{
				return _outConnection.CopyFile(first, second, third);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string ComposeText(string first, string second)
		{
			try
			{
				return _outConnection.CreateFolder(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the string from CreateSharedDrive.
		/// </summary>
		public virtual string ComposePath(string first, string second)
		{
			try
			{
				return _outConnection.CreateSharedDrive(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ChangeDirectory(string value)
		{
			try
			{
				_outConnection.DeleteFile(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes value to DeleteSharedDrive, with no check here that it names anything.
		/// </summary>
		public virtual void RemoveDirectory(string value)
		{
			try
			{
				_outConnection.DeleteSharedDrive(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void UploadFile(string first, string second)
		{
			try
			{
				_outConnection.DownloadFile(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls EmptyTrash with no arguments. FlushCache and RefreshCache below similarly call
		/// GetAbout and FetchStartPageToken and discard nothing, because those calls return nothing
		/// used here.
		/// </summary>
		public virtual void ClearCache()
		{
			try
			{
				_outConnection.EmptyTrash();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void FlushCache()
		{
			try
			{
				_outConnection.GetAbout();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void RefreshCache()
		{
			try
			{
				_outConnection.FetchStartPageToken();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes both strings to GetPermission. Any result is left in the service, not returned.
		/// </summary>
		public virtual void DownloadFile(string first, string second)
		{
			try
			{
				_outConnection.GetPermission(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void OpenFile(string value)
		{
			try
			{
				_outConnection.GetFilesBatch(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CloseFile(string value)
		{
			try
			{
				_outConnection.GetSharedDrive(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// StartSession calls GetUploadStatus, StopSession calls pi(), and ResetSession calls
		/// ListChanges.
		/// </summary>
		public virtual void StartSession()
		{
			try
			{
				_outConnection.GetUploadStatus();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void StopSession()
		{
			try
			{
				_outConnection.pi();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ResetSession()
		{
			try
			{
				_outConnection.ListChanges();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// These item actions map to SearchInFolders, GetFileParents, ListPermissions, ListFiles,
		/// ListRevisions and ListSharedDrives. Results stay in the service, where the indexed list
		/// accessors above read them.
		/// </summary>
		public virtual void SelectItem(string value)
		{
			try
			{
				_outConnection.SearchInFolders(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void DeselectItem(string value)
		{
			try
			{
				_outConnection.GetFileParents(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void RenameItem(string value)
		{
			try
			{
				_outConnection.ListPermissions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ClearSelection()
		{
			try
			{
				_outConnection.ListFiles();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void RemoveItem(string value)
		{
			try
			{
				_outConnection.ListRevisions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ReloadItems()
		{
			try
			{
				_outConnection.ListSharedDrives();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// MoveItem calls MoveFile, CopyItem calls RemoveParents, and LinkItem calls
		/// UpdateSharedDrivePermission, each with both strings in order.
		/// </summary>
		public virtual void MoveItem(string first, string second)
		{
			try
			{
				_outConnection.MoveFile(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CopyItem(string first, string second)
		{
			try
			{
				_outConnection.RemoveParents(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void LinkItem(string first, string second)
		{
			try
			{
				_outConnection.UpdateSharedDrivePermission(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls ResetWriter on the service.
		/// </summary>
		public virtual void FinishTransfer()
		{
			try
			{
				_outConnection.ResetWriter();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ValidateItem(string value)
		{
			try
			{
				_outConnection.UntrashFile(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the three strings to ExecuteRequest, and any result is not returned.
		/// </summary>
		public virtual void ComposeRecord(string first, string second, string third)
		{
			try
			{
				_outConnection.ExecuteRequest(first, second, third);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Views the service as BlobClientCore and the stream as NativeStream. Any other stream
		/// type fails at the cast, inside the try but as InvalidCastException, so it reaches the
		/// caller unwrapped.
		/// </summary>
		public virtual void WriteStream(System.IO.Stream inStream)
		{
			try
			{
				((BlobClientCore)_outConnection).Z((NativeStream)inStream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Casts the stream to NativeStream the same way before handing it to jl.
		/// </summary>
		public virtual void ReadStream(System.IO.Stream inStream)
		{
			try
			{
				_outConnection.jl((NativeStream)inStream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Forwards value and flag to HideSharedDrive. ProcessItem, PrepareItem and UnlockItem
		/// below map to TrashFile, BatchCreatePermissions and GetFileItem.
		/// </summary>
		public virtual void SetItemFlag(string value, bool flag)
		{
			try
			{
				_outConnection.HideSharedDrive(value, flag);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void ProcessItem(string value)
		{
			try
			{
				_outConnection.TrashFile(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void PrepareItem(string value)
		{
			try
			{
				_outConnection.BatchCreatePermissions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void UnlockItem(string value)
		{
			try
			{
				_outConnection.GetFileItem(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes both ints through unchanged to UpdateSharedDriveRestrictions. No start-before-end
		/// check is made here.
		/// </summary>
		public virtual void SetItemRange(string first, string second, int start, int end)
		{
			try
			{
				_outConnection.UpdateSharedDriveRestrictions(first, second, start, end);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes limit unchanged to SetPermissionRole.
		/// </summary>
		public virtual void SetItemLimit(string first, string second, int limit)
		{
			try
			{
				_outConnection.SetPermissionRole(first, second, limit);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the string from CopyFileAs.
		/// </summary>
		public virtual string ResolveName(string first, string second)
		{
			try
			{
				return _outConnection.CopyFileAs(first, second);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The Forward methods relay to the sink passed at construction, and the null check is
		/// repeated in each one, so a facade built without a sink discards every event. They have
		/// no handler, so an exception thrown by the sink propagates to whoever called the Forward
		/// method.
		/// </summary>
		public virtual void ForwardLogEntry(string name, string text, bool flag, string detail, int code)
		{
			if (_inConnection != null)
			{
				_inConnection.O(name, text, flag, detail, code);
			}
		}
		public virtual void ForwardCloseCode(int code)
		{
			if (_inConnection != null)
			{
				_inConnection.c(code);
			}
		}
		public virtual void ForwardStatus(int code, string text)
		{
			if (_inConnection != null)
			{
				_inConnection.g(code, text);
			}
		}
		/// <summary>
		/// The flags array is passed by reference, not copied, so the sink and the caller share it
		/// and any change the sink makes is visible afterwards.
		/// </summary>
		public virtual void ForwardFlags(int level, int count, bool[] flags)
		{
			if (_inConnection != null)
			{
				_inConnection.q(level, count, flags);
			}
		}
		public virtual void ForwardMessage(string name, string text)
		{
			if (_inConnection != null)
			{
				_inConnection.S(name, text);
			}
		}
		public virtual void ForwardAlert(int code, string name, string text)
		{
			if (_inConnection != null)
			{
				_inConnection.f(code, name, text);
			}
		}
		public virtual void ForwardTransfer(string name, int first, int second, string source, string target, bool flag)
		{
			if (_inConnection != null)
			{
				_inConnection.B(name, first, second, source, target, flag);
			}
		}
		/// <summary>
		/// The four values go to the sink as given. No check here ties percent to done and total.
		/// </summary>
		public virtual void ForwardProgress(int direction, long done, long total, int percent)
		{
			if (_inConnection != null)
			{
				_inConnection.r(direction, done, total, percent);
			}
		}
		public virtual void ForwardDetailedResult(string first, string second, string third, string fourth, int code, string fifth, string sixth, string seventh, long size, bool flag)
		{
			if (_inConnection != null)
			{
				_inConnection.X(first, second, third, fourth, code, fifth, sixth, seventh, size, flag);
			}
		}
		public virtual void ForwardCertificateEvent(string first, string second, string third, bool flag, int code, int status)
		{
			if (_inConnection != null)
			{
				_inConnection.I(first, second, third, flag, code, status);
			}
		}
		/// <summary>
		/// The byte and flag arrays are handed over without a copy, so the sink sees the caller's
		/// own arrays.
		/// </summary>
		public virtual void ForwardDataEvent(byte[] bytes, string first, string second, string third, bool[] flags)
		{
			if (_inConnection != null)
			{
				_inConnection.v(bytes, first, second, third, flags);
			}
		}
		public virtual void ForwardNotice(string text)
		{
			if (_inConnection != null)
			{
				_inConnection.x(text);
			}
		}
		/// <summary>
		/// Calls the sink's single-int B overload, which is distinct from the six-argument B that
		/// ForwardTransfer uses. The compiler picks the overload by argument types.
		/// </summary>
		public virtual void ForwardErrorCode(int code)
		{
			if (_inConnection != null)
			{
				_inConnection.B(code);
			}
		}
		/// <summary>
		/// Offset is a long and length an int. Both go on with the byte array and are not checked
		/// against its size here.
		/// </summary>
		public virtual void ForwardBinaryEvent(int code, long offset, int length, byte[] bytes)
		{
			if (_inConnection != null)
			{
				_inConnection.y(code, offset, length, bytes);
			}
		}
	}
}
