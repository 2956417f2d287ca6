/*
 * Inserts one Exchange item from the values of an INSERT statement. EY runs Initialize, takes the
 * column/value map from the parser and validates SendMeetingInvitations. It adds one group of
 * field entries to the request for each schema column that received a value. It then sends the
 * request through the context's ro with this object as the callback. SJ reports one affected row
 * and, when the server returned an ItemId, publishes it as a second result.
 */
using ceo230G;

using System;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;

namespace ceo230G
{
    internal class ExchangeInsertStatement : ExchangeStatementBase, Sw, JJq
    {
        private dSv insertContext;
        public void EY(dSv c)
        {
            insertContext = c;
            Initialize(c, true);
            lJY Input = insertContext.Jg();
            Input.gg("query:table", this.tableName);
            Input.gg("connectionobject", connection.rE("connectionobject"));
            request.gg("url", insertContext.oJ("server"));
            request.gg("foldername", this.tableName.ToLower());
            request.gg("folderid", parser.l());
            lYJ dictionary_Input = new lYJ();
            parser.w(dictionary_Input, query.l().dY());
            llb dictionary_Insert = parser.u();
            bool j;
            // An insert with no column values is rejected before any request is built further or
            // sent.
            if (dictionary_Insert.I() == 0)
            {
                throw new kU("ExchangeError", "You must specify column(s) to insert");
            }
            bool dictionary_Insert_hasSendMeetingInvitations = dictionary_Insert.ContainsKey("SendMeetingInvitations");
            if (dictionary_Insert_hasSendMeetingInvitations)
            {
                // The value is matched case-insensitively by lower-casing it and rewritten to
                // canonical casing, so "SENDTOALLANDSAVECOPY" becomes "SendToAllAndSaveCopy"; any
                // other value throws kU.
                string SendMeetingInvitations = ((string)dictionary_Insert.v("SendMeetingInvitations")).ToLower();
                j = !SendMeetingInvitations.Equals("sendtonone");
                if (!j)
                {
                    request.gg("sendmeetinginvitations", "SendToNone");
                }
                else
                {
                    j = !SendMeetingInvitations.Equals("sendonlytoall");
                    if (!j)
                    {
                        request.gg("sendmeetinginvitations", "SendOnlyToAll");
                    }
                    else
                    {
                        j = !SendMeetingInvitations.Equals("sendtoallandsavecopy");
                        if (!j)
                        {
                            request.gg("sendmeetinginvitations", "SendToAllAndSaveCopy");
                        }
                        else
                        {
                            throw new kU("ExchangeError", "Accepted values for SendMeetingInvitations are SendToNone, SendOnlyToAll, and SendToAllAndSaveCopy.");
                        }
                    }
                }
            }
            JZS[] columns = tableSchema.s();
            foreach (JZS mColumn in columns)
            {
                string mColumn_name = mColumn.A();
                // Only columns that appear in the insert values and are absent from pseudoColumns
                // become fields; pseudo columns such as ImpersonationUser reach the request
                // through ApplyPseudoColumns instead.
                j = !dictionary_Insert.ContainsKey(mColumn_name) || !(ExchangeStatementBase.u(pseudoColumns, mColumn_name) == -1);
                if (!j)
                {
                    string mOtherXPath = mColumn.it("other:XPath");
                    j = qd.Ft(mOtherXPath) || !(mOtherXPath.IndexOf('#') > -1);
                    if (!j)
                    {
                        mOtherXPath = mOtherXPath.Replace("#", "");
                    }
                    // A '#' in the schema XPath is stripped, and a column with no schema XPath
                    // falls back to the table's item path plus its name, e.g. table "Contacts" and
                    // column "GivenName" give "/Items/Contact/GivenName".
                    mOtherXPath = (qd.Ft(mOtherXPath) ? ExchangeStatementBase.I(this.tableName) + "/" + mColumn_name : mOtherXPath);
                    // The four '#'-suffixed keys are written in the same order for every column,
                    // keeping each column's XPath, index, name and value together.
                    request.gg("fieldotherxpath#", mOtherXPath);
                    request.gg("fieldotherindex#", qd.yq(mColumn.it("other:FieldIndex"), ""));
                    request.gg("fieldname#", mColumn_name);
                    request.gg("fieldvalue#", (string)dictionary_Insert.v(mColumn_name));
                }
            }
            ApplyPseudoColumns();
            rowBuffer.Clear();
            c.ro(new lev(), request, this);
        }
        public string SU()
        {
            string c = "";
            return c;
        }
        public void SJ(lJY dictionary_Result)
        {
            // Ji is called once for the affected-row result and a second time when an ItemId came
            // back, so callers see one or two results.
            insertContext.PV("@affectedrows", "1");
            insertContext.Ji();
            bool j = qd.Ft(dictionary_Result.Fb("ItemId"));
            if (!j)
            {
                insertContext.PV("ItemId", dictionary_Result.Fb("ItemId"));
                insertContext.Ji();
            }
        }
    }
}
