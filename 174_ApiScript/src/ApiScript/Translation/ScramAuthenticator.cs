/*
 * Runs a SCRAM-SHA-1 or SCRAM-SHA-256 exchange in three round trips. saslStart carries the
 * client-first message, and the first saslContinue carries the client proof computed from the
 * server-first message. Once the server signature in that reply matches the locally computed one,
 * a second saslContinue with an empty payload must come back ok and done. The private helpers
 * build and parse the comma-separated attribute messages and derive the keys, and the mechanism
 * string selects the hash settings in each of them.
 */
using System;
using System.Security.Cryptography;
namespace ApiScript.Translation
{
    internal sealed class ScramAuthenticator : Authenticator
    {
        private static string[] ResponseFields = new string[]
        {
            "ok",
            "code",
            "errmsg",
            "conversationId",
            "done",
            "payload"
        };

        private static FieldPathNode ResponseKeys = FieldPathNode.ParsePaths(ScramAuthenticator.ResponseFields, ScramAuthenticator.ResponseFields);

        /// <summary>
        /// Compared against "SCRAM-SHA-256" in Authenticate and in each helper to choose between
        /// the two sets of settings.
        /// </summary>
        private string mechanism = null;

        protected internal ScramAuthenticator(MongoConnection c, string d) : base(c)
        {
            this.mechanism = d;
        }

        /// <summary>
        /// c is the database, used as $db on newer servers, and d receives error text; a null
        /// UserName returns true at once. The first try block sends saslStart and keeps the
        /// server-first payload and conversation id. The second computes the proof, verifies the
        /// server and finishes. An exception in either block goes to d.MN and returns false.
        /// </summary>
        public override bool Authenticate(string c, PathBuilder d)
        {
            bool result = false;
            bool t;
            if ((t = ((this.UserName != null))))
            {
                string text = "n,,";
                string text2 = ScramAuthenticator.CreateClientNonce();
                // Client-first message: with user "alice" and nonce "xyz", BuildMessage gives
                // "n,,n=alice,r=xyz". The nonce is kept in text2 because the auth message needs it
                // later.
                string c2 = ScramAuthenticator.BuildMessage(text, this.UserName, null, text2);
                FindRequest2 request = new FindRequest2(c, ProtocolConstants.CommandCollection, this.Connection.GetSettings().ekr);
                request.LimitValue = -1;
                int num;
                try
                {
                    // Only an exact "SCRAM-SHA-256", checked with string.Equals after
                    // StringHelper.JJ, is announced as that mechanism; every other value is sent
                    // as SCRAM-SHA-1.
                    if (!(t = StringHelper.JJ(this.mechanism) || !this.mechanism.Equals("SCRAM-SHA-256")))
                    {
                        if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                        {
                            request.Query = Authenticator.BuildPlainSaslStart("SCRAM-SHA-256", StringHelper.Ja(c2));
                        }
                        else
                        {
                            request.Query = Authenticator.BuildSaslStart("SCRAM-SHA-256", StringHelper.Ja(c2), c);
                        }
                    }
                    else
                    {
                        if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                        {
                            request.Query = Authenticator.BuildPlainSaslStart("SCRAM-SHA-1", StringHelper.Ja(c2));
                        }
                        else
                        {
                            request.Query = Authenticator.BuildSaslStart("SCRAM-SHA-1", StringHelper.Ja(c2), c);
                        }
                    }
                    CursorFetcher cursor = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), ScramAuthenticator.ResponseKeys));
                    cursor.MoveNext();
                    if ((t = Authenticator.IsOk(cursor, ScramAuthenticator.ResponseKeys.GetIndexOf("ok"))))
                    {
                        // payload must be a string and conversationId a boxed int, otherwise the
                        // casts throw into the catch below.
                        c2 = (string)cursor.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("payload"));
                        num = (int)cursor.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("conversationId"));
                        cursor.Close();
                    }
                    else
                    {
                        d.MN(ErrorMessages.Format("The sasl start is invalid for user authentication, {0}, {1}.", new object[]
                        {
                            cursor.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("code")),
                            cursor.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf(""))
                        }));
                        cursor.Close();
                        result = false;
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    d.MN(StringHelper.sY(ex));
                    result = false;
                    return result;
                }
                CursorFetcher cursor2 = null;
                try
                {
                    // Je is applied to the server-first payload before its r, s and i attributes
                    // are read.
                    c2 = StringHelper.Je(c2);
                    // Salted password: the prepared password run through DeriveSaltedPassword with
                    // the salt from StringHelper.Jz and the iteration count, both taken from the
                    // server-first message.
                    byte[] array = ScramAuthenticator.DeriveSaltedPassword(ScramAuthenticator.PreparePassword(this.UserName, this.Password, this.mechanism), StringHelper.Jz(ScramAuthenticator.GetSalt(c2)), ScramAuthenticator.GetIterationCount(c2), this.mechanism);
                    string text3 = "Client Key";
                    string text4 = "Server Key";
                    string text5 = "n,,";
                    // The client key is the HMAC of the salted password with the text "Client
                    // Key"; ComputeHash of it gives the stored key that signs the auth message.
                    byte[] array2 = ScramAuthenticator.Hmac(array, text3, this.mechanism);
                    byte[] b = ScramAuthenticator.ComputeHash(array2, this.mechanism);
                    // Client-final message without the proof: BuildMessage with "n,," as the
                    // channel-binding text and the server nonce gives "c=<Ja of n,,>,r=<server
                    // nonce>" with the trailing comma dropped.
                    string c3 = ScramAuthenticator.BuildMessage(null, null, text5, ScramAuthenticator.GetServerNonce(c2));
                    string c4 = ScramAuthenticator.BuildMessage(null, this.UserName, null, text2);
                    // Auth message: the client-first message without its "n,," header, then the
                    // server-first payload, then the client-final message without proof, joined by
                    // commas.
                    string c5 = StringHelper.CF("{0},{1},{2}", new string[]
                    {
                        c4,
                        c2,
                        c3
                    });
                    byte[] b2 = ScramAuthenticator.Hmac(b, c5, this.mechanism);
                    // Client proof = client key XOR HMAC(stored key, auth message). Both operands
                    // are HMAC outputs for the same mechanism, so Xor's equal-length check passes.
                    byte[] b3 = ScramAuthenticator.Xor(array2, b2);
                    string p = StringHelper.CF("{0},p=", new string[]
                    {
                        c3
                    });
                    // The proof, in the form StringHelper.JR gives, follows "p=" to complete the
                    // client-final message.
                    byte[] array3 = ScramAuthenticator.Concat(StringHelper.CR(p, "UTF-8"), StringHelper.JR(b3));
                    // Expected server signature = HMAC(HMAC(salted password, "Server Key"), auth
                    // message), checked later against the v attribute of the server-final message.
                    byte[] array4 = ScramAuthenticator.Hmac(array, text4, this.mechanism);
                    byte[] b4 = ScramAuthenticator.Hmac(array4, c5, this.mechanism);
                    byte[] b5 = null;
                    if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                    {
                        b5 = Authenticator.BuildSaslContinue(num, array3);
                    }
                    else
                    {
                        b5 = Authenticator.BuildSaslContinueWithDb(num, array3, c);
                    }
                    request.Query = b5;
                    cursor2 = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), ScramAuthenticator.ResponseKeys));
                    cursor2.MoveNext();
                    if ((t = Authenticator.IsOk(cursor2, ScramAuthenticator.ResponseKeys.GetIndexOf("ok"))))
                    {
                        c2 = (string)cursor2.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("payload"));
                        num = (int)cursor2.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("conversationId"));
                        // The closing saslContinue, with an empty payload and the new conversation
                        // id, is built here but sent only after the signature check below
                        // succeeds.
                        if (!(t = ((this.Connection.GetSettings().l.CompareTo(ServerVersion.Version5_1) >= 0))))
                        {
                            b5 = Authenticator.BuildSaslContinue(num, new byte[0]);
                        }
                        else
                        {
                            b5 = Authenticator.BuildSaslContinueWithDb(num, new byte[0], c);
                        }
                        cursor2.Close();
                    }
                    else
                    {
                        d.MN(ErrorMessages.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[]
                        {
                            cursor2.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("code")),
                            cursor2.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf(""))
                        }));
                        cursor2.Close();
                        result = false;
                        return result;
                    }
                    c2 = StringHelper.Je(c2);
                    byte[] b6 = StringHelper.CR(ScramAuthenticator.GetVerifier(c2), "UTF-8");
                    byte[] b7 = StringHelper.JR(b4);
                    // The server's v attribute as UTF-8 bytes must equal JR of the expected
                    // signature byte for byte. A mismatch reports both values and leaves result
                    // false.
                    if ((t = ScramAuthenticator.BytesEqual(b6, b7)))
                    {
                        request.Query = b5;
                        CursorFetcher cursor3 = new CursorFetcher(this.Connection, request, new PooledCursorFactory(this.Connection.GetSettings(), ScramAuthenticator.ResponseKeys));
                        cursor3.MoveNext();
                        // Success needs an ok of 1 and a boolean done of true in the last reply;
                        // otherwise the error is reported and result stays false.
                        if (!(t = (!Authenticator.IsOk(cursor3, ScramAuthenticator.ResponseKeys.GetIndexOf("ok")) || !(bool)cursor3.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("done")))))
                        {
                            result = true;
                        }
                        else
                        {
                            d.MN(ErrorMessages.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[]
                            {
                                cursor3.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf("code")),
                                cursor3.GetValue(ScramAuthenticator.ResponseKeys.GetIndexOf(""))
                            }));
                        }
                        cursor3.Close();
                    }
                    else
                    {
                        d.MN(ErrorMessages.Format("The sasl server signature verification is failure, {0}, {1}.", new object[]
                        {
                            ScramAuthenticator.GetVerifier(c2),
                            StringHelper.CB(b7, "UTF-8")
                        }));
                    }
                }
                catch (Exception ex2)
                {
                    d.MN(StringHelper.sY(ex2));
                    result = false;
                    return result;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Takes the bytes StringHelper.sC gives for the hex text from CreateRandomHex and maps
        /// each byte b to the character (b % 93) + 33, in the range '!' (33) to '}' (125). A ','
        /// (44) becomes '-' (45) because commas separate SCRAM attributes. Example: byte 97 gives
        /// 97 % 93 + 33 = 37, which is '%'. If sC throws, the nonce is empty.
        /// </summary>
        private static string CreateClientNonce()
        {
            PathBuilder builder = new PathBuilder("");
            byte[] array = new byte[0];
            try
            {
                array = StringHelper.sC(ScramAuthenticator.CreateRandomHex());
            }
            catch (Exception)
            {
            }
            for (int i = 0; i < array.Length; i++)
            {
                char c = (char)(((int)array[i] & 255) % 93 + 33);
                if (c == ',')
                {
                    c += '\u0001';
                }
                builder.MN(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Compares the lengths first, then the bytes in order, and returns false at the first
        /// difference.
        /// </summary>
        private static bool BytesEqual(byte[] c, byte[] d)
        {
            bool result;
            if (d.Length != c.Length)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < d.Length; i++)
                {
                    if (d[i] != c[i])
                    {
                        result = false;
                        return result;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// GetAttribute returns "" when no 'v' part exists; the text is passed to StringHelper.JJ,
        /// and a true result throws parseMessage_GetVerifier.
        /// </summary>
        private static string GetVerifier(string c)
        {
            string text = ScramAuthenticator.GetAttribute(c, 'v');
            if (StringHelper.JJ(text))
            {
                throw ErrorMessages.CreateException("parseMessage_GetVerifier", "The 'v'(verifier) is invalid key for user authentication.", new object[0]);
            }
            return text;
        }

        /// <summary>
        /// BitConverter renders the 24 random bytes as 48 lowercase hex characters once the dashes
        /// are removed.
        /// </summary>
        private static string CreateRandomHex()
        {
            byte[] bytes = new byte[24];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            string result = BitConverter.ToString(bytes).Replace("-", "").ToLower();
            return result;
        }

        /// <summary>
        /// Adds c as given, then "n=d,", "c=&lt;Ja of e&gt;," and "r=g," for each of d, e, g that
        /// is non-null and non-empty. It then drops the final character unless d, e and g are all
        /// null. Example: ("n,,", "alice", null, "xyz") builds "n,,n=alice,r=xyz," and returns
        /// "n,,n=alice,r=xyz". An empty but non-null argument still triggers the drop, and if Ja
        /// throws, "c=," is written.
        /// </summary>
        private static string BuildMessage(string c, string d, string e, string g)
        {
            PathBuilder builder = new PathBuilder("");
            bool t;
            if (!(t = (c == null || c.Length == 0)))
            {
                builder.MN(StringHelper.CF("{0}", new string[]
                {
                    c
                }));
            }
            if (!(t = (d == null || d.Length == 0)))
            {
                builder.MN(StringHelper.CF("n={0},", new string[]
                {
                    d
                }));
            }
            if (!(t = (e == null || e.Length == 0)))
            {
                string text = "";
                try
                {
                    text = StringHelper.Ja(e);
                }
                catch (Exception)
                {
                }
                builder.MN(StringHelper.CF("c={0},", new string[]
                {
                    text
                }));
            }
            if (!(t = (g == null || g.Length == 0)))
            {
                builder.MN(StringHelper.CF("r={0},", new string[]
                {
                    g
                }));
            }
            string text2 = builder.ToString();
            string result;
            if (!(t = (d == null && e == null && g == null)))
            {
                result = ScramAuthenticator.Substring(text2, 0, text2.Length - 1);
            }
            else
            {
                result = text2;
            }
            return result;
        }

        /// <summary>
        /// Returns the characters from d up to but not including e, with e clamped to the length of
        /// c; d below 0 or above e yields "". Example: ("abc", 1, 10) gives "bc".
        /// </summary>
        private static string Substring(string c, int d, int e)
        {
            PathBuilder builder = new PathBuilder("");
            int num = (e < c.Length) ? e : c.Length;
            string result;
            bool t;
            if (!(t = (d < 0 || d > e)))
            {
                for (int i = d; i < num; i++)
                {
                    builder.MN(c[i]);
                }
                result = builder.ToString();
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Looks through the parts StringUtility.t gives for c and ",", and returns the text after
        /// the first '=' of the first part whose character just before that '=' equals d. For a
        /// part "s=QQ==" and 's' it returns "QQ==", since only the first '=' counts. Returns ""
        /// when no part matches or StringHelper.JJ(c) holds.
        /// </summary>
        private static string GetAttribute(string c, char d)
        {
            bool t;
            if (!(t = StringHelper.JJ(c)))
            {
                string[] array = StringUtility.t(c, ",");
                for (int i = 0; i < array.Length; i++)
                {
                    int num = array[i].IndexOf("=");
                    if ((t = (num > 0 && array[i].ToCharArray()[num - 1] == d)))
                    {
                        string result = ScramAuthenticator.Substring(array[i], num + 1, array[i].Length);
                        return result;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// A missing or non-numeric i attribute makes int.Parse throw FormatException, which is
        /// rethrown as parseMessage_GetICount; other parse exceptions, such as OverflowException,
        /// pass through unchanged.
        /// </summary>
        private static int GetIterationCount(string c)
        {
            int result;
            try
            {
                result = int.Parse(ScramAuthenticator.GetAttribute(c, 'i'));
            }
            catch (FormatException)
            {
                throw ErrorMessages.CreateException("parseMessage_GetICount", "The 'i'(iteration count) is invalid key for user authentication.", new object[0]);
            }
            return result;
        }

        /// <summary>
        /// Rejects a missing 's' part the same way GetVerifier rejects 'v'; the caller passes the
        /// returned text through StringHelper.Jz.
        /// </summary>
        private static string GetSalt(string c)
        {
            string text = ScramAuthenticator.GetAttribute(c, 's');
            if (StringHelper.JJ(text))
            {
                throw ErrorMessages.CreateException("parseMessage_GetSalt", "The 's'(salt) is invalid key for user authentication.", new object[0]);
            }
            return text;
        }

        /// <summary>
        /// Same check for the 'r' part; its value becomes the r attribute of the client-final
        /// message.
        /// </summary>
        private static string GetServerNonce(string c)
        {
            string text = ScramAuthenticator.GetAttribute(c, 'r');
            if (StringHelper.JJ(text))
            {
                throw ErrorMessages.CreateException("parseMessage_GetNonce2", "The nonce is invalid key for user authentication, {0}, {1}.", new object[0]);
            }
            return text;
        }

        /// <summary>
        /// Configures Pbkdf2Context with one pair of settings for SCRAM-SHA-256 and another for
        /// every other mechanism. It then supplies the prepared password c, salt d and iteration
        /// count e, calls m() and returns E().
        /// </summary>
        private static byte[] DeriveSaltedPassword(string c, byte[] d, int e, string g)
        {
            Pbkdf2Context pbkdf2 = new Pbkdf2Context();
            if (StringHelper.SY(g, "SCRAM-SHA-256"))
            {
                pbkdf2.j(2);
            }
            else
            {
                pbkdf2.j(0);
            }
            pbkdf2.y(1);
            if (StringHelper.SY(g, "SCRAM-SHA-256"))
            {
                pbkdf2.Q(256);
            }
            else
            {
                pbkdf2.Q(160);
            }
            pbkdf2.t(c);
            pbkdf2.A(d);
            pbkdf2.o(e);
            pbkdf2.m();
            return pbkdf2.E();
        }

        /// <summary>
        /// Runs HmacContext over c with v(2) for SCRAM-SHA-256 and v(0) otherwise; Authenticate
        /// uses it to turn the client key into the stored key.
        /// </summary>
        private static byte[] ComputeHash(byte[] c, string d)
        {
            HmacContext hmac = new HmacContext();
            if (StringHelper.SY(d, "SCRAM-SHA-256"))
            {
                hmac.v(2);
            }
            else
            {
                hmac.v(0);
            }
            hmac.i(c);
            hmac.t(false);
            hmac.n();
            byte[] result = hmac.E();
            return result;
        }

        /// <summary>
        /// SCRAM-SHA-256 uses the password as given. Otherwise the UTF-8 bytes of user, ":mongo:"
        /// and password are joined ("u" and "p" give "u:mongo:p") and the lowercased Md5Hex of them
        /// is used. A null user drops both the name and ":mongo:", and a null password drops only
        /// the password.
        /// </summary>
        private static string PreparePassword(string c, string d, string e)
        {
            string result;
            if (StringHelper.SY(e, "SCRAM-SHA-256"))
            {
                result = d;
            }
            else
            {
                byte[] array = new byte[0];
                if (c != null)
                {
                    array = ScramAuthenticator.Concat(StringHelper.CR(c, "UTF-8"), StringHelper.CR(":mongo:", "UTF-8"));
                }
                if (d != null)
                {
                    array = ScramAuthenticator.Concat(array, StringHelper.CR(d, "UTF-8"));
                }
                result = ScramAuthenticator.Md5Hex(array).ToLower();
            }
            return result;
        }

        /// <summary>
        /// Returns a new array holding c followed by d; for [1,2] and [3] the result is [1,2,3].
        /// </summary>
        private static byte[] Concat(byte[] c, byte[] d)
        {
            byte[] array = new byte[c.Length + d.Length];
            for (int i = 0; i < c.Length; i++)
            {
                array[i] = c[i];
            }
            for (int i = 0; i < d.Length; i++)
            {
                array[c.Length + i] = d[i];
            }
            return array;
        }

        /// <summary>
        /// Runs HmacContext with setting 7 over c and returns the result as rendered by
        /// StringHelper.so.
        /// </summary>
        private static string Md5Hex(byte[] c)
        {
            HmacContext hmac = new HmacContext();
            hmac.v(7);
            hmac.i(c);
            hmac.t(true);
            hmac.n();
            string result = StringHelper.so(hmac.E());
            return result;
        }

        /// <summary>
        /// Passes c to h and d to n on an HmacContext set to 13 for SCRAM-SHA-256 and 11 otherwise,
        /// then returns E().
        /// </summary>
        private static byte[] Hmac(byte[] c, string d, string e)
        {
            HmacContext hmac = new HmacContext();
            if (!(StringHelper.SY(e, "SCRAM-SHA-256")))
            {
                hmac.v(11);
            }
            else
            {
                hmac.v(13);
            }
            hmac.h(c);
            hmac.n(d);
            hmac.t(false);
            hmac.n();
            return hmac.E();
        }

        /// <summary>
        /// Byte-wise XOR of two arrays that must be the same length, throwing the xor error
        /// otherwise; for example 0x0F with 0xF0 gives 0xFF.
        /// </summary>
        private static byte[] Xor(byte[] c, byte[] d)
        {
            int num = c.Length;
            if (d.Length != num)
            {
                throw ErrorMessages.CreateException("xor", "Two different length byte[] occur in XOR computing.", new object[0]);
            }
            byte[] array = new byte[num];
            for (int i = 0; i < num; i++)
            {
                array[i] = (byte)((int)c[i] ^ (int)d[i]);
            }
            return array;
        }
    }
}
