/*
 * Describes the parameters of one stored procedure. It looks the procedure up by ProcedureName and
 * parses the parameter names out of its definition from a(). A trailing partitionkey parameter is
 * then added. One row is emitted per non-empty name, and only the partitionkey row carries the
 * procedure and collection RIDs.
 */
using System;

namespace ehp200V
{
	internal class Slf : Sda, Bx
    {
        public void rn(gMn engine)
        {
            B(engine);
            nBU[] procedures;
            try
            {
                procedures = s.fK(null, null, S.HX("ProcedureName"));
            }
            catch (Exception ex)
            {
                throw new CQ("500", ex.Message);
            }
            // Only the first match is used; an empty result throws a 500 error.
            if (procedures.Length > 0)
            {
                nBU procedure = procedures[0];
                string procedureRid = procedure.VA("OTHER:SPRID");
                string collectionRid = procedure.VA("OTHER:SPCOL");
                gYp<string> parameters = this.ParseParameters(procedure.a());
                parameters.Add("partitionkey");
                foreach (string parameter in parameters)
                {
                    if (!dZ.rK(parameter))
                    {
                        if (dZ.Ik(parameter, "partitionkey"))
                        {
                            engine.PC("OTHER:SPRID", procedureRid);
                            engine.PC("OTHER:SPCOL", collectionRid);
                        }
                        engine.PC("ProcedureName", S.HX("procedurename"));
                        engine.PC("BaseSchemaName", procedure.o());
                        engine.PC("BaseCatalogName", s.dy());
                        engine.PC("ParameterName", parameter);
                        engine.My();
                    }
                }
            }
            else
            {
                throw SlI.U("500", "Stored procedure does not exists.");
            }
        }

        private gYp<string> ParseParameters(string definition)
        {
            // Example: for "function sample(a, b)" the text between the first '(' after "function"
            // and the next ')' is "a, b", which dZ.PP splits on commas. An empty list "()" yields
            // at most empty names, which rn skips.
            int functionStart = definition.IndexOf("function");
            int listStart = definition.IndexOf('(', functionStart) + 1;
            int listEnd = definition.IndexOf(')', listStart);
            string list = definition.Substring(listStart, listEnd - listStart);
            string[] names = dZ.PP(list, ",");
            gYp<string> result = dZ.qz(names);
            return result;
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }
    }
}
