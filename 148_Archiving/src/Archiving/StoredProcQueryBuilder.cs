/*
 * Chooses how a select request runs on the connection held in bjm. When StringUtil.NR over
 * bjm.lv("") is false, the plan's object name decides. ExecSp runs as a table-valued function
 * command, NativeQuery or VALUES_DERIVED_TABLE go to the base builder, and other names run through
 * a ResultOnlyStatement built from the plan. Otherwise the base builder handles the request.
 */
namespace Archiving {
	internal class StoredProcQueryBuilder : BaseQueryBuilder {
		public StoredProcQueryBuilder(DbConnection2 provider, ConnectionCore log) : base(provider, log) {
		}
		
		public override CacheReader CreateSelectQuery(QueryRequest command, CommandParameterList parameters, int maxRows) {
			if (!StringUtil.NR(this.bjm.lv(""), false)) {
				PlanOwner plan;
				ObjectName objectName;
				string text;
				CommandBase procedureCommand;
				ResultOnlyStatement statement;
				
                plan = command.kk();

				objectName = null;
                if (plan.O().I() != null) {
                	objectName = plan.O().I().NN();
                }
                if (objectName != null && objectName.ni()) {
                	text = objectName.H();
                    if (StringUtil.Nu(text, "ExecSp")) {
                        // The cast through object compiles for any type of bjm, but at run time it
                        // throws InvalidCastException unless bjm is an EvdeFenConnection.
                        procedureCommand = new TableValueFunctionCommand((EvdeFenConnection)(object)this.bjm);
                        procedureCommand.SetRequest(plan);
                        procedureCommand.SetParameters(parameters);
                        return procedureCommand.CreateResult(maxRows);
                    } else if (StringUtil.Nu(text, "NativeQuery") || StringUtil.Nu(text, "VALUES_DERIVED_TABLE")) {
						return base.CreateSelectQuery(command, parameters, maxRows);
					}
                }

				statement = new ResultOnlyStatement();
				statement.b((EvdeFenConnection)(object)this.bjm);
				statement.ul(plan.O());
				statement.D(1);
				statement.BB();
				return statement.Execute();
            } else {
				return base.CreateSelectQuery(command, parameters, maxRows);
			}
		}

		/// <summary>
		/// True only for a non-null name whose ni() is true and whose H() text StringUtil.NQ finds
		/// among PassThroughKeywords.
		/// </summary>
		public static bool IsNativeQuery(ObjectName objectName) {
			return objectName != null && objectName.ni() && StringUtil.NQ(PassThroughKeywords, objectName.H());
    	}

        public static string[] PassThroughKeywords = new string[] { "ExecSp", "NativeQuery" };
	}
}
