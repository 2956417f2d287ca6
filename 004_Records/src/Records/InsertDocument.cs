/*
 * Builds an INSERT statement that stores a new document under a required id, then answers with
 * success and id values. Execute rejects a missing 'id', converts the id with CommandBase.X as a
 * string, and turns the columnname, columnvalue and columntype lists into a JSON object through
 * BuildJson and BuildNestedJson. It fills queryTemplate with the escaped table name, the id and
 * the JSON, and sets the result on the inherited cds object. The formatter output reaches
 * WriteResult, and failures go through CommandBase.l before being rethrown as PluginException.
 */
using System;

namespace Records
{
    /// <summary>
    /// The insert procedure.
    /// </summary>
    internal class InsertDocument : CommandBase, ICommand
    {
        private IRequest context = null;

        public void Execute(IRequest context)
        {
            this.context = context;
            // cds is not declared in this class, so it comes from CommandBase; this.d(this) runs
            // before cds and the new formatter are used.
            this.d(this);
            cdr = new ResultFormatter (this.context);
            CommandBase.s(this.context, cds);

            if (ArgumentHelper.g()) {
                ArgumentHelper.je(this.context, null);
                cds.Pc("UsePlatformHTTPClient=true");
            }
            
            string server = this.context.Dq("server");
            string tableName = this.context.Dq("TableName");
            string id = this.context.Dq("id");
            // A missing id stops the insert with a ServiceException before any statement is built,
            // because the INSERT needs an explicit KEY value.
            if(ArgumentHelper.Md(id)) {
                throw new ServiceException("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
            }	else {
                id = CommandBase.X(id, "string");
            }

            string json = BuildJson(this.context);
		
            string template = queryTemplate;
            // Doubling backticks keeps a backtick in the table name from ending the `{0}` quoting.
            // The three entries fill {0}, {1} and {2} in order; for example, table my`b gives
            // INSERT INTO `my``b` (KEY, VALUE) VALUES (<id>, <json>).
            string[] values = new string[] {tableName.Replace("`", "``"), id, json};
            String query = ArgumentHelper.eX(template, values);
		
            cds.Pe(query);
            cds.PO (CommandBase.v (server, CommandBase.cdo));
            cds.g ("application/xml");
            
            this.cdr.J(true);
            this.cdr.MU('.');
            this.cdr.v(null, "/", true);
                                
            try
            {
                ResultList<ResultRow> results = new ResultList<ResultRow> ();
                cds.Pf (cds.n());
                CommandBase.Q(this.context, cds);
                results = this.cdr.m();

                WriteResult(this.context, results);
            }
            catch (Exception ex)
            {
                CommandBase.l(this.context, cds, ex);
                throw new PluginException(ex);
            }
        }
	
        /// <summary>
        /// Converts a HashTable to a json string.
        /// </summary>
        /// <param name="jsonArgs"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private String BuildNestedJson(ResultList<string> jsonArgs, ValueMap args)
        {
            JsonBuilder builder = new JsonBuilder ();
            using (ResultEnumerator<string> keys = jsonArgs.R())
            {
                while (keys.MoveNext())
                {
                    string key = keys.Current;
                    // Underscores act as nesting separators: column address_city with value Paris
                    // is added at /json/address/city. Values are taken with ToString() and are
                    // never passed through CommandBase.X, so columntype has no effect on nested
                    // fields.
                    builder.u("/json/" + key.Replace("_", "/"), args.T(key).ToString());
                }
            }

            builder.a (false);
    
            string json = builder.ToString();
            // inner is cut from json with positions 1 and json.Length - 1, and BuildJson splices
            // it into its own object after the plain fields.
            string inner = StringUtil.d(json, 1, json.Length - 1);

            return inner;
        }
	
        /// <summary>
        /// Converts specified columns to a JSON string usable when inserting a Couchbase document.
        /// </summary>
        /// <param name="stmt"></param>
        /// <returns></returns>
        private string BuildJson(IRequest stmt)
        {
            ValueMap hash = new ValueMap();
            ResultList<string> jsonArgs = new ResultList<string>();
            // The exact text "{ " doubles as the nothing-written-yet check, so commas appear only
            // between fields.
            String sql = "{ ";
		
            for (int i = 0; i < stmt.Dt("columnname"); i++) {
                string column = stmt.Yr("columnname", i);
                // Names that contain an underscore are held back for BuildNestedJson. All other
                // names are written at once, with their value converted by CommandBase.X using the
                // columntype at the same index.
                if (column.IndexOf("_") > -1) {
                    jsonArgs.Add(column);
                    hash.e(column, stmt.Yr("columnvalue", i));
                } else  {
                    if (!sql.Equals("{ ")) {
                        sql += ",";
                    }

                    string value = CommandBase.X(stmt.Yr("columnvalue", i), stmt.Yr("columntype", i));
                    // Backslashes are escaped before quotes so that the backslash added for a
                    // quote is not doubled; for example, column a"b is written as "a\"b": followed
                    // by the value.
                    sql += "\"" + column.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\": " + value ;
                }
            }
		
            if (hash.d() > 0) {
                if (!sql.Equals("{ ")) {
                    sql += ",";
                }
                // Nested fields always follow the plain ones, with a comma only if a plain field
                // was written. For example, name and address_city give the name pair first, then a
                // comma, then the nested part.
                sql += this.BuildNestedJson(jsonArgs, hash);
            }
            sql += " }";
		
            return sql;
        }

        /// <summary>
        /// builds our return recordset for insert calls.
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="results"></param>
        private void WriteResult(IRequest stmt, ResultList<ResultRow> results)
        {
            ResultRow row = results.g(0);
            // Concatenating a bool with "" writes True or False, depending on whether the status
            // value equals "success".
            stmt.YH ("success", "" + row.Kr ("status").Equals("success"));
            // The id output is the raw request value rather than the CommandBase.X form, because
            // the converted id existed only as a local in Execute.
            stmt.YH ("id", stmt.Dq ("id"));
            stmt.DK();
        }
        /// <summary>
        /// The placeholders receive the backtick-escaped table name, the converted id and the JSON
        /// object, in that order.
        /// </summary>
        private string queryTemplate = "INSERT INTO `{0}` (KEY, VALUE) VALUES ({1}, {2})";
        public string GetDescription()
        {
            string description = BuildDescription ();
            return description;
        }

        protected internal virtual string BuildDescription()
        {
            string description = "<rsb:info desc='Inserts a new document in the bucket specified.'>"+CommandBase.g+"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=tablename             desc='The table where the document will be inserted.'/><input name=server                desc='The address of the Couchbase server.'/><input name=id                    desc='The unique id for the document.'/><input name=columnname#           desc='The name of the column to be inserted.'/><input name=columnvalue#          desc='The value of the column to be inserted.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return description;
        }
    }
}
