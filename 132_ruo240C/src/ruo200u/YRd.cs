/*
 * Runs one HTTP transfer through an abstract base class whose subclasses supply the request in hX
 * and the response handling in EC and Ew. Uploads come from a local file, an upload stream or
 * in-memory data, and K chooses where downloads go. When any of the password, IV or key is set,
 * data can be encrypted into a temp file or decrypted through a wrapper stream or a temp file.
 * Progress is tracked by a four-state machine that the base transfer events drive, and each event
 * is passed on to an optional Ybu owner. ResetState, which mm also calls, restores every default,
 * and lS must run after each request to detach streams and reset per-request state.
 */
namespace ruo200u {
	using System;
	using System.Management;
	
	internal abstract class YRd : WQa {
		
		protected internal YnQ Q = new YnQ();
		protected internal YnQ fow = new YnQ();
		protected internal YnQ fox = new YnQ();
		protected internal YnQ n = new YnQ();
		protected internal Ynz foz = new Ynz();
		protected internal bool fos;
		/// <summary>
		/// Read and written only through the AllowTransferEventOnly setting; when true, hz calls pJ
		/// before every transfer event.
		/// </summary>
		private bool allowTransferEventOnly;
		protected internal long fou;
		protected internal int fov;
		protected internal int foy;
		protected internal bool w;
		protected internal bool fpa;
		protected internal int I;
		protected internal long fpc;
		protected internal YnQ fpb = new YnQ();
		protected internal YnQ g = new YnQ();
		protected internal YnQ l = new YnQ();
		protected internal bool d;
		protected internal YnQ fpd = new YnQ();
		protected internal bool m;
		protected internal bool fpi;
		protected internal WOF fpf = null;
		protected internal WOF U = null;
		protected internal WQz fpg = new WQz();
		protected internal WQz fph = new WQz();
		protected internal YnQ fpm = new YnQ();
		/// <summary>
		/// Upload fragment bookkeeping: u sets both counters, ReadFragment advances through the
		/// data and Ud reports them, and both are zeroed when the upload ends.
		/// </summary>
		private int fragmentCount;
		private int fragmentIndex;
		private bool interrupted;
		protected internal bool fpl;
		private Ybu events = null;
		/// <summary>
		/// Progress state: 0 is idle, HW sets 1 and 2 follows it for direction 0, and Hj sets 3 and
		/// 4 follows it for direction 1.
		/// </summary>
		private int progressState;
		/// <summary>
		/// Bytes already counted before the current step; in absolute mode it starts at the
		/// StartByte offset fpc.
		/// </summary>
		private long progressBase;
		private int lastPercent;
		private long progressCurrent;
		/// <summary>
		/// Nesting depth of HW calls; ResetProgress resets the progress state only when the depth
		/// drops to zero or below, or when forced.
		/// </summary>
		private int progressDepth;
		private long progressTotal;
		
		public YRd(object owner, object context) : 
				base(owner, context) {
			// Events are forwarded only when the owner is a Ybu; otherwise events stays null and
			// every event forwarder does nothing.
			bool noEvents = !(owner is Ybu);
			if (!noEvents) {
				this.events = ((Ybu) (owner));
			}
			this.ResetState();
		}
		
		protected internal abstract void hX(string url, int action, byte[] body, int length, bool flag);
		
		protected internal abstract void EC(YnQ response);
		
		protected internal abstract void Ew(YnQ response);
		
		/// <summary>
		/// Restores all defaults, shared by the constructor and mm: encryption algorithm 0,
		/// fragment size 10485760 bytes, progress step 1, absolute progress on, overwrite off. It
		/// also clears every header list, buffer and log and sets UTF-8 through edd.
		/// </summary>
		private void ResetState() {
			this.fos = true;
			this.fpi = false;
			this.fpf = null;
			this.fou = 0L;
			this.fov = 0;
			this.fragmentCount = 0;
			this.fragmentIndex = 0;
			this.foy = 10485760;
			this.interrupted = false;
			this.w = false;
			this.fpa = true;
			this.progressDepth = 0;
			this.I = 1;
			this.fpl = false;
			this.fpc = 0L;
			this.U = null;
			this.d = true;
			this.m = false;
			// lK resets progress tracking, and lM clears the raw request and response logs in g
			// and l.
			this.lK();
			this.lM();
			this.KK(1048576);
			this.Q.F();
			this.fow.F();
			this.fox.F();
			this.n.F();
			this.foz.L();
			this.fpg.Clear();
			this.fph.Clear();
			this.fpb.F();
			this.fpm.F();
			this.fpd.F();
			base.e("AlwaysFireStartTransfer=True");
			this.allowTransferEventOnly = false;
			edd.T("utf-8");
			edd.j("utf-8");
		}
		
		/// <summary>
		/// Accepts algorithm indices 0 to 12 inclusive, the same range that x() maps to a
		/// decryptor; 13 or -1 throw 202.
		/// </summary>
		public void M(int algorithm) {
			bool valid = ((algorithm >= 0) 
						&& !(algorithm>12));
			if (!valid) {
				throw new YKM(202, "Invalid encryption algorithm.");
			}
			this.fov = algorithm;
		}
		
		public string p() {
			string iv = this.fow.K();
			return iv;
		}
		
		public void H(string iv) {
			this.fow.i(iv);
		}
		
		public string K() {
			string key = this.fox.K();
			return key;
		}
		
		public void e(string key) {
			this.fox.i(key);
		}
		
		public int F() {
			int size = this.foy;
			return size;
		}
		
		/// <summary>
		/// The upper bound equals int.MaxValue, so in practice only values below 1 are rejected.
		/// </summary>
		public void j(int size) {
			bool valid = ((size >= 1) 
						&& !(size>2147483647));
			if (!valid) {
				throw new YKM(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			}
			this.foy = size;
		}
		
		public string N() {
			string fileName = this.M();
			return fileName;
		}
		
		/// <summary>
		/// A local file excludes the upload and download streams: a non-empty name detaches both,
		/// and R and L clear the file name when given a stream.
		/// </summary>
		public void W(string fileName) {
			this.foz.v(fileName);
			bool empty = (this.foz.M() == 0);
			if (!empty) {
				this.R(null);
				this.L(null);
			}
		}
		
		public string M() {
			string fileName = this.foz.D();
			return fileName;
		}
		
		protected internal virtual void q(Ynz file) {
		}
		
		public bool e() {
			bool overwrite = this.w;
			return overwrite;
		}
		
		public void G(bool overwrite) {
			this.w = overwrite;
		}
		
		public int i() {
			int step = this.I;
			return step;
		}
		
		/// <summary>
		/// Percentage step between progress events; FireProgress skips an event when the percentage
		/// has grown by less than this. A value of 0 lets every event through.
		/// </summary>
		public void i(int step) {
			bool valid = ((step >= 0) 
						&& !(step>99));
			if (!valid) {
				throw new YKM(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			}
			this.I = step;
		}
		
		public override void mm() {
			base.mm();
			this.PD(0L);
			this.ResetState();
		}
		
		/// <summary>
		/// Handles named settings: when setting.e() is true it returns the current value as text,
		/// otherwise it stores the value parsed from the setting. Write-only cases return "" and
		/// unknown names go to the base class.
		/// </summary>
		protected internal override string Js(YKC setting) {
			if (setting.F("AccumulatePages")) {
				if (setting.e()) {
					return (this.fos ? "True" : "False");
				}
				this.fos = setting.b();
			}
			else if (setting.F("AllowTransferEventOnly")) {
				if (setting.e()) {
					return (this.allowTransferEventOnly ? "True" : "False");
				}
				this.allowTransferEventOnly = setting.b();
			}
			else if (setting.F("DownloadTempFile")) {
				if (setting.e()) {
					return this.Q.K();
				}
				this.Q.i(setting.K());
			}
			else if (setting.F("EncryptionIV")) {
				if (setting.e()) {
					return this.p();
				}
				this.H(setting.K());
			}
			else if (setting.F("EncryptionKey")) {
				if (setting.e()) {
					return this.K();
				}
				this.e(setting.K());
			}
			else if (setting.F("FragmentSize")) {
				if (setting.e()) {
					return (""+this.F());
				}
				this.j(setting.u());
			}
			else if (setting.F("Interrupt")) {
				// Interrupt only acts on the read branch, where it calls the base mn.
				if (setting.e()) {
					base.mn();
				}
			}
			else if (setting.F("ProgressAbsolute")) {
				if (setting.e()) {
					return (this.fpa ? "True" : "False");
				}
				this.fpa = setting.b();
			}
			else if (setting.F("ProgressStep")) {
				if (setting.e()) {
					return (""+this.i());
				}
				this.i(setting.u());
			}
			else if (setting.F("RawRequest") || setting.F("FullRequest")) {
				// Raw request and response text exist only when lx() is on; this throws 602 for
				// both reads and writes.
				if (!this.lx()) {
					throw new YKM(602, "You must set TransferredRequest to On first.");
				}
				if (setting.e()) {
					return this.g.K();
				}
			}
			else if (setting.F("RawResponse") || setting.F("FullResponse")) {
				if (!this.lx()) {
					throw new YKM(602, "You must set TransferredRequest to On first.");
				}
				if (setting.e()) {
					return this.l.K();
				}
			}
			else if (setting.F("TempPath")) {
				if (setting.e()) {
					return this.fpd.K();
				}
				this.fpd.i(setting.K());
			}
			else if (setting.F("TransferredDataLimit")) {
				if (setting.e()) {
					return ""+this.fou;
				}
				this.fou = setting.v();
			}
			else if (setting.F("UsePlatformHash")) {
				if (setting.e()) {
					return (this.d ? "True" : "False");
				}
				this.d = setting.b();
			}
			else {
				return base.Js(setting);
			}
			return "";
		}
		
		public override void mn() {
			this.interrupted = true;
			base.mn();
		}
		
		public void R(WOF stream) {
			this.fpf = stream;
			bool none = (this.fpf == null);
			if (!none) {
				this.foz.L();
			}
		}
		
		public void L(WOF stream) {
			this.U = stream;
			bool none = (this.U == null);
			if (!none) {
				this.foz.L();
			}
		}
		
		/// <summary>
		/// Maps action codes to HTTP method names; code 4 and any value outside 1 to 8 throw 202.
		/// </summary>
		protected internal void x(int action, YnQ method) {
			switch (action) {
				case 1: 
					method.i("GET");
					break;
				case 2: 
					method.i("POST");
					break;
				case 3: 
					method.i("HEAD");
					break;
				case 5: 
					method.i("PUT");
					break;
				case 6: 
					method.i("DELETE");
					break;
				case 7: 
					method.i("PATCH");
					break;
				case 8: 
					method.i("MOVE");
					break;
				default: 
					throw new YKM(202, "Invalid HTTP action.");
			}
		}
		
		/// <summary>
		/// Seeks the upload stream to an absolute position. It does nothing when there is no stream
		/// or the position is negative, which lets callers pass G()'s -1 straight back.
		/// </summary>
		protected internal void b(long position) {
			bool canSeek = ((this.U != null) 
						&& !(position<0L));
			if (!canSeek) {
				return;
			}
			try {
				this.U.M.Seek(position, System.IO.SeekOrigin.Begin);
			}
			catch (System.IO.IOException ex) {
				throw new YKM(612, YKM.K(ex));
			}
		}
		
		/// <summary>
		/// Returns -1 when there is no upload stream, so b can skip restoring. A stream that cannot
		/// seek (gC false) throws 612 rather than returning its position.
		/// </summary>
		protected internal long G() {
			long position;
			bool hasStream = (this.U != null);
			if (!hasStream) {
				position = -1L;
			}
			else {
				hasStream = this.U.gC();
				if (!hasStream) {
					throw new YKM(612, "Upload stream must support seeking.");
				}
				position = this.U.M.Position;
			}
			return position;
		}
		
		/// <summary>
		/// true applies TransferredDataLimit (fou) through PD, false sets it back to 0.
		/// </summary>
		protected internal void x(bool limited) {
			this.PD((limited ? this.fou : 0L));
		}
		
		/// <summary>
		/// Encryption is considered on when any one of the password (n), IV (fow) or key (fox) is
		/// non-empty.
		/// </summary>
		protected internal bool D() {
			bool encrypted = (((this.n.W()>0) 
						|| (this.fow.W()>0)) 
						|| (this.fox.W()>0));
			return encrypted;
		}
		
		/// <summary>
		/// Encrypts into tempFile, taking input from the stream, else non-empty data, else the
		/// local file. Decrypts from tempFile into the local file when one is set, else into data.
		/// </summary>
		protected internal void M(string tempFile, bool encrypt, YnO data, WOF stream) {
			// At least data or a local file name is required, even when a stream is given.
			bool hasSource = ((data != null) 
						|| (base.i(this.M())!=0));
			if (!hasSource) {
				throw new YKM(508, "Must provide either a file or data to encrypt/decrypt.");
			}
			YbE cipher = new YbE(null, base.r);
			if (encrypt) {
				cipher.O(true);
				cipher.e(tempFile);
				if (stream != null) {
					cipher.bV(this.vF());
					cipher.bA(stream);
				}
				else if (data != null && data.H() > 0L) {
					cipher.F(data.a());
				}
				else {
					cipher.i(this.M());
				}
			}
			else {
				cipher.i(tempFile);
				if (base.i(this.M()) > 0) {
					cipher.O(this.e());
					cipher.e(this.M());
				}
			}
			cipher.u(this.fov);
			// A password takes precedence; without one the IV and key text are decoded through i()
			// into raw bytes before being handed to the cipher.
			bool hasPassword = (this.n.W()>0);
			if (hasPassword) {
				cipher.bL(this.n.K());
			}
			else {
				YnQ iv = new YnQ();
				YnQ key = new YnQ();
				this.i(this.fow.u(), iv);
				this.i(this.fox.u(), key);
				cipher.N(iv.u());
				cipher.b(key.u());
			}
			if (encrypt) {
				cipher.lp();
			}
			else {
				cipher.lK();
				bool toData = (base.i(this.M()) == 0);
				if (toData) {
					data.p(cipher.M());
				}
			}
		}
		
		/// <summary>
		/// Finalizes a Yuu wrapper stream that zP has just detached, wrapping any failure in 2801;
		/// plain streams, and Yuu streams when vF() is true, are left alone.
		/// </summary>
		private void FinishDecryption(WOF stream) {
			bool skip = ((stream == null) 
						|| !(stream is Yuu) 
						|| this.vF());
			if (!skip) {
				try {
					stream.gk();
				}
				catch (System.Exception ex) {
					throw new YKM(ex, 2801, "Error during decryption.");
				}
			}
		}
		
		/// <summary>
		/// Builds a CBC, PKCS7 decryptor for the algorithm index in fov, 0 to 12, with key and IV
		/// from L. Any index outside that range throws 2801, and index 12 also maps a
		/// CryptographicException to 2801.
		/// </summary>
		protected internal WnM x() {
			YnQ key = new YnQ();
			YnQ iv = new YnQ();
			this.L(key, iv);
			WnM decryptor;
			bool matches = (this.fov == 0);
			if (matches) {
				decryptor = new Wnj(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
			}
			else {
				matches = (this.fov == 1);
				if (matches) {
					decryptor = new WSu(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
				}
				else {
					matches = (this.fov == 2);
					if (matches) {
						decryptor = new WSE(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
					}
					else {
						matches = (this.fov == 3);
						if (matches) {
							decryptor = new WSg(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
						}
						else {
							matches = (this.fov == 4);
							if (matches) {
								decryptor = new WdX(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
							}
							else {
								matches = (this.fov == 5);
								if (matches) {
									decryptor = new Wlu(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
								}
								else {
									matches = (this.fov == 6);
									if (matches) {
										decryptor = new WlE(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
									}
									else {
										matches = (this.fov == 7);
										if (matches) {
											decryptor = new WjK(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
										}
										else {
											matches = (this.fov == 8);
											if (matches) {
												decryptor = new WMC(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
											}
											else {
												matches = (this.fov == 9);
												if (matches) {
													decryptor = new WMj(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
												}
												else {
													matches = (this.fov == 10);
													if (matches) {
														decryptor = new WlH(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, Wlv.T, 128);
													}
													else {
														matches = (this.fov == 11);
														if (matches) {
															decryptor = new WSH(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0L);
														}
														else {
															matches = (this.fov == 12);
															if (!matches) {
																throw new YKM(2801, "Error when creating decryptor.");
															}
															try {
																decryptor = new Wll(key.u(), iv.u(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0UL, 20, 1);
															}
															catch (System.Security.Cryptography.CryptographicException ex) {
																throw new YKM(2801, YKM.K(ex));
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return decryptor;
		}
		
		/// <summary>
		/// Uses the decoded key and IV only when both are non-empty; otherwise both are derived
		/// from the password. For example, setting only the key still leads to derivation.
		/// </summary>
		protected internal void L(YnQ key, YnQ iv) {
			Wda generator = new Wda();
			byte[] keyBytes = null;
			byte[] ivBytes = null;
			bool derive = ((this.fox.W()<=0) 
						|| !(this.fow.W()>0));
			if (!derive) {
				this.i(this.fox.u(), key);
				this.i(this.fow.u(), iv);
			}
			else {
				YbE cipher = new YbE(null, base.r);
				cipher.u(this.fov);
				// The key length is the cipher's bit size divided by 8, so a 256-bit algorithm
				// gives a 32-byte key, and the IV length comes from cipher.bw.
				keyBytes = new byte[cipher.F() / 8];
				ivBytes = new byte[cipher.bw(cipher.K())];
				generator.N(this.n.K());
				try {
					generator.hE(10, keyBytes, ivBytes, false);
					key.b(keyBytes);
					iv.b(ivBytes);
				}
				catch (System.Exception) {
					throw new YKM(2801, "Error when generating Key and IV.");
				}
			}
		}
		
		/// <summary>
		/// Decodes text bytes with YKb set to mode 8; on a YKM failure it first writes WQt.ecv to
		/// output and then still appends decoder.Y().
		/// </summary>
		protected internal void i(byte[] input, YnQ output) {
			YKb decoder = new YKb(null, base.r);
			decoder.L(false);
			decoder.q(input);
			decoder.W(8);
			try {
				decoder.F();
			}
			catch (YKM) {
				output.b(WQt.ecv);
			}
			output.b(decoder.Y());
		}
		
		/// <summary>
		/// When egy[1].ept is zero, opens the local file with YXE and calls q(), mapping an
		/// IOException to 611; any other value returns at once.
		/// </summary>
		protected internal void R() {
			bool hasLength = (this.egy[1].ept == 0L);
			if (!hasLength) {
				return;
			}
			try {
				YXE file = new YXE(this.M());
				file.q();
			}
			catch (System.IO.IOException ex) {
				throw new YKM(611, YKM.K(ex));
			}
		}
		
		/// <summary>
		/// Best-effort: empty or null paths are skipped and any exception from YXE.e is swallowed.
		/// </summary>
		protected internal void a(string path) {
			bool empty = ((path == null) 
						|| (path.Length==0));
			if (!empty) {
				try {
					YXE file = new YXE(path);
					file.e();
				}
				catch (System.Exception) {
				}
			}
		}
		
		/// <summary>
		/// Writes into tempFile a name obtained from YXE.K on TempPath (fpd); K uses this when no
		/// DownloadTempFile was given.
		/// </summary>
		protected internal void D(YnQ tempFile) {
			YXE file = YXE.K(this.fpd.K());
			string name = file.i();
			tempFile.i(name);
		}
		
		protected internal long v(string path) {
			long length;
			bool hasPath = (base.i(path)>0);
			if (hasPath) {
				YXE file = new YXE(path);
				length = file.j();
			}
			else {
				length = 0L;
			}
			return length;
		}
		
		/// <summary>
		/// Bytes left to upload, checked in order: the upload stream (length minus position), then
		/// the local file size, then the data length. A stream at 300 of 1000 gives 700.
		/// </summary>
		protected internal long Y(YnO data) {
			long length;
			if (this.U != null) {
				length = this.U.M.Length - this.U.M.Position;
			}
			else if (this.foz.M() != 0) {
				YXE file = new YXE(this.M());
				length = file.j();
			}
			else if (data.H() != 0) {
				length = data.H();
			}
			else {
				length = 0L;
			}
			return length;
		}
		
		protected internal void W() {
			bool hasFile = (this.foz.M()>0);
			if (!hasFile) {
				return;
			}
			YXE file = new YXE(this.M());
			bool readable = file.H();
			if (!readable) {
				throw new YKM(611, "Cannot open file \"" + (this.M() + "\" for reading."));
			}
		}
		
		/// <summary>
		/// Throws 608 when the local file exists, unless overwrite is on, or a resume is in
		/// progress (fpc non-zero), or fpl is off and a Range other than "0-" is set.
		/// </summary>
		protected internal void O() {
			bool exists;
			bool hasFile = (this.foz.M()>0);
			if (!hasFile) {
				return;
			}
			YXE file = new YXE(this.M());
			exists = file.H();
			bool allowed = (this.w 
						|| !exists 
						|| (this.fpc != 0L 
							|| (!this.fpl 
								&& this.fpb.W() != 0 
								&& !this.fpb.q("0-"))));
			if (allowed) {
				return;
			}
			throw new YKM(608, "LocalFile exists and Overwrite is set to False.");
		}
		
		/// <summary>
		/// Builds the Range header value into range, leaving it empty when there is no StartByte
		/// (fpc) and no Range (fpb). With only a Range it becomes "bytes=" plus the Range as given.
		/// </summary>
		protected internal void HM(YnQ range) {
			range.F();
			bool rangeOnly = ((this.fpc <= 0L) 
						&& (this.fpb.W() > 0));
			if (rangeOnly) {
				range.i("bytes=");
				range.T(this.fpb.K());
				return;
			}
			if (this.fpc <= 0L) {
				return;
			}
			// With a StartByte, fpc is added to the Range's start. For fpc 100 and Range "200-500"
			// the start becomes 300, the end stays 500, and the header is "bytes=300-500".
			long start = this.fpc;
			long end = -1L;
			if (this.fpb.W() > 0) {
				int dash = this.fpb.YT('-');
				// A dash at index 0 or missing means the Range has no start number, which throws
				// 202.
				if (dash <= 0) {
					throw new YKM(202, "The Range property's value is not formatted correctly.");
				}
				range.Yw(this.fpb);
				range.G(0, dash);
				start += range.v();
				if (this.fpb.W() > dash + 1) {
					range.i(this.fpb.Yj(dash + 1));
					end = range.v();
					// The shifted start must stay below the end, so fpc 400 with "200-500" gives
					// 600 ≥ 500 and throws 202.
					if (start >= end) {
						throw new YKM(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
					}
				}
			}
			range.i("bytes=");
			range.K(start);
			range.u('-');
			if (end > -1L) {
				range.K(end);
			}
		}
		
		/// <summary>
		/// On a resumed or ranged download it calls e(true) on the output, the DownloadTempFile
		/// when decrypting and the local file otherwise. The fresh case here matches the one in K.
		/// </summary>
		protected internal void HH(bool decrypt) {
			bool fresh = ((this.fpc<=0L) 
						&& ((this.fpl 
						|| (this.fpb.W()<=0)) 
						|| (this.fpb.q("0-"))));
			if (fresh) {
				return;
			}
			if (decrypt && this.D()) {
				if (this.fpf != null) {
					throw new YKM(609, "Resuming a download of an encrypted file to a stream is not supported.");
				}
				if (this.Q.W() > 0) {
					this.e(true);
				}
			}
			else if (this.foz.M() > 0) {
				this.e(true);
			}
		}
		
		protected internal void HP(bool decrypt) {
			this.T(decrypt, -1L);
		}
		
		protected internal void T(bool decrypt, long length) {
			this.K(decrypt, length, true);
		}
		
		/// <summary>
		/// Selects the download target. Encrypted downloads go either through a Yuu decrypting
		/// wrapper around the stream or to a temp file that j decrypts later; plain ones go to the
		/// stream or the local file.
		/// </summary>
		protected internal void K(bool decrypt, long length, bool startProgress) {
			// Overwrite is checked only for a local file, so a stream target never triggers 608.
			bool toLocalFile = ((this.fpf == null) 
						&& (this.foz.M() > 0));
			if (toLocalFile) {
				this.O();
			}
			this.x(true);
			if (decrypt && this.D()) {
				if (this.fpf != null) {
					base.b(new Yuu(this.fpf, this.x()));
				}
				else {
					if (this.Q.W() == 0) {
						bool fresh = (this.fpc <= 0L 
									&& ((this.fpl 
									|| (this.fpb.W()<=0)) 
									|| (this.fpb.q("0-"))));
						if (!fresh) {
							throw new YKM(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}
						// For a new download without DownloadTempFile, a temp name is generated
						// into Q; resuming requires a name that is already known, because the
						// partial encrypted data lives there.
						this.D(this.Q);
					}
					base.L(this.Q.K());
				}
			}
			else if (this.fpf != null) {
				base.b(this.fpf);
			}
			else if (this.foz.M() > 0) {
				base.L(this.N());
			}
			if (startProgress) {
				this.Hj(length);
			}
		}
		
		/// <summary>
		/// Cleanup after each request: resets progress, calls e(false), removes the data limit,
		/// then detaches streams through zP.
		/// </summary>
		protected internal void lS() {
			this.lK();
			this.e(false);
			this.x(false);
			this.zP();
		}
		
		/// <summary>
		/// Finishes a download. When no stream or temp file took the body, it goes into data, or
		/// into R when a local file is set. A decrypt temp file is then decrypted into the local
		/// file or data, passed to a() and forgotten.
		/// </summary>
		protected internal void j(YnO data, bool decrypt) {
			bool skip = ((decrypt 
						&& this.D() 
						&& this.Q.W() != 0) 
						|| (this.fpf != null));
			if (!skip) {
				bool toData = (this.foz.M() == 0);
				if (toData) {
					this.HR(data);
				}
				else {
					this.R();
				}
			}
			bool decryptTemp = (decrypt 
						&& this.D() 
						&& (this.Q.W()>0));
			if (decryptTemp) {
				this.M(this.Q.K(), false, data, null);
				this.a(this.Q.K());
				this.Q.F();
			}
		}
		
		/// <summary>
		/// Picks the upload source by precedence (explicit path, then upload stream, then local
		/// file) and returns true only when none exists.
		/// </summary>
		protected internal bool He(string path) {
			if (base.i(path) > 0) {
				this.F(path);
			}
			else if (this.U != null) {
				base.L(this.U);
			}
			else if (this.foz.M() > 0) {
				this.F(this.M());
			}
			else {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Fills buffer with the next min(foy, total - fpc) bytes. For total 25000000 and foy
		/// 10485760 at fpc 20971520 that is 4028480 bytes. File and stream reads loop because wQ
		/// may return fewer bytes than asked.
		/// </summary>
		private void ReadFragment(WOF source, YnO data, bool fromFile, long total, YnO buffer) {
			int size = ((int)(((total - this.fpc)>this.foy) ? this.foy : (total - this.fpc)));
			bool fromData = ((this.U == null) 
						&& !(fromFile));
			if (!fromData) {
				buffer.G(size);
				int remaining = size;
				while (remaining>0) {
					try {
						remaining = (remaining - source.wQ(buffer.Y(), (size - remaining), remaining));
					}
					catch (System.IO.IOException ex) {
						buffer.j();
						if (fromFile) {
							throw new YKM(611, ("Error when reading file: " + YKM.K(ex)));
						}
						throw new YKM(612, ("Error when reading stream: " + YKM.K(ex)));
					}
				}
			}
			else {
				// In-memory data is not copied by the read loop; the buffer is pointed at data
				// from offset fpc.
				buffer.W(data.M((int)this.fpc), size);
			}
		}
		
		/// <summary>
		/// Uploads total bytes in fragments of foy bytes, starting at StartByte (fpc). yg sends
		/// each fragment and must advance fpc, because the loop runs until fpc reaches total.
		/// </summary>
		protected internal void u(long total, YnO data, string path) {
			// A zero-length upload reports progress 0 and then 100 and returns, ignoring any error
			// from those event handlers.
			if (total == 0L) {
				try {
					this.F(0, 0L, 0L, 0);
				}
				catch (System.Exception) {
				}
				try {
					this.F(0, 0L, 0L, 100);
				}
				catch (System.Exception) {
				}
				return;
			}
			bool fromFile = false;
			YRY file = null;
			bool noFile = ((base.i(path)<=0) 
						&& ((this.U != null) 
						|| !(this.foz.M() > 0)));
			if (!noFile) {
				string fileName = (base.i(path) > 0) ? path : this.M();
				try {
					file = new YRY(fileName);
					if (this.fpc > 0L) {
						file.rI(this.fpc);
					}
				}
				catch (System.Exception) {
					if (file != null) {
						try {
							file.gs();
						}
						catch (System.IO.IOException) {
						}
					}
					throw new YKM(611, "Cannot open file \"" + fileName + "\" for reading.");
				}
				fromFile = true;
			}
			else if (this.U != null && this.fpc > 0L) {
				try {
					this.U.rI(this.fpc);
				}
				catch (System.Exception) {
					throw new YKM(612, "Could not seek upload stream to StartByte.");
				}
			}
			// The fragment count is total divided by foy, rounded up: 25000000 over 10485760 gives
			// 2 plus 1 for the remainder, 3. fragmentIndex starts at fpc / foy so a resumed upload
			// is numbered from its true position.
			this.fragmentCount = (int)(total / this.foy) + (total % this.foy == 0L ? 0 : 1);
			this.fragmentIndex = (int)(this.fpc / this.foy);
			if (this.fpc < total) {
				this.HW(total);
				try {
					try {
						YnO buffer = new YnO();
						while (this.fpc < total) {
							this.ReadFragment(!fromFile ? this.U : file, data, fromFile, total, buffer);
							this.yg(buffer, total);
							++(this.fragmentIndex);
							bool[] cancel = new bool[1];
							// After each fragment the Ud hook can set cancel[0], which throws 606;
							// the file is closed on any YKM and progress is reset in finally.
							this.Ud(this.fragmentIndex, this.fragmentCount, cancel);
							if (cancel[0]) {
								throw new YKM(606, "Upload was aborted by user.");
							}
						}
					}
					catch (YKM) {
						if (fromFile) {
							try {
								file.gs();
							}
							catch (System.IO.IOException) {
							}
						}
						throw;
					}
				}
				finally {
					this.lK();
				}
			}
			// Resets StartByte and the fragment counters so the next transfer starts from zero.
			// The upload stream is closed only when vF() is true, and an opened file always is.
			this.fpc = 0L;
			this.fragmentIndex = 0;
			this.fragmentCount = 0;
			if (this.U != null && this.vF()) {
				try {
					this.U.gs();
				}
				catch (System.Exception ex) {
					throw new YKM(612, ("Error when closing stream: " + YKM.K(ex)));
				}
			}
			if (fromFile) {
				try {
					file.gs();
				}
				catch (System.IO.IOException ex) {
					throw new YKM(611, ("Error when closing file: " + YKM.K(ex)));
				}
			}
		}
		
		/// <summary>
		/// Hook that sends one fragment; subclasses must advance fpc by the bytes sent or u never
		/// ends.
		/// </summary>
		protected internal virtual void yg(YnO buffer, long total) {
		}
		
		/// <summary>
		/// Percentage of progressBase + progressCurrent over progressTotal: -1 when the total is
		/// unknown, 100 when equal. For 250 of 1000 it is 25, truncated toward zero.
		/// </summary>
		private int ComputePercent() {
			long done = (this.progressBase + this.progressCurrent);
			int percent;
			bool known = !(this.progressTotal == -1L);
			if (!known) {
				percent = -1;
			}
			else {
				bool started = !(done == 0L);
				if (!started) {
					// With nothing done yet it is 100 only for a zero total while in state 2 or 4;
					// otherwise 0.
					bool empty = !(this.progressTotal == 0L) 
							|| !((this.progressState == 2) 
							|| (this.progressState == 4));
					if (!empty) {
						percent = 100;
					}
					else {
						percent = 0;
					}
				}
				else {
					bool finished = (done==this.progressTotal);
					if (finished) {
						percent = 100;
					}
					else {
						percent = ((int)((double)(done) / (double)(this.progressTotal) * 100.0));
					}
				}
			}
			return percent;
		}
		
		/// <summary>
		/// Starts direction-1 progress (state 3) without touching progressDepth. A negative length
		/// leaves the total at -1, so state 3 reads it later from egy[1].ept.
		/// </summary>
		protected internal void Hj(long length) {
			this.lK();
			this.progressBase = (this.fpa ? this.fpc : 0L);
			this.progressCurrent = 0L;
			bool known = (length>=0L);
			if (known) {
				this.progressTotal = length;
				if (!this.fpa) {
					this.progressTotal -= this.fpc;
				}
			}
			this.progressState = 3;
		}
		
		/// <summary>
		/// Starts direction-0 progress (state 1). A nested call only raises the depth so the outer
		/// tracking survives, and each HW is matched by a later lK.
		/// </summary>
		protected internal void HW(long total) {
			bool nested = (this.progressDepth != 0);
			if (nested) {
				++(this.progressDepth);
				return;
			}
			this.lK();
			++(this.progressDepth);
			this.progressBase = (this.fpa ? this.fpc : 0L);
			this.progressCurrent = 0L;
			this.progressTotal = total;
			if (!this.fpa) {
				this.progressTotal -= this.fpc;
			}
			this.progressState = 1;
		}
		
		/// <summary>
		/// Fires when the percentage is -1 or 100 or has risen by at least the step. With step 5,
		/// last 20 and now 24 it is skipped; lastPercent starts at -1 after a reset.
		/// </summary>
		private void FireProgress(int direction) {
			int percent = this.ComputePercent();
			bool skip = ((percent != -1) 
						&& (percent != 100) 
						&& ((percent - this.lastPercent) < this.I));
			if (!skip) {
				this.lastPercent = percent;
				this.F(direction, (this.progressBase + this.progressCurrent), this.progressTotal, this.lastPercent);
			}
		}
		
		protected internal void lK() {
			this.ResetProgress(false);
		}
		
		/// <summary>
		/// Each call lowers progressDepth by one. Values clear to -1, and state to 0, only when
		/// forced or when the depth reaches zero or below; the depth is then clamped back to 0.
		/// </summary>
		private void ResetProgress(bool force) {
			--(this.progressDepth);
			bool reset = ((force) 
						|| (this.progressDepth<=0));
			if (!reset) {
				return;
			}
			this.progressDepth = 0;
			this.progressState = 0;
			this.progressBase = (this.progressCurrent = (this.progressTotal = -1L));
			this.lastPercent = -1;
		}
		
		/// <summary>
		/// Direction 0 drives only states 1 and 2 and direction 1 drives only 3 and 4; other pairs
		/// are ignored. bytes is -1 from JE, -2 from Jz, and otherwise the base count from hz.
		/// </summary>
		private void UpdateProgress(int direction, long bytes) {
			bool active = ((this.progressState != 0) 
						&& ((this.progressState > 2) 
						|| (direction == 0)) 
						&& ((this.progressState < 3) 
						|| (direction == 1)));
			if (!active) {
				return;
			}
			switch (this.progressState) {
				case 1: 
					try {
						this.FireProgress(direction);
					}
					finally {
						this.progressState = 2;
					}
					break;
				case 2: 
					if (bytes == -1L) {
						break;
					}
					if (bytes == -2L) {
						// In state 2, -2 before completion folds the current count into the base,
						// so later counts for the next part start from zero.
						if ((this.progressBase + this.progressCurrent) != this.progressTotal) {
							this.progressBase += this.progressCurrent;
							this.progressCurrent = 0L;
							break;
						}
						bytes = 0L;
					}
					else if ((this.progressBase + bytes) > this.progressTotal) {
						bytes = (this.progressTotal - this.progressBase);
					}
					if (bytes >= 0L) {
						this.progressCurrent = bytes;
					}
					try {
						this.FireProgress(direction);
					}
					finally {
						if ((this.progressBase + this.progressCurrent) == this.progressTotal) {
							this.ResetProgress(true);
						}
					}
					break;
				case 3: 
					if (this.progressTotal < 0L) {
						// When base i() and G() both return 2 the total stays unknown (-1), so
						// percentages are -1.
						bool unknown = (base.i() == 2) 
								&& (base.G() == 2);
						if (unknown) {
							this.progressTotal = -1L;
						}
						else {
							this.progressTotal = this.egy[1].ept;
							if (this.fpa) {
								this.progressTotal += this.fpc;
							}
						}
					}
					try {
						this.FireProgress(direction);
					}
					finally {
						this.progressState = 4;
					}
					break;
				case 4: 
					if (bytes == -2L) {
						if ((this.progressBase + this.progressCurrent) == this.progressTotal) {
							bytes = 0L;
						}
						else if (this.progressTotal == -1L) {
							this.ResetProgress(true);
							break;
						}
					}
					if (bytes >= 0L) {
						this.progressCurrent = bytes;
					}
					try {
						this.FireProgress(direction);
					}
					finally {
						if ((this.progressBase + this.progressCurrent) == this.progressTotal) {
							this.ResetProgress(true);
						}
					}
					break;
			}
		}
		
		protected internal void F(string url, int action, string body) {
			this.L(url, action, body, true);
		}
		
		/// <summary>
		/// Encodes the body text with edd.D and sends it with length -1.
		/// </summary>
		protected internal void L(string url, int action, string body, bool flag) {
			this.hX(url, action, edd.D(body), -1, flag);
		}
		
		/// <summary>
		/// Clears both header lists and the base's names and streams, then finalizes the detached
		/// download stream. Detaching comes first so FinishDecryption runs on the captured
		/// reference.
		/// </summary>
		protected internal virtual void zP() {
			this.fpg.Clear();
			this.fph.Clear();
			base.L("");
			this.F("");
			WOF stream = base.p();
			base.b(null);
			base.L((WOF)null);
			this.FinishDecryption(stream);
		}
		
		/// <summary>
		/// Decodes the response body as text, skipping the three-byte prefix r when the body starts
		/// with it.
		/// </summary>
		protected internal void Hi(YnQ text) {
			byte[] body = this.ph();
			bool hasBom = Yup.F(body, YRd.r);
			if (hasBom) {
				text.i(edd.O(body, YRd.r.Length, (body.Length - YRd.r.Length)));
			}
			else {
				text.i(edd.p(body));
			}
		}
		
		protected internal virtual void lF() {
		}
		
		protected internal void HR(YnO data) {
			data.p(this.ph());
		}
		
		/// <summary>
		/// Sends the request. Actions 7 and 8 go out as action 5 with the method name overridden
		/// through eM, and the override is always cleared afterwards.
		/// </summary>
		protected internal void S(int action, bool readResponse) {
			YKM error = null;
			YnQ response;
			try {
				try {
					if (action == 7) {
						this.eM("PATCH");
						action = 5;
					}
					else if (action == 8) {
						this.eM("MOVE");
						action = 5;
					}
					this.Hb(action);
				}
				catch (YKM ex) {
					error = ex;
				}
			}
			finally {
				this.eM("");
			}
			response = new YnQ();
			if (error != null) {
				this.Hi(response);
				// A failure with a non-empty response body is passed to EC and not rethrown,
				// except for error 301. Otherwise lF runs for HEAD (3) and the error is rethrown.
				bool handled = ((response.W()>0) 
							&& !(error.W() == 301));
				if (handled) {
					this.EC(response);
				}
				else {
					if (action == 3) {
						this.lF();
					}
					throw error;
				}
			}
			if (readResponse) {
				this.Hi(response);
				this.Ew(response);
			}
		}
		
		private void AppendRawRequest(YnQ log) {
			bool enabled = this.lx();
			if (!enabled) {
				throw new YKM(602, "You must set TransferredRequest to ON first.");
			}
			log.T(((this.eip != null) ? YKd.HW(this.eip) : "") + YKd.HW(this.eiq.K()));
		}
		
		private void AppendRawResponse(YnQ log) {
			bool enabled = this.lx();
			if (!enabled) {
				throw new YKM(602, "You must set TransferredRequest to ON first.");
			}
			log.T((((this.pC() + "\r\n")
							+ this.px()) + "\r\n")
							+ YKd.Hq(this.ph()));
		}
		
		/// <summary>
		/// Returns the value of the first received header that matches name, or "" when none
		/// matches.
		/// </summary>
		protected internal string Hb(string name) {
			WQz headers = this.pV();
			for (int index = 0; index < headers.i(); ++index) {
				WaS header = ((WaS) (headers.c(index)));
				if (header.F(name)) {
					return header.u();
				}
			}
			return "";
		}
		
		/// <summary>
		/// Appends the latest request to g and response to l, with marker lines when fpi is set. It
		/// is skipped when lx() is off, and any error is swallowed.
		/// </summary>
		protected internal void lN() {
			bool enabled = this.lx();
			if (!enabled) {
				return;
			}
			try {
				if (this.fpi) {
					this.g.T(("*********BEGIN REQUEST*********\r\n"));
				}
				this.AppendRawRequest(this.g);
				if (this.fpi) {
					this.g.T(("\r\n*********END REQUEST*********\r\n"));
					this.l.T(("*********BEGIN RESPONSE*********\r\n"));
				}
				this.AppendRawResponse(this.l);
				if (this.fpi) {
					this.l.T(("\r\n*********END RESPONSE*********\r\n"));
				}
			}
			catch (System.Exception) {
			}
		}
		
		protected internal void lM() {
			this.g.F();
			this.l.F();
		}
		
		/// <summary>
		/// Adds to fpg with append=true, so repeated names produce repeated headers.
		/// </summary>
		protected internal void K(string name, string value) {
			this.D(this.fpg, name, value, true);
		}
		
		protected internal void N(string name, string value) {
			bool hasValue = ((value != null) 
						&& (base.i(value) > 0));
			if (hasValue) {
				this.K(name, value);
			}
		}
		
		protected internal void c(string name, int value) {
			YRQ header = new YRQ();
			header.H(name);
			header.R(value);
			this.SetHeader(this.fph, header, false);
		}
		
		protected internal void O(string name, string value) {
			this.D(this.fph, name, value, false);
		}
		
		protected internal void D(WQz list, string name, string value, bool append) {
			YRQ header = new YRQ();
			header.H(name);
			header.b(value);
			this.SetHeader(list, header, append);
		}
		
		/// <summary>
		/// Ignores headers with an empty name. Without append it replaces the value of the first
		/// header whose name v() finds, otherwise it adds a new entry.
		/// </summary>
		private void SetHeader(WQz list, YRQ header, bool append) {
			if (base.i(header.L()) == 0) {
				return;
			}
			int index = append ? -1 : this.v(list, header.L());
			if (index >= 0) {
				((YRQ) (list.c(index))).b(header.j());
			}
			else {
				list.Add(header);
			}
		}
		
		protected internal void Y(bool condition, string name, int value) {
			if (condition) {
				this.c(name, value);
			}
		}
		
		protected internal void R(bool condition, string name, string value) {
			if (condition) {
				this.O(name, value);
			}
		}
		
		protected internal void F(string name, string value) {
			bool hasValue = ((value != null) 
						&& (base.i(value) > 0));
			this.R(hasValue, name, value);
		}
		
		protected internal bool R(WQz list, string name) {
			bool found = this.v(list, name) >= 0;
			return found;
		}
		
		/// <summary>
		/// Index of the first header whose name Y compares equal (0) to name, or -1.
		/// </summary>
		protected internal int v(WQz list, string name) {
			for (int index = 0; index < list.i(); ++index) {
				YRQ header = ((YRQ) (list.c(index)));
				if (this.Y(name, header.L()) == 0) {
					return index;
				}
			}
			return -1;
		}
		
		protected internal void b(string text, string separators, Yna items) {
			this.q(text, separators, items, true, false, false);
		}
		
		/// <summary>
		/// Splits text into items, clearing items first only when text is non-empty, so an empty
		/// text leaves earlier items in place. With trimming on and keepEmpty off, blank items are
		/// dropped; duplicates are skipped unless allowed.
		/// </summary>
		protected internal void q(string text, string separators, Yna items, bool trim, bool keepEmpty, bool allowDuplicates) {
			if (base.i(text) == 0) {
				return;
			}
			YSu tokens = new YSu(text, separators, false);
			tokens.H(!keepEmpty);
			items.v();
			YnQ item = new YnQ();
			while (tokens.j()) {
				item.i(tokens.H());
				if (trim) {
					item.R();
					if (!keepEmpty && item.W() == 0) {
						continue;
					}
				}
				if (allowDuplicates || items.q(item.K()) < 0) {
					items.T(item.K());
				}
			}
		}
		
		protected internal void e(string value, string message) {
			this.i(value, message, false);
		}
		
		/// <summary>
		/// Throws 604 when missing is true and 202 otherwise, for a null or empty value.
		/// </summary>
		protected internal void i(string value, string message, bool missing) {
			bool present = ((value != null) 
						&& (base.i(value) != 0));
			if (!present) {
				throw new YKM((missing ? 604 : 202), message);
			}
		}
		
		/// <summary>
		/// The -2 passed here lets UpdateProgress mark a boundary or finish the current progress.
		/// </summary>
		public override void Jz(int direction) {
			if (this.events != null) {
				this.events.EU(direction);
			}
			this.UpdateProgress(direction, -2L);
		}
		
		public override void Pm(int code, string text) {
			if (this.events != null) {
				this.events.yz(code, text);
			}
		}
		
		/// <summary>
		/// Hook called after every uploaded fragment; setting cancel[0] to true aborts the upload
		/// with 606.
		/// </summary>
		public virtual void Ud(int index, int count, bool[] cancel) {
		}
		
		public override void yh(string field, string value) {
			if (this.events != null) {
				this.events.AI(field, value);
			}
		}
		
		public override void wm(int code, string text, string detail) {
			if (this.events != null) {
				this.events.UX(code, text, detail);
			}
		}
		
		public void F(int direction, long bytes, long total, int percent) {
			if (this.events != null) {
				this.events.Vn(direction, bytes, total, percent);
			}
		}
		
		public override void JE(int direction) {
			if (this.events != null) {
				this.events.Es(direction);
			}
			this.UpdateProgress(direction, -1L);
		}
		
		public override void hz(int direction, long bytes, int length, byte[] text) {
			if (this.allowTransferEventOnly) {
				this.pJ();
			}
			if (this.events != null) {
				this.events.VB(direction, bytes, length, text);
			}
			this.UpdateProgress(direction, base.K());
		}
		
		/// <summary>
		/// Byte prefix that Hi removes from the response body before decoding it as text.
		/// </summary>
		public static byte[] r = new byte[] {
			((byte)(239)),
			((byte)(187)),
			((byte)(191))};
	}
}
