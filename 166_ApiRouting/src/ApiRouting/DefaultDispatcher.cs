/*
 * Each CreateHandler call on this sealed dispatcher builds a new DelegatingProvider and returns it
 * as a ConnectorBase, and no instance is cached.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic;
namespace ApiRouting
{
    sealed class DefaultDispatcher : HandlerBase
    {
        public override ConnectorBase CreateHandler()
        {
            ConnectorBase b = new DelegatingProvider();
            return b;
        }
    }
}
