/*
 * VME decides which parts of a filter expression it accepts by walking the expression tree
 * recursively. An And node is accepted only when both sides are, and any other binary node is
 * refused. A gXh node is checked with negation on, which refuses comparisons below it until a gXI
 * node turns negation off again. A comparison is accepted only when it is not negated, its left
 * side is a ghM, and either the _ResourceURI rule or the INPUT-column rule holds.
 */
using MelmeTro;

namespace dwo240f
{
    class VME : gDW
    {
        private bool resourceColumnsEnabled;

        public override gDO qq(kY a)
        {
            // This is computed on every qq call, before base.qq runs, and is read by IsSupported.
            // It requires both AggregateFiles and IncludeResourceColumns to give true under LA.LS.
            resourceColumnsEnabled = LA.LS(bnl.Wu("AggregateFiles"), false) && LA.LS(bnl.Wu("IncludeResourceColumns"), true);

            gDO b = base.qq(a);
            return b;
        }

        protected internal override bool qB(gXs a)
        {
            return IsSupported(a, false);
        }

        /// <summary>
        /// Refused comparisons and unrecognised node kinds are passed to n with DJO.WX. Binary, gXh
        /// and gXI nodes return their children's result without that call, so only the leaves are
        /// reported.
        /// </summary>
        private bool IsSupported(gXs a, bool negated)
        {
            bool supported = false;

            if (a is gXf)
            {
                gXf binary = (gXf)a;

                if (binary.K() == ghX.And)
                {
                    // Both sides are evaluated before they are combined, so every refused leaf on
                    // either side reaches n, even when the left side has already failed.
                    bool leftSupported = IsSupported(binary.a(), negated);
                    bool rightSupported = IsSupported(binary.l(), negated);

                    return (rightSupported && leftSupported);
                }

                return supported;
            }
            else if (a is gXh)
            {
                return IsSupported(((gXh)a).U(), true);

            }
            else if (a is gXI)
            {
                return IsSupported(((gXI)a).i().uB(), false);
            }
            else if (a is gXY)
            {
                gXY comparison = (gXY)a;
                gXs left = comparison.H();

                if (!negated && left is ghM)
                {
                    gYs op = comparison.i();
                    gXs value = comparison.b();
                    string colName = comparison.c();

                    if (resourceColumnsEnabled)
                    {
                        // With resource columns enabled, _ResourceURI accepts Like against a ghE
                        // value or Equal against a Dsk value.
                        supported = (LA.NL(colName, "_ResourceURI") && ((op == gYs.Like && value is ghE) || (op == gYs.Equal && value is Dsk)));
                    }

                    // This check runs whatever the resource check decided and can only turn
                    // supported on. An Equal test against a Dsk value is therefore accepted when
                    // either rule holds.
                    if (op == gYs.Equal && value is Dsk)
                    {
                        try
                        {
                            string table = LA.LU(((ghM)left).x(), L.BM().b().uY());
                            XM columns = IO.y(bnl, null, null, table);
                            DDW column = columns.S(colName);

                            if (column != null && LA.NL(column.ML("info:type"), "INPUT"))
                            {
                                supported = true;
                            }
                        }
                        catch (RSBException ex)
                        {
                            if (bnl.WO() != null)
                            {
                                bnl.WO().gW(3, qC.Ty, ex);
                            }
                        }
                    }
                }
            }

            if (!supported)
            {
                n(a, DJO.WX);
            }

            return supported;
        }
    }
}
