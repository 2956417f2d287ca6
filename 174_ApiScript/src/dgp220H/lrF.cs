/*
 * Authenticates with the "MONGODB-X509" mechanism. Ac builds a command document through
 * BuildCommand, sends it for the given database and reads reply fields by position: field 0 is the
 * success flag, and fields 1 and 2 fill the error message. No credential string is built here; the
 * request carries only the command name, the mechanism and, in one case, the database. Exceptions
 * are appended to the errors builder and make Ac return false.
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
    /// <summary>
    /// TLS certification method.
    /// </summary>
    ///
    internal sealed class lrF : lrs
    {
        public 
        lrF(lmK connection) : base(connection)
        {
        }
        public override bool Ac(string database, aKj errors)
        {
            bool succeeded = false;
            try
            {
                lhw command = new lhw(database, lND.E, q.j().dkd);
                command.L = -1;
                byte[] body = BuildCommand(database);
                command.e = body;
                lhj reply = new lhj(q, command, new lhm(q.j(), lrs.k));
                reply.cH();
                // The success flag is checked at position 0 here, while lrD looks the same check
                // up by name through k.h("ok"); the reply reader is still built with lrs.k.
                bool failed = !K(reply, 0);
                if (!failed)
                {
                    succeeded = true;
                }
                else
                {
                    errors.ys(lNg.I("Authentication failed, {0}, {1}.", reply.Wb(1), reply.Wb(2)));
                }
                reply.ct();
            }
            catch (Exception ex)
            {
                errors.ys(yh.FM(ex));
            }
            return succeeded;
        }


        /// <summary>
        /// Builds the authenticate command document.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
      
        private byte[] BuildCommand(string database)
        {
            lrb writer = new lrb(null);
            writer.h();
            writer.h(CommandName, 1);
            writer.h((object)"1");
            writer.G();

            writer.h(MechanismField, 2);
            writer.h((object)MechanismName);
            writer.G();

            byte[] body;
            // The "$db" field is written only when this comparison is zero or positive. When it is
            // negative, the document holds just the "authenticate" and "mechanism" fields, and the
            // database name then reaches the server only through the lhw command.
            bool olderServer = q.j().q.v(lbe.M) < 0;
            if (!olderServer)
            {
                writer.h("$db", 2);
                writer.h((object)database);
                writer.G();
            }

            writer.n();
            body = writer.T();
            return body;
        }
        private static string CommandName = "authenticate";
        private static string UserField = "user";
        private static string MechanismField = "mechanism";
        private static string MechanismName = "MONGODB-X509";
    }
}
