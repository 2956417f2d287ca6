/*
 * Merges values from the language service's parsed "_query" into an operation's input, one
 * requested name at a time. maxitems and orderby get their own handling; any other name is looked
 * up under the table name followed by that name and copied only when non-empty.
 */
using System;

namespace reo150Q {
    class THd {
        /// <summary>
        /// A query limit always overrides maxitems; without one, an existing maxitems is kept, and
        /// an empty one defaults to "100" for MailMessages or "0" for any other table.
        /// </summary>
        public static void p(TgS connection, Twg input, string table, string[] names) {
            Tjb language = (Tjb)connection.SO("language.service");
            Twg query = language.dj("_query");
            foreach (string name in names) {
                if (TRn.m(name, "maxitems")) {
                    if (!Tqg.Tb(query.GetAttr("limit"))) {
                        input.SetAttr("maxitems", query.GetAttr("limit"));
                    }
                    else if (Tqg.Tb(input.GetAttr("maxitems"))) {
                        if (TRn.m(table, "MailMessages")) {
                            input.SetAttr("maxitems", "100");
                        }
                        else {
                            input.SetAttr("maxitems", "0");
                        }
                    }
                }
                else if (TRn.m(name, "orderby")) {
                    if (Tqg.Tb(query.GetAttr("orderby"))) {
                        continue;
                    }
                    // An EmailService of gmail rejects ORDER BY outright, before any column is
                    // checked.
                    if (!Tqg.Tb(input.GetAttr("EmailService")) && input.GetAttr("EmailService").ToLower().Equals("gmail")) {
                        throw new Tgg("emailadoQuery", "Gmail does not support ordering results.");
                    }
                    TkV columns = Tqg.Cz(query.GetAttr("orderby"));
                    string sortCriteria = "";
                    for (int n = 0; n < columns.Q(); n++) {
                        // Inside the loop the column is read at index n.
                        Tme column = (Tme)columns.s(n);
                        string columnName = column.h();
                        if (!TRn.m(columnName, "date") && !TRn.m(columnName, "to") && !TRn.m(columnName, "from") && !TRn.m(columnName, "cc") && !TRn.m(columnName, "subject") && !TRn.m(columnName, "size")) {
                            throw Tbx.D("emailadoQuery", "You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", new object[] { columnName });
                        }
                        // Builds space-separated sort keys; a column whose a() is false gets a
                        // REVERSE prefix. Date with a() false followed by Subject with a() true
                        // gives "REVERSE DATE SUBJECT".
                        if (sortCriteria.Length > 0) {
                            sortCriteria += " ";
                        }
                        if (column.a()) {
                            sortCriteria += columnName.ToUpper();
                        }
                        else {
                            sortCriteria = sortCriteria + "REVERSE " + columnName.ToUpper();
                        }
                    }
                    if (!Tqg.Tb(sortCriteria)) {
                        input.SetAttr("sortcriteria", sortCriteria);
                    }
                }
                else {
                    // No separator is inserted: table "MailMessages" and name "count" read the
                    // attribute "MailMessagescount".
                    string value = query.GetAttr(table + name);
                    if (!Tqg.Tb(value)) {
                        input.SetAttr(name, value);
                    }
                }
            }
        }
    }
}
