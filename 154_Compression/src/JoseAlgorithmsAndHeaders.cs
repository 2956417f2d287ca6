/*
 * Decrypts content and builds JOSE (JWE/JWS) headers. CbcContentDecryptor picks an AES, DES or
 * triple-DES cipher in Initialize. It then either collects text through WriteText and
 * FinishDecryption, reading the IV off the front of the data first, or decrypts a whole ByteStream
 * in DecryptStream. Output goes to an optional JweEnvelope or to an internal result buffer.
 * SignatureContext holds signature fields with fixed defaults. JoseUtilities holds static helpers
 * for name lookup, hex checks, DataTransform encode/decode and stream copying. JweHeader and
 * JwsHeader map integer codes to algorithm names and emit header parameters, some through
 * JoseUtilities.
 */
namespace Compression {
    using System.IO;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;


    /// <summary>
    /// Shared base that classifies the algorithm name stored in AlgorithmName; derived classes must
    /// set that name before calling the checks.
    /// </summary>
    internal class AesKeyAlgorithmBase : AlgorithmBase
	{
		protected internal TextBuffer AlgorithmName = new TextBuffer();
		
		
		public AesKeyAlgorithmBase(object aa, object ad) : base(aa, ad)
		{
		}
		
		protected internal bool IsAesCbc()
		{
			// Also returns true for every GCM name, so callers treat GCM as part of the AES branch
			// and test IsAesGcm separately for GCM-only settings.
			bool aa = AlgorithmBase.Q(AlgorithmName.e(), "AES128") || AlgorithmBase.Q(AlgorithmName.e(), "AES192") || AlgorithmBase.Q(AlgorithmName.e(), "AES256") || IsAesGcm();
			
			return aa;
		}
		
		protected internal bool IsAesGcm()
		{
			bool aa = AlgorithmBase.Q(AlgorithmName.e(), "AES128GCM") || AlgorithmBase.Q(AlgorithmName.e(), "AES192GCM") || AlgorithmBase.Q(AlgorithmName.e(), "AES256GCM");
			
			return aa;
		}
	}

	/// <summary>
	/// The cipher fields are filled only by Initialize, and only the one matching the algorithm
	/// name is created, so Initialize must run before any other method.
	/// </summary>
	internal sealed class CbcContentDecryptor : AesKeyAlgorithmBase
	{
		private JweEnvelope envelope;
		private DesCipher desCipher;
		private AesCipher aesCipher;
		private TripleDesCipher tripleDesCipher;
		private int ivLength;
		/// <summary>
		/// Phase of ProcessBuffer: 0 while IV bytes are still being gathered, 1 once the IV is set
		/// and every later byte is ciphertext.
		/// </summary>
		private int state;
		private ByteBuffer2 inputBuffer = new ByteBuffer2();
		private ByteBuffer2 ivBuffer = new ByteBuffer2();
		private TextBuffer decryptedText = new TextBuffer();
		private ResultBuffer result = new ResultBuffer();
		
		
		public CbcContentDecryptor() : base(null, new object())
		{
		}
		
		public void Initialize(JweEnvelope aa, ByteBuffer2 ad, string ae)
		{
			// When an envelope is given, decrypted text is handed to it; when null, bytes
			// accumulate in result for the public IsAesGcm method to return.
			envelope = aa;
			this.result.m();
			int ag;
			bool ah = aa == null;
			
			if (!ah)
			{
				P(aa.c());
			}
			
			base.AlgorithmName.o(ae);
			ivBuffer.a();
			decryptedText.D();
			this.k("Starting to decrypt data.");
			this.k(i("Algorithm: {0}.", ae));
			state = 0;
			ah = !this.IsAesCbc();
			
			if (!ah)
			{
				aesCipher = new AesCipher(null, new object());
				// Key size starts at 128 and is replaced when w matches AES192 or AES256; the
				// AES256 test runs last, so it wins if both match.
				ag = 128;
				ah = !w(base.AlgorithmName.e(), "AES192");
				
				if (!ah)
				{
					ag = 192;
				}
				
				ah = !w(base.AlgorithmName.e(), "AES256");
				
				if (!ah)
				{
					ag = 256;
				}
				
				aesCipher.h(4);
				aesCipher.P(ag);
				aesCipher.e(ad.v());
				// IV length per mode: 16 for AES CBC, 12 for AES GCM, 8 for DES and triple DES;
				// ProcessBuffer and DecryptStream read exactly this many bytes before the
				// ciphertext.
				ivLength = 16;
				
				ah = !base.IsAesGcm();
				
				if (!ah)
				{
					ivLength = 12;
					aesCipher.i(true);
					// GCM setup: the flag set by i(true) and the value 128 passed to z are fixed
					// here, and are applied only when the name is a GCM variant.
					aesCipher.z(128);
					aesCipher.G(6);
				}
			}
			else
			{
				ah = !AlgorithmBase.Q(base.AlgorithmName.e(), "DES");
				
				if (!ah)
				{
					ah = !ByteDefaults.ekm;
					
					if (!ah)
					{
						// DES is refused when ByteDefaults.ekm is set, a state the error message
						// calls FIPS compliant mode; the same check is repeated before every later
						// DES use.
						throw new PgpException("DES is not supported in FIPS compliant mode.");
					}
					
					desCipher = new DesCipher(null, new object());
					desCipher.h(4);
					desCipher.e(ad.v());
					ivLength = 8;
				}
				else
				{
					// Any name that is neither AES nor DES falls into this triple-DES branch, so
					// an unknown name is treated as triple DES rather than rejected.
					ah = CfbCipher.Cj(2);
					
					if (!ah)
					{
						throw new PgpException("3DES is not supported in FIPS compliant mode.");
					}
					
					tripleDesCipher = new TripleDesCipher(null, new object());
					tripleDesCipher.h(4);
					tripleDesCipher.e(ad.v());
					ivLength = 8;
				}
			}
		}
		
		public override void WriteText(string aa)
		{
			// Converts the incoming string to bytes through a DataTransform with mode 1, appends
			// them to inputBuffer and decrypts what can be decrypted without finishing.
			DataTransform ad = new DataTransform(null, ekt);
			ad.h(ArrayUtilities.iX(aa));
			ad.w(1);
			ad.m();
			inputBuffer.e(ad.s());
			ProcessBuffer(false);
		}
		
		/// <summary>
		/// Stream path that bypasses inputBuffer and state: reads the IV from the input stream,
		/// then has the chosen cipher copy the rest from aa to ad.
		/// </summary>
		public void DecryptStream(ByteStream aa, ByteStream ad)
		{
			byte[] ae = new byte[ivLength];
			int ag = aa.Lt(ae);
			// A short read, including an empty stream, throws before any cipher is touched.
			bool ah = ag == ae.Length;
			
			if (!ah)
			{
				throw new PgpException("Cannot read IV");
			}
			
			ah = !this.IsAesCbc();
			
			if (!ah)
			{
				aesCipher.m(ae);
				aesCipher.tc(aa);
				aesCipher.tk(ad);
				aesCipher.te();
			}
			else
			{
				ah = !AlgorithmBase.Q(base.AlgorithmName.e(), "DES");
				
				if (!ah)
				{
					ah = !ByteDefaults.ekm;
					
					if (!ah)
					{
						throw new PgpException("DES is not supported in FIPS compliant mode.");
					}
					
					desCipher.m(ae);
					desCipher.tc(aa);
					desCipher.tk(ad);
					desCipher.te();
				}
				else
				{
					ah = CfbCipher.Cj(2);
					
					if (!ah)
					{
						throw new PgpException("3DES is not supported in FIPS compliant mode.");
					}
					
					tripleDesCipher.m(ae);
					tripleDesCipher.tc(aa);
					tripleDesCipher.tk(ad);
					tripleDesCipher.te();
				}
			}
		}
		
		/// <summary>
		/// Final pass: calls ProcessBuffer with the finish flag so the cipher can complete the last
		/// block, then logs the traced plaintext.
		/// </summary>
		public override void FinishDecryption()
		{
			ProcessBuffer(true);
			this.k("Decrypting finished.");
			i(i("Decrypt result: {0}", decryptedText.e()));
		}
		
		/// <summary>
		/// Despite its name, returns the bytes gathered in result; this stays empty whenever an
		/// envelope was supplied to Initialize.
		/// </summary>
		public new byte[] IsAesGcm()
		{
			byte[] aa = this.result.G();
			
			return aa;
		}
		
		private void ProcessBuffer(bool aa)
		{
			// Copies every pending input byte into a local buffer so this pass works on one
			// snapshot.
			int ad = inputBuffer.f();
			ByteBuffer2 ae = new ByteBuffer2();
			ae.G(inputBuffer.v(), ad);
			a(inputBuffer, ad);
			int ag;
			int ah = state;
			
			switch (ah)
			{
				case 0:
					// Takes only as many bytes as the IV still needs. Example: ivLength 16,
					// ivBuffer holding 10 and 20 new bytes gives ag = 6; the IV is then complete
					// and the remaining 14 bytes go to DecryptBlock.
					ag = ae.f() > ivLength - ivBuffer.f() ? ivLength - ivBuffer.f() : ae.f();
					
					bool ai = ag <= 0;
					
					if (!ai)
					{
						ivBuffer.e(ae.v(), ag);
						a(ae, ag);
					}
					
					ai = !(ivBuffer.f() == ivLength);
					
					// If the IV is still incomplete, nothing is decrypted, even on the finishing
					// call.
					if (!ai)
					{
						this.SetIv(ivBuffer.v());
						state = 1;
						DecryptBlock(ae.v(), aa);
					}
					
					break;
				
				case 1:
					DecryptBlock(ae.v(), aa);
					break;
			}
		}
		
		private void SetIv(byte[] aa)
		{
			bool ad = !this.IsAesCbc();
			
			if (!ad)
			{
				aesCipher.m(aa);
			}
			else
			{
				ad = !AlgorithmBase.Q(base.AlgorithmName.e(), "DES");
				
				if (!ad)
				{
					ad = !ByteDefaults.ekm;
					
					if (!ad)
					{
						throw new PgpException("DES is not supported in FIPS compliant mode.");
					}
					
					desCipher.m(aa);
				}
				else
				{
					ad = CfbCipher.Cj(2);
					
					if (!ad)
					{
						throw new PgpException("3DES is not supported in FIPS compliant mode.");
					}
					
					tripleDesCipher.m(aa);
				}
			}
		}
		
		/// <summary>
		/// Runs the active cipher on the bytes; ad is the finish flag. Non-empty output is traced,
		/// then routed to the envelope or appended to result.
		/// </summary>
		private void DecryptBlock(byte[] aa, bool ad)
		{
			byte[] ae = null;
			bool ag = !this.IsAesCbc();
			
			if (!ag)
			{
				ae = aesCipher.i(aa, ad);
			}
			else
			{
				ag = !AlgorithmBase.Q(base.AlgorithmName.e(), "DES");
				
				if (!ag)
				{
					ag = !ByteDefaults.ekm;
					
					if (!ag)
					{
						throw new PgpException("DES is not supported in FIPS compliant mode.");
					}
					
					ae = desCipher.i(aa, ad);
				}
				else
				{
					ag = CfbCipher.Cj(2);
					
					if (!ag)
					{
						throw new PgpException("3DES is not supported in FIPS compliant mode.");
					}
					
					ae = tripleDesCipher.i(aa, ad);
				}
			}
			
			ag = ae.Length <= 0;
			
			if (!ag)
			{
				TraceResult(ae);
				ag = envelope == null;
				
				if (!ag)
				{
					envelope.JZ(0, ArrayUtilities.iO(ae));
				}
				else
				{
					this.result.B(ae);
				}
			}
		}
		
		private void TraceResult(byte[] aa)
		{
			// Plaintext is copied into decryptedText only when c() is set and its qVS() equals 3,
			// so FinishDecryption logs an empty result otherwise.
			bool ad = this.c() == null || !(this.c().qVS() == 3);
			
			if (!ad)
			{
				decryptedText.w(ArrayUtilities.iO(aa));
			}
		}
	}

	/// <summary>
	/// Holds the fields of one signature; the constructor resets them to defaults.
	/// </summary>
	internal sealed class SignatureContext : AlgorithmBase
    {
		public bool IsReset;
		private TextBuffer scratch = new TextBuffer();
		public TextBuffer DigestValue = new TextBuffer();
		public TextBuffer CanonicalizationMethod = new TextBuffer();
		public TextBuffer SignatureMethod = new TextBuffer();
		public TextBuffer SignedInfo = new TextBuffer();
		public TextBuffer SignatureValue = new TextBuffer();
		public TextBuffer ReferenceBuffer = new TextBuffer();
		public HeaderCollection References = new HeaderCollection();
		public SignatureState KeyInfo = new SignatureState();

		public SignatureContext() : base()
		{
			Reset();
		}

		public override void Reset()
		{
			ResetAll(false);
		}
		
		/// <summary>
		/// Clears every value and restores the defaults C14N and RSA-SHA1. Passing true keeps
		/// KeyInfo, and IsReset always ends false.
		/// </summary>
		public void ResetAll(bool aa)
		{
			DigestValue.D();
			this.CanonicalizationMethod.o("C14N");
			SignatureMethod.o("RSA-SHA1");
			this.SignedInfo.D();
			SignatureValue.D();
			References.Clear();
			ReferenceBuffer.D();
			bool ad = aa;
			
			if (!ad)
			{
				KeyInfo.qKK();
			}
			
			this.IsReset = false;
		}
	}
	
	internal sealed class JoseUtilities
	{
		public static void SetKeyBytes(TextBuffer d, int e)
		{
			// Stores the key bytes that CfbCipher.Cy produces for e into d.
			d.T(CfbCipher.Cy(e));
		}
		
		public static void EnsureFipsSupported(string d)
		{
			// Throws error 501 naming d when ByteDefaults.ekm is set.
			bool e = !ByteDefaults.ekm;
			
			if (!e)
			{
				throw new PgpException(501, d + " is not supported in FIPS mode.");
			}
		}
		
		public static bool IsValidNumber(string d)
		{
			bool e = new FileHelper(d).Q();
			
			return e;
		}
		
		/// <summary>
		/// Codes 0 to 8 map to hash names; any other code returns an empty string.
		/// </summary>
		public static string GetHashAlgorithmName(int d)
		{
			string e;
			int h = d;
			
			switch (h)
			{
				case 0:
					e = "SHA1";
					break;
				
				case 1:
					e = "SHA224";
					break;
				
				case 2:
					e = "SHA256";
					break;
				
				case 3:
					e = "SHA384";
					break;
				
				case 4:
					e = "SHA512";
					break;
				
				case 5:
					e = "RIPEMD160";
					break;
				
				case 6:
					e = "MD2";
					break;
				
				case 7:
					e = "MD5";
					break;
				
				case 8:
					e = "MD5SHA1";
					break;
				
				default:
					e = "";
					break;
			}
			
			return e;
		}
		
		public static void SetBase64Text(byte[] d, int e, TextBuffer h)
		{
			// Writes the text form of d[0..e) into h, using ArrayUtilities.y with mode 8.
			h.o(ArrayUtilities.iO(ArrayUtilities.y(8, d, 0, e, true)));
		}
		
		/// <summary>
		/// Checks ASCII letters and digits only; any other character, accented letters included,
		/// returns false.
		/// </summary>
		public static bool IsAlphanumeric(char d)
		{
			bool e;
			
			bool h = d < 'a' || d > 'z';
			
			if (!h)
			{
				e = true;
			}
			else
			{
				h = d < 'A' || d > 'Z';
				
				if (!h)
				{
					e = true;
				}
				else
				{
					h = d < '0' || d > '9';
					e = !h;
				}
			}
			
			return e;
		}
		
		public static void SetHexBytes(string d, TextBuffer e)
		{
			// An odd-length string leaves e unchanged; no error is raised.
			bool h = d.Length % 2 == 0;
			
			if (!h)
			{
				return;
			}
			
			e.T(ArrayUtilities.m(8, ArrayUtilities.iX(d)));
		}
		
		public static bool IsHexString(string d)
		{
			char h;
			int i, p;
			bool r;
			// An empty string passes, since its length is even and the loop never runs.
			bool t = d.Length % 2 == 0;
			
			if (!t)
			{
				r = false;
			}
			else
			{
				i = d.Length;
				r = true;
				
				for (p = 0; p < i; p++)
				{
					h = d[p];
					bool v = h >= 'a' && h <= 'f' || h >= 'A' && h <= 'F' || h >= '0' && h <= '9';
					
					if (!v)
					{
						r = false;
						break;
					}
				}
			}
			
			return r;
		}
		
		/// <summary>
		/// Runs d[e..e+h) through a DataTransform with mode 14 and operation 2. A PgpException is
		/// swallowed, so i receives whatever output exists, possibly partial.
		/// </summary>
		public static void SetInflatedBytes(byte[] d, int e, int h, TextBuffer i)
		{
			DataTransform p = new DataTransform(null, new object());
			p.DM(false);
			p.DK(false);
			p.l(d, e, h);
			p.w(14);
			
			try
			{
				p.De(2);
			}
			catch (PgpException)
			{
			}
			
			i.T(p.h());
		}
		
		public static void SetDeflatedString(string d, TextBuffer e)
		{
			byte[] h = ArrayUtilities.iX(d);
			SetDeflatedBytes(h, 0, h.Length, 14, e);
		}
		
		/// <summary>
		/// Counterpart using operation 1 with a caller-chosen mode i. Failures are swallowed in the
		/// same way, and the result is written to p.
		/// </summary>
		public static void SetDeflatedBytes(byte[] d, int e, int h, int i, TextBuffer p)
		{
			DataTransform r = new DataTransform(null, new object());
			r.w(d, e, h);
			r.w(i);
			
			try
			{
				r.De(1);
			}
			catch (PgpException)
			{
			}
			
			p.T(r.s());
		}
		
		/// <summary>
		/// Maps public codes to DataTransform modes: 1 to 1, 2 to 8, 3 to 14; anything else gives
		/// -1.
		/// </summary>
		private static int GetTransformFormat(int d)
		{
			int e;
			
			bool h = !(d == 1);
			
			if (!h)
			{
				e = 1;
			}
			else
			{
				h = !(d == 2);
				
				if (!h)
				{
					e = 8;
				}
				else
				{
					h = !(d == 3);
					
					if (!h)
					{
						e = 14;
					}
					else
					{
						e = -1;
					}
				}
			}
			
			return e;
		}
		
		/// <summary>
		/// Code 0 returns a plain copy of e[h..h+i). Other codes go through GetTransformFormat, for
		/// example 3 to mode 14. Unknown codes throw 500, and unlike the helpers above, transform
		/// errors propagate.
		/// </summary>
		public static byte[] EncodeBytes(int d, byte[] e, int h, int i)
		{
			int p;
			DataTransform r;
			byte[] t;
			bool v = !(d == 0);
			
			if (!v)
			{
				t = ArrayUtilities.Q(e, h, i);
			}
			else
			{
				p = GetTransformFormat(d);
				v = !(p == -1);
				
				if (!v)
				{
					throw new PgpException(500, "Unsupported encoding format.");
				}
				
				r = new DataTransform(null, new object());
				r.w(e, h, i);
				r.w(p);
				r.De(1);
				t = r.s();
			}
			
			return t;
		}
		
		public static byte[] DecodeBytes(int d, byte[] e, int h, int i)
		{
			int p;
			DataTransform r;
			byte[] t;
			bool v = !(d == 0);
			
			if (!v)
			{
				t = ArrayUtilities.Q(e, h, i);
			}
			else
			{
				p = GetTransformFormat(d);
				v = !(p == -1);
				
				if (!v)
				{
					throw new PgpException(500, "Unsupported encoding format.");
				}
				
				r = new DataTransform(null, new object());
				// Decoding sets DK(true) and uses operation 2 with output from h(), unlike
				// EncodeBytes, which uses operation 1 and s().
				r.DK(true);
				r.l(e, h, i);
				r.w(p);
				r.De(2);
				t = r.h();
			}
			
			return t;
		}
		
		public static long ParseInt64(string d)
		{
			FileHelper e = new FileHelper(d);
			long h = e.k();
			
			return h;
		}
		
		public static void CopyStreamToText(ByteStream d, TextBuffer e)
		{
			int h = 0;
			// Reads in 256 KiB chunks until Lt returns zero or less; each chunk is appended with
			// its actual length.
			byte[] i = new byte[262144];
			
			try
			{
				while ((h = d.Lt(i)) > 0)
				{
					e.e(i, h);
				}
			}
			catch (System.IO.IOException p)
			{
				// IOException is rewrapped as PgpException code 104, keeping its message text.
				throw new PgpException(104, "An I/O exception has occurred: " + PgpException.o(p));
			}
		}
    }
	
	/// <summary>
	/// JWE header: integer codes for alg and enc plus optional zip, party-info, ephemeral-key and
	/// PBES2 values, serialized by WriteHeaderParameters.
	/// </summary>
	internal sealed class JweHeader : JoseHeaderBase
	{
		private int algorithm;
		private int encryption;
		private int iterationCount;
		private int reserved;
		private TextBuffer zip = new TextBuffer();
		private TextBuffer partyUInfo = new TextBuffer();
		private TextBuffer partyVInfo = new TextBuffer();
		private EcKeyParams ephemeralKey = new EcKeyParams();
		private ByteBuffer2 salt = new ByteBuffer2();
		
		
		public JweHeader() : base()
		{
			ResetHeader();
		}
		
		public string GetAlgorithm()
		{
			string p = AlgorithmToString(this.algorithm);
			
			return p;
		}
		
		public void SetAlgorithm(int p)
		{
			this.algorithm = p;
		}
		
		public void SetZip(string p)
		{
			zip.o(p);
		}
		
		public string GetZip()
		{
			string p = zip.e();
			
			return p;
		}
		
		public void SetPartyUInfo(string p)
		{
			SetPartyInfo(p, partyUInfo);
		}
		
		public string GetPartyUInfo()
		{
			string p = partyUInfo.e();
			
			return p;
		}
		
		public void SetPartyVInfo(string p)
		{
			SetPartyInfo(p, partyVInfo);
		}
		
		public string GetPartyVInfo()
		{
			string p = partyVInfo.e();
			
			return p;
		}
		
		public void WriteEphemeralKey(TextBuffer p)
		{
			WriteEcKeyJson(this.ephemeralKey, p);
		}
		
		public void SetEncryption(int p)
		{
			encryption = p;
		}
		
		public string GetEncryption()
		{
			string p = EncryptionToString(encryption);
			
			return p;
		}
		
		/// <summary>
		/// After reset, alg code 0 reads as RSA1_5 and enc code 0 as A128CBC-HS256, so both getters
		/// return names until set to an out-of-range code.
		/// </summary>
		public override void ResetHeader()
		{
			base.ResetHeader();
			zip.D();
			partyUInfo.D();
			partyVInfo.D();
			this.ephemeralKey.i();
			salt.a();
			iterationCount = 0;
			this.algorithm = 0;
			encryption = 0;
			reserved = 0;
		}
		
		protected internal override void WriteHeaderParameters(HeaderCollection p)
		{
			TextBuffer x = new TextBuffer();
			// alg is always written, even when the code is unknown and the name is empty.
			JoseHeaderBase.j(p, "alg", GetAlgorithm(), 2);
			string z = GetEncryption();
			bool aa = ArrayUtilities.iV(z);
			
			if (!aa)
			{
				JoseHeaderBase.j(p, "enc", z, 2);
			}
			
			aa = zip.a() <= 0;
			
			if (!aa)
			{
				JoseHeaderBase.j(p, "zip", zip.e(), 2);
			}
			
			aa = this.ephemeralKey.l();
			
			if (!aa)
			{
				x.D();
				WriteEphemeralKey(x);
				// The ephemeral key is passed as JSON text with type 0, unlike the string values
				// written with type 2; the iteration count uses type 3.
				JoseHeaderBase.j(p, "epk", x.e(), 0);
			}
			
			aa = partyUInfo.a() <= 0;
			
			if (!aa)
			{
				x.D();
				JoseUtilities.SetInflatedBytes(partyUInfo.w(), 0, partyUInfo.a(), x);
				JoseHeaderBase.j(p, "apu", x.e(), 2);
			}
			
			aa = partyVInfo.a() <= 0;
			
			if (!aa)
			{
				x.D();
				JoseUtilities.SetInflatedBytes(partyVInfo.w(), 0, partyVInfo.a(), x);
				JoseHeaderBase.j(p, "apv", x.e(), 2);
			}
			
			aa = iterationCount <= 0;
			
			if (!aa)
			{
				x.D();
				x.B(iterationCount);
				JoseHeaderBase.j(p, "p2c", x.e(), 3);
			}
			
			aa = salt.f() <= 0;
			
			if (!aa)
			{
				x.D();
				JoseUtilities.SetInflatedBytes(salt.v(), 0, salt.f(), x);
				JoseHeaderBase.j(p, "p2s", x.e(), 2);
			}
		}
		
		public override object Clone()
		{
			// MemberwiseClone is shallow: the copy shares the TextBuffer, EcKeyParams and
			// ByteBuffer2 instances, so SetZip or SetPartyUInfo on either object changes both.
			object p = MemberwiseClone();
			
			return p;
		}
		
		/// <summary>
		/// Curve codes 0, 1, 2 and 10 select P-256, P-384, P-521 and secp256k1; any other code
		/// throws 101.
		/// </summary>
		public static void WriteEcKeyJson(EcKeyParams p, TextBuffer x)
		{
			int z = p.h();
			string aa;
			JsonWebKey ad;
			TextBuffer ae;
			byte[] ag, ah, ai;
			bool ao = !(z == 0);
			
			if (!ao)
			{
				aa = "P-256";
			}
			else
			{
				ao = !(z == 1);
				
				if (!ao)
				{
					aa = "P-384";
				}
				else
				{
					ao = !(z == 2);
					
					if (!ao)
					{
						aa = "P-521";
					}
					else
					{
						ao = !(z == 10);
						
						if (!ao)
						{
							aa = "secp256k1";
						}
						else
						{
							throw new PgpException(101, "Invalid EC curve.");
						}
					}
				}
			}
			
			ad = new JsonWebKey(null, new object());
			ad.di();
			ad.u("kty", "EC", 2);
			ad.u("crv", aa, 2);
			ae = new TextBuffer();
			ag = p.v();
			JoseUtilities.SetInflatedBytes(ag, 0, ag.Length, ae);
			ad.u("x", ae.e(), 2);
			ah = p.c();
			ae.D();
			JoseUtilities.SetInflatedBytes(ah, 0, ah.Length, ae);
			ad.u("y", ae.e(), 2);
			// The private value d is emitted only when p.N() is false; otherwise the key holds
			// just kty, crv, x and y.
			ao = p.N();
			
			if (!ao)
			{
				ai = p.X();
				ae.D();
				JoseUtilities.SetInflatedBytes(ai, 0, ai.Length, ae);
				ad.u("d", ae.e(), 2);
			}
			
			ad.@do();
			x.w(ad.e());
		}
		
		private static string AlgorithmToString(int p)
		{
			string x;
			int z = p;
			
			switch (z)
			{
				case 0:
					x = "RSA1_5";
					break;
				
				case 1:
					x = "RSA-OAEP";
					break;
				
				case 2:
					x = "RSA-OAEP-256";
					break;
				
				case 3:
					x = "A128KW";
					break;
				
				case 4:
					x = "A192KW";
					break;
				
				case 5:
					x = "A256KW";
					break;
				
				case 6:
					x = "dir";
					break;
				
				case 7:
					x = "ECDH-ES";
					break;
				
				case 8:
					x = "ECDH-ES+A128KW";
					break;
				
				case 9:
					x = "ECDH-ES+A192KW";
					break;
				
				case 10:
					x = "ECDH-ES+A256KW";
					break;
				
				case 11:
					x = "A128GCMKW";
					break;
				
				case 12:
					x = "A192GCMKW";
					break;
				
				case 13:
					x = "A256GCMKW";
					break;
				
				case 14:
					x = "PBES2-HS256+A128KW";
					break;
				
				case 15:
					x = "PBES2-HS384+A192KW";
					break;
				
				case 16:
					x = "PBES2-HS512+A256KW";
					break;
				
				default:
					x = "";
					break;
			}
			
			return x;
		}
		
		private static string EncryptionToString(int p)
		{
			string x;
			int z = p;
			
			switch (z)
			{
				case 0:
					x = "A128CBC-HS256";
					break;
				
				case 1:
					x = "A192CBC-HS384";
					break;
				
				case 2:
					x = "A256CBC-HS512";
					break;
				
				case 3:
					x = "A128GCM";
					break;
				
				case 4:
					x = "A192GCM";
					break;
				
				case 5:
					x = "A256GCM";
					break;
				
				default:
					x = "";
					break;
			}
			
			return x;
		}
		
		/// <summary>
		/// Stores p as given. If X matches the marker [b64] or [B64], the text after the marker's
		/// five characters is passed through SetDeflatedString and replaces the stored value.
		/// </summary>
		private static void SetPartyInfo(string p, TextBuffer x)
		{
			x.o(p);
			TextBuffer z;
			
			bool aa = !x.X("[b64]") && !x.X("[B64]");
			
			if (!aa)
			{
				z = new TextBuffer();
				z.o(x.gs(5));
				x.D();
				JoseUtilities.SetDeflatedString(z.e(), x);
			}
		}
	}
	
	/// <summary>
	/// JWS header: an alg code plus certificate flags (bit 1 certificate, 2 chain, 4 thumbprint, 8
	/// JWK) that control which certificate parameters are emitted.
	/// </summary>
	internal sealed class JwsHeader : JoseHeaderBase
	{
		private int algorithm;
		private int certificateFlags;
		private TextBuffer certificateReference = new TextBuffer();
		
		
		public JwsHeader() : base()
		{
			ResetHeader();
		}
		
		public void SetAlgorithm(int a)
		{
			algorithm = a;
		}
		
		public string GetAlgorithmName()
		{
			string a = AlgorithmToString(algorithm);

			return a;
		}
		
		public override void ResetHeader()
		{
			base.ResetHeader();
			algorithm = 0;
			certificateFlags = 0;
			this.certificateReference.D();
		}
		
		public bool UsesRsa()
		{
			// Codes 3 to 5 (RS*) and 9 to 11 (PS*) count as RSA; UsesEcdsa covers 6 to 8 and 12
			// (ES*).
			bool a = algorithm == 3 || algorithm == 4 || algorithm == 5 || algorithm == 9 || algorithm == 10 || algorithm == 11;

			return a;
		}
		
		public bool UsesEcdsa()
		{
			bool a = algorithm == 6 || algorithm == 7 || algorithm == 8 || algorithm == 12;

			return a;
		}
		
		public void SetCertificateReference(string a)
		{
			this.certificateReference.o(a);
		}
		
		public string GetCertificateReference()
		{
			string a = this.certificateReference.e();

			return a;
		}
		
		public void SetCertificateFlags(int a)
		{
			certificateFlags = a;
		}
		
		public int GetCertificateFlags()
		{
			int a = certificateFlags;

			return a;
		}
		
		public bool IncludesCertificate()
		{
			bool a = !((certificateFlags & 1) == 0);

			return a;
		}
		
		public bool IncludesCertificateChain()
		{
			bool a = !((certificateFlags & 2) == 0);

			return a;
		}
		
		public bool IncludesThumbprint()
		{
			bool a = !((certificateFlags & 4) == 0);

			return a;
		}
		
		public bool IncludesJwk()
		{
			bool a = !((certificateFlags & 8) == 0);

			return a;
		}
		
		protected internal override void WriteHeaderParameters(HeaderCollection a)
		{
			JoseHeaderBase.j(a, "alg", GetAlgorithmName(), 2);
			HeaderCollection p;
			int s;
			CertificateInfo x;
			TextBuffer z;
			Certificate aa;
			bool ad = this.GetCertificateFlags() == 0 || !this.UsesEcdsa() && !this.UsesRsa();
			
			if (!ad)
			{
				// Throws when flag bit 1, 2 or 4 is set but jox.Dh() is true or jox.wU() is judged
				// empty by iV. Otherwise the chain is rebuilt from certificateReference and each
				// certificate is passed to v.
				ad = !IncludesCertificate() && !IncludesCertificateChain() && !IncludesThumbprint() || !jox.Dh() && !ArrayUtilities.iV(jox.wU());
				
				if (!ad)
				{
					throw new PgpException(205, "Certificate must be set to an X.509 certificate for the specified IncludeCertificateFormat.");
				}
				
				base.D();
				p = new HeaderCollection();
				CertificateChainValidator.k(jox, this.certificateReference.e(), p);
				
				for (s = 0; s < p.Count; s++)
				{
					v(ArrayUtilities.iO(((Certificate) p[s]).r()));
				}
			}
			
			x = e();
			ad = !IncludesCertificate();
			
			if (!ad)
			{
				// The certificate parameter is added only for RSA or ECDSA algorithms; the chain
				// and thumbprint branches below do not check the algorithm.
				ad = !this.UsesRsa() && !this.UsesEcdsa();
				
				if (!ad)
				{
					z = new TextBuffer();
					JoseHeaderBase.m(x, z);
					base.e(z.e());
				}
			}
			
			ad = !IncludesCertificateChain();
			
			if (!ad)
			{
				// Builds a Certificate from the first entry x.w(0); used for both the chain and
				// the thumbprint value.
				aa = new Certificate(7, x.w(0), "", "*");
				G(aa.DD());
			}
			
			ad = !IncludesThumbprint();
			
			if (!ad)
			{
				aa = new Certificate(7, x.w(0), "", "*");
				this.h(aa.Dn());
			}
			
			ad = !this.IncludesJwk();
			
			if (!ad)
			{
				// Flag bit 8 always throws 206, after any earlier parameters have been written.
				// For example, flags 9 gives the certificate parameter, then the exception.
				throw new PgpException(206, "JWK is not yet implemented for IncludeCertificateFormat.");
			}
		}
		
		public override object Clone()
		{
			object a = MemberwiseClone();

			return a;
		}
		
		private static string AlgorithmToString(int a)
		{
			string p;
			int s = a;
			
			switch (s)
			{
				case 0:
					p = "HS256";
					break;
				
				case 1:
					p = "HS384";
					break;
				
				case 2:
					p = "HS512";
					break;
				
				case 3:
					p = "RS256";
					break;
				
				case 4:
					p = "RS384";
					break;
				
				case 5:
					p = "RS512";
					break;
				
				case 6:
					p = "ES256";
					break;
				
				case 7:
					p = "ES384";
					break;
				
				case 8:
					p = "ES512";
					break;
				
				case 9:
					p = "PS256";
					break;
				
				case 10:
					p = "PS384";
					break;
				
				case 11:
					p = "PS512";
					break;
				
				// Code 99 maps to none; unknown codes give an empty string, which
				// WriteHeaderParameters still writes as alg.
				case 99:
					p = "none";
					break;
				
				case 12:
					p = "ES256K";
					break;
				
				default:
					p = "";
					break;
			}
			
			return p;
		}
	}
}
