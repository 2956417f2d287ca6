/*
 * A query subclass that forwards field writes to g when g is set, resets its counters before
 * closing, and answers table-field text lookups. ReadTableFieldText checks context keys in a fixed
 * order. For keys with the "TableField" prefix, it requires a "DFIES_TAB" match and reads the
 * named field from the row at the requested index.
 */
namespace SapConnector
{
    internal sealed class TableFieldWriter : QueryBase
    {
        /// <summary>
        /// Each forwarding override does nothing when g is null, so writes made before g is set are
        /// dropped without an error.
        /// </summary>
        public override void WriteFieldAt(int index, string value)
        {
            if (g != null)
            {
                g.o(index, value);
            }
        }

        public override void WriteFieldLine(string text)
        {
            if (g != null)
            {
                g.ET(text);
            }
        }

        public override void WriteFieldFlagsOverride(byte[] data, string name, string type, string description, bool[] flags)
        {
            if (g != null)
            {
                g.K(data, name, type, description, flags);
            }
        }

        public override void WriteFieldText(string text)
        {
            if (g != null)
            {
                g.A(text);
            }
        }

        /// <summary>
        /// Runs before base.CloseWriter, so the members are reset and the counters zeroed even if
        /// the base close throws.
        /// </summary>
        private void ResetState()
        {
            J.B();
            k.B();
            e.B();
            a.Reset();
            a.SetStreaming(false);
            I.Y();
            A = 0;
            this.E = 0;
            T = 0;
        }

        public override int CloseWriter()
        {
            this.ResetState();
            int result = base.CloseWriter();
            return result;
        }

        private void AppendFieldDescription(int rowIndex, string fieldName, RfcTraceBuilder builder)
        {
            // Stops at the first index whose comparison with "DFIES_TAB" returns 0. With zero
            // tables, the loop does not run.
            for (int tableIndex = 0; tableIndex < this.c(); tableIndex++)
            {
                this.c(tableIndex);
                if (i(this.R(), "DFIES_TAB") == 0)
                {
                    break;
                }
            }

            // Re-evaluated after the loop: if no index matched, R() still differs and error 831 is
            // thrown.
            if (i(this.R(), "DFIES_TAB") != 0)
            {
                throw new RfcException2(831, "Table parameter DFIES_TAB missing, call QueryTableFields before attempting this operation.");
            }

            // Accepts 0 through f() minus 1. If f() returns 3, an index of 3 or -1 throws 432.
            if (!(rowIndex >= 0 && rowIndex < f()))
            {
                throw new RfcException2(432, "Index out of range.");
            }

            TableParameter table = a();
            ResultRowEntry row = table.GetRow(rowIndex);
            builder.p(row.a(fieldName));
        }

        public static void ExpandFieldList(string text, string separator, ColumnList columns)
        {
            // Runs H() before adding and skips zero-length parts, so no empty entry is added.
            columns.H();
            string[] parts = CertificateEncoder.N(text, separator);
            for (int index = 0; index < parts.Length; index++)
            {
                if (parts[index].Length > 0)
                {
                    columns.o(parts[index]);
                }
            }
        }

        protected internal override string ReadTableFieldText(ColumnContext context)
        {
            string result;
            // Checked first, so a context matching "TableFieldDecimal" never reaches the prefix
            // branch below.
            if (context.f("TableFieldDecimal"))
            {
                int index = context.hX();
                result = string.Concat(I.x(index));
            }
            else if (context.f("CustomReadTableFunction"))
            {
                if (context.hG())
                {
                    result = f.w();
                }
                else
                {
                    f.p(context.hS());
                    result = "";
                }
            }
            else if (context.hO().StartsWith("TableField"))
            {
                // "TableField" is 10 characters, so "TableFieldMATNR" yields "MATNR", and a bare
                // "TableField" yields an empty name.
                string fieldName = context.hO().Substring(10);
                int index = context.hX();
                RfcTraceBuilder builder = new RfcTraceBuilder();
                AppendFieldDescription(index, fieldName, builder);
                result = builder.w();
            }
            else
            {
                result = base.ReadTableFieldText(context);
            }
            return result;
        }
    }
}
