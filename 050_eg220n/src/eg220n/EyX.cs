/*
 * Names unnamed `EIG`, `ERf` and `ERy` items while `dup` is `EnK.e`. Other items, and items that
 * already have a `V()`, are returned unchanged.
 */
namespace eg220n
{
    internal sealed class EyX : chX
    {
        /// <summary>
        /// Counter shared by all three item kinds for this instance, so generated names run
        /// "Column0", "Column1" and so on across them.
        /// </summary>
        private int columnCounter = 0;

        protected override EIJ JI(EIJ a)
        {
            if (dup != EnK.e)
            {
                return a;
            }

            if (a is EIG && null == a.V())
            {
                var validator = new EVy();
                string name;
                // When `EVy.vW` accepts the item, its name comes from `aKK.Q(field.Y(), 2)` and
                // the counter is not advanced.
                if (validator.vW(a))
                {
                    var field = (EqJ)a.Pm();
                    name = aKK.Q(field.Y(), 2);
                }
                else
                {
                    // The postfix increment uses the current value first. For example, a counter
                    // of 0 gives "Column0" and leaves the counter at 1.
                    name = "Column" + columnCounter++;
                }

                return new EIG(name, (EqJ)((EIG)a).Pm());
            }

            if (a is ERf && null == a.V())
            {
                var name = "Column" + columnCounter++;
                return new ERf(name, (ERX)((ERf)a).Pm());
            }

            if (a is ERy && null == a.V())
            {
                var name = "Column" + columnCounter++;
                return new ERy(name, (ERG)((ERy)a).Pm());
            }

            return a;
        }
    }
}
