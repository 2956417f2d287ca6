using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
namespace ConnectionProperties {
	/// <summary>
	/// * Base class adding timeouts, thread handling and traffic
	/// recording.
	/// </summary>
	internal class TimedConfigurableBase : ConfigurableBase {
		
		/// <summary>
		/// * Whether to use daemon threads.
		/// </summary>
		/// 
		protected internal bool UseDaemonThreads = true;
		
		
		protected internal LdapRequestTracker Channel = null;
		
		
		/// <summary>
		/// * Timeout in milisecond.
		/// </summary>
		protected internal int TimeoutMs = 0;
		
		
		/// <summary>
		/// * Start time of the connection timeout.
		/// </summary>
		protected internal long DeadlineTicks = 0L;
		
		
		/// <summary>
		/// * Flag to use method invocation timeout, as opposite to
		/// time out for the whole connection. Default is optimal
		/// time out for the method invocation.
		/// </summary>
		/// 
		protected internal bool AbsoluteTimeout = false;
		
		
		/// <summary>
		/// * Multiplier applied to the connection timeout.
		/// </summary>
		protected internal int TickScale = 1000;
		
		
		/// <summary>
		/// * Timeout for the method invocation in millisecond.
		/// </summary>
		protected internal int TimeoutValue = 0;
		
		
		/// <summary>
		/// * Start time of the method invocation timeout.
		/// </summary>
		protected internal long LastTicks = 0L;
		
		
		/// <summary>
		/// * Master thread.
		/// </summary>
		protected internal System.Threading.Thread MasterThread = null;
		
		
		/// <summary>
		/// * Stack of previous master threads.
		/// </summary>
		private ObjectList MasterThreadStack = new ObjectList();
		
		
		/// <summary>
		/// * Whether call for synchronization notification should
		/// go through the master thread.
		/// </summary>
		protected internal bool SynchronizeEvents = false;
		
		
		/// <summary>
		/// * This flag tells whether to use master thread or not.
		/// </summary>
		/// 
		private bool UseMasterThread = true;
		
		private bool GuiAvailable = false;
		
		
		/// <summary>
		/// * Flag to use custom event queue.
		/// </summary>
		/// 
		private bool UseCustomEventQueue = true;
		
		
		/// <summary>
		/// * File name where to record the traffic to.
		/// </summary>
		/// 
		private string RecordFileName = "";
		
		
		/// <summary>
		/// * File object where to record traffic to.
		/// </summary>
		/// 
		private FileOutputSink RecordFile = null;
		
		
		/// <summary>
		/// * Buffer where to record traffic to.
		/// </summary>
		/// 
		protected internal ByteBuffer RecordSink = null;
		
		
		/// <summary>
		/// * Culture to initialize thread.
		/// </summary>
		/// 
		private string Culture = "";
		
		/// <summary>
		/// * Culture UI to initialize thread.
		/// </summary>
		/// 
		private string UiCulture = "";
		
		/// <summary>
		/// * Log level.
		/// </summary>
		private int LogLevel = 1;
		
		
		/// <summary>
		/// * Common Constructor.
		/// </summary>
		internal TimedConfigurableBase(System.Object e) : base(e) {
			
			try {
				try {
					SetGuiAvailable(!(System.Threading.SynchronizationContext.Current == null));
					return ;
				}
				catch (System.Exception) {
				}
				
				SetGuiAvailable(DefaultGuiAvailable);
			}
			catch (PgpException) {
			}
		}
		
		/// <summary>
		/// * Toggles master thread usage.
		/// </summary>
		/// 
		protected internal void SetUseMasterThread(bool e) {
			
			UseMasterThread = e;
		}
		
		/// <summary>
		/// * Tests master thread usage.
		/// </summary>
		/// <returns> master thread usage.
		/// </returns>
		/// 
		protected internal bool GetError() {
			
			bool e = UseMasterThread;
			
			return e;
		}
		
		/// <summary>
		/// * Toggles synchrnoization event.
		/// </summary>
		/// 
		protected internal void SetSynchronizeEvents(bool e) {
			
			this.SynchronizeEvents = e;
		}
		
		/// <summary>
		/// * Whether has to toggle synchrnoization event.
		/// </summary>
		/// <returns> flag.
		/// </returns>
		/// 
		protected internal bool GetSynchronizeEvents() {
			
			bool e = this.SynchronizeEvents;
			
			return e;
		}
		
		/// <summary>
		/// * Gets log level.
		/// </summary>
		/// <returns> log level.
		/// </returns>
		public virtual int GetLogLevel() {
			
			int e = LogLevel;
			
			return e;
		}
		
		/// <summary>
		/// * Sets log level.
		/// </summary>
		/// <param name="e"> log level.
		/// </param>
		public virtual void SetLogLevel(int e) {
			
			LogLevel = e;
		}
		
		/// <summary>
		/// * Makes the current thread the master thread.
		/// </summary>
		/// 
		internal void GetConfig() {
			
			if (UseMasterThread) {
				
				
				SetMasterThread(SystemUtil.GetCurrentThread());
			}
		}
		
		/// <summary>
		/// * Gets master thread.
		/// </summary>
		/// <returns> master thread instance.
		/// </returns>
		/// 
		internal System.Threading.Thread ThrowPendingErrors() {
			
			System.Threading.Thread e = MasterThread;
			
			return e;
		}
		
		/// <summary>
		/// * Sets master thread
		/// The method puts the existing master thread into a list
		/// internally before setting new master thread.
		/// The list must be maintained in the stack fashion.
		/// </summary>
		/// 
		internal void SetMasterThread(System.Threading.Thread e) {
			
			if (MasterThread != e) {
				
				this.MasterThreadStack.Add(MasterThread);
				MasterThread = e;
			}
		}
		
		/// <summary>
		/// * Restores previous master thread.
		/// The method retrieves the last master thread from internal stack.
		/// </summary>
		/// 
		internal virtual void RestoreMasterThread() {
			
			if (this.MasterThreadStack.Count > 0) {
				
				
				MasterThread = (System.Threading.Thread) this.MasterThreadStack[this.MasterThreadStack.Count - 1];
				this.MasterThreadStack.RemoveAt(this.MasterThreadStack.Count - 1);
			}
			else {
				
				
				MasterThread = null;
			}
		}
		
		/// <summary>
		/// * Gets culture for initializing Master Thread. Default is system setting.
		/// </summary>
		/// <returns> Culture name in string.
		/// </returns>
		public string GetCulture() {
			
			string e = Culture;
			
			return e;
		}
		
		/// <summary>
		/// * Sets culture for initializing Master Thread.
		/// </summary>
		/// <param name="e"> Culture name in string.
		/// </param>
		public void SetCulture(string e) {
			
			Culture = e;
		}
		
		/// <summary>
		/// * Gets UI culture for initializing Master Thread. Default is system setting.
		/// </summary>
		/// <returns> Culture name in string.
		/// </returns>
		public string GetUiCulture() {
			
			string e = UiCulture;
			
			return e;
		}
		
		/// <summary>
		/// * Sets UI culture for initializing Master Thread.
		/// </summary>
		/// <param name="e"> Culture name in string.
		/// </param>
		public void SetUiCulture(string e) {
			
			UiCulture = e;
		}
		
		/// <summary>
		/// * Applies or queries a config property.
		/// </summary>
		protected internal override string ApplyConfig(SettingEntry e) {
			
			if (e.MatchesKey("AbsoluteTimeout")) {
				
				if (e.IsNameOnly()) {
					
					return this.GetCharsetMode().ToString();
				}
				
				SetAbsoluteTimeout(e.GetBool());
			}
			else if (e.MatchesKey("UseMasterThread")) {
				
				if (e.IsNameOnly()) {
					
					return GetError().ToString();
				}
				
				SetUseMasterThread(e.GetBool());
			}
			else if (e.MatchesKey("SynchronizeEvents")) {
				
				if (e.IsNameOnly()) {
					
					return GetSynchronizeEvents().ToString();
				}
				
				SetSynchronizeEvents(e.GetBool());
			}
			else if (e.MatchesKey("TimeoutInMilliseconds")) {
				
				if (e.IsNameOnly()) {
					
					return (this.TickScale == 1).ToString();
				}
				
				this.TickScale = e.GetBool() ? 1 : 1000;
			}
			else if (e.MatchesKey("GuiAvailable")) {
				
				if (e.IsNameOnly()) {
					
					return IsGuiAvailable().ToString();
				}
				
				SetGuiAvailable(e.GetBool());
			}
			else if (e.MatchesKey("RecordToFile")) {
				
				if (e.IsNameOnly()) {
					
					return GetRecordFileName();
				}
				
				this.SetRecordFileName(e.GetValueAsString());
			}
			else if (e.MatchesKey("RecordToString")) {
				
				if (e.IsNameOnly()) {
					
					return ((this.RecordSink == null) ? ""
											: StringUtil.nR(this.RecordSink.ToArray()));
				}
				
				if (StringUtil.DP(e.GetValue(), "on")) {
					
					this.RecordSink = new ByteBuffer();
				}
				else {
					
					this.RecordSink = null;
				}
			}
			else if (e.MatchesKey("UseCustomAWTEventQueue")) {
				
				if (e.IsNameOnly()) {
					
					return this.GetUseCustomEventQueue().ToString();
				}
				
				SetUseCustomEventQueue(e.GetBool());
			}
			else if (e.MatchesKey("ThreadCulture")) {
				
				if (e.IsNameOnly()) {
					
					return GetCulture();
				}
				
				SetCulture(e.GetValueAsString());
			}
			else if (e.MatchesKey("ThreadUICulture")) {
				
				if (e.IsNameOnly()) {
					
					return GetUiCulture();
				}
				
				SetUiCulture(e.GetValueAsString());
			}
			else if (e.MatchesKey("UseDaemonThreads")) {
								
				if (e.IsNameOnly()) {
					
					return this.UseDaemonThreads.ToString();
				}
				
				this.UseDaemonThreads = e.GetBool();
			}
			else if (e.MatchesKey("LogLevel")) {
				
				if (e.IsNameOnly()) {
					
					return GetLogLevel().ToString();
				}
				
				SetLogLevel(e.GetInteger());
			}
			else  {
				
				return base.ApplyConfig(e);
			}
			
			return "";
		}
		
		/// <summary>
		/// * Explicitely toggles time out style.
		/// </summary>
		/// 
		public virtual void SetAbsoluteTimeout(bool e) {
			
			AbsoluteTimeout = e;
		}
		
		/// <summary>
		/// * Tests explicit time out style.
		/// </summary>
		/// <returns> usage of explicit time out style.
		/// </returns>
		/// 
		public virtual bool GetCharsetMode() {
			
			bool e = AbsoluteTimeout;
			
			return e;
		}
		
		/// <summary>
		/// * Sets file name where to recored traffic to.
		/// </summary>
		/// 
		public void SetRecordFileName(string e) {
			
			this.RecordFileName = e;
		}
		
		/// <summary>
		/// * Gets file name where to recored traffic to.
		/// </summary>
		/// <returns> file name.
		/// </returns>
		/// 
		public string GetRecordFileName() {
			
			string e = RecordFileName;
			
			return e;
		}
		
		/// <summary>
		/// * Sets time out to the whole connection and wakes up
		/// waiting threads.
		/// </summary>
		/// <param name="e"> timeout in millisecond.
		/// </param>
		public virtual void SetTimeout(int e) {
			
			lock(SyncRoot) {
				if (e > 2147483) {
					
					e = 2147483;
				}
				
				TimeoutMs = e;
				
				SystemUtil.PulseAll(SyncRoot);
			}
		}
		
		/// <summary>
		/// * Gets timeout to the whole connection.
		/// If timeout is not set, returns 0.
		/// </summary>
		/// <returns> timeout in millisecond.
		/// </returns>
		public virtual int GetTimeout() {
			
			int e = TimeoutMs;
			
			return e;
		}
		
		/// <summary>
		/// * Sets method timeout.
		/// This method sets timeout to the each method of the connection,
		/// that may block the execution infinitely.
		/// </summary>
		/// <param name="e"> timeout value in millisecond.
		/// </param>
		public void SetTimeoutValue(int e) {
			
			TimeoutValue = e;
			
			this.IsWindowsPlatform();
			
			this.OnTimeoutChanged(e);
		}
		
		/// <summary>
		/// * Handles time out calls internally.
		/// </summary>
		/// <param name="e"> timeout value.
		/// </param>
		/// 
		protected internal virtual void OnTimeoutChanged(int e) {
		}
		
		/// <summary>
		/// * Gets method timeout.
		/// This method gets timeout to the each method of the connection,
		/// that may block the execution infinitely.
		/// </summary>
		/// <returns> timeout value in millisecond.
		/// </returns>
		/// 
		public int GetTimeoutValue() {
			
			int e = TimeoutValue;
			
			return e;
		}
		
		/// <summary>
		/// * Gets the custom event queue flag.
		/// </summary>
		/// <returns> custom event queue flag.
		/// </returns>
		public bool GetUseCustomEventQueue() {
			
			bool e = UseCustomEventQueue;
			
			return e;
		}
		
		/// <summary>
		/// * Sets the custom event queue flag.
		/// </summary>
		/// <param name="e"> custom event queue flag.
		/// </param>
		public void SetUseCustomEventQueue(bool e) {
			
			UseCustomEventQueue = e;
		}
		
		/// <summary>
		/// * Resets state before a new operation.
		/// Takes over the master thread if events are synchronized,
		/// restarts the timeouts and clears the stored exception.
		/// </summary>
		/// 
		internal virtual void ResetState() {
			
			lock(SyncRoot) {
				if (this.SynchronizeEvents) {
					
					
					GetConfig();
				}
				
				
				UpdateDeadline();
				
				base.PendingError = null;
			}
		}
		
		/// <summary>
		/// * Resets timeout.
		/// This method resets the time-out base points of the method
		/// invocation and of the connection. Clock is started, when
		/// this method is called.
		/// </summary>
		/// 
		internal virtual void UpdateDeadline() {
			
			this.IsWindowsPlatform();
			
			DeadlineTicks = ((TimeoutMs == 0) ? 0L : IoUtil.GetUnixMillis());
		}
		
		/// <summary>
		/// * Resets method invocation timeout.
		/// This method resets time-out base point off relative time-out
		/// of a method invocation. Clock is started at that time, when
		/// this method is called.
		/// </summary>
		/// 
		internal virtual void IsWindowsPlatform() {
			
			LastTicks = ((TimeoutValue == 0) ? 0L : IoUtil.GetUnixMillis());
		}
		
		/// <summary>
		/// * This method terminates the blocked operation.
		/// This is generally used when forced abort operation
		/// is desired.
		/// </summary>
		/// 
		public virtual void Interrupt() {
			InterruptInternal();
		}
		
		/// <summary>
		/// * Sets exception indicating the blocking was forcibly ended
		/// and wakes up waiting threads.
		/// </summary>
		/// 
		internal virtual void InterruptInternal() {
			
			lock(SyncRoot) {
				SetError(new PgpException(301, "Interrupted."));
				
				SystemUtil.PulseAll(SyncRoot);
			}
		}
		
		/// <summary>
		/// * Obtains HttpContext instance, if available.
		/// </summary>
		/// 
		private System.Object GetHttpContext() {
			System.Version e = System.Environment.Version;
			
			string p = "System.Web.HttpContext, System.Web, Version=" +
						 e.Major + '.' + e.Minor + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
			System.Type z = System.Type.GetType(p);
			if (z != null) {
				
				System.Reflection.PropertyInfo ah = z.GetProperty("Current");
				if (ah != null) {
					
					return ah.GetValue(null, null);
				}
			}
			
return null;
		}
		
		/// <summary>
		/// * Obtains HttpContext instance, if available, resolving it once.
		/// </summary>
		/// 
		private System.Object GetCachedHttpContext() {
			try {
				if (!HttpContextResolved) {
					
					HttpContextResolved = true;
					
					CachedHttpContext = GetHttpContext();
				}
				
				return CachedHttpContext;
			}
			catch {
			}
			
			return null;
		}
		
		public override void DisposeResources(bool e) {
			
			if (e && !IsDisposed) {
				InterruptInternal();
			}
		}
		
		public override void SetGuiAvailable(bool e) {
			lock(SyncRoot) {
				this.GuiAvailable = e;
				
				if (e) {
					
					
					GuiAvailable = (GetCachedHttpContext() == null);
				}
			}
		}
		
		public override bool IsGuiAvailable() {
			
			bool e = GuiAvailable;
			
			return e;
		}
		
		public virtual void RefreshDeadline(int e) {
			
			this.IsWindowsPlatform();
			
			if (DeadlineTicks != 0L && !AbsoluteTimeout) {
				
				UpdateDeadline();
			}
		}
		
		public virtual void WaitBriefly() {
			
			WaitMilliseconds(50);
		}
		
		public virtual void WaitUntilDeadline() {
			
			int e = (DeadlineTicks == 0L) ? 100
									: (int) (DeadlineTicks + TimeoutMs * this.TickScale -
															IoUtil.GetUnixMillis());
														WaitMilliseconds(e);
		}
		
		
		/// <summary>
		/// * Waits up to the given time, at most 20 ms at once.
		/// A negative time means the timeout is over and an exception
		/// is thrown. Pending exceptions are re-thrown before and after
		/// waiting.
		/// </summary>
		/// 
		internal virtual void WaitMilliseconds(int e) {
			
			lock(SyncRoot) {
				if (e < 0) {
					
					throw new PgpException(201, "Timeout.");
				}
				
				
				base.ThrowPendingErrors();
				if (GuiAvailable) {
					
					if (System.Windows.Forms.Application.MessageLoop) {
						System.Windows.Forms.Application.DoEvents();
					}
				}
				
				if (e > 0) {
					
					SystemUtil.WaitMonitor(SyncRoot, ((e > 20) ? 20 : e));
				}
				
				base.ThrowPendingErrors();
			}
		}
		
		internal void GetSyncRoot() {
			
			this.IsMacOsPlatform();
			
			if (RecordFileName.Length > 0) {
				
				try {
					
					RecordFile = new FileOutputSink(RecordFileName, true, System.IO.FileShare.ReadWrite);
				}
				catch (System.IO.IOException ) {
					
					throw new PgpException(303, "Error opening " +
										  "file specified " +
										  "by RecordToFile.");
				}
			}
			
			
			if (RecordSink != null) {
				RecordSink.Reset();
			}
		}
		
		internal void IsMacOsPlatform() {
			
			if (RecordFile != null) {
				
				try {
					
					RecordFile.Yml();
				}
				catch (System.IO.IOException ) {
				}
				finally {
					RecordFile = null;
				}
			}
		}
		
		internal void WriteRecord(byte[] e) {
			
			if (RecordFile != null) {
				
				try {
					
					RecordFile.Vm(e);
				}
				catch (System.IO.IOException ) {
					
					throw new PgpException(304, "Error writing " +
										  "recorded data " +
										  "to file.");
				}
			}
			
			
			if (RecordSink != null) {
				RecordSink.Append(e);
			}
		}
		
		internal void RecordSend(int e, byte[] p,
									int z, int ah) {
			
			if ((RecordFile == null && RecordSink == null) || (ah <= 0)) {
				
				return ;
			}
			
			
			if (z != 0 || ah != p.Length) {
				p = StringUtil.w(p, z, ah);
			}
			
			bool ao = !HasOnlyCrLfPairs(p);
			switch (e) {
			case 0:
				
				WriteRecord(StringUtil.nx("\r\nexpect -exact " + "\""));
				
				WriteEscaped(p, ao);
				
				WriteRecord(StringUtil.nx("\"\r\n"));
				
				
				break;
				
				
			case 1:
				
				WriteRecord(ao ? StringUtil.nx("\r\nsend -binary " +
									 "\"")
						  : StringUtil.nx("\r\nsend -nonewline " +
										"\""));
									
				WriteEscaped(p, ao);
				
				WriteRecord(StringUtil.nx("\"\r\n"));
				
				
				break;
			}
		}
		
		internal void WriteEscaped(byte[] e, bool p) {
			
			byte[] z = new byte[1];
			
			for (int ah = 0; ah < e.Length; ah++) {
				
				char ao = (char) e[ah];
				if (ao < ' ' || ao > 'z') {
					
					if (!p &&
									  (ao == '\r' || ao == '\n')) {
						
						
						z[0] = e[ah];
						
						WriteRecord(z);
					}
					else {
						
						int aq = e[ah];
						
						string at = "\\" +
									   ((aq >> 6) & 0x07) +
												   ((aq >> 3) & 0x07) +
															   (aq & 0x07);
															
						WriteRecord(StringUtil.nx(at));
					}
				}
				else {
					
					if (ao == '\\' || ao == '$' ||
						   ao == '"' || ao == '{' || ao == '}' ||
						   ao == '[' || ao == ']') {
						
						WriteRecord(StringUtil.nx("\\"));
					}
					
					z[0] = e[ah];
					
					WriteRecord(z);
				}
			}
		}
		
		private bool HasOnlyCrLfPairs(byte[] e) {
			
			for (int p = 0; p < e.Length; p++) {
				
				if (e[p] == 13) {
					if ((p + 1) >= e.Length || e[p + 1] != 10) {
						
						return false;
					}
					
					p++;
				}
				else if (e[p] == 10) {
					
					return false;
				}
			}
			
return true;
		}
		
		private static bool DefaultGuiAvailable = true;
		
		internal static string[] Roles = new string[] {"CLIENT", "SERVER",
												 "INFO"
											 };
		
		private static bool HttpContextResolved = false;
		private static System.Object CachedHttpContext = null;
	}
}
