/*
 * A sealed SocketServiceBase subclass whose constructor passes code and name unchanged to the
 * base.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.Windows.Forms;

namespace djo160V
{
	internal sealed class SocketService32 : SocketServiceBase
	{
		public SocketService32(int code, string name)
			: base(code, name)
		{
		}
	}
}
