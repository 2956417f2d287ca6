/*
 * Holds a bulk-load statement and renders its text once, at construction: COPY, then the quoted
 * table, an optional column list, and FROM STDIN WITH plus the option text. ToString returns that
 * cached text. hE rebuilds through the constructor, so the copy shares the column list and
 * recomputes the text.
 */
namespace dno230Y
{
    internal class AmP : ARX
    {
        private string source;

        private string options;

        private string statementText;

        private ARI<AmA> columns;

        public AmP(AuR table, ARI<AmA> columnList, string sourceText, string optionText, RA context)
            : base(context)
        {
            cad = table;
            columns = columnList;
            source = sourceText;
            options = optionText;
            statementText = BuildStatement();
        }

        public override void QP(AcV visitor)
        {
        }

        public override object hE()
        {
            object result = new AmP(cad, columns, source, options, caa);
            return result;
        }

        private string BuildStatement()
        {
            qqX builder = new qqX();
            builder.yi("COPY ").yi(cad.d('"'));
            // The column list is left out when it is null, empty, or starts with an Ayo element.
            // For example, columns a and b give "COPY <table> (a, b) FROM STDIN WITH <options>",
            // with the separator skipped after the last index.
            if (columns != null && columns.H() > 0 && !(columns.W(0) is Ayo))
            {
                builder.yi("(");
                int i = 0;
                do
                {
                    AmA column = columns.W(i);
                    builder.yi(column.W());
                    if (i != columns.H() - 1)
                    {
                        builder.yi(", ");
                    }
                    checked
                    {
                        i++;
                    }
                }
                while (i < columns.H());
                builder.yi(")");
            }
            builder.yi(" FROM STDIN WITH " + options);
            string result = builder.ToString();
            return result;
        }

        public override ARI<AmA> hA()
        {
            ARI<AmA> result = columns;
            return result;
        }

        public override string ToString()
        {
            string result = statementText;
            return result;
        }
    }
}
