/*
 * Runs an ExecSP table-valued function whose first argument names a stored procedure and whose
 * other arguments are its input values. CreateResult first reads those arguments from the request.
 * For p equal to 2 it tries to describe the result columns from procedure metadata alone.
 * Otherwise, or when that yields null, it executes a CALL statement with one positional
 * placeholder per value and a parameter list built from the literal values.
 */
namespace Archiving {
  internal class TableValueFunctionCommand : CommandBase {
    private ObjectName procedure;

    private string procedureName;

    private BufferList<Expression> procedureArguments;

    public TableValueFunctionCommand(EvdeFenConnection conn) : base(conn) {
    }

    /// <summary>
    /// ReadArguments must run first because every later step reads procedure, procedureName and
    /// procedureArguments. Parameters is replaced by the built list, so values set through
    /// SetParameters are not used on this path.
    /// </summary>
    public override CacheReader CreateResult(int p) {
      ReadArguments();
      if (p == 2) {
        CacheReader result = ExecuteProcedure(base.Connection, Request.O(), procedure);
        if (result != null) {
          return result;
        }
      }

      SqlStatement newQuery = BuildCallStatement();
      PlanOwner newInfo = new PlanOwner(newQuery, Request.q(), Request.s(), Request.D());
      Parameters = BuildParameters();
      StoredProcedureStatement task = new StoredProcedureStatement();
      task.b(base.Connection);
      task.ResetState(newInfo.O());
      task.D(1);
      task.Initialize();
      return task.uT(Parameters);
    }

    public static ObjectName GetProcedureInfo(Expression c) {
      AggregateCall commandText = c.Nx();
      string proc = commandText.Cg(null);
      if (StringUtil.IsBlank(proc)) {
        throw ErrorFactory3.I(ErrorCode.DS11, "The first parameter of TabelValueFunction ExecSP should be the procedure name.");
      }

      SqlTokenizer parsedCommand = new SqlTokenizer(proc);
      ObjectName procedure = CallParser.L(parsedCommand);
      return ObjectName.O(procedure.V(), procedure.n(), procedure.H()).QT();
    }

    /// <summary>
    /// When no output columns match, this throws unless the connection setting
    /// EnableExecSpSchemaOnlyQuery is true, in which case null sends CreateResult on to full
    /// execution.
    /// </summary>
    public static CacheReader ExecuteProcedure(EvdeFenConnection conn, SqlStatement q, ObjectName proc) {
      QueryBlock executionType = q.AsQueryBlock();
      BufferList<Clause> userParamsList = executionType.NQ();
      ColumnCollection schemaParams = BuildColumns(conn, proc, userParamsList);
      if (schemaParams.G() == 0) {
        if (!conn.GetBoolSetting("EnableExecSpSchemaOnlyQuery", false)) {
          throw ErrorFactory3.I(ErrorCode.DS11, "The procedure '{0}' is dynamic and must be executed multiple times to determine its outputs. Enable the '{1}' connection property if you want to allow this.", proc.H(), "EnableExecSpSchemaOnlyQuery");
        }

        return null;
      }

      return new CommandResultBuilder(conn, null).I(schemaParams, null, proc);
    }

    /// <summary>
    /// Only schema parameters whose b() is 6 become columns. An ArgumentPlaceholder clause adds all
    /// of them, numbered 0, 1, … in schema order; a named clause adds the first whose M() contains
    /// the name and uses its schema index as ordinal. So with parameters P0, P1, P2 where only P1
    /// and P2 qualify, naming P2 gives ordinal 2 while the placeholder gives it 1.
    /// </summary>
    private static ColumnCollection BuildColumns(EvdeFenConnection conn, ObjectName proc, BufferList<Clause> userParamsList) {
      ParameterCollection2 schemaParams = conn.t(proc.V(), proc.n(), proc.H());
      ColumnCollection newColumns = new ColumnCollection();
      using (BufferEnumerator<Clause> enumerator = userParamsList.M()) {
        while (enumerator.MoveNext()) {
          Clause cur = enumerator.Current;
          if (cur is ArgumentPlaceholder) {
            int ordinalPosition = 0;
            ParameterInfo2[] array = schemaParams.GetAllParameters();
            foreach (ParameterInfo2 paramSchema in array) {
              if (paramSchema.b() == 6) {
                newColumns.e(new ColumnMetadata(ordinalPosition++, paramSchema.w(), paramSchema.K(), paramSchema.s(), paramSchema.s(), paramSchema.M(), paramSchema.M(), paramSchema.V(), 0, paramSchema.t(), paramSchema.q(), paramSchema.y(), false, false, false, true, true, false, false, null, null, null));
              }
            }

            continue;
          }

          string paramName = cur.U();
          string aliasName = cur.U();
          bool found = false;
          for (int i = 0; i < schemaParams.G(); i++) {
            ParameterInfo2 paramSchema = schemaParams.f(i);
            if (paramSchema.b() == 6 && StringUtil.ContainsItem(paramSchema.M(), paramName)) {
              newColumns.e(new ColumnMetadata(i, paramSchema.w(), paramSchema.K(), paramSchema.s(), paramSchema.s(), paramName, aliasName, paramSchema.V(), 0, paramSchema.t(), paramSchema.q(), paramSchema.y(), false, false, false, true, true, false, false, null, null, null));
              found = true;
              break;
            }
          }

          // A name with no qualifying schema parameter aborts the whole column list.
          if (!found) {
            throw ErrorFactory3.I(ErrorCode.DS11, "The column [{0}] does not exist.", paramName);
          }
        }

        return newColumns;
      }
    }

    /// <summary>
    /// procedureArguments keeps the full list with the procedure name at index 0, which is why
    /// later loops start at 1. An empty list or a blank first argument throws DS11.
    /// </summary>
    private void ReadArguments() {
      ObjectName command = Request.O().AsQueryBlock().NN();
      BufferList<Expression> procClausesList = command.O().b();
      if (procClausesList.L() < 1) {
        throw ErrorFactory3.I(ErrorCode.DS11, "There are no parameters specified in the ExecSP TableValueFunction.");
      }

      string func = procClausesList.w(0).Nx().Cg(null);
      if (StringUtil.IsBlank(func)) {
        throw ErrorFactory3.I(ErrorCode.DS11, "The first parameter of TableValueFunction ExecSP should be the procedure name.");
      }

      procedure = GetProcedureInfo(procClausesList.w(0));
      procedureName = procedure.w();
      procedureArguments = procClausesList;
    }

    /// <summary>
    /// With arguments [name, 5, 'x'] this builds "CALL name (?, ?)"; with only the name it builds
    /// "CALL name ()".
    /// </summary>
    private SqlStatement BuildCallStatement() {
      HtmlWriter ret = new HtmlWriter();
      ret.pF("CALL ");
      ret.pF(procedureName);
      ret.pF(" (");
      for (int i = 1; i < procedureArguments.L(); i++) {
        if (i != 1) {
          ret.pF(", ");
        }

        ret.pF("?");
      }

      ret.pF(")");
      SqlTokenizer pr = new SqlTokenizer(ret.ToString());
      return new SqlStatement(ret.ToString(), new IPositionalParameters(pr, base.Connection.GetConnectionHandle()), StatementKind.Call);
    }

    private CommandParameterList BuildParameters() {
      ParameterCollection2 proceduresSchemaParams = GetProcedureParameters(procedure.V(), procedure.n(), procedure.H());
      // Rejects more values than the procedure has parameters, e.g. three values against two
      // schema parameters; the message reports the limit counting the name, here 3.
      if (procedureArguments.L() - 1 > proceduresSchemaParams.G()) {
        throw ErrorFactory3.I(ErrorCode.DS11, "Invalid parameters. The table value function {'0'} should have no more than {1} parameters.", procedure.H(), proceduresSchemaParams.G() + 1);
      }

      CommandParameterList p = new CommandParameterList();
      for (int j = 1; j < procedureArguments.L(); j++) {
        Expression paramClause = procedureArguments.w(j);
        AggregateCall paramClauseData = paramClause.Nx();
        // A SQL NULL literal becomes a null value, and parameters are named "1", "2", … to line up
        // with the placeholders from BuildCallStatement.
        object paramValue = ((paramClauseData.K() == ValueKind.Null) ? null : paramClauseData.y());
        CommandParameter param = new CommandParameter(string.Concat(j), paramValue);
        param.I(base.Connection.GetConnectionInfo());
        p.Add(param);
      }

      return p;
    }

    private ParameterCollection2 GetProcedureParameters(string c, string o, string p) {
      return base.Connection.q(c, o, p);
    }
  }
}
