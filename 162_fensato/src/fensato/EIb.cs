/*
 * Turns an entity statement and a row of values into CQL text. n takes one of two paths: an insert
 * with one value per table column uses a cached INSERT INTO prefix plus a VALUES list built by
 * writeValue, while other statements are bound and rendered through fS and ETO. The insert cache
 * is keyed per statement and also stores each column's protocol type code, which writeValue uses
 * to decide how each value is rendered; isPlainLiteral and quoteText choose between bare and
 * quoted output.
 */
using System;
using rd;

namespace fensato
{
    internal sealed class EIb
    {
        /// <summary>
        /// Cached insert data: Value holds the INSERT INTO prefix and Columns the type code of each
        /// column in table order.
        /// </summary>
        internal sealed class ColumnMap
        {
            public VCN Statement;
            public string Value;
            public int[] Columns = new int[0];
        }
        private readonly IO connection;
        private readonly EUy options;
        private readonly zy enableAutoColumnBinding;
        private readonly OJM<string, ColumnMap> insertCache
            = new OJM<string, ColumnMap>();
        public EIb(
            IO connection,
            EUy options,
            zy enableAutoColumnBinding)
        {
            this.connection = connection;
            this.options = options;
            this.enableAutoColumnBinding
                = enableAutoColumnBinding;
        }
        public string n(
            VCN statement,
            OWK row,
            EdK outputs)
        {
            string query;
            // The cached insert path is taken only when the row holds exactly one value per table
            // column, so Columns and the row line up index by index.
            if (statement.a() == VfV.dba
                && row != null
                && row.I() == statement.qI().dy().I())
            {
                // A cache hit reuses the prefix and type codes without reading the schema again,
                // so later calls with the same statement.n() key get the columns found on the
                // first call.
                if (insertCache.ContainsKey(statement.n()))
                {
                    var colMap = insertCache.m(statement.n());
                    query = colMap.Value
                        + " VALUES("
                        + writeValue(
                            row,
                            enableAutoColumnBinding,
                            colMap.Columns,
                            outputs)
                        + ")";
                }
                else
                {
                    var colMap = new ColumnMap();
                    colMap.Statement = statement;
                    var valueIndices = new EEU();
                    var table = statement.qI();
                    colMap.Columns = new int[
                        table.dy().I()];
                    var database = new AV(
                        this.connection.WM(
                            null,
                            table.dG().Q(),
                            table.I()));
                    for (int i = 0;
                        i < table.dy().I();
                        i++)
                    {
                        var column = table.dy().j(i);
                        if (valueIndices.K() > 0)
                        {
                            valueIndices.GC(",");
                        }
                        if (options.x)
                        {
                            valueIndices.GC("\"").GC(column.S()).GC("\"");
                        }
                        else
                        {
                            valueIndices.GC(column.S());
                        }
                        // Each column's spec type name from the schema becomes a protocol code
                        // through EIJ.o; unmatched names become 13 and are later quoted as text.
                        var schemaColumn = database.I(
                            column.S());
                        int col = EIJ.o(schemaColumn.P());
                        colMap.Columns[i] = col;
                    }
                    var qualifiedTableName = table.dG();
                    string qualifiedName = "";
                    // The schema part gets a trailing dot and, with options.x on, both parts are
                    // double-quoted, so ks and users give "ks"."users" and the prefix reads INSERT
                    // INTO "ks"."users"("id","name").
                    if (!PP.sz(qualifiedTableName.Q()))
                    {
                        if (options.x)
                        {
                            qualifiedName += "\"" + qualifiedTableName.Q() + "\".";
                        }
                        else
                        {
                            qualifiedName += qualifiedTableName.Q() + ".";
                        }
                    }
                    if (!PP.sz(qualifiedTableName.h()))
                    {
                        if (options.x)
                        {
                            qualifiedName += "\"" + qualifiedTableName.h() + "\"";
                        }
                        else
                        {
                            qualifiedName += qualifiedTableName.h();
                        }
                    }
                    colMap.Value = "INSERT INTO " + qualifiedName + "(" + valueIndices.ToString() + ")";
                    insertCache.n(statement.n(), colMap);
                    query = colMap.Value
                        + " VALUES("
                        + writeValue(
                            row,
                            enableAutoColumnBinding,
                            colMap.Columns,
                            outputs)
                        + ")";
                }
            }
            else
            {
                // With a body, the row goes to fS.w together with the statement and the statement
                // is then replaced by ETO.U; without one, a new VCN is built from the name fS.U
                // returns, keeping statement.a().
                if (statement.I() != null)
                {
                    fS.w(
                        statement,
                        row,
                        new OWJ(
                            EJT.dfn.Q(OWP.cde, VMN.D.R),
                            EJT.dfn.Q(OWP.cde, OWP.cdn.b),
                            null,
                            null));
                    statement = ETO.U(statement, connection);
                }
                else
                {
                    string newTableName = fS.U(
                        statement.n(),
                        row);
                    statement = new VCN(
                        newTableName,
                        (VTh)null,
                        statement.a());
                }
                // Each operation found by the ETh visitor adds one not-set placeholder to outputs
                // before ETO.S renders the query; outputs must be non-null here, which holds when
                // the caller creates a collector under the same flag, as EIS does.
                if (options.dgd
                    && statement.I() != null)
                {
                    var operations = new VTI<VTM>();
                    var operationVisitor
                        = new ETh(
                            operations,
                            new ETL());
                    statement.I().Ap(
                        operationVisitor);
                    using (var ops = operations.a())
                    {
                        while (ops.MoveNext())
                        {
                            outputs.h(null,
                                EIU.K, -1);
                        }
                    }
                    query = ETO.S(
                        statement.I(),
                        statement.n(),
                        options.x,
                        false,
                        true);
                }
                else
                {
                    query = ETO.L(statement.I(), statement.n(), options.x, false);
                }
            }
            return query;
        }
        private static string writeValue(
            OWK row,
            zy enableAutoColumnBinding,
            int[] colIndex,
            EdK inputs)
        {
            var valueInValue = new EEU();
            for (int i = 0; i < row.I(); i++)
            {
                var valueCol = row.j(i);
                if (valueInValue.K() > 0)
                {
                    valueInValue.GC(", ");
                }
                // colIndex has one type code per column, and n only calls this when the row length
                // equals the column count.
                int col = colIndex[i];
                var valueArg = valueCol.Q();
                // A null value becomes a ? marker with a not-set placeholder when a collector is
                // present, and a NULL literal otherwise.
                if (null == valueArg)
                {
                    if (inputs != null)
                    {
                        inputs.h(null, EIU.K, -1);
                        valueInValue.GC("?");
                    }
                    else
                    {
                        valueInValue.GC("NULL");
                    }
                }
                else
                {
                    // Date (17) and time (18) values are cast to rP and joined from three parts
                    // with '-' or ':'; every other value is turned into text by
                    // enableAutoColumnBinding.Eg.
                    String valueStr = null;

                    // Special Date and Time
                    if (col == 17)
                    {// Date
                        var valueDate = (rP)valueArg;
                        valueStr = valueDate.o()
                            + "-" + valueDate.Z()
                            + "-" + valueDate.GX();
                    }
                    else if (col == 18)
                    {
                        var valueTime = (rP)valueArg;
                        valueStr = valueTime.Gh()
                            + ":" + valueTime.Gs()
                            + ":" + valueTime.Gm();
                    }
                    else
                    {
                        valueStr = enableAutoColumnBinding.Eg(valueArg);
                    }
                    switch (col)
                    {
                        // Numeric-like codes are written bare when the text passes isPlainLiteral
                        // and quoted otherwise; for example 42 stays 42 but an empty string
                        // becomes ''.
                        case 2:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 12:
                        case 14:
                        case 15:
                            if (isPlainLiteral(valueStr))
                            {
                                valueInValue.GC(valueStr);
                            }
                            else
                            {
                                valueInValue.GC(quoteText(valueStr));
                            }
                            break;
                        // Collection, user type and tuple values are inserted as produced, without
                        // quoting.
                        case 32:
                        case 33:
                        case 34:
                        case 48:
                        case 49:
                            valueInValue.GC(valueStr);
                            break;
                        case 11: // datetime
                        case 17: // date
                        case 18: // time
                            // Date and time text is single-quoted with inner quotes doubled;
                            // backslashes are left as they are here, unlike in quoteText.
                            valueInValue.GC("'").GC(valueStr.Replace("'", "''")).GC("'");
                            break;
                        case 3: // binary
                        case 10:
                        case 13: // utf8
                        case 16: // inet
                        // Text, blob, inet and any unlisted code are quoted through quoteText.
                        default:
                            {
                                valueInValue.GC(quoteText(valueStr));
                                break;
                            }
                    }
                }
            }
            var retStr = valueInValue.ToString();
            return retStr;
        }
        private static bool isPlainLiteral(string value)
        {
            // Empty text is not plain, so it is quoted rather than emitted as nothing.
            if (value.Length == 0)
            {
                return false;
            }
            foreach (char ch in value)
            {
                // Letters, digits, '.', '-' and '+' pass, so 3.5, -7, 1e+5 and true stay bare,
                // while any space or other punctuation forces quoting; char.IsLetterOrDigit also
                // accepts non-ASCII letters.
                if (!char.IsLetterOrDigit(ch) && ch != '.' && ch != '-' && ch != '+')
                {
                    return false;
                }
            }
            return true;
        }
        private static string quoteText(string valueStr)
        {
            var sb = new EEU("'");
            // Backslashes and single quotes are doubled inside the surrounding single quotes: it's
            // becomes 'it''s' and a\b becomes 'a\\b'.
            for (int i2 = 0; i2 < valueStr.Length; i2++)
            {
                char ch = valueStr[i2];
                if (ch == '\\')
                {
                    sb.GC('\\');
                }
                else if (ch == '\'')
                {
                    sb.GC('\'');
                }
                sb.GC(ch);
            }
            sb.GC("'");
            return sb.ToString();
        }
    }
}
