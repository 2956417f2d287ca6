/*
 * Runs a native statement. gB takes the statement from the planner, requires its body to be a gZA,
 * and hands that body's request to a gID executor whose result set it returns. gOD is an
 * RSBException built from a message alone.
 */
namespace dwo240f
{
    /// <summary>
    /// Native statement context
    /// </summary>
    internal class gOs : fC
    {
        /// <summary>
        /// <para>Constructor</para>
        /// </summary>
        public gOs(kE connection, MD metadata) : base(connection, metadata)
        {
        }

        /// <summary>
        /// <para>Create native statement result-set </para>
        /// </summary>
        /// <param name="planner">Planner</param>
        /// <param name="grouping">Grouping by plan</param>
        /// <param name="groupIndex">Group index</param>
        public override Bs gB(kY planner, DJu grouping, int groupIndex)
        {
            DJC statement = planner.OE();
            gYX body = statement.BM().b();
            // Any other body type is rejected before an executor is created.
            if (!(body is gZA))
            {
                throw new MelmeTro.RSBException("NativeExecuteDataContext", "Expect a SqlNativeExecuteStatement.");
            }

            gZA native = (gZA)body;
            gZr request = gZr.U(native.BD());
            gID executor = new gID();
            executor.p((fk)bht);
            executor.Lr(request);
            // The executor is given the connection, the request and the value 1, in that order,
            // before MM() is called and Mf() returns the result set.
            executor.a(1);
            executor.MM();
            Bs result = executor.Mf();
            return result;
        }
    }

    internal class gOD : MelmeTro.RSBException
    {
        public gOD(string message) : base("", message) 
        {
        }
    }
}
