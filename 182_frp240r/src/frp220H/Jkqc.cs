/*
 * Reads column definitions from a token stream and writes them back out as text. ParseColumn takes
 * a column name (optionally remapped by MapColumnName), then calls ParseDataType for the type name
 * and any parenthesized arguments, keeping the first two arguments as precision and scale and then
 * checking for a trailing PRIMARY KEY. FormatColumn and FormatDataType turn such a column back
 * into text, and FormatColumnList joins a statement's columns. Two TxZ subclasses wrap a column
 * list and a raw text value.
 */
using System;

namespace frp220H
{
    internal class DialectUtilities
    {
        public static TPk ParseDataType(TOM tokenizer, string[] dataTypes)
        {
            TOk token = tokenizer.p();
            string str = null;
            // With no list of allowed types, the first token is accepted as the type name whatever
            // it is.
            if (dataTypes == null)
            {
                str = token.i;
            }
            else
            {
                TOk next = tokenizer.j();
                string singleWord = null;
                string twoWords = null;
                // A two-word entry that matches stops the loop and wins. A single-word match keeps
                // the loop going, so a later single-word match replaces an earlier one.
                for (int i = 0; i < dataTypes.Length; i++)
                {
                    string dataType = dataTypes[i];
                    // A space at index 0 does not count, so such an entry is compared as a single
                    // word.
                    if (dataType.IndexOf(" ") > 0)
                    {
                        if (kN.lF(dataType, token.i + " " + next.i))
                        {
                            twoWords = dataType;
                            // The second word of the type was matched, so p is called once more
                            // for it.
                            tokenizer.p();
                            break;
                        }
                    }
                    else if (kN.lF(token.i, dataType))
                    {
                        singleWord = dataType;
                    }
                }

                if (twoWords != null || singleWord != null)
                {
                    str = twoWords == null ? singleWord : twoWords;
                }
            }

            // This is reached only when a list was given and no entry matched.
            if (str == null)
            {
                throw TEk.r("DialectUtilities", "Invalid data type formatter.");
            }
            token = tokenizer.j();
            TQO<string> arguments = new TQO<string>();
            if (token.k("("))
            {
                tokenizer.p();
                // Commas between arguments are skipped, and ")" ends the list. A TST.Bb token
                // inside the parentheses is an error.
                while (!tokenizer.k())
                {
                    token = tokenizer.p();
                    if (token.f == TST.Bb)
                    {
                        throw TEk.r("DialectUtilities", "Invalid data type formatter.");
                    }
                    if (token.k(","))
                    {
                        token = tokenizer.p();
                    }
                    if (token.k(")"))
                    {
                        break;
                    }
                    arguments.Add(token.i);
                }
            }
            return new TPk(str, arguments.E(typeof(string)));
        }

        public static string FormatDataType(string typeName, string precision, string scale)
        {
            if (kN.YB(precision))
            {
                return typeName;
            }
            return kN.YB(scale) ? typeName + "(" + precision + ")" : typeName + "(" + precision + "," + scale + ")";
        }

        public static string FormatColumn(TbE column, TPi dialect)
        {
            // Every part is added with a leading space, so the result starts with a space.
            GiQ sb = new GiQ();
            sb.Yu(" ").Yu(dialect.E(TSx.Q(column.f, dialect)));
            sb.Yu(" ").Yu(FormatDataType(column.bou, column.b, column.d));
            if (column.T)
            {
                sb.Yu(" PRIMARY KEY");
            }
            return !kN.YB(column.Y) ? sb.Yu(" DEFAULT ").Yu(column.Y).ToString() : sb.ToString();
        }

        public static TbE ParseColumn(TOM tokenizer, string[] dataTypes, bH mapping)
        {
            TbE column = new TbE();
            TOk token = tokenizer.p();
            column.f = MapColumnName(token, mapping);
            TPk dataType = ParseDataType(tokenizer, dataTypes);
            column.bou = dataType.k();
            // The first argument becomes the precision and the second the scale. Further arguments
            // are dropped.
            if (dataType.m().Length >= 1)
            {
                column.b = dataType.m()[0];
            }
            if (dataType.m().Length >= 2)
            {
                column.d = dataType.m()[1];
            }
            token = tokenizer.j();
            if (token.k("PRIMARY"))
            {
                tokenizer.p();
                // After PRIMARY, s("KEY") is required before the column is marked as a primary
                // key.
                tokenizer.s("KEY");
                column.T = true;
            }
            return column;
        }

        public static string MapColumnName(TOk token, bH mapping)
        {
            string str = null;
            if (mapping != null)
            {
                str = mapping.JS(token);
            }
            // Falls back to the token's own text when there is no mapping or kN.YB holds for the
            // mapped name.
            return kN.YB(str) ? token.i : str;
        }

        public static string FormatColumnList(Twb statement, Tbk formatter)
        {
            GiQ sb = new GiQ();
            Tbw<TbH> columns = statement.p();
            // An empty column list yields null rather than "-()".
            if (columns.x() == 0)
            {
                return null;
            }
            sb.Yu("-(");
            for (int i = 0; i < columns.x(); i++)
            {
                if (i > 0)
                {
                    sb.Yu(", ");
                }
                sb.Yu(formatter.ys(columns.O(i)));
            }
            sb.Yu(")");
            return sb.ToString();
        }
    }

    internal sealed class ColumnDefinitionsNode : TxZ
    {
        /// <summary>
        /// Passes the fixed kind TbN.Xg and the fixed values false and true to the base class, and
        /// forwards only the caller's flag.
        /// </summary>
        public ColumnDefinitionsNode(Tbw<TbE> columns, bool flag)
            : base(TbN.Xg, columns, false, true, flag)
        {
        }
    }

    internal class RawTextNode : TxZ
    {
        private readonly TOj rawText;

        public RawTextNode(TOj text)
            : base(TbN.Ul)
        {
            rawText = text;
        }

        /// <summary>
        /// Returns the text value given to the constructor.
        /// </summary>
        public TOj V()
        {
            return rawText;
        }
    }
}
