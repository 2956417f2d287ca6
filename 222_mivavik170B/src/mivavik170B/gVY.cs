/*
 * Reads three parameters from B: the collection name, the filter and the projection. It builds a
 * gDI query over that single collection, runs it through gVR and returns gVR's result set as is.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVY : gHJ
    {
        protected internal gVY(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            wgD<string> collections = new wgD<string>();
            SqlValueExpression collection = this.B.GetParameterList().Get(0);
            collections.Add(collection.Evaluate().GetValueAsString(""));
            SqlValueExpression filter = this.B.GetParameterList().Get(1);
            SqlValueExpression projection = this.B.GetParameterList().Get(2);
            // "{}" is the default given for the filter and the projection, while the collection
            // name gets "".
            gDM query = new gDI(collections, filter.Evaluate().GetValueAsString("{}"), projection.Evaluate().GetValueAsString("{}"));
            gHJ executor = new gVR(this.o, R, query);
            IResultSet result = executor.oB();
            return result;
        }
    }
}
