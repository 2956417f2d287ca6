/*
 * Builds an UPDATE statement that sets the given columns on the document whose key is the required
 * id, and answers with success and id values. Execute rejects a missing 'id' and converts the id
 * with CommandBase.X as a string. It then builds the SET list with BuildSetClause, fills
 * queryTemplate and sets the result on the inherited cds object, with the formatter mapped at the
 * root. WriteResult turns the status comparison into True or False. Failures go through
 * CommandBase.l and are rethrown as PluginException.
 */
using System;

namespace Records
{
    /// <summary>
    /// The update procedure.
    /// </summary>
    internal class UpdateDocument : CommandBase, ICommand
    {
        private IRequest context = null;

        public void Execute(IRequest context)
        {
            this.context = context;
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
            // A missing id stops the update with a ServiceException before any statement exists,
            // because USE KEYS needs a key.
            if(ArgumentHelper.Md(id)) { 
                throw new ServiceException ("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
            }	else {
                id = CommandBase.X (id, "string");
            }

            string setClause = BuildSetClause(this.context);
            string template = queryTemplate;
            // Doubling backticks keeps the table name inside the `{0}` quoting, and the entries
            // fill {0}, {1} and {2}. For example, this gives UPDATE `beer` USE KEYS <id> SET `abv`
            // = <value>.
            string[] values = new string[] {tableName.Replace("`", "``"), id, setClause};
            string query = ArgumentHelper.eX(template, values);

            cds.Pe (query);
            cds.PO (CommandBase.v (server, CommandBase.cdo));
            cds.g ("application/xml");
            
            this.cdr.J(true);
            this.cdr.MU('.');
            this.cdr.v(null, "/", true);

            try
            {
                ResultList<ResultRow> results = new ResultList<ResultRow>();

                cds.Pf (cds.n());
                CommandBase.Q(this.context, cds);
                results = this.cdr.m();

                WriteResult(this.context, results);
            }
            catch (Exception ex)
            {
                CommandBase.l (this.context, cds, ex);
                throw new PluginException(ex);
            }
        }
	
        /// <summary>
        /// Converts specified columns to a SET clause usable when updating a Couchbase document.
        /// </summary>
        /// <param name="stmt"></param>
        /// <returns></returns>
        private string BuildSetClause(IRequest stmt)
        {
            string sql = "";
            // There is one pair per columnname index, with columnvalue and columntype read at the
            // same index, so the three lists must line up. With no columns, the SET list stays
            // empty.
            for (int i = 0; i < stmt.Dt("columnname"); i++) {
                string column = stmt.Yr("columnname", i);
                // A comma and space go before every pair except the first, which is detected by
                // sql still being empty.
                if (!sql.Equals("")) {
                    sql += ", ";
                }
                string value = CommandBase.X(stmt.Yr("columnvalue",i), stmt.Yr("columntype", i));
                // Unlike the insert command, names are not split on underscores: each name is
                // quoted whole with its backticks doubled, so a`b becomes `a``b`.
                sql += "`" + column.Replace("`", "``") + "` = " + value;
            }
		
            return sql;
        }

        /// <summary>
        /// builds our return recordset for update calls.
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="results"></param>
        private void WriteResult(IRequest stmt, ResultList<ResultRow> results)
        {
            ResultRow row = results.g(0);
            // Concatenating a bool with "" writes True or False, depending on whether the status
            // value equals "success".
            stmt.YH("success", "" + row.Kr("status").Equals("success"));
            // The id output is the raw request value rather than the CommandBase.X form, because
            // the converted id lived only in Execute.
            stmt.YH("id", stmt.Dq("id"));
            stmt.DK();
        }
        /// <summary>
        /// The placeholders receive the escaped table name, the converted id and the SET list, in
        /// that order.
        /// </summary>
        private string queryTemplate = "UPDATE `{0}` USE KEYS {1} SET {2}";
        public string GetDescription() 
        {
            string from = BuildDescription ();
            return from;
        }
    
        protected internal virtual string BuildDescription()
        {
            string from = "<rsb:info desc='Updates the specified document in a bucket.'>"+CommandBase.g+"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=tablename             desc='The table where the document will be inserted.'/><input name=server                desc='The address of the Couchbase server.'/><input name=id                    desc='The unique id for the document.'/><input name=columnname#           desc='The name of the column to be inserted.'/><input name=columnvalue#          desc='The value of the column to be inserted.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return from;
        }
    }
}
