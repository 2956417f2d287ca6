/*
 * Produces dialect-specific SQL text for table renames, column definitions, primary key clauses
 * and column renames. Every identifier goes through QuoteIdentifier, which escapes it with ct and
 * then passes it to H on the shared static Dialect, which BW also returns. Methods that do not
 * recognise their input return null, except the primary key clause, which falls back to the base
 * class.
 */
namespace bn230O
{
    using System;
    
    internal class CYf : iG
    {

        public virtual string Br(SiP statement)
        {
            // Only an Sil statement whose R() action is an Sim produces SQL; anything else returns
            // null. A null oV() leaves the old name out, giving "RENAME TABLE  TO ...".
            if (statement is Sil) {
                Sil alter = ((Sil) statement);
                SDC action = alter.R();
                if (action is Sim) {
                    Sim rename = ((Sim) action);
                    hhY sql = new hhY();
                    sql.KY("RENAME TABLE ");
                    if ((statement.oV() != null)) {
                        sql.KY(FormatTableName(statement.oV()));
                    }
                    sql.KY(" TO ");
                    sql.KY(FormatTableName(rename.O()));
                    return sql.ToString();
                }
            }
            return null;
        }
        
        public override string Bo(Sit column)
        {
            hhY sql = new hhY();
            sql.KY(QuoteIdentifier(column.f));
            sql.KY(" ").KY(SDX.X(column.c,column.q,column.L));
            // A column with E set, the same flag Bl uses to place it in the primary key, gets NOT
            // NULL even when h is true.
            if ((!column.h || column.E)) {
                sql.KY(" NOT NULL");
            }
            if (column.D) {
                sql.KY(" UNIQUE");
            }
            if (!lk.fC(column.B)) {
                sql.KY(" IDENTITY");
            }
            if (!lk.fC(column.a)) {
                sql.KY(" DEFAULT ").KY(column.a);
            }
            return sql.ToString();
        }
        
        public override string Bl(Sir<Sit> columns)
        {
            hhY sql = new hhY();
            Sia<Sit> iterator = columns.i();
            try {
                while (iterator.MoveNext()) {
                    Sit column = iterator.get_Current();
                    // Only columns with E set are listed, separated by commas. For columns id (E),
                    // name and org (E), the text becomes PRIMARY KEY(id, org) with each name
                    // quoted.
                    if (column.E) {
                        if ((sql.T() > 0)) {
                            sql.KY(", ");
                        }
                        sql.KY(QuoteIdentifier(column.f));
                    }
                }
            }
            finally {
                // The iterator is disposed even when reading a column throws.
                if ((iterator != null)) {
                    ((IDisposable) iterator).Dispose();
                }
            }
            if ((sql.T() > 0)) {
                sql.fS(0, "PRIMARY KEY(");
                sql.KY(")");
                return sql.ToString();
            }
            // When no column has E set, the base class decides the clause.
            return base.Bl(columns);
        }

        public override string Bf(SDS action)
        {
            if (action is SDC) {
                SDC alterAction = ((SDC) action);
                // The action is cast to Sih only after Q() reports RenameColumn. The text starts
                // with a space, as in " RENAME old TO new", with both names quoted.
                if ((SiY.RenameColumn == alterAction.Q())) {
                    hhY sql = new hhY();
                    sql.KY(" RENAME ");
                    Sih rename = ((Sih) action);
                    sql.KY(QuoteIdentifier(rename.O().X()));
                    sql.KY(" TO ");
                    sql.KY(QuoteIdentifier(rename.y().X()));
                    return sql.ToString();
                }
            }
            return null;
        }
        
        public override string ct(string name, string openQuote, string closeQuote)
        {
            if (lk.fC(name)) {
                return name;
            }
            // An empty opening or closing quote turns escaping off, and a null one makes both
            // default to a double quote.
            if ((((openQuote != null) 
                        && (openQuote.Length == 0)) 
                        || ((closeQuote != null) 
                        && (0 == closeQuote.Length)))) {
                return name;
            }
            if (((openQuote == null) 
                        || (null == closeQuote))) {
                openQuote = "\"";
                closeQuote = "\"";
            }
            // Only the first character of closeQuote is doubled, and no quotes are added around
            // the result, so a"b becomes a""b.
            char close = closeQuote[0];
            hhY escaped = new hhY();
            for (int index = 0; (index < name.Length); index++) {
                char current = name[index];
                if ((current == close)) {
                    escaped.KY(current);
                }
                escaped.KY(current);
            }
            return escaped.ToString();
        }

        public override SiS BW()
        {
            SiS dialect = Dialect;
            return dialect;
        }
        
        private string FormatTableName(Saj table)
        {
            SEr<string> parts = new SEr<string>();
            string[] names = table.z();
            for (int index = 0; (index < names.Length); index++) {
                if ((names[index] != null)) {
                    string quoted = QuoteIdentifier(names[index]);
                    // Names at positions 0 to 2 are appended in order, and later ones are handed
                    // to parts.X at position index − 3. Null entries are skipped.
                    if ((index < 3)) {
                        parts.Add(quoted);
                    }
                    else {
                        parts.X((index - 3), quoted);
                    }
                }
            }
            string result = lk.bv(Saf.W.cpb, parts);
            return result;
        }

        private string QuoteIdentifier(string name)
        {
            string quoted = Dialect.H(ct(name, "\"", "\""));
            return quoted;
        }

        /// <summary>
        /// One static instance is shared by all CYf objects; both BW and QuoteIdentifier use it.
        /// </summary>
        private static SiS Dialect = new SiS("\"{0}\"", "@{0}", false, true, false, false, false);

    }
}
