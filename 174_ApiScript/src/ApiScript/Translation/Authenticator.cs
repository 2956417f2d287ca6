/*
 * Base for the connection authenticators. CreateFor picks a subclass from a mechanism string, and
 * each subclass's Authenticate runs its own exchange with the server. The static helpers build the
 * saslStart and saslContinue command documents and read the server's ok flag from a reply cursor.
 * Subclasses use the UserName and Password captured from the connection settings at construction
 * and share the FieldKeys field map.
 */
namespace ApiScript.Translation
{
    internal abstract class Authenticator
    {
        protected internal readonly MongoConnection Connection;

        protected internal readonly string UserName;

        protected internal readonly string Password;

        /// <summary>
        /// Field map parsed once from ProtocolConstants.ResponseFieldNames; PlainAuthenticator
        /// looks up "ok" in it by name, while NonceAuthenticator reads positions 0, 1 and 2
        /// directly.
        /// </summary>
        protected internal static FieldPathNode FieldKeys = FieldPathNode.ParsePaths(ProtocolConstants.ResponseFieldNames, ProtocolConstants.ResponseFieldNames);

        protected internal Authenticator(MongoConnection c)
        {
            this.Connection = c;
            this.UserName = c.GetSettings().S;
            this.Password = c.GetSettings().P;
        }

        /// <summary>
        /// Tests d against each known name in turn: PLAIN, SCRAM-SHA-1 or SCRAM-SHA-256,
        /// MONGODB-CR, GSSAPI, X509. A string matching none of them, for example "FOO", falls
        /// through to the NONE test below and ends as NonceAuthenticator, so the method never
        /// returns null.
        /// </summary>
        internal static Authenticator CreateFor(MongoConnection c, string d)
        {
            Authenticator authenticator = null;
            if (StringHelper.SY("PLAIN", d))
            {
                authenticator = new PlainAuthenticator(c);
            }
            else
            {
                if (StringHelper.SY("SCRAM-SHA-1", d) || StringHelper.SY("SCRAM-SHA-256", d))
                {
                    authenticator = new ScramAuthenticator(c, d);
                }
                else
                {
                    if (StringHelper.SY("MONGODB-CR", d))
                    {
                        authenticator = new NonceAuthenticator(c);
                    }
                    else
                    {
                        if (StringHelper.SY("GSSAPI", d))
                        {
                            authenticator = new GssapiAuthenticator(c);
                        }
                        else
                        {
                            if (StringHelper.SY("X509", d))
                            {
                                authenticator = new X509Authenticator(c);
                            }
                            else
                            {
                                // The condition reduces to: SY("NONE", d) holds and JJ does not
                                // hold for both settings S and P. Only then is SCRAM-SHA-1 used;
                                // every other case gets NonceAuthenticator.
                                if (!(!StringHelper.SY("NONE", d) || StringHelper.JJ(c.GetSettings().S) && StringHelper.JJ(c.GetSettings().P)))
                                {
                                    authenticator = new ScramAuthenticator(c, "SCRAM-SHA-1");
                                }
                                else
                                {
                                    authenticator = new NonceAuthenticator(c);
                                }
                            }
                        }
                    }
                }
            }
            return authenticator;
        }

        public abstract bool Authenticate(string p0, PathBuilder p1);

        /// <summary>
        /// Reply value d must be a boxed int or double, because any other value fails the double
        /// unboxing cast. An int counts only when it is 1, and a double only when it is exactly
        /// 1.0, so 1 and 1.0 give true while 0, 0.0 and 2 give false.
        /// </summary>
        internal static bool IsOk(CursorFetcher c, int d)
        {
            int e = 0;
            bool result;
            bool t;
            if (!(t = ((c.GetValue(d) is int))))
            {
                double num = (double)c.GetValue(d);
                if ((t = ((num == 1.0))))
                {
                    e = 1;
                }
            }
            else
            {
                e = (int)c.GetValue(d);
            }
            if ((t = ((e == 1))))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        protected internal static byte[] BuildPlainSaslStart(string c, string d)
        {
            // Passing null for the database leaves the $db field out of the document.
            byte[] result = Authenticator.BuildSaslStart(c, d, null);
            return result;
        }

        /// <summary>
        /// Writes saslStart (always "1"), mechanism and payload in that order, then $db only when e
        /// is non-null. Callers pass e when the settings l compares at or above
        /// ServerVersion.Version5_1.
        /// </summary>
        protected internal static byte[] BuildSaslStart(string c, string d, string e)
        {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("saslStart", 16);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginSimpleElement("mechanism", 2);
            writer.SetValue(c);
            writer.EndElement();
            writer.BeginSimpleElement("payload", 5);
            writer.SetValue(d);
            writer.EndElement();
            bool t;
            if (!(t = ((e == null))))
            {
                writer.BeginSimpleElement("$db", 2);
                writer.SetValue(e);
                writer.EndElement();
            }
            writer.EndDocument();
            return writer.ToByteArray();
        }

        protected internal static byte[] BuildSaslContinue(int c, byte[] d)
        {
            byte[] result = Authenticator.BuildSaslContinueWithDb(c, d, null);
            return result;
        }

        /// <summary>
        /// Same shape as BuildSaslStart, but it carries the conversation id from the previous reply
        /// as text (c + ""). The payload bytes go through StringHelper.JG, and e again controls
        /// $db.
        /// </summary>
        protected internal static byte[] BuildSaslContinueWithDb(int c, byte[] d, string e)
        {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("saslContinue", 16);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginSimpleElement("conversationId", 16);
            writer.SetValue(c + "");
            writer.EndElement();
            writer.BeginSimpleElement("payload", 5);
            writer.SetValue(StringHelper.JG(d));
            writer.EndElement();
            bool t;
            if (!(t = ((e == null))))
            {
                writer.BeginSimpleElement("$db", 2);
                writer.SetValue(e);
                writer.EndElement();
            }
            writer.EndDocument();
            return writer.ToByteArray();
        }
    }
}
