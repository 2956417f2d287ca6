/*
 * Wraps one LdapConnection object in a facade that exposes its settings, three key-material
 * holders (client, server and trust) and its operations as get, set and action methods. The
 * constructor builds the connection with this instance, and optionally a separate second argument,
 * then applies a fixed set of defaults. Setters, action methods and the integer-to-name lookups
 * catch EdiException and rethrow it as ClientException. Plain getters pass through whatever the
 * connection throws. Pairs of name and number methods translate small integer codes to upper-case
 * names and back. Notify methods relay callbacks to an optional ClientListener2, and Dispose
 * releases the connection.
 */
namespace Archiving
{

	/// <summary>
	/// Acts as the LdapListener that is handed to its own LdapConnection, as an ISecureClient
	/// facade over it, and as the IDisposable owner of it. Every member other than the Notify
	/// methods and Dispose reads this.connection without a null check, so an instance is usable
	/// only while that field holds a live connection.
	/// </summary>
	internal class DirectoryConnection : LdapListener, ISecureClient, System.IDisposable
	{
		/// <summary>
		/// Chains to the listener overload with null. The result has no event listener, and this
		/// instance is passed as both constructor arguments of the connection.
		/// </summary>
		public DirectoryConnection() : this(null)
		{
		}

		/// <summary>
		/// Chains to the full constructor with ext null, so the connection's second argument falls
		/// back to this instance.
		/// </summary>
		public DirectoryConnection(ClientListener2 evts) : this(evts, null)
		{
		}

		/// <summary>
		/// The single connection this class owns. It is assigned in the constructor, and Dispose
		/// disposes it and sets it back to null.
		/// </summary>
		private LdapConnection connection = null;
		/// <summary>
		/// Optional event sink. It may be null, and each Notify method then does nothing instead of
		/// failing.
		/// </summary>
		private ClientListener2 listener = null;

		/// <summary>
		/// Stores the listener, creates the connection and applies a fixed set of defaults in
		/// order. ext replaces this as the connection's second argument only when it is non-null.
		/// </summary>
		public DirectoryConnection(ClientListener2 evts, object ext)
		{
			// Stored before the connection exists, and never changed afterwards, so the Notify
			// methods see the same listener for the object's whole life.
			this.listener = evts;

			// An EdiException raised by the connection constructor or by any default below stops
			// the remaining assignments, and the constructor still returns normally. If the
			// connection constructor itself threw, the field stays null.
			try
			{
				// When ext is null, this instance is passed in both positions. When ext is given,
				// this is still passed first and ext takes the second place.
				this.connection = new LdapConnection(this, (ext == null ? this : ext));
				// Mechanism 0, which GetAuthenticationTypeName reports back as "SIMPLE".
				this.connection.SetAuthMechanism(0);
				// Starts empty. GetHostName and SetHostName read and write this same BaseDn value
				// on the connection.
				this.connection.SetBaseDn("");
				// Page size 0, which GetPageSize returns unchanged until SetPageSize is called.
				this.connection.SetPageSize(0);
				// Dereference mode 0, which GetAliasModeName reports as "NEVER".
				this.connection.SetDerefAliases(0);
				// IsReferralFollowed reads this flag, so it starts out true.
				this.connection.SetReturnValues(true);
				// Scope 2, which GetSearchScopeName reports as "WHOLE_SUBTREE".
				this.connection.SetScope(0x02);
				// Size limit 0. GetDerefPolicy and SetDerefPolicy read and write this value on the
				// connection.
				this.connection.SetSizeLimit(0);
				// Time limit 0. GetPagingMode and SetPagingMode read and write this value on the
				// connection.
				this.connection.SetTimeLimit(0);
				// Empty host. GetRequestedAttributes and SetRequestedAttributes read and write
				// this value.
				this.connection.SetHost("");
				// Empty sort keys, read back by GetSortKey.
				this.connection.SetSortKeys("");
				// Value 0, which GetTlsVersionName reports as "AUTOMATIC".
				this.connection.SetTlsVersion(0);
				// Value 3, which GetNameResolutionName reports as "NONE".
				this.connection.SetNameResolution(0x03);
				// The connection timeout starts at 60 and is read back unchanged by
				// GetConnectionTimeout.
				this.connection.SetConnectionTimeout(60);
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Releases the connection once. A second call finds the field null and does nothing. No
		/// other member except the Notify methods may be called afterwards, since they all
		/// dereference the field.
		/// </summary>
		public void Dispose()
		{
			// Guards against a constructor that left the field null and against a repeated
			// Dispose.
			if (this.connection != null)
			{
				this.connection.Dispose();
				// Clearing the field is what makes a repeated Dispose a no-op.
				this.connection = null;
			}
		}

		/// <summary>
		/// Like the other plain getters, this has no try block, so anything the connection throws
		/// reaches the caller unwrapped, including EdiException.
		/// </summary>
		public virtual bool IsConnected()
		{
			return this.connection.IsConnected();
		}
		/// <summary>
		/// Forwards the flag to the connection's OnSecurityChanged. An EdiException from it is
		/// rethrown as ClientException with the original as its argument.
		/// </summary>
		public virtual void SetTracingEnabled(bool value)
		{
			try
			{
				this.connection.OnSecurityChanged(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// index selects an entry of the connection's attribute list, which is cast to
		/// LdapAttribute. The cast throws InvalidCastException for any other element type, and that
		/// exception is not wrapped.
		/// </summary>
		public virtual string GetOptionString(int index)
		{
			return ((LdapAttribute)this.connection.GetAttributes()[index]).GetValue();
		}
		/// <summary>
		/// Stores the string on the indexed attribute. Only EdiException from the attribute is
		/// converted to ClientException, and a bad index or cast fails unwrapped.
		/// </summary>
		public virtual void SetOptionString(int index, string value)
		{
			try
			{
				((LdapAttribute)this.connection.GetAttributes()[index]).SetValue(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the indexed attribute's operation code, which SetOptionNumber writes.
		/// </summary>
		public virtual int GetOptionNumber(int index)
		{
			return ((LdapAttribute)this.connection.GetAttributes()[index]).GetOperation();
		}
		/// <summary>
		/// Writes the indexed attribute's operation code. The value is passed through without any
		/// range check here.
		/// </summary>
		public virtual void SetOptionNumber(int index, int value)
		{
			try
			{
				((LdapAttribute)this.connection.GetAttributes()[index]).SetOperation(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the attribute's value bytes after an explicit cast to byte[].
		/// </summary>
		public virtual byte[] GetOptionBytes(int index)
		{
			return (byte[])((LdapAttribute)this.connection.GetAttributes()[index]).GetValueBytes();
		}
		/// <summary>
		/// Takes the indexed attribute's raw value bytes and decodes them with TextCodec2 under the
		/// connection's current encoding. The same bytes can therefore read differently after the
		/// encoding changes.
		/// </summary>
		public virtual string GetOptionDecodedString(int index)
		{
			try
			{
				// The encoding is fetched at call time, not cached, so each call uses the current
				// setting.
				return TextCodec2.Decode(((LdapAttribute)this.connection.GetAttributes()[index]).GetValueBytes(), connection.GetEncoding());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores a clone of the caller's array, so editing that array afterwards does not change
		/// the stored value. A null array is passed on as null.
		/// </summary>
		public virtual void SetOptionBytes(int index, byte[] value)
		{
			try
			{
				((LdapAttribute)this.connection.GetAttributes()[index]).SetValueBytes((value != null ? (byte[])(byte[])value.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the bytes ByteConverter.CopyRange returns for the given offset and length,
		/// instead of the whole array.
		/// </summary>
		public virtual void SetOptionBytesSegment(int index, byte[] data, int offset, int length)
		{
			try
			{
				((LdapAttribute)this.connection.GetAttributes()[index]).SetValueBytes(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Converts the text to bytes with ByteConverter.FromString and stores those bytes, unlike
		/// SetOptionString, which stores the string itself.
		/// </summary>
		public virtual void SetOptionText(int index, string value)
		{
			try
			{
				((LdapAttribute)this.connection.GetAttributes()[index]).SetValueBytes(ByteConverter.FromString(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's raw authentication code, which may lie outside the five values
		/// that GetAuthenticationTypeName can name.
		/// </summary>
		public virtual int GetAuthenticationType()
		{
			return this.connection.GetAuthMechanism();
		}
		/// <summary>
		/// Maps the code to a name. For example, 6 yields "KERBEROS". Codes 3, 4, 5 and any other
		/// unlisted value throw ClientException wrapping "The Enum value '3' is invalid." (with the
		/// actual number).
		/// </summary>
		public virtual string GetAuthenticationTypeName()
		{
			try
			{
				int value = this.GetAuthenticationType();
				// Only 0, 1, 2, 6 and 7 are named, and the gap between 2 and 6 is part of the
				// mapping.
				switch (value)
				{
				    case 0:
				        return "SIMPLE";
				    case 1:
				        return "DIGEST_MD5";
				    case 2:
				        return "NEGOTIATE";
				    case 6:
				        return "KERBEROS";
				    case 7:
				        return "SASLEXTERNAL";
				    default:
				        // Thrown inside the try so that the catch below turns it into
				        // ClientException like every other failure here.
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes the code straight to the connection with no check of its own. An unlisted code is
		/// accepted here if the connection accepts it, and only the name getter rejects it.
		/// </summary>
		public virtual void SetAuthenticationType(int value)
		{
			try
			{
				this.connection.SetAuthMechanism(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses a name into the code the numeric overload expects. For example, "kerberos"
		/// becomes "KERBEROS" through ToUpper, so 6 is set. Null and unknown names both end as
		/// ClientException.
		/// </summary>
		public virtual void SetAuthenticationType(string value)
		{
			try
			{
				// Null is rejected explicitly, because value.ToUpper() would otherwise throw
				// NullReferenceException, which the catch would not convert.
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching is case-insensitive only through ToUpper under the current culture. The
				// names must otherwise match exactly, so surrounding spaces fail.
				switch (value.ToUpper())
				{
				    case "SIMPLE":
				        this.SetAuthenticationType(0);
				        break;
				    case "DIGEST_MD5":
				        this.SetAuthenticationType(1);
				        break;
				    case "NEGOTIATE":
				        this.SetAuthenticationType(2);
				        break;
				    case "KERBEROS":
				        this.SetAuthenticationType(6);
				        break;
				    case "SASLEXTERNAL":
				        this.SetAuthenticationType(7);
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

		/// <summary>
		/// Reads the connection's secure flag directly, with no wrapping.
		/// </summary>
		public virtual bool IsSecure()
		{
			return this.connection.IsSecure();
		}
		/// <summary>
		/// Sets the connection's secure flag, converting EdiException to ClientException.
		/// </summary>
		public virtual void SetSecure(bool value)
		{
			try
			{
				this.connection.SetSecure(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The value comes from the connection's DeleteOldRdn flag, which SetAutoReconnect writes,
		/// so the two stay paired.
		/// </summary>
		public virtual bool IsAutoReconnect()
		{
			return this.connection.GetDeleteOldRdn();
		}
		/// <summary>
		/// Writes the connection's DeleteOldRdn flag. IsAutoReconnect reads it back.
		/// </summary>
		public virtual void SetAutoReconnect(bool value)
		{
			try
			{
				this.connection.SetDeleteOldRdn(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's BaseDn, which the constructor starts as an empty string. It is
		/// a different value from this class's GetBaseDn, which reads SearchBase.
		/// </summary>
		public virtual string GetHostName()
		{
			return this.connection.GetBaseDn();
		}
		/// <summary>
		/// Writes the connection's BaseDn, the value GetHostName returns.
		/// </summary>
		public virtual void SetHostName(string value)
		{
			try
			{
				this.connection.SetBaseDn(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Installs a new ResetRequest as the connection's proxy and replaces any proxy set before.
		/// The proxy accessors below act on whatever object this leaves in place.
		/// </summary>
		public virtual void Connect()
		{
			try
			{
				this.connection.SetProxy(new ResetRequest());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reports whether the connection currently has no proxy object. Every proxy getter and
		/// setter dereferences GetProxy() directly, so they need this to be false.
		/// </summary>
		public virtual bool IsProxyMissing()
		{
			try
			{
				return this.connection.GetProxy() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Dereferences the proxy without a null check, so a missing proxy surfaces as
		/// NullReferenceException rather than ClientException.
		/// </summary>
		public virtual bool IsProxyAnonymous()
		{
			return this.connection.GetProxy().IsAnonymous();
		}
		/// <summary>
		/// Sets the anonymous flag on the current proxy object. Only EdiException from the proxy is
		/// converted.
		/// </summary>
		public virtual void SetProxyAnonymous(bool value)
		{
			try
			{
				this.connection.GetProxy().SetAnonymous(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the current proxy's raw type code, which can be outside the five values the name
		/// getter knows.
		/// </summary>
		public virtual int GetProxyType()
		{
			return this.connection.GetProxy().GetProxyType();
		}
		/// <summary>
		/// Maps the proxy type code to a name. For example, 3 gives "SOCKS5" and 10 gives
		/// "SOCKS4A". Codes 4 to 9, and any other unlisted code, throw ClientException.
		/// </summary>
		public virtual string GetProxyTypeName()
		{
			try
			{

				int value = this.GetProxyType();
				// The named codes are 0 to 3 and 10, so there is a gap between 3 and 10.
				switch (value)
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
				    default:
				        throw new  EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the code to the current proxy object unchecked. A later Connect replaces that
		/// object and drops the setting.
		/// </summary>
		public virtual void SetProxyType(int value)
		{
			try
			{
				this.connection.GetProxy().SetProxyType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses a case-insensitive name into the proxy type code. For example, "socks4a" becomes
		/// 10. Null or unknown names give ClientException.
		/// </summary>
		public virtual void SetProxyType(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// The same upper-casing rule applies as for the other name setters, so the names
				// must match exactly apart from letter case.
				switch (value.ToUpper())
				{
				    case "NONE":
				        this.SetProxyType(0);
				        break;
				    case "TUNNEL":
				        this.SetProxyType(1);
				        break;
				    case "SOCKS4":
				        this.SetProxyType(2);
				        break;
				    case "SOCKS5":
				        this.SetProxyType(3);
				        break;
				    case "SOCKS4A":
				        this.SetProxyType(10);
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

		/// <summary>
		/// Reads the host from the current proxy object. It fails with NullReferenceException if
		/// IsProxyMissing is true.
		/// </summary>
		public virtual string GetProxyHost()
		{
			return this.connection.GetProxy().GetHost();
		}
		/// <summary>
		/// Writes the host on the current proxy object. The value belongs to that object, so a
		/// later Connect discards it.
		/// </summary>
		public virtual void SetProxyHost(string value)
		{
			try
			{
				this.connection.GetProxy().SetHost(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the domain from the current proxy object, with the same null precondition as the
		/// other proxy getters.
		/// </summary>
		public virtual string GetProxyDomain()
		{
			return this.connection.GetProxy().GetDomain();
		}
		/// <summary>
		/// Writes the domain on the current proxy object, wrapping EdiException.
		/// </summary>
		public virtual void SetProxyDomain(string value)
		{
			try
			{
				this.connection.GetProxy().SetDomain(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the current proxy's port exactly as stored.
		/// </summary>
		public virtual int GetProxyPort()
		{
			return this.connection.GetProxy().GetPort();
		}
		/// <summary>
		/// Stores the port on the current proxy object. No range check is made here, so validation,
		/// if any, is the proxy's.
		/// </summary>
		public virtual void SetProxyPort(int value)
		{
			try
			{
				this.connection.GetProxy().SetPort(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the user name from the current proxy object.
		/// </summary>
		public virtual string GetProxyUserName()
		{
			return this.connection.GetProxy().GetUserName();
		}
		/// <summary>
		/// Writes the user name on the current proxy object, wrapping EdiException.
		/// </summary>
		public virtual void SetProxyUserName(string value)
		{
			try
			{
				this.connection.GetProxy().SetUserName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The returned flag is the connection's IsIdle result. There is no matching setter in this
		/// class.
		/// </summary>
		public virtual bool IsCompressionEnabled()
		{
			return this.connection.IsIdle();
		}
		/// <summary>
		/// Returns the connection's protocol version value. SetTimeout writes the same value.
		/// </summary>
		public virtual int GetTimeout()
		{
			return this.connection.GetProtocolVersion();
		}
		/// <summary>
		/// Writes the connection's protocol version value, which GetTimeout returns.
		/// </summary>
		public virtual void SetTimeout(int value)
		{
			try
			{
				this.connection.SetProtocolVersion(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's SearchBase. This is separate from the BaseDn value that
		/// GetHostName exposes.
		/// </summary>
		public virtual string GetBaseDn()
		{
			return this.connection.GetSearchBase();
		}
		/// <summary>
		/// Writes the connection's SearchBase, read back by GetBaseDn.
		/// </summary>
		public virtual void SetBaseDn(string value)
		{
			try
			{
				this.connection.SetSearchBase(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's message id, the value SetTimeLimit writes. It is not the time
		/// limit that the constructor set to 0, which GetPagingMode exposes.
		/// </summary>
		public virtual int GetTimeLimit()
		{
			return this.connection.GetMessageId();
		}
		/// <summary>
		/// Writes the connection's message id.
		/// </summary>
		public virtual void SetTimeLimit(int value)
		{
			try
			{
				this.connection.SetMessageId(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the page size, 0 unless changed after construction.
		/// </summary>
		public virtual int GetPageSize()
		{
			return this.connection.GetPageSize();
		}
		/// <summary>
		/// Writes the page size, converting EdiException to ClientException.
		/// </summary>
		public virtual void SetPageSize(int value)
		{
			try
			{
				this.connection.SetPageSize(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's bind name, the value SetFilter writes.
		/// </summary>
		public virtual string GetFilter()
		{
			return this.connection.GetBindName();
		}
		/// <summary>
		/// Writes the connection's bind name.
		/// </summary>
		public virtual void SetFilter(string value)
		{
			try
			{
				this.connection.SetBindName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads entry index of the connection's result entries, cast to AttributeName, and returns
		/// its name. A wrong element type throws InvalidCastException unwrapped.
		/// </summary>
		public virtual string GetAttributeName(int index)
		{
			return ((AttributeName)this.connection.GetResultEntries()[index]).GetName();
		}
		/// <summary>
		/// Returns the connection's result code. There is no setter, so it reflects only what the
		/// connection recorded.
		/// </summary>
		public virtual int GetSizeLimit()
		{
			return this.connection.GetResultCode();
		}
		/// <summary>
		/// Returns the connection's error message text.
		/// </summary>
		public virtual string GetLoginName()
		{
			return this.connection.GetErrorMessage();
		}
		/// <summary>
		/// Returns the connection's matched DN.
		/// </summary>
		public virtual string GetLoginPassword()
		{
			return this.connection.GetMatchedDn();
		}

		/// <summary>
		/// Returns the raw dereference code, starting at 0 from the constructor.
		/// </summary>
		public virtual int GetAliasMode()
		{
			return this.connection.GetDerefAliases();
		}
		/// <summary>
		/// Names the dereference code. For example, the default 0 gives "NEVER" and 3 gives
		/// "ALWAYS". Any value outside 0 to 3 throws ClientException.
		/// </summary>
		public virtual string GetAliasModeName()
		{
			try
			{
				int value = this.GetAliasMode();
				switch (value)
				{
				    case 0:
				        return "NEVER";
				    case 1:
				        return "IN_SEARCHING";
				    case 2:
				        return "FINDING_BASE_OBJECT";
				    case 3:
				        return "ALWAYS";
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the dereference code unchecked. An out-of-range value is only rejected later by
		/// GetAliasModeName.
		/// </summary>
		public virtual void SetAliasMode(int value)
		{
			try
			{
				this.connection.SetDerefAliases(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses a case-insensitive name into a code from 0 to 3. For example, "in_searching"
		/// becomes 1.
		/// </summary>
		public virtual void SetAliasMode(string value)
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
				        this.SetAliasMode(0);
				        break;
				    case "IN_SEARCHING":
				        this.SetAliasMode(1);
				        break;
				    case "FINDING_BASE_OBJECT":
				        this.SetAliasMode(2);
				        break;
				    case "ALWAYS":
				        this.SetAliasMode(3);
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

		/// <summary>
		/// Reads the connection's ReturnValues flag, which the constructor sets to true.
		/// </summary>
		public virtual bool IsReferralFollowed()
		{
			return this.connection.GetReturnValues();
		}
		/// <summary>
		/// Writes the connection's ReturnValues flag, read back by IsReferralFollowed.
		/// </summary>
		public virtual void SetReferralFollowed(bool value)
		{
			try
			{
				this.connection.SetReturnValues(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the scope code, 2 after construction.
		/// </summary>
		public virtual int GetSearchScope()
		{
			return this.connection.GetScope();
		}
		/// <summary>
		/// Names the scope. The constructor default 2 reads as "WHOLE_SUBTREE", while 0 and 1 give
		/// "BASE_OBJECT" and "SINGLE_LEVEL". Anything else throws ClientException.
		/// </summary>
		public virtual string GetSearchScopeName()
		{
			try
			{
				int value = this.GetSearchScope();
				switch (value)
				{
				    case 0:
				        return "BASE_OBJECT";
				    case 1:
				        return "SINGLE_LEVEL";
				    case 2:
				        return "WHOLE_SUBTREE";
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the scope code unchecked. Only codes 0 to 2 can be named back afterwards.
		/// </summary>
		public virtual void SetSearchScope(int value)
		{
			try
			{
				this.connection.SetScope(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses "BASE_OBJECT", "SINGLE_LEVEL" or "WHOLE_SUBTREE" in any letter case into 0, 1 or
		/// 2.
		/// </summary>
		public virtual void SetSearchScope(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				    case "BASE_OBJECT":
				        this.SetSearchScope(0);
				        break;
				    case "SINGLE_LEVEL":
				        this.SetSearchScope(1);
				        break;
				    case "WHOLE_SUBTREE":
				        this.SetSearchScope(2);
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

		/// <summary>
		/// Returns the connection's size limit, 0 after construction.
		/// </summary>
		public virtual int GetDerefPolicy()
		{
			return this.connection.GetSizeLimit();
		}
		/// <summary>
		/// Writes the connection's size limit.
		/// </summary>
		public virtual void SetDerefPolicy(int value)
		{
			try
			{
				this.connection.SetSizeLimit(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's time limit, 0 after construction.
		/// </summary>
		public virtual int GetPagingMode()
		{
			return this.connection.GetTimeLimit();
		}
		/// <summary>
		/// Writes the connection's time limit.
		/// </summary>
		public virtual void SetPagingMode(int value)
		{
			try
			{
				this.connection.SetTimeLimit(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's host value, which starts empty.
		/// </summary>
		public virtual string GetRequestedAttributes()
		{
			return this.connection.GetHost();
		}
		/// <summary>
		/// Writes the connection's host value.
		/// </summary>
		public virtual void SetRequestedAttributes(string value)
		{
			try
			{
				this.connection.SetHost(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's port, the value SetMaxRetries writes.
		/// </summary>
		public virtual int GetMaxRetries()
		{
			return this.connection.GetPort();
		}
		/// <summary>
		/// Writes the connection's port.
		/// </summary>
		public virtual void SetMaxRetries(int value)
		{
			try
			{
				this.connection.SetPort(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the sort keys, empty after construction.
		/// </summary>
		public virtual string GetSortKey()
		{
			return this.connection.GetSortKeys();
		}
		/// <summary>
		/// Writes the sort keys unchanged, with no parsing here.
		/// </summary>
		public virtual void SetSortKey(string value)
		{
			try
			{
				this.connection.SetSortKeys(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Replaces the client key store with an empty KeyMaterial. After this,
		/// IsClientKeyStoreMissing is false, and the client accessors act on the new object.
		/// </summary>
		public virtual void ResetClientKeyStore()
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Replaces the client key store with a KeyMaterial built from the cert string.
		/// </summary>
		public virtual void SetClientKeyStoreFile(string cert)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(cert));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Builds the client key store from a clone of the caller's bytes, so later edits to the
		/// caller's array do not reach it. Null stays null.
		/// </summary>
		public virtual void SetClientKeyStoreBytes(byte[] cert)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(((byte[])(byte[])cert != null ? (byte[])(byte[])cert.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The four overloads and two Extended forms differ only in whether like_value and
		/// sub_value arrive as strings or bytes. Every byte argument is cloned before KeyMaterial
		/// receives it.
		/// </summary>
		public virtual void SetClientKeyStore(int x509_field, string like_value, string new_value, string sub_value)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, like_value, new_value, sub_value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same as the string overload but passes extended_options as a fifth argument to
		/// KeyMaterial.
		/// </summary>
		public virtual void SetClientKeyStoreExtended(int x509_field, string like_value, string new_value, string sub_value, string extended_options)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, like_value, new_value, sub_value, extended_options));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// sub_value is cloned, and the other arguments pass through as given.
		/// </summary>
		public virtual void SetClientKeyStore(int x509_field, string like_value, string new_value, byte[] sub_value)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, like_value, new_value, ((byte[])(byte[])sub_value != null ? (byte[])(byte[])sub_value.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// like_value is cloned, and new_value and sub_value pass through as strings.
		/// </summary>
		public virtual void SetClientKeyStore(int x509_field, byte[] like_value, string new_value, string sub_value)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, sub_value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones like_value and adds extended_options as the fifth KeyMaterial argument.
		/// </summary>
		public virtual void SetClientKeyStoreExtended(int x509_field, byte[] like_value, string new_value, string sub_value, string extended_options)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, sub_value, extended_options));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both byte arguments are cloned independently, and either may be null.
		/// </summary>
		public virtual void SetClientKeyStore(int x509_field, byte[] like_value, string new_value, byte[] sub_value)
		{
			try
			{
				this.connection.SetClientKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, ((byte[])(byte[])sub_value != null ? (byte[])(byte[])sub_value.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The check to make before any client key store accessor, since each of them dereferences
		/// GetClientKeyStore() without a null test.
		/// </summary>
		public virtual bool IsClientKeyStoreMissing()
		{
			try
			{
				return this.connection.GetClientKeyStore() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads from the current client key store object. It fails with NullReferenceException,
		/// not ClientException, when that object is absent.
		/// </summary>
		public virtual string GetClientKeyStorePath()
		{
			return this.connection.GetClientKeyStore().GetStorePath();
		}
		/// <summary>
		/// Returns whatever array the key store hands back. Only the setters in this class clone.
		/// </summary>
		public virtual byte[] GetClientKeyStoreData()
		{
			return this.connection.GetClientKeyStore().GetData();
		}
		/// <summary>
		/// Stores a clone of the data in the existing client key store object rather than replacing
		/// the object, so its other settings are kept.
		/// </summary>
		public virtual void SetClientKeyStoreData(byte[] certdata)
		{
			try
			{
				this.connection.GetClientKeyStore().SetData((certdata != null ? (byte[])(byte[])certdata.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the range that ByteConverter.CopyRange produces for offset and length instead of
		/// the whole array.
		/// </summary>
		public virtual void SetClientKeyStoreDataSegment(byte[] cert, int offset, int length)
		{
			try
			{
				this.connection.GetClientKeyStore().SetData(ByteConverter.CopyRange(cert, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Converts the text with ByteConverter.FromString and stores the resulting bytes as the
		/// key store data.
		/// </summary>
		public virtual void SetClientKeyStoreDataText(string certdata)
		{
			try
			{
				this.connection.GetClientKeyStore().SetData(ByteConverter.FromString(certdata));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the password held by the current client key store object.
		/// </summary>
		public virtual string GetClientKeyStorePassword()
		{
			return this.connection.GetClientKeyStore().GetPassword();
		}

		/// <summary>
		/// Reads the alias of the current client key store object.
		/// </summary>
		public virtual string GetClientKeyStoreAlias()
		{
			return this.connection.GetClientKeyStore().GetAlias();
		}
		/// <summary>
		/// Writes the password on the existing object. Replacing the store through Reset or
		/// SetClientKeyStore* drops it.
		/// </summary>
		public virtual void SetClientKeyStorePassword(string value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetPassword(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Like the other client key store getters from here on, this reads one value from the
		/// current object without wrapping its exceptions.
		/// </summary>
		public virtual string GetClientKeyStoreCertificate()
		{
			return this.connection.GetClientKeyStore().GetCertificate();
		}
		public virtual string GetClientKeyStoreKeyName()
		{
			return this.connection.GetClientKeyStore().GetKeyName();
		}
		public virtual string GetClientKeyStoreSubject()
		{
			return this.connection.GetClientKeyStore().GetSubject();
		}
		public virtual string GetClientKeyStoreEncoding()
		{
			return this.connection.GetClientKeyStore().GetEncoding();
		}
		public virtual string GetClientKeyStoreIssuer()
		{
			return this.connection.GetClientKeyStore().GetIssuer();
		}
		/// <summary>
		/// Reports the locked flag of the current client key store object.
		/// </summary>
		public virtual bool IsClientKeyStoreLocked()
		{
			return this.connection.GetClientKeyStore().IsLocked();
		}
		public virtual string GetClientKeyStoreThumbprint()
		{
			return this.connection.GetClientKeyStore().GetThumbprint();
		}
		public virtual string GetClientKeyStoreSerial()
		{
			return this.connection.GetClientKeyStore().GetSerial();
		}
		public virtual string GetClientKeyStoreOptions()
		{
			return this.connection.GetClientKeyStore().GetOptions();
		}
		/// <summary>
		/// Writes the options string on the current client key store object.
		/// </summary>
		public virtual void SetClientKeyStoreOptions(string value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetOptions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the version number of the current client key store object.
		/// </summary>
		public virtual int GetClientKeyStoreVersion()
		{
			return this.connection.GetClientKeyStore().GetVersion();
		}
		public virtual string GetClientKeyStoreSource()
		{
			return this.connection.GetClientKeyStore().GetSource();
		}
		public virtual string GetClientKeyStoreLabel()
		{
			return this.connection.GetClientKeyStore().GetLabel();
		}
		/// <summary>
		/// Returns the signature bytes as the key store gives them.
		/// </summary>
		public virtual byte[] GetClientKeyStoreSignature()
		{
			return this.connection.GetClientKeyStore().GetSignature();
		}
		/// <summary>
		/// Stores a clone of the signature bytes, with null passed on as null.
		/// </summary>
		public virtual void SetClientKeyStoreSignature(byte[] pwd)
		{
			try
			{
				this.connection.GetClientKeyStore().SetSignature((pwd != null ? (byte[])(byte[])pwd.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.CopyRange slice of the bytes as the signature.
		/// </summary>
		public virtual void SetClientKeyStoreSignatureSegment(byte[] pwd, int offset, int length)
		{
			try
			{
				this.connection.GetClientKeyStore().SetSignature(ByteConverter.CopyRange(pwd, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Converts the text to bytes with ByteConverter.FromString and stores them as the
		/// signature.
		/// </summary>
		public virtual void SetClientKeyStoreSignatureText(string pwd)
		{
			try
			{
				this.connection.GetClientKeyStore().SetSignature(ByteConverter.FromString(pwd));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetClientKeyStoreSecret()
		{
			return this.connection.GetClientKeyStore().GetSecret();
		}
		/// <summary>
		/// Writes the secret string on the current client key store object.
		/// </summary>
		public virtual void SetClientKeyStoreSecret(string value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetSecret(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw store type code, which may be outside the named set.
		/// </summary>
		public virtual int GetClientKeyStoreType()
		{
			return this.connection.GetClientKeyStore().GetStoreType();
		}
		/// <summary>
		/// Names the store type with a table of 25 entries: 0 to 23 in order, then 99 as "AUTO".
		/// For example, 2 gives "PFXFILE", while 24 throws ClientException because codes 24 to 98
		/// are unnamed.
		/// </summary>
		public virtual string GetClientKeyStoreTypeName()
		{
			try
			{
				int value = this.GetClientKeyStoreType();
				// The server and trust store name getters use this same table, so a change here
				// must be mirrored in all three.
				switch (value)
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
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the type code on the current client key store object, unchecked.
		/// </summary>
		public virtual void SetClientKeyStoreType(int value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses one of the 25 names, in any letter case, into its code. For example, "pkcs11"
		/// becomes 23 and "auto" becomes 99.
		/// </summary>
		public virtual void SetClientKeyStoreType(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Each case calls the numeric overload, so the null and unknown-name paths are the
				// only ones that throw from this method itself.
				switch (value.ToUpper())
				{
				    case "USER":
				        this.SetClientKeyStoreType(0);
				        break;
				    case "MACHINE":
				        this.SetClientKeyStoreType(1);
				        break;
				    case "PFXFILE":
				        this.SetClientKeyStoreType(2);
				        break;
				    case "PFXBLOB":
				        this.SetClientKeyStoreType(3);
				        break;
				    case "JKSFILE":
				        this.SetClientKeyStoreType(4);
				        break;
				    case "JKSBLOB":
				        this.SetClientKeyStoreType(5);
				        break;
				    case "PEMKEY_FILE":
				        this.SetClientKeyStoreType(6);
				        break;
				    case "PEMKEY_BLOB":
				        this.SetClientKeyStoreType(7);
				        break;
				    case "PUBLIC_KEY_FILE":
				        this.SetClientKeyStoreType(8);
				        break;
				    case "PUBLIC_KEY_BLOB":
				        this.SetClientKeyStoreType(9);
				        break;
				    case "SSHPUBLIC_KEY_BLOB":
				        this.SetClientKeyStoreType(10);
				        break;
				    case "P7BFILE":
				        this.SetClientKeyStoreType(11);
				        break;
				    case "P7BBLOB":
				        this.SetClientKeyStoreType(12);
				        break;
				    case "SSHPUBLIC_KEY_FILE":
				        this.SetClientKeyStoreType(13);
				        break;
				    case "PPKFILE":
				        this.SetClientKeyStoreType(14);
				        break;
				    case "PPKBLOB":
				        this.SetClientKeyStoreType(15);
				        break;
				    case "XMLFILE":
				        this.SetClientKeyStoreType(16);
				        break;
				    case "XMLBLOB":
				        this.SetClientKeyStoreType(17);
				        break;
				    case "JWKFILE":
				        this.SetClientKeyStoreType(18);
				        break;
				    case "JWKBLOB":
				        this.SetClientKeyStoreType(19);
				        break;
				    case "SECURITY_KEY":
				        this.SetClientKeyStoreType(20);
				        break;
				    case "BCFKSFILE":
				        this.SetClientKeyStoreType(21);
				        break;
				    case "BCFKSBLOB":
				        this.SetClientKeyStoreType(22);
				        break;
				    case "PKCS11":
				        this.SetClientKeyStoreType(23);
				        break;
				    case "AUTO":
				        this.SetClientKeyStoreType(99);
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

		public virtual string GetClientKeyStoreFingerprint()
		{
			return this.connection.GetClientKeyStore().GetFingerprint();
		}
		/// <summary>
		/// Writes the fingerprint string on the current client key store object.
		/// </summary>
		public virtual void SetClientKeyStoreFingerprint(string value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetFingerprint(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetClientKeyStoreDetails()
		{
			return this.connection.GetClientKeyStore().GetDetails();
		}
		public virtual string GetClientKeyStoreComment()
		{
			return this.connection.GetClientKeyStore().GetComment();
		}
		public virtual string GetClientKeyStoreValidity()
		{
			return this.connection.GetClientKeyStore().GetValidity();
		}
		public virtual string GetClientKeyStoreProvider()
		{
			return this.connection.GetClientKeyStore().GetProvider();
		}
		public virtual string GetClientKeyStoreCapacity()
		{
			return this.connection.GetClientKeyStore().GetCapacity();
		}
		/// <summary>
		/// Writes the capacity string on the current client key store object.
		/// </summary>
		public virtual void SetClientKeyStoreCapacity(string value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetCapacity(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetClientKeyStoreLimit()
		{
			return this.connection.GetClientKeyStore().GetLimit();
		}
		/// <summary>
		/// Writes the limit on the current client key store object, unchecked here.
		/// </summary>
		public virtual void SetClientKeyStoreLimit(int value)
		{
			try
			{
				this.connection.GetClientKeyStore().SetLimit(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetClientKeyStoreRegion()
		{
			return this.connection.GetClientKeyStore().GetRegion();
		}
		/// <summary>
		/// Replaces the server key store with an empty KeyMaterial. It mirrors ResetClientKeyStore
		/// but targets a separate object, so client settings are untouched.
		/// </summary>
		public virtual void ResetServerKeyStore()
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Builds the server key store from the cert string.
		/// </summary>
		public virtual void SetServerKeyStoreFile(string cert)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(cert));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Builds the server key store from a clone of the bytes. Null stays null.
		/// </summary>
		public virtual void SetServerKeyStoreBytes(byte[] cert)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(((byte[])(byte[])cert != null ? (byte[])(byte[])cert.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The server overloads follow the client ones exactly: string or byte forms of like_value
		/// and sub_value, with byte arguments cloned first.
		/// </summary>
		public virtual void SetServerKeyStore(int x509_field, string like_value, string new_value, string sub_value)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, like_value, new_value, sub_value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Adds extended_options as the fifth KeyMaterial argument.
		/// </summary>
		public virtual void SetServerKeyStoreExtended(int x509_field, string like_value, string new_value, string sub_value, string extended_options)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, like_value, new_value, sub_value, extended_options));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones sub_value before handing it over.
		/// </summary>
		public virtual void SetServerKeyStore(int x509_field, string like_value, string new_value, byte[] sub_value)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, like_value, new_value, ((byte[])(byte[])sub_value != null ? (byte[])(byte[])sub_value.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones like_value before handing it over.
		/// </summary>
		public virtual void SetServerKeyStore(int x509_field, byte[] like_value, string new_value, string sub_value)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, sub_value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones like_value and passes extended_options as the fifth argument.
		/// </summary>
		public virtual void SetServerKeyStoreExtended(int x509_field, byte[] like_value, string new_value, string sub_value, string extended_options)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, sub_value, extended_options));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones both byte arguments independently.
		/// </summary>
		public virtual void SetServerKeyStore(int x509_field, byte[] like_value, string new_value, byte[] sub_value)
		{
			try
			{
				this.connection.SetServerKeyStore(new KeyMaterial(x509_field, ((byte[])(byte[])like_value != null ? (byte[])(byte[])like_value.Clone() : null), new_value, ((byte[])(byte[])sub_value != null ? (byte[])(byte[])sub_value.Clone() : null)));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Check this before any server key store accessor, since they dereference
		/// GetServerKeyStore() directly.
		/// </summary>
		public virtual bool IsServerKeyStoreMissing()
		{
			try
			{
				return this.connection.GetServerKeyStore() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads from the current server key store object, unwrapped.
		/// </summary>
		public virtual string GetServerKeyStorePath()
		{
			return this.connection.GetServerKeyStore().GetStorePath();
		}
		public virtual byte[] GetServerKeyStoreData()
		{
			return this.connection.GetServerKeyStore().GetData();
		}
		/// <summary>
		/// Stores a clone of the data in the existing server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreData(byte[] certdata)
		{
			try
			{
				this.connection.GetServerKeyStore().SetData((certdata != null ? (byte[])(byte[])certdata.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.CopyRange slice as the server store data.
		/// </summary>
		public virtual void SetServerKeyStoreDataSegment(byte[] cert, int offset, int length)
		{
			try
			{
				this.connection.GetServerKeyStore().SetData(ByteConverter.CopyRange(cert, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.FromString bytes as the server store data.
		/// </summary>
		public virtual void SetServerKeyStoreDataText(string certdata)
		{
			try
			{
				this.connection.GetServerKeyStore().SetData(ByteConverter.FromString(certdata));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetServerKeyStorePassword()
		{
			return this.connection.GetServerKeyStore().GetPassword();
		}
		public virtual string GetServerKeyStoreAlias()
		{
			return this.connection.GetServerKeyStore().GetAlias();
		}
		/// <summary>
		/// Writes the password on the existing server key store object.
		/// </summary>
		public virtual void SetServerKeyStorePassword(string value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetPassword(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetServerKeyStoreCertificate()
		{
			return this.connection.GetServerKeyStore().GetCertificate();
		}
		public virtual string GetServerKeyStoreKeyName()
		{
			return this.connection.GetServerKeyStore().GetKeyName();
		}
		public virtual string GetServerKeyStoreSubject()
		{
			return this.connection.GetServerKeyStore().GetSubject();
		}
		public virtual string GetServerKeyStoreEncoding()
		{
			return this.connection.GetServerKeyStore().GetEncoding();
		}
		public virtual string GetServerKeyStoreIssuer()
		{
			return this.connection.GetServerKeyStore().GetIssuer();
		}
		public virtual bool IsServerKeyStoreLocked()
		{
			return this.connection.GetServerKeyStore().IsLocked();
		}
		public virtual string GetServerKeyStoreThumbprint()
		{
			return this.connection.GetServerKeyStore().GetThumbprint();
		}
		public virtual string GetServerKeyStoreSerial()
		{
			return this.connection.GetServerKeyStore().GetSerial();
		}
		public virtual string GetServerKeyStoreOptions()
		{
			return this.connection.GetServerKeyStore().GetOptions();
		}
		/// <summary>
		/// Writes the options string on the current server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreOptions(string value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetOptions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetServerKeyStoreVersion()
		{
			return this.connection.GetServerKeyStore().GetVersion();
		}
		public virtual string GetServerKeyStoreSource()
		{
			return this.connection.GetServerKeyStore().GetSource();
		}
		public virtual string GetServerKeyStoreLabel()
		{
			return this.connection.GetServerKeyStore().GetLabel();
		}
		public virtual byte[] GetServerKeyStoreSignature()
		{
			return this.connection.GetServerKeyStore().GetSignature();
		}
		/// <summary>
		/// Stores a clone of the signature bytes.
		/// </summary>
		public virtual void SetServerKeyStoreSignature(byte[] pwd)
		{
			try
			{
				this.connection.GetServerKeyStore().SetSignature((pwd != null ? (byte[])(byte[])pwd.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.CopyRange slice as the signature.
		/// </summary>
		public virtual void SetServerKeyStoreSignatureSegment(byte[] pwd, int offset, int length)
		{
			try
			{
				this.connection.GetServerKeyStore().SetSignature(ByteConverter.CopyRange(pwd, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.FromString bytes as the signature.
		/// </summary>
		public virtual void SetServerKeyStoreSignatureText(string pwd)
		{
			try
			{
				this.connection.GetServerKeyStore().SetSignature(ByteConverter.FromString(pwd));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetServerKeyStoreSecret()
		{
			return this.connection.GetServerKeyStore().GetSecret();
		}
		/// <summary>
		/// Writes the secret string on the current server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreSecret(string value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetSecret(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetServerKeyStoreType()
		{
			return this.connection.GetServerKeyStore().GetStoreType();
		}
		/// <summary>
		/// Uses the same 25-entry table as the client store: 0 to 23, then 99 for "AUTO". Anything
		/// else throws ClientException.
		/// </summary>
		public virtual string GetServerKeyStoreTypeName()
		{
			try
			{
				int value = this.GetServerKeyStoreType();
				switch (value)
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
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the type code on the current server key store object, unchecked.
		/// </summary>
		public virtual void SetServerKeyStoreType(int value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses the same 25 names, case-insensitively, into server store type codes.
		/// </summary>
		public virtual void SetServerKeyStoreType(string value)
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
				        this.SetServerKeyStoreType(0);
				        break;
				    case "MACHINE":
				        this.SetServerKeyStoreType(1);
				        break;
				    case "PFXFILE":
				        this.SetServerKeyStoreType(2);
				        break;
				    case "PFXBLOB":
				        this.SetServerKeyStoreType(3);
				        break;
				    case "JKSFILE":
				        this.SetServerKeyStoreType(4);
				        break;
				    case "JKSBLOB":
				        this.SetServerKeyStoreType(5);
				        break;
				    case "PEMKEY_FILE":
				        this.SetServerKeyStoreType(6);
				        break;
				    case "PEMKEY_BLOB":
				        this.SetServerKeyStoreType(7);
				        break;
				    case "PUBLIC_KEY_FILE":
				        this.SetServerKeyStoreType(8);
				        break;
				    case "PUBLIC_KEY_BLOB":
				        this.SetServerKeyStoreType(9);
				        break;
				    case "SSHPUBLIC_KEY_BLOB":
				        this.SetServerKeyStoreType(10);
				        break;
				    case "P7BFILE":
				        this.SetServerKeyStoreType(11);
				        break;
				    case "P7BBLOB":
				        this.SetServerKeyStoreType(12);
				        break;
				    case "SSHPUBLIC_KEY_FILE":
				        this.SetServerKeyStoreType(13);
				        break;
				    case "PPKFILE":
				        this.SetServerKeyStoreType(14);
				        break;
				    case "PPKBLOB":
				        this.SetServerKeyStoreType(15);
				        break;
				    case "XMLFILE":
				        this.SetServerKeyStoreType(16);
				        break;
				    case "XMLBLOB":
				        this.SetServerKeyStoreType(17);
				        break;
				    case "JWKFILE":
				        this.SetServerKeyStoreType(18);
				        break;
				    case "JWKBLOB":
				        this.SetServerKeyStoreType(19);
				        break;
				    case "SECURITY_KEY":
				        this.SetServerKeyStoreType(20);
				        break;
				    case "BCFKSFILE":
				        this.SetServerKeyStoreType(21);
				        break;
				    case "BCFKSBLOB":
				        this.SetServerKeyStoreType(22);
				        break;
				    case "PKCS11":
				        this.SetServerKeyStoreType(23);
				        break;
				    case "AUTO":
				        this.SetServerKeyStoreType(99);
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

		public virtual string GetServerKeyStoreFingerprint()
		{
			return this.connection.GetServerKeyStore().GetFingerprint();
		}
		/// <summary>
		/// Writes the fingerprint on the current server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreFingerprint(string value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetFingerprint(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetServerKeyStoreDetails()
		{
			return this.connection.GetServerKeyStore().GetDetails();
		}
		public virtual string GetServerKeyStoreComment()
		{
			return this.connection.GetServerKeyStore().GetComment();
		}
		public virtual string GetServerKeyStoreValidity()
		{
			return this.connection.GetServerKeyStore().GetValidity();
		}
		public virtual string GetServerKeyStoreProvider()
		{
			return this.connection.GetServerKeyStore().GetProvider();
		}
		public virtual string GetServerKeyStoreCapacity()
		{
			return this.connection.GetServerKeyStore().GetCapacity();
		}
		/// <summary>
		/// Writes the capacity string on the current server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreCapacity(string value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetCapacity(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetServerKeyStoreLimit()
		{
			return this.connection.GetServerKeyStore().GetLimit();
		}
		/// <summary>
		/// Writes the limit on the current server key store object.
		/// </summary>
		public virtual void SetServerKeyStoreLimit(int value)
		{
			try
			{
				this.connection.GetServerKeyStore().SetLimit(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetServerKeyStoreRegion()
		{
			return this.connection.GetServerKeyStore().GetRegion();
		}
		/// <summary>
		/// Reads the connection's TLS flag, unwrapped.
		/// </summary>
		public virtual bool IsTlsEnabled()
		{
			return this.connection.IsTlsEnabled();
		}
		/// <summary>
		/// Writes the connection's TLS flag. It is independent of the TLS version code.
		/// </summary>
		public virtual void SetTlsEnabled(bool value)
		{
			try
			{
				this.connection.SetTlsEnabled(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw code, 0 after construction.
		/// </summary>
		public virtual int GetTlsVersion()
		{
			return this.connection.GetTlsVersion();
		}
		/// <summary>
		/// Names the code. The default 0 gives "AUTOMATIC", and 1 and 2 give "PLATFORM" and
		/// "INTERNAL". Other values throw ClientException.
		/// </summary>
		public virtual string GetTlsVersionName()
		{
			try
			{
				int value = this.GetTlsVersion();
				switch (value)
				{
				    case 0:
				        return "AUTOMATIC";
				    case 1:
				        return "PLATFORM";
				    case 2:
				        return "INTERNAL";
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the code unchecked. Only 0 to 2 can be named back.
		/// </summary>
		public virtual void SetTlsVersion(int value)
		{
			try
			{
				this.connection.SetTlsVersion(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses one of three names, case-insensitively. For example, "platform" becomes 1.
		/// </summary>
		public virtual void SetTlsVersion(string value)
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
				        SetTlsVersion(0);
				        break;
				    case "PLATFORM":
				        SetTlsVersion(1);
				        break;
				    case "INTERNAL":
				        SetTlsVersion(2);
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

		/// <summary>
		/// Check this before the trust store accessors, which dereference GetTrustStore() without a
		/// null test.
		/// </summary>
		public virtual bool IsTrustStoreMissing()
		{
			try
			{
				return this.connection.GetTrustStore() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads from the current trust store object, unwrapped.
		/// </summary>
		public virtual string GetTrustStorePath()
		{
			return this.connection.GetTrustStore().GetStorePath();
		}
		public virtual byte[] GetTrustStoreData()
		{
			return this.connection.GetTrustStore().GetData();
		}
		/// <summary>
		/// Stores a clone of the data in the existing trust store object.
		/// </summary>
		public virtual void SetTrustStoreData(byte[] certdata)
		{
			try
			{
				this.connection.GetTrustStore().SetData((certdata != null ? (byte[])(byte[])certdata.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.CopyRange slice as trust store data.
		/// </summary>
		public virtual void SetTrustStoreDataSegment(byte[] cert, int offset, int length)
		{
			try
			{
				this.connection.GetTrustStore().SetData(ByteConverter.CopyRange(cert, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.FromString bytes as trust store data.
		/// </summary>
		public virtual void SetTrustStoreDataText(string certdata)
		{
			try
			{
				this.connection.GetTrustStore().SetData(ByteConverter.FromString(certdata));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetTrustStorePassword()
		{
			return this.connection.GetTrustStore().GetPassword();
		}
		public virtual string GetTrustStoreAlias()
		{
			return this.connection.GetTrustStore().GetAlias();
		}
		/// <summary>
		/// Writes the password on the existing trust store object.
		/// </summary>
		public virtual void SetTrustStorePassword(string value)
		{
			try
			{
				this.connection.GetTrustStore().SetPassword(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTrustStoreCertificate()
		{
			return this.connection.GetTrustStore().GetCertificate();
		}
		public virtual string GetTrustStoreKeyName()
		{
			return this.connection.GetTrustStore().GetKeyName();
		}
		public virtual string GetTrustStoreSubject()
		{
			return this.connection.GetTrustStore().GetSubject();
		}
		public virtual string GetTrustStoreEncoding()
		{
			return this.connection.GetTrustStore().GetEncoding();
		}
		public virtual string GetTrustStoreIssuer()
		{
			return this.connection.GetTrustStore().GetIssuer();
		}
		public virtual bool IsTrustStoreLocked()
		{
			return this.connection.GetTrustStore().IsLocked();
		}
		public virtual string GetTrustStoreThumbprint()
		{
			return this.connection.GetTrustStore().GetThumbprint();
		}
		public virtual string GetTrustStoreSerial()
		{
			return this.connection.GetTrustStore().GetSerial();
		}
		public virtual string GetTrustStoreOptions()
		{
			return this.connection.GetTrustStore().GetOptions();
		}
		/// <summary>
		/// Writes the options string on the current trust store object.
		/// </summary>
		public virtual void SetTrustStoreOptions(string value)
		{
			try
			{
				this.connection.GetTrustStore().SetOptions(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTrustStoreVersion()
		{
			return this.connection.GetTrustStore().GetVersion();
		}
		public virtual string GetTrustStoreSource()
		{
			return this.connection.GetTrustStore().GetSource();
		}
		public virtual string GetTrustStoreLabel()
		{
			return this.connection.GetTrustStore().GetLabel();
		}
		public virtual byte[] GetTrustStoreSignature()
		{
			return this.connection.GetTrustStore().GetSignature();
		}
		/// <summary>
		/// Stores a clone of the signature bytes, with null passed through.
		/// </summary>
		public virtual void SetTrustStoreSignature(byte[] pwd)
		{
			try
			{
				this.connection.GetTrustStore().SetSignature((pwd != null ? (byte[])(byte[])pwd.Clone() : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Stores the ByteConverter.CopyRange slice as the signature.
		/// </summary>
		public virtual void SetTrustStoreSignatureSegment(byte[] pwd, int offset, int length)
		{
			try
			{
				this.connection.GetTrustStore().SetSignature(ByteConverter.CopyRange(pwd, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the ByteConverter.FromString bytes as the signature.
		/// </summary>
		public virtual void SetTrustStoreSignatureText(string pwd)
		{
			try
			{
				this.connection.GetTrustStore().SetSignature(ByteConverter.FromString(pwd));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTrustStoreSecret()
		{
			return this.connection.GetTrustStore().GetSecret();
		}
		/// <summary>
		/// Writes the secret on the current trust store object.
		/// </summary>
		public virtual void SetTrustStoreSecret(string value)
		{
			try
			{
				this.connection.GetTrustStore().SetSecret(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetTrustStoreType()
		{
			return this.connection.GetTrustStore().GetStoreType();
		}
		/// <summary>
		/// Uses the same 25-entry store type table as the client and server stores. For example, 18
		/// gives "JWKFILE".
		/// </summary>
		public virtual string GetTrustStoreTypeName()
		{
			try
			{
				int value = this.GetTrustStoreType();
				switch (value)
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
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the type code on the current trust store object, unchecked.
		/// </summary>
		public virtual void SetTrustStoreType(int value)
		{
			try
			{
				this.connection.GetTrustStore().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses the shared store type names, case-insensitively, into trust store codes.
		/// </summary>
		public virtual void SetTrustStoreType(string value)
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
				        this.SetTrustStoreType(0);
				        break;
				    case "MACHINE":
				        this.SetTrustStoreType(1);
				        break;
				    case "PFXFILE":
				        this.SetTrustStoreType(2);
				        break;
				    case "PFXBLOB":
				        this.SetTrustStoreType(3);
				        break;
				    case "JKSFILE":
				        this.SetTrustStoreType(4);
				        break;
				    case "JKSBLOB":
				        this.SetTrustStoreType(5);
				        break;
				    case "PEMKEY_FILE":
				        this.SetTrustStoreType(6);
				        break;
				    case "PEMKEY_BLOB":
				        this.SetTrustStoreType(7);
				        break;
				    case "PUBLIC_KEY_FILE":
				        this.SetTrustStoreType(8);
				        break;
				    case "PUBLIC_KEY_BLOB":
				        this.SetTrustStoreType(9);
				        break;
				    case "SSHPUBLIC_KEY_BLOB":
				        this.SetTrustStoreType(10);
				        break;
				    case "P7BFILE":
				        this.SetTrustStoreType(11);
				        break;
				    case "P7BBLOB":
				        this.SetTrustStoreType(12);
				        break;
				    case "SSHPUBLIC_KEY_FILE":
				        this.SetTrustStoreType(13);
				        break;
				    case "PPKFILE":
				        this.SetTrustStoreType(14);
				        break;
				    case "PPKBLOB":
				        this.SetTrustStoreType(15);
				        break;
				    case "XMLFILE":
				        this.SetTrustStoreType(16);
				        break;
				    case "XMLBLOB":
				        this.SetTrustStoreType(17);
				        break;
				    case "JWKFILE":
				        this.SetTrustStoreType(18);
				        break;
				    case "JWKBLOB":
				        this.SetTrustStoreType(19);
				        break;
				    case "SECURITY_KEY":
				        this.SetTrustStoreType(20);
				        break;
				    case "BCFKSFILE":
				        this.SetTrustStoreType(21);
				        break;
				    case "BCFKSBLOB":
				        this.SetTrustStoreType(22);
				        break;
				    case "PKCS11":
				        this.SetTrustStoreType(23);
				        break;
				    case "AUTO":
				        this.SetTrustStoreType(99);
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

		public virtual string GetTrustStoreFingerprint()
		{
			return this.connection.GetTrustStore().GetFingerprint();
		}
		/// <summary>
		/// Writes the fingerprint on the current trust store object.
		/// </summary>
		public virtual void SetTrustStoreFingerprint(string value)
		{
			try
			{
				this.connection.GetTrustStore().SetFingerprint(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTrustStoreDetails()
		{
			return this.connection.GetTrustStore().GetDetails();
		}
		public virtual string GetTrustStoreComment()
		{
			return this.connection.GetTrustStore().GetComment();
		}
		public virtual string GetTrustStoreValidity()
		{
			return this.connection.GetTrustStore().GetValidity();
		}
		public virtual string GetTrustStoreProvider()
		{
			return this.connection.GetTrustStore().GetProvider();
		}
		public virtual string GetTrustStoreCapacity()
		{
			return this.connection.GetTrustStore().GetCapacity();
		}
		/// <summary>
		/// Writes the capacity string on the current trust store object.
		/// </summary>
		public virtual void SetTrustStoreCapacity(string value)
		{
			try
			{
				this.connection.GetTrustStore().SetCapacity(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int GetTrustStoreLimit()
		{
			return this.connection.GetTrustStore().GetLimit();
		}
		/// <summary>
		/// Writes the limit on the current trust store object.
		/// </summary>
		public virtual void SetTrustStoreLimit(int value)
		{
			try
			{
				this.connection.GetTrustStore().SetLimit(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string GetTrustStoreRegion()
		{
			return this.connection.GetTrustStore().GetRegion();
		}
		/// <summary>
		/// Returns the raw code, 3 after construction.
		/// </summary>
		public virtual int GetNameResolution()
		{
			return this.connection.GetNameResolution();
		}
		/// <summary>
		/// Names the code. The default 3 gives "NONE", and 0, 1 and 2 give "AUTOMATIC", "IMPLICIT"
		/// and "EXPLICIT". Other values throw ClientException.
		/// </summary>
		public virtual string GetNameResolutionName()
		{
			try
			{
				int value = this.GetNameResolution();
				switch (value)
				{
				    case 0:
				        return "AUTOMATIC";
				    case 1:
				        return "IMPLICIT";
				    case 2:
				        return "EXPLICIT";
				    case 3:
				        return "NONE";
				    default:
				        throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Writes the code unchecked.
		/// </summary>
		public virtual void SetNameResolution(int value)
		{
			try
			{
				this.connection.SetNameResolution(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Parses one of four names, case-insensitively. For example, "explicit" becomes 2.
		/// </summary>
		public virtual void SetNameResolution(string value)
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
				        SetNameResolution(0);
				        break;
				    case "IMPLICIT":
				        SetNameResolution(1);
				        break;
				    case "EXPLICIT":
				        SetNameResolution(2);
				        break;
				    case "NONE":
				        SetNameResolution(3);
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

		/// <summary>
		/// Returns the stored timeout, 60 unless changed after construction.
		/// </summary>
		public virtual int GetConnectionTimeout()
		{
			return this.connection.GetConnectionTimeout();
		}
		/// <summary>
		/// Writes the timeout, converting EdiException to ClientException.
		/// </summary>
		public virtual void SetConnectionTimeout(int value)
		{
			try
			{
				connection.SetConnectionTimeout(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes value to the connection's AbandonRequest.
		/// </summary>
		public virtual void SetRetryDelay(int value)
		{
			try
			{
				this.connection.AbandonRequest(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's AddEntry with no arguments.
		/// </summary>
		public virtual void ClearCache()
		{
			try
			{
				this.connection.AddEntry();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes certDN to the connection's GetAttribute and returns its string result.
		/// </summary>
		public virtual string ResolveName(string certDN)
		{
			try
			{
				return this.connection.GetAttribute(certDN);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Bind.
		/// </summary>
		public virtual void Reconnect()
		{
			try
			{
				this.connection.Bind();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Forwards the three strings, in order, to the connection's ResetPassword.
		/// </summary>
		public virtual void SendRequest(string pStore, string pEncoding, string pPassword)
		{
			try
			{
				this.connection.ResetPassword(pStore, pEncoding, pPassword);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's CompareDn.
		/// </summary>
		public virtual void Flush()
		{
			try
			{
				this.connection.CompareDn();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the connection's LookupValue result for pKeyID.
		/// </summary>
		public virtual string LookupValue(string pKeyID)
		{
			try
			{
				return this.connection.LookupValue(pKeyID);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Abandon.
		/// </summary>
		public virtual void Abandon()
		{
			try
			{
				this.connection.Abandon();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's DeleteEntry.
		/// </summary>
		public virtual void Rebind()
		{
			try
			{
				this.connection.DeleteEntry();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Recover.
		/// </summary>
		public virtual void Recover()
		{
			try
			{
				this.connection.Recover();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pStore and the raw bytes, uncloned, to the connection's ExtendedOperation.
		/// </summary>
		public virtual void Store(string pStore, byte[] pRaw)
		{
			try
			{
				this.connection.ExtendedOperation(pStore, pRaw);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Start.
		/// </summary>
		public virtual void Start()
		{
			try
			{
				this.connection.Start();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's ListComputers.
		/// </summary>
		public virtual void Stop()
		{
			try
			{
				this.connection.ListComputers();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pRedirectionUrl to the connection's ListGroupMembers.
		/// </summary>
		public virtual void Rename(string pRedirectionUrl)
		{
			try
			{
				this.connection.ListGroupMembers(pRedirectionUrl);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's ListGroups.
		/// </summary>
		public virtual void Delete()
		{
			try
			{
				this.connection.ListGroups();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pToken to the connection's ListUserGroups.
		/// </summary>
		public virtual void Prepare(string pToken)
		{
			try
			{
				this.connection.ListUserGroups(pToken);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's ModifyEntry.
		/// </summary>
		public virtual void Commit()
		{
			try
			{
				this.connection.ModifyEntry();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pToken to the connection's ModifyRdn.
		/// </summary>
		public virtual void Verify(string pToken)
		{
			try
			{
				this.connection.ModifyRdn(pToken);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pKeyID to the connection's ModifyRdnWithSuperior.
		/// </summary>
		public virtual void Compact(string pKeyID)
		{
			try
			{
				this.connection.ModifyRdnWithSuperior(pKeyID);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Refresh.
		/// </summary>
		public virtual void Refresh()
		{
			try
			{
				this.connection.Refresh();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Compare.
		/// </summary>
		public virtual void Compare()
		{
			try
			{
				this.connection.Compare();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Reset.
		/// </summary>
		public virtual void Finish()
		{
			try
			{
				this.connection.Reset();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes pToken to the connection's Search.
		/// </summary>
		public virtual void Unlock(string pToken)
		{
			try
			{
				this.connection.Search(pToken);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Runs the connection's Unbind. In all of these action methods, only EdiException is
		/// converted to ClientException.
		/// </summary>
		public virtual void Purge()
		{
			try
			{
				this.connection.Unbind();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The Notify methods pass their arguments to the listener's matching On method, unchanged
		/// and in the same order. With no listener, as after the parameterless constructor, each
		/// call simply returns.
		/// </summary>
		public virtual void NotifyDebugMessage(string authorizationHeader, string httpMethod, string requestUri, int port, string host)
		{
			// Null check repeated in every Notify method, since the listener is optional.
			if (listener != null)
			{
				listener.OnDebugMessage(authorizationHeader, httpMethod, requestUri, port, host);
			}
		}

		/// <summary>
		/// Forwards to OnWarning only when a listener exists.
		/// </summary>
		public virtual void NotifyWarning(int port, string textLine)
		{
			if (listener != null)
			{
				listener.OnWarning(port, textLine);
			}
		}

		/// <summary>
		/// Forwards to OnStatus only when a listener exists.
		/// </summary>
		public virtual void NotifyStatus(string httpVersion, int statusCode, string description)
		{
			if (listener != null)
			{
				listener.OnStatus(httpVersion, statusCode, description);
			}
		}

		/// <summary>
		/// Forwards to OnError. Nothing here converts or throws, so listener exceptions reach the
		/// caller.
		/// </summary>
		public virtual void NotifyError(int port, string textLine)
		{
			if (listener != null)
			{
				listener.OnError(port, textLine);
			}
		}

		/// <summary>
		/// Forwards to OnInfo only when a listener exists.
		/// </summary>
		public virtual void NotifyInfo(int port, string textLine)
		{
			if (listener != null)
			{
				listener.OnInfo(port, textLine);
			}
		}

		/// <summary>
		/// Passes controlsData as the same array reference, with no clone, unlike the setters
		/// above.
		/// </summary>
		public virtual void NotifyEntryReceived(int port, string host, int targetPort, string bindDN, string password, byte[] controlsData)
		{
			if (listener != null)
			{
				listener.OnEntryReceived(port, host, targetPort, bindDN, password, controlsData);
			}
		}

		/// <summary>
		/// Forwards the three strings to OnBindResult.
		/// </summary>
		public virtual void NotifyBindResult(string baseDN, string filter, string scope)
		{
			if (listener != null)
			{
				listener.OnBindResult(baseDN, filter, scope);
			}
		}

		/// <summary>
		/// Forwards to OnSearchResult only when a listener exists.
		/// </summary>
		public virtual void NotifySearchResult(int option, string connIP, string value)
		{
			if (listener != null)
			{
				listener.OnSearchResult(option, connIP, value);
			}
		}

		/// <summary>
		/// Forwards the message type, address, code and text to OnModifyResult.
		/// </summary>
		public virtual void NotifyModifyResult(int msgType, string connIP, int code, string message)
		{
			if (listener != null)
			{
				listener.OnModifyResult(msgType, connIP, code, message);
			}
		}

		/// <summary>
		/// Forwards to OnAddResult only when a listener exists.
		/// </summary>
		public virtual void NotifyAddResult(int port, string username, int certificateSource, string filter)
		{
			if (listener != null)
			{
				listener.OnAddResult(port, username, certificateSource, filter);
			}
		}

		/// <summary>
		/// The use array is passed by reference, so the listener sees and may change the caller's
		/// array.
		/// </summary>
		public virtual void NotifyCompareResult(int port, string username, int type, string description, bool[] use)
		{
			if (listener != null)
			{
				listener.OnCompareResult(port, username, type, description, use);
			}
		}

		/// <summary>
		/// Forwards to OnFailure only when a listener exists.
		/// </summary>
		public virtual void NotifyFailure(int port, string username)
		{
			if (listener != null)
			{
				listener.OnFailure(port, username);
			}
		}

		/// <summary>
		/// Forwards to OnTimeout only when a listener exists.
		/// </summary>
		public virtual void NotifyTimeout(int port, string username)
		{
			if (listener != null)
			{
				listener.OnTimeout(port, username);
			}
		}

		/// <summary>
		/// Passes the certificate bytes and the use array by reference to OnExtendedResult.
		/// </summary>
		public virtual void NotifyExtendedResult(byte[] certificate, string username, string filter, string filterResult, bool[] use)
		{
			if (listener != null)
			{
				listener.OnExtendedResult(certificate, username, filter, filterResult, use);
			}
		}

		/// <summary>
		/// Forwards to OnMessage only when a listener exists.
		/// </summary>
		public virtual void NotifyMessage(string username)
		{
			if (listener != null)
			{
				listener.OnMessage(username);
			}
		}

		/// <summary>
		/// Forwards all five strings to OnRecord, including statusCode as a string rather than a
		/// number.
		/// </summary>
		public virtual void NotifyRecord(string url, string method, string httpVersion, string statusCode, string description)
		{
			if (listener != null)
			{
				listener.OnRecord(url, method, httpVersion, statusCode, description);
			}
		}
	}

}
