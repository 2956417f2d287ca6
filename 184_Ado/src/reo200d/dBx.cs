/*
 * Declares callback signatures and plain value structs nested in the partial class dBx. The three
 * delegates all take a sender as their first parameter, and the structs only group public fields,
 * with no behaviour.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Principal;
namespace reo200d
{
    internal partial class dBx
    {
        /// <summary>
        /// Passes two unsigned counters, current and total, after the sender and state arguments.
        /// </summary>
        public delegate void xb(dBx.zh sender, dBx.zl state,
            uint current, uint total);
        public delegate void uw(dBx.zh sender, dBx.zl state, bool endTransfer);
        public delegate void vb(dBx.zh sender, uint identifier);
        public struct vZ
        {
            public dBx.ph g;
            public bool w;
        }
        public struct vu
        {
            public dBx.pl R;
            public dBx.pl A;
        }
        public struct zv
        {
            public dBx.zu P;
            public int t;
            public string fhw;
        }
    }
}
