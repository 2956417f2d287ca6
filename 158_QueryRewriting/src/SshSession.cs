/*
 * Session channel that adds login, connection, retry and exit-status state to SshChannel.
 * InitializeSession binds it to a ChannelManager, which also serves as its connection, and Reset
 * unbinds it and clears that state. The empty virtual On* methods are hooks for subclasses.
 */
using System.Collections;
namespace QueryRewriting {
	internal partial class SshSession : SshChannel {
		protected internal bool Authenticated;
		protected internal bool Connected;
		protected internal int RetryCount;
		protected internal string UserName;
		protected internal int ExitStatus;
		protected internal object SessionData;
		protected internal As4Exception LastError;
		public SshSession(string a) : base(null, "session", a) {
			this.Authenticated=false;
			Connected=false;
			RetryCount=0;
			this.UserName="";
			this.ExitStatus=0;
			this.kyv=null;
			this.SessionData=null;
			this.LastError=null;
		}
		public SshSession(ChannelInfo a, string h, string y) : base(a, h, y) {
			this.Authenticated=false;
			Connected=false;
			RetryCount=0;
			this.UserName="";
			this.ExitStatus=0;
			this.kyv=null;
			this.SessionData=null;
			this.LastError=null;
		}
		public void SetAuthenticated(bool a) {
			this.Authenticated=a;
		}
		/// <summary>
		/// Hides the base string accessor and returns the Authenticated flag; InitializeSession
		/// reaches the string argument through base.GetArgument().
		/// </summary>
		public new bool GetArgument() {
			bool a=this.Authenticated;
			return a;
		}
		public bool IsConnected() {
			bool a=Connected;
			return a;
		}
		public int GetExitStatus() {
			int a=this.ExitStatus;
			return a;
		}
		public void SetError(int a, string h) {
			this.LastError=new As4Exception(a, h);
		}
		public virtual void InitializeSession(ChannelManager a) {
			Connected=true;
			this.kyv=a;
			this.SessionData=this.kyv.edu;
			this.SetConnection(a);
			// Clears the close and EOF flags so that a session that was closed before can send
			// them again after rebinding.
			SetCloseSent(false);
			SetEofSent(false);
			// Registers the session in a.BQ() under its argument string, using "" when that
			// argument is null.
			DictionaryHelper.i((IDictionary)a.BQ(), base.GetArgument() ?? "", this);
			// SshShellChannel instances skip the a.iw call; every other session makes it right
			// after registering.
			bool h=!(this is SshShellChannel);
			if(h) {
				a.iw(this, null);
			}
		}
		/// <summary>
		/// UserName is not cleared, and the SshChannel limits and buffers are left as they are.
		/// </summary>
		public void Reset() {
			Connected=false;
			this.Authenticated=false;
			RetryCount=0;
			this.ExitStatus=0;
			this.kyv=null;
			this.SessionData=null;
			this.LastError=null;
			this.SetConnection(null);
		}
		public virtual void OnClosed() {
		}
		public virtual void OnChildClosed(SshSession a) {
		}
		public virtual void OnEstablished() {
		}
		public virtual void OnDisconnected() {
		}
		public virtual void OnPacket(FrameBuffer a) {
		}
		public virtual void OnRequestReply(string a, FrameBuffer h, bool[] y) {
		}
		public virtual void OnReply(FrameBuffer a) {
		}
	}
}
