/*
 * Provides an ISecureClient whose two methods do nothing, passed to base constructors in place of
 * a real listener.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Timers;
namespace Archiving {
    internal sealed class NullListener : Archiving.ISecureClient {
        public void OnMessage(string a) {
        }
        public void RaiseMessageEvent(byte[] a, string c, string d, string e, bool[] f) {
        }
    }
}
