/*
 * Runs the sync blocks of an updategram named by the rule, one after another, and returns the sum
 * of their affected rows. A sync with several entries is split into xKF batches: each row
 * statement runs with its values as parameters, then a final statement runs and the temp table is
 * dropped. A single entry runs one statement. A failing sync is recorded while the rest still run,
 * and any recorded failure ends in one exception. The shared parameter list e is cleared before
 * each statement.
 */
using System;

namespace CacheProvider {
  internal sealed class UpdategramCommand : CommandBase {
    protected internal override void ResetState() {
    }

    protected internal CommandResult PassThrough(CommandResult result) {
      CommandResult passed = result;
      return passed;
    }

    protected internal override CommandResult RunCommand() {
      NamedRule rule = c.uA();
      xUG updategram = new xUG(rule.GetName());
      ResponseTextWriter errors = new ResponseTextWriter();
      int syncIndex = 1;
      xUp[] syncs = updategram.u();
      // More than one sync needs enablemultiplesyncs to be unset, empty or true.
      if (syncs.Length > 1 && !this.IsMultipleSyncsEnabled()) {
        throw ExceptionFactory.S("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
      }
      int affected = 0;
      foreach (xUp sync in syncs) {
        try {
          // This check throws inside the try, so it counts as that sync's error rather than
          // stopping the loop.
          if (sync.P() > 1 && !ConnectorRegistry.ProviderSettings.n(SettingKey.BatchOperations)) {
            throw ExceptionFactory.S("ExecutionException", "Batch operations are not supported.");
          }

          bool isBatch = sync.P() > 1;
          if (isBatch) {
            EntityList<xKF> batches = xKF.I(sync);
            for (int i = 0; i < batches.d(); i++) {
              xKF batch = batches.GA(i);
              // Example: an entry whose P is Orders gives the temp table Orders#Temp.
              string tempTable = sync.P(i).P + "#Temp";
              for (int k = 0; k < batch.box.d(); k++) {
                EntityList<xUj> row = batch.box.GA(k);
                this.e.Clear();
                using (EntityEnumerator<xUj> values = row.g()) {
                  while (values.MoveNext()) {
                    xUj value = values.Current;
                    this.e.Add(new xqx(value.P,
                                                     value.l));
                  }
                }

                string statementSql = batch.bow.GA(k);
                if (ConnectorRegistry.ProviderSettings.j(SettingKey.OracleEvdeFenUpdategrams, false)) {
                  statementSql = CommandBase.n().Sa(SqlStatement.Q(statementSql).Y());
                }
                this.ExecuteStatement(statementSql, this.e);
              }

              // The final statement runs with an empty parameter list.
              this.e.Clear();
              string finalSql = batch.k();
              if (ConnectorRegistry.ProviderSettings.j(SettingKey.OracleEvdeFenUpdategrams, false)) {
                finalSql = CommandBase.n().Sa(SqlStatement.Q(finalSql).Y());
              }
              affected += this.ExecuteAndDropTable(finalSql, this.e, tempTable);
            }
          }
          else if (sync.P() == 1) {
            xUZ entry = sync.P(0);
            string statementSql = entry.n(false);
            if (ConnectorRegistry.ProviderSettings.j(SettingKey.OracleEvdeFenUpdategrams, false)) {
              statementSql = CommandBase.n().Sa(SqlStatement.Q(statementSql).Y());
            }
            EntityList<xUj> row = entry.h;
            this.e.Clear();
            using (EntityEnumerator<xUj> values = row.g()) {
              while (values.MoveNext()) {
                xUj value = values.Current;
                this.e.Add(new xqx(value.P, value.l));
              }
            }

            CommandResult result = this.ExecuteStatement(statementSql, this.e);
            // Only positive counts are added; for example, results of 3, -1 and 2 give 5.
            if (result.sN() > 0) {
              affected += result.sN();
            }
          }
        }
        catch (System.Exception ex) {
          if (errors.I() > 0) {
            errors.Cl(System.Environment.NewLine);
          }
          // Failures in the first and third syncs produce "Sync[1]: ..." and "Sync[3]: ..." on
          // separate lines.
          errors.Cl("Sync[" + syncIndex + "]: " + StringUtil.gW(ex));
        }
        syncIndex++;
      }

      // Statements that already succeeded are not reversed here, and the affected total is lost
      // when this throws.
      if (errors.I() > 0) {
        throw ExceptionFactory.S("ExecutionException", "Updategrams error: {0}", errors.ToString());
      }
      CommandResult total = new RowCountResult(affected);
      return total;
    }

    private CommandResult ExecuteStatement(string sql, EntityList<xqx> parameters) {
      CommandBase command = new jx().N(this.N, 1, sql);
      CommandResult result = command.DJ(parameters);
      return result;
    }

    /// <summary>
    /// The DROP is tried in finally even after a failure, and its own errors are swallowed so any
    /// original exception still propagates. Non-positive counts return 0.
    /// </summary>
    private int ExecuteAndDropTable(string sql, EntityList<xqx> parameters, string tempTable) {
      try {
        CommandResult result = this.ExecuteStatement(sql, parameters);
        if (result.sN() > 0) {
          int count = result.sN();
          return count;
        }
      }
      finally {
        try {
          if (!StringUtil.pb(tempTable)) {
            this.ExecuteStatement("DROP TABLE " + tempTable, parameters);
          }
        }
        catch (System.Exception) {
        }
      }
      return 0;
    }

    private bool IsMultipleSyncsEnabled() {
      string setting = this.N.sU("enablemultiplesyncs");
      bool enabled = true;
      if (setting != null && setting.Length > 0) {
        enabled = StringUtil.a(setting, false);
      }
      bool result = enabled;
      return result;
    }
  }
}
