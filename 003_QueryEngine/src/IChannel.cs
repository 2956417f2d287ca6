/*
 * Contract for a connection-like channel that can report whether it is connected and can read and
 * write byte ranges. Host, name, blocking mode, timeout, keep-alive, security, options, listener,
 * buffer sink and writer are all set through it, and two Close overloads end it, one taking a
 * force flag.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IChannel
	{
		bool IsConnected();
		int Read(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count, int flags);
		object GetLocal();
		object GetRemote();
		void SetBufferSink(IBufferSink sink);
		void SetHost(string host);
		void SetName(string name);
		void SetBlocking(bool value);
		void SetOptions(lp options);
		void SetState(object state);
		void SetTimeout(int timeout);
		void SetListener(vl listener);
		void SetKeepAlive(bool value);
		void SetSecure(bool value);
		void SetWriter(IFileWriter writer);
		void Close();
		void Close(bool force);
	}
}
