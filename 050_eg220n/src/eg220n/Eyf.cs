/*
 * Makes repeated names among a query's `Eow` and `EoX` select items distinct by appending a count.
 * Items are processed from the last to the first, and each rename is written back before earlier
 * items are checked.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
    internal sealed class Eyf : ElE
    {
        public Eyf(ElE a, IList<Exception> d)
            : base(a, d)
        {
        }

        public override void ly(EnZ a, cyb d)
        {
            if (!(a is ERR))
            {
                return;
            }

            if (a is ERV)
            {
                ly(((ERV)a).L(), d);
                ly(((ERV)a).w(), d);
                return;
            }

            var scope = new Emb(this, q, d);
            a.vn(scope);
            var query = (ERm)a;
            var columns = query.Xz();
            // Example: three items all named "id". Index 2 sees two other "id" names and becomes
            // "id2". Index 1 then sees "id" and "id2" and becomes "id1". Index 0 sees no duplicate
            // and stays "id".
            for (var index = columns.M() - 1; index >= 0; index--)
            {
                var column = columns.w(index);
                if (column is EqI)
                {
                    continue;
                }

                if (!(column is Eow || column is EoX))
                {
                    continue;
                }

                var name = column.V();
                var duplicates = 0;
                if (name != null)
                {
                    for (var other = 0; other < columns.M(); other++)
                    {
                        var otherColumn = columns.w(other);
                        // The count includes every other item with a non-null `V()`, not only
                        // `Eow` and `EoX`, and compares names with case-sensitive `string.Equals`.
                        if (other != index && otherColumn.V() != null && name.Equals(otherColumn.V()))
                        {
                            duplicates++;
                        }
                    }
                }

                if (duplicates > 0)
                {
                    var uniqueName = name + duplicates;
                    if (column is Eow)
                    {
                        var field = (Eow)column;
                        column = new Eow(field.PC(), field.K(), uniqueName, field.PI());
                    }
                    else if (column is EoX)
                    {
                        column = new EoX(column.K(), uniqueName, ((EoX)column).Y(), ((EoX)column).K());
                    }

                    columns.K(index, column);
                }
            }

            query.vy(columns);
        }
    }
}
