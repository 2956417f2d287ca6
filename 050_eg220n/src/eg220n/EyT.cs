/*
 * Turns an `ERG` into an `ERy` column while `dup` is `EnK.e`. In all other cases the base `JI`
 * result is used.
 */
namespace eg220n
{
    internal sealed class EyT : chX
    {
        protected override EID JI(EID a)
        {
            var flag = !(a is ERG) || dup != EnK.e;
            EID result;
            if (flag)
            {
                result = base.JI(a);
            }
            else
            {
                var subquery = (ERG)a;
                // The column's name comes from `EIE.g().Wi` applied to the subquery's `i()`.
                var column = new ERy(EIE.g().Wi(subquery.i()), false, subquery);
                result = column;
            }

            return result;
        }
    }
}
