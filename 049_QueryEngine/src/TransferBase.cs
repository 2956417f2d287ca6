/*
 * Provides shared upload and download machinery for clients built on OAuthClientBase. Settings
 * such as fragment size, overwrite, start byte, range and encryption parameters are reset by
 * InitializeDefaults and read or written through getters, setters and the string-keyed
 * ReadSetting. StartTransfer sends a download to a stream, to LocalFileName, or, when a password,
 * key or IV is set, to a temp file that FlushUpload later decrypts. UploadInChunks reads the
 * source in FragmentSize pieces and passes each to OnChunkRead. Base-class events drive
 * UpdateProgress, a small state machine over the progress fields, and are forwarded to an optional
 * ITransferListener captured in the constructor.
 */
using QueryEngine;
using System;
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
    /// <summary>
    /// Subclasses supply SendData and the two response callbacks; everything else is shared state
    /// and helpers that a subclass calls in order: StartTransfer before the request, then
    /// PerformRequest, then FlushUpload and Finish.
    /// </summary>
    internal abstract class TransferBase : OAuthClientBase
	{
		#region " Settings and transfer state "
        protected internal bool AccumulatePages;
		/// <summary>
		/// When true, OnBytesReceived calls qo() before notifying the listener; it is set only
		/// through ReadSetting and is cleared by InitializeDefaults.
		/// </summary>
		private bool allowTransferEventOnly;
		/// <summary>
		/// Passed to ix by SeekToResume(true) at the start of each download; Finish passes 0
		/// instead.
		/// </summary>
		protected internal long TransferredDataLimit;
		/// <summary>
		/// Selects the cipher in CreateDecryptor and TransferCipher; SetEncryptionAlgorithm keeps
		/// it in 0..12.
		/// </summary>
		protected internal int EncryptionAlgorithm;
		/// <summary>
		/// Bytes per upload chunk. The default 10485760 is 10 × 1048576.
		/// </summary>
		protected internal int FragmentSize;
		protected internal bool Overwrite;
		/// <summary>
		/// When true, progress counts include StartByte, so a resumed transfer reports its position
		/// within the whole file and not within the remaining part.
		/// </summary>
		protected internal bool ProgressAbsolute;
		/// <summary>
		/// Minimum change in percent between two progress reports; ReportProgress always lets -1
		/// and 100 through.
		/// </summary>
		protected internal int ProgressStep;
        /// <summary>
        /// Offset where the transfer begins. It feeds the Range header, the overwrite check, chunk
        /// reading and progress, and UploadInChunks resets it to 0 after a finished upload.
        /// </summary>
        protected internal long StartByte;
		protected internal bool UsePlatformHash;
        protected internal bool Resumable;
        protected internal bool LogRequests;
        /// <summary>
        /// Total and current chunk numbers for an upload, passed to OnProgressCheck and reset to 0
        /// when UploadInChunks ends.
        /// </summary>
        private int chunkCount;
        private int chunkIndex;
		private bool interrupted;
        protected internal bool IgnoreRange;
		/// <summary>
		/// 0 idle, 1 upload started but not yet reported, 2 upload running, 3 download started but
		/// not yet reported, 4 download running; see UpdateProgress.
		/// </summary>
		private int progressState;
		/// <summary>
		/// Total, offset and current are -1 after a reset, and a total of -1 means the size is
		/// unknown, so the reported percentage is -1.
		/// </summary>
		private long progressOffset;
		private int lastProgress;
		private long progressCurrent;
		/// <summary>
		/// Counts BeginChunkProgress calls, so nested uploads share one progress run and only the
		/// outermost EndProgress clears it.
		/// </summary>
		private int progressNesting;
		private long progressTotal;

		/// <summary>
		/// SendFileWithFlag calls this with the path converted to bytes and a length of -1.
		/// </summary>
		protected internal abstract void SendData(String host, int port, byte[] path, int length, bool checkFileName);
		protected internal abstract void OnResponseError(DebugWriter response);
		protected internal abstract void OnResponseReceived(DebugWriter response);

		/// <summary>
		/// Path of the file that receives encrypted download data before FlushUpload decrypts it
		/// into the real target; it is cleared after decryption so the next transfer gets a new
		/// one.
		/// </summary>
		protected internal DebugWriter DownloadTempFile = new DebugWriter();
		protected internal DebugWriter EncryptionIV = new DebugWriter();
		protected internal DebugWriter EncryptionKey = new DebugWriter();
		protected internal DebugWriter Password = new DebugWriter();
		protected internal TextBuffer LocalFileName = new TextBuffer();
		protected internal DebugWriter Range = new DebugWriter();
		protected internal DebugWriter RawRequest = new DebugWriter();
		protected internal DebugWriter RawResponse = new DebugWriter();
		protected internal DebugWriter TempPath = new DebugWriter();
		private ITransferListener listener = null;
        protected internal ContentType DownloadStream = null;
        protected internal ContentType UploadStream = null;
        protected internal LinkCollection RequestHeaders = new LinkCollection();
		protected internal LinkCollection AdditionalHeaders = new LinkCollection();

        protected internal DebugWriter PendingData = new DebugWriter();

		/// <summary>
		/// ReadResponseBody skips these bytes when a response body begins with them.
		/// </summary>
		public static byte[] Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };

		/// <summary>
		/// Called by the constructor and by ResetState. progressNesting is set to 0 first, so
		/// EndProgress decrements it to -1, sees a value at or below zero and resets all progress
		/// fields to their idle values.
		/// </summary>
		private void InitializeDefaults()
		{
			AccumulatePages = true;
			LogRequests = false;
			DownloadStream = null;
			TransferredDataLimit = 0;
			EncryptionAlgorithm = 0;
			chunkCount = 0;
			chunkIndex = 0;
			FragmentSize = 10485760;
			interrupted = false;
			Overwrite = false;
			ProgressAbsolute = true;
			progressNesting = 0;
			ProgressStep = 1;
			IgnoreRange = false;
			StartByte = 0;
			UploadStream = null;
			UsePlatformHash = true;
			Resumable = false;
			EndProgress();
			ResetBuffers();
			cH(1048576);
			DownloadTempFile.p();
			EncryptionIV.p();
			EncryptionKey.p();
			Password.p();
			LocalFileName.Clear();
			RequestHeaders.Clear();
			AdditionalHeaders.Clear();
            Range.p();
            PendingData.p();
            TempPath.p();
			B("AlwaysFireStartTransfer=True");
			allowTransferEventOnly = false;
            CharsetSettings.X("utf-8");
            CharsetSettings.J("utf-8");
		}

		/// <summary>
		/// The accepted range 0..12 matches the branches in CreateDecryptor; for example 13 throws
		/// code 202 and leaves the old value in place.
		/// </summary>
		public void SetEncryptionAlgorithm(int i)
		{
			if (i < 0 || i > 12)
				throw new CodecException(202, "Invalid encryption algorithm.");
			EncryptionAlgorithm = i;
		}

		public String GetEncryptionIv()
		{
			String v = EncryptionIV.C();
			return v;
		}

		public void SetEncryptionIv(String v)
		{
			EncryptionIV.t(v);
		}

		public String GetEncryptionKey()
		{
			String v = EncryptionKey.C();
			return v;
		}

		public void SetEncryptionKey(String v)
		{
			EncryptionKey.t(v);
		}

		public int GetFragmentSize()
		{
			int d = FragmentSize;
			return d;
		}

		/// <summary>
		/// Only zero and negative values are rejected; int itself caps the upper end.
		/// </summary>
		public void SetFragmentSize(int d)
		{
			if (d < 1)
				throw new CodecException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			FragmentSize = d;
		}

		public String GetLocalFileName()
		{
			String s = ReadLocalFileName();
			return s;
		}

		/// <summary>
		/// A local file and a stream are exclusive: a non-empty name clears both streams, and
		/// SetDownloadStream or SetUploadStream with a non-null stream clears the name. Setting an
		/// empty name leaves any stream in place.
		/// </summary>
		public void SetLocalFileName(String s)
		{
			LocalFileName.SetText(s);
			if (LocalFileName.Length() != 0)
			{
				SetDownloadStream(null);
				SetUploadStream(null);
			}
		}

		public String ReadLocalFileName()
		{
			String s = LocalFileName.GetText();
			return s;
		}

        protected internal virtual void OnLocalFileChanged(TextBuffer a)
        {
        }

		public bool GetOverwrite()
		{
			bool b = Overwrite;
			return b;
		}

		public void SetOverwrite(bool b)
		{
			Overwrite = b;
		}

		public int GetProgressStep()
		{
			int d = ProgressStep;
			return d;
		}

		/// <summary>
		/// 0 reports every change in percent; 99 reports little more than the start and 100.
		/// </summary>
		public void SetProgressStep(int d)
		{
			if (d < 0 || d > 99)
				throw new CodecException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			ProgressStep = d;
		}

		/// <summary>
		/// The base state is reset first, then ix(0), then this class's defaults, so the transfer
		/// fields end at their initial values.
		/// </summary>
		public override void ResetState()
		{
			base.ResetState();
			ix(0);
			InitializeDefaults();
		}

		/// <summary>
		/// Handles settings by name. When raf.g() is true the current value is returned as text;
		/// otherwise the value carried by raf is stored and "" is returned. Names not matched here
		/// go to the base class.
		/// </summary>
		protected internal override String ReadSetting(OptionQuery raf)
		{
			if (raf.u("AccumulatePages"))
			{
				if (raf.g())
				{
					return (AccumulatePages ? "True" : "False");
				}
				AccumulatePages = raf.B();
			}
			else if (raf.u("AllowTransferEventOnly"))
			{
				if (raf.g())
				{
					return (allowTransferEventOnly ? "True" : "False");
				}
				allowTransferEventOnly = raf.B();
			}
			else if (raf.u("DownloadTempFile"))
			{
				if (raf.g())
				{
					return DownloadTempFile.C();
				}
				DownloadTempFile.t(raf.k());
			}
			else if (raf.u("EncryptionIV"))
			{
				if (raf.g())
				{
					return GetEncryptionIv();
				}
				SetEncryptionIv(raf.k());
			}
			else if (raf.u("EncryptionKey"))
			{
				if (raf.g())
				{
					return GetEncryptionKey();
				}
				SetEncryptionKey(raf.k());
			}
			else if (raf.u("FragmentSize"))
			{
				if (raf.g())
				{
					return "" + GetFragmentSize();
				}
				SetFragmentSize(raf.d());
			}
			else if (raf.u("Interrupt"))
			{
				// Interrupt acts only on the raf.g() path; the other path does nothing.
				if (raf.g())
				{
					base.Interrupt();
				}
			}
			else if (raf.u("ProgressAbsolute"))
			{
				if (raf.g())
				{
					return (ProgressAbsolute ? "True" : "False");
				}
				ProgressAbsolute = raf.B();
			}
			else if (raf.u("ProgressStep"))
			{
				if (raf.g())
				{
					return "" + GetProgressStep();
				}
				SetProgressStep(raf.d());
			}
			else if (raf.u("RawRequest") || raf.u("FullRequest"))
			{
				// Both the read and the write path need jl() to be true. Writing is accepted but
				// stores nothing, so these two settings are read-only.
				if (!jl())
					throw new CodecException(602, "You must set TransferredRequest to On first.");

				if (raf.g())
				{
					return RawRequest.C(); // read-only
				}
			}
			else if (raf.u("RawResponse") || raf.u("FullResponse"))
			{
				if (!jl())
					throw new CodecException(602, "You must set TransferredRequest to On first.");

				if (raf.g())
				{
					return RawResponse.C(); // read-only
				}
			}
			else if (raf.u("TempPath"))
			{
				if (raf.g())
				{
					return TempPath.C();
				}
				TempPath.t(raf.k());
			}
			else if (raf.u("TransferredDataLimit"))
			{
				if (raf.g())
				{
					return "" + TransferredDataLimit;
				}
				TransferredDataLimit = raf.R();
			}
			else if (raf.u("UsePlatformHash"))
			{
				if (raf.g())
				{
					return (UsePlatformHash ? "True" : "False");
				}
				UsePlatformHash = raf.B();
			}
			else
			{
				return base.ReadSetting(raf);
			}
			return "";
		}

		/// <summary>
		/// The local flag is set before the base call, so it is already true while the base
		/// interrupt runs.
		/// </summary>
		public override void Interrupt()
		{
			interrupted = true;
			base.Interrupt();
		}

        /// <summary>
        /// A null stream leaves LocalFileName unchanged; only a non-null stream replaces the file
        /// as the target.
        /// </summary>
        public void SetDownloadStream(ContentType fos)
        {
            DownloadStream = fos;
            if (DownloadStream != null)
				LocalFileName.Clear();
        }

        public void SetUploadStream(ContentType fis)
        {
            UploadStream = fis;
            if (UploadStream != null)
				LocalFileName.Clear();
        }

		/// <summary>
		/// Action codes 1, 2, 3, 5, 6, 7 and 8 are mapped; 4 and any other value throw code 202.
		/// </summary>
		protected internal void AppendHttpMethod(int a, DebugWriter s)
		{
			switch (a)
			{
				case 1:
				    s.t("GET");
    				break;
				case 2:
				    s.t("POST");
    				break;
				case 3:
				    s.t("HEAD");
    				break;
				case 5:
				    s.t("PUT");
    				break;
				case 6:
				    s.t("DELETE");
    				break;
				case 7:
				    s.t("PATCH");
    				break;
				case 8:
				    s.t("MOVE");
    				break;
				default:
				    throw new CodecException(202, "Invalid HTTP action.");
			}
		}

		/// <summary>
		/// Does nothing when there is no upload stream or when p is negative, so the -1 from
		/// GetUploadPosition can be passed back without a check. IOException becomes code 612.
		/// </summary>
		protected internal void SeekUploadStream(long p)
		{
			if (UploadStream == null || p < 0) return;
			try
			{
				UploadStream.bfa.Seek(p, System.IO.SeekOrigin.Begin);
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(612, CodecException.R(e));
			}
		}

		/// <summary>
		/// Returns -1 when there is no upload stream, and throws 612 if the stream cannot seek, so
		/// a position is only returned when SeekUploadStream can restore it.
		/// </summary>
		protected internal long GetUploadPosition()
		{
			long ret;
			if (UploadStream == null)
				ret = -1;
			else
			{
				if (!UploadStream.TH())
					throw new CodecException(612, "Upload stream must support seeking.");
				ret = UploadStream.bfa.Position;
			}
			return ret;
		}

        protected internal void SeekToResume(bool restartTransfer)
		{
            ix(restartTransfer ? TransferredDataLimit : 0);
        }

        /// <summary>
        /// Encryption is treated as active when any of Password, EncryptionIV or EncryptionKey is
        /// non-empty; the download routing, resume and flush checks all use this test.
        /// </summary>
        protected internal bool HasPendingData()
		{
			bool ret = Password.B() > 0 || EncryptionIV.B() > 0 || EncryptionKey.B() > 0;
			return ret;
		}

		/// <summary>
		/// With en true, the file fil is written from iosData, then from a non-empty p, then from
		/// LocalFileName. With en false, fil is decrypted into LocalFileName, honoring Overwrite,
		/// or into p when no local file is set. The hasData check makes sure p is not null on that
		/// last path.
		/// </summary>
		protected internal void EncryptData(String fil, bool en, ByteBuilder2 p, ContentType iosData)
		{
			bool hasData = (p != null || q(ReadLocalFileName()) != 0);
			if (!hasData)
				throw new CodecException(508, "Must provide either a file or data to encrypt/decrypt.");

			TransferCipher cr = new TransferCipher(null, asy);
			if (en)
			{
				cr.Kx(true);
				cr.KN(fil);
				if (iosData != null)
				{
	                cr.Ko(FS());
					cr.Kc(iosData);
				}
				else if (p != null && p.Length() > 0)
				{
					cr.Ky(p.GetBytes());
				}
				else
				{
					cr.KG(ReadLocalFileName());
				}
			}
			else
			{
				cr.KG(fil);
				if (q(ReadLocalFileName()) > 0)
				{
					cr.Kx(GetOverwrite());
					cr.KN(ReadLocalFileName());
				}
			}

			cr.R(EncryptionAlgorithm);

			// A password takes precedence; the key and IV are used only when Password is empty,
			// and both pass through EncryptKeyValue first.
			if (Password.B() > 0)
			{
				cr.KI(Password.C());
			}
			else
			{
				DebugWriter key = new DebugWriter(), iv = new DebugWriter();
				EncryptKeyValue(EncryptionKey.L(), key);
				EncryptKeyValue(EncryptionIV.L(), iv);
				cr.R(key.L());
				cr.J(iv.L());
			}

			if (en)
			{
				cr.wB();
			}
			else
			{
				cr.wd();
                // No local file means the decrypted bytes come back through cr.i() and replace the
                // contents of p.
                if (q(ReadLocalFileName()) == 0)
                {
                    p.SetBytes(cr.i());
                }
			}
		}

		/// <summary>
		/// Only acts on a DecryptingStream and only when FS() is false; any failure is rethrown as
		/// code 2801. ClearRequestState calls it after detaching the stream.
		/// </summary>
		private void FinishDecryption(ContentType ios)
		{
			if (ios == null || !(ios is DecryptingStream) || FS())
				return;
			try
			{
				ios.Ts();
			}
			catch (System.Exception e)
			{
				throw new CodecException(e, 2801, "Error during decryption.");
			}
		}

        /// <summary>
        /// Key and IV come from GenerateKeyAndIv, and every cipher uses CBC with PKCS7 padding.
        /// When ByteConstants.aso is true only algorithms 0 and 8 are built through the platform
        /// SymmetricAlgorithm, and any exception there, including the unsupported-algorithm one, is
        /// rethrown as a CodecException carrying only the message.
        /// </summary>
        protected internal System.Security.Cryptography.ICryptoTransform CreateDecryptor()
		{
			DebugWriter k = new DebugWriter(), v = new DebugWriter();
			GenerateKeyAndIv(k, v);

			ICryptoTransform decr = null;
			if (ByteConstants.aso)
			{
				try
				{
					if (EncryptionAlgorithm == 0)
					{
						SymmetricAlgorithm sym = AsymmetricKeys.w("AES");
						AsymmetricKeys.K(sym, CipherMode.CBC);
						AsymmetricKeys.W(sym, PaddingMode.PKCS7);
			        	// now add the feedback size property
						sym.FeedbackSize = 128;
					    decr = sym.CreateDecryptor(k.L(), v.L());
					}
					else if (EncryptionAlgorithm == 8)
					{
						SymmetricAlgorithm sym = AsymmetricKeys.w("tripledes");
						AsymmetricKeys.K(sym, CipherMode.CBC);
						AsymmetricKeys.W(sym, PaddingMode.PKCS7);
			        	// now add the feedback size property
						sym.FeedbackSize = 64;
					    decr = sym.CreateDecryptor(k.L(), v.L());
					}
					else
    					throw new CodecException("FIPS does not support this algorithm.");
                }
				catch (System.Exception e) {
					throw new CodecException(e.Message);
				}
			}
			else
			{
				// Each algorithm number 0..12 selects its own transform class; the trailing
				// numbers are the block or feedback sizes each constructor is given.
				if (EncryptionAlgorithm == 0)
				{
					decr = new n(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 128);
				}
				else if (EncryptionAlgorithm == 1)
				{
					decr = new aR(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 2)
				{
					decr = new ap(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 3)
				{
					decr = new Fk(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 4)
				{
					decr = new kJ(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 5)
				{
					decr = new cg(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 6)
				{
					decr = new cn(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7);
				}
				else if (EncryptionAlgorithm == 7)
				{
					decr = new lV(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 8)
				{
					decr = new Dh(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 64);
				}
				else if (EncryptionAlgorithm == 9)
				{
					decr = new lF(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 128);
				}
				else if (EncryptionAlgorithm == 10)
				{
					decr = new ct(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 16, 128);
				}
				else if (EncryptionAlgorithm == 11)
				{
					decr = new WideBlockDecryptor(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 0L);
				}
				else if (EncryptionAlgorithm == 12)
				{
					// Only algorithm 12 wraps CryptographicException into code 2801.
					try
					{
						decr = new DO(k.L(), v.L(), CipherMode.CBC, PaddingMode.PKCS7, 0UL, 20, 1);
					}
					catch (CryptographicException e)
					{
						throw new CodecException(2801, CodecException.R(e));
					}
				}
				else
				{
					throw new CodecException(2801, "Error when creating decryptor.");
				}
			}
            return decr;
		}

		/// <summary>
		/// Explicit key and IV are used only when both are set; with only one of them, both are
		/// derived from Password through KeyGenerator. The key array is cr.p()/8 bytes, so 256
		/// gives 32, and the IV length comes from cr.JJ(cr.d()).
		/// </summary>
		protected internal void GenerateKeyAndIv(DebugWriter k, DebugWriter v)
		{
			KeyGenerator teaKey = new KeyGenerator();
			byte[] key = null, iv = null;
			if (EncryptionKey.B() > 0 && EncryptionIV.B() > 0)
			{
				EncryptKeyValue(EncryptionKey.L(), k);
				EncryptKeyValue(EncryptionIV.L(), v);
			}
			else
			{
				TransferCipher cr = new TransferCipher(null, asy);
				cr.R(EncryptionAlgorithm);
				key = new byte[cr.p()/8];
				iv = new byte[cr.JJ(cr.d())];
				teaKey.v(Password.C());
				try
				{
					teaKey.q(10, key, iv, false);
					k.d(key);
					v.d(iv);
				}
				catch (System.Exception) {
					throw new CodecException(2801, "Error when generating Key and IV.");
				}
			}
		}

		/// <summary>
		/// The bytes pass through the NtlmClient instance before being appended to s; if base64.p()
		/// throws a CodecException, ByteConstants.M is appended first and then base64.X() is still
		/// appended.
		/// </summary>
		protected internal void EncryptKeyValue(byte[] b, DebugWriter s)
		{
			NtlmClient base64 = new NtlmClient(null, asy);
			base64.M(false);
			base64.C(b);
			base64.h(8);
			try
			{
				base64.p();
			}
			catch (CodecException)
			{
				s.d(ByteConstants.M);
			}
			s.d(base64.X());
		}

		/// <summary>
		/// When baf[1].e is non-zero this returns at once; otherwise it creates the LocalFileName
		/// file and turns IOException into code 611.
		/// </summary>
		protected internal void CheckFileExists()
		{
			if (baf[1].e != 0) return;
			try
			{
				new FileHandle(ReadLocalFileName()).Create();
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(611, CodecException.R(e));
			}
		}

		/// <summary>
		/// Ignores a null or empty path, and any failure during the delete is swallowed.
		/// </summary>
		protected internal void DeleteFile(String s)
		{
			if (s == null || s.Length == 0) return;

			try
			{
				new FileHandle(s).Delete();
			}
			catch (System.Exception) {}
		}

        /// <summary>
        /// Creates a new temporary file under TempPath and appends its path to s; StartTransfer
        /// uses it to fill an empty DownloadTempFile.
        /// </summary>
        protected internal void AppendFileHash(DebugWriter s)
        {
            FileHandle f = FileHandle.CreateTemp(TempPath.C());
            String s2 = f.GetPath();
            s.t(s2);
        }

		/// <summary>
		/// Returns 0 when q(s) is 0 and does not touch the file system.
		/// </summary>
		protected internal long GetFileSize(String s)
		{
			long count;
			if (q(s) > 0)
				count = new FileHandle(s).Length();
			else
				count = 0;
			return count;
		}

		/// <summary>
		/// Checks in this order: bytes left from the upload stream's current position, then the
		/// full size of the local file, then the length of p, else 0.
		/// </summary>
		protected internal long GetRemainingLength(ByteBuilder2 p)
		{
			long count;
			if (UploadStream != null)
				count = UploadStream.bfa.Length - UploadStream.bfa.Position;
			else if (LocalFileName.Length() != 0)
				count = new FileHandle(ReadLocalFileName()).Length();
			else if (p.Length() != 0)
				count = p.Length();
			else
				count = 0;
			return count;
		}

		/// <summary>
		/// Without a local file name nothing is checked; a missing file throws code 611.
		/// </summary>
		protected internal void CheckFileReadable()
		{
			if (LocalFileName.Length() > 0)
			{
				if (!new FileHandle(ReadLocalFileName()).Exists())
					throw new CodecException(611, "Cannot open file \"" + ReadLocalFileName() + "\" for reading.");
			}
		}

		/// <summary>
		/// Throws 608 only when an existing local file would be replaced by a full download:
		/// StartByte is 0 and the Range is empty, ignored or starts with "0-". Range "100-" on an
		/// existing file passes.
		/// </summary>
		protected internal void CheckOverwrite()
		{
            if (LocalFileName.Length() > 0)
            {
                bool fileExists = new FileHandle(ReadLocalFileName()).Exists();
                if (!Overwrite && fileExists && (StartByte == 0 && (IgnoreRange || Range.B() == 0 || Range.aH("0-"))))
                {
                    throw new CodecException(608, "LocalFile exists and Overwrite is set to False.");
                }
            }
		}

		/// <summary>
		/// Examples: StartByte 0 and Range "500-999" give "bytes=500-999"; StartByte 100 with no
		/// Range gives "bytes=100-"; StartByte 100 and Range "500-999" give "bytes=600-999". With
		/// no StartByte and no Range, s is left empty.
		/// </summary>
		protected internal void BuildRangeHeader(DebugWriter s)
		{
			s.p();
			if (StartByte <= 0 && Range.B() > 0)
			{
				s.t("bytes=");
				s.a(Range.C());
			}
			else if (StartByte > 0)
			{
				long start = StartByte, end = -1;
				if (Range.B() > 0)
				{
					int hyphen = Range.ay('-');
					// A hyphen at index 0 or no hyphen at all, as in "-500", fails here, because
					// the start offset must come from the text before the hyphen.
					if (hyphen <= 0)
						throw new CodecException(202, "The Range property's value is not formatted correctly.");
					s.aL(Range);
					s.k(0, hyphen);
					start += s.k();
					if (Range.B() > hyphen + 1)
					{
						s.t(Range.aN(hyphen + 1));
						end = s.k();
						// The shifted start must stay below the range end; StartByte 500 and Range
						// "500-999" give start 1000 and throw code 202.
						if (start >= end)
							throw new CodecException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
					}
				}
				s.t("bytes=");
				s.u(start);
				s.M('-');
				if (end > -1)
					s.u(end);
			}
		}

		/// <summary>
		/// Acts only when resuming, meaning StartByte is above 0 or a Range is in force that does
		/// not start at "0-". An encrypted resume cannot target a stream, so code 609 is thrown,
		/// and q(true) is called only when a temp file is named. Without encryption, or when
		/// canResume is false, a local file triggers q(true).
		/// </summary>
		protected internal void ResumeIfNeeded(bool canResume)
		{
			if (StartByte > 0 || !(IgnoreRange || Range.B() <= 0 || Range.aH("0-")))
			{
				if (canResume && HasPendingData())
				{
					if (DownloadStream != null)
						throw new CodecException(609, "Resuming a download of an encrypted file to a stream is not supported.");
					if (DownloadTempFile.B() > 0)
						q(true);
				}
				else if (LocalFileName.Length() > 0)
					q(true);
			}
		}

		/// <summary>
		/// A count of -1 leaves progressTotal unknown, so UpdateProgress fills it in later from the
		/// response in state 3.
		/// </summary>
		protected internal void StartDownload(bool c)
		{
			StartDownloadAt(c, -1);
		}

		protected internal void StartDownloadAt(bool addToDownload, long count)
		{
            StartTransfer(addToDownload, count, true);
        }

        protected internal void StartTransfer(bool addToDownload, long count, bool useStartByte)
		{
            // Download (attach temp file when resuming):
            //	set ProcessPostTo
			//	to temp file when doing decrypt & file output
			//	to output stream when doing stream output
			//	to LocalFile when: file output && !decrypt

			if (DownloadStream == null && LocalFileName.Length() > 0)
				CheckOverwrite();
			// This must run before the target is attached, because it passes TransferredDataLimit
			// to ix.
			SeekToResume(true);

			if (addToDownload && HasPendingData())
			{
				if (DownloadStream != null)
					n(new DecryptingStream(DownloadStream, CreateDecryptor()));
				else
				{
					// An encrypted resume must use a DownloadTempFile named in advance and throws
					// 610 otherwise; a fresh download gets a new temp file.
					if (DownloadTempFile.B() == 0)
					{
						if (StartByte > 0 || !(IgnoreRange || Range.B() <= 0 || Range.aH("0-")))
							throw new CodecException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						AppendFileHash(DownloadTempFile);
					}
					AQ(DownloadTempFile.C());
				}
			}
			else
			{
				if (DownloadStream != null)
					n(DownloadStream);
				else if (LocalFileName.Length() > 0)
					AQ(GetLocalFileName());
			}

            // The third argument only controls whether a download progress run is started.
            if (useStartByte)
                BeginProgress(count);
        }

		/// <summary>
		/// Ends progress, passes 0 to ix, and clears the request state unless ByteBuilder.g matches
		/// baf[1].g against "multipart".
		/// </summary>
		protected internal void Finish()
		{
			EndProgress();
			q(false);
			SeekToResume(false);
			if (!ByteBuilder.g(baf[1].g, "multipart"))
				ClearRequestState();
		}

		/// <summary>
		/// Unless the data went to a temp file for decryption or to a download stream, the response
		/// body is copied into p when there is no local file; otherwise the local file is made sure
		/// to exist. An encrypted temp file is then decrypted into the target, deleted and its name
		/// cleared.
		/// </summary>
		protected internal void FlushUpload(ByteBuilder2 p, bool decrypt)
		{
			if (!(decrypt && HasPendingData() && DownloadTempFile.B() != 0) && DownloadStream == null)
			{
				if (LocalFileName.Length() == 0)
					WriteRequestBytes(p);
				else
					CheckFileExists();
			}

			if (decrypt && HasPendingData() && DownloadTempFile.B() > 0)
			{
				EncryptData(DownloadTempFile.C(), false, p, null);
				DeleteFile(DownloadTempFile.C());
				DownloadTempFile.p();
			}
		}

		/// <summary>
		/// Returns true only when there is nothing to send. The source is chosen in this order: f,
		/// then UploadStream, then LocalFileName.
		/// </summary>
		protected internal bool UploadFile(String f)
		{
			if (q(f) > 0)
			{
				p(f);
			}
			else if (UploadStream != null)
			{
				M(UploadStream);
			}
			else if (LocalFileName.Length() > 0)
			{
				p(ReadLocalFileName());
			}
			else
				return true;
			return false;
		}

		/// <summary>
		/// Chunk size is min(FragmentSize, count − StartByte); for example count 25,000,000,
		/// FragmentSize 10,485,760 and StartByte 20,971,520 give 4,028,480. Stream and file reads
		/// loop because H may return fewer bytes than asked. A buffer source takes a slice of p
		/// starting at StartByte.
		/// </summary>
		private void ReadChunk(ContentType ios, ByteBuilder2 p, bool fostream, long count, ByteBuilder2 chunk)
		{
			int myRead = (int)(count - StartByte > (long)FragmentSize ? (long)FragmentSize : count - StartByte);
			if (UploadStream != null || fostream)
			{
				chunk.SetLength(myRead);
				int remaining = myRead;
				while (remaining > 0)
				{
					try {
						remaining -= ios.H(chunk.GetRawBytes(), myRead - remaining, remaining);
					}
					catch (System.IO.IOException e) {
						// The chunk is cleared before throwing: a file source gives code 611, a
						// stream gives 612.
						chunk.Clear();
				        if (fostream)
							throw new CodecException(611, "Error when reading file: " + CodecException.R(e));
				        throw new CodecException(612, "Error when reading stream: " + CodecException.R(e));
				    }
				}
			}
			else {
				chunk.SetRange(p.GetBytesAt((int)StartByte), myRead);
			}
		}

		/// <summary>
		/// A zero-byte upload raises two progress events, 0 and 100, and ignores listener errors.
		/// Otherwise the source is an explicit file, then the local file when no stream is set,
		/// opened and positioned at StartByte; a stream is also positioned at StartByte.
		/// </summary>
		protected internal void UploadInChunks(long count, ByteBuilder2 p, String _sfil)
		{
			if (count == 0)
			{
				try {
					RaiseProgress(0, 0, 0, 0);
				}
				catch (System.Exception) {}
				try {
					RaiseProgress(0, 0, 0, 100);
				}
				catch (System.Exception) {}
			}
			else
			{
				bool fostream = false;
				FileInputSource ios = null;
				if (q(_sfil) > 0 || (UploadStream == null && LocalFileName.Length() > 0))
				{
					String sfil;
					if (q(_sfil) > 0)
						sfil = _sfil;
					else
						sfil = ReadLocalFileName();
					try {
						ios = new FileInputSource(sfil);
						if (StartByte > 0)
							ios.TT(StartByte);
					}
					catch (System.Exception) {
						if (ios != null) {
							try {
								ios.Tm();
							}
							catch (System.IO.IOException) {}
						}
						throw new CodecException(611, "Cannot open file \"" + sfil + "\" for reading.");
					}
					fostream = true;
				}
				else if (UploadStream != null && StartByte > 0)
				{
					try {
						UploadStream.TT(StartByte);
					}
					catch (System.Exception) {
						throw new CodecException(612, "Could not seek upload stream to StartByte.");
					}
				}

				// Ceiling division: 25,000,000 bytes with FragmentSize 10,485,760 gives 2 full
				// chunks plus a remainder, so 3. A resume at StartByte 20,971,520 starts at
				// chunkIndex 2.
				chunkCount = (int)(count / (long)FragmentSize) + (int)(0 == (count % (long)FragmentSize) ? 0 : 1);
				chunkIndex = (int)(StartByte / (long)FragmentSize);
				if (StartByte < count)
				{
					BeginChunkProgress(count);
					try
					{
						ByteBuilder2 chunk = new ByteBuilder2();
						// The loop runs while StartByte is below count, and each pass reads from
						// StartByte; after every chunk an OnProgressCheck override can set
						// abort[0] to stop the upload with code 606.
						while (StartByte < count)
						{
							ReadChunk(fostream ? ios : UploadStream, p, fostream, count, chunk);
							OnChunkRead(chunk, count);

					        chunkIndex++;
					        bool[] abort = new bool[1];
					        OnProgressCheck(chunkIndex, chunkCount, abort);
					        if (abort[0])
								throw new CodecException(606, "Upload was aborted by user.");
						}
					}
					catch (CodecException) {
						// On a CodecException the opened file is closed and the exception is
						// rethrown; the finally block ends progress on every path.
						if (fostream) {
							try {
								ios.Tm();
							}
							catch (System.IO.IOException) {}
						}
						throw;
					}
					finally {
						EndProgress();
					}
				}

				// Resets StartByte and the chunk counters so the next transfer starts from zero.
				// The upload stream is closed only when FS() is true, while a file this method
				// opened is always closed.
				StartByte = 0;
				chunkIndex = chunkCount = 0;
				if (UploadStream != null && FS())
				{
					try
					{
						UploadStream.Tm();
					}
					catch (System.Exception e)
					{
						throw new CodecException(612, "Error when closing stream: " + CodecException.R(e));
					}
				}
				if (fostream)
				{
					try
					{
						ios.Tm();
					}
					catch (System.IO.IOException e)
					{
						throw new CodecException(611, "Error when closing file: " + CodecException.R(e));
					}
				}
			}
		}

		protected internal virtual void OnChunkRead(ByteBuilder2 chunk, long count)
		{
		}

		/// <summary>
		/// Returns -1 when the total is unknown. With 0 bytes done it returns 100 only for a zero
		/// total in a running state (2 or 4). Otherwise the percentage is truncated: 3,000 of 8,000
		/// gives 37.
		/// </summary>
		private int GetProgressPercent()
		{
			long bytesDone = progressOffset + progressCurrent;
			int val;
			if (progressTotal == -1)
				val = -1;
			else if (bytesDone == 0)
			{
				if (progressTotal == 0 && (progressState == 2 || progressState == 4))
					val = 100;
				else
					val = 0;
			}
			else if (bytesDone == progressTotal)
				val = 100;
			else
				val = (int)((double)bytesDone / (double)progressTotal * 100);
			return val;
		}

		/// <summary>
		/// A negative p_1 keeps the -1 total that EndProgress set. With ProgressAbsolute false,
		/// StartByte 1000 and p_1 5000 give offset 0 and total 4000; with it true they give offset
		/// 1000 and total 5000.
		/// </summary>
		protected internal void BeginProgress(long p_1)
		{
			EndProgress();
			progressOffset = (ProgressAbsolute ? StartByte : 0);
			progressCurrent = 0;
			if (p_1 >= 0)
			{
				progressTotal = p_1;
				if (!ProgressAbsolute)
					progressTotal -= StartByte;
			}
			progressState = 3;
		}

		/// <summary>
		/// Only the outermost call initializes the fields; inner calls just raise the nesting
		/// count, which EndProgress lowers.
		/// </summary>
		protected internal void BeginChunkProgress(long count)
		{
			if (progressNesting == 0)
			{
				EndProgress();
				progressNesting++;
				progressOffset = (ProgressAbsolute ? StartByte : 0);
				progressCurrent = 0;
				progressTotal = count;
				if (!ProgressAbsolute)
					progressTotal -= StartByte;
				progressState = 1;
			}
			else
				progressNesting++;
		}

		/// <summary>
		/// lastProgress starts at -1, so with ProgressStep 1 the first 0% is reported (0 − (−1) =
		/// 1), but with ProgressStep 5 it is skipped until the value reaches 4.
		/// </summary>
		private void ReportProgress(int id)
		{
			int val = GetProgressPercent();
	        if (val != -1 && val != 100 && (val - lastProgress < ProgressStep))
	            return;
			lastProgress = val;
			RaiseProgress(id, progressOffset + progressCurrent, progressTotal, lastProgress);
		}

		protected internal void EndProgress()
		{
			ResetProgress(false);
		}

		/// <summary>
		/// f forces a full reset whatever the nesting; otherwise only the last level resets.
		/// </summary>
		private void ResetProgress(bool f)
		{
			progressNesting--;
			if (f || progressNesting <= 0)
			{
				progressNesting = 0;
				progressState = 0;
				progressOffset = progressCurrent = progressTotal = -1;
				lastProgress = -1;
			}
		}

		/// <summary>
		/// States 1 and 2 accept only id 0, and states 3 and 4 accept only id 1. count -1 comes
		/// from OnStatusChanged, -2 from OnStatusCode, and other values are byte positions from
		/// OnBytesReceived.
		/// </summary>
		private void UpdateProgress(int id, long count)
		{
			if (progressState == 0 ||
				(progressState <= 2 && id != 0) ||
				(progressState >= 3 && id != 1))
				return;

			switch (progressState)
			{
				// The first event of an upload reports the starting percentage, then the state
				// moves to 2 even if the listener throws.
				case 1:
					try
					{
						ReportProgress(id);
					}
					finally
					{
						progressState = 2;
					}
					break;
				case 2:
					if (count == -1) break;
					// A -2 that arrives before the total is reached moves the current count into
					// the offset, so the next segment counts from zero on top of it.
					if (count == -2)
					{
						if (progressOffset + progressCurrent == progressTotal)
							count = 0;
						else
						{
							progressOffset += progressCurrent;
							progressCurrent = 0;
							break;
						}
					}
					else
					{
						// Positions past the total are clamped: offset 0, total 1000 and count
						// 1200 give current 1000, which is 100%.
						if (progressOffset + count > progressTotal)
							count = progressTotal - progressOffset;
					}
					if (count >= 0)
						progressCurrent = count;
					try
					{
						ReportProgress(id);
					}
					finally
					{
						if (progressOffset + progressCurrent == progressTotal)
							ResetProgress(true);
					}
					break;
				case 3:
					// An unknown download total is taken from baf[1].e, plus StartByte when
					// ProgressAbsolute is true, unless base.i() and base.p() both return 2, in
					// which case it stays -1.
					if (progressTotal < 0)
					{
						if (base.i() == 2 && base.p() == 2)
							progressTotal = -1;
						else
						{
							progressTotal = baf[1].e;
							if (ProgressAbsolute)
								progressTotal += StartByte;
						}
					}
					try
					{
						ReportProgress(id);
					}
					finally
					{
						progressState = 4;
					}
					break;
				case 4:
					if (count == -2)
					{
						if (progressOffset + progressCurrent == progressTotal)
							count = 0;
						else if (progressTotal == -1)
						{
							ResetProgress(true);
							break;
						}
					}
					if (count >= 0)
						progressCurrent = count;
					try
					{
						ReportProgress(id);
					}
					finally
					{
						// Reaching the total clears all progress state, so later events are
						// ignored until a new run begins.
						if (progressOffset + progressCurrent == progressTotal)
							ResetProgress(true);
					}
					break;
				default:
					break;
			}
		}

		protected internal void SendFile(String h, int p, String path)
		{
			SendFileWithFlag(h, p, path, true);
		}

		protected internal void SendFileWithFlag(String h, int p, String path, bool chkfn)
		{
			// The path is converted with CharsetSettings.k, and -1 is passed as the length.
			SendData(h, p, CharsetSettings.k(path), -1, chkfn);
		}
		#endregion

		/// <summary>
		/// The listener is taken from obj only when obj implements ITransferListener; otherwise
		/// events are not forwarded.
		/// </summary>
		public TransferBase(object obj, object context) : base(obj, context)
		{
			bool set = (obj is ITransferListener);
			if (set)
				listener = (ITransferListener)obj;
			InitializeDefaults();
		}

		#region " Request state "
		protected internal virtual void ClearRequestState()
		{
			RequestHeaders.Clear();
			AdditionalHeaders.Clear();
			AQ("");
			p("");
			// The current stream is fetched before it is detached, so FinishDecryption can still
			// complete a DecryptingStream afterwards.
			ContentType ios = n();
			n((ContentType)null);
			M(null);
			FinishDecryption(ios);
		}

		/// <summary>
		/// The response bytes are decoded with CharsetSettings, after skipping a leading Utf8Bom
		/// when present.
		/// </summary>
		protected internal void ReadResponseBody(DebugWriter str)
		{
			byte[] resp = qC();
            if (ByteBuilder.g(resp, Utf8Bom))
				str.t(CharsetSettings.a(resp, Utf8Bom.Length, resp.Length - Utf8Bom.Length));
            else
                str.t(CharsetSettings.h(resp));
		}

		protected internal virtual void OnRequestCompleted()
		{
		}

		protected internal void WriteRequestBytes(ByteBuilder2 p)
		{
			p.SetBytes(qC());
		}
		#endregion

		#region " Handle transfer "
        /// <summary>
        /// Actions 7 and 8 are sent as action 5 with an iF verb override, and the finally block
        /// clears the override. On failure, a non-empty body whose error code is not 301 or 201
        /// goes to OnResponseError and the method continues; otherwise HEAD calls
        /// OnRequestCompleted and the exception is rethrown.
        /// </summary>
        protected internal void PerformRequest(int tmpAct, bool incResponse)
		{
			CodecException e = null;
			try
			{
				if (tmpAct == 7) // Patch
        		    iF("PATCH");
				else if (tmpAct == 8) // Move
				    iF("MOVE");
			    @or((tmpAct == 7 || tmpAct == 8) ? 5 : tmpAct);
			}
			catch (CodecException e_)
			{
				e = e_;
			}
			finally
			{
			    iF("");
			}

			DebugWriter str = new DebugWriter();
            if (e != null)
            {
				ReadResponseBody(str);
				if (str.B() > 0 && e.R() != 301 && e.R() != 201)
				{
				    OnResponseError(str);
				}
	            else
	            {
	                if (tmpAct == 3) // HEAD
						OnRequestCompleted();
	                throw e;
	            }
			}

			if (incResponse)
			{
				ReadResponseBody(str);
				OnResponseReceived(str);
			}
		}

		private void AppendRawRequest(DebugWriter raw)
		{
			if (!jl())
				throw new CodecException(602, "You must set TransferredRequest to ON first.");
			// tormenex, when present, comes before the bcm text.
			raw.a((tormenex != null ? AsciiBytes.ue(tormenex) : "") + AsciiBytes.ue(bcm.C()));
		}

		private void AppendRawResponse(DebugWriter raw)
		{
			if (!jl())
				throw new CodecException(602, "You must set TransferredRequest to ON first.");
			// The qv() and qD() texts and the body are joined with CRLF.
			raw.a(qv() + "\r\n" +
				qD() + "\r\n" +
				AsciiBytes.uR(qC()));
		}

		/// <summary>
		/// Returns the value of the first header for which rh.B(n) is true, or "" when none
		/// matches.
		/// </summary>
		protected internal String FindHeaderValue(String n)
		{
			LinkCollection resps = qx();
			for (int i = 0; i < resps.u(); ++i)
			{
				HeaderEntry rh = (HeaderEntry)resps.M(i);
				if (rh.B(n)) {
					return rh.L();
				}
			}
			return "";
		}

        /// <summary>
        /// Does nothing unless jl() is true. The banner lines are added only when LogRequests is
        /// set, and any exception is swallowed so logging cannot fail a transfer.
        /// </summary>
        protected internal void LogRequestResponse()
		{
			if (!jl()) {
				return;
			}

			try
			{
				if (LogRequests)
					RawRequest.a("*********BEGIN REQUEST*********\r\n");
				AppendRawRequest(RawRequest);
				if (LogRequests)
					RawRequest.a("\r\n*********END REQUEST*********\r\n");

				if (LogRequests)
					RawResponse.a("*********BEGIN RESPONSE*********\r\n");
				AppendRawResponse(RawResponse);
				if (LogRequests)
					RawResponse.a("\r\n*********END RESPONSE*********\r\n");
			}
			catch (System.Exception) {}
		}

		protected internal void ResetBuffers()
		{
			RawRequest.p();
			RawResponse.p();
		}
		#endregion

		#region " Header handling "
		/// <summary>
		/// canRev is true, so request headers are always appended, and two headers with the same
		/// name can both be sent.
		/// </summary>
		protected internal void AddRequestHeader(String p, String s)
		{
			SetHeader(RequestHeaders, p, s, true);
		}

		protected internal void AddRequestHeaderIfNotEmpty(String p, String n)
		{
			if (n != null && q(n) > 0)
				AddRequestHeader(p, n);
		}

		protected internal void AddAdditionalHeader(String p, int n)
		{
            HeaderEntry2 h = new HeaderEntry2();
			h.C(p);
			h.g(n);
			StoreHeader(AdditionalHeaders, h, false);
		}

		protected internal void AddAdditionalHeaderText(String p, String s)
		{
			SetHeader(AdditionalHeaders, p, s, false);
		}

		protected internal void SetHeader(LinkCollection ga, String p, String s, bool canRev)
		{
			HeaderEntry2 h = new HeaderEntry2();
			h.C(p);
			h.k(s);
			StoreHeader(ga, h, canRev);
		}

		/// <summary>
		/// Entries with an empty h.g() are dropped. With canRev false an existing header of the
		/// same name has its value replaced instead of a second entry being added.
		/// </summary>
		private void StoreHeader(LinkCollection ga, HeaderEntry2 h, bool canRev)
		{
			if (q(h.g()) == 0) return;
			int i = canRev ? -1 : IndexOfHeader(ga, h.g());
			if (i >= 0)
			{
				((HeaderEntry2)ga.M(i)).k(h.B());
			}
			else
				ga.Add(h);
		}

		protected internal void AddHeaderIf(bool b, String p, int n)
		{
			if (b)
				AddAdditionalHeader(p, n);
		}

		protected internal void AddHeaderTextIf(bool b, String n, String s)
		{
			if (b)
				AddAdditionalHeaderText(n, s);
		}

		protected internal void AddHeaderValueIf(String n, String sf)
		{
			AddHeaderTextIf(sf != null && q(sf) > 0, n, sf);
		}

		protected internal bool HasHeader(LinkCollection ga, String p)
		{
			bool ret = (IndexOfHeader(ga, p) >= 0);
			return ret;
		}

		/// <summary>
		/// Returns the first index where F compares the name as equal to 0, or -1.
		/// </summary>
		protected internal int IndexOfHeader(LinkCollection ga, String p)
		{
			for (int i = 0; i < ga.u(); ++i)
			{
				HeaderEntry2 h = (HeaderEntry2)ga.M(i);
				if (F(p, h.g()) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		protected internal void ParseLines(String p, String v, StringList cList)
		{
			ParseLinesWithOptions(p, v, cList, true, false, false);
		}

		/// <summary>
		/// Empty input returns before cList is cleared, so the old contents stay. Otherwise each
		/// token split by v goes through s.v() when dec is set, empties are skipped unless
		/// allowSpaces, and repeats are skipped unless allowDupes.
		/// </summary>
		protected internal void ParseLinesWithOptions(String p, String v, StringList cList, bool dec, bool allowSpaces, bool allowDupes)
		{
			if (q(p) == 0)
				return;
			StringTokenizer st = new StringTokenizer(p, v, false);
			st.SetIncludeDelimiter(!allowSpaces);
			cList.Clear();
			DebugWriter s = new DebugWriter();
			while (st.HasMoreTokens())
			{
				s.t(st.NextToken());
				if (dec)
				{
					s.v();
					if (!allowSpaces && s.B() == 0)
						continue;
				}
				if (!allowDupes && cList.IndexOf(s.C()) >= 0)
					continue;
				cList.Add(s.C());
			}
		}
		#endregion " Header handling "

		#region " Exception "
		protected internal void RequireNonEmpty(String v, String m)
		{
			RequireValue(v, m, false);
		}

		/// <summary>
		/// cn chooses code 604 instead of 202 for a null or empty value.
		/// </summary>
		protected internal void RequireValue(String v, String m, bool cn)
		{
			if (v == null || q(v) == 0)
				throw new CodecException(cn ? 604 : 202, m);
		}
		#endregion

		#region " Event handling "
        /// <summary>
        /// The listener is told first; -2 then lets UpdateProgress close or advance the current
        /// segment.
        /// </summary>
        public override void OnStatusCode(int tmpID)
		{
			if (listener != null)
				listener.IH(tmpID);
            UpdateProgress(tmpID, -2);
		}

        public override void OnErrorMessage(int tmpID, String tmpDest)
		{
			if (listener != null)
				listener.Tl(tmpID, tmpDest);
		}

        /// <summary>
        /// Hook called once per uploaded chunk; setting abort[0] to true stops the upload with code
        /// 606.
        /// </summary>
        public virtual void OnProgressCheck(int bytesDone, int total, bool[] abort)
        {
        }

        public override void OnHeaderReceived(String sa, String sb)
        {
            if (listener != null)
                listener.Tr(sa, sb);
        }

        public override void OnDataEvent(int j, String s, String s2)
        {
            if (listener != null)
                listener.Aw(j, s, s2);
        }

        public void RaiseProgress(int id, long cur, long total, int progress)
        {
            if (listener != null)
                listener.D(id, cur, total, progress);
        }

        public override void OnStatusChanged(int tmpID)
		{
			if (listener != null)
				listener.IK(tmpID);
            UpdateProgress(tmpID, -1);
		}

        /// <summary>
        /// The position passed to progress is read from base.W() after the listener has seen the
        /// data.
        /// </summary>
        public override void OnBytesReceived(int _Op, long _Position, int _Count, byte[] _Data)
		{
			if (allowTransferEventOnly)
				qo();

			if (listener != null)
				listener.c(_Op, _Position, _Count, _Data);

			UpdateProgress(_Op, base.W());
		}
		#endregion
	}
}
