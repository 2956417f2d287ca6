/*
 * Wraps a single SettingsCore instance behind a large set of get, set and action methods, each of
 * which forwards to that core and adds little logic of its own. The constructor builds the core,
 * passing this object and a tag, then seeds a fixed list of defaults through the same core calls
 * the public setters use later. Key and certificate members come in groups, and each group goes
 * through one core accessor (j, M, pu, UJ, UM, Uy) or one indexed list (tk, tb, G); every method
 * calls that accessor again instead of caching its result. Setters, actions and the enum name
 * converters turn EdiException into ClientException, while most plain getters let core exceptions
 * through unchanged. The NotifyHandler methods forward events to the optional ISettingsHandler
 * given at construction. Dispose releases the core, and any core-backed method called after that
 * dereferences a null field.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Transactions;
using System.Web;
using System.Windows.Forms;

namespace Archiving
{
	/// <summary>
	/// Holds only two fields, core and handler, so every setting read or written through this class
	/// lives inside the SettingsCore instance. The public methods are thin forwarders grouped by
	/// the core accessor they use, and a new member added to a group should follow the same
	/// accessor and the same exception translation.
	/// </summary>
	internal class SecureClientSettings : ISettingsBase, ISettingsAccessor, ISecureClient, IDisposable
	{
		/// <summary>
		/// Delegates to the handler constructor with a null handler. An instance built this way
		/// drops every NotifyHandler call, because each of those methods checks handler for null
		/// before forwarding.
		/// </summary>
		public SecureClientSettings() : this(null)
		{}

		/// <summary>
		/// Delegates with a null tag; the three-argument constructor then uses this object itself
		/// as the tag passed to SettingsCore.
		/// </summary>
		public SecureClientSettings(ISettingsHandler settingsHandler) : this(settingsHandler, null)
		{}

		/// <summary>
		/// The single SettingsCore behind every getter, setter and action. It is set once in the
		/// constructor and cleared to null by Dispose, after which any method that dereferences it
		/// throws NullReferenceException.
		/// </summary>
		private SettingsCore core = null;
		/// <summary>
		/// Optional receiver for the NotifyHandler methods. The settings accessors never touch it,
		/// and null is allowed because each forwarder checks it before calling.
		/// </summary>
		private ISettingsHandler handler = null;

		/// <summary>
		/// Stores the handler, creates the core, then applies a fixed sequence of defaults through
		/// the same core calls the public setters use. A fresh instance therefore starts from those
		/// defaults until a setter replaces them.
		/// </summary>
		public SecureClientSettings(ISettingsHandler settingsHandler, object tag)
		{
			// Assigned before the core is built, so the handler is already in place if
			// SettingsCore's constructor or one of the default calls below calls back into this
			// object.
			handler = settingsHandler;

			try
			{
				// Passes this object as the owner and, when no tag is given, as the tag too. For
				// example, new SecureClientSettings(h) reaches here with tag null, so both
				// arguments are this.
				this.core = new SettingsCore(this, tag == null ? this : tag);
				
				// Same core call as SetAuthentication(Int32). The string overload pairs 0 with
				// "USER_PASSWORD", so that is the starting authentication choice.
				core.dWQ(0);
				
				// Same call as SetLoggingEnabled, so logging starts switched off.
				core.jl(false);
				
				// The host name and port start through the same calls as SetHostName and
				// SetHostPort, with an empty name and port 0.
				core.V("");
				core.Z((Int32)0);
				// Same call as SetSessionTimeout, seeding the value 1 (0x0001).
				core.n((Int32)0x0001);
				// Same call as SetCertificateFingerprint, seeding an empty fingerprint.
				core.P("");
				// Same call as SetCertificateEntryBase, seeding the string "SHA256".
				// GetCertificateEntryBase reads through core.b() instead.
				core.dQa("SHA256");
				// Same call as SetClientCertificateMode(Int32); the string overload pairs 0 with
				// "AUTOMATIC".
				core.su(0);
				// Same call as SetTlsMode(Int32); the string overload pairs 3 with "NONE".
				core.sD(3);
				// Same call as SetTlsVersion, seeding 0x003C, which is 60 in decimal.
				core.ddE((Int32)0x003C);
				// Same call as SetTlsCipherSuite, seeding an empty cipher suite string.
				core.q("");
			} catch(EdiException)
			{
				// An EdiException from any default call is dropped here. The steps after the
				// failing one are not applied, but construction still completes. If SettingsCore's
				// own constructor threw it, core stays null. Exceptions of other types are not
				// caught and abort construction.
				;
			}
		}

		/// <summary>
		/// Releases the core through its IDisposable implementation, reached by the explicit
		/// interface cast.
		/// </summary>
		public void Dispose()
		{
			// The null check turns a second Dispose call into a no-op instead of disposing the
			// core twice.
			if (core != null)
			{
				((IDisposable)core).Dispose();
				
				// Clearing the field is what lets a repeated Dispose skip the core. It also means
				// any later core-backed method throws NullReferenceException rather than using a
				// disposed core.
				core = null;
			}
		}

		/// <summary>
		/// Plain getter with no try block, so an exception from core.vg() reaches the caller
		/// unwrapped. The setters, by contrast, rethrow EdiException as ClientException.
		/// </summary>
		public virtual Int32 GetAuthentication()
		{
			Int32 _result = (Int32)core.vg();
			
			return _result;
		}

		/// <summary>
		/// Turns the numeric authentication value into its upper-case name using a fixed table of 0
		/// to 7; for example, a stored 5 returns "SASLDIGEST_MD5". The table is the inverse of the
		/// string overload of SetAuthentication.
		/// </summary>
		public virtual String GetAuthenticationName()
		{
			Int32 val;

			try
			{
				// Reads through the virtual GetAuthentication, so a subclass that overrides it
				// also changes what this method names.
				val = GetAuthentication();
				
				switch(val)
				{
					case 0:
						return "USER_PASSWORD";

					case 1:
						return "CRAMMD5";

					case 2:
						return "NTLM";

					case 3:
						return "APOP";

					case 4:
						return "SASLPLAIN";

					case 5:
						return "SASLDIGEST_MD5";

					case 6:
						return "KERBEROS";

					case 7:
						return "XOAUTH2";

					default:
						// Values outside 0 to 7 throw here, and the catch below rewraps them at
						// once. For example, 8 surfaces as a ClientException built from an
						// EdiException whose message is "The Enum value '8' is invalid.".
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				// Only EdiException is caught; an exception of any other type from
				// GetAuthentication passes through as is.
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Forwards the number with no range check of its own. This method accepts any Int32,
		/// including values such as 8 that GetAuthenticationName rejects.
		/// </summary>
		public virtual void SetAuthentication(Int32 _value)
		{
			try
			{
				core.dWQ(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Maps a case-insensitive name onto the numeric overload; for example, "xoauth2"
		/// upper-cases to "XOAUTH2" and calls SetAuthentication(7).
		/// </summary>
		public virtual void SetAuthentication(String value)
		{
			try
			{
				// Null is rejected before ToUpper, which would otherwise throw
				// NullReferenceException. The EdiException thrown here is converted to
				// ClientException by the catch at the end.
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				// ToUpper makes matching case-insensitive, but surrounding spaces are not trimmed,
				// so " NTLM" falls to the default branch.
				switch(value.ToUpper())
				{
					case "USER_PASSWORD":
						this.SetAuthentication(0);
						
						break;
	
					case "CRAMMD5":
						this.SetAuthentication(1);
						
						break;
	
					case "NTLM":
						this.SetAuthentication(2);
						
						break;
	
					case "APOP":
						this.SetAuthentication(3);
						
						break;
	
					case "SASLPLAIN":
						this.SetAuthentication(4);
						
						break;
	
					case "SASLDIGEST_MD5":
						this.SetAuthentication(5);
						
						break;
	
					case "KERBEROS":
						this.SetAuthentication(6);
						
						break;
	
					case "XOAUTH2":
						this.SetAuthentication(7);
						
						break;
	
					default:
						// Any unlisted name ends here and leaves the stored authentication value
						// unchanged, because no setter call has run.
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default-constructed KeyMaterial to core.dQx. SetUserCertificate and every
		/// AddCertificate overload use that same call, so resetting and setting differ only in
		/// which KeyMaterial constructor builds the argument.
		/// </summary>
		public virtual void ResetUserCertificate()
		{
			try
			{
				core.dQx(new KeyMaterial());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the KeyMaterial from the string as given; no copy is needed because .NET strings
		/// are immutable.
		/// </summary>
		public virtual void SetUserCertificate(String certificateData)
		{
			try
			{
				core.dQx(new KeyMaterial(certificateData));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the array before building the KeyMaterial, so later changes the caller makes to
		/// certificateData do not reach the object passed on. A null array is passed on as null
		/// rather than throwing on Clone.
		/// </summary>
		public virtual void SetUserCertificate(Byte[] certificateData)
		{
			try
			{
				core.dQx(new KeyMaterial(certificateData == null ? null : (Byte[])certificateData.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Six AddCertificate overloads follow, differing only in which KeyMaterial constructor
		/// they call. Each passes the result to core.dQx and converts EdiException to
		/// ClientException.
		/// </summary>
		public virtual void AddCertificate(Int32 asym_key_source, String filename, String password, String cert_subject)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, filename, password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificate(Int32 asym_key_source, String filename, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, filename, password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Mixes a file name with a blob; only the blob is cloned, and null is kept as null.
		/// </summary>
		public virtual void AddCertificate(Int32 asym_key_source, String filename, String password, Byte[] blob_value)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, filename, password, blob_value == null ? null : (Byte[])blob_value.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			} 
		}

		/// <summary>
		/// Blob-first variant: the byte source replaces the file name as the second argument, and
		/// it is cloned so the caller can reuse the buffer after the call.
		/// </summary>
		public virtual void AddCertificate(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}	
		}

		public virtual void AddCertificate(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Both byte arrays are cloned independently, and either may be null without affecting the
		/// other.
		/// </summary>
		public virtual void AddCertificate(Int32 asym_key_source, Byte[] blob_bytes, String password, Byte[] esn_bytes)
		{
			try
			{
				core.dQx(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, esn_bytes == null ? null : (Byte[])esn_bytes.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual Boolean HasPrivateKey()
		{
			try
			{						
				return core.j() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Each Key method calls core.j() anew and reads from whatever it returns, so nothing is
		/// cached in this class. If core.j() returns null, the member access throws
		/// NullReferenceException, which is not wrapped here.
		/// </summary>
		public virtual String GetKeyName()
		{
			String _result = core.j().dWW();
			
			return _result;
		}

		/// <summary>
		/// Returns the array exactly as core.j().ddu() yields it; unlike the byte setters, no Clone
		/// is applied in this method.
		/// </summary>
		public virtual Byte[] GetKeyData()
		{
			Byte[] _result = core.j().ddu();
			
			return _result;
		}

		/// <summary>
		/// Clones the input, so changing the caller's array afterwards does not alter the array
		/// handed to K.
		/// </summary>
		public virtual void SetKeyData(Byte[] data)
		{
			try
			{
				core.j().K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Passes buffer, offset and count unchanged to ByteConverter.BQ and hands its result to K.
		/// This method checks none of the three itself, so any bounds check happens beyond this
		/// method.
		/// </summary>
		public virtual void SetKeyData(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				core.j().K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// String overload: the text goes through ByteConverter.sQ before reaching the same K call
		/// as the byte overloads.
		/// </summary>
		public virtual void SetKeyData(String data)
		{
			try
			{
				core.j().K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetKeyPassword()
		{
			String _result = core.j().dWi();
			
			return _result;
		}
		
		public virtual String GetKeyFile()
		{
			String _result = core.j().dWm();
			
			return _result;
		}

		/// <summary>
		/// Forwards to core.j().y. Failures here surface as ClientException, while the matching
		/// GetKeyFile has no try block and lets core exceptions through unchanged.
		/// </summary>
		public virtual void SetKeyFile(String value)
		{
			try
			{
				core.j().y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetKeyAlias()
		{
			String _result = core.j().dih();
			
			return _result;
		}

		public virtual String GetKeyStore()
		{
			String _result = core.j().dik();
			
			return _result;
		}

		public virtual String GetKeyStoreType()
		{
			String _result = core.j().diR();
			
			return _result;
		}

		public virtual String GetKeyAlgorithm()
		{
			String _result = core.j().dWR();
			
			return _result;
		}

		public virtual String GetKeyPath()
		{
			String _result = core.j().dWB();
			
			return _result;
		}
		
		public virtual Boolean HasKeyPassword()
		{
			Boolean _result = core.j().dWS();
			
			return _result;
		}

		public virtual String GetKeyProvider()
		{
			String _result = core.j().dWl();
			
			return _result;
		}

		public virtual String GetKeyContainer()
		{
			String _result = core.j().dWN();
			
			return _result;
		}

		public virtual String GetKeyThumbprint()
		{
			String _result = core.j().dWx();
			
			return _result;
		}

		public virtual void SetKeyPath(String value)
		{
			try
			{
				core.j().j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetKeyLength()
		{
			Int32 _result = (Int32)core.j().dWY();
			
			return _result;
		}

		public virtual String GetKeyUsage()
		{
			String _result = core.j().dWa();
			
			return _result;
		}

		public virtual String GetKeyFormat()
		{
			String _result = core.j().dWF();
			
			return _result;
		}

		/// <summary>
		/// Returns the array from core.j().ddS() directly; no copy is made here, unlike the
		/// incoming arrays the setters clone.
		/// </summary>
		public virtual Byte[] GetKeyBlob()
		{
			Byte[] _result = core.j().ddS();
			
			return _result;
		}

		/// <summary>
		/// Same three-overload pattern as SetKeyData, but all three reach core.j().H instead of K.
		/// The byte overload clones, the range overload goes through ByteConverter.BQ and the
		/// string overload through ByteConverter.sQ.
		/// </summary>
		public virtual void SetKeyBlob(Byte[] data)
		{
			try
			{
				core.j().H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetKeyBlob(Byte[] buffer, Int32 offset, Int32 count)
		{ 
			try
			{
				core.j().H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetKeyBlob(String data)
		{
			try
			{
				core.j().H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetKeyComment()
		{
			String _result = core.j().ddB();
			
			return _result;
		}

		public virtual void SetKeyComment(String value)
		{
			try
			{
				core.j().X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Numeric format code. GetKeyFileFormatName turns it into a name, and
		/// SetKeyFileFormat(String) performs the reverse lookup.
		/// </summary>
		public virtual Int32 GetKeyFileFormat()
		{
			Int32 _result = (Int32)core.j().ddN();
			
			return _result;
		}

		/// <summary>
		/// Names the key file format using a table of 0 to 23 plus 99. The same table is repeated
		/// for the certificate key, server certificate, client certificate and client certificate
		/// entry groups, in five name getters and five string setters. A new format has to be added
		/// to all ten switch statements to keep them consistent.
		/// </summary>
		public virtual String GetKeyFileFormatName()
		{
			Int32 val;

			try
			{
				val = GetKeyFileFormat();
				
				switch(val)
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

					// 99 sits apart from the contiguous 0 to 23 range, so codes 24 to 98 have no
					// name and fall to the default branch.
					case 99:
						return "AUTO";

					// An unknown code such as 24 throws here and is rewrapped as ClientException
					// by the catch below.
					default:
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores any Int32 without checking it against the name table.
		/// </summary>
		public virtual void SetKeyFileFormat(Int32 _value)
		{
			try
			{
				core.j().n(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reverse of GetKeyFileFormatName: for example, "pemkey_file" becomes "PEMKEY_FILE" and
		/// stores 6, and "auto" stores 99.
		/// </summary>
		public virtual void SetKeyFileFormat(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "USER":
						this.SetKeyFileFormat(0);
						
						break;
	
					case "MACHINE":
						this.SetKeyFileFormat(1);
						
						break;
	
					case "PFXFILE":
						this.SetKeyFileFormat(2);
						
						break;
	
					case "PFXBLOB":
						this.SetKeyFileFormat(3);
						
						break;
	
					case "JKSFILE":
						this.SetKeyFileFormat(4);
						
						break;
	
					case "JKSBLOB":
						this.SetKeyFileFormat(5);
						
						break;
	
					case "PEMKEY_FILE":
						this.SetKeyFileFormat(6);
						
						break;
	
					case "PEMKEY_BLOB":
						this.SetKeyFileFormat(7);
						
						break;
	
					case "PUBLIC_KEY_FILE":
						this.SetKeyFileFormat(8);
						
						break;
	
					case "PUBLIC_KEY_BLOB":
						this.SetKeyFileFormat(9);
						
						break;
	
					case "SSHPUBLIC_KEY_BLOB":
						this.SetKeyFileFormat(10);
						
						break;
	
					case "P7BFILE":
						this.SetKeyFileFormat(11);
						
						break;
	
					case "P7BBLOB":
						this.SetKeyFileFormat(12);
						
						break;
	
					case "SSHPUBLIC_KEY_FILE":
						this.SetKeyFileFormat(13);
						
						break;
	
					case "PPKFILE":
						this.SetKeyFileFormat(14);
						
						break;
	
					case "PPKBLOB":
						this.SetKeyFileFormat(15);
						
						break;
	
					case "XMLFILE":
						this.SetKeyFileFormat(16);
						
						break;
	
					case "XMLBLOB":
						this.SetKeyFileFormat(17);
						
						break;
	
					case "JWKFILE":
						this.SetKeyFileFormat(18);
						
						break;
	
					case "JWKBLOB":
						this.SetKeyFileFormat(19);
						
						break;
	
					case "SECURITY_KEY":
						this.SetKeyFileFormat(20);
						
						break;
	
					case "BCFKSFILE":
						this.SetKeyFileFormat(21);
						
						break;
	
					case "BCFKSBLOB":
						this.SetKeyFileFormat(22);
						
						break;
	
					case "PKCS11":
						this.SetKeyFileFormat(23);
						
						break;
	
					// The only name whose code lies outside 0 to 23.
					case "AUTO":
						this.SetKeyFileFormat(99);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The hash-related key getters read straight through core.j() with no try block, like the
		/// other Key getters.
		/// </summary>
		public virtual String GetKeyHash()
		{
			String _result = core.j().dWh();
			
			return _result;
		}

		public virtual void SetKeyHashFile(String value)
		{
			try
			{
				core.j().U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetKeyHashName()
		{
			String _result = core.j().dda();
			
			return _result;
		}

		public virtual String GetKeyHashAlgorithm()
		{
			String _result = core.j().dWo();
			
			return _result;
		}

		public virtual String GetKeyHashValue()
		{
			String _result = core.j().dWp();
			
			return _result;
		}

		public virtual String GetKeyHashSalt()
		{
			String _result = core.j().dWv();
			
			return _result;
		}

		public virtual String GetKeyHashIterations()
		{
			String _result = core.j().dWz();
			
			return _result;
		}

		public virtual void SetKeyHashSalt(String value)
		{
			try
			{
				core.j().b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetProxyType()
		{
			Int32 _result = (Int32)core.j().dim();
			
			return _result;
		}

		public virtual void SetProxyType(Int32 value)
		{
			try
			{
				core.j().nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetProxyHost()
		{
			String _result = core.j().did();
			
			return _result;
		}

		public virtual void SetProxyHost(String value)
		{
			try
			{
				core.jj(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Unwrapped getter: an EdiException from core.po() is not turned into ClientException.
		/// </summary>
		public virtual Boolean IsProxyEnabled()
		{
			Boolean _result = core.po();
			
			return _result;
		}

		public virtual void SetProxyEnabled(Boolean value)
		{
			try
			{
				core.dWd(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clears by handing a freshly constructed ResetRequest to core.wR rather than a
		/// KeyMaterial, unlike the certificate Clear methods.
		/// </summary>
		public virtual void ClearProxyCertificate()
		{
			try
			{
				core.wR(new ResetRequest());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Boolean HasProxyCertificate()
		{
			try
			{						
				return core.Uy() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The proxy certificate and proxy authentication methods all go through core.Uy(), called
		/// once per method. A null result makes the member access throw NullReferenceException.
		/// </summary>
		public virtual Boolean GetProxyCertificateFlag()
		{
			Boolean _result = core.Uy().M();
			
			return _result;
		}

		public virtual void SetProxyCertificateFlag(Boolean value)
		{
			try
			{
				core.Uy().D(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetProxyAuthType()
		{
			Int32 _result = (Int32)core.Uy().K();
			
			return _result;
		}

		/// <summary>
		/// Table with a gap: 0 to 3 are contiguous and 10 is "SOCKS4A", so codes 4 to 9 throw. For
		/// example, 3 gives "SOCKS5" and 4 gives a ClientException.
		/// </summary>
		public virtual String GetProxyAuthTypeName()
		{
			Int32 val;

			try
			{
				val = GetProxyAuthType();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Accepts any Int32, including the 4 to 9 gap that GetProxyAuthTypeName rejects.
		/// </summary>
		public virtual void SetProxyAuthType(Int32 _value)
		{
			try
			{
				core.Uy().K(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Inverse of the name table: "socks4a" upper-cases and stores 10, not 4.
		/// </summary>
		public virtual void SetProxyAuthType(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "NONE":
						this.SetProxyAuthType(0);
						
						break;
	
					case "TUNNEL":
						this.SetProxyAuthType(1);
						
						break;
	
					case "SOCKS4":
						this.SetProxyAuthType(2);
						
						break;
	
					case "SOCKS5":
						this.SetProxyAuthType(3);
						
						break;
	
					case "SOCKS4A":
						this.SetProxyAuthType(10);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Proxy user name read through core.Uy().f(). The setter writes through core.Uy().n, so
		/// each side uses whatever object core.Uy() returns at the time of its own call.
		/// </summary>
		public virtual String GetProxyUserName()
		{
			String _result = core.Uy().f();
			
			return _result;
		}

		public virtual void SetProxyUserName(String value)
		{
			try
			{
				core.Uy().n(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the password string as core.Uy().L() yields it; no copying or masking happens in
		/// this method.
		/// </summary>
		public virtual String GetProxyPassword()
		{
			String _result = core.Uy().L();
			
			return _result;
		}

		public virtual void SetProxyPassword(String value)
		{
			try
			{
				core.Uy().G(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetProxyPort()
		{
			Int32 _result = (Int32)core.Uy().t();
			
			return _result;
		}

		/// <summary>
		/// No range check here: any Int32, including negative values, reaches core.Uy().c.
		/// </summary>
		public virtual void SetProxyPort(Int32 value)
		{
			try
			{
				core.Uy().c(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The domain, like the user name and password, is a plain string pass-through with no
		/// validation in this class.
		/// </summary>
		public virtual String GetProxyDomain()
		{
			String _result = core.Uy().b();
			
			return _result;
		}

		public virtual void SetProxyDomain(String value)
		{
			try
			{
				core.Uy().I(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Boolean IsLoggingEnabled()
		{
			Boolean _result = core.tY();
			
			return _result;
		}

		/// <summary>
		/// IsLoggingEnabled and IsTraceEnabled read two separate core values, and only the former
		/// has a setter in this class.
		/// </summary>
		public virtual Boolean IsTraceEnabled()
		{
			Boolean _result = core.tv();
			
			return _result;
		}

		/// <summary>
		/// Same call the constructor makes with false, so that default holds until this is called.
		/// </summary>
		public virtual void SetLoggingEnabled(Boolean value)
		{
			try
			{
				core.jl(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read-only from this class: there is a setter for the log directory but none for the file
		/// name.
		/// </summary>
		public virtual String GetLogFileName()
		{
			String _result = core.zm();
			
			return _result;
		}

		public virtual String GetLogDirectory()
		{
			String _result = core.pY();
			
			return _result;
		}

		public virtual void SetLogDirectory(String value)
		{
			try
			{
				core.ddv(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The log level is read through core.tC() and written by SetLogLevel through core.H;
		/// neither side checks the range here.
		/// </summary>
		public virtual Int32 GetLogLevel()
		{
			Int32 _result = (Int32)core.tC();
			
			return _result;
		}

		public virtual void SetLogLevel(Int32 value)
		{
			try
			{
				core.H(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetHostName()
		{
			String _result = core.ti();
			
			return _result;
		}

		/// <summary>
		/// Same core.V call the constructor uses to seed an empty host name.
		/// </summary>
		public virtual void SetHostName(String value)
		{
			try
			{
				core.V(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetHostPort()
		{
			Int32 _result = (Int32)core.ta();
			
			return _result;
		}

		/// <summary>
		/// Same core.Z call that seeds port 0 in the constructor; there is no range check here.
		/// </summary>
		public virtual void SetHostPort(Int32 value)
		{
			try
			{
				core.Z(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the host address array directly from core.tG(), without the Clone the setters
		/// apply to incoming arrays.
		/// </summary>
		public virtual Byte[] GetHostAddress()
		{
			Byte[] _result = core.tG();
			
			return _result;
		}

		public virtual String GetLocalName()
		{
			String _result = core.Xt();
			
			return _result;
		}

		/// <summary>
		/// Read-only here: the class has no SetTimeout, and the session timeout getter and setter
		/// use different core calls.
		/// </summary>
		public virtual Int32 GetTimeout()
		{
			Int32 _result = (Int32)core.to();
			
			return _result;
		}

		public virtual String GetServerName()
		{
			String _result = core.Xu();
			
			return _result;
		}

		/// <summary>
		/// Secure state read directly from core.K() without a try block.
		/// </summary>
		public virtual Boolean IsSecure()
		{
			Boolean _result = core.K();
			
			return _result;
		}

		public virtual String GetCipherName()
		{
			String _result = core.tz();
			
			return _result;
		}

		/// <summary>
		/// Indexed access into the list returned by core.tk(). The element is cast to
		/// AttachmentItem, so a different element type throws InvalidCastException, and nothing
		/// here checks _index against the list size.
		/// </summary>
		public virtual String GetItemValue(Int32 _index)
		{
			String _result = ((AttachmentItem)core.tk()[_index]).G();
			
			return _result;
		}

		/// <summary>
		/// Only EdiException is translated. An InvalidCastException from the cast, or any exception
		/// raised by indexing the list, passes through unchanged.
		/// </summary>
		public virtual void SetItemValue(Int32 _index, String value)
		{
			try
			{
				((AttachmentItem)core.tk()[_index]).A(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Item text uses the same indexed AttachmentItem lookup as GetItemValue, reading r()
		/// instead of G().
		/// </summary>
		public virtual String GetItemText(Int32 _index)
		{
			String _result = ((AttachmentItem)core.tk()[_index]).r();
			
			return _result;
		}

		public virtual void SetItemText(Int32 _index, String value)
		{
			try
			{
				((AttachmentItem)core.tk()[_index]).b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The session id is read-only here; the class offers no setter for it.
		/// </summary>
		public virtual String GetSessionId()
		{
			String _result = core.ts();
			
			return _result;
		}

		/// <summary>
		/// The constructor seeds this value through core.n with 1, and SetSessionTimeout writes
		/// through that same call.
		/// </summary>
		public virtual Int32 GetSessionTimeout()
		{
			Int32 _result = (Int32)core.tN();
			
			return _result;
		}

		public virtual void SetSessionTimeout(Int32 value)
		{
			try
			{
				core.n(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Entry methods index the list returned by core.tb() and cast each element to
		/// SettingsItem. The list is requested again on every call, so an index only refers to the
		/// list as it stands at that moment.
		/// </summary>
		public virtual String GetEntryName(Int32 _index)
		{
			String _result = ((SettingsItem)core.tb()[_index]).dWh();
			
			return _result;
		}

		public virtual void SetEntryName(Int32 _index, String value)
		{
			try
			{
				((SettingsItem)core.tb()[_index]).O(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetEntryValue(Int32 _index)
		{
			String _result = ((SettingsItem)core.tb()[_index]).dWg();
			
			return _result;
		}

		public virtual void SetEntryValue(Int32 _index, String value)
		{
			try
			{
				((SettingsItem)core.tb()[_index]).j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetEntryComment(Int32 _index)
		{
			String _result = ((SettingsItem)core.tb()[_index]).dWk();
			
			return _result;
		}

		public virtual void SetEntryComment(Int32 _index, String value)
		{
			try
			{
				((SettingsItem)core.tb()[_index]).I(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetEntryFlags(Int32 _index)
		{
			Int32 _result = (Int32)((SettingsItem)core.tb()[_index]).dWR();
			
			return _result;
		}

		/// <summary>
		/// Stores the flags as one Int32 without masking or checking any bits.
		/// </summary>
		public virtual void SetEntryFlags(Int32 _index, Int32 value)
		{
			try
			{
				((SettingsItem)core.tb()[_index]).c(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The certificate status getters read directly from core with no try block, so they
		/// surface core exceptions unwrapped.
		/// </summary>
		public virtual String GetCertificateName()
		{
			String _result = core.XX();
			
			return _result;
		}

		public virtual Boolean IsCertificateValid()
		{
			Boolean _result = core.O();
			
			return _result;
		}

		/// <summary>
		/// Index of the current certificate, converted to Int32 from core.tp().
		/// </summary>
		public virtual Int32 GetCertificateIndex()
		{
			Int32 _result = (Int32)core.tp();
			
			return _result;
		}

		public virtual String GetCertificateSubject()
		{
			String _result = core.tq();
			
			return _result;
		}

		public virtual String GetCertificateIssuer()
		{
			String _result = core.tw();
			
			return _result;
		}

		public virtual String GetCertificateSerial()
		{
			String _result = core.XY();
			
			return _result;
		}

		public virtual String GetCertificateThumbprint()
		{
			String _result = core.th();
			
			return _result;
		}

		public virtual String GetCertificateFingerprint()
		{
			String _result = core.td();
			
			return _result;
		}

		/// <summary>
		/// Same core.P call the constructor uses to seed an empty fingerprint.
		/// </summary>
		public virtual void SetCertificateFingerprint(String value)
		{
			try
			{
				core.P(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Certificate list group: Clear, both AddCertificateFile overloads and every
		/// AddCertificateEntry overload pass a new KeyMaterial to core.dQY, so they differ only in
		/// how that argument is built.
		/// </summary>
		public virtual void ClearCertificateList()
		{
			try
			{
				core.dQY(new KeyMaterial());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificateFile(String certificateData)
		{
			try
			{
				core.dQY(new KeyMaterial(certificateData));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Cloned before wrapping, with null passed through, so the caller may reuse the array
		/// after the call.
		/// </summary>
		public virtual void AddCertificateFile(Byte[] certificateData)
		{
			try
			{
				core.dQY(new KeyMaterial(certificateData == null ? null : (Byte[])certificateData.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificateEntry(Int32 asym_key_source, String filename, String password, String cert_subject)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, filename, password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificateEntry(Int32 asym_key_source, String filename, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, filename, password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void AddCertificateEntry(Int32 asym_key_source, String filename, String password, Byte[] blob_value)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, filename, password, blob_value == null ? null : (Byte[])blob_value.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			} 
		}

		public virtual void AddCertificateEntry(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}	
		}

		public virtual void AddCertificateEntry(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntry(Int32 asym_key_source, Byte[] blob_bytes, String password, Byte[] esn_bytes)
		{
			try
			{
				core.dQY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, esn_bytes == null ? null : (Byte[])esn_bytes.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual Boolean HasCertificateKey()
		{
			try
			{						
				return core.M() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The certificate key methods mirror the Key group but go through core.M() instead of
		/// core.j(). As there, a null result throws NullReferenceException on member access.
		/// </summary>
		public virtual String GetCertificateKeyName()
		{
			String _result = core.M().dWW();
			
			return _result;
		}

		public virtual Byte[] GetCertificateKeyData()
		{
			Byte[] _result = core.M().ddu();
			
			return _result;
		}

		/// <summary>
		/// The byte overload clones into core.M().K. The range overload that follows goes through
		/// ByteConverter.BQ and the string overload through ByteConverter.sQ.
		/// </summary>
		public virtual void SetCertificateKeyData(Byte[] data)
		{
			try
			{
				core.M().K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateKeyData(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				core.M().K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateKeyData(String data)
		{
			try
			{
				core.M().K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateKeyFile()
		{
			String _result = core.M().dWi();
			
			return _result;
		}
		
		public virtual String GetCertificateKeyPath()
		{
			String _result = core.M().dWm();
			
			return _result;
		}

		public virtual void SetCertificateKeyPath(String value)
		{
			try
			{
				core.M().y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateKeyAlias()
		{
			String _result = core.M().dih();
			
			return _result;
		}

		public virtual String GetCertificateKeyStore()
		{
			String _result = core.M().dik();
			
			return _result;
		}

		public virtual String GetCertificateKeyStoreType()
		{
			String _result = core.M().diR();
			
			return _result;
		}

		public virtual String GetCertificateKeyAlgorithm()
		{
			String _result = core.M().dWR();
			
			return _result;
		}

		public virtual String GetCertificateKeyProvider()
		{
			String _result = core.M().dWB();
			
			return _result;
		}
		
		public virtual Boolean HasCertificateKeyPassword()
		{
			Boolean _result = core.M().dWS();
			
			return _result;
		}

		public virtual String GetCertificateKeyContainer()
		{
			String _result = core.M().dWl();
			
			return _result;
		}

		public virtual String GetCertificateKeyThumbprint()
		{
			String _result = core.M().dWN();
			
			return _result;
		}

		public virtual String GetCertificateKeyLength()
		{
			String _result = core.M().dWx();
			
			return _result;
		}

		public virtual void SetCertificateKeyLength(String value)
		{
			try
			{
				core.M().j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetCertificateKeyUsage()
		{
			Int32 _result = (Int32)core.M().dWY();
			
			return _result;
		}

		public virtual String GetCertificateKeyFormat()
		{
			String _result = core.M().dWa();
			
			return _result;
		}

		public virtual String GetCertificateKeyBlob()
		{
			String _result = core.M().dWF();
			
			return _result;
		}

		/// <summary>
		/// Returns the raw byte array from core.M().ddS(), with no copy made here; the three
		/// SetCertificateKeyComment overloads write through core.M().H.
		/// </summary>
		public virtual Byte[] GetCertificateKeyComment()
		{
			Byte[] _result = core.M().ddS();
			
			return _result;
		}

		public virtual void SetCertificateKeyComment(Byte[] data)
		{
			try
			{
				core.M().H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateKeyComment(Byte[] buffer, Int32 offset, Int32 count)
		{ 
			try
			{
				core.M().H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateKeyComment(String data)
		{
			try
			{
				core.M().H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hash string read from core.M().ddB(); SetCertificateKeyHash writes through core.M().X.
		/// </summary>
		public virtual String GetCertificateKeyHash()
		{
			String _result = core.M().ddB();
			
			return _result;
		}

		public virtual void SetCertificateKeyHash(String value)
		{
			try
			{
				core.M().X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetCertificateKeyFileFormat()
		{
			Int32 _result = (Int32)core.M().ddN();
			
			return _result;
		}

		/// <summary>
		/// Same 0 to 23 plus 99 table as GetKeyFileFormatName, applied to the value from
		/// GetCertificateKeyFileFormat; for example, 16 yields "XMLFILE".
		/// </summary>
		public virtual String GetCertificateKeyFileFormatName()
		{
			Int32 val;

			try
			{
				val = this.GetCertificateKeyFileFormat();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateKeyFileFormat(Int32 _value)
		{
			try
			{
				core.M().n(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Upper-cases the name and maps it to the numeric overload, so "jwkblob" stores 19. Null
		/// and unknown names surface as ClientException.
		/// </summary>
		public virtual void SetCertificateKeyFileFormat(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "USER":
						SetCertificateKeyFileFormat(0);
						
						break;
	
					case "MACHINE":
						SetCertificateKeyFileFormat(1);
						
						break;
	
					case "PFXFILE":
						SetCertificateKeyFileFormat(2);
						
						break;
	
					case "PFXBLOB":
						SetCertificateKeyFileFormat(3);
						
						break;
	
					case "JKSFILE":
						SetCertificateKeyFileFormat(4);
						
						break;
	
					case "JKSBLOB":
						SetCertificateKeyFileFormat(5);
						
						break;
	
					case "PEMKEY_FILE":
						SetCertificateKeyFileFormat(6);
						
						break;
	
					case "PEMKEY_BLOB":
						SetCertificateKeyFileFormat(7);
						
						break;
	
					case "PUBLIC_KEY_FILE":
						SetCertificateKeyFileFormat(8);
						
						break;
	
					case "PUBLIC_KEY_BLOB":
						SetCertificateKeyFileFormat(9);
						
						break;
	
					case "SSHPUBLIC_KEY_BLOB":
						SetCertificateKeyFileFormat(10);
						
						break;
	
					case "P7BFILE":
						SetCertificateKeyFileFormat(11);
						
						break;
	
					case "P7BBLOB":
						SetCertificateKeyFileFormat(12);
						
						break;
	
					case "SSHPUBLIC_KEY_FILE":
						SetCertificateKeyFileFormat(13);
						
						break;
	
					case "PPKFILE":
						SetCertificateKeyFileFormat(14);
						
						break;
	
					case "PPKBLOB":
						SetCertificateKeyFileFormat(15);
						
						break;
	
					case "XMLFILE":
						SetCertificateKeyFileFormat(16);
						
						break;
	
					case "XMLBLOB":
						SetCertificateKeyFileFormat(17);
						
						break;
	
					case "JWKFILE":
						SetCertificateKeyFileFormat(18);
						
						break;
	
					case "JWKBLOB":
						SetCertificateKeyFileFormat(19);
						
						break;
	
					case "SECURITY_KEY":
						SetCertificateKeyFileFormat(20);
						
						break;
	
					case "BCFKSFILE":
						SetCertificateKeyFileFormat(21);
						
						break;
	
					case "BCFKSBLOB":
						SetCertificateKeyFileFormat(22);
						
						break;
	
					case "PKCS11":
						SetCertificateKeyFileFormat(23);
						
						break;
	
					case "AUTO":
						SetCertificateKeyFileFormat(99);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateKeyHashName()
		{
			String _result = core.M().dWh();
			
			return _result;
		}

		public virtual void SetCertificateKeyHashName(String value)
		{
			try
			{
				core.M().U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateKeyHashAlgorithm()
		{
			String _result = core.M().dda();
			
			return _result;
		}

		public virtual String GetCertificateKeyHashValue()
		{
			String _result = core.M().dWo();
			
			return _result;
		}

		public virtual String GetCertificateKeyHashSalt()
		{
			String _result = core.M().dWp();
			
			return _result;
		}

		public virtual String GetCertificateKeyHashIterations()
		{
			String _result = core.M().dWv();
			
			return _result;
		}

		public virtual String GetCertificateKeyHashLength()
		{
			String _result = core.M().dWz();
			
			return _result;
		}

		public virtual void SetCertificateKeyHashLength(String value)
		{
			try
			{
				core.M().b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetCertificateKeyHashType()
		{
			Int32 _result = (Int32)core.M().dim();
			
			return _result;
		}

		public virtual void SetCertificateKeyHashType(Int32 value)
		{
			try
			{
				core.M().nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateKeyHashFormat()
		{
			String _result = core.M().did();
			
			return _result;
		}

		/// <summary>
		/// Indexed certificate entries come from the list core.G() returns, cast to KeyMaterial on
		/// each call. _index is not checked here, and a wrong element type throws
		/// InvalidCastException.
		/// </summary>
		public virtual String GetCertificateEntryName(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWW();
			
			return _result;
		}

		public virtual Byte[] GetCertificateEntryData(Int32 _index)
		{
			Byte[] _result = ((KeyMaterial)core.G()[_index]).ddu();
			
			return _result;
		}

		/// <summary>
		/// Unlike GetCertificateEntryData, this passes the entry's ddu() bytes together with
		/// core.ov() to TextCodec2.n and returns the resulting string. Like
		/// GetCertificateEntryCommentText, it wraps EdiException as ClientException.
		/// </summary>
		public virtual String GetCertificateEntryText(Int32 _index)
		{
			try
			{						
				return TextCodec2.n(((KeyMaterial)core.G()[_index]).ddu(), core.ov());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The byte overload clones before calling K on the indexed entry. The range and string
		/// overloads below reach the same K through ByteConverter.BQ and ByteConverter.sQ.
		/// </summary>
		public virtual void SetCertificateEntryData(Int32 _index, Byte[] data)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateEntryData(Int32 _index, Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateEntryData(Int32 _index, String data)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Each indexed getter recasts core.G()[_index], so results for one index can differ
		/// between calls if the list changes in between.
		/// </summary>
		public virtual String GetCertificateEntryPath(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWi();
			
			return _result;
		}
		
		public virtual String GetCertificateEntryKey(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWm();
			
			return _result;
		}

		public virtual void SetCertificateEntryKey(Int32 _index, String value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateEntryAlias(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dih();
			
			return _result;
		}

		public virtual String GetCertificateEntryStore(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dik();
			
			return _result;
		}

		public virtual String GetCertificateEntryStoreType(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).diR();
			
			return _result;
		}

		public virtual String GetCertificateEntryAlgorithm(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWR();
			
			return _result;
		}

		public virtual String GetCertificateEntryProvider(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWB();
			
			return _result;
		}
		
		/// <summary>
		/// Password presence flag for an indexed entry, read without a try block.
		/// </summary>
		public virtual Boolean HasCertificateEntryPassword(Int32 _index)
		{
			Boolean _result = ((KeyMaterial)core.G()[_index]).dWS();
			
			return _result;
		}

		public virtual String GetCertificateEntryContainer(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWl();
			
			return _result;
		}

		public virtual String GetCertificateEntryThumbprint(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWN();
			
			return _result;
		}

		public virtual String GetCertificateEntryLength(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWx();
			
			return _result;
		}

		public virtual void SetCertificateEntryLength(Int32 _index, String value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetCertificateEntryUsage(Int32 _index)
		{
			Int32 _result = (Int32)((KeyMaterial)core.G()[_index]).dWY();
			
			return _result;
		}

		public virtual String GetCertificateEntryFormat(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWa();
			
			return _result;
		}

		public virtual String GetCertificateEntryBlob(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWF();
			
			return _result;
		}

		public virtual Byte[] GetCertificateEntryComment(Int32 _index)
		{
			Byte[] _result = ((KeyMaterial)core.G()[_index]).ddS();
			
			return _result;
		}

		/// <summary>
		/// Same TextCodec2.n route as GetCertificateEntryText, but starting from the entry's ddS()
		/// bytes, the ones GetCertificateEntryComment returns raw.
		/// </summary>
		public virtual String GetCertificateEntryCommentText(Int32 _index)
		{
			try
			{						
				return TextCodec2.n(((KeyMaterial)core.G()[_index]).ddS(), core.ov());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateEntryComment(Int32 _index, Byte[] data)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateEntryComment(Int32 _index, Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetCertificateEntryComment(Int32 _index, String data)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateEntryHash(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).ddB();
			
			return _result;
		}

		public virtual void SetCertificateEntryHash(Int32 _index, String value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetCertificateEntryFileFormat(Int32 _index)
		{
			Int32 _result = (Int32)((KeyMaterial)core.G()[_index]).ddN();
			
			return _result;
		}

		/// <summary>
		/// Indexed setter that stores any Int32 code. There is no name converter for indexed
		/// entries, so the 0 to 23 and 99 table is not applied.
		/// </summary>
		public virtual void SetCertificateEntryFileFormat(Int32 _index, Int32 value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).n(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateEntryHashName(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWh();
			
			return _result;
		}

		public virtual void SetCertificateEntryHashName(Int32 _index, String value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateEntryHashAlgorithm(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dda();
			
			return _result;
		}

		public virtual String GetCertificateEntryHashValue(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWo();
			
			return _result;
		}

		public virtual String GetCertificateEntryHashSalt(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWp();
			
			return _result;
		}

		public virtual String GetCertificateEntryHashIterations(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWv();
			
			return _result;
		}

		public virtual String GetCertificateEntryHashLength(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).dWz();
			
			return _result;
		}

		public virtual void SetCertificateEntryHashLength(Int32 _index, String value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Explicit Int32 conversion of the entry's dim() value; the setter below writes through
		/// nV.
		/// </summary>
		public virtual Int32 GetCertificateEntryHashType(Int32 _index)
		{
			Int32 _result = (Int32)((KeyMaterial)core.G()[_index]).dim();
			
			return _result;
		}

		public virtual void SetCertificateEntryHashType(Int32 _index, Int32 value)
		{
			try
			{
				((KeyMaterial)core.G()[_index]).nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetCertificateEntryHashFormat(Int32 _index)
		{
			String _result = ((KeyMaterial)core.G()[_index]).did();
			
			return _result;
		}

		/// <summary>
		/// Read with core.b(), while SetCertificateEntryBase and the constructor's "SHA256" default
		/// write through core.dQa.
		/// </summary>
		public virtual String GetCertificateEntryBase()
		{
			String _result = core.b();
			
			return _result;
		}

		public virtual void SetCertificateEntryBase(String value)
		{
			try
			{
				core.dQa(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Certificate entries group: Clear and every AddCertificateEntryFile and
		/// AddCertificateEntryData overload pass a new KeyMaterial to core.ddY.
		/// </summary>
		public virtual void ClearCertificateEntries()
		{
			try
			{
				core.ddY(new KeyMaterial());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryFile(String certificateData)
		{
			try
			{
				core.ddY(new KeyMaterial(certificateData));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryFile(Byte[] certificateData)
		{
			try
			{
				core.ddY(new KeyMaterial(certificateData == null ? null : (Byte[])certificateData.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryData(Int32 asym_key_source, String filename, String password, String cert_subject)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, filename, password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryData(Int32 asym_key_source, String filename, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, filename, password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryData(Int32 asym_key_source, String filename, String password, Byte[] blob_value)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, filename, password, blob_value == null ? null : (Byte[])blob_value.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			} 
		}

		public virtual void AddCertificateEntryData(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}	
		}

		public virtual void AddCertificateEntryData(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddCertificateEntryData(Int32 asym_key_source, Byte[] blob_bytes, String password, Byte[] esn_bytes)
		{
			try
			{
				core.ddY(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, esn_bytes == null ? null : (Byte[])esn_bytes.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual Boolean HasServerCertificate()
		{
			try
			{						
				return core.pu() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The server certificate methods follow the same pattern through core.pu(), called once
		/// per method.
		/// </summary>
		public virtual String GetServerCertificateName()
		{
			String _result = core.pu().dWW();
			
			return _result;
		}

		public virtual Byte[] GetServerCertificateData()
		{
			Byte[] _result = core.pu().ddu();
			
			return _result;
		}

		/// <summary>
		/// Clones the array, passing null through, before handing it to core.pu().K.
		/// </summary>
		public virtual void SetServerCertificateData(Byte[] data)
		{
			try
			{
				core.pu().K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetServerCertificateData(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				core.pu().K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetServerCertificateData(String data)
		{
			try
			{
				core.pu().K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The file is read with dWi and the path with dWm, two separate values on core.pu().
		/// </summary>
		public virtual String GetServerCertificateFile()
		{
			String _result = core.pu().dWi();
			
			return _result;
		}
		
		public virtual String GetServerCertificatePath()
		{
			String _result = core.pu().dWm();
			
			return _result;
		}

		public virtual void SetServerCertificatePath(String value)
		{
			try
			{
				core.pu().y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetServerCertificateAlias()
		{
			String _result = core.pu().dih();
			
			return _result;
		}

		public virtual String GetServerCertificateStore()
		{
			String _result = core.pu().dik();
			
			return _result;
		}

		public virtual String GetServerCertificateStoreType()
		{
			String _result = core.pu().diR();
			
			return _result;
		}

		public virtual String GetServerCertificateAlgorithm()
		{
			String _result = core.pu().dWR();
			
			return _result;
		}

		public virtual String GetServerCertificateProvider()
		{
			String _result = core.pu().dWB();
			
			return _result;
		}
		
		public virtual Boolean HasServerCertificatePassword()
		{
			Boolean _result = core.pu().dWS();
			
			return _result;
		}

		public virtual String GetServerCertificateContainer()
		{
			String _result = core.pu().dWl();
			
			return _result;
		}

		public virtual String GetServerCertificateThumbprint()
		{
			String _result = core.pu().dWN();
			
			return _result;
		}

		public virtual String GetServerCertificateLength()
		{
			String _result = core.pu().dWx();
			
			return _result;
		}

		public virtual void SetServerCertificateLength(String value)
		{
			try
			{
				core.pu().j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetServerCertificateUsage()
		{
			Int32 _result = (Int32)core.pu().dWY();
			
			return _result;
		}

		public virtual String GetServerCertificateFormat()
		{
			String _result = core.pu().dWa();
			
			return _result;
		}

		public virtual String GetServerCertificateBlob()
		{
			String _result = core.pu().dWF();
			
			return _result;
		}

		public virtual Byte[] GetServerCertificateComment()
		{
			Byte[] _result = core.pu().ddS();
			
			return _result;
		}

		public virtual void SetServerCertificateComment(Byte[] data)
		{
			try
			{
				core.pu().H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetServerCertificateComment(Byte[] buffer, Int32 offset, Int32 count)
		{ 
			try
			{
				core.pu().H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetServerCertificateComment(String data)
		{
			try
			{
				core.pu().H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetServerCertificateHash()
		{
			String _result = core.pu().ddB();
			
			return _result;
		}

		public virtual void SetServerCertificateHash(String value)
		{
			try
			{
				core.pu().X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Numeric server format code that GetServerCertificateFileFormatName names.
		/// </summary>
		public virtual Int32 GetServerCertificateFileFormat()
		{
			Int32 _result = (Int32)core.pu().ddN();
			
			return _result;
		}

		/// <summary>
		/// Server variant of the shared format table; for example, 2 yields "PFXFILE" and 99 yields
		/// "AUTO".
		/// </summary>
		public virtual String GetServerCertificateFileFormatName()
		{
			Int32 val;

			try
			{
				val = GetServerCertificateFileFormat();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetServerCertificateFileFormat(Int32 _value)
		{
			try
			{
				core.pu().n(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reverse lookup for the server certificate: "p7bfile" stores 11.
		/// </summary>
		public virtual void SetServerCertificateFileFormat(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "USER":
						this.SetServerCertificateFileFormat(0);
						
						break;
	
					case "MACHINE":
						this.SetServerCertificateFileFormat(1);
						
						break;
	
					case "PFXFILE":
						this.SetServerCertificateFileFormat(2);
						
						break;
	
					case "PFXBLOB":
						this.SetServerCertificateFileFormat(3);
						
						break;
	
					case "JKSFILE":
						this.SetServerCertificateFileFormat(4);
						
						break;
	
					case "JKSBLOB":
						this.SetServerCertificateFileFormat(5);
						
						break;
	
					case "PEMKEY_FILE":
						this.SetServerCertificateFileFormat(6);
						
						break;
	
					case "PEMKEY_BLOB":
						this.SetServerCertificateFileFormat(7);
						
						break;
	
					case "PUBLIC_KEY_FILE":
						this.SetServerCertificateFileFormat(8);
						
						break;
	
					case "PUBLIC_KEY_BLOB":
						this.SetServerCertificateFileFormat(9);
						
						break;
	
					case "SSHPUBLIC_KEY_BLOB":
						this.SetServerCertificateFileFormat(10);
						
						break;
	
					case "P7BFILE":
						this.SetServerCertificateFileFormat(11);
						
						break;
	
					case "P7BBLOB":
						this.SetServerCertificateFileFormat(12);
						
						break;
	
					case "SSHPUBLIC_KEY_FILE":
						this.SetServerCertificateFileFormat(13);
						
						break;
	
					case "PPKFILE":
						this.SetServerCertificateFileFormat(14);
						
						break;
	
					case "PPKBLOB":
						this.SetServerCertificateFileFormat(15);
						
						break;
	
					case "XMLFILE":
						this.SetServerCertificateFileFormat(16);
						
						break;
	
					case "XMLBLOB":
						this.SetServerCertificateFileFormat(17);
						
						break;
	
					case "JWKFILE":
						this.SetServerCertificateFileFormat(18);
						
						break;
	
					case "JWKBLOB":
						this.SetServerCertificateFileFormat(19);
						
						break;
	
					case "SECURITY_KEY":
						this.SetServerCertificateFileFormat(20);
						
						break;
	
					case "BCFKSFILE":
						this.SetServerCertificateFileFormat(21);
						
						break;
	
					case "BCFKSBLOB":
						this.SetServerCertificateFileFormat(22);
						
						break;
	
					case "PKCS11":
						this.SetServerCertificateFileFormat(23);
						
						break;
	
					case "AUTO":
						this.SetServerCertificateFileFormat(99);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetServerCertificateHashName()
		{
			String _result = core.pu().dWh();
			
			return _result;
		}

		public virtual void SetServerCertificateHashName(String value)
		{
			try
			{
				core.pu().U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetServerCertificateHashAlgorithm()
		{
			String _result = core.pu().dda();
			
			return _result;
		}

		public virtual String GetServerCertificateHashValue()
		{
			String _result = core.pu().dWo();
			
			return _result;
		}

		public virtual String GetServerCertificateHashSalt()
		{
			String _result = core.pu().dWp();
			
			return _result;
		}

		public virtual String GetServerCertificateHashIterations()
		{
			String _result = core.pu().dWv();
			
			return _result;
		}

		public virtual String GetServerCertificateHashLength()
		{
			String _result = core.pu().dWz();
			
			return _result;
		}

		public virtual void SetServerCertificateHashLength(String value)
		{
			try
			{
				core.pu().b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetServerCertificateHashType()
		{
			Int32 _result = (Int32)core.pu().dim();
			
			return _result;
		}

		public virtual void SetServerCertificateHashType(Int32 value)
		{
			try
			{
				core.pu().nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetServerCertificateHashFormat()
		{
			String _result = core.pu().did();
			
			return _result;
		}
		
		/// <summary>
		/// Server certificate writes go through core.sQ. This Clear passes an empty KeyMaterial,
		/// while AddServerCertificateFile and AddServerCertificateData pass one built from their
		/// arguments.
		/// </summary>
		public virtual void ClearServerCertificate()
		{
			try
			{
				core.sQ(new KeyMaterial());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateFile(String certificateData)
		{
			try
			{
				core.sQ(new KeyMaterial(certificateData));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateFile(Byte[] certificateData)
		{
			try
			{
				core.sQ(new KeyMaterial(certificateData == null ? null : (Byte[])certificateData.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateData(Int32 asym_key_source, String filename, String password, String cert_subject)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, filename, password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateData(Int32 asym_key_source, String filename, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, filename, password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateData(Int32 asym_key_source, String filename, String password, Byte[] blob_value)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, filename, password, blob_value == null ? null : (Byte[])blob_value.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			} 
		}

		public virtual void AddServerCertificateData(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}	
		}

		public virtual void AddServerCertificateData(Int32 asym_key_source, Byte[] blob_bytes, String password, String cert_subject, String cert_issuer)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, cert_subject, cert_issuer));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void AddServerCertificateData(Int32 asym_key_source, Byte[] blob_bytes, String password, Byte[] esn_bytes)
		{
			try
			{
				core.sQ(new KeyMaterial(asym_key_source, blob_bytes == null ? null : (Byte[])blob_bytes.Clone(), password, esn_bytes == null ? null : (Byte[])esn_bytes.Clone()));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual Boolean HasClientCertificate()
		{
			try
			{						
				return core.UJ() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The client certificate methods use core.UJ(). This group has no Add or Clear methods in
		/// the class, so it is changed through its setters only.
		/// </summary>
		public virtual String GetClientCertificateName()
		{
			String _result = core.UJ().dWW();
			
			return _result;
		}

		public virtual Byte[] GetClientCertificateData()
		{
			Byte[] _result = core.UJ().ddu();
			
			return _result;
		}

		public virtual void SetClientCertificateData(Byte[] data)
		{
			try
			{
				core.UJ().K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateData(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				core.UJ().K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateData(String data)
		{
			try
			{
				core.UJ().K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateFile()
		{
			String _result = core.UJ().dWi();
			
			return _result;
		}
		
		public virtual String GetClientCertificatePath()
		{
			String _result = core.UJ().dWm();
			
			return _result;
		}

		public virtual void SetClientCertificatePath(String value)
		{
			try
			{
				core.UJ().y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateAlias()
		{
			String _result = core.UJ().dih();
			
			return _result;
		}

		public virtual String GetClientCertificateStore()
		{
			String _result = core.UJ().dik();
			
			return _result;
		}

		public virtual String GetClientCertificateStoreType()
		{
			String _result = core.UJ().diR();
			
			return _result;
		}

		public virtual String GetClientCertificateAlgorithm()
		{
			String _result = core.UJ().dWR();
			
			return _result;
		}

		public virtual String GetClientCertificateProvider()
		{
			String _result = core.UJ().dWB();
			
			return _result;
		}
		
		public virtual Boolean HasClientCertificatePassword()
		{
			Boolean _result = core.UJ().dWS();
			
			return _result;
		}

		public virtual String GetClientCertificateContainer()
		{
			String _result = core.UJ().dWl();
			
			return _result;
		}

		public virtual String GetClientCertificateThumbprint()
		{
			String _result = core.UJ().dWN();
			
			return _result;
		}

		public virtual String GetClientCertificateLength()
		{
			String _result = core.UJ().dWx();
			
			return _result;
		}

		public virtual void SetClientCertificateLength(String value)
		{
			try
			{
				core.UJ().j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateUsage()
		{
			Int32 _result = (Int32)core.UJ().dWY();
			
			return _result;
		}

		public virtual String GetClientCertificateFormat()
		{
			String _result = core.UJ().dWa();
			
			return _result;
		}

		public virtual String GetClientCertificateBlob()
		{
			String _result = core.UJ().dWF();
			
			return _result;
		}

		public virtual Byte[] GetClientCertificateComment()
		{
			Byte[] _result = core.UJ().ddS();
			
			return _result;
		}

		public virtual void SetClientCertificateComment(Byte[] data)
		{
			try
			{
				core.UJ().H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateComment(Byte[] buffer, Int32 offset, Int32 count)
		{ 
			try
			{
				core.UJ().H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateComment(String data)
		{
			try
			{
				core.UJ().H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hash string read from core.UJ().ddB() and written by SetClientCertificateHash through X.
		/// </summary>
		public virtual String GetClientCertificateHash()
		{
			String _result = core.UJ().ddB();
			
			return _result;
		}

		public virtual void SetClientCertificateHash(String value)
		{
			try
			{
				core.UJ().X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateFileFormat()
		{
			Int32 _result = (Int32)core.UJ().ddN();
			
			return _result;
		}

		/// <summary>
		/// Client variant of the shared format table, naming the value from
		/// GetClientCertificateFileFormat.
		/// </summary>
		public virtual String GetClientCertificateFileFormatName()
		{
			Int32 val;

			try
			{
				val = GetClientCertificateFileFormat();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Stores any Int32 into core.UJ().n without consulting the format name table.
		/// </summary>
		public virtual void SetClientCertificateFileFormat(Int32 _value)
		{
			try
			{
				core.UJ().n(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reverse lookup for the client certificate format; "ppkblob" stores 15.
		/// </summary>
		public virtual void SetClientCertificateFileFormat(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "USER":
						this.SetClientCertificateFileFormat(0);
						
						break;
	
					case "MACHINE":
						this.SetClientCertificateFileFormat(1);
						
						break;
	
					case "PFXFILE":
						this.SetClientCertificateFileFormat(2);
						
						break;
	
					case "PFXBLOB":
						this.SetClientCertificateFileFormat(3);
						
						break;
	
					case "JKSFILE":
						this.SetClientCertificateFileFormat(4);
						
						break;
	
					case "JKSBLOB":
						this.SetClientCertificateFileFormat(5);
						
						break;
	
					case "PEMKEY_FILE":
						this.SetClientCertificateFileFormat(6);
						
						break;
	
					case "PEMKEY_BLOB":
						this.SetClientCertificateFileFormat(7);
						
						break;
	
					case "PUBLIC_KEY_FILE":
						this.SetClientCertificateFileFormat(8);
						
						break;
	
					case "PUBLIC_KEY_BLOB":
						this.SetClientCertificateFileFormat(9);
						
						break;
	
					case "SSHPUBLIC_KEY_BLOB":
						this.SetClientCertificateFileFormat(10);
						
						break;
	
					case "P7BFILE":
						this.SetClientCertificateFileFormat(11);
						
						break;
	
					case "P7BBLOB":
						this.SetClientCertificateFileFormat(12);
						
						break;
	
					case "SSHPUBLIC_KEY_FILE":
						this.SetClientCertificateFileFormat(13);
						
						break;
	
					case "PPKFILE":
						this.SetClientCertificateFileFormat(14);
						
						break;
	
					case "PPKBLOB":
						this.SetClientCertificateFileFormat(15);
						
						break;
	
					case "XMLFILE":
						this.SetClientCertificateFileFormat(16);
						
						break;
	
					case "XMLBLOB":
						this.SetClientCertificateFileFormat(17);
						
						break;
	
					case "JWKFILE":
						this.SetClientCertificateFileFormat(18);
						
						break;
	
					case "JWKBLOB":
						this.SetClientCertificateFileFormat(19);
						
						break;
	
					case "SECURITY_KEY":
						this.SetClientCertificateFileFormat(20);
						
						break;
	
					case "BCFKSFILE":
						this.SetClientCertificateFileFormat(21);
						
						break;
	
					case "BCFKSBLOB":
						this.SetClientCertificateFileFormat(22);
						
						break;
	
					case "PKCS11":
						this.SetClientCertificateFileFormat(23);
						
						break;
	
					case "AUTO":
						this.SetClientCertificateFileFormat(99);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateHashName()
		{
			String _result = core.UJ().dWh();
			
			return _result;
		}

		public virtual void SetClientCertificateHashName(String value)
		{
			try
			{
				core.UJ().U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateHashAlgorithm()
		{
			String _result = core.UJ().dda();
			
			return _result;
		}

		public virtual String GetClientCertificateHashValue()
		{
			String _result = core.UJ().dWo();
			
			return _result;
		}

		public virtual String GetClientCertificateHashSalt()
		{
			String _result = core.UJ().dWp();
			
			return _result;
		}

		public virtual String GetClientCertificateHashIterations()
		{
			String _result = core.UJ().dWv();
			
			return _result;
		}

		public virtual String GetClientCertificateHashLength()
		{
			String _result = core.UJ().dWz();
			
			return _result;
		}

		public virtual void SetClientCertificateHashLength(String value)
		{
			try
			{
				core.UJ().b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateHashType()
		{
			Int32 _result = (Int32)core.UJ().dim();
			
			return _result;
		}

		/// <summary>
		/// The hash type is written as a raw Int32; this class has no name table for it.
		/// </summary>
		public virtual void SetClientCertificateHashType(Int32 value)
		{
			try
			{
				core.UJ().nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateHashFormat()
		{
			String _result = core.UJ().did();
			
			return _result;
		}

		/// <summary>
		/// Reads the required flag from core.pI(); SetClientCertificateRequired writes it through
		/// core.sa.
		/// </summary>
		public virtual Boolean IsClientCertificateRequired()
		{
			Boolean _result = core.pI();
			
			return _result;
		}

		public virtual void SetClientCertificateRequired(Boolean value)
		{
			try
			{
				core.sa(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Numeric mode read from core.Uw(). The setter writes through core.su, the same call the
		/// constructor uses to seed 0.
		/// </summary>
		public virtual Int32 GetClientCertificateMode()
		{
			Int32 _result = (Int32)core.Uw();
			
			return _result;
		}

		/// <summary>
		/// Only 0 to 2 have names; a stored 3 throws and is rewrapped as ClientException.
		/// </summary>
		public virtual String GetClientCertificateModeName()
		{
			Int32 val;

			try
			{
				val = GetClientCertificateMode();
				
				switch(val)
				{
					case 0:
						return "AUTOMATIC";

					case 1:
						return "PLATFORM";

					case 2:
						return "INTERNAL";

					default:
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetClientCertificateMode(Int32 _value)
		{
			try
			{
				core.su(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// "Platform" upper-cases to "PLATFORM" and stores 1.
		/// </summary>
		public virtual void SetClientCertificateMode(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "AUTOMATIC":
						SetClientCertificateMode(0);
						
						break;
	
					case "PLATFORM":
						SetClientCertificateMode(1);
						
						break;
	
					case "INTERNAL":
						SetClientCertificateMode(2);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Boolean HasClientCertificateEntry()
		{
			try
			{						
				return core.UM() == null;
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The client certificate entry methods use core.UM() and follow the same pattern as the
		/// client certificate group.
		/// </summary>
		public virtual String GetClientCertificateEntryName()
		{
			String _result = core.UM().dWW();
			
			return _result;
		}

		public virtual Byte[] GetClientCertificateEntryData()
		{
			Byte[] _result = core.UM().ddu();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryData(Byte[] data)
		{
			try
			{
				core.UM().K(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateEntryData(Byte[] buffer, Int32 offset, Int32 count)
		{
			try
			{
				core.UM().K(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateEntryData(String data)
		{
			try
			{
				core.UM().K(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryFile()
		{
			String _result = core.UM().dWi();
			
			return _result;
		}
		
		public virtual String GetClientCertificateEntryPath()
		{
			String _result = core.UM().dWm();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryPath(String value)
		{
			try
			{
				core.UM().y(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryAlias()
		{
			String _result = core.UM().dih();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryStore()
		{
			String _result = core.UM().dik();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryStoreType()
		{
			String _result = core.UM().diR();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryAlgorithm()
		{
			String _result = core.UM().dWR();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryProvider()
		{
			String _result = core.UM().dWB();
			
			return _result;
		}
		
		public virtual Boolean HasClientCertificateEntryPassword()
		{
			Boolean _result = core.UM().dWS();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryContainer()
		{
			String _result = core.UM().dWl();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryThumbprint()
		{
			String _result = core.UM().dWN();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryLength()
		{
			String _result = core.UM().dWx();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryLength(String value)
		{
			try
			{
				core.UM().j(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateEntryUsage()
		{
			Int32 _result = (Int32)core.UM().dWY();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryFormat()
		{
			String _result = core.UM().dWa();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryBlob()
		{
			String _result = core.UM().dWF();
			
			return _result;
		}

		public virtual Byte[] GetClientCertificateEntryComment()
		{
			Byte[] _result = core.UM().ddS();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryComment(Byte[] data)
		{
			try
			{
				core.UM().H(data == null ? null : (Byte[])data.Clone());
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateEntryComment(Byte[] buffer, Int32 offset, Int32 count)
		{ 
			try
			{
				core.UM().H(ByteConverter.BQ(buffer, offset, count));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void SetClientCertificateEntryComment(String data)
		{
			try
			{
				core.UM().H(ByteConverter.sQ(data));
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryHash()
		{
			String _result = core.UM().ddB();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryHash(String value)
		{
			try
			{
				core.UM().X(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateEntryFileFormat()
		{
			Int32 _result = (Int32)core.UM().ddN();
			
			return _result;
		}

		/// <summary>
		/// The shared format table once more, for GetClientCertificateEntryFileFormat.
		/// </summary>
		public virtual String GetClientCertificateEntryFileFormatName()
		{
			Int32 val;

			try
			{
				val = GetClientCertificateEntryFileFormat();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Accepts any code, including 24 to 98, which the name getter rejects.
		/// </summary>
		public virtual void SetClientCertificateEntryFileFormat(Int32 _value)
		{
			try
			{
				core.UM().n(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reverse lookup for the client certificate entry format; "pkcs11" stores 23.
		/// </summary>
		public virtual void SetClientCertificateEntryFileFormat(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "USER":
						SetClientCertificateEntryFileFormat(0);
						
						break;
	
					case "MACHINE":
						SetClientCertificateEntryFileFormat(1);
						
						break;
	
					case "PFXFILE":
						SetClientCertificateEntryFileFormat(2);
						
						break;
	
					case "PFXBLOB":
						SetClientCertificateEntryFileFormat(3);
						
						break;
	
					case "JKSFILE":
						SetClientCertificateEntryFileFormat(4);
						
						break;
	
					case "JKSBLOB":
						SetClientCertificateEntryFileFormat(5);
						
						break;
	
					case "PEMKEY_FILE":
						SetClientCertificateEntryFileFormat(6);
						
						break;
	
					case "PEMKEY_BLOB":
						SetClientCertificateEntryFileFormat(7);
						
						break;
	
					case "PUBLIC_KEY_FILE":
						SetClientCertificateEntryFileFormat(8);
						
						break;
	
					case "PUBLIC_KEY_BLOB":
						SetClientCertificateEntryFileFormat(9);
						
						break;
	
					case "SSHPUBLIC_KEY_BLOB":
						SetClientCertificateEntryFileFormat(10);
						
						break;
	
					case "P7BFILE":
						SetClientCertificateEntryFileFormat(11);
						
						break;
	
					case "P7BBLOB":
						SetClientCertificateEntryFileFormat(12);
						
						break;
	
					case "SSHPUBLIC_KEY_FILE":
						SetClientCertificateEntryFileFormat(13);
						
						break;
	
					case "PPKFILE":
						SetClientCertificateEntryFileFormat(14);
						
						break;
	
					case "PPKBLOB":
						SetClientCertificateEntryFileFormat(15);
						
						break;
	
					case "XMLFILE":
						SetClientCertificateEntryFileFormat(16);
						
						break;
	
					case "XMLBLOB":
						SetClientCertificateEntryFileFormat(17);
						
						break;
	
					case "JWKFILE":
						SetClientCertificateEntryFileFormat(18);
						
						break;
	
					case "JWKBLOB":
						SetClientCertificateEntryFileFormat(19);
						
						break;
	
					case "SECURITY_KEY":
						SetClientCertificateEntryFileFormat(20);
						
						break;
	
					case "BCFKSFILE":
						SetClientCertificateEntryFileFormat(21);
						
						break;
	
					case "BCFKSBLOB":
						SetClientCertificateEntryFileFormat(22);
						
						break;
	
					case "PKCS11":
						SetClientCertificateEntryFileFormat(23);
						
						break;
	
					case "AUTO":
						SetClientCertificateEntryFileFormat(99);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryHashName()
		{
			String _result = core.UM().dWh();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryHashName(String value)
		{
			try
			{
				core.UM().U(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryHashAlgorithm()
		{
			String _result = core.UM().dda();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryHashValue()
		{
			String _result = core.UM().dWo();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryHashSalt()
		{
			String _result = core.UM().dWp();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryHashIterations()
		{
			String _result = core.UM().dWv();
			
			return _result;
		}

		public virtual String GetClientCertificateEntryHashLength()
		{
			String _result = core.UM().dWz();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryHashLength(String value)
		{
			try
			{
				core.UM().b(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int32 GetClientCertificateEntryHashType()
		{
			Int32 _result = (Int32)core.UM().dim();
			
			return _result;
		}

		public virtual void SetClientCertificateEntryHashType(Int32 value)
		{
			try
			{
				core.UM().nV(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetClientCertificateEntryHashFormat()
		{
			String _result = core.UM().did();
			
			return _result;
		}

		/// <summary>
		/// Numeric TLS mode read from core.py(); writes go through core.sD, which the constructor
		/// calls with 3.
		/// </summary>
		public virtual Int32 GetTlsMode()
		{
			Int32 _result = (Int32)core.py();
			
			return _result;
		}

		/// <summary>
		/// Names 0 to 3. The constructor's default 3 is the code the string setter pairs with
		/// "NONE", and 4 or above throws as ClientException.
		/// </summary>
		public virtual String GetTlsModeName()
		{

			Int32 val;

			try
			{
				val = GetTlsMode();
				
				switch(val)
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
						throw new EdiException("The Enum value '" + val + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetTlsMode(Int32 _value)
		{
			try
			{
				core.sD(_value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// "explicit" upper-cases to "EXPLICIT" and stores 2; unknown or null names become
		/// ClientException.
		/// </summary>
		public virtual void SetTlsMode(String value)
		{
			try
			{
				if (value == null)				
					throw new EdiException("The Enum string value can't be null.");
				
				switch(value.ToUpper())
				{
					case "AUTOMATIC":
						SetTlsMode(0);
						
						break;
	
					case "IMPLICIT":
						SetTlsMode(1);
						
						break;
	
					case "EXPLICIT":
						SetTlsMode(2);
						
						break;
	
					case "NONE":
						SetTlsMode(3);
						
						break;
	
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read from core.pd(); SetTlsVersion writes through core.ddE, which the constructor seeds
		/// with 0x003C.
		/// </summary>
		public virtual Int32 GetTlsVersion()
		{
			Int32 _result = (Int32)core.pd();
			
			return _result;
		}

		/// <summary>
		/// No range check here; the value reaches core.ddE as given.
		/// </summary>
		public virtual void SetTlsVersion(Int32 value)
		{
			try
			{
				core.ddE(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The only timeout getter that returns Int64; the value from core.tF() is converted
		/// explicitly.
		/// </summary>
		public virtual Int64 GetTlsTimeout()
		{
			Int64 _result = (Int64)core.tF();
			
			return _result;
		}

		public virtual String GetTlsCipherSuite()
		{
			String _result = core.tJ();
			
			return _result;
		}

		/// <summary>
		/// Same core.q call the constructor uses to seed an empty cipher suite string.
		/// </summary>
		public virtual void SetTlsCipherSuite(String value)
		{
			try
			{
				core.q(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Boolean getter that, unlike IsSecure or IsLoggingEnabled, wraps core exceptions as
		/// ClientException.
		/// </summary>
		public virtual Boolean IsTlsEnabled()
		{
			try
			{						
				return core.A();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Connected state, wrapped the same way as IsTlsEnabled.
		/// </summary>
		public virtual Boolean IsTlsConnected()
		{
			try
			{						
				return core.y();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual String GetTlsHostName(String name)
		{
			try
			{						
				return core.ddB(name);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The action methods from here through ResetTlsState take no arguments, return nothing and
		/// differ only in which core call they make. Each turns EdiException into ClientException
		/// and lets other exceptions pass.
		/// </summary>
		public virtual void ConnectTls()
		{
			try
			{
				core.pJ();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// Disconnect counterpart to ConnectTls, through core.L().
		/// </summary>
		public virtual void DisconnectTls()
		{
			try
			{
				core.L();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		public virtual void StartTlsHandshake()
		{
			try
			{
				core.w();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// StartTlsHandshake and EndTlsHandshake are separate calls (core.w and core.r); this class
		/// keeps no state that enforces calling them in order.
		/// </summary>
		public virtual void EndTlsHandshake()
		{
			try
			{
				core.r();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// SendTlsData, ReceiveTlsData and FlushTlsData take no buffer arguments and return
		/// nothing; any data they move is held by the core, not by this class.
		/// </summary>
		public virtual void SendTlsData()
		{
			try
			{
				core.px();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		public virtual void ReceiveTlsData()
		{
			try
			{
				core.ph();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		public virtual void FlushTlsData()
		{
			try
			{
				core.pi();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// Resets through core.s(); this class holds no TLS state of its own that would need
		/// resetting here.
		/// </summary>
		public virtual void ResetTlsState()
		{
			try
			{
				core.s();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// Reaches G through a SettingsExtended cast of core. If the runtime core object does not
		/// convert, the cast throws InvalidCastException, which the EdiException catch does not
		/// handle.
		/// </summary>
		public virtual void CloseTlsStream()
		{
			try
			{
				((SettingsExtended)core).G();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// Looks up a named property through core.j(name), a one-argument call distinct from the
		/// parameterless core.j() the Key group uses.
		/// </summary>
		public virtual String GetTlsProperty(String name)
		{
			try
			{						
				return core.j(name);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Counter returned as Int64 through an explicit cast of core.t(), inside a try so that
		/// EdiException becomes ClientException.
		/// </summary>
		public virtual Int64 GetTlsBytesSent()
		{
			try
			{						
				return (Int64)core.t();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Also reached through the SettingsExtended view of core, like CloseTlsStream,
		/// ClearTlsBuffers and ResetTlsBuffers.
		/// </summary>
		public virtual String GetTlsErrorMessage()
		{
			try
			{						
				return ((SettingsExtended)core).M();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual Int64 GetTlsBytesReceived()
		{
			try
			{						
				return (Int64)core.X();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void RenegotiateTls()
		{
			try
			{
				core.pR();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		public virtual void ClearTlsBuffers()
		{
			try
			{
				((SettingsExtended)core).b();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		public virtual void ResetTlsBuffers()
		{
			try
			{
				((SettingsExtended)core).w();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

		/// <summary>
		/// The certificate is passed as a string to core.I; no parsing happens in this method.
		/// </summary>
		public virtual void SetTlsCertificate(String value)
		{
			try
			{
				core.I(value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Converts the Stream with an explicit NativeStream cast before passing it on. A
		/// conversion failure such as InvalidCastException is not an EdiException and escapes
		/// unwrapped.
		/// </summary>
		public virtual void SetTlsStream(Stream value)
		{
			try
			{
				core.O((NativeStream)value);
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void CompleteTlsSession()
		{
			try
			{
				core.P();
			} catch(EdiException ex)
			{
				throw new ClientException(ex);
			}			
		}

        /// <summary>
        /// Forwarders to the optional handler: each checks handler for null and otherwise passes
        /// its arguments straight through in the same order. With no handler, the notifications are
        /// dropped without error.
        /// </summary>
        public virtual void NotifyHandlerLog(string message, int level, string category)
        {
            if (handler != null)
            {
                handler.K(message, level, category);
            }
        }

        public virtual void NotifyHandlerStatus(int status)
        {
            if (handler != null)
            {
                handler.U(status);
            }
        }

        public virtual void NotifyHandlerMessage(int code, string message)
        {
            if (handler != null)
            {
                handler.w(code, message);
            }
        }

        public virtual void NotifyHandlerData(string name, string value)
        {
            if (handler != null)
            {
                handler.v(name, value);
            }
        }

        public virtual void NotifyHandlerEvent(int code, string description, int state)
        {
            if (handler != null)
            {
                handler.d(code, description, state);
            }
        }

        public virtual void NotifyHandlerItem(int code, string text)
        {
            if (handler != null)
            {
                handler.I(code, text);
            }
        }

        /// <summary>
        /// accept is an array, so any element the handler assigns is visible to the caller after
        /// this returns.
        /// </summary>
        public virtual void NotifyHandlerVerify(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            if (handler != null)
            {
                handler.O(certificate, subject, issuer, status, accept);
            }
        }

        public virtual void NotifyHandlerName(string name)
        {
            if (handler != null)
            {
                handler.d(name);
            }
        }

        public virtual void NotifyHandlerCode(int code)
        {
            if (handler != null)
            {
                handler.t(code);
            }
        }

        /// <summary>
        /// data is passed as the same array reference the caller gave, so the handler sees the
        /// caller's buffer itself rather than a copy made here.
        /// </summary>
        public virtual void NotifyHandlerTransfer(int direction, long bytesTransferred, int percentDone, byte[] data, bool cancel)
        {
            if (handler != null)
            {
                handler.r(direction, bytesTransferred, percentDone, data, cancel);
            }
        }
	}
}
