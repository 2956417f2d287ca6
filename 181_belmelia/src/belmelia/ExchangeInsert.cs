/*
 * Runs an insert into an Exchange folder. Wf prepares the shared request through the base class,
 * then adds the folder, the invitation mode and one set of field entries for each inserted schema
 * column. It passes the request to context.IH together with this object. Nf takes a result row and
 * records one affected row plus any returned ItemId on the context that Wf saved, so Wf must run
 * before Nf.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace belmelia {
    internal class ExchangeInsert : ExchangeStatementBase, Yl, zY {
        private QQU insertContext;

        public void Wf(QQU context) {
            // Stored so that Nf, which only receives a row, can write its results back to the same
            // context.
            insertContext = context;
            Initialize(context, true);
            QdM tableInfo = insertContext.mU();
            tableInfo.gx("query:table", TableName);
            tableInfo.gx("connectionobject", Connection.aI("connectionobject"));
            Request.gx("url", insertContext.OO("server"));
            Request.gx("foldername", TableName.ToLower());
            Request.gx("folderid", Statement.e());
            QTT columnList = new QTT();
            Statement.i(columnList, Query.s().Pg());
            QOF values = Statement.o();
            checked {
                // Rejects an insert whose value set reports zero entries, before any field entries
                // are added.
                bool flag = values.c() == 0;
                string invitationMode;
                vvU column;
                string columnName;
                string xpath;

                if (flag) {
                    throw new OW("ExchangeError", "You must specify column(s) to insert");
                }

                flag = values.ContainsKey("SendMeetingInvitations");

                if (flag) {
                    // Matched without regard to case by lower-casing, then stored in the canonical
                    // casing; for example sendonlytoall becomes SendOnlyToAll, and any other value
                    // throws.
                    invitationMode = ((string)values.w("SendMeetingInvitations")).ToLower();
                    flag = invitationMode.Equals("sendtonone");

                    if (flag) {
                        Request.gx("sendmeetinginvitations", "SendToNone");
                    } else {
                        flag = invitationMode.Equals("sendonlytoall");
                        if (flag) {
                            Request.gx("sendmeetinginvitations", "SendOnlyToAll");
                        } else {
                            flag = invitationMode.Equals("sendtoallandsavecopy");

                            if (flag) {
                                Request.gx("sendmeetinginvitations", "SendToAllAndSaveCopy");
                            } else {
                                throw new OW("ExchangeError", "Accepted values for SendMeetingInvitations are SendToNone, SendOnlyToAll, and SendToAllAndSaveCopy.");
                            }
                        }
                    }
                }

                vvU[] array = TableSchema.q();
                int num = array.Length - 1;

                for (int i = 0; i <= num; i++) {
                    column = array[i];
                    columnName = column.w();
                    // Only schema columns that have a supplied value and are not pseudo columns
                    // become fields; pseudo columns reach the request separately through
                    // ApplyPseudoColumns.
                    flag = (values.ContainsKey(columnName) && ExchangeStatementBase.IndexOfIgnoreCase(PseudoColumns, columnName) == -1);

                    if (flag) {
                        xpath = column.dE("other:XPath");
                        // Every '#' is stripped from a schema XPath before it is used.
                        flag = (!rH.Le(xpath) && xpath.IndexOf('#') > -1);

                        if (flag) {
                            xpath = xpath.Replace("#", "");
                        }

                        // Without a schema XPath, the path is built from the table's item path;
                        // for example table Contacts and column GivenName give
                        // /Items/Contact/GivenName.
                        xpath = (rH.Le(xpath) ? ExchangeStatementBase.GetItemXPath(TableName) + "/" + columnName : xpath);
                        // The four field keys share a trailing #, and each set is written once per
                        // qualifying column, in schema order.
                        Request.gx("fieldotherxpath#", xpath);
                        Request.gx("fieldotherindex#", rH.Do(column.dE("other:FieldIndex"), ""));
                        Request.gx("fieldname#", columnName);
                        Request.gx("fieldvalue#", (string)values.w(columnName));
                    }
                }

                ApplyPseudoColumns();
                ResultBuffer.Clear();
                context.IH(new Avd(), Request, this);
            }
        }

        public string WI() {
            string result = "";
            return result;
        }

        public void Nf(QdM row) {
            // Each row handled here records @affectedrows as 1, and ItemId is written in a second
            // step only when the row carries one.
            insertContext.gC("@affectedrows", "1");
            insertContext.mW();
            bool flag = !rH.Le(row.BI("ItemId"));

            if (flag) {
                insertContext.gC("ItemId", row.BI("ItemId"));
                insertContext.mW();
            }
        }
    }
}
