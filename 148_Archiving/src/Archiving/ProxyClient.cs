/*
 * Wraps one MllpClient and exposes its settings through paired getter and setter methods. Setters
 * and actions turn an EdiException into a ClientException, while most plain getters let it pass
 * unwrapped. Proxy values go through the object Uy() returns. Three parallel groups of
 * key-material accessors go through pu(), UJ() and UM(), and each of these is fetched again on
 * every call. Integer codes for proxy type, store type and protocol version are mapped to and from
 * upper-case names by switch tables built on the private constants. Calls in the forwarding region
 * go unchanged to the ProxySettings owner given at construction, or are dropped when there is
 * none.
 */
using System;
using System.IO;

namespace Archiving
{
	#region class ProxyClient
	/// <summary>
	/// Implements ISecureClient and IDisposable on top of ProxyBase. All per-instance state lives
	/// in the two fields further down, and no member locks or synchronizes access to them.
	/// </summary>
	internal class ProxyClient : ProxyBase, ISecureClient, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Chains to the owner constructor with null, so every forwarding method at the end of the
		/// class does nothing for instances built this way.
		/// </summary>
		public ProxyClient() : this(null)
		{
		}

		/// <summary>
		/// Passes a null enclosing object, which the main constructor replaces with this instance.
		/// </summary>
		public ProxyClient(ProxySettings owner) : this(owner, null)
		{
		}

		/// <summary>
		/// The owner is stored before the try, so it is kept even when building the native object
		/// fails. The MllpClient receives this instance as its first argument, and as its second
		/// either enclosingObject or, when that is null, this instance again.
		/// </summary>
		public ProxyClient(ProxySettings owner, object enclosingObject)
		{
			m_owner = owner;
			// An EdiException from the MllpClient constructor or from any default below is caught
			// and dropped, so construction itself never fails with it. If MllpClient's constructor
			// threw, m_nativeObject stays null. If a later default threw, the defaults after it
			// are not applied.
			try
			{
				m_nativeObject = new MllpClient(this, (enclosingObject == null) ? this : enclosingObject);
				// These five calls hit the same native methods that Logging(bool),
				// ConnectMode(int), Caption(string), WindowSize(int) and Timeout(int) use. A fresh
				// client therefore behaves as if those setters had been called with the values
				// shown, for example Timeout(60).
				m_nativeObject.dWh(false);
				m_nativeObject.ddz(0);
				m_nativeObject.dWm("");
				m_nativeObject.wt(0);
				m_nativeObject.ddE(60);
			}
			catch (EdiException)
			{
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Integer codes accepted by ProxyType(int). Socks4A is 10, not 4, so the codes are not a
		/// dense range, and both name switches list each code explicitly.
		/// </summary>
		private const int ProxyTypeNone = 0;
		private const int ProxyTypeTunnel = 1;
		private const int ProxyTypeSocks4 = 2;
		private const int ProxyTypeSocks5 = 3;
		private const int ProxyTypeSocks4A = 10;

		/// <summary>
		/// Store-type codes shared by the Key, Certificate and Alternate groups. Codes 0 through 23
		/// are contiguous, and Auto sits apart at 99. A code must appear in each name getter and
		/// string setter to be reachable by name.
		/// </summary>
		private const int StoreTypeUser = 0;
		private const int StoreTypeMachine = 1;
		private const int StoreTypePfxFile = 2;
		private const int StoreTypePfxBlob = 3;
		private const int StoreTypeJksFile = 4;
		private const int StoreTypeJksBlob = 5;
		private const int StoreTypePemKeyFile = 6;
		private const int StoreTypePemKeyBlob = 7;
		private const int StoreTypePublicKeyFile = 8;
		private const int StoreTypePublicKeyBlob = 9;
		private const int StoreTypeSshPublicKeyBlob = 10;
		private const int StoreTypeP7bFile = 11;
		private const int StoreTypeP7bBlob = 12;
		private const int StoreTypeSshPublicKeyFile = 13;
		private const int StoreTypePpkFile = 14;
		private const int StoreTypePpkBlob = 15;
		private const int StoreTypeXmlFile = 16;
		private const int StoreTypeXmlBlob = 17;
		private const int StoreTypeJwkFile = 18;
		private const int StoreTypeJwkBlob = 19;
		private const int StoreTypeSecurityKey = 20;
		private const int StoreTypeBcfksFile = 21;
		private const int StoreTypeBcfksBlob = 22;
		private const int StoreTypePkcs11 = 23;
		private const int StoreTypeAuto = 99;

		/// <summary>
		/// Only codes 1 and 2 have names. Version(int) forwards any other integer unchecked, but
		/// VersionName rejects it.
		/// </summary>
		private const int ProtocolVersion1 = 1;
		private const int ProtocolVersion2 = 2;

		#endregion

		#region Member Fields

		/// <summary>
		/// The wrapped native client. It is null after Dispose, and also when its constructor threw
		/// EdiException, so every member that dereferences it needs a live, undisposed instance.
		/// </summary>
		private MllpClient m_nativeObject = null;

		/// <summary>
		/// Receiver for the forwarding methods. It may be null, in which case those methods do
		/// nothing.
		/// </summary>
		private ProxySettings m_owner = null;

		#endregion

		#region IDisposable Methods

		/// <summary>
		/// Disposes the native client and nulls the field, so a second Dispose call does nothing.
		/// The owner is left in place, so the forwarding methods still work afterwards, while
		/// members that touch m_nativeObject fail with a null reference.
		/// </summary>
		public void Dispose()
		{
			if (m_nativeObject != null)
			{
				m_nativeObject.Dispose();
				m_nativeObject = null;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns po() directly. There is no try/catch here, so an EdiException from it reaches
		/// the caller unwrapped.
		/// </summary>
		public virtual bool IsOpen()
		{
			bool returnValue = m_nativeObject.po();
			return returnValue;
		}
		/// <summary>
		/// Hands the flag straight to dWd. Any EdiException is rethrown as a ClientException built
		/// from it.
		/// </summary>
		public virtual void Persistent(bool pOpenV1Connection)
		{
			try
			{
				m_nativeObject.dWd(pOpenV1Connection);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Builds a new ResetRequest on every call and passes it to wR; this class keeps no earlier
		/// request.
		/// </summary>
		public virtual void Start()
		{
			try
			{
				m_nativeObject.wR(new ResetRequest());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns true when Uy() yields null. The proxy accessors below dereference Uy() without a
		/// check, so in that case they throw NullReferenceException.
		/// </summary>
		public virtual bool HasNoSettings()
		{
			try
			{
				// The null test is inside the try, so an EdiException raised by Uy() itself is
				// wrapped as ClientException.
				return m_nativeObject.Uy() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads through Uy() with no try/catch. A null Uy() gives a NullReferenceException, and an
		/// EdiException passes through unwrapped.
		/// </summary>
		public virtual bool KeepAlive()
		{
			bool returnValue = m_nativeObject.Uy().M();
			return returnValue;
		}
		/// <summary>
		/// Dereferences Uy() the same way the getter does. An EdiException here becomes
		/// ClientException, but a null Uy() still surfaces as NullReferenceException because only
		/// EdiException is caught.
		/// </summary>
		public virtual void KeepAlive(bool pEnabled)
		{
			try
			{
				m_nativeObject.Uy().D(pEnabled);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the raw integer code. ProxyTypeName gives the text form and rejects any code
		/// outside the five constants above.
		/// </summary>
		public virtual int ProxyType()
		{
			int returnValue = m_nativeObject.Uy().K();
			return returnValue;
		}
		/// <summary>
		/// Maps the current code to its name, for example 3 gives SOCKS5 and 10 gives SOCKS4A. Any
		/// other code, such as 4, throws EdiException in the default branch, and the catch below
		/// turns it into ClientException.
		/// </summary>
		public virtual string ProxyTypeName()
		{
			int int_val;
			string return_val;
			try
			{
				// The getter call sits inside the try, so an EdiException raised while reading the
				// code is wrapped too, unlike a direct ProxyType() call.
				int_val = this.ProxyType();
				switch (int_val)
				{
					case ProxyTypeNone:
						return_val = "NONE";
						break;
					case ProxyTypeTunnel:
						return_val = "TUNNEL";
						break;
					case ProxyTypeSocks4:
						return_val = "SOCKS4";
						break;
					case ProxyTypeSocks5:
						return_val = "SOCKS5";
						break;
					case ProxyTypeSocks4A:
						return_val = "SOCKS4A";
						break;
					default:
						throw new EdiException("The Enum value '" + int_val + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return return_val;
		}
		/// <summary>
		/// Passes the code through without checking it. Only the string overload limits input to
		/// the five known names.
		/// </summary>
		public virtual void ProxyType(int pType)
		{
			try
			{
				m_nativeObject.Uy().K(pType);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The explicit null check comes first because ToUpper on null would throw
		/// NullReferenceException, which the EdiException catch would not turn into
		/// ClientException.
		/// </summary>
		public virtual void ProxyType(string pTypeString)
		{
			try
			{
				if (pTypeString == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				// Matching ignores case because the input is upper-cased first, using the current
				// culture. For example, "socks4a" becomes SOCKS4A and calls ProxyType(10) through
				// the virtual setter, so a subclass override also sees it.
				switch (pTypeString.ToUpper())
				{
					case "NONE":
						this.ProxyType(ProxyTypeNone);
						break;
					case "TUNNEL":
						this.ProxyType(ProxyTypeTunnel);
						break;
					case "SOCKS4":
						this.ProxyType(ProxyTypeSocks4);
						break;
					case "SOCKS5":
						this.ProxyType(ProxyTypeSocks5);
						break;
					case "SOCKS4A":
						this.ProxyType(ProxyTypeSocks4A);
						break;
					// An unknown name lands here, and the message quotes the caller's original
					// text rather than the upper-cased form.
					default:
						throw new EdiException("The Enum string value '" + pTypeString + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This getter and the user, port and password getters below follow one pattern. Each calls
		/// Uy() anew, reads one value, and does not wrap EdiException.
		/// </summary>
		public virtual string ProxyHost()
		{
			string returnValue = m_nativeObject.Uy().f();
			return returnValue;
		}
		/// <summary>
		/// The setters in this group do no validation of their own. Host, user, port and password
		/// reach Uy() as given, and only EdiException is converted to ClientException.
		/// </summary>
		public virtual void ProxyHost(string pHost)
		{
			try
			{
				m_nativeObject.Uy().n(pHost);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string ProxyUser()
		{
			string returnValue = m_nativeObject.Uy().L();
			return returnValue;
		}
		public virtual void ProxyUser(string pUser)
		{
			try
			{
				m_nativeObject.Uy().G(pUser);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int ProxyPort()
		{
			int returnValue = m_nativeObject.Uy().t();
			return returnValue;
		}
		/// <summary>
		/// The port is forwarded without a range check, so a value such as 0 or 70000 is left for
		/// the native side to accept or reject.
		/// </summary>
		public virtual void ProxyPort(int pPort)
		{
			try
			{
				m_nativeObject.Uy().c(pPort);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string ProxyPassword()
		{
			string returnValue = m_nativeObject.Uy().b();
			return returnValue;
		}
		/// <summary>
		/// The password string is forwarded as given, and this class keeps no field holding it.
		/// </summary>
		public virtual void ProxyPassword(string pPassword)
		{
			try
			{
				m_nativeObject.Uy().I(pPassword);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the array GetInputData yields without cloning it, unlike the byte[] key setters
		/// below, which clone their input.
		/// </summary>
		public virtual byte[] Payload()
		{
			byte[] returnValue = m_nativeObject.GetInputData();
			return returnValue;
		}
		/// <summary>
		/// Passes the caller's array itself rather than a clone, so later changes the caller makes
		/// to it are not isolated from the native object.
		/// </summary>
		public virtual void Payload(byte[] data)
		{
			try
			{
				m_nativeObject.SetInputData(data);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The slice passed on is whatever ByteConverter.BQ builds from data, pos and count. This
		/// method checks no bounds before that call.
		/// </summary>
		public virtual void Payload(byte[] data, int pos, int count)
		{
			try
			{
				// A failure inside BQ is wrapped here only if it is an EdiException; any other
				// exception type escapes as is.
				m_nativeObject.SetInputData(ByteConverter.BQ(data, pos, count));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Converts the text with TextCodec2.V, passing the native ov() result as its second
		/// argument, then stores the resulting bytes. This writes the same SetInputData slot as the
		/// Payload(byte[]) overloads, so whichever call runs last wins.
		/// </summary>
		public virtual void PayloadText(string text)
		{
			try
			{
				m_nativeObject.SetInputData(TextCodec2.V(text, m_nativeObject.ov()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string PayloadText()
		{
			string returnValue = m_nativeObject.GetInputFilePath();
			return returnValue;
		}
		/// <summary>
		/// Writes through SetInputFilePath, the same native slot that the parameterless
		/// PayloadText() reads through GetInputFilePath.
		/// </summary>
		public virtual void Alias(string pResponseString)
		{
			try
			{
				m_nativeObject.SetInputFilePath(pResponseString);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool Logging()
		{
			bool returnValue = m_nativeObject.pz();
			return returnValue;
		}
		public virtual void Logging(bool pAllowHTTP2)
		{
			try
			{
				m_nativeObject.dWh(pAllowHTTP2);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string Domain()
		{
			string returnValue = m_nativeObject.pY();
			return returnValue;
		}
		public virtual void Domain(string value)
		{
			try
			{
				m_nativeObject.ddv(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read-only here; this class has no RetryCount(int) overload.
		/// </summary>
		public virtual int RetryCount()
		{
			int returnValue = m_nativeObject.pa();
			return returnValue;
		}
		/// <summary>
		/// Write-only here; this class has no ConnectMode() getter. The constructor has already
		/// called ddz with 0.
		/// </summary>
		public virtual void ConnectMode(int value)
		{
			try
			{
				m_nativeObject.ddz(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Token and Fingerprint read the native output side (GetOutputData, GetOutputFile), while
		/// Payload, PayloadText(string) and Alias write the input side.
		/// </summary>
		public virtual byte[] Token()
		{
			byte[] returnValue = m_nativeObject.GetOutputData();
			return returnValue;
		}
		public virtual string Fingerprint()
		{
			string returnValue = m_nativeObject.GetOutputFile();
			return returnValue;
		}
		/// <summary>
		/// Writes through SetOutputFile, which Fingerprint() reads back through GetOutputFile.
		/// </summary>
		public virtual void Fingerprint(string value)
		{
			try
			{
				m_nativeObject.SetOutputFile(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string Caption()
		{
			string returnValue = m_nativeObject.pF();
			return returnValue;
		}
		public virtual void Caption(string pServerCookies)
		{
			try
			{
				m_nativeObject.dWm(pServerCookies);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int WindowSize()
		{
			int returnValue = m_nativeObject.Un();
			return returnValue;
		}
		public virtual void WindowSize(int value)
		{
			try
			{
				m_nativeObject.wt(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Installs a freshly built KeyMaterial with no constructor arguments through ddY, rather
		/// than passing null.
		/// </summary>
		public virtual void ClearKey()
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each SetKey and SetKeyEntry overload builds one new KeyMaterial from its arguments and
		/// hands it to ddY in a single step. The overloads differ only in which KeyMaterial
		/// constructor they pick.
		/// </summary>
		public virtual void SetKey(string pFile)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pFile));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// A non-null blob is cloned before the KeyMaterial is built, so later changes to the
		/// caller's array don't reach the copy passed on. A null blob is passed on as null.
		/// </summary>
		public virtual void SetKey(byte[] pBlob)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial((byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// pType takes one of the StoreType codes above, for example StoreTypePfxFile (2) together
		/// with a file path, password and subject. Nothing here checks that pType fits the other
		/// arguments.
		/// </summary>
		public virtual void SetKeyEntry(int pType, string pFile, string pPassword, string pSubject)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, pFile, pPassword, pSubject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same as the file-based SetKeyEntry, plus a hash-algorithm name passed as the fifth
		/// KeyMaterial argument.
		/// </summary>
		public virtual void SetKeyEntryProtected(int pType, string pFile, string pPassword, string pSubject, string pHashAlgorithm)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, pFile, pPassword, pSubject, pHashAlgorithm));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones only the blob. The path and password strings go through as given.
		/// </summary>
		public virtual void SetKeyEntry(int pType, string pFile, string pPassword, byte[] pBlob)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, pFile, pPassword, (byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Store bytes are cloned the same way as blobs, so the caller may reuse or overwrite
		/// pStore after the call returns.
		/// </summary>
		public virtual void SetKeyEntry(int pType, byte[] pStore, string pPassword, string pSubject)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, pSubject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetKeyEntryProtected(int pType, byte[] pStore, string pPassword, string pSubject, string pHashAlgorithm)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, pSubject, pHashAlgorithm));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned independently, and either may be null.
		/// </summary>
		public virtual void SetKeyEntry(int pType, byte[] pStore, string pPassword, byte[] pBlob)
		{
			try
			{
				m_nativeObject.ddY(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, (byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasKey()
		{
			try
			{
				return m_nativeObject.pu() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each Key* getter fetches pu() again and reads one value from it, with no null check and
		/// no try/catch. A null pu() therefore raises NullReferenceException, and native errors
		/// pass through unwrapped.
		/// </summary>
		public virtual string KeyName()
		{
			string returnValue = m_nativeObject.pu().dWW();
			return returnValue;
		}
		public virtual byte[] KeyBytes()
		{
			byte[] returnValue = m_nativeObject.pu().ddu();
			return returnValue;
		}
		/// <summary>
		/// The byte[] setters clone their input before calling K. The (data, pos, count) and string
		/// overloads pass ByteConverter's result instead.
		/// </summary>
		public virtual void KeyBytes(byte[] x509CertificateData)
		{
			try
			{
				m_nativeObject.pu().K((byte[])(x509CertificateData == null ? null : x509CertificateData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void KeyBytes(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.pu().K(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The text goes through ByteConverter.sQ before K. Nothing in this method checks the
		/// string for null.
		/// </summary>
		public virtual void KeyBytes(string pText)
		{
			try
			{
				m_nativeObject.pu().K(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string KeyLocation()
		{
			string returnValue = m_nativeObject.pu().dWi();
			return returnValue;
		}
		public virtual string KeySource()
		{
			string returnValue = m_nativeObject.pu().dWm();
			return returnValue;
		}
		public virtual void KeySource(string pPath)
		{
			try
			{
				m_nativeObject.pu().y(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string KeyComment()
		{
			string returnValue = m_nativeObject.pu().dih();
			return returnValue;
		}
		public virtual string KeySubject()
		{
			string returnValue = m_nativeObject.pu().dik();
			return returnValue;
		}
		public virtual string KeyIssuer()
		{
			string returnValue = m_nativeObject.pu().diR();
			return returnValue;
		}
		public virtual string KeyThumbprint()
		{
			string returnValue = m_nativeObject.pu().dWR();
			return returnValue;
		}
		public virtual string KeySerial()
		{
			string returnValue = m_nativeObject.pu().dWB();
			return returnValue;
		}
		public virtual bool KeyExportable()
		{
			bool returnValue = m_nativeObject.pu().dWS();
			return returnValue;
		}
		public virtual string KeyAlgorithm()
		{
			string returnValue = m_nativeObject.pu().dWl();
			return returnValue;
		}
		public virtual string KeyUsage()
		{
			string returnValue = m_nativeObject.pu().dWN();
			return returnValue;
		}
		public virtual string KeyFriendlyName()
		{
			string returnValue = m_nativeObject.pu().dWx();
			return returnValue;
		}
		public virtual void KeyFriendlyName(string pPassword)
		{
			try
			{
				m_nativeObject.pu().j(pPassword);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int KeySize()
		{
			int returnValue = m_nativeObject.pu().dWY();
			return returnValue;
		}
		public virtual string KeyHash()
		{
			string returnValue = m_nativeObject.pu().dWa();
			return returnValue;
		}
		public virtual string KeyOwner()
		{
			string returnValue = m_nativeObject.pu().dWF();
			return returnValue;
		}
		/// <summary>
		/// KeyMaterial() and its setters read and write through ddS and H on pu(), a separate pair
		/// from the ddu/K pair that KeyBytes uses.
		/// </summary>
		public virtual byte[] KeyMaterial()
		{
			byte[] returnValue = m_nativeObject.pu().ddS();
			return returnValue;
		}
		/// <summary>
		/// Clones non-null input, as KeyBytes(byte[]) does, and passes null on unchanged.
		/// </summary>
		public virtual void KeyMaterial(byte[] keyData)
		{
			try
			{
				m_nativeObject.pu().H((byte[])(keyData == null ? null : keyData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void KeyMaterial(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.pu().H(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void KeyMaterial(string pText)
		{
			try
			{
				m_nativeObject.pu().H(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string KeyDescription()
		{
			string returnValue = m_nativeObject.pu().ddB();
			return returnValue;
		}
		public virtual void KeyDescription(string pPath)
		{
			try
			{
				m_nativeObject.pu().X(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the raw code; KeyStoreTypeName turns it into text.
		/// </summary>
		public virtual int KeyStoreType()
		{
			int returnValue = m_nativeObject.pu().ddN();
			return returnValue;
		}
		/// <summary>
		/// Looks up the name for one of the 25 store-type constants. For example, 6 gives
		/// PEMKEY_FILE and 99 gives AUTO, while 24 or 98 fall to the default branch and surface as
		/// ClientException.
		/// </summary>
		public virtual string KeyStoreTypeName()
		{
			int int_val;
			string return_val;
			try
			{
				int_val = this.KeyStoreType();
				switch (int_val)
				{
					case StoreTypeUser:
						return_val = "USER";
						break;
					case StoreTypeMachine:
						return_val = "MACHINE";
						break;
					case StoreTypePfxFile:
						return_val = "PFXFILE";
						break;
					case StoreTypePfxBlob:
						return_val = "PFXBLOB";
						break;
					case StoreTypeJksFile:
						return_val = "JKSFILE";
						break;
					case StoreTypeJksBlob:
						return_val = "JKSBLOB";
						break;
					case StoreTypePemKeyFile:
						return_val = "PEMKEY_FILE";
						break;
					case StoreTypePemKeyBlob:
						return_val = "PEMKEY_BLOB";
						break;
					case StoreTypePublicKeyFile:
						return_val = "PUBLIC_KEY_FILE";
						break;
					case StoreTypePublicKeyBlob:
						return_val = "PUBLIC_KEY_BLOB";
						break;
					case StoreTypeSshPublicKeyBlob:
						return_val = "SSHPUBLIC_KEY_BLOB";
						break;
					case StoreTypeP7bFile:
						return_val = "P7BFILE";
						break;
					case StoreTypeP7bBlob:
						return_val = "P7BBLOB";
						break;
					case StoreTypeSshPublicKeyFile:
						return_val = "SSHPUBLIC_KEY_FILE";
						break;
					case StoreTypePpkFile:
						return_val = "PPKFILE";
						break;
					case StoreTypePpkBlob:
						return_val = "PPKBLOB";
						break;
					case StoreTypeXmlFile:
						return_val = "XMLFILE";
						break;
					case StoreTypeXmlBlob:
						return_val = "XMLBLOB";
						break;
					case StoreTypeJwkFile:
						return_val = "JWKFILE";
						break;
					case StoreTypeJwkBlob:
						return_val = "JWKBLOB";
						break;
					case StoreTypeSecurityKey:
						return_val = "SECURITY_KEY";
						break;
					case StoreTypeBcfksFile:
						return_val = "BCFKSFILE";
						break;
					case StoreTypeBcfksBlob:
						return_val = "BCFKSBLOB";
						break;
					case StoreTypePkcs11:
						return_val = "PKCS11";
						break;
					case StoreTypeAuto:
						return_val = "AUTO";
						break;
					default:
						// The message keeps the numeric code, for example "The Enum value '24' is
						// invalid.", before the catch below wraps it.
						throw new EdiException("The Enum value '" + int_val + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return return_val;
		}
		/// <summary>
		/// There is no range check. Any int, including one with no name such as 24, is passed to n
		/// unchanged.
		/// </summary>
		public virtual void KeyStoreType(int pType)
		{
			try
			{
				m_nativeObject.pu().n(pType);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Inverse of KeyStoreTypeName: the upper-cased name picks the constant, so "pfxblob" sets
		/// 3. Underscores must match exactly, so PEMKEY_FILE is accepted but PEMKEYFILE is not.
		/// </summary>
		public virtual void KeyStoreType(string pTypeString)
		{
			try
			{
				if (pTypeString == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				// ToUpper follows the current culture, and the null check above runs first so that
				// this call cannot hit null.
				switch (pTypeString.ToUpper())
				{
					case "USER":
						KeyStoreType(StoreTypeUser);
						break;
					case "MACHINE":
						KeyStoreType(StoreTypeMachine);
						break;
					case "PFXFILE":
						KeyStoreType(StoreTypePfxFile);
						break;
					case "PFXBLOB":
						KeyStoreType(StoreTypePfxBlob);
						break;
					case "JKSFILE":
						KeyStoreType(StoreTypeJksFile);
						break;
					case "JKSBLOB":
						KeyStoreType(StoreTypeJksBlob);
						break;
					case "PEMKEY_FILE":
						KeyStoreType(StoreTypePemKeyFile);
						break;
					case "PEMKEY_BLOB":
						KeyStoreType(StoreTypePemKeyBlob);
						break;
					case "PUBLIC_KEY_FILE":
						KeyStoreType(StoreTypePublicKeyFile);
						break;
					case "PUBLIC_KEY_BLOB":
						KeyStoreType(StoreTypePublicKeyBlob);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						KeyStoreType(StoreTypeSshPublicKeyBlob);
						break;
					case "P7BFILE":
						KeyStoreType(StoreTypeP7bFile);
						break;
					case "P7BBLOB":
						KeyStoreType(StoreTypeP7bBlob);
						break;
					case "SSHPUBLIC_KEY_FILE":
						KeyStoreType(StoreTypeSshPublicKeyFile);
						break;
					case "PPKFILE":
						KeyStoreType(StoreTypePpkFile);
						break;
					case "PPKBLOB":
						KeyStoreType(StoreTypePpkBlob);
						break;
					case "XMLFILE":
						KeyStoreType(StoreTypeXmlFile);
						break;
					case "XMLBLOB":
						KeyStoreType(StoreTypeXmlBlob);
						break;
					case "JWKFILE":
						KeyStoreType(StoreTypeJwkFile);
						break;
					case "JWKBLOB":
						KeyStoreType(StoreTypeJwkBlob);
						break;
					case "SECURITY_KEY":
						KeyStoreType(StoreTypeSecurityKey);
						break;
					case "BCFKSFILE":
						KeyStoreType(StoreTypeBcfksFile);
						break;
					case "BCFKSBLOB":
						KeyStoreType(StoreTypeBcfksBlob);
						break;
					case "PKCS11":
						KeyStoreType(StoreTypePkcs11);
						break;
					case "AUTO":
						KeyStoreType(StoreTypeAuto);
						break;
					default:
						throw new EdiException("The Enum string value '" + pTypeString + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string KeyStorePath()
		{
			string returnValue = m_nativeObject.pu().dWh();
			return returnValue;
		}
		public virtual void KeyStorePath(string pCertificate)
		{
			try
			{
				m_nativeObject.pu().U(pCertificate);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// This class has no setter for this value, nor for the alias, source, subject and label
		/// getters nearby; they can only be read through pu().
		/// </summary>
		public virtual string KeyStorePassword()
		{
			string returnValue = m_nativeObject.pu().dda();
			return returnValue;
		}
		public virtual string KeyStoreAlias()
		{
			string returnValue = m_nativeObject.pu().dWo();
			return returnValue;
		}
		public virtual string KeyStoreSource()
		{
			string returnValue = m_nativeObject.pu().dWp();
			return returnValue;
		}
		public virtual string KeyStoreSubject()
		{
			string returnValue = m_nativeObject.pu().dWv();
			return returnValue;
		}
		public virtual string KeyStoreOwner()
		{
			string returnValue = m_nativeObject.pu().dWz();
			return returnValue;
		}
		public virtual void KeyStoreOwner(string value)
		{
			try
			{
				m_nativeObject.pu().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The options are a plain int that this class never interprets. The getter reads dim and
		/// the setter writes nV.
		/// </summary>
		public virtual int KeyStoreOptions()
		{
			int returnValue = m_nativeObject.pu().dim();
			return returnValue;
		}
		public virtual void KeyStoreOptions(int value)
		{
			try
			{
				m_nativeObject.pu().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string KeyStoreLabel()
		{
			string returnValue = m_nativeObject.pu().did();
			return returnValue;
		}
		/// <summary>
		/// Works like ClearKey, but writes through sQ instead of ddY. Reads for this group go
		/// through UJ().
		/// </summary>
		public virtual void ClearCertificate()
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The Certificate overloads mirror the SetKey ones argument for argument. They build the
		/// same KeyMaterial shapes and clone arrays the same way, but pass the result to sQ.
		/// </summary>
		public virtual void SetCertificate(string pFile)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pFile));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificate(byte[] pBlob)
		{
			try
			{
				// A non-null blob is cloned before use, and null passes through as null.
				m_nativeObject.sQ(new KeyMaterial((byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntry(int pType, string pFile, string pPassword, string pSubject)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, pFile, pPassword, pSubject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntryProtected(int pType, string pFile, string pPassword, string pSubject, string pHashAlgorithm)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, pFile, pPassword, pSubject, pHashAlgorithm));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntry(int pType, string pFile, string pPassword, byte[] pBlob)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, pFile, pPassword, (byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntry(int pType, byte[] pStore, string pPassword, string pSubject)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, pSubject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntryProtected(int pType, byte[] pStore, string pPassword, string pSubject, string pHashAlgorithm)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, pSubject, pHashAlgorithm));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateEntry(int pType, byte[] pStore, string pPassword, byte[] pBlob)
		{
			try
			{
				m_nativeObject.sQ(new KeyMaterial(pType, (byte[])(pStore == null ? null : pStore.Clone()), pPassword, (byte[])(pBlob == null ? null : pBlob.Clone())));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasCertificate()
		{
			try
			{
				return m_nativeObject.UJ() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The Certificate getters repeat the Key getter pattern on UJ(): a fresh UJ() call each
		/// time, no null check, and no exception wrapping.
		/// </summary>
		public virtual string CertificateName()
		{
			string returnValue = m_nativeObject.UJ().dWW();
			return returnValue;
		}
		public virtual byte[] CertificateBytes()
		{
			byte[] returnValue = m_nativeObject.UJ().ddu();
			return returnValue;
		}
		/// <summary>
		/// Clones non-null certificate bytes before calling K on UJ(), matching KeyBytes(byte[]).
		/// </summary>
		public virtual void CertificateBytes(byte[] x509CertificateData)
		{
			try
			{
				m_nativeObject.UJ().K((byte[])(x509CertificateData == null ? null : x509CertificateData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CertificateBytes(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.UJ().K(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CertificateBytes(string pText)
		{
			try
			{
				m_nativeObject.UJ().K(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateLocation()
		{
			string returnValue = m_nativeObject.UJ().dWi();
			return returnValue;
		}
		public virtual string CertificateSource()
		{
			string returnValue = m_nativeObject.UJ().dWm();
			return returnValue;
		}
		public virtual void CertificateSource(string pPath)
		{
			try
			{
				m_nativeObject.UJ().y(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateComment()
		{
			string returnValue = m_nativeObject.UJ().dih();
			return returnValue;
		}
		public virtual string CertificateSubject()
		{
			string returnValue = m_nativeObject.UJ().dik();
			return returnValue;
		}
		public virtual string CertificateIssuer()
		{
			string returnValue = m_nativeObject.UJ().diR();
			return returnValue;
		}
		public virtual string CertificateThumbprint()
		{
			string returnValue = m_nativeObject.UJ().dWR();
			return returnValue;
		}
		public virtual string CertificateSerial()
		{
			string returnValue = m_nativeObject.UJ().dWB();
			return returnValue;
		}
		public virtual bool CertificateExportable()
		{
			bool returnValue = m_nativeObject.UJ().dWS();
			return returnValue;
		}
		public virtual string CertificateAlgorithm()
		{
			string returnValue = m_nativeObject.UJ().dWl();
			return returnValue;
		}
		public virtual string CertificateUsage()
		{
			string returnValue = m_nativeObject.UJ().dWN();
			return returnValue;
		}
		public virtual string CertificateFriendlyName()
		{
			string returnValue = m_nativeObject.UJ().dWx();
			return returnValue;
		}
		public virtual void CertificateFriendlyName(string pPassword)
		{
			try
			{
				m_nativeObject.UJ().j(pPassword);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int CertificateSize()
		{
			int returnValue = m_nativeObject.UJ().dWY();
			return returnValue;
		}
		public virtual string CertificateHash()
		{
			string returnValue = m_nativeObject.UJ().dWa();
			return returnValue;
		}
		public virtual string CertificateOwner()
		{
			string returnValue = m_nativeObject.UJ().dWF();
			return returnValue;
		}
		public virtual byte[] CertificateMaterial()
		{
			byte[] returnValue = m_nativeObject.UJ().ddS();
			return returnValue;
		}
		public virtual void CertificateMaterial(byte[] keyData)
		{
			try
			{
				m_nativeObject.UJ().H((byte[])(keyData == null ? null : keyData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CertificateMaterial(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.UJ().H(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void CertificateMaterial(string pText)
		{
			try
			{
				m_nativeObject.UJ().H(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateDescription()
		{
			string returnValue = m_nativeObject.UJ().ddB();
			return returnValue;
		}
		public virtual void CertificateDescription(string pPath)
		{
			try
			{
				m_nativeObject.UJ().X(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int CertificateStoreType()
		{
			int returnValue = m_nativeObject.UJ().ddN();
			return returnValue;
		}
		/// <summary>
		/// Uses the same code-to-name table as KeyStoreTypeName, read from CertificateStoreType().
		/// For example, 21 gives BCFKSFILE, and an unlisted code surfaces as ClientException.
		/// </summary>
		public virtual string CertificateStoreTypeName()
		{
			int int_val;
			string return_val;
			try
			{
				int_val = this.CertificateStoreType();
				switch (int_val)
				{
					case StoreTypeUser:
						return_val = "USER";
						break;
					case StoreTypeMachine:
						return_val = "MACHINE";
						break;
					case StoreTypePfxFile:
						return_val = "PFXFILE";
						break;
					case StoreTypePfxBlob:
						return_val = "PFXBLOB";
						break;
					case StoreTypeJksFile:
						return_val = "JKSFILE";
						break;
					case StoreTypeJksBlob:
						return_val = "JKSBLOB";
						break;
					case StoreTypePemKeyFile:
						return_val = "PEMKEY_FILE";
						break;
					case StoreTypePemKeyBlob:
						return_val = "PEMKEY_BLOB";
						break;
					case StoreTypePublicKeyFile:
						return_val = "PUBLIC_KEY_FILE";
						break;
					case StoreTypePublicKeyBlob:
						return_val = "PUBLIC_KEY_BLOB";
						break;
					case StoreTypeSshPublicKeyBlob:
						return_val = "SSHPUBLIC_KEY_BLOB";
						break;
					case StoreTypeP7bFile:
						return_val = "P7BFILE";
						break;
					case StoreTypeP7bBlob:
						return_val = "P7BBLOB";
						break;
					case StoreTypeSshPublicKeyFile:
						return_val = "SSHPUBLIC_KEY_FILE";
						break;
					case StoreTypePpkFile:
						return_val = "PPKFILE";
						break;
					case StoreTypePpkBlob:
						return_val = "PPKBLOB";
						break;
					case StoreTypeXmlFile:
						return_val = "XMLFILE";
						break;
					case StoreTypeXmlBlob:
						return_val = "XMLBLOB";
						break;
					case StoreTypeJwkFile:
						return_val = "JWKFILE";
						break;
					case StoreTypeJwkBlob:
						return_val = "JWKBLOB";
						break;
					case StoreTypeSecurityKey:
						return_val = "SECURITY_KEY";
						break;
					case StoreTypeBcfksFile:
						return_val = "BCFKSFILE";
						break;
					case StoreTypeBcfksBlob:
						return_val = "BCFKSBLOB";
						break;
					case StoreTypePkcs11:
						return_val = "PKCS11";
						break;
					case StoreTypeAuto:
						return_val = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + int_val + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return return_val;
		}
		public virtual void CertificateStoreType(int pType)
		{
			try
			{
				m_nativeObject.UJ().n(pType);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Uses the same name-to-code table as the Key version, forwarding through the virtual
		/// CertificateStoreType(int). For example, "Jwkblob" sets 19.
		/// </summary>
		public virtual void CertificateStoreType(string pTypeString)
		{
			try
			{
				if (pTypeString == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (pTypeString.ToUpper())
				{
					case "USER":
						this.CertificateStoreType(StoreTypeUser);
						break;
					case "MACHINE":
						this.CertificateStoreType(StoreTypeMachine);
						break;
					case "PFXFILE":
						this.CertificateStoreType(StoreTypePfxFile);
						break;
					case "PFXBLOB":
						this.CertificateStoreType(StoreTypePfxBlob);
						break;
					case "JKSFILE":
						this.CertificateStoreType(StoreTypeJksFile);
						break;
					case "JKSBLOB":
						this.CertificateStoreType(StoreTypeJksBlob);
						break;
					case "PEMKEY_FILE":
						this.CertificateStoreType(StoreTypePemKeyFile);
						break;
					case "PEMKEY_BLOB":
						this.CertificateStoreType(StoreTypePemKeyBlob);
						break;
					case "PUBLIC_KEY_FILE":
						this.CertificateStoreType(StoreTypePublicKeyFile);
						break;
					case "PUBLIC_KEY_BLOB":
						this.CertificateStoreType(StoreTypePublicKeyBlob);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.CertificateStoreType(StoreTypeSshPublicKeyBlob);
						break;
					case "P7BFILE":
						this.CertificateStoreType(StoreTypeP7bFile);
						break;
					case "P7BBLOB":
						this.CertificateStoreType(StoreTypeP7bBlob);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.CertificateStoreType(StoreTypeSshPublicKeyFile);
						break;
					case "PPKFILE":
						this.CertificateStoreType(StoreTypePpkFile);
						break;
					case "PPKBLOB":
						this.CertificateStoreType(StoreTypePpkBlob);
						break;
					case "XMLFILE":
						this.CertificateStoreType(StoreTypeXmlFile);
						break;
					case "XMLBLOB":
						this.CertificateStoreType(StoreTypeXmlBlob);
						break;
					case "JWKFILE":
						this.CertificateStoreType(StoreTypeJwkFile);
						break;
					case "JWKBLOB":
						this.CertificateStoreType(StoreTypeJwkBlob);
						break;
					case "SECURITY_KEY":
						this.CertificateStoreType(StoreTypeSecurityKey);
						break;
					case "BCFKSFILE":
						this.CertificateStoreType(StoreTypeBcfksFile);
						break;
					case "BCFKSBLOB":
						this.CertificateStoreType(StoreTypeBcfksBlob);
						break;
					case "PKCS11":
						this.CertificateStoreType(StoreTypePkcs11);
						break;
					case "AUTO":
						this.CertificateStoreType(StoreTypeAuto);
						break;
					default:
						throw new EdiException("The Enum string value '" + pTypeString + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateStorePath()
		{
			string returnValue = m_nativeObject.UJ().dWh();
			return returnValue;
		}
		public virtual void CertificateStorePath(string pCertificate)
		{
			try
			{
				m_nativeObject.UJ().U(pCertificate);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateStorePassword()
		{
			string returnValue = m_nativeObject.UJ().dda();
			return returnValue;
		}
		public virtual string CertificateStoreAlias()
		{
			string returnValue = m_nativeObject.UJ().dWo();
			return returnValue;
		}
		public virtual string CertificateStoreSource()
		{
			string returnValue = m_nativeObject.UJ().dWp();
			return returnValue;
		}
		public virtual string CertificateStoreSubject()
		{
			string returnValue = m_nativeObject.UJ().dWv();
			return returnValue;
		}
		public virtual string CertificateStoreOwner()
		{
			string returnValue = m_nativeObject.UJ().dWz();
			return returnValue;
		}
		public virtual void CertificateStoreOwner(string value)
		{
			try
			{
				m_nativeObject.UJ().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int CertificateStoreOptions()
		{
			int returnValue = m_nativeObject.UJ().dim();
			return returnValue;
		}
		public virtual void CertificateStoreOptions(int value)
		{
			try
			{
				m_nativeObject.UJ().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string CertificateStoreLabel()
		{
			string returnValue = m_nativeObject.UJ().did();
			return returnValue;
		}
		public virtual bool Enabled()
		{
			bool returnValue = m_nativeObject.pI();
			return returnValue;
		}
		public virtual void Enabled(bool pSSLCloseBothSides)
		{
			try
			{
				m_nativeObject.sa(pSSLCloseBothSides);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual bool HasAlternate()
		{
			try
			{
				return m_nativeObject.UM() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The Alternate getters and setters repeat the Key pattern on UM(). This class has no
		/// method that replaces the UM() object itself, so it can only be changed value by value
		/// through these members.
		/// </summary>
		public virtual string AlternateName()
		{
			string returnValue = m_nativeObject.UM().dWW();
			return returnValue;
		}
		public virtual byte[] AlternateBytes()
		{
			byte[] returnValue = m_nativeObject.UM().ddu();
			return returnValue;
		}
		/// <summary>
		/// Clones non-null input before calling K on UM(), as the Key and Certificate versions do.
		/// </summary>
		public virtual void AlternateBytes(byte[] x509CertificateData)
		{
			try
			{
				m_nativeObject.UM().K((byte[])(x509CertificateData == null ? null : x509CertificateData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AlternateBytes(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.UM().K(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AlternateBytes(string pText)
		{
			try
			{
				m_nativeObject.UM().K(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateLocation()
		{
			string returnValue = m_nativeObject.UM().dWi();
			return returnValue;
		}
		public virtual string AlternateSource()
		{
			string returnValue = m_nativeObject.UM().dWm();
			return returnValue;
		}
		public virtual void AlternateSource(string pPath)
		{
			try
			{
				m_nativeObject.UM().y(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateComment()
		{
			string returnValue = m_nativeObject.UM().dih();
			return returnValue;
		}
		public virtual string AlternateSubject()
		{
			string returnValue = m_nativeObject.UM().dik();
			return returnValue;
		}
		public virtual string AlternateIssuer()
		{
			string returnValue = m_nativeObject.UM().diR();
			return returnValue;
		}
		public virtual string AlternateThumbprint()
		{
			string returnValue = m_nativeObject.UM().dWR();
			return returnValue;
		}
		public virtual string AlternateSerial()
		{
			string returnValue = m_nativeObject.UM().dWB();
			return returnValue;
		}
		public virtual bool AlternateExportable()
		{
			bool returnValue = m_nativeObject.UM().dWS();
			return returnValue;
		}
		public virtual string AlternateAlgorithm()
		{
			string returnValue = m_nativeObject.UM().dWl();
			return returnValue;
		}
		public virtual string AlternateUsage()
		{
			string returnValue = m_nativeObject.UM().dWN();
			return returnValue;
		}
		public virtual string AlternateFriendlyName()
		{
			string returnValue = m_nativeObject.UM().dWx();
			return returnValue;
		}
		public virtual void AlternateFriendlyName(string pPassword)
		{
			try
			{
				m_nativeObject.UM().j(pPassword);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int AlternateSize()
		{
			int returnValue = m_nativeObject.UM().dWY();
			return returnValue;
		}
		public virtual string AlternateHash()
		{
			string returnValue = m_nativeObject.UM().dWa();
			return returnValue;
		}
		public virtual string AlternateOwner()
		{
			string returnValue = m_nativeObject.UM().dWF();
			return returnValue;
		}
		public virtual byte[] AlternateMaterial()
		{
			byte[] returnValue = m_nativeObject.UM().ddS();
			return returnValue;
		}
		/// <summary>
		/// Clones non-null key data before calling H on UM(); null is passed on as null.
		/// </summary>
		public virtual void AlternateMaterial(byte[] keyData)
		{
			try
			{
				m_nativeObject.UM().H((byte[])(keyData == null ? null : keyData.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AlternateMaterial(byte[] pData, int pPos, int pCount)
		{
			try
			{
				m_nativeObject.UM().H(ByteConverter.BQ(pData, pPos, pCount));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void AlternateMaterial(string pText)
		{
			try
			{
				m_nativeObject.UM().H(ByteConverter.sQ(pText));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateDescription()
		{
			string returnValue = m_nativeObject.UM().ddB();
			return returnValue;
		}
		public virtual void AlternateDescription(string pPath)
		{
			try
			{
				m_nativeObject.UM().X(pPath);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int AlternateStoreType()
		{
			int returnValue = m_nativeObject.UM().ddN();
			return returnValue;
		}
		/// <summary>
		/// Uses the same table again, read from AlternateStoreType(). For example, 23 gives PKCS11.
		/// </summary>
		public virtual string AlternateStoreTypeName()
		{
			int int_val;
			string return_val;
			try
			{
				int_val = AlternateStoreType();
				switch (int_val)
				{
					case StoreTypeUser:
						return_val = "USER";
						break;
					case StoreTypeMachine:
						return_val = "MACHINE";
						break;
					case StoreTypePfxFile:
						return_val = "PFXFILE";
						break;
					case StoreTypePfxBlob:
						return_val = "PFXBLOB";
						break;
					case StoreTypeJksFile:
						return_val = "JKSFILE";
						break;
					case StoreTypeJksBlob:
						return_val = "JKSBLOB";
						break;
					case StoreTypePemKeyFile:
						return_val = "PEMKEY_FILE";
						break;
					case StoreTypePemKeyBlob:
						return_val = "PEMKEY_BLOB";
						break;
					case StoreTypePublicKeyFile:
						return_val = "PUBLIC_KEY_FILE";
						break;
					case StoreTypePublicKeyBlob:
						return_val = "PUBLIC_KEY_BLOB";
						break;
					case StoreTypeSshPublicKeyBlob:
						return_val = "SSHPUBLIC_KEY_BLOB";
						break;
					case StoreTypeP7bFile:
						return_val = "P7BFILE";
						break;
					case StoreTypeP7bBlob:
						return_val = "P7BBLOB";
						break;
					case StoreTypeSshPublicKeyFile:
						return_val = "SSHPUBLIC_KEY_FILE";
						break;
					case StoreTypePpkFile:
						return_val = "PPKFILE";
						break;
					case StoreTypePpkBlob:
						return_val = "PPKBLOB";
						break;
					case StoreTypeXmlFile:
						return_val = "XMLFILE";
						break;
					case StoreTypeXmlBlob:
						return_val = "XMLBLOB";
						break;
					case StoreTypeJwkFile:
						return_val = "JWKFILE";
						break;
					case StoreTypeJwkBlob:
						return_val = "JWKBLOB";
						break;
					case StoreTypeSecurityKey:
						return_val = "SECURITY_KEY";
						break;
					case StoreTypeBcfksFile:
						return_val = "BCFKSFILE";
						break;
					case StoreTypeBcfksBlob:
						return_val = "BCFKSBLOB";
						break;
					case StoreTypePkcs11:
						return_val = "PKCS11";
						break;
					case StoreTypeAuto:
						return_val = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + int_val + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return return_val;
		}
		public virtual void AlternateStoreType(int pType)
		{
			try
			{
				m_nativeObject.UM().n(pType);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Uses the same name table, forwarding through AlternateStoreType(int). For example,
		/// "auto" sets 99.
		/// </summary>
		public virtual void AlternateStoreType(string pTypeString)
		{
			try
			{
				if (pTypeString == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (pTypeString.ToUpper())
				{
					case "USER":
						this.AlternateStoreType(StoreTypeUser);
						break;
					case "MACHINE":
						this.AlternateStoreType(StoreTypeMachine);
						break;
					case "PFXFILE":
						this.AlternateStoreType(StoreTypePfxFile);
						break;
					case "PFXBLOB":
						this.AlternateStoreType(StoreTypePfxBlob);
						break;
					case "JKSFILE":
						this.AlternateStoreType(StoreTypeJksFile);
						break;
					case "JKSBLOB":
						this.AlternateStoreType(StoreTypeJksBlob);
						break;
					case "PEMKEY_FILE":
						this.AlternateStoreType(StoreTypePemKeyFile);
						break;
					case "PEMKEY_BLOB":
						this.AlternateStoreType(StoreTypePemKeyBlob);
						break;
					case "PUBLIC_KEY_FILE":
						this.AlternateStoreType(StoreTypePublicKeyFile);
						break;
					case "PUBLIC_KEY_BLOB":
						this.AlternateStoreType(StoreTypePublicKeyBlob);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.AlternateStoreType(StoreTypeSshPublicKeyBlob);
						break;
					case "P7BFILE":
						this.AlternateStoreType(StoreTypeP7bFile);
						break;
					case "P7BBLOB":
						this.AlternateStoreType(StoreTypeP7bBlob);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.AlternateStoreType(StoreTypeSshPublicKeyFile);
						break;
					case "PPKFILE":
						this.AlternateStoreType(StoreTypePpkFile);
						break;
					case "PPKBLOB":
						this.AlternateStoreType(StoreTypePpkBlob);
						break;
					case "XMLFILE":
						this.AlternateStoreType(StoreTypeXmlFile);
						break;
					case "XMLBLOB":
						this.AlternateStoreType(StoreTypeXmlBlob);
						break;
					case "JWKFILE":
						this.AlternateStoreType(StoreTypeJwkFile);
						break;
					case "JWKBLOB":
						this.AlternateStoreType(StoreTypeJwkBlob);
						break;
					case "SECURITY_KEY":
						this.AlternateStoreType(StoreTypeSecurityKey);
						break;
					case "BCFKSFILE":
						this.AlternateStoreType(StoreTypeBcfksFile);
						break;
					case "BCFKSBLOB":
						this.AlternateStoreType(StoreTypeBcfksBlob);
						break;
					case "PKCS11":
						this.AlternateStoreType(StoreTypePkcs11);
						break;
					case "AUTO":
						this.AlternateStoreType(StoreTypeAuto);
						break;
					default:
						throw new EdiException("The Enum string value '" + pTypeString + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateStorePath()
		{
			string returnValue = m_nativeObject.UM().dWh();
			return returnValue;
		}
		public virtual void AlternateStorePath(string pCertificate)
		{
			try
			{
				m_nativeObject.UM().U(pCertificate);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateStorePassword()
		{
			string returnValue = m_nativeObject.UM().dda();
			return returnValue;
		}
		public virtual string AlternateStoreAlias()
		{
			string returnValue = m_nativeObject.UM().dWo();
			return returnValue;
		}
		public virtual string AlternateStoreSource()
		{
			string returnValue = m_nativeObject.UM().dWp();
			return returnValue;
		}
		public virtual string AlternateStoreSubject()
		{
			string returnValue = m_nativeObject.UM().dWv();
			return returnValue;
		}
		public virtual string AlternateStoreOwner()
		{
			string returnValue = m_nativeObject.UM().dWz();
			return returnValue;
		}
		public virtual void AlternateStoreOwner(string value)
		{
			try
			{
				m_nativeObject.UM().b(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual int AlternateStoreOptions()
		{
			int returnValue = m_nativeObject.UM().dim();
			return returnValue;
		}
		public virtual void AlternateStoreOptions(int value)
		{
			try
			{
				m_nativeObject.UM().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual string AlternateStoreLabel()
		{
			string returnValue = m_nativeObject.UM().did();
			return returnValue;
		}
		public virtual int Timeout()
		{
			int returnValue = m_nativeObject.pd();
			return returnValue;
		}
		/// <summary>
		/// There is no range check, so zero or negative values go to ddE as given.
		/// </summary>
		public virtual void Timeout(int value)
		{
			try
			{
				m_nativeObject.ddE(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the raw protocol code; only 1 and 2 have names in VersionName.
		/// </summary>
		public virtual int Version()
		{
			int returnValue = m_nativeObject.GetProtocolVersion();
			return returnValue;
		}
		/// <summary>
		/// For example, 2 gives VERSION_2, while 0 or 3 throw EdiException in the default branch
		/// and come back as ClientException.
		/// </summary>
		public virtual string VersionName()
		{
			int int_val;
			string return_val;
			try
			{
				int_val = Version();
				switch (int_val)
				{
					case ProtocolVersion1:
						return_val = "VERSION_1";
						break;
					case ProtocolVersion2:
						return_val = "VERSION_2";
						break;
					default:
						throw new EdiException("The Enum value '" + int_val + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return return_val;
		}
		public virtual void Version(int pCryptoProtocol)
		{
			try
			{
				m_nativeObject.SetProtocolVersion(pCryptoProtocol);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Accepts VERSION_1 or VERSION_2 in any case, so "version_1" calls Version(1). A name
		/// without the underscore, such as "VERSION1", is rejected.
		/// </summary>
		public virtual void Version(string pCryptoProtocolString)
		{
			try
			{
				if (pCryptoProtocolString == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				switch (pCryptoProtocolString.ToUpper())
				{
					case "VERSION_1":
						this.Version(ProtocolVersion1);
						break;
					case "VERSION_2":
						this.Version(ProtocolVersion2);
						break;
					default:
						throw new EdiException("The Enum string value '" + pCryptoProtocolString + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns ddB's result for sReq directly, wrapping only EdiException.
		/// </summary>
		public virtual string Lookup(string sReq)
		{
			try
			{
				return m_nativeObject.ddB(sReq);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Flush, Reset, Shutdown and Reinitialize each make one argument-less native call (pJ, px,
		/// ph, pi). They add nothing but the exception wrapping and keep no state in this class.
		/// </summary>
		public virtual void Flush()
		{
			try
			{
				m_nativeObject.pJ();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void Reset()
		{
			try
			{
				m_nativeObject.px();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void Shutdown()
		{
			try
			{
				m_nativeObject.ph();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		public virtual void Reinitialize()
		{
			try
			{
				m_nativeObject.pi();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls the native Reset, not px, which this class's own Reset() uses.
		/// </summary>
		public virtual void Commit()
		{
			try
			{
				m_nativeObject.Reset();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls SendData with no arguments, so whatever it needs must already be set on the native
		/// object before this call.
		/// </summary>
		public virtual void Finish()
		{
			try
			{
				m_nativeObject.SendData();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The explicit cast to NativeStream runs before the native call, and its failure is not an
		/// EdiException. A stream that cannot be cast therefore escapes without being wrapped as
		/// ClientException.
		/// </summary>
		public virtual void LoadStream(Stream pInput)
		{
			try
			{
				m_nativeObject.AssignInputStream((NativeStream)pInput);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The same cast rule as LoadStream applies here, for the output side.
		/// </summary>
		public virtual void SaveStream(Stream pOutput)
		{
			try
			{
				m_nativeObject.AssignOutputStream((NativeStream)pOutput);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		#endregion

		#region Forwarding Methods
		/// <summary>
		/// In each forwarding method, when m_owner is set its arguments go unchanged to one
		/// ProxySettings method. With a null owner the call is dropped, and no exception from the
		/// owner is wrapped.
		/// </summary>
		public virtual void ApplyFlag(bool pSecure)
		{
			if (m_owner != null)
			{
				m_owner.m(pSecure);
			}
		}

		/// <summary>
		/// The array reference is forwarded as is, not cloned, so any element the owner changes is
		/// visible to the caller.
		/// </summary>
		public virtual void ApplyFlags(bool[] pSecure)
		{
			if (m_owner != null)
			{
				m_owner.d(pSecure);
			}
		}

		public virtual void ApplyOption(int pHandle, string pMessage)
		{
			if (m_owner != null)
			{
				m_owner.m(pHandle, pMessage);
			}
		}

		public virtual void ApplyNamedOption(string pSender, int pHandle, string pMessage)
		{
			if (m_owner != null)
			{
				m_owner.D(pSender, pHandle, pMessage);
			}
		}

		public virtual void ApplyEntry(int pHandle, string pMessage)
		{
			if (m_owner != null)
			{
				m_owner.d(pHandle, pMessage);
			}
		}

		public virtual void ApplyDefaults()
		{
			if (m_owner != null)
			{
				m_owner.D();
			}
		}

		public virtual void ApplyValue(int pProperty, string pValue)
		{
			if (m_owner != null)
			{
				m_owner.W(pProperty, pValue);
			}
		}

		public virtual void ApplyDetailed(int pProperty, string pArgument, string pValue)
		{
			if (m_owner != null)
			{
				m_owner.p(pProperty, pArgument, pValue);
			}
		}

		/// <summary>
		/// pCert and pTrusted go to the owner as the same references. No copy is made here, unlike
		/// the key setters above.
		/// </summary>
		public virtual void ApplyPayload(byte[] pCert, string pCertEncoded, string pSubject, string pIssuer, bool[] pTrusted)
		{
			if (m_owner != null)
			{
				m_owner.D(pCert, pCertEncoded, pSubject, pIssuer, pTrusted);
			}
		}

		public virtual void ApplyText(string pRelativeUrl)
		{
			if (m_owner != null)
			{
				m_owner.W(pRelativeUrl);
			}
		}

		public virtual void ApplyReset()
		{
			if (m_owner != null)
			{
				m_owner.p();
			}
		}

		/// <summary>
		/// The long count and the data array are passed on unchanged, and neither is checked here.
		/// </summary>
		public virtual void ApplyBlob(long pTransferredBytes, byte[] pData)
		{
			if (m_owner != null)
			{
				m_owner.i(pTransferredBytes, pData);
			}
		}
		#endregion
	}
	#endregion
}
