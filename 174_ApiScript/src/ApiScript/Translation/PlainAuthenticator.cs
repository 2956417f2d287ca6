/*
 * Authenticates with SASL PLAIN in a single saslStart round trip. It sends an empty authorization
 * identity, the user name and the password, separated by NUL characters. Success means an ok of 1
 * in the reply.
 */
using System;
namespace ApiScript.Translation
{
    internal sealed class PlainAuthenticator : Authenticator
    {
        protected internal PlainAuthenticator(MongoConnection c) : base(c)
        {
        }

        /// <summary>
        /// A null UserName returns true without a request. A failed reply or an exception passes
        /// its message to d.MN and returns false.
        /// </summary>
        public override bool Authenticate(string c, PathBuilder d)
        {
            bool result = false;
            bool t;
            if ((t = ((this.UserName != null))))
            {
                // For user "u" and password "p" the message is "\0u\0p"; it goes through
                // StringHelper.Ja before it becomes the payload.
                string text = "\0" + this.UserName + "\0" + this.Password;
                FindRequest2 request = new FindRequest2(c, ProtocolConstants.CommandCollection, this.Connection.GetSettings().ekr);
                request.LimitValue = -1;
                try
                {
                    // When settings l compares at or above ServerVersion.Version5_1, $db is set to
                    // c.
                    if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                    {
                        request.Query = Authenticator.BuildPlainSaslStart("PLAIN", StringHelper.Ja(text));
                    }
                    else
                    {
                        request.Query = Authenticator.BuildSaslStart("PLAIN", StringHelper.Ja(text), c);
                    }
                    CursorFetcher cursor = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), Authenticator.FieldKeys));
                    cursor.MoveNext();
                    if (!(t = !Authenticator.IsOk(cursor, Authenticator.FieldKeys.GetIndexOf("ok"))))
                    {
                        result = true;
                    }
                    else
                    {
                        d.MN(ErrorMessages.Format("Authentication failed, {0}, {1}.", new object[]
                        {
                            cursor.GetValue(Authenticator.FieldKeys.GetIndexOf("code")),
                            cursor.GetValue(Authenticator.FieldKeys.GetIndexOf(""))
                        }));
                    }
                    cursor.Close();
                }
                catch (Exception ex)
                {
                    d.MN(StringHelper.sY(ex));
                }
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}
