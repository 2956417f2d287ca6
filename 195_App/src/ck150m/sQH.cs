/*
 * Builds a N1QL UPDATE for the single document keyed by the id input, passes it with the server
 * address to the request object a, and reports whether the first parsed result has status success.
 * YG reads the inputs, quotes and escapes the id, and joins the column pairs into a SET clause. It
 * then fills updateStatement through sOB.uo and sets up a and cdf before the call. Any exception
 * in the try block goes to A and is rethrown wrapped in sOt.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace ck150m
{
    internal class sQH : sMZ, IM
    {
        private stK input;
    
        public void YG(stK stkVar)
        {
            input = stkVar;
            d(this);

            // A fresh sQF is built from this call's input each time YG runs, so no parser settings
            // carry over between calls.
            cdf = new sQF(input);

            K(input, a);

            if (sOB.A())
            {
                sOB.IC(input, null);
                a.hr("UsePlatformHTTPClient=true");
            }

            string server = input.Fk("server");
            string tableName = input.Fk("TableName");
            string id = input.Fk("id");

            if (sOB.Kq(id))
            {
                throw new ste("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
            }

            if (id[0] != '"')
            {
                id = "\"" + id;
            }

            if (id[id.Length - 1] != '"')
            {
                id = id + "\"";
            }
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again; for example, a"b becomes "a"b" and then "a\"b".
            id = "\"" + id.Substring(1, id.Length - 2).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

            string columnsAndData = BuildSetClause(input);

            // Backticks in the table name are doubled so the name stays inside the backtick-quoted
            // {0} slot.
            string statement = sOB.uo(updateStatement, tableName.Replace("`", "``"), id, columnsAndData);
            a.hB(statement);
            a.hO(E(server, fennevel));
            a.U("application/xml");

            cdf.R(true); // Expand nonexistent tags
            cdf.Q('.');
            cdf.W(null, "/", true);

            // Issue the SQL:
            try
            {
                sBM<sje> results = new sBM<sje>();

                a.hl(a.kH());
                T(input, a);

                results = cdf.n();
                ProcessResults(input, results);

            }
            catch (System.Exception e)
            {
                A(input, a, e);

                throw new sOt(e);
            }

        }

        // Generates the assignments of the SET clause
        private string BuildSetClause(stK a)
        {
            // Names are backtick-quoted and escaped but values are copied verbatim, so each
            // columnvalue must already be a N1QL literal; for example, name/"Bob" and age/5 give
            // `name` = "Bob", `age` = 5, and no columns give "".
            string fs = "";

            for (int i = 0; i < a.FM("columnname"); i++)
            {
                String columnName = a.Dv("columnname", i);

                if (!fs.Equals("")) fs += ", ";
                fs = fs + "`" + a.Dv("columnname", i).Replace("`", "``") + "` = " + a.Dv("columnvalue", i);
            }

            return fs;
        }

        // Processes the results that are expected
        private void ProcessResults(stK a, sBM<sje> s)
        {

            // Only the first parsed result is read; "" + bool yields "True" or "False".
            sje results = s.g(0);
            a.DY("success", "" + results.GetAttr("status").Equals("success"));
            // Echoes the id input as given, not the quoted and escaped form built in YG.
            a.DY("id", a.Fk("id"));
            a.Fe();
        }
        
        public string vt()
        {
            string str = Fc();
            return str;
        }

        protected internal virtual string Fc()
        {
            string msgInfo = "<rsb:info desc='Updates the specified document in a bucket.'>" + sMZ.G + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=tablename             desc='The table where the document will be inserted.'/><input name=server                desc='The address of the Couchbase server.'/><input name=id                    desc='The unique id for the document.'/><input name=columnname#           desc='The name of the column to be inserted.'/><input name=columnvalue#          desc='The value of the column to be inserted.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return msgInfo;
        }
        /// <summary>
        /// {0} is the table, {1} the quoted id and {2} the SET pairs, for example UPDATE `users`
        /// USE KEYS "u1" SET `age` = 5.
        /// </summary>
        private string updateStatement = "UPDATE `{0}` USE KEYS {1} SET {2}";

    }
}
