/*
 * Gives each fxM it visits the first column in the supplied list whose K() equals that fxM's l(),
 * wrapped in an fxG. MetadataTable.CreateReader attaches it to its generated query, and the other
 * three visit overloads do nothing.
 */
namespace eo160p
{
    using System;

    internal sealed class ColumnTypeBinder : yz
    {
        private fEp<fhn> columns = null;
        private int boundCount;

        public ColumnTypeBinder(fEp<fhn> columns)
        {
            this.columns = columns;
            this.boundCount = 0;
        }

        public void Gu(fGn b)
        {
        }

        public void Gu(fME b)
        {
        }

        public void Gu(fxM b)
        {
            using (BvL<fhn> enumerator = this.columns.w())
            {
                while (enumerator.MoveNext())
                {
                    fhn column = enumerator.Current;
                    if (column.K().Equals(b.l()))
                    {
                        fxG binding = new fxG(column) {
                            v = b.l()
                        };
                        b.C(binding);
                        this.boundCount++;
                        // Stops at the first match, so when two columns share a name only the
                        // earlier one is bound.
                        break;
                    }
                }
            }
        }

        public void Gu(fxp b)
        {
        }
    }
}
