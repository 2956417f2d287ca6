/*
 * Qualifies column references that have no table part with the table most recently set by `D`.
 */
namespace eg220n
{
    internal sealed class Eyb : ElS
    {
        private ERZ table;

        /// <summary>
        /// Stores the target table and returns this same instance, so each call retargets every
        /// later use of the object.
        /// </summary>
        public ElS D(ERZ a)
        {
            table = a;
            return (ElS)this;
        }

        public bool lq(EID a, EID d)
        {
            var result = a is Eow && ((Eow)a).PC() == null;
            return result;
        }

        public EID lo(EID a, EID d)
        {
            var column = (Eow)a;
            EID result;
            if (column.PT())
            {
                // The reference's own `V()` is kept only when `PT()` is set.
                result = new EVZ().Q(column).O(table).t(column.V())
                    .f();
            }
            else
            {
                result = new EVZ().Q(column).O(table).f();
            }

            return result;
        }
    }
}
