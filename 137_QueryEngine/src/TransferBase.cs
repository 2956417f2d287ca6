/*
 * Drives a single file or stream transfer: it picks where data comes from and goes to, can encrypt
 * or decrypt it with a password or an explicit key and IV, splits uploads into fragments, hashes
 * content, and turns low-level transfer events into throttled percentage progress. ExecuteTransfer
 * routes the incoming body to OutputStream, LocalFile or DownloadTempFile. When encryption
 * settings are present, WriteOutput later decrypts the temp file through ProcessFile.
 * ProcessFragments feeds uploads fragment by fragment. The f, c and E event overrides forward to
 * the optional EventSink and advance a small progress state machine. ResetDefaults restores every
 * field, and both the constructor and t() depend on it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal abstract class TransferBase : TransferCore
	{
		/// <summary>
		/// Holds the path that encrypted downloads are written to before WriteOutput decrypts them
		/// into LocalFile or the caller's buffer; ExecuteTransfer fills it from ReadTempFile when
		/// it is empty.
		/// </summary>
		protected internal PemLineBuffer DownloadTempFile = new PemLineBuffer();

		protected internal PemLineBuffer EncryptionIV = new PemLineBuffer();

		protected internal PemLineBuffer EncryptionKey = new PemLineBuffer();

		/// <summary>
		/// Used by DeriveKeyAndIV only when EncryptionKey and EncryptionIV are not both set.
		/// </summary>
		protected internal PemLineBuffer EncryptionPassword = new PemLineBuffer();

		protected internal TextBuffer LocalFile = new TextBuffer();

		/// <summary>
		/// Readable and settable through the AccumulatePages config key; the shown code never
		/// consults it otherwise.
		/// </summary>
		protected internal bool AccumulatePages;

		/// <summary>
		/// When true, every E transfer event first calls Ae() before forwarding to the sink.
		/// </summary>
		private bool allowTransferEventOnly;

		/// <summary>
		/// ResetProgressOffset(true) passes this value to UM, and ExecuteTransfer calls it that way
		/// at the start of every transfer.
		/// </summary>
		protected internal long TransferredDataLimit;

		/// <summary>
		/// Index into the cipher switch in CreateSymmetricAlgorithm (0 to 12); 6, 11 and 12 are
		/// handled as stream ciphers by ProcessFile.
		/// </summary>
		protected internal int EncryptionAlgorithm;

		protected internal int KdfAlgorithm;

		/// <summary>
		/// Page counters for ProcessFragments, passed to OnProgressUpdate and reset to zero when
		/// the fragment loop finishes.
		/// </summary>
		private int totalPages;

		private int pagesCompleted;

		protected internal int FragmentSize;

		/// <summary>
		/// Set by i() and consumed once by ThrowIfInterrupted, which clears it before throwing.
		/// </summary>
		private bool interruptRequested;

		protected internal bool Overwrite;

		/// <summary>
		/// When true, progress counts from StartByte so a resumed transfer reports totals for the
		/// whole file; when false it counts only the bytes of this transfer.
		/// </summary>
		protected internal bool ProgressAbsolute;

		protected internal PemLineBuffer Range = new PemLineBuffer();

		/// <summary>
		/// Minimum change in whole percent between two progress notifications; 0 lets every update
		/// through.
		/// </summary>
		protected internal int ProgressStep;

		protected internal PemLineBuffer RawRequest = new PemLineBuffer();

		protected internal PemLineBuffer RawResponse = new PemLineBuffer();

		protected internal long StartByte;

		protected internal PemLineBuffer TempPath = new PemLineBuffer();

		protected internal bool UsePlatformHash;

		/// <summary>
		/// Stays null unless the command object given to the constructor implements EventSink, so
		/// all event forwarding below is optional.
		/// </summary>
		private EventSink eventSink = null;

		protected internal bool ResumeEnabled;

		/// <summary>
		/// OutputStream and InputStream exclude LocalFile: setting either to a non-null stream
		/// clears LocalFile, and setting a non-empty LocalFile nulls both.
		/// </summary>
		protected internal DataStream OutputStream = null;

		protected internal DataStream InputStream = null;

		protected internal bool DebugLogging;

		protected internal ExtensionList RequestHeaders = new ExtensionList();

		protected internal ExtensionList ResponseHeaders = new ExtensionList();

		/// <summary>
		/// 0 means idle, 1 and 2 track fragment progress armed by BeginProgress, 3 and 4 track
		/// transfer progress armed by StartProgress; odd states fire their first event and move to
		/// the next even state.
		/// </summary>
		private int progressState;

		/// <summary>
		/// Reported position is progressBase + progressCurrent; progressTotal of -1 means the total
		/// is unknown.
		/// </summary>
		private long progressBase;

		/// <summary>
		/// Last percent sent to NotifyProgress; -1 after a reset so the first update always passes
		/// the ProgressStep check.
		/// </summary>
		private int lastPercent;

		protected internal bool IgnoreRangeHeader;

		private long progressCurrent;

		/// <summary>
		/// Nesting count for BeginProgress so only the outermost call sets up state and only the
		/// matching EndProgress tears it down.
		/// </summary>
		private int progressDepth;

		private long progressTotal;

		protected internal PemLineBuffer ScratchBuffer = new PemLineBuffer();

		/// <summary>
		/// ComputeHashInto reuses hashAlgorithm while the requested name matches hashAlgorithmName;
		/// SetUsePlatformHash clears the cached instance so the provider choice is applied on the
		/// next hash.
		/// </summary>
		private string hashAlgorithmName;

		private HashAlgorithm hashAlgorithm = null;

		/// <summary>
		/// Three-byte prefix that ReadResponseBody strips before decoding a response body.
		/// </summary>
		public static byte[] Utf8Bom = new byte[] { 239, 187, 191 };

		protected internal abstract void SendData(string fileName, int length, byte[] data, int offset, bool encode);

		protected internal abstract void OnRequestHeaders(PemLineBuffer body);

		protected internal abstract void OnResponseData(PemLineBuffer body);

		/// <summary>
		/// Wires the optional event sink before ResetDefaults so that later forwarding finds it.
		/// </summary>
		public TransferBase(object InitCmd, object InitConn) : base(InitCmd, InitConn)
		{
			if (InitCmd is EventSink)
				eventSink = (EventSink)InitCmd;
			ResetDefaults();
		}

		/// <summary>
		/// Sets every option back to its default and empties all buffers and header lists.
		/// EndProgress here also zeroes progressDepth and lastPercent. SetUsePlatformHash(true)
		/// goes through the setter so any cached hash object is dropped when the flag actually
		/// changes.
		/// </summary>
		private void ResetDefaults()
		{
			AccumulatePages = true;
			DebugLogging = false;
			OutputStream = null;
			TransferredDataLimit = 0L;
			EncryptionAlgorithm = 0;
			KdfAlgorithm = 0;
			totalPages = 0;
			pagesCompleted = 0;
			FragmentSize = 10485760;
			interruptRequested = false;
			Overwrite = false;
			ProgressAbsolute = true;
			progressDepth = 0;
			ProgressStep = 1;
			IgnoreRangeHeader = false;
			StartByte = 0L;
			InputStream = null;
			SetUsePlatformHash(true);
			ResumeEnabled = false;
			EndProgress();
			ClearRawBuffers();
			yq(1048576);
			hashAlgorithmName = "";
			DownloadTempFile.R();
			EncryptionIV.R();
			EncryptionKey.R();
			EncryptionPassword.R();
			LocalFile.Clear();
			RequestHeaders.Clear();
			ResponseHeaders.Clear();
			Range.R();
			ScratchBuffer.R();
			TempPath.R();
			// Pushes a string setting to the base class configuration rather than handling it in
			// the ApplyConfig override below.
			base.ApplyConfig("AlwaysFireStartTransfer=True");
			allowTransferEventOnly = false;
			CharsetUtil.C("utf-8");
			CharsetUtil.e("utf-8");
		}

		/// <summary>
		/// Accepts 0 to 12, the same range that CreateSymmetricAlgorithm maps to ciphers; other
		/// values throw code 202 and leave the field unchanged.
		/// </summary>
		public void SetEncryptionAlgorithm(int InitAlgorithm)
		{
			if (InitAlgorithm < 0 || InitAlgorithm > 12)
				throw new CertificateException(202, "Invalid encryption algorithm.");
			EncryptionAlgorithm = InitAlgorithm;
		}

		public string GetEncryptionIV()
		{
			string text = EncryptionIV.g();
			return text;
		}

		public void SetEncryptionIV(string newValue)
		{
			EncryptionIV.F(newValue);
		}

		public string GetEncryptionKey()
		{
			string text = EncryptionKey.g();
			return text;
		}

		public void SetEncryptionKey(string newValue)
		{
			EncryptionKey.F(newValue);
		}

		public int GetKdfAlgorithm()
		{
			int result = KdfAlgorithm;
			return result;
		}

		/// <summary>
		/// Only 0 and 1 are valid; DeriveKeyAndIV uses these values to choose between
		/// PasswordKeyDeriver and PBKDF2.
		/// </summary>
		public void SetKdfAlgorithm(int InitAlgorithm)
		{
			if (InitAlgorithm < 0 || InitAlgorithm > 1)
				throw new CertificateException(202, "Invalid KDF algorithm.");
			KdfAlgorithm = InitAlgorithm;
		}

		public virtual int GetFragmentSize()
		{
			int result = FragmentSize;
			return result;
		}

		/// <summary>
		/// The upper test can never be true for an int, so the only rejected values are zero and
		/// negatives. For example, 0 throws code 202, and 1 makes every fragment a single byte.
		/// </summary>
		public virtual void SetFragmentSize(int InitValue)
		{
			if (InitValue < 1 || (long)InitValue > 2147483647L)
				throw new CertificateException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			FragmentSize = InitValue;
		}

		public string GetLocalFilePath()
		{
			string text = GetLocalFile();
			return text;
		}

		/// <summary>
		/// A non-empty path detaches both streams, so the last of SetLocalFile, SetOutputStream and
		/// SetInputStream decides the source or target. An empty path leaves the streams as they
		/// were.
		/// </summary>
		public void SetLocalFile(string newValue)
		{
			LocalFile.SetText(newValue);
			if (LocalFile.Length() != 0)
			{
				SetOutputStream(null);
				SetInputStream(null);
			}
		}

		public string GetLocalFile()
		{
			string text = LocalFile.GetText();
			return text;
		}

		protected internal virtual void OnLocalFileChanged(TextBuffer file)
		{
		}

		public void SetOverwrite(bool newValue)
		{
			Overwrite = newValue;
		}

		public int GetProgressStep()
		{
			int result = ProgressStep;
			return result;
		}

		/// <summary>
		/// Accepts 0 to 99; 100 is excluded, and FireProgress always lets 100 percent through
		/// regardless of the step.
		/// </summary>
		public void SetProgressStep(int InitValue)
		{
			if (InitValue < 0 || (long)InitValue > 99L)
				throw new CertificateException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			ProgressStep = InitValue;
		}

		/// <summary>
		/// Only a real change clears hashAlgorithm, so setting the same value again keeps the
		/// cached hash instance.
		/// </summary>
		public void SetUsePlatformHash(bool newValue)
		{
			if (newValue != UsePlatformHash)
			{
				hashAlgorithm = null;
				UsePlatformHash = newValue;
			}
		}

		/// <summary>
		/// Calls the base t() and UM(0) before ResetDefaults, so the base state is reset before
		/// this class restores its own defaults.
		/// </summary>
		public override void t()
		{
			base.t();
			UM(0L);
			ResetDefaults();
		}

		/// <summary>
		/// Handles the keys this class owns and passes every other key to the base class. For each
		/// key, when config.I() is true the branch returns the current value as text; otherwise it
		/// stores the value from config and the method returns an empty string. Values set through
		/// here go through the same setters and range checks as the public API.
		/// </summary>
		protected internal override string ApplyConfig(AttributeSource config)
		{
			if (config.A("AccumulatePages"))
			{
				if (config.I())
				{
					string result = AccumulatePages ? "True" : "False";
					return result;
				}
				AccumulatePages = config.g();
			}
			else if (config.A("AllowTransferEventOnly"))
			{
				if (config.I())
				{
					string result2 = allowTransferEventOnly ? "True" : "False";
					return result2;
				}
				allowTransferEventOnly = config.g();
			}
			else if (config.A("DownloadTempFile"))
			{
				if (config.I())
				{
					string result3 = DownloadTempFile.g();
					return result3;
				}
				DownloadTempFile.F(config.d());
			}
			else if (config.A("EncryptionIV"))
			{
				if (config.I())
				{
					string result4 = GetEncryptionIV();
					return result4;
				}
				SetEncryptionIV(config.d());
			}
			else if (config.A("EncryptionKey"))
			{
				if (config.I())
				{
					string result5 = GetEncryptionKey();
					return result5;
				}
				SetEncryptionKey(config.d());
			}
			else if (config.A("EncryptionPasswordKDF"))
			{
				if (config.I())
				{
					string result6 = GetKdfAlgorithm().ToString();
					return result6;
				}
				SetKdfAlgorithm(config.U());
			}
			else if (config.A("FragmentSize"))
			{
				if (config.I())
				{
					string result7 = GetFragmentSize().ToString();
					return result7;
				}
				SetFragmentSize(config.U());
			}
			else if (config.A("Interrupt"))
			{
				if (config.I())
				{
					base.i();
				}
			}
			else if (config.A("ProgressAbsolute"))
			{
				if (config.I())
				{
					string result8 = ProgressAbsolute ? "True" : "False";
					return result8;
				}
				ProgressAbsolute = config.g();
			}
			else if (config.A("ProgressStep"))
			{
				if (config.I())
				{
					string result9 = GetProgressStep().ToString();
					return result9;
				}
				SetProgressStep(config.U());
			}
			else if (config.A("RawRequest") || config.A("FullRequest"))
			{
				if (!RS())
				{
					throw new CertificateException(602, "You must set TransferredRequest to On first.");
				}
				if (config.I())
				{
					string result10 = RawRequest.g();
					return result10;
				}
			}
			else if (config.A("RawResponse") || config.A("FullResponse"))
			{
				if (!RS())
				{
					throw new CertificateException(602, "You must set TransferredRequest to On first.");
				}
				if (config.I())
				{
					string result11 = RawResponse.g();
					return result11;
				}
			}
			else if (config.A("TempPath"))
			{
				if (config.I())
				{
					string result12 = TempPath.g();
					return result12;
				}
				TempPath.F(config.d());
			}
			else if (config.A("TransferredDataLimit"))
			{
				if (config.I())
				{
					string result13 = TransferredDataLimit.ToString();
					return result13;
				}
				// Stored as a long through config.Y(), with no range check.
				TransferredDataLimit = config.Y();
			}
			else
			{
				if (!config.A("UsePlatformHash"))
				{
					return base.ApplyConfig(config);
				}
				if (config.I())
				{
					string result14 = UsePlatformHash ? "True" : "False";
					return result14;
				}
				SetUsePlatformHash(config.g());
			}
			return "";
		}

		/// <summary>
		/// Records the request locally before calling the base, so code that polls
		/// ThrowIfInterrupted sees it even if the base call throws.
		/// </summary>
		public override void i()
		{
			interruptRequested = true;
			base.i();
		}

		public void SetOutputStream(DataStream value)
		{
			OutputStream = value;
			if (OutputStream != null)
			{
				LocalFile.Clear();
			}
		}

		public void SetInputStream(DataStream value)
		{
			InputStream = value;
			if (InputStream != null)
			{
				LocalFile.Clear();
			}
		}

		/// <summary>
		/// Reports an interrupt only once: the flag is cleared before throwing code 301, so a
		/// second call continues normally.
		/// </summary>
		protected internal void ThrowIfInterrupted()
		{
			if (interruptRequested)
			{
				interruptRequested = false;
				throw new CertificateException(301, "Interrupted.");
			}
		}

		/// <summary>
		/// Maps action codes 1, 2, 3 and 5 to 8 to method names; 4 and any other value throw code
		/// 202.
		/// </summary>
		protected internal void SetHttpMethod(int Host, PemLineBuffer target)
		{
			switch (Host)
			{
				case 1:
					target.F("GET");
					break;
				case 2:
					target.F("POST");
					break;
				case 3:
					target.F("HEAD");
					break;
				case 5:
					target.F("PUT");
					break;
				case 6:
					target.F("DELETE");
					break;
				case 7:
					target.F("PATCH");
					break;
				case 8:
					target.F("MOVE");
					break;
				default:
					throw new CertificateException(202, "Invalid HTTP action.");
			}
		}

		/// <summary>
		/// Negative positions are ignored, so the -1 that GetInputStreamPosition returns without a
		/// stream causes no seek.
		/// </summary>
		protected internal void SeekInputStream(long value)
		{
			if (!(InputStream == null || value < 0L))
			{
				try
				{
					InputStream.q.Seek(value, SeekOrigin.Begin);
				}
				catch (IOException iOException)
				{
					throw new CertificateException(612, CertificateException.T(iOException));
				}
			}
		}

		/// <summary>
		/// Returns -1 when there is no input stream; a stream whose lw() is false is rejected with
		/// code 612 because callers must be able to seek back afterwards.
		/// </summary>
		protected internal long GetInputStreamPosition()
		{
			long result;
			if (InputStream == null)
			{
				result = -1L;
			}
			else
			{
				if (!InputStream.lw())
				{
					throw new CertificateException(612, "Upload stream must support seeking.");
				}
				result = InputStream.q.Position;
			}
			return result;
		}

		/// <summary>
		/// UseStart chooses between TransferredDataLimit and zero as the value passed to UM.
		/// </summary>
		protected internal void ResetProgressOffset(bool UseStart)
		{
			UM(UseStart ? TransferredDataLimit : 0L);
		}

		/// <summary>
		/// Hashes one source, checked in this order: Source bytes, the file named by DataString,
		/// InputStream, LocalFile, and finally MBBuilder. For InputStream the position is saved and
		/// restored around the hash so a later upload starts where it was; with Close set, the
		/// stream is closed and detached afterwards. Files opened here are always closed in the
		/// finally block, and close errors are ignored.
		/// </summary>
		protected internal void ComputeHashInto(string KeyString, string DataString, BufferWriter Source, BufferWriter MBBuilder, bool Close, bool Native, PemLineBuffer hashOutput)
		{
			try
			{
				// Same algorithm name as last time: Initialize resets the cached object instead of
				// creating a new one.
				if (hashAlgorithm != null && KeyString.Equals(hashAlgorithmName))
				{
					hashAlgorithm.Initialize();
				}
				else
				{
					// The provider mode passed as the second argument is 2 under the FIPS switch,
					// 3 when UsePlatformHash is set, and 1 otherwise; the FIPS switch takes
					// priority.
					if (SessionBase.UseFipsCompliantApi)
						hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize(KeyString, 2);
					else if (UsePlatformHash)
						hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize(KeyString, 3);
					else
						hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize(KeyString, 1);
					hashAlgorithmName = KeyString;
				}
			}
			catch (CryptographicException ex)
			{
				throw new CertificateException(2801, ex.Message);
			}
			byte[] array = null;
			DataStream fileStream = null;
			try
			{
				if (Source != null)
				{
					array = hashAlgorithm.ComputeHash(Source.GetRawBytes(), 0, Source.Length());
				}
				else if (DataString.Length > 0)
				{
					fileStream = new FileChunkReader(DataString);
					array = hashAlgorithm.ComputeHash((Stream)fileStream);
				}
				else if (InputStream != null)
				{
					long value = GetInputStreamPosition();
					array = hashAlgorithm.ComputeHash((Stream)InputStream);
					SeekInputStream(value);
					if (Close)
					{
						InputStream.lf();
						InputStream = null;
					}
				}
				else if (LocalFile.Length() > 0)
				{
					fileStream = new FileChunkReader(GetLocalFile());
					array = hashAlgorithm.ComputeHash((Stream)fileStream);
				}
				else
				{
					array = hashAlgorithm.ComputeHash(MBBuilder.GetRawBytes(), 0, MBBuilder.Length());
				}
			}
			catch (Exception ex3)
			{
				throw new CertificateException(ex3);
			}
			finally
			{
				if (fileStream != null)
				{
					try
					{
						fileStream.lf();
					}
					catch (Exception)
					{
					}
				}
			}
			// Native stores a text form built through ByteStringHelper; otherwise the raw digest
			// bytes are written into hashOutput with dr and x.
			if (Native)
			{
				hashOutput.F(ByteStringHelper.Aw(ByteStringHelper.O(array, false)));
			}
			else
			{
				hashOutput.R();
				hashOutput.dr(array);
				hashOutput.x();
			}
		}

		/// <summary>
		/// True when any of EncryptionPassword, EncryptionIV or EncryptionKey has V() above zero.
		/// ExecuteTransfer, PrepareResume and WriteOutput use it to decide whether data passes
		/// through decryption.
		/// </summary>
		protected internal bool HasPendingData()
		{
			bool result = EncryptionPassword.V() > 0 || EncryptionIV.V() > 0 || EncryptionKey.V() > 0;
			return result;
		}

		/// <summary>
		/// Maps EncryptionAlgorithm values to cipher names and fixes some key sizes: RC2 128 bits,
		/// RC4 2048, 3DES 192 and Blowfish 448. Values outside the cases, and provider failures,
		/// become code 601.
		/// </summary>
		protected internal SymmetricAlgorithm CreateSymmetricAlgorithm(int Host)
		{
			try
			{
				SymmetricAlgorithm result;
				switch (Host)
				{
					case 0:
						result = CryptoHelper.CreateSymmetricAlgorithm("aes");
						break;
					case 3:
						result = CryptoHelper.CreateSymmetricAlgorithm("des");
						break;
					case 4:
						result = CryptoHelper.CreateSymmetricAlgorithm("idea");
						break;
					case 5:
						{
							SymmetricAlgorithm cipher2 = CryptoHelper.CreateSymmetricAlgorithm("rc2");
							CryptoHelper.SetKeySize(cipher2, 128);
							result = cipher2;
							break;
						}
					case 6:
						{
							SymmetricAlgorithm cipher = CryptoHelper.CreateSymmetricAlgorithm("rc4");
							CryptoHelper.SetKeySize(cipher, 2048);
							result = cipher;
							break;
						}
					case 11:
						result = CryptoHelper.CreateSymmetricAlgorithm("chacha20");
						break;
					case 8:
						{
							SymmetricAlgorithm cipher2 = CryptoHelper.CreateSymmetricAlgorithm("3des");
							CryptoHelper.SetKeySize(cipher2, 192);
							result = cipher2;
							break;
						}
					case 1:
						{
							SymmetricAlgorithm cipher2 = CryptoHelper.CreateSymmetricAlgorithm("blowfish");
							CryptoHelper.SetKeySize(cipher2, 448);
							result = cipher2;
							break;
						}
					case 9:
						result = CryptoHelper.CreateSymmetricAlgorithm("twofish");
						break;
					case 2:
						result = CryptoHelper.CreateSymmetricAlgorithm("cast5");
						break;
					case 7:
						result = CryptoHelper.CreateSymmetricAlgorithm("xxtea");
						break;
					case 10:
						result = CryptoHelper.CreateSymmetricAlgorithm("Rijndael");
						break;
					case 12:
						result = CryptoHelper.CreateSymmetricAlgorithm("salsa20");
						break;
					default:
						throw new CertificateException(601, "Unsupported algorithm");
				}
				return result;
			}
			catch (CryptographicException ex2)
			{
				throw new CertificateException(601, ex2.Message);
			}
		}

		/// <summary>
		/// DeriveKeyAndIV uses this result as the IV length in bytes: 12 for algorithm 11, 24 for
		/// algorithm 12, and otherwise the cipher block size divided by 8, so a 128-bit block gives
		/// 16.
		/// </summary>
		internal int GetKeySizeBytes(int Host, int blockSizeBits)
		{
			int result;
			if (Host == 11)
			{
				result = 12;
			}
			else if (Host == 12)
			{
				result = 24;
			}
			else
			{
				result = blockSizeBits / 8;
			}
			return result;
		}

		/// <summary>
		/// Encrypts or decrypts in CBC mode with PKCS7 padding. When encrypting, Value is the
		/// output file and input comes from _file, then Source, then LocalFile. When decrypting,
		/// Value is the input file and output goes to LocalFile, or to an in-memory writer whose
		/// bytes are copied into Source at the end. Data is read in chunks of 262144 bytes into a
		/// carry buffer, and full blocks are transformed as they arrive.
		/// </summary>
		protected internal void ProcessFile(string Value, bool encrypt, BufferWriter Source, DataStream _file)
		{
			if (Source == null && GetLength(GetLocalFile()) == 0)
			{
				throw new CertificateException(508, "Must provide either a file or data to encrypt/decrypt.");
			}
			SymmetricAlgorithm cipher = CreateSymmetricAlgorithm(EncryptionAlgorithm);
			CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
			CryptoHelper.SetPaddingMode(cipher, PaddingMode.PKCS7);
			bool flag = true;
			bool flag2 = true;
			// flag3 marks the stream ciphers (6, 11 and 12), which transform every buffered byte
			// instead of holding back a final block.
			bool flag3 = EncryptionAlgorithm == 6 || EncryptionAlgorithm == 11 || EncryptionAlgorithm == 12;
			DataStream input;
			DataStream output;
			if (encrypt)
			{
				try
				{
					output = new FileChunkWriter(Value);
				}
				catch (FileNotFoundException ex3)
				{
					throw new CertificateException(306, "An I/O exception has occurred: " + CertificateException.T(ex3));
				}
				if (_file != null)
				{
					// A caller-supplied _file is closed at the end only when eh() is true; inputs
					// opened here are always closed.
					flag = eh();
					input = _file;
				}
				else if (Source != null && Source.Length() > 0)
				{
					input = new ByteStreamReader(Source.GetBytes());
				}
				else
				{
					try
					{
						input = new FileChunkReader(GetLocalFile());
					}
					catch (FileNotFoundException ex5)
					{
						throw new CertificateException(305, "An I/O exception has occurred: " + CertificateException.T(ex5));
					}
				}
			}
			else
			{
				try
				{
					input = new FileChunkReader(Value);
				}
				catch (FileNotFoundException ex7)
				{
					throw new CertificateException(305, "An I/O exception has occurred: " + CertificateException.T(ex7));
				}
				if (GetLength(GetLocalFile()) > 0)
				{
					try
					{
						output = new FileChunkWriter(GetLocalFile());
					}
					catch (FileNotFoundException ex9)
					{
						throw new CertificateException(306, "An I/O exception has occurred: " + CertificateException.T(ex9));
					}
				}
				else
				{
					output = new MemoryChunkWriter();
				}
			}
			PemLineBuffer secretKey = new PemLineBuffer();
			PemLineBuffer iV = new PemLineBuffer();
			// The key and IV are derived before the transform is created, so a missing password or
			// key fails with code 2801 before any data is written.
			DeriveKeyAndIV(secretKey, iV);
			try
			{
				CryptoHelper.SetIv(cipher, iV.e());
				CryptoHelper.SetKey(cipher, secretKey.e());
			}
			catch (CryptographicException)
			{
				throw new CertificateException(2801, "Error when generating Key and IV.");
			}
			byte[] array = new byte[262144];
			int num = 0;
			BufferWriter hW = new BufferWriter();
			BufferWriter hW2 = new BufferWriter();
			int num2 = 0;
			ICryptoTransform transform;
			try
			{
				transform = (encrypt ? cipher.CreateEncryptor() : cipher.CreateDecryptor());
			}
			catch (CryptographicException ex13)
			{
				throw new CertificateException((Exception)ex13);
			}
			try
			{
				try
				{
					do
					{
						num = input.lE(array);
						if (num > 0)
						{
							int num3 = 0;
							int num4 = 0;
							hW.Clear();
							int num5 = CryptoHelper.GetBlockSize(cipher) / 8;
							// num2 stays 0 unless at least one chunk was read, which the
							// empty-input check after the loop relies on.
							num2 = (encrypt ? 2 : 3);
							hW2.AppendBytesLimited(array, num);
							if (flag3)
							{
								num3 = hW2.Length();
							}
							else
							{
								// Holds back at least one full block for TransformFinalBlock so
								// padding is handled there. Example with a 16-byte block: 40
								// buffered bytes give (40/16 - 1) * 16 = 16 bytes transformed and
								// 24 kept; exactly 32 bytes give 16 transformed and 16 kept; 20
								// bytes give 0, and nothing is transformed until more data
								// arrives.
								num3 = (hW2.Length() / num5 - 1) * num5;
							}
							if (num3 > 0)
							{
								try
								{
									byte[] array2 = new byte[num3];
									num4 = transform.TransformBlock(hW2.GetBytes(), 0, num3, array2, 0);
									hW.AppendBytesLimited(array2, num4);
								}
								catch (Exception ex15)
								{
									throw new CertificateException(CertificateException.T(ex15));
								}
								hW2.Truncate(num3);
							}
							output.ll(hW.GetBytes());
						}
					}
					while (num > 0);
					// Decrypting an input that produced no chunks throws here, because num2 was
					// never set to 3; algorithm 6 is exempt.
					if (num <= 0 && !encrypt && num2 != 3 && EncryptionAlgorithm != 6)
					{
						throw new CertificateException("Input cannot be empty.");
					}
					byte[] array3;
					try
					{
						// Whatever is left in the carry buffer, including the held-back block, is
						// finished here, and the final padded or unpadded bytes are written last.
						array3 = transform.TransformFinalBlock(hW2.GetBytes(), 0, hW2.Length());
					}
					catch (Exception ex17)
					{
						int num6 = CertificateException.F(ex17);
						throw new CertificateException(num6, CertificateException.T(ex17));
					}
					output.ll(array3);
				}
				catch (IOException ex19)
				{
					throw new CertificateException(305, "An I/O exception has occurred: " + CertificateException.T(ex19));
				}
			}
			finally
			{
				try
				{
					if (flag && input != null)
					{
						input.lf();
						input = null;
					}
					if (flag2 && output != null)
					{
						// For in-memory decryption the result is copied into Source before the
						// writer is closed.
						if (output is MemoryChunkWriter && !encrypt && GetLength(GetLocalFile()) == 0)
						{
							Source.SetBytes(((MemoryChunkWriter)output).T());
						}
						output.lf();
						output = null;
					}
				}
				catch (IOException)
				{
					throw new CertificateException(304, "Error writing data.");
				}
			}
		}

		/// <summary>
		/// Runs lm() on a CryptoInputStream target when eh() is false; failures are reported as
		/// code 2801.
		/// </summary>
		private void FinishDecryption(DataStream DBConnInstance)
		{
			if (DBConnInstance != null && DBConnInstance is CryptoInputStream && !eh())
			{
				try
				{
					DBConnInstance.lm();
				}
				catch (Exception ex2)
				{
					throw new CertificateException(ex2, 2801, "Error during decryption.");
				}
			}
		}

		/// <summary>
		/// Builds a CBC/PKCS7 decryptor from the derived key and IV. Under the FIPS switch only
		/// algorithms 0 and 8 are accepted. Any failure while building it is rethrown with the
		/// original message.
		/// </summary>
		protected internal ICryptoTransform CreateDecryptor()
		{
			PemLineBuffer secretKey = new PemLineBuffer();
			PemLineBuffer iV = new PemLineBuffer();
			DeriveKeyAndIV(secretKey, iV);
			if (SessionBase.UseFipsCompliantApi && EncryptionAlgorithm != 0 && EncryptionAlgorithm != 8)
			{
				throw new CertificateException("FIPS does not support this algorithm.");
			}
			SymmetricAlgorithm algorithm;
			ICryptoTransform rtn;
			try
			{
				algorithm = CreateSymmetricAlgorithm(EncryptionAlgorithm);
				CryptoHelper.SetCipherMode(algorithm, CipherMode.CBC);
				CryptoHelper.SetPaddingMode(algorithm, PaddingMode.PKCS7);
				rtn = algorithm.CreateDecryptor(secretKey.e(), iV.e());
			}
			catch (Exception ex)
			{
				throw new CertificateException(ex.Message);
			}
			return rtn;
		}

		/// <summary>
		/// With both EncryptionKey and EncryptionIV set, each is passed through HashWithSalt.
		/// Otherwise both values come from EncryptionPassword: the key length is the cipher key
		/// size divided by 8, and the IV length comes from GetKeySizeBytes. KdfAlgorithm 0 uses
		/// PasswordKeyDeriver and is refused under the FIPS switch. KdfAlgorithm 1 uses PBKDF2 with
		/// HMAC-SHA256, 1000 iterations and a salt equal to the SHA-256 of the password.
		/// </summary>
		protected internal void DeriveKeyAndIV(PemLineBuffer secretKey, PemLineBuffer iV)
		{
			if (EncryptionKey.V() > 0 && EncryptionIV.V() > 0)
			{
				HashWithSalt(EncryptionKey.e(), secretKey);
				HashWithSalt(EncryptionIV.e(), iV);
			}
			else
			{
				if (SessionBase.UseFipsCompliantApi && KdfAlgorithm == 0)
				{
					throw new CertificateException(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
				}
				try
				{
					SymmetricAlgorithm cipher = CreateSymmetricAlgorithm(EncryptionAlgorithm);
					int num = CryptoHelper.GetKeySize(cipher) / 8;
					int num2 = GetKeySizeBytes(EncryptionAlgorithm, CryptoHelper.GetBlockSize(cipher));
					byte[] array = new byte[num];
					byte[] array2 = new byte[num2];
					if (KdfAlgorithm == 0)
					{
						PasswordKeyDeriver deriver = new PasswordKeyDeriver();
						deriver.T(EncryptionPassword.g());
						deriver.G(10, array, array2, false);
					}
					else if (KdfAlgorithm == 1)
					{
						byte[] array3 = CryptoHelper.ComputeHashBytes("sha256", EncryptionPassword.e());
						// One PBKDF2 output covers both values: for a 256-bit key and 16-byte IV
						// it asks for 48 bytes, copies the first 32 into the key and the last 16
						// into the IV.
						byte[] array4 = CryptoHelper.DeriveKeyPbkdf2(1000, "HMACSHA256", EncryptionPassword.e(), array3, num + num2);
						ArrayCopy.r(array4, 0, array, 0, array.Length);
						ArrayCopy.r(array4, array.Length, array2, 0, array2.Length);
					}
					secretKey.T(array);
					iV.T(array2);
				}
				catch (Exception)
				{
					throw new CertificateException(2801, "Error when generating Key and IV.");
				}
			}
		}

		/// <summary>
		/// Runs inbuf through an HttpRequestSender configured with Y(false) and O(8), and stores
		/// its k() result in _value.
		/// </summary>
		protected internal void HashWithSalt(byte[] inbuf, PemLineBuffer _value)
		{
			HttpRequestSender kG = new HttpRequestSender(null, SyncRoot);
			kG.Y(false);
			kG.g(inbuf);
			kG.O(8);
			try
			{
				kG.e();
			}
			catch (CertificateException)
			{
				_value.T(SessionBase.EmptyBytes);
			}
			_value.T(kG.k());
		}

		/// <summary>
		/// Deletes LocalFile only when acx[1].a is zero; an IOException becomes code 611.
		/// </summary>
		protected internal void DeleteLocalFile()
		{
			if (acx[1].a == 0)
			{
				try
				{
					new LocalFileUtil(GetLocalFile()).S();
				}
				catch (IOException iOException)
				{
					throw new CertificateException(611, CertificateException.T(iOException));
				}
			}
		}

		/// <summary>
		/// Errors are ignored, so this can run in cleanup paths without hiding the original
		/// exception.
		/// </summary>
		protected internal void TryDeleteFile(string FilePath)
		{
			if (FilePath != null && FilePath.Length != 0)
			{
				try
				{
					new LocalFileUtil(FilePath).d();
				}
				catch (Exception)
				{
				}
			}
		}

		protected internal void ReadTempFile(PemLineBuffer _value)
		{
			LocalFileUtil gQ = LocalFileUtil.e(TempPath.g());
			string text = gQ.g();
			_value.F(text);
		}

		/// <summary>
		/// An empty path gives 0 without touching the file system.
		/// </summary>
		protected internal long GetFileLength(string Value)
		{
			long result;
			if (GetLength(Value) > 0)
			{
				result = new LocalFileUtil(Value).W();
			}
			else
			{
				result = 0L;
			}
			return result;
		}

		/// <summary>
		/// Returns what is left to send: for a stream, Length minus Position, so a stream that was
		/// already advanced reports fewer bytes; otherwise the LocalFile length, then the Source
		/// length, else 0.
		/// </summary>
		protected internal long GetRemainingLength(BufferWriter Source)
		{
			long result;
			if (InputStream != null)
			{
				result = InputStream.q.Length - InputStream.q.Position;
			}
			else if (LocalFile.Length() != 0)
			{
				result = new LocalFileUtil(GetLocalFile()).W();
			}
			else if (Source.Length() != 0)
			{
				result = Source.Length();
			}
			else
			{
				result = 0L;
			}
			return result;
		}

		protected internal void EnsureLocalFileReadable()
		{
			if (LocalFile.Length() > 0 && !new LocalFileUtil(GetLocalFile()).T())
			{
				throw new CertificateException(611, "Cannot open file \"" + GetLocalFile() + "\" for reading.");
			}
		}

		/// <summary>
		/// Refuses to replace an existing LocalFile when Overwrite is false and the transfer would
		/// start from the beginning. That means StartByte is 0 and Range is ignored, empty, or
		/// passes dd("0-"). Any resume offset lets the existing file through.
		/// </summary>
		protected internal void CheckOverwrite()
		{
			if (LocalFile.Length() > 0 && new LocalFileUtil(GetLocalFile()).T() && !Overwrite && StartByte == 0 && (IgnoreRangeHeader || Range.V() == 0 || Range.dd("0-")))
			{
				throw new CertificateException(608, "LocalFile exists and Overwrite is set to False.");
			}
		}

		/// <summary>
		/// Builds the Range header value into target, which is cleared first. Without StartByte it
		/// is "bytes=" followed by Range unchanged. With StartByte, the start of Range is shifted
		/// by StartByte and its end is kept. For example, StartByte 100 with Range "500-999" gives
		/// "bytes=600-999", and with Range "500-" gives "bytes=600-". Range must contain a dash
		/// after its first character, and the shifted start must stay below the end.
		/// </summary>
		protected internal void BuildRangeHeader(PemLineBuffer target)
		{
			target.R();
			if (StartByte <= 0L)
			{
				if (Range.V() > 0)
				{
					target.F("bytes=");
					target.d(Range.g());
				}
			}
			else
			{
				long num = StartByte;
				long num2 = -1L;
				if (Range.V() > 0)
				{
					int num3 = Range.dG('-');
					if (num3 <= 0)
					{
						throw new CertificateException(202, "The Range property's value is not formatted correctly.");
					}
					target.dw(Range);
					target.z(0, num3);
					num += target.C();
					if (Range.V() > num3 + 1)
					{
						target.F(Range.@do(num3 + 1));
						num2 = target.C();
						if (num >= num2)
						{
							throw new CertificateException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
						}
					}
				}
				target.F("bytes=");
				target.e(num);
				target.A('-');
				if (num2 > -1L)
				{
					target.e(num2);
				}
			}
		}

		/// <summary>
		/// Calls base.U(true) only when resuming, meaning StartByte is set or an effective Range is
		/// in use. Plain transfers need a LocalFile for this. Encrypted ones need DownloadTempFile
		/// and cannot target OutputStream, since the encrypted bytes must be appended before
		/// decryption.
		/// </summary>
		protected internal void PrepareResume(bool UseStart)
		{
			if (StartByte > 0L || (!IgnoreRangeHeader && Range.V() > 0 && !Range.dd("0-")))
			{
				if (!UseStart || !HasPendingData())
				{
					if (LocalFile.Length() > 0)
					{
						base.U(true);
					}
				}
				else
				{
					if (OutputStream != null)
					{
						throw new CertificateException(609, "Resuming a download of an encrypted file to a stream is not supported.");
					}
					if (DownloadTempFile.V() > 0)
					{
						base.U(true);
					}
				}
			}
		}

		protected internal void CompleteTransfer(bool DownloadWhole)
		{
			CompleteTransferAt(DownloadWhole, -1L);
		}

		protected internal void CompleteTransferAt(bool DownloadWhole, long NotifyStepSize)
		{
			ExecuteTransfer(DownloadWhole, NotifyStepSize, true);
		}

		/// <summary>
		/// Chooses the body target before the request runs, after checking overwrite rules for
		/// LocalFile. With DownloadWhole and encryption settings, a stream target is wrapped in a
		/// CryptoInputStream, and a file target is redirected to DownloadTempFile for WriteOutput
		/// to decrypt later. Otherwise OutputStream or the LocalFile path is handed to the base
		/// class. A NotifyStepSize of -1, which CompleteTransfer passes, leaves progressTotal to be
		/// filled from acx[1].a on the first event.
		/// </summary>
		protected internal void ExecuteTransfer(bool DownloadWhole, long NotifyStepSize, bool notify)
		{
			if (OutputStream == null && LocalFile.Length() > 0)
			{
				CheckOverwrite();
			}
			ResetProgressOffset(true);
			if (DownloadWhole && HasPendingData())
			{
				if (OutputStream != null)
				{
					base.P(new CryptoInputStream(OutputStream, CreateDecryptor()));
				}
				else
				{
					if (DownloadTempFile.V() == 0)
					{
						// A resumed encrypted download cannot use a fresh temp file, because the
						// earlier encrypted part would be missing; ReadTempFile runs only for new
						// downloads.
						if (StartByte > 0L || (!IgnoreRangeHeader && Range.V() > 0 && !Range.dd("0-")))
						{
							throw new CertificateException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}
						ReadTempFile(DownloadTempFile);
					}
					base.C(DownloadTempFile.g());
				}
			}
			else if (OutputStream != null)
			{
				base.P(OutputStream);
			}
			else if (LocalFile.Length() > 0)
			{
				base.C(GetLocalFilePath());
			}
			if (notify)
			{
				StartProgress(NotifyStepSize);
			}
		}

		/// <summary>
		/// Clears progress, resume mode, the progress offset and per-transfer state, in that order,
		/// so a retry starts from an idle state.
		/// </summary>
		protected internal void RestartTransfer()
		{
			EndProgress();
			base.U(false);
			ResetProgressOffset(false);
			ClearTransferState();
		}

		/// <summary>
		/// After a response, with no stream and no encryption temp file in play: if LocalFile is
		/// empty, the raw body is copied into Source; otherwise DeleteLocalFile runs. Encrypted
		/// downloads are then decrypted from DownloadTempFile, into LocalFile or Source, and the
		/// temp file is removed and its path cleared even if decryption fails.
		/// </summary>
		protected internal void WriteOutput(BufferWriter Source, bool IsDbUpload)
		{
			if (!((IsDbUpload && HasPendingData() && DownloadTempFile.V() != 0) || OutputStream != null))
			{
				if (LocalFile.Length() == 0)
				{
					WriteRawBody(Source);
				}
				else
				{
					DeleteLocalFile();
				}
			}
			if (IsDbUpload && HasPendingData() && DownloadTempFile.V() > 0)
			{
				try
				{
					ProcessFile(DownloadTempFile.g(), false, Source, null);
				}
				finally
				{
					TryDeleteFile(DownloadTempFile.g());
					DownloadTempFile.R();
				}
			}
		}

		/// <summary>
		/// Registers the upload source, checked in this order: DownloadFile, InputStream,
		/// LocalFile. It returns true only when none is available, so callers can fall back to
		/// sending in-memory data.
		/// </summary>
		protected internal bool TryProcessFile(string DownloadFile)
		{
			if (GetLength(DownloadFile) > 0)
			{
				S(DownloadFile);
			}
			else if (InputStream != null)
			{
				base.M(InputStream);
			}
			else
			{
				if (LocalFile.Length() <= 0)
				{
					return true;
				}
				S(GetLocalFile());
			}
			return false;
		}

		/// <summary>
		/// Fills MBBuilder with the next fragment starting at StartByte, sized min(FragmentSize,
		/// MaxSize - StartByte). For example, MaxSize 10, StartByte 8 and FragmentSize 4 give 2
		/// bytes. In-memory sources are copied directly. Streams and files are read in a loop until
		/// the full count arrives, because a single read may return fewer bytes.
		/// </summary>
		private void ReadFragment(DataStream Target, BufferWriter Source, bool UseFile, long MaxSize, BufferWriter MBBuilder)
		{
			int count = (int)((MaxSize - StartByte > FragmentSize) ? FragmentSize : MaxSize - StartByte);
			if (InputStream == null && !UseFile)
			{
				MBBuilder.WriteBytes(Source.GetBytesFrom((int)StartByte), count);
			}
			else
			{
				MBBuilder.SetLength(count);
				int num = count;
				while (num > 0)
				{
					try
					{
						num -= Target.b(MBBuilder.GetRawBytes(), count - num, num);
					}
					catch (IOException iOException)
					{
						MBBuilder.Clear();
						if (UseFile)
						{
							throw new CertificateException(611, "Error when reading file: " + CertificateException.T(iOException));
						}
						throw new CertificateException(612, "Error when reading stream: " + CertificateException.T(iOException));
					}
				}
			}
		}

		/// <summary>
		/// Sends MaxSize bytes in FragmentSize pieces through OnFragmentData, starting at StartByte
		/// and reporting page progress to OnProgressUpdate. Zero bytes only fire 0% and then 100%
		/// progress, and sink errors are ignored. A file source (DownloadFile or LocalFile) is
		/// opened here and seeked to StartByte; a stream source is seeked in place. Afterwards
		/// StartByte and the page counters go back to zero, and the file, and the stream when eh()
		/// is true, are closed.
		/// </summary>
		protected internal void ProcessFragments(long MaxSize, BufferWriter Source, string DownloadFile)
		{
			if (MaxSize == 0)
			{
				try
				{
					NotifyProgress(0, 0L, 0L, 0);
				}
				catch (Exception)
				{
				}
				try
				{
					NotifyProgress(0, 0L, 0L, 100);
				}
				catch (Exception)
				{
				}
				return;
			}
			bool flag = false;
			FileChunkReader giB = null;
			if (GetLength(DownloadFile) > 0 || (InputStream == null && LocalFile.Length() > 0))
			{
				string filePath = ((GetLength(DownloadFile) > 0) ? DownloadFile : GetLocalFile());
				try
				{
					giB = new FileChunkReader(filePath);
					if (StartByte > 0L)
					{
						giB.la(StartByte);
					}
				}
				catch (Exception)
				{
					if (giB != null)
					{
						try
						{
							giB.lf();
						}
						catch (IOException)
						{
						}
					}
					throw new CertificateException(611, "Cannot open file \"" + filePath + "\" for reading.");
				}
				flag = true;
			}
			else if (InputStream != null && StartByte > 0L)
			{
				try
				{
					InputStream.la(StartByte);
				}
				catch (Exception)
				{
					throw new CertificateException(612, "Could not seek upload stream to StartByte.");
				}
			}
			// Counts pages by rounding up. For example, MaxSize 10 and FragmentSize 4 give 2 + 1 =
			// 3 pages. A resume at StartByte 8 starts pagesCompleted at 8 / 4 = 2.
			totalPages = (int)(MaxSize / FragmentSize) + (((MaxSize % FragmentSize != 0) ? 1 : 0));
			pagesCompleted = (int)(StartByte / FragmentSize);
			if (StartByte < MaxSize)
			{
				BeginProgress(MaxSize);
				try
				{
					BufferWriter hW = new BufferWriter();
					// Nothing in this loop body advances StartByte itself; the loop ends only when
					// StartByte reaches MaxSize or an exception escapes.
					while (StartByte < MaxSize)
					{
						ReadFragment((!flag) ? InputStream : giB, Source, flag, MaxSize, hW);
						OnFragmentData(hW, MaxSize);
						pagesCompleted++;
						bool[] doBreak = new bool[1];
						// Handlers cancel by setting doBreak[0], which aborts with code 606.
						OnProgressUpdate(pagesCompleted, totalPages, doBreak);
						if (doBreak[0])
						{
							throw new CertificateException(606, "Upload was aborted by user.");
						}
					}
				}
				catch (CertificateException)
				{
					// The opened file is closed on failure before rethrowing; EndProgress still
					// runs in the finally block.
					if (flag)
					{
						try
						{
							giB.lf();
						}
						catch (IOException)
						{
						}
					}
					throw;
				}
				finally
				{
					EndProgress();
				}
			}
			StartByte = 0L;
			pagesCompleted = (totalPages = 0);
			if (InputStream != null && eh())
			{
				try
				{
					InputStream.lf();
				}
				catch (Exception ex9)
				{
					throw new CertificateException(612, "Error when closing stream: " + CertificateException.T(ex9));
				}
			}
			if (flag)
			{
				try
				{
					giB.lf();
				}
				catch (IOException ex10)
				{
					throw new CertificateException(611, "Error when closing file: " + CertificateException.T(ex10));
				}
			}
		}

		protected internal virtual void OnFragmentData(BufferWriter SourceBuilder, long MaxSize)
		{
		}

		/// <summary>
		/// Turns the current position into a percent. progressTotal of -1 gives -1. Position 0
		/// gives 100 only for an empty total after the first event (state 2 or 4), and 0 otherwise.
		/// For example, base 200 and current 300 of 1000 give 50. Results are truncated, so 999 of
		/// 1000 reports 99 until the position equals the total.
		/// </summary>
		private int ComputePercent()
		{
			long num = progressBase + progressCurrent;
			int result;
			if (progressTotal == -1)
			{
				result = -1;
			}
			else if (num == 0L)
			{
				if (progressTotal == 0L && (progressState == 2 || progressState == 4))
				{
					result = 100;
				}
				else
				{
					result = 0;
				}
			}
			else if (num == progressTotal)
			{
				result = 100;
			}
			else
			{
				result = (int)((double)num / (double)progressTotal * 100.0);
			}
			return result;
		}

		/// <summary>
		/// Arms transfer progress in state 3. A negative MaxSize leaves progressTotal at the -1 set
		/// by EndProgress, so the first event fills it.
		/// </summary>
		protected internal void StartProgress(long MaxSize)
		{
			EndProgress();
			progressBase = ((ProgressAbsolute) ? StartByte : 0);
			progressCurrent = 0L;
			if (MaxSize >= 0)
			{
				progressTotal = MaxSize;
				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}
			}
			progressState = 3;
		}

		/// <summary>
		/// Only the outermost call resets and arms fragment progress in state 1; nested calls only
		/// raise the depth, so an inner EndProgress does not clear the outer state.
		/// </summary>
		protected internal void BeginProgress(long MaxSize)
		{
			if (progressDepth == 0)
			{
				EndProgress();
				progressDepth++;
				progressBase = ((ProgressAbsolute) ? StartByte : 0);
				progressCurrent = 0L;
				progressTotal = MaxSize;
				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}
				progressState = 1;
			}
			else
			{
				progressDepth++;
			}
		}

		/// <summary>
		/// Passes -1 and 100 through unconditionally, and other values only after they rise by at
		/// least ProgressStep. For example, with step 5 and lastPercent 10, 14 is skipped and 15 is
		/// sent.
		/// </summary>
		private void FireProgress(int ProgressType)
		{
			int num = ComputePercent();
			if (num == -1 || num == 100 || num - lastPercent >= ProgressStep)
			{
				lastPercent = num;
				NotifyProgress(ProgressType, progressBase + progressCurrent, progressTotal, lastPercent);
			}
		}

		protected internal void EndProgress()
		{
			ResetProgress(false);
		}

		/// <summary>
		/// Each call drops one nesting level. State is cleared only when the depth reaches zero or
		/// force is set, and the depth never stays negative.
		/// </summary>
		private void ResetProgress(bool force)
		{
			progressDepth--;
			if (force || progressDepth <= 0)
			{
				progressDepth = 0;
				progressState = 0;
				progressBase = (progressCurrent = (progressTotal = -1L));
				lastPercent = -1;
			}
		}

		/// <summary>
		/// Fragment states 1 and 2 react only to ProgressType 0, and transfer states 3 and 4 only
		/// to ProgressType 1. InitValue -1 comes from c and is ignored in state 2. InitValue -2
		/// comes from f and folds or finishes the current count. Other values come from E as the
		/// byte position. Reaching progressTotal resets the progress state.
		/// </summary>
		private void UpdateProgress(int ProgressType, long InitValue)
		{
			bool active = progressState != 0 && (progressState > 2 || ProgressType == 0) && (progressState < 3 || ProgressType == 1);
			if (!active)
			{
				return;
			}
			switch (progressState)
			{
				case 1:
					try
					{
						FireProgress(ProgressType);
					}
					finally
					{
						progressState = 2;
					}
					break;
				case 3:
					if (progressTotal < 0)
					{
						// When both base.B() and V() return 2, the total stays unknown and
						// FireProgress reports -1. Otherwise it is filled from acx[1].a, plus
						// StartByte in absolute mode.
						if (base.B() == 2 && V() == 2)
						{
							progressTotal = -1L;
						}
						else
						{
							progressTotal = (acx[1].a);
							if (ProgressAbsolute)
							{
								progressTotal += StartByte;
							}
						}
					}
					try
					{
						FireProgress(ProgressType);
					}
					finally
					{
						progressState = 4;
					}
					break;
				case 2:
					if (InitValue != -1)
					{
						if (InitValue == -2)
						{
							if (progressBase + progressCurrent == progressTotal)
							{
								InitValue = 0L;
							}
							else
							{
								// A part finished before the total was reached: its bytes move
								// into progressBase so the next part counts from zero on top of
								// them.
								progressBase += progressCurrent;
								progressCurrent = 0L;
								break;
							}
						}
						else if (progressBase + InitValue > progressTotal)
						{
							// Clamps the position so the reported value never passes
							// progressTotal.
							InitValue = progressTotal - progressBase;
						}
						if (InitValue >= 0)
						{
							progressCurrent = InitValue;
						}
						try
						{
							FireProgress(ProgressType);
						}
						finally
						{
							if (progressBase + progressCurrent == progressTotal)
							{
								ResetProgress(true);
							}
						}
					}
					break;
				case 4:
					if (InitValue == -2)
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							InitValue = 0L;
						}
						else if (progressTotal == -1)
						{
							ResetProgress(true);
							break;
						}
					}
					if (InitValue >= 0)
					{
						progressCurrent = InitValue;
					}
					try
					{
						FireProgress(ProgressType);
					}
					finally
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							ResetProgress(true);
						}
					}
					break;
			}
		}

		protected internal void UploadText(string FileName, int Length, string Buffer)
		{
			UploadTextData(FileName, Length, Buffer, true);
		}

		/// <summary>
		/// Text goes through CharsetUtil.W before reaching SendData, with offset -1.
		/// </summary>
		protected internal void UploadTextData(string FileName, int Length, string Buffer, bool Encode)
		{
			SendData(FileName, Length, CharsetUtil.W(Buffer), -1, Encode);
		}

		/// <summary>
		/// Captures the current p() target before base.P(null) detaches it, so FinishDecryption can
		/// still run on it.
		/// </summary>
		protected internal virtual void ClearTransferState()
		{
			RequestHeaders.Clear();
			ResponseHeaders.Clear();
			base.C("");
			S("");
			DataStream dBConnInstance = p();
			base.P(null);
			base.M(null);
			FinishDecryption(dBConnInstance);
		}

		/// <summary>
		/// Drops the leading Utf8Bom bytes when present; otherwise the whole body is decoded with
		/// CharsetUtil.d.
		/// </summary>
		protected internal void ReadResponseBody(PemLineBuffer _value)
		{
			byte[] array = Ao();
			if (!ByteBuffer.StartsWithBytes(array, Utf8Bom))
			{
				_value.F(CharsetUtil.d(array));
				return;
			}
			_value.F(CharsetUtil.M(array, Utf8Bom.Length, array.Length - Utf8Bom.Length));
		}

		protected internal virtual void OnResponseComplete()
		{
		}

		protected internal void WriteRawBody(BufferWriter Target)
		{
			Target.SetBytes(Ao());
		}

		/// <summary>
		/// Actions 7 and 8 are sent through action 5, with the method name set by UL; UL("") in the
		/// finally block clears it for later requests. Failures are held until the body is read. A
		/// non-empty body with an error code other than 301 or 201 goes to OnRequestHeaders, and a
		/// HEAD failure calls OnResponseComplete. The original exception is then rethrown.
		/// </summary>
		protected internal void SendRequest(int Host, bool ReturnData)
		{
			CertificateException ex = null;
			try
			{
				switch (Host)
				{
					case 7:
						UL("PATCH");
						Host = 5;
						break;
					case 8:
						UL("MOVE");
						Host = 5;
						break;
				}
				CT(Host);
			}
			catch (CertificateException ex3)
			{
				ex = ex3;
			}
			finally
			{
				UL("");
			}
			PemLineBuffer bP = new PemLineBuffer();
			if (ex != null)
			{
				ReadResponseBody(bP);
				if (bP.V() > 0 && ex.e() != 301 && ex.e() != 201)
				{
					OnRequestHeaders(bP);
					throw ex;
				}
				if (Host == 3)
				{
					OnResponseComplete();
				}
				throw ex;
			}
			if (ReturnData)
			{
				ReadResponseBody(bP);
				OnResponseData(bP);
			}
		}

		/// <summary>
		/// Requires RS(); the request is written as afi, when present, followed by afj.W(), both
		/// through ByteStringHelper.Ag.
		/// </summary>
		private void AppendRawRequest(PemLineBuffer target)
		{
			if (!RS())
			{
				throw new CertificateException(602, "You must set TransferredRequest to ON first.");
			}
			target.d((afi != null) ? ByteStringHelper.Ag(afi) : "");
			target.d(ByteStringHelper.Ag(afj.W()));
		}

		private void AppendRawResponse(PemLineBuffer target)
		{
			if (!RS())
			{
				throw new CertificateException(602, "You must set TransferredRequest to ON first.");
			}
			// Writes RJ(), AN() and the body, separated by CRLF.
			target.d(RJ() + "\r\n" + AN() + "\r\n" + ByteStringHelper.Aw(Ao()));
		}

		/// <summary>
		/// Returns the value of the first AA() header that matches by NameEquals, or an empty
		/// string when none does.
		/// </summary>
		protected internal string FindHeaderValue(string Name)
		{
			ExtensionList headers = AA();
			for (int num = 0; num < headers.Count; num++)
			{
				HeaderValue header = (HeaderValue)headers[num];
				if (header.NameEquals(Name))
				{
					return header.GetValue();
				}
			}
			return "";
		}

		/// <summary>
		/// Does nothing unless RS() is true. Each call appends to RawRequest and RawResponse, which
		/// keep growing until ClearRawBuffers. Errors are ignored so that logging cannot fail a
		/// transfer.
		/// </summary>
		protected internal void LogTransfer()
		{
			if (!RS())
			{
				return;
			}
			try
			{
				if (DebugLogging)
				{
					RawRequest.d("*********BEGIN REQUEST*********\r\n");
				}
				AppendRawRequest(RawRequest);
				if (DebugLogging)
				{
					RawRequest.d("\r\n*********END REQUEST*********\r\n");
					RawResponse.d("*********BEGIN RESPONSE*********\r\n");
				}
				AppendRawResponse(RawResponse);
				if (DebugLogging)
				{
					RawResponse.d("\r\n*********END RESPONSE*********\r\n");
				}
			}
			catch (Exception)
			{
			}
		}

		protected internal void ClearRawBuffers()
		{
			RawRequest.R();
			RawResponse.R();
		}

		protected internal void AddRequestHeader(string Name, string Value)
		{
			// Request headers allow repeated names; response headers replace by name.
			AddHeader(RequestHeaders, Name, Value, true);
		}

		protected internal void AddRequestHeaderIfSet(string Name, string Value)
		{
			if (Value != null && GetLength(Value) > 0)
			{
				AddRequestHeader(Name, Value);
			}
		}

		protected internal void AddResponseHeaderInt(string Name, int Value)
		{
			HeaderEntry gQ = new HeaderEntry();
			gQ.W(Name);
			gQ.g(Value);
			AddOrUpdateHeader(ResponseHeaders, gQ, false);
		}

		protected internal void AddResponseHeader(string Name, string Value)
		{
			AddHeader(ResponseHeaders, Name, Value, false);
		}

		protected internal void AddHeader(ExtensionList TargetList, string Name, string Value, bool allowDuplicates)
		{
			HeaderEntry gQ = new HeaderEntry();
			gQ.W(Name);
			gQ.O(Value);
			AddOrUpdateHeader(TargetList, gQ, allowDuplicates);
		}

		/// <summary>
		/// Entries with an empty name are dropped. Without duplicates, the first entry matching by
		/// CompareIgnoreCase gets the new value. For example, adding "content-type" after
		/// "Content-Type" updates that entry instead of appending.
		/// </summary>
		private void AddOrUpdateHeader(ExtensionList TargetList, HeaderEntry Item, bool allowDuplicates)
		{
			if (GetLength(Item.U()) != 0)
			{
				int num = (allowDuplicates ? (-1) : IndexOfHeader(TargetList, Item.U()));
				if (num >= 0)
				{
					((HeaderEntry)TargetList[num]).O(Item.x());
				}
				else
				{
					TargetList.Add(Item);
				}
			}
		}

		protected internal void AddResponseHeaderIf(bool Active, string Name, int Value)
		{
			if (Active)
			{
				AddResponseHeaderInt(Name, Value);
			}
		}

		protected internal void AddResponseHeaderStringIf(bool Active, string Name, string Value)
		{
			if (Active)
			{
				AddResponseHeader(Name, Value);
			}
		}

		protected internal void AddHeaderIfValid(string Name, string Value)
		{
			AddResponseHeaderStringIf((Value != null && GetLength(Value) > 0) ? true : false, Name, Value);
		}

		protected internal bool ContainsHeader(ExtensionList TargetList, string Name)
		{
			return IndexOfHeader(TargetList, Name) >= 0;
		}

		/// <summary>
		/// Linear, case-insensitive scan that returns the first match, or -1 when none matches.
		/// </summary>
		protected internal int IndexOfHeader(ExtensionList TargetList, string Name)
		{
			for (int num = 0; num < TargetList.Count; num++)
			{
				HeaderEntry gQ = (HeaderEntry)TargetList[num];
				if (CompareIgnoreCase(Name, gQ.U()) == 0)
				{
					return num;
				}
			}
			return -1;
		}

		protected internal void SendFileData(string dirName, string Filter, StringList Parent)
		{
			ProcessLines(dirName, Filter, Parent, true, false, false);
		}

		/// <summary>
		/// Rebuilds Parent from the entries LineReader yields for dirName and Filter; an empty
		/// dirName leaves Parent untouched. In Files mode each entry goes through bP.I(), and empty
		/// results are skipped unless Dirs is set. Repeats are skipped unless AllowDuplicates is
		/// set, which costs a linear lookup per entry.
		/// </summary>
		protected internal void ProcessLines(string dirName, string Filter, StringList Parent, bool Files, bool Dirs, bool AllowDuplicates)
		{
			if (GetLength(dirName) != 0)
			{
				LineReader reader = new LineReader(dirName, Filter, false);
				reader.R(!Dirs);
				Parent.ClearItems();
				PemLineBuffer bP = new PemLineBuffer();
				while (reader.I())
				{
					bP.F(reader.M());
					if (Files)
					{
						bP.I();
						if (!Dirs && bP.V() == 0)
						{
							continue;
						}
					}
					if (AllowDuplicates || Parent.IndexOfItem(bP.g()) < 0)
					{
						Parent.AddItem(bP.g());
					}
				}
			}
		}

		protected internal void RequireNonEmpty(string Name, string Msg)
		{
			RequireValue(Name, Msg, false);
		}

		/// <summary>
		/// A missing or empty value throws code 604 when required is true and code 202 otherwise.
		/// </summary>
		protected internal void RequireValue(string Name, string Msg, bool required)
		{
			if (Name == null || GetLength(Name) == 0)
			{
				throw new CertificateException(required ? 604 : 202, Msg);
			}
		}

		/// <summary>
		/// Forwards to the sink first, then advances progress with -2, which ends the current part
		/// or completes it.
		/// </summary>
		public override void f(int Host)
		{
			if (eventSink != null)
			{
				eventSink.P(Host);
			}
			UpdateProgress(Host, -2L);
		}

		public override void OnResult(int Host, string message)
		{
			if (eventSink != null)
			{
				eventSink.q(Host, message);
			}
		}

		/// <summary>
		/// The base implementation never sets DoBreak, so fragment uploads run to completion unless
		/// an override cancels them.
		/// </summary>
		public virtual void OnProgressUpdate(int PagesCompleted, int TotalPages, bool[] DoBreak)
		{
		}

		public override void h(string AuthKey, string AuthInfo)
		{
			if (eventSink != null)
			{
				eventSink.u(AuthKey, AuthInfo);
			}
		}

		public override void a(int ProgressType, string Direction, string PartName)
		{
			if (eventSink != null)
			{
				eventSink.i(ProgressType, Direction, PartName);
			}
		}

		public void NotifyProgress(int ProgressType, long BytesTransferred, long TotalBytes, int PercentDone)
		{
			if (eventSink != null)
			{
				eventSink.y(ProgressType, BytesTransferred, TotalBytes, PercentDone);
			}
		}

		/// <summary>
		/// Forwards to the sink, then passes -1, which leaves the position unchanged in state 2.
		/// </summary>
		public override void c(int Host)
		{
			if (eventSink != null)
			{
				eventSink.N(Host);
			}
			UpdateProgress(Host, -1L);
		}

		/// <summary>
		/// Progress follows base.e() as the byte position after the sink has seen the event.
		/// </summary>
		public override void E(int Host, long _length, int Msg, byte[] _value)
		{
			if (allowTransferEventOnly)
			{
				Ae();
			}
			if (eventSink != null)
			{
				eventSink.i(Host, _length, Msg, _value);
			}
			UpdateProgress(Host, base.e());
		}
	}
}
