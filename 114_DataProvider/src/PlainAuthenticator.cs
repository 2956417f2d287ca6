/*
 * Authenticates with the SASL PLAIN mechanism in one saslStart command that carries the user name
 * and password. The reply's ok field decides the result; on failure its code and errmsg values go
 * into the caller's errors text, and so does any exception message. With no user name nothing is
 * sent and the result is true.
 */
using System;

namespace DataProvider {

    internal sealed class PlainAuthenticator : SaslAuthenticator {

        protected internal PlainAuthenticator(MongoConnection2 connection) : base(connection) {
        }

        public override bool Authenticate(string database, TextBuilder errors) {
            string payload;
            bool authenticated = false;
            if (userName != null) {
                // PLAIN message: an empty authorization identity, then the user and the password,
                // each preceded by a NUL, so user "u" with password "p" gives "\0u\0p".
                payload = string.Concat("\0", userName, "\0", password);
                ConnectionInfo request = new ConnectionInfo(database, MessageFactory.CommandCollection, context.GetSettings().UseSsl) {
                    receivedCount = -1
                };
                try {
                    request.pendingBytes = SaslAuthenticator.BuildSaslStart("PLAIN", payload);
                    ResponseBuilderBase builder = new SingleRowBuilder(context.GetSettings(), SaslAuthenticator.OkFields);
                    CommandExchange exchange = new CommandExchange(context, request, builder);
                    exchange.Execute();
                    // Only ok decides success; code and errmsg are read just to explain a failure.
                    if (!SaslAuthenticator.CheckOk(exchange, SaslAuthenticator.OkFields.IndexOf("ok"))) {
                        errors.Append(Messages.Format("Authentication failed, {0}, {1}.", new object[] { exchange.GetValue(SaslAuthenticator.OkFields.IndexOf("code")), exchange.GetValue(SaslAuthenticator.OkFields.IndexOf("errmsg")) }));
                    } else {
                        authenticated = true;
                    }
                    exchange.Close();
                } catch (Exception exception) {
                    errors.Append(NameUtil.GetMessage(exception));
                }
            } else {
                authenticated = true;
            }
            return authenticated;
        }
    }
}
