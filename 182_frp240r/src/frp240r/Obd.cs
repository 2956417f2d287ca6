/*
 * Picks an executor for a parsed statement. JN returns a new ObJ, set up with the context and
 * statement, only when the statement's W() result is an OGb, and null otherwise. li returns null
 * for every input.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal class Obd : JOO
    {
        public JPi li(lc context, int index, string name)
        {
            JPi executor = null;
            return executor;
        }

        public JPi JN(lc context, JzM statement)
        {
            JbN target = statement.W();
            JPi executor, result;
            if (target is OGb)
            {
                executor = new ObJ();
                executor.M(context);
                executor.Tm(statement);
                result = executor;
            }
            else
            {
                result = null;
            }
            return result;
        }

        public Obd()
        {
        }
    }
}
