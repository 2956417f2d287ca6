/*
 * Wraps one OftpSession behind a flat get/set and command API used through ISecureClient: property
 * calls read or write a session field, or one of the KeyMaterial and ResetRequest objects the
 * session holds, and outside the constructor every EdiException caught in a try block is rethrown
 * as ClientException. Four certificate slots are filled by LoadKey, SaveKey, AddEntry and
 * ImportKey and then read and edited through the Primary, Secondary, Tertiary and Quaternary
 * accessors; Connect does the same for the Session accessors, and the Item accessors work row by
 * row on the session's trusted-certificate list. Integer settings come with Name methods that
 * translate between codes and upper-case names in both directions. The Forward methods relay
 * session events to the optional EventSink7 listener. After Dispose the session reference is null,
 * so any member that reaches the session throws NullReferenceException.
 */
namespace Archiving
{
using System;
using System.IO;
using System.Transactions;


/// <summary>
/// Creates and disposes its own OftpSession and keeps the listener it was given; every public
/// member either delegates to that session or relays to the listener, and no other state is held.
/// </summary>
internal class ClientFacade : SessionListener2, ISecureClient, IDisposable
{
	/**
	 * Constructor, initializes inner data object.
	 */
	public ClientFacade() : this(null) {}
	/**
	 * Constructor, initializes inner data object.
	 */
	public ClientFacade(EventSink7 listener) : this(listener, null) {}
	/**
	 * Constructor, initializes inner data object.
	 */
	private OftpSession session = null;
	/// <summary>
	/// Optional event receiver; null is allowed and turns every Forward method into a no-op. Only
	/// the constructor assigns it, so a facade cannot gain or swap a listener later.
	/// </summary>
	private EventSink7 listener = null;
	/// <summary>
	/// Full constructor that the two shorter ones reach with null for the missing arguments. The
	/// session is created here and given its starting settings; nothing else in the class creates a
	/// session.
	/// </summary>
	public ClientFacade(EventSink7 listener, Object owner)
	{
		if (owner == null)
		{
			// Falling back to this facade means the session always receives a non-null owner
			// object, whichever constructor was used.
			owner = this;
		}
		// The listener is stored before the session exists, so it is already in place when the
		// session is constructed with a reference to this facade.
		this.listener = listener;
		// generate initialization code
		try
		{
			// Passes the facade itself as the first argument, giving the session a reference back
			// to it. If this constructor throws EdiException, session stays null and later member
			// calls throw NullReferenceException; if a later setter throws, the remaining defaults
			// are skipped but the session is kept.
			session = new OftpSession(this, owner);
			// SetHost and GetHost go through this same SessionPassword field; on the next two
			// lines DestinationCode backs SetUserName and GetUserName, and SessionSsid backs
			// SetPassword and GetPassword, each starting as an empty string.
			session.SetSessionPassword("");
			session.SetDestinationCode("");
			session.SetSessionSsid("");
			// ReceivePath is the field SetRootDirectory and GetRootDirectory use; it starts as the
			// relative current-directory path "./".
			session.SetReceivePath("./");
			// MaxRecordSize is the field SetPort and GetPort use, started at 0 here;
			// OverwriteAllowed on the next line backs SetStrictHostKey and IsStrictHostKey and
			// starts false.
			session.SetMaxRecordSize(0);
			session.SetOverwriteAllowed(false);
			// WorkDirectory backs SetKeyPath and GetTempDirectory; the next three lines start
			// LocalPassword, SfidCode and LocalSsid, which the log-path and proxy accessors share
			// in a crossed pattern described at GetLogPath.
			session.SetWorkDirectory("");
			session.SetLocalPassword("");
			session.SetSfidCode("");
			session.SetLocalSsid("");
			// Sets the connect timeout to 60 through the same session setter SetConnectTimeout
			// uses.
			session.SetConnectTimeout(60);
			// Code 3 is the value GetProtocolVersionName maps to "VER_20", so a new facade reports
			// that name until SetProtocolVersion changes it.
			session.SetProtocolVersion(3);
			// DateFormatter is what SetBanner writes; GetBanner reads the session's formatted
			// date-time rather than this value.
			session.SetDateFormatter("");
		}
		catch (EdiException)
		{	// we ignore exception here, because this is a constructor.
			// the inner data object will handle it.
		}
	}
	/**
	 * Dispose the component and free resource & memory.
	 */
	public void Dispose()
	{
		// The null check plus the reset below make a second Dispose call a no-op, and the session
		// is disposed only once.
		if (session != null)
		{
			// After this line any member that dereferences session, including getters, throws
			// NullReferenceException; the Forward methods still work because they touch only the
			// listener.
			session.Dispose();
			session = null;
		}
	}
	/// <summary>
	/// Installs a new default KeyMaterial as the session's role certificate. Every Primary accessor
	/// reads that object back through GetCertificateForRole, so one LoadKey overload has to run
	/// before them; calling LoadKey again replaces the object and any edits made to the earlier
	/// one.
	/// </summary>
	public virtual void LoadKey()
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// The string goes to KeyMaterial as is; strings are immutable, so no copy is needed, unlike
	/// the array overloads.
	/// </summary>
	public virtual void LoadKey(String Event)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Event));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Clones the array before handing it over, so later writes the caller makes into its own array
	/// do not reach the stored key; a null array passes through as null instead of failing on
	/// Clone.
	/// </summary>
	public virtual void LoadKey(byte[] Event)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Event != null ? (byte[])Event.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Four-argument form with an int and three strings; all pass through unchanged, and the
	/// KeyMaterial constructor chosen is the one with this exact parameter shape.
	/// </summary>
	public virtual void LoadKey(int Id, String Event, String Description, String Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event, Description, Source));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Five-argument form adding SourceType in third place; argument order here is the order
	/// KeyMaterial receives them.
	/// </summary>
	public virtual void LoadKey(int Id, String Event, String SourceType, String Description, String Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event, SourceType, Description, Source));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Only Source is an array in this overload, so only it is cloned; null still passes as null.
	/// </summary>
	public virtual void LoadKey(int Id, String Event, String Description, byte[] Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event, Description, Source != null ? (byte[])Source.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Here the second argument is the array, cloned the same way, while Description and Source
	/// pass unchanged.
	/// </summary>
	public virtual void LoadKey(int Id, byte[] Event, String Description, String Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event != null ? (byte[])Event.Clone() : null, Description, Source));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Same as the overload above with SourceType inserted; only Event is cloned.
	/// </summary>
	public virtual void LoadKey(int Id, byte[] Event, String SourceType, String Description, String Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event != null ? (byte[])Event.Clone() : null, SourceType, Description, Source));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Both arrays are cloned independently, so either may be null without affecting the other.
	/// </summary>
	public virtual void LoadKey(int Id, byte[] Event, String Description, byte[] Source)
	{
		try
		{
			session.SetCertificateForRole(new KeyMaterial(Id, Event != null ? (byte[])Event.Clone() : null, Description, Source != null ? (byte[])Source.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Lets callers test the role slot before touching the Primary getters, which throw
	/// NullReferenceException when the slot is empty.
	/// </summary>
	public virtual bool IsPrimaryNull()
	{
		try
		{
			// Wrapped in a try block, so an EdiException from the session surfaces as
			// ClientException, the same as the setters.
			return session.GetCertificateForRole() == null;
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
	}
	public virtual String GetPrimaryText()
	{
		// Pattern shared by every Primary getter: fetch the role certificate, cast it to
		// KeyMaterial and read one property. There is no try block, so an EdiException, an
		// InvalidCastException for an object of another type, or a NullReferenceException for an
		// empty slot reaches the caller unwrapped.
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetText();
		return result;
	}
	public virtual byte[] GetPrimaryBytes()
	{
		// Returns whatever array KeyMaterial gives back; this method adds no copy on the way out,
		// unlike the setters on the way in.
		byte[] result = ((KeyMaterial)session.GetCertificateForRole()).GetBytes();
		return result;
	}
	/// <summary>
	/// Setter pattern for the role slot: the array is cloned, written into the current role
	/// certificate, and any EdiException is rewrapped as ClientException. The cast and dereference
	/// are inside the try, but only EdiException is caught.
	/// </summary>
	public virtual void SetPrimaryBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Passes buffer, offset and length to ByteConverter.CopyRange and stores the array it returns,
	/// so a slice of a larger buffer can be stored without the caller building the array first.
	/// </summary>
	public virtual void SetPrimaryBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Converts the string with ByteConverter.ToBytes before storing, so the stored bytes are
	/// whatever that converter produces for the text.
	/// </summary>
	public virtual void SetPrimaryBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetPrimaryAlias()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetAlias();
		return result;
	}
	public virtual String GetPrimaryPath()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetPath();
		return result;
	}
	/// <summary>
	/// Path is stored on the current role certificate object; if LoadKey later installs a new one,
	/// this value is not carried over by anything in this class.
	/// </summary>
	public virtual void SetPrimaryPath(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetPath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetPrimaryComment()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetComment();
		return result;
	}
	public virtual String GetPrimarySubject()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetSubject();
		return result;
	}
	public virtual String GetPrimaryIssuer()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetIssuer();
		return result;
	}
	public virtual String GetPrimarySerial()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetSerial();
		return result;
	}
	public virtual String GetPrimaryThumbprint()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetThumbprint();
		return result;
	}
	/// <summary>
	/// Exportability is only read here; no setter for it exists among the Primary accessors.
	/// </summary>
	public virtual bool IsPrimaryExportable()
	{
		bool result = ((KeyMaterial)session.GetCertificateForRole()).IsExportable();
		return result;
	}
	public virtual String GetPrimaryUsage()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetUsage();
		return result;
	}
	public virtual String GetPrimaryFormat()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetFormat();
		return result;
	}
	public virtual String GetPrimaryHash()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetHash();
		return result;
	}
	/// <summary>
	/// Writes the value through KeyMaterial.SetHash; GetPrimaryAlias reads GetAlias and
	/// GetPrimaryHash reads GetHash, so code relying on this setter should read back with the
	/// matching KeyMaterial getter.
	/// </summary>
	public virtual void SetPrimaryAlias(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetHash(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Key length, like the curve, provider and digest getters nearby, is read-only through this
	/// class.
	/// </summary>
	public virtual int GetPrimaryKeyLength()
	{
		int result = ((KeyMaterial)session.GetCertificateForRole()).GetKeyLength();
		return result;
	}
	public virtual String GetPrimaryCurve()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetCurve();
		return result;
	}
	public virtual String GetPrimaryProvider()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetProvider();
		return result;
	}
	public virtual byte[] GetPrimaryRawBytes()
	{
		byte[] result = ((KeyMaterial)session.GetCertificateForRole()).GetRawBytes();
		return result;
	}
	/// <summary>
	/// Raw-bytes setters repeat the three shapes of SetPrimaryBytes (cloned array, buffer slice,
	/// converted string) but write RawBytes instead of Bytes.
	/// </summary>
	public virtual void SetPrimaryRawBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetRawBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// The slice goes through ByteConverter.CopyRange exactly as in the Bytes variant.
	/// </summary>
	public virtual void SetPrimaryRawBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetRawBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// ByteConverter.ToBytes produces the raw bytes from the string, as in the Bytes variant.
	/// </summary>
	public virtual void SetPrimaryRawBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetRawBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetPrimaryDescription()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetDescription();
		return result;
	}
	public virtual void SetPrimaryDescription(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetDescription(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Returns the raw storage-type code; GetPrimaryStorageTypeName below turns it into a name.
	/// </summary>
	public virtual int GetPrimaryStorageType()
	{
		int result = ((KeyMaterial)session.GetCertificateForRole()).GetStorageType();
		return result;
	}
	/// <summary>
	/// Translates the role certificate's storage-type code to a name: codes 0 through 23 map in the
	/// order listed and 99 maps to "AUTO". Any other code, for example 24 or -1, throws
	/// EdiException, which the catch wraps in ClientException.
	/// </summary>
	public virtual String GetPrimaryStorageTypeName()
	{
		String d;
		try
		{
			// GetPrimaryStorageType has no try block, so an empty slot throws
			// NullReferenceException here, which the EdiException catch does not intercept.
			int ex = GetPrimaryStorageType();
			switch (ex)
			{
				case 0:
					d = "USER";
					break;
				case 1:
					d = "MACHINE";
					break;
				case 2:
					d = "PFXFILE";
					break;
				case 3:
					d = "PFXBLOB";
					break;
				case 4:
					d = "JKSFILE";
					break;
				case 5:
					d = "JKSBLOB";
					break;
				case 6:
					d = "PEMKEY_FILE";
					break;
				case 7:
					d = "PEMKEY_BLOB";
					break;
				case 8:
					d = "PUBLIC_KEY_FILE";
					break;
				case 9:
					d = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					d = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					d = "P7BFILE";
					break;
				case 12:
					d = "P7BBLOB";
					break;
				case 13:
					d = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					d = "PPKFILE";
					break;
				case 15:
					d = "PPKBLOB";
					break;
				case 16:
					d = "XMLFILE";
					break;
				case 17:
					d = "XMLBLOB";
					break;
				case 18:
					d = "JWKFILE";
					break;
				case 19:
					d = "JWKBLOB";
					break;
				case 20:
					d = "SECURITY_KEY";
					break;
				case 21:
					d = "BCFKSFILE";
					break;
				case 22:
					d = "BCFKSBLOB";
					break;
				case 23:
					d = "PKCS11";
					break;
				case 99:
					d = "AUTO";
					break;
				default:
					// d is definitely assigned on every path that reaches the return because this
					// default branch throws instead of falling through.
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	/// <summary>
	/// Stores the code unchecked; range checking happens only in the string overload and in
	/// GetPrimaryStorageTypeName, so an unlisted code such as 50 is stored and makes the name
	/// getter throw later.
	/// </summary>
	public virtual void SetPrimaryStorageType(int value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetStorageType(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Inverse of GetPrimaryStorageTypeName. The name is upper-cased before matching, so "pfxfile"
	/// or "PfxFile" both select code 2; null and unknown names throw EdiException, which is wrapped
	/// at the end.
	/// </summary>
	public virtual void SetPrimaryStorageType(String value)
	{
		try
		{
			// The null check comes first because ToUpper on a null reference would throw
			// NullReferenceException, which the EdiException catch would not wrap.
			if (value == null)
			{
				throw new EdiException("The Enum string value can't be null.");
			}
			// ToUpper without arguments uses the current culture's casing rules for the
			// comparison.
			switch (value.ToUpper())
			{
				case "USER":
					// Each case delegates to the int overload, which does the write and its own
					// exception wrapping, so the table here is the only place names turn into
					// codes.
					SetPrimaryStorageType(0);
					break;
				case "MACHINE":
					SetPrimaryStorageType(1);
					break;
				case "PFXFILE":
					SetPrimaryStorageType(2);
					break;
				case "PFXBLOB":
					SetPrimaryStorageType(3);
					break;
				case "JKSFILE":
					SetPrimaryStorageType(4);
					break;
				case "JKSBLOB":
					SetPrimaryStorageType(5);
					break;
				case "PEMKEY_FILE":
					SetPrimaryStorageType(6);
					break;
				case "PEMKEY_BLOB":
					SetPrimaryStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetPrimaryStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetPrimaryStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetPrimaryStorageType(10);
					break;
				case "P7BFILE":
					SetPrimaryStorageType(11);
					break;
				case "P7BBLOB":
					SetPrimaryStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetPrimaryStorageType(13);
					break;
				case "PPKFILE":
					SetPrimaryStorageType(14);
					break;
				case "PPKBLOB":
					SetPrimaryStorageType(15);
					break;
				case "XMLFILE":
					SetPrimaryStorageType(16);
					break;
				case "XMLBLOB":
					SetPrimaryStorageType(17);
					break;
				case "JWKFILE":
					SetPrimaryStorageType(18);
					break;
				case "JWKBLOB":
					SetPrimaryStorageType(19);
					break;
				case "SECURITY_KEY":
					SetPrimaryStorageType(20);
					break;
				case "BCFKSFILE":
					SetPrimaryStorageType(21);
					break;
				case "BCFKSBLOB":
					SetPrimaryStorageType(22);
					break;
				case "PKCS11":
					SetPrimaryStorageType(23);
					break;
				case "AUTO":
					// AUTO is the one code outside the 0 to 23 run; it must stay 99 to match the
					// name getter's table.
					SetPrimaryStorageType(99);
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
	/// Container is one of the few string properties that has both a getter and a setter on the
	/// role certificate.
	/// </summary>
	public virtual String GetPrimaryContainer()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetContainer();
		return result;
	}
	public virtual void SetPrimaryContainer(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetContainer(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Name and label are read through separate KeyMaterial getters, GetName here and GetLabel
	/// below.
	/// </summary>
	public virtual String GetPrimaryName()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetName();
		return result;
	}
	public virtual String GetPrimaryLocation()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetLocation();
		return result;
	}
	public virtual String GetPrimaryOwner()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetOwner();
		return result;
	}
	public virtual String GetPrimaryVersion()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetVersion();
		return result;
	}
	public virtual String GetPrimaryLabel()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetLabel();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetLabel, the setter paired with GetLabel that GetPrimaryLabel
	/// reads; GetPrimaryName reads GetName.
	/// </summary>
	public virtual void SetPrimaryName(String value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetLabel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Timeout is held per certificate object and is separate from the session-wide connect
	/// timeout.
	/// </summary>
	public virtual int GetPrimaryTimeout()
	{
		int result = ((KeyMaterial)session.GetCertificateForRole()).GetTimeout();
		return result;
	}
	public virtual void SetPrimaryTimeout(int value)
	{
		try
		{
			((KeyMaterial)session.GetCertificateForRole()).SetTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetPrimaryDigest()
	{
		String result = ((KeyMaterial)session.GetCertificateForRole()).GetDigest();
		return result;
	}
	/// <summary>
	/// Host, user name and password route to session fields whose names differ: Host uses
	/// SessionPassword, UserName uses DestinationCode and Password uses SessionSsid. Each getter
	/// and setter pair reads and writes the same field, all started as empty strings.
	/// </summary>
	public virtual String GetHost()
	{
		String result = session.GetSessionPassword();
		return result;
	}
	/// <summary>
	/// Setters for these fields wrap EdiException; the matching getters do not.
	/// </summary>
	public virtual void SetHost(String value)
	{
		try
		{
			session.SetSessionPassword(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetUserName()
	{
		String result = session.GetDestinationCode();
		return result;
	}
	public virtual void SetUserName(String value)
	{
		try
		{
			session.SetDestinationCode(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetPassword()
	{
		String result = session.GetSessionSsid();
		return result;
	}
	public virtual void SetPassword(String value)
	{
		try
		{
			session.SetSessionSsid(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Passive mode is the session's ReceiptRequested flag; IsPassive and SetPassive read and write
	/// that one flag.
	/// </summary>
	public virtual bool IsPassive()
	{
		bool result = session.GetReceiptRequested();
		return result;
	}
	public virtual void SetPassive(bool value)
	{
		try
		{
			session.SetReceiptRequested(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Compression is a direct pass-through to the session's flag of the same name.
	/// </summary>
	public virtual bool IsCompressed()
	{
		bool result = session.IsCompressed();
		return result;
	}
	public virtual void SetCompressed(bool value)
	{
		try
		{
			session.SetCompressed(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// RootDirectory reads and writes the session's ReceivePath, which starts as "./".
	/// </summary>
	public virtual String GetRootDirectory()
	{
		String result = session.GetReceivePath();
		return result;
	}
	public virtual void SetRootDirectory(String value)
	{
		try
		{
			session.SetReceivePath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Reads the session encryption algorithm, which SetCipher writes.
	/// </summary>
	public virtual int GetCipher()
	{
		// The code comes from the session's GetFileDescription; SetCipher writes through
		// SetEncryptionAlgorithm, and GetCipherName translates the value returned here.
		int result = session.GetFileDescription();
		return result;
	}
	/// <summary>
	/// Only two codes are named: 0 is "3DES" and 1 is "AES". Any other value, such as 2, throws
	/// EdiException, wrapped as ClientException.
	/// </summary>
	public virtual String GetCipherName()
	{
		String d;
		try
		{
			int ex = GetCipher();
			switch (ex)
			{
				case 0:
					d = "3DES";
					break;
				case 1:
					d = "AES";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	/// <summary>
	/// Writes the code unchecked through SetEncryptionAlgorithm; only the string overload limits
	/// input to the two known names.
	/// </summary>
	public virtual void SetCipher(int value)
	{
		try
		{
			session.SetEncryptionAlgorithm(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Accepts the two names case-insensitively through ToUpper, so "aes" calls SetCipher(1); null
	/// and other strings throw EdiException, wrapped below.
	/// </summary>
	public virtual void SetCipher(String value)
	{
		try
		{
			if (value == null)
			{
				throw new EdiException("The Enum string value can't be null.");
			}
			// "3DES" starts with a digit, which ToUpper leaves alone, so "3des" still matches.
			switch (value.ToUpper())
			{
				case "3DES":
					SetCipher(0);
					break;
				case "AES":
					SetCipher(1);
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
	/// Gives the session a fresh ResetRequest. The Session accessors below all cast
	/// GetResetRequest's result to ResetRequest and need it to be non-null; Connect is the one
	/// method here that supplies it, and each call replaces the object earlier Session setters
	/// wrote into.
	/// </summary>
	public virtual void Connect()
	{
		try
		{
			session.SetResetRequest(new ResetRequest());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Check to make before the Session getters, which throw NullReferenceException when no
	/// ResetRequest has been set.
	/// </summary>
	public virtual bool IsSessionNull()
	{
		try
		{
			return session.GetResetRequest() == null;
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
	}
	/// <summary>
	/// Like the certificate getters, the Session getters have no try block, so cast and null
	/// failures reach the caller unwrapped.
	/// </summary>
	public virtual bool IsSessionConnected()
	{
		bool result = ((ResetRequest)session.GetResetRequest()).IsConnected();
		return result;
	}
	public virtual void SetSessionConnected(bool value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetConnected(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Returns the ResetRequest's Kind code; GetSessionTypeName below names it.
	/// </summary>
	public virtual int GetSessionType()
	{
		int result = ((ResetRequest)session.GetResetRequest()).GetKind();
		return result;
	}
	/// <summary>
	/// Names the Kind code: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5 and 10 SOCKS4A. The codes are not
	/// contiguous, so 4 through 9 are rejected like any other unlisted value and surface as
	/// ClientException.
	/// </summary>
	public virtual String GetSessionTypeName()
	{
		String d;
		try
		{
			int ex = this.GetSessionType();
			switch (ex)
			{
				case 0:
					d = "NONE";
					break;
				case 1:
					d = "TUNNEL";
					break;
				case 2:
					d = "SOCKS4";
					break;
				case 3:
					d = "SOCKS5";
					break;
				// SOCKS4A is 10 rather than 4; the string setter below writes the same 10.
				case 10:
					d = "SOCKS4A";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	/// <summary>
	/// Stores the Kind code unchecked; a value outside the named set is accepted here and only
	/// rejected when GetSessionTypeName reads it.
	/// </summary>
	public virtual void SetSessionType(int value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetKind(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Name-to-code inverse of GetSessionTypeName; "socks4a" upper-cases to "SOCKS4A" and writes
	/// 10. Null and unknown names throw EdiException, wrapped as ClientException.
	/// </summary>
	public virtual void SetSessionType(String value)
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
					SetSessionType(0);
					break;
				case "TUNNEL":
					SetSessionType(1);
					break;
				case "SOCKS4":
					SetSessionType(2);
					break;
				case "SOCKS5":
					SetSessionType(3);
					break;
				case "SOCKS4A":
					SetSessionType(10);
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
	/// Host, user name, port and password below live on the ResetRequest, not on the session, and
	/// are lost when Connect installs a new one.
	/// </summary>
	public virtual String GetSessionHost()
	{
		String result = ((ResetRequest)session.GetResetRequest()).GetHost();
		return result;
	}
	public virtual void SetSessionHost(String value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetHost(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSessionUserName()
	{
		String result = ((ResetRequest)session.GetResetRequest()).GetUserName();
		return result;
	}
	public virtual void SetSessionUserName(String value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetUserName(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetSessionPort()
	{
		int result = ((ResetRequest)session.GetResetRequest()).GetPort();
		return result;
	}
	public virtual void SetSessionPort(int value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetPort(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// This password is the ResetRequest's, separate from the session's SessionPassword that
	/// GetHost and SetHost use.
	/// </summary>
	public virtual String GetSessionPassword()
	{
		String result = ((ResetRequest)session.GetResetRequest()).GetPassword();
		return result;
	}
	public virtual void SetSessionPassword(String value)
	{
		try
		{
			((ResetRequest)session.GetResetRequest()).SetPassword(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Banner text is a direct pass-through to the session's ServerBanner; no validation happens
	/// here.
	/// </summary>
	public virtual String GetServerBanner()
	{
		String result = session.GetServerBanner();
		return result;
	}
	public virtual void SetServerBanner(String value)
	{
		try
		{
			session.SetServerBanner(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Port is kept in the session's MaxRecordSize, which the constructor sets to 0, so GetPort and
	/// SetPort act on that field.
	/// </summary>
	public virtual int GetPort()
	{
		int result = session.GetMaxRecordSize();
		return result;
	}
	public virtual void SetPort(int value)
	{
		try
		{
			session.SetMaxRecordSize(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// StrictHostKey maps to the session's OverwriteAllowed flag, which the constructor sets to
	/// false.
	/// </summary>
	public virtual bool IsStrictHostKey()
	{
		bool result = session.GetOverwriteAllowed();
		return result;
	}
	public virtual void SetStrictHostKey(bool value)
	{
		try
		{
			session.SetOverwriteAllowed(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// SaveKey overloads fill the recipient-certificate slot that every Secondary accessor reads,
	/// in the same way LoadKey fills the role slot; each call installs a new KeyMaterial and
	/// replaces the previous one.
	/// </summary>
	public virtual void SaveKey()
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(String Expression)
	{
		try
		{
			// The string reaches KeyMaterial unchanged, as in the matching LoadKey overload.
			session.SetRecipientCertificate(new KeyMaterial(Expression));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(byte[] Expression)
	{
		try
		{
			// The array is cloned so the caller keeps sole control of its own copy; null passes as
			// null.
			session.SetRecipientCertificate(new KeyMaterial(Expression != null ? (byte[])Expression.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// The int and string parameters go to the same four-argument KeyMaterial constructor LoadKey
	/// uses, in the order given.
	/// </summary>
	public virtual void SaveKey(int RuleType, String Expression, String Action, String Description)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression, Action, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(int RuleType, String Expression, String Action, String Description, String GroupName)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression, Action, Description, GroupName));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Description is the only array here and the only argument cloned.
	/// </summary>
	public virtual void SaveKey(int RuleType, String Expression, String Action, byte[] Description)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression, Action, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(int RuleType, byte[] Expression, String Action, String Description)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression != null ? (byte[])Expression.Clone() : null, Action, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(int RuleType, byte[] Expression, String Action, String Description, String GroupName)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression != null ? (byte[])Expression.Clone() : null, Action, Description, GroupName));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SaveKey(int RuleType, byte[] Expression, String Action, byte[] Description)
	{
		try
		{
			session.SetRecipientCertificate(new KeyMaterial(RuleType, Expression != null ? (byte[])Expression.Clone() : null, Action, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Tells whether SaveKey has filled the recipient slot; the Secondary getters throw
	/// NullReferenceException otherwise.
	/// </summary>
	public virtual bool IsSecondaryNull()
	{
		try
		{
			return session.GetRecipientCertificate() == null;
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
	}
	/// <summary>
	/// Secondary getters follow the Primary pattern against GetRecipientCertificate: cast, read one
	/// property, no try block.
	/// </summary>
	public virtual String GetSecondaryText()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetText();
		return result;
	}
	public virtual byte[] GetSecondaryBytes()
	{
		byte[] result = ((KeyMaterial)session.GetRecipientCertificate()).GetBytes();
		return result;
	}
	public virtual void SetSecondaryBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Slice variant; ByteConverter.CopyRange produces the stored array from buffer, offset and
	/// length.
	/// </summary>
	public virtual void SetSecondaryBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetSecondaryBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSecondaryAlias()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetAlias();
		return result;
	}
	public virtual String GetSecondaryPath()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetPath();
		return result;
	}
	public virtual void SetSecondaryPath(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetPath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSecondaryComment()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetComment();
		return result;
	}
	public virtual String GetSecondarySubject()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetSubject();
		return result;
	}
	public virtual String GetSecondaryIssuer()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetIssuer();
		return result;
	}
	public virtual String GetSecondarySerial()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetSerial();
		return result;
	}
	public virtual String GetSecondaryThumbprint()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetThumbprint();
		return result;
	}
	public virtual bool IsSecondaryExportable()
	{
		bool result = ((KeyMaterial)session.GetRecipientCertificate()).IsExportable();
		return result;
	}
	public virtual String GetSecondaryUsage()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetUsage();
		return result;
	}
	public virtual String GetSecondaryFormat()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetFormat();
		return result;
	}
	public virtual String GetSecondaryHash()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetHash();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetHash, as SetPrimaryAlias does for the role slot.
	/// </summary>
	public virtual void SetSecondaryAlias(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetHash(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetSecondaryKeyLength()
	{
		int result = ((KeyMaterial)session.GetRecipientCertificate()).GetKeyLength();
		return result;
	}
	public virtual String GetSecondaryCurve()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetCurve();
		return result;
	}
	public virtual String GetSecondaryProvider()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetProvider();
		return result;
	}
	public virtual byte[] GetSecondaryRawBytes()
	{
		byte[] result = ((KeyMaterial)session.GetRecipientCertificate()).GetRawBytes();
		return result;
	}
	public virtual void SetSecondaryRawBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetRawBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetSecondaryRawBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetRawBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetSecondaryRawBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetRawBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSecondaryDescription()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetDescription();
		return result;
	}
	public virtual void SetSecondaryDescription(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetDescription(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetSecondaryStorageType()
	{
		int result = ((KeyMaterial)session.GetRecipientCertificate()).GetStorageType();
		return result;
	}
	/// <summary>
	/// Same code-to-name table as the role slot, applied to the recipient certificate: 0 to 23 in
	/// order, 99 as "AUTO", anything else thrown and wrapped.
	/// </summary>
	public virtual String GetSecondaryStorageTypeName()
	{
		String d;
		try
		{
			int ex = this.GetSecondaryStorageType();
			switch (ex)
			{
				case 0:
					d = "USER";
					break;
				case 1:
					d = "MACHINE";
					break;
				case 2:
					d = "PFXFILE";
					break;
				case 3:
					d = "PFXBLOB";
					break;
				case 4:
					d = "JKSFILE";
					break;
				case 5:
					d = "JKSBLOB";
					break;
				case 6:
					d = "PEMKEY_FILE";
					break;
				case 7:
					d = "PEMKEY_BLOB";
					break;
				case 8:
					d = "PUBLIC_KEY_FILE";
					break;
				case 9:
					d = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					d = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					d = "P7BFILE";
					break;
				case 12:
					d = "P7BBLOB";
					break;
				case 13:
					d = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					d = "PPKFILE";
					break;
				case 15:
					d = "PPKBLOB";
					break;
				case 16:
					d = "XMLFILE";
					break;
				case 17:
					d = "XMLBLOB";
					break;
				case 18:
					d = "JWKFILE";
					break;
				case 19:
					d = "JWKBLOB";
					break;
				case 20:
					d = "SECURITY_KEY";
					break;
				case 21:
					d = "BCFKSFILE";
					break;
				case 22:
					d = "BCFKSBLOB";
					break;
				case 23:
					d = "PKCS11";
					break;
				// AUTO must stay 99 here and in SetSecondaryStorageType so the two tables
				// round-trip.
				case 99:
					d = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetSecondaryStorageType(int value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetStorageType(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Upper-cases the name and dispatches to the int overload; null or unknown names throw
	/// EdiException, wrapped as ClientException.
	/// </summary>
	public virtual void SetSecondaryStorageType(String value)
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
					SetSecondaryStorageType(0);
					break;
				case "MACHINE":
					SetSecondaryStorageType(1);
					break;
				case "PFXFILE":
					SetSecondaryStorageType(2);
					break;
				case "PFXBLOB":
					SetSecondaryStorageType(3);
					break;
				case "JKSFILE":
					SetSecondaryStorageType(4);
					break;
				case "JKSBLOB":
					SetSecondaryStorageType(5);
					break;
				case "PEMKEY_FILE":
					SetSecondaryStorageType(6);
					break;
				case "PEMKEY_BLOB":
					SetSecondaryStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSecondaryStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSecondaryStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSecondaryStorageType(10);
					break;
				case "P7BFILE":
					SetSecondaryStorageType(11);
					break;
				case "P7BBLOB":
					SetSecondaryStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSecondaryStorageType(13);
					break;
				case "PPKFILE":
					SetSecondaryStorageType(14);
					break;
				case "PPKBLOB":
					SetSecondaryStorageType(15);
					break;
				case "XMLFILE":
					SetSecondaryStorageType(16);
					break;
				case "XMLBLOB":
					SetSecondaryStorageType(17);
					break;
				case "JWKFILE":
					SetSecondaryStorageType(18);
					break;
				case "JWKBLOB":
					SetSecondaryStorageType(19);
					break;
				case "SECURITY_KEY":
					SetSecondaryStorageType(20);
					break;
				case "BCFKSFILE":
					SetSecondaryStorageType(21);
					break;
				case "BCFKSBLOB":
					SetSecondaryStorageType(22);
					break;
				case "PKCS11":
					SetSecondaryStorageType(23);
					break;
				case "AUTO":
					SetSecondaryStorageType(99);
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
	public virtual String GetSecondaryContainer()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetContainer();
		return result;
	}
	public virtual void SetSecondaryContainer(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetContainer(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSecondaryName()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetName();
		return result;
	}
	public virtual String GetSecondaryLocation()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetLocation();
		return result;
	}
	public virtual String GetSecondaryOwner()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetOwner();
		return result;
	}
	public virtual String GetSecondaryVersion()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetVersion();
		return result;
	}
	public virtual String GetSecondaryLabel()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetLabel();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetLabel, mirroring SetPrimaryName.
	/// </summary>
	public virtual void SetSecondaryName(String value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetLabel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetSecondaryTimeout()
	{
		int result = ((KeyMaterial)session.GetRecipientCertificate()).GetTimeout();
		return result;
	}
	public virtual void SetSecondaryTimeout(int value)
	{
		try
		{
			((KeyMaterial)session.GetRecipientCertificate()).SetTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetSecondaryDigest()
	{
		String result = ((KeyMaterial)session.GetRecipientCertificate()).GetDigest();
		return result;
	}
	/// <summary>
	/// Reads the session's WorkDirectory, the same field SetKeyPath writes and the constructor
	/// starts as an empty string.
	/// </summary>
	public virtual String GetTempDirectory()
	{
		String result = session.GetWorkDirectory();
		return result;
	}
	/// <summary>
	/// Writes WorkDirectory, so a value set here is what GetTempDirectory returns.
	/// </summary>
	public virtual void SetKeyPath(String value)
	{
		try
		{
			session.SetWorkDirectory(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Retry count passes straight through to the session; the constructor sets no starting value
	/// for it.
	/// </summary>
	public virtual int GetRetryCount()
	{
		int result = session.GetRetryCount();
		return result;
	}
	public virtual void SetRetryCount(int value)
	{
		try
		{
			session.SetRetryCount(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Verbose maps to the session's SecureAuthRequired flag for both reading and writing.
	/// </summary>
	public virtual bool IsVerbose()
	{
		bool result = session.IsSecureAuthRequired();
		return result;
	}
	public virtual void SetVerbose(bool value)
	{
		try
		{
			session.SetSecureAuthRequired(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Reads LocalPassword, which SetProxyHost writes. In the same way GetProxyHost reads SfidCode,
	/// written by SetProxyUser, and GetProxyUser reads LocalSsid, written by SetProxyPassword, so a
	/// getter and the setter sharing its name touch different fields.
	/// </summary>
	public virtual String GetLogPath()
	{
		String result = session.GetLocalPassword();
		return result;
	}
	/// <summary>
	/// Writes LocalPassword, the field GetLogPath reads.
	/// </summary>
	public virtual void SetProxyHost(String value)
	{
		try
		{
			session.SetLocalPassword(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Reads SfidCode, the field SetProxyUser writes.
	/// </summary>
	public virtual String GetProxyHost()
	{
		String result = session.GetSfidCode();
		return result;
	}
	public virtual void SetProxyUser(String value)
	{
		try
		{
			session.SetSfidCode(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Reads LocalSsid, the field SetProxyPassword writes.
	/// </summary>
	public virtual String GetProxyUser()
	{
		String result = session.GetLocalSsid();
		return result;
	}
	public virtual void SetProxyPassword(String value)
	{
		try
		{
			session.SetLocalSsid(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// ProxyEnabled maps to the session's ReceiptSigned flag for both reading and writing.
	/// </summary>
	public virtual bool IsProxyEnabled()
	{
		bool result = session.IsReceiptSigned();
		return result;
	}
	public virtual void SetProxyEnabled(bool value)
	{
		try
		{
			session.SetReceiptSigned(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// AddEntry overloads fill the tertiary certificate slot that every Tertiary accessor reads;
	/// each call installs a new KeyMaterial built from the given arguments.
	/// </summary>
	public virtual void AddEntry()
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(String Config)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Config));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Cloning keeps the stored key independent of the caller's array; null passes through.
	/// </summary>
	public virtual void AddEntry(byte[] Config)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Config != null ? (byte[])Config.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(int Id, String Config, String Source, String Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config, Source, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Five-argument form; the strings pass unchanged in the order KeyMaterial expects.
	/// </summary>
	public virtual void AddEntry(int Id, String Config, String Source, String SourceType, String Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config, Source, SourceType, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(int Id, String Config, String Source, byte[] Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config, Source, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(int Id, byte[] Config, String Source, String Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(int Id, byte[] Config, String Source, String SourceType, String Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, SourceType, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void AddEntry(int Id, byte[] Config, String Source, byte[] Description)
	{
		try
		{
			session.SetTertiaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Check for an empty tertiary slot before calling the Tertiary getters.
	/// </summary>
	public virtual bool IsTertiaryNull()
	{
		try
		{
			return session.GetTertiaryCertificate() == null;
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
	}
	/// <summary>
	/// Tertiary getters read GetTertiaryCertificate with the same cast-and-read pattern and no try
	/// block.
	/// </summary>
	public virtual String GetTertiaryText()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetText();
		return result;
	}
	public virtual byte[] GetTertiaryBytes()
	{
		byte[] result = ((KeyMaterial)session.GetTertiaryCertificate()).GetBytes();
		return result;
	}
	public virtual void SetTertiaryBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Slice variant; ByteConverter.CopyRange produces the stored array from buffer, offset and
	/// length.
	/// </summary>
	public virtual void SetTertiaryBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetTertiaryBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetTertiaryAlias()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetAlias();
		return result;
	}
	public virtual String GetTertiaryPath()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetPath();
		return result;
	}
	public virtual void SetTertiaryPath(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetPath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetTertiaryComment()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetComment();
		return result;
	}
	public virtual String GetTertiarySubject()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetSubject();
		return result;
	}
	public virtual String GetTertiaryIssuer()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetIssuer();
		return result;
	}
	public virtual String GetTertiarySerial()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetSerial();
		return result;
	}
	public virtual String GetTertiaryThumbprint()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetThumbprint();
		return result;
	}
	public virtual bool IsTertiaryExportable()
	{
		bool result = ((KeyMaterial)session.GetTertiaryCertificate()).IsExportable();
		return result;
	}
	public virtual String GetTertiaryUsage()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetUsage();
		return result;
	}
	public virtual String GetTertiaryFormat()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetFormat();
		return result;
	}
	public virtual String GetTertiaryHash()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetHash();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetHash, as the other Alias setters do.
	/// </summary>
	public virtual void SetTertiaryAlias(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetHash(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetTertiaryKeyLength()
	{
		int result = ((KeyMaterial)session.GetTertiaryCertificate()).GetKeyLength();
		return result;
	}
	public virtual String GetTertiaryCurve()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetCurve();
		return result;
	}
	public virtual String GetTertiaryProvider()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetProvider();
		return result;
	}
	public virtual byte[] GetTertiaryRawBytes()
	{
		byte[] result = ((KeyMaterial)session.GetTertiaryCertificate()).GetRawBytes();
		return result;
	}
	public virtual void SetTertiaryRawBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetRawBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetTertiaryRawBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetRawBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetTertiaryRawBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetRawBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetTertiaryDescription()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetDescription();
		return result;
	}
	public virtual void SetTertiaryDescription(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetDescription(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetTertiaryStorageType()
	{
		int result = ((KeyMaterial)session.GetTertiaryCertificate()).GetStorageType();
		return result;
	}
	/// <summary>
	/// Same storage-type table as the other slots, applied to the tertiary certificate; unlisted
	/// codes throw and are wrapped.
	/// </summary>
	public virtual String GetTertiaryStorageTypeName()
	{
		String d;
		try
		{
			int ex = this.GetTertiaryStorageType();
			switch (ex)
			{
				case 0:
					d = "USER";
					break;
				case 1:
					d = "MACHINE";
					break;
				case 2:
					d = "PFXFILE";
					break;
				case 3:
					d = "PFXBLOB";
					break;
				case 4:
					d = "JKSFILE";
					break;
				case 5:
					d = "JKSBLOB";
					break;
				case 6:
					d = "PEMKEY_FILE";
					break;
				case 7:
					d = "PEMKEY_BLOB";
					break;
				case 8:
					d = "PUBLIC_KEY_FILE";
					break;
				case 9:
					d = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					d = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					d = "P7BFILE";
					break;
				case 12:
					d = "P7BBLOB";
					break;
				case 13:
					d = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					d = "PPKFILE";
					break;
				case 15:
					d = "PPKBLOB";
					break;
				case 16:
					d = "XMLFILE";
					break;
				case 17:
					d = "XMLBLOB";
					break;
				case 18:
					d = "JWKFILE";
					break;
				case 19:
					d = "JWKBLOB";
					break;
				case 20:
					d = "SECURITY_KEY";
					break;
				case 21:
					d = "BCFKSFILE";
					break;
				case 22:
					d = "BCFKSBLOB";
					break;
				case 23:
					d = "PKCS11";
					break;
				case 99:
					d = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetTertiaryStorageType(int value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetStorageType(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Upper-cases the name and dispatches to SetTertiaryStorageType(int); null or unknown names
	/// end as ClientException.
	/// </summary>
	public virtual void SetTertiaryStorageType(String value)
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
					SetTertiaryStorageType(0);
					break;
				case "MACHINE":
					SetTertiaryStorageType(1);
					break;
				case "PFXFILE":
					SetTertiaryStorageType(2);
					break;
				case "PFXBLOB":
					SetTertiaryStorageType(3);
					break;
				case "JKSFILE":
					SetTertiaryStorageType(4);
					break;
				case "JKSBLOB":
					SetTertiaryStorageType(5);
					break;
				case "PEMKEY_FILE":
					SetTertiaryStorageType(6);
					break;
				case "PEMKEY_BLOB":
					SetTertiaryStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetTertiaryStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetTertiaryStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetTertiaryStorageType(10);
					break;
				case "P7BFILE":
					SetTertiaryStorageType(11);
					break;
				case "P7BBLOB":
					SetTertiaryStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetTertiaryStorageType(13);
					break;
				case "PPKFILE":
					SetTertiaryStorageType(14);
					break;
				case "PPKBLOB":
					SetTertiaryStorageType(15);
					break;
				case "XMLFILE":
					SetTertiaryStorageType(16);
					break;
				case "XMLBLOB":
					SetTertiaryStorageType(17);
					break;
				case "JWKFILE":
					SetTertiaryStorageType(18);
					break;
				case "JWKBLOB":
					SetTertiaryStorageType(19);
					break;
				case "SECURITY_KEY":
					SetTertiaryStorageType(20);
					break;
				case "BCFKSFILE":
					SetTertiaryStorageType(21);
					break;
				case "BCFKSBLOB":
					SetTertiaryStorageType(22);
					break;
				case "PKCS11":
					SetTertiaryStorageType(23);
					break;
				case "AUTO":
					SetTertiaryStorageType(99);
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
	public virtual String GetTertiaryContainer()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetContainer();
		return result;
	}
	public virtual void SetTertiaryContainer(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetContainer(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetTertiaryName()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetName();
		return result;
	}
	public virtual String GetTertiaryLocation()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetLocation();
		return result;
	}
	public virtual String GetTertiaryOwner()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetOwner();
		return result;
	}
	public virtual String GetTertiaryVersion()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetVersion();
		return result;
	}
	public virtual String GetTertiaryLabel()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetLabel();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetLabel, as the other Name setters do.
	/// </summary>
	public virtual void SetTertiaryName(String value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetLabel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetTertiaryTimeout()
	{
		int result = ((KeyMaterial)session.GetTertiaryCertificate()).GetTimeout();
		return result;
	}
	public virtual void SetTertiaryTimeout(int value)
	{
		try
		{
			((KeyMaterial)session.GetTertiaryCertificate()).SetTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetTertiaryDigest()
	{
		String result = ((KeyMaterial)session.GetTertiaryCertificate()).GetDigest();
		return result;
	}
	/// <summary>
	/// ImportKey overloads fill the quaternary certificate slot that every Quaternary accessor
	/// reads, replacing any KeyMaterial stored there before.
	/// </summary>
	public virtual void ImportKey()
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(String Config)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Config));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(byte[] Config)
	{
		try
		{
			// The array is cloned before it reaches KeyMaterial; null passes through unchanged.
			session.SetQuaternaryCertificate(new KeyMaterial(Config != null ? (byte[])Config.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, String Config, String Source, String Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config, Source, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, String Config, String Source, String SourceType, String Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config, Source, SourceType, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, String Config, String Source, byte[] Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config, Source, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, byte[] Config, String Source, String Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, byte[] Config, String Source, String SourceType, String Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, SourceType, Description));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void ImportKey(int Id, byte[] Config, String Source, byte[] Description)
	{
		try
		{
			session.SetQuaternaryCertificate(new KeyMaterial(Id, Config != null ? (byte[])Config.Clone() : null, Source, Description != null ? (byte[])Description.Clone() : null));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Check for an empty quaternary slot before calling the Quaternary getters.
	/// </summary>
	public virtual bool IsQuaternaryNull()
	{
		try
		{
			return session.GetQuaternaryCertificate() == null;
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
	}
	/// <summary>
	/// Quaternary getters use GetQuaternaryCertificate with the same cast-and-read pattern and no
	/// try block.
	/// </summary>
	public virtual String GetQuaternaryText()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetText();
		return result;
	}
	public virtual byte[] GetQuaternaryBytes()
	{
		byte[] result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetBytes();
		return result;
	}
	public virtual void SetQuaternaryBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetQuaternaryBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetQuaternaryBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetQuaternaryAlias()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetAlias();
		return result;
	}
	public virtual String GetQuaternaryPath()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetPath();
		return result;
	}
	public virtual void SetQuaternaryPath(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetPath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetQuaternaryComment()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetComment();
		return result;
	}
	public virtual String GetQuaternarySubject()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetSubject();
		return result;
	}
	public virtual String GetQuaternaryIssuer()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetIssuer();
		return result;
	}
	public virtual String GetQuaternarySerial()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetSerial();
		return result;
	}
	public virtual String GetQuaternaryThumbprint()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetThumbprint();
		return result;
	}
	public virtual bool IsQuaternaryExportable()
	{
		bool result = ((KeyMaterial)session.GetQuaternaryCertificate()).IsExportable();
		return result;
	}
	public virtual String GetQuaternaryUsage()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetUsage();
		return result;
	}
	public virtual String GetQuaternaryFormat()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetFormat();
		return result;
	}
	public virtual String GetQuaternaryHash()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetHash();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetHash, as the other Alias setters do.
	/// </summary>
	public virtual void SetQuaternaryAlias(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetHash(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetQuaternaryKeyLength()
	{
		int result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetKeyLength();
		return result;
	}
	public virtual String GetQuaternaryCurve()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetCurve();
		return result;
	}
	public virtual String GetQuaternaryProvider()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetProvider();
		return result;
	}
	public virtual byte[] GetQuaternaryRawBytes()
	{
		byte[] result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetRawBytes();
		return result;
	}
	public virtual void SetQuaternaryRawBytes(byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetRawBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetQuaternaryRawBytes(byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetRawBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetQuaternaryRawBytes(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetRawBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetQuaternaryDescription()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetDescription();
		return result;
	}
	public virtual void SetQuaternaryDescription(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetDescription(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetQuaternaryStorageType()
	{
		int result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetStorageType();
		return result;
	}
	/// <summary>
	/// Same storage-type table as the other slots, applied to the quaternary certificate.
	/// </summary>
	public virtual String GetQuaternaryStorageTypeName()
	{
		String d;
		try
		{
			int ex = GetQuaternaryStorageType();
			switch (ex)
			{
				case 0:
					d = "USER";
					break;
				case 1:
					d = "MACHINE";
					break;
				case 2:
					d = "PFXFILE";
					break;
				case 3:
					d = "PFXBLOB";
					break;
				case 4:
					d = "JKSFILE";
					break;
				case 5:
					d = "JKSBLOB";
					break;
				case 6:
					d = "PEMKEY_FILE";
					break;
				case 7:
					d = "PEMKEY_BLOB";
					break;
				case 8:
					d = "PUBLIC_KEY_FILE";
					break;
				case 9:
					d = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					d = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					d = "P7BFILE";
					break;
				case 12:
					d = "P7BBLOB";
					break;
				case 13:
					d = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					d = "PPKFILE";
					break;
				case 15:
					d = "PPKBLOB";
					break;
				case 16:
					d = "XMLFILE";
					break;
				case 17:
					d = "XMLBLOB";
					break;
				case 18:
					d = "JWKFILE";
					break;
				case 19:
					d = "JWKBLOB";
					break;
				case 20:
					d = "SECURITY_KEY";
					break;
				case 21:
					d = "BCFKSFILE";
					break;
				case 22:
					d = "BCFKSBLOB";
					break;
				case 23:
					d = "PKCS11";
					break;
				case 99:
					d = "AUTO";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetQuaternaryStorageType(int value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetStorageType(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Upper-cases the name and dispatches to SetQuaternaryStorageType(int); null or unknown names
	/// end as ClientException.
	/// </summary>
	public virtual void SetQuaternaryStorageType(String value)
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
					SetQuaternaryStorageType(0);
					break;
				case "MACHINE":
					SetQuaternaryStorageType(1);
					break;
				case "PFXFILE":
					SetQuaternaryStorageType(2);
					break;
				case "PFXBLOB":
					SetQuaternaryStorageType(3);
					break;
				case "JKSFILE":
					SetQuaternaryStorageType(4);
					break;
				case "JKSBLOB":
					SetQuaternaryStorageType(5);
					break;
				case "PEMKEY_FILE":
					SetQuaternaryStorageType(6);
					break;
				case "PEMKEY_BLOB":
					SetQuaternaryStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetQuaternaryStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetQuaternaryStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetQuaternaryStorageType(10);
					break;
				case "P7BFILE":
					SetQuaternaryStorageType(11);
					break;
				case "P7BBLOB":
					SetQuaternaryStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetQuaternaryStorageType(13);
					break;
				case "PPKFILE":
					SetQuaternaryStorageType(14);
					break;
				case "PPKBLOB":
					SetQuaternaryStorageType(15);
					break;
				case "XMLFILE":
					SetQuaternaryStorageType(16);
					break;
				case "XMLBLOB":
					SetQuaternaryStorageType(17);
					break;
				case "JWKFILE":
					SetQuaternaryStorageType(18);
					break;
				case "JWKBLOB":
					SetQuaternaryStorageType(19);
					break;
				case "SECURITY_KEY":
					SetQuaternaryStorageType(20);
					break;
				case "BCFKSFILE":
					SetQuaternaryStorageType(21);
					break;
				case "BCFKSBLOB":
					SetQuaternaryStorageType(22);
					break;
				case "PKCS11":
					SetQuaternaryStorageType(23);
					break;
				case "AUTO":
					SetQuaternaryStorageType(99);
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
	public virtual String GetQuaternaryContainer()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetContainer();
		return result;
	}
	public virtual void SetQuaternaryContainer(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetContainer(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetQuaternaryName()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetName();
		return result;
	}
	public virtual String GetQuaternaryLocation()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetLocation();
		return result;
	}
	public virtual String GetQuaternaryOwner()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetOwner();
		return result;
	}
	public virtual String GetQuaternaryVersion()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetVersion();
		return result;
	}
	public virtual String GetQuaternaryLabel()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetLabel();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetLabel, as the other Name setters do.
	/// </summary>
	public virtual void SetQuaternaryName(String value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetLabel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetQuaternaryTimeout()
	{
		int result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetTimeout();
		return result;
	}
	public virtual void SetQuaternaryTimeout(int value)
	{
		try
		{
			((KeyMaterial)session.GetQuaternaryCertificate()).SetTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetQuaternaryDigest()
	{
		String result = ((KeyMaterial)session.GetQuaternaryCertificate()).GetDigest();
		return result;
	}
	/// <summary>
	/// Reads the session timeout the constructor starts at 60.
	/// </summary>
	public virtual int GetConnectTimeout()
	{
		int result = session.GetConnectTimeout();
		return result;
	}
	public virtual void SetConnectTimeout(int value)
	{
		try
		{
			session.SetConnectTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Item accessors index the session's trusted-certificate list by iRow and cast the entry to
	/// KeyMaterial. This class does no bounds check, so an out-of-range iRow is handled only by the
	/// collection GetTrustedCerts returns.
	/// </summary>
	public virtual String GetItemText(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetText();
		return result;
	}
	public virtual byte[] GetItemBytes(int iRow)
	{
		byte[] result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetBytes();
		return result;
	}
	/// <summary>
	/// Decodes the entry's Bytes with TextCodec2 using the session's current code page; unlike the
	/// plain getters this one is wrapped, so an EdiException from reading the code page or decoding
	/// surfaces as ClientException.
	/// </summary>
	public virtual String GetItemDecodedText(int iRow)
	{
		try
		{
			return TextCodec2.Decode(((KeyMaterial)session.GetTrustedCerts()[iRow]).GetBytes(), session.GetCodePage());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Writes a clone of value into the entry at iRow; the list itself is not resized or reordered
	/// here.
	/// </summary>
	public virtual void SetItemBytes(int iRow, byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Slice variant; ByteConverter.CopyRange produces the stored array from buffer, offset and
	/// length.
	/// </summary>
	public virtual void SetItemBytes(int iRow, byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetItemBytes(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemAlias(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetAlias();
		return result;
	}
	public virtual String GetItemPath(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetPath();
		return result;
	}
	public virtual void SetItemPath(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetPath(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemComment(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetComment();
		return result;
	}
	public virtual String GetItemSubject(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetSubject();
		return result;
	}
	public virtual String GetItemIssuer(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetIssuer();
		return result;
	}
	public virtual String GetItemSerial(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetSerial();
		return result;
	}
	public virtual String GetItemThumbprint(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetThumbprint();
		return result;
	}
	public virtual bool IsItemExportable(int iRow)
	{
		bool result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).IsExportable();
		return result;
	}
	public virtual String GetItemUsage(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetUsage();
		return result;
	}
	public virtual String GetItemFormat(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetFormat();
		return result;
	}
	public virtual String GetItemHash(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetHash();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetHash for the entry at iRow, matching the slot Alias setters.
	/// </summary>
	public virtual void SetItemAlias(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetHash(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetItemKeyLength(int iRow)
	{
		int result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetKeyLength();
		return result;
	}
	public virtual String GetItemCurve(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetCurve();
		return result;
	}
	public virtual String GetItemProvider(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetProvider();
		return result;
	}
	public virtual byte[] GetItemRawBytes(int iRow)
	{
		byte[] result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetRawBytes();
		return result;
	}
	/// <summary>
	/// Same decoding as GetItemDecodedText but over RawBytes instead of Bytes.
	/// </summary>
	public virtual String GetItemDecodedRawText(int iRow)
	{
		try
		{
			return TextCodec2.Decode(((KeyMaterial)session.GetTrustedCerts()[iRow]).GetRawBytes(), session.GetCodePage());
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetItemRawBytes(int iRow, byte[] value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetRawBytes(value != null ? (byte[])value.Clone() : null);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetItemRawBytes(int iRow, byte[] buffer, int offset, int length)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetRawBytes(ByteConverter.CopyRange(buffer, offset, length));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetItemRawBytes(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetRawBytes(ByteConverter.ToBytes(value));
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemDescription(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetDescription();
		return result;
	}
	public virtual void SetItemDescription(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetDescription(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// List entries expose only integer storage-type accessors in this class; there are no
	/// name-translation methods for them.
	/// </summary>
	public virtual int GetItemStorageType(int iRow)
	{
		int result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetStorageType();
		return result;
	}
	public virtual void SetItemStorageType(int iRow, int value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetStorageType(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemContainer(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetContainer();
		return result;
	}
	public virtual void SetItemContainer(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetContainer(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemName(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetName();
		return result;
	}
	public virtual String GetItemLocation(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetLocation();
		return result;
	}
	public virtual String GetItemOwner(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetOwner();
		return result;
	}
	public virtual String GetItemVersion(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetVersion();
		return result;
	}
	public virtual String GetItemLabel(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetLabel();
		return result;
	}
	/// <summary>
	/// Writes through KeyMaterial.SetLabel for the entry at iRow.
	/// </summary>
	public virtual void SetItemName(int iRow, String value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetLabel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual int GetItemTimeout(int iRow)
	{
		int result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetTimeout();
		return result;
	}
	public virtual void SetItemTimeout(int iRow, int value)
	{
		try
		{
			((KeyMaterial)session.GetTrustedCerts()[iRow]).SetTimeout(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual String GetItemDigest(int iRow)
	{
		String result = ((KeyMaterial)session.GetTrustedCerts()[iRow]).GetDigest();
		return result;
	}
	/// <summary>
	/// Reads IsSessionOpen, while SetAllowed writes AuthenticationMode, so the pair act on
	/// different session members and a value set may not be what IsAllowed returns.
	/// </summary>
	public virtual bool IsAllowed()
	{
		bool result = session.IsSessionOpen();
		return result;
	}
	/// <summary>
	/// Writes the session's AuthenticationMode flag.
	/// </summary>
	public virtual void SetAllowed(bool value)
	{
		try
		{
			session.SetAuthenticationMode(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Returns the raw code the constructor started at 3.
	/// </summary>
	public virtual int GetProtocolVersion()
	{
		int result = session.GetProtocolVersion();
		return result;
	}
	/// <summary>
	/// Names the protocol code: 0 VER_12, 1 VER_13, 2 VER_14, 3 VER_20; any other code throws
	/// EdiException, wrapped as ClientException.
	/// </summary>
	public virtual String GetProtocolVersionName()
	{
		String d;
		try
		{
			int ex = GetProtocolVersion();
			switch (ex)
			{
				case 0:
					d = "VER_12";
					break;
				case 1:
					d = "VER_13";
					break;
				case 2:
					d = "VER_14";
					break;
				case 3:
					d = "VER_20";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetProtocolVersion(int value)
	{
		try
		{
			session.SetProtocolVersion(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Name-to-code inverse; "ver_14" upper-cases to "VER_14" and writes 2. Null and unknown names
	/// end as ClientException.
	/// </summary>
	public virtual void SetProtocolVersion(String value)
	{
		try
		{
			if (value == null)
			{
				throw new EdiException("The Enum string value can't be null.");
			}
			switch (value.ToUpper())
			{
				case "VER_12":
					SetProtocolVersion(0);
					break;
				case "VER_13":
					SetProtocolVersion(1);
					break;
				case "VER_14":
					SetProtocolVersion(2);
					break;
				case "VER_20":
					SetProtocolVersion(3);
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
	/// Returns the session's formatted date-time, while SetBanner writes the DateFormatter that the
	/// constructor sets to an empty string.
	/// </summary>
	public virtual String GetBanner()
	{
		String result = session.GetFormattedDateTime();
		return result;
	}
	public virtual void SetBanner(String value)
	{
		try
		{
			session.SetDateFormatter(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// The transfer mode is the session's record-format code.
	/// </summary>
	public virtual int GetTransferMode()
	{
		int result = session.GetRecordFormat();
		return result;
	}
	/// <summary>
	/// Names the record format: 0 UNSTRUCTURED, 1 TEXT, 2 FIXED, 3 VARIABLE; other codes throw and
	/// are wrapped.
	/// </summary>
	public virtual String GetTransferModeName()
	{
		String d;
		try
		{
			int ex = GetTransferMode();
			switch (ex)
			{
				case 0:
					d = "UNSTRUCTURED";
					break;
				case 1:
					d = "TEXT";
					break;
				case 2:
					d = "FIXED";
					break;
				case 3:
					d = "VARIABLE";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetTransferMode(int value)
	{
		try
		{
			session.SetRecordFormat(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetTransferMode(String value)
	{
		try
		{
			if (value == null)
			{
				throw new EdiException("The Enum string value can't be null.");
			}
			switch (value.ToUpper())
			{
				case "UNSTRUCTURED":
					SetTransferMode(0);
					break;
				case "TEXT":
					SetTransferMode(1);
					break;
				case "FIXED":
					SetTransferMode(2);
					break;
				case "VARIABLE":
					SetTransferMode(3);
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
	/// The security mode is the session's file security level.
	/// </summary>
	public virtual int GetSecurityMode()
	{
		int result = session.GetFileSecurityLevel();
		return result;
	}
	/// <summary>
	/// Names the level: 0 NONE, 1 ENCRYPTED, 2 SIGNED, 3 ENCRYPTED_AND_SIGNED; other codes throw
	/// and are wrapped as ClientException.
	/// </summary>
	public virtual String GetSecurityModeName()
	{
		String d;
		try
		{
			int ex = this.GetSecurityMode();
			switch (ex)
			{
				case 0:
					d = "NONE";
					break;
				case 1:
					d = "ENCRYPTED";
					break;
				case 2:
					d = "SIGNED";
					break;
				case 3:
					d = "ENCRYPTED_AND_SIGNED";
					break;
				default:
					throw new EdiException("The Enum value '" + ex + "' is invalid.");
			}
		}
		catch (EdiException ex1)
		{
			throw new ClientException(ex1);
		}
		return d;
	}
	public virtual void SetSecurityMode(int value)
	{
		try
		{
			session.SetFileSecurityLevel(value);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void SetSecurityMode(String value)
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
					SetSecurityMode(0);
					break;
				case "ENCRYPTED":
					SetSecurityMode(1);
					break;
				case "SIGNED":
					SetSecurityMode(2);
					break;
				case "ENCRYPTED_AND_SIGNED":
					SetSecurityMode(3);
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
	/// Calls the session's ChangeDirection; the session method named ResetState is reached through
	/// Finish instead.
	/// </summary>
	public virtual void ResetState()
	{
		try
		{
			session.ChangeDirection();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Passes the string to the session's ApplySetting and returns that method's result unchanged.
	/// </summary>
	public virtual String ComputeDigest(String connection_parameters_string)
	{
		try
		{
			String cked_result = session.ApplySetting(connection_parameters_string) ;
			return cked_result;
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Disconnect, Close and Abort each call the session method of the same name and only rewrap
	/// EdiException.
	/// </summary>
	public virtual void Disconnect()
	{
		try
		{
			session.Disconnect();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void Close()
	{
		try
		{
			session.Close();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	public virtual void Abort()
	{
		try
		{
			session.Abort();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Hands the file name and flags to SendFileWithHash unchanged; their meaning is defined by the
	/// session.
	/// </summary>
	public virtual void Execute(String fileName, int flags)
	{
		try
		{
			session.SendFileWithHash(fileName, flags);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Calls ImportTrustedCerts, not the session's Open; the Stop method below is the one that
	/// calls session.Open.
	/// </summary>
	public virtual void Open()
	{
		try
		{
			session.ImportTrustedCerts();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Calls the session's Open method.
	/// </summary>
	public virtual void Stop()
	{
		try
		{
			session.Open();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Runs the session's disconnect sequence.
	/// </summary>
	public virtual void Pause()
	{
		try
		{
			session.RunDisconnectSequence();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Starts the session through StartSession.
	/// </summary>
	public virtual void Resume()
	{
		try
		{
			session.StartSession();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Runs the session's file-send loop through RunFileSendLoop.
	/// </summary>
	public virtual void Cancel()
	{
		try
		{
			session.RunFileSendLoop();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Calls the session's ResetState.
	/// </summary>
	public virtual void Finish()
	{
		try
		{
			session.ResetState();
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Forwards all nine arguments in the same order to QueueOutgoingFile.
	/// </summary>
	public virtual void Transfer(String user, String password, String server, String database, String cachefile, int port, String separator, String folders, String table)
	{
		try
		{
			session.QueueOutgoingFile(user, password, server, database, cachefile, port, separator, folders, table);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Forwards both strings to StartSendingFile.
	/// </summary>
	public virtual void Copy(String query, String parameters)
	{
		try
		{
			session.StartSendingFile(query, parameters);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Hands the stream to the session's SetDownloadStream after a cast to NativeStream. A stream
	/// of another type throws InvalidCastException, which the EdiException catch does not wrap;
	/// null passes the cast.
	/// </summary>
	public virtual void Upload(System.IO.Stream stream)
	{
		try
		{
			session.SetDownloadStream((NativeStream)stream);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Mirror of Upload: the cast stream goes to SetUploadStream, with the same cast rule.
	/// </summary>
	public virtual void Download(System.IO.Stream stream)
	{
		try
		{
			session.SetUploadStream((NativeStream)stream);
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Returns the result of the session's TryValidateSigningCert, with EdiException wrapped.
	/// </summary>
	public virtual bool IsTransferring()
	{
		try
		{
			bool result_value = session.TryValidateSigningCert() ;
			return result_value;
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Returns the result of the session's TryValidateRecipientCert, with EdiException wrapped.
	/// </summary>
	public virtual bool IsReady()
	{
		try
		{
			bool result_value = session.TryValidateRecipientCert() ;
			return result_value;
		}
		catch (EdiException ex)
		{
			throw new ClientException(ex);
		}
	}
	/// <summary>
	/// Relay methods: each passes its arguments unchanged to the listener's matching On method and
	/// does nothing when no listener was given. Arrays go by reference, so values the listener
	/// writes into them are visible to whoever called the Forward method.
	/// </summary>
	public virtual void ForwardEntry(String user, String password, String server, String database, bool[] ishostnameportset, String[] paths, bool[] isproperties, int[] properties, String[] propertyvalues)
	{
		if (listener != null)
		{
			listener.OnEntry(user, password, server, database, ishostnameportset, paths, isproperties, properties, propertyvalues);
		}
	}
	/// <summary>
	/// Progress events are dropped without error when there is no listener.
	/// </summary>
	public virtual void ForwardProgress(String calcid, int progress)
	{
		if (listener != null)
		{
			listener.OnProgress(calcid, progress);
		}
	}
	/// <summary>
	/// The details array reaches the listener as the same instance the caller passed.
	/// </summary>
	public virtual void ForwardTransfer(String virtualFile, String destination, String originator, String dateTime, String userData, int recordFormat, String description, String[] details, String status, int code)
	{
		if (listener != null)
		{
			listener.OnTransfer(virtualFile, destination, originator, dateTime, userData, recordFormat, description, details, status, code);
		}
	}
	/// <summary>
	/// The accept array is the same instance the caller holds, so an element the listener sets is
	/// what the caller reads after this returns; with no listener the array is left as it was.
	/// </summary>
	public virtual void ForwardFileEvent(int direction, String virtualFile, String destination, String originator, String dateTime, String userData, int recordFormat, String description, long size, String fileName, bool[] accept)
	{
		if (listener != null)
		{
			listener.OnFileEvent(direction, virtualFile, destination, originator, dateTime, userData, recordFormat, description, size, fileName, accept);
		}
	}
	/// <summary>
	/// Message events are relayed only when a listener is present.
	/// </summary>
	public virtual void ForwardMessage(int media_type, String path)
	{
		if (listener != null)
		{
			listener.OnMessage(media_type, path);
		}
	}
	public virtual void ForwardStatus(int cloverinfo, String fopinfo, String fileurl)
	{
		if (listener != null)
		{
			listener.OnStatus(cloverinfo, fopinfo, fileurl);
		}
	}
	/// <summary>
	/// The data array is passed without a copy, unlike the byte[] setters elsewhere in this class.
	/// </summary>
	public virtual void ForwardData(int media_type, byte[] file_data, int cloverinfo, String content_type)
	{
		if (listener != null)
		{
			listener.OnData(media_type, file_data, cloverinfo, content_type);
		}
	}
	/// <summary>
	/// store works like accept in ForwardFileEvent: the listener writes into the caller's own
	/// array.
	/// </summary>
	public virtual void ForwardRecord(byte[] file_data, String fname, String content_type, String file_encoding, bool[] store)
	{
		if (listener != null)
		{
			listener.OnRecord(file_data, fname, content_type, file_encoding, store);
		}
	}
	/// <summary>
	/// Notice events carry only the URL string and are relayed only when a listener is present.
	/// </summary>
	public virtual void ForwardNotice(String fileurl)
	{
		if (listener != null)
		{
			listener.OnNotice(fileurl);
		}
	}
	/// <summary>
	/// The captures array reaches the listener as the caller's own instance.
	/// </summary>
	public virtual void ForwardChoice(int mode, String[] captures, String port, String user, String password, String server)
	{
		if (listener != null)
		{
			listener.OnChoice(mode, captures, port, user, password, server);
		}
	}
	/// <summary>
	/// Packet data is passed without a copy, together with the size value the caller supplied.
	/// </summary>
	public virtual void ForwardPacket(int fid, String feedid, String item, String url, String query, String client_version, long size, byte[] file_data)
	{
		if (listener != null)
		{
			listener.OnPacket(fid, feedid, item, url, query, client_version, size, file_data);
		}
	}
}
}
