/*
 * Performs a "PLAIN" authentication exchange. When t is null, Ac sends nothing and returns true at
 * once. Otherwise it packs t and P into one NUL-separated string, sends it as a single command
 * against the given database, and decides the result from the reply's "ok" field. Any failure,
 * including an exception, is appended as text to the errors builder and makes Ac return false.
 */
using System;
using System.ComponentModel.Design;
using System.Transactions;
using System.Web.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq.Expressions;
using Microsoft.VisualBasic;
using System.Management;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
namespace dgp220H
{
    internal sealed class lrD : lrs
    {
        protected internal
        lrD(lmK connection) : base(connection)
        {
        }
        public override bool Ac(string database, aKj errors)
        {
            bool succeeded = false;
            bool noUser = t == null;
            if (noUser == false)
            {
                // char.MinValue is the NUL character, so the string reads NUL, t, NUL, P; the
                // empty part before the first NUL is the PLAIN layout's place for a separate
                // authorization identity.
                string credentials = char.MinValue + t + char.MinValue + P;
                lhw command = new lhw(database, lND.E, q.j().dkd);
                command.L = -1;
                try
                {
                    command.e = T("PLAIN", yh.wC(credentials));
                    lhj reply = new lhj(q, command, new lhm(q.j(), k));
                    reply.cH();
                    bool failed = !K(reply, k.h("ok"));
                    if (failed)
                    {
                        errors.ys(lNg.I("Authentication failed, {0}, {1}.", reply.Wb(k.h("code")), reply.Wb(k.h(string.Empty))));
                    }
                    else
                    {
                        succeeded = true;
                    }
                    reply.ct();
                }
                catch (Exception ex)
                {
                    errors.ys(yh.FM(ex));
                }
            }
            else
            {
                succeeded = true;
            }
            return succeeded;
        }
    }
}
