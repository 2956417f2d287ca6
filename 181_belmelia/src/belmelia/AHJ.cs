/*
 * Turns values pushed one at a time through Jz into rows. The first JW call builds a name-to-index
 * column map from the dmy table of the AHF passed to A, and starts an empty value buffer. Each
 * later JW call places the buffered values in a QON row, hands it to Nf inside a result from
 * m.mI(), and clears the buffer. A must receive an AHF before the first JW call, or the cast
 * fails.
 */
using System.Runtime.CompilerServices;

namespace belmelia
{
    internal class AHJ : QcW, rO
    {
        public AHJ()
        {
        }

        public override QcB lS()
        {
            return new Qcr(m, this);
        }

        public void A(object source)
        {
            this.source = source;
        }

        public void Jz(string value)
        {
            values.Add((object)value);
        }

        public void JW()
        {
            try
            {
                if (columns == null)
                {
                    columns = new QOF();
                    pd table = ((AHF)(source)).dmy;
                    for (int i = 0; i < table.q().Length; i++)
                    {
                        columns.F((object)table.t(i), (object)i);
                    }

                    values = new QOK<string>();
                }
                else
                    AddRow();
            }
            catch (OW ex)
            {
                // Only OW exceptions are caught and kept in y; any other exception leaves JW.
                y = ex;
            }
        }

        private void AddRow()
        {
            QON row = new QON();
            QdM result = m.mI();
            row.X(columns.c());
            for (int i = 0; i < values.F(); i++)
            {
                // Values are placed by buffer position, so Jz calls must follow the column order;
                // values that rH.Le flags are stored as null.
                row.s(i, (object)(rH.Le(values.e(i)) ? null : values.e(i)));
            }
            result.Bg(true);
            result.BS(columns);
            result.Bd(row);
            Nf(result);
            values = new QOK<string>();
        }

        private object source;

        private QOF columns;

        private QOK<string> values = new QOK<string>();
    }
}
