/*
 * Holds the state and helpers shared by the Exchange statement classes. Initialize must run first.
 * It binds the context, connection and query, builds the request with connection settings and
 * fault XPaths, and parses the query into tableName, tableSchema, statementType and parser. Static
 * helpers map a column type code to an Edm type name and a table name to an item XPath, and search
 * a name list ignoring case. O, v and R each build a separate lookup request and run it through
 * the context's Po to fetch an item change key, an item id or a folder change key, throwing kU
 * when none comes back.
 */
using ceo230G;

using System;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;

namespace ceo230G
{
    internal class ExchangeStatementBase
    {
        protected internal llP rowBuffer = new llP();
        protected internal vS connection = null;
        protected internal JvG query = null;
        protected internal dSv context = null;
        protected internal lJY request = null;
        private static string MessageXPath = "/Items/Message";
        private static string ContactXPath = "/Items/Contact";
        private static string CalendarItemXPath = "/Items/CalendarItem";
        private static string TaskXPath = "/Items/Task";
        private static string FolderXPath = "/Folders/Folder";
        private static string[] FaultStringXPaths = { "/Envelope/Body/Fault/faultstring" };
        private static string[] FaultCodeXPaths = { "/Envelope/Body/Fault/faultcode" };
        protected internal lOZ parser = null;
        protected internal JcI statementType;
        protected internal string tableName;
        protected internal SO tableSchema;
        /// <summary>
        /// Names listed here are kept out of the insert field list through u; ApplyPseudoColumns
        /// reads them, together with sharedmailboxemail, as request settings.
        /// </summary>
        protected internal string[] pseudoColumns = new string[] { "ImpersonationUser", "ImpersonationType", "ParentFolderName", "SendMeetingInvitations" };

        /// <summary>
        /// Order matters: request must exist before ExchangeConnectionHelper.X writes into it, X
        /// runs after qd.FE so it sees whatever that call put into request, and PrepareQuery runs
        /// last because EY implementations use tableName, tableSchema and parser as soon as this
        /// returns.
        /// </summary>
        protected internal void Initialize(dSv c, bool h)
        {
            context = c;
            connection = (vS)c.ox("connection");
            query = (JvG)context.ox("query");
            request = c.Jg();
            qd.FE(c.JE(), request, false);
            ExchangeConnectionHelper.X(c, request);
            qd.yK(request, FaultStringXPaths, FaultCodeXPaths);
            PrepareQuery();
        }
        ///This is a helper method that parses and prepares the query.
        private void PrepareQuery()
        {
            // When there is no query, or query.X() is true, nothing is set, so tableName,
            // tableSchema and parser keep their defaults for callers that use them next.
            bool c = query == null || query.X();
            if (!c)
            {
                statementType = query.f();
                // Only Select, Delete, Insert and Update are accepted; any other type throws kU
                // naming the operation through OY.jV.
                c = statementType != JcI.Select && statementType != JcI.Delete && statementType != JcI.Insert && !(statementType == JcI.Update);
                if (!c)
                {
                    this.tableName = query.l().VL();
                    tableSchema = OY.X(context, this.tableName);
                    // The connection's SupportEnhancedSQL setting is read with true passed as the
                    // second argument to km.
                    parser = new lOZ(query.l(), tableSchema, statementType, connection.km("SupportEnhancedSQL", true));
                }
                else
                {
                    throw new kU("Invalid Statement", "Unsupported operation " + OY.jV(statementType));
                }
            }
        }
        

        /// <summary>
        /// Maps the code from c.j() to a type name: 8 gives Edm.Double, 7 Edm.Decimal, 3
        /// Edm.Boolean, 17 Edm.Time, 5 or 6 Edm.DateTime, 11 Edm.Int32, 12 Edm.Int64, and every
        /// other code Edm.String.
        /// </summary>
        public static string X(JZS c)
        {
            string h = "";
            string i;
            bool j = c.j() != 8;
            if (!j)
            {
                h = "Edm.Double";
            }
            else
            {
                j = c.j() != 7;
                if (!j)
                {
                    h = "Edm.Decimal";
                }
                else
                {
                    j = c.j() != 3;
                    if (!j)
                    {
                        h = "Edm.Boolean";
                    }
                    else
                    {
                        j = c.j() != 17;
                        if (!j)
                        {
                            h = "Edm.Time";
                        }
                        else
                        {
                            j = c.j() != 5 && c.j() != 6;
                            if (!j)
                            {
                                h = "Edm.DateTime";
                            }
                            else
                            {
                                j = c.j() != 11;
                                if (!j)
                                {
                                    h = "Edm.Int32";
                                }
                                else
                                {
                                    j = c.j() != 12;
                                    if (!j)
                                    {
                                        h = "Edm.Int64";
                                    }
                                    else
                                    {
                                        h = "Edm.String";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            i = h;
            return i;
        }
        /// <summary>
        /// Lower-cases the name and compares it with calendar, contacts, tasks and folders.
        /// Calendar_ModifiedOccurrences is matched through qd.yx and gets the calendar path plus
        /// /ModifiedOccurrences/Occurrence. Every other name, e.g. "Inbox", falls back to
        /// /Items/Message. Callers append a field, as in /Items/Task/ItemId@ChangeKey for "Tasks".
        /// </summary>
        public static string I(string c)
        {
            string h;
            bool i = !c.ToLower().Equals("calendar");
            if (!i)
            {
                h = "/Items/CalendarItem";
            }
            else
            {
                i = !c.ToLower().Equals("contacts");
                if (!i)
                {
                    h = "/Items/Contact";
                }
                else
                {
                    i = !c.ToLower().Equals("tasks");
                    if (!i)
                    {
                        h = "/Items/Task";
                    }
                    else
                    {
                        i = !c.ToLower().Equals("folders");
                        if (!i)
                        {
                            h = "/Folders/Folder";
                        }
                        else
                        {
                            i = !qd.yx(c, "Calendar_ModifiedOccurrences");
                            if (!i)
                            {
                                h = "/Items/CalendarItem" + "/ModifiedOccurrences/Occurrence";
                            }
                            else
                            {
                                h = "/Items/Message";
                            }
                        }
                    }
                }
            }
            return h;
        }
        /// <summary>
        /// Returns the index of the first entry equal to h after lower-casing both sides, or -1
        /// when none matches; for pseudoColumns and "parentfoldername" it returns 2.
        /// </summary>
        public static int u(string[] c, string h)
        {
            int j = -1;
            for (int i = 0; i < c.Length; i++)
            {
                bool m = !c[i].ToLower().Equals(h.ToLower());
                if (!m)
                {
                    j = i;
                    break;
                }
            }
            return j;
        }
        /// <summary>
        /// Fetches the current change key of item h in folder c with a separate lookup. It starts
        /// from a fresh context.Jg() dictionary and lets ExchangeConnectionHelper.X fill it. It
        /// then sets the connection values and fieldotherxpath, e.g. "calendar" gives
        /// /Items/CalendarItem/ItemId@ChangeKey. Only the first row from Po is read, and kU is
        /// thrown when qd.Ft is true for its ItemChangeKey.
        /// </summary>
        public string O(string c, string h)
        {
            string o;
            string i = "<t:IsEqualTo><t:FieldURI FieldURI=\"item:ItemId\" /><t:FieldURIOrConstant><t:Constant Value=\"" + h + "\" /></t:FieldURIOrConstant></t:IsEqualTo>";
            string j = "";
            lJY m = context.Jg();
            ExchangeConnectionHelper.X(context, m);
            m.gg("foldername", c.ToLower());
            m.gg("connectionobject", connection.rE("connectionobject"));
            m.gg("fieldname", "itemchangekey");
            m.gg("__httptestfile", request.Fb(""));
            m.gg("__genhttptestfile", request.Fb(""));
            m.gg("server", connection.rE("server"));
            m.gg("platform", connection.rE("platform"));
            m.gg("user", connection.rE("user"));
            m.gg("password", connection.rE("password"));
            m.gg("logfile", connection.rE("logfile"));
            m.gg("verbosity", connection.rE("verbosity"));
            m.gg("fieldotherxpath", I(c) + "/ItemId@ChangeKey");
            m.gg("url", context.oJ("server"));
            //impersonation properties of the connection should also be applied to this request
            m.gg("ImpersonationUser", request.Fb("ImpersonationUser"));
            // ImpersonationType defaults to PrincipalName when qd.Ft is true for the main
            // request's value, while ImpersonationUser is passed on as it is.
            string ImpersonationType = (qd.Ft(request.Fb("ImpersonationType")) ? "PrincipalName" : request.Fb("ImpersonationType"));
            m.gg("ImpersonationType", ImpersonationType);
            m.gg("itemid", h);
            m.gg("select", "");
            lJY[] q = context.Po(new lSU(), m);
            string r;
            bool s = qd.Ft(q[0].Fb("ItemChangeKey"));
            if (!s)
            {
                j = q[0].Fb("ItemChangeKey");
            }
            else
            {
                throw new kU("ExchangeError", "Server did not return ItemChangeKey.");
            }
            r = j;
            return r;
        }
        /// <summary>
        /// Looks up an item id in folder c with filter h. Unlike O, it first passes the main
        /// request and mInput to qd.FE, as Initialize does with the context's JE(). The value comes
        /// from the second row (index 1) that Po returns: the first key there ending in the
        /// lowercase text itemid@id is chosen. kU is thrown when qd.Ft is true for that key's
        /// value.
        /// </summary>
        public string v(string c, string h)
        {
            string r;
            string i = "";
            lJY mInput = context.Jg();
            qd.FE(request, mInput, false);
            mInput.gg("foldername", c.ToLower());
            mInput.gg("filter", h);
            mInput.gg("connectionobject", connection.rE("connectionobject"));
            mInput.gg("fieldname", "itemid");
            mInput.gg("server", connection.rE("server"));
            mInput.gg("platform", connection.rE("platform"));
            mInput.gg("user", connection.rE("user"));
            mInput.gg("password", connection.rE("password"));
            mInput.gg("logfile", connection.rE("logfile"));
            mInput.gg("fieldotherxpath", I(c) + "/ItemId@Id");
            mInput.gg("select", "");
            lJY[] mOutput = context.Po(new lee(), mInput);
            string mValue = "";
            string[] mOutputKeys = mOutput[1].JU();
            foreach (string mKey in mOutputKeys)
            {
                if (mKey.EndsWith("itemid@id"))
                {
                    mValue = mKey;
                    break;
                }
            }
            bool ag = qd.Ft(mOutput[1].Fb(mValue));
            if (!ag)
            {
                i = mOutput[1].Fb(mValue);
            }
            else
            {
                throw new kU("ExchangeError", "Server did not return ItemId.");
            }
            r = i;
            return r;
        }
        /// <summary>
        /// Fetches the change key of folder h. Every row from Po is scanned, and a later row with a
        /// FolderChangeKey overwrites an earlier one, so the last such value wins; kU is thrown
        /// when none was found. For example, "folders" gives /Folders/Folder/FolderId@ChangeKey.
        /// </summary>
        public string R(string c, string h)
        {
            string q;
            string i = "";
            lJY mInput = context.Jg();
            qd.FE(request, mInput, false);
            mInput.gg("foldername", c.ToLower());
            mInput.gg("folderid", h);
            mInput.gg("connectionobject", connection.rE("connectionobject"));
            mInput.gg("fieldname", "folderchangekey");
            mInput.gg("server", connection.rE("server"));
            mInput.gg("platform", connection.rE("platform"));
            mInput.gg("user", connection.rE("user"));
            mInput.gg("password", connection.rE("password"));
            mInput.gg("logfile", connection.rE("logfile"));
            mInput.gg("fieldotherxpath", I(c) + "/FolderId@ChangeKey");
            mInput.gg("url", request.Fb("server"));
            mInput.gg("select", "");
            lJY[] mOutput = context.Po(new leZ(), mInput);
            bool ag;
            foreach (lJY subOutput in mOutput)
            {
                ag = qd.Ft(subOutput.Fb("FolderChangeKey"));
                if (!ag)
                {
                    i = subOutput.Fb("FolderChangeKey");
                }
            }
            ag = !qd.Ft(i);
            if (!ag)
            {
                throw new kU("ExchangeError", "Server did not return FolderChangeKey.");
            }
            q = i;
            return q;
        }
        /// <summary>
        /// Adds each pseudo-column value found in the statement to the request under its own name,
        /// after the connection settings Initialize wrote; it needs query and statementType from
        /// Initialize.
        /// </summary>
        protected internal void ApplyPseudoColumns()
        {
            string c = GetPseudoColumnValue("sharedmailboxemail");
            bool m = qd.Ft(c);
            if (!m)
            {
                request.gg("sharedmailboxemail", c);
            }

            string c2 = GetPseudoColumnValue("ImpersonationUser");
            m = qd.Ft(c2);
            if (!m)
            {
                request.gg("ImpersonationUser", c2);
            }

            string c3 = GetPseudoColumnValue("ImpersonationType");
            m = qd.Ft(c3);
            if (!m)
            {
                request.gg("ImpersonationType", c3);
            }

            string c4 = GetPseudoColumnValue("ParentFolderName");
            m = qd.Ft(c4);
            if (!m)
            {
                request.gg("ParentFolderName", c4);
            }
        }
        /// <summary>
        /// Picks the source by statement type. Select and Update search dq through OY.jP. Insert
        /// searches dY through OY.jA, the same source the insert parser reads values from. Delete
        /// tries dq first and falls back to dY when qd.Ft is true for that result. Any other type
        /// yields null.
        /// </summary>
        private string GetPseudoColumnValue(string c)
        {
            string h;
            string i;
            bool j = statementType != JcI.Select && statementType != JcI.Update;
            if (!j)
            {
                i = OY.jP(query.l().dq(), c);
            }
            else
            {
                j = statementType != JcI.Insert;
                if (!j)
                {
                    i = OY.jA(query.l().dY(), c);
                }
                else
                {
                    j = statementType != JcI.Delete;
                    if (!j)
                    {
                        h = OY.jP(query.l().dq(), c);
                        i = !qd.Ft(h) ? h : OY.jA(query.l().dY(), c);
                    }
                    else
                    {
                        i = null;
                    }
                }
            }
            return i;
        }
    }
}
