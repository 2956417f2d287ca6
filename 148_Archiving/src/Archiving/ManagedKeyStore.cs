/*
 * Wraps one NativeStore object behind the ISecureClient members. Each public method makes one call
 * on the nativeStore field, or on the object that its s() or K() call returns. The Forward methods
 * hand their arguments to the StoreCallbacks given at construction. The constructor creates the
 * store with this instance as its first argument and applies a fixed series of settings, so later
 * calls work on that one configured store until Dispose sets the field to null. Setters and
 * loaders catch EdiException and rethrow it wrapped in ClientException, while most getters call
 * straight through without that wrapping. Primary members reach the store through Z and s(), and
 * Secondary members through K.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Owns the NativeStore it creates and releases it in Dispose. It also holds an optional
	/// callbacks object that the Forward methods at the end relay to.
	/// </summary>
	internal class ManagedKeyStore : KeyStoreBase, ISecureClient, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and cleared by Dispose. Once it is null, every member except
		/// Dispose and the Forward methods throws NullReferenceException when it dereferences the
		/// field.
		/// </summary>
		private NativeStore nativeStore = null;

		/// <summary>
		/// May be null, and then each Forward method returns without doing anything. It is
		/// readonly, so the receiver cannot change after construction.
		/// </summary>
		private readonly StoreCallbacks callbacks = null;

		/// <summary>
		/// Passes no callbacks, so every Forward method on this instance does nothing.
		/// </summary>
		public ManagedKeyStore() : this((StoreCallbacks) null)
		{
		}

		/// <summary>
		/// Leaves obj null, so the full constructor passes this instance to NativeStore for both
		/// arguments.
		/// </summary>
		public ManagedKeyStore(StoreCallbacks sockAdap) : this(sockAdap, null)
		{
		}

		/// <summary>
		/// sockAdap becomes the receiver for the Forward methods, and obj becomes the second
		/// NativeStore argument.
		/// </summary>
		public ManagedKeyStore(StoreCallbacks sockAdap, object obj)
		{
			// Assigned before the try block, so callbacks is in place whatever happens during
			// store setup.
			callbacks = sockAdap;
			try
			{
				// The first argument is always this instance. The second is obj, or this instance
				// again when obj is null.
				nativeStore = new NativeStore(this, (obj == null) ? ((object) this) : obj);
				// Applies the starting settings in a fixed order: two flags, the single-asterisk
				// string for M and the value 65535 for H. Five comma-separated lists follow. Every
				// one of these calls can be repeated later through a matching public setter.
				nativeStore.G(true);
				nativeStore.r(false);
				nativeStore.M("*");
				nativeStore.H(65535);
			    // List for D, written as comma-separated names with no spaces.
			    // SetNativeHashAlgorithms replaces it by calling D again.
			    nativeStore.D("sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa");
			    // List for V. SetNativeCurves replaces it through the same call.
			    nativeStore.V("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
			    // List for O. SetNativeKeyExchange replaces it, and GetNativeKeyExchange reads
			    // through the no-argument O().
			    nativeStore.O("ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072");
			    // List for f. SetNativeSignatureAlgorithms replaces it through the same call.
			    nativeStore.f("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512");
			    // List for t. SetNativeSupportedGroups replaces it through the same call.
			    nativeStore.t("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192");
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Releases the store exactly once. A second call finds the field null and returns at once.
		/// </summary>
		public void Dispose()
		{
			if (nativeStore != null)
			{
				nativeStore.Dispose();
				// Clearing the field is what lets repeated Dispose calls skip the store.
				nativeStore = null;
			}
		}

		/// <summary>
		/// Has no try block, so an EdiException from A reaches the caller unwrapped.
		/// </summary>
		public virtual bool IsOpen()
		{
			return nativeStore.A();
		}

		/// <summary>
		/// Repeats the G call that the constructor makes with true, here with the caller's value.
		/// </summary>
		public virtual void SetNativeFlag(bool boo)
		{
			try
			{
				nativeStore.G(boo);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Hands Z a KeyMaterial built with no arguments. The Load methods below instead build it
		/// from a file, bytes or store-entry values.
		/// </summary>
		public virtual void ResetPrimary()
		{
			try
			{
				nativeStore.Z(new KeyMaterial());
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// The file string goes into KeyMaterial unchanged and is not checked here.
		/// </summary>
		public virtual void LoadPrimary(string file)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(file));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Clones the array so that later changes the caller makes to bin do not reach the
		/// KeyMaterial. A null bin is passed on as null.
		/// </summary>
		public virtual void LoadPrimary(byte[] bin)
		{
			try
			{
				nativeStore.Z(new KeyMaterial((bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Store-entry form built from four values: a type code, a file, a password and an oid. The
		/// storeType int is not range-checked here.
		/// </summary>
		public virtual void LoadPrimaryEntry(int storeType, string file, string password, string oid)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, file, password, oid));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Same as the four-value form, with kspassword as a fifth value.
		/// </summary>
		public virtual void LoadPrimaryEntryExtended(int storeType, string file, string password, string oid, string kspassword)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, file, password, oid, kspassword));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Takes the last value as bytes in place of the oid string, cloned in the same way as in
		/// LoadPrimary(byte[]).
		/// </summary>
		public virtual void LoadPrimaryEntry(int storeType, string file, string password, byte[] bin)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, file, password, (bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Takes the store content as appBin in place of a file name. The array is cloned, and null
		/// passes as null.
		/// </summary>
		public virtual void LoadPrimaryEntry(int storeType, byte[] appBin, string password, string oid)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, oid));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Byte form of the store entry with kspassword added.
		/// </summary>
		public virtual void LoadPrimaryEntryExtended(int storeType, byte[] appBin, string password, string oid, string kspassword)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, oid, kspassword));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently, and either one may be null.
		/// </summary>
		public virtual void LoadPrimaryEntry(int storeType, byte[] appBin, string password, byte[] bin)
		{
			try
			{
				nativeStore.Z(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, (bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Tests the s() result for null. The Primary getters below dereference that result without
		/// a check, so when this returns true they throw NullReferenceException instead.
		/// </summary>
		public virtual bool IsPrimaryNull()
		{
			try
			{
				return nativeStore.s() == null;
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Getters in this group have no try block, so any EdiException from the call passes out
		/// unwrapped.
		/// </summary>
		public virtual string GetPrimaryText()
		{
			string result = nativeStore.s().dWW();
			return result;
		}

		/// <summary>
		/// Returns whatever ddu gives back, with no Clone here, unlike the setters, which clone
		/// what they receive.
		/// </summary>
		public virtual byte[] GetPrimaryBytes()
		{
			byte[] result = nativeStore.s().ddu();
			return result;
		}

		/// <summary>
		/// The Clone keeps the caller's array apart from what K receives, and null passes as null.
		/// </summary>
		public virtual void SetPrimaryData(byte[] byt)
		{
			try
			{
				nativeStore.s().K((byt == null) ? null : ((byte[])byt.Clone()));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Hands byt, off and len to ByteConverter.BQ and its result to K. This method does no
		/// range check on off or len.
		/// </summary>
		public virtual void SetPrimarySegment(byte[] byt, int off, int len)
		{
			try
			{
				nativeStore.s().K(ByteConverter.BQ(byt, off, len));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Sends hexStr through ByteConverter.sQ first, so the byte and string forms both end at
		/// the same K call.
		/// </summary>
		public virtual void SetPrimaryData(string hexStr)
		{
			try
			{
				nativeStore.s().K(ByteConverter.sQ(hexStr));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetPrimaryAlias()
		{
			string result = nativeStore.s().dWi();
			return result;
		}

		public virtual string GetPrimaryHint()
		{
			string result = nativeStore.s().dWm();
			return result;
		}

		public virtual void SetPrimaryLabel(string v)
		{
			try
			{
				nativeStore.s().y(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetPrimaryLabel()
		{
			string result = nativeStore.s().dih();
			return result;
		}

		public virtual string GetPrimaryUsage()
		{
			string result = nativeStore.s().dik();
			return result;
		}

		public virtual string GetPrimaryScope()
		{
			string result = nativeStore.s().diR();
			return result;
		}

		public virtual string GetPrimaryStartDate()
		{
			string result = nativeStore.s().dWR();
			return result;
		}

		public virtual string GetPrimaryEndDate()
		{
			string result = nativeStore.s().dWB();
			return result;
		}

		/// <summary>
		/// Reads a bool through dWS, again without exception wrapping.
		/// </summary>
		public virtual bool IsPrimaryExportable()
		{
			bool result = nativeStore.s().dWS();
			return result;
		}

		public virtual string GetPrimaryProvider()
		{
			string result = nativeStore.s().dWl();
			return result;
		}

		public virtual string GetPrimarySubjectName()
		{
			string result = nativeStore.s().dWN();
			return result;
		}

		public virtual string GetPrimaryKeyUsage()
		{
			string result = nativeStore.s().dWx();
			return result;
		}

		public virtual void SetPrimaryHint(string v)
		{
			try
			{
				nativeStore.s().j(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetPrimaryVersion()
		{
			int result = nativeStore.s().dWY();
			return result;
		}

		public virtual string GetPrimaryComment()
		{
			string result = nativeStore.s().dWa();
			return result;
		}

		public virtual string GetPrimaryOwner()
		{
			string result = nativeStore.s().dWF();
			return result;
		}

		/// <summary>
		/// Returns the dds result with no Clone here.
		/// </summary>
		public virtual byte[] GetPrimaryKeyBlob()
		{
			byte[] result = nativeStore.s().ddS();
			return result;
		}

		/// <summary>
		/// Mirrors SetPrimaryData but targets H. The clone and null handling are the same.
		/// </summary>
		public virtual void SetPrimaryKeyBlob(byte[] byt)
		{
			try
			{
				nativeStore.s().H((byt == null) ? null : ((byte[])byt.Clone()));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Segment form for H. It runs through ByteConverter.BQ with no range check here.
		/// </summary>
		public virtual void SetPrimaryKeyBlobSegment(byte[] byt, int off, int len)
		{
			try
			{
				nativeStore.s().H(ByteConverter.BQ(byt, off, len));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// String form for H. It runs through ByteConverter.sQ before the call.
		/// </summary>
		public virtual void SetPrimaryKeyBlob(string hexStr)
		{
			try
			{
				nativeStore.s().H(ByteConverter.sQ(hexStr));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetPrimaryFingerprint()
		{
			string result = nativeStore.s().ddB();
			return result;
		}

		public virtual void SetPrimaryAlias(string v)
		{
			try
			{
				nativeStore.s().X(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Raw int code. GetPrimaryKeyTypeName turns it into a name.
		/// </summary>
		public virtual int GetPrimaryKeyTypeCode()
		{
			int result = nativeStore.s().ddN();
			return result;
		}

		/// <summary>
		/// Maps codes 0 to 23 and 99 to fixed names, for example 3 to PFXBLOB and 99 to AUTO. Any
		/// other code, such as 24 or -1, hits the default case, and the resulting EdiException
		/// leaves as ClientException.
		/// </summary>
		public virtual string GetPrimaryKeyTypeName()
		{
			string result;
			try
			{
				// The code lookup sits inside the try, so an EdiException from it is wrapped as
				// well.
				int v = GetPrimaryKeyTypeCode();
				switch (v)
				{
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
				// Codes jump from 23 to 99, so the values 24 to 98 all fall to the default case.
				case 99:
					result = "AUTO";
					break;
				default:
					// Thrown only to be caught a few lines below and wrapped. The message carries
					// the rejected number.
					throw new EdiException("The Enum value '" + v + "' is invalid.");
				}
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
			return result;
		}

		/// <summary>
		/// No range check here; any int is passed to n.
		/// </summary>
		public virtual void SetPrimaryKeyType(int v)
		{
			try
			{
				nativeStore.s().n(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Inverse of GetPrimaryKeyTypeName. The name is upper-cased and mapped to the same code,
		/// so "pfxfile" sets 2. Each case goes through the int overload, which wraps errors from n
		/// itself.
		/// </summary>
		public virtual void SetPrimaryKeyType(string v)
		{
			try
			{
				// Without this check, ToUpper would throw NullReferenceException. Here a null
				// value becomes an EdiException and then a ClientException.
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// ToUpper applies the current culture's casing rules to the input before it is
				// compared with these names.
				switch (v.ToUpper())
				{
				case "USER":
					SetPrimaryKeyType(0);
					break;
				case "MACHINE":
					SetPrimaryKeyType(1);
					break;
				case "PFXFILE":
					SetPrimaryKeyType(2);
					break;
				case "PFXBLOB":
					SetPrimaryKeyType(3);
					break;
				case "JKSFILE":
					SetPrimaryKeyType(4);
					break;
				case "JKSBLOB":
					SetPrimaryKeyType(5);
					break;
				case "PEMKEY_FILE":
					SetPrimaryKeyType(6);
					break;
				case "PEMKEY_BLOB":
					SetPrimaryKeyType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetPrimaryKeyType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetPrimaryKeyType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetPrimaryKeyType(10);
					break;
				case "P7BFILE":
					SetPrimaryKeyType(11);
					break;
				case "P7BBLOB":
					SetPrimaryKeyType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetPrimaryKeyType(13);
					break;
				case "PPKFILE":
					SetPrimaryKeyType(14);
					break;
				case "PPKBLOB":
					SetPrimaryKeyType(15);
					break;
				case "XMLFILE":
					SetPrimaryKeyType(16);
					break;
				case "XMLBLOB":
					SetPrimaryKeyType(17);
					break;
				case "JWKFILE":
					SetPrimaryKeyType(18);
					break;
				case "JWKBLOB":
					SetPrimaryKeyType(19);
					break;
				case "SECURITY_KEY":
					SetPrimaryKeyType(20);
					break;
				case "BCFKSFILE":
					SetPrimaryKeyType(21);
					break;
				case "BCFKSBLOB":
					SetPrimaryKeyType(22);
					break;
				case "PKCS11":
					SetPrimaryKeyType(23);
					break;
				case "AUTO":
					SetPrimaryKeyType(99);
					break;
				// Any name outside the list, including an empty string, ends here.
				default:
					throw new EdiException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetPrimaryFileName()
		{
			string result = nativeStore.s().dWh();
			return result;
		}

		public virtual void SetPrimaryFileName(string v)
		{
			try
			{
				nativeStore.s().U(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Returns the dda result as is, with no masking here.
		/// </summary>
		public virtual string GetPrimaryPassword()
		{
			string result = nativeStore.s().dda();
			return result;
		}

		public virtual string GetPrimaryIssuer()
		{
			string result = nativeStore.s().dWo();
			return result;
		}

		public virtual string GetPrimarySerialNumber()
		{
			string result = nativeStore.s().dWp();
			return result;
		}

		public virtual string GetPrimaryThumbprint()
		{
			string result = nativeStore.s().dWv();
			return result;
		}

		public virtual string GetPrimaryExpiry()
		{
			string result = nativeStore.s().dWz();
			return result;
		}

		public virtual void SetPrimaryPassword(string v)
		{
			try
			{
				nativeStore.s().b(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetPrimaryKeySize()
		{
			int result = nativeStore.s().dim();
			return result;
		}

		/// <summary>
		/// The size reaches nV without a range check here.
		/// </summary>
		public virtual void SetPrimaryKeySize(int v)
		{
			try
			{
				nativeStore.s().nV(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetPrimaryAlgorithm()
		{
			string result = nativeStore.s().did();
			return result;
		}

		/// <summary>
		/// Reads M() on the store itself rather than on the s() result.
		/// </summary>
		public virtual bool IsPrimaryTrusted()
		{
			bool result = nativeStore.M();
			return result;
		}

		/// <summary>
		/// Calls r on the store, the same call the constructor makes with false.
		/// </summary>
		public virtual void SetPrimaryTrusted(bool boo)
		{
			try
			{
				nativeStore.r(boo);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Secondary members repeat the Primary pattern but pass KeyMaterial to K(...) and read
		/// through K() instead of Z and s().
		/// </summary>
		public virtual void ResetSecondary()
		{
			try
			{
				nativeStore.K(new KeyMaterial());
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void LoadSecondary(string file)
		{
			try
			{
				nativeStore.K(new KeyMaterial(file));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Cloned for the same reason as in LoadPrimary(byte[]); null passes as null.
		/// </summary>
		public virtual void LoadSecondary(byte[] bin)
		{
			try
			{
				nativeStore.K(new KeyMaterial((bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// The storeType int is passed on unchecked, just as in the Primary form.
		/// </summary>
		public virtual void LoadSecondaryEntry(int storeType, string file, string password, string oid)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, file, password, oid));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void LoadSecondaryEntryExtended(int storeType, string file, string password, string oid, string kspassword)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, file, password, oid, kspassword));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void LoadSecondaryEntry(int storeType, string file, string password, byte[] bin)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, file, password, (bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void LoadSecondaryEntry(int storeType, byte[] appBin, string password, string oid)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, oid));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void LoadSecondaryEntryExtended(int storeType, byte[] appBin, string password, string oid, string kspassword)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, oid, kspassword));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently, and either one may be null.
		/// </summary>
		public virtual void LoadSecondaryEntry(int storeType, byte[] appBin, string password, byte[] bin)
		{
			try
			{
				nativeStore.K(new KeyMaterial(storeType, (appBin == null) ? null : ((byte[])appBin.Clone()), password, (bin == null) ? null : ((byte[])bin.Clone())));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Tests the K() result for null. The Secondary getters below throw NullReferenceException
		/// when it is null.
		/// </summary>
		public virtual bool IsSecondaryNull()
		{
			try
			{
				return nativeStore.K() == null;
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Has no try block, so an EdiException from dWW passes out unwrapped.
		/// </summary>
		public virtual string GetSecondaryText()
		{
			string result = nativeStore.K().dWW();
			return result;
		}

		public virtual byte[] GetSecondaryBytes()
		{
			byte[] result = nativeStore.K().ddu();
			return result;
		}

		/// <summary>
		/// The Clone keeps the caller's array apart from what the second K receives.
		/// </summary>
		public virtual void SetSecondaryData(byte[] byt)
		{
			try
			{
				nativeStore.K().K((byt == null) ? null : ((byte[])byt.Clone()));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Segment form. ByteConverter.BQ gets byt, off and len unchecked.
		/// </summary>
		public virtual void SetSecondarySegment(byte[] byt, int off, int len)
		{
			try
			{
				nativeStore.K().K(ByteConverter.BQ(byt, off, len));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// hexStr goes through ByteConverter.sQ before the call.
		/// </summary>
		public virtual void SetSecondaryData(string hexStr)
		{
			try
			{
				nativeStore.K().K(ByteConverter.sQ(hexStr));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryAlias()
		{
			string result = nativeStore.K().dWi();
			return result;
		}

		public virtual string GetSecondaryHint()
		{
			string result = nativeStore.K().dWm();
			return result;
		}

		public virtual void SetSecondaryAlias(string v)
		{
			try
			{
				nativeStore.K().y(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryLabel()
		{
			string result = nativeStore.K().dih();
			return result;
		}

		public virtual string GetSecondaryUsage()
		{
			string result = nativeStore.K().dik();
			return result;
		}

		public virtual string GetSecondaryScope()
		{
			string result = nativeStore.K().diR();
			return result;
		}

		public virtual string GetSecondaryStartDate()
		{
			string result = nativeStore.K().dWR();
			return result;
		}

		public virtual string GetSecondaryEndDate()
		{
			string result = nativeStore.K().dWB();
			return result;
		}

		public virtual bool IsSecondaryExportable()
		{
			bool result = nativeStore.K().dWS();
			return result;
		}

		public virtual string GetSecondaryProvider()
		{
			string result = nativeStore.K().dWl();
			return result;
		}

		public virtual string GetSecondarySubjectName()
		{
			string result = nativeStore.K().dWN();
			return result;
		}

		public virtual string GetSecondaryKeyUsage()
		{
			string result = nativeStore.K().dWx();
			return result;
		}

		public virtual void SetSecondaryHint(string v)
		{
			try
			{
				nativeStore.K().j(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetSecondaryVersion()
		{
			int result = nativeStore.K().dWY();
			return result;
		}

		public virtual string GetSecondaryComment()
		{
			string result = nativeStore.K().dWa();
			return result;
		}

		public virtual string GetSecondaryOwner()
		{
			string result = nativeStore.K().dWF();
			return result;
		}

		/// <summary>
		/// Returns the ddS result with no Clone here.
		/// </summary>
		public virtual byte[] GetSecondaryKeyBlob()
		{
			byte[] result = nativeStore.K().ddS();
			return result;
		}

		/// <summary>
		/// The Clone and null handling match SetSecondaryData, but the target is H.
		/// </summary>
		public virtual void SetSecondaryKeyBlob(byte[] byt)
		{
			try
			{
				nativeStore.K().H((byt == null) ? null : ((byte[])byt.Clone()));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void SetSecondaryKeyBlobSegment(byte[] byt, int off, int len)
		{
			try
			{
				nativeStore.K().H(ByteConverter.BQ(byt, off, len));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual void SetSecondaryKeyBlob(string hexStr)
		{
			try
			{
				nativeStore.K().H(ByteConverter.sQ(hexStr));
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryFingerprint()
		{
			string result = nativeStore.K().ddB();
			return result;
		}

		public virtual void SetSecondaryLabel(string v)
		{
			try
			{
				nativeStore.K().X(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetSecondaryKeyTypeCode()
		{
			int result = nativeStore.K().ddN();
			return result;
		}

		/// <summary>
		/// Same code-to-name map as the Primary version, with the same default-case exception that
		/// leaves as ClientException.
		/// </summary>
		public virtual string GetSecondaryKeyTypeName()
		{
			string result;
			try
			{
				// Inside the try, so an EdiException from the code lookup is wrapped too.
				int v = GetSecondaryKeyTypeCode();
				switch (v)
				{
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
					throw new EdiException("The Enum value '" + v + "' is invalid.");
				}
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
			return result;
		}

		/// <summary>
		/// No range check here; any int is passed to n.
		/// </summary>
		public virtual void SetSecondaryKeyType(int v)
		{
			try
			{
				nativeStore.K().n(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Upper-cases the name and maps it to the same codes as the Primary setter, so "auto" sets
		/// 99.
		/// </summary>
		public virtual void SetSecondaryKeyType(string v)
		{
			try
			{
				// Guards ToUpper so that a null name ends as ClientException rather than
				// NullReferenceException.
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (v.ToUpper())
				{
				case "USER":
					SetSecondaryKeyType(0);
					break;
				case "MACHINE":
					SetSecondaryKeyType(1);
					break;
				case "PFXFILE":
					SetSecondaryKeyType(2);
					break;
				case "PFXBLOB":
					SetSecondaryKeyType(3);
					break;
				case "JKSFILE":
					SetSecondaryKeyType(4);
					break;
				case "JKSBLOB":
					SetSecondaryKeyType(5);
					break;
				case "PEMKEY_FILE":
					SetSecondaryKeyType(6);
					break;
				case "PEMKEY_BLOB":
					SetSecondaryKeyType(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSecondaryKeyType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSecondaryKeyType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSecondaryKeyType(10);
					break;
				case "P7BFILE":
					SetSecondaryKeyType(11);
					break;
				case "P7BBLOB":
					SetSecondaryKeyType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSecondaryKeyType(13);
					break;
				case "PPKFILE":
					SetSecondaryKeyType(14);
					break;
				case "PPKBLOB":
					SetSecondaryKeyType(15);
					break;
				case "XMLFILE":
					SetSecondaryKeyType(16);
					break;
				case "XMLBLOB":
					SetSecondaryKeyType(17);
					break;
				case "JWKFILE":
					SetSecondaryKeyType(18);
					break;
				case "JWKBLOB":
					SetSecondaryKeyType(19);
					break;
				case "SECURITY_KEY":
					SetSecondaryKeyType(20);
					break;
				case "BCFKSFILE":
					SetSecondaryKeyType(21);
					break;
				case "BCFKSBLOB":
					SetSecondaryKeyType(22);
					break;
				case "PKCS11":
					SetSecondaryKeyType(23);
					break;
				case "AUTO":
					SetSecondaryKeyType(99);
					break;
				// Unknown names, including an empty string, end here.
				default:
					throw new EdiException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryFileName()
		{
			string result = nativeStore.K().dWh();
			return result;
		}

		public virtual void SetSecondaryFileName(string v)
		{
			try
			{
				nativeStore.K().U(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryPassword()
		{
			string result = nativeStore.K().dda();
			return result;
		}

		public virtual string GetSecondaryIssuer()
		{
			string result = nativeStore.K().dWo();
			return result;
		}

		public virtual string GetSecondarySerialNumber()
		{
			string result = nativeStore.K().dWp();
			return result;
		}

		public virtual string GetSecondaryThumbprint()
		{
			string result = nativeStore.K().dWv();
			return result;
		}

		public virtual string GetSecondaryExpiry()
		{
			string result = nativeStore.K().dWz();
			return result;
		}

		public virtual void SetSecondaryPassword(string v)
		{
			try
			{
				nativeStore.K().b(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetSecondaryKeySize()
		{
			int result = nativeStore.K().dim();
			return result;
		}

		/// <summary>
		/// The size reaches nV without a range check here.
		/// </summary>
		public virtual void SetSecondaryKeySize(int v)
		{
			try
			{
				nativeStore.K().nV(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetSecondaryAlgorithm()
		{
			string result = nativeStore.K().did();
			return result;
		}

		/// <summary>
		/// Reads I() on the store itself rather than on the K() result.
		/// </summary>
		public virtual bool IsSecondaryTrusted()
		{
			bool result = nativeStore.I();
			return result;
		}

		/// <summary>
		/// Has no try block, so errors from e pass out unwrapped.
		/// </summary>
		public virtual string GetNativeStatus()
		{
			string result = nativeStore.e();
			return result;
		}

		/// <summary>
		/// Replaces the asterisk set by the constructor, using the same M call.
		/// </summary>
		public virtual void SetNativeTarget(string v)
		{
			try
			{
				nativeStore.M(v);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual int GetNativeLevel()
		{
			int result = nativeStore.G();
			return result;
		}

		/// <summary>
		/// The same H call the constructor makes with 65535. The int is passed on without a range
		/// check here.
		/// </summary>
		public virtual void SetNativeLevel(int port)
		{
			try
			{
				nativeStore.H(port);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetNativeHostName()
		{
			string result = nativeStore.b();
			return result;
		}

		/// <summary>
		/// Replaces the list the constructor gave to D.
		/// </summary>
		public virtual void SetNativeHashAlgorithms(string algs)
		{
			try
			{
				nativeStore.D(algs);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetNativeCurves()
		{
			string result = nativeStore.X();
			return result;
		}

		/// <summary>
		/// Replaces the list the constructor gave to V.
		/// </summary>
		public virtual void SetNativeCurves(string curves)
		{
			try
			{
				nativeStore.V(curves);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetNativeKeyExchange()
		{
			string result = nativeStore.O();
			return result;
		}

		/// <summary>
		/// Replaces the list the constructor gave to O.
		/// </summary>
		public virtual void SetNativeKeyExchange(string dhparams)
		{
			try
			{
				nativeStore.O(dhparams);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetNativeSupportedGroups()
		{
			string result = nativeStore.r();
			return result;
		}

		/// <summary>
		/// Replaces the list the constructor gave to f.
		/// </summary>
		public virtual void SetNativeSignatureAlgorithms(string algorithms)
		{
			try
			{
				nativeStore.f(algorithms);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		public virtual string GetNativeSignatureAlgorithms()
		{
			string result = nativeStore.q();
			return result;
		}

		/// <summary>
		/// Replaces the list the constructor gave to t.
		/// </summary>
		public virtual void SetNativeSupportedGroups(string namedGroups)
		{
			try
			{
				nativeStore.t(namedGroups);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Unlike the fingerprint getters, this goes to the store itself, takes an argument and
		/// wraps EdiException.
		/// </summary>
		public virtual string FindNativeFingerprint(string value)
		{
			try
			{
				return nativeStore.ddB(value);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Hands the caller's own array, not a copy, to D along with start, length and direction.
		/// No bounds check is done here.
		/// </summary>
		public virtual void WriteNativeBlock(byte[] bin, int start, int length, int direction)
		{
			try
			{
				nativeStore.D(bin, start, length, direction);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// bin is passed by reference without cloning, so anything j writes into it shows up in the
		/// caller's array.
		/// </summary>
		public virtual void ReadNativeBlock(byte[] bin, int start, int length)
		{
			try
			{
				nativeStore.j(bin, start, length);
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// One call to AA, with errors wrapped like the other setters.
		/// </summary>
		public virtual void ResetNative()
		{
			try
			{
				nativeStore.AA();
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// One call to AM, with errors wrapped in the same way.
		/// </summary>
		public virtual void FinishNative()
		{
			try
			{
				nativeStore.AM();
			}
			catch (EdiException isx)
			{
				throw new ClientException(isx);
			}
		}

		/// <summary>
		/// Each Forward method passes its arguments unchanged to one callbacks method. It returns
		/// without effect when callbacks is null, and it does not catch exceptions from the
		/// callback.
		/// </summary>
		public virtual void ForwardData(byte[] cert, int mode, int usage)
		{
			if (callbacks != null)
			{
				callbacks.ho(cert, mode, usage);
			}
		}

		public virtual void ForwardStatus(int hashAlgorithm, string digest)
		{
			if (callbacks != null)
			{
				callbacks.Bh(hashAlgorithm, digest);
			}
		}

		/// <summary>
		/// startNewTotp is an array, so elements the callback sets are visible to the caller after
		/// this returns.
		/// </summary>
		public virtual void ForwardCertificate(byte[] digest, string metadataBlock2, string polyvalentKey, string salt, bool[] startNewTotp)
		{
			if (callbacks != null)
			{
				callbacks.da(digest, metadataBlock2, polyvalentKey, salt, startNewTotp);
			}
		}

		public virtual void ForwardFinish()
		{
			if (callbacks != null)
			{
				callbacks.oT();
			}
		}

		/// <summary>
		/// Same shape as ForwardData, but it relays to hp instead of ho.
		/// </summary>
		public virtual void ForwardBlock(byte[] cert, int mode, int usage)
		{
			if (callbacks != null)
			{
				callbacks.hp(cert, mode, usage);
			}
		}

		public virtual void ForwardReset()
		{
			if (callbacks != null)
			{
				callbacks.ol();
			}
		}

		/// <summary>
		/// Same shape as ForwardCertificate, including the shared bool array, but it relays to dF.
		/// </summary>
		public virtual void ForwardRequest(byte[] digest, string metadataBlock2, string polyvalentKey, string salt, bool[] startNewTotp)
		{
			if (callbacks != null)
			{
				callbacks.dF(digest, metadataBlock2, polyvalentKey, salt, startNewTotp);
			}
		}

		/// <summary>
		/// Passes invokeRequestID through untouched, null included.
		/// </summary>
		public virtual void ForwardMessage(string invokeRequestID)
		{
			if (callbacks != null)
			{
				callbacks.dmo(invokeRequestID);
			}
		}
	}
}
