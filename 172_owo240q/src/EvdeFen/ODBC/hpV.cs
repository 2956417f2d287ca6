/*
 * Collects type and value details for the columns and parameters that appear in comparison
 * conditions, keyed by name in F. It also records in L a gbN column expression for each H()
 * operand compared with a column. LI inspects one gfS condition against a table. The first entry
 * stored under a name wins, and later conditions on the same name are ignored.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal sealed class hpV : gwq
    {
        private gXr formatter;
        public rVp<string, gfI> F = new rVp<string, gfI>();
        public rVp<string, gfJ> L = new rVp<string, gfJ>();

        public hpV(Yq source)
        {
            // The formatter turns literal operands into the text stored in B, using the hbO.R
            // setting.
            this.formatter = new gXr(gYX.O(source));
            this.formatter.iU(hbO.R);
        }

        public void LI(gVZ table, gfS condition)
        {
            gfN left = condition.D();
            gfN right = condition.N();
            reJ column = null;
            gmO parameter = null;
            gmO value = null;
            // With a column on either side, the column is looked up in the table. The operand is
            // kept as the value when Ih() holds. When H() holds, it is recorded in L under its R()
            // name, paired with the column's c().
            if (left is gbN)
            {
                gbN columnExpr = (gbN)left;
                column = table.W(columnExpr);
                if (right is gmO)
                {
                    gmO operand = (gmO)right;
                    if (operand.Ih())
                    {
                        value = operand;
                    }
                    else if (operand.H())
                    {
                        L.nk(operand.R(), new gbN(columnExpr.c(), operand));
                    }
                }
            }
            else if (right is gbN)
            {
                gbN columnExpr = (gbN)right;
                column = table.W(columnExpr);
                if (left is gmO)
                {
                    gmO operand = (gmO)left;
                    if (operand.Ih())
                    {
                        value = operand;
                    }
                    else if (operand.H())
                    {
                        L.nk(operand.R(), new gbN(columnExpr.c(), operand));
                    }
                }
            }
            else if ((left is gmO) && (right is gmO))
            {
                gmO first = (gmO)left;
                gmO second = (gmO)right;
                if (first.H() && right.Ih())
                {
                    parameter = first;
                    value = second;
                }
                else if (second.H() && first.Ih())
                {
                    parameter = second;
                    value = first;
                }
            }

            // A column takes precedence over a parameter. Its precision defaults to qi() but is
            // replaced by sf_numeric_precision when that attribute is present, and the scale is
            // set only from sf_numeric_scale.
            if (column != null)
            {
                if (this.F.ContainsKey(column.A()))
                {
                    return;
                }
                gfI info = new gfI();
                info.A = column.MB();
                info.p = column.A();
                info.caw = "" + column.qi();
                info.O = column.rF("sf_internaltype");
                if (value != null)
                {
                    info.B = this.formatter.Mo(value);
                }
                // The sf_autoincrement attribute is copied only when column.MR() holds.
                if (column.MR())
                {
                    info.L = column.rF("sf_autoincrement");
                }
                String precision = column.rF("sf_numeric_precision");
                String scale = column.rF("sf_numeric_scale");
                if (precision != null)
                {
                    info.caw = precision;
                }
                if (scale != null)
                {
                    info.X = scale;
                }
                this.F.nk(info.p, info);
            }
            else if (parameter != null)
            {
                if (this.F.ContainsKey(parameter.R()))
                {
                    return;
                }
                // Parameter entries get A false and a type derived from the value through bl.W.
                gfI info = new gfI();
                info.A = false;
                info.p = parameter.R();
                info.O = bl.W(value.Q());
                if (value != null)
                {
                    info.B = this.formatter.Mo(value);
                }
                this.F.nk(info.p, info);
            }
        }
    }
}
