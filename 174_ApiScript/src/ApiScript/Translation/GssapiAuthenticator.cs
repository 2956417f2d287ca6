/*
 * Runs a GSSAPI SASL exchange against the $external database. A GssapiContext produces each
 * outgoing token. The first token is sent as saslStart and later ones as saslContinue with the
 * conversation id from the previous reply. Each reply's payload is fed back into the context until
 * the context reports completion or the server replies ok and done. Exceptions are passed to the
 * PathBuilder and end with false, and a reply with no row also ends with false.
 */
using System;
namespace ApiScript.Translation
{
    internal sealed class GssapiAuthenticator : Authenticator
    {
        private static string ExternalDatabase = "$external";

        private static string[] ResponseFields = new string[]
        {
            "ok",
            "conversationId",
            "done",
            "payload"
        };

        private static FieldPathNode ResponseKeys = FieldPathNode.ParsePaths(GssapiAuthenticator.ResponseFields, GssapiAuthenticator.ResponseFields);

        private GssapiContext gssapiContext;

        protected internal GssapiAuthenticator(MongoConnection c) : base(c)
        {
        }

        /// <summary>
        /// c is the database name, used only as the $db value on newer servers, and d receives
        /// error text. A null UserName returns true without any request, and every request targets
        /// $external with SkipCount 0 and LimitValue -1.
        /// </summary>
        public override bool Authenticate(string c, PathBuilder d)
        {
            bool result;
            bool t;
            if ((t = ((this.UserName != null))))
            {
                FindRequest2 request = new FindRequest2(GssapiAuthenticator.ExternalDatabase, ProtocolConstants.CommandCollection, true);
                request.SkipCount = 0;
                request.LimitValue = -1;
                int num = -1;
                byte[] b = null;
                CursorFetcher cursor = null;
                // True until the first token has been sent; it selects saslStart over
                // saslContinue.
                bool flag = true;
                try
                {
                    this.gssapiContext = new GssapiContext(this.Connection.GetParentConnection(), StringHelper.CR(this.Connection.GetSettings().S, "utf-8"));
                    this.gssapiContext.y(true);
                    this.gssapiContext.VR(false);
                    this.gssapiContext.y().o(this.Connection.GetSettings().j);
                    // The loop ends when Te() holds on the context or when an ok reply has done
                    // set to true; both cases return true. If Te() already holds, no request is
                    // sent at all.
                    while (!this.gssapiContext.Te())
                    {
                        byte[] array = this.gssapiContext.TH();
                        if (!(t = !flag))
                        {
                            if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                            {
                                request.Query = Authenticator.BuildPlainSaslStart("GSSAPI", StringHelper.JG(array));
                            }
                            else
                            {
                                request.Query = Authenticator.BuildSaslStart("GSSAPI", StringHelper.JG(array), c);
                            }
                            cursor = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), GssapiAuthenticator.ResponseKeys));
                            flag = false;
                        }
                        else
                        {
                            if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                            {
                                request.Query = Authenticator.BuildSaslContinue(num, array);
                            }
                            else
                            {
                                request.Query = Authenticator.BuildSaslContinueWithDb(num, array, c);
                            }
                            cursor = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), GssapiAuthenticator.ResponseKeys));
                        }
                        // A reply with no row ends the exchange with false.
                        if (!(t = cursor.MoveNext()))
                        {
                            result = false;
                            return result;
                        }
                        if (!(t = !Authenticator.IsOk(cursor, GssapiAuthenticator.ResponseKeys.GetIndexOf("ok"))))
                        {
                            // done is unboxed to bool, so the reply must carry a boolean in that
                            // field.
                            if (!(t = !(bool)cursor.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf("done"))))
                            {
                                break;
                            }
                        }
                        // Both helpers check ok again. On a failed reply they pass an error
                        // message to d.MN and return -1 and null respectively.
                        num = GssapiAuthenticator.ReadConversationId(cursor, d);
                        b = GssapiAuthenticator.ReadPayload(cursor, d);
                        cursor.Close();
                        this.gssapiContext.VW(b);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed cast or a context error, is passed to d.MN
                    // as StringHelper.sY(ex) and ends with false.
                    d.MN(StringHelper.sY(ex));
                    result = false;
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Returns the payload string passed through StringHelper.Jz when ok is 1; otherwise it
        /// reports the code field through d.MN and returns null.
        /// </summary>
        private static byte[] ReadPayload(CursorFetcher c, PathBuilder d)
        {
            byte[] result;
            if (Authenticator.IsOk(c, GssapiAuthenticator.ResponseKeys.GetIndexOf("ok")))
            {
                result = StringHelper.Jz((string)c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf("payload")));
            }
            else
            {
                d.MN(ErrorMessages.Format("Authentication failed, {0}, {1}.", new object[]
                {
                    c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf("code")),
                    c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf(""))
                }));
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns conversationId unboxed as an int when ok is 1, so the reply must hold a boxed
        /// int there; otherwise it reports the failure and returns -1.
        /// </summary>
        private static int ReadConversationId(CursorFetcher c, PathBuilder d)
        {
            int result;
            if (Authenticator.IsOk(c, GssapiAuthenticator.ResponseKeys.GetIndexOf("ok")))
            {
                result = (int)c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf("conversationId"));
            }
            else
            {
                d.MN(ErrorMessages.Format("Authentication failed, {0}, {1}.", new object[]
                {
                    c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf("code")),
                    c.GetValue(GssapiAuthenticator.ResponseKeys.GetIndexOf(""))
                }));
                result = -1;
            }
            return result;
        }
    }
}
