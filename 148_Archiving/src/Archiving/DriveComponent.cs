/*
 * Wraps one GraphDriveClient behind a flat surface of getters, setters, operations accessed by
 * index or by name, and callbacks. Nearly every property and operation delegates straight to that
 * client, which the constructor creates and fills with defaults. Setters and operations catch
 * EdiException and rethrow it as a ClientException built from it, while most getters let
 * exceptions pass unchanged. Enumerated settings are stored as integers; each Name getter and
 * string setter pair converts between those integers and fixed upper-case names and rejects
 * anything else. The Fire methods forward to an optional IDriveComponentEvents handler, and
 * Dispose releases the client, after which members that reach the client throw
 * NullReferenceException.
 */
using System;
using System.IO;

namespace Archiving
{
	/// <summary>
	/// The constructor passes this instance to GraphDriveClient as its first argument. The Fire
	/// methods at the end are the only members that use the events field rather than the client.
	/// </summary>
	internal class DriveComponent : IClientForwarder, IBlobRequestTarget, ISecureClient, IDisposable
	{
		/// <summary>
		/// The single client behind every property and operation. It is only reassigned in the
		/// constructor and in Dispose, which sets it to null.
		/// </summary>
		private GraphDriveClient client = null;
		/// <summary>
		/// Optional receiver for the Fire methods. Null is allowed and turns every Fire method into
		/// a no-op. It is set once in the constructor and never replaced.
		/// </summary>
		private IDriveComponentEvents events = null;

		/// <summary>
		/// Builds a component with no event handler. It chains to the one-argument constructor,
		/// which then passes a null owner, so this component ends up as the client's owner.
		/// </summary>
		public DriveComponent() : this(null) {
		}

		/// <summary>
		/// Chains with a null owner; the main constructor turns that null into this instance before
		/// it reaches the client.
		/// </summary>
		public DriveComponent(IDriveComponentEvents events) : this(events, null) {
		}

		/// <summary>
		/// Main constructor. It stores the handler first, so it is in place before the client
		/// exists, then creates the client and applies the defaults in a fixed order.
		/// </summary>
		public DriveComponent(IDriveComponentEvents events, object owner) {
			this.events = events;
			// An EdiException from any step in this block is caught and dropped, so construction
			// still completes, but the steps after the failing call are not run.
			try {
				// The first argument is always this component. The second is the caller's owner,
				// or this component again when owner is null, so the client never receives a null
				// owner from here.
				client = new GraphDriveClient(this, owner == null ? this : owner);
				// Defaults applied here: empty access token, encryption algorithm 0 (AES in
				// GetEncryptionAlgorithmName), empty local host set through the BlobClientCore
				// view, overwrite off, SSL provider 0 (AUTOMATIC in GetSslProviderName) and a
				// timeout of 60.
				client.SetAccessToken("");
				client.SetEncryptionAlgorithm(0);
				((BlobClientCore)client).SetLocalHost("");
				client.SetOverwrite(false);
				client.SetSslProvider(0);
				// The timeout is the last default. An EdiException from an earlier step skips it,
				// and the client keeps whatever value it had.
				client.SetTimeout(60);
			} catch (EdiException) {
			}
		}

		/// <summary>
		/// Disposes the client and clears the field, so a second call finds null and does nothing.
		/// Afterwards every member that uses client throws NullReferenceException. The Fire methods
		/// keep working because they touch only events.
		/// </summary>
		public void Dispose() {
			if (client != null) {
				client.Dispose();
				client = null;
			}
		}

		/// <summary>
		/// Plain getters like this one have no try/catch. Whatever the client throws reaches the
		/// caller as is, not as ClientException.
		/// </summary>
		public virtual string GetAccessToken() {
			return client.GetAccessToken();
		}

		/// <summary>
		/// Setters share one pattern: make the client call, and if it throws EdiException, throw a
		/// new ClientException built from it. Callers therefore only need to catch ClientException
		/// for setter failures.
		/// </summary>
		public virtual void SetAccessToken(string value) {
			try {
				client.SetAccessToken(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the value from client.GetItems(). The matching setter writes through
		/// client.SetDriveId, so the get and set paths go through different client members.
		/// </summary>
		public virtual string GetDriveId() {
			return client.GetItems();
		}

		/// <summary>
		/// Stores the drive id through client.SetDriveId. A failure there comes back as
		/// ClientException.
		/// </summary>
		public virtual void SetDriveId(string value) {
			try {
				client.SetDriveId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Drive name and owner are read-only here; no setters exist for them in this class.
		/// </summary>
		public virtual string GetDriveName() {
			return client.GetDriveName();
		}

		public virtual string GetDriveOwner() {
			return client.GetDriveOwner();
		}

		/// <summary>
		/// Returns the string produced by client.ConfigureWriter().
		/// </summary>
		public virtual string GetDriveState() {
			return client.ConfigureWriter();
		}

		/// <summary>
		/// Reads the status through the ChannelCore view of the client. The integer is returned
		/// unchanged, with no name table for it in this class.
		/// </summary>
		public virtual int GetConnectionStatus() {
			return ((ChannelCore)client).GetConnectionStatus();
		}

		/// <summary>
		/// Returns the result of client.IsJsonContent(). SetLocalFile writes through
		/// client.SetLocalFile, so reads and writes use different client members.
		/// </summary>
		public virtual string GetLocalFile() {
			return client.IsJsonContent();
		}

		public virtual void SetLocalFile(string value) {
			try {
				client.SetLocalFile(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Component-level item id, separate from the per-entry ids returned by
		/// GetResourceItemId(index).
		/// </summary>
		public virtual string GetItemId() {
			return client.GetItemId();
		}

		public virtual void SetItemId(string value) {
			try {
				client.SetItemId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Drive-entry getters index into the list returned by client.GetParentName() and cast the
		/// element to DriveItemBuilder. The index is not checked here. Each call fetches the list
		/// again, so two calls may see different entries if the client replaces the list in
		/// between.
		/// </summary>
		public virtual long GetDriveEntryDeletedSize(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetDeletedSize();
		}

		/// <summary>
		/// Same lookup as the other drive-entry getters; only the field read from the
		/// DriveItemBuilder differs.
		/// </summary>
		public virtual string GetDriveEntryId(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetId();
		}

		public virtual string GetDriveEntryName(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetName();
		}

		/// <summary>
		/// Owner email, name and id are three separate reads, each of which repeats the list fetch
		/// and the cast.
		/// </summary>
		public virtual string GetDriveEntryOwnerEmail(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetOwnerEmail();
		}

		public virtual string GetDriveEntryOwnerName(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetOwnerName();
		}

		public virtual string GetDriveEntryOwnerId(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetOwnerId();
		}

		/// <summary>
		/// Remaining, total, used and deleted size are long values read directly from the entry,
		/// with no arithmetic done here.
		/// </summary>
		public virtual long GetDriveEntryRemaining(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetRemaining();
		}

		/// <summary>
		/// State and type come back as raw integers. This class has no Name helper that converts
		/// them.
		/// </summary>
		public virtual int GetDriveEntryState(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetState();
		}

		public virtual long GetDriveEntryTotal(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetTotal();
		}

		/// <summary>
		/// Reads the entry's GetDriveType(), exposed here under the name DriveEntryType.
		/// </summary>
		public virtual int GetDriveEntryType(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetDriveType();
		}

		public virtual long GetDriveEntryUsed(int index) {
			return ((DriveItemBuilder)client.GetParentName()[index]).GetUsed();
		}

		/// <summary>
		/// Returns the stored integer code. GetEncryptionAlgorithmName is the place that turns it
		/// into a name.
		/// </summary>
		public virtual int GetEncryptionAlgorithm() {
			return client.GetEncryptionAlgorithm();
		}

		/// <summary>
		/// Maps the stored code through a fixed 13-entry table, 0 to 12. For example, a stored 8
		/// returns TRIPLE_DES and 12 returns XSALSA_20. Any other code throws EdiException, and the
		/// enclosing catch converts it to ClientException, so callers only ever see the wrapped
		/// form.
		/// </summary>
		public virtual string GetEncryptionAlgorithmName() {
			try {
				// The getter runs inside the try, so an EdiException it raises is wrapped as well.
				int value = GetEncryptionAlgorithm();
				switch (value) {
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
				default:
					// The message carries the numeric code. A stored 13 produces "The Enum value
					// '13' is invalid." before it is wrapped.
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// This overload does no range check of its own; any integer, including one outside 0 to
		/// 12, is handed to the client unchanged.
		/// </summary>
		public virtual void SetEncryptionAlgorithm(int value) {
			try {
				client.SetEncryptionAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Name-based setter. Null is rejected, the text is upper-cased so letter case does not
		/// matter, and the int overload does the store. For example, "blowfish" becomes BLOWFISH
		/// and stores 1. This table is the inverse of GetEncryptionAlgorithmName, so the two must
		/// change together.
		/// </summary>
		public virtual void SetEncryptionAlgorithm(string value) {
			try {
				if (value == null) {
					// The null check comes before ToUpper, which would otherwise throw
					// NullReferenceException. This EdiException is caught below and wrapped like
					// the others.
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "AES":
					SetEncryptionAlgorithm(0);
					break;
				case "BLOWFISH":
					SetEncryptionAlgorithm(1);
					break;
				case "CAST":
					SetEncryptionAlgorithm(2);
					break;
				case "DES":
					SetEncryptionAlgorithm(3);
					break;
				case "IDEA":
					SetEncryptionAlgorithm(4);
					break;
				case "RC2":
					SetEncryptionAlgorithm(5);
					break;
				case "RC4":
					SetEncryptionAlgorithm(6);
					break;
				case "TEA":
					SetEncryptionAlgorithm(7);
					break;
				case "TRIPLE_DES":
					SetEncryptionAlgorithm(8);
					break;
				case "TWOFISH":
					SetEncryptionAlgorithm(9);
					break;
				case "RIJNDAEL":
					SetEncryptionAlgorithm(10);
					break;
				case "CHA_CHA":
					SetEncryptionAlgorithm(11);
					break;
				case "XSALSA_20":
					SetEncryptionAlgorithm(12);
					break;
				default:
					// The message echoes the caller's text in its original case, not the
					// upper-cased form used for matching.
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the password exactly as the client holds it, without wrapping.
		/// </summary>
		public virtual string GetEncryptionPassword() {
			return client.GetEncryptionPassword();
		}

		/// <summary>
		/// Hands the password to the client and converts an EdiException into ClientException.
		/// </summary>
		public virtual void SetEncryptionPassword(string value) {
			try {
				client.SetEncryptionPassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Replaces the whole firewall setting with a new ResetRequest object rather than clearing
		/// its fields one by one.
		/// </summary>
		public virtual void ResetFirewall() {
			try {
				client.SetFirewall(new ResetRequest());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Callers can check this before using the firewall getters below. Those getters
		/// dereference GetFirewall() directly and would throw NullReferenceException on a null
		/// result.
		/// </summary>
		public virtual bool IsFirewallNull() {
			try {
				return client.GetFirewall() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Firewall getters call client.GetFirewall() on every access and are not wrapped.
		/// </summary>
		public virtual bool GetFirewallAutoDetect() {
			return client.GetFirewall().GetAutoDetect();
		}

		/// <summary>
		/// Firewall setters fetch the firewall object again and change one field on it. They rely
		/// on GetFirewall() returning the object the client keeps.
		/// </summary>
		public virtual void SetFirewallAutoDetect(bool value) {
			try {
				client.GetFirewall().SetAutoDetect(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw firewall type code; GetFirewallTypeName converts it to text.
		/// </summary>
		public virtual int GetFirewallType() {
			return client.GetFirewall().GetFirewallType();
		}

		/// <summary>
		/// Firewall type codes are not contiguous. 0 to 3 map to NONE, TUNNEL, SOCKS4 and SOCKS5,
		/// and SOCKS4A is 10. A stored 4 through 9 therefore falls into the default branch and
		/// raises an error.
		/// </summary>
		public virtual string GetFirewallTypeName() {
			try {
				int value = GetFirewallType();
				switch (value) {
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
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes the integer through without checking it, so gaps such as 5 are accepted here even
		/// though GetFirewallTypeName would reject them.
		/// </summary>
		public virtual void SetFirewallType(int value) {
			try {
				client.GetFirewall().SetFirewallType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Inverse of GetFirewallTypeName. For example, "socks4a" upper-cases to SOCKS4A and stores
		/// 10, and "Tunnel" stores 1.
		/// </summary>
		public virtual void SetFirewallType(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "NONE":
					SetFirewallType(0);
					break;
				case "TUNNEL":
					SetFirewallType(1);
					break;
				case "SOCKS4":
					SetFirewallType(2);
					break;
				case "SOCKS5":
					SetFirewallType(3);
					break;
				case "SOCKS4A":
					SetFirewallType(10);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Host, password, port and user each follow the same path: a getter that reads the field
		/// from GetFirewall(), and a wrapped setter that writes it.
		/// </summary>
		public virtual string GetFirewallHost() {
			return client.GetFirewall().GetHost();
		}

		public virtual void SetFirewallHost(string value) {
			try {
				client.GetFirewall().SetHost(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetFirewallPassword() {
			return client.GetFirewall().GetPassword();
		}

		public virtual void SetFirewallPassword(string value) {
			try {
				client.GetFirewall().SetPassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetFirewallPort() {
			return client.GetFirewall().GetPort();
		}

		/// <summary>
		/// The port is passed as an int with no range check in this method.
		/// </summary>
		public virtual void SetFirewallPort(int value) {
			try {
				client.GetFirewall().SetPort(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetFirewallUser() {
			return client.GetFirewall().GetUser();
		}

		public virtual void SetFirewallUser(string value) {
			try {
				client.GetFirewall().SetUser(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reports the client's idle flag directly.
		/// </summary>
		public virtual bool IsIdle() {
			return client.IsIdle();
		}

		/// <summary>
		/// Reads the local host from the client. SetLocalHost below writes through the
		/// BlobClientCore view, the same call the constructor uses to set an empty default.
		/// </summary>
		public virtual string GetLocalHost() {
			return client.GetLocalHost();
		}

		/// <summary>
		/// A failure from the BlobClientCore call is converted to ClientException like the other
		/// setters.
		/// </summary>
		public virtual void SetLocalHost(string value) {
			try {
				((BlobClientCore)client).SetLocalHost(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The list marker and next-page token are stored strings that pass straight between caller
		/// and client.
		/// </summary>
		public virtual string GetListMarker() {
			return client.GetListMarker();
		}

		public virtual void SetListMarker(string value) {
			try {
				client.SetListMarker(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetNextPageToken() {
			return client.GetNextPageToken();
		}

		public virtual void SetNextPageToken(string value) {
			try {
				client.SetNextPageToken(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Guard for the OAuth getters and setters, which all go through client.GetOAuth() and
		/// dereference its result without checking.
		/// </summary>
		public virtual bool IsOAuthNull() {
			try {
				return client.GetOAuth() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// OAuth getters are not wrapped; each one calls GetOAuth() afresh and reads a single
		/// field.
		/// </summary>
		public virtual string GetOAuthAccessToken() {
			return client.GetOAuth().GetAccessToken();
		}

		/// <summary>
		/// OAuth setters fetch the OAuth object, change one field, and wrap an EdiException.
		/// </summary>
		public virtual void SetOAuthAccessToken(string value) {
			try {
				client.GetOAuth().SetAccessToken(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthAuthorizationCode() {
			return client.GetOAuth().GetAuthorizationCode();
		}

		public virtual void SetOAuthAuthorizationCode(string value) {
			try {
				client.GetOAuth().SetAuthorizationCode(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthAuthorizationScope() {
			return client.GetOAuth().GetAuthorizationScope();
		}

		public virtual void SetOAuthAuthorizationScope(string value) {
			try {
				client.GetOAuth().SetAuthorizationScope(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthClientId() {
			return client.GetOAuth().GetClientId();
		}

		public virtual void SetOAuthClientId(string value) {
			try {
				client.GetOAuth().SetClientId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw profile code; GetOAuthClientProfileName converts it to text.
		/// </summary>
		public virtual int GetOAuthClientProfile() {
			return client.GetOAuth().GetClientProfile();
		}

		/// <summary>
		/// Only two profiles are named: 0 is APPLICATION and 1 is WEB. Any other code raises an
		/// error, wrapped as ClientException.
		/// </summary>
		public virtual string GetOAuthClientProfileName() {
			try {
				int value = GetOAuthClientProfile();
				switch (value) {
				case 0:
					return "APPLICATION";
				case 1:
					return "WEB";
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetOAuthClientProfile(int value) {
			try {
				client.GetOAuth().SetClientProfile(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "Web" upper-cases to WEB and stores 1. Unknown or null text is rejected
		/// before the int overload is reached.
		/// </summary>
		public virtual void SetOAuthClientProfile(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "APPLICATION":
					SetOAuthClientProfile(0);
					break;
				case "WEB":
					SetOAuthClientProfile(1);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthClientSecret() {
			return client.GetOAuth().GetClientSecret();
		}

		public virtual void SetOAuthClientSecret(string value) {
			try {
				client.GetOAuth().SetClientSecret(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw grant type code; GetOAuthGrantTypeName converts it to text.
		/// </summary>
		public virtual int GetOAuthGrantType() {
			return client.GetOAuth().GetGrantType();
		}

		/// <summary>
		/// Grant types: 0 AUTHORIZATION_CODE, 1 IMPLICIT, 2 PASSWORD, 3 CLIENT_CREDENTIALS.
		/// Anything else is rejected.
		/// </summary>
		public virtual string GetOAuthGrantTypeName() {
			try {
				int value = GetOAuthGrantType();
				switch (value) {
				case 0:
					return "AUTHORIZATION_CODE";
				case 1:
					return "IMPLICIT";
				case 2:
					return "PASSWORD";
				case 3:
					return "CLIENT_CREDENTIALS";
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetOAuthGrantType(int value) {
			try {
				client.GetOAuth().SetGrantType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "client_credentials" upper-cases to CLIENT_CREDENTIALS and stores 3.
		/// </summary>
		public virtual void SetOAuthGrantType(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "AUTHORIZATION_CODE":
					SetOAuthGrantType(0);
					break;
				case "IMPLICIT":
					SetOAuthGrantType(1);
					break;
				case "PASSWORD":
					SetOAuthGrantType(2);
					break;
				case "CLIENT_CREDENTIALS":
					SetOAuthGrantType(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The refresh token and the URL properties below are plain string pass-throughs to the
		/// OAuth object.
		/// </summary>
		public virtual string GetOAuthRefreshToken() {
			return client.GetOAuth().GetRefreshToken();
		}

		public virtual void SetOAuthRefreshToken(string value) {
			try {
				client.GetOAuth().SetRefreshToken(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthReturnUrl() {
			return client.GetOAuth().GetReturnUrl();
		}

		public virtual void SetOAuthReturnUrl(string value) {
			try {
				client.GetOAuth().SetReturnUrl(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthServerAuthUrl() {
			return client.GetOAuth().GetServerAuthUrl();
		}

		public virtual void SetOAuthServerAuthUrl(string value) {
			try {
				client.GetOAuth().SetServerAuthUrl(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetOAuthServerTokenUrl() {
			return client.GetOAuth().GetServerTokenUrl();
		}

		public virtual void SetOAuthServerTokenUrl(string value) {
			try {
				client.GetOAuth().SetServerTokenUrl(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read-only here: this class offers no setter for the web auth URL.
		/// </summary>
		public virtual string GetOAuthWebAuthUrl() {
			return client.GetOAuth().GetWebAuthUrl();
		}

		/// <summary>
		/// Other headers are kept as one string, passed to and from the client unchanged.
		/// </summary>
		public virtual string GetOtherHeaders() {
			return client.GetOtherHeaders();
		}

		public virtual void SetOtherHeaders(string value) {
			try {
				client.SetOtherHeaders(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Starts as false because the constructor sets it so.
		/// </summary>
		public virtual bool GetOverwrite() {
			return client.GetOverwrite();
		}

		public virtual void SetOverwrite(bool value) {
			try {
				client.SetOverwrite(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Attachment accessors index the list from client.GetAttachments() and cast each element
		/// to AttachmentItem. The index is not checked here.
		/// </summary>
		public virtual string GetAttachmentName(int index) {
			return ((AttachmentItem)client.GetAttachments()[index]).GetName();
		}

		/// <summary>
		/// Sets the name on the element found at index. A failure from the element's setter is
		/// wrapped; an index or cast failure is not, because it is not an EdiException.
		/// </summary>
		public virtual void SetAttachmentName(int index, string value) {
			try {
				((AttachmentItem)client.GetAttachments()[index]).SetName(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The value is looked up by position, exactly like the name.
		/// </summary>
		public virtual string GetAttachmentValue(int index) {
			return ((AttachmentItem)client.GetAttachments()[index]).GetValue();
		}

		public virtual void SetAttachmentValue(int index, string value) {
			try {
				((AttachmentItem)client.GetAttachments()[index]).SetValue(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Installs an AuthorizationEntry built with no arguments. The overloads below build it
		/// from server and port, and optionally also user and password.
		/// </summary>
		public virtual void ResetProxy() {
			try {
				client.SetProxy(new AuthorizationEntry());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Replaces the whole proxy object, so fields set earlier through SetProxyUser or
		/// SetProxyPassword are not carried over to the new entry.
		/// </summary>
		public virtual void SetProxy(string server, int port) {
			try {
				client.SetProxy(new AuthorizationEntry(server, port));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetProxy(string server, int port, string user, string password) {
			try {
				client.SetProxy(new AuthorizationEntry(server, port, user, password));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Guard for the proxy getters, which dereference client.GetProxy() without checking.
		/// </summary>
		public virtual bool IsProxyNull() {
			try {
				return client.GetProxy() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw scheme code; GetProxyAuthSchemeName converts it to text.
		/// </summary>
		public virtual int GetProxyAuthScheme() {
			return client.GetProxy().GetAuthScheme();
		}

		/// <summary>
		/// Schemes: 0 BASIC, 1 DIGEST, 2 PROPRIETARY, 3 NONE, 4 NTLM, 5 NEGOTIATE. Note that NONE
		/// is 3, not 0.
		/// </summary>
		public virtual string GetProxyAuthSchemeName() {
			try {
				int value = GetProxyAuthScheme();
				switch (value) {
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
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetProxyAuthScheme(int value) {
			try {
				client.GetProxy().SetAuthScheme(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "ntlm" stores 4 and "none" stores 3.
		/// </summary>
		public virtual void SetProxyAuthScheme(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "BASIC":
					SetProxyAuthScheme(0);
					break;
				case "DIGEST":
					SetProxyAuthScheme(1);
					break;
				case "PROPRIETARY":
					SetProxyAuthScheme(2);
					break;
				case "NONE":
					SetProxyAuthScheme(3);
					break;
				case "NTLM":
					SetProxyAuthScheme(4);
					break;
				case "NEGOTIATE":
					SetProxyAuthScheme(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Proxy field getters read from client.GetProxy() on every call and are not wrapped; the
		/// setters write one field each.
		/// </summary>
		public virtual bool GetProxyAutoDetect() {
			return client.GetProxy().GetAutoDetect();
		}

		public virtual void SetProxyAutoDetect(bool value) {
			try {
				client.GetProxy().SetAutoDetect(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyPassword() {
			return client.GetProxy().GetPassword();
		}

		public virtual void SetProxyPassword(string value) {
			try {
				client.GetProxy().SetPassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetProxyPort() {
			return client.GetProxy().GetPort();
		}

		public virtual void SetProxyPort(int value) {
			try {
				client.GetProxy().SetPort(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyServer() {
			return client.GetProxy().GetServer();
		}

		public virtual void SetProxyServer(string value) {
			try {
				client.GetProxy().SetServer(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw proxy SSL code; GetProxySslName converts it to text.
		/// </summary>
		public virtual int GetProxySsl() {
			return client.GetProxy().GetSsl();
		}

		/// <summary>
		/// Proxy SSL codes: 0 AUTOMATIC, 1 ALWAYS, 2 NEVER, 3 TUNNEL. TUNNEL here is a different
		/// table from the firewall's TUNNEL, which is 1.
		/// </summary>
		public virtual string GetProxySslName() {
			try {
				int value = GetProxySsl();
				switch (value) {
				case 0:
					return "AUTOMATIC";
				case 1:
					return "ALWAYS";
				case 2:
					return "NEVER";
				case 3:
					return "TUNNEL";
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetProxySsl(int value) {
			try {
				client.GetProxy().SetSsl(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "never" stores 2. The int overload does the store and its own exception
		/// wrapping.
		/// </summary>
		public virtual void SetProxySsl(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "AUTOMATIC":
					SetProxySsl(0);
					break;
				case "ALWAYS":
					SetProxySsl(1);
					break;
				case "NEVER":
					SetProxySsl(2);
					break;
				case "TUNNEL":
					SetProxySsl(3);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyUser() {
			return client.GetProxy().GetUser();
		}

		public virtual void SetProxyUser(string value) {
			try {
				client.GetProxy().SetUser(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Query parameter accessors index client.GetQueryParams() and cast each element to
		/// HeaderEntry. Lookup is by position only; this class offers no search by name.
		/// </summary>
		public virtual string GetQueryParamName(int index) {
			return ((HeaderEntry)client.GetQueryParams()[index]).GetName();
		}

		public virtual void SetQueryParamName(int index, string value) {
			try {
				((HeaderEntry)client.GetQueryParams()[index]).SetName(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetQueryParamValue(int index) {
			return ((HeaderEntry)client.GetQueryParams()[index]).GetValue();
		}

		/// <summary>
		/// Writes the value into the element at index. Only an EdiException from SetValue is
		/// converted.
		/// </summary>
		public virtual void SetQueryParamValue(int index, string value) {
			try {
				((HeaderEntry)client.GetQueryParams()[index]).SetValue(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Resource id and parent id are plain string pass-throughs to the client.
		/// </summary>
		public virtual string GetResourceId() {
			return client.GetResourceId();
		}

		public virtual void SetResourceId(string value) {
			try {
				client.SetResourceId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetResourceParentId() {
			return client.GetResourceParentId();
		}

		public virtual void SetResourceParentId(string value) {
			try {
				client.SetResourceParentId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read path: returns client.GetResourcePath().
		/// </summary>
		public virtual string GetResourcePath() {
			return client.GetResourcePath();
		}

		/// <summary>
		/// Writes the path through client.WriteNull(value), not through a setter of the same name
		/// as the getter.
		/// </summary>
		public virtual void SetResourcePath(string value) {
			try {
				client.WriteNull(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the client's byte array as is.
		/// </summary>
		public virtual byte[] GetResourceData() {
			return client.GetResourceData();
		}

		/// <summary>
		/// This overload passes the caller's array to the client without calling Clone in this
		/// method.
		/// </summary>
		public virtual void SetResourceData(byte[] value) {
			try {
				client.SetResourceData(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes only the slice that ByteConverter.CopyRange makes from value, offset and length.
		/// An EdiException from that helper is wrapped too.
		/// </summary>
		public virtual void SetResourceData(byte[] value, int offset, int length) {
			try {
				client.SetResourceData(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Encodes the text with TextCodec2 using the client's own code page, so the resulting
		/// bytes depend on GetCodePage() at the time of the call.
		/// </summary>
		public virtual void SetResourceData(string value) {
			try {
				client.SetResourceData(TextCodec2.Encode(value, client.GetCodePage()));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The resource query is a stored string, passed through unchanged.
		/// </summary>
		public virtual string GetResourceQuery() {
			return client.GetResourceQuery();
		}

		public virtual void SetResourceQuery(string value) {
			try {
				client.SetResourceQuery(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Resource accessors index client.GetResources() and cast each element to DriveItemRecord.
		/// The index is not checked, and the list is fetched again on every call.
		/// </summary>
		public virtual int GetResourceChildCount(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetChildCount();
		}

		public virtual string GetResourceCreatedTime(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetCreatedTime();
		}

		/// <summary>
		/// Deleted flag of the indexed entry, returned without wrapping.
		/// </summary>
		public virtual bool GetResourceDeleted(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetDeleted();
		}

		public virtual string GetResourceDescription(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetDescription();
		}

		/// <summary>
		/// Indexed setters like this one wrap only the element's own EdiException.
		/// </summary>
		public virtual void SetResourceDescription(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetDescription(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetResourceDownloadUrl(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetDownloadUrl();
		}

		public virtual string GetResourceETag(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetETag();
		}

		public virtual string GetResourceFileHash(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetFileHash();
		}

		/// <summary>
		/// The kind is a raw integer; this class has no name table for it.
		/// </summary>
		public virtual int GetResourceKind(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetKind();
		}

		public virtual void SetResourceKind(int index, int value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetKind(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the entry's own id, which is separate from the component-level GetResourceId.
		/// </summary>
		public virtual string GetResourceItemId(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetId();
		}

		public virtual void SetResourceItemId(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetResourceModifiedTime(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetModifiedTime();
		}

		public virtual string GetResourceMimeType(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetMimeType();
		}

		public virtual string GetResourceName(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetName();
		}

		public virtual void SetResourceName(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetName(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The parent id, parent path and path of an entry are each read and written independently;
		/// this class does not keep them in step.
		/// </summary>
		public virtual string GetResourceParentItemId(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetParentId();
		}

		public virtual void SetResourceParentItemId(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetParentId(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetResourceParentPath(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetParentPath();
		}

		public virtual void SetResourceParentPath(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetParentPath(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetResourceItemPath(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetPath();
		}

		public virtual void SetResourceItemPath(int index, string value) {
			try {
				((DriveItemRecord)client.GetResources()[index]).SetPath(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Size is a long read directly from the entry.
		/// </summary>
		public virtual long GetResourceSize(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetSize();
		}

		public virtual int GetResourceShareCount(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetShareCount();
		}

		public virtual string GetResourceWebUrl(int index) {
			return ((DriveItemRecord)client.GetResources()[index]).GetWebUrl();
		}

		/// <summary>
		/// Share scope and share type are strings passed to the client without checks here.
		/// </summary>
		public virtual string GetShareScope() {
			return client.GetShareScope();
		}

		public virtual void SetShareScope(string value) {
			try {
				client.SetShareScope(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetShareType() {
			return client.GetShareType();
		}

		public virtual void SetShareType(string value) {
			try {
				client.SetShareType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Installs an empty KeyMaterial, built with no arguments, as the accepted server
		/// certificate.
		/// </summary>
		public virtual void ResetSslAcceptServerCert() {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The overloads build a KeyMaterial either from an encoded form alone, or from a store
		/// type, store and password followed by a subject (with or without a configuration) or by
		/// an encoded certificate.
		/// </summary>
		public virtual void SetSslAcceptServerCert(string encoded) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(encoded));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The byte array is cloned before use, so later changes the caller makes to its own array
		/// do not reach the KeyMaterial. A null array stays null.
		/// </summary>
		public virtual void SetSslAcceptServerCert(byte[] encoded) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCert(int storeType, string store, string storePassword, string subject) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCert(int storeType, string store, string storePassword, string subject, string configuration) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCert(int storeType, string store, string storePassword, byte[] encoded) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Here the store bytes are cloned in the same way; the subject and password strings pass
		/// through as given.
		/// </summary>
		public virtual void SetSslAcceptServerCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCert(int storeType, byte[] store, string storePassword, string subject, string configuration) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both byte arrays, store and encoded, are cloned independently, and either one may be
		/// null.
		/// </summary>
		public virtual void SetSslAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				client.SetSslAcceptServerCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Guard for the accepted-certificate getters below, which dereference
		/// GetSslAcceptServerCert() directly.
		/// </summary>
		public virtual bool IsSslAcceptServerCertNull() {
			try {
				return client.GetSslAcceptServerCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Accepted-certificate getters read from client.GetSslAcceptServerCert() on each call and
		/// are not wrapped.
		/// </summary>
		public virtual string GetSslAcceptServerCertEffectiveDate() {
			return client.GetSslAcceptServerCert().GetEffectiveDate();
		}

		public virtual byte[] GetSslAcceptServerCertEncoded() {
			return client.GetSslAcceptServerCert().GetEncoded();
		}

		/// <summary>
		/// Clones the array before handing it over, as the KeyMaterial-building overloads do.
		/// </summary>
		public virtual void SetSslAcceptServerCertEncoded(byte[] value) {
			try {
				client.GetSslAcceptServerCert().SetEncoded(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores the slice that ByteConverter.CopyRange makes from value, offset and length.
		/// </summary>
		public virtual void SetSslAcceptServerCertEncoded(byte[] value, int offset, int length) {
			try {
				client.GetSslAcceptServerCert().SetEncoded(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Converts the text with ByteConverter.ToBytes before storing it as the encoded form.
		/// </summary>
		public virtual void SetSslAcceptServerCertEncoded(string value) {
			try {
				client.GetSslAcceptServerCert().SetEncoded(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertExpirationDate() {
			return client.GetSslAcceptServerCert().GetExpirationDate();
		}

		public virtual string GetSslAcceptServerCertExtendedKeyUsage() {
			return client.GetSslAcceptServerCert().GetExtendedKeyUsage();
		}

		public virtual void SetSslAcceptServerCertExtendedKeyUsage(string value) {
			try {
				client.GetSslAcceptServerCert().SetExtendedKeyUsage(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertFingerprint() {
			return client.GetSslAcceptServerCert().GetFingerprint();
		}

		public virtual string GetSslAcceptServerCertFingerprintSha1() {
			return client.GetSslAcceptServerCert().GetFingerprintSha1();
		}

		public virtual string GetSslAcceptServerCertFingerprintSha256() {
			return client.GetSslAcceptServerCert().GetFingerprintSha256();
		}

		public virtual string GetSslAcceptServerCertIssuer() {
			return client.GetSslAcceptServerCert().GetIssuer();
		}

		/// <summary>
		/// Returns whatever private-key text the certificate object exposes; nothing is filtered
		/// here.
		/// </summary>
		public virtual string GetSslAcceptServerCertPrivateKey() {
			return client.GetSslAcceptServerCert().GetPrivateKey();
		}

		public virtual bool GetSslAcceptServerCertPrivateKeyAvailable() {
			return client.GetSslAcceptServerCert().GetPrivateKeyAvailable();
		}

		public virtual string GetSslAcceptServerCertPrivateKeyContainer() {
			return client.GetSslAcceptServerCert().GetPrivateKeyContainer();
		}

		public virtual string GetSslAcceptServerCertPublicKey() {
			return client.GetSslAcceptServerCert().GetPublicKey();
		}

		public virtual string GetSslAcceptServerCertPublicKeyAlgorithm() {
			return client.GetSslAcceptServerCert().GetPublicKeyAlgorithm();
		}

		public virtual void SetSslAcceptServerCertPublicKeyAlgorithm(string value) {
			try {
				client.GetSslAcceptServerCert().SetPublicKeyAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslAcceptServerCertPublicKeyLength() {
			return client.GetSslAcceptServerCert().GetPublicKeyLength();
		}

		public virtual string GetSslAcceptServerCertSerialNumber() {
			return client.GetSslAcceptServerCert().GetSerialNumber();
		}

		public virtual string GetSslAcceptServerCertSignatureAlgorithm() {
			return client.GetSslAcceptServerCert().GetSignatureAlgorithm();
		}

		public virtual byte[] GetSslAcceptServerCertStore() {
			return client.GetSslAcceptServerCert().GetStore();
		}

		/// <summary>
		/// The store setters mirror the encoded setters: a cloned array, a copied slice, or text
		/// converted by ByteConverter.ToBytes.
		/// </summary>
		public virtual void SetSslAcceptServerCertStore(byte[] value) {
			try {
				client.GetSslAcceptServerCert().SetStore(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCertStore(byte[] value, int offset, int length) {
			try {
				client.GetSslAcceptServerCert().SetStore(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCertStore(string value) {
			try {
				client.GetSslAcceptServerCert().SetStore(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertStorePassword() {
			return client.GetSslAcceptServerCert().GetStorePassword();
		}

		public virtual void SetSslAcceptServerCertStorePassword(string value) {
			try {
				client.GetSslAcceptServerCert().SetStorePassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw store type; the Name getter below converts it to text.
		/// </summary>
		public virtual int GetSslAcceptServerCertStoreType() {
			return client.GetSslAcceptServerCert().GetStoreType();
		}

		/// <summary>
		/// Store types run from 0 to 23 in one sequence, plus 99 for AUTO. For example, 2 is
		/// PFXFILE and 23 is PKCS11, while 24 to 98 throw.
		/// </summary>
		public virtual string GetSslAcceptServerCertStoreTypeName() {
			try {
				int value = GetSslAcceptServerCertStoreType();
				switch (value) {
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
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslAcceptServerCertStoreType(int value) {
			try {
				client.GetSslAcceptServerCert().SetStoreType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "pfxblob" stores 3 and "auto" stores 99. The same 25-name table appears in
		/// three store-type setters and three Name getters, so any change must be made in all six.
		/// </summary>
		public virtual void SetSslAcceptServerCertStoreType(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "USER":
					SetSslAcceptServerCertStoreType(0);
					break;
				case "MACHINE":
					SetSslAcceptServerCertStoreType(1);
					break;
				case "PFXFILE":
					SetSslAcceptServerCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSslAcceptServerCertStoreType(3);
					break;
				case "JKSFILE":
					SetSslAcceptServerCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSslAcceptServerCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSslAcceptServerCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSslAcceptServerCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSslAcceptServerCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSslAcceptServerCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSslAcceptServerCertStoreType(10);
					break;
				case "P7BFILE":
					SetSslAcceptServerCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSslAcceptServerCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSslAcceptServerCertStoreType(13);
					break;
				case "PPKFILE":
					SetSslAcceptServerCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSslAcceptServerCertStoreType(15);
					break;
				case "XMLFILE":
					SetSslAcceptServerCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSslAcceptServerCertStoreType(17);
					break;
				case "JWKFILE":
					SetSslAcceptServerCertStoreType(18);
					break;
				case "JWKBLOB":
					SetSslAcceptServerCertStoreType(19);
					break;
				case "SECURITY_KEY":
					SetSslAcceptServerCertStoreType(20);
					break;
				case "BCFKSFILE":
					SetSslAcceptServerCertStoreType(21);
					break;
				case "BCFKSBLOB":
					SetSslAcceptServerCertStoreType(22);
					break;
				case "PKCS11":
					SetSslAcceptServerCertStoreType(23);
					break;
				case "AUTO":
					SetSslAcceptServerCertStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertSubjectAltNames() {
			return client.GetSslAcceptServerCert().GetSubjectAltNames();
		}

		public virtual void SetSslAcceptServerCertSubjectAltNames(string value) {
			try {
				client.GetSslAcceptServerCert().SetSubjectAltNames(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertThumbprintMd5() {
			return client.GetSslAcceptServerCert().GetThumbprintMd5();
		}

		public virtual string GetSslAcceptServerCertThumbprintSha1() {
			return client.GetSslAcceptServerCert().GetThumbprintSha1();
		}

		public virtual string GetSslAcceptServerCertThumbprintSha256() {
			return client.GetSslAcceptServerCert().GetThumbprintSha256();
		}

		public virtual string GetSslAcceptServerCertUsage() {
			return client.GetSslAcceptServerCert().GetUsage();
		}

		public virtual string GetSslAcceptServerCertSubject() {
			return client.GetSslAcceptServerCert().GetSubject();
		}

		public virtual void SetSslAcceptServerCertSubject(string value) {
			try {
				client.GetSslAcceptServerCert().SetSubject(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Usage flags are an integer passed through as is; no bit meanings are decoded here.
		/// </summary>
		public virtual int GetSslAcceptServerCertUsageFlags() {
			return client.GetSslAcceptServerCert().GetUsageFlags();
		}

		public virtual void SetSslAcceptServerCertUsageFlags(int value) {
			try {
				client.GetSslAcceptServerCert().SetUsageFlags(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslAcceptServerCertVersion() {
			return client.GetSslAcceptServerCert().GetVersion();
		}

		/// <summary>
		/// Installs an empty KeyMaterial as the client certificate, the counterpart of
		/// ResetSslAcceptServerCert.
		/// </summary>
		public virtual void ResetSslCert() {
			try {
				client.SetSslCert(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(string encoded) {
			try {
				client.SetSslCert(new KeyMaterial(encoded));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the caller's array, as the accepted-certificate overloads do, so the caller can
		/// reuse its buffer afterwards.
		/// </summary>
		public virtual void SetSslCert(byte[] encoded) {
			try {
				client.SetSslCert(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(int storeType, string store, string storePassword, string subject) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(int storeType, string store, string storePassword, string subject, string configuration) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(int storeType, string store, string storePassword, byte[] encoded) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCert(int storeType, byte[] store, string storePassword, string subject, string configuration) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both the store and encoded arrays are cloned; null for either passes through as null.
		/// </summary>
		public virtual void SetSslCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				client.SetSslCert(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads of the client certificate go through the ChannelCore view of the client, while
		/// whole-object writes above use client.SetSslCert directly.
		/// </summary>
		public virtual bool IsSslCertNull() {
			try {
				return ((ChannelCore)client).GetSslCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Client-certificate getters dereference GetSslCert() without a null check; call
		/// IsSslCertNull first when unsure.
		/// </summary>
		public virtual string GetSslCertEffectiveDate() {
			return ((ChannelCore)client).GetSslCert().GetEffectiveDate();
		}

		public virtual byte[] GetSslCertEncoded() {
			return ((ChannelCore)client).GetSslCert().GetEncoded();
		}

		/// <summary>
		/// Field setters change the existing certificate object in place instead of replacing it.
		/// </summary>
		public virtual void SetSslCertEncoded(byte[] value) {
			try {
				((ChannelCore)client).GetSslCert().SetEncoded(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCertEncoded(byte[] value, int offset, int length) {
			try {
				((ChannelCore)client).GetSslCert().SetEncoded(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCertEncoded(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetEncoded(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertExpirationDate() {
			return ((ChannelCore)client).GetSslCert().GetExpirationDate();
		}

		public virtual string GetSslCertExtendedKeyUsage() {
			return ((ChannelCore)client).GetSslCert().GetExtendedKeyUsage();
		}

		public virtual void SetSslCertExtendedKeyUsage(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetExtendedKeyUsage(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertFingerprint() {
			return ((ChannelCore)client).GetSslCert().GetFingerprint();
		}

		public virtual string GetSslCertFingerprintSha1() {
			return ((ChannelCore)client).GetSslCert().GetFingerprintSha1();
		}

		public virtual string GetSslCertFingerprintSha256() {
			return ((ChannelCore)client).GetSslCert().GetFingerprintSha256();
		}

		public virtual string GetSslCertIssuer() {
			return ((ChannelCore)client).GetSslCert().GetIssuer();
		}

		public virtual string GetSslCertPrivateKey() {
			return ((ChannelCore)client).GetSslCert().GetPrivateKey();
		}

		public virtual bool GetSslCertPrivateKeyAvailable() {
			return ((ChannelCore)client).GetSslCert().GetPrivateKeyAvailable();
		}

		public virtual string GetSslCertPrivateKeyContainer() {
			return ((ChannelCore)client).GetSslCert().GetPrivateKeyContainer();
		}

		public virtual string GetSslCertPublicKey() {
			return ((ChannelCore)client).GetSslCert().GetPublicKey();
		}

		public virtual string GetSslCertPublicKeyAlgorithm() {
			return ((ChannelCore)client).GetSslCert().GetPublicKeyAlgorithm();
		}

		public virtual void SetSslCertPublicKeyAlgorithm(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetPublicKeyAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslCertPublicKeyLength() {
			return ((ChannelCore)client).GetSslCert().GetPublicKeyLength();
		}

		public virtual string GetSslCertSerialNumber() {
			return ((ChannelCore)client).GetSslCert().GetSerialNumber();
		}

		public virtual string GetSslCertSignatureAlgorithm() {
			return ((ChannelCore)client).GetSslCert().GetSignatureAlgorithm();
		}

		public virtual byte[] GetSslCertStore() {
			return ((ChannelCore)client).GetSslCert().GetStore();
		}

		public virtual void SetSslCertStore(byte[] value) {
			try {
				((ChannelCore)client).GetSslCert().SetStore(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCertStore(byte[] value, int offset, int length) {
			try {
				((ChannelCore)client).GetSslCert().SetStore(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCertStore(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetStore(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertStorePassword() {
			return ((ChannelCore)client).GetSslCert().GetStorePassword();
		}

		public virtual void SetSslCertStorePassword(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetStorePassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the raw store type of the client certificate.
		/// </summary>
		public virtual int GetSslCertStoreType() {
			return ((ChannelCore)client).GetSslCert().GetStoreType();
		}

		/// <summary>
		/// Uses the same 25-entry table as the other two certificate store types.
		/// </summary>
		public virtual string GetSslCertStoreTypeName() {
			try {
				int value = GetSslCertStoreType();
				switch (value) {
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
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslCertStoreType(int value) {
			try {
				((ChannelCore)client).GetSslCert().SetStoreType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "jksfile" stores 4. The text is upper-cased before matching, and the error
		/// message keeps the caller's original text.
		/// </summary>
		public virtual void SetSslCertStoreType(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "USER":
					SetSslCertStoreType(0);
					break;
				case "MACHINE":
					SetSslCertStoreType(1);
					break;
				case "PFXFILE":
					SetSslCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSslCertStoreType(3);
					break;
				case "JKSFILE":
					SetSslCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSslCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSslCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSslCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSslCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSslCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSslCertStoreType(10);
					break;
				case "P7BFILE":
					SetSslCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSslCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSslCertStoreType(13);
					break;
				case "PPKFILE":
					SetSslCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSslCertStoreType(15);
					break;
				case "XMLFILE":
					SetSslCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSslCertStoreType(17);
					break;
				case "JWKFILE":
					SetSslCertStoreType(18);
					break;
				case "JWKBLOB":
					SetSslCertStoreType(19);
					break;
				case "SECURITY_KEY":
					SetSslCertStoreType(20);
					break;
				case "BCFKSFILE":
					SetSslCertStoreType(21);
					break;
				case "BCFKSBLOB":
					SetSslCertStoreType(22);
					break;
				case "PKCS11":
					SetSslCertStoreType(23);
					break;
				case "AUTO":
					SetSslCertStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertSubjectAltNames() {
			return ((ChannelCore)client).GetSslCert().GetSubjectAltNames();
		}

		public virtual void SetSslCertSubjectAltNames(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetSubjectAltNames(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertThumbprintMd5() {
			return ((ChannelCore)client).GetSslCert().GetThumbprintMd5();
		}

		public virtual string GetSslCertThumbprintSha1() {
			return ((ChannelCore)client).GetSslCert().GetThumbprintSha1();
		}

		public virtual string GetSslCertThumbprintSha256() {
			return ((ChannelCore)client).GetSslCert().GetThumbprintSha256();
		}

		public virtual string GetSslCertUsage() {
			return ((ChannelCore)client).GetSslCert().GetUsage();
		}

		public virtual string GetSslCertSubject() {
			return ((ChannelCore)client).GetSslCert().GetSubject();
		}

		public virtual void SetSslCertSubject(string value) {
			try {
				((ChannelCore)client).GetSslCert().SetSubject(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslCertUsageFlags() {
			return ((ChannelCore)client).GetSslCert().GetUsageFlags();
		}

		public virtual void SetSslCertUsageFlags(int value) {
			try {
				((ChannelCore)client).GetSslCert().SetUsageFlags(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslCertVersion() {
			return ((ChannelCore)client).GetSslCert().GetVersion();
		}

		/// <summary>
		/// Read through ChannelCore, but SetSslProvider below writes through client.SetSslProvider
		/// directly.
		/// </summary>
		public virtual int GetSslProvider() {
			return ((ChannelCore)client).GetSslProvider();
		}

		/// <summary>
		/// Providers: 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL. The constructor's default of 0 reads
		/// back as AUTOMATIC.
		/// </summary>
		public virtual string GetSslProviderName() {
			try {
				int value = GetSslProvider();
				switch (value) {
				case 0:
					return "AUTOMATIC";
				case 1:
					return "PLATFORM";
				case 2:
					return "INTERNAL";
				default:
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslProvider(int value) {
			try {
				client.SetSslProvider(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "platform" stores 1. Null or unknown text raises an error, wrapped as
		/// ClientException.
		/// </summary>
		public virtual void SetSslProvider(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "AUTOMATIC":
					SetSslProvider(0);
					break;
				case "PLATFORM":
					SetSslProvider(1);
					break;
				case "INTERNAL":
					SetSslProvider(2);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The server certificate has no whole-object setter or Reset here; only its fields can be
		/// changed, once IsSslServerCertNull shows it exists.
		/// </summary>
		public virtual bool IsSslServerCertNull() {
			try {
				return ((ChannelCore)client).GetSslServerCert() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Server-certificate getters read through ChannelCore on every call and are not wrapped.
		/// </summary>
		public virtual string GetSslServerCertEffectiveDate() {
			return ((ChannelCore)client).GetSslServerCert().GetEffectiveDate();
		}

		public virtual byte[] GetSslServerCertEncoded() {
			return ((ChannelCore)client).GetSslServerCert().GetEncoded();
		}

		/// <summary>
		/// Field setters on the server certificate clone or convert their input just like the
		/// client-certificate setters.
		/// </summary>
		public virtual void SetSslServerCertEncoded(byte[] value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetEncoded(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslServerCertEncoded(byte[] value, int offset, int length) {
			try {
				((ChannelCore)client).GetSslServerCert().SetEncoded(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslServerCertEncoded(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetEncoded(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertExpirationDate() {
			return ((ChannelCore)client).GetSslServerCert().GetExpirationDate();
		}

		public virtual string GetSslServerCertExtendedKeyUsage() {
			return ((ChannelCore)client).GetSslServerCert().GetExtendedKeyUsage();
		}

		public virtual void SetSslServerCertExtendedKeyUsage(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetExtendedKeyUsage(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertFingerprint() {
			return ((ChannelCore)client).GetSslServerCert().GetFingerprint();
		}

		public virtual string GetSslServerCertFingerprintSha1() {
			return ((ChannelCore)client).GetSslServerCert().GetFingerprintSha1();
		}

		public virtual string GetSslServerCertFingerprintSha256() {
			return ((ChannelCore)client).GetSslServerCert().GetFingerprintSha256();
		}

		public virtual string GetSslServerCertIssuer() {
			return ((ChannelCore)client).GetSslServerCert().GetIssuer();
		}

		public virtual string GetSslServerCertPrivateKey() {
			return ((ChannelCore)client).GetSslServerCert().GetPrivateKey();
		}

		public virtual bool GetSslServerCertPrivateKeyAvailable() {
			return ((ChannelCore)client).GetSslServerCert().GetPrivateKeyAvailable();
		}

		public virtual string GetSslServerCertPrivateKeyContainer() {
			return ((ChannelCore)client).GetSslServerCert().GetPrivateKeyContainer();
		}

		public virtual string GetSslServerCertPublicKey() {
			return ((ChannelCore)client).GetSslServerCert().GetPublicKey();
		}

		public virtual string GetSslServerCertPublicKeyAlgorithm() {
			return ((ChannelCore)client).GetSslServerCert().GetPublicKeyAlgorithm();
		}

		public virtual void SetSslServerCertPublicKeyAlgorithm(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetPublicKeyAlgorithm(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslServerCertPublicKeyLength() {
			return ((ChannelCore)client).GetSslServerCert().GetPublicKeyLength();
		}

		public virtual string GetSslServerCertSerialNumber() {
			return ((ChannelCore)client).GetSslServerCert().GetSerialNumber();
		}

		public virtual string GetSslServerCertSignatureAlgorithm() {
			return ((ChannelCore)client).GetSslServerCert().GetSignatureAlgorithm();
		}

		public virtual byte[] GetSslServerCertStore() {
			return ((ChannelCore)client).GetSslServerCert().GetStore();
		}

		public virtual void SetSslServerCertStore(byte[] value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetStore(value != null ? (byte[])value.Clone() : null);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslServerCertStore(byte[] value, int offset, int length) {
			try {
				((ChannelCore)client).GetSslServerCert().SetStore(ByteConverter.CopyRange(value, offset, length));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslServerCertStore(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetStore(ByteConverter.ToBytes(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertStorePassword() {
			return ((ChannelCore)client).GetSslServerCert().GetStorePassword();
		}

		public virtual void SetSslServerCertStorePassword(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetStorePassword(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslServerCertStoreType() {
			return ((ChannelCore)client).GetSslServerCert().GetStoreType();
		}

		/// <summary>
		/// Uses the same 25-entry store-type table, from 0 to 23 plus 99.
		/// </summary>
		public virtual string GetSslServerCertStoreTypeName() {
			try {
				int value = GetSslServerCertStoreType();
				switch (value) {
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
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslServerCertStoreType(int value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetStoreType(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// For example, "pkcs11" stores 23. The int overload performs the store.
		/// </summary>
		public virtual void SetSslServerCertStoreType(string value) {
			try {
				if (value == null) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
				case "USER":
					SetSslServerCertStoreType(0);
					break;
				case "MACHINE":
					SetSslServerCertStoreType(1);
					break;
				case "PFXFILE":
					SetSslServerCertStoreType(2);
					break;
				case "PFXBLOB":
					SetSslServerCertStoreType(3);
					break;
				case "JKSFILE":
					SetSslServerCertStoreType(4);
					break;
				case "JKSBLOB":
					SetSslServerCertStoreType(5);
					break;
				case "PEMKEY_FILE":
					SetSslServerCertStoreType(6);
					break;
				case "PEMKEY_BLOB":
					SetSslServerCertStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSslServerCertStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSslServerCertStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSslServerCertStoreType(10);
					break;
				case "P7BFILE":
					SetSslServerCertStoreType(11);
					break;
				case "P7BBLOB":
					SetSslServerCertStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSslServerCertStoreType(13);
					break;
				case "PPKFILE":
					SetSslServerCertStoreType(14);
					break;
				case "PPKBLOB":
					SetSslServerCertStoreType(15);
					break;
				case "XMLFILE":
					SetSslServerCertStoreType(16);
					break;
				case "XMLBLOB":
					SetSslServerCertStoreType(17);
					break;
				case "JWKFILE":
					SetSslServerCertStoreType(18);
					break;
				case "JWKBLOB":
					SetSslServerCertStoreType(19);
					break;
				case "SECURITY_KEY":
					SetSslServerCertStoreType(20);
					break;
				case "BCFKSFILE":
					SetSslServerCertStoreType(21);
					break;
				case "BCFKSBLOB":
					SetSslServerCertStoreType(22);
					break;
				case "PKCS11":
					SetSslServerCertStoreType(23);
					break;
				case "AUTO":
					SetSslServerCertStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertSubjectAltNames() {
			return ((ChannelCore)client).GetSslServerCert().GetSubjectAltNames();
		}

		public virtual void SetSslServerCertSubjectAltNames(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetSubjectAltNames(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertThumbprintMd5() {
			return ((ChannelCore)client).GetSslServerCert().GetThumbprintMd5();
		}

		public virtual string GetSslServerCertThumbprintSha1() {
			return ((ChannelCore)client).GetSslServerCert().GetThumbprintSha1();
		}

		public virtual string GetSslServerCertThumbprintSha256() {
			return ((ChannelCore)client).GetSslServerCert().GetThumbprintSha256();
		}

		public virtual string GetSslServerCertUsage() {
			return ((ChannelCore)client).GetSslServerCert().GetUsage();
		}

		public virtual string GetSslServerCertSubject() {
			return ((ChannelCore)client).GetSslServerCert().GetSubject();
		}

		public virtual void SetSslServerCertSubject(string value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetSubject(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual int GetSslServerCertUsageFlags() {
			return ((ChannelCore)client).GetSslServerCert().GetUsageFlags();
		}

		public virtual void SetSslServerCertUsageFlags(int value) {
			try {
				((ChannelCore)client).GetSslServerCert().SetUsageFlags(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual string GetSslServerCertVersion() {
			return ((ChannelCore)client).GetSslServerCert().GetVersion();
		}

		/// <summary>
		/// The start byte is a long passed through unchanged; no range check is done here.
		/// </summary>
		public virtual long GetStartByte() {
			return client.GetStartByte();
		}

		public virtual void SetStartByte(long value) {
			try {
				client.SetStartByte(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Starts at 60 because of the constructor default.
		/// </summary>
		public virtual int GetTimeout() {
			return client.GetTimeout();
		}

		public virtual void SetTimeout(int value) {
			try {
				client.SetTimeout(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The simple-upload flag is a plain boolean pass-through.
		/// </summary>
		public virtual bool GetUseSimpleUpload() {
			return client.GetUseSimpleUpload();
		}

		public virtual void SetUseSimpleUpload(bool value) {
			try {
				client.SetUseSimpleUpload(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Operations follow the setter pattern: call the client and convert an EdiException into
		/// ClientException. Most of them call the client method with the same name.
		/// </summary>
		public virtual void AbortTransfer() {
			try {
				client.AbortTransfer();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Forwards name and value to client.MatchesCombinedPath.
		/// </summary>
		public virtual void AddQueryParam(string name, string value) {
			try {
				client.MatchesCombinedPath(name, value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void CopyResource() {
			try {
				client.CopyResource();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Runs DoEvents through the EngineInfoProvider view of the client.
		/// </summary>
		public virtual void DoEvents() {
			try {
				((EngineInfoProvider)client).DoEvents();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string that client.Config produces for the given configuration string.
		/// </summary>
		public virtual string Config(string configurationString) {
			try {
				return client.Config(configurationString);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void CreateFolder(string name, string parentId) {
			try {
				client.CreateFolder(name, parentId);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Forwards the value to client.AppendRaw and returns its string.
		/// </summary>
		public virtual string CreateLink(string value) {
			try {
				return client.AppendRaw(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string that client.CreateUploadSession gives for the flag.
		/// </summary>
		public virtual string CreateUploadSession(bool value) {
			try {
				return client.CreateUploadSession(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void DeleteResource() {
			try {
				client.DeleteResource();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void DownloadFile() {
			try {
				client.DownloadFile();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns nothing to the caller; the client call is made only for its effects.
		/// </summary>
		public virtual void GetDriveInfo() {
			try {
				client.GetDriveInfo();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void GetResourceInfo() {
			try {
				client.GetResourceInfo();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Interrupt and AbortTransfer are separate client calls; this class does not link them.
		/// </summary>
		public virtual void Interrupt() {
			try {
				client.Interrupt();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ListChanges() {
			try {
				client.ListChanges();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Listing operations pass no arguments; they use whatever state the client already holds.
		/// </summary>
		public virtual void ListDrives() {
			try {
				client.ListDrives();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ListResources() {
			try {
				client.ListResources();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ListSharedResources() {
			try {
				client.ListSharedResources();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only the destination is passed; the resource being moved is not named in this call.
		/// </summary>
		public virtual void MoveResource(string destination) {
			try {
				client.MoveResource(destination);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reset, ResetHeaders and ResetQueryParams are three separate client calls; none of them
		/// resets the others.
		/// </summary>
		public virtual void Reset() {
			try {
				client.Reset();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void ResetHeaders() {
			try {
				client.ResetHeaders();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Calls client.ResetWriter().
		/// </summary>
		public virtual void ResetQueryParams() {
			try {
				client.ResetWriter();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void Search(string query) {
			try {
				client.Search(query);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The method, url and body strings go to the client unchanged.
		/// </summary>
		public virtual void SendCustomRequest(string method, string url, string body) {
			try {
				client.SendCustomRequest(method, url, body);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The stream's runtime type must be NativeStream. Any other Stream makes the cast throw
		/// InvalidCastException, which is not an EdiException and so is not wrapped.
		/// </summary>
		public virtual void SetDownloadStream(Stream stream) {
			try {
				client.SetDownloadStream((NativeStream)stream);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same precondition as SetDownloadStream: the argument must actually be a NativeStream.
		/// </summary>
		public virtual void SetUploadStream(Stream stream) {
			try {
				client.SetUploadStream((NativeStream)stream);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		public virtual void UpdateResource() {
			try {
				client.UpdateResource();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the client's string result for the given file name.
		/// </summary>
		public virtual string UploadFile(string fileName) {
			try {
				return client.UploadFile(fileName);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Fire methods form the callback side. Each forwards its arguments unchanged to the
		/// matching On method of events, or does nothing when no handler was given.
		/// </summary>
		public virtual void FireDriveList(string driveId, string driveName, string ownerName, int driveType, string ownerId, string ownerEmail) {
			if (events != null) {
				events.OnDriveList(driveId, driveName, ownerName, driveType, ownerId, ownerEmail);
			}
		}

		/// <summary>
		/// Direction is passed as an int without interpretation, as in the other transfer
		/// callbacks.
		/// </summary>
		public virtual void FireEndTransfer(int direction) {
			if (events != null) {
				events.OnEndTransfer(direction);
			}
		}

		/// <summary>
		/// Errors reach the caller only through this callback; nothing is thrown here.
		/// </summary>
		public virtual void FireError(int errorCode, string description) {
			if (events != null) {
				events.OnError(errorCode, description);
			}
		}

		/// <summary>
		/// Interrupt is an array, so a handler can set an element and whoever passed the array sees
		/// the change after return. This method neither reads nor writes it.
		/// </summary>
		public virtual void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt) {
			if (events != null) {
				events.OnFragmentComplete(fragmentNumber, fragmentCount, interrupt);
			}
		}

		public virtual void FireHeader(string field, string value) {
			if (events != null) {
				events.OnHeader(field, value);
			}
		}

		/// <summary>
		/// The level, message and log type are relayed without filtering.
		/// </summary>
		public virtual void FireLog(int logLevel, string message, string logType) {
			if (events != null) {
				events.OnLog(logLevel, message, logType);
			}
		}

		/// <summary>
		/// The byte counts are long and the percentage is an int. All values come from the caller
		/// and none are computed here.
		/// </summary>
		public virtual void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) {
			if (events != null) {
				events.OnProgress(direction, bytesTransferred, totalBytes, percentDone);
			}
		}

		/// <summary>
		/// The ten resource fields are forwarded in the same order they arrive.
		/// </summary>
		public virtual void FireResourceList(string resourceId, string name, string parentId, string path, int resourceType, string createdTime, string modifiedTime, long size, string eTag, bool deleted) {
			if (events != null) {
				events.OnResourceList(resourceId, name, parentId, path, resourceType, createdTime, modifiedTime, size, eTag, deleted);
			}
		}

		/// <summary>
		/// Accept is an array, like interrupt, so a handler's write to its element is visible to
		/// the caller. With no handler it keeps whatever value the caller put in it.
		/// </summary>
		public virtual void FireSslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) {
				events.OnSslServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public virtual void FireSslStatus(string message) {
			if (events != null) {
				events.OnSslStatus(message);
			}
		}

		public virtual void FireStartTransfer(int direction) {
			if (events != null) {
				events.OnStartTransfer(direction);
			}
		}

		/// <summary>
		/// The text bytes are passed by reference, not copied, before they reach the handler.
		/// </summary>
		public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (events != null) {
				events.OnTransfer(direction, bytesTransferred, percentDone, text);
			}
		}
	}
}
