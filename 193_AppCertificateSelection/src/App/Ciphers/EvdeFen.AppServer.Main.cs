/*
 * Block ciphers with 64-bit and 128-bit blocks come in two forms: one derived from BlockCipherBase
 * that overrides Q, and one derived from FeedbackModeCipher that overrides C. Each constructor
 * expands the key into uint tables, and later calls hand those tables with the base class's hp
 * buffer to static routines of kD, ki or ky. Small static helpers run one framework call only when
 * their two key arguments XOR to a fixed constant, and otherwise return a default.
 * ByteSourceStream is a read-only, non-seekable Stream whose Read pulls bytes one at a time from
 * the overridable ReadRawByte.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace App.Ciphers {
	internal sealed partial class FeedbackCipher64 : FeedbackModeCipher {
		
		/// <summary>
		/// The base always gets 8 and 8 for its sizes whatever blockSize is. M and d.X start at 32
		/// and 0 and are replaced by keysize and blockSize only after kD.u has filled d.m, and C
		/// passes those final values to kD.
		/// </summary>
		internal FeedbackCipher64(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int keysize, int blockSize) 
			: base( iv, 8, 8, mode, padding ) {
			this.d = new Ov.eq.bp();
			this.d.m = new uint[4];
			this.M = 32;
			this.d.X = 0;
			kD.u( key, this.d.m );
			this.M = keysize;
			this.d.X = blockSize;
			base.gj = true;
			base.go = true;
		}

		protected override void C() {
			// CFB and OFB both use kD.O on hp, while every other mode uses kD.j, so the choice
			// rests only on the mode given to the base constructor.
			if( base.ia == CipherMode.CFB || ( base.ia == CipherMode.OFB ) ) {
				kD.O( hp, d.m, M, d.X );
			} else {
				kD.j( hp, d.m, M, d.X );
			}
		}
		
		internal static string JoinStrings(string[] parts, char keyA, char keyB) {
			string joined = null;
			// The concatenation happens only when the keys XOR to 56; for example 'A' (65) ^ 'y'
			// (121) = 56, and any other pair returns null.
			if( ( ( keyA ^ keyB ) - 56 ) == 0 ) {
				joined = string.Concat( parts );
			}
			return joined;
		}
		
		internal static void ImportKey<T0>(T0 rsa, RSAParameters parameters, int keyA, char keyB) where T0 : RSA {
			if( ( ( keyB ^ keyA ) - 34 ) == 0 ) {
				rsa.ImportParameters( parameters );
			}
		}
		
		internal static Delegate CombineDelegates<T0, T1>(T1 first, T0 second, int keyA, char keyB) where T0 : Delegate where T1 : Delegate {
			Delegate combined = null;
			if( ( ( keyB ^ keyA ) - 86 ) == 0 ) {
				combined = Delegate.Combine( first, second );
			}
			return combined;
		}
		
		internal static void SetDock<T0>(T0 control, DockStyle dock, short keyA, short keyB) where T0 : Control {
			if( ( ( keyB ^ keyA ) - 77 ) == 0 ) {
				control.Dock = dock;
			}
		}
		
		internal static bool EnumCertStore<T0>(int flags, IntPtr location, IntPtr argument, T0 callback, int keyA, char keyB) where T0 : class {
			bool result = false;
			if( ( ( keyB ^ keyA ) - 105 ) == 0 ) {
				// The callback goes through object to the WinSSL delegate type, so a non-null
				// callback of another type throws InvalidCastException instead of returning false.
				result = nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore( flags, location, argument, (nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate)(object)callback );
			}
			return result;
		}
	}
	
	internal sealed partial class FeedbackCipher128 : FeedbackModeCipher {
		
		internal FeedbackCipher128(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base( iv, 16, 16, mode, padding ) {
			// F holds 40 words and b holds 1024 words; ki.f fills both from the key, and C reuses
			// them for every block.
			this.F = new uint[40];
			this.b = new uint[1024];
			ki.f( key, this.F, this.b );
			base.gj = true;
			base.go = true;
		}

		protected override void C() {
			if( base.ia == CipherMode.CFB || ( base.ia == CipherMode.OFB ) ) {
				ki.K( hp, F, this.b );
			} else {
				ki.e( hp, F, this.b );
			}
		}
		
		internal static void SetCaretPosition<T0>(T0 textBox, int position, char keyA, char keyB) where T0 : TextBoxBase {
			if( ( ( keyA ^ keyB ) - 1 ) == 0 ) {
				textBox.SelectionStart = position;
			}
		}
		
		internal static object InvokeMethod<T0, T1>(T0 method, T1 target, object[] arguments, int keyA, short keyB) where T0 : MethodBase {
			object result = null;
			if( ( ( keyA ^ keyB ) - 41 ) == 0 ) {
				result = method.Invoke( target, arguments );
			}
			return result;
		}
	}
	
	internal sealed partial class EcbCipherKeyed : BlockCipherBase {
		
		/// <summary>
		/// Both block sizes come from iv.Length, so iv must be non-null and sized to the block that
		/// ky expects.
		/// </summary>
		internal EcbCipherKeyed(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) 
			: base( iv, iv.Length, iv.Length, mode, padding ) {
			this.T = new uint[4];
			ky.S( key, this.T );
			base.gj = true;
			base.go = true;
		}

		protected override void Q() {
			ky.V( hp, this.T );
		}
		
		internal static void AppendCollection<T0, T1>(T1 list, T0 items, int keyA, int keyB) where T0 : ICollection where T1 : ArrayList {
			if( ( ( keyB ^ keyA ) - 97 ) == 0 ) {
				list.AddRange( items );
			}
		}
	}
	
	internal sealed partial class FeedbackCipherKeyed : FeedbackModeCipher {
		
		internal FeedbackCipherKeyed(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) 
			: base( iv, iv.Length, iv.Length, mode, padding ) {
			this.T = new uint[4];
			ky.S( key, this.T );
			base.gj = true;
			base.go = true;
		}

		protected override void C() {
			if( base.ia == CipherMode.CFB || ( base.ia == CipherMode.OFB ) ) {
				ky.V( hp, T );
			} else {
				ky.m( hp, T );
			}
		}
		
		internal static int GetPaddingRight(ref Padding padding, char keyA, char keyB) {
			// A key mismatch does not fail; it returns 13 in place of padding.Right.
			if( ( ( keyA ^ keyB ) - 49 ) != 0 ) {
				return 13;
			}
			return padding.Right;
		}
		
		internal static void SetLines<T0>(T0 textBox, string[] lines, short keyA, short keyB) where T0 : TextBoxBase {
			if( ( ( keyB ^ keyA ) - 72 ) == 0 ) {
				textBox.Lines = lines;
			}
		}
	}
	
	internal sealed partial class EcbCipher128 : BlockCipherBase {
		
		internal EcbCipher128(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) 
			: base( iv, 16, 16, mode, padding ) {
			this.d = new dratenor.r();
			this.T = new uint[40];
			this.d.O = new uint[1024];
			// The 1024-word table lives in d.O rather than in a field of its own, and Q passes it
			// back to ki.K with T.
			ki.f( key, T, this.d.O );
			base.gj = true;
			base.go = true;
		}

		protected override void Q() {
			ki.K( hp, T, this.d.O );
		}
		
		internal static nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO CreateCertRequest(byte[] request, char keyA, short keyB) {
			nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO requestInfo = default(nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO);
			if( ( ( keyB ^ keyA ) - 10 ) == 0 ) {
				requestInfo = nsoftware.Sys.Internal.Public.CertMgrLib.SetCSR( request );
			}
			return requestInfo;
		}
		
		internal static bool AreEqual<T0, T1>(T0 first, T1 second, int keyA, int keyB) {
			// A selector of 0 compares with Equals and 1 by reference, while any other value gives
			// false; for example keyA 85 with keyB 0 gives 85 ^ 0 = 85, so the selector is 0.
			int selector = ( keyB ^ keyA ) - 85;
			if( selector == 0 ) {
				return object.Equals( first, second );
			}
			if( selector == 1 ) {
				return object.ReferenceEquals( first, second );
			}
			return false;
		}
	}
	
	internal sealed partial class EcbCipher64 : BlockCipherBase {
		
		internal EcbCipher64(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int keysize, int blockSize) 
			: base( iv, 8, 8, mode, padding ) {
			this.r = new ni.dt();
			this.T = new uint[4];
			this.r.m = 32;
			this.a = 0;
			kD.u( key, T );
			// The same two-step setup as FeedbackCipher64 applies: 32 and 0 are overwritten by
			// keysize and blockSize after kD.u, and Q passes r.m and a to kD.O.
			this.r.m = keysize;
			this.a = blockSize;
			base.gj = true;
			base.go = true;
		}

		protected override void Q() {
			kD.O( hp, T, r.m, a );
		}
		
		internal static DateTime GetExpiryDate<T0>(T0 certificate, char keyA, int keyB) where T0 : X509Certificate2 {
			DateTime expiry = default(DateTime);
			if( ( ( keyB ^ keyA ) - 127 ) == 0 ) {
				expiry = certificate.NotAfter;
			}
			return expiry;
		}
		
		internal static int GetEncodedBytes<T0>(T0 encoding, char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex, short keyA, short keyB) where T0 : Encoding {
			// Unlike the other helpers, this one checks no keys and always encodes, returning the
			// byte count from Encoding.GetBytes.
			int byteCount = encoding.GetBytes( chars, charIndex, charCount, bytes, byteIndex );
			return byteCount;
		}
	}
	
	#region ByteSourceStream
	
	internal class ByteSourceStream : Stream {
		public override bool CanRead {
			get {
				bool canRead = true;
				return canRead;
			}
		}
		
		public override bool CanSeek {
			get {
				bool canSeek = false;
				return canSeek;
			}
		}
		
		public override bool CanWrite {
			get {
				bool canWrite = false;
				return canWrite;
			}
		}
		public override void Flush() {
		}
		
		public override long Length {
			get {
				long length;
				length = this.GetLength();
				return length;
			}
		}
		
		public override long Position {
			get {
				throw new NotSupportedException();
			}
			set {
				throw new NotSupportedException();
			}
		}
		public override int Read(byte[] buffer, int offset, int count) {
			int value;
			int bytesRead;
			int result;
			if( buffer == null ) {
				throw new NullReferenceException();
			}
			// Offsets and counts must fit inside the buffer; for example, with a buffer of length
			// 10 and offset 8, a count of 3 exceeds the 2 bytes left and throws.
			if( ( offset >= 0 ) == false || ( count >= 0 ) == false || ( count > ( buffer.Length - offset ) ) ) {
				throw new System.IndexOutOfRangeException();
			}
			if( ( count == 0 ) == false ) {
				value = this.ReadRawByte();
				if( ( value == -1 ) == false ) {
					buffer[offset] = (byte)value;
					bytesRead = 1;
					// An IOException after the first byte ends the loop quietly and returns what
					// was copied so far, while one thrown by the first ReadRawByte propagates to
					// the caller.
					try {
						// Reading stops early when ReadRawByte returns -1; for example, with count
						// 4 and a source of 2 bytes, the loop copies 2 bytes and returns 2.
						while( bytesRead < count ) {
							value = this.ReadRawByte();
							if( value == -1 ) {
								break;
							}
							buffer[offset + bytesRead] = (byte)value;
							bytesRead++;
						}
					} catch( System.IO.IOException ) {
					}
					result = bytesRead;
				} else {
					// This returns 0 when the source is already at its end before any byte is
					// copied.
					result = 0;
				}
			} else {
				result = 0;
			}
			return result;
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) {
			throw new NotSupportedException();
		}
		public override void SetLength(long value) {
			throw new NotSupportedException();
		}
		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException();
		}
		/// <summary>
		/// The default reports a length of 0, and Length relies entirely on this override point.
		/// </summary>
		public virtual int GetLength() {
			int length = 0;
			return length;
		}
		
		/// <summary>
		/// Read treats -1 as the end of data, which this default never returns, so an un-overridden
		/// stream fills every requested byte with 0.
		/// </summary>
		public virtual int ReadRawByte() {
			int value = 0;
			return value;
		}
		
		public override int ReadByte() {
			int result;
			result = this.ReadRawByte();
			return result;
		}

		public ByteSourceStream() {}
		
		internal static string GetDomainName(short keyA, int keyB) {
			string domainName = null;
			if( ( ( keyB ^ keyA ) - 107 ) == 0 ) {
				domainName = Environment.UserDomainName;
			}
			return domainName;
		}
		
		internal static void SetRequestHeaders<T0, T1>(T1 request, T0 value, int keyA, char keyB) where T0 : class where T1 : HttpWebRequest {
			// A result of 0 sets Accept and 1 sets Referer, while any other value changes nothing;
			// value is cast to string, so a non-string throws InvalidCastException.
			switch( ( keyA ^ keyB ) - 29 ) {
			case 0:
				request.Accept = (string)(object)value;
				break;
			case 1:
				request.Referer = (string)(object)value;
				break;
			}
		}
		
		internal static DateTime ToUtc(ref DateTime time, short keyA, char keyB) {
			DateTime utcTime = default(DateTime);
			// On a key mismatch this returns default(DateTime) and not the input time; the ref
			// parameter is only read, never written.
			if( ( ( keyA ^ keyB ) - 44 ) == 0 ) {
				utcTime = time.ToUniversalTime();
			}
			return utcTime;
		}
	}
	
	#endregion
}
