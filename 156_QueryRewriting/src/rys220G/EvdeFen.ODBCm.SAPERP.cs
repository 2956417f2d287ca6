/*
 * Pushes a new Gxz entry holding two integers and a Gxc onto GVm's array, indexed by its counter
 * Y, and calls tK when the capacity of 100 is reached.
 */
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Drawing.Design;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Management;
using System.Security.Principal;
using System.Timers;
using System.Web;
using System.Windows.Forms;

namespace rys220G {
    internal partial class ocT {
        private static void vq(GVm stack, int first, int second, Gxc generator) {
            Gxz entry = new Gxz();
            stack.Y++;
            // Y is incremented first, so when Y was 99 it becomes 100 and goes to tK, leaving the
            // new entry unstored.
            bool hasRoom = stack.Y < 100;
            if (!hasRoom) {
                tK(stack, generator);
            } else {
                stack.A[stack.Y] = entry;
                entry.q = first;
                entry.x = second;
                entry.gen = generator;
            }
        }
    }
}
