/*
 * Supplies the error helpers used by the operations: c and o build RSBException values through EE
 * with the shared instance u, and o also carries a causing exception. a rejects queries on listed
 * tables with a fixed message. s lets message templates of kind EE.s be swapped for entries in the
 * map Q.
 */
using System;
using MelmeTro;


namespace dwo240f
{
    internal class JXY : W
    {
        public static JXY u = new JXY();
        private DPL<string, string> Q = null;

        protected internal JXY()
        {
            // Keys are message templates as passed to c and o; s replaces a template only when its
            // mapped text is non-blank by LA.Gh.
            Q = new DPL<string, string>();

            Q.e("Column {0} is required", "");
            Q.e("Operator {0} not supported", "");
            Q.e("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
            Q.e("When specifying the {0} you should also specify a search term.", "");
        }

        public static void a(string table)
        {
            DPL<string, string> d = new DPL<string, string>();
            d.e("tasks", "To query this table you have to specify a primary key or an itemId.");
            d.e("tasks2", "To update a task you have to provide a message.");
            d.e("comments", "To query this table you have to specify a primary key or a fileId.");
            d.e("files", "To query this table you have to specify a primary key or a folderId.");
            d.e("taskassignments", "To query this table you have to specify a primary key or a taskId.");
            d.e("memberships", "To query this table you have to specify a primary key, userId or groupId.");
            d.e("collaborations", "When querying this table you have to specify an ID, FolderId or a GroupId.");
            d.e("shareditems", "When querying this table you have to specify a sharedlink.");
            d.e("trasheditems", "When querying this table with an ID you also have to specify the item type.");
            d.e("fileversions", "To query this table you have to specify a file Id.");

            // The table name is lowercased first, so "Tasks" matches "tasks" and throws a 400
            // error carrying that table's message. Names not in the map return without effect.
            if (d.S(table.ToLower()) != null)
            {
                throw new RSBException("400", d.S(table.ToLower()));
            }
        }

        public string s(string kind, string text)
        {
            string data = text;
            // Other kinds, and templates without a usable mapping, return the text unchanged.
            if (kind.Equals(EE.s))
            {
                string m = Q.S(text);
                if (!LA.Gh(m))
                {
                    data = m;
                }
            }
            return data;
        }

        public static RSBException c(string code, string message, params object[] args)
        {
            RSBException er = EE.M(u, code, message, args);
            return er;
        }

        public static RSBException o(System.Exception cause, string code, string message, params object[] args)
        {
            RSBException er = EE.c(u, code, message, cause, args);
            return er;
        }
    }
}
