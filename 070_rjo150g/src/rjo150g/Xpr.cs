using System.Net.Sockets;

namespace rjo150g
{
	/// <summary>
    /// 协议处理器工厂对象, 为MySQL协议处理专用定义
	/// </summary>
	internal sealed class Xpr : XiD
    {
        /// <summary>
        /// 构造器, thread主动创建
        /// </summary>
        public Xpr( object owner, object state ) : base(owner, state)
        {
        }

		/// <summary>
		/// Creates the client thread by this factory.
		/// </summary>
		/// <param name="socket">The Socket that connects to the client.</param>
		/// <param name="name">The name of the client thread.</param>
		/// <returns>Client thread created.</returns>
		internal override Xis xe( Socket socket, string name )
		{
			// Each accepted socket gets its own Xpe, and with it its own connection pool.
			Xis client = new Xpe(this, socket, name);
			return client;
		}
	}
}
