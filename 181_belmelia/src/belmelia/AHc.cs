/*
 * Turns report criteria into a filter string. Jm accepts a comparison only when the column
 * metadata marks it filterable and ez.sw passes for the operator. It then stores a parenthesized
 * name=value clause in dnf under the column's filtername. lJ afterwards returns the date clause,
 * the period clause, or a default.
 */
using System;

namespace belmelia
{
    internal class AHc : QxN
    {
        public AHc()
        {
        }

        /// <summary>
        /// Date and period together throw. Either one alone returns its la() text. With neither,
        /// the result is (period='D7'), except for the one excluded report name, which gets an
        /// empty filter.
        /// </summary>
        public override String lJ()
        {

            String filter = "";

            if (dnf.ContainsKey("date") && dnf.ContainsKey("period"))
            {
                throw new OW("", "Both Date and Period critera are not supported in one condition please remove one critera");
            }
            else if (dnf.ContainsKey("date"))
            {
                filter = dnf.b("date").la();
            }
            else if (dnf.ContainsKey("period"))
            {
                filter = dnf.b("period").la();
            }
            else if (!dnf.ContainsKey("date") && !dnf.ContainsKey("period") && !rH.Dm(this.U, "Office365ActivationsUserDetail"))
            {
                filter = "(period='D7')";
            }

            return filter;
        }

        public override bool Jm(HFF operation, GJ column, GJ value, bool negate)
        {
            bool handled = true;

            QTT builder = new QTT();
            string name = column.r.dE("other:filtername");
            if (rH.DF(column.r.dE("other:filterable"), false) && ez.sw(column.r.dE("other:supportedoperators"), operation))
            {
                // Only period values are quoted: D30 gives (period='D30'), while a date value X
                // gives (date=X).
                if (rH.Dm(name, "period"))
                {
                    builder.BK("(").BK(name + "=").BK("'").BK(value.m).BK("'").BK(")");
                }
                else
                {
                    builder.BK("(").BK(name + "=").BK(value.m).BK(")");
                }

                dnf.k(name, new Qxl(name, builder.ToString(), operation, column.r));
            }
            else
            {
                handled = false;
            }

            return handled;
        }
    }
}
