/*
 * Builds a N1QL INSERT for one new document, using the id input as key and a JSON object built
 * from the column pairs as value, and reports whether the first parsed result has status success.
 * YG follows the same sequence as sQH: it quotes and escapes the id, builds the value, and fills
 * insertStatement through sOB.uo. It then sets up a and cdf and issues the call inside a try block
 * that passes failures to A and rethrows them as sOt. BuildDocument writes plain names as direct
 * pairs. Names containing an underscore are collected and handed to BuildNestedPairs, which turns
 * each into a slash path for sQy.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace ck150m
{
    internal class sQt : sMZ, IM
    {
        private stK input;
    
        public void YG(stK stkVar)
        {
            input = stkVar;
            d(this);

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

            // An empty id is rejected before any request is built, so the id[0] checks below never
            // see an empty string.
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
            // Backslashes are escaped before quotes so the added escape backslashes are not
            // doubled; for example, ab becomes "ab" and a\b becomes "a\\b".
            id = "\"" + id.Substring(1, id.Length - 2).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

            string columnsAndData = BuildDocument(input);
            // Backticks in the table name are doubled so the name cannot end the backtick-quoted
            // {0} slot early.
            string statement = sOB.uo(insertStatement, tableName.Replace("`", "``"), id, columnsAndData);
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

        // Generates a list of JSON pairs from the aliases that contain underscores
        private string BuildNestedPairs(sBM<string> aliases, sBL columnKeyIndex)
        {
            sQy sb = new sQy();
            foreach (string alias in aliases)
            {
                // Each underscore splits into a path level, so address_city with value "Paris" is
                // passed to sQy as /json/address/city with that value text.
                sb.K("/json/" + alias.Replace("_", "/"), columnKeyIndex.m(alias).ToString());
            }
            sb.x(false);

            string s = sb.ToString();
            // Drops the first and last character of the sQy text so that what remains can be
            // spliced after BuildDocument's own pairs inside its braces.
            string fs = seP.s(s, 1, s.Length - 1);

            return fs;
        }

        // Generates a KV object of the columns and their values
        private string BuildDocument(stK a)
        {
            sBL columnKeyIndex = new sBL();             // Maps unqualified keys to qualified ones.
            sBM<string> leafAliases = new sBM<string>();         // Stores any aliases that contain underscore '_' characters

            // Values are copied verbatim and only names are escaped, so each columnvalue must
            // already be JSON; for example, name/"Bob" gives { "name": "Bob" }, and no columns
            // give "{  }".
            string fs = "{ ";
            for (int i = 0; i < a.FM("columnname"); i++)
            {
                String columnName = a.Dv("columnname", i);

                // Names containing an underscore skip the direct pair and are kept with their
                // value for BuildNestedPairs, so address_city is written as a nested path, not as
                // a flat key.
                if (columnName.IndexOf("_") > -1)
                {
                    leafAliases.Add(columnName);
                    columnKeyIndex.vv(columnName, a.Dv("columnvalue", i));
                }
                else
                {
                    if (!fs.Equals("{ ")) fs += ",";
                    fs += "\"" + a.Dv("columnname", i).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\": " + a.Dv("columnvalue", i);
                }
            }

            if (columnKeyIndex.m() > 0)
            {
                // A comma is added only if direct pairs were already written, so an object holding
                // only nested names does not start with a comma.
                if (!fs.Equals("{ ")) fs += ",";
                fs += BuildNestedPairs(leafAliases, columnKeyIndex);
            }

            fs += " }";

            return fs;
        }

        // Processes the results that are expected
        private void ProcessResults(stK a, sBM<sje> s)
        {

            sje results = s.g(0);
            // Only the first parsed result decides success; "" + bool gives "True" or "False".
            a.DY("success", "" + results.GetAttr("status").Equals("success"));
            // Reports the raw id input, not the quoted and escaped key used in the statement.
            a.DY("id", a.Fk("id"));
            a.Fe();
        }
        
        public string vt()
        {
            string str = Q();
            return str;
        }

        protected internal virtual string Q()
        {
            string msgInfo = "<rsb:info desc='Inserts a new document in the bucket specified.'>" + sMZ.G + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=tablename             desc='The table where the document will be inserted.'/><input name=server                desc='The address of the Couchbase server.'/><input name=id                    desc='The unique id for the document.'/><input name=columnname#           desc='The name of the column to be inserted.'/><input name=columnvalue#          desc='The value of the column to be inserted.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return msgInfo;
        }
        
        /// <summary>
        /// {0} is the table, {1} the quoted id and {2} the JSON object, for example INSERT INTO
        /// `users` (KEY, VALUE) VALUES ("u1", { "name": "Bob" }).
        /// </summary>
        private string insertStatement = "INSERT INTO `{0}` (KEY, VALUE) VALUES ({1}, {2})";
    }
}
