/*
 * Implements a two-round nonce challenge. A getnonce command fetches a server nonce, then an
 * authenticate command sends the user name, that nonce and a key hashed from nonce, user and
 * password. Both commands go to database c through CursorFetcher. The first reply is read through
 * this class's ResponseKeys, the second through the shared Authenticator.FieldKeys. The result is
 * true only when the second reply's ok is 1, or when no user name is set.
 */
using System;
namespace ApiScript.Translation
{
    internal sealed class NonceAuthenticator : Authenticator
    {
        private static string[] ResponseFields = new string[]
        {
            "ok",
            "code",
            "errmsg",
            "nonce"
        };

        private static FieldPathNode ResponseKeys = FieldPathNode.ParsePaths(NonceAuthenticator.ResponseFields, NonceAuthenticator.ResponseFields);

        private static string AuthenticateCommand = "authenticate";

        private static string UserField = "user";

        public static string NonceField = "nonce";

        private static string KeyField = "key";

        public NonceAuthenticator(MongoConnection c) : base(c)
        {
        }

        /// <summary>
        /// c is the target database and e collects error text. result starts false, so an exception
        /// caught below yields false after its message is passed to e.MN.
        /// </summary>
        public override bool Authenticate(string c, PathBuilder e)
        {
            bool result = false;
            bool t;
            if ((t = ((this.UserName != null))))
            {
                byte[] array = NonceAuthenticator.BuildGetNonceCommand();
                FindRequest2 request = new FindRequest2(c, ProtocolConstants.CommandCollection, this.Connection.GetSettings().ekr);
                request.LimitValue = -1;
                request.Query = array;
                try
                {
                    string s = null;
                    CursorFetcher cursor = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), NonceAuthenticator.ResponseKeys));
                    // Only the first reply row is read; a nonce value that is not a string fails
                    // the cast and lands in the catch.
                    cursor.MoveNext();
                    if ((t = Authenticator.IsOk(cursor, NonceAuthenticator.ResponseKeys.GetIndexOf("ok"))))
                    {
                        s = (string)cursor.GetValue(NonceAuthenticator.ResponseKeys.GetIndexOf(NonceAuthenticator.NonceField));
                        cursor.Close();
                    }
                    else
                    {
                        e.MN(ErrorMessages.Format("The nonce is invalid key for user authentication, {0}, {1}.", new object[]
                        {
                            cursor.GetValue(NonceAuthenticator.ResponseKeys.GetIndexOf("code")),
                            cursor.GetValue(NonceAuthenticator.ResponseKeys.GetIndexOf(""))
                        }));
                        cursor.Close();
                        result = false;
                        return result;
                    }
                    byte[] b;
                    // When settings l compares at or above ServerVersion.Version5_1, the overload
                    // that adds $db equal to c is used.
                    if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                    {
                        b = NonceAuthenticator.BuildAuthenticateCommand(this.UserName, this.Password, s);
                    }
                    else
                    {
                        b = NonceAuthenticator.BuildAuthenticateCommand(this.UserName, this.Password, s, c);
                    }
                    request.Query = b;
                    // The second reply uses the shared FieldKeys map, so ok and the two values in
                    // the failure message are read at positions 0, 1 and 2.
                    CursorFetcher cursor2 = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), Authenticator.FieldKeys));
                    cursor2.MoveNext();
                    if ((t = Authenticator.IsOk(cursor2, 0)))
                    {
                        result = true;
                    }
                    else
                    {
                        e.MN(ErrorMessages.Format("Authentication failed, {0}, {1}.", new object[]
                        {
                            cursor2.GetValue(1),
                            cursor2.GetValue(2)
                        }));
                    }
                    cursor2.Close();
                }
                catch (Exception ex)
                {
                    e.MN(StringHelper.sY(ex));
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        private static byte[] BuildAuthenticateCommand(string c, string e, string g)
        {
            byte[] result = NonceAuthenticator.BuildAuthenticateCommand(c, e, g, null);
            return result;
        }

        /// <summary>
        /// Writes authenticate, user, nonce, key and the optional $db in that order. The key is
        /// HashHex(nonce + user + HashHex(user + ":mongo:" + password)); for user "u", password "p"
        /// and nonce "n" that is HashHex("nu" + HashHex("u:mongo:p")).
        /// </summary>
        private static byte[] BuildAuthenticateCommand(string c, string e, string g, string h)
        {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement(NonceAuthenticator.AuthenticateCommand, 1);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginSimpleElement(NonceAuthenticator.UserField, 2);
            writer.SetValue(c);
            writer.EndElement();
            writer.BeginSimpleElement(NonceAuthenticator.NonceField, 2);
            writer.SetValue(g);
            writer.EndElement();
            writer.BeginSimpleElement(NonceAuthenticator.KeyField, 2);
            writer.SetValue(NonceAuthenticator.HashHex(g + c + NonceAuthenticator.HashHex(c + ":mongo:" + e)));
            writer.EndElement();
            bool t;
            if (!(t = ((h == null))))
            {
                writer.BeginSimpleElement("$db", 2);
                writer.SetValue(h);
                writer.EndElement();
            }
            writer.EndDocument();
            return writer.ToByteArray();
        }

        /// <summary>
        /// Runs the UTF-8 bytes through SharedHelpers.ComputeMd5 and renders each result byte as
        /// two lowercase hex digits (0x0a becomes "0a"), so the text has twice as many characters
        /// as the digest has bytes. Any exception is rethrown wrapped in BsonFormatException.
        /// </summary>
        private static string HashHex(string c)
        {
            string result;
            try
            {
                byte[] array = Utf8StringWriter.ToUtf8Bytes(c);
                byte[] array2 = SharedHelpers.ComputeMd5(array);
                PathBuilder builder = new PathBuilder();
                int i = 0;
                bool t;
                for (; t = (i < array2.Length); i++)
                {
                    string text = string.Format("{0:x2}", array2[i]);
                    builder.MN(text);
                }
                result = builder.ToString().ToLower();
            }
            catch (Exception innerException)
            {
                throw new BsonFormatException(innerException);
            }
            return result;
        }

        /// <summary>
        /// Builds the one-field document {getnonce: "1"}, with no $db field.
        /// </summary>
        private static byte[] BuildGetNonceCommand()
        {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("getnonce", 1);
            writer.SetValue("1");
            writer.EndElement();
            writer.EndDocument();
            byte[] result = writer.ToByteArray();
            return result;
        }
    }
}
