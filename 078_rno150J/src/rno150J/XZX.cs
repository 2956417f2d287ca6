using System.Net.Sockets;
using System.Security.Cryptography;

namespace rno150J
{
    /// <summary>Represents a remoting server for MySQL</summary>
    internal sealed class XZX : XSp
    {
        /// <summary>
        /// Creates a remoting server for MySQL with the specified arguments.
        /// </summary>
        /// <param name="output">
        /// The output to be available to display information
        /// </param>
        /// <param name="args">
        /// The arguments to create the remoting
        /// </param>
        public XZX(object output, object args) : base(output, args) { }

        /// <summary>
        /// Creates an internal connection object for handling data source.
        /// </summary>
        /// <param name="socket">
        /// The application socket to connect with
        /// </param>
        /// <param name="verb">
        /// The verbosity of the log
        /// </param>
        /// <returns>
        /// The internal connection for the specified socket
        /// </returns>
        internal override XMM eJ(Socket socket, string verb)
        {
            // Each accepted socket gets its own XSZ, and therefore its own connection pool.
            XMM connection = new XSZ(this, socket, verb);
            return connection;
        }
    }
}
