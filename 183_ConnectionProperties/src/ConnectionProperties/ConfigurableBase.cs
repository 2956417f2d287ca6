using System;
using System.IO;
using System.Runtime;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Resources;
namespace ConnectionProperties {
	/// <summary>
	/// * Base class holding shared security, character set and error state.
	/// </summary>
	internal class ConfigurableBase : IDisposable {
		
		
		/// <summary>
		/// * Flag of Mono runtime presence.
		/// </summary>
		/// 
		protected static bool MonoRuntime;
		
		
		/// <summary>
		/// * The empty bytes array.
		/// </summary>
		/// 
		public static byte[] EmptyBytes = new byte[0];
		
		
		/// <summary>
		/// * The empty char array.
		/// </summary>
		/// 
		public static char[] EmptyChars = new char[0];
		
		
		/// <summary>
		/// * A byte array consisting of 13.
		/// </summary>
		/// 
		public static byte[] CarriageReturnBytes = new byte[1];
		
		
		/// <summary>
		/// * A byte array consisting of 10.
		/// </summary>
		/// 
		public static byte[] LineFeedBytes = new byte[1];
		
		
		/// <summary>
		/// * A byte array consisting of 13 and 10.
		/// </summary>
		/// 
		public static byte[] CrLfBytes = new byte[2];
		
		
		/// <summary>
		/// * A byte array consisting of 13, 10, 13 and 10.
		/// </summary>
		/// 
		public static byte[] DoubleCrLfBytes = new byte[4];
		
		
		/// <summary>
		/// * A string consisting of 13 and 10.
		/// </summary>
		/// 
		public static string NewLine;
		
		
		/// <summary>
		/// * The bytes of the string consisting of 13 and 10.
		/// </summary>
		/// 
		public static byte[] NewLineBytes;
		
		
		/// <summary>
		/// * File separator.
		/// </summary>
		/// 
		public static string BackslashText;
		
		
		/// <summary>
		/// * Flag to use platform security API.
		/// </summary>
		/// 
		public static bool UseManagedSecurity = true;
		
		
		/// <summary>
		/// * Which platform crypto method to use.
		/// </summary>
		/// 
		public static int UsePlatformCrypto = 0;
		
		
		/// <summary>
		/// * Flag to use FIPS compliant API.
		/// </summary>
		/// 
		public static bool UseFipsCompliant = false;
		
		
		/// <summary>
		/// * Whether 3DES algorithm is permitted for cryptographic
		/// operations. If true, it is allowed.  If not, 3DES will
		/// not be permitted, but other algorithms will be
		/// unaffected.
		/// </summary>
		/// 
		public static bool Allow3DesInFips = true;
		
		
		/// <summary>
		/// * Whether weak algorithms like DES, RC2, DESX etc are permitted to use.
		/// </summary>
		/// 
		protected internal static bool AllowWeakAlgorithms = true;
		
		
		protected internal static bool UseRawCharset = true;
		
		
		/// <summary>
		/// * RNG algorithm selector.
		/// </summary>
		/// 
		protected internal static int RngAlgorithm = 1;
		
		
		/// <summary>
		/// * Detects presence of the Mono runtime.
		/// </summary>
		/// <returns> Mono runtime presence flag.
		/// </returns>
		/// 
		public static bool IsMonoRuntime() {
			
			bool b = MonoRuntime;
			
			return b;
		}
		
		
		/// <summary>
		/// * Detects that we are running on Win32 OS.
		/// </summary>
		/// <returns> true for Win32 process.
		/// </returns>
		/// 
		public static bool IsWindowsPlatform() {
			
			bool b = (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT
						|| System.Environment.OSVersion.Platform == System.PlatformID.Win32S
						|| System.Environment.OSVersion.Platform == System.PlatformID.Win32Windows
						|| System.Environment.OSVersion.Platform == System.PlatformID.WinCE);
			
			return b;
		}
		
		
		/// <summary>
		/// * Detects that we are running on Mac OS X.
		/// </summary>
		/// <returns> true for Mac OS X process.
		/// </returns>
		/// 
		public static bool IsMacOsPlatform() {
			
			bool b = System.Environment.OSVersion.Platform == System.PlatformID.MacOSX;
			
			return b;
		}
		
		
		/// <summary>
		/// * Toggles usage of the platform security API.
		/// </summary>
		/// <param name="b"> whether to use platform API or not.
		/// </param>
		/// 
		public static void ApplySecurityApiMode(bool b) {
			
			if (b) {
				string e = "The 'UsePlatformSecurityAPI' " +
						 "functionality is unavailable in " +
						 "current platform.";
				
				if (IsMonoRuntime() && !IsWindowsPlatform()) {	
					throw new PgpException(702, e);
				}
			}
			
			
			
			UseManagedSecurity = b;
		}
		
		static ConfigurableBase() {
			{
				MonoRuntime = false;
				EmptyBytes = new byte[0];
				EmptyChars = new char[0];
				CarriageReturnBytes = new byte[1];
				LineFeedBytes = new byte[1];
				CrLfBytes = new byte[2];
				DoubleCrLfBytes = new byte[4];
				UseManagedSecurity = true;
				UsePlatformCrypto = 0;
				UseFipsCompliant = false;
				Allow3DesInFips = true;
				AllowWeakAlgorithms = true;
				UseRawCharset = true;
				RngAlgorithm = 1;
				CarriageReturnBytes[0] = 13;
				LineFeedBytes[0] = 10;
				CrLfBytes[0] = 13;
				CrLfBytes[1] = 10;
				DoubleCrLfBytes[0] = 13;
				DoubleCrLfBytes[1] = 10;
				DoubleCrLfBytes[2] = 13;
				DoubleCrLfBytes[3] = 10;
				NewLine = "\r\n";
				NewLineBytes = StringUtil.nx(NewLine);
				BackslashText = "\\";
				try {
					System.Configuration.ConfigurationSettings.GetConfig(
						"");
				}
				catch (System.Exception) {
				}
				
				try {
					if (System.Type.GetType("Mono.Runtime") != null)
					{
						
						MonoRuntime = true;
						UseManagedSecurity = IsWindowsPlatform();
					}
				}
				catch (TypeLoadException) {
				}
			}
		}
		
		/// <summary>
		/// * Sets or clears the lowest state flag.
		/// </summary>
		/// <param name="b"> true to set the flag, false to clear it.
		/// </param>
		/// 
		public void SetStateFlag(bool b) {
			
			if (b) {
				
				State |= 1;
			}
			else {
				
				State &= -2;
			}
		}
		
		/// <summary>
		/// * Sets the state flags.
		/// </summary>
		/// <param name="b"> state flags.
		/// </param>
		/// 
		public void SetState(int b) {
			
			State = b;
		}
		
		/// <summary>
		/// * Tests whether any state flag is set or the platform
		/// security API is not used.
		/// </summary>
		/// <returns> boolean true/false.
		/// </returns>
		/// 
		public bool IsStateActive() {
			
			bool b = (State != 0) || !(UseManagedSecurity);
			
			return b;
		}
		
		/// <summary>
		/// * Sets the label.
		/// </summary>
		/// <param name="b"> label.
		/// </param>
		/// 
		public virtual void SetLabel(string b) {
			
			Label = b;
		}
		
		
		/// <summary>
		/// * Gets the label.
		/// </summary>
		/// <returns> label.
		/// </returns>
		/// 
		public string GetLabel() {
			
			string b = Label;
			
			return b;
		}
		
		
		public bool IsFinished = false;
		
		
		/// <summary>
		/// * Character set handling.
		/// </summary>
		protected internal MimeTextCodec Config = new MimeTextCodec(false);
		
		
		/// <summary>
		/// * Exception thrown by the previous activity.
		/// This member object is used internally to re-throw exception
		/// object in case of preceeding task is interrupted.
		/// </summary>
		protected internal PgpException PendingError = null;
		
		
		/// <summary>
		/// * Further exception to re-throw after the previous one.
		/// </summary>
		protected internal PgpException PendingAbort = null;
		
		
		/// <summary>
		/// * Label.
		/// </summary>
		/// 
		protected internal string Label = "";
		
		
		protected internal string Prefix = "";
		
		
		/// <summary>
		/// * Flag to hold dispose state.
		/// </summary>
		protected internal bool IsDisposed = false;
		
		
		/// <summary>
		/// * For thread synchronization.
		/// </summary>
		/// 
		protected internal System.Object SyncRoot = null;
		
		
		/// <summary>
		/// * State flags.
		/// </summary>
		protected internal int State = 0;
		
		
		/// <summary>
		/// * Constructor.
		/// </summary>
		protected internal ConfigurableBase(System.Object b) {
			
			SetSyncRoot(b);
			SetCharsetMode(ResolveCodePageFlag());
		}
		
		
		/// <summary>
		/// * Destructor.
		/// </summary>
		~ConfigurableBase() {
			try {
				Dispose();
			}
			catch (System.Exception ) {
			}
		}
		
		
		/// <summary>
		/// * Getting config values.
		/// This function used to fetching config values
		/// </summary>
		/// 
		public MimeTextCodec GetConfig() {
			
			MimeTextCodec b = this.Config;
			
			return b;
		}
		
		
		/// <summary>
		/// * Disposes this object.
		/// </summary>
		public void Dispose() {
			try {
				DisposeResources(!IsDisposed);
			}
			finally {
				IsDisposed = true;
				GC.SuppressFinalize(this);
			}
		}
		
		public virtual void DisposeResources(bool b) {
		}
		
		/// <summary>
		/// * Gets the synchronization object.
		/// </summary>
		/// <returns> Synchronization object.
		/// </returns>
		/// 
		public System.Object GetSyncRoot() {
			
			System.Object b = SyncRoot;
			
			return b;
		}
		
		public virtual void SetSyncRoot(System.Object b) {
			
			if (b == null) {
				
				throw new PgpException(202, "Synchronization " +
									  "object cannot be null.");
			}
			
			
			SyncRoot = b;
		}
		
		/// <summary>
		/// * Resolves the default character set mode from the system
		/// code page.
		/// </summary>
		/// 
		protected internal virtual int ResolveCodePageFlag() {
			
			int b;
			if (StringUtil.v().CodePage == 932) {
				
				b = 1;
			}
			else {
				
				b = 0;
			}
			
			return b;
		}
		
		/// <summary>
		/// * Sets value of the GUI available flag.
		/// </summary>
		/// <param name="b"> gui availability.
		/// </param>
		/// 
		public virtual void SetGuiAvailable(bool b) {
		}
		
		/// <summary>
		/// * Tests whether connection has GUI.
		/// </summary>
		/// <returns> true if GUI, false if headless.
		/// </returns>
		/// 
		public virtual bool IsGuiAvailable() {
			bool b = false;
			return b;
		}
		
		/// <summary>
		/// * Sets the character set mode.
		/// </summary>
		public virtual void SetCharsetMode(int b) {
			
			this.Config.SetMode(b);
		}
		
		/// <summary>
		/// * Gets the character set mode.
		/// </summary>
		/// <returns> mode.
		/// </returns>
		/// 
		public virtual int GetCharsetMode() {
			
			int b = this.Config.GetMode();
			
			return b;
		}
		
		/// <summary>
		/// * Sets new character set by name.
		/// </summary>
		public virtual void SetCharset(string b) {
			
			this.Config.ParseCharsetSpec(b);
		}
		
		/// <summary>
		/// * Returns the name of the character set object currently selected.
		/// </summary>
		/// <returns> name of the currently selected character set.
		/// </returns>
		public virtual string GetCharset() {
			
			string b = this.Config.GetFullCharset();
			
			return b;
		}
		
		/// <summary>
		/// * Updates exception info.
		/// If there is exception given in the parameter and no
		/// exception is stored yet, then this method stores it.
		/// Otherwise it resets the stored exception.
		/// </summary>
		/// <param name="b"> exception.
		/// </param>
		/// 
		public virtual void SetError(System.Exception b) {
			
			lock(SyncRoot) {
				
				if (b == null) {
					
					PendingError = null;
				}
				else {
					
					if (PendingError == null) {
						
						PendingError = (b is PgpException) ? (PgpException) b : new PgpException(b);
					}
				}
			}
			
		}
		
		/// <summary>
		/// * Gets exception thrown by the previous command.
		/// </summary>
		/// <returns> exception object.
		/// </returns>
		/// 
		protected internal PgpException GetError() {
			
			PgpException b = PendingError;
			
			return b;
		}
		
		/// <summary>
		/// * Gets exception info with nulling.
		/// If there is any exception thrown by the previous command,
		/// throws that. Otherwise returns.
		/// </summary>
		/// 
		protected internal void ThrowPendingErrors() {
			
			lock(SyncRoot) {
				
				if (PendingError != null) {
					
					
					try {
						throw PendingError;
					}
					finally {
						
						PendingError = null;
					}
				}
				if (PendingAbort != null) {
					
					
					try {
						throw PendingAbort;
					}
					finally {
						
						PendingAbort = null;
					}
				}
			}
			
		}
		
		/// <summary>
		/// * Applies or queries a config property.
		/// </summary>
		protected internal virtual string ApplyConfig(SettingEntry b) {
			
			if (b.MatchesKey("UsePlatformSecurityAPI")) {
				
				if (b.IsNameOnly()) {
					
					return UseManagedSecurity.ToString();
				}
				
				ApplySecurityApiMode(b.GetBool());
			}
			else if (b.MatchesKey("UseInternalSecurityAPI") || b.MatchesKey("UseManagedSecurityAPI")) {
				
				if (b.IsNameOnly()) {
					
					return (!UseManagedSecurity).ToString();
				}
				
				ApplySecurityApiMode(!b.GetBool());
			}
			else if (b.MatchesKey("UsePlatformCryptoAPI")) {
				
				if (b.IsNameOnly()) {
					
					return (UsePlatformCrypto == 1) ? "True" : "False";
				}
				
				UsePlatformCrypto = b.GetBool() ? 1 : 0;
			}
			else if (b.MatchesKey("Allow3DESInFIPS")) {
				
				if (b.IsNameOnly()) {
					
					return Allow3DesInFips.ToString();
				}
				
				Allow3DesInFips = b.GetBool();
			}
			else if (b.MatchesKey("UseFIPSCompliantAPI")) {
				
				if (b.IsNameOnly()) {
					
					return UseFipsCompliant.ToString();
				}
				
				UseFipsCompliant = b.GetBool();
				CryptoProviders.s(UseFipsCompliant);
			}
			else if (b.MatchesKey("CryptoProvider")) {
				
				if (b.IsNameOnly()) {
					
					return CryptoProviders.x().Vh();
				}
				
				CryptoProviders.v(b.GetValue());
			}
			else if (b.MatchesKey("charset") || b.MatchesKey("encoding")) {
				
				if (b.IsNameOnly()) {
					
					return GetCharset();
				}
				
				SetCharset(b.GetValueAsString());
			}
			else if (b.MatchesKey("charsetmode")) {
				
				if (b.IsNameOnly()) {
					
					return GetCharsetMode().ToString();
				}
				
				SetCharsetMode(b.GetInteger());
			}
			else if (b.MatchesKey("AllowWeakAlgorithms")) {
				if (b.IsNameOnly()) {
					
					return AllowWeakAlgorithms.ToString();
				}
				
				AllowWeakAlgorithms = b.GetBool();
			}
			else if (b.MatchesKey("")) {
				if (b.IsNameOnly()) {
					
					return UseRawCharset.ToString();
				}
				
				UseRawCharset = b.GetBool();
			}
			else if (b.MatchesKey("RNGAlgorithm")) {
				if (b.IsNameOnly()) {
					
					return RngAlgorithm.ToString();
				}
				
				RngAlgorithm = b.GetInteger();
			}
			else {
				
				throw new PgpException(202, "Unknown config " +
									  "property name " +
									  "\"" + b.GetKey() + "\".");
			}
			
			return "";
		}
		
		/// <summary>
		/// * Applies or queries a config property given as text.
		/// </summary>
		public virtual string ApplyConfigText(string b) {
			
			string e = ApplyConfig(new SettingEntry(b));
			return e;
		}
		
		
		/// <summary>
		/// * Reports the status of the given exception.
		/// </summary>
		/// <param name="b"> exception.
		/// </param>
		/// 
		public virtual void ReportError(PgpException b) {
			
			if (b != null) {
				
				NotifyStatus(b.w(), b.N());
			}
			else {
				
				NotifyStatus(0, "OK");
			}
		}
		
		/// <summary>
		/// * Notifies status.
		/// </summary>
		/// <param name="b"> error position.
		/// </param>
		/// <param name="e"> error message.
		/// </param>
		/// 
		public virtual void NotifyStatus(int b, string e) {
		}
		
		/// <summary>
		/// * Gets string length.
		/// </summary>
		/// <param name="b"> string.
		/// </param>
		/// <returns> length.
		/// </returns>
		/// 
		public virtual int MeasureLength(string b) {
			
			int e = b.Length;
			
			return e;
		}
		
		/// <summary>
		/// * Compares two strings ordinally.
		/// </summary>
		/// <param name="b"> first.
		/// </param>
		/// <param name="e"> second.
		/// </param>
		/// <returns> 0 if b == e, negative if b &lt; e, positive if b &gt; e.
		/// </returns>
		public virtual int CompareOrdinal(string b, string e) {
			
			int h = System.String.CompareOrdinal(b, e);
			
			return h;
		}
		
		/// <summary>
		/// * Compares two strings ignoring case.
		/// </summary>
		/// <param name="b"> first.
		/// </param>
		/// <param name="e"> second.
		/// </param>
		/// <returns> 0 if b == e, negative if b &lt; e, positive if b &gt; e.
		/// </returns>
		/// 
		public virtual int CompareIgnoreCase(string b, string e) {
			
			int h = CompareOrdinal(b.ToLower(CultureInfo.InvariantCulture),
							 e.ToLower(CultureInfo.InvariantCulture));
			
			return h;
		}
		
		/// <summary>
		/// * Compares the prefixes of two strings ignoring case.
		/// </summary>
		/// <param name="b"> first.
		/// </param>
		/// <param name="e"> second.
		/// </param>
		/// <param name="h"> max count.
		/// </param>
		/// <returns> 0 if b == e, negative if b &lt; e, positive if b &gt; e.
		/// </returns>
		/// 
		public virtual int CompareIgnoreCasePrefix(string b, string e, int h) {
			
			int p = System.Math.Min(b.Length, h);
						int q = System.Math.Min(e.Length, h);
									int z = CompareOrdinal(StringUtil.wt(b.ToLower(CultureInfo.
																 InvariantCulture), 0, p),
													StringUtil.wt(e.ToLower(CultureInfo.
																	   InvariantCulture), 0, q));
															
			return z;
		}
		
		/// <summary>
		/// * Compares the prefixes of two strings.
		/// </summary>
		/// <param name="b"> first.
		/// </param>
		/// <param name="e"> second.
		/// </param>
		/// <param name="h"> max count.
		/// </param>
		/// <returns> 0 if b == e, negative if b &lt; e, positive if b &gt; e.
		/// </returns>
		/// 
		public virtual int ComparePrefix(string b, string e, int h) {
			
			int p = System.Math.Min(b.Length, h);
						int q = System.Math.Min(e.Length, h);
									int z = CompareOrdinal(StringUtil.wt(b, 0, p), StringUtil.wt(e, 0, q));
			
			return z;
		}
		
		/// <summary>
		/// * Parses the leading integer of a string.
		/// </summary>
		/// <param name="b"> string.
		/// </param>
		/// <returns> equivalent int value.
		/// </returns>
		/// 
		public int ParseInt(string b) {
			
			int e, h, q;
			if (b == null || b.Length == 0) {
				
				q = 0;
			}
			else {
				
				e = 0;
				h = 0;
				if ('-' == b[0]) {
					
					e++;
				}
				else if ('+' == b[0]) {
					
					e++;
				}
				
				h = e;
				while (h < b.Length) {
					
					if (b[h] < '0' || b[h] > '9') {
						
						break;
					}
					
					h++;
				}
				
				try {
					
					if ('-' == b[0]) {
						
						e--;
					}
					
					q = System.Int32.Parse(StringUtil.wt(b, e, h));
				}
				catch (System.Exception) {
					
					q = 0;
				}
			}
			
			return q;
		}
		
		/// <summary>
		/// * Parses the leading long integer of a string.
		/// </summary>
		/// <param name="b"> string. 
		/// </param>
		/// <returns> equivalent long value.
		/// </returns>
		/// 
		public long ParseLong(string b) {
			
			int e, h;
			long q;
			if (b == null || b.Length == 0) {
				
				q = 0L;
			}
			else {
				
				e = 0;
				h = 0;
				if ('-' == b[0]) {
					
					e++;
				}
				else if ('+' == b[0]) {
					
					e++;
				}
				
				h = e;
				while (h < b.Length) {
					
					if (b[h] < '0' || b[h] > '9') {
						
						break;
					}
					
					h++;
				}
				
				try {
					
					if ('-' == b[0]) {
						
						e--;
					}
					
					q = System.Int64.Parse(StringUtil.wt(b, e, h));
				}
				catch (System.Exception) {
					
					q = 0L;
				}
			}
			
			return q;
		}
	}
}
