/*
 * Wraps one SshSessionCore object behind the ISshClient and ISessionOptions interfaces. Each
 * public method forwards to a member of that core, or to an object that one of its members
 * returns, and the constructor sets a fixed series of defaults before any caller can change them.
 * Setters and actions turn EdiException into ClientException, while most plain getters let
 * exceptions pass unchanged. Proxy type, key format and authentication method each have an integer
 * form and a text form, and the getter and setter tables list the same name and code pairs. Notify
 * methods pass their arguments to the optional ISshEventSink and do nothing when there is none.
 */
using System;
using System.IO;

namespace Archiving
{
	/// <summary>
	/// All state lives in two fields set by the constructor chain. Nothing in the class makes
	/// callers use the setters before Connect, Authenticate or Close, or in any particular order.
	/// </summary>
	internal class SshClient : ISshClient, ISessionOptions, IDisposable
	{
	    /// <summary>
	    /// With no event sink, every Notify method below returns without doing anything.
	    /// </summary>
	    public SshClient() : this(null)
	    {
	    }

	    /// <summary>
	    /// Passes a null event reference, so the core receives this client as its second argument
	    /// as well as its first.
	    /// </summary>
	    public SshClient(ISshEventSink oSSHEvents) : this(oSSHEvents, null)
	    {
	    }

		/// <summary>
		/// The only core object that every member forwards to. It is null before construction
		/// finishes, if the SshSessionCore constructor throws EdiException, and after Dispose.
		/// </summary>
		private SshSessionCore cSharedObj = null;
		/// <summary>
		/// Optional target for the Notify methods. It is assigned once here and may be null, which
		/// turns those methods into no-ops.
		/// </summary>
		private ISshEventSink oEvents = null;

		/// <summary>
		/// oEvtRef picks the object handed to the core as its second argument. When oEvtRef is
		/// null, this client is used in its place.
		/// </summary>
		public SshClient(ISshEventSink oEvts, object oEvtRef)
		{
			this.oEvents = oEvts;

			try 
			{
				// The casts to object give both branches of the conditional one type. For example,
				// new SshClient(sink) passes this as both arguments, because oEvtRef is null.
				cSharedObj = new SshSessionCore(this, (oEvtRef != null) ? (object)oEvtRef : (object)this);

				// The defaults start here. Each call goes through the same member as the matching
				// public setter: this one is SetBanner's, and the next five are SetLoginName,
				// SetKeepAliveInterval (0), SetCompressionEnabled (false), SetHostKeyAlgorithms
				// and SetKexAlgorithms.
				cSharedObj.w("0600");
				cSharedObj.O("");
				cSharedObj.ddz(0);
				cSharedObj.r(false);
				cSharedObj.c("");
				cSharedObj.I("");
				// 2 is the code that SetAuthMethodText assigns to "PASSWORD". The
				// ClientContext-cast call after it reaches w the same way SetClientVersion does,
				// while SetBanner calls w on the core without the cast.
				cSharedObj.X(2);
				((ClientContext)cSharedObj).w("none,zlib");
				// The cipher preference list goes through the same member as
				// SetEncryptionAlgorithms. The ClientContext-cast A call that follows matches
				// SetMacAlgorithms.
				cSharedObj.M("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				((ClientContext)cSharedObj).A("");
				// Sets the compression list through the same H(string) member as
				// SetCompressionAlgorithmList.
				cSharedObj.H("");
				// Port default of 22, set through SetPort's member.
				cSharedObj.e(22);
				((SessionBase)cSharedObj).I("");
				// Timeout default of 60, set through SetTimeout's member; the SessionBase-cast
				// call just before it matches SetSubsystem. An EdiException at any step is
				// swallowed by the catch, so the defaults after that step are not applied. If the
				// core constructor itself threw, cSharedObj stays null.
				cSharedObj.ddE(60);
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// A second call is harmless: it finds cSharedObj null and returns.
		/// </summary>
		public void Dispose()
		{
			if (cSharedObj != null)
			{
				cSharedObj.Dispose();
				cSharedObj = null;
			}
		}

		/// <summary>
		/// Has no try block, so any exception from the core reaches the caller as it is, not
		/// wrapped in ClientException as the setters do.
		/// </summary>
		public virtual bool IsConnected()
		{
			return cSharedObj.po();
		}

		public virtual void SetVerbose(bool bNewValue)
		{
			try 
			{
				cSharedObj.dWd(bNewValue);
			}
			catch (EdiException exc)
			{
				// The original EdiException goes into ClientException's constructor. Every setter
				// and action in this class reports core failures this way.
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads through dTx, while SetBanner writes through w, the same member the constructor
		/// seeds with "0600".
		/// </summary>
		public virtual string GetBanner()
		{
			return cSharedObj.dTx();
		}

		public virtual void SetBanner(string strNewValue)
		{
			try 
			{
				cSharedObj.w(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Passes a new ResetRequest to the core on every call. Nothing here checks IsConnected
		/// first.
		/// </summary>
		public virtual void Disconnect()
		{
			try 
			{
				cSharedObj.wR(new ResetRequest());
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Tests the result of Uy(), the same object that every proxy accessor below calls members
		/// on.
		/// </summary>
		public virtual bool IsDisposed()
		{

			try 
			{
				return cSharedObj.Uy() == null;
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);

			}
		}

		/// <summary>
		/// Like the other proxy getters, this goes through Uy() without a try block, so failures
		/// arrive unwrapped.
		/// </summary>
		public virtual bool IsProxyEnabled()
		{
			return cSharedObj.Uy().M();
		}

		public virtual void SetProxyEnabled(bool bNewValue)
		{
			try 
			{
				cSharedObj.Uy().D(bNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual int GetProxyType()
		{
			return cSharedObj.Uy().K();
		}

		/// <summary>
		/// Maps the code from GetProxyType to a name: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5, 10
		/// SOCKS4A. Codes 4 to 9 are not in the table, so a stored 4 throws EdiException, which the
		/// catch turns into ClientException.
		/// </summary>
		public virtual string GetProxyTypeText()
		{
			try 
			{
				// Calls the virtual GetProxyType, so a subclass that overrides it changes what is
				// mapped here.
				int iTmpPrxyType = this.GetProxyType();
				switch (iTmpPrxyType) 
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
					// Thrown inside the try, so the catch below rewraps it as ClientException like
					// any core failure.
					throw new EdiException("The Enum value '" + iTmpPrxyType + "' is invalid.");
				}
			}
			catch (EdiException aexc)
			{
				throw new ClientException(aexc);
			}
		}

		public virtual void SetProxyType(int enenumval)
		{
			try 
			{
				cSharedObj.Uy().K(enenumval);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
		
		/// <summary>
		/// Matching ignores case through ToUpper: "socks4a" becomes "SOCKS4A" and calls
		/// SetProxyType(10). Null and unknown names throw EdiException, which is rewrapped as
		/// ClientException.
		/// </summary>
		public virtual void SetProxyTypeText(String strenval)
		{
			try 
			{
				// Rejects null before any ToUpper call, which would otherwise throw
				// NullReferenceException outside the EdiException handling.
				if (strenval == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				// The tests run in order and stop at the first match. ToUpper runs again for each
				// branch that is tested.
				if ("NONE".Equals(strenval.ToUpper()))
				{
					SetProxyType(0);
				}
				else if ("TUNNEL".Equals(strenval.ToUpper()))
				{
					SetProxyType(1);
				}
				else if ("SOCKS4".Equals(strenval.ToUpper()))
				{
					SetProxyType(2);
				}
				else if ("SOCKS5".Equals(strenval.ToUpper()))
				{
					SetProxyType(3);
				}
				else if ("SOCKS4A".Equals(strenval.ToUpper()))
				{
					SetProxyType(10);
				}
				else
				{
					throw new EdiException("The Enum string value '" + strenval + "' is invalid.");
				}
			}
			catch (EdiException aex)
			{
				throw new ClientException(aex);
			}		
		}
        
		/// <summary>
		/// Host, user name, port and password getters read from Uy() without a try, so their
		/// exceptions pass through unwrapped.
		/// </summary>
		public virtual string GetProxyHost()
		{
			return cSharedObj.Uy().f();

		}

		public virtual void SetProxyHost(string strNewValue)
		{
			try 
			{
				cSharedObj.Uy().n(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetProxyUserName()
		{

			return cSharedObj.Uy().L();

		}

		public virtual void SetProxyUserName(string strNewValue)
		{
			try 
			{
				cSharedObj.Uy().G(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);

			}
		}

		public virtual int GetProxyPort()
		{
			return cSharedObj.Uy().t();
		}

		/// <summary>
		/// This method checks no range; any rule for valid ports is left to the core.
		/// </summary>
		public virtual void SetProxyPort(int iNewValue)
		{
			try 
			{
				cSharedObj.Uy().c(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetProxyPassword()
		{
			return cSharedObj.Uy().b();
		}

		public virtual void SetProxyPassword(string strNewValue)
		{
			try 
			{
				cSharedObj.Uy().I(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads through dTE, while SetLoginName writes through O, which the constructor also
		/// seeds.
		/// </summary>
		public virtual string GetLoginName()
		{
			return cSharedObj.dTE();
		}

		public virtual void SetLoginName(string strNewValue)
		{
			try 
			{
				cSharedObj.O(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetPassword()
		{
			return cSharedObj.pY();
		}

		public virtual void SetPassword(string strNewValue)
		{
			try 
			{
				cSharedObj.ddv(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// The constructor sets this to 0 through the same member that SetKeepAliveInterval uses.
		/// </summary>
		public virtual int GetKeepAliveInterval()
		{
			return cSharedObj.pa();
		}

		/// <summary>
		/// No range check here; negative values go straight to the core.
		/// </summary>
		public virtual void SetKeepAliveInterval(int iNewValue)
		{
			try 
			{
				cSharedObj.ddz(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads dTJ. The flag is written by r(bool), an overload separate from the r(string, int)
		/// that OpenChannel uses.
		/// </summary>
		public virtual bool IsCompressionEnabled()
		{
			return cSharedObj.dTJ();
		}

		public virtual void SetCompressionEnabled(bool iNewValue)
		{
			try 
			{
				cSharedObj.r(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads dTC, while SetHostKeyAlgorithms writes through c(string).
		/// </summary>
		public virtual string GetHostKeyAlgorithms()
		{
			return cSharedObj.dTC();
		}

		public virtual void SetHostKeyAlgorithms(string strNewValue)
		{
			try 
			{
				cSharedObj.c(strNewValue);
			}
			catch (EdiException exc)
			{

				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads dTu, while SetKexAlgorithms writes through I(string) on the core without a cast.
		/// </summary>
		public virtual string GetKexAlgorithms()
		{
			return cSharedObj.dTu();
		}

		public virtual void SetKexAlgorithms(string strNewValue)
		{
			try 
			{
				cSharedObj.I(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);

			}
		}

		/// <summary>
		/// Passes an empty KeyMaterial, built with the parameterless constructor, to the same w
		/// overload the SetPrivateKey family uses, rather than passing null.
		/// </summary>
		public virtual void ClearPrivateKey()
		{
			try 
			{
				cSharedObj.w(new KeyMaterial());
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Each SetPrivateKey overload builds a new KeyMaterial from its arguments and passes it to
		/// cSharedObj.w. They differ only in which KeyMaterial constructor they call.
		/// </summary>
		public virtual void SetPrivateKey(String objAuth)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(objAuth));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// The caller's array is cloned first, so later changes to it do not reach the KeyMaterial.
		/// Null passes through as null because the conditional skips Clone.
		/// </summary>
		public virtual void SetPrivateKey(byte[] objAuth)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial((byte[])(((byte[])objAuth) != null?((byte[])objAuth).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Four-argument form where every argument is a string. SetPrivateKeyFile adds a fifth
		/// string, csInither, for the five-argument KeyMaterial constructor.
		/// </summary>
		public virtual void SetPrivateKeyBlob(int iAuthType, String csUser, String objAuth, String csInitCmd)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, csUser, objAuth, csInitCmd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetPrivateKeyFile(int iAuthType, String csUser, String objAuth, String csInitCmd, String csInither)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, csUser, objAuth, csInitCmd, csInither));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Same as the all-string blob form, except that the fourth argument is a byte array, which
		/// is cloned before use.
		/// </summary>
		public virtual void SetPrivateKeyBlob(int iAuthType, String csUser, String objAuth, byte[] objInitCmd)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, csUser, objAuth, (byte[])(((byte[])objInitCmd) != null?((byte[])objInitCmd).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Here the second argument is the byte array, and it is cloned when not null.
		/// </summary>
		public virtual void SetPrivateKeyBlob(int iAuthType, byte[] objUser, String objAuth, String csInitCmd)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, csInitCmd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Five-argument file form with a byte-array second argument, which is cloned the same way.
		/// </summary>
		public virtual void SetPrivateKeyFile(int iAuthType, byte[] objUser, String objAuth, String csInitCmd, String csInither)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, csInitCmd, csInither));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Both byte-array arguments are cloned independently, and either may be null.
		/// </summary>
		public virtual void SetPrivateKeyBlob(int iAuthType, byte[] objUser, String objAuth, byte[] objInitCmd)
		{
			try 
			{
				cSharedObj.w(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, (byte[])(((byte[])objInitCmd) != null?((byte[])objInitCmd).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Tests e(), the object that every ClientKey accessor below calls members on directly.
		/// Those accessors need it to be non-null.
		/// </summary>
		public virtual bool IsClientKeyNull()
		{

			try 
			{
				return cSharedObj.e() == null;
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// From here on, the ClientKey getters call e() again on each access and have no try block.
		/// </summary>
		public virtual string GetClientKeyFileName()
		{
			return cSharedObj.e().dWW();
		}

		public virtual byte[] GetClientKeyBytes()
		{
			return cSharedObj.e().ddu();
		}

		/// <summary>
		/// Clones the array before handing it to K, so the caller can reuse its buffer afterwards.
		/// Null stays null.
		/// </summary>
		public virtual void SetClientKeyBytes(byte[] paArray)
		{
			try 
			{
				cSharedObj.e().K((byte[])(((byte[])paArray) != null?((byte[])paArray).Clone():null));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Passes the array, offset and length to ByteConverter.BQ and hands the result to the same
		/// K member as SetClientKeyBytes. No Clone is made here.
		/// </summary>
		public virtual void SetClientKeySegment(byte[] paArray, int idx, int len)
		{
			try 
			{
				cSharedObj.e().K(ByteConverter.BQ(paArray, idx, len));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Converts the string through ByteConverter.sQ and then calls K, so all three of these
		/// setters feed the same member.
		/// </summary>
		public virtual void SetClientKeyText(String strPasswd)
		{
			try 
			{
				cSharedObj.e().K(ByteConverter.sQ(strPasswd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientKeyPassphrase()
		{
			return cSharedObj.e().dWi();
		}

		public virtual string GetClientKeyComment()
		{

			return cSharedObj.e().dWm();
		}
        
		/// <summary>
		/// Writes through y, while GetClientKeyComment reads through dWm.
		/// </summary>
		public virtual void SetClientKeyComment(string strNewValue)
		{
			try 
			{
				cSharedObj.e().y(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientKeyPublicData()
		{
			return cSharedObj.e().dih();
		}
        
		public virtual string GetClientKeyPrivateData()
		{
			return cSharedObj.e().dik();
		}

		public virtual string GetClientKeyFingerprint()
		{
			return cSharedObj.e().diR();
		}

		public virtual string GetClientKeyAlgorithm()
		{
			return cSharedObj.e().dWR();
		}

		public virtual string GetClientKeyCurve()
		{
			return cSharedObj.e().dWB();
		}

		public virtual bool IsClientKeyEncrypted()
		{
			return cSharedObj.e().dWS();
		}

		public virtual string GetClientKeyFormatName()
		{

			return cSharedObj.e().dWl();
		}

		public virtual string GetClientKeySubject()
		{
			return cSharedObj.e().dWN();
		}

		public virtual string GetClientKeyIssuer()
		{
			return cSharedObj.e().dWx();
		}

		/// <summary>
		/// Writes through j, while GetClientKeyIssuer reads through dWx.
		/// </summary>
		public virtual void SetClientKeyIssuer(string strNewValue)
		{
			try 
			{
				cSharedObj.e().j(strNewValue);
			}
			catch (EdiException exc)
			{

				throw new ClientException(exc);
			}
		}

		public virtual int GetClientKeyBits()
		{
			return cSharedObj.e().dWY();
		}

		public virtual string GetClientKeyAlias()
		{
			return cSharedObj.e().dWa();
		}

		public virtual string GetClientKeyPassword()
		{

			return cSharedObj.e().dWF();
		}

		public virtual byte[] GetClientKeyRaw()
		{
			return cSharedObj.e().ddS();
		}

		/// <summary>
		/// The Raw setters use H on the key object, a different member from the K used by the
		/// ClientKeyBytes setters. GetClientKeyRaw reads through ddS.
		/// </summary>
		public virtual void SetClientKeyRaw(byte[] paArray)
		{
			try 
			{
				cSharedObj.e().H((byte[])(((byte[])paArray) != null?((byte[])paArray).Clone():null));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Segment form of SetClientKeyRaw. It goes through ByteConverter.BQ like
		/// SetClientKeySegment, but ends in H.
		/// </summary>
		public virtual void SetClientKeyRawSegment(byte[] paArray, int idx, int len)
		{
			try 
			{
				cSharedObj.e().H(ByteConverter.BQ(paArray, idx, len));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Text form of SetClientKeyRaw. It converts through ByteConverter.sQ and then calls H.
		/// </summary>
		public virtual void SetClientKeyRawText(String strPasswd)
		{
			try 
			{
				cSharedObj.e().H(ByteConverter.sQ(strPasswd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientKeyHash()
		{
			return cSharedObj.e().ddB();
		}
        
		/// <summary>
		/// Writes through X on the key object, while GetClientKeyHash reads through ddB.
		/// </summary>
		public virtual void SetClientKeyHash(string strNewValue)
		{
			try 
			{
				cSharedObj.e().X(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual int GetClientKeyFormat()
		{
			return cSharedObj.e().ddN();
		}

		/// <summary>
		/// Codes 0 to 23 map to names in order, and 99 maps to "AUTO". Anything else, for example
		/// 24 or -1, throws EdiException, which becomes ClientException.
		/// </summary>
		public virtual string GetClientKeyFormatText()
		{

			try 
			{
				// Goes through the virtual GetClientKeyFormat, so an override of that getter
				// changes the name returned here.
				int iTmpKeyType = this.GetClientKeyFormat();
				switch (iTmpKeyType) 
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
					throw new EdiException("The Enum value '" + iTmpKeyType + "' is invalid.");
				}
			}
			catch (EdiException aexc)
			{
				throw new ClientException(aexc);
			}
		}

		/// <summary>
		/// No range check: any int is passed to the key object's n, including values that
		/// GetClientKeyFormatText cannot name.
		/// </summary>
		public virtual void SetClientKeyFormat(int enenumval)
		{
			try 
			{
				cSharedObj.e().n(enenumval);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Compares the upper-cased text with the same names GetClientKeyFormatText returns, in the
		/// same order. For example, "pemkey_blob" becomes "PEMKEY_BLOB" and selects 7.
		/// </summary>
		public virtual void SetClientKeyFormatText(String strenval)
		{
			try 
			{
				if (strenval == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				// ToUpper runs once for each branch tested, so "AUTO", the last name, is
				// upper-cased 25 times before it matches.
				if ("USER".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(0);
				}
				else if ("MACHINE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(1);
				}
				else if ("PFXFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(2);
				}
				else if ("PFXBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(3);
				}
				else if ("JKSFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(4);
				}
				else if ("JKSBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(5);
				}
				else if ("PEMKEY_FILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(6);
				}
				else if ("PEMKEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(7);
				}
				else if ("PUBLIC_KEY_FILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(8);
				}
				else if ("PUBLIC_KEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(9);
				}
				else if ("SSHPUBLIC_KEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(10);
				}
				else if ("P7BFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(11);
				}
				else if ("P7BBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(12);
				}
				else if ("SSHPUBLIC_KEY_FILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(13);
				}
				else if ("PPKFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(14);
				}
				else if ("PPKBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(15);
				}
				else if ("XMLFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(16);
				}
				else if ("XMLBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(17);
				}
				else if ("JWKFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(18);
				}
				else if ("JWKBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(19);
				}
				else if ("SECURITY_KEY".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(20);
				}
				else if ("BCFKSFILE".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(21);
				}
				else if ("BCFKSBLOB".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(22);
				}
				else if ("PKCS11".Equals(strenval.ToUpper()))
				{
					SetClientKeyFormat(23);
				}
				else if ("AUTO".Equals(strenval.ToUpper()))
				{
					// The code for AUTO is 99, not 24, which matches the getter's table.
					SetClientKeyFormat(99);
				}
				else
				{
					// Unknown names end here, and the catch below rewraps them as ClientException.
					throw new EdiException("The Enum string value '" + strenval + "' is invalid.");
				}
			}
			catch (EdiException aex)
			{
				throw new ClientException(aex);
			}		
		}
        
		public virtual string GetClientKeyDigest()
		{
			return cSharedObj.e().dWh();
		}

		/// <summary>
		/// Writes through U, while GetClientKeyDigest reads through dWh.
		/// </summary>
		public virtual void SetClientKeyDigest(string strNewValue)
		{
			try 
			{
				cSharedObj.e().U(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientKeyDate()
		{
			return cSharedObj.e().dda();
		}

		public virtual string GetClientKeyDescription()
		{
			return cSharedObj.e().dWo();
		}

		public virtual string GetClientKeyDisplayName()
		{
			return cSharedObj.e().dWp();
		}

		public virtual string GetClientKeyUsage()
		{
			return cSharedObj.e().dWv();
		}

		public virtual string GetClientKeyTag()
		{
			return cSharedObj.e().dWz();
		}

		public virtual void SetClientKeyTag(string strNewValue)
		{
			try 
			{
				cSharedObj.e().b(strNewValue);
			}
			catch (EdiException exc)
			{

				throw new ClientException(exc);
			}
		}

		public virtual int GetClientKeyLength()
		{
			return cSharedObj.e().dim();
		}

		/// <summary>
		/// Writes through nV, while GetClientKeyLength reads through dim. No range check is made
		/// here.
		/// </summary>
		public virtual void SetClientKeyLength(int iNewValue)
		{
			try 
			{
				cSharedObj.e().nV(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientKeyStatus()
		{
			return cSharedObj.e().did();
		}

		/// <summary>
		/// Reads Nf. The constructor seeds this setting with 2 through X, the same member
		/// SetAuthMethod uses.
		/// </summary>
		public virtual int GetAuthMethod()
		{
			return cSharedObj.Nf();
		}

		/// <summary>
		/// Codes 0 to 7 map to names. Any other value throws EdiException, which is rewrapped as
		/// ClientException.
		/// </summary>
		public virtual string GetAuthMethodText()
		{
			try 
			{
				int iTmpAuthType = this.GetAuthMethod();
				switch (iTmpAuthType) 
				{
					case 0:
						return "NONE";
					case 1:
						return "MULTI_FACTOR";
					case 2:
						return "PASSWORD";
					case 3:
						return "PUBLIC_KEY";
					case 4:
						return "KEYBOARD_INTERACTIVE";
					case 5:
						return "GSSAPIWITH_MIC";
					case 6:
						return "CUSTOM";
					case 7:
						return "GSSAPIKEYEX";
					default:
					throw new EdiException("The Enum value '" + iTmpAuthType + "' is invalid.");
				}
			}
			catch (EdiException aexc)
			{
				throw new ClientException(aexc);
			}
		}

		public virtual void SetAuthMethod(int enenumval)
		{
			try 
			{
				cSharedObj.X(enenumval);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Matching ignores case, so "keyboard_interactive" selects 4. Null is rejected before any
		/// ToUpper call.
		/// </summary>
		public virtual void SetAuthMethodText(String strenval)
		{
			try 
			{
				if (strenval == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				if ("NONE".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(0);
				}
				else if ("MULTI_FACTOR".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(1);
				}
				else if ("PASSWORD".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(2);
				}
				else if ("PUBLIC_KEY".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(3);
				}
				else if ("KEYBOARD_INTERACTIVE".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(4);
				}
				else if ("GSSAPIWITH_MIC".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(5);
				}
				else if ("CUSTOM".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(6);
				}
				else if ("GSSAPIKEYEX".Equals(strenval.ToUpper()))
				{
					SetAuthMethod(7);
				}
				else
				{
					throw new EdiException("The Enum string value '" + strenval + "' is invalid.");
				}
			}
			catch (EdiException aex)
			{
				throw new ClientException(aex);
			}		
		}        

		/// <summary>
		/// The public-key setters mirror the private-key ones, but pass their KeyMaterial to Iy
		/// instead of w.
		/// </summary>
		public virtual void ClearPublicKey()
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial());
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetPublicKey(String objAuth)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(objAuth));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Clones the array before building the KeyMaterial, and null stays null.
		/// </summary>
		public virtual void SetPublicKey(byte[] objAuth)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial((byte[])(((byte[])objAuth) != null?((byte[])objAuth).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		public virtual void SetPublicKeyBlob(int iAuthType, String csUser, String objAuth, String csInitCmd)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, csUser, objAuth, csInitCmd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Five-string form, which uses the KeyMaterial constructor that takes csInither.
		/// </summary>
		public virtual void SetPublicKeyFile(int iAuthType, String csUser, String objAuth, String csInitCmd, String csInither)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, csUser, objAuth, csInitCmd, csInither));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetPublicKeyBlob(int iAuthType, String csUser, String objAuth, byte[] objInitCmd)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, csUser, objAuth, (byte[])(((byte[])objInitCmd) != null?((byte[])objInitCmd).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetPublicKeyBlob(int iAuthType, byte[] objUser, String objAuth, String csInitCmd)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, csInitCmd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetPublicKeyFile(int iAuthType, byte[] objUser, String objAuth, String csInitCmd, String csInither)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, csInitCmd, csInither));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Both byte arrays are cloned independently before the KeyMaterial is built.
		/// </summary>
		public virtual void SetPublicKeyBlob(int iAuthType, byte[] objUser, String objAuth, byte[] objInitCmd)
		{
			try 
			{
				cSharedObj.Iy(new KeyMaterial(iAuthType, (byte[])(((byte[])objUser) != null?((byte[])objUser).Clone():null), objAuth, (byte[])(((byte[])objInitCmd) != null?((byte[])objInitCmd).Clone():null)));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Server key accessors go through TU() in the same way that the client key accessors go
		/// through e(), and they need it to be non-null.
		/// </summary>
		public virtual bool IsServerKeyNull()
		{

			try 
			{
				return cSharedObj.TU() == null;
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// From here on, the server key accessors repeat the client key ones member for member,
		/// with TU() in place of e().
		/// </summary>
		public virtual string GetServerKeyFileName()
		{
			return cSharedObj.TU().dWW();
		}

		public virtual byte[] GetServerKeyBytes()
		{
			return cSharedObj.TU().ddu();
		}

		/// <summary>
		/// Clones the array before handing it to K, and null stays null.
		/// </summary>
		public virtual void SetServerKeyBytes(byte[] paArray)
		{
			try 
			{
				cSharedObj.TU().K((byte[])(((byte[])paArray) != null?((byte[])paArray).Clone():null));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Passes the slice to ByteConverter.BQ, with no Clone, and stores the result through K.
		/// </summary>
		public virtual void SetServerKeySegment(byte[] paArray, int idx, int len)
		{
			try 
			{
				cSharedObj.TU().K(ByteConverter.BQ(paArray, idx, len));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetServerKeyText(String strPasswd)
		{
			try 
			{
				cSharedObj.TU().K(ByteConverter.sQ(strPasswd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetServerKeyPassphrase()
		{
			return cSharedObj.TU().dWi();
		}

		public virtual string GetServerKeyComment()
		{

			return cSharedObj.TU().dWm();
		}

		public virtual void SetServerKeyComment(string strNewValue)
		{
			try 
			{
				cSharedObj.TU().y(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetServerKeyPublicData()
		{
			return cSharedObj.TU().dih();
		}
        
		public virtual string GetServerKeyPrivateData()
		{
			return cSharedObj.TU().dik();
		}

		public virtual string GetServerKeyFingerprint()
		{
			return cSharedObj.TU().diR();
		}

		public virtual string GetServerKeyAlgorithm()
		{
			return cSharedObj.TU().dWR();
		}

		public virtual string GetServerKeyCurve()
		{
			return cSharedObj.TU().dWB();
		}

		public virtual bool IsServerKeyEncrypted()
		{
			return cSharedObj.TU().dWS();
		}

		public virtual string GetServerKeyFormatName()
		{

			return cSharedObj.TU().dWl();
		}

		public virtual string GetServerKeySubject()
		{
			return cSharedObj.TU().dWN();
		}

		public virtual string GetServerKeyIssuer()
		{
			return cSharedObj.TU().dWx();
		}

		public virtual void SetServerKeyIssuer(string strNewValue)
		{
			try 
			{
				cSharedObj.TU().j(strNewValue);
			}
			catch (EdiException exc)
			{

				throw new ClientException(exc);
			}
		}

		public virtual int GetServerKeyBits()
		{
			return cSharedObj.TU().dWY();
		}

		public virtual string GetServerKeyAlias()
		{
			return cSharedObj.TU().dWa();
		}

		public virtual string GetServerKeyPassword()
		{

			return cSharedObj.TU().dWF();
		}

		public virtual byte[] GetServerKeyRaw()
		{
			return cSharedObj.TU().ddS();
		}

		/// <summary>
		/// Writes through H, which is separate from K, the same split as on the client key.
		/// </summary>
		public virtual void SetServerKeyRaw(byte[] paArray)
		{
			try 
			{
				cSharedObj.TU().H((byte[])(((byte[])paArray) != null?((byte[])paArray).Clone():null));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetServerKeyRawSegment(byte[] paArray, int idx, int len)
		{
			try 
			{
				cSharedObj.TU().H(ByteConverter.BQ(paArray, idx, len));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void SetServerKeyRawText(String strPasswd)
		{
			try 
			{
				cSharedObj.TU().H(ByteConverter.sQ(strPasswd));
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetServerKeyHash()
		{
			return cSharedObj.TU().ddB();
		}

		public virtual void SetServerKeyHash(string strNewValue)
		{
			try 
			{
				cSharedObj.TU().X(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual int GetServerKeyFormat()
		{
			return cSharedObj.TU().ddN();
		}

		/// <summary>
		/// Same table as GetClientKeyFormatText. For example, 13 maps to SSHPUBLIC_KEY_FILE, which
		/// comes after P7BBLOB at 12 rather than next to SSHPUBLIC_KEY_BLOB at 10.
		/// </summary>
		public virtual string GetServerKeyFormatText()
		{

			try 
			{
				int iTmpKeyType = this.GetServerKeyFormat();
				switch (iTmpKeyType) 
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
					throw new EdiException("The Enum value '" + iTmpKeyType + "' is invalid.");
				}
			}
			catch (EdiException aexc)
			{
				throw new ClientException(aexc);
			}
		}

		/// <summary>
		/// No range check here; any int goes to the server key object's n.
		/// </summary>
		public virtual void SetServerKeyFormat(int enenumval)
		{
			try 
			{
				cSharedObj.TU().n(enenumval);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Same lookup as SetClientKeyFormatText, but it ends in SetServerKeyFormat. An unknown
		/// name or null becomes ClientException.
		/// </summary>
		public virtual void SetServerKeyFormatText(String strenval)
		{
			try 
			{
				if (strenval == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}

				if ("USER".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(0);
				}
				else if ("MACHINE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(1);
				}
				else if ("PFXFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(2);
				}
				else if ("PFXBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(3);
				}
				else if ("JKSFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(4);
				}
				else if ("JKSBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(5);
				}
				else if ("PEMKEY_FILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(6);
				}
				else if ("PEMKEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(7);
				}
				else if ("PUBLIC_KEY_FILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(8);
				}
				else if ("PUBLIC_KEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(9);
				}
				else if ("SSHPUBLIC_KEY_BLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(10);
				}
				else if ("P7BFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(11);
				}
				else if ("P7BBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(12);
				}
				else if ("SSHPUBLIC_KEY_FILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(13);
				}
				else if ("PPKFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(14);
				}
				else if ("PPKBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(15);
				}
				else if ("XMLFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(16);
				}
				else if ("XMLBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(17);
				}
				else if ("JWKFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(18);
				}
				else if ("JWKBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(19);
				}
				else if ("SECURITY_KEY".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(20);
				}
				else if ("BCFKSFILE".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(21);
				}
				else if ("BCFKSBLOB".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(22);
				}
				else if ("PKCS11".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(23);
				}
				else if ("AUTO".Equals(strenval.ToUpper()))
				{
					SetServerKeyFormat(99);
				}
				else
				{
					throw new EdiException("The Enum string value '" + strenval + "' is invalid.");
				}
			}
			catch (EdiException aex)
			{
				throw new ClientException(aex);
			}		
		}
        
		public virtual string GetServerKeyDigest()
		{
			return cSharedObj.TU().dWh();
		}

		public virtual void SetServerKeyDigest(string strNewValue)
		{
			try 
			{
				cSharedObj.TU().U(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetServerKeyDate()
		{
			return cSharedObj.TU().dda();
		}

		public virtual string GetServerKeyDescription()
		{
			return cSharedObj.TU().dWo();
		}

		public virtual string GetServerKeyDisplayName()
		{
			return cSharedObj.TU().dWp();
		}

		public virtual string GetServerKeyUsage()
		{
			return cSharedObj.TU().dWv();
		}

		public virtual string GetServerKeyTag()
		{
			return cSharedObj.TU().dWz();
		}

		public virtual void SetServerKeyTag(string strNewValue)
		{
			try 
			{
				cSharedObj.TU().b(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual int GetServerKeyLength()
		{
			return cSharedObj.TU().dim();
		}

		public virtual void SetServerKeyLength(int iNewValue)
		{
			try 
			{
				cSharedObj.TU().nV(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetServerKeyStatus()
		{
			return cSharedObj.TU().did();
		}

		/// <summary>
		/// Read-only in this class; it has no matching setter.
		/// </summary>
		public virtual string GetSessionId()
		{

			return cSharedObj.n();
		}

		/// <summary>
		/// Writes through the w reached by the ClientContext cast, the same call the constructor
		/// seeds with "none,zlib". GetClientVersion reads it back through ClientContext's c.
		/// </summary>
		public virtual void SetClientVersion(string strNewValue)
		{
			try 
			{
				((ClientContext)cSharedObj).w(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetClientVersion()
		{
			return ((ClientContext)cSharedObj).c();
		}

		/// <summary>
		/// Writes through M on the core. GetEncryptionAlgorithms reads M() the same way, while
		/// GetCipherList reads M() through a ClientContext cast.
		/// </summary>
		public virtual void SetEncryptionAlgorithms(string strNewValue)
		{
			try 
			{
				cSharedObj.M(strNewValue);
			}
			catch (EdiException exc)
			{

				throw new ClientException(exc);
			}
		}

		public virtual string GetCipherList()
		{
			return ((ClientContext)cSharedObj).M();
		}

		/// <summary>
		/// This class has no matching getter. The constructor seeds this setting through the same
		/// cast.
		/// </summary>
		public virtual void SetMacAlgorithms(string strNewValue)
		{
			try 
			{
				((ClientContext)cSharedObj).A(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Reads P(), while the matching setter, SetCompressionAlgorithmList, writes through
		/// H(string).
		/// </summary>
		public virtual string GetCompressionAlgorithms()
		{

			return cSharedObj.P();
		}

		public virtual void SetCompressionAlgorithmList(string strNewValue)
		{
			try 
			{
				cSharedObj.H(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Read-only. It uses ClientContext's H(), while H(string) on the core is the
		/// compression-list setter.
		/// </summary>
		public virtual int GetMaxPacketSize()
		{
			return ((ClientContext)cSharedObj).H();
		}

		/// <summary>
		/// No range check here; the constructor default is 22.
		/// </summary>
		public virtual void SetPort(int iNewValue)
		{
			try 
			{
				cSharedObj.e(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual string GetEncryptionAlgorithms()
		{
			return cSharedObj.M();
		}

		public virtual void SetSubsystem(string strNewValue)
		{
			try 
			{
				((SessionBase)cSharedObj).I(strNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Read-only. It reads pd on the core.
		/// </summary>
		public virtual int GetWindowSize()
		{
			return cSharedObj.pd();
		}

		/// <summary>
		/// No range check here; the constructor default is 60.
		/// </summary>
		public virtual void SetTimeout(int iNewValue)
		{
			try 
			{
				cSharedObj.ddE(iNewValue);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Passes the algorithm name to the core and returns its string result. Failures come back
		/// as ClientException.
		/// </summary>
		public virtual string ComputeHash(string strAlgName)
		{
			try 
			{
				return cSharedObj.ddB(strAlgName);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Returns the core's byte array as it is, with no Clone here, unlike the setters that copy
		/// the arrays they receive.
		/// </summary>
		public virtual byte[] ReadFileBytes(string strRand)
		{
			try 
			{
				return cSharedObj.IM(strRand);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Connect, Authenticate, Rekey, Close and Shutdown each forward one parameterless core
		/// call and add only the ClientException wrapping.
		/// </summary>
		public virtual void Connect()
		{
			try 
			{
				cSharedObj.ph();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void Authenticate()
		{
			try 
			{
				cSharedObj.dTY();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// The byte array is passed on without cloning, unlike the key setters.
		/// </summary>
		public virtual String SignData(byte[] pubKey) 
		{
			try 
			{
				return cSharedObj.Ip(pubKey);
			}
			catch (EdiException exc) 
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Uses w(byte[], string), another overload of the w that receives the private-key
		/// KeyMaterial.
		/// </summary>
		public virtual String ExportKey(byte[] paArray, string strPasswd) 
		{
			try 
			{
				return cSharedObj.w(paArray, strPasswd);
			}
			catch (EdiException exc) 
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Returns the core's byte array without a copy. The array argument is also passed without
		/// cloning.
		/// </summary>
		public virtual byte[] ImportKey(byte[] paArray, string strPasswd) 
		{
			try 
			{
				return cSharedObj.j(paArray, strPasswd);
			}
			catch (EdiException exc) 
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Calls pi() on the core, which is a different path from Disconnect, which passes a
		/// ResetRequest to wR.
		/// </summary>
		public virtual void Reset()
		{
			try 
			{
				cSharedObj.pi();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		public virtual void Rekey()
		{
			try 
			{
				cSharedObj.pR();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}        
		
		/// <summary>
		/// The cast to NativeStream throws InvalidCastException for a stream of any other type.
		/// That is not an EdiException, so it escapes the catch unwrapped. A null stream casts
		/// without error.
		/// </summary>
		public virtual void SetInputStream(Stream inStream)
		{
			try 
			{
				cSharedObj.G((NativeStream)inStream);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Shares the name G with the input-stream setter's core call, but is the overload that
		/// takes a byte array and two algorithm names.
		/// </summary>
		public virtual byte[] ComputeSignature(byte[] val, string strSignAlgo, string strHashAlgo)
		{
			try 
			{
				return cSharedObj.G(val, strSignAlgo, strHashAlgo);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Follows the same cast rule as SetInputStream, with the result passed to V.
		/// </summary>
		public virtual void SetOutputStream(Stream outStream)
		{
			try 
			{
				cSharedObj.V((NativeStream)outStream);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Close and Shutdown reach different core members, dTN and dTa.
		/// </summary>
		public virtual void Close()
		{
			try 
			{
				cSharedObj.dTN();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}

		/// <summary>
		/// Passes mode unchanged. r(string, int) is an overload distinct from the r(bool) behind
		/// SetCompressionEnabled.
		/// </summary>
		public virtual void OpenChannel(string localFile, int mode)
		{
			try 
			{
				cSharedObj.r(localFile, mode);
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}		

		public virtual void Shutdown()
		{
			try 
			{
				cSharedObj.dTa();
			}
			catch (EdiException exc)
			{
				throw new ClientException(exc);
			}
		}
        
		/// <summary>
		/// Each Notify method runs only when a sink was given; otherwise the call is dropped, with
		/// nothing stored or queued. This one uses the two-argument Q overload, and NotifyHostKey
		/// uses the four-argument Q overload.
		/// </summary>
		public virtual void NotifyMessage(int bytePerSecond,String direction) 
		{
			if (oEvents!=null) 
			{
				oEvents.Q(bytePerSecond, direction);
			}
		}
        
		/// <summary>
		/// Forwards to the three-argument A overload. NotifyAuthRequest uses a different A overload
		/// that takes five arguments.
		/// </summary>
		public virtual void NotifyPrompt(string transferredFileName,int bytesTransferred,string direction) 
		{
			if (oEvents!=null) 
			{
				oEvents.A(transferredFileName, bytesTransferred, direction);
			}
		}
        
		public virtual void NotifyError(int bytesInBuffer,String buffer) 
		{
			if (oEvents!=null) 
			{
				oEvents.l(bytesInBuffer, buffer);
			}
		}        
        
		public virtual void NotifyHostKey(int newState,string oldState,string desc,string msg)
		{
			if (oEvents != null) 
			{
				oEvents.Q(newState, oldState, desc, msg);
			}
		}
        
		public virtual void NotifyChallenge(int newState,string oldState,string desc,string msg,string hint)
		{
			if (oEvents != null) 
			{
				oEvents.d(newState, oldState, desc, msg, hint);
			}
		}
        
		public virtual void NotifyAuthBanner(int errCode,string errDesc,string errMsg)
		{
			if (oEvents != null) 
			{
				oEvents.J(errCode, errDesc, errMsg);
			}
		}
        
		/// <summary>
		/// The array reference itself is passed, so the sink sees the caller's elements and any
		/// change it makes to them.
		/// </summary>
		public virtual void NotifyKeyboardPrompts(String[] hostKeyInfo)
		{
			if (oEvents!=null) 
			{
				oEvents.O(hostKeyInfo);
			}
		}
        
		public virtual void NotifyAuthRequest(string host,string keyAlgo,string keyData,String[] fingerPrints,bool fLikeKnownHostEntry)
		{
			if (oEvents!=null) 
			{
				oEvents.A(host, keyAlgo, keyData, fingerPrints, fLikeKnownHostEntry);
			}
		}
        
		/// <summary>
		/// bAccepted is passed as an array reference, so values the sink writes into it are visible
		/// to the caller after this returns.
		/// </summary>
		public virtual void NotifyServerKey(byte[] gex, string qualifiers, string hash, string keyType, string key, string comment, bool[] bAccepted)
		{
			if (oEvents!=null) 
			{
				oEvents.c(gex, qualifiers, hash, keyType, key, comment, bAccepted);
			}
		}
        
		public virtual void NotifyDisconnect(string banner)
		{
			if (oEvents!=null) 
			{
				oEvents.v(banner);
			}
		}
        
		public virtual void NotifyMethodList(int mode,string prompt,string name,string instruction,String[] oPrompts)
		{
			if (oEvents!=null) 
			{
				oEvents.M(mode, prompt, name, instruction, oPrompts);
			}
		}
        
		/// <summary>
		/// All seven arguments, including the data array, are forwarded in order without copying.
		/// </summary>
		public virtual void NotifyChannelData(int num_bytes,string dir,string phase,string progressUnitName,long nLen,int enenumval,byte[] data)
		{
			if (oEvents!=null) 
			{
				oEvents.x(num_bytes, dir, phase, progressUnitName, nLen, enenumval, data);
			}
		}
    }
}
