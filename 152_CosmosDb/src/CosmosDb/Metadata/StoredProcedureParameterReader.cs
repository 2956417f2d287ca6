/*
 * Lists the parameters of one stored procedure. Execute looks procedures up by the "ProcedureName"
 * request value and takes the first match. It reads the parameter names from the header of the
 * procedure body, appends a "partitionkey" parameter, and emits one row per name. Only the
 * "partitionkey" row also carries the procedure's RID and collection. When nothing matches, a 500
 * error is raised.
 */
using System;

namespace CosmosDb.Metadata {
 using System;

	internal class StoredProcedureParameterReader: DocumentDbBase, IAuthStep {
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			ProcedureInfo[] procedures;
			try
			{
			    procedures= Connection.QS(null,null, RequestHeaders.rw("ProcedureName"));
			}				
		    catch(Exception ex)
		    {
			    throw new ConnectorException("500", ex.Message);
		    }
			if (procedures.Length > 0) {
				ProcedureInfo procedure = procedures[0];
				string procedureRid = procedure.JM("OTHER:SPRID");
				string procedureCollection = procedure.JM("OTHER:SPCOL");
				ValueList<string> parameterNames = ParseParameterNames(procedure.i());
                parameterNames.Add("partitionkey");
				foreach (string parameterName in parameterNames) {
					if (!ConnectionStringUtil.cI(parameterName)) {
						if (ConnectionStringUtil.jA(parameterName, "partitionkey")) {
							context.XJ("OTHER:SPRID", procedureRid);
							context.XJ("OTHER:SPCOL", procedureCollection);
						}
						context.XJ("ProcedureName", RequestHeaders.rw("procedurename"));
						context.XJ("BaseSchemaName", procedure.k());
						context.XJ("BaseCatalogName", Connection.Gh());
						context.XJ("ParameterName", parameterName);
						context.ey();
					}
				}
			} else {
				throw ErrorMessageFactory.CreateException("500", "Stored procedure does not exists.");
			}
		}
		private ValueList<string> ParseParameterNames(string body) {
			// st and en bound the text between the first '(' after "function" and the following
			// ')'. For "function (a, b) {", st points at 'a' and en at ')', and that text is then
			// cut on commas.
			int functionIndex = body.IndexOf("function");
			int st = body.IndexOf('(', functionIndex) + 1;
			int en = body.IndexOf(')', st);
			string parameterText = PathHelper.P(body, st, en);
			string[] parts = ConnectionStringUtil.ww(parameterText, ",");
			ValueList<string> names = ConnectionStringUtil.PF(parts);
			return names;
		}
		public string GetDefaultText() {
			return null;
		}
	}
}
