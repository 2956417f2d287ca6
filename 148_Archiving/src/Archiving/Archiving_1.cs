/*
 * Wraps handle-based hashing, HMAC and PBKDF2 behind CngHashBase and KeyedHashAlgorithm.
 * CngHashAlgorithm maps a requested name to a canonical algorithm string, gets an algorithm handle
 * from a static CngAlgorithmProvider, and creates a hash handle that AppendHashData feeds and
 * FinishHash reads out. SetHashAlgorithm must therefore run before any data is appended.
 * CngHmacAlgorithm uses the same creation and retry logic, but it creates its handle lazily on the
 * first HashCore call, keyed with Key. Each nonzero error code checked here becomes an
 * EdiException with code 1005.
 */
using System;
using System.Security.Cryptography;

namespace Archiving {
	
	internal sealed class CngHashAlgorithm : CngHashBase {
		#region Fields.
		/// <summary>
		/// Hash handle owned by this instance; zero means none has been created yet, or it has been
		/// handed back through CNO.s.
		/// </summary>
		nint hHash = IntPtr.Zero;
		/// <summary>
		/// Canonical algorithm name; Reset and Clone reuse it.
		/// </summary>
		string s_AlgorithmName = "SHA1";
		/// <summary>
		/// Result of the last finalizing append; empty until then and after Reset.
		/// </summary>
		byte [] rgbHashValue = new byte[0];
		
		/// <summary>
		/// One provider is shared by every instance, so an A(false) call triggered by one instance
		/// changes the flags every later instance passes to CNO.p.
		/// </summary>
		static CngAlgorithmProvider s_Provider = new CngAlgorithmProvider();
		#endregion
		
		#region Constructors.
		public CngHashAlgorithm () {
		}
		#endregion
		
		#region Destructors.
		/// <summary>
		/// The handle is handed to CNO.s only if it is still set, so an instance that never called
		/// SetHashAlgorithm finalizes without a call.
		/// </summary>
		~CngHashAlgorithm ()
		{
			if (hHash != IntPtr.Zero) {
				CNO.s(hHash);
				
				hHash = IntPtr.Zero;
			}
		}
		#endregion
		
		#region Methods.
		/// <summary>
		/// Any existing handle is dropped first, so calling this again starts a fresh hash instead
		/// of continuing the old one.
		/// </summary>
		public void SetHashAlgorithm (string s_Name) // Implementation of CngHashBase.SetHashAlgorithm(string)
		{
			nint hAlgorithm;
			int iHashFlags, iErr;
			
			if (hHash != IntPtr.Zero) {
				CNO.s(hHash);
				
				hHash = IntPtr.Zero;
			}
			
			// Matching ignores case, so "SHA-256" becomes "sha-256" and then maps to "SHA256";
			// "sha1" is accepted but "sha-1" is not.
			s_Name = s_Name.ToLower();
			
			if (s_Name.Equals("sha1")) {
				s_AlgorithmName = "SHA1";
			} else
			if (s_Name.Equals("sha256") || s_Name.Equals("sha-256")) {
				s_AlgorithmName = "SHA256";
			} else
			if (s_Name.Equals("sha384") || s_Name.Equals("sha-384")) {
				s_AlgorithmName = "SHA384";
			} else
			if (s_Name.Equals("sha512") || s_Name.Equals("sha-512")) {
				s_AlgorithmName = "SHA512";
			} else {
				throw new EdiException(1005, "Hash algorithm " + s_Name + " is not supported.");
			}
			
			hAlgorithm = s_Provider.U(s_AlgorithmName);
			
			if (hAlgorithm == IntPtr.Zero) {
				throw new EdiException(1005, "Cannot open hash algorithm " + s_Name + ".");
			}
			
			// The CNO.fih flag is tried only while D() reports true; if that attempt fails but a
			// retry with flags 0 succeeds, A(false) is called so later creations skip the flag.
			iHashFlags = s_Provider.D() ? CNO.fih : 0;
			iErr = CNO.p(hAlgorithm, out hHash, IntPtr.Zero, 0, null, 0, iHashFlags);
			
			if (iErr != 0 && s_Provider.D() == true) {
				// Try again (without reuse).
				iErr = CNO.p(hAlgorithm, out hHash, IntPtr.Zero, 0, null, 0, 0);
				
				// Should not have problems with this reusable flag so if it fails without the flag forget using it.
				if (iErr == 0) {
					s_Provider.A(false);
				}
			}
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot create hash algorithm " + s_AlgorithmName + ". Error: " + iErr);
			}
		}
		
		/// <summary>
		/// The data is always appended, and the hash is only finished when bFinalize is set;
		/// GetHashValue stays empty until then.
		/// </summary>
		public void AppendAndFinalize (byte [] rgbData, int iPos, int iLength, bool bFinalize) // Implementation of CngHashBase.AppendAndFinalize(byte [], int, int, bool)
		{
			AppendHashData(rgbData, iPos, iLength);
			
			if (bFinalize == true) {
				rgbHashValue = FinishHash();
			}
		}
		
		public void AppendHashData (byte [] rgbData, int iPos, int iLength)
		{
			byte [] rgbDataArray;
			
			// The caller's array is passed through as-is only when the slice covers all of it; for
			// example, a 10-byte array with iPos 2 and iLength 5 is copied into a new 5-byte array
			// holding bytes 2 to 6.
			if (iPos == 0 && rgbData.Length == iLength) {
				rgbDataArray = rgbData;
			} else {
				rgbDataArray = new byte[iLength];
				Array.Copy(rgbData, iPos, rgbDataArray, 0, iLength);
			}
			
			int iErr = CNO.r(hHash, rgbDataArray, iLength, 0);
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot hash data. Error: " + iErr);
			}
		}
		
		byte [] FinishHash ()
		{
			// The buffer is sized by the four bytes CNO.I returns for CNO.Mu, read as an Int32
			// with BitConverter.
			int iOutputLength = BitConverter.ToInt32(CNO.I(hHash, CNO.Mu), 0);
			byte [] rgbOutput = new byte[iOutputLength];
			int iErr = CNO.e(hHash, rgbOutput, iOutputLength, 0);
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot finish hash. Error: " + iErr);
			}
			
			return rgbOutput;
		}
		
		/// <summary>
		/// The stored name is fed back through SetHashAlgorithm, which lowercases it and maps it
		/// back (for example "SHA384" becomes "sha384" and then "SHA384"), so a new handle replaces
		/// the old one.
		/// </summary>
		public void Reset () // Implementation of CngHashBase.Reset()
		{
			rgbHashValue = new byte[0];
			SetHashAlgorithm(s_AlgorithmName);
		}
		
		public byte [] GetHashValue () // Implementation of CngHashBase.GetHashValue()
		{
			return rgbHashValue;
		}
		
		public CngHashBase Clone () // Implementation of CngHashBase.Clone()
		{
			CngHashAlgorithm hHashDuplicate = new CngHashAlgorithm();
			int iErr;
			
			// The handle is duplicated only if one exists; otherwise the clone keeps a zero handle
			// and must have SetHashAlgorithm called before use. The stored hash value is copied
			// into a new array.
			if (hHash != IntPtr.Zero) {
				iErr = CNO.q(hHash, out hHashDuplicate.hHash, null, 0, 0);
				
				if (iErr != 0) {
					throw new EdiException(1005, "Cannot duplicate hash. Error: " + iErr);
				}
			}
			
			hHashDuplicate.s_AlgorithmName = s_AlgorithmName;
			hHashDuplicate.rgbHashValue = new byte[rgbHashValue.Length];
			
			Array.Copy(rgbHashValue, hHashDuplicate.rgbHashValue, rgbHashValue.Length);
			
			return hHashDuplicate;
		}
		#endregion
	}
	
	/// <summary>
	/// Base for the fixed-algorithm HMAC classes below; each instance owns one handle, which
	/// Initialize drops and HashCore re-creates from the current Key.
	/// </summary>
	internal class CngHmacAlgorithm : KeyedHashAlgorithm {
		#region Fields.
		private readonly string s_HashID;
		
		private static CngAlgorithmProvider s_Provider = new CngAlgorithmProvider();
		
		private nint hHash = IntPtr.Zero;
		#endregion
		
		#region Constructors.
		/// <summary>
		/// A null key becomes an empty array before being stored in Key; HashSizeValue comes from
		/// CipherSizes.j for the given id.
		/// </summary>
		protected CngHmacAlgorithm (string s_HashID, byte [] rgbKey) 
		{
			this.s_HashID = s_HashID;
			
			if (rgbKey == null) {
				rgbKey = new byte[0];
			}
			
			base.Key = rgbKey;
			
			HashSizeValue = CipherSizes.j(s_HashID);
		}
		#endregion
		
		#region Destructors.
		~CngHmacAlgorithm ()
		{
			if (hHash != IntPtr.Zero) {
				CNO.s(hHash);
				
				hHash = IntPtr.Zero;
			}
		}
		#endregion
		
		#region Methods.
		/// <summary>
		/// Creation mirrors SetHashAlgorithm: any old handle is dropped, the id is resolved through
		/// the shared provider's b, and the flag retry applies. The key bytes and their length go
		/// into CNO.p.
		/// </summary>
		void CreateHash (string s_HashID, byte [] rgbKey)
		{
			nint hAlgorithm;
			int iHashFlags, iErr;
			
			if (hHash != IntPtr.Zero) {
				CNO.s(hHash);
				
				hHash = IntPtr.Zero;
			}
			
			hAlgorithm = s_Provider.b(s_HashID);
			
			if (hAlgorithm == IntPtr.Zero) {
				throw new EdiException(1005, "Keyed hash algorithm " + s_HashID + " is not supported.");
			}
			
			iHashFlags = s_Provider.D() ? CNO.fih : 0;
			iErr = CNO.p(hAlgorithm, out hHash, IntPtr.Zero, 0, rgbKey, rgbKey.Length, iHashFlags);
			
			if (iErr != 0 && s_Provider.D() == true) {
				// Try again (without reuse).
				iErr = CNO.p(hAlgorithm, out hHash, IntPtr.Zero, 0, rgbKey, rgbKey.Length, 0);
				
				// Should not have problems with this reusable flag so if it fails without the flag forget using it.
				if (iErr == 0) {
					s_Provider.A(false);
				}
			}
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot create HMAC " + s_HashID + ". Error: " + iErr);
			}
		}
		#endregion
		
		#region Overrides.
		/// <summary>
		/// Only drops the current handle; the next HashCore call creates a new one keyed with
		/// whatever Key holds then.
		/// </summary>
		public override void Initialize ()
		{
			// Deinitialize first.
			if (hHash != IntPtr.Zero) {
				CNO.s(hHash);
				hHash = IntPtr.Zero;
			}
		}
		
		protected override void HashCore (byte [] rgbData, int iPos, int iLength)
		{
			byte [] rgbDataArray;
			
			// Lazy creation means the key is bound at the first data block, not at construction.
			if (hHash == IntPtr.Zero) {
				CreateHash(s_HashID, Key);
			}
			
			if (iPos == 0 && rgbData.Length == iLength) {
				rgbDataArray = rgbData;
			} else {
				rgbDataArray = new byte[iLength];
				Array.Copy(rgbData, iPos, rgbDataArray, 0, iLength);
			}
			
			int iErr = CNO.r(hHash, rgbDataArray, iLength, 0);
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot hash data. Error: " + iErr);
			}
		}
		
		protected override byte [] HashFinal ()
		{
			int iOutputLength = BitConverter.ToInt32(CNO.I(hHash, CNO.Mu), 0);
			byte [] rgbOutput = new byte[iOutputLength];
			int iErr = CNO.e(hHash, rgbOutput, iOutputLength, 0);
			
			if (iErr != 0) {
				throw new EdiException(1005, "Cannot finish hash. Error: " + iErr);
			}
			
			return rgbOutput;
		}
		#endregion
	}
	
	internal sealed class CngHmacSha256 : CngHmacAlgorithm {
		#region Constructors.
		/// <summary>
		/// The parameterless form passes null, which the base constructor turns into an empty key.
		/// </summary>
		public CngHmacSha256 () : this(null) { }
		
		public CngHmacSha256 (byte [] rgbKey) : base("SHA256", rgbKey) { }
		#endregion
	}
	
	internal sealed class CngHmacSha384 : CngHmacAlgorithm {
		#region Constructors.
		public CngHmacSha384 () : this(null) { }
		
		public CngHmacSha384 (byte [] rgbKey) : base("SHA384", rgbKey) { }
		#endregion
	}
	
	internal sealed class CngHmacSha512 : CngHmacAlgorithm {
		#region Constructors.
		public CngHmacSha512 () : this(null) { }
		
		public CngHmacSha512 (byte [] rgbKey) : base("SHA512", rgbKey) { }
		#endregion
	}
	
	internal sealed class CngPbkdf2 {
		#region Fields.
		static CngAlgorithmProvider f = new CngAlgorithmProvider();
		#endregion
		
		#region Methods.
		/// <summary>
		/// The name match is exact and case-sensitive, so "hmacsha256" throws
		/// CryptographicException, while a failure of CNO.g throws EdiException 1005. The result
		/// array always has iOutputLength bytes.
		/// </summary>
		public static byte [] DeriveKeyPbkdf2 (int iCost, string s_HashName, byte [] rgbPassword, byte [] rgbSalt, int iOutputLength)
		{
			string hHashAlgorithm;
			
			if ("HMACSHA1" == s_HashName) {
				hHashAlgorithm = CNO.Mj;
			} else
			if ("HMACSHA384" == s_HashName) {
				hHashAlgorithm = CNO.Md;
			} else
			if ("HMACSHA256" == s_HashName) {
				hHashAlgorithm = CNO.MM;
			} else
			if ("HMACSHA512" == s_HashName) {
				hHashAlgorithm = CNO.MG;
			} else {
				throw new CryptographicException("Unsupported PBKDF2 hash algorithm in FIPS compliant mode: " + s_HashName);
			}
			
			byte [] rgbOutput = new byte[iOutputLength];
			nint hHashAlgorithm2 = f.b(hHashAlgorithm);
			int iErr = CNO.g(hHashAlgorithm2, rgbPassword, rgbPassword.Length, rgbSalt, rgbSalt.Length, iCost, rgbOutput, iOutputLength, 0);
			
			if (iErr != 0) {
				throw new EdiException(1005, "Derive Key Error: " + iErr);
			}
			
			return rgbOutput;
		}
		#endregion
	}
}
