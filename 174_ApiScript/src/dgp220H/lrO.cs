/*
 * Runs a multi-step "GSSAPI" exchange against the "$external" database through the lsl object that
 * Ac creates. The loop runs while saslClient.Hi() is false. Each pass sends the bytes from HP,
 * then reads conversationId and payload from the reply and passes the payload to Wr. T builds the
 * first message with the mechanism name, and n builds later ones with the id taken from the
 * previous reply. A null t skips the exchange, and Ac returns true.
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
    /// Kerberos certification method
    /// </summary>
    internal sealed class lrO:lrs
    {

        readonly private static string ExternalDatabase = "$external";
        /// <summary>
        /// Each lhm reader in Ac is given this set, and every reply field access goes through
        /// ReplyFields.h with a name.
        /// </summary>
        private static lqO ReplyFields = lqO.I("ok,conversationId,done,payload", "ok,conversationId,done,payload");

        private lsl saslClient;

        protected internal
        lrO(lmK connection) : base(connection)
        {
        }
        public override bool Ac(string database, aKj errors)
        {
            lhw command;
            int conversationId;
            byte[] payload;
            lhj reply;
            bool firstStep;
            bool ret = true;
            bool hasUser = t != null;
            if (hasUser == true)
            {
                command = new lhw(ExternalDatabase, lND.E, true);
                command.b = 0;
                command.L = -1;
                // This value of -1 stands until the first reply. It is never sent, since the first
                // pass uses T rather than n.
                conversationId = -1;
                payload = null;
                reply = null;
                firstStep = true;
                try
                {
                    this.saslClient = new lsl(q.B(), yh.gF(q.j().y, "utf-8"));
                    saslClient.f(true);
                    saslClient.Wt(false);
                    saslClient.T().w(q.j().L);
                    while (!saslClient.Hi())
                    {
                        byte[] challenge;

                        challenge=saslClient.HP();
                        if (firstStep)
                        {
                            // Only the first message passes the challenge through yh.wA and names
                            // the mechanism; later passes give n the raw bytes.
                            command.e = T("GSSAPI", yh.wA(challenge));
                            reply = new lhj(q, command, new lhm(q.j(), ReplyFields));
                            firstStep = false;
                        }
                        else
                        {
                            command.e = n(conversationId, challenge);
                            reply = new lhj(q, command, new lhm(q.j(), ReplyFields));
                        }
                        // A false result from cH ends the exchange with false and adds no error
                        // text.
                        if (!reply.cH())
                        {
                            ret= false;
                            break;
                        }
                        //auth finished
                        if (K(reply, ReplyFields.h("ok")) && (bool)reply.Wb(ReplyFields.h("done")))
                        {
                            // Leaving on ok and done skips the payload read, so Wr is not called
                            // for the last reply and ret stays true.
                            break;
                        }
                        conversationId = ReadConversationId(reply, errors);
                        payload = ReadPayload(reply, errors);
                        reply.ct();
                        saslClient.Wr(payload);
                    }
                }
                catch (Exception ex)
                {
                    errors.ys(yh.FM(ex));
                    ret= false;
                }
            }

            return ret;
        }
        private static byte[] ReadPayload(lhj reply, aKj errors)
        {
            byte[] payload;
            bool failed = !K(reply, ReplyFields.h("ok"));
            if (!failed)
            {
                payload = yh.wR((string)reply.Wb(ReplyFields.h("payload")));
            }
            else
            {
                errors.ys(lNg.I("Authentication failed, {0}, {1}.", reply.Wb(ReplyFields.h("code")), reply.Wb(ReplyFields.h(string.Empty))));
                payload = null;
            }
            return payload;
        }
        private static int ReadConversationId(lhj reply, aKj errors)
        {
            int conversationId;
            bool failed = !K(reply, ReplyFields.h("ok"));
            if (!failed)
            {
                // The unboxing cast needs the field to hold a boxed int. Any other type throws,
                // and the catch in Ac turns that into a false result.
                conversationId = (int)reply.Wb(ReplyFields.h("conversationId"));
            }
            else
            {
                errors.ys(lNg.I("Authentication failed, {0}, {1}.", reply.Wb(ReplyFields.h("code")), reply.Wb(ReplyFields.h(string.Empty))));
                conversationId = -(1);
            }
            return conversationId;
        }
    }
}
