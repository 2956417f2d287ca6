/*
 * Pushes a frame holding a start, an end and a node onto the stack object, which has a fixed
 * 100-slot limit; on overflow it hands the stack and node to fv instead.
 */
using System.Web;
using System.Web.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace dds240O
{
    internal partial class IRg
    {
        private static void tB(rdr stack, int start, int end, rhZ node)
        {
            rdn entry = new rdn();
            // The counter is raised before the limit check, so it stays raised even when fv takes
            // over.
            stack.b += 1;
            bool overflow;
            overflow = stack.b >= 100;
            // With b at 98 the push lands at index 99, and at 99 the increment reaches 100 and fv
            // is called.
            if (overflow)
            {
                fv(stack, node);
                return;
            }

            stack.u[stack.b] = entry;
            entry.b = start;
            entry.P = end;
            entry.n = node;
        }
    }
}
